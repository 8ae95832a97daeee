// Wire format between this SmartFox 2X client replacement and stubs/GameServer (both use this class).
// TCP. Each message: 4-byte big-endian length, then that many bytes of UTF-8 JSON object {"t": type, ...}.
// Client -> server:
//   {"t":"login","zone":z,"user":u,"pass":p}
//   {"t":"ext","cmd":c,"p":SFSOBJ}                     zone-level extension request
//   {"t":"ext","cmd":c,"p":SFSOBJ,"room":id}           room-level extension request
// Server -> client:
//   {"t":"login","ok":true}                                               -> LOGIN
//   {"t":"login","ok":false,"error":s}                                    -> LOGIN_ERROR
//   {"t":"join","room":{"id":n}}                       sets LastJoinedRoom -> ROOM_JOIN
//   {"t":"join","error":s}                                                -> ROOM_JOIN_ERROR
//   {"t":"ext","cmd":c,"p":SFSOBJ}                                        -> EXTENSION_RESPONSE
//   {"t":"admin","message":s}                                             -> ADMIN_MESSAGE
//   {"t":"kick"}, then close                           CONNECTION_LOST reason "kick" (plain close: "unknown")
// SFSOBJ: {"<key>":{"t":T,"v":V},...}, T one of bool, int, long, utf, int[], utf[], obj (V is a nested SFSOBJ),
//   null (no "v"). Values keep their type, so a typed getter on the other side sees exactly what was put.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;

namespace Sfs2X.Protocol
{
	public static class Wire
	{
		public static JsonObject ToNode(ISFSObject obj)
		{
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, object> e in ((SFSObject)obj).data)
				o[e.Key] = Entry(e.Value);
			return o;
		}

		static JsonObject Entry(object v)
		{
			switch (v)
			{
				case null: return new JsonObject { ["t"] = "null" };
				case bool b: return new JsonObject { ["t"] = "bool", ["v"] = b };
				case int i: return new JsonObject { ["t"] = "int", ["v"] = i };
				case long l: return new JsonObject { ["t"] = "long", ["v"] = l };
				case string s: return new JsonObject { ["t"] = "utf", ["v"] = s };
				case int[] a: return new JsonObject { ["t"] = "int[]", ["v"] = new JsonArray(Array.ConvertAll(a, x => (JsonNode)x)) };
				case string[] a: return new JsonObject { ["t"] = "utf[]", ["v"] = new JsonArray(Array.ConvertAll(a, x => (JsonNode)x)) };
				default: return new JsonObject { ["t"] = "obj", ["v"] = ToNode((SFSObject)v) };
			}
		}

		public static SFSObject FromNode(JsonObject o)
		{
			SFSObject obj = new SFSObject();
			foreach (KeyValuePair<string, JsonNode> e in o)
			{
				JsonNode v = e.Value["v"];
				string t = (string)e.Value["t"];
				switch (t)
				{
					case "null": obj.data[e.Key] = null; break;
					case "bool": obj.data[e.Key] = (bool)v; break;
					case "int": obj.data[e.Key] = (int)v; break;
					case "long": obj.data[e.Key] = (long)v; break;
					case "utf": obj.data[e.Key] = (string)v; break;
					case "int[]": obj.data[e.Key] = v.AsArray().Select(x => (int)x).ToArray(); break;
					case "utf[]": obj.data[e.Key] = v.AsArray().Select(x => (string)x).ToArray(); break;
					case "obj": obj.data[e.Key] = FromNode(v.AsObject()); break;
					default: throw new FormatException("unknown SFS type '" + t + "' at key " + e.Key);
				}
			}
			return obj;
		}

		public static void WriteMessage(Stream stream, JsonObject msg)
		{
			byte[] body = Encoding.UTF8.GetBytes(msg.ToJsonString());
			byte[] buf = new byte[4 + body.Length];
			BinaryPrimitives.WriteInt32BigEndian(buf, body.Length);
			body.CopyTo(buf, 4);
			stream.Write(buf, 0, buf.Length);
			stream.Flush();
		}

		/// <summary>Blocks for the next message; null once the stream has ended.</summary>
		public static JsonObject ReadMessage(Stream stream)
		{
			byte[] head = new byte[4];
			if (stream.ReadAtLeast(head, 4, false) < 4)
				return null;
			byte[] body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
			stream.ReadExactly(body);
			return JsonNode.Parse(body).AsObject();
		}
	}
}
