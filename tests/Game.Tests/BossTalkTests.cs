using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Player;

// Job 16 through the host: a boss level's talk, then the goal intro and play; its boss explanation.
[Collection("Player")]
public class BossTalkTests
{
	const string Talk = "UI Root/Camera/gui/bosstalk/", Guide = "UI Root/gui/Newguide/";

	/// <summary>A player offline, levels before n won (the won ones as stars say), starts level n from the map.</summary>
	static PlayerRun Level(int n, int won = 0)
	{
		var run = new PlayerRun();
		run.Db("insert into battle(game_id, star, score, step) " + string.Join(" union all ", Enumerable.Range(1, Math.Max(n - 1, won)).Select(i => "select " + i + ", 3, 5000, 1")));
		run.Db("update user_info set level = @a0", Math.Max(n, won + 1));
		run.Start();
		run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
		run.Player.Run("tap \"UI Root/Camera/gui/main_logic/panel/map/nodes/gui/main_mapnode[" + n + "]/btn_start\"");
		// The start tap as the Player sends it, then frame by frame (the goal intro closes itself after 2.5 s).
		PlayerCore.Find("UI Root/gui/main_begin/start").SendMessage("OnClick");
		Frames(() => PlayerCore.Find("UI Root/Camera/loader") != null);
		Host.Step(2);
		return run;
	}

	static string Text(string path) { return PlayerCore.Find(path)?.GetComponent<UILabel>().text; }

	// Runs frames (up to 30 s of game time) until done.
	static void Frames(Func<bool> done)
	{
		for (int i = 0; i < 900 && !done(); i++) Host.Step(1);
	}

	[Fact]
	public void TheBossTalkTypesOutThenTheGoalIntroAndPlayBegin()
	{
		using (PlayerRun run = Level(8))
		{
			Frames(() => Text(Talk + "boss/talk") != "");
			Assert.Equal("哼哼猪", Text(Talk + "boss/name"));
			Assert.Equal("不", Text(Talk + "boss/talk")); // world 1's second boss level: its second talk, a letter at a time
			Frames(() => Text(Talk + "boss/talk") == "不错，你已经通过了最初的考验~");
			Assert.False(GameController.instObj.isActive);
			Frames(() => Text(Talk + "cat/talk") == "马马虎虎啦~");
			Frames(() => Text(Talk + "cat/talk") == "谢谢师父~"); // the last line: then both slide back
			Frames(() => PlayerCore.Find("UI Root/Camera/gui/bosstalk") == null);
			Assert.Equal("通过BOSS考验", Text("UI Root/battle_goal001/title"));
			Assert.False(GameController.instObj.isActive);
			Frames(() => GameController.instObj.isActive);
			Assert.True(GameController.instObj.isActive);
			Assert.Null(PlayerCore.Find("UI Root/battle_goal001"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TheBossExplanationShowsWithNoStarAndJumpClosesIt()
	{
		using (PlayerRun run = Level(3))
		{
			run.Player.Run("tap \"" + Talk + "close\"");
			Frames(() => PlayerCore.Find(Guide + "StagePanel/gui/guide/stage3") != null);
			Assert.Equal(720, PlayerCore.Find(Guide + "StagePanel/gui/guide/stage3/bg").GetComponent<UISprite>().width);
			run.Player.Run("tap \"" + Guide + "jump\"");
			Assert.Null(PlayerCore.Find("UI Root/gui/Newguide"));
			Assert.Null(GameController.instObj._holeGrids);
			// Play goes on: a swap takes a step, and the next round shows no explanation again.
			Assert.True(LuaBattleScript.GetSwapCount() > 0);
			LuaBattleScript.GetSwap(0, out int x1, out int y1, out int x2, out int y2);
			run.Player.Run("drag \"UI Root/Camera/game/board/pieces/" + GameController.instObj.GetElement(x1, y1).root.name
				+ "\" \"UI Root/Camera/game/board/pieces/" + GameController.instObj.GetElement(x2, y2).root.name + "\"");
			run.Player.Run("wait 2s");
			Assert.Equal("24", Text("UI Root/Camera/ui/counter"));
			Assert.Null(PlayerCore.Find("UI Root/gui/Newguide"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void ABossLevelLeftDuringItsExplanationTakesItAlong()
	{
		using (PlayerRun run = Level(3))
		{
			run.Player.Run("tap \"" + Talk + "close\"");
			Frames(() => PlayerCore.Find(Guide + "StagePanel/gui/guide/stage3") != null);
			run.Player.Run("key back");
			run.Player.Run("tap \"UI Root/gui/battle_pause/quit\"");
			run.Player.Run("tap \"UI Root/Camera/gui/main_logic/panel/map/nodes/gui/main_mapnode[2]/btn_start\"");
			run.Player.Run("tap \"UI Root/gui/main_begin/start\"");
			run.Player.Run("wait 5s"); // level 2's goal intro, then its first round
			Assert.True(GameController.instObj.isActive);
			Assert.Null(PlayerCore.Find("UI Root/gui/Newguide"));
			Assert.Null(GameController.instObj._holeGrids);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AWonBossLevelHasNoTalkAndNoExplanation()
	{
		using (PlayerRun run = Level(3, won: 3))
		{
			Assert.Null(PlayerCore.Find("UI Root/Camera/gui/bosstalk"));
			Assert.NotNull(PlayerCore.Find("UI Root/battle_goal001"));
			Frames(() => GameController.instObj.isActive);
			Assert.True(GameController.instObj.isActive);
			run.Player.Run("wait 5s");
			Assert.Null(PlayerCore.Find("UI Root/gui/Newguide"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
