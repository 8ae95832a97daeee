// Part of the game-server stand-in: the console program. Usage:
//   GameServer [--http 127.0.0.1:5080] [--master 127.0.0.1:9933] [--game 127.0.0.1:9934] [--version 1.0.0]
//              [--maintenance "<text>"] [--news 1]
// It runs until Ctrl+C or SIGTERM.
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			Server server = new Server(Options.Parse(args));
			server.Start();
			Console.WriteLine("listening on " + server.HttpURL + " (http)");
			Console.WriteLine("listening on " + server.Master.Address + " (master)");
			Console.WriteLine("listening on " + server.Game.Address + " (game)");
			ManualResetEvent done = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
			done.WaitOne();
			server.Stop();
		}
	}
}
