// Stands in for the SmartFox 2X client: one TCP connection to stubs/GameServer (format in Wire.cs).
// A background thread reads the socket and queues events; they reach listeners only inside ProcessEvents(),
// which the owner calls from its Update (the client's thread-safe mode).
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Protocol;
using Sfs2X.Requests;

namespace Sfs2X
{
	public class SmartFox
	{
		readonly object sync = new object();
		readonly Queue<BaseEvent> queue = new Queue<BaseEvent>();
		readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
		TcpClient tcp;
		bool connected, connecting;

		public Room LastJoinedRoom { get; set; }
		public bool IsConnected { get { lock (sync) return connected; } }
		public bool IsConnecting { get { lock (sync) return connecting; } }

		/// <summary>Connects in the background; CONNECTION tells the outcome.</summary>
		public void Connect(string host, int port)
		{
			TcpClient t;
			lock (sync)
			{
				if (connected || connecting)
					return;
				connecting = true;
				tcp = t = new TcpClient();
			}
			Thread th = new Thread(() => Run(t, host, port));
			th.IsBackground = true;
			th.Start();
		}

		void Run(TcpClient t, string host, int port)
		{
			try
			{
				t.Connect(host, port);
				t.NoDelay = true;
			}
			catch (Exception e)
			{
				lock (sync)
				{
					if (tcp != t)
						return;
					tcp = null;
					connecting = false;
					Raise(SFSEvent.CONNECTION, "success", false, "errorMessage", e.Message);
				}
				t.Dispose();
				return;
			}
			lock (sync)
			{
				if (tcp != t)
					return;
				connecting = false;
				connected = true;
				Raise(SFSEvent.CONNECTION, "success", true);
			}
			string reason = "unknown";
			try
			{
				JsonObject m;
				while ((m = Wire.ReadMessage(t.GetStream())) != null)
				{
					if ((string)m["t"] == "kick")
						reason = "kick";
					else
						Receive(m);
				}
			}
			catch (Exception)
			{
			}
			lock (sync)
			{
				if (tcp != t)
					return;
				tcp = null;
				connected = false;
				Raise(SFSEvent.CONNECTION_LOST, "reason", reason);
			}
			t.Dispose();
		}

		void Receive(JsonObject m)
		{
			switch ((string)m["t"])
			{
				case "login":
					if ((bool)m["ok"])
						Raise(SFSEvent.LOGIN);
					else
						Raise(SFSEvent.LOGIN_ERROR, "errorMessage", (string)m["error"]);
					break;
				case "join":
					JsonNode r = m["room"];
					if (r == null)
						Raise(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", (string)m["error"]);
					else
					{
						LastJoinedRoom = new Room((int)r["id"]);
						Raise(SFSEvent.ROOM_JOIN, "room", LastJoinedRoom);
					}
					break;
				case "ext":
					Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", (string)m["cmd"], "params", Wire.FromNode(m["p"].AsObject()));
					break;
				case "admin":
					Raise(SFSEvent.ADMIN_MESSAGE, "message", (string)m["message"]);
					break;
			}
		}

		void Raise(string type, params object[] pairs)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			for (int i = 0; i < pairs.Length; i += 2)
				args[(string)pairs[i]] = pairs[i + 1];
			lock (sync)
				queue.Enqueue(new SFSEvent(type, args));
		}

		/// <summary>Closes the connection; raises CONNECTION_LOST ("manual") if it was up.</summary>
		public void Disconnect()
		{
			TcpClient t;
			lock (sync)
			{
				t = tcp;
				if (t == null)
					return;
				tcp = null;
				if (connected)
					Raise(SFSEvent.CONNECTION_LOST, "reason", "manual");
				connected = connecting = false;
			}
			t.Dispose();
		}

		/// <summary>Sends the request; it is dropped when not connected.</summary>
		public void Send(IRequest request)
		{
			TcpClient t;
			lock (sync)
			{
				if (!connected)
					return;
				t = tcp;
			}
			JsonObject m = request.ToMessage();
			try
			{
				lock (t)
					Wire.WriteMessage(t.GetStream(), m);
			}
			catch (Exception)
			{
				// A broken socket shows up as CONNECTION_LOST from the reading thread.
			}
		}

		/// <summary>Dispatches the queued events to the listeners, on the caller's thread.</summary>
		public void ProcessEvents()
		{
			while (true)
			{
				BaseEvent e;
				lock (sync)
				{
					if (queue.Count == 0)
						return;
					e = queue.Dequeue();
				}
				EventListenerDelegate d;
				if (listeners.TryGetValue(e.Type, out d))
					d(e);
			}
		}

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			EventListenerDelegate d;
			listeners.TryGetValue(eventType, out d);
			listeners[eventType] = d + listener;
		}

		public void RemoveAllEventListeners()
		{
			listeners.Clear();
		}
	}
}
