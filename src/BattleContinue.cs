/*
 * Runs a ten-second offer panel for continuing a battle. On start it sets the price labels and
 * shows the use panel when item 14 is held, or the buy panel otherwise. Update counts down. At
 * zero it reports false to the Lua function OnBattleContinue and destroys the panel. buy either
 * uses a held item 14 at once or starts a payment. The payment freezes the countdown until
 * OnPayResult arrives. A BATTLE_RESTART event destroys the panel, and OnDestroy removes that
 * listener again.
 */
using System;
using UnityEngine;
/**再玩一局*/
public class BattleContinue : MonoBehaviour
{
    public GameObject time;
    public GameObject buySale;
    public GameObject button;
    public GameObject buyPanel;
    public GameObject usePanel;
    public GameObject buyRmb;

    public GameObject buyItemPanel;
    public GameObject buyItemNum;
    public GameObject buyItemSub;
    public GameObject buyItemAdd;

    int buyItemCount = 0;
    public static LuaInterface.LuaState luaa;

    int countdown;
    float startTime;
    bool isPaying = false;
    void Start() {
        // OnAddClick raises the count from 0 to 1, which also fills in the quantity, minus-button
        // and price labels.
        buyItemCount = 0;
        OnAddClick();
        startTime = Time.time;
        buySale.SetActive(!UserModel.isEverydaySale(UserModel.BUY_STEP));
        if (UserModel.isEverydaySale(UserModel.BUY_STEP)){
            buySale.SetActive(false);
            GameObject.Find("berg").GetComponent<UILabel>().text = "6";
        }
        else {
            buySale.SetActive(true);
            GameObject.Find("berg").GetComponent<UILabel>().text = "3";
        }

        // Both branches move the button to x=45 and keep its y and z.
        Vector3 pos = button.transform.localPosition;
        if (ItemManager.GetCountByItemID(14) > 0)
        {
            usePanel.SetActive(true);
            buyPanel.SetActive(false);
            buyItemPanel.SetActive(false);
            button.transform.localPosition = new Vector3(45, pos.y, pos.z);
        }
        else {
            usePanel.SetActive(false);
            buyPanel.SetActive(true);
            buyItemPanel.SetActive(false);
            button.transform.localPosition = new Vector3(45, pos.y, pos.z);
        }
        EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_RESTART, OnClosePanel);
    }

    void OnDestroy() {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_RESTART, OnClosePanel);
    }

    public void OnClosePanel(EventBase eb) {
        DestroyObject(gameObject);
    }

    public void OnSubClick() {
        onChangBuy(0);
    }

    public void OnAddClick() {
        onChangBuy(1);
    }
    /// <summary>
    /// Type 0 decrements and any other value increments; the count is clamped to at least 1, and
    /// the minus button is disabled at 1. With the daily sale flag set, 3 items show 6*3=18;
    /// without it, the first item costs 3 and each further one 6, so 3 items show 3+6+6=15.
    /// </summary>
    void onChangBuy(int type) {
        if (type == 0)
        {
            buyItemCount--;
        }
        else { buyItemCount++; }
        if (buyItemCount < 1) {
            buyItemCount = 1;
        }
        buyItemSub.GetComponent<UIButton>().isEnabled = buyItemCount > 1;
        buyItemNum.GetComponent<UILabel>().text = buyItemCount+"";
        if (UserModel.isEverydaySale(UserModel.BUY_STEP))
        {
            buyRmb.GetComponent<UILabel>().text = (6 * buyItemCount) + "";
        }
        else
        {
            buyRmb.GetComponent<UILabel>().text = (3 + 6 * (buyItemCount-1)) + "";
        }
    }

    /// <summary>
    /// While a payment is pending the countdown stands still: startTime is kept as many whole seconds
    /// back as have been counted.
    /// </summary>
    void Update() {
        // Holding startTime at Time.time-(10-countdown) lets the formula below resume near the
        // same countdown once paying ends.
        if (isPaying) { startTime = Time.time - (10 - countdown); return; }
        // Both times are truncated before subtracting. With startTime=3.7 and Time.time=8.2 this gives
        // 10-(8-3)=5, so the first second can be shorter.
        countdown = 10 - ((int)Time.time - (int)startTime);
        time.GetComponent<UILabel>().text = countdown.ToString();
        // This is reached only while no payment is pending, because the paying branch returns
        // early.
        if (countdown <= 0) {
            close();
        }
    }
    /**关闭面板*/
    public void close() {
        // Reports false to the Lua function OnBattleContinue before the panel is destroyed.
        GameStart.lual.GetFunction("OnBattleContinue").Call(new object[]{false});
        DestroyObject(gameObject);
    }

    /**购买后继续*/
    public void buy() {
        // A held item 14 is used directly, with no payment; Lua gets true and GameController is
        // set active again.
        if (ItemManager.GetCountByItemID(14) > 0) { 
            //检查包裹道具，如果存在，直接使用
            Console.print("使用加5步成功！");
            ItemManager.UseItem(transform.parent, 14, GameController.SceneID);
            GameStart.lual.GetFunction("OnBattleContinue").Call(new object[]{true});
            GameController.instObj.isActive = true;
            DestroyObject(gameObject);
        } else {
            // isPaying freezes the countdown in Update; OnPayResult clears it and removes this
            // listener.
            isPaying = true;
            EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
            //发起购买
            if (!UserModel.isEverydaySale(UserModel.BUY_STEP))
            {
                PayManager.inst.pay(PayManager.PAY_STEP_FIRST, ItemDataManager.getData(14).description);
            }
            else {
                PayManager.inst.pay(PayManager.PAY_STEP, ItemDataManager.getData(14).description);
            }
        }
    }

    void OnPayResult(EventBase e) {
        // Any result clears isPaying and the listener; on failure the panel stays open and the
        // countdown resumes.
        isPaying = false;
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
        PayResult payResult = (PayResult)e.eventValue;
        if (payResult.type == PayResult.PAY_SUCCESS) {
            Console.print("短代购买道具成功：" + payResult.id);
            // Adds buyItemCount of item 14 and then uses one, so any extra items stay in the
            // inventory.
            ItemManager.addItem(14, buyItemCount, 10, 14);
            GameStart.lual.GetFunction("OnBattleContinue").Call(new object[]{true});
            ItemManager.UseItem(transform.parent, 14, GameController.SceneID);
            GameController.instObj.isActive = true;
            // The logging below still runs, since Unity carries out DestroyObject at the end of
            // the frame.
            DestroyObject(gameObject);
            UserInfoLog userInfoLog = new UserInfoLog();
            userInfoLog.type = (int)UserInfoLog.UserInfoLogType.CURRENCY;
            userInfoLog.useType = (int)UserInfoLog.UserInfoType.RMB_USETYPE_ADD;
            // The logged amount comes from the price table by product id, not from the shown
            // label.
            userInfoLog.count = PayTable.inst.lookupPrice(payResult.id);
            userInfoLog.time = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
            userInfoLog.source = (int)UserModel.MONEY_SOURCE_TYPE.ITEM;
            userInfoLog.sourceID = payResult.id;
            SqliteManager.Instance.InsertUserInfoLogData(userInfoLog);
            // Without the daily sale flag, BUY_STEP is written as "1" into the firstSale JSON and
            // stored through UpdateUserEverydaySale; if parsing gives null, an empty object is
            // used.
            if (!UserModel.isEverydaySale(UserModel.BUY_STEP))
            {
                LitJson.JSONNode n = LitJson.JSONNode.Parse(UserModel.firstSale);
                if (n == null) {
                    n = LitJson.JSONNode.Parse("{}");
                }
                n.Add(UserModel.BUY_STEP, "1");
                SqliteManager.Instance.UpdateUserEverydaySale(n.ToString());
            }
        }
    }
}
