// Stands in for the SmartFox 2X client's requests; each turns into one wire message (see Protocol/Wire.cs).
using System.Text.Json.Nodes;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Protocol;

namespace Sfs2X.Requests
{
	public interface IRequest
	{
		JsonObject ToMessage();
	}

	public class ExtensionRequest : IRequest
	{
		readonly string cmd;
		readonly ISFSObject parameters;
		readonly Room room;

		public ExtensionRequest(string extCmd, ISFSObject parameters) : this(extCmd, parameters, null)
		{
		}

		public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
		{
			cmd = extCmd;
			this.parameters = parameters ?? new SFSObject();
			this.room = room;
		}

		public JsonObject ToMessage()
		{
			// Sent as a JSON object with the fields t, cmd and p (plus room when one is given),
			// not as the binary SFSObject message the SmartFox client sends.
			JsonObject m = new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["p"] = Wire.ToNode(parameters) };
			if (room != null)
				m["room"] = room.Id;
			return m;
		}
	}

	public class LoginRequest : IRequest
	{
		readonly string user, pass, zone;

		public LoginRequest(string userName, string password, string zoneName)
		{
			user = userName;
			pass = password;
			zone = zoneName;
		}

		public JsonObject ToMessage()
		{
			return new JsonObject { ["t"] = "login", ["zone"] = zone, ["user"] = user, ["pass"] = pass };
		}
	}
}
