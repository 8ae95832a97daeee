// Part of the game-server stand-in: the HTTP/JSON API that the client's ServerManager calls. Each action is
// POST /<Action> with the request JSON in the form field "data"; the reply is JSON, an error being
// {"ErrorCode":"E0xx","ErrorMessage":[EN, ID, TH, KR]}. It also serves the maintenance-message files the client fetches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	class ApiError : Exception
	{
		public readonly string Code;

		public ApiError(string code, string message) : base(message)
		{
			Code = code;
		}
	}

	class HttpApi
	{
		const string StoreURL = "https://play.google.com/store/apps/details?id=com.example.cardclub";

		readonly Server server;
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, Func<JObject, HttpListenerRequest, JObject>> actions;

		public HttpApi(Server server, int port)
		{
			this.server = server;
			listener.Prefixes.Add("http://" + server.Options.HttpHost + ":" + port + "/");
			// Server.Actions already holds what the other parts registered.
			actions = server.Actions;
			actions["CheckClientVersion"] = CheckClientVersion;
			actions["RegisterAsGuest"] = (d, r) => LoginReply(server.World.CreateGuest().TakePushKey(d), true);
			actions["Login"] = Login;
			actions["GetUserData"] = (d, r) => Auth(d).Profile();
			actions["GetUserBuff"] = GetUserBuff;
		}

		public void Start()
		{
			listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			string path = req.Url.AbsolutePath;
			Func<JObject, HttpListenerRequest, JObject> action;
			Func<HttpListenerRequest, JObject> page;
			JObject reply;
			if (req.HttpMethod == "GET" && path.StartsWith("/message/maintenance/"))
				reply = MaintenanceFile();
			else if (req.HttpMethod == "GET" && path.StartsWith("/images/"))
			{
				ProfileApi.Picture(server, ctx);
				return;
			}
			else if (req.HttpMethod == "GET" && server.Pages.TryGetValue(path, out page))
				lock (server.World.Lock)
					reply = page(req);
			else if (req.HttpMethod == "POST" && actions.TryGetValue(path.Substring(1), out action))
				reply = Run(path.Substring(1), action, req);
			else
				reply = null;
			Reply(ctx, "application/json; charset=utf-8", reply == null ? null : Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
		}

		/// <summary>Sends body as contentType, or 404 when it is null.</summary>
		internal static void Reply(HttpListenerContext ctx, string contentType, byte[] body)
		{
			try
			{
				if (body == null)
					ctx.Response.StatusCode = 404;
				else
				{
					ctx.Response.ContentType = contentType;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
				}
				ctx.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		JObject Run(string name, Func<JObject, HttpListenerRequest, JObject> action, HttpListenerRequest req)
		{
			try
			{
				JObject data;
				try
				{
					data = JObject.Parse(HttpUtility.ParseQueryString(new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd())["data"]);
				}
				catch (Exception)
				{
					throw new ApiError("E003", "The request could not be read.");
				}
				lock (server.World.Lock)
				{
					if (server.Options.Maintenance != null && name != "CheckClientVersion")
						throw new ApiError("E009", server.Options.Maintenance);
					return action(data, req);
				}
			}
			catch (ApiError e)
			{
				return Error(e.Code, e.Message);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(name + ": " + e);
				return Error("E003", "The request could not be read.");
			}
		}

		internal static JObject Error(string code, string message)
		{
			return new JObject { ["ErrorCode"] = code, ["ErrorMessage"] = Translations.Of(message) };
		}

		internal static JObject List(JArray list)
		{
			return new JObject { ["Total"] = list.Count, ["Data"] = list };
		}

		internal static JObject Done(bool ok)
		{
			return new JObject { ["IsSucess"] = ok };
		}

		internal Player Auth(JObject data)
		{
			Player p = server.World.BySession((int)data["PlayerID"], (string)data["Session"]);
			if (p == null)
				throw new ApiError("E010", "Your session has ended. Please start the game again.");
			return p;
		}

		internal static Player Other(World w, int id)
		{
			Player p;
			if (!w.Players.TryGetValue(id, out p))
				throw new ApiError("E402", "The player was not found.");
			return p;
		}

		JObject CheckClientVersion(JObject data, HttpListenerRequest req)
		{
			// The client keeps using the host it asked, or this server when it was asked directly.
			string host = req.Headers["X-Original-Host"];
			return new JObject
			{
				["Version"] = server.Options.Version,
				["Redirect"] = host != null ? "https://" + host + "/" : "http://" + req.Url.Authority + "/",
				["ShowNews"] = server.Options.ShowNews,
				["SignupBonus"] = new JObject { ["N"] = World.SignupBonusNormal, ["F"] = World.SignupBonusFacebook, ["G"] = World.SignupBonusGoogle },
				["MaintenanceStatus"] = server.Options.Maintenance != null ? 1 : 0,
				["MaintenanceMessage"] = Translations.Of(server.Options.Maintenance ?? ""),
				["URL"] = StoreURL,
			};
		}

		/// <summary>A new session and where the master server is; a new guest also learns its credentials.</summary>
		internal JObject LoginReply(Player p, bool withPassword)
		{
			JObject reply = new JObject
			{
				["PlayerID"] = p.PlayerID,
				["LoginID"] = p.LoginID,
				["LoginType"] = p.LoginType,
				["Session"] = server.World.StartSession(p),
				["MasterServer"] = server.Master.Address,
			};
			if (withPassword)
				reply["Password"] = p.Password;
			return reply;
		}

		/// <summary>ID and password, whatever LoginType the client names; the reply tells the account's own.</summary>
		JObject Login(JObject data, HttpListenerRequest req)
		{
			Player p = server.World.FindLogin((string)data["LoginID"]);
			if (p == null || p.Password == null || p.Password != (string)data["Password"])
				throw new ApiError("E101", "The ID or password is not correct.");
			return LoginReply(p.TakePushKey(data), false);
		}

		JObject GetUserBuff(JObject data, HttpListenerRequest req)
		{
			JArray list = new JArray();
			foreach (KeyValuePair<int, string> b in Auth(data).Buffs)
				list.Add(new JObject { ["BuffID"] = b.Key, ["Value"] = b.Value });
			return List(list);
		}

		/// <summary>The maintenance notice (on, else announced) in the form the client's PopupManager reads; empty texts when there is none.</summary>
		JObject MaintenanceFile()
		{
			JArray text = Translations.Of(server.Options.Maintenance ?? server.World.MaintenanceNotice ?? "");
			return new JObject { ["LANG_ENG"] = text[0], ["LANG_INI"] = text[1], ["LANGTHAI"] = text[2], ["LANG_KOR"] = text[3] };
		}
	}
}
