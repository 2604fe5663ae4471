/*
 * A stage node on a world map. UpdateData turns a slot index into a global stage number, then sets
 * the start button sprite from the stage's goal type and shows the stars, the lock or an unlock
 * animation by comparing that number with UserModel.level. Static flags shared across nodes
 * (GameController.isLevelUp, LogicController.instObj.hasNowStage, WorldUnlock.GetMoreSceneID)
 * decide which single node plays the "nowstage" animation. The node that plays it sets
 * hasNowStage, so later nodes skip that step. Handlers for the guide-hand events are registered in
 * Awake and removed in OnDestroy.
 */
using UnityEngine;

public class SelectMap : MonoBehaviour {
	public int num = 0;
    public GameObject unlocktage;
    public GameObject mapLight;
    private GameObject _hand;
    GameObject txt_level;
    Animator _animator;
    Vector3[] pos = new Vector3[3];
    int star_cnt = 1;

    /// <summary>
    /// Hides everything until UpdateData runs. The parent must have a "level" child and an
    /// Animator.
    /// </summary>
    void Awake() {
        unlocktage.SetActive(false);
        mapLight.SetActive(false);
        this.gameObject.SetActive(false);
        txt_level = transform.parent.Find("level").gameObject;
        txt_level.SetActive(false);
        _animator = transform.parent.GetComponent<Animator>();
        _animator.enabled = false;
        EventDispatcher.Instance().addEventListener(ModuleEvent.CHECK_SHOW_HAND, OnCheckShowHand);
        EventDispatcher.Instance().addEventListener(ModuleEvent.CLOSE_SHOW_HAND, OnCloseShowHand);
    }
    // Use this for initialization
    void Start() {
	}
		
	public void UpdateData(int index){
        // Assumes 20 stages per world map, e.g. map 2, index 4 gives (2-1)*20+4+1 = 25.
        num = ((int) UserModel.currentWorldMap - 1) * 20 + index + 1;

        txt_level.GetComponent<UILabel>().text = num + "";

        mapLight.SetActive(false);
        _animator.enabled = false;
        
        SetNodeState();
        SetStar();
	}

	void SetNodeState(){
		// If no goal data is returned, type stays 1, giving the sprite "stage1".
		object[] data = MainController.getMapGoalByType.Call (num);
		int type = 1;
        if (data != null && data.Length > 0)
        {
            type = System.Convert.ToInt32(data[0]);
        }
		transform.parent.Find("btn_start").Find("Background").GetComponent<UISprite>().spriteName = "stage" + type;
	}

