extern alias server;
using System.Linq;
using UnityEngine;
using Xunit;
using Player;
using Role = server::GameServer.Role;

// Jobs 24-27 through the host and the server stand-in: friends, asking friends for energy, opening the next world, mail.
[Collection("Player")]
public class FriendsMailTests
{
	// A returning player (level 1 won) signs in online to the main map; the server's role for the device has friends.
	static Role SignIn(PlayerRun run, params int[] friends)
	{
		var st = run.StartServer().State;
		Role me = st.Login("device-1");
		me.Battles[1] = new server::GameServer.BattleRec { GameId = 1, Result = 1, AddStar = 3, Score = 5000 };
		foreach (int f in friends) st.Befriend(me, st.Get(f));
		run.Start();
		Assert.Equal("", run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\""));
		run.Player.Run("wait 5s");
		run.Player.Settle();
		Assert.Equal("main", Application.loadedLevelName);
		return me;
	}

	const string Map = "UI Root/Camera/gui/main_logic/";
	const string F = "UI Root/Camera/gui/Friend/", Box = F + "addPanel/box/", Pad = Box + "search/keyboard/";

	static void Tap(PlayerRun run, string path) => Assert.Equal("", run.Player.Run("tap \"" + path + "\""));

	static string Text(string path) => PlayerCore.Find(path).GetComponent<UILabel>().text;

	// Types an ID on the number pad and confirms it.
	static void Search(PlayerRun run, string id)
	{
		Tap(run, Box + "search/input");
		Tap(run, Pad + "clean");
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
			lock (run.Server.State) for (int i = 2; i <= 6; i++) run.Server.State.Login("device-" + i);   // players 10002-10006 to suggest
			Tap(run, Map + "friend");
			var rows = PlayerCore.Find(F + "list/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "roleName").Select(l => l.text);
			Assert.Equal(new[] { "大熊", "小明", UserModel.nickName }, rows);   // ranked by stars, the player among them
			Tap(run, F + "myID");
			Assert.Equal(me.Id.ToString(), TextEditor.clipboard);

			Tap(run, F + "add");
			Search(run, "99");
			Assert.NotNull(PlayerCore.Find(Box + "search/notFound"));
			Search(run, "1002");
			Assert.Equal("阿花", Text(Box + "search/found/roleName"));
			Tap(run, Box + "search/found/request");
			Assert.Null(PlayerCore.Find(Box + "search/found/request"));
			Assert.Contains(1002, me.Friends);

			Tap(run, Box + "auto");
			Assert.Equal("糖糖", Text(Box + "suggest/0/roleName"));
			Tap(run, Box + "suggest/0/0");
			Assert.NotNull(PlayerCore.Find(Box + "suggest/0/result"));
			Assert.Contains(1004, me.Friends);
			Tap(run, Box + "refresh");   // the next players who are not friends yet
			Assert.Equal("玩家10006", Text(Box + "suggest/0/roleName"));

			Tap(run, Box + "close");
			Tap(run, F + "delete");
			Tap(run, F + "list/grid/gui/FriendItem/check");
			Tap(run, F + "add");
			Assert.DoesNotContain(1003, me.Friends);
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.Equal(0L, run.Db("select count(*) from friend where role_id = @a0", 1003));
			Assert.Equal(1L, run.Db("select count(*) from friend where role_id = @a0", 1001));
		}
	}

	[Fact]
	public void MailButtonCountsTheMailsThePanelListsAndDeletes()
	{
		using (var run = new PlayerRun())
		{
			Role me = SignIn(run);   // a new role's two mails: the welcome and a friend request
			Assert.Equal("2", Text(Map + "mail/num/txt"));
			Tap(run, Map + "mail");
			const string M = "UI Root/Camera/gui/Mail/list/grid";
			var titles = PlayerCore.Find(M).GetComponentsInChildren<UILabel>().Where(l => l.name == "title").Select(l => l.text);
			Assert.Equal(new[] { "欢迎", "好友申请" }, titles);
			Tap(run, M + "/gui/MailItem/delete");
			Assert.Equal(new[] { "好友申请" }, me.Mails.Select(m => m.title));
			Assert.Single(PlayerCore.Find(M).GetComponentsInChildren<UILabel>().Where(l => l.name == "title"));
			Assert.Equal("1", Text(Map + "mail/num/txt"));
			run.Player.Run("wait 61");   // the save's queue goes out
			Assert.Equal(1L, run.Db("select count(*) from mail"));
			Tap(run, "UI Root/Camera/gui/Mail/deleteAll");
			Assert.Empty(me.Mails);
			Assert.NotNull(PlayerCore.Find("UI Root/Camera/gui/Mail/noMail"));
			Assert.Null(PlayerCore.Find(Map + "mail"));
			Assert.Empty(Host.Exceptions);
			run.Player.Stop();
			Assert.Equal(0L, run.Db("select count(*) from mail"));
		}
	}
}
