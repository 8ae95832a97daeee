// Part of the game-server stand-in: the master server's extension commands (cmd -> handler, replies to the sender).
using Sfs2X.Entities.Data;

namespace GameServer
{
	static class MasterCommands
	{
		public static void Register(Server server)
		{
			// KEEP_ALIVE: the request itself shows the connection is alive; nothing to answer.
			server.Master.Commands["0"] = (c, p) => { };
			server.Master.Commands["35"] = (c, p) => CheckIsInGameRoom(server, c);
		}

		/// <summary>CHECK_IS_IN_GAME_ROOM: "50" the room key (-1 for none) and, in a room, "6" the game server.</summary>
		static void CheckIsInGameRoom(Server server, SfsClient c)
		{
			Player player = server.World.Players[c.PlayerID];
			SFSObject reply = new SFSObject();
			reply.PutInt("50", player.RoomKey);
			if (player.RoomKey != -1)
				reply.PutUtfString("6", server.Game.Address);
			c.Send("35", reply);
		}
	}
}
