/*
 * Boots the game and persists across scene loads: Awake routes console output and builds the Lua
 * state with battle, game and net bindings, Start begins the resource extraction check, and Update
 * runs one-time initialization once resources are ready, then handles the Escape key every frame.
 * OnApplicationPause pauses or resumes background music and, on Android, schedules or cancels a
 * native alarm tied to the energy timer. The public statics lual and loadScene are filled here.
 */
using System;
using UnityEngine;
using LuaInterface;

public class GameStart : MonoBehaviour
{
	public static LuaState lual;
	public static LuaFunction loadScene;
	public static bool gamestart = false;

	public static bool isfirstquit = true;

	// Use this for initialization
	void Awake ()
	{
		// The console stays enabled only on the Windows player, though the outputs below are
		// registered on every platform.
		if(Application.platform != RuntimePlatform.WindowsPlayer)
			Console.SetEnabled(false);

		Console.AddLogOutput(Debug.Log);
		Console.AddLogOutput(Telnet.Log);
		
		Console.AddWarningOutput(Debug.LogWarning);
		Console.AddWarningOutput(Telnet.Log);
		
		Console.AddErrorOutput(Debug.LogError);
		Console.AddErrorOutput(Telnet.LogError);

		lual = new LuaState();
		LuaRegistrationHelper.TaggedStaticMethods(lual, typeof(LuaBattleScript));
		LuaRegistrationHelper.TaggedStaticMethods(lual, typeof(LuaGameScript));
		LuaRegistrationHelper.TaggedStaticMethods(lual, typeof(LuaNetScript));

		// These delegates are bound through BindCall to the named LuaBattleScript methods. Each
		// one unboxes its arguments from param by position, so every slot must hold exactly the
		// cast type or InvalidCastException is thrown; out results are written back into the slots
		// after the inputs, and null is returned for void methods.
		Type t = typeof(LuaBattleScript);
		lual.BindCall(t.GetMethod("GetElement"), delegate(ref object[] param) {
			int type, role, layer, effectid;
			LuaBattleScript.GetElement((int)param[0], (int)param[1], out type, out role, out layer, out effectid);
			param[2] = type;
			param[3] = role;
			param[4] = layer;
			param[5] = effectid;
			return null;
		});
		
		lual.BindCall(t.GetMethod("HasElement"), delegate(ref object[] param) {
			return LuaBattleScript.HasElement((int)param[0], (int)param[1]);
		});

		lual.BindCall(t.GetMethod("GridPos"), delegate(ref object[] param) {
			float ox, oy;
			LuaBattleScript.GridPos((int)param[0], (int)param[1], out ox, out oy);
			param[2] = ox;
			param[3] = oy;
			return null;
		});
		
		lual.BindCall(t.GetMethod("HasTopElement"), delegate(ref object[] param) {
			return LuaBattleScript.HasTopElement((int)param[0], (int)param[1]);
		});
		lual.BindCall(t.GetMethod("GetTopElement"), delegate(ref object[] param) {
			int type, layer;
			LuaBattleScript.GetTopElement((int)param[0], (int)param[1], out type, out layer);
			param[2] = type;
			param[3] = layer;
			return null;
		});

		lual.BindCall(t.GetMethod("HasBottomElement"), delegate(ref object[] param) {
			return LuaBattleScript.HasBottomElement((int)param[0], (int)param[1]);
		});
		lual.BindCall(t.GetMethod("GetBottomElement"), delegate(ref object[] param) {
			int type, layer;
			LuaBattleScript.GetBottomElement((int)param[0], (int)param[1], out type, out layer);
			param[2] = type;
			param[3] = layer;
			return null;
		});

		lual.BindCall(t.GetMethod("PlayAnimation"), delegate(ref object[] param) {
			LuaBattleScript.PlayAnimation((int)param[0], (int)param[1], (string)param[2], (int)param[3], (bool)param[4]);
			return null;
		});

		lual.BindCall(t.GetMethod("AddEffect"), delegate(ref object[] param) {
			LuaBattleScript.AddEffect((int)param[0], (int)param[1], (int)param[2]);
			return null;
		});

		lual.BindCall(t.GetMethod("EffectAddElement"), delegate(ref object[] param) {
			LuaBattleScript.EffectAddElement((int)param[0], (int)param[1]);
			return null;
		});
		
		lual.BindCall(t.GetMethod("EffectActive"), delegate(ref object[] param) {
			LuaBattleScript.EffectActive((int)param[0]);
			return null;
		});

		lual.BindCall(t.GetMethod("EffectAnimation"), delegate(ref object[] param) {
			return LuaBattleScript.EffectAnimation((float)param[0], (float)param[1], (int)param[2], (float)param[3]);
		});

		lual.BindCall(t.GetMethod("EffectAnimationWithCallback"), delegate(ref object[] param) {
			return LuaBattleScript.EffectAnimationWithCallback((float)param[0], (float)param[1], (int)param[2], (float)param[3], (LuaFunction)param[4]);
		});

		lual.BindCall(t.GetMethod("EnableDrop"), delegate(ref object[] param) {
			LuaBattleScript.EnableDrop((bool)param[0]);
			return null;
		});
		
		lual.BindCall(t.GetMethod("EnableMove"), delegate(ref object[] param) {
			LuaBattleScript.EnableMove((bool)param[0]);
			return null;
		});
		
		lual.BindCall(t.GetMethod("Schedule"), delegate(ref object[] param) {
			return LuaBattleScript.Schedule((float)param[0], (LuaFunction)param[1]);
		});

		lual.BindCall(t.GetMethod("SetScore"), delegate(ref object[] param) {
			LuaBattleScript.SetScore((int)param[0], (int)param[1], (int)param[2]);
			return null;
		});

		lual.BindCall(t.GetMethod("SetBattleScore"), delegate(ref object[] param) {			
			LuaBattleScript.SetBattleScore((int)param[0]);
			return null;
		});

		lual.BindCall(t.GetMethod("Freeze"), delegate(ref object[] param) {
			LuaBattleScript.Freeze();
			return null;
		});

		lual.BindCall(t.GetMethod("UnFreeze"), delegate(ref object[] param) {
			LuaBattleScript.UnFreeze();
			return null;
		});
	}

