extern alias server;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Player;

// Jobs 2-4 through the host and the server stand-in: logging in online, playing offline, the version block.
[Collection("Player")]
public class LoginTests
{
	const string StartButton = "tap \"UI Root/Camera/login(Clone)/startButton\"";

	// A save from an earlier session: level 1 won with 3 stars, its battle log not yet sent.
	static void SaveWithLevelOneWon(PlayerRun run)
	{
		run.Db("insert into battle(game_id, star, score, step) values(@a0, @a1, @a2, @a3)", 1, 3, 5000, 20);
		run.Db("insert into battle_log values(@a0, @a1, @a2, @a3, @a4, @a5, @a6, @a7, @a8, @a9)", 17971690000001L, 1, 5000, 3, 1, 20, 1797169000, 60, 0, 3);
	}

	[Fact]
	public void OnlineNewPlayerGetsTheServersCopyAndTheIntro()
	{
		using (var run = new PlayerRun())
		{
			server::GameServer.Role role = run.StartServer().State.Login("device-1"); // the role the server keeps for this device
			role.Coins = 500;
			role.Items[31] = 3;
			run.Start();
			Assert.Equal("", run.Player.Run(StartButton));
			Assert.Equal("CG", Application.loadedLevelName);
			run.Player.Stop(); // the save writes its queue
			Assert.Equal((long)role.Id, run.Db("select id from user_info"));
			Assert.Equal(500L, run.Db("select money from user_info"));
			Assert.Equal(3L, run.Db("select count from item where item_id = @a0", 31));
		}
	}

	[Fact]
	public void OnlineReturningPlayerUploadsTheLogsAndGoesToTheMainMap()
	{
		using (var run = new PlayerRun())
		{
			SaveWithLevelOneWon(run);
			server::GameServer.Server server = run.StartServer();
			run.Start();
			Assert.Equal("", run.Player.Run(StartButton));
			Assert.Equal("main", Application.loadedLevelName);
			Assert.NotNull(MainController.instObj);
			Assert.Empty(Host.Exceptions);
			Assert.Equal(3, server.State.Roles[server.State.Devices["device-1"]].Stars);
			run.Player.Stop();
			Assert.Equal(1L, run.Db("select state from battle_log"));
			Assert.Equal(3L, run.Db("select star from battle where game_id = @a0", 1));
		}
	}

	// The server lost while logs wait to go up (a challenge's score here): the next upload once it is back takes them.
	[Fact]
	public void LogsLeftWhenTheConnectionDroppedGoUpOnceTheServerIsBack()
	{
		using (var run = new PlayerRun())
		{
			SaveWithLevelOneWon(run);
			server::GameServer.Server server = run.StartServer();
			run.Start();
			Assert.Equal("", run.Player.Run(StartButton));
			server.Stop();
			run.Player.Run("wait 1s");
			SqliteManager.Instance.InsertChallengeLogData(new ChallengeLog { battle_id = 1, boss_id = 1, score = 25, time = 1797169000 });
			SqliteManager.Instance.UploadServer(false); // as the main map does back from a level
			run.Player.Run("wait 7s");
			server.Start();
			SqliteManager.Instance.UploadServer(false);
			run.Player.Run("wait 7s");
			Assert.Single(server.State.Roles[server.State.Devices["device-1"]].BossScores);
			Assert.Empty(Host.Exceptions);
		}
	}

	// The server's address set again while connected (config/main.lua's SetConnectInfo): the new connection carries the requests.
	[Fact]
	public void AddressSetAgainWhileConnectedKeepsTheNewConnection()
	{
		using (var run = new PlayerRun())
		{
			SaveWithLevelOneWon(run);
			server::GameServer.Server server = run.StartServer();
			run.Start();
			Assert.Equal("", run.Player.Run(StartButton));
			run.Player.Run("wait 6s"); // past the 5 s between connection attempts
			LuaNetScript.SetConnectInfo("127.0.0.1", server.Port);
			run.Player.Run("wait 1s");
			FriendManager.FindFriend(1001);
			run.Player.Run("wait 1s");
			Assert.Equal("小明", FriendManager.GetFindFriend()?.roleName);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void OfflineGoesOnFromTheLocalSave()
	{
		using (var run = new PlayerRun())
		{
			SaveWithLevelOneWon(run);
			run.Start();
			Assert.Equal("", run.Player.Run(StartButton));
			Assert.Equal("main", Application.loadedLevelName);
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.Equal(0L, run.Db("select state from battle_log")); // kept for the next login
		}
	}

	[Fact]
	public void VersionBlockShowsTheTipWhoseButtonOpensTheDownloadAddress()
	{
		using (var run = new PlayerRun())
		{
			run.StartServer(minVersion: 2);
			run.Start();
			Assert.Equal("", run.Player.Run(StartButton));
			Assert.Equal("login", Application.loadedLevelName);
			Assert.Equal("", run.Player.Run("tap \"UI Root/Camera/gui/versiontip/update\""));
			string url = File.ReadLines(Path.Combine(PlayerRun.Assets(), "Resources", "data", "downloadurl.txt")).First().Split('=')[1];
			Assert.Equal(url, Application.openedURLs.Last());
		}
	}
}
