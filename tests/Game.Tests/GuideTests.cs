using UnityEngine;
using Xunit;
using Player;
using static PlayerRun;
using Assets.Scripts.com.tortaren.app.guide;

// Job 16: the item guides of levels 5, 7 and 18 on their first battle, and their skip.
[Collection("Player")]
public class GuideTests
{
	const string Guide = "UI Root/gui/Newguide/", Page = Guide + "StagePanel/gui/guide/stage", Items = "UI Root/Camera/ui/items/";

	/// <summary>A player who has won the levels before it starts level n from the main map for the first time.</summary>
	static PlayerRun FirstBattle(int n)
	{
		var run = new PlayerRun();
		for (int i = 1; i < n; i++) run.Db("insert into battle(game_id, star, score, step) values(@a0, 3, 1, 1)", i);
		run.Db("update user_info set level = @a0", n);
		run.Start();
		run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
		run.Player.Run("tap \"UI Root/Camera/gui/main_logic/panel/map/nodes/gui/main_mapnode[" + n + "]/btn_start\"");
		run.Player.Run("tap \"UI Root/gui/main_begin/start\"");
		run.Player.Run("wait 5s"); // the goal intro
		return run;
	}

	static string Tap(PlayerRun run, string path) { return run.Player.Run("tap \"" + path + "\""); }

	static object Owned(PlayerRun run, int item) { return run.Db("select sum(count) from item where item_id = @a0", item); }

	static void Closed()
	{
		Assert.Null(PlayerCore.Find("UI Root/gui/Newguide"));
		Assert.Null(GameController.instObj._holeGrids); // play goes on on the whole board
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LevelFivesGuideHasTheGoldBottleUsed()
	{
		using (PlayerRun run = FirstBattle(5))
		{
			Assert.Equal(2L, Owned(run, 15)); // granted
			Assert.NotNull(PlayerCore.Find(Page + "5_1/hand")); // at the gold bottle
			Assert.Equal("", Tap(run, Items + "2/gui/battleitem15"));
			Assert.NotNull(PlayerCore.Find(Page + "5_2/frame")); // the cell to touch
			run.Player.Run("drag " + Piece(1, 6) + " " + Piece(1, 6)); // a touch: the guide uses the bottle on its cell
			Assert.Equal(1L, Owned(run, 15));
			Assert.NotEqual("0", PlayerCore.Find("UI Root/Camera/ui/score/text").GetComponent<UILabel>().text);
			Assert.NotNull(PlayerCore.Find(Page + "5_4")); // after step 3, the round goes on to the last step
			Assert.Equal("", Tap(run, Guide + "StagePanel"));
			Closed();
		}
	}

	[Fact]
	public void LevelSevensGuideHasTheKnifeUsed()
	{
		using (PlayerRun run = FirstBattle(7))
		{
			Assert.Equal(2L, Owned(run, 11));
			for (int step = 1; step <= 4; step++)
			{
				Assert.NotNull(PlayerCore.Find(Page + "7_" + step));
				Assert.Equal("", Tap(run, Guide + "StagePanel")); // a tap goes on
			}
			Assert.NotNull(PlayerCore.Find(Page + "7_5/hand"));
			Assert.Equal("", Tap(run, Items + "1/gui/battleitem11"));
			Assert.NotNull(PlayerCore.Find(Page + "7_6/frame"));
			run.Player.Run("drag " + Piece(1, 3) + " " + Piece(1, 3)); // used on the guide's cell (5,8)
			Assert.Equal(1L, Owned(run, 11));
			Closed();
		}
	}

	[Fact]
	public void LevelEighteensGuideHasTwoPiecesSwapped()
	{
		using (PlayerRun run = FirstBattle(18))
		{
			Assert.Equal(2L, Owned(run, 16));
			Assert.Equal("", Tap(run, Guide + "StagePanel"));
			Assert.NotNull(PlayerCore.Find(Page + "18_2/hand"));
			Assert.Equal("", Tap(run, Items + "3/gui/battleitem16"));
			Assert.NotNull(PlayerCore.Find(Page + "18_3/frame(Clone)")); // the two cells
			Element a = GameController.instObj.GetElement(3, 1), b = GameController.instObj.GetElement(4, 1);
			run.Player.Run("drag " + Piece(3, 1) + " " + Piece(4, 1));
			Assert.Same(a, GameController.instObj.GetElement(4, 1)); // swapped, no line needed
			Assert.Same(b, GameController.instObj.GetElement(3, 1));
			Assert.Equal("30", PlayerCore.Find("UI Root/Camera/ui/counter").GetComponent<UILabel>().text); // and no step
			Assert.Equal(1L, Owned(run, 16));
			Closed();
		}
	}

	[Fact]
	public void AnItemGuideIsSkipped()
	{
		using (PlayerRun run = FirstBattle(5))
		{
			Assert.Equal("", Tap(run, Guide + "jump"));
			Assert.True(GuideController.skipArr[5]);
			Closed();
			Assert.Equal("", Tap(run, Items + "2/gui/battleitem15")); // the item is still granted, and used with no guide
			Assert.Null(PlayerCore.Find("UI Root/gui/Newguide"));
			run.Player.Run("drag " + Piece(1, 6) + " " + Piece(1, 6));
			Assert.Equal(1L, Owned(run, 15));
		}
	}
}
