/*
 * Static functions marked [LuaGlobal] that Lua script calls to push configuration rows and game
 * state into C#. Most pass their arguments unchanged to a static manager or to MainController, so
 * each call adds or sets one entry, and loading a table means calling one of them once per row.
 * The battle-UI and sound calls reach live scene objects and do nothing while those objects are
 * absent. GetTarget and GetMedalLevel are the only ones that return a value to Lua.
 */
using System;
using LuaInterface;
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

public class LuaGameScript {
	
	/** 获取目标包目录
		result:返回包体
	*/
	[LuaGlobal]
	public static int GetTarget() {		
		// Returns the target held by the ResourceManager singleton, so ResourceManager.inst must
		// exist before Lua calls this.
		return ResourceManager.inst.target;
	}
	
	[LuaGlobal]
	public static void ClearMemory() {
        Resources.UnloadUnusedAssets();
    }
	
  	[LuaGlobal]
    public static void SetMapID (int num,int mapID) {
        // MainController.SetMapID stores the pair in both directions with Dictionary.Add, so a
        // second call with the same level or the same mapID throws.
        MainController.SetMapID(num, mapID);
    }

    [LuaGlobal]
    public static void SetMapGoalType(int type, int num, int star) {
        // MainController casts the type number to GOALTYPE and stores star as oneStarScore.
        MainController.SetMapGoalType(type, num, star);
    }

    [LuaGlobal]
    public static void SetMapGoal(int type, int role, int num) {
        // Appends one goal to MainController.goalList. StartClick clears that list before it asks
        // Lua for a map's goals, so calls made after that build the list for the chosen level.
        MainController.SetMapGoal(type, role, num);
    }

    [LuaGlobal]
    public static void UpdateGoalType(int index, int type, int role, int num) {
        // While BattleUI.instObj is null, the update is dropped rather than queued.
        if (BattleUI.instObj != null)
        {
            BattleUI.instObj.UpdateGoalType(index, type,  role,  num);
        }
    }

    [LuaGlobal]
    public static void SetUseItem(int idx, int itemID)
    {
        // idx is 1-based. MainController.SetUseItem writes slot idx - 1 of a three-slot array, so
        // only 1 to 3 are valid.
        MainController.SetUseItem(idx, itemID);
    }

    [LuaGlobal]
    public static void SetItemData(int itemID, string name, string icon, string png, string description, string func, int price)
    {
        ItemDataManager.Init(itemID, name, icon, png, description, func, price);
    }

    [LuaGlobal]
    public static void SetSignData(int index, int type, int num) {
      	SignConfig.SetSignData(index, type, num);
    }

    [LuaGlobal]
    public static void SetBossMedalData(int index, int type, int num)
    {
        // This method and SetBossMedalWeekAward both call ChallengeDataManager.Init. The argument
        // count picks the overload: three here and four there.
        ChallengeDataManager.Init(index, type, num);
    }

    [LuaGlobal]
    public static void SetBossMedalWeekAward(int index, int ratio, int type, int num) {
        ChallengeDataManager.Init(index, ratio, type, num);
    }

    [LuaGlobal]
    public static void SetBossDayAwardCount(int count0, int count1, int count2, int count3)
    {
        ChallengeDataManager.SetDayMedalCount(count0, count1, count2, count3);
    }

    [LuaGlobal]
    public static void SetNewGift(int type, int num)
    {
        NewGift.SetNewGift(type, num);
    }

    [LuaGlobal]
    public static void SetMedalData(int index, int _type, string _name, string _des1, string _des2, string _des3, string _des4, int _maxlevel, int _exp1, int _exp2, int _exp3, int _exp4) {
        MedalConfig.SetMedalData(index, _type,  _name,  _des1,  _des2,  _des3, _des4,  _maxlevel,  _exp1,  _exp2,  _exp3,  _exp4);
    }
    [LuaGlobal]
    public static void SetMapGuideData(int _mapID, int _num, string _isMoveRight, string _isClickNext, string holeGrid1, string holeGrid2, string holeGrid3, string holeGrid4, string holeGrid5, string holeGrid6, string limitGrid1, string limitGrid2, string limitGrid3, string limitGrid4, string limitGrid5, string limitGrid6)
    {
        MapGuideConfig.SetMapGuideData(_mapID, _num, _isMoveRight, _isClickNext, holeGrid1, holeGrid2, holeGrid3, holeGrid4, holeGrid5, holeGrid6, limitGrid1, limitGrid2, limitGrid3, limitGrid4, limitGrid5, limitGrid6);
    }

    [LuaGlobal]
    public static void AddMedalExp(int index, int exp)
    {
        MedalModel.AddMedalExp(index, exp);
    }

    [LuaGlobal]
    public static int GetMedalLevel(int index)
    {
        // Lua receives whatever MedalModel.getMedalLevel returns for index; there is no check
        // here.
        int level = MedalModel.getMedalLevel(index);
        return level;
    }

    [LuaGlobal]
    public static void SetStageNum(int _num)
    {
        // Sets the stage count for the whole game; it is a static value and overrides any earlier
        // call. The guide's skip flags are sized by it, so they are made again here.
        UserModel.MAX_STAGE_NUM = _num;
        GuideController.skipArr = new bool[_num];
    }

    [LuaGlobal]
    public static void PlaySound(String soundfile) {
        // Sound calls are skipped silently while no MusicManager instance exists.
        if(MusicManager.instObj == null) {
            return;
        }
        MusicManager.instObj.PlaySound(soundfile, true);
    }

    [LuaGlobal]
    public static void StopMusic() {
        if(MusicManager.instObj == null) {
            return;
        }
        MusicManager.instObj.StopBackground();
    }


    [LuaGlobal]
    public static void SetShopItemData(int id, int type, int itemid, string name, string icon, string png, string description, int num, int payment, int price, float discount, int extra, int stopbuycount, string stopbuytime) { 
        ShopItemDataManager.Init(id, type, itemid, name, icon, png, description, num, payment, price, discount, extra, stopbuycount, stopbuytime);
    }

    [LuaGlobal]
    public static void SetShopItemList(int id, int type, int num) { 
        ShopItemDataManager.InitList(id, type, num);
    }

    [LuaGlobal]
    public static void SetWorldMapData(int id, string name, int frist, int last, string food, string map, int boss, int unlockstar) {
        WorldMapDataManager.Init(id, name, frist, last, food, map, boss, unlockstar);
    }

    [LuaGlobal]
    public static void SetMapPointData(int map, int x, int y) {
        MapPointDataManager.Init(map, x, y);
    }

    [LuaGlobal]
    public static void SetStarsAward(int id, int level, int name, int num, int stars) { 
        StarsawardManager.Init(id, level, name, num, stars);
    }

    [LuaGlobal]
    public static void SetBossChallengeDrop(int bossID, int count) {
        // This uses the same null guard as UpdateGoalType: without a live BattleUI, the drop count
        // is discarded.
        if (BattleUI.instObj != null)
        {
            BattleUI.instObj.SetBossChallengeDrop(bossID, count);
        }
    }

    [LuaGlobal]
    public static void SetCurrentBoss(int index) {
        if (BattleUI.instObj != null)
        {
            BattleUI.instObj.SetCurrentBoss(index);
        }
    }
}
