/*
 * A paged help panel with three tabs of animated explanation cards: items, play rules and bosses.
 * Start freezes the game and OnDestroy unfreezes it; a BATTLE_RESTART event also closes the panel.
 * updateExplain clears the current cards and creates the ones for selectType and currentPage.
 * addExplain builds or resets one card and wires its click to start or stop that card's animation,
 * with selectIndex keeping at most one card playing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BossItemExplain : MonoBehaviour {
	
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject pageLabel;
	public GameObject explainPanel;

	private int currentPage = 1;
	private int itemCount;
	/// <summary>
	/// Slot of the card that is currently playing, or -1 when none is; updateExplain resets it.
	/// </summary>
	private int selectIndex = -1;
	/// <summary>
	/// 0 is items, 1 is play rules and 2 is bosses; this value picks the card list, the cards per
	/// page, the layout offsets and the clip names.
	/// </summary>
	private int selectType;
	private GameObject[] explains;
	private List<String> explainText;
	/// <summary>
	/// Each string is a prefab name under gui/explain, and its position in the list gives the
	/// number used for the card's animation clip.
	/// </summary>
	private static List<String> bossExplainText;
	private static List<String> playExplainText;
	private static List<String> itemExplainText;

	static BossItemExplain(){
		bossExplainText = new List<string>();
		bossExplainText.Add("bossexplain1");
		bossExplainText.Add("bossexplain2");
		bossExplainText.Add("bossexplain3");
		bossExplainText.Add("bossexplain4");

		playExplainText = new List<string>();
		playExplainText.Add("putongxiaochu01");
		playExplainText.Add("putongxiaochu02");

		playExplainText.Add("straight01");
		playExplainText.Add("straight02");
		playExplainText.Add("straight03");
		playExplainText.Add("straight04");
		playExplainText.Add("straight05");
		playExplainText.Add("straight06");
		playExplainText.Add("straight08");
		playExplainText.Add("straight07");
		playExplainText.Add("straight09");
		playExplainText.Add("straight10");

		playExplainText.Add("effectgroup01");
		playExplainText.Add("effectgroup02");
		playExplainText.Add("effectgroup03");
		playExplainText.Add("effectgroup04");
		playExplainText.Add("effectgroup05");
		playExplainText.Add("effectgroup06");
		
		itemExplainText = new List<string>();
		itemExplainText.Add("itemcaidao");
		itemExplainText.Add("itemjingsemofaping");
		itemExplainText.Add("itemlansemofaping");
		itemExplainText.Add("itemshuaxing");
		itemExplainText.Add("itemqingzhijiaohuan");
	}

	// Use this for initialization
	void Start () {
		// The game is frozen here and unfrozen in OnDestroy, so any way of closing the panel
		// resumes play.
		GameController.instObj.Freeze();
		//判断是否出现boss游戏难度大纲
		if (MainController.goalType == GOALTYPE.G_TYPE_BOSS) {
						selectType = 2;
				}
		updateExplain();
		UIEventListener.Get(leftButton).onClick = delegate(GameObject obj) {
			currentPage -- ;
			updateExplain();
		};
		
		UIEventListener.Get(rightButton).onClick = delegate(GameObject obj) {
			currentPage ++ ;
			updateExplain();
		};
		EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_RESTART, OnClosePanel);	
	}

	void OnDestroy(){
		GameController.instObj.UnFreeze();
		EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_RESTART, OnClosePanel);
	}

	public void OnClosePanel(EventBase eb){
		GameObject.DestroyObject(gameObject);
	}
	
	void updateExplain(){
		selectIndex = -1;
		if(explains != null){
			for(int i = 0 ;i < explains.Length;i ++){
				if(explains[i] != null){
					GameObject.DestroyImmediate(explains[i]);
				}
			}
		}
		
		if(selectType == 0){
			itemCount = 4;
			explainText = itemExplainText;
		}else if(selectType == 1){
			itemCount = 2;
			explainText = playExplainText;
		}else if(selectType == 2){
			itemCount =  3;
			explainText = bossExplainText;
		}


		// Pages are numbered from 1, and the last page may be partial: items at four per page with
		// five entries show only entry 4 on page 2, leaving the other slots null.
		int start = (currentPage-1) * itemCount;
		explains = new GameObject[itemCount];
		for(int i = start;i < start + itemCount && i < explainText.Count;i++){
			addExplain(i - start);
		}
		
		// Ceiling division: play rules have 18 entries at two per page, so (18 - 1) / 2 + 1 = 9
		// pages.
		int totalPage = (explainText.Count - 1)/itemCount+1;
		leftButton.SetActive(currentPage > 1);
		rightButton.SetActive(currentPage < totalPage);
		pageLabel.GetComponent<UILabel>().text = currentPage + string.Empty;
	}
	
	void addExplain(int index){
		// The old card is destroyed first, so the same call can both create a slot and reset it.
		if(explains[index] != null){
			GameObject.DestroyImmediate(explains[index]);
			explains[index] = null;
		}
		
		int textIndex = (currentPage-1)*itemCount + index;
		GameObject explain = ResourceManager.inst.InstantiatePrefab("gui/explain/" + explainText[textIndex], explainPanel.transform);
		explains[index] = explain;


		if(selectType == 0){
			// Cards stack downward. Items step 232 units from y = 415, so slot 3 sits at -281.
			explain.transform.localPosition = new Vector3(0,415-232*index,0);
		}else if(selectType == 1){
		
			// Play-rule spacing depends on the overall entry index, taken in pairs. Entry 5 is
			// slot 1 on page 3 and lands at 15 - 455 = -440.
			if(textIndex < 2)
				explain.transform.localPosition = new Vector3(0,15-430*index,0);
			else if(textIndex < 4)
				explain.transform.localPosition = new Vector3(0,-10-410*index,0);
			else if(textIndex < 6)
				explain.transform.localPosition = new Vector3(0,15-455*index,0);
			else if(textIndex < 8)
				explain.transform.localPosition = new Vector3(0,-10-410*index,0);
			else if(textIndex < 10)
				explain.transform.localPosition = new Vector3(0,-50-450*index,0);
			else if(textIndex < 12)
				explain.transform.localPosition = new Vector3(0,40-470*index,0);
			else
				explain.transform.localPosition = new Vector3(0,0-465*index,0);
		}else if(selectType == 2){
			explain.transform.localPosition = new Vector3(0,390-310*index,0);
		}

		// New cards start still: the Animator and every sprite animation stay off until the card
		// is clicked.
		explain.transform.FindChild("Panel").GetComponent<Animator>().enabled = false ;

		enableAnimation(index, false);
		
		UIEventListener.Get(explain.transform.FindChild("Panel").gameObject).onClick = delegate(GameObject button){
			// Clicking a different card first rebuilds the previously selected one, which returns
			// it to idle.
			if(selectIndex != -1 && selectIndex != index){
				addExplain(selectIndex);
			}
			selectIndex = index;
			
			enableAnimation(index, true);
			
			Transform figure = explains[index].transform.FindChild("Panel");
			
			// A second click on the playing card rebuilds it, which stops its animation.
			if(figure.GetComponent<Animator>().enabled){
				addExplain(index);
			}else{
				figure.GetComponent<Animator>().enabled = true;
				if(selectType == 0){
					figure.GetComponent<Animator>().Play("itemtip0" + ((currentPage - 1)*itemCount + index + 1));
				}else if(selectType == 1){
					// Clip numbers are the overall entry index counted from 1, zero-padded below
					// 10: entry 3 plays playtip03 and entry 12 plays playtip12.
					int clipNumber = (currentPage-1)*itemCount + index + 1;
					
					string updateClipName = clipNumber < 10?"playtip0":"playtip";
					
					figure.GetComponent<Animator>().Play(updateClipName + clipNumber);	
				}else if(selectType == 2){
					figure.GetComponent<Animator>().Play("bosstip" + ((currentPage - 1)* itemCount + index + 1));	
				}
			}
			
		};
	}
	
	void enableAnimation(int index, bool enable){
		// Empty slots on a partial last page are skipped.
		if(explains[index] == null)
			return ;
		
		int total = explains[index].transform.FindChild("Panel").childCount;
		for(int i = 0 ;i < total;i ++){
			Transform child = explains[index].transform.FindChild("Panel").GetChild(i);
			UISpriteAnimation uiSP = child.GetComponent<UISpriteAnimation>();
			if(uiSP != null){
				uiSP.enabled = enable;
			}
		}
	}

	public void OnCloseClick(){
		MusicManager.instObj.PlaySound("sound/button", true);
		GameObject.DestroyObject(gameObject);
	}

	public void OnItemExplain(){
		// Switching tabs returns to page 1; clicking the current tab does nothing.
		if(selectType != 0){
			selectType = 0;
			currentPage = 1;
			updateExplain();
		}
	}

	public void OnBossExplain(){
		if(selectType != 2){
			selectType = 2;
			currentPage = 1;
			updateExplain();
		}
	}

	public void OnPlayExplain(){

		if(selectType != 1){
			selectType = 1;
			currentPage = 1;
			updateExplain();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