    void SetStar(){
        // A stage is unlocked once its number is at most the player's level.
        if (num <= UserModel.level)
        {
            unlocktage.SetActive(false);
            this.gameObject.SetActive(true);
            Battle battle = BattleManager.GetBattleByLevel(MainController.getMapIDByLevel(num));
			// A stage with no battle record shows zero stars.
			star_cnt = battle == null ? 0 : (int) battle.star;

			// A stage that was just unlocked shows no stars yet. It plays "stagechage", then
			// "nowstage" after 1.2 s, and clears isLevelUp so the sequence runs once.
			if(GameController.isLevelUp && num == UserModel.level && !LogicController.instObj.hasNowStage){ //当前关卡刚解锁，滚动
				MusicManager.instObj.PlaySound ("sound/getstar",true);
				star_cnt = 0;
				_animator.enabled = true;
                _animator.Play("stagechage", 0, 0);
                Invoke("playNowstageMovie", 1.2f);
                GameController.isLevelUp = false;
                LogicController.instObj.hasNowStage = true;
			}else if(GameController.isLevelUp && WorldUnlock.GetMoreSceneID == num && WorldMapDataManager.GetWorldMapByLevel(UserModel.level) != UserModel.currentWorldMap
				&& !LogicController.instObj.hasNowStage)
			{
				// A level-up that moved the player to another map: this node matches
				// GetMoreSceneID, so the id is reset and the mask shown, and ShowNextStart opens
				// the stage after 0.2 s.
				_animator.enabled = true;
				playNowstageMovie();
				LogicController.instObj.hasNowStage = true;
				WorldUnlock.GetMoreSceneID = 0;
				LogicController.instObj.mask.SetActive(true);
				Invoke("ShowNextStart", 0.2f);
			}else if(!GameController.isLevelUp && WorldUnlock.GetMoreSceneID == num && WorldMapDataManager.GetWorldMapByLevel(WorldUnlock.GetMoreSceneID) == UserModel.currentWorldMap
				&& !LogicController.instObj.hasNowStage)
			{
				// The same auto-start without a level-up, when the stage marked by GetMoreSceneID
				// lies on the current map.
				_animator.enabled = true;
				playNowstageMovie();
				LogicController.instObj.hasNowStage = true;
				WorldUnlock.GetMoreSceneID = 0;
				LogicController.instObj.mask.SetActive(true);
				Invoke("ShowNextStart", 0.2f);
			}else if(num == UserModel.level && num != UserModel.MAX_STAGE_NUM && !LogicController.instObj.hasNowStage){
				// Otherwise the frontier stage glows, except at the last stage.
				playNowstageMovie();
				LogicController.instObj.hasNowStage = true;
			}
            txt_level.SetActive(true);
        }else{
			star_cnt = 0;
            this.gameObject.SetActive(false);
            txt_level.SetActive(false);
            unlocktage.SetActive(true);
        }
			// The guide hand only appears on the current stage while it is one of stages 1 to 6.
			if(num == UserModel.level && num <= 6){
                ShowGuideHand(Vector3.one);
			}else if(_hand != null){
                _hand.SetActive(false);
			}
		// Only the first star_cnt slots are filled; pos keeps values from earlier calls.
		if(star_cnt == 1){
			pos[0]=new Vector3(-23f, -6f, 0f);
		}else if(star_cnt == 2){
			pos[0]=new Vector3(-23f, -6f, 0f);
			pos[1]=new Vector3(0f, -10f, 0f);
		}else if(star_cnt == 3){
			pos[0]=new Vector3(-23f, -6f, 0f);
			pos[1]=new Vector3(0f, -10f, 0f);
			pos[2]=new Vector3(24f, -6f, 0f);
		}
		Transform tform = this.transform.parent;
		
		for (int i = 0; i < 3; i++) {
            // The parent must have children star0, star1 and star2.
            GameObject star = tform.Find("star" + i).gameObject;
            if (i < star_cnt) {//关数 - 当前主屏关数
				// The stage just cleared during a level-up shows a star effect 12 units lower
				// instead of the static star.
				if (num == UserModel.level - 1 && GameController.isLevelUp) {
					GameObject effect = ResourceManager.inst.InstantiatePrefab("effect/stagestar",star.transform.parent);
					effect.transform.localPosition = new Vector3 (pos[i].x, pos[i].y - 12);
					star.SetActive (false);
				} else {
					star.SetActive (true);
					star.transform.localPosition = pos[i];
				}
				
            } else {
                star.SetActive(false);
            }

        }
    }

	/// <summary>
	/// Hides the mask and the hand, then starts this stage.
	/// </summary>
	public void ShowNextStart(){
		LogicController.instObj.mask.SetActive (false);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND, null);
		MainController.instObj.StartClick (num);
	}

    #region 新手指导
    private void OnCheckShowHand(EventBase e) {
        if (num == UserModel.level && num <= 6) {
            ShowGuideHand(Vector3.one);
        }
    }

    private void OnCloseShowHand(EventBase e) {
        if (_hand != null) {
            _hand.SetActive(false);
        }
    }

    /// <summary>
    /// The arrow is created once and reused. It sits 30 right and 20 below this node. A nonzero
    /// time schedules HideHand.
    /// </summary>
    public void ShowGuideHand(Vector3 handScale, float time = 0) {
        if (_hand == null) {
            _hand = ResourceManager.inst.InstantiatePrefab("gui/arrow", this.gameObject.transform.parent);
        }
        _hand.SetActive(true);
        _hand.transform.parent = this.gameObject.transform.parent;
        _hand.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x+30, this.gameObject.transform.localPosition.y - 20);
        _hand.transform.localScale = handScale;
        _hand.GetComponent<UIPanel>().sortingOrder = 0;
        if (time != 0) {
            Invoke("HideHand", time);
        }
    }
    private void HideHand() {
        if (_hand != null) {
            _hand.SetActive(false);
        }
    }
    #endregion

    void playNowstageMovie(){
        _animator.enabled = true;
		mapLight.SetActive (true);
        _animator.Play("nowstage", 0, 0f);
    }

    /// <summary>
    /// Clicks on locked stages, or with no MainController, are ignored.
    /// </summary>
    void OnClick()
    {
        if (MainController.instObj == null)
        {
            return;
        }
        if (num > UserModel.level)
        {
            return;
        }
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND, null);
        MainController.instObj.StartClick(num);
    }

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Matches the listeners added in Awake.
	/// </summary>
	void OnDestroy(){
        EventDispatcher.Instance().removeEventListener(ModuleEvent.CHECK_SHOW_HAND, OnCheckShowHand);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.CLOSE_SHOW_HAND, OnCloseShowHand);
	}
}
