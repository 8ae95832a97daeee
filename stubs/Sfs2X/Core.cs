// Stands in for the SmartFox 2X client's event types (Sfs2X.Core).
using System.Collections.Generic;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public string Type { get; private set; }
		public IDictionary<string, object> Params { get; private set; }

		public BaseEvent(string type, IDictionary<string, object> args)
		{
			Type = type;
			Params = args;
		}
	}

	public class SFSEvent : BaseEvent
	{
		public const string CONNECTION = "connection";				// success (bool), errorMessage when it failed
		public const string CONNECTION_LOST = "connectionLost";		// reason: "manual", "kick" or "unknown"
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";				// errorMessage
		public const string ROOM_JOIN = "roomJoin";					// room (Room)
		public const string ROOM_JOIN_ERROR = "roomJoinError";		// errorMessage
		public const string EXTENSION_RESPONSE = "extensionResponse";	// cmd (string), params (SFSObject)
		public const string ADMIN_MESSAGE = "adminMessage";			// message (string)

		public SFSEvent(string type, IDictionary<string, object> args) : base(type, args)
		{
		}
	}
}
