/*
 * Fills the victory panel after a battle and keeps its friend leaderboard current. SetInfo stores
 * the score, staggers the reveal of the stars and the next button, applies up to three rewards to
 * money, energy or items, and flags a new best score. It then builds the ranking. updateFriendRank
 * rebuilds the ranking rows from the friends' scores plus the player's own stored best, and runs
 * again on each FRIEND_RANK_CHANGE event received between Start and OnDestroy.
 */
using UnityEngine;
using System.Collections ;
using System;
using System.Collections.Generic;

public class BattleWin : MonoBehaviour {
	
	public GameObject[] stars ;
	public GameObject[] rewardsItems ;
	public GameObject txt_score ;
	
	public GameObject btn_next ;
	
	public GameObject bestEffect ;
	public GameObject nameLabel ;
	public GameObject headIcon ;
	public GameObject rankLabel ;
	public GameObject scoreLabel ;
	public GameObject levelIcon;
	public GameObject rankGrid;
	
	/// <summary>
	/// Score from the last SetInfo call; it is compared with the stored best to decide whether to
	/// show the best-score effect.
	/// </summary>
	private int score ;
	
	// Use this for initialization
	void Start () {
		// Registered here and removed in OnDestroy, so a destroyed panel stops receiving rank
		// updates.
		EventDispatcher.Instance().addEventListener(ModuleEvent.FRIEND_RANK_CHANGE, onFriendRankChange);
	}

	void OnDestroy(){
		EventDispatcher.Instance().removeEventListener(ModuleEvent.FRIEND_RANK_CHANGE, onFriendRankChange);
	}

	private void onFriendRankChange(EventBase eb){
		updateFriendRank() ;
	}
	
	/// <summary>
	/// rewardsStr holds entries split by ';', each with three '='-separated fields: an integer item
	/// type, a sprite name and a count. Entries past the third are ignored.
	/// </summary>
	public void SetInfo(int _sceneID, int _score, int _star, string rewardsStr) {
		score = _score ;

		MusicManager.instObj.PlaySound("sound/battleWin", true) ;

		string[] rewardsStrList = rewardsStr.Split(';') ;

		btn_next.SetActive(false) ;
		// Star i appears after i seconds and the next button after _star seconds, so with 3 stars
		// they show at 0, 1 and 2 s and the button at 3 s. The score count-up gets _star + 0.5 as
		// its third argument.
		StartCoroutine(ShowNextButton(1f*_star));
		txt_score.GetComponent<LabelRun>().StartRun(0, score, _star + 0.5f);

		// The loop always runs three times, so stars and rewardsItems need at least three
		// elements; slots with no reward entry are hidden.
		for(int i=0; i<3; i++){
			GameObject starObj = stars[i] ;
			starObj.SetActive(false) ;
			if(i < _star) {
				StartCoroutine(ShowStar(starObj, 1f*i));
			}
			if(i < rewardsStrList.Length) {
				string rewardsBarStr = rewardsStrList[i] ;
				string[] rewardsBarList = rewardsBarStr.Split('=') ;
				// 1:道具类型 2:图片名称 300:数量
				rewardsItems[i].GetComponent<UISprite>().spriteName = rewardsBarList[1] ;
				rewardsItems[i].transform.Find("txt_num").GetComponent<UILabel>().text = rewardsBarList[2] ;

				rewardsItems[i].SetActive(true) ;

				int rewardsType = int.Parse(rewardsBarList[0]) ;

				if(rewardsType == (int)ItemType.UserMoney){
					SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + int.Parse(rewardsBarList[2]), 17);
				} else if (rewardsType == (int)ItemType.UserEnergy){

					// Energy is granted only while below the cap and is clamped to it: energy 28,
					// cap 30 and a reward of 5 give 33, which is stored as 30.
					if((int)UserModel.energy < (int)UserModel.getMaxEnergy()){
						int newE = (int)UserModel.energy + int.Parse(rewardsBarList[2]);
						newE = newE > (int)UserModel.getMaxEnergy()?(int)UserModel.getMaxEnergy():newE;
						
						SqliteManager.Instance.UpdateUserEnergy(newE, 4) ;
					}
				}else{
					// Any type other than money or energy is added as an inventory item for the
					// current scene.
					ItemManager.addItem(rewardsType, int.Parse(rewardsBarList[2]), 2, GameController.SceneID);
				}
			}
			else {
				rewardsItems[i].SetActive(false) ;
			}

		}

		Battle battle = BattleManager.GetBattleByLevel(_sceneID);
		
		// The effect shows when there is no stored record or the new score ties or beats the
		// stored best; nothing here turns it off again.
		if(battle == null || score >= battle.score){
			bestEffect.SetActive(true);
		}

