using System;
using System.Linq;
using LitJson;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

// The save's rules (SqliteManager's write queue, UserModel's purchase flags, the claimed star chests) on the game1.db
// that the game copies from game.db and opens in the run's folder.
[Collection("Player")]
public class SaveTests : IDisposable
{
	readonly PlayerRun run = new PlayerRun();

	public SaveTests() { Start(); }
	public void Dispose() { run.Dispose(); }

	// Starts the game (offline) and lets the start's own writes go out.
	void Start() { run.Start(); run.Player.Run("wait 3s"); }

	// Quits and starts again as a new process would, on the save left in the run's folder.
	void Restart() { run.Player.Stop(); Start(); }

	// Opens the star-chest panel as the map's star button does: the claim buttons of the current world's chests, in order.
	UIButton[] OpenStarChests()
	{
		GameObject panel = ResourceManager.inst.InstantiatePrefab("gui/starsaward", UnityEngine.Object.FindObjectOfType<UIRoot>().transform);
		run.Player.Run("wait 2");
		return panel.GetComponentsInChildren<UIButton>().Where(b => b.name == "b2").ToArray();
	}

	[Fact]
	public void QueuedWritesWaitThenLand()
	{
		SqliteManager.Instance.UpdateUserName("Ann");
		SqliteManager.Instance.UpdateUserHead("7");
		Assert.NotEqual("Ann", run.Db("select nick from user_info"));
		run.Player.Run("wait 61");
		Assert.Equal("Ann 7", run.Db("select nick || ' ' || head from user_info"));
	}

	// A write that fails is skipped and the rest of its batch lands; a commit that fails (a reader holds the file)
	// rolls the whole batch back, and the next flush writes it.
	[Fact]
	public void AFailedCommitRollsBackAndTheNextFlushWritesTheBatch()
	{
		var friend = new Friend { roleID = 42, roleName = "Bo" };
		SqliteManager.Instance.UpdateUserName("Ann");
		SqliteManager.Instance.InsertFriendData(friend);
		SqliteManager.Instance.InsertFriendData(friend); // the same key again: this write fails
		using (var reader = new SqliteConnection("Data Source=RunAssets/game1.db;Pooling=False"))
		{
			reader.Open();
			using (reader.BeginTransaction(true))
			{
				SqliteCommand q = reader.CreateCommand();
				q.CommandText = "select count(*) from friend";
				q.ExecuteScalar();
				run.Player.Run("wait 61");
			}
		}
		Assert.Equal(0L, run.Db("select count(*) from friend"));
		Assert.NotEqual("Ann", run.Db("select nick from user_info"));
		run.Player.Run("wait 61");
		Assert.Equal(1L, run.Db("select count(*) from friend where role_id = 42"));
		Assert.Equal("Ann", run.Db("select nick from user_info"));
	}

	[Fact]
	public void PurchaseFlagsComeBackFromTheSave()
	{
		JSONNode paid = JSONNode.Parse("{}");
		paid.Add(UserModel.SUPER_GIFT, "1");
		SqliteManager.Instance.UpdateRmbPayInfo(paid.ToString());
		PayManager.inst.AddEnergy(); // a paid energy refill uses up today's sale
		Restart();
		Assert.True(UserModel.isForeverRmbPay(UserModel.SUPER_GIFT));
		Assert.False(UserModel.isForeverRmbPay(UserModel.BUY_ENERGY_FREE));
		Assert.True(UserModel.isEverydaySale(UserModel.BUY_ENERGY));
		Assert.False(UserModel.isEverydaySale(UserModel.BUY_STEP));
	}

	[Fact]
	public void AClaimedStarChestReadsBackAsClaimed()
	{
		for (int level = 1; level <= 15; level++) // 45 stars in the first world: its third chest can be claimed
			SqliteManager.Instance.InsertBattleLogData(new BattleLog { gameID = level, star = 3, result = 1 });
		OpenStarChests()[2].SendMessage("OnClick");
		Restart();
		Assert.Equal(new[] { true, true, false }, OpenStarChests().Select(b => b.isEnabled));
	}
}
