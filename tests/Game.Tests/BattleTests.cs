using UnityEngine;
using Xunit;
using Player;

// Job 11 through the host: a level is played by drags between board pieces; its script keeps score, goals and steps.
[Collection("Player")]
public class BattleTests
{
	// The path of the piece at cell x, y, as the Player names it.
	static string Piece(int x, int y)
	{
		return "\"UI Root/Camera/game/board/pieces/" + GameController.instObj.GetElement(x, y).root.name + "\"";
	}

	static string Text(string path)
	{
		return PlayerCore.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void LevelOneIsPlayedByDrags()
	{
		using (var run = new PlayerRun())
		{
			run.Start();
			run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\"");
			run.Player.Run("tap \"UI Root/gui/cg/bg\"");
			run.Player.Run("wait 5s");
			Assert.Equal("20", Text("UI Root/Camera/ui/counter"));
			// The guide's swap: (4,5) up to (4,4) makes a line of colour 1 on row 4, which goes; pieces fall and refill.
			Assert.Equal("", run.Player.Run("drag " + Piece(4, 5) + " " + Piece(4, 4)));
			run.Player.Run("wait 3s");
			Assert.Equal("19", Text("UI Root/Camera/ui/counter"));
			Assert.True(int.Parse(Text("UI Root/Camera/ui/goals/1/ballooonbg/num")) <= 7);
			Assert.True(int.Parse(Text("UI Root/Camera/ui/score/text")) >= 30);
			for (int x = 1; x <= 7; x++)
				for (int y = 1; y <= 7; y++)
					Assert.NotNull(GameController.instObj.GetElement(x, y));
			Assert.Empty(Host.Exceptions);
		}
	}
}