		updateFriendRank() ;
	}

	IEnumerator ShowStar(GameObject star, float time) {
		yield return star ;
		StartCoroutine(
				DelayToInvoke.DelayToInvokeDo(
						() => {
							star.SetActive(true) ;
						}, time)
				) ;
	}
	
	IEnumerator ShowNextButton(float time) {
		yield return true ;
		StartCoroutine(
				DelayToInvoke.DelayToInvokeDo(
						() => {
							btn_next.SetActive(true) ;
						}, time)
				) ;
	}


	void updateFriendRank(){
		
		int count = rankGrid.transform.childCount;
		// DestroyImmediate detaches each child at once, so index 0 always points at the next
		// remaining row.
		for(int i =0;i < count;i++){
			GameObject.DestroyImmediate(rankGrid.transform.GetChild(0).gameObject);
		}
		
		int myRank = 0;
		List<FriendRank> copyRank = new List<FriendRank>();
		List<FriendRank> ranks = FriendRankManager.GetFriendRanksByGameID(MainController.SceneID);
		Battle battle = BattleManager.GetBattleByLevel(MainController.SceneID);

		for(int i = 0 ;i < ranks.Count;i++){
			copyRank.Add(ranks[i]);
		}

		// With a stored record, the player's best score joins the list, and the rank starts at 1
		// until the pass below finds the real position.
		if(battle != null){
			myRank = 1;
			FriendRank myRankInfo = new FriendRank();
			myRankInfo.roleID = UserModel.myId;
			myRankInfo.gameID = MainController.SceneID;
			myRankInfo.scroe = (int)battle.score;
			copyRank.Add(myRankInfo);
		}
		
		copyRank.Sort(onSort);
		
		string nameStr = string.Empty;
		for(int i = 0 ;i < copyRank.Count;i++){
			//save my rank!!!
			if(copyRank[i].roleID == UserModel.myId){
				myRank = i + 1;
			}

			//do presentation!!!
			if(i < 10){
				GameObject rankTmp = ResourceManager.inst.InstantiatePrefab("gui/FriendRank", rankGrid.transform);

				if(copyRank[i].roleID == UserModel.myId){
					// Names longer than four characters are cut to three characters plus "...", so
					// "abcdefg" shows as "abc...".
					if(UserModel.nickName.Length <= 4)
						nameStr = UserModel.nickName;
					else
						nameStr = UserModel.nickName.Substring(0,3) + "...";

					rankTmp.transform.Find("name").GetComponent<UILabel>().text = nameStr;
					rankTmp.transform.Find("headIcon").GetComponent<UISprite>().spriteName = UserModel.head;
				} else{

					Friend frindTmp = FriendManager.GetFriendByID(copyRank[i].roleID);

					if(frindTmp != null){

						string nameTmp= frindTmp.roleName;
						if(nameTmp.Length <= 4)
							nameStr = nameTmp;
						else
							nameStr = nameTmp.Substring(0,3) + "...";

						rankTmp.transform.Find("name").GetComponent<UILabel>().text = nameStr;
						if(FriendManager.GetFriendByID(copyRank[i].roleID).roleResource != string.Empty)
						{
							rankTmp.transform.Find("headIcon").GetComponent<UISprite>().spriteName = FriendManager.GetFriendByID(copyRank[i].roleID).roleResource;
						}
					}

				}

				rankTmp.transform.Find("rank").GetComponent<UILabel>().text = (i + 1).ToString() ;
				rankTmp.transform.Find("score").GetComponent<UILabel>().text = copyRank[i].scroe.ToString() ;
				rankTmp.transform.Find("level").GetComponent<UISprite>().spriteName = i < 3?"no_" + (i+1):string.Empty ;
			}
		}

		rankGrid.GetComponent<UIGrid>().Reposition();
		
		
		if(UserModel.nickName.Length <= 4)
			nameStr = UserModel.nickName;
		else
			nameStr = UserModel.nickName.Substring(0,3) + "...";

		nameLabel.GetComponent<UILabel>().text = nameStr;
		headIcon.GetComponent<UISprite>().spriteName = UserModel.head;
		levelIcon.GetComponent<UISprite>().spriteName = myRank > 0 && myRank <= 3?"no_" + myRank:string.Empty;
		rankLabel.GetComponent<UILabel>().text = myRank == 0?string.Empty:myRank.ToString();

		if(battle != null){
			scoreLabel.GetComponent<UILabel>().text = battle.score.ToString();	
		}else{
			scoreLabel.GetComponent<UILabel>().text = "0";	
		}
	}

	/// <summary>
	/// Returns right minus left, which sorts the highest score first.
	/// </summary>
	int onSort(FriendRank left,FriendRank right){
		return right.scroe - left.scroe;
	}


	// Update is called once per frame
	void Update () {
	
	}
	
	public void RestartGame(){
		ResourceManager.inst.LoadLevel("main");
	}
}
