using UnityEngine;
using Xunit;
using Player;
using static PlayerRun;

// Jobs 12-16 through the host: the battle's items and panels, from level 1 played offline.
[Collection("Player")]
public class BattlePanelTests
{
	const string Pause = "UI Root/gui/battle_pause/", Win = "UI Root/Camera/gui/battle_win/script/",
		Continue = "UI Root/Camera/gui/buystep/", Lose = "UI Root/Camera/gui/battle_lose/";

	/// <summary>A new player offline, through the intro into level 1, with play begun.</summary>
	static PlayerRun LevelOne(bool online = false, string sql = null)
	{
		var run = new PlayerRun();
		if (sql != null) run.Db(sql);
		if (online) run.StartServer();
		run.Start();
		run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
		for (int i = 0; i < 20 && PlayerCore.Find("UI Root/gui/cg/bg") == null; i++) run.Player.Run("wait 0.5s"); // online: the server's answers
		run.Player.Run("tap \"UI Root/gui/cg/bg\"");
		run.Player.Run("wait 5s");
		Assert.True(GameController.instObj.isActive);
		return run;
	}

	static bool NextToIce(int x, int y)
	{
		for (int d = 0; d < 4; d++)
		{
			int nx = x + (d == 0 ? 1 : d == 1 ? -1 : 0), ny = y + (d == 2 ? 1 : d == 3 ? -1 : 0);
			if (nx >= 0 && nx < 9 && ny >= 0 && ny < 9 && GameController.instObj.GetElement(nx, ny)?.mTripletRole.type == 61) return true;
		}
		return false;
	}

	/// <summary>Level 12 (15 ice in 25 steps, or as many steps as given), started as its start panel starts it.</summary>
	static PlayerRun LevelTwelve(string sql = null, int steps = 25)
	{
		var run = new PlayerRun();
		if (sql != null) run.Db(sql);
		run.Start();
		GameStart.lual.DoString("levels[12][2] = " + steps);
		MainController.SceneID = 12;
		MainController.goalList.Clear();
		GameStart.lual.GetFunction("getMapGoal").Call(12);
		GameStart.loadScene.Call(12);
		run.Player.Run("wait 5s");
		return run;
	}

	/// <summary>Plays swaps until the path shows: each time the swap (of those the game's hints find) whose lines
	/// hold the most pieces of the goals' roles or next to ice, or (to lose) the fewest; a swap the board does not take is not tried again.</summary>
	static void PlayUntil(PlayerRun run, string path, bool win = true)
	{
		var refused = new System.Collections.Generic.HashSet<string>();
		for (int n = 0; n < 40 && PlayerCore.Find(path) == null; n++)
		{
			int best = int.MinValue;
			string swap = null;
			for (int i = LuaBattleScript.GetSwapCount() - 1; i >= 0; i--)
			{
				LuaBattleScript.GetSwap(i, out int x1, out int y1, out int x2, out int y2);
				int goal = 0, count = LuaBattleScript.CountMatchs(x1, y1, x2, y2);
				for (int m = 0; m < count; m++)
				{
					LuaBattleScript.GetMatch(m, out int x, out int y);
					LuaBattleScript.GetElement(x == x1 && y == y1 ? x2 : x == x2 && y == y2 ? x1 : x, x == x1 && y == y1 ? y2 : x == x2 && y == y2 ? y1 : y,
						out int type, out int role, out int layer, out int effect);
					if (MainController.goalList.Exists(g => g.type == 1 && g.role == role) || NextToIce(x, y)) goal += 10;
				}
				string s = "drag " + Piece(x1, y1) + " " + Piece(x2, y2);
				int score = win ? goal + count : -goal - count;
				if (score > best && !refused.Contains(s)) { best = score; swap = s; }
			}
			string steps = Text("UI Root/Camera/ui/counter");
			run.Player.Run(swap);
			for (int i = 0; i < 6 && PlayerCore.Find(path) == null; i++) run.Player.Run("wait 0.5s");
			if (Text("UI Root/Camera/ui/counter") == steps) refused.Add(swap);
		}
	}

	// Notes, frame by frame, the rewards flying to the top bar (they go within the next button's frames).
	class EffectWatch : MonoBehaviour
	{
		public bool seen;

		void Update() { seen |= PlayerCore.Find("UI Root/effect/getresource") != null; }
	}

