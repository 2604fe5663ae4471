/*
 * Drives the main menu scene and holds static level data that Lua fills in. Through LuaGameScript,
 * Lua pushes level-to-map pairs, the goal type and per-level goals into the static fields.
 * StartClick then picks a map, clears goalList and calls Lua's getMapGoal before opening the
 * level. Start sets up the menu, music and listeners and may open a panel on arrival. showMain,
 * reached directly or through OPEN_PANEL events, instantiates or toggles GUI prefabs. The static
 * fields persist between Start calls, and startCount tells the first Start from later ones.
 */
using UnityEngine;
using CMD_RES_103;
using System;
using System.Collections.Generic;
using LuaInterface;

/// <summary>
/// One level goal as set from Lua: a type, a role and a required count.
/// </summary>
public class GOAL {
    public int type;
    public int role;
    public int count;
    public GOAL(int _type, int _role, int _count) {
        type = _type;
        role = _role;
        count = _count;
    }
}

public class MainController : MonoBehaviour {

	public static MainController instObj;

    /// <summary>
    /// Goals for the level chosen in StartClick. SetMapGoal fills the list and the next StartClick
    /// clears it.
    /// </summary>
    public static List<GOAL> goalList = new List<GOAL>();
    /// <summary>
    /// mapIDs maps a level to its map id and mapLevels maps the other way. SetMapID fills both
    /// together, so each mirrors the other.
    /// </summary>
    public static Dictionary<int, int> mapIDs = new Dictionary<int, int>();
    public static Dictionary<int, int> mapLevels = new Dictionary<int, int>();

    public static LuaFunction getMapGoalByType;

    public static GOALTYPE goalType = 0;
    public static int goalTypeCount = 0;
    public static int oneStarScore = 0;
    /// <summary>
    /// Counts Start calls. A value of 1 marks the first entry, which alone requests the friend list
    /// and may show the automatic sign panel.
    /// </summary>
    public static int startCount = 0;
    public static int SceneID;

    public static bool isPosChanged = false;

    public GameObject scrollView;

    public static Vector3 lastPos;


    /// <summary>
    /// Slot i holds the item set by SetUseItem(i + 1, ...).
    /// </summary>
    public static int[] mUsedItem = new int[3];
    public static int[] mUsedUnlock = new int[3];

    public static List<int> gameIDs = new List<int>();

    private GameObject mainLogicObject;
    private GameObject mainWorldObject;
    private GameObject loadingObject;

    /// <summary>
    /// Read from GameStart.lual when the component is created, so GameStart must have built the Lua
    /// state before this component exists.
    /// </summary>
    LuaState lual = GameStart.lual;

	// Use this for initialization
	void Start () {
        startCount ++;
        gameIDs.Clear();
        StartBattleController.Clear();
        UIEventListener.defaultFrameRate = 30;
		instObj = this;   
        
        mUsedUnlock[0] = 9;
        mUsedUnlock[1] = 11;
        mUsedUnlock[2] = 23;

        showMain("main_buttom");

        WorldUnlockModel.init();
        if (GameController.isShowWorldUnlock)
        {
            /* 世界解锁添加 */
            showMain("main_logic", true);
        }
        else
        {
            showMain("main_logic", true);
        }

        if (startCount == 1)
        {
            FriendManager.requestFriendList();
        }
        
        if (GameController.SceneID != 0)
        {
            SqliteManager.Instance.UploadServer(false);            
        }
        SignModel.init();

        AudioClip clip = MusicManager.instObj._BackgroundMusic.clip;
        if (clip != null)
        {
            if (clip.name != "music_main")
            {
                MusicManager.instObj.PlayBackground("sound/music_main.ogg");
            }
        }
        else
        {
            MusicManager.instObj.PlayBackground("sound/music_main.ogg");
        }

        // Both listeners are added before SignModel.Operate(0), so a SING_INFO_BACK raised in
        // reply already finds GetInfoReciever attached.
        EventDispatcher.Instance().addEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);
        EventDispatcher.Instance().addEventListener(ModuleEvent.OPEN_PANEL, OnOpenPanel);
		SignModel.Operate(0);

