/*
 * Both tests start level 1 through the Player's tap, drag and wait commands, then check the
 * item-help panels by reading the Animator components under them. LevelOne builds the shared
 * start, and Entries and Demo read a panel's state after each tap. The battle test checks that the
 * board stays frozen while help is open and that a hinted swap counts as a step after it closes.
 * The start-screen test reaches the level's start screen through pause and replay.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Player;

// Job 16's item explanations: the battle's help (gui/itemexplain) and the start screen's (main_begin/itemexplain), from level 1.
[Collection("Player")]
public class ItemExplainTests
{
	const string Help = "UI Root/gui/itemexplain/", Begin = "UI Root/gui/main_begin/";

	/// <summary>A new player offline in level 1, its guide skipped.</summary>
	static PlayerRun LevelOne()
	{
		var run = new PlayerRun();
		run.Start();
		run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
		run.Player.Run("wait 2s");
		run.Player.Run("tap \"UI Root/gui/cg/bg\"");
		run.Player.Run("wait 5s");
		run.Player.Run("tap \"UI Root/gui/Newguide/jump\"");
		return run;
	}

	// The entries shown in a panel, top to bottom, by page name, and whether each one's demo clip plays (+).
	static string[] Entries(string panel)
	{
		// Sorting by world y, highest first, lists entries top to bottom. Each name is the
		// Animator's parent name with "gui/explain/" removed, and an enabled Animator adds "+".
		return PlayerCore.Find(panel).GetComponentsInChildren<Animator>().OrderByDescending(a => a.transform.position.y)
			.Select(a => a.transform.parent.name.Replace("gui/explain/", "") + (a.enabled ? "+" : "")).ToArray();
	}

	/// <summary>
	/// The entry's Panel child holds the Animator that plays its demo clip.
	/// </summary>
	static Animator Demo(string panel, string entry) { return PlayerCore.Find(panel + "gui/explain/" + entry + "/Panel").GetComponent<Animator>(); }

	[Fact]
	public void BattleHelpPagesThroughTabsPlaysAnEntryAndUnfreezesOnClose()
	{
		using (PlayerRun run = LevelOne())
		{
			run.Player.Run("tap \"UI Root/Camera/game/tip\"");
			// The help must hold this flag on, and its close must clear it (checked below).
			Assert.True(GameController.instObj.freezed);
			Assert.Equal(new[] { "itemcaidao", "itemjingsemofaping", "itemlansemofaping", "itemshuaxing" }, Entries(Help + "panel"));
			run.Player.Run("tap \"" + Help + "right\"");
			// The fifth item fills page 2 alone, so the page label reads "2" and the right arrow
			// is gone.
			Assert.Equal(new[] { "itemqingzhijiaohuan" }, Entries(Help + "panel"));
			Assert.Equal("2", PlayerCore.Find(Help + "page").GetComponent<UILabel>().text);
			Assert.Null(PlayerCore.Find(Help + "right"));
			run.Player.Run("tap \"" + Help + "moves\"");
			run.Player.Run("tap \"" + Help + "right\"");
			run.Player.Run("tap \"" + Help + "panel/gui/explain/straight02/Panel\"");
			// Only the tapped entry gets "+", so one demo plays at a time.
			Assert.Equal(new[] { "straight01", "straight02+" }, Entries(Help + "panel"));
			Assert.True(Demo(Help + "panel/", "straight02").GetCurrentAnimatorStateInfo(0).IsName("playtip04"));
			run.Player.Run("tap \"" + Help + "panel/gui/explain/straight01/Panel\""); // the other entry stops
			Assert.Equal(new[] { "straight01+", "straight02" }, Entries(Help + "panel"));
			run.Player.Run("tap \"" + Help + "bosses\"");
			Assert.Equal(new[] { "bossexplain1", "bossexplain2", "bossexplain3" }, Entries(Help + "panel"));
			run.Player.Run("tap \"" + Help + "close\"");
			Assert.Null(PlayerCore.Find(Help));
			Assert.False(GameController.instObj.freezed);
			// Play goes on: a swap the hints offer takes a step.
			Assert.True(LuaBattleScript.GetSwapCount() > 0);
			// The first hinted swap gives two cells, and the names of their pieces build the drag
			// paths.
			LuaBattleScript.GetSwap(0, out int x1, out int y1, out int x2, out int y2);
			string pieces = "UI Root/Camera/game/board/pieces/";
			run.Player.Run("drag \"" + pieces + GameController.instObj.GetElement(x1, y1).root.name + "\" \""
				+ pieces + GameController.instObj.GetElement(x2, y2).root.name + "\"");
			// One swap leaves 19 on the counter, so the drag counted as exactly one step.
			Assert.Equal("19", PlayerCore.Find("UI Root/Camera/ui/counter").GetComponent<UILabel>().text);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void StartScreenHelpShowsTheItemsAndPlaysTheOneTapped()
	{
		using (PlayerRun run = LevelOne())
		{
			run.Player.Run("tap \"UI Root/Camera/game/stop\"");
			run.Player.Run("tap \"UI Root/gui/battle_pause/replay\""); // the level's start screen
			run.Player.Run("tap \"" + Begin + "explain\"");
			Assert.Equal(new[] { "itemjiasanbu", "itemduocaiyuansu", "itemtexiaozuhe", "itempobingzhadan" }, Entries(Begin + "itemexplain/panel"));
			run.Player.Run("tap \"" + Begin + "itemexplain/panel/gui/explain/itemtexiaozuhe/Panel\"");
			Assert.True(Demo(Begin + "itemexplain/panel/", "itemtexiaozuhe").GetCurrentAnimatorStateInfo(0).IsName("itemtip03"));
			run.Player.Run("tap \"" + Begin + "itemexplain/panel/gui/explain/itemtexiaozuhe/Panel\""); // a second tap stops it
			// No entry has "+" now, so the second tap left no demo enabled.
			Assert.Equal(new[] { "itemjiasanbu", "itemduocaiyuansu", "itemtexiaozuhe", "itempobingzhadan" }, Entries(Begin + "itemexplain/panel"));
			run.Player.Run("tap \"" + Begin + "itemexplain/close\"");
			Assert.Null(PlayerCore.Find(Begin + "itemexplain"));
			// Closing the help leaves the start screen open, with its start button.
			Assert.NotNull(PlayerCore.Find(Begin + "start"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
