/*
 * Drives the main world-map screen. Awake binds every button click. Reset rebuilds the current
 * world's map, stage nodes, player head marker, star-award state and side-button layout, and plays
 * any pending resource effects. On the first activation Reset runs from Start; on later
 * activations it runs from OnEnable, and resetCount tells the two cases apart. Listeners added in
 * OnEnable and removed in OnDisable keep mail count, player, battle and world-open changes in
 * sync. A rewarded-ad button is also handled here: its cooldown lives in a static DateTime and is
 * persisted through PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LogicController : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so a later instance's Awake overwrites it.
	/// </summary>
	public static LogicController instObj;
	public GameObject numBar;
	public GameObject starsCount;
	public GameObject starsAward;
	public GameObject bagButton;
	public GameObject friendButton;
	public GameObject shopButton;
	public GameObject mailButton;
	public GameObject mail_num;
	public GameObject configButton;
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject setButton;
	public GameObject aboutButton;
	public GameObject unlockButton;
	public GameObject expectedButton;
	public GameObject adButton;
	public GameObject newButton;
	public GameObject superButton;
	public GameObject fightButton;
	public GameObject leftTip;
	public GameObject rightTip;
	public GameObject leftGrid;
	public GameObject rightGrid;
	public GameObject scrollView;
	public GameObject Texture;
	public GameObject mapPanel;
	/// <summary>
	/// delayUpdatePositon stacks the active entries in array order at y = 440 - n*140; inactive
	/// entries are skipped and keep their old position.
	/// </summary>
	public GameObject[] hideButtons;
	/// <summary>
	/// Stacked the same way as hideButtons, but at y = 580 - n*150.
	/// </summary>
	public GameObject[] packgeButtons;
	public GameObject mask;

	public GameObject nodeMap;
	public GameObject starNum;
	/// <summary>
	/// Cleared to false at the start of every showMap.
	/// </summary>
	public bool hasNowStage;
	/// <summary>
	/// Holds one flag per entry of nowAwards and is rebuilt in initStarAward. True means the
	/// chest's star requirement is met and its level is not in the claimed list. The scan stops at
	/// the first true, so entries after it stay false.
	/// </summary>
	private bool[] isGet;
	private GameObject _map;
	private GameObject _head;
	/// <summary>
	/// A pool of 20 stage-node instances, created lazily in showMap and reused across worlds. The
	/// index is the stage's position inside the current world, which is why level numbers are
	/// mapped with % 20.
	/// </summary>
	private GameObject[] spotNodes;
	//当前关卡地图的所有宝箱奖励
	private List<Starsaward> nowAwards;
	private int resetCount = 0;
	/// <summary>
	/// Scratch accumulator used by getResourceEffect. It is a field because the recursive
	/// localToWorldPosition adds into it.
	/// </summary>
	Vector3 worldPositon;

	/// <summary>
	/// Update shows adButton only while this is true, and then only while IsReady holds.
	/// </summary>
	private bool interactable = false;
	// Seconds between rewards
	private string zoneID = "ad";
	private float rewardCooldown = 10f;
	/// <summary>
	/// Static, so the cooldown is shared by all instances. The default value means it has not yet
	/// been loaded from PlayerPrefs.
	/// </summary>
	private static DateTime _rewardCooldownTime = default(DateTime);

	/// <summary>
	/// Creates the node pool and award list before any other callback can touch them. It then binds
	/// each click handler and the scroll view's stop callback.
	/// </summary>
	void Awake(){
		instObj = this;
		spotNodes = new GameObject[20];
		nowAwards = new List<Starsaward>();

		UIEventListener.Get(starsAward).onClick = OnStarsClick;
		UIEventListener.Get(bagButton).onClick = OnBagClick;
		UIEventListener.Get(friendButton).onClick = onFriendClick;
		UIEventListener.Get(mailButton).onClick = onMailClick;
		UIEventListener.Get(shopButton).onClick = onShopClick;
		UIEventListener.Get(configButton).onClick = onConfigClick;
		UIEventListener.Get(leftButton).onClick = onLeftClick;
		UIEventListener.Get(rightButton).onClick = onRightClick;
		UIEventListener.Get(setButton).onClick = onSetClick;
		UIEventListener.Get(aboutButton).onClick = onAboutClick;
		UIEventListener.Get(unlockButton).onClick = onUnlockClick;
		UIEventListener.Get(expectedButton).onClick = onExpectedClick;
		UIEventListener.Get(adButton).onClick = onAdClick;
		UIEventListener.Get(newButton).onClick = onNewClick;
		UIEventListener.Get(superButton).onClick = onSuperClick;
		UIEventListener.Get(fightButton).onClick = onFightClick;
		scrollView.GetComponent<UIScrollView> ().onStoppedMoving = onStopMove;
	}

	/// <summary>
	/// Runs when the map scroll stops and checks whether it rests at either end of its travel. At
	/// pos &gt;= max with pos &gt; 0, the left tip and animation appear unless this is world 1. At
	/// the other end, the right tip appears only if a later world is open. Example with max 300:
	/// pos 300 takes the left branch, pos -300 the right branch, and pos 120 hides both. If max is
	/// 0 and pos is 0, the right branch is taken.
	/// </summary>
	void onStopMove(){
		float max = scrollView.GetComponent<UIScrollView> ().getMaxMove ();
		float pos = scrollView.transform.localPosition.y;
		if (pos >= max || pos <= -max) {
			if (pos > 0) {
				rightTip.SetActive (false);
				leftTip.SetActive (UserModel.currentWorldMap == 1 ? false : true);
				leftButton.GetComponent<Animator>().enabled = UserModel.currentWorldMap == 1 ? false : true;
				rightButton.GetComponent<Animator>().enabled = false;
				// Disabling the Animator leaves the transform at its last animated values, so
				// scale and rotation are put back by hand.
				rightButton.transform.localScale = Vector3.one;
				rightButton.transform.localRotation = Quaternion.Euler(0,0,0);
			} else {
				leftTip.SetActive (false);
				rightTip.SetActive (UserModel.currentWorldMap < UserModel.OpenWorldID ? true : false);
				rightButton.GetComponent<Animator>().enabled = UserModel.currentWorldMap < UserModel.OpenWorldID ? true : false;
				leftButton.GetComponent<Animator>().enabled = false;
				leftButton.transform.localScale = Vector3.one;
				leftButton.transform.localRotation = Quaternion.Euler(0,0,0);
			}
		} else {
			leftTip.SetActive (false);
			rightTip.SetActive (false);
			leftButton.GetComponent<Animator>().enabled = false;
			rightButton.GetComponent<Animator>().enabled = false;
			leftButton.transform.localScale = Vector3.one;
			rightButton.transform.localScale = Vector3.one;
			leftButton.transform.localRotation = Quaternion.Euler(0,0,0);
			rightButton.transform.localRotation = Quaternion.Euler(0,0,0);
		}
	}

	/// <summary>
	/// Hides the mail button until MAIL_COUNT_CHANGED reports mail. updateMap must run before
	/// getResourceEffect, because the effect reads stage positions from spotNodes, which showMap
	/// fills.
	/// </summary>
	void Reset(){
		mailButton.SetActive (false);
		MailModel.init ();
		MailModel.getMailList (true);
		StartCoroutine(setScale());
		updateMap ();
		initUnlock ();
		initButtonPositon ();
		getResourceEffect ();
	}

	// Use this for initialization
	void Start () {
		// OnEnable skipped Reset on this first activation because resetCount was still 0.
		// Incrementing it here lets later re-enables refresh the screen.
		Reset();
		resetCount++;
		adButton.SetActive(false);
		// Loads the persisted cooldown once, so that IsReady has a real time to compare against.
		_rewardCooldownTime = GetRewardCooldownTime();
		StartCoroutine(setScale());
	}

	//wait to get UI width
	public IEnumerator setScale (){
		yield return new WaitForEndOfFrame ();
		float scale = Texture.GetComponent<UITexture> ().width / 720f;
		scrollView.transform.Find("map").transform.localScale = new Vector3 (scale, scale, 1);
	}

	private void OnEnable()
	{
		// Unity calls OnEnable before Start on the first activation, so this branch only refreshes
		// on later re-enables.
		if (resetCount !=0 )
		{
			Reset();
		}
		EventDispatcher.Instance().addEventListener(ModuleEvent.ON_WORLD_OPEN, OnWorldOpen);
		EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_COUNT_CHANGED, OnMailCountChange);
		EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, OnPlayerChange);
		EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_CHANGE, OnBattleChange);
		EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);
	}

	private void OnDisable()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.ON_WORLD_OPEN, OnWorldOpen);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_COUNT_CHANGED, OnMailCountChange);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, OnPlayerChange);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_CHANGE, OnBattleChange);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);
	}

	public void initButtonPositon() {
		updatePositon ();
	}

	void updatePositon(){
		delayUpdatePositon();
	}

	/// <summary>
	/// newButton is hidden once get_new_gift is 1. superButton needs level above 7 and no permanent
	/// "supergift" purchase. fightButton needs level 26 or more. At exactly level 26, with no
	/// battle record for the current scene, the fight button's highlight is shown and the boss
	/// guide flag is raised.
	/// </summary>
	void delayUpdatePositon(){
		newButton.SetActive (UserModel.get_new_gift == 1 ? false : true);
		superButton.SetActive (!UserModel.isForeverRmbPay("supergift") && UserModel.level>7 ? true : false);
		fightButton.SetActive ( UserModel.level>=26);

		Battle battle = BattleManager.GetBattleByLevel(GameController.SceneID);
		if ((int)UserModel.level == 26 && battle == null) {
			GameObject bg = fightButton.transform.Find ("bg").gameObject;
			bg.SetActive (true);
			Assets.Scripts.com.tortaren.app.guide.GuideController.IsShowBossGuide = true;
		}
		
		int cnt = 1;
		for (int i = 0; i < hideButtons.Length; i++) {
			if (hideButtons [i].activeSelf) {
				float x = hideButtons [i].transform.localPosition.x;
				// Example: three active buttons get y values of 300, 160 and 20.
				hideButtons [i].transform.localPosition = new Vector3 (x, 440-cnt*140);
				cnt++;
			}
		}
		cnt = 1;
		for (int i = 0; i < packgeButtons.Length; i++) {
			if (packgeButtons [i].activeSelf) {
				float x = packgeButtons [i].transform.localPosition.x;
				// Example: three active buttons get y values of 430, 280 and 130.
				packgeButtons [i].transform.localPosition = new Vector3 (x, 580-cnt*150);
				cnt++;
			}
		}
	}

	/// <summary>
	/// Adds the x and y local offsets of every ancestor up to and including the root into
	/// worldPositon, recursing until obj is the root transform. Scale and rotation are ignored, so
	/// the result is only a sum of offsets. The caller seeds worldPositon with the node's own local
	/// position.
	/// </summary>
	void localToWorldPosition(GameObject obj){
		if (obj.transform != transform.root) {
			worldPositon.x+=obj.transform.parent.localPosition.x;
			worldPositon.y+=obj.transform.parent.localPosition.y;
			localToWorldPosition(obj.transform.parent.gameObject);
		}
	}

	void getResourceEffect(){
		// Nothing plays on scene 0, on the boss challenge, or when the finished scene belongs to a
		// different world than the one shown.
		if (GameController.SceneID == 0 || GameController.SceneID == GameController.bossChallengeID) {
			return;
		}
		//观察下 如果是下一关卡不执行奖励动画
		if (WorldMapDataManager.GetWorldMapByLevel (GameController.SceneID) != (int)UserModel.currentWorldMap) {
			return;
		}
		// Turns the scene id into a pool index within the current world. Example: first level 21
		// and scene 25 give index 4.
		int levelId = GameController.SceneID - WorldMapDataManager.GetData ((int)UserModel.currentWorldMap).frist;

		worldPositon = spotNodes [levelId].transform.localPosition;
		localToWorldPosition (spotNodes [levelId]);
		worldPositon.x += 10;
		
		// Each positive pending count spawns an effect: type 3 for energyCount, 1 for rmbCount and
		// 2 for moneyCount. The counter is then zeroed so the effect plays only once.
		if (SqliteManager.Instance.energyCount > 0) {
			ResourceManager.inst.InstantiatePrefab ("effect/getresource", transform.root);
			GetResourceEffect.instObj.getResource (3, (int)SqliteManager.Instance.energyCount, worldPositon);
			SqliteManager.Instance.energyCount = 0;
		}
		if (SqliteManager.Instance.rmbCount > 0) {
			ResourceManager.inst.InstantiatePrefab ("effect/getresource", transform.root);
			GetResourceEffect.instObj.getResource (1, (int)SqliteManager.Instance.rmbCount, worldPositon);
			SqliteManager.Instance.rmbCount = 0;
		}
		
		if (SqliteManager.Instance.moneyCount > 0) {
			ResourceManager.inst.InstantiatePrefab ("effect/getresource", transform.root);
			GetResourceEffect.instObj.getResource (2, (int)SqliteManager.Instance.moneyCount, worldPositon);
			SqliteManager.Instance.moneyCount = 0;
		}
	}

	//更新地图，主角数据
	void updateMap(){
		// The head is placed before showMap rebuilds the map and the stage nodes.
		initHead ();
		showMap ();
	}

	/// <summary>
	/// A player change can alter the head icon, the level and which buttons qualify to be shown.
	/// </summary>
	private void OnPlayerChange(EventBase eb){
		initHead ();
		initButtonPositon ();
	}

	private void OnBattleChange(EventBase eb){
		initUnlock ();
	}
	/// <summary>
	/// At the maximum stage only the "expected" button is shown. Otherwise the code looks at the
	/// last stage of the world given by OpenWorldID. The unlock button appears only if that stage
	/// has a battle record with at least one star. It animates once total stars reach the world's
	/// unlockstar; for example, with 40 needed and 38 earned it is shown but still.
	/// </summary>
	private void initUnlock(){
		if ((int)UserModel.level >= UserModel.MAX_STAGE_NUM) {
			unlockButton.SetActive(false);
			expectedButton.SetActive(true);
		}else{
			WorldMapData nextMap = WorldMapDataManager.GetData((int)UserModel.OpenWorldID);
			Battle battle = BattleManager.GetBattleByLevel(nextMap.last);
			if(battle != null && battle.star >0){

				unlockButton.SetActive(true);
				expectedButton.SetActive(false);
				// 解锁需要的星星数量
				int need_to_open = nextMap.unlockstar;
				int all_star = BattleManager.GetAllSatr();
				unlockButton.transform.Find("Sprite").GetComponent<Animator>().enabled =(all_star>= need_to_open);
			}else{
				unlockButton.SetActive(false);
				expectedButton.SetActive(false);
			}
		}
	}

	//初始化单个地图的宝箱文件
	public void initStarAward(){
		nowAwards = StarsawardManager.getawarddata ((int)UserModel.currentWorldMap);

		List<int> claimedLevels = new List<int>();
		JSONNode jnode = JSONNode.Parse (UserModel.starAward);
		if (jnode != null) {
			claimedLevels=jsonToList(jnode[UserModel.currentWorldMap.ToString()].ToString());
		}
		bool ifStarAward = false;

		isGet = new bool[nowAwards.Count];
		for (int i = 0; i < nowAwards.Count; i++) {
			if(nowAwards[i].stars<=WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap)){
				isGet[i]=true;
				for (int k = 0; k < claimedLevels.Count; k++) {
					if (nowAwards[i].level==claimedLevels[k]) {
						isGet[i]=false;
						break;
					}
				}
			}

			if(isGet[i]){
				ifStarAward=true;
				break;
			}
		}

		if (ifStarAward) {
			starNum.GetComponent<Animator>().enabled =true;
			starNum.GetComponent<Animator>().Play("tipstaraward");
			starsAward.transform.Find("award").gameObject.SetActive(true);
		} else {
			starNum.GetComponent<Animator>().enabled =false;
			starNum.GetComponent<UISprite> ().transform.localScale = Vector3.one;
			starNum.GetComponent<UISprite> ().transform.localRotation = Quaternion.Euler (0, 0, 0);
			starsAward.transform.Find("award").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Strips the brackets, splits on commas, and keeps only the pieces int.TryParse accepts, which
	/// allows surrounding spaces. For example, "[3, 7]" gives 3 and 7, "[]" gives an empty list,
	/// and quoted values are dropped.
	/// </summary>
	List<int> jsonToList(string str){
		List<int> templist = new List<int>();
		string[] result = str.Replace("[",string.Empty).Replace("]",string.Empty).Split(',');
		for (int i = 0; i < result.Length; i++) {
			int num;
			if(int.TryParse(result[i],out num)){
				templist.Add(num);
			}
		}
		return templist;
	}

	//显示地图关卡
	private void showMap(){
		hasNowStage = false;
		DestroyObject (_map);
		_map = ResourceManager.inst.InstantiatePrefab ("gui/" + WorldMapDataManager.GetData ((int)UserModel.currentWorldMap).map, nodeMap.transform);
		_map.transform.localPosition = Vector3.zero;


		leftButton.SetActive(UserModel.currentWorldMap == 1 ? false : true);
		rightButton.SetActive(UserModel.currentWorldMap<UserModel.OpenWorldID ? true : false);
		List<Vector3> points = MapPointDataManager.GetPointsByMap ((int)UserModel.currentWorldMap);

		for (int i = 0; i < spotNodes.Length; i++) {
			if(i<points.Count){
				if(spotNodes [i] == null){
					GameObject btn = ResourceManager.inst.InstantiatePrefab("gui/main_mapnode", nodeMap.transform);
					btn.transform.Find ("btn_start").GetComponent<UIDragScrollView>().scrollView = mapPanel.GetComponent<UIScrollView>();
					spotNodes[i] = btn;
				}
				spotNodes[i].SetActive(true);
				spotNodes[i].transform.localPosition = points[i];
				spotNodes[i].transform.Find ("btn_start").GetComponent<SelectMap>().UpdateData(i);

			}else{
				if(spotNodes [i] != null){
					spotNodes [i].SetActive(false);
				}
			}
		}

		Vector3 destination = Vector3.zero;
		Vector3 mapPoint = mapPanel.transform.localPosition;
		Vector3 point = MapPointDataManager.GetCurrentPoint ();
		float MoveValue = scrollView.GetComponent<UIScrollView> ().getMaxMove ();
		// Keeps the target one unit inside the scroll range. Example with max 500: a point at y
		// 620 becomes 499, and the move is -499 minus the panel's current y.
		if (point.y >MoveValue) {
			point.y = MoveValue-1;
		}
		if (point.y < -MoveValue) {
			point.y = -MoveValue+1;
		}
		destination.y = -point.y - mapPoint.y;
		mapPanel.GetComponent<UIScrollView> ().MoveRelative (destination);
		initStarAward ();
		updateStarsNum ();
	}

	/// <summary>
	/// Maximum stars are 3 per stage, where stages = last - frist + 1. The bar slides from -97 when
	/// empty to 0 when full. Example: 20 stages and 30 stars give a ratio of 0.5, so barX is
	/// (int)-48.5 = -48 and the label reads "30/60".
	/// </summary>
	private void updateStarsNum(){
		WorldMapData worldmap = WorldMapDataManager.GetData ((int)UserModel.currentWorldMap);
		double starRatio = Convert.ToDouble (WorldMapDataManager.GetStarByWorldMap ((int)UserModel.currentWorldMap)) /Convert.ToDouble ((worldmap.last - worldmap.frist + 1) * 3);

		int barX = (int)((starRatio-1)*97);
		if (barX < -97) {
			barX = -97;
		}else if (barX > 0) {
			barX = 0;
		}
		numBar.transform.localPosition = new Vector3 (barX,0,0);
		starsCount.GetComponent<UILabel> ().text = WorldMapDataManager.GetStarByWorldMap ((int)UserModel.currentWorldMap) + "/" + (worldmap.last - worldmap.frist + 1) * 3;
	}

	/// <summary>
	/// level is lowered by 1 when the world after OpenWorldID can be unlocked. The head is hidden
	/// if level is past the last stage of the shown world. Otherwise it is created lazily,
	/// reparented under nodeMap and placed 50 units above its stage point. Example: level 25 uses
	/// slot 4; right after a level-up it starts at slot 3, and PlayHeadMove moves it on 1.5 seconds
	/// later while the mask blocks input.
	/// </summary>
	private void initHead(){
		int level = UserModel.level;
		bool ifAdd=WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID+1);
		if(ifAdd){
			level-=1;
		}
		WorldMapData world = WorldMapDataManager.GetData ((int)UserModel.currentWorldMap);
		if (level > world.last) {
			if (_head != null) {
				_head.SetActive (false);
			}
		} else {
			if (_head == null) {
				_head = ResourceManager.inst.InstantiatePrefab ("gui/MyHead", transform);
			} else {
				_head.SetActive (true);
			}
			_head.transform.Find ("movie").Find("headIcon").GetComponent<UISprite>().spriteName = UserModel.head;
			List<Vector3> points = MapPointDataManager.GetPointsByMap ((int)UserModel.currentWorldMap);
			int defaultpoint;
			if(GameController.isLevelUp && !ifAdd){
				defaultpoint = (level - 1-1) % 20;
				mask.SetActive(true);
				Invoke("PlayHeadMove",1.5f);
			}else{
				defaultpoint = (level - 1) % 20;
			}
			
			_head.transform.parent = nodeMap.transform;
			Vector3 destination = new Vector3 (points [defaultpoint].x, points [defaultpoint].y + 50, points [defaultpoint].z);
			_head.transform.localPosition = destination;
			_head.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Maps a level to its pool slot, so level 43 uses slot 2, and shows the guide hand on that
	/// node.
	/// </summary>
	public void ShowHand(int level){
		spotNodes[(level - 1) % 20].transform.Find ("btn_start").GetComponent<SelectMap>().ShowGuideHand(Vector3.zero,2);
	}

	/// <summary>
	/// Invoked 1.5 seconds after initHead. It plays the move animation, lifts the mask, and returns
	/// without moving if the next world can be unlocked. Otherwise it tweens the head over 1 second
	/// to the current level's point. Because &amp;&amp; binds tighter than ||, the early return
	/// covers level 8 while connected, or level 26. In every other case input is masked again and
	/// the next stage starts after 1 second.
	/// </summary>
	private void PlayHeadMove(){
		StartCoroutine ("PlayHeadMovie");
		mask.SetActive (false);
		int level = UserModel.level;
		bool ifAdd=WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID+1);
		if(ifAdd){
			level-=1;
			return;
		}
		int defaultpoint = (level - 1) % 20;
		List<Vector3> points = MapPointDataManager.GetPointsByMap ((int)UserModel.currentWorldMap);
		Vector3 destination = new Vector3 (points [defaultpoint].x, points [defaultpoint].y+50, points [defaultpoint].z);
		TweenPosition.Begin(_head, 1, destination);

		//战斗前奏引导打开
		if ((int)UserModel.level == 8 && ClientSocket.inst.Connected || (int)UserModel.level == 26) {
			return;
		}
		mask.SetActive (true);
		Invoke ("ShowNextStart", 1f);
	}

	/// <summary>
	/// Started by name from PlayHeadMove; it triggers the animation and then yields once.
	/// </summary>
	IEnumerator PlayHeadMovie() {
		_head.transform.Find ("movie").GetComponent<Animator>().Play("movestage");
		yield return true;
	}

	/// <summary>
	/// Clears the mask, closes the guide hand, then starts the current level through
	/// MainController.
	/// </summary>
	public void ShowNextStart(){
		mask.SetActive (false);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND, null);
		MainController.instObj.StartClick ((int)UserModel.level);
	}

	private void OnMailCountChange(EventBase e)
	{
		// The event value must be a boxed int, or this unboxing cast throws.
		int cnt = (int)e.eventValue;
		Console.print ("main get mail list cnt:"+cnt);
		mail_num.transform.Find("txt").gameObject.GetComponent<UILabel>().text=cnt+"";
		if (cnt == 0) {
			mailButton.SetActive(false);
		} else {
			mailButton.SetActive(true);
			mail_num.transform.Find("txt").gameObject.GetComponent<UILabel>().text=cnt+"";
		}
		// Mail visibility may have changed, so the side buttons are restacked.
		initButtonPositon ();
	}

	private void OnDestroy()
	{
	}
		
	/// <summary>
	/// Opens nothing itself. It dispatches OPEN_PANEL with the path, cache flag and parameter for
	/// whichever listener handles that event.
	/// </summary>
	private void showPanel(string path,bool isCache=false,object param=null)
	{
		OpenPanelEvent evt = new OpenPanelEvent();
		evt.eventName = ModuleEvent.OPEN_PANEL;
		evt.path =path;
		evt.isChche= isCache;
		evt.param = param;
		
		EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(evt);
	}

	private void OnConnectError(EventBase evt){
	}
	private void OnStarsClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		// The chest panel is instantiated under the parent directly instead of going through
		// showPanel.
		ResourceManager.inst.InstantiatePrefab ("gui/starsaward", transform.parent);
	}
		
	private void OnBagClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("Bag");
	}

	public void onFightClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		GameObject bg = fightButton.transform.Find ("bg").gameObject;
		// Hides the highlight that delayUpdatePositon shows at level 26.
		bg.SetActive (false);
		showPanel ("challenge");
	}

	private void onFriendClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("Friend",false,-1);
	}
			
	private void onMailClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("Mail");
	}
	
	private void onShopClick(GameObject button)
	{
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("Shop",false,-1);
	}
	
	private void onConfigClick(GameObject button)
	{
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("mainmap",true);
	}
	
	/// <summary>
	/// Steps back one world, never below 1, and rebuilds. The tips and animators are reset here
	/// because onStopMove only refreshes them when a scroll stops.
	/// </summary>
	private void onLeftClick(GameObject button)
	{
		UserModel.currentWorldMap -= 1;
		if (UserModel.currentWorldMap < 1) {
			UserModel.currentWorldMap = 1;
		}
		updateMap ();
		leftTip.SetActive(false);
		rightTip.SetActive(false);
		leftButton.GetComponent<Animator>().enabled = false;
		rightButton.GetComponent<Animator>().enabled = false;
		leftButton.transform.localScale = Vector3.one;
		rightButton.transform.localScale = Vector3.one;
		leftButton.transform.localRotation = Quaternion.Euler(0,0,0);
		rightButton.transform.localRotation = Quaternion.Euler(0,0,0);
	}
	
	/// <summary>
	/// Steps forward one world, never past OpenWorldID, and rebuilds. The tips and animators are
	/// reset for the same reason as in onLeftClick.
	/// </summary>
	private void onRightClick(GameObject button)
	{
		UserModel.currentWorldMap += 1;
		int lastworld_id = UserModel.OpenWorldID;
		if (UserModel.currentWorldMap > lastworld_id) {
			UserModel.currentWorldMap = lastworld_id;
		}
		updateMap ();
		leftTip.SetActive(false);
		rightTip.SetActive(false);
		leftButton.GetComponent<Animator>().enabled = false;
		rightButton.GetComponent<Animator>().enabled = false;
		leftButton.transform.localScale = Vector3.one;
		rightButton.transform.localScale = Vector3.one;
		leftButton.transform.localRotation = Quaternion.Euler(0,0,0);
		rightButton.transform.localRotation = Quaternion.Euler(0,0,0);
	}

	private void onSetClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("main_set");
	}

	private void onAboutClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("about");
	}

	private void onUnlockClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		UIRoot uiroot = FindObjectOfType<UIRoot> ();
		// The unlock popup goes under the UIRoot found in the scene rather than under this object.
		ResourceManager.inst.InstantiatePrefab ("gui/mapunlock", uiroot.transform);
	}

	/// <summary>
	/// Jumps to the newly opened world and refreshes the unlock buttons for the next one.
	/// </summary>
	private void OnWorldOpen(EventBase eb){
		UserModel.currentWorldMap = UserModel.OpenWorldID;
		updateMap ();
		initUnlock ();
	}

	private void onExpectedClick(GameObject button){
		MusicManager.instObj.PlaySound ("sound/button", true);
		showPanel ("jingqingqidai");
	}

	private void onAdClick(GameObject button){
		MusicManager.instObj.PlaySound("sound/button", true);
		// The reward runs only when UnityAdsHelper invokes this callback.
		UnityAdsHelper.ShowAd(zoneID, () => RewardUserAndUpdate());
	}

	private void onNewClick(GameObject button){
		MusicManager.instObj.PlaySound("sound/button", true);
		showPanel("newpackage");
	}

	private void onSuperClick(GameObject button){
		MusicManager.instObj.PlaySound("sound/button", true);
		showPanel("valuepackage");
	}

	void Update() {
		if (interactable == true) {
			// Polled every frame, so the button appears as soon as both the cooldown and the ad
			// are ready.
			adButton.SetActive(IsReady());
		}
	}

	/// <summary>
	/// Ready only once the current time is strictly past the cooldown and the helper reports the
	/// zone ready.
	/// </summary>
	private bool IsReady() {
		if (DateTime.Compare(DateTime.Now, _rewardCooldownTime) > 0) {
			return UnityAdsHelper.IsReady(zoneID);
		}
		return false;
	}

	private void RewardUserAndUpdate() {
		Console.print("Granting the user a reward...");
		// Passes the new total, rmb + 1000, along with the code 22 and the zone id.
		SqliteManager.Instance.UpdateUserRmb ((UserModel.rmb + 1000), 22, zoneID);
		// Moves the cooldown 10 seconds ahead and persists it, so IsReady stays false until then.
		SetRewardCooldownTime(DateTime.Now.AddSeconds(rewardCooldown)); // Set a custom cooldown
		Console.print(string.Format("User was rewarded. Next rewarded ad is available in {0} seconds.", rewardCooldown));
	}

/// <summary>
/// Updates the static value and stores it as ToString text in the current culture's format, which
/// GetRewardCooldownTime later parses.
/// </summary>
public static void SetRewardCooldownTime(DateTime dateTime) {
		_rewardCooldownTime = dateTime;
		PlayerPrefs.SetString("RewardCooldownTime", dateTime.ToString());
	}

	public static DateTime GetRewardCooldownTime() {
		// The default DateTime marks the cooldown as not loaded yet. The stored string is parsed
		// with the current culture's format, and when nothing is stored the cooldown time is set
		// to the current local time, as IsReady compares it with DateTime.Now.
		if (default(DateTime).Equals(_rewardCooldownTime)) {
			if (PlayerPrefs.HasKey("RewardCooldownTime"))
				_rewardCooldownTime = DateTime.Parse(PlayerPrefs.GetString("RewardCooldownTime"));
			else
				_rewardCooldownTime = DateTime.Now;
		}
		return _rewardCooldownTime;
	}
}
