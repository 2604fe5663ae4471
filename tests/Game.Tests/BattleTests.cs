using System.Linq;
using UnityEngine;
using Xunit;
using Player;
using static PlayerRun;

// Job 11 through the host: a level is played by drags between board pieces; its script keeps score, goals and steps.
[Collection("Player")]
public class BattleTests
{

	[Fact]
	public void ALevelStartedFromItsStartScreenIsPlayedByDrags()
	{
		using (var run = new PlayerRun())
		{
			// A player at level 9 (the start bomb opens there) replays level 1 from the main map (no guide then).
			run.Db("insert into battle(game_id, star, score, step) values(1, 1, 1000, 15)");
			run.Db("update user_info set level = 9, money = 1000");
			run.Start();
			run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
			run.Player.Run("tap \"UI Root/Camera/gui/main_logic/panel/map/nodes/gui/main_mapnode/btn_start\"");
			Assert.Equal("", run.Player.Run("tap \"UI Root/gui/main_begin/items/1/gui/useitem1\"")); // the start bomb
			run.Player.Run("tap \"UI Root/gui/main_begin/start\"");
			Assert.Equal("battle", Application.loadedLevelName);
			run.Player.Run("wait 5s"); // the goal intro
			Assert.Equal("20", Text("UI Root/Camera/ui/counter"));
			Assert.Single(Enumerable.Range(0, 81), c => GameController.instObj.GetElement(c % 9, c / 9)?.mTripletRole.type == 4); // the bomb is on the board
			// (4,5) up to (4,4) makes a line of colour 1 on row 4, which goes; pieces fall and refill.
			Assert.Equal("", run.Player.Run("drag " + Piece(4, 5) + " " + Piece(4, 4)));
			Assert.Equal("19", Text("UI Root/Camera/ui/counter"));
			// At least two plain pieces of colour 1 go (the start bomb may have taken one's place: a bomb is no plain piece).
			Assert.True(int.Parse(Text("UI Root/Camera/ui/goals/1/ballooonbg/num")) <= 8);
			Assert.True(int.Parse(Text("UI Root/Camera/ui/score/text")) >= 30);
			for (int x = 1; x <= 7; x++)
				for (int y = 1; y <= 7; y++)
					Assert.NotNull(GameController.instObj.GetElement(x, y));
			Assert.Empty(Host.Exceptions);
		}
	}
}

// The board's rules, on level 21's full 9 x 9 board of six colours laid out by the test: colours 0-4 in a pattern
// with no line and no move, colour 5 where a case needs it; a refill under level 4's wall, on the same pattern.
[Collection("Player")]
public class BoardRuleTests
{
	static GameController Board { get { return GameController.instObj; } }

	static PlayerRun Level(int id = 21)
	{
		var run = new PlayerRun();
		run.Start();
		MainController.SceneID = id;
		GameStart.lual.GetFunction("getMapGoal").Call(id);
		GameStart.loadScene.Call(id);
		run.Player.Run("wait 5s");
		return run;
	}

	static void Lay(params int[] fives)
	{
		for (int y = 0; y < 9; y++)
			for (int x = 0; x < 9; x++)
				Board.CreateElementFromScript(x, y, 1, (x + 2 * y) % 5, 1);
		for (int i = 0; i < fives.Length; i += 2) Board.CreateElementFromScript(fives[i], fives[i + 1], 1, 5, 1);
	}

	static int[,] Guids()
	{
		var g = new int[9, 9];
		for (int y = 0; y < 9; y++)
			for (int x = 0; x < 9; x++)
				g[x, y] = Board.GetElement(x, y).mGuid;
		return g;
	}

	static string Drag(PlayerRun run, int ax, int ay, int bx, int by)
	{
		return run.Player.Run("drag \"UI Root/Camera/game/board/pieces/" + Board.GetElement(ax, ay).root.name + "\" \"UI Root/Camera/game/board/pieces/" + Board.GetElement(bx, by).root.name + "\"");
	}