        /* 战神之路进入 */
        if (GameController.SceneID == GameController.bossChallengeID && UserModel.lastMedal > 0)
        {
            OpenPanelEvent eb = new OpenPanelEvent();
            eb.eventName = ModuleEvent.OPEN_PANEL;
            eb.path = "challenge";
            EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
        }
        else
        {
            // Coming back from a battle opens the Friend panel with param 1, once.
            if (RequestEnergyController.loadedLevelName == "battle")
            {
                RequestEnergyController.loadedLevelName = string.Empty;
                OpenPanelEvent eb = new OpenPanelEvent();
                eb.eventName = ModuleEvent.OPEN_PANEL;
                eb.path = "Friend";
                eb.param = 1;
                EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
            }
        }
        
    }

    void Awake() {
        // Awake runs before Start. The static field is replaced each time a MainController wakes.
        getMapGoalByType = lual.GetFunction("getMapGoalType");
    }

    void OnDestroy() {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.OPEN_PANEL, OnOpenPanel);
    }

    void OnOpenPanel(EventBase eb) {
        if (eb is OpenPanelEvent) {
            OpenPanelEvent openPanel = eb as OpenPanelEvent;
            showMain(openPanel.path, openPanel.isChche, openPanel.param);
        }
    }

    /// <summary>
    /// mainmap and main_logic are kept and swapped: each is instantiated once and later only
    /// re-activated, and showing one hides the other. Any other path is rebuilt on every call: an
    /// existing instance is found by name and destroyed, then a new one is made with param.
    /// </summary>
    private void showMain(String path,bool isCache = false,object param = null) {
        if (path == "mainmap")
        {
            if (mainWorldObject == null)
            {
                mainWorldObject = ResourceManager.inst.InstantiatePrefab("gui/" + path, transform.parent, param);
            }
            else
            {
                mainWorldObject.SetActive(true);
                // A reused map receives the new param through AppParams, because it is not
                // instantiated again.
                mainWorldObject.GetComponent<AppParams>().param = param;
            }
            if (mainLogicObject != null)
            {
                mainLogicObject.SetActive(false);
            }
        }
        else if (path == "main_logic")
        {
            if (mainLogicObject == null)
            {
                mainLogicObject = ResourceManager.inst.InstantiatePrefab("gui/" + path, transform.parent, param);
            }
            else
            {
                mainLogicObject.SetActive(true);
            }
            if (mainWorldObject != null)
            {
                mainWorldObject.SetActive(false);
            }
        }
        else
        {
            if (ResourceManager.inst.IsInstantiate("gui/" + path))
            {
                Destroy(GameObject.Find("gui/" + path));
            }
            ResourceManager.inst.InstantiatePrefab("gui/" + path, transform.parent, param);
        }
    }

    private void GetInfoReciever(EventBase e) {
        // The listener removes itself on first use, so only the first reply after Start is
        // checked. The automatic sign panel also needs the first Start and a level above 8.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);
        CMD_RES_103.CMD_RES_103 cmdObject = (CMD_RES_103.CMD_RES_103)e.eventValue;
        if (cmdObject.status != 2 && cmdObject.operate == 0 && UserModel.level > 8 && startCount == 1) {
            SignParam _signParam = new SignParam();
            _signParam.isAuto = true;
            ResourceManager.inst.InstantiatePrefab("gui/Sign", transform.parent, _signParam);
        }
    }
    public void StartClick(int level) {
        isPosChanged = true;
		if (mapIDs.ContainsKey(level)) {
            // goalList is emptied before the Lua getMapGoal call, so any goals added through
            // SetMapGoal during that call start from an empty list. Unknown levels instead leave
            // SceneID at -1 and open nothing.
            goalList.Clear();
            mapIDs.TryGetValue(level, out SceneID);
			GameStart.lual.GetFunction("getMapGoal").Call(SceneID);
			CacheGUI.inst.OpenLevel(null); 
        } else {
            SceneID = -1;
        }
        
    }

    public void StartUploadData(string title) {  
        // Only one loading overlay exists at a time: a second call while one is up is ignored. The
        // overlay is removed after five seconds unless CompleteUploadData runs first.
        if (loadingObject != null)
        {
            return;
        }     
        loadingObject = ResourceManager.inst.InstantiatePrefab("gui/bigloding", transform.parent, title);
        
        StartCoroutine(DelayToInvoke.DelayToInvokeDo
               (() =>
               {
                   CompleteUploadData();

               }
            , 5f
            ));
    }

    public void CompleteUploadData()
    {
        // A later call finds loadingObject null and returns; this includes the five-second timer
        // firing after an earlier direct call.
        GameObject loading = loadingObject;
        if (loading == null)
        {
            return;
        }
        DestroyObject(loading);
        loadingObject = null;        
    }

    public static void SetMapID(int level, int mapID) {
        // Dictionary.Add throws on a repeated level or mapID, and both maps are static, so each
        // pair can be added only once.
        mapIDs.Add(level, mapID);
        mapLevels.Add(mapID, level);
    }

    public static int getMapIDByLevel(int level){
        int id;
        // An unknown level yields 0, the default that TryGetValue leaves in id.
        mapIDs.TryGetValue(level, out id);
        return id;
    }

    public static int getLevelByMapID(int mapID) {
        int level;
        mapLevels.TryGetValue(mapID, out level);
        return level;
    }

    public static void SetMapGoalType(int type, int count, int star) {
        goalType = (GOALTYPE)(type);
        goalTypeCount = count;
        oneStarScore = star;
    }

    public static void SetMapGoal(int type, int role, int count) {
        goalList.Add(new GOAL(type, role, count));
    }

    public static void SetUseItem(int idx, int itemID) {
        // idx is 1-based; values outside 1 to 3 throw IndexOutOfRangeException.
        mUsedItem[idx - 1] = itemID;
    }

	// Update is called once per frame
	void Update () {
        
	}
}
