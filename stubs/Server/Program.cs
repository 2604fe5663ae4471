// Stand-in for the game server: the program that runs it with its settings until it is killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>Settings: GAME_SERVER_PORT (9100, as config/main.lua), SERVER_STATE (RunAssets/server-state.json), SERVER_MIN_VERSION (1; above 1 blocks the client).</summary>
		public static void Main()
		{
			Server server = new Server(Setting("GAME_SERVER_PORT", 9100), Environment.GetEnvironmentVariable("SERVER_STATE") ?? "RunAssets/server-state.json",
				Setting("SERVER_MIN_VERSION", 1));
			server.Start();
			Console.WriteLine("game server listening on 127.0.0.1:" + server.Port + ", state " + server.StatePath);
			Thread.Sleep(Timeout.Infinite);
		}

		static int Setting(string name, int value) => int.TryParse(Environment.GetEnvironmentVariable(name), out int v) ? v : value;
	}
}
