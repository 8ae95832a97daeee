using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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

	/// <summary>Runs frames of 1/30 s, a few times faster than real time, until done or the game time runs out.</summary>
	public bool Run(Func<bool> done, float maxSeconds = 20f)
	{
		for (float t = 0; t < maxSeconds; t += 1f / 30)
		{
			Engine.Step(1f / 30);
			if (done()) return true;
			Thread.Sleep(3);
		}
		return false;
	}

	public void Wait(float seconds) { Run(() => false, seconds); }

	public bool RunToScene(string scene, float maxSeconds = 20f) { return Run(() => Engine.SceneName == scene && SceneManager.CurrentSceneName == scene, maxSeconds); }

	/// <summary>The active component of type T, the latest one when there are several.</summary>
	public T Find<T>() where T : class { return Engine.ActiveComponents<T>().LastOrDefault(); }

	public List<string> Texts() { return Engine.ActiveComponents<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.text).ToList(); }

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
