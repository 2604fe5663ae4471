/*
 * Builds the star-award panel for the current world map and keeps its buttons in step with claimed
 * awards. Start calls initaward, which clears the grid and creates one entry per award. It wires
 * each claim button, lays out one page dot per award, then calls updateButton. updateButton sets
 * each button from the map's star count and the claimed levels stored as JSON in
 * UserModel.starAward, and it runs again on every PLAYER_CHANGE event. A claim grants the item,
 * appends the award level to that JSON, saves it and inserts a StarLog. With too few stars the
 * button instead closes the panel and scrolls the map. Scroll callbacks move the highlighted dot
 * to the first visible entry.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

public class StarsAwardController : MonoBehaviour {

	public GameObject pagePanel;
	public int currPage = 1;
	public GameObject pageGrid;
	public GameObject scrollView;
	public GameObject awardPrefab;
	public GameObject pagepoint;
	private UISprite currPageIcon;
	
	private List<UISprite> pageIcons;
	
	//星星动画
	public GameObject starAni;

	private List<Starsaward> nowAwards;
	
	private List<GameObject> awardPrefabs;
	
	void Start ()
	{
		nowAwards = new List<Starsaward>();
		awardPrefabs = new List<GameObject>();
		// Both callbacks use moveScrollVew, so the dot follows momentum and settles when movement
		// stops.
		pagePanel.GetComponent<UIScrollView> ().onMomentumMove = moveScrollVew;
		pagePanel.GetComponent<UIScrollView> ().onStoppedMoving = moveScrollVew;
		pageIcons = new List<UISprite> ();
		updateaward ();
		EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, onAwardChange);
	}
	
	void OnDestroy()
	{
		// Pairs with the registration in Start, so events stop reaching this panel once it is
		// destroyed.
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, onAwardChange);
	}
	
	void onAwardChange(EventBase eb)
	{
		updateButton();
	}
	
	private void updateButton()
	{
		List<int> awardIDs = new List<int>();
		// If parsing yields null, the claimed list stays empty and every reachable award shows as
		// claimable.
		JSONNode node = JSONNode.Parse(UserModel.starAward);
		if(node != null)
		{
			// The map's array is turned back into text and read by jsonToList, e.g. "[3,5]" gives
			// levels 3 and 5.
			awardIDs = jsonToList( node[UserModel.currentWorldMap.ToString()].ToString());
		}
		for(int i=0;i<nowAwards.Count;i++)
		{
			// An award needing more stars than the map has keeps an enabled button. Clicking it
			// falls to the click handler's else branch, which leaves the panel and scrolls the
			// map.
			if(nowAwards[i].stars > WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap))
			{
				awardPrefabs[i].transform.Find("b2").GetComponent<UIButton>().isEnabled = true;
				awardPrefabs[i].transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big2";
				awardPrefabs[i].transform.Find("b2").transform.Find("Label").GetComponent<UILabel>().effectColor = new Color(122f/255f,4f/255f,4f/255f);
				awardPrefabs[i].transform.Find("b2/Label").GetComponent<UILabel>().text = "去获取星星";
				continue;
			}
			bool gotAward = false;
			// An award counts as claimed when its level is among the stored ids; e.g. levels {1,2}
			// with ids {1} grey out the first button and leave the second green.
			for(int j=0;j<awardIDs.Count;j++)
			{
				if(nowAwards[i].level == awardIDs[j])
				{
					gotAward = true;
					break;
				}
			}
			awardPrefabs[i].transform.Find("b2").GetComponent<UIButton>().isEnabled = !gotAward;
			awardPrefabs[i].transform.Find("b2/Label").GetComponent<UILabel>().text = gotAward?"已领取":"领取奖励";
			awardPrefabs[i].transform.Find("b2").GetComponent<UISprite>().border = new Vector4(35,35,35,35);
			awardPrefabs[i].transform.Find("b2/Label").GetComponent<UILabel>().effectColor = gotAward?new Color(160f/255f,160f/255f,160f/255f):new Color(105f/255f,151f/255f,17f/255f);
			if((gotAward)&&(i==0))
			{
				// The centring on the second entry is deferred by 0.005 s through Invoke instead
				// of running here.
				this.Invoke("movetonewaward", 0.005f);
			}
		}
	}
	
	private void movetonewaward()
	{
		pageGrid.GetComponent<UICenterOnChild>().CenterOn(awardPrefabs[1].transform);
	}
	
	
	/// <summary>
	/// 把星星的字符串转成List
	/// </summary>
	private List<int> jsonToList(string str)
	{
		// Strips the brackets, splits on commas and keeps only the parts that parse as int:
		// "[3,x,5]" gives {3,5}, and an empty string gives an empty list.
		List<int> data = new List<int>();
		string[] strs = str.Replace("[",string.Empty).Replace("]",string.Empty).Split(',');
		for(int i = 0;i < strs.Length;i ++)
		{
			int temp;
			if((int.TryParse(strs[i],out temp)))
			{
				data.Add(temp);
			}
		}
		return data;
	}
	
	public void OnClose()
	{
		MusicManager.instObj.PlaySound("sound/button");
		DestroyObject(this.gameObject);
	}

	private void moveScrollVew ()
	{
		// currPage is 1-based and is clamped to the child count before GetChild(currPage - 1).
		if (currPage > pageGrid.transform.childCount)
						currPage = pageGrid.transform.childCount;
				UISprite button = pageGrid.transform.GetChild (currPage - 1).Find ("b2").GetComponent<UISprite> ();

		
				// If the current entry's button is hidden, the first child whose button the panel
				// shows becomes the page; if none is visible, currPage stays.
				if (!(pagePanel.GetComponent<UIPanel> ().IsVisible (button))) {
						for (int i = 0; i < pageGrid.transform.childCount; i++) {
								button = pageGrid.transform.GetChild (i).Find ("b2").GetComponent<UISprite> ();
								if (pagePanel.GetComponent<UIPanel> ().IsVisible (button)) {
										currPage = i + 1;
										break;
								}
						}
				}
		// Dot n sits at x = (n-1)*30, the same spacing initaward uses.
		currPageIcon.transform.localPosition = pageIcons [currPage - 1].transform.localPosition;
	}
	
	private void updateaward ()
	{
		initaward ();
	}
	
	private void initaward ()
	{
		// Index i in nowAwards matches awardPrefabs[i] and pageIcons[i], and updateButton and the
		// click handlers rely on that.
		nowAwards = StarsawardManager.getawarddata((int)UserModel.currentWorldMap);
		int count = pageGrid.transform.childCount;
		for ( int i = 0; i < count; i ++)
		{
			// DestroyImmediate removes each child at once, so taking child 0 count times empties
			// the grid.
			DestroyImmediate(pageGrid.transform.GetChild(0).gameObject);
		}
		awardPrefabs.Clear();
		for (int i = 0; i < nowAwards.Count; i++)
		{
			GameObject go = ResourceManager.inst.InstantiatePrefab("gui/Award", pageGrid.transform);
			go.transform.Find("item").GetComponent<UISprite>().spriteName = ItemDataManager.getData(nowAwards[i].itemID).png;
			go.transform.Find("Label").GetComponent<UILabel>().text = "需要获得" + nowAwards[i].stars + "颗星可以领取:";
			go.transform.Find("itemnum").GetComponent<UILabel>().text = "x" + nowAwards[i].num.ToString();
			// Stars still needed = award stars minus map stars; e.g. 30 and 22 give "8". Zero or
			// less shows the enough-stars text.
			if(nowAwards[i].stars - WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap) > 0)
			{
				go.transform.Find("Label 2").GetComponent<UILabel>().text = "只需本地图再收集" + ((nowAwards[i].stars - WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap))) + "颗星星";
			}else{
				go.transform.Find("Label 2").GetComponent<UILabel>().text = "已经收集了足够多的星星";
			}
			// A for-loop variable is shared by all closures, so each handler captures its own
			// copy.
			int temp = i;
			UIEventListener.Get(go.transform.Find("b2").gameObject).onClick = delegate(GameObject button) {
			MusicManager.instObj.PlaySound("sound/button");
			// Stars are checked again at click time rather than trusting the label built earlier.
			if(WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap) >= nowAwards[temp].stars)
			{
				int itemID = nowAwards[temp].itemID;
				switch(itemID)
				{
				// Money, energy and rmb are written as new totals; any other item id goes to
				// ItemManager.addItem.
				case (int)ItemType.UserMoney:
					SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + nowAwards[temp].num, 16);
					break;
				case (int)ItemType.UserEnergy:
					SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy + nowAwards[temp].num, 5);
					break;
				case (int)ItemType.UserRmb:
					SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb + nowAwards[temp].num, 9);
					break;
				default:
					ItemManager.addItem(itemID, nowAwards[temp].num, 9);
					break;
				}
				
				button.GetComponent<UIButton>().isEnabled = false;
				JSONNode awardJosn = JSONNode.Parse(UserModel.starAward);
				// A null parse starts an empty object, and a map with no entry gets an empty array
				// before the level is appended.
				if(awardJosn == null)
				{
					awardJosn = JSONNode.Parse("{}");
				}
				if(awardJosn[UserModel.currentWorldMap.ToString()].ToString() == string.Empty)
				{
					awardJosn.Add(UserModel.currentWorldMap.ToString(),"[]");
				}
				awardJosn = JSONNode.Parse(awardJosn.ToString());
				// Records the award's level as the claimed id, which updateButton compares with each
				// award's level.
				awardJosn[UserModel.currentWorldMap.ToString()].Add(nowAwards[temp].level.ToString());
				SqliteManager.Instance.UpdateUserStarAward(awardJosn.ToString());
				
				// The log stores map, award level and Unix time; id and state keep their default
				// 0.
				StarLog log = new StarLog();
				log.sceneID = (int)UserModel.currentWorldMap;
				log.level = nowAwards[temp].level;
				log.time = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
				SqliteManager.Instance.InsertStarAwardData(log);
			}
			else
			{
				DestroyObject(this.gameObject);

				GameObject mapsv = LogicController.instObj.mapPanel;
                Vector3 mapMove = Vector3.zero;
                Vector3 mapPre = mapsv.transform.localPosition;
                Vector3 mapOk = MapPointDataManager.GetCurrentPoint();
                if (mapOk.y > 610)
                {
                    mapOk.y = 610;
                }
                if (mapOk.y < -610)
                {
                    mapOk.y = -610;
                }
                // After this shift the panel's y becomes -mapOk.y; e.g. a point at 800 clamps to
                // 610, so a panel at -100 moves by -510.
                mapMove.y = -mapOk.y - mapPre.y;
                mapsv.GetComponent<UIScrollView>().MoveRelative(mapMove);
			}
			// Runs after either branch, whether the award was claimed or the map was scrolled.
			LogicController.instObj.initStarAward();};
			awardPrefabs.Add(go);
		}
		pageGrid.GetComponent<UIGrid>().Reposition();

		int awardCount = nowAwards.Count;
		pageIcons.Clear (); 

		
		
		count = pagepoint.transform.childCount;
		int offsetchang = 0;
		UIAtlas CommonAtlas = ResourceManager.inst.LoadAtlas ("atlas/gui");
		for (int i = 0; i < awardCount; i++) {
			// Ends as (awardCount-1)*30, the x of the last dot; e.g. 5 awards give 120.
			offsetchang = i * 30;
			pageIcons.Add (NGUITools.AddSprite (pagepoint, CommonAtlas, "bag_dian1"));
			pageIcons [i].transform.localScale = Vector3.one;
			pageIcons [i].transform.localPosition = new Vector3 (i * 30, 0f, 0f);
			pageIcons [i].MakePixelPerfect ();
		}

		// The highlight dot starts at x=0, over the first page dot.
		currPageIcon = NGUITools.AddSprite (pagepoint, CommonAtlas, "bag_dian2");
		currPageIcon.transform.localScale = Vector3.one;
		currPageIcon.transform.localPosition = Vector3.zero;
		currPageIcon.MakePixelPerfect ();
		
		// Shifts the row left by half its width to centre it; e.g. 120 moves it by -60.
		pagepoint.transform.localPosition = new Vector3 (-offsetchang / 2, -190f, 0f);
		// Runs last because it reads the awardPrefabs filled above.
		updateButton();

	}

	void Update ()
	{
	}

}
