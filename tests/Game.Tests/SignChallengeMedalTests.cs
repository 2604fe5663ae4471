extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Player;
using static PlayerRun;

// Jobs 29-31 through the host and the server stand-in: the daily sign-in, the boss challenge, the medals.
[Collection("Player")]
public class SignChallengeMedalTests
{
	const string StartButton = "tap \"UI Root/Camera/login(Clone)/startButton\"";
	const string Sign = "tap \"UI Root/Camera/gui/Sign/";

	// The server's role of this device with levels 1 to n-1 won, so the player logs in at level n.
	static server::GameServer.Role AtLevel(PlayerRun run, int n)
	{
		server::GameServer.Role role = run.StartServer().State.Login("device-1");
		for (int g = 1; g < n; g++) role.Battles[(ulong)g] = new server::GameServer.BattleRec { GameId = g, Result = 1, AddStar = 3, Score = 5000 };
		return role;
	}

	// Waits (up to 20 s) for the server's replies: the machine may be busy.
	static void Until(PlayerRun run, Func<bool> done)
	{
		for (int i = 0; i < 40 && !done(); i++) run.Player.Run("wait 0.5s");
	}

	[Fact]
	public void SignInOpensByItselfFromLevel9SignsTodayAndMakesUpADay()
	{
		using (var run = new PlayerRun())
		{
			server::GameServer.Role role = AtLevel(run, 9);
			role.Rmb = 15;
			run.Start();
			run.Player.Run(StartButton);
			Until(run, () => PlayerCore.Screen().Contains("gui/Sign"));
			string screen = PlayerCore.Screen();
			Assert.Contains("gui/Sign", screen);
			Assert.DoesNotContain("btn_close", screen);   // opened by itself: no close until signed
			run.Player.Run(Sign + "btn_sign\"");
			Until(run, () => role.LastSign != 0);
			Assert.Equal(server::GameServer.State.Day(DateTime.Today), role.LastSign);
			Assert.Contains("btn_close", PlayerCore.Screen());
			run.Player.Run(Sign + "grid/signitem_6\"");   // hides the tip of the next day
			run.Player.Run(Sign + "grid/signitem_6\"");   // day 7: two rewards in the tip
			Assert.Contains("x10", PlayerCore.Screen());
			run.Player.Run(Sign + "btn_close\"");
			run.Player.Run("tap \"UI Root/Camera/gui/main_logic/sign\"");       // the map's sign button opens it again
			Assert.NotNull(PlayerCore.Find("UI Root/Camera/gui/Sign/btn_buqian"));
			if (DateTime.Today.Day > 2)
			{
				run.Player.Run(Sign + "btn_buqian\"");   // a missed day for 10 diamonds
				Until(run, () => role.SignDays == 2);
				run.Player.Run(Sign + "btn_buqian\"");   // the next for 20: 5 left, the shortfall tip
				Assert.NotNull(PlayerCore.Find("UI Root/Camera/gui/Sign/gui/tipsbig"));
				Assert.Equal(15, TipsbigController.rmb);
			}
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.Equal(2L, run.Db("select sign_status from user_info"));
			Assert.Equal(200L, run.Db("select money from user_info"));   // day 1: 200 coins
			if (DateTime.Today.Day <= 2) return;
			Assert.Equal(2, role.SignDays);
			Assert.Equal(5L, run.Db("select rmb from user_info"));
			Assert.Equal(1L, run.Db("select count from item where item_id = @a0", 31));   // day 2: an energy bottle
		}
	}

	[Fact]
	public void ChallengeGivesADayChestAndTheWeekAwardAndStartsTheBossLevel()
	{
		const string Challenge = "tap \"UI Root/Camera/gui/challenge/";
		using (var run = new PlayerRun())
		{
			server::GameServer.Role role = AtLevel(run, 26);
			for (int i = 0; i < 7; i++) run.Server.State.Befriend(role, run.Server.State.Login("friend-" + i));
			role.BossScores[1] = new[] { 25, server::GameServer.State.Now };   // today's medals
			run.Start();
			run.Player.Run(StartButton);
			Until(run, () => Application.loadedLevelName == "main");
			run.Player.Run("tap \"UI Root/Camera/gui/main_logic/fight\"");
			Until(run, () => PlayerCore.Screen().Contains("per \"26%\""));   // 8 in the ranking, all at or below: 16 of 60
			Assert.Contains("count \"1000\"", PlayerCore.Screen());         // the week's 500 coins, twice
			run.Player.Run(Challenge + "chests/0\"");                        // 10 medals: 500 coins
			run.Player.Run(Challenge + "week/award/get\"");
			Until(run, () => role.WeekAward != 0);
			Assert.Equal(1, role.DayAwards[server::GameServer.State.Day(DateTime.Today)]);
			run.Player.Run(Challenge + "rank\"");                            // the medal ranking: the 8, the player first
			Assert.Equal(8, PlayerCore.Find("UI Root/Camera/gui/challenge/rankPanel/grid").transform.childCount);
			Assert.Equal("25", Text("UI Root/Camera/gui/challenge/rankPanel/grid/gui/FriendItem/starScore"));
			run.Player.Run(Challenge + "start\"");
			Until(run, () => Application.loadedLevelName == "battle");
			Assert.Equal(9999, GameController.SceneID);
			run.Player.Stop();
			Assert.Equal(1500L, run.Db("select money from user_info"));
			Assert.Equal(10L, run.Db("select rmb from user_info"));
		}
	}

