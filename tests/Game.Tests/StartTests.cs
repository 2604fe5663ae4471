using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Player;
using UnityEngine;
using Xunit;

// Tests that drive the engine (all static) run alone, apart from every other test.
[CollectionDefinition("Player", DisableParallelization = true)]
public class PlayerCollection { }

// Job 1 through the host: the first scene starts the game, the login screen shows, the new player is named.
[Collection("Player")]
public class StartTests
{
	static string Assets([CallerFilePath] string file = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../../Assets")); }

	[Fact]
	public void StartShowsLoginAndNamesTheNewPlayer()
	{
		string home = Directory.GetCurrentDirectory(), run = Directory.CreateTempSubdirectory("start-").FullName;
		var player = new PlayerCore();
		Application.dataPath = Assets();
		Directory.SetCurrentDirectory(run);
		try
		{
			player.Start();
			Assert.Contains("startButton", player.Run("screen"));
			Assert.NotNull(PlayerCore.Find("UI Root/Camera/login(Clone)/startButton"));
			player.Run("wait 3s"); // the save writes its queued updates every 60 frames
			string nick;
			using (var db = new SqliteConnection("Data Source=" + Path.Combine(run, "RunAssets", "game1.db")))
			{
				db.Open();
				SqliteCommand q = db.CreateCommand();
				q.CommandText = "select nick from user_info";
				nick = (string)q.ExecuteScalar();
			}
			XElement names = XElement.Load(Path.Combine(Assets(), "Resources", "data", "rolename.xml"));
			Assert.Contains(nick, from p in names.Elements("prefix") from n in names.Elements("name") select p.Value + n.Value);
		}
		finally
		{
			player.Stop();
			Directory.SetCurrentDirectory(home);
			SqliteConnection.ClearAllPools();
			Directory.Delete(run, true);
		}
	}
}
