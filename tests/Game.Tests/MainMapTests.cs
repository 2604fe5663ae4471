/*
 * Drives the main map through the Player host. Each test writes a save (and, online, a server
 * role) before run.Start, logs in, then taps UI paths and checks labels, the loaded scene and the
 * save. MainMap prepares a returning player and waits for the main scene. Nodes and Notice read
 * what the map and the notices show, and SetUpEnergy fixes the energy and its refill clock. Every
 * test ends by checking that the host caught no exceptions; the shared "Player" collection keeps
 * these runs from overlapping with the other player tests.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using Xunit;
using Player;
using static PlayerRun;

// Jobs 6-10 through the host: the back key and the app's pause, the world map, the top bar, the settings, starting a level.
[Collection("Player")]
public class MainMapTests
{
	const string Logic = "UI Root/Camera/gui/main_logic/";

	const string Begin = "UI Root/gui/main_begin/";

	// A returning player on the main map with levels 1..won won with the given stars (400 points a star), at level won + 1,
	// worlds up to world open, the energy and the coins: offline from the save, or online from the server's copy, with the server's
	// seeded players 1001-1003 as friends.
	static PlayerRun MainMap(int won = 1, int stars = 3, int world = 1, int money = 0, bool online = false, int energy = 30)
	{
		// The constructor points Application.dataPath at the assets and moves the current
		// directory into the run's own temp folder.
		var run = new PlayerRun();
		if (online)
		{
			// The role is made for "device-1", the device id the tests use to look up the server's
			// state; its battle records mirror the local rows below.
			server::GameServer.Role role = run.StartServer().State.Login("device-1");
			for (int i = 1; i <= won; i++)
				role.Battles[(ulong)i] = new server::GameServer.BattleRec { GameId = i, Result = 1, AddStar = stars, Score = 400 * stars };
			role.Coins = money;
			role.Friends.AddRange(new[] { 1001, 1002, 1003 });
		}
		// The local rows are written online too, so both modes start from the same won levels: won
		// 20, stars 1 gives 20 rows scored 400.
		for (int i = 1; i <= won; i++)
			run.Db("insert into battle(game_id, star, score, step) values(@a0, @a1, @a2, @a3)", i, stars, 400 * stars, 20);
		// The current level is the one after the last won: won 20 puts the player on level 21.
		run.Db("update user_info set level = @a0, OpenWorldID = @a1, money = @a2", won + 1, world, money);
		SetUpEnergy(run, energy);
		run.Start();
		Assert.Equal("", run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\""));
		// Polls at most ten times, a second each, while the login scene stays up; it ends as soon
		// as the scene changes.
		for (int i = 0; i < 10 && Application.loadedLevelName == "login"; i++) run.Player.Run("wait 1s"); // the server's replies
		// Fails here if the login never left its scene within those waits.
		Assert.Equal("main", Application.loadedLevelName);
		return run;
	}

	// The level nodes shown: number, stars, or "lock".
	static string[] Nodes()
	{
		// The true flag includes inactive nodes; a node counts only if its parent is active. With
		// btn_start active it reads "level:stars", counting active star0..star2, so level 21 with
		// none gives "21:0"; otherwise "lock".
		return PlayerCore.Find(Logic + "panel/map/nodes").GetComponentsInChildren<SelectMap>(true)
			.Select(s => s.transform.parent).Where(n => n.gameObject.activeSelf)
			.Select(n => n.Find("btn_start").gameObject.activeSelf
				? n.Find("level").GetComponent<UILabel>().text + ":" + Enumerable.Range(0, 3).Count(i => n.Find("star" + i).gameObject.activeSelf)
				: "lock").ToArray();
	}

	[Fact]
	public void WorldMapShowsTheNodesAndGoesBetweenTheOpenedWorlds()
	{
		// Level 21 is the first node of world 2, so that map shows it with no stars; world 1 holds
		// levels 1-20.
		using (var run = MainMap(won: 20, stars: 1, world: 2))
		{
			Assert.Equal(new[] { "21:0", "lock", "lock" }, Nodes().Take(3));
			Assert.Equal("0/30", Text(Logic + "stars/count"));
			Assert.NotNull(PlayerCore.Find(Logic + "panel/map/nodes/gui/main_mapnode/light")); // the current level
			Assert.NotNull(PlayerCore.Find(Logic + "panel/map/nodes/gui/MyHead"));
			LogicController.instObj.ShowHand(21); // the hand on the current level's node
			Assert.NotNull(PlayerCore.Find(Logic + "panel/map/nodes/gui/main_mapnode/gui/arrow"));
			run.Player.Run("tap \"" + Logic + "left\"");
			// Levels 1-20 each won with 1 star read "1:1" through "20:1", and the count is 20 of
			// 60, three a level.
			Assert.Equal(Enumerable.Repeat(1, 20).Select((s, i) => (i + 1) + ":" + s), Nodes());
			Assert.Equal("20/60", Text(Logic + "stars/count"));
			// There is no left button on the first world.
			Assert.Null(PlayerCore.Find(Logic + "left"));
			run.Player.Run("tap \"" + Logic + "right\"");
			Assert.Equal("21:0", Nodes()[0]);
			// The world carousel: a card a world; a tap on world 1's card opens its map.
			run.Player.Run("tap \"" + Logic + "world\"");
			// The carousel replaces the logic panel; a tap on a card's panel opens that world's
			// map again.
			Assert.Null(PlayerCore.Find("UI Root/Camera/gui/main_logic"));
			Assert.Equal(new[] { "甜品岛", "冰淇淋山" }, PlayerCore.Find("UI Root/Camera/gui/mainmap/panel/grid").GetComponentsInChildren<UILabel>().Select(l => l.text));
			run.Player.Run("tap \"UI Root/Camera/gui/mainmap/left\"");
			Assert.Equal("20/60", Text("UI Root/Camera/gui/mainmap/stars"));
			run.Player.Run("tap \"UI Root/Camera/gui/mainmap/panel\"");
			Assert.Null(PlayerCore.Find("UI Root/Camera/gui/mainmap"));
			Assert.Equal("1:1", Nodes()[0]);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void LevelNodeOpensTheStartScreenWhoseItemsAndStartCheckTheCoins()
	{
		// Online, so the start screen gets the friends' ranking from the seeded players 1001-1003.
		using (var run = MainMap(won: 11, stars: 3, money: 400, online: true))
		{
			run.Player.Run("tap \"" + Logic + "panel/map/nodes/gui/main_mapnode/btn_start\""); // level 1
			run.Player.Run("wait 1s");
			Assert.Equal("1", Text(Begin + "level"));
			Assert.Equal("消除足够数量目标", Text(Begin + "goal/title"));
			// The friends' ranking (server 117): 大熊 1600, 阿花 1300, the player 1200, 小明 1000.
			Assert.Equal(new[] { "1600", "1300", "1200", "1000" }, PlayerCore.Find(Begin + "rank/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "score").Select(l => l.text));
			// The player's 1200 is 400 points times 3 stars from MainMap, third between 1300 and
			// 1000.
			Assert.Equal("3", Text(Begin + "rank/me/rank"));
			// Item 3 opens at level 23; items 1 (200) and 2 (300) together cost more than the 400 coins.
			Assert.Equal("23关解锁", Text(Begin + "prices/3/num"));
			run.Player.Run("tap \"" + Begin + "items/1/gui/useitem1\"");
			Assert.Equal("已选择", Text(Begin + "prices/1/num"));
			// Item 1 is selected at 200; adding item 2's 300 would need 500 of the 400 coins.
			Assert.Equal("200", Text(Begin + "price/value"));
			run.Player.Run("tap \"" + Begin + "items/2/gui/useitem2\"");
			Assert.Equal("金币不足，是否购买金币？", Text(Begin + "gui/tipsbig/Label"));
			run.Player.Run("tap \"" + Begin + "gui/tipsbig/close\"");
			// Item 2 stays unselected after the tip closes, so its label still shows its price.
			Assert.Equal("300", Text(Begin + "prices/2/num"));
			run.Player.Run("tap \"" + Begin + "start\"");
			Assert.Equal("battle", Application.loadedLevelName);
			Assert.Equal(1, GameController.SceneID);
			// Only the first item's selection reaches the battle.
			Assert.Equal(new[] { true, false, false }, StartBattleController.mSelectItem);
			Assert.Empty(Host.Exceptions);
		}
	}

	// The text of the newest notice (PopManager.showNotice); it goes in 5 s: a test waits that long before the next one.
	static string Notice() { return Object.FindObjectsOfType<PopNotice>().Last().transform.Find("Sprite/txt").GetComponent<UILabel>().text; }

	static void SetUpEnergy(PlayerRun run, int energy)
	{
		int now = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// The refill time puts each missing point 360 s away: energy 28 gives now + 720, full
		// again in twelve minutes.
		run.Db("update user_info set energy = @a0, replay_energy_time = @a1", energy, now + (30 - energy) * 360);
	}

	[Fact]
	public void BackKeyOpensAndClosesTheQuitDialogAndAPausedAppStopsTheMusicAndRegainsEnergyOnResume()
	{
		using (var run = new PlayerRun())
		{
			// Built directly rather than through MainMap: level 1 won with 3 stars and 1200
			// points, offline.
			run.Db("insert into battle(game_id, star, score, step) values(1, 3, 1200, 20)");
			SetUpEnergy(run, 28);
			run.Start();
			run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
			run.Player.Run("key back");
			Assert.Equal("真的要退出三消游戏了吗？", Text("UI Root/gui/closegame/txt"));
			run.Player.Run("key back");
			Assert.Null(PlayerCore.Find("UI Root/gui/closegame"));
			// A second press closes the dialog; a third opens it again so that cancel can be
			// checked as well.
			run.Player.Run("key back");
			run.Player.Run("tap \"UI Root/gui/closegame/cancel\"");
			Assert.Null(PlayerCore.Find("UI Root/gui/closegame"));
			// In the background the music stands still; six minutes there give a point of energy back on return.
			AudioSource music = MusicManager.instObj._BackgroundMusic;
			Assert.True(music.isPlaying);
			run.Player.Run("pause");
			Assert.False(music.isPlaying);
			// Moving the refill time back 360 s counts as six minutes in the background.
			UserModel.replayEnergyTime -= 360;
			run.Player.Run("wait 30");
			// While paused the bar stays at 28/30; the point shows only after resume.
			Assert.Equal("28/30", Text("UI Root/Camera/gui/main_buttom/energy/value"));
			run.Player.Run("resume");
			Assert.True(music.isPlaying);
			run.Player.Run("wait 1s");
			Assert.Equal("29/30", Text("UI Root/Camera/gui/main_buttom/energy/value"));
			// In battle the back key pauses the level.
			run.Player.Run("tap \"" + Logic + "panel/map/nodes/gui/main_mapnode/btn_start\"");
			run.Player.Run("tap \"" + Begin + "start\"");
			run.Player.Run("key back");
			Assert.NotNull(PlayerCore.Find("UI Root/gui/battle_pause"));
			Assert.Null(PlayerCore.Find("UI Root/gui/closegame"));
			run.Player.Run("tap \"UI Root/gui/battle_pause/quit\"");
			run.Player.Run("key back");
			// OK quits, which the host reports as the Player's output.
			Assert.Equal("the game quit\n", run.Player.Run("tap \"UI Root/gui/closegame/ok\""));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TopBarFollowsEnergyDiamondsAndCoinsAndOpensTheEnergyPanelAndTheShopsTabs()
	{
		using (var run = new PlayerRun())
		{
			run.Db("insert into battle(game_id, star, score, step) values(1, 3, 1200, 20)");
			// rmb and money are the diamonds and coins shown on the bar.
			run.Db("update user_info set rmb = 20, money = 500");
			SetUpEnergy(run, 25);
			run.Start();
			run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
			const string Bar = "UI Root/Camera/gui/main_buttom/";
			// Energy, diamonds and coins are read in that order from the bar's value labels.
			Assert.Equal(new[] { "25/30", "20", "500" }, new[] { "energy", "rmb", "money" }.Select(b => Text(Bar + b + "/value")));
			run.Player.Run("tap \"" + Bar + "energy\"");
			run.Player.Run("tap \"UI Root/Camera/gui/BuyEnergy/add\""); // the first refill is free
			Assert.Equal("30/30", Text(Bar + "energy/value"));
			run.Player.Run("tap \"UI Root/Camera/gui/BuyEnergy/close\"");
			run.Player.Run("tap \"" + Bar + "rmb\"");
			Assert.True(PlayerCore.Find("UI Root/Camera/gui/Shop/tabs/diamonds").GetComponent<UIToggle>().value);
			run.Player.Run("tap \"UI Root/Camera/gui/Shop/close\"");
			run.Player.Run("tap \"" + Bar + "money\"");
			Assert.True(PlayerCore.Find("UI Root/Camera/gui/Shop/tabs/coins").GetComponent<UIToggle>().value);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void SettingsCheckTheNewNameAndKeepNameHeadSoundAndMusicInTheSave()
	{
		using (var run = MainMap())
		{
			const string Set = "UI Root/Camera/gui/main_set/";
			run.Player.Run("tap \"" + Logic + "set\"");
			// Each rejected name shows its notice and keeps the name mask open; the 6 s wait
			// outlasts the 5 s notice so the next read finds the new one.
			foreach (var (name, notice) in new[] { ("", "名字不能为空"), ("a b", "名字不能包含空格"), ("大笨蛋", "名字包含不允许使用的词语"), ("a_b!", "名字只能使用汉字、字母和数字") })
			{
				run.Player.Run("type \"" + Set + "name\" " + name);
				run.Player.Run("tap \"" + Set + "name\"");
				run.Player.Run("tap \"" + Set + "namemask\"");
				Assert.Equal(notice, Notice());
				Assert.NotNull(PlayerCore.Find(Set + "namemask"));
				run.Player.Run("wait 6s");
			}
			// A valid name closes the mask.
			run.Player.Run("type \"" + Set + "name\" 小猫Ann7");
			run.Player.Run("tap \"" + Set + "namemask\"");
			Assert.Null(PlayerCore.Find(Set + "namemask"));
			run.Player.Run("tap \"" + Set + "head\"");
			run.Player.Run("tap \"" + Set + "heads/2\"");
			Assert.Equal("head02", PlayerCore.Find(Set + "head/icon").GetComponent<UISprite>().spriteName);
			run.Player.Run("tap \"" + Set + "sound\"");
			Assert.Equal("音效已关闭", Notice());
			run.Player.Run("wait 6s");
			run.Player.Run("tap \"" + Set + "music\"");
			Assert.Equal("音乐已关闭", Notice());
			run.Player.Run("tap \"" + Set + "about\"");
			run.Player.Run("tap \"UI Root/Camera/gui/about/close\"");
			Assert.Null(PlayerCore.Find("UI Root/Camera/gui/about"));
			// The queued writes reach game1.db only after this wait, so the save is read
			// afterwards.
			run.Player.Run("wait 61"); // the save's queued writes
			// One tap each turned sound and music off, stored as 0.
			Assert.Equal("小猫Ann7 head02 0 0", run.Db("select nick || ' ' || head || ' ' || sound || ' ' || music from user_info"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void StartShortOfEnergyOpensTheEnergyPanelWhoseAddFriendFromABattleOpensTheFriendsOnce()
	{
		// Energy 8 allows one start of level 2 and leaves 3, so a start costs 5 here.
		using (var run = MainMap(won: 2, energy: 8))
		{
			run.Player.Run("tap \"" + Logic + "panel/map/nodes/gui/main_mapnode[2]/btn_start\"");
			Assert.Equal("2", Text(Begin + "level"));
			run.Player.Run("tap \"" + Begin + "start\"");
			Assert.Equal("battle", Application.loadedLevelName);
			// 3 energy left: replaying the level from the pause panel finds too little for another start.
			run.Player.Run("key back");
			run.Player.Run("tap \"UI Root/gui/battle_pause/replay\"");
			run.Player.Run("tap \"" + Begin + "start\"");
			// The start screen gives way to the energy panel when energy is short.
			Assert.Null(PlayerCore.Find("UI Root/gui/main_begin"));
			run.Player.Run("tap \"UI Root/gui/BuyEnergy/friends\"");
			// Offline there are no friends, so the request panel shows its empty state with an
			// add-friend button.
			run.Player.Run("tap \"UI Root/gui/requestEnergy/none/addFriend\""); // no friend to ask
			// Add-friend leaves the battle for the main map with the friends panel open.
			Assert.Equal("main", Application.loadedLevelName);
			Assert.NotNull(PlayerCore.Find("UI Root/Camera/gui/Friend"));
			// The friends open that once, not on each later return to the map.
			run.Player.Run("tap \"UI Root/Camera/gui/Friend/close\"");
			run.Player.Run("tap \"UI Root/Camera/gui/main_buttom/energy\"");
			// The free refill restores energy so level 2 can be started again.
			run.Player.Run("tap \"UI Root/Camera/gui/BuyEnergy/add\"");
			run.Player.Run("tap \"UI Root/Camera/gui/BuyEnergy/close\"");
			run.Player.Run("tap \"" + Logic + "panel/map/nodes/gui/main_mapnode[2]/btn_start\"");
			run.Player.Run("tap \"" + Begin + "start\"");
			run.Player.Run("key back");
			run.Player.Run("tap \"UI Root/gui/battle_pause/quit\"");
			Assert.Equal("main", Application.loadedLevelName);
			// Coming back from this second battle does not open the friends again.
			Assert.Null(PlayerCore.Find("UI Root/Camera/gui/Friend"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
