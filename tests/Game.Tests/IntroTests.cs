using UnityEngine;
using Xunit;
using Player;

// Job 5 through the host: a new player offline goes from the login screen to the intro, whose next button starts level 1.
[Collection("Player")]
public class IntroTests
{
	[Fact]
	public void NextButtonOfTheIntroStartsLevelOne()
	{
		using (var run = new PlayerRun())
		{
			run.Start();
			Assert.Equal("", run.Player.Run("tap \"UI Root/Camera/login(Clone)/startButton\""));
			Assert.Equal("CG", Application.loadedLevelName);
			Assert.Equal("", run.Player.Run("tap \"UI Root/gui/cg/bg\""));
			Assert.Equal("battle", Application.loadedLevelName);
			Assert.Equal(1, GameController.SceneID);
			Assert.Equal(49, PlayerCore.Find("UI Root/Camera/game/board/pieces").transform.childCount); // level 1's 7 x 7 board
			run.Player.Run("wait 5s"); // the goal intro closes by itself and play begins
			Assert.True(GameController.instObj.isActive);
			Assert.Empty(Host.Exceptions);
		}
	}
}
