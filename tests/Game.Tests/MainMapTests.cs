using System.Linq;
using UnityEngine;
using Xunit;
using Player;

// Jobs 6-10 through the host: the back key and the app's pause, the world map, the top bar, the settings, starting a level.
[Collection("Player")]
public class MainMapTests
{
	const string Logic = "UI Root/Camera/gui/main_logic/";

	// A returning player offline on the main map: levels 1..won won with the given stars, at level, worlds up to world open.
	static PlayerRun MainMap(int won = 1, int stars = 3, int level = 2, int world = 1)
	{
		var run = new PlayerRun();
		for (int i = 1; i <= won; i++)
			run.Db("insert into battle(game_id, star, score, step) values(@a0, @a1, @a2, @a3)", i, stars, 1000 * stars, 20);
		run.Db("update user_info set level = @a0, OpenWorldID = @a1", level, world);
		run.Start();
		Assert.Equal("", run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\""));
		Assert.Equal("main", Application.loadedLevelName);
		return run;
	}

	static string Text(string path) { return PlayerCore.Find(path).GetComponent<UILabel>().text; }

	// The level nodes shown: number, stars, or "lock".
	static string[] Nodes()
	{
		return PlayerCore.Find(Logic + "panel/map/nodes").GetComponentsInChildren<SelectMap>(true)
			.Select(s => s.transform.parent).Where(n => n.gameObject.activeSelf)
			.Select(n => n.Find("btn_start").gameObject.activeSelf
				? n.Find("level").GetComponent<UILabel>().text + ":" + Enumerable.Range(0, 3).Count(i => n.Find("star" + i).gameObject.activeSelf)
				: "lock").ToArray();
	}

	[Fact]
	public void WorldMapShowsTheNodesAndGoesBetweenTheOpenedWorlds()
	{
		using (var run = MainMap(won: 20, stars: 1, level: 21, world: 2))
		{
			Assert.Equal(new[] { "21:0", "lock", "lock" }, Nodes().Take(3));
			Assert.Equal("0/30", Text(Logic + "stars/count"));
			Assert.NotNull(PlayerCore.Find(Logic + "panel/map/nodes/gui/main_mapnode/light")); // the current level
			Assert.NotNull(PlayerCore.Find(Logic + "panel/map/nodes/gui/MyHead"));
			run.Player.Run("tap \"" + Logic + "left\"");
			Assert.Equal(Enumerable.Repeat(1, 20).Select((s, i) => (i + 1) + ":" + s), Nodes());
			Assert.Equal("20/60", Text(Logic + "stars/count"));
			Assert.Null(PlayerCore.Find(Logic + "left"));
			run.Player.Run("tap \"" + Logic + "right\"");
			Assert.Equal("21:0", Nodes()[0]);
			// The world carousel: a card a world; a tap on world 1's card opens its map.
			run.Player.Run("tap \"" + Logic + "world\"");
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
}
