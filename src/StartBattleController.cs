/*
 * Runs the panel shown before a level starts. Each time it is enabled it freezes the running game
 * and rebuilds the goal icons, the three pre-level item buttons and the rank rows for
 * MainController.SceneID; disabling it unfreezes the game. Item choices live in the static
 * mSelectItem array, so they survive reopening the panel for the same level. Every toggle reruns
 * updateSelectItem, which recomputes the total price, the labels and which buttons can still be
 * clicked from that array. Starting checks energy and money, plays a flash tween and loads the
 * scene 0.3 s later. Friend rows are redrawn half a second after a rank refresh and again on each
 * FRIEND_RANK_CHANGE event.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;
using CodeStage.AntiCheat.ObscuredTypes;


public class StartBattleController : MonoBehaviour {
    /// <summary>
    /// Set in Start and cleared in OnDisable. Start runs only once per component, so after a
    /// disable/enable cycle this stays null.
    /// </summary>
    public static StartBattleController instObj;
    /** 关卡内的会有的背景图 和 关卡目标 */
    public GameObject battleGoal;
    public GameObject mask;
    public GameObject buttonStart;
    public GameObject buttonClose;
    public GameObject buttonExplain;
    public GameObject labelLevel;
    public GameObject labelTitle;
    public GameObject labelTime;
    public GameObject spriteFlash;
    public GameObject objectGoal;
    
    //购买道具的话
    public GameObject pricePanel;
    public GameObject labelPrice;
	public GameObject catHead;
    public GameObject startItemExplain;
    public GameObject itemExplainPanel;
	public GameObject[] bossHead;
	public GameObject[] rmbIcons;       //rmb图标
	public GameObject[] rmbNums;        //rmbCount
	public GameObject[] itemLocks;
    public Transform[] _UseItems;

    public GameObject nameLabel;
    public GameObject headIcon;
    public GameObject rankLabel;
    public GameObject scoreLabel;
    public GameObject levelIcon;
    public GameObject rankGrid;
	
	public TweenPosition _TweenPosition;
	public UIAtlas atlas;

    /// <summary>
    /// One instantiated tip per explainText entry, indexed the same way; addItemExplain destroys
    /// and replaces a slot.
    /// </summary>
    private GameObject[] itemExplains = new GameObject[4];
    /// <summary>
    /// Indexed by item slot 0–2 and filled by updateMap; updateSelectItem drives these to show the
    /// selected or unselected pose.
    /// </summary>
    private UIPlayAnimation[] useAnimations = new UIPlayAnimation[3];

    /// <summary>
    /// SceneID seen on the previous enable. The -1 start value makes the first enable always clear
    /// the selections.
    /// </summary>
    private int lastMap = -1;
    /**选择使用的道具总额*/
    private int allPrice = 0;
	
    /// <summary>
    /// Static, so choices persist across reopenings and panel instances until Clear runs on a level
    /// change.
    /// </summary>
    public static bool[] mSelectItem = new bool[3];

    /// <summary>
    /// Each entry names a prefab under gui/explain/. Its index also picks the tip's vertical slot
    /// and its "itemtip0N" animation state.
    /// </summary>
    private static List<string> explainText = new List<string>() { 
        "itemjiasanbu", "itemduocaiyuansu", "itemtexiaozuhe", "itempobingzhadan"
    };
    /// <summary>
    /// The tip the player last clicked, or -1 before any click.
    /// </summary>
    private int selectIndex = -1;

    public bool started = false;
    /// <summary>
    /// False while updateMap builds the panel and true once any item button is clicked.
    /// updateSelectItem uses it to choose between the opening pose with guide step 1 and the toggle
    /// animation with guide step 2.
    /// </summary>
    private bool isSelectItem = false;  //是否选择过道具

    // Use this for initialization
    
    void Start() {
        instObj = this;
        started = true;
		UIEventListener.Get(buttonStart).onClick = StartClick;
        UIEventListener.Get(buttonClose).onClick = CloseClick;
        UIEventListener.Get(buttonExplain).onClick = ExplainClick;
    }

    /// <summary>
    /// Rebuilds tip slot index from its prefab in collapsed form, with its Animator and sprite
    /// animations off. Slot 0 sits at y 400 and slot 3 at 400 - 3*265 = -395.
    /// </summary>
    private void addItemExplain(int index) {
        if (itemExplains[index] != null) {
            DestroyImmediate(itemExplains[index]);
            itemExplains[index] = null;
        }
        GameObject go = ResourceManager.inst.InstantiatePrefab("gui/explain/" + explainText[index], itemExplainPanel.transform);
        itemExplains[index] = go;
        go.transform.localPosition = new Vector3(0, 400 - index * 265);
        go.transform.FindChild("Panel").GetComponent<Animator>().enabled = false;
        enableAnimation(index, false);
        // A click first rebuilds the previously clicked tip, which collapses it. It then rebuilds
        // this tip if its Animator is already running, or else starts "itemtip0{index+1}", so
        // clicking the same tip twice opens and then collapses it.
        UIEventListener.Get(go.transform.FindChild("Panel").gameObject).onClick = delegate(GameObject button) {
            if (selectIndex != -1 && selectIndex != index) {
                this.addItemExplain(selectIndex);
            }
            this.selectIndex = index;
            this.enableAnimation(index, true);
            Transform panel = this.itemExplains[index].transform.FindChild("Panel");
            if (panel.GetComponent<Animator>().enabled) {
                this.addItemExplain(index);
            } else {
                panel.GetComponent<Animator>().enabled = true;
                panel.GetComponent<Animator>().Play("itemtip0" + (index + 1));
            }
        };
    }

    /// <summary>
    /// Turns every UISpriteAnimation on the direct children of the tip's Panel on or off. It does
    /// nothing when the slot is empty.
    /// </summary>
    private void enableAnimation(int index, bool enable) {
        if (this.itemExplains[index] == null) {
            return;
        }
        int childCount = this.itemExplains[index].transform.FindChild("Panel").childCount;
        for (int i = 0; i < childCount; i++) {
            Transform child = this.itemExplains[index].transform.FindChild("Panel").GetChild(i);
            UISpriteAnimation animation = child.GetComponent<UISpriteAnimation>();
            if (animation != null) {
                animation.enabled = enable;
            }
        }
    }

    /// <summary>
    /// The order of steps matters: freeze the game, clear the choices if the level changed, rebuild
    /// the panel, optionally auto-start, replay the slide-in tween, then subscribe to rank changes.
    /// OnDisable undoes the freeze and the subscription.
    /// </summary>
    void OnEnable() {
		// 上面不要加逻辑
		if (GameController.instObj != null)
		{
			GameController.instObj.Freeze();
		}

        // Reopening for the same SceneID keeps the earlier item choices.
        if (lastMap != MainController.SceneID) {
            Clear(); //过滤同一关
        }
        lastMap = MainController.SceneID;
        updateMap();
		string param = string.Empty;
        // Only the exact string "start" triggers the auto-start; a null or any other value leaves
        // the panel waiting for a click.
        if ( gameObject.GetComponent<AppParams>().param != null) {
            param = ( string )gameObject.GetComponent<AppParams>().param;
        }
		if (param == "start")
		{
			// Invoke finds the method by its name string, so DelayStartClick must keep that name.
			Invoke("DelayStartClick", 0.5f);
		}
		
		_TweenPosition.ResetToBeginning();
		_TweenPosition.PlayForward();

		// 监听好友分数更新
		EventDispatcher.Instance().addEventListener(ModuleEvent.FRIEND_RANK_CHANGE, onFriendRankChange);
    }

    void DelayStartClick()
    {
        StartClick();
    }

    /// <summary>
    /// updateMyRank also destroys every friend row in rankGrid, leaving only the player's own row.
    /// </summary>
    void OnDisable() {
        instObj = null;
        updateMyRank();
		if (GameController.instObj != null)
		{
			GameController.instObj.UnFreeze();
		}
		EventDispatcher.Instance().removeEventListener(ModuleEvent.FRIEND_RANK_CHANGE, onFriendRankChange);
    }

	void onFriendRankChange(EventBase eb)
	{
        updateFriendRank();
    }

    /**选择过的道具置成false*/
    public static void Clear() {
        mSelectItem[0] = false;
        mSelectItem[1] = false;
        mSelectItem[2] = false;
    }

    void onFinished() {
        mask.SetActive(true);
    }

    /// <summary>
    /// Requests fresh friend ranks for the level, then rebuilds the panel from MainController
    /// state: level label, goal title, head icon, goal icons, item buttons and rank rows.
    /// </summary>
    void updateMap() {
        int mapID = MainController.SceneID;
		
		// 请求好友排名
        FriendRankManager.requestFriendRankList(mapID);

        UILabel lb = labelLevel.GetComponent<UILabel>();
        lb.text = mapID.ToString();
        objectGoal.SetActive(true);
        labelTime.SetActive(false);
        spriteFlash.SetActive(false);

        //清理掉上一关
        for ( int i = objectGoal.transform.childCount - 1 ; i >= 0 ; i -- ){
             Destroy(objectGoal.transform.GetChild(i).gameObject);
        }
        //清理完毕
        UISprite icon;
        string roleName = string.Empty;

        lb = labelTitle.GetComponent<UILabel>();
        // Reset on every rebuild because the boss branch moves the title down to y 212.
        lb.transform.localPosition = new Vector3(50, 258);
        GOALTYPE type = MainController.goalType;
        if ( type == GOALTYPE.G_TYPE_TIME ) {
            lb.text = "限时达到得分";
            labelTime.SetActive(true);
            // Timed levels show MainController.oneStarScore in the time label.
            labelTime.GetComponent<UILabel>().text = MainController.oneStarScore.ToString();
        } else if ( type == GOALTYPE.G_TYPE_ORDERS ) {
            // Types 61 and 62 get their own title only when they are the sole goal; any mix falls
            // back to the generic count title.
            if (MainController.goalList.Count == 1 && MainController.goalList[0].type == 61)
            {
                lb.text = "消除所有冰块";
            }
            else if (MainController.goalList.Count == 1 && MainController.goalList[0].type == 62)
            {
                lb.text = "消除所有加热垫";
            }
            else
            {
                lb.text = "消除足够数量目标";
            }
        } else if ( type == GOALTYPE.G_TYPE_STEP ) {
            lb.text = "分步消除目标";
        } else if ( type == GOALTYPE.G_TYPE_BOSS ) {
            lb.text = "通过BOSS考验";
            objectGoal.SetActive(false);
			lb.transform.localPosition = new Vector3(50, 212);
		} else if ( type == GOALTYPE.G_TYPE_CONVEY ) {
			lb.text = "获得足够的冰棍";
		}
		catHead.SetActive(false);
        for (int i = 0; i < bossHead.Length; i++)
        {
            bossHead[i].SetActive(false);
        }
		if (type == GOALTYPE.G_TYPE_BOSS) {
			// bossIndex is 1-based, so a bossIndex of 2 shows bossHead[1].
			bossHead[WorldMapDataManager.GetData(UserModel.currentWorldMap).bossIndex-1].SetActive(true);
            
		} else {
            catHead.SetActive(true);
		}
        //--还要显示目标个数
        for( int i = 0 ; i < MainController.goalList.Count; i ++ ) {
            if ( MainController.goalList[i].type == 61 ) {
                roleName = "role09";
            } else if ( MainController.goalList[i].type == 13 ) {
                roleName = "role07";
            } else if ( MainController.goalList[i].type == 11 ) {
                roleName = "role08";
            } else if ( MainController.goalList[i].type == 16 ) {
                roleName = "role40";
            } else if ( MainController.goalList[i].type == 52 ) {
                roleName = "role30";
            } else if ( MainController.goalList[i].type == 1 ) {
                roleName = "role" + (MainController.goalList[i].role < 9 ? "0" : string.Empty) + (MainController.goalList[i].role + 1);
            } else if ( MainController.goalList[i].type == 14 ) {
                roleName = "role37";
            } else if (MainController.goalList[i].type == 62)
            {
                roleName = "role42";
            }
            icon = NGUITools.AddSprite(objectGoal, atlas, roleName);
            icon.depth = 10;
            icon.transform.localScale = Vector3.one;
            icon.transform.localPosition = new Vector3( i * 100, 185 , 0);
            icon.width = 80;
            icon.height = 80;
        }
        // Centres the row of icons spaced 100 apart. With 3 goals the offset is -50*2 + 47 = -53,
        // so the icons land at -53, 47 and 147, keeping the middle one at 47 like a single icon.
        objectGoal.transform.localPosition = new Vector3(-50 * (MainController.goalList.Count - 1) + 47, 0, 0);
        //-创建道具
        for ( int i = 0 ; i < 3 ; i ++ ) {
             // A per-iteration copy for the closures below; the loop variable i is shared across
             // iterations and would read 3 by the time a click fires.
             int idx = i;
             GameObject itemButton;
             Transform usePanel;
             ItemData itemData = ItemDataManager.getData(MainController.mUsedItem[i]);
             string iconName = itemData.icon;
             if ( iconName == string.Empty || iconName == null ) {
                 continue;
             }
             usePanel = _UseItems[i];
             List<GameObject> destroys = new List<GameObject>();
             // Everything except the itemlock child is removed before the new button prefab is
             // placed in the slot.
             for( int j = 0 ; j < usePanel.childCount ; j ++ ) {
                 if ( usePanel.GetChild(j).name != "itemlock" ) {
                     destroys.Add(usePanel.GetChild(j).gameObject);
                 }
             }
             for( int j = 0 ; j < destroys.Count; j ++ ) {
                 DestroyObject(destroys[j]);
             }
             itemButton = ResourceManager.inst.InstantiatePrefab(iconName, usePanel);
             UIPlayAnimation useAnimation = itemButton.GetComponent<UIPlayAnimation>();
             useAnimations[i] = useAnimation;
             // Slots above the player's level get their collider turned off so clicks are ignored.
             // Clicking the lock instead plays its "lock" state starting 20% of the way in.
             if (UserModel.level < MainController.mUsedUnlock[i]) {
                 itemButton.GetComponent<BoxCollider>().enabled = false;
                 itemLocks[i].SetActive(true);
                 UIEventListener.Get(itemLocks[i]).onClick = delegate(GameObject o)
                 {
                     itemLocks[idx].GetComponent<Animator>().Play("lock", 0, 0.2f);
                 };
             } else {
                 itemLocks[i].SetActive(false);
             }
             Battle battle = BattleManager.GetBattleByLevel(mapID);
             // Star count of the saved result for this level, 0 when nothing is recorded.
             ObscuredInt star = battle == null ? 0 : battle.star;

             // The same free-item test recurs below: with no stars, slot 0 on level 9, slot 1 on
             // levels 11 or 13 and slot 2 on level 23 cost nothing. The button is clickable when
             // its item is free, already selected or affordable.
             if ((star == 0 && ((idx == 0 && mapID == 9) || (idx == 1 && (mapID == 11 || mapID == 13)) || (idx == 2 && mapID == 23)))
                || mSelectItem[i] || itemData.price <= UserModel.money)
             {
                 useAnimation.enabled = true;
             }
             else
             {
                 useAnimation.enabled = false;
             }
             // Deselecting is always allowed. Selecting is refused with a tip when the running
             // total plus this price exceeds money; for example, money 500, allPrice 300 and price
             // 300 gives 600, which blocks it.
             UIEventListener.Get(itemButton.gameObject).onClick += delegate(GameObject o) {
                 MusicManager.instObj.PlaySound("sound/bubble");
                isSelectItem = true;
                int price = ItemDataManager.getData(MainController.mUsedItem[idx]).price;
                if (star == 0)
                {
                    if ((idx == 0 && mapID == 9) || ((idx == 1 && (mapID == 11 || mapID == 13)) || (idx == 2 && mapID == 23)))
                    {
                        price = 0;
                    }
                }
                if (!mSelectItem[idx] && this.allPrice + price > UserModel.money) {
                    PopManager.showtipsbig( gameObject.transform , 1,1);
                    return;
                }
                mSelectItem[idx] = !mSelectItem[idx];
                this.updateSelectItem();
             };
        }
        // Reset so the following updateSelectItem treats this as the opening display rather than a
        // click.
        isSelectItem = false;
        updateSelectItem();
		
		// The friend list is shown only for levels listed in gameIDs; other levels show just the
		// player's own row.
		if ( MainController.gameIDs.Contains( MainController.SceneID ) )
		{
			updateFriendRank();
		}
		else
		{
            updateMyRank();
		}

        // On levels 1–6, when the level equals the player's current level, points the guide hand
        // at the start button.
        if (mapID == UserModel.level && mapID <= 6)
        {
            ShowGuideHand(buttonStart, Vector3.one);            
        }
    }

    ///<summary> 选中道具产生的效果 </summary> 
    private void updateSelectItem() {
        // allPrice is recomputed from scratch. A selected slot adds its effective price and shows
        // the selected label. An unlocked, unselected slot shows its price or the free label. A
        // locked slot shows the level that unlocks it.
        this.allPrice = 0;
        Battle battle = BattleManager.GetBattleByLevel(MainController.SceneID);
        ObscuredInt star = battle == null ? 0 : battle.star;
        //--
        for (int i = 0; i < mSelectItem.Length; i++) {
             ItemData item = ItemDataManager.getData(MainController.mUsedItem[i]);
             int price = item.price;
             if (star == 0)
             {
                 if ((i == 0 && MainController.SceneID == 9) || (i == 1 && (MainController.SceneID == 11 || MainController.SceneID == 13)) || (i == 2 && MainController.SceneID == 23))
                 {
                     price = 0;
                 }
             }
             if (mSelectItem[i]) {
                 this.allPrice += price;
                 this.rmbIcons[i].SetActive(false);
                 this.rmbNums[i].GetComponent<UILabel>().text = "已选择";
                 // On opening, a selected button is played forward to show its selected pose, then
                 // set to Reverse so the next click undoes it. After a click on a free slot, guide
                 // step 2 is shown 20 units above the start button, with panel depths raised so
                 // both stay visible.
                 if (!isSelectItem)
                 {
                     this.useAnimations[i].playDirection = AnimationOrTween.Direction.Forward;
                     this.useAnimations[i].Play(true);
                     this.useAnimations[i].playDirection = AnimationOrTween.Direction.Reverse;
                 }
                 else
                 {
                     if (star == 0)
                     {
                         if ((i == 0 && MainController.SceneID == 9) || ((i == 1 && (MainController.SceneID == 11 || MainController.SceneID == 13)) || (i == 2 && MainController.SceneID == 23)))
                         {
                             useAnimations[i].gameObject.GetComponent<UIPanel>().depth = 11;
                             buttonStart.GetComponent<UIPanel>().depth = 100;
                             Vector3 handPos = new Vector3(buttonStart.transform.localPosition.x , buttonStart.transform.localPosition.y + 20, 0);
                             GuideController.ShowOtherGuideStep(MainController.SceneID, 2, handPos , 380 , 150);
                         }
                     }
                     this.useAnimations[i].playDirection = AnimationOrTween.Direction.Reverse;
                 }
             } else {
                 if (UserModel.level >= MainController.mUsedUnlock[i]) {
                     bool isFree = false;
                     if (star == 0)
                     {
                         if ((i == 0 && MainController.SceneID == 9) || ((i == 1 && (MainController.SceneID == 11 || MainController.SceneID == 13)) || (i == 2 && MainController.SceneID == 23)))
                         {
                             rmbIcons[i].SetActive(false);
                             rmbNums[i].GetComponent<UILabel>().text = "本次免费";
                             isFree = true;
                         }                         
                     }
                     if (!isFree)
                     {
                         this.rmbIcons[i].SetActive(true);
                         this.rmbNums[i].GetComponent<UILabel>().text = item.price.ToString();
                     }
                     // After a click an unselected button is set Forward so its next click plays
                     // the selection. On opening, a free slot instead shows guide step 1 over the
                     // item slot.
                     if (isSelectItem)
                     {
                         this.useAnimations[i].playDirection = AnimationOrTween.Direction.Forward;
                     }
                     else
                     {
                         if (star == 0)
                         {
                             if ((i == 0 && MainController.SceneID == 9) || ((i == 1 && (MainController.SceneID == 11 || MainController.SceneID == 13)) || (i == 2 && MainController.SceneID == 23)))
                             {
                                 useAnimations[i].gameObject.GetComponent<UIPanel>().depth = 100;
                                 Vector3 handPos = new Vector3(_UseItems[i].transform.localPosition.x, _UseItems[i].transform.localPosition.y, 0);
                                 GuideController.ShowOtherGuideStep(MainController.SceneID, 1, handPos, 220, 220);
                             }
                         }
                     }
                 } else {
                     this.rmbNums[i].GetComponent<UILabel>().text = MainController.mUsedUnlock[i] + "关解锁";
                 }
             }
        }

        //--设置能不能再点击1控件
        for (int i = 0; i < mSelectItem.Length; i++)
        {
            if (!mSelectItem[i])
            {
                ItemData item = ItemDataManager.getData(MainController.mUsedItem[i]);
                int price = item.price;
                if (star == 0)
                {
                    if ((i == 0 && MainController.SceneID == 9) || (i == 1 && (MainController.SceneID == 11 || MainController.SceneID == 13)) || (i == 2 && MainController.SceneID == 23))
                    {
                        price = 0;
                    }
                }
                if (this.allPrice + price > UserModel.money)
                {
                    useAnimations[i].enabled = false;
                }
                else
                {
                    useAnimations[i].enabled = true;
                }
            }
        }
        showAllPrice();
     }

    public void showPop() {
    }
    /// <summary>
    /// Created once, under the parent of the first target passed in, and reused on later calls.
    /// </summary>
    private static GameObject handObj;
    public static void ShowGuideHand(GameObject target , Vector3 handScale) {
        if (handObj == null) {
            handObj = ResourceManager.inst.InstantiatePrefab("gui/arrow", target.transform.parent);
        }
        handObj.GetComponent<UIPanel>().depth = 11;
        handObj.GetComponent<UIPanel>().sortingOrder = 100;
        // Places the hand 57 units right of and 40 units below the target.
        handObj.transform.localPosition = new Vector3(target.transform.localPosition.x + 57, target.transform.localPosition.y - 40);
        handObj.transform.localScale = handScale;
    }

    /// <summary>
    /// Shows the player's own row at once. After 0.5 s it rebuilds that row, which clears rankGrid,
    /// merges the friend ranks with the player's saved score, sorts them, adds up to 10 rows and
    /// slides each one in.
    /// </summary>
    void updateFriendRank ()
	{
        updateMyRank();
		StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate()
		{
            updateMyRank();
			int myRank = 0;
			List<FriendRank> friendList = new List<FriendRank>();
			List<FriendRank> friendRankList = FriendRankManager.GetFriendRanksByGameID(MainController.SceneID);
			Battle battle = BattleManager.GetBattleByLevel(MainController.SceneID);
			for ( int i = 0 ; i < friendRankList.Count ; i ++ )
			{
				friendList.Add(friendRankList[i]);
			}
			if ( battle != null )
			{
				myRank = 1;
				FriendRank friend = new FriendRank();
				friend.roleID = UserModel.myId;
                friend.gameID = MainController.SceneID;
                friend.scroe = (int)battle.score;
				friendList.Add(friend);
			}
			// onSort orders rows by descending score, so row i receives rank i + 1.
			friendList.Sort(onSort);
			for ( int i = 0 ; i < friendList.Count ; i ++ )
			{
				if ( friendList[i].roleID == UserModel.myId )
				{
					myRank = i + 1;
				}
			    if ( i < 10 )
			    {
			        string name;
			        GameObject go = ResourceManager.inst.InstantiatePrefab("gui/FriendRank" , rankGrid.transform);
					if ( friendList[i].roleID == UserModel.myId )
					{
                        // Names longer than 4 characters are cut to 3 plus "...", so "abcdef"
                        // becomes "abc...".
                        if (UserModel.nickName.Length <= 4)
                        {
                            name = UserModel.nickName;
                        }
                        else
                        {
                            name = UserModel.nickName.Substring(0, 3) + "...";
                        }
						go.transform.Find("name").GetComponent<UILabel>().text = name;
                        go.transform.Find("headIcon").GetComponent<UISprite>().spriteName = UserModel.head;
					}
					else
					{
						string roleName = FriendManager.GetFriendByID( friendList[i].roleID ).roleName;
                        if (roleName.Length <= 4)
                        {
                            name = roleName;
                        }
                        else
                        {
                            name = roleName.Substring(0, 3) + "...";
                        }
			            go.transform.Find("name").GetComponent<UILabel>().text = name;
                        // An empty roleResource leaves the prefab's default head sprite.
                        if (FriendManager.GetFriendByID(friendList[i].roleID).roleResource != string.Empty)
                        {
                            go.transform.Find("headIcon").GetComponent<UISprite>().spriteName = FriendManager.GetFriendByID(friendList[i].roleID).roleResource;
                        }
					}
			        go.transform.Find("rank").GetComponent<UILabel>().text = (i+1).ToString();
			        go.transform.Find("score").GetComponent<UILabel>().text = friendList[i].scroe.ToString();
			        // Only the top three rows get a "no_1" to "no_3" badge.
			        go.transform.Find("level").GetComponent<UISprite>().spriteName = i < 3 ? "no_" + ( i + 1 ) : string.Empty;
			    }
			}
			rankGrid.GetComponent<UIGrid>().Reposition();
            int childCount = rankGrid.transform.childCount;
            for ( int i = 0 ; i < childCount ; i ++ )
            {
                GameObject go = rankGrid.transform.GetChild(i).gameObject;
                // Each row is shifted 500 units right and tweened back to its original x over 0.3
                // s, with y forced to 0.
                go.transform.localPosition = new Vector3(go.transform.localPosition.x + 500, 0, 0);
                TweenPosition.Begin(go, 0.3f, new Vector3(go.transform.localPosition.x - 500, 0, 0));
            }
		}, 0.5f));
    }

    /// <summary>
    /// Clears rankGrid, then fills in the player's own row from the same merged, sorted list used
    /// for the friend rows.
    /// </summary>
    void updateMyRank ()
	{
	    int childCount = rankGrid.transform.childCount;
		for ( int i = 0 ; i < childCount ; i ++ )
		{
			// DestroyImmediate detaches the child at once, so index 0 always holds the next
			// remaining row.
			DestroyImmediate(rankGrid.transform.GetChild(0).gameObject);
		}

		int myRank = 0;
		List<FriendRank> friendList = new List<FriendRank>();
		List<FriendRank> friendRankList = FriendRankManager.GetFriendRanksByGameID(MainController.SceneID);
		Battle battle = BattleManager.GetBattleByLevel(MainController.SceneID);
		for ( int i = 0 ; i < friendRankList.Count ; i ++ )
		{
			friendList.Add(friendRankList[i]);
		}
		if ( battle != null )
		{
			myRank = 1;
			FriendRank friend = new FriendRank();
			friend.roleID = UserModel.myId;
            friend.gameID = MainController.SceneID;
            friend.scroe = (int)battle.score;
			friendList.Add(friend);
		}
		friendList.Sort(onSort);
		// If the scores are 900 and 700 and the player has 800, the sorted list is 900, 800, 700
		// and the rank is 2. With no saved result and no entry for the player, FindIndex gives -1,
		// so the rank is 0 and the label and badge stay blank.
		myRank = friendList.FindIndex(f => f.roleID == UserModel.myId) + 1;
		
		string nickName = string.Empty;
        if (UserModel.nickName.Length <= 4)
        {
            nickName = UserModel.nickName;
        }
        else
        {
            nickName = UserModel.nickName.Substring(0, 3) + "...";
        }
		nameLabel.GetComponent<UILabel>().text = nickName;
        headIcon.GetComponent<UISprite>().spriteName = UserModel.head;
        levelIcon.GetComponent<UISprite>().spriteName = myRank > 0 && myRank <= 3 ? "no_" + myRank : string.Empty;
        rankLabel.GetComponent<UILabel>().text = myRank == 0 ? string.Empty : myRank.ToString();
		if ( battle != null )
		{
        	scoreLabel.GetComponent<UILabel>().text = battle.score.ToString();
		}
		else
		{
        	scoreLabel.GetComponent<UILabel>().text = "0";
		}
    }

    /// <summary>
    /// Sorts by descending score. List.Sort is not stable, so rows with equal scores have no fixed
    /// order.
    /// </summary>
    int onSort(FriendRank left, FriendRank right)
	{
        return right.scroe - left.scroe;
    }

    private void showAllPrice() {
        this.labelPrice.GetComponent<UILabel>().text = allPrice.ToString();
        // A total of 0 hides the price panel.
        if (allPrice == 0) {
            this.pricePanel.SetActive(false);
        } else {
            this.pricePanel.SetActive(true);
        }
    }
    
    /**点击开始游戏按钮*/
    private void StartClick( GameObject button = null) {
        MusicManager.instObj.PlaySound("sound/button");
        GuideController.HideGuide(true);
        // An active flash means a start is already in progress, so further clicks only replay the
        // sound and hide the guide.
        if (spriteFlash.activeSelf) {
            return;
        }
        int id = MainController.SceneID;
        if (id >= 0) {
            // Starting needs at least 5 energy. Without it the panel closes and the BuyEnergy
            // panel opens with PayManager.startLevel set.
            if (UserModel.energy >= 5) {
                // The total is checked against money again here, because money may have changed
                // since the items were chosen.
                if (allPrice <= UserModel.money) {
					spriteFlash.SetActive(true);
					spriteFlash.transform.localPosition = new Vector3(-340, 825, 0);
                    // The scene loads after the same 0.3 s the flash tween takes.
                    TweenPosition.Begin(spriteFlash, 0.3f, new Vector3(-36, 9, 0));
                    StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate() {
                        loadScene();
                    }, 0.3f));
                } else {
                    PopManager.showtipsbig(gameObject.transform,  1,1);
                }
            } else {
                //上来就弹通用框
                CacheGUI.inst.CloseLevel(transform);
                PayManager.startLevel = true;

                OpenPanelEvent evt = new OpenPanelEvent();
                evt.eventName = ModuleEvent.OPEN_PANEL;
                evt.path = "BuyEnergy";
                evt.param = true;
                EventDispatcher.Instance().DispatchEvent(evt);
            }
        }
    }

    private void loadScene() {
		GameStart.loadScene.Call(MainController.SceneID);
    }

    /// <summary>
    /// Also dispatches CHECK_SHOW_HAND. If the battle scene is loaded but its game is not active,
    /// it returns to the main scene.
    /// </summary>
    private void CloseClick(GameObject button) {
		EventDispatcher.Instance().DispatchEvent (ModuleEvent.CHECK_SHOW_HAND);
		
        MusicManager.instObj.PlaySound("sound/button");
		//这个弹出框只能是动画制作，这里没有必要传递类型
        CacheGUI.inst.CloseLevel(transform);
        if ( Application.loadedLevelName == "battle" && GameController.instObj != null && !GameController.instObj.isActive ) {
            ResourceManager.inst.LoadLevel("main");
        }
    }

    /// <summary>
    /// Rebuilds all four tips in collapsed form each time the explain panel opens.
    /// </summary>
    private void ExplainClick(GameObject button) {
        MusicManager.instObj.PlaySound("sound/button");
        startItemExplain.SetActive(true);
        for (int i = 0; i < explainText.Count; i++) {
            addItemExplain(i);
        }
    }

    public void OnItemExplainClose() {
        MusicManager.instObj.PlaySound("sound/button");
        startItemExplain.SetActive(false);
    }

	void Update () {
	}
}
