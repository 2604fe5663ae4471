using System;
using Player;
using UnityEngine;
using Xunit;

// Jobs 17-23 from the main map, offline: the shop, the bag, energy, the daily reset, the gifts and the star chests.
[Collection("Player")]
public class EconomyTests : IDisposable
{
	const string Ui = ""; // a path may start at any object
	readonly PlayerRun run = new PlayerRun();

	public void Dispose() { run.Dispose(); }

	static long Now { get { return DateTimeOffset.Now.ToUnixTimeSeconds(); } }

	// A save with level 1 won (the start button then goes to the main map) and the given SQL run on it first.
	void ToMainMap(params string[] sql)
	{
		run.Db("insert into battle(game_id, star, score, step) values(1, 3, 5000, 20)");
		foreach (string s in sql) run.Db(s);
		run.Start();
		Tap("login(Clone)/startButton");
		Assert.Equal("main", Application.loadedLevelName);
	}

	void Tap(string path) { Assert.Equal("", run.Player.Run("tap \"" + Ui + path + "\"")); }
	static string Text(string path) { return PlayerCore.Find(Ui + path).GetComponent<UILabel>().text; }
	static bool Shown(string path) { return PlayerCore.Find(Ui + path) != null; }

	// A tap as the Player gives one, on an object that a path cannot single out (rows of the same name).
	void Tap(GameObject g)
	{
		g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		run.Player.Run("wait 1");
	}

	// Writes the save's queue (it flushes once a minute or on quit) and reads a value.
	object Saved(string sql) { run.Player.Run("wait 61"); return run.Db(sql); }

	[Fact]
	public void ShopBuysWithDiamondsWithinItsLimitsAndTipsAShortfall()
	{
		ToMainMap("update user_info set rmb = 300");
		Tap("gui/main_buttom/rmb"); // the top bar's diamonds open the diamond tab
		Assert.True(PlayerCore.Find("gui/Shop/tabs/diamonds").GetComponent<UIToggle>().value);
		Tap("gui/Shop/tabs/offers");
		for (int i = 0; i < 3; i++) // the offer of 3 steps+5 for 72, twice a day
		{
			Tap(PlayerCore.Find("gui/Shop/panel/grid/offers/grid").transform.GetChild(1).gameObject);
			Assert.Equal("步数+5特惠x3", Text("gui/Shop/buy/name"));
			Assert.Equal(i < 2 ? "限购 " + (2 - i) + "个" : "限购 0个", Text("gui/Shop/buy/limit"));
			Tap("gui/Shop/buy/ok");
		}
		Assert.Equal("156", Text("gui/Shop/rmb/value")); // the third was refused
		Tap("gui/Shop/tabs/tools");
		Tap("gui/Shop/panel/grid/tools/grid/gui/ShopProp/item0"); // the big bottle, 40 each: four are more than 156
		for (int i = 0; i < 3; i++) Tap("gui/Shop/buy/add");
		Assert.Equal("160", Text("gui/Shop/buy/price"));
		Tap("gui/Shop/buy/ok");
		Assert.Equal("钻石不足，是否购买钻石？", Text("gui/Shop/gui/tipsbig/Label"));
		Assert.Empty(Host.Exceptions);
		Assert.Equal(156L, Saved("select rmb from user_info"));
		Assert.Equal("14:6", run.Db("select group_concat(item_id || ':' || count, ' ') from item"));
		Assert.Equal(2L, run.Db("select count from shop_log where shop_id = 11"));
	}

	[Fact]
	public void DiamondTopUpGoesToTheStoreWhichAnswersUnpaid()
	{
		ToMainMap("update user_info set rmb = 5");
		Tap("gui/main_buttom/rmb");
		Assert.Equal("6", Text("gui/Shop/panel/grid/diamonds/grid/gui/ShopRmb/gameobject/buy/berg"));
		Tap("gui/Shop/panel/grid/diamonds/grid/gui/ShopRmb/gameobject/buy");
		Assert.Equal("60钻石（首充双倍）", Text("gui/massagebuyitem/name"));
		Assert.Equal("6 元", Text("gui/massagebuyitem/price"));
		Tap("gui/massagebuyitem/ok");
		Assert.Contains("currentActivity.Pay(2, 60钻石（首充双倍）, 6)", AndroidJavaObject.calls);
		Assert.False(Shown("gui/massagebuyitem"));
		Assert.Equal("5", Text("gui/Shop/rmb/value"));
		Assert.Empty(Host.Exceptions);
		Assert.Equal(5L, Saved("select rmb from user_info"));
		Assert.Equal("{}", run.Db("select rmb_pay from user_info"));
		Assert.Equal(0L, run.Db("select count(*) from pay_log"));
	}

