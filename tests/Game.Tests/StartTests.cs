using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Player;

// Tests that drive the engine (all static) run alone, apart from every other test.
[CollectionDefinition("Player", DisableParallelization = true)]
public class PlayerCollection { }

// Job 1 through the host: the first scene starts the game, the login screen shows, the new player is named.
[Collection("Player")]
public class StartTests
{
	[Fact]
	public void StartShowsLoginAndNamesTheNewPlayer()
	{
		using (var run = new PlayerRun())
		{
			run.Start();
			Assert.Contains("startButton", run.Player.Run("screen"));
			Assert.NotNull(PlayerCore.Find("UI Root/Camera/login(Clone)/startButton"));
			run.Player.Run("wait 3s"); // the save writes its queued updates every 60 frames
			string nick = (string)run.Db("select nick from user_info");
			XElement names = XElement.Load(Path.Combine(PlayerRun.Assets(), "Resources", "data", "rolename.xml"));
			Assert.Contains(nick, from p in names.Elements("prefix") from n in names.Elements("name") select p.Value + n.Value);
		}
	}
}
