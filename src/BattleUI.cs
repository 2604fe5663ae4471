/*
 * Drives the battle screen's on-screen display: goal balloons, a score bar with star markers, the
 * move or time counter, boss HP, MP and medal panels, the item bar and a buy panel. Awake caches
 * animators and per-slot arrays, registers event listeners that OnDestroy removes, and publishes
 * the instance through instObj so other code can call its Set methods during a battle. Update
 * polls GameController every frame to move the boss marker and highlight the selected item's slot.
 * Tapping an item with no stock starts a payment that freezes the game until OnPayResult records
 * it and unfreezes.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.com.tortaren.app.guide;

public class BattleUI : MonoBehaviour {
    public static BattleUI instObj;
    public static bool isMain = false;
    public static bool showNextGuide = true;
    /// <summary>
    /// Vertical spacing per MP point, indexed by bossMaxMp (max MP minus 3), so max MP 3, 4 and 5
    /// use 24, 18 and 14.
    /// </summary>
    private static List<int> bossMpCount = new List<int> {24, 18, 14};

    public int _ScoreLength = 260;
	public GameObject GoalGrid;
	public GameObject[] _SceneGoal;
	/// <summary>
	/// Parallel to _SceneGoal and filled in Awake, before InitBattleSceneGoal needs it.
	/// </summary>
	private Animator[] _GoalAnimator;
	public GameObject[] _ScoreStar;
	/// <summary>
	/// Score fraction at which each star is earned; an entry becomes -1 once its star has played,
	/// so it never triggers twice.
	/// </summary>
	private float[] mStarPoint;
	public GameObject _ScoreStep;
	public UILabel _ScoreText;
	public GameObject _SceneCounter;
	public GameObject _SceneBoss;
	public Transform _SceneLinkPos;
	public GameObject _SceneBossHead;
    public GameObject bossmodle;
    public GameObject boss;
    public GameObject stagelabel;
    //--购买道具--
    public GameObject buyPanel;
    public GameObject itemName;
    public GameObject itemIcon;
    public GameObject subButton;
    public GameObject addButton;
    public GameObject itemCount;
    public GameObject itemLimit;
    public GameObject pricePanel;
    public GameObject itemSale;
    public GameObject itemPrice;
    //--------------
    public GameObject explainGuide;

	public UIGrid UseItemGrid;
	public Transform[] _UseItemPanels;
	public GameObject[] _BossMpPanels;
	public GameObject[] _BossHpPanels;
	public GameObject _BossMpValue;
	public GameObject _BossCurrentHp;
	public GameObject _BossMpPanel;
    public GameObject _BossMedalPanel;
    public GameObject _BossMedalLabel;
	public GameObject _BossMpMax;
	public GameObject BossAttackBK;
	public Transform BossEffect;

	/// <summary>
	/// These three arrays are parallel per item slot (highlight child, item ID, spawned button) and
	/// are filled by SetItem.
	/// </summary>
	private Transform[] _ItemHovers;
	private int[] _UseItemID;
	private GameObject[] _UseItems;
	private Battle battle;
	/// <summary>
	/// Remaining count per goal slot; holds four entries.
	/// </summary>
	public int[] goalNum = new int[4];
	/// <summary>
	/// One-based index into the goal list and the balloon arrays.
	/// </summary>
	public int currentGoalIndex = 1;
	/// <summary>
	/// Counts calls to SetBossCurrentBlood; zero marks the first call.
	/// </summary>
	private int maxBossBlood = 0;

	/// <summary>
	/// Boss prefab names under gui/, picked by one-based boss index in SetCurrentBoss.
	/// </summary>
	private List<string> bossText = new List<string>{
		"bosszhu",
		"bossji",
		"bosstuzi",
		"bossyang",
		"bosshouzi"
	};

    private GameObject newGuide;
    
    /// <summary>
    /// Quantity and item shown in the buy panel, kept between updateBuyPanel and OnBuyItemClick.
    /// </summary>
    private int buyItemCount;
    private ShopItemData selectBuyItem;

	/// <summary>
	/// Holds the boss's max MP minus 3, used as an index into _BossMpPanels and bossMpCount.
	/// </summary>
	private int bossMaxMp = 0;
	private List<GOAL> goalList;
	public int currentBossIndex = 0;
    public int currentMedal = 0;

    /// <summary>
    /// Cached so NextGame creates the pause panel only once.
    /// </summary>
    private GameObject battle_pause;

    /// <summary>
    /// At most one boss item effect exists at a time.
    /// </summary>
    private GameObject useItemEffect;

	private void Awake() {
		_GoalAnimator = new Animator[_SceneGoal.Length];
		for (int i=0; i<_SceneGoal.Length; i++) {
			_GoalAnimator[i] = _SceneGoal[i].GetComponent<Animator>();
		}

        showNextGuide = true;
		instObj = this;
		// Slot arrays match the panel count, and every panel starts hidden until SetItem fills it.
		_UseItemID = new int[_UseItemPanels.Length];
		_ItemHovers = new Transform[_UseItemPanels.Length];
		_UseItems = new GameObject[_UseItemPanels.Length];
		mStarPoint = new float[_ScoreStar.Length];
		for (int i=0; i<_UseItemPanels.Length; i++) {
			_UseItemPanels[i].gameObject.SetActive(false);
		}

		// Must run after _GoalAnimator is built, since it plays balloon animations.
		InitBattleSceneGoal();

		battle = BattleManager.GetBattleByLevel (MainController.SceneID);
		// The explanation guide shows only on scene 3 when there is no record for it or it has
		// zero stars.
		explainGuide.SetActive(MainController.SceneID == 3 && (battle == null || battle.star == 0)? true : false);

        // Closing the buy panel undoes the Freeze done in updateBuyPanel.
        GameObject back = buyPanel.transform.FindChild("back").gameObject;
        UIEventListener.Get(back).onClick = button => {
            GameController.instObj.UnFreeze();
            buyPanel.SetActive(false);
        };
        // Kept off until updateBuyPanel resets and plays it.
        buyPanel.GetComponent<UITweener>().enabled = false;
		//设置当前关卡
		if (MainController.goalType == GOALTYPE.G_TYPE_ACTIVITY) {
			stagelabel.GetComponent<UILabel>().text = string.Empty;
        } else {
            stagelabel.GetComponent<UILabel>().text = "第" + MainController.SceneID + "关";
        }
        EventDispatcher.Instance().addEventListener(ModuleEvent.OPEN_PANEL, OnOpenPanel);
        EventDispatcher.Instance().addEventListener(ModuleEvent.ITEM_CHANGE, itemChange);

        // isMain is a one-shot flag: the loading overlay is spawned once and the flag is cleared.
        if (isMain) {
            ResourceManager.inst.InstantiatePrefab("gui/fullloading", gameObject.transform.parent.parent, null);
        }
        isMain = false;
	}

    private void OnDestroy() {
        instObj = null;
        EventDispatcher.Instance().removeEventListener(ModuleEvent.OPEN_PANEL, OnOpenPanel);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.ITEM_CHANGE, itemChange);
    }
	
	private void Update() {
		if (GameController.instObj == null) {
			return;
		}

        // The flag is consumed at once, so the boss skill guide is scheduled only once, after a
        // delay of 2.
        if (GuideController.isSkillGuide) {
            GuideController.isSkillGuide = false;
            this.StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => GuideController.BossSkillGuide(), 2));
        }

		// The boss is created inactive by SetCurrentBoss and is shown the first time a boss
		// position is available.
		if (MainController.goalType == GOALTYPE.G_TYPE_BOSS || MainController.goalType == GOALTYPE.G_TYPE_ACTIVITY) {
			Vector3 pos = Vector3.zero;
			if (GameController.instObj.GetBossPosition(ref pos)) {
				_SceneBoss.SetActive(true);
				_SceneBoss.transform.position = pos;
				if (boss != null && !boss.activeSelf) {
					boss.SetActive(true);
				}
			} else {
				_SceneBoss.SetActive(false);
			}
		}
		// Only the slot whose ID matches the selected item is highlighted; SetActive is called
		// only when the state changes.
		int itemID = GameController.instObj.GetItemID();
		for (int i=0; i<_ItemHovers.Length; i++) {
			if (itemID == _UseItemID[i]) {
				if (_ItemHovers[i] != null && !_ItemHovers[i].gameObject.activeSelf) {
					_ItemHovers[i].gameObject.SetActive(true);
				}
			} else if (_ItemHovers[i] != null && _ItemHovers[i].gameObject.activeSelf) {
				_ItemHovers[i].gameObject.SetActive(false);
			}
		}
	}

	public void ShowBattleCat(string path) {

	}

	private void ResetBossAttackBK() {
		BossAttackBK.SetActive (false);
	}


	/// <summary>
	/// value is the remaining HP. The first Length minus value panels are emptied and the rest are
	/// filled; e.g. 5 panels and value 3 empty panels 0 and 1 and show 2 to 4. On the first call,
	/// emptied panels are hidden outright and a panel named hp2 hides its parent. On later calls,
	/// only fully shown panels (alpha 255) are cleared.
	/// </summary>
	public void SetBossCurrentBlood(int value) {
		int inActiveCount = _BossHpPanels.Length - value;
        
		for (int i = 0; i < _BossHpPanels.Length; i++) {
			_BossHpPanels[i].transform.parent.GetComponent<Animator>().enabled = false;
			if (i < inActiveCount) {
				if (maxBossBlood == 0) {
					_BossHpPanels[i].GetComponent<UITexture>().alpha = 0.0f;
					if(_BossHpPanels[i].name == "hp2"){
						_BossHpPanels[i].transform.parent.gameObject.SetActive(false);
					}
				} else {
					if (_BossHpPanels[i].GetComponent<UITexture>().alpha == 255.0f) {
						_BossHpPanels[i].GetComponent<UITexture>().alpha = 0.0f;
					}
				}
			} else {
				_BossHpPanels[i].SetActive(true);
				_BossHpPanels[i].GetComponent<UITexture>().alpha = 255.0f;
				_BossHpPanels[i].transform.localScale = Vector3.one;
				_BossHpPanels[i].transform.parent.gameObject.SetActive(true);
			}
		}
		maxBossBlood ++;
		_BossCurrentHp.GetComponent<UILabel>().text = value.ToString();
	}

	/// <summary>
	/// Zero hides the MP panel. Otherwise only the panel at index value minus 3 is shown; e.g. 5
	/// shows index 2.
	/// </summary>
	public void SetBossMaxMp(int value) {
		if(value ==0){
			_BossMpPanel.SetActive(false);
		}else{
			bossMaxMp = value - 3;
			_BossMpPanel.SetActive(true);
			for (int i=0; i<_BossMpPanels.Length; i++) {
				if (i == bossMaxMp) {
					_BossMpPanels[i].SetActive(true);
				} else {
					_BossMpPanels[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// The marker tweens to y = -36 + value × spacing over 0.3 s; e.g. max MP 4 (spacing 18) and
	/// value 2 give y 0. The max indicator shows only when value equals the full max.
	/// </summary>
	public void SetBossCurentMp(int value) {
		int distance = bossMpCount [bossMaxMp];
		TweenPosition.Begin (_BossMpValue, 0.3f, new Vector3 (0, -36 + value * distance, 0));
		_BossMpMax.SetActive (value == (bossMaxMp + 3));
	}

	public void SetBossMaxBlood(int value) {

	}

	/// <summary>
	/// The new goal's balloon plays balloon7 only when the index actually changes.
	/// </summary>
	public void SetCurrentGoal(int index) {
		int oldIndex = currentGoalIndex;
		currentGoalIndex = index;
		if(oldIndex != currentGoalIndex){
			_GoalAnimator[currentGoalIndex-1].Play("balloon7");
		}
	}

	/// <summary>
	/// Returns null once the index passes the end of MainController.goalList. goalList is assigned
	/// that same list, so UpdateGoalType's edits show here too.
	/// </summary>
	public GOAL GetCurrentGoal() {
		GOAL goal = null;
		if (currentGoalIndex <= MainController.goalList.Count) {
			goal = MainController.goalList[currentGoalIndex-1];
		}
		return goal;
	}

	/// <summary>
	/// iStar is one-based and value is a fraction of the bar, so x = value × _ScoreLength; e.g. 0.5
	/// with 260 gives 130.
	/// </summary>
	public void SetScoreStarPosition(int iStar, float value) {
		if (iStar > _ScoreStar.Length) {
			return;
		}
		mStarPoint [iStar - 1] = value;
		GameObject star = _ScoreStar [iStar - 1];
		star.transform.localPosition = new Vector3 (value * _ScoreLength, 0, 0);
	}

	/// <summary>
	/// Each star whose point has been reached plays getstar once. The step marker is centred, so
	/// value 0 gives x -130 and value 1 gives 130 at the default length.
	/// </summary>
	public void SetScorePrograss(float value) {
		for (int i = 0; i < mStarPoint.Length; i++) {
			if(mStarPoint[i]==-1)continue;
			if (value >= mStarPoint [i]) {
				GameObject star = _ScoreStar [i];
				star.transform.GetChild (0).GetComponent<Animator> ().Play ("getstar");
				mStarPoint [i] = -1;
			}
		}
		Vector3 pos = new Vector3 (_ScoreLength * (value - 0.5f), 0, 0);
		SpringPosition.Begin (_ScoreStep, pos, 10000 * 0.001f);
	}

	public void SetScore(int value) {
		string score = string.Format ("{0}", value);
		// The label is reassigned only when the text differs.
		if (_ScoreText.text != score) {
			_ScoreText.text = score;
		}
	}

	public void SetBattleSceneID(int value) {
		UM.StartLevel ("level " + value);
	}

	public void SetBattleSceneCounter(int value) {
		UILabel label = _SceneCounter.GetComponent<UILabel> ();
		label.text = string.Format ("{0}", value);
	}

	/// <summary>
	/// Time goals hide every balloon and show only the counter. Other types set the counter and
	/// draw the goals. The grid is laid out once, then disabled so it does not reposition again.
	/// Boss and activity stages swap the grid for the boss module. Step stages play balloon6 on
	/// every goal after the first.
	/// </summary>
	private void InitBattleSceneGoal() {
		GOALTYPE type = MainController.goalType;
		int count = MainController.goalTypeCount;
        _BossMedalPanel.SetActive(type == GOALTYPE.G_TYPE_ACTIVITY);
		if (type != GOALTYPE.G_TYPE_TIME) {
			SetBattleSceneCounter (count);
			goalList = MainController.goalList;
			updateGoal ();
			GoalGrid.GetComponent<UIGrid> ().enabled = true;
			GoalGrid.GetComponent<UIGrid> ().RepositionFast ();
			GoalGrid.GetComponent<UIGrid> ().enabled = false;
			if (type == GOALTYPE.G_TYPE_BOSS || type == GOALTYPE.G_TYPE_ACTIVITY) {
                GoalGrid.SetActive(false);
                bossmodle.SetActive(true);
				// The boss to show comes from the world-map entry that contains the current scene.
				int bossIndex = WorldMapDataManager.GetData (WorldMapDataManager.GetWorldMapByLevel(MainController.SceneID)).bossIndex;
				SetCurrentBoss (bossIndex);
			} else {
				GoalGrid.SetActive (true);
                bossmodle.SetActive(false);
				_SceneBoss.SetActive(false);
				GoalGrid.transform.localPosition = new Vector3 (92, 98, 0);
			}
			if (type == GOALTYPE.G_TYPE_STEP) {
				for (int i=1; i<goalList.Count && i<_SceneGoal.Length; i++) {
					_GoalAnimator[i].Play("balloon6");
				}
			}
		} else {
			bossmodle.SetActive(false);
			SetBattleSceneCounter (count);
			for (int i=0; i<_SceneGoal.Length; i++) {
				_SceneGoal[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// index is one-based into bossText. Any earlier boss is destroyed, and the new one starts
	/// inactive until Update finds a boss position. The head sprite is zero-padded, e.g. 3 gives
	/// boss03 and 12 gives boss12.
	/// </summary>
	public void SetCurrentBoss(int index) {
		currentBossIndex = index;
		if (boss != null) {
			DestroyObject (boss);
		}
		boss = ResourceManager.inst.InstantiatePrefab ("gui/" + bossText[index-1], _SceneLinkPos, null);
		boss.transform.localPosition = Vector3.zero;
		boss.SetActive (false);
		_SceneBossHead.GetComponent<UISprite> ().spriteName = "boss" + (index<10?"0":string.Empty) + index;
	}

    /// <summary>
    /// Medals add up over the battle, and each drop is also logged.
    /// </summary>
    public void SetBossChallengeDrop(int bossID, int count) {
        currentMedal += count;
        ChallengeLogManager.InsertChallengeLog(bossID, count);
        _BossMedalLabel.GetComponent<UILabel>().text = currentMedal + string.Empty;
    }

	/// <summary>
	/// Within range, type 0 removes the goal, shifting later goals down a slot; any other type
	/// replaces it. An index past the end appends. The balloons are then redrawn.
	/// </summary>
	public void UpdateGoalType(int index, int type, int role, int count ) {
		if (index < goalList.Count) {
			if (type == 0) {
				goalList.Remove (goalList [index]);
			} else {
				goalList[index] = new GOAL(type, role, count);
			}
		} else {
			goalList.Add (new GOAL(type, role, count));
		}
		updateGoal ();
	}

	/// <summary>
	/// Slots past the list end are hidden. The icon is chosen by goal type; type 1 uses the role,
	/// e.g. role 0 gives role01, and unlisted types keep the current sprite. i advances only for
	/// shown goals and cycles 0, 1, 2, so the animations run balloon1, balloon2, balloon3 and then
	/// repeat.
	/// </summary>
	private void updateGoal() {
        int i = 0;
        for (int j = 0; j < _SceneGoal.Length; j++) {
            if (j >= goalList.Count) {
                _SceneGoal[j].SetActive(false);
                continue;
            }

            _SceneGoal[j].SetActive(true);
            var goal = goalList[j];
            if (goal.type == 1) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role0" + (goal.role + 1);
            } else if (goal.type == 11) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role08";
            } else if (goal.type == 61) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role09";
            } else if (goal.type == 13) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role07";
            } else if (goal.type == 16) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role40";
            } else if (goal.type == 52) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role30";
            } else if (goal.type == 14) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role37";
            } else if (goal.type == 62) {
                _SceneGoal[j].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role42";
            }
            goalNum[j] = goal.count;
            _SceneGoal[j].transform.Find("ballooonbg/num").GetComponent<UILabel>().text = goal.count.ToString();
            var name = string.Format("balloon{0}", (i + 1) % 4);
            _GoalAnimator[j].Play(name);
            i = (i + 1) >= 3 ? 0 : (i + 1);
        }
	}

	/// <summary>
	/// 设置场景目标数量
	/// </summary>
	public void SetBattleSceneGoal(int index, int value) {
		// index is one-based. A count of zero shows 0 and plays the finished animation: balloon5
		// in step mode, otherwise balloon4.
		if (index-1 < _SceneGoal.Length) {
			goalNum[index-1] = value;
			if (value == 0) {
				_SceneGoal[index-1].transform.Find("ballooonbg/num").GetComponent<UILabel>().text = "0";
				Animator animator = _GoalAnimator[index-1];
				if(MainController.goalType == GOALTYPE.G_TYPE_STEP){
					animator.Play("balloon5");
				}else{
					animator.Play("balloon4");
				}

			} else {
				_SceneGoal[index-1].transform.Find("ballooonbg/num").GetComponent<UILabel>().text = value.ToString();
			}
		}
	}

	/// <summary>
	/// goal is zero-based here. balloon8 restarts only when the current state has finished or not
	/// started, so repeated calls during playback do not restart it.
	/// </summary>
	public void PlayReachGoalAnimation(int goal) {
		Animator animator = _GoalAnimator[goal];
		if (animator == null) {
			return;
		}
		var info = animator.GetCurrentAnimatorStateInfo (0);
		if (info.normalizedTime >= 1 || info.normalizedTime == 0) {
			animator.Play ("balloon8", 0, 0);
		}
	}

	private void itemChange(EventBase eb) {
		for (int i=0; i<_UseItemID.Length; i++) {
			updateUseItem(_UseItemID[i]);
		}
	}

	/// <summary>
	/// Uses the first slot with this ID and sums the counts across all stacks of the item. Zero
	/// shows the empty background and no number; counts above 99 display as 99.
	/// </summary>
	private void updateUseItem(int itemID) {
		GameObject useItem = null;
		for (int i=0; i<_UseItemID.Length; i++) {
			if (_UseItemID[i] == itemID) {
				useItem = _UseItems[i];
				break;
			}
		}
		if (useItem != null) {
			int count = 0;
			List<Item> items = ItemManager.GetItemsByItemID(itemID);
			foreach (Item i in items) {
				count += i.count;
			}
			if (count == 0) {
				useItem.transform.FindChild("back").GetComponent<UISprite>().spriteName = "itemnum0_bg";
				useItem.transform.FindChild("num").GetComponent<UILabel>().text = string.Empty;
			} else {
				useItem.transform.FindChild("back").GetComponent<UISprite>().spriteName = "itemnum1_bg";
				if (count <= 99) {
					useItem.transform.FindChild("num").GetComponent<UILabel>().text = count + string.Empty;
				} else {
					useItem.transform.FindChild("num").GetComponent<UILabel>().text = 99 + string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// idx past the panel count is ignored, and each call spawns a new button into the slot.
	/// </summary>
	public void SetItem(int idx, int itemid, string prefab) {
        newGuide = GameObject.Find("gui/Newguide");
		if (idx >= _UseItemPanels.Length) {
			return;
		}
		Transform itemPanel = _UseItemPanels [idx];
		itemPanel.gameObject.SetActive (true);
		UseItemGrid.enabled = true;
		_UseItemID[idx] = itemid;
		GameObject useItem = ResourceManager.inst.InstantiatePrefab (prefab, itemPanel, null);
		_UseItems [idx] = useItem;
		_ItemHovers[idx] = useItem.transform.FindChild ("onhove");
		updateUseItem (itemid);

		// Taps are ignored when there is no controller, it is inactive, or it is frozen. With no
		// stock, the tap starts a purchase. Tapping the selected item deselects it. Any other item
		// replaces the current selection, and on scenes 5, 7 and 18 a visible guide then advances
		// a step.
		UIEventListener.Get (useItem.gameObject).onClick += delegate (GameObject o) {
            newGuide = CacheGUI.inst.shownGuid;
			if (GameController.instObj == null) {
				return;
			}
			if (!GameController.instObj.isActive) {
				return;
			}
			if (GameController.instObj.freezed) {
				return;
			}
            MusicManager.instObj.PlaySound("sound/button", true);

			int count = 0;
			List<Item> items = ItemManager.GetItemsByItemID(itemid);
			foreach (Item i in items) {
				count += i.count;
			}
			if (count == 0) {
				PayItem(itemid);
			} else {
				int currentItemID = GameController.instObj.GetItemID();
				if (currentItemID == itemid) {
					if (GameController.instObj.IsUseItem()) {
						GameController.instObj.ClearUseItem();
					}
				} else {
					if (GameController.instObj.IsUseItem()) {
						GameController.instObj.ClearUseItem();
					}
					GameController.onUseItem.Call(itemid);
				    if (newGuide != null)
				    {
				        if (MainController.SceneID == 5 && newGuide.activeSelf)
				        {
				            GuideController.ShowMapGuideStep(5, 2);
				        }

				        if (MainController.SceneID == 7 && newGuide.activeSelf)
				        {
				            GuideController.ShowMapGuideStep(7, 6);
				        }

				        if (MainController.SceneID == 18 && newGuide.activeSelf)
				        {
				            GuideController.ShowMapGuideStep(18, 3);
				        }
				    }
				}
			}
		};
	}

	/// <summary>
	/// The game is frozen and the result listener is added before paying. IDs 11 to 16 map to pay
	/// codes; any other ID unfreezes at once, leaving the listener registered.
	/// </summary>
	private void PayItem(int itemid) {
		GameController.instObj.Freeze();
		EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
		if (itemid == 11) {
			PayManager.inst.pay(PayManager.PAY_KNIFE, ItemDataManager.getData(itemid).description);
		} else if (itemid == 12) {
			PayManager.inst.pay(PayManager.PAY_BLUE, ItemDataManager.getData(itemid).description);
		} else if (itemid == 13) {
			PayManager.inst.pay(PayManager.PAY_FRESH, ItemDataManager.getData(itemid).description);
		} else if (itemid == 14) {
			PayManager.inst.pay(PayManager.PAY_STEP, ItemDataManager.getData(itemid).description);
		} else if (itemid == 15) {
			PayManager.inst.pay(PayManager.PAY_GOLD, ItemDataManager.getData(itemid).description);
		} else if (itemid == 16) {
			PayManager.inst.pay(PayManager.PAY_SWAP, ItemDataManager.getData(itemid).description);
		} else {
			GameController.instObj.UnFreeze();
		}
	}

	/// <summary>
	/// The listener is removed first, so each registration handles one result. On success, one item
	/// of the looked-up type is added, and a currency log records the price and the current Unix
	/// time. The game unfreezes whatever the outcome.
	/// </summary>
	private void OnPayResult(EventBase e) {
		EventDispatcher.Instance().removeEventListener (ModuleEvent.PAY_RESULT, OnPayResult);
		PayResult r = (PayResult)e.eventValue;
		if (r.type == PayResult.PAY_SUCCESS) {
			int type = PayTable.inst.lookupType(r.id);
			Console.print("短代购买道具成功：" + type);
			ItemManager.addItem(type, 1, 7, int.Parse(r.id));
            UserInfoLog userInfoLog = new UserInfoLog();
            userInfoLog.type = (int)UserInfoLog.UserInfoLogType.CURRENCY;
            userInfoLog.useType = (int)UserInfoLog.UserInfoType.RMB_USETYPE_ADD;
            userInfoLog.count = PayTable.inst.lookupPrice(r.id);
            userInfoLog.time = System.Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
            userInfoLog.source = (int)UserModel.MONEY_SOURCE_TYPE.ITEM;
            userInfoLog.sourceID = r.id;
            SqliteManager.Instance.InsertUserInfoLogData(userInfoLog);
		}
		GameController.instObj.UnFreeze();
	}

	public void RestartGame() {
		ResourceManager.inst.LoadLevel ("main");
	}

	/// <summary>
	/// Clears showNextGuide and opens the pause panel if it is not already open.
	/// </summary>
	public void NextGame() {
        showNextGuide = false;
        if (battle_pause == null) {
            battle_pause = ResourceManager.inst.InstantiatePrefab("gui/battle_pause", transform.parent.parent, null);
        }
	}

	public void BossItemExplain() {
        MusicManager.instObj.PlaySound("sound/button", true);
		explainGuide.SetActive(false);
		ResourceManager.inst.InstantiatePrefab ("gui/itemexplain", transform.parent.parent, null);
	}

	//购买道具
    public void OnBuyItemClick() {
        MusicManager.instObj.PlaySound("sound/button", true);
        // The chosen quantity is bought, and the Freeze from updateBuyPanel is released.
        ItemManager.BuyItem(transform.parent, selectBuyItem.id, buyItemCount);
        GameController.instObj.UnFreeze();
        buyPanel.SetActive(false);
    }

	//更新购买面板
    private void updateBuyPanel(int itemID) {
        // The count is reset to 0, then onChangBuy(1) brings it to 1 while applying the limit and
        // refreshing buttons and price. The game stays frozen until buy or back.
        selectBuyItem = ShopItemDataManager.GetShopTypeNormalData(itemID);
        buyItemCount = 0;
        onChangBuy(1);
        GameController.instObj.Freeze();
        buyPanel.SetActive(true);
        buyPanel.GetComponent<UITweener>().enabled = true;
        buyPanel.GetComponent<UITweener>().ResetToBeginning();
        buyPanel.GetComponent<UITweener>().PlayForward();
        itemName.GetComponent<UILabel>().text = selectBuyItem.name + "（ " + selectBuyItem.num + "）";
        itemIcon.GetComponent<UISprite>().spriteName = selectBuyItem.icon;
        itemLimit.GetComponent<UILabel>().text = selectBuyItem.stopbuycount == 0 ? string.Empty : "限购 " + selectBuyItem.stopbuycount + "个";
        itemSale.GetComponent<UILabel>().text = selectBuyItem.price + string.Empty;
        // The original price panel shows only when a discount other than 1 applies.
        pricePanel.gameObject.SetActive(selectBuyItem.discount == 1 ? false : true);
    }

	//价格变化
    private void onChangBuy(int type) {
        // Type 0 decrements and anything else increments. The count is then clamped to at least 1
        // and, when stopbuycount is positive, at most stopbuycount; 0 means no limit.
        if (type == 0) {
            buyItemCount--;
        } else {
            buyItemCount++;
        }

        if (buyItemCount < 1) buyItemCount = 1;
        if (selectBuyItem.stopbuycount > 0 && buyItemCount > selectBuyItem.stopbuycount) {
            buyItemCount = selectBuyItem.stopbuycount;
        }
        subButton.GetComponent<UIButton>().isEnabled = buyItemCount > 1;
        addButton.GetComponent<UIButton>().isEnabled = selectBuyItem.stopbuycount == 0 ? true : buyItemCount < selectBuyItem.stopbuycount;
        itemCount.GetComponent<UILabel>().text = buyItemCount + string.Empty;
        // Total = price × discount × count; e.g. price 10, discount 1 and count 3 show 30.
        itemPrice.GetComponent<UILabel>().text = (selectBuyItem.price * selectBuyItem.discount * buyItemCount) + string.Empty;
    }

	//数量减
    public void OnSubClick() {
        MusicManager.instObj.PlaySound("sound/button", true);
        onChangBuy(0);
    }

	//数量增
    public void OnAddClick() {
        MusicManager.instObj.PlaySound("sound/button", true);
        onChangBuy(1);
    }

    private void OnOpenPanel(EventBase eb) {
        // Only OpenPanelEvent instances open a panel, placed under the screen's grandparent.
        if (eb is OpenPanelEvent) {
            OpenPanelEvent e = eb as OpenPanelEvent;
            ResourceManager.inst.InstantiatePrefab("gui/" + e.path, transform.parent.parent, e.param);
        }
    }

	public void SetBossAnimation(string animation) {
		if (boss == null) {
			return;
		}
		Animator animator = boss.GetComponent<Animator>();
		// The state name combines the boss index and the animation, e.g. boss 2 with "4" plays
		// boss24 from the start. "4" also flashes BossAttackBK for 0.2 s by invoking
		// ResetBossAttackBK by name.
		animator.Play ("boss" + currentBossIndex + animation, 0, 0);
		if (animation == "4") {
			BossAttackBK.SetActive (true);
			Invoke ("ResetBossAttackBK", 0.2f);
		}
	}

	public void AddBossUseItem(int index) {
		// The previous effect is destroyed first so only one effect exists, placed under the given
		// slot panel.
		if (useItemEffect != null) {
			DestroyObject(useItemEffect);
			useItemEffect = null;
		}
		useItemEffect = ResourceManager.inst.InstantiatePrefab ("effect/effect32", _UseItemPanels [index], null);
	}

	public void RemoveBossUseItem(int index) {
		if (useItemEffect != null) {
			DestroyObject (useItemEffect);
			useItemEffect = null;
		}
	}
}
