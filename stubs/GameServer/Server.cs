// Part of the game-server stand-in: its settings and the Server that runs the HTTP API, the master server and
// the game server on one World. Tests use it in-process: new Server(options).Start(), then HttpURL and the ports.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Sockets;

namespace GameServer
{
	public class Options
	{
		public string Http = "127.0.0.1:5080";		// "host:port"; port 0 takes a free port
		public string Master = "127.0.0.1:9933";
		public string Game = "127.0.0.1:9934";
		public string Version = "1.0.0";			// the current client version
		public string Maintenance;					// the maintenance text ("EN|ID|TH|KR": one a language), or null when there is none
		public int ShowNews = 1;					// 1: the main menu opens the news page

		internal string HttpHost { get { return IPEndPoint.Parse(Http).Address.ToString(); } }

		/// <summary>--http, --master, --game, --version, --maintenance, --news.</summary>
		public static Options Parse(string[] args)
		{
			Options o = new Options();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string v = args[i + 1];
				switch (args[i])
				{
					case "--http": o.Http = v; break;
					case "--master": o.Master = v; break;
					case "--game": o.Game = v; break;
					case "--version": o.Version = v; break;
					case "--maintenance": o.Maintenance = v; break;
					case "--news": o.ShowNews = int.Parse(v); break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			return o;
		}
	}

	public class Server
	{
		public readonly Options Options;
		public readonly World World = new World();
		public readonly SfsServer Master;
		public readonly SfsServer Game;
		/// <summary>The HTTP API's actions by name; each part of the server registers its own.</summary>
		internal readonly Dictionary<string, Func<JObject, HttpListenerRequest, JObject>> Actions = new Dictionary<string, Func<JObject, HttpListenerRequest, JObject>>();
		/// <summary>GET pages by path, answered as JSON; each part of the server registers its own.</summary>
		internal readonly Dictionary<string, Func<HttpListenerRequest, JObject>> Pages = new Dictionary<string, Func<HttpListenerRequest, JObject>>();
		internal HttpApi Http;

		public Server(Options options)
		{
			Options = options;
			Master = new SfsServer("master", World);
			Game = new SfsServer("game", World);
			MasterCommands.Register(this);
			StoreApi.Register(this);
			AccountApi.Register(this);
			LobbyCommands.Register(this);
			SocialApi.Register(this);
			EventsApi.Register(this);
			ProfileApi.Register(this);
			TableCommands.Register(this);
			TournamentCommands.Register(this);
			Game.Commands["0"] = (c, p) => { };
		}

		public int HttpPort { get; private set; }
		/// <summary>The HTTP API's base, e.g. "http://127.0.0.1:5080" (what GAME_SERVER_URL takes).</summary>
		public string HttpURL { get { return "http://" + Options.HttpHost + ":" + HttpPort; } }
		public int MasterPort { get { return Master.Port; } }
		public int GamePort { get { return Game.Port; } }

		public void Start()
		{
			IPEndPoint at = IPEndPoint.Parse(Options.Http);
			HttpPort = at.Port;
			if (HttpPort == 0)
			{
				// HttpListener cannot take port 0, so a free port is found first.
				TcpListener probe = new TcpListener(at);
				probe.Start();
				HttpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Http = new HttpApi(this, HttpPort);
			Http.Start();
			Master.Start(IPEndPoint.Parse(Options.Master));
			Game.Start(IPEndPoint.Parse(Options.Game));
		}

		public void Stop()
		{
			lock (World.Lock)
				World.Rooms.Clear();	// the tables' pending steps end with their rooms
			Http.Stop();
			Master.Stop();
			Game.Stop();
		}
	}
}
