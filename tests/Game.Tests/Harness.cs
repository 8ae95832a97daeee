using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One client on the engine stand-in and one server stand-in in this process: each test gets a fresh
/// server, a fresh persistent-data folder and a fresh engine.
/// </summary>
public sealed class Harness : IDisposable
{
	public GameServer.Server Server;
	public readonly int HttpPort = FreePort();
	readonly string dataDir = Directory.CreateTempSubdirectory("game-test").FullName;

	public Harness(Action<GameServer.Options> configure = null, bool startServer = true)
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataDir);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + HttpPort);
		if (startServer) StartServer(configure);
	}

	public void StartServer(Action<GameServer.Options> configure = null)
	{
		var options = new GameServer.Options { Http = "127.0.0.1:" + HttpPort, Master = "127.0.0.1:0", Game = "127.0.0.1:0" };
		configure?.Invoke(options);
		Server = new GameServer.Server(options);
		Server.Start();
	}

	/// <summary>Starts the app as its user does: the Launcher scene on a fresh engine.</summary>
	public void Launch()
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Launcher).TypeHandle);	// loads the game's assembly, where the engine looks its script classes up by name
		Engine.Reset();
		Engine.LoadFirstScene("Launcher");
	}

	/// <summary>Runs frames of 1/30 s, a few times faster than real time, until done or the game time runs out. Before
	/// each frame the game's time waits, a second at most, for the rest of this process (the server stand-in, the
	/// sockets' readers) to finish what it was given, so a reply that waits for a CPU does not come late in game time.</summary>
	public bool Run(Func<bool> done, float maxSeconds = 20f)
	{
		for (float t = 0; t < maxSeconds; t += 1f / 30)
		{
			WhileOthersRun();
			Engine.Step(1f / 30);
			if (done()) return true;
			Thread.Sleep(3);
		}
		return false;
	}

	/// <summary>Waits, a second at most, while work is queued for the thread pool or another thread of this process runs
	/// or is ready to run, as Linux's /proc tells (elsewhere it does not wait).</summary>
	static void WhileOthersRun()
	{
		string self = new FileInfo("/proc/thread-self").LinkTarget;
		if (self == null) return;
		self = Path.GetFileName(self);
		var waited = System.Diagnostics.Stopwatch.StartNew();
		while (waited.ElapsedMilliseconds < 1000 && (ThreadPool.PendingWorkItemCount > 0
			|| Directory.GetDirectories("/proc/self/task").Any(task => Path.GetFileName(task) != self && Running(task))))
			Thread.Sleep(1);
	}

	/// <summary>The thread's state in its stat file is R: running or ready to run.</summary>
	static bool Running(string task)
	{
		try
		{
			string stat = File.ReadAllText(task + "/stat");
			return stat[stat.LastIndexOf(')') + 2] == 'R';
		}
		catch (IOException)
		{
			return false;	// it has ended
		}
	}

	public void Wait(float seconds) { Run(() => false, seconds); }

	public bool RunToScene(string scene, float maxSeconds = 20f) { return Run(() => Engine.SceneName == scene && SceneManager.CurrentSceneName == scene, maxSeconds); }

	/// <summary>The active component of type T, the latest one when there are several.</summary>
	public T Find<T>() where T : class { return Engine.ActiveComponents<T>().LastOrDefault(); }

	public List<string> Texts() { return Engine.ActiveComponents<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.text).ToList(); }

	/// <summary>Starts the app to the main menu, changes the account the first start made (setup, in the server's
	/// World), and starts it again to the main menu; gives that account.</summary>
	public GameServer.Player MainMenuAfter(Action<GameServer.Player> setup)
	{
		Launch();
		Assert.True(RunToScene("MainMenuScene"));
		GameServer.Player me = Server.World.Players[ServerManager.Instance.PlayerID];
		lock (Server.World.Lock) setup(me);
		Launch();
		Assert.True(RunToScene("MainMenuScene"));
		return me;
	}

	/// <summary>The server's tables on the game's time, which runs fast (a new start goes on from where it was).</summary>
	public Harness OnGameTime()
	{
		long ms = Server.World.Clock();
		float last = 0;
		Server.World.Clock = () =>
		{
			lock (this)
			{
				float t = Time.time;
				ms += t > last ? (long)((t - last) * 1000) : 0;
				last = t;
				return ms;
			}
		};
		return this;
	}

	/// <summary>An e-mail account made in the server's World (sign-up is another job's).</summary>
	public GameServer.Player Account(string login, string password)
	{
		lock (Server.World.Lock)
		{
			GameServer.Player p = Server.World.CreateGuest();
			p.LoginType = "Email";
			p.LoginID = login;
			p.Password = password;
			return p;
		}
	}

	/// <summary>Another player: an e-mail account in the server's World with that nickname, its session started.</summary>
	public GameServer.Player Other(string nickname)
	{
		lock (Server.World.Lock)
		{
			GameServer.Player p = Server.World.CreateGuest();
			p.LoginType = "Email";
			p.Nickname = nickname;
			Server.World.StartSession(p);
			return p;
		}
	}

	/// <summary>f's answer, read under the server's lock.</summary>
	public T Locked<T>(Func<T> f) { lock (Server.World.Lock) return f(); }

	/// <summary>Makes a and b friends on the server (a request and its acceptance are another job's).</summary>
	public static void Befriend(GameServer.Player a, GameServer.Player b) { a.Friends.Add(b.PlayerID); b.Friends.Add(a.PlayerID); }

	/// <summary>A field of o by name, public or not.</summary>
	public static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	/// <summary>Types into owner's InputField as the user does: the text, then the end of editing.</summary>
	public static void Type(object owner, string field, string text)
	{
		InputField input = Field<InputField>(owner, field);
		input.text = text;
		input.onEndEdit.Invoke(text);
	}

	public void Dispose()
	{
		Engine.Reset();
		Server?.Stop();
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}
}