	[Fact]
	public void LinesAcrossAndDownGoAtTheEdgesPiecesFallAndANoLineSwapIsUndone()
	{
		using (var run = Level())
		{
			Lay(0, 6, 0, 7, 1, 8, 6, 0, 7, 0, 8, 1, 4, 3, 4, 4, 3, 5);
			run.Player.Run("wait 10");
			int[,] before = Guids();
			Assert.Equal("", Drag(run, 3, 3, 3, 4)); // no line: swapped back, no step
			Assert.Equal(before, Guids());
			Assert.Equal("30", PlayerCore.Find("UI Root/Camera/ui/counter").GetComponent<UILabel>().text);
			Assert.Equal("", Drag(run, 1, 8, 0, 8)); // down the left edge to the last row
			int[,] after = Guids();
			for (int y = 0; y < 6; y++) Assert.Equal(before[0, y], after[0, y + 3]); // the column fell three
			for (int y = 0; y < 3; y++) Assert.DoesNotContain(after[0, y], before.Cast<int>()); // and was refilled
			before = after;
			Assert.Equal("", Drag(run, 8, 1, 8, 0)); // across the top edge
			after = Guids();
			for (int x = 6; x < 9; x++) Assert.NotEqual(before[x, 0], after[x, 0]);
			Assert.Equal("28", PlayerCore.Find("UI Root/Camera/ui/counter").GetComponent<UILabel>().text);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void FourInALineMakeALinePieceThatClearsItsColumn()
	{
		using (var run = Level())
		{
			Lay(1, 4, 2, 4, 4, 4, 3, 5, 7, 1, 7, 2, 6, 3);
			run.Player.Run("wait 10");
			Drag(run, 3, 5, 3, 4);
			int ax = Enumerable.Range(1, 4).Single(x => Board.GetElement(x, 4).mTripletRole.type == 3); // LINE_V
			Assert.Equal(5, Board.GetElement(ax, 4).mTripletRole.role);
			Board.CreateElementFromScript(ax + 1, 4, 1, 5, 1);
			Board.CreateElementFromScript(ax + 2, 5, 1, 5, 1);
			run.Player.Run("wait 10");
			int[,] before = Guids();
			Drag(run, ax + 2, 5, ax + 2, 4); // a line with the line piece
			int[,] after = Guids();
			for (int y = 0; y < 9; y++) Assert.NotEqual(before[ax, y], after[ax, y]);
			run.Player.Run("wait 1s"); // its beam is shown, then gone, and the board takes swaps again
			Assert.Equal(0, PlayerCore.Find("UI Root/Camera/game/board/effects").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.name.StartsWith("line")));
			Assert.False(Board.freezed);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void UnderLevelFoursWallEveryCellIsRefilled()
	{
		using (var run = Level(4))
		{
			Lay(); // colour 4 at (4,5), under the wall, and at (3,5) and (5,6): up to (5,5), a line of three there
			Board.CreateElementFromScript(3, 5, 1, 4, 1);
			Board.CreateElementFromScript(5, 6, 1, 4, 1);
			run.Player.Run("wait 10");
			Assert.Equal("", Drag(run, 5, 6, 5, 5));
			Assert.Equal("24", Text("UI Root/Camera/ui/counter"));
			for (int y = 0; y < 9; y++)
				for (int x = 0; x < 9; x++)
					Assert.NotNull(Board.GetElement(x, y));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void APieceMadeAtRandomWhileAnotherLineIsUnremovedIsMade()
	{
		using (var run = Level())
		{
			Lay(0, 0, 1, 0, 2, 0); // a line of colour 5, not removed yet
			var make = System.Threading.Tasks.Task.Run(() => Board.CreateElementFromScript(8, 8, 1, -1, 1));
			Assert.True(make.Wait(5000));
			Assert.NotNull(Board.GetElement(8, 8));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AColumnDrawsFromItsOwnDropTable()
	{
		using (var run = Level())
		{
			GameController.SetTypeRate(3, 0, 1f); // line pieces drop in the first column as often as plain ones
			GameController.SetTypeRate(1, 8, 1f); // the last column rebuilt holds plain pieces only
			Assert.Contains(3, Enumerable.Range(0, 100).Select(i => Board.RandTripletType(0)));
		}
	}

	[Fact]
	public void ABoardWithNoMoveIsShuffled()
	{
		using (var run = Level())
		{
			Lay();
			Assert.False(Board.TripletMovesLeft());
			int[,] before = Guids();
			run.Player.Run("wait 1s");
			Assert.NotNull(PlayerCore.Find("UI Root/gui/battle_tip")); // "no more moves"
			run.Player.Run("wait 5s");
			Assert.Null(PlayerCore.Find("UI Root/gui/battle_tip"));
			int[,] after = Guids();
			Assert.True(Board.TripletMovesLeft());
			Assert.False(Board.CountMatch3());
			Assert.Equal(before.Cast<int>().OrderBy(g => g), after.Cast<int>().OrderBy(g => g)); // the same pieces
			for (int y = 0; y < 9; y++)
				for (int x = 0; x < 9; x++)
					Assert.NotEqual(before[x, y], after[x, y]); // each in another cell
			Assert.False(Board.freezed);
			Assert.Empty(Host.Exceptions);
		}
	}
}

// A time level: its clock runs while the board waits; when it runs out short of the first star, the level is lost and the
// result is saved with the swaps made. Then another level.
[Collection("Player")]
public class TimeLevelTests
{
	[Fact]
	public void ATimeLevelIsLostWhenItsClockRunsOutAndItsStepsAreSaved()
	{
		using (var run = new PlayerRun())
		{
			run.Start();
			MainController.SceneID = 6;
			GameStart.lual.GetFunction("getMapGoal").Call(6);
			GameStart.loadScene.Call(6);
			run.Player.Run("wait 5s");
			GameController board = GameController.instObj;
			for (int i = 0; i < 2; i++)
			{
				Assert.True(board.GetSwapCount() > 0);
				board.GetSwap(0, out int x1, out int y1, out int x2, out int y2);
				run.Player.Run("drag \"UI Root/Camera/game/board/pieces/" + board.GetElement(x1, y1).root.name + "\" \"UI Root/Camera/game/board/pieces/" + board.GetElement(x2, y2).root.name + "\"");
			}
			Assert.True(board.isActive);
			run.Player.Run("wait 65s");
			Assert.Equal("0", PlayerCore.Find("UI Root/Camera/ui/counter").GetComponent<UILabel>().text);
			Assert.False(board.isActive);
			Assert.Equal(0L, run.Db("select result from battle_log where game_id = 6"));
			Assert.Equal(2L, run.Db("select step from battle_log where game_id = 6"));
			// The next battle registers its five colours afresh: every piece is one of them.
			MainController.goalList.Clear();
			GameStart.lual.GetFunction("getMapGoal").Call(2);
			GameStart.loadScene.Call(2);
			run.Player.Run("wait 5s");
			for (int y = 1; y <= 7; y++)
				for (int x = 1; x <= 7; x++)
					Assert.InRange(GameController.instObj.GetElement(x, y).mTripletRole.role, 0, 4);
			Assert.Empty(Host.Exceptions);
		}
	}
}