	[Fact]
	public void WinCountsUpGrantsSavesAndGoesOnToTheNextLevel()
	{
		using (PlayerRun run = LevelOne(true))
		{
			Assert.Equal("", run.Player.Run("tap \"UI Root/gui/Newguide/jump\"")); // the guide's skip
			PlayUntil(run, Win + "next");
			string score = Text("UI Root/Camera/ui/score/text");
			Assert.Equal(score, Text(Win + "score")); // counted up
			Assert.Equal("100", Text(Win + "reward1/txt_num"));
			Assert.Equal(score, Text(Win + "ranks/gui/FriendRank/score")); // the player's own row
			Assert.Equal(100L, run.Db("select money from user_info"));
			Assert.Equal(long.Parse(score), run.Db("select score from battle where game_id = 1"));
			Assert.Equal(2L, run.Db("select level from user_info"));
			Assert.Equal(2, BattleManager.gameLevel); // the stage after the one won
			EffectWatch watch = new GameObject("watch").AddComponent<EffectWatch>();
			UnityEngine.Object.DontDestroyOnLoad(watch.gameObject);
			run.Player.Run("tap \"" + Win + "next\"");
			run.Player.Run("wait 5s");
			Assert.Equal("main", Application.loadedLevelName);
			Assert.True(watch.seen); // the rewards fly in
			Assert.Null(PlayerCore.Find("UI Root/effect/getresource")); // and go once they have flown
			Assert.Equal(1L, run.Db("select state from battle_log where game_id = 1 and result = 1"));
			Assert.Equal(1, run.Server.State.Roles[10001].Battles.Count);
			Assert.Equal("2", Text("UI Root/gui/main_begin/level")); // the next level's start panel
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void ItemsAreUsedOnAPieceAndOnASwapAndOneNotOwnedGoesToTheStore()
	{
		using (PlayerRun run = LevelOne(sql: "insert into item(id, item_id, count) values (1, 11, 1), (2, 16, 1)"))
		{
			run.Player.Run("tap \"UI Root/gui/Newguide/jump\"");
			const string Items = "UI Root/Camera/ui/items/";
			Assert.Equal("1", Text(Items + "1/gui/battleitem11/num"));
			Assert.Equal("", run.Player.Run("tap \"" + Items + "1/gui/battleitem11\""));
			run.Player.Run("drag " + Piece(4, 4) + " " + Piece(4, 4)); // a touch held on the piece
			run.Player.Run("wait 3s");
			Assert.NotEqual("0", Text("UI Root/Camera/ui/score/text")); // the knife cleared it
			Assert.Equal("", run.Player.Run("tap \"" + Items + "3/gui/battleitem16\""));
			run.Player.Run("drag " + Piece(1, 1) + " " + Piece(2, 1));
			run.Player.Run("wait 3s");
			Assert.Equal("20", Text("UI Root/Camera/ui/counter")); // items take no step
			Assert.Equal("", Text(Items + "3/gui/battleitem16/num"));
			Assert.Equal("", run.Player.Run("tap \"" + Items + "2/gui/battleitem15\"")); // not owned: the store, unpaid
			Assert.Equal("", run.Player.Run("tap \"UI Root/gui/massagebuyitem/ok\""));
			Assert.False(GameController.instObj.freezed);
			run.Player.Run("wait 61");
			Assert.Equal(0L, run.Db("select count(*) from item"));
			Assert.Equal(2L, run.Db("select count(*) from item_log where type = 2"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void OutOfStepsTheStoreIsUnpaidTheOfferRunsOutAndTheLevelIsLost()
	{
		using (PlayerRun run = LevelTwelve(steps: 2))
		{
			PlayUntil(run, Continue + "button", false);
			Assert.NotNull(PlayerCore.Find(Continue + "buy")); // none owned: the offer to buy
			Assert.Equal("", run.Player.Run("tap \"" + Continue + "button\""));
			int left = int.Parse(Text(Continue + "time"));
			run.Player.Run("wait 12s"); // the store's dialog read a while: the countdown stands still
			PlayerCore.Find("UI Root/gui/massagebuyitem/ok").SendMessage("OnClick"); // the tap as the Player sends it, then two frames
			Host.Step(2);
			Assert.Null(PlayerCore.Find("UI Root/gui/massagebuyitem/ok"));
			Assert.NotNull(PlayerCore.Find(Continue + "button")); // the offer stands, from where it was
			Assert.InRange(int.Parse(Text(Continue + "time")), left - 1, left);
			run.Player.Run("wait 11s"); // its countdown runs out
			Assert.Null(PlayerCore.Find(Continue + "button"));
			Assert.Equal("还有冰块没有消除啊！", Text(Lose + "title"));
			Assert.Equal("", run.Player.Run("tap \"" + Lose + "retry\""));
			Assert.Equal("12", Text("UI Root/gui/main_begin/level"));
			run.Player.Run("wait 61");
			Assert.Equal(0L, run.Db("select count(*) from item"));
			Assert.Equal(0L, run.Db("select result from battle_log where game_id = 12"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void OutOfStepsAnOwnedPlusFiveStepsItemIsUsed()
	{
		using (PlayerRun run = LevelTwelve("insert into item(id, item_id, count) values (1, 14, 1)", 2))
		{
			PlayUntil(run, Continue + "button", false);
			Assert.NotNull(PlayerCore.Find(Continue + "use"));
			run.Player.Run("tap \"" + Continue + "button\"");
			Assert.Null(PlayerCore.Find(Continue + "button"));
			Assert.Equal("5", Text("UI Root/Camera/ui/counter"));
			Assert.True(GameController.instObj.isActive);
			run.Player.Run("wait 61");
			Assert.Equal(0L, run.Db("select count(*) from item where item_id = 14")); // used up
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void LevelOnesGuideShowsItsStepsAndIsSkipped()
	{
		using (PlayerRun run = LevelOne())
		{
			const string Guide = "UI Root/gui/Newguide/StagePanel/gui/guide/";
			Assert.NotNull(PlayerCore.Find(Guide + "stage1_1/hand"));
			run.Player.Run("drag " + Piece(4, 5) + " " + Piece(4, 4)); // the swap it shows
			run.Player.Run("wait 3s");
			Assert.Equal("19", Text("UI Root/Camera/ui/counter"));
			Assert.NotNull(PlayerCore.Find(Guide + "stage1_2/tip"));
			Assert.Equal("", run.Player.Run("tap \"UI Root/gui/Newguide/jump\"")); // skipped
			Assert.Null(PlayerCore.Find("UI Root/gui/Newguide/StagePanel"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void PauseResumesReplaysQuitsAndKeepsSoundAndMusic()
	{
		using (PlayerRun run = LevelOne())
		{
			run.Player.Run("key back");
			Assert.True(GameController.instObj.freezed);
			Assert.Equal("", run.Player.Run("tap \"" + Pause + "sound\""));
			Assert.Equal("", run.Player.Run("tap \"" + Pause + "music\""));
			Assert.False(MusicManager.instObj.isOpenSound || MusicManager.instObj.isOpenMusic);
			Assert.Equal("", run.Player.Run("tap \"" + Pause + "resume\""));
			Assert.Null(PlayerCore.Find(Pause + "resume"));
			Assert.False(GameController.instObj.freezed);
			run.Player.Run("tap \"UI Root/Camera/game/stop\"");
			Assert.Equal("", run.Player.Run("tap \"" + Pause + "replay\""));
			Assert.Equal("1", Text("UI Root/gui/main_begin/level")); // the level's start panel again
			run.Player.Run("tap \"UI Root/Camera/game/stop\"");
			Assert.Equal("", run.Player.Run("tap \"" + Pause + "quit\""));
			Assert.Equal("main", Application.loadedLevelName);
			run.Player.Run("wait 61"); // the save's writes go out every 60 frames
			Assert.Equal(0L, run.Db("select sound + music from user_info"));
			Assert.Empty(Host.Exceptions);
		}
	}
	// Notes, frame by frame, the goal tip as it first shows (it closes itself within a swap's frames).
	class TipWatch : MonoBehaviour
	{
		public int goals = -1;
		public bool frozen;
		public string steps;

		void Update()
		{
			GameObject tip = PlayerCore.Find("UI Root/tipgoal001/goals");
			if (tip == null) return;
			frozen |= GameController.instObj.freezed;
			if (goals >= 0) return;
			goals = tip.transform.childCount;
			steps = Text("UI Root/Camera/ui/counter");
		}
	}

	[Fact]
	public void FiveStepsLeftTheGoalTipFreezesAndClosesItself()
	{
		using (PlayerRun run = LevelTwelve())
		{
			TipWatch watch = new GameObject("watch").AddComponent<TipWatch>();
			PlayUntil(run, Continue + "button", false);
			Assert.Equal(1, watch.goals); // level 12's one goal, ice
			Assert.True(watch.frozen);
			Assert.Equal("5", watch.steps);
			Assert.Null(PlayerCore.Find("UI Root/tipgoal001/goals"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AfterThreeTriesTheThirdStartItemIsOfferedAtHalfPrice()
	{
		GameController.loseCnt = 0;
		using (PlayerRun run = LevelTwelve("update user_info set level = 23, money = 1000, energy = 30"))
		{
			for (int i = 0; i < 3; i++)
			{
				Assert.Null(PlayerCore.Find("UI Root/gui/helpprop/start"));
				run.Player.Run("tap \"UI Root/Camera/game/stop\"");
				run.Player.Run("tap \"" + Pause + "replay\"");
				run.Player.Run("tap \"UI Root/gui/main_begin/start\"");
				run.Player.Run("wait 5s");
			}
			Assert.Equal("250", Text("UI Root/gui/helpprop/item/num")); // 500 coins, half price today
			run.Player.Run("tap \"UI Root/gui/helpprop/start\"");
			Assert.Equal(750L, run.Db("select money from user_info"));
			Assert.Equal("28", Text("UI Root/Camera/ui/counter")); // three more steps
			Assert.True(GameController.instObj.isActive);
			Assert.Empty(Host.Exceptions);
		}
	}
}
