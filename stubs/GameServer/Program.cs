// The game-server stand-in's command line: GameServer [port]; without a port, the port of TALRORA_SERVER (default 8765).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8765;
			string setting = Environment.GetEnvironmentVariable("TALRORA_SERVER");
			if (args.Length > 0) port = int.Parse(args[0]);
			else if (!string.IsNullOrEmpty(setting)) port = new Uri(setting).Port;
			var server = new Server();
			server.Log = Console.WriteLine;
			server.Start(port);
			Console.WriteLine("game-server stand-in listening on " + server.BaseAddress);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
