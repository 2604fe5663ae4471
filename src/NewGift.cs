using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows at most four gifts, since only the first four icons are filled, but claiming credits every
/// entry in the static list.
/// </summary>
public class NewGift : MonoBehaviour {
	public GameObject btn_get;
	public GameObject[] icons;
	/// <summary>
	/// Static, so gifts queued by SetNewGift persist across window instances and are never cleared
	/// here.
	/// </summary>
	public static List<GiftData> gifts = new List<GiftData>();
	
	// Use this for initialization
	void Start () {
		UIEventListener.Get(btn_get).onClick = new UIEventListener.VoidDelegate(onGetClick);
		for (int i=0;i<4;++i){
			GameObject icon = icons[i];
			if (i<gifts.Count && gifts[i]!=null){
				icon.GetComponent<UISprite>().spriteName = ItemDataManager.getData(gifts[i].type).png;
				GameObject.Find("Label "+(i+1)).GetComponent<UILabel>().text = gifts[i].num+"";
			}
			else{
				icon.SetActive(false);
			}
		}
	}
	
	public static void SetNewGift(int type, int num){
		gifts.Add(new GiftData(type, num));
	}
	
	void onGetClick(GameObject btn){
		// Invoke schedules on this component, and the SetActive(false) below deactivates its
		// GameObject before the second passes; Unity still runs an Invoke on an inactive object, so
		// the level still starts.
		Invoke("ShowNextStart",1f);
		SqliteManager.Instance.UpdateIsGetNewgift(1);
		for (int i=0; i<gifts.Count; ++i){
			GiftData data = gifts[i];
			if (data.type==(int)ItemType.UserMoney){
				// Credits are computed from the cached UserModel value plus the gift amount, so
				// each claim writes an absolute total.
				SqliteManager.Instance.UpdateUserMoney((int)UserModel.money+data.num, 16);
			}else if(data.type == (int)ItemType.UserEnergy){//体力
				SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy+data.num, 5);
			}
			else if(data.type == (int)ItemType.UserRmb){
				SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb+data.num, 9,"");
			}
			else{
				ItemManager.addItem(data.type, data.num, 5, 0);
			}
		}
		if (LogicController.instObj){
			LogicController.instObj.mask.SetActive(true);
			
		}
		gameObject.SetActive(false);
	}
	
	private void ShowNextStart(){

		if (LogicController.instObj){
			LogicController.instObj.mask.SetActive (false);
			
		}
		EventDispatcher.Instance ().DispatchEvent (ModuleEvent.CLOSE_SHOW_HAND, null);
		MainController.instObj.StartClick ((int)UserModel.level);
		
	}
	
	public void	OnCloseClick(){
		MusicManager.instObj.PlaySound ("sound/button", true);
		Destroy(gameObject);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