	[Fact]
	public void YesterdaysLastChestTakenTheChallengeShowsTodaysMedalsAndChests()
	{
		const string Challenge = "UI Root/Camera/gui/challenge/";
		using (var run = new PlayerRun())
		{
			server::GameServer.Role role = AtLevel(run, 26);
			role.BossScores[1] = new[] { 25, server::GameServer.State.Now };   // today's medals
			int yesterday = server::GameServer.State.Day(DateTime.Today.AddDays(-1));
			role.DayAwards[yesterday] = 3;
			run.Start();
			run.Player.Run(StartButton);
			Until(run, () => Application.loadedLevelName == "main");
			UserModel.lastMedal = 60;        // a challenge begun yesterday and won after midnight: yesterday's 60 medals,
			UserModel.lastMedalAward = 3;    // three of its four chests taken
			run.Player.Run("tap \"UI Root/Camera/gui/main_logic/fight\"");
			Assert.Equal("60", Text(Challenge + "medal/count"));
			run.Player.Run("tap \"" + Challenge + "chests/3\"");              // yesterday's last chest
			Until(run, () => role.DayAwards[yesterday] == 4);
			Assert.Equal("25", Text(Challenge + "medal/count"));               // then today's
			run.Player.Run("tap \"" + Challenge + "chests/0\"");              // today's first chest
			Until(run, () => role.DayAwards.Count > 1);
			Assert.Equal(1, role.DayAwards[server::GameServer.State.Day(DateTime.Today)]);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TheMedalPanelShowsTheStoredLevelsAndMedalSevenRaisesTheEnergyMaximum()
	{
		const string Medals = "UI Root/Camera/gui/challenge/medals/";
		using (var run = new PlayerRun())
		{
			AtLevel(run, 26);
			run.Db("update medal set exp = @a0 where [index] = @a1", 30, 7);   // level 2 of 4 (10, 30, 60, 100): 10 more energy
			run.Db("update medal set exp = @a0 where [index] = @a1", 25, 3);   // level 1, 15 of the 20 to level 2
			run.Start();
			run.Player.Run(StartButton);
			Until(run, () => Application.loadedLevelName == "main");
			Assert.EndsWith("/40", Text("UI Root/Camera/gui/main_buttom/energy/value"));
			run.Player.Run("tap \"UI Root/Camera/gui/main_logic/fight\"");
			run.Player.Run("tap \"UI Root/Camera/gui/challenge/statues\"");
			Assert.NotNull(PlayerCore.Find(Medals + "items/7/stars/2/light"));
			Assert.Null(PlayerCore.Find(Medals + "items/7/stars/3/light"));
			run.Player.Run("tap \"" + Medals + "items/3\"");
			Assert.Equal("Lv.1", Text(Medals + "tip/level"));
			Assert.Equal("75%", Text(Medals + "tip/progress/label"));
			run.Player.Run("tap \"" + Medals + "items/1\"");   // hides the tip
			run.Player.Run("tap \"" + Medals + "items/1\"");
			Assert.Equal("该神像暂未激活", Text(Medals + "tip/des"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TheBossLevelPlaysToItsResultAndAddsMedalExpToTheStoredExp()
	{
		const string Challenge = "UI Root/Camera/gui/challenge/";
		using (var run = new PlayerRun())
		{
			AtLevel(run, 26);
			run.Db("update medal set exp = @a0 where [index] = @a1", 9, 3);   // medal 3, the boss level's, 1 short of level 1
			run.Start();
			run.Player.Run(StartButton);
			Until(run, () => Application.loadedLevelName == "main");
			run.Player.Run("tap \"UI Root/Camera/gui/main_logic/fight\"");
			run.Player.Run("tap \"" + Challenge + "start\"");
			Until(run, () => Application.loadedLevelName == "battle");
			run.Player.Run("wait 5s");
			// 30 swaps, each the one the board offers nearest the boss (4, 4), so lines hit it; then the result. An offered
			// swap that is undone (no step taken, e.g. two specials side by side) is not tried again on that board.
			var undone = new HashSet<(int, int, int, int)>();
			for (int i = 0; i < 60 && PlayerCore.Find("UI Root/Camera/gui/challengedone") == null; i++)
			{
				GameController g = GameController.instObj;
				var swap = Enumerable.Range(0, g.GetSwapCount()).Select(s => { g.GetSwap(s, out int x1, out int y1, out int x2, out int y2); return (x1, y1, x2, y2); })
					.Where(s => !undone.Contains(s)).OrderBy(s => Math.Abs(s.x1 + s.x2 - 8) + Math.Abs(s.y1 + s.y2 - 8)).ToList();
				string steps = Text("UI Root/Camera/ui/counter");
				if (swap.Count > 0)
					run.Player.Run("drag " + Piece(swap[0].x1, swap[0].y1) + " " + Piece(swap[0].x2, swap[0].y2));
				run.Player.Run("wait 1s");
				if (swap.Count > 0 && Text("UI Root/Camera/ui/counter") == steps) undone.Add(swap[0]);
				else undone.Clear();
			}
			string medals = Text("UI Root/Camera/gui/challengedone/medal/count");
			Assert.NotEqual("0", medals);
			run.Player.Run("tap \"UI Root/Camera/gui/challengedone/close\"");
			Until(run, () => PlayerCore.Find(Challenge + "medal/count") != null);   // the map opens the challenge again
			Assert.Equal(medals, Text(Challenge + "medal/count"));
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.True((long)run.Db("select exp from medal where [index] = @a0", 3) >= 10);
		}
	}
}
