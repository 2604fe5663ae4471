/*
 * Drives the client through the host against the run's game server. Each test seeds server state
 * (a signed-in role, its won battles, friends, extra logins), starts the player and taps UI paths.
 * It then checks the server's role data and, after the player stops, the local save's tables.
 * Sign-in is split into Serve, which prepares server state before the client starts, and Enter,
 * which starts the client and reaches the main map, so a test can change battles in between. Once
 * the client is running, server state is changed only under a lock on that state object.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using Xunit;
using Player;
using static PlayerRun;
using Role = server::GameServer.Role;

// Jobs 24-27 through the host and the server stand-in: friends, asking friends for energy, opening the next world, mail.
[Collection("Player")]
public class FriendsMailTests
{
	// A returning player signs in online to the main map; the server's role for the device has won the first levels with
	// so many stars each (level 1 with 3 unless told) and has friends.
	static Role SignIn(PlayerRun run, params int[] friends) { return SignInWon(run, 1, 3, friends); }

	/// <summary>
	/// Builds the role on the server before starting the client, so its battles and friends exist
	/// when the start button is tapped.
	/// </summary>
	static Role SignInWon(PlayerRun run, int levels, int stars, params int[] friends)
	{
		Role me = Serve(run, levels, stars, friends);
		Enter(run);
		return me;
	}

	/// <summary>
	/// Logs in device-1 and gives levels 1 to levels each a won record, keyed by level id as ulong,
	/// with the given stars; with levels 0 none is added. Each friend id is befriended with the
	/// server's existing role of that id.
	/// </summary>
	static Role Serve(PlayerRun run, int levels, int stars, params int[] friends)
	{
		// No lock here, because the client is not started until Enter.
		var st = run.StartServer().State;
		Role me = st.Login("device-1");
		for (int g = 1; g <= levels; g++)
			me.Battles[(ulong)g] = new server::GameServer.BattleRec { GameId = g, Result = 1, AddStar = stars, Score = 5000 };
		foreach (int f in friends) st.Befriend(me, st.Get(f));
		return me;
	}

	/// <summary>
	/// Fails unless the start tap returns an empty string; waits 5 s of game time and settles
	/// before checking that the main scene is loaded.
	/// </summary>
	static void Enter(PlayerRun run)
	{
		run.Start();
		Assert.Equal("", run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\""));
		run.Player.Run("wait 5s");
		run.Player.Settle();
		Assert.Equal("main", Application.loadedLevelName);
	}

	/// <summary>
	/// Path prefixes: F is the friends panel, Box its add panel, Pad the search number pad inside
	/// that box.
	/// </summary>
	const string Map = "UI Root/Camera/gui/main_logic/";
	const string F = "UI Root/Camera/gui/Friend/", Box = F + "addPanel/box/", Pad = Box + "search/keyboard/";

	/// <summary>
	/// Fails the test unless the tap command returns an empty string.
	/// </summary>
	static void Tap(PlayerRun run, string path) => Assert.Equal("", run.Player.Run("tap \"" + path + "\""));

	// A tap whose notice (PopManager.showNotice) is read at once, before the frames that run after a tap take it away.
	static string TapForNotice(PlayerRun run, string path)
	{
		// The press, release and click go straight to the object, so no frame runs between the
		// click and the read below.
		GameObject g = PlayerCore.Find(path);
		g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// Takes the text of the last PopNotice found, or null when none is shown.
		string notice = Object.FindObjectsOfType<PopNotice>().Select(n => n.transform.Find("Sprite/txt").GetComponent<UILabel>().text).LastOrDefault();
		// Settles only after reading, since the notice would otherwise be gone.
		run.Player.Settle();
		return notice;
	}

	// Types an ID on the number pad and confirms it.
	static void Search(PlayerRun run, string id)
	{
		Tap(run, Box + "search/input");
		// clean empties the input first, so a second Search does not append to the previous ID.
		Tap(run, Pad + "clean");
		// Each character names a pad key: "1002" taps 1, 0, 0, 2.
		foreach (char c in id) Tap(run, Pad + c);
		Assert.Equal(id, PlayerCore.Find(Box + "search/input").GetComponent<UIInput>().value);
		Tap(run, Pad + "sure");
	}

	[Fact]
	public void FriendsListSearchAddSuggestAndDelete()
	{
		using (var run = new PlayerRun())
		{
			Role me = SignIn(run, 1001, 1003);
			// The lock is needed because the client is already running against this state.
			lock (run.Server.State) for (int i = 2; i <= 6; i++) run.Server.State.Login("device-" + i);   // players 10002-10006 to suggest
			Tap(run, Map + "friend");
			// rows is enumerated only when the assertion reads it, after the list is built.
			var rows = PlayerCore.Find(F + "list/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "roleName").Select(l => l.text);
			Assert.Equal(new[] { "大熊", "小明", UserModel.nickName }, rows);   // ranked by stars, the player among them
			Tap(run, F + "myID");
			// myID copies the role's id to the clipboard.
			Assert.Equal(me.Id.ToString(), TextEditor.clipboard);

			Tap(run, F + "add");
			// An id with no role shows the not-found row; a known id fills the found row.
			Search(run, "99");
			Assert.NotNull(PlayerCore.Find(Box + "search/notFound"));
			Search(run, "1002");
			Assert.Equal("阿花", Text(Box + "search/found/roleName"));
			Tap(run, Box + "search/found/request");
			// After sending, the request button is gone and the server has already added the
			// friend.
			Assert.Null(PlayerCore.Find(Box + "search/found/request"));
			Assert.Contains(1002, me.Friends);

			Tap(run, Box + "auto");
			Assert.Equal("糖糖", Text(Box + "suggest/0/roleName"));
			// Tapping the first suggestion's add control befriends 1004, the next role that is not
			// yet a friend.
			Tap(run, Box + "suggest/0/0");
			Assert.NotNull(PlayerCore.Find(Box + "suggest/0/result"));
			Assert.Contains(1004, me.Friends);
			Tap(run, Box + "refresh");   // the next players who are not friends yet
			Assert.Equal("玩家10006", Text(Box + "suggest/0/roleName"));

			Tap(run, Box + "close");
			// In delete mode the first friend row is checked, and the add button then confirms the
			// deletion of 1003.
			Tap(run, F + "delete");
			Tap(run, F + "list/grid/gui/FriendItem/check");
			Tap(run, F + "add");
			Assert.DoesNotContain(1003, me.Friends);
			Assert.Empty(Host.Exceptions);
			// Stopping writes the save, so the local friend table is read only after it: the
			// deleted friend is gone and the kept one remains.
			run.Player.Stop();
			Assert.Equal(0L, run.Db("select count(*) from friend where role_id = @a0", 1003));
			Assert.Equal(1L, run.Db("select count(*) from friend where role_id = @a0", 1001));
		}
	}

	// A double tap: the request goes twice (two replies for one player), the refresh twice (two replies naming the same players).
	[Fact]
	public void DoubleTapsOnRequestAndRefresh()
	{
		using (var run = new PlayerRun())
		{
			SignIn(run);
			Tap(run, Map + "friend");
			Tap(run, F + "add");
			Search(run, "1002");
			// Both requests are sent before any frame runs, yet the button must still end up
			// removed.
			DoubleTap(run, Box + "search/found/request");
			Assert.Null(PlayerCore.Find(Box + "search/found/request"));
			Tap(run, Box + "auto");
			DoubleTap(run, Box + "refresh");
			Assert.Equal("小明", Text(Box + "suggest/0/roleName"));
			Assert.Empty(Host.Exceptions);
		}
	}

	/// <summary>
	/// Sends the full press, release and click twice with no frame in between, then settles once so
	/// both replies arrive together.
	/// </summary>
	static void DoubleTap(PlayerRun run, string path)
	{
		GameObject g = PlayerCore.Find(path);
		for (int i = 0; i < 2; i++)
		{
			g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		run.Player.Settle();
	}

	[Fact]
	public void AddingRefusesTheSelfAFriendAndAFullList()
	{
		using (var run = new PlayerRun())
		{
			Role me = SignIn(run, 1001);
			// The 49 roles befriended here, with 1001, bring the list to 50, the limit the third
			// notice names.
			lock (run.Server.State)
				for (int i = 2; i <= 50; i++) run.Server.State.Befriend(me, run.Server.State.Login("device-" + i));
			Tap(run, Map + "friend");
			Tap(run, F + "add");
			// Searching the role's own id finds it, so the request button exists to tap.
			Search(run, me.Id.ToString());
			Assert.Equal("不能添加自己为好友", TapForNotice(run, Box + "search/found/request"));
			Search(run, "1001");
			Assert.Equal("对方已经是你的好友了", TapForNotice(run, Box + "search/found/request"));
			Search(run, "1002");
			Assert.Equal("好友数量已达上限50人", TapForNotice(run, Box + "search/found/request"));
			// None of the three refused requests changes the server's list.
			Assert.Equal(50, me.Friends.Count);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AskingChosenFriendsThenAllForEnergy()
	{
		using (var run = new PlayerRun())
		{
			Role me = SignIn(run, 1001, 1003);
			const string R = "UI Root/Camera/gui/requestEnergy/";
			Tap(run, "UI Root/Camera/gui/main_buttom/energy");
			Tap(run, "UI Root/Camera/gui/BuyEnergy/friends");
			// One row per friend, so two.
			Assert.Equal(2, PlayerCore.Find(R + "have/grid").transform.childCount);
			Assert.Equal("请先选择好友", TapForNotice(run, R + "have/send"));
			Tap(run, R + "have/grid/gui/friendHead");   // 大熊, the first by stars
			Assert.Equal("请求已发送", TapForNotice(run, R + "have/send"));
			// A successful send closes the panel.
			Assert.Null(PlayerCore.Find(R));
			Assert.Equal(new[] { "大熊" }, me.Mails.Where(m => m.type == 12).Select(m => m.senderName));   // a seeded player sends at once

			Tap(run, "UI Root/Camera/gui/main_buttom/energy");
			Tap(run, "UI Root/Camera/gui/BuyEnergy/friends");
			// The friend already asked is no longer listed, leaving only the other.
			Assert.Equal("小明", Text(R + "have/grid/gui/friendHead/txt_name"));
			Assert.Equal("请求已发送", TapForNotice(run, R + "have/sendAll"));
			Assert.Equal(new[] { "大熊", "小明" }, me.Mails.Where(m => m.type == 12).Select(m => m.senderName));
			Tap(run, "UI Root/Camera/gui/main_buttom/energy");
			Tap(run, "UI Root/Camera/gui/BuyEnergy/friends");
			// With both friends asked, the panel shows its none state.
			Assert.NotNull(PlayerCore.Find(R + "none"));
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			// Both friend rows in the save are marked request_gift = 1.
			Assert.Equal(2L, run.Db("select count(*) from friend where request_gift = 1"));
		}
	}

	const string U = "UI Root/gui/mapunlock";

	[Fact]
	public void WorldOpensByStarsAfterGettingMoreWithNobodyToAskForHelp()
	{
		using (var run = new PlayerRun())
		{
			Role me = Serve(run, 20, 2);   // world 1 won with 39 stars, 30 open world 2
			// Level 7 dropped to one star makes it the fewest-star level, and the total 19 × 2 + 1
			// = 39.
			me.Battles[7].AddStar = 1;
			Enter(run);
			Tap(run, Map + "unlock");
			Assert.Equal("39/30", Text(U + "/bar/txt"));
			Tap(run, U + "/getMoreStar");
			Assert.Null(PlayerCore.Find(U));
			Assert.Equal("7", Text("UI Root/gui/main_begin/level"));   // the level with the fewest stars
			Tap(run, "UI Root/gui/main_begin/close");
			Tap(run, Map + "unlock");
			Tap(run, U + "/heads/0");   // no friend to ask: the way to the friends panel
			Assert.Null(PlayerCore.Find(U));
			Tap(run, "UI Root/gui/requestHelp/addFriend");
			Assert.NotNull(PlayerCore.Find(Box + "suggest/0"));
			Tap(run, Box + "close");
			Tap(run, F + "close");
			Tap(run, Map + "unlock");
			// With 39 of 30 stars, the unlock button opens world 2 directly.
			Tap(run, U + "/unlock");
			Assert.Null(PlayerCore.Find(U));
			Assert.Equal(2, (int)UserModel.OpenWorldID);
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.Equal(2L, run.Db("select OpenWorldID from user_info"));
			// A star unlock logs type 2; the helper unlock in the later test logs 1.
			Assert.Equal(2L, run.Db("select type from unlock_log where map_id = @a0", 2));
		}
	}

	[Fact]
	public void CarouselOffersTheNextWorldWhoseGetMoreStarsReachesTheFewestStarLevel()
	{
		using (var run = new PlayerRun())
		{
			Role me = Serve(run, 20, 2);
			me.Battles[7].AddStar = 1;
			Enter(run);
			const string W = "UI Root/Camera/gui/mainmap/";
			Tap(run, Map + "world");
			Assert.Equal("0/30", Text(W + "stars"));   // world 2's card, with its hand
			Assert.NotNull(PlayerCore.Find(W + "panel/grid/gui/checkpoint01[2]/hand"));
			// Tapping the carousel on world 2's card opens the unlock panel.
			Tap(run, W + "panel");
			Tap(run, U + "/getMoreStar");
			Assert.Equal("7", Text("UI Root/gui/main_begin/level"));
			Tap(run, "UI Root/gui/main_begin/close");
			Tap(run, Map + "world");   // the carousel shown again
			Assert.Equal("0/30", Text(W + "stars"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void WorldOpensWithThreeHelpersAfterTheStoreSaysUnpaid()
	{
		using (var run = new PlayerRun())
		{
			Role me = SignInWon(run, 20, 1, 1001, 1002, 1003, 1004);   // 20 stars of 30
			Tap(run, Map + "unlock");
			// Short of stars, the unlock button has no collider, so it cannot be tapped.
			Assert.Null(PlayerCore.Find(U + "/unlock").GetComponent<BoxCollider>());
			Tap(run, U + "/moneyUnlock");
			Tap(run, "UI Root/gui/massagebuyitem/ok");   // the store answers unpaid
			// The purchase reaches the store's pay call, but the world stays closed.
			Assert.Equal("currentActivity.Pay(8, 解锁新世界（首次）, 1)", AndroidJavaObject.calls.Last());
			Assert.NotNull(PlayerCore.Find(U));
			Assert.Equal(1, (int)UserModel.OpenWorldID);

			// The first head slot opens the helper list; choosing its first head and sending
			// closes that list.
			Tap(run, U + "/heads/0");
			Tap(run, "UI Root/gui/helpunlock/grid/head_0");   // 大熊
			Tap(run, "UI Root/gui/helpunlock/send");
			Assert.Null(PlayerCore.Find("UI Root/gui/helpunlock"));
			Tap(run, U + "/close");
			Tap(run, Map + "unlock");
			// Reopened, the first slot shows the friend just asked.
			Assert.Equal("大熊", Text(U + "/heads/0/txt_name"));
			Tap(run, U + "/heads/1");
			Assert.Equal(3, PlayerCore.Find("UI Root/gui/helpunlock/grid").transform.childCount);   // the friends not yet asked
			Tap(run, "UI Root/gui/helpunlock/sendAll");
			// sendAll asks the other three, so the server lists four helpers for world 2.
			Assert.Equal(4, me.Helpers[2].Count);
			Tap(run, U + "/close");
			Tap(run, Map + "unlock");
			Assert.Equal("小明", Text(U + "/heads/1/txt_name"));
			// With the helpers in place, the unlock button now opens world 2.
			Tap(run, U + "/unlock");
			Assert.Equal(2, (int)UserModel.OpenWorldID);
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.Equal(1L, run.Db("select type from unlock_log where map_id = @a0", 2));
			Assert.Equal(4L, run.Db("select count(*) from friend where request_help = 1"));
		}
	}

	[Fact]
	public void MailButtonCountsTheMailsThePanelListsAndDeletes()
	{
		using (var run = new PlayerRun())
		{
			Role me = SignIn(run);   // a new role's two mails: the welcome and a friend request
			// The map's mail badge counts both mails.
			Assert.Equal("2", Text(Map + "mail/num/txt"));
			Tap(run, Map + "mail");
			const string M = "UI Root/Camera/gui/Mail/list/grid";
			var titles = PlayerCore.Find(M).GetComponentsInChildren<UILabel>().Where(l => l.name == "title").Select(l => l.text);
			Assert.Equal(new[] { "欢迎", "好友申请" }, titles);
			// The first row's delete also removes the welcome mail on the server.
			Tap(run, M + "/gui/MailItem/delete");
			Assert.Equal(new[] { "好友申请" }, me.Mails.Select(m => m.title));
			Assert.Single(PlayerCore.Find(M).GetComponentsInChildren<UILabel>().Where(l => l.name == "title"));
			Assert.Equal("1", Text(Map + "mail/num/txt"));
			run.Player.Run("wait 61");   // the save's queue goes out
			// The local mail table keeps the one mail left.
			Assert.Equal(1L, run.Db("select count(*) from mail"));
			Tap(run, "UI Root/Camera/gui/Mail/deleteAll");
			Assert.Empty(me.Mails);
			Assert.NotNull(PlayerCore.Find("UI Root/Camera/gui/Mail/noMail"));
			// With no mail left, the map's mail button is removed.
			Assert.Null(PlayerCore.Find(Map + "mail"));
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.Equal(0L, run.Db("select count(*) from mail"));
		}
	}

	[Fact]
	public void MailPanelListsAMailThatCameAfterTheMapOpenedAndTakesAFriendRequestUp()
	{
		using (var run = new PlayerRun())
		{
			Role me = SignIn(run), other;
			// Type 11 mail from a fresh login is added under the lock while the map is already
			// open.
			lock (run.Server.State) run.Server.State.Mail(me, 11, "好友申请", "想加你为好友。", other = run.Server.State.Login("device-2"));
			Tap(run, Map + "mail");
			// The new mail is listed third.
			const string Row = "UI Root/Camera/gui/Mail/list/grid/gui/MailItem[3]/";
			Assert.Equal("玩家10002", Text(Row + "sender"));
			// Taking the request befriends its sender.
			Tap(run, Row + "take");
			Assert.Contains(other.Id, me.Friends);
			// Taking removes that mail, leaving the two the role started with.
			Assert.Equal(2, me.Mails.Count);
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			// After stop, the save holds a friend row for the new friend.
			Assert.Equal(1L, run.Db("select count(*) from friend where role_id = @a0", other.Id));
		}
	}
}
