// Part of the game-server stand-in: a SmartFox server speaking the wire format of the client replacement
// (stubs/Sfs2X/Wire.cs). A user logs in with its PlayerID and the session the HTTP login issued; extension
// requests go by cmd to Commands, each run under World.Lock; Push sends to a given player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Entities.Data;
using Sfs2X.Protocol;

namespace GameServer
{
	public class SfsClient
	{
		internal readonly TcpClient Tcp;
		readonly Stream stream;
		public int PlayerID;	// 0 until logged in

		internal SfsClient(TcpClient tcp)
		{
			Tcp = tcp;
			stream = tcp.GetStream();
		}

		internal void Write(JsonObject msg)
		{
			try
			{
				lock (this)
					Wire.WriteMessage(stream, msg);
			}
			catch (Exception)
			{
				// a broken connection ends in its reading thread
			}
		}

		public void Send(string cmd, ISFSObject p)
		{
			Write(new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["p"] = Wire.ToNode(p) });
		}
	}

	public class SfsServer
	{
		public readonly Dictionary<string, Action<SfsClient, ISFSObject>> Commands = new Dictionary<string, Action<SfsClient, ISFSObject>>();
		/// <summary>Runs under World.Lock when a logged-in player's connection ends (not when a newer one replaced it).</summary>
		public event Action<SfsClient> Disconnected;
		readonly string name;
		readonly World world;
		readonly Dictionary<int, SfsClient> clients = new Dictionary<int, SfsClient>();	// logged in, by player
		readonly HashSet<SfsClient> open = new HashSet<SfsClient>();
		TcpListener listener;

		public SfsServer(string name, World world)
		{
			this.name = name;
			this.world = world;
		}

		/// <summary>"host:port" as bound.</summary>
		public string Address { get; private set; }
		public int Port { get; private set; }

		public void Start(IPEndPoint at)
		{
			listener = new TcpListener(at);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Address = at.Address + ":" + Port;
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
			lock (world.Lock)
				foreach (SfsClient c in open)
					c.Tcp.Dispose();
		}

		/// <summary>Sends to the player when connected here; the caller holds World.Lock.</summary>
		public bool Push(int playerID, string cmd, ISFSObject p)
		{
			SfsClient c;
			if (!clients.TryGetValue(playerID, out c))
				return false;
			c.Send(cmd, p);
			return true;
		}

		/// <summary>Whether the player is logged in here; the caller holds World.Lock.</summary>
		public bool IsOnline(int playerID)
		{
			return clients.ContainsKey(playerID);
		}

		/// <summary>Sends a SmartFox admin message to every logged-in user and tells how many; the caller holds World.Lock.</summary>
		public int AdminMessage(string message)
		{
			foreach (SfsClient c in clients.Values)
				c.Write(new JsonObject { ["t"] = "admin", ["message"] = message });
			return clients.Count;
		}

		void Accept()
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
			}
		}

		void Serve(TcpClient tcp)
		{
			SfsClient c = new SfsClient(tcp);
			lock (world.Lock)
				open.Add(c);
			try
			{
				JsonObject m;
				while ((m = Wire.ReadMessage(tcp.GetStream())) != null)
				{
					string t = (string)m["t"];
					if (t == "login")
						Login(c, (string)m["user"], (string)m["pass"]);
					else if (t == "ext" && c.PlayerID != 0)
						Dispatch(c, (string)m["cmd"], Wire.FromNode(m["p"].AsObject()));
				}
			}
			catch (Exception)
			{
			}
			lock (world.Lock)
			{
				open.Remove(c);
				if (c.PlayerID != 0 && clients.TryGetValue(c.PlayerID, out SfsClient now) && now == c)
				{
					clients.Remove(c.PlayerID);
					try
					{
						Disconnected?.Invoke(c);
					}
					catch (Exception e)
					{
						Console.Error.WriteLine(name + " disconnect: " + e);
					}
				}
			}
			tcp.Dispose();
		}

		void Login(SfsClient c, string user, string pass)
		{
			lock (world.Lock)
			{
				int id;
				Player p = int.TryParse(user, out id) ? world.BySession(id, pass) : null;
				if (p == null)
				{
					c.Write(new JsonObject { ["t"] = "login", ["ok"] = false, ["error"] = "Unknown user or session" });
					return;
				}
				// The same account logged in elsewhere: the first connection is told so and closed.
				if (clients.TryGetValue(id, out SfsClient old) && old != c)
				{
					old.Write(new JsonObject { ["t"] = "kick" });
					old.Tcp.Close();
				}
				c.PlayerID = id;
				clients[id] = c;
				c.Write(new JsonObject { ["t"] = "login", ["ok"] = true });
			}
		}

		void Dispatch(SfsClient c, string cmd, ISFSObject p)
		{
			Action<SfsClient, ISFSObject> handler;
			if (!Commands.TryGetValue(cmd, out handler))
			{
				Console.Error.WriteLine(name + ": no command " + cmd);
				return;
			}
			lock (world.Lock)
			{
				try
				{
					handler(c, p);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(name + " " + cmd + ": " + e);
				}
			}
		}
	}
}
