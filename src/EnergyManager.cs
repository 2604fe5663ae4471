/*
 * Keeps the player's energy in step with real time by storing replayEnergyTime, the Unix second at
 * which energy will be full, and deriving the current energy from it. Update waits until
 * ResourceManager is ready and GameStart.gamestart is set. It then runs a one-time startup that
 * loads data, applies the daily reset and recomputes energy, and after that calls AddEnergy every
 * second and initData every minute. When a PLAYER_CHANGE event carries "energy", playerChange
 * recomputes the full time, and AddEnergy counts down from it.
 */
using System;
using UnityEngine;
public class EnergyManager : MonoBehaviour
{
	/// <summary>
	/// In seconds, since it is multiplied with and divided into Unix-second differences.
	/// </summary>
	public static int replayEnergyInterval = 360;	//一点体力所需的时间
	private float min;
	private float second;

	/// <summary>
	/// Static, so the one-time startup block in Update runs once per process even if this component
	/// is created again.
	/// </summary>
	private static bool _init = false;

	// Use this for initialization
	void Start ()
	{
		DontDestroyOnLoad (gameObject);
		EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE,playerChange);
	}

	public static void AddEnergy()
	{
		int newTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
		if(UserModel.replayEnergyTime>newTime)
		{
			int newEnergy=0;
			if(UserModel.replayEnergyTime<=newTime)
			{
				newEnergy=UserModel.getMaxEnergy();
			}else
			{
				// Each whole or partial interval still left before the full time counts as one
				// missing point; e.g. max 20, full time 1000 s ahead, interval 360:
				// ceil(1000/360)=3, so energy is 17.
				newEnergy = UserModel.getMaxEnergy()-(int)Math.Ceiling((UserModel.replayEnergyTime - newTime)/(double)EnergyManager.replayEnergyInterval);
			}
			if(newEnergy!=UserModel.energy)
			{
				SqliteManager.Instance.UpdateUserEnergy(newEnergy,1);
			}

			if(UserModel.energy>=UserModel.getMaxEnergy())
			{
				SqliteManager.Instance.UpdateUserReplayEnergyTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now)));
			}
		}else
		{
			// The full time has already passed, so energy is raised straight to the maximum.
			if(UserModel.energy<UserModel.getMaxEnergy())
			{
				SqliteManager.Instance.UpdateUserEnergy(UserModel.getMaxEnergy(),1);
			}	
		}
	}

	void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE,playerChange);
	}

	void playerChange(EventBase eb)
	{
		if(eb.eventValue!=null&&eb.eventValue.ToString()=="energy")
		{
			if(UserModel.energy>=UserModel.getMaxEnergy())//直接满体力
			{
				SqliteManager.Instance.UpdateUserReplayEnergyTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now)));
			}else
			{
				// Each missing point adds one interval; e.g. 17 of 20 sets the full time to now
				// plus 3*360 = 1080 seconds.
				SqliteManager.Instance.UpdateUserReplayEnergyTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now))+(UserModel.getMaxEnergy()-UserModel.energy)*EnergyManager.replayEnergyInterval);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (ResourceManager.inst == null || !ResourceManager.inst.ready)
			return;
		if (GameStart.gamestart&&!_init)
		{
			_init=true;

			MusicManager.instObj.PlayBackground ("sound/music_main.ogg");

			SqliteManager.Instance.QueryData ();
			// The medals' stored exp, which Lua's AddMedalExp adds to and the energy maximum reads.
			MedalModel.init ();
			MedalModel.getMedalList ();
			// Any exception from UpdateLevelDay is swallowed so the rest of startup still runs.
			try{
				SqliteManager.Instance.UpdateLevelDay();
			}catch(Exception){}
			if(UserModel.nickName=="测试")
			{
				SqliteManager.Instance.UpdateUserName(XmlManager.GetRoleName());
			}
			
			Console.print("数据库ReplayEnergyTime："+DateTimeUtil.ConvertTimeByUnix((int)UserModel.replayEnergyTime));
			initData ();
			AddEnergy ();

			if(Application.platform==RuntimePlatform.WindowsEditor)
			{
				PlayerPrefs.SetInt("costrmb",0);
			}
		}

		if(!_init)
			return;

		// The accumulator is reset to 0 instead of reduced by 1, so leftover fractions of a second
		// are dropped.
		second += Time.deltaTime;
		if(second>=1)
		{
			second=0;
			AddEnergy();
		}

		min += Time.deltaTime;
		if(min>=60)
		{
			min=0;
			initData();
		}
		
	}

	public static int getEnergyMaxTime()
	{
		if(UserModel.energy<UserModel.getMaxEnergy())
		{
			int newTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
			int secondsLeft = UserModel.replayEnergyTime - newTime;
			return secondsLeft<0?0:secondsLeft;
		}else
			return 0;
	}
	
	private void initData()
	{
		DateTime now = DateTime.Now;
		DateTime lastClear = DateTimeUtil.ConvertTimeByUnix(UserModel.lastClearTime);
		// Any positive day count between the last clear and now triggers the daily reset below.
		int days=DateTimeUtil.DaysBetweenTwoDate (DateTimeUtil.IntToDate (DateTimeUtil.DateToInt (lastClear)), DateTimeUtil.IntToDate (DateTimeUtil.DateToInt (now)));
		//重置时间
		if(days>0)
		{
			//今天清零了
			FriendManager.ResetFriendGetEnergy ();
			FriendManager.ResetFriendSendEnergy ();
			FriendManager.ResetFriendRequestEnergy ();
			FriendManager.ResetRequestHelp ();

			SqliteManager.Instance.UpdateUserLastClearTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(now)));
			SqliteManager.Instance.DeleteShopLogs ();


			SqliteManager.Instance.UpdateUserEverydaySale(string.Empty);

			SqliteManager.Instance.UpdateUserMedal(0);
			SqliteManager.Instance.UpdateUserMedalCount(0);
			SqliteManager.Instance.UpdateUserMedalAward(0);
			// The last-medal snapshots are left untouched while the battle scene is running the
			// boss challenge scene.
			if(GameController.SceneID!=GameController.bossChallengeID||Application.loadedLevelName!="battle")
			{
				UserModel.lastMedal = UserModel.medal;
				UserModel.lastMedalCount = UserModel.medalCount;
				UserModel.lastMedalAward = UserModel.medalAward;
			}

			PlayerPrefs.SetInt("costrmb",0);
		}
	}
}
