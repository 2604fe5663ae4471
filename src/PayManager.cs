/*
 * Runs purchases. pay maps a table key to an item ID through PayTable, then either starts payment
 * at once when autoBuy is set or opens the PayAlert dialog. Payment goes to the Android activity's
 * Pay method, or straight to OnPaySuccess when isUsePay is false. OnPaySuccess, OnPayFailed and
 * OnPayCancel each clear PayAlert.paying, log analytics and dispatch a PayResult under PAY_RESULT.
 * Callers stage a follow-up in the statics ItemID, ItemNum, addEnergy and startLevel before
 * paying; success applies it and then resets them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class PayManager : MonoBehaviour {
	
	public static PayManager inst;
	public static string PAY_DIAMOND_ONE = "pay_diamond_one";
	public static string PAY_DIAMOND_ONE_FIRST = "pay_diamond_one_first";
	public static string PAY_DIAMOND_TWO = "pay_diamond_two";
	public static string PAY_DIAMOND_TWO_FIRST = "pay_diamond_two_first";
	public static string PAY_DIAMOND_THREE = "pay_diamond_three";
	public static string PAY_DIAMOND_THREE_FIRST = "pay_diamond_three_first";
	public static string PAY_UNLOCK_FIRST = "pay_unlock_first";    
	public static string PAY_UNLOCK = "pay_unlock";    
	public static string PAY_KNIFE = "pay_knife";    
	public static string PAY_BLUE = "pay_blue";    
	public static string PAY_GOLD = "pay_gold";    
	public static string PAY_FRESH = "pay_fresh";    
    public static string PAY_STEP = "pay_step"; 
    public static string PAY_STEP_FIRST = "pay_step_first";
    public static string PAY_SWAP = "pay_swap";    
	public static string PAY_SUPER = "pay_super";
	/// <summary>
	/// Diamond cost that AddEnergy deducts.
	/// </summary>
	public static int energyRmb;
  	public static int ItemID;
	public bool autoBuy;
	public static bool addEnergy;
	public static int ItemNum;
	public static bool startLevel;
	private static bool isUsePay = true;
	// Use this for initialization
	void Start () {
		inst = this;
		// In the Windows editor, payments are simulated as immediate successes.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{//自测下不真实调支付
            isUsePay=false;
		}else {
            
        }
        DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {	
	}

    public void pay(string id, string des="") {
        string itemID=PayTable.inst.lookupID(id);
        if (GameController.instObj!=null) {
            Dictionary<string,string> pars=new Dictionary<string, string>();
            pars.Add("item",PayTable.inst.lookupDes(itemID));
            pars.Add("level",GameController.GetCurLevel());
            // Start-of-purchase analytics fire only while GameController.instObj exists.
            UM.Event("ingameitem_buy_start",pars);
        }
        if (autoBuy) {
            int costrmb=0;
            if (PlayerPrefs.HasKey("costrmb")) {
                costrmb=PlayerPrefs.GetInt("costrmb");
            }else {
                PlayerPrefs.SetInt("costrmb",0);
            }
            
            // Same cap as PayAlert.OnOkClick: a stored total of 60 or more blocks the purchase
            // with notice 32.
            if (costrmb>=60) {
                PopManager.showNotice(32);
                return;
            }
            
            Console.print("pay item:"+itemID);
            if(isUsePay) {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("Pay",new object[]{itemID,des,PayTable.inst.lookupPrice(itemID)});
                PayAlert.paying=true;
            }else {
                inst.OnPaySuccess(itemID);
            }
        }else {
            UIRoot root=GameObject.FindObjectOfType<UIRoot>();
            GameObject payObj  = ResourceManager.inst.InstantiatePrefab("gui/massagebuyitem",root.transform );
            PayAlert alert=payObj.GetComponent<PayAlert>();
            alert.id=id;
            alert.SetPayID(itemID,isUsePay,des);
        }
       
    }

    public void buyItem(int id,int num) {
        ShopItemData item=ShopItemDataManager.GetShopItemData(id);
        ShopLog log=ShopLogManager.GetShopLogByID(id);
        // Limit check: with stopbuycount 3, a past count of 2 and num 2, 4 exceeds 3, so notice 5
        // shows the limit; stopbuycount 0 or no log means no limit.
        if (log!=null && item.stopbuycount!=0 && log.count+num>item.stopbuycount) {
            PopManager.showNotice(5,item.stopbuycount);
            return;
        }

        // Cost in diamonds: price 10, discount 0.8 and num 3 give 24, and the deducted amount is
        // truncated to int. If the cost exceeds UserModel.rmb, nothing happens.
        float needRmb =item.price*item.discount*num;
        if (needRmb<=UserModel.rmb) {
            SqliteManager.Instance.UpdateUserRmb(UserModel.rmb- (int)needRmb,12);
            UM.Buy(item.name,needRmb );
            if (item.itemID!=0) {
                // Quantity is num times the item's pack size; the third argument is 1 without a
                // buy limit and 6 with one.
                ItemManager.addItem(item.itemID,num*item.num,item.stopbuycount==0?1:6,id);
                QihooManager.inst.buy(item.name,item.itemID.ToString(),num*item.num,"钻石",(int)needRmb);
            }else if(item.itemList.Count>0) {

                foreach(KeyValuePair<int,int> data in item.itemList) {
                    // Keys 21, 22 and 23 add to money, rmb and energy; other keys become items
                    // only when ItemDataManager knows them. Each amount is value*num*item.num.
                    if (data.Key==21) {
                        SqliteManager.Instance.UpdateUserMoney(UserModel.money+data.Value*num*item.num,18);
                    }else if (data.Key==22){
                        SqliteManager.Instance.UpdateUserRmb(UserModel.rmb+data.Value*num*item.num,10);
                    }else if (data.Key==23) {
                        SqliteManager.Instance.UpdateUserEnergy(UserModel.energy+data.Value*num*item.num,20);
                    }else if(ItemDataManager.getData(data.Key)!=null){
                        ItemManager.addItem(data.Key,data.Value*num*item.num,1,id);
                    }
                }
                 QihooManager.inst.buy(item.name,item.itemID.ToString(),num*item.num,"钻石",(int)needRmb);
            }else if (item.type-1==ShopController.SHOP_TAB_MONEY) {
                 SqliteManager.Instance.UpdateUserMoney(UserModel.money+(item.num+item.extra)*num,18);
                 QihooManager.inst.buy(item.name,item.itemID.ToString(),(item.num+item.extra)*num,"钻石",(int)needRmb);
            }
            
            // Notice 6 follows any branch once the cost was affordable.
            PopManager.showNotice(6);
        }
        
    }

    public void AddEnergy()
    {
        // Refills energy to the maximum, then deducts energyRmb.
        SqliteManager.Instance.UpdateUserEnergy((int)UserModel.getMaxEnergy(), 3);
        SqliteManager.Instance.UpdateUserRmb(UserModel.rmb-energyRmb,14);
        // The first time, BUY_ENERGY is recorded in the everyday-sale JSON; a null parse starts
        // from an empty object.
        if (!UserModel.isEverydaySale(UserModel.BUY_ENERGY)) {
          JSONNode sale=JSONNode.Parse(UserModel.firstSale);
          if (sale==null){
            sale=JSONNode.Parse("{}");
          }
          sale.Add(UserModel.BUY_ENERGY,"1");
          SqliteManager.Instance.UpdateUserEverydaySale(sale.ToString());
        }
        
    }
    
    //继续游戏
    public  void OpenLevel() {
        string cur = Application.loadedLevelName;
        // Reopens the level only when staged with startLevel and at least 5 energy remain.
        if (startLevel && UserModel.energy>=5) {
             CacheGUI.inst.OpenLevel(null);	
        }
    }

    //callback
	public void OnPaySuccess(string id)
	{
        PayAlert.paying=false;
        int price=PayTable.inst.lookupPrice(id);
       
		UM.Pay(price,PayTable.inst.lookupDes(id));
        
        PayLog log=new PayLog();
        log.payID=id;
        log.count=1;
        log.rmb=price;
        log.time=Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
        
        SqliteManager.Instance.InsertPayLogData(log);
        int costrmb=PlayerPrefs.GetInt("costrmb");
        // Adds this price to the cumulative total that is checked against 60 before each payment.
        PlayerPrefs.SetInt("costrmb",costrmb+price);
        Console.print("costrmb："+(costrmb+price));
        // 触发支付成功消息
        PayResult result=new PayResult(PayResult.PAY_SUCCESS,id,0);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.PAY_RESULT, result);
        
        // 处理商店消息
        
        if (ItemID!=0 && ItemNum!=0) {
            buyItem(ItemID,ItemNum);
        }
        
        if (addEnergy) {
            AddEnergy();
        }

        OpenLevel();
        ItemID = 0;// 重置id
		addEnergy = false;    
		ItemNum = 0;
		startLevel = false;

         Console.print("pay success call back:"+id);
         if (GameController.instObj!=null) {
            Dictionary<string,string> pars=new Dictionary<string, string>();
            pars.Add("item",PayTable.inst.lookupDes(id));
            pars.Add("level",GameController.GetCurLevel());
            UM.Event("ingameitem_buy_success",pars);
            UM.Event("ingameitem_buy_rate","success");
        }
        QihooManager.inst.pay(price,"人民币",PayTable.inst.lookupCount(id),PayTable.inst.lookupDes(id),getPayType());
	}
    
    //callback
    public void OnPayFailed(string id)
    {
        PayAlert.paying=false;
		UM.PayFailed(PayTable.inst.lookupDes(id));
        PayResult result=new PayResult(PayResult.PAY_FAILED,id,0);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.PAY_RESULT, result);

        Console.print("pay failed call back:"+id);
        if (GameController.instObj!=null) {
            Dictionary<string,string> pars=new Dictionary<string, string>();
            pars.Add("item",PayTable.inst.lookupDes(id));
            pars.Add("level",GameController.GetCurLevel());
            UM.Event("ingameitem_buy_failed",pars);
            UM.Event("ingameitem_buy_rate","failed");
        }
    }
    
      //callback
    public void OnPayCancel(string id)
    {
        PayAlert.paying=false;
		UM.PayCancel(PayTable.inst.lookupDes(id));
        PayResult result=new PayResult(PayResult.PAY_CANCEL,id,0);
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.PAY_RESULT, result);
        Console.print("pay cancel call back:"+id);

        if (GameController.instObj!=null) {
            Dictionary<string,string> pars=new Dictionary<string, string>();
            pars.Add("item",PayTable.inst.lookupDes(id));
            pars.Add("level",GameController.GetCurLevel());
            UM.Event("ingameitem_buy_cancel",pars);
            UM.Event("ingameitem_buy_rate","cancel");
        }
    }

    public string GetSIMType()
	{
        string simType="egame";
        if (Application.platform!=RuntimePlatform.WindowsEditor) {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            simType =  jo.Call<string>("GetSIMType");
            Console.print("返回SIM卡类型:"+simType);
        }
        return simType;
	}
    
    /// <summary>
    /// Maps the SIM type to 0 for cmcc, 1 for wo and 2 for egame, and any other value to 0; in the
    /// Windows editor GetSIMType returns egame, so this yields 2.
    /// </summary>
    private int getPayType() {
         int type=0;
        string simType=GetSIMType();
        if (simType=="cmcc") {
            type=0;
        }else if(simType=="wo") {
            type=1;
        }else if(simType=="egame") {
            type=2;
        }
        return type;
    }
    
    public void BDGameInit()
	{
        if (Application.platform!=RuntimePlatform.WindowsEditor) {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("GameInit");
        }
    }
    
    void OnApplicationPause(bool paused) {
		// On resume while a native payment is marked in progress, unfreezes the game if it exists
		// and clears the flag.
		if (!paused && PayAlert.paying) {
            if (GameController.instObj!=null) {
                GameController.instObj.UnFreeze();
            }
			PayAlert.paying = false;
		}
	}
}