	// Use this for initialization
	void Start ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;//定义该睡眠模式,这里表示不允许手机锁住
		GameObject.DontDestroyOnLoad(gameObject);
		gamestart = false;

		ResourceManager.inst.CheckExtractResource();
	}
	
	void OnSDKLogin(string result)
	{	
		waitsdklogin = false;
	}

	bool waitsdklogin = false;
	AndroidJavaObject alarmJavaObj;
	// Update is called once per frame
	void Update ()
	{
		// 数据解压成功
		if(ResourceManager.inst.ready && !gamestart && !waitsdklogin)
		{	
			SqliteManager.Instance.OpenDB();
			XmlManager.Init();
			LuaState.Loader = ResourceManager.inst.LoadLuaFile;
			GameStart.lual.DoFile("config/main.lua");
			GameStart.loadScene = GameStart.lual.GetFunction("loadScene");
			gamestart = true;
			
			// The pool prefab is created without a parent and kept through scene loads.
			var go = ResourceManager.inst.InstantiatePrefab("gui/pool", null);

			GameObject.DontDestroyOnLoad(go);
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if (Application.loadedLevelName == "battle") {				
				if(BattleUI.instObj != null)
				{
					BattleUI.instObj.NextGame();
				}
			    
				
			} else if(PayTable.inst.platform == PayTable.PLATFORM_EGAME ||
				PayTable.inst.platform == PayTable.PLATFORM_CMCC)
			{
				//直接退出
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jb  = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jb.Call("exit");
			} else
			{
				// Outside those cases Escape toggles the close dialog with the static isfirstquit:
				// the first press creates gui/closegame under the scene's UIRoot, the next
				// destroys the CloseGame object found in the scene, and the flag flips each time.
				CloseGame close = FindObjectOfType<CloseGame>();
				GameObject closeDialog = close != null ? close.gameObject : null;
				UIRoot uiroot=FindObjectOfType<UIRoot>();
					if(isfirstquit){
				ResourceManager.inst.InstantiatePrefab("gui/closegame",uiroot.transform);
						isfirstquit=false;
					}else{
						Destroy(closeDialog);
						isfirstquit=true;
					}
				}
			}
	}
	
	/// <summary>
	/// Created and initialised through its static init on first use only; later calls return the
	/// cached object.
	/// </summary>
	private AndroidJavaObject getAlarmJavaObj(){
		if(alarmJavaObj == null){
			alarmJavaObj = new AndroidJavaObject("com.brinera.meishimiaomiaomiao.AlarmReceiver");
			alarmJavaObj.CallStatic("init");
			Console.print("unity init alarmJavaObject...");
		}
		return alarmJavaObj;
	}

	void OnApplicationPause(bool paused)
	{
		if(paused) {
			// 游戏切换到后台
			if(MusicManager.instObj != null) {
				MusicManager.instObj.PauseBackground();
			}

		} else {
			// 游戏由后台唤醒
			if(MusicManager.instObj != null) {
				MusicManager.instObj.ResumeBackground();
			}
		}


		if (Application.platform == RuntimePlatform.Android){
			if(paused){
				Console.print("切换到后台");
				//send message
				long lastetime = EnergyManager.getEnergyMaxTime();
			
				// The alarm is set only when getEnergyMaxTime is positive, passing that value
				// times 1000 and strings 28 to 30.
				if(lastetime > 0){
					alarmJavaObj = getAlarmJavaObj();
					alarmJavaObj.CallStatic("addOnceAlarm", StringTable.inst.getString(28), StringTable.inst.getString(29), StringTable.inst.getString(30), "energyMaxAlarm", EnergyManager.getEnergyMaxTime()*1000);
				}else{
					Console.print("energyMaxTime is 0");
				}
			}else{
				//cancel
				alarmJavaObj = getAlarmJavaObj();
				Console.print("后台唤醒");
				alarmJavaObj.CallStatic("cancelAlarm", "energyMaxAlarm");
				EnergyManager.AddEnergy();
			}
		}
	}

}
