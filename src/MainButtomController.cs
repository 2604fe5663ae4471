/*
 * Keeps the bottom bar's energy bar, energy text, rmb label and money label in step with
 * UserModel. It draws once in Start and again on each PLAYER_CHANGE event, and it unregisters in
 * OnDestroy. The static fields nowRmb and nowMoney hold the last shown amounts, so a rise can be
 * animated from the old figure. The three public handlers play the button sound and dispatch
 * OPEN_PANEL for the energy purchase panel or for a tab of the shop.
 */
using UnityEngine;
using System;

public class MainButtomController : MonoBehaviour {

    public GameObject tiliBar;
    public GameObject tiliValue;
    public GameObject rmbValue;
    public GameObject moneyValue;

    /// <summary>
    /// These are static, so the last displayed amount outlives this component and a recreated bar
    /// can still animate from it.
    /// </summary>
    static private int nowRmb;
    static private int nowMoney;
	
	//Use this for initialization
	void Start () {
        updateUserInfo();
        EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, OnPlayerChange);
	}

    void OnDestroy() {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, OnPlayerChange);
    }

    private void OnPlayerChange(EventBase eb) {
        updateUserInfo();
    }

    private void updateUserInfo() {
        double energyVal = Convert.ToDouble((int)UserModel.energy) / Convert.ToDouble((int)UserModel.getMaxEnergy());
        // Maps the fill ratio to an x offset from -112 (empty) to 0 (full). For 30 of 60 energy
        // the ratio is 0.5, so the bar sits at -56. The clamp keeps energy above the maximum or
        // below zero inside that range.
        int barPos = (int)((energyVal - 1) * 112);
        if(barPos < -112) {
            barPos = -112;
        } else if(barPos > 0) {
            barPos = 0;
        }
        
        tiliBar.transform.localPosition = new Vector3(barPos, 0, 0);
        tiliValue.GetComponent<UILabel>().text = UserModel.energy + "/" + UserModel.getMaxEnergy();
        // The label animates only when the amount went up and rmbCount is above zero. It first
        // shows the old amount; one second later, LabelRun runs from that amount to whatever
        // UserModel.rmb holds at that moment. nowRmb changes only inside the delayed call, so a
        // second rise within that second still starts from the same old figure.
        if(SqliteManager.Instance.rmbCount>0&&UserModel.rmb>nowRmb){
            rmbValue.GetComponent<UILabel>().text = nowRmb + "";
            StartCoroutine(DelayToInvoke.DelayToInvokeDo
               (() =>
               {
                    rmbValue.GetComponent<LabelRun>().StartRun(nowRmb, UserModel.rmb, 1f);
                   nowRmb = UserModel.rmb;
               }
            ,1.0f
            ));
        }
        else{
            rmbValue.GetComponent<UILabel>().text = UserModel.rmb + "";
            nowRmb = UserModel.rmb;
        }
        // Money uses the same scheme, keyed on moneyCount.
        if (SqliteManager.Instance.moneyCount > 0 && UserModel.money>nowMoney)
        {
            moneyValue.GetComponent<UILabel>().text = nowMoney + "";
            StartCoroutine(DelayToInvoke.DelayToInvokeDo
               (() =>
               {
                   moneyValue.GetComponent<LabelRun>().StartRun(nowMoney, UserModel.money, 1f);
                   nowMoney = UserModel.money;
               }
            , 1.0f
            ));
        }
        else
        {
            moneyValue.GetComponent<UILabel>().text = UserModel.money + "";
            nowMoney = UserModel.money;
        }                                                                               
    }

    public void addEnergy() {
        MusicManager.instObj.PlaySound("sound/button", true);
        OpenPanelEvent eb = new OpenPanelEvent();
        eb.eventName = ModuleEvent.OPEN_PANEL;
        eb.path = "BuyEnergy";
        eb.param = false;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
    }

    public void addRmb() {
        MusicManager.instObj.PlaySound("sound/button", true);
        OpenPanelEvent eb = new OpenPanelEvent();
        eb.eventName = ModuleEvent.OPEN_PANEL;
        eb.path = "Shop";
        eb.param = ShopController.SHOP_TAB_RMB;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
    }

    public void addMoney() {
        MusicManager.instObj.PlaySound("sound/button", true);
        OpenPanelEvent eb = new OpenPanelEvent();
        eb.eventName = ModuleEvent.OPEN_PANEL;
        eb.path = "Shop";
        eb.param = ShopController.SHOP_TAB_MONEY;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
    }

	// Update is called once per frame
	void Update () {
        
	}
}
