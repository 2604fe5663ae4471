/*
 * Handles a one-off gift panel. Buying starts a PAY_SUPER payment, and a successful PAY_RESULT
 * event grants money and items, logs the purchase, records the gift in the player's
 * permanent-purchase JSON and destroys the panel. The listener is added in Start and removed in
 * OnDestroy.
 */
using System;
using UnityEngine;

public class SuperNewGift : MonoBehaviour {
	// Use this for initialization

	void Start () {
        EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
	}

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnBuyGift()
    {
        MusicManager.instObj.PlaySound("sound/button");
        PayManager.inst.pay(PayManager.PAY_SUPER, string.Empty);
    }

    /// <summary>
    /// Reacts to every successful PAY_RESULT while the panel exists; result.id only feeds the
    /// logged goods type and price.
    /// </summary>
    private void OnPayResult(EventBase e)
    {
        PayResult result = ( PayResult )e.eventValue;
        if ( result.type == PayResult.PAY_SUCCESS )
        {
            int goods = PayTable.inst.lookupType(result.id);

            Console.print("短代购买道具成功：" + goods);
            //添加到背包里
            SqliteManager.Instance.UpdateUserMoney(UserModel.money + 100000, 30);
            ItemManager.addItem(32, 5, 12, 0);
            ItemManager.addItem(11, 2, 12, 0);
            ItemManager.addItem(12, 2, 12, 0);

            UserInfoLog log = new UserInfoLog();
            log.type = 4;
            log.useType = 2;
            log.count = PayTable.inst.lookupPrice(result.id);
            log.time = System.Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
            log.source = 29;
            log.sourceID = UserModel.SUPER_GIFT;

            SqliteManager.Instance.InsertUserInfoLogData(log);

            //用户可以终身购买的付费道具标记一下，不可再购买
            if (!UserModel.isForeverRmbPay(UserModel.SUPER_GIFT))
            {
                // When the stored JSON does not parse to a node, it starts from an empty object,
                // then adds the SUPER_GIFT key with "1".
                var dic = LitJson.JSONNode.Parse(UserModel.rmbPay);
                if (dic == null)
                {
                    dic = LitJson.JSONNode.Parse("{}");
                }
                dic.Add(UserModel.SUPER_GIFT, "1");
                SqliteManager.Instance.UpdateRmbPayInfo(dic.ToString());
            }

            //看到最后关闭界面
            GameObject.DestroyObject(gameObject);
        }
    }

    public void OnCloseClick()
    {
        MusicManager.instObj.PlaySound("sound/button");
        GameObject.DestroyObject(gameObject);
    }
}
