/*
 * Energy panel. It freezes the battle in Start and unfreezes it in OnDestroy. It shows current
 * energy, the refill countdown and the stock of three energy items, and handles using an item,
 * refilling with rmb, asking friends and buying the big item. ITEM_CHANGE and PLAYER_CHANGE both
 * rerun updateEnergy; the listeners are added in Start and removed in OnDestroy. The bool in
 * AppParams.param selects a mode where 5 energy already counts as enough, and closing through
 * keep-play reopens the start level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EnergyController : MonoBehaviour {

	private int nowenergy;
	public GameObject addEnergy;
	public GameObject keepPlay;
	public GameObject buyEnergyRmb;
	public GameObject smallConsumeItem;
	public GameObject middleConsumeItem;
	public GameObject bigConsumeItem;

	public GameObject smallEnergyBg;
	public GameObject smallEnergy;
	public GameObject middleEnergyBg;
	public GameObject middleEnergy;
	public GameObject bigEnergyBg;
	public GameObject bigEnergy;
	public GameObject addOne;
	public GameObject addFive;
	public GameObject freeButton;
	public GameObject currEnergy;
	public GameObject description;
	public GameObject flashSprite ;
	public GameObject buyRmbPanel;
	public GameObject freeLabel;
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
	public GameObject buyMask;
	public GameObject energyMask;
	public GameObject salePanel;

	/// <summary>
	/// Seconds until refill. updateEnergy recomputes it and Update lowers it once per second.
	/// </summary>
	private int replayEnergyTime;
	private int buyItemCount;
	private ShopItemData selectBuyItem;

	private const int ENERGY_PRICE = 6; // 1点精力的价格

	/// <summary>
	/// Item ids for the small, middle and big energy items. onUseItem grants 1, 5 and 30 energy for
	/// them.
	/// </summary>
	private const int IS_TYPE_PBS = 31;
	private const int IS_TYPE_PBM = 32;
	private const int IS_TYPE_PBB = 33;

	void Start () {

		if (GameController.instObj != null) {
			GameController.instObj.Freeze();
		}

		// nowenergy is where the EnergyRun count animation starts from.
		nowenergy = (int)UserModel.energy;
		updateEnergy ();
		OnAnchorMask ();

		// The buy panel's tween is disabled until updateBuyPanel restarts it.
		GameObject back = buyPanel.transform.FindChild ("back").gameObject;
		UIEventListener.Get (back).onClick = delegate(GameObject button) {
			buyPanel.SetActive (false);
		};
		buyPanel.GetComponent<UITweener>().enabled = false;


		UIEventListener.Get(smallConsumeItem).onClick = OnUseSmallItem;
		UIEventListener.Get(middleConsumeItem).onClick = OnUseMiddleItem;
		UIEventListener.Get(bigConsumeItem).onClick = OnUseBigItem;


		EventDispatcher.Instance ().addEventListener (ModuleEvent.ITEM_CHANGE, onItemChange);
		EventDispatcher.Instance ().addEventListener (ModuleEvent.PLAYER_CHANGE, onPlayerChange);
	}

	public void OnAnchorMask(){
		buyMask.GetComponent<UISprite> ().width = energyMask.GetComponent<UISprite> ().width;
	}

	private void OnUseSmallItem(GameObject button) {
		MusicManager.instObj.PlaySound("sound/button", true);
		onUseItem (IS_TYPE_PBS);
	}

	private void OnUseMiddleItem(GameObject button) {
		MusicManager.instObj.PlaySound("sound/button", true);
		onUseItem (IS_TYPE_PBM);
	}

	private void OnUseBigItem(GameObject button) {
		MusicManager.instObj.PlaySound("sound/button", true);
		onUseItem (IS_TYPE_PBB);
	}

	/// <summary>
	/// With stock, use is refused at max energy with notice 31. Otherwise one item is consumed,
	/// energy plus the item's amount is written, and flashSprite flies to (-210,210). With no small
	/// items, the panel closes and opens requestEnergy. Any other item without stock goes through
	/// the big item's shop entry.
	/// </summary>
	private void onUseItem(int itemID){


		int energy = 0;
		int count = ItemManager.GetCountByItemID (itemID);
		Vector3 pos = new Vector3 ();

		if (itemID == IS_TYPE_PBS) {
			energy = 1;
			pos = smallConsumeItem.transform.localPosition;
		} else if (itemID == IS_TYPE_PBM) {
			energy = 5;
			pos = middleConsumeItem.transform.localPosition;
		} else {
			energy = 30;
			pos = bigConsumeItem.transform.localPosition;
		}

		if (count > 0) {
			if((int)UserModel.energy >= (int)UserModel.getMaxEnergy()){

				PopManager.showNotice(31);

				return;
			}
			ItemManager.UseItem (base.transform, itemID,0,1);
			SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy + energy,2);

			flashSprite.SetActive(true);

			TweenPosition tp = TweenPosition.Begin (flashSprite,0.5f,new Vector3(-210,210,0));
			
			EventDelegate.Add(tp.onFinished, delegate
			                  {
				flashSprite.SetActive(false);
			});
		} else {
			if(itemID == IS_TYPE_PBS){
				GameObject.DestroyObject (this.gameObject);
				
				OpenPanelEvent eb = new OpenPanelEvent(); 
				eb.eventName = ModuleEvent.OPEN_PANEL;
				eb.path = "requestEnergy";
				EventDispatcher.Instance().DispatchEvent(eb);
			}else{
				// This is the shortfall, the big item's price minus the balance. For example,
				// price 30 and rmb 12 give 18, which is passed to the top-up tip. At zero or
				// below, the Shop opens instead with isBuyPbb set.
				int price = ShopItemDataManager.GetShopItemData (ShopItemDataManager.GetShopTypeNormalData (IS_TYPE_PBB).id).price - (int)UserModel.rmb;

				if(price > 0){
					TipsbigController.rmb = price;
					PayManager.ItemID = ShopItemDataManager.GetShopTypeNormalData (IS_TYPE_PBB).id;
                    PayManager.ItemNum = 1;
					PopManager.showtipsbig(base.gameObject.transform,2,0);
				}else{
					GameObject.DestroyObject(this.gameObject);
					ShopController.isBuyPbb = true;
					OpenPanelEvent eb = new OpenPanelEvent(); 
					eb.eventName = ModuleEvent.OPEN_PANEL;
					eb.path = "Shop";
					eb.param = ShopController.SHOP_TAB_NORMAL;
					EventDispatcher.Instance().DispatchEvent(eb);
				}
			}
		}
	}

	void OnDestroy(){
		if (GameController.instObj != null) {
			GameController.instObj.UnFreeze();
		}

		EventDispatcher.Instance ().removeEventListener (ModuleEvent.ITEM_CHANGE, onItemChange);
		EventDispatcher.Instance ().removeEventListener (ModuleEvent.PLAYER_CHANGE, onPlayerChange);
	}

	private void onPlayerChange(EventBase eb){
		updateEnergy ();
	}

	private void onItemChange(EventBase eb){
		updateEnergy ();
	}

	private void updateEnergy(){

		// Remaining refill time in seconds, clamped at 0.
		int now = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
		replayEnergyTime = (int)UserModel.replayEnergyTime - now; // 疲劳减少的总时间

		replayEnergyTime = replayEnergyTime < 0 ? 0 : replayEnergyTime;

		// The refill price is missing energy × 6, halved while BUY_ENERGY has no everyday-sale
		// record. For example, max 30 and energy 20 give 60, or 30 at half price.
		buyEnergyRmb.GetComponent<UILabel> ().text = (((int)UserModel.getMaxEnergy () - (int)UserModel.energy) * ENERGY_PRICE * (UserModel.isEverydaySale (UserModel.BUY_ENERGY) ? 1 : 0.5)) + "";

		// When energy has changed, the count animation starts from the number the label shows.
		// int.Parse throws if that text is not a whole number.
		if (currEnergy.GetComponent<UILabel>().text != null && nowenergy != (int)UserModel.energy) {			
			nowenergy = int.Parse (currEnergy.GetComponent<UILabel>().text);
		}

		currEnergy.GetComponent<EnergyRun> ().StartRun(nowenergy,(int)UserModel.energy,1f);

		// 剩余精力道具数量
		int count = ItemManager.GetCountByItemID (IS_TYPE_PBS);
		smallEnergyBg.SetActive (count > 0);
		smallEnergy.SetActive (count > 0);
		smallEnergy.GetComponent<UILabel> ().text = count + "";
		
		count = ItemManager.GetCountByItemID (IS_TYPE_PBM);
		middleEnergyBg.SetActive (count > 0);
		middleEnergy.SetActive (count > 0);
		middleEnergy.GetComponent<UILabel> ().text = count + "";
		
		count = ItemManager.GetCountByItemID (IS_TYPE_PBB);
		bigEnergyBg.SetActive (count > 0);
		bigEnergy.SetActive (count > 0);
		bigEnergy.GetComponent<UILabel> ().text = count + "";


		// 想好友要精力
		freeButton.SetActive (FriendManager.GetFriendGetEnergyCount () < FriendManager.MAX_FRIEND_GET_ENERGY);


		// 继续游戏或者增加精力
		bool isnormel = (bool)GetComponent<AppParams> ().param;

		// keepPlay replaces addEnergy once energy reaches the threshold: 5 in the param mode,
		// otherwise the maximum.
		int max = isnormel ? 5 : (int)UserModel.getMaxEnergy ();
		if ((int)UserModel.energy >= max) { // 精力满
			keepPlay.SetActive (true);
			addEnergy.SetActive (false);
			salePanel.SetActive (false);
		} else { // 精力未满
			keepPlay.SetActive (false);
			addEnergy.SetActive (true);

			// After the free refill has been used, the paid button appears, along with the sale
			// panel while the half price still applies. Before that, only the free label shows.
			if(UserModel.isForeverRmbPay(UserModel.BUY_ENERGY_FREE)){
				salePanel.SetActive (!UserModel.isEverydaySale(UserModel.BUY_ENERGY));
				buyRmbPanel.SetActive(true);
				freeLabel.SetActive(false);
			}else{
				salePanel.SetActive (false);
				buyRmbPanel.SetActive(false);
				freeLabel.SetActive(true);
			}
		}

		// The description shows a full message or the countdown, formatted by GetTimeString with
		// mode 3.
		if((int)UserModel.energy >= (int)UserModel.getMaxEnergy()){
			description.GetComponent<UILabel> ().text = "你的精力已满！";
		}else{
			description.GetComponent<UILabel> ().text = DateTimeUtil.GetTimeString (replayEnergyTime, 3) + "后恢复至30点精力";
		}
	}

	public void OnAddEnergy() {

        //花0人民币购买30点精力
		if(!UserModel.isForeverRmbPay(UserModel.BUY_ENERGY_FREE)){
			LitJson.JSONNode node = LitJson.JSONNode.Parse(UserModel.rmbPay);
            if (node == null)
            {
                node = LitJson.JSONNode.Parse("{}");
            }
			node.Add(UserModel.BUY_ENERGY_FREE, "1");
            //更新已经购买记录
			SqliteManager.Instance.UpdateRmbPayInfo (node.ToString ());
			SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb,14, UserModel.BUY_ENERGY_FREE);
			SqliteManager.Instance.UpdateUserEnergy((int)UserModel.getMaxEnergy(),3);

			if(!UserModel.isEverydaySale(UserModel.BUY_ENERGY)){
				node = LitJson.JSONNode.Parse(UserModel.firstSale);
                if (node == null)
                {
                    node = LitJson.JSONNode.Parse("{}");
                }
				node.Add(UserModel.BUY_ENERGY,"1");
				SqliteManager.Instance.UpdateUserEverydaySale(node.ToString());
			}

            flashSprite.SetActive(true);
            TweenPosition tp = TweenPosition.Begin (flashSprite,0.3f,new Vector3(-210,210,0));
            EventDelegate.Add(tp.onFinished, delegate
            {
                flashSprite.SetActive(false);
            });


		}else{
			// Energy above max is capped before pricing. For example, max 30 and energy 25 give 5
			// × 6 = 30, or 15 at half price. Buying writes the sale record, so the next refill is
			// charged at full price.
			int energy = (int)UserModel.energy > (int)UserModel.getMaxEnergy () ? (int)UserModel.getMaxEnergy () : (int)UserModel.energy;
			int price = System.Convert.ToInt32(((int)UserModel.getMaxEnergy () - energy) * ENERGY_PRICE * (UserModel.isEverydaySale (UserModel.BUY_ENERGY) ? 1 : 0.5));

			// When the player can afford it but energy is already full, nothing happens. When they
			// cannot, the top-up tip gets the shortfall, and PayManager keeps the full price for
			// the refill.
			if (price <= (int)UserModel.rmb) {
				if((int)UserModel.energy < (int)UserModel.getMaxEnergy ()){

                    SqliteManager.Instance.UpdateUserEnergy((int)UserModel.getMaxEnergy(),3);

					if(!UserModel.isEverydaySale(UserModel.BUY_ENERGY)){
						LitJson.JSONNode node = LitJson.JSONNode.Parse(UserModel.firstSale);
						if (node == null)
						{
							node = LitJson.JSONNode.Parse("{}");
						}
						node.Add(UserModel.BUY_ENERGY,"1");
						SqliteManager.Instance.UpdateUserEverydaySale(node.ToString());
						SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb - price,14,UserModel.BUY_ENERGY);
				    }else{
						SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb - price,14,string.Empty);
					}

                    flashSprite.SetActive(true);
                    TweenPosition tp = TweenPosition.Begin (flashSprite,0.3f,new Vector3(-210,210,0));
                    EventDelegate.Add(tp.onFinished, delegate
                    {
                        flashSprite.SetActive(false);
                    });
				}
			} else {
				PayManager.addEnergy = true;
				PayManager.energyRmb = price;
				TipsbigController.rmb = price - (int)UserModel.rmb;
				PopManager.showtipsbig(base.gameObject.transform,4,1);
			}
		}
	}

	public void OnKeepPlay() {
		GameObject.DestroyObject (this.gameObject);

		// Destroy is deferred to the end of the frame, so the component can still be read here.
		bool isnormel = (bool)GetComponent<AppParams> ().param;

		if(isnormel){
			CacheGUI.inst.OpenLevel("start");
		}
	}
	// 进入送精力
	public void OnFriendGiveEnergy() {
		MusicManager.instObj.PlaySound("sound/button", true);
		GameObject.DestroyObject (this.gameObject);
		OpenPanelEvent eb = new OpenPanelEvent(); 
		eb.eventName = ModuleEvent.OPEN_PANEL;
		eb.path = "requestEnergy";
		EventDispatcher.Instance().DispatchEvent(eb);
	}
	// 点击蓝色的好友图片，请求好友部分精力
	public static void GetFriendEnergy() {

		// 向好友请求精力
		List<Friend> friends = FriendManager.GetFriends ();
		// Sends energy to each friend whose requestGift is 0. A single notice follows if any
		// friend was skipped.
		bool isnot = false;
		foreach(Friend f in friends){
			if(f.requestGift == 0){ // 该好友没请求精力
				FriendManager.FriendSendEnergy (f.roleID);
			}else{
				isnot = true;
			}
		}

		if(isnot){
			PopManager.showNotice ("部分好友今天已请求过精力瓶了");
		}
	}

	// 点击购买大精力瓶
	public void OnBuyBigEnergy() {
		MusicManager.instObj.PlaySound("sound/button", true);
		updateBuyPanel (IS_TYPE_PBB);
	}

	private void updateBuyPanel(int itemID){

		// The count is reset to 0 and then stepped up, so the panel opens at 1 with buttons and
		// price refreshed. The price panel is shown only when the discount is not 1.
		selectBuyItem = ShopItemDataManager.GetShopTypeNormalData (itemID);

		buyItemCount = 0;
		
		onChangBuy (1);
		
		buyPanel.SetActive (true);
		buyPanel.GetComponent<UITweener> ().enabled = true;
		buyPanel.GetComponent<UITweener> ().ResetToBeginning ();
		buyPanel.GetComponent<UITweener> ().PlayForward ();
		
		
		itemName.GetComponent<UILabel> ().text = selectBuyItem.name + "（ " + selectBuyItem.num + "）";
		itemIcon.GetComponent<UISprite>().spriteName = selectBuyItem.icon;
		itemLimit.GetComponent<UILabel> ().text = selectBuyItem.stopbuycount == 0 ? string.Empty : "限购 " + selectBuyItem.stopbuycount + "个";

		itemSale.GetComponent<UILabel> ().text = selectBuyItem.price + "";

		pricePanel.gameObject.SetActive (selectBuyItem.discount == 1 ? false : true);
	}

	public void OnSubClick() {
		MusicManager.instObj.PlaySound("sound/button", true);
		onChangBuy (0);	}

	public void OnAddClick() {
		MusicManager.instObj.PlaySound("sound/button", true);
		onChangBuy (1);
	}

	public void OnBuyItemClick() {
        MusicManager.instObj.PlaySound("sound/button", true);
		ItemManager.BuyItem (base.transform, selectBuyItem.id, buyItemCount);
		buyPanel.SetActive (false);
	}

	private void onChangBuy(int type){
		// Type 0 decrements and any other value increments. The count is clamped to at least 1 and
		// at most stopbuycount, where 0 means no limit. For example, with limit 3, adding at 3
		// stays at 3 and disables the add button.
		if (type == 0) {
			buyItemCount--;
		} else {
			buyItemCount ++;
		}
		
		if (buyItemCount < 1) {
			buyItemCount = 1;
		}
		
		if (selectBuyItem.stopbuycount > 0 && buyItemCount > selectBuyItem.stopbuycount) {
			buyItemCount = selectBuyItem.stopbuycount;
		}
		
		subButton.GetComponent<UIButton> ().isEnabled = (buyItemCount > 1);
		addButton.GetComponent<UIButton> ().isEnabled = (selectBuyItem.stopbuycount == 0 ? true : buyItemCount < selectBuyItem.stopbuycount);
		
		itemCount.GetComponent<UILabel> ().text = buyItemCount + "";
		// Total is price × discount × count. For example, 10 × 1 × 3 gives 30.
		itemPrice.GetComponent<UILabel> ().text = (selectBuyItem.price * selectBuyItem.discount *  buyItemCount) + "";
		
		itemName.GetComponent<UILabel> ().text = selectBuyItem.name + "（ " + buyItemCount + "）";
	}

	public void OnCloseClick() {
        MusicManager.instObj.PlaySound("sound/button", true);

        GameObject.DestroyObject (this.gameObject);

		// Closing inside an inactive battle loads the main scene instead of returning to it.
		if (Application.loadedLevelName == "battle" && GameController.instObj != null) {
			if (!GameController.instObj.isActive) {
				ResourceManager.inst.LoadLevel("main");
			}
		}
	}

	/// <summary>
	/// Frame time collected between one-second ticks; it only grows while the countdown is
	/// positive.
	/// </summary>
	private float second = 0.0f;

	void Update () {
		// Ticks once per collected second until replayEnergyTime reaches 0. The description
		// refreshes only while energy is below max. The keep-play and add buttons are rechecked
		// with the same threshold as updateEnergy.
		if(replayEnergyTime > 0){
			second += Time.deltaTime;

			if(second >= 1.0f){
				second = 0.0f;
				replayEnergyTime --;

				if((int)UserModel.energy < (int)UserModel.getMaxEnergy ())
				{
					description.GetComponent<UILabel> ().text = DateTimeUtil.GetTimeString (replayEnergyTime, 3) + "后恢复至30点精力";
				}

				// 继续游戏或者增加精力
				bool isnormel = (bool)GetComponent<AppParams> ().param;
				
				int max = isnormel ? 5 : (int)UserModel.getMaxEnergy ();
				if ((int)UserModel.energy >= max) { // 精力满
					keepPlay.SetActive (true);
					addEnergy.SetActive (false);
				} else { // 精力未满
					keepPlay.SetActive (false);
					addEnergy.SetActive (true);
				}

			}
		}
	}
}
