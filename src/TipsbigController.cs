/*
 * Failure prompt whose buy button closes the prompt and its host, then either opens the Shop panel
 * or starts a diamond purchase chosen from the static rmb value. Callers set the static type and
 * rmb, and call shopselect to set shopselectIndex and the host Transform, before the prompt runs,
 * since Start and OnBuyClick read these. A purchase subscribes OnPayResult to PAY_RESULT. That
 * handler unsubscribes itself, records a first purchase in the rmbPay JSON, logs the payment and
 * writes the new balance through SqliteManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public  class TipsbigController: MonoBehaviour
{
    /// <summary>
    /// Host Transform handed to shopselect. Being static, it is shared by every prompt and kept
    /// until the next shopselect call.
    /// </summary>
    static private Transform praent;
    public static int shopselectIndex;
	public static string loadedLevelName;
	public GameObject title;
	public static int type;
	public static int rmb;
	
	private ShopItemData selectBuyItem;
	
	private List<ShopItemData> shopItemData;

	// Use this for initialization
	void Start () 
	{
		// Cleared on each Start, so it holds a level name only after OnBuyClick has run.
		loadedLevelName = string.Empty;
		
        // Only type 0 and 1 change the title sprite. Any other value leaves the sprite the prefab
        // already has.
        if (type == 0)
        {
            title.GetComponent<UISprite>().spriteName = "fonts_usefail";
        }
        else if (type == 1)
        {
            title.GetComponent<UISprite>().spriteName = "fonts_buyfail";
        }
	}
	
	/// <summary>
	/// Maps a caller code to a shop tab: 1 to the money tab, 2 to the normal tab, 4 to the RMB tab.
	/// Any other id leaves shopselectIndex at its previous value, while praent is overwritten every
	/// time, even with null.
	/// </summary>
	public static void shopselect(int id,Transform p=null)
	{
		praent=p;
		switch (id)
		{
			case 1:
				shopselectIndex = ShopController.SHOP_TAB_MONEY;
				break;
			
			case 2:   
				shopselectIndex = ShopController.SHOP_TAB_NORMAL;
				break;
			
			case 4: 
				shopselectIndex = ShopController.SHOP_TAB_RMB;
				break;
		}
	}
	
	public	void OnBuyClick()
	{
		Destroy(gameObject);
		// Unity defers Destroy to the end of the frame, so the rest of this method still runs. The
		// host is destroyed unless it is null or named UI Root or gui/Shop.
		if (praent!=null&&praent.name!="UI Root"&&praent != null && praent.name != "gui/Shop")
		{
			Destroy(praent.gameObject);
		}
		
		loadedLevelName = Application.loadedLevelName;

        // On the EGAME platform every tab simply opens the Shop panel. Elsewhere, only the RMB and
        // normal tabs go straight to payment.
        if (PayTable.inst.platform == PayTable.PLATFORM_EGAME)
        {
            showPanel("Shop", false, shopselectIndex);
        }
        else
        {
            if (shopselectIndex == ShopController.SHOP_TAB_RMB || shopselectIndex == ShopController.SHOP_TAB_NORMAL)
            {
                string payId = string.Empty;

                // rmb picks the RMB-tab row: up to 60 uses row 0, 121 to 150 uses row 1, and above
                // 310 uses row 2. In the 61 to 120 and 151 to 310 bands, the lower row is used
                // until its PAY_DIAMOND_ONE or PAY_DIAMOND_TWO id counts as bought. For example,
                // rmb 100 with PAY_DIAMOND_ONE already bought goes to row 1.
                if (rmb <= 60)
                {
                    PayRmbClick(0);
                }
                else if (60 < rmb && rmb <= 120)
                {
                    payId = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE);
                    if (!UserModel.isForeverRmbPay(payId))
                    {
                        PayRmbClick(0);
                    }
                    else
                    {
                        PayRmbClick(1);
                    }
                }
                else if (120 < rmb && rmb <= 150)
                {
                    PayRmbClick(1);
                }
                else if (150 < rmb && rmb <= 310)
                {
                    payId = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO);
                    if (!UserModel.isForeverRmbPay(payId))
                    {
                        PayRmbClick(1);
                    }
                    else
                    {
                        PayRmbClick(2);
                    }
                }
                else
                {
                    PayRmbClick(2);
                }
            }
            else
            {
                showPanel("Shop", false, shopselectIndex);
            }
        }
	}
	
	public	void OnCloseClick()
	{
		Destroy(gameObject);
	}

    /// <summary>
    /// Opens a panel indirectly by dispatching an OPEN_PANEL event that carries the path and param
    /// through EventDispatcher.
    /// </summary>
    private void showPanel(string path, bool isCache = false, object param = null)
    {
        OpenPanelEvent evt = new OpenPanelEvent();
        evt.eventName = ModuleEvent.OPEN_PANEL;
        evt.path = path;
        evt.param = param;
        EventDispatcher.Instance().DispatchEvent(evt);
    }
	
	/// <summary>
	/// An index at or past the RMB tab's Count does nothing, and no listener is added. The listener
	/// is registered before pay is called, so a PAY_RESULT raised during pay is still caught.
	/// </summary>
	private void PayRmbClick(int index)
	{
		shopItemData = ShopItemDataManager.GetData(ShopController.SHOP_TAB_RMB);
		if (index < shopItemData.Count)
		{
			EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
			selectBuyItem = shopItemData[index];
			
			string payId = string.Empty;
			// Each row has a first-purchase product. Once that FIRST id counts as bought, the
			// regular product for the same row is charged instead.
			if (index == 0)
			{
				payId = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE_FIRST);
				if (UserModel.isForeverRmbPay(payId))
				{
					PayManager.inst.pay(PayManager.PAY_DIAMOND_ONE, string.Empty);
				}
				else
				{
					PayManager.inst.pay(PayManager.PAY_DIAMOND_ONE_FIRST, string.Empty);
				}
			}
			else if (index == 1)
			{
				payId = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO_FIRST);
				if (UserModel.isForeverRmbPay(payId))
				{
					PayManager.inst.pay(PayManager.PAY_DIAMOND_TWO, string.Empty);
				}
				else
				{
					PayManager.inst.pay(PayManager.PAY_DIAMOND_TWO_FIRST, string.Empty);
				}
			}
			else if (index == 2)
			{
				payId = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE_FIRST);
				if (UserModel.isForeverRmbPay(payId))
				{
					PayManager.inst.pay(PayManager.PAY_DIAMOND_THREE, string.Empty);
				}
				else
				{
					PayManager.inst.pay(PayManager.PAY_DIAMOND_THREE_FIRST, string.Empty);
				}				
			}
		}
	}
		
	private void OnPayResult(EventBase e)
	{
		// Removed first, so each PayRmbClick handles exactly one result, whether it succeeded or
		// failed.
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
		PayResult result = (PayResult)e.eventValue;
		if (result.type == PayResult.PAY_SUCCESS)
		{	
			int rmbCount = PayTable.inst.lookupCount(result.id);
			// A result id not yet recorded is added to the rmbPay JSON with the value 1, and the
			// JSON is saved back through SqliteManager.
			if (!UserModel.isForeverRmbPay(result.id))
			{
				JSONNode rmbPay = JSONNode.Parse(UserModel.rmbPay);
				
				// A null parse result is replaced by an empty JSON object, so Add always has a
				// target.
				if (rmbPay == null)
				{
					rmbPay = JSONNode.Parse("{}");
				}
									
				rmbPay.Add(result.id, "1");
				SqliteManager.Instance.UpdateRmbPayInfo(rmbPay.ToString());			
			
				// Outside EGAME and WO, a first purchase grants the selected row's num doubled
				// plus extra instead of the table count. For example, num 60 and extra 6 give 126.
				if(PayTable.inst.platform  != PayTable.PLATFORM_EGAME && PayTable.inst.platform != PayTable.PLATFORM_WO)
				{
					rmbCount = selectBuyItem.num * 2 + selectBuyItem.extra;
				}
			}
			
			// The log's count is the table price of result.id, not the diamonds granted, and its
			// time is the current unix time converted to int.
			UserInfoLog userInfoLog = new UserInfoLog();
			userInfoLog.type = (int)PropData.TYPE.RMB;
			userInfoLog.useType = (int)UserInfoLog.UserInfoType.RMB_USETYPE_ADD;
			userInfoLog.count = PayTable.inst.lookupPrice(result.id); 
			userInfoLog.time = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
			userInfoLog.source = (int)UserInfoLog.SourceType.SHOPPAY;
			userInfoLog.sourceID = result.id;
			SqliteManager.Instance.InsertUserInfoLogData(userInfoLog);
	
			// The new balance is the current rmb plus rmbCount.
			SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb + rmbCount, (int)PropData.TYPE.DIAMOND, result.id);
		}
	}
	
	
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