	[Fact]
	public void EnergyComesBackAPointAnIntervalUpToTheMaximum()
	{
		// 10 in the save, 20 intervals (6 minutes each) to full of which one has passed while the game was off.
		long before = Now;
		ToMainMap("update user_info set energy = 10, replay_energy_time = " + (Now + 19 * 360 - 5));
		Assert.Equal("11/30", Text("gui/main_buttom/energy/value"));
		long full = (long)Saved("select replay_energy_time from user_info"); // the 19 points still to come
		Assert.InRange(full, before + 19 * 360, Now + 19 * 360);
		run.Player.Stop();
		run.Db("update user_info set replay_energy_time = " + (Now - 1)); // the time to full passes
		run.Start();
		Assert.Equal(30L, Saved("select energy from user_info"));
	}

	[Fact]
	public void EnergyPanelUsesBottlesRefillsBuysTheBigBottleAndKeepsPlaying()
	{
		ToMainMap("update user_info set energy = 3, rmb = 300, replay_energy_time = " + (Now + 27 * 360),
			"insert into item values(1, 31, 2)");
		Tap("gui/main_logic/panel/map/nodes/gui/main_mapnode/btn_start");
		Tap("gui/main_begin/start"); // a level takes 5
		Assert.Equal("2", Text("gui/BuyEnergy/small/count"));
		Tap("gui/BuyEnergy/small");
		Assert.Equal("4/30", Text("gui/main_buttom/energy/value"));
		Assert.Equal("免费补满", Text("gui/BuyEnergy/add/free"));
		Tap("gui/BuyEnergy/add"); // the first refill is free
		Assert.Equal("30/30", Text("gui/main_buttom/energy/value"));
		Assert.Equal("300", Text("gui/main_buttom/rmb/value"));
		SqliteManager.Instance.UpdateUserEnergy(2, 4); // played away
		Assert.Equal("168", Text("gui/BuyEnergy/add/rmb/price")); // 6 diamonds a point: today's half price went with the free refill
		Tap("gui/BuyEnergy/add");
		Assert.Equal("132", Text("gui/main_buttom/rmb/value"));
		Tap("gui/BuyEnergy/buybig");
		Assert.Equal("40", Text("gui/BuyEnergy/buy/price"));
		Tap("gui/BuyEnergy/buy/ok");
		Assert.Equal("1", Text("gui/BuyEnergy/big/count"));
		Tap("gui/BuyEnergy/keep");
		run.Player.Run("wait 2s");
		Assert.Equal("battle", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
		Assert.Equal("25 92", Saved("select energy || ' ' || rmb from user_info"));
		Assert.Equal("31:1 33:1", run.Db("select group_concat(item_id || ':' || count, ' ') from (select * from item order by item_id)"));
		Assert.Contains("energy_diamond", (string)run.Db("select rmb_pay from user_info"));
	}

	[Fact]
	public void EnergyPanelWithNoSmallBottleAsksFriends()
	{
		ToMainMap("update user_info set energy = 10");
		Tap("gui/main_buttom/energy");
		Tap("gui/BuyEnergy/small"); // none owned
		Assert.True(Shown("gui/requestEnergy"));
		Assert.False(Shown("gui/BuyEnergy"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheFirstStartOfADayResetsTheDailyState()
	{
		PlayerPrefs.FilePath = PlayerPrefs.FilePath; // this run's prefs
		PlayerPrefs.SetInt("costrmb", 30); // yesterday's spending
		ToMainMap("update user_info set last_clear_time = " + (Now - 86400) + ", first_sale = '{\"energy_diamond\":1}', medal = 5, medal_count = 2, medal_award = 1",
			"insert into shop_log values(11, 2)",
			"insert into friend(role_id, nick, icon, star, level, get_gift, send_gift, request_gift, create_time, request_help) values(42, 'Bo', 'head01', 3, 2, 1, 1, 1, 0, 1)");
		Assert.Equal(0, PlayerPrefs.GetInt("costrmb"));
		Tap("gui/main_buttom/rmb");
		Tap("gui/Shop/tabs/offers");
		Tap(PlayerCore.Find("gui/Shop/panel/grid/offers/grid").transform.GetChild(1).gameObject);
		Assert.Equal("限购 2个", Text("gui/Shop/buy/limit")); // yesterday's purchases no longer count
		Assert.Equal(0L, Saved("select count(*) from shop_log"));
		Assert.Equal("0 0 0 ", run.Db("select medal || ' ' || medal_count || ' ' || medal_award || ' ' || first_sale from user_info"));
		Assert.Equal("0 0 0 0", run.Db("select get_gift || ' ' || send_gift || ' ' || request_gift || ' ' || request_help from friend"));
		Assert.True((long)run.Db("select last_clear_time from user_info") >= Now - 60);
	}

	[Fact]
	public void BagShowsNineStacksAPageWithATooltip()
	{
		ToMainMap("insert into item values(1, 1, 1), (2, 2, 1), (3, 3, 1), (4, 11, 5), (5, 12, 1), (6, 13, 1), (7, 14, 1), (8, 15, 1), (9, 16, 1)");
		Tap("gui/main_logic/bag");
		Assert.Equal(1, PlayerCore.Find("gui/Bag/pages/grid").transform.childCount);
		Assert.Equal("5", Text("gui/Bag/pages/grid/gui/Page/grid/cell4/num"));
		Tap("gui/Bag/pages/grid/gui/Page/grid/cell9");
		Assert.Equal("交换", Text("gui/Bag/tooltip/name"));
		Assert.Equal("交换任意两个相邻元素", Text("gui/Bag/tooltip/description"));
		Tap("gui/Bag/mask");
		Assert.False(Shown("gui/Bag/tooltip"));
		ItemManager.addItem(31, 1, 5); // a tenth stack opens a second page
		Assert.Equal(2, PlayerCore.Find("gui/Bag/pages/grid").transform.childCount);
		Tap("gui/Bag/close");
		Assert.False(Shown("gui/Bag"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void NewPlayerGiftGivesAllThenOpensTheNextLevel()
	{
		ToMainMap();
		Tap("gui/main_logic/new");
		Assert.Equal("1000", Text("gui/newpackage/gift1/Label 1"));
		Tap("gui/newpackage/get");
		run.Player.Run("wait 2s");
		Assert.False(Shown("gui/newpackage"));
		Assert.True(Shown("gui/main_begin"));
		Assert.Empty(Host.Exceptions);
		Assert.Equal("1000 20 1", Saved("select money || ' ' || rmb || ' ' || get_new_gift from user_info"));
		Assert.Equal("11:1 14:1", run.Db("select group_concat(item_id || ':' || count, ' ') from (select * from item order by item_id)"));
	}

	[Fact]
	public void SuperValuePackGoesToTheStoreAndGrantsNothingUnpaid()
	{
		ToMainMap("update user_info set level = 8"); // offered from level 8
		Tap("gui/main_logic/super");
		Tap("gui/valuepackage/buy");
		Assert.Equal("超值礼包", Text("gui/massagebuyitem/name"));
		Tap("gui/massagebuyitem/ok");
		Assert.True(Shown("gui/valuepackage"));
		Assert.Empty(Host.Exceptions);
		Assert.Equal("0 0 {}", Saved("select money || ' ' || rmb || ' ' || rmb_pay from user_info"));
		Assert.Equal(0L, run.Db("select count(*) from item"));
	}

	[Fact]
	public void StarChestsByTheWorldsStarsClaimOneOrGoGetStars()
	{
		ToMainMap("insert into battle(game_id, star, score, step) values(2, 3, 1, 1), (3, 3, 1, 1), (4, 3, 1, 1)"); // 12 stars
		Tap("gui/main_logic/stars");
		Transform chests = PlayerCore.Find("gui/starsaward/panel/grid").transform;
		Assert.Equal("领取奖励", chests.GetChild(0).Find("b2/Label").GetComponent<UILabel>().text); // 10 stars: 500 coins
		Assert.Equal("只需本地图再收集13颗星星", chests.GetChild(1).Find("Label 2").GetComponent<UILabel>().text);
		Tap(chests.GetChild(0).Find("b2").gameObject);
		Assert.Equal("已领取", chests.GetChild(0).Find("b2/Label").GetComponent<UILabel>().text);
		Assert.False(chests.GetChild(0).Find("b2").GetComponent<UIButton>().isEnabled);
		UIScrollView map = LogicController.instObj.mapPanel.GetComponent<UIScrollView>();
		map.Drag(new Vector2(0, -600)); // the player has scrolled the map away from the current level
		map.Press(false);
		Vector3 away = map.transform.localPosition;
		Tap(chests.GetChild(1).Find("b2").gameObject); // 25 stars: too few, the map scrolls to the current level
		Assert.False(Shown("gui/starsaward"));
		Assert.NotEqual(away, map.transform.localPosition);
		Assert.Empty(Host.Exceptions);
		Assert.Equal("500 {\"1\":[0]}", Saved("select money || ' ' || star_award from user_info"));
		Assert.Equal(1L, run.Db("select count(*) from star_award where scene_id = 1"));
	}
}
