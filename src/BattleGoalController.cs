/*
 * Shows the level goal popup. Each time it is enabled, it rebuilds the goal icons from
 * MainController's goal type and goal list and schedules OnClose after 2.5 seconds. A click on the
 * mask closes it earlier. OnClose returns the popup to the gui pool and grants items with a map
 * guide on some first battles. It then shows a guide, opens the helpprop prefab, or sets
 * GameController active and calls onGameReady.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleGoalController : MonoBehaviour
{
    public GameObject mask;
    public GameObject objectGoal;
    public GameObject labelTitle;
    public GameObject labelTime;
    public GameObject catHead;
    public GameObject[] bossHead;

    public UIAtlas atlas;

    void Start()
    {
        UIEventListener.Get(mask).onClick = OnClose;
    }

    void OnEnable()
    {
        // The delay is scheduled on every enable, because the popup is despawned to a pool rather
        // than destroyed.
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => { OnClose(); }, 2.5f));
        updateMap();
    }
    void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void updateMap()
    {
        // Old icons are removed first; DestroyObject is deferred, so the child count stays stable
        // during the loop.
        for (int max = objectGoal.transform.childCount, index = 0; index < max; index++)
        {
            DestroyObject(objectGoal.transform.GetChild(index).gameObject);
        }

        objectGoal.SetActive(true);
        labelTime.SetActive(false);

        UISprite sprite;
        string roleSpriteName = string.Empty;

        UILabel labeltxt = labelTitle.GetComponent<UILabel>();
        // The title position is reset each time because the boss branch moves it down to y=244.
        labeltxt.transform.localPosition = new Vector3(70f, 290f);

        GOALTYPE type = MainController.goalType;

        if (type == GOALTYPE.G_TYPE_TIME)
        {
            labeltxt.text = "限时达到得分";
            labelTime.SetActive(true);
            labelTime.GetComponent<UILabel>().text = MainController.oneStarScore.ToString();
        }
        else if (type == GOALTYPE.G_TYPE_ORDERS)
        {
            // The special titles apply only when the list holds a single goal of type 61 or 62.
            if (MainController.goalList.Count == 1 && MainController.goalList[0].type == 61)
            {
                labeltxt.text = "消除所有冰块";
            }
            else if (MainController.goalList.Count == 1 && MainController.goalList[0].type == 62)
            {
                labeltxt.text = "消除所有加热垫";
            }
            else {
                labeltxt.text = "消除足够数量目标";
            }
            
        } 
        else if (type == GOALTYPE.G_TYPE_STEP)
        {
            labeltxt.text = "分步消除目标";
        }
        else if (type == GOALTYPE.G_TYPE_BOSS || type == GOALTYPE.G_TYPE_ACTIVITY)
        {
            labeltxt.text = "通过BOSS考验";
            objectGoal.SetActive(false);
            labeltxt.transform.localPosition = new Vector3(70f, 244f);
        }
        else if (type == GOALTYPE.G_TYPE_CONVEY)
        {
            labeltxt.text = "获得足够的冰棍";
        }
        catHead.SetActive(false);
        // All heads are hidden first. Boss and activity goals then show one boss head, and other
        // goal types show the cat head.
        for (int i = 0; i < bossHead.Length; i ++) {
            bossHead[i].SetActive(false);
        }
        if (type == GOALTYPE.G_TYPE_BOSS || type == GOALTYPE.G_TYPE_ACTIVITY)
        {
            if (type == GOALTYPE.G_TYPE_ACTIVITY)
            {
                // The boss index from the data starts at 1, hence the -1.
                bossHead[BattleUI.instObj.currentBossIndex - 1].SetActive(true);
            }
            else
            {
                bossHead[WorldMapDataManager.GetData(UserModel.currentWorldMap).bossIndex - 1].SetActive(true);
            }
        }
        else {
            catHead.SetActive(true);
        }
        // Each goal gets an 80x80 sprite placed 100 units apart. An unmatched type reuses the
        // previous sprite name, which is empty for the first goal.
        for (int i = 0; i < MainController.goalList.Count; i++)
        {
            if (MainController.goalList[i].type == 61)
            {
                roleSpriteName = "role09";
            }
            else if (MainController.goalList[i].type == 13)
            {
                roleSpriteName = "role07";
            }
            else if (MainController.goalList[i].type == 11)
            {
                roleSpriteName = "role08";
            }
            else if (MainController.goalList[i].type == 16)
            {
                roleSpriteName = "role40";
            }
            else if (MainController.goalList[i].type == 52)
            {
                roleSpriteName = "role30";
            }
            else if (MainController.goalList[i].type == 1)
            {
                // Role r gives a two-digit name for r+1: role 3 gives role04, and role 9 gives
                // role10.
                roleSpriteName = "role" + (MainController.goalList[i].role < 9 ? "0" : string.Empty) + (MainController.goalList[i].role + 1);
            }
            else if (MainController.goalList[i].type == 14)
            {
                roleSpriteName = "role37";
            }
            else if (MainController.goalList[i].type == 62)
            {
                roleSpriteName = "role42";
            }

            sprite = NGUITools.AddSprite(objectGoal, atlas, roleSpriteName);
            sprite.depth = 10;
            sprite.transform.localScale = Vector3.one;
            sprite.transform.localPosition = new Vector3(i * 100, 185, 0);
            sprite.width = 80;
            sprite.height = 80;
        }

        // Centres the row. With 3 goals, x = -50*2+80 = -20.
        objectGoal.transform.localPosition = new Vector3(-50 * (MainController.goalList.Count - 1) + 80, 35, 0);
    }



    /// <summary>
    /// Waits until the end of the frame, then enables the stop button.
    /// </summary>
    public IEnumerable ActiveButton()
    {
        yield return new WaitForEndOfFrame();
        GameController.instObj.stopButton.GetComponent<UIButton>().enabled = true;
    }

    /// <summary>
    /// The optional parameter lets this serve as the mask's click handler; the delayed call passes
    /// nothing.
    /// </summary>
    public void OnClose(GameObject mask = null)
    {
        GameController.instObj.buttonActive();
        PathologicalGames.SpawnPool spawnPool = PathologicalGames.PoolManager.Pools["gui"];
        spawnPool.Despawn(transform, spawnPool.transform);
        // On the first battle of levels 5, 7 and 18, the player gets 2 of an item and that level's
        // map guide.
        if (GameController.SceneID == 5 && GameController.isFirstBattle)
        {
            ItemManager.addItem(15, 2, 8);
            Assets.Scripts.com.tortaren.app.guide.GuideController.showMapGuide(GameController.SceneID);
        }
        if (GameController.SceneID == 7 && GameController.isFirstBattle)
        {
            ItemManager.addItem(11, 2, 8);
            Assets.Scripts.com.tortaren.app.guide.GuideController.showMapGuide(GameController.SceneID);
        }
        if (GameController.SceneID == 18 && GameController.isFirstBattle)
        {
            ItemManager.addItem(16, 2, 8);
            Assets.Scripts.com.tortaren.app.guide.GuideController.showMapGuide(GameController.SceneID);
        }

        Battle battle = BattleManager.GetBattleByLevel(GameController.SceneID);
        // A level with no saved battle counts as zero stars.
        int star = battle == null ? 0 : (int)battle.star;

        //检查有无开启过
        MapGuideData mapGuideData = Assets.Scripts.com.tortaren.app.guide.MapGuideConfig.getData(GameController.SceneID);
        // A map guide shows only while the level has no stars, and level 9999 also needs
        // isFirstBattle. Levels 5, 7 and 18 already showed it above. This path returns before the
        // helper check.
        if (mapGuideData != null && star == 0)
        {
            if (GameController.SceneID != 9999 || GameController.isFirstBattle)
            {
                if (GameController.SceneID != 5 && GameController.SceneID != 7 && GameController.SceneID != 18) {
                    Assets.Scripts.com.tortaren.app.guide.GuideController.showMapGuide(GameController.SceneID);
                }
                if (GameController.instObj != null)
                {
                    GameController.instObj.isActive = true;
                    GameController.onGameReady.Call();
                }
                return;
            }
        }

        bool[] hasProp = StartBattleController.mSelectItem;
        ItemData itemData = ItemDataManager.getData(MainController.mUsedItem[2]);
        // After more than 3 losses, helpprop opens instead of starting the game if the slot-2 item
        // was not selected and the player has its price and unlock level. Level 9999 is excluded.
        if (GameController.loseCnt > 3 && !hasProp[2] && (int)UserModel.money >= itemData.price && (int)UserModel.level >= MainController.mUsedUnlock[2] && GameController.SceneID != 9999)
        {
            UIRoot root = Object.FindObjectOfType<UIRoot>();
            ResourceManager.inst.InstantiatePrefab("gui/helpprop", root.transform);
        }
        else if (GameController.instObj != null)
        {
            GameController.instObj.isActive = true;
            GameController.onGameReady.Call();
        }
    }

}
