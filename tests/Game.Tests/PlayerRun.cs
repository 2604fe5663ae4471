extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using Player;
using UnityEngine;

// One run of the Player's core in a temp folder of its own (RunAssets/ there), with the server stand-in in this
// process on a free port, or with no server: config/main.lua then gets a port where nothing listens.
public sealed class PlayerRun : IDisposable
{
	public readonly PlayerCore Player = new PlayerCore();
	public readonly string Dir = Directory.CreateTempSubdirectory("player-").FullName;
	public server::GameServer.Server Server;
	readonly string home = Directory.GetCurrentDirectory();

	/// <summary>The text of the label at path.</summary>
	public static string Text(string path) { return PlayerCore.Find(path).GetComponent<UILabel>().text; }

	/// <summary>The path of the piece at cell x, y, as the Player names it (quoted, for a drag).</summary>
	public static string Piece(int x, int y) { return "\"UI Root/Camera/game/board/pieces/" + GameController.instObj.GetElement(x, y).root.name + "\""; }

	public static string Assets([CallerFilePath] string file = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../../Assets")); }

	public PlayerRun()
	{
		Application.dataPath = Assets();
		Directory.SetCurrentDirectory(Dir);
	}

	/// <summary>Starts the server stand-in on a free port, with its state file in the run's folder.</summary>
	public server::GameServer.Server StartServer(int minVersion = 1)
	{
		Server = new server::GameServer.Server(0, Path.Combine(Dir, "server-state.json"), minVersion);
		Server.Start();
		return Server;
	}

	/// <summary>Points the game at the server (GAME_SERVER_PORT, read by config/main.lua) and starts the player.</summary>
	public void Start()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", (Server != null ? Server.Port : FreePort()).ToString());
		Player.Start();
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>Runs SQL on the save (RunAssets/game1.db; before the first start, a copy of game.db) with values
	/// @a0, @a1, ...; returns the first column of the first row.</summary>
	public object Db(string sql, params object[] values)
	{
		string save = Path.Combine(Dir, "RunAssets", "game1.db");
		if (!File.Exists(save))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(save));
			File.Copy(Path.Combine(Assets(), "StreamingAssets", "game.db"), save);
		}
		using (var db = new SqliteConnection("Data Source=" + save))
		{
			db.Open();
			SqliteCommand q = db.CreateCommand();
			q.CommandText = sql;
			for (int i = 0; i < values.Length; i++) q.Parameters.AddWithValue("@a" + i, values[i]);
			return q.ExecuteScalar();
		}
	}

	public void Dispose()
	{
		Player.Stop();
		Server?.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
		Directory.SetCurrentDirectory(home);
		SqliteConnection.ClearAllPools();
		Directory.Delete(Dir, true);
	}
}
