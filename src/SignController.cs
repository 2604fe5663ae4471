/*
 * Runs the daily sign-in calendar: thirty day nodes, a head marker over the current day, a reward
 * tooltip, and sign, makeup, ok and close buttons. Each enable queries the server through
 * SignModel and draws the panel from the UserModel sign fields. Replies arrive as SING_INFO_BACK
 * events, and a sign or makeup reply grants that day's rewards, saves the new sign state and
 * slides the head to the new day. status, index, remain_cnt, sign_cnt and remain_day are the
 * panel's working copy of that state. index counts from 1, while node names start at signitem_0.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

/// <summary>
/// One reward: an item type id and its count.
/// </summary>
public class RewardData
{
    public int type;
    public int num;

    public RewardData(int _type, int _num)
    {
        type = _type;
        num = _num;
    }
}

public class Sign : MonoBehaviour
{
    /// <summary>
    /// When status equals SignContant.END, the day at index counts as claimed.
    /// </summary>
    private int status;
    private int remain_cnt;
    private int sign_cnt;
    private int remain_day;

    private int index = 1;

	public GameObject bg;
    public GameObject mask;

    public GameObject head;
    public GameObject headMovie;

    public GameObject goldMovie;
    public GameObject tips;
    public GameObject bg_tips;
    public GameObject tipsPanel;
    public GameObject tipsArrowLeft;
    public GameObject tipsArrowRight;
    public GameObject txt_tipTitle;

    public GameObject items;
    
    public GameObject grid;
    public GameObject txt_remainDay;
    public GameObject txt_buqian;
    public GameObject txt_buqianCost;
    public GameObject txt_info;

    public GameObject btn_close;
    public GameObject btn_sign;
    public GameObject btn_buqian;
    public GameObject btn_ok;

    /// <summary>
    /// Gold cost of the next makeup, set from each reply as (makeupCount + 1) * 10.
    /// </summary>
    private int buqianCost;
    /// <summary>
    /// Node whose now marker is lit, so the next selection can clear it.
    /// </summary>
    private int selectIndex;

    void Start()
    {
        UIEventListener.Get(btn_close).onClick = onCloseClick;
        UIEventListener.Get(btn_sign).onClick = onSignClick;
        UIEventListener.Get(btn_buqian).onClick = onSignClick;
        UIEventListener.Get(btn_ok).onClick = onOkClick;
		UIEventListener.Get(gameObject).onClick = OnPanelClick;

		// In this guide case each of the three buttons gets its own UIPanel with sortingOrder 31
		// and depth 100, so they draw above lower-ordered panels. The guide highlight is placed
		// 149 units below the ok button.
		if ((int)UserModel.level == 8 && GameController.isFirstWin && ClientSocket.inst.Connected) {
			UIPanel panel = btn_sign.gameObject.AddComponent<UIPanel>();
			panel.sortingOrder = 31;
			panel.depth = 100;
            UIPanel panel2 = btn_ok.gameObject.AddComponent<UIPanel>();
            panel2.sortingOrder = 31;
            panel2.depth = 100;
            UIPanel panel3 = btn_buqian.gameObject.AddComponent<UIPanel>();
            panel3.sortingOrder = 31;
            panel3.depth = 100;

            Vector3 pos = new Vector3(btn_ok.transform.localPosition.x, btn_ok.transform.localPosition.y - 149, 0);

            GuideController.ShowOtherGuideStep(8, 4, pos, 276, 118);
		}
        
        head.transform.Find("headIcon").GetComponent<UISprite>().spriteName = UserModel.head;
        UpdateCloseButton();
    }

    private void updateSignData()
    {
        status = (int)UserModel.signStatus;
        index = (int)UserModel.signIndex;
        remain_cnt = (int)UserModel.signRemainCnt;
        sign_cnt = (int)UserModel.signCnt;
        remain_day = (int)UserModel.signRemainDay;
    }

    void OnEnable()
    {
		// Listeners are added on each enable and removed on disable, so a hidden panel ignores
		// replies. The view is reset to the sign state before the query goes out.
		EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);

		EventDispatcher.Instance().addEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);

        btn_sign.SetActive(true);
        btn_buqian.SetActive(false);
        btn_ok.SetActive(false);
        goldMovie.SetActive(false);
        // Alpha 0 makes onNodeClick treat the tooltip as hidden, so the first node selection shows
        // it.
        tips.GetComponent<UIPanel>().alpha = 0;
        txt_remainDay.GetComponent<UILabel>().text = string.Empty;
        headMovie.GetComponent<UIPlayAnimation>().StopAllCoroutines();
        RequestSignInfo();
    }

	void OnDisable()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);
    }

    void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK, GetInfoReciever);

		// The guide condition is checked again here, so the hand is closed and the level click
		// started only if it still holds.
		if ((int)UserModel.level == 8 && GameController.isFirstWin && ClientSocket.inst.Connected) {
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND, null);
			MainController.instObj.StartClick((int)UserModel.level);
		}
	}
    
    private void RequestSignInfo()
    {
        // The query's reply is handled in GetInfoReciever; the lines below draw the panel from the
        // UserModel sign fields as they stand.
        SignModel.Operate((int)SignContant.QUERY);
        updateSignData();
        UpdateSignPanel();
        // Node names start at 0, so index 5 is signitem_4. The head sits 35 units above that node,
        // whose position is taken as its local position plus the grid's.
        GameObject item = grid.transform.Find("signitem_" + (index - 1)).gameObject;
        Vector3 itemPos = new Vector3(item.transform.localPosition.x + item.transform.parent.localPosition.x, item.transform.localPosition.y + item.transform.parent.localPosition.y, 0);
        head.transform.localPosition = new Vector3(itemPos.x, itemPos.y + 35, 0);
    }

    private void GetInfoReciever(EventBase e)
    {
        CMD_RES_103.CMD_RES_103 data = (CMD_RES_103.CMD_RES_103)e.eventValue;
        
        // Query replies only refresh the makeup cost; every other operation is a sign or makeup
        // result and grants rewards first.
        if (data.operate != (int)SignContant.QUERY)
        {
            Console.print("签到操作返回成功！");
            GetRewardBackHandler(data);
        }

        // Recomputed after the reward handler, so a makeup charge uses the cost shown when it was
        // clicked; makeupCount 2 gives 30.
        buqianCost = (data.makeupCount + 1) * 10;
        txt_buqianCost.GetComponent<UILabel>().text = buqianCost + string.Empty;
    }

    private void GetRewardBackHandler(CMD_RES_103.CMD_RES_103 data)
    {
        bool shouldMove = false;

        status = data.status;

        if (index != data.index)
        {
            shouldMove = true;
        }

        index = data.index;
        remain_cnt = data.remainMakeupCount;
        sign_cnt = data.makeupCount;

        if (data.operate == (int)SignType.makeup)
        {
            // Only makeup results are charged, and the amount is buqianCost.
            SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb - buqianCost, (int)PointType.StudyStoneConsume, string.Empty);
        }

        // The close button comes back after any sign result, even when UpdateCloseButton hid it
        // for an auto-opened panel.
        btn_close.SetActive(true);

        bool isUserMoney = false;

        // Rewards are those of the new index, so a sign that moves the index to 6 grants day 6's
        // list.
        List<RewardData> list = SignConfig.getData(index);

        for (int i = 0; i < list.Count; i ++)
        {
            RewardData rewardData = list[i];
            // Money, energy and rmb rewards change user totals directly; any other type is treated
            // as an item id.
            if (rewardData.type == (int)ItemType.UserMoney)
            {
                isUserMoney = true;
                SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + rewardData.num, (int)UserMoneyType.WinLevelRreward);
            }
            else if (rewardData.type == (int)ItemType.UserEnergy)
            {
                SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy + rewardData.num, (int)UserChangeEnergyType.SingleReward);
            }
            else if (rewardData.type == (int)ItemType.UserRmb)
            {
                SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb + rewardData.num, (int)PointType.StudyStoneSingleReward, string.Empty);
            }
            else 
            {
                ItemManager.addItem(rewardData.type, rewardData.num, (int)ItemChangeType.WinNewLevel, data.index);
            }
        }

        // The new state is saved after the rewards; remain_day is written as the panel already
        // held it.
        SqliteManager.Instance.UpdateUserSignStatus(status);
        SqliteManager.Instance.UpdateUserSignIndex(index);
        SqliteManager.Instance.UpdateUserSignRemainCnt(remain_cnt);
        SqliteManager.Instance.UpdateUserSignCnt(sign_cnt);
        SqliteManager.Instance.UpdateUserSignRemainDay(remain_day);

        if (isUserMoney)
        {
            // Switching off before on restarts the gold animation even if it is still showing from
            // an earlier reward.
            goldMovie.SetActive(false);
            goldMovie.SetActive(true);
        }

        Console.print("get reward state:" + status + " index:" + index + " remain cnt:" + remain_cnt);

        // Redrawn before the head moves, so node states match the new index.
        UpdateSignPanel();

        GameObject item = grid.transform.Find("signitem_" + (index - 1)).gameObject;
        GameObject item1;
        
        if (shouldMove)
        {
            item1 = grid.transform.Find("signitem_" + (index - 2)).gameObject;
        }
        else
        {
            item1 = item;
        }

        Vector3 itemPos = new Vector3(item.transform.localPosition.x + item.transform.parent.localPosition.x, item.transform.localPosition.y + item.transform.parent.localPosition.y, 0);

        // The head animates only when it is not already 35 units above the target node, and it
        // tweens there over 0.8 seconds.
        if (head.transform.localPosition.x != itemPos.x || head.transform.localPosition.y != itemPos.y + 35)
        {
            headMovie.GetComponent<UIPlayAnimation>().Play(true);
            
            TweenPosition.Begin(head, 0.8f, new Vector3(itemPos.x, itemPos.y + 35, 0));
        }
    }

    private void UpdateCloseButton()
    {
        // The panel's AppParams carries a SignParam. With none, close is shown; otherwise close is
        // hidden when isAuto is set.
        AppParams param = GetComponent<AppParams>();
        SignParam sign = (SignParam)param.param;
        if (sign != null)
        {
            btn_close.SetActive(!sign.isAuto);
        }
        else
        {
            btn_close.SetActive(true);
        }
    }

    private void OnPanelClick(GameObject button)
    {
        // A click on the panel background fades the tooltip out and hides the guide.
        TweenAlpha.Begin(tips, 0.3f, 0);

		GuideController.HideGuide();
    }

    private void onSignClick(GameObject button)
    {
		MusicManager.instObj.PlaySound("sound/button");

        TweenAlpha.Begin(tips, 0.3f, 0);

        Console.print("sign btn click:" + button.name);
        // The sign and makeup buttons share this handler and are told apart by object name.
        if (button.name == "btn_sign")
        {
			UM.Event("sign_check");

            SignModel.Operate((int)SignType.signToday);
        }
        else
        {
            // A makeup the player can't afford records the shortfall and opens the top-up tip
            // instead, leaving the guide shown; rmb 25 against a cost of 30 records 5.
            if ((int)UserModel.rmb - buqianCost < 0)
            {
                TipsbigController.rmb = buqianCost - (int)UserModel.rmb;
                PopManager.showtipsbig(gameObject.transform, 4, 0);
                return;
            }

			UM.Event("sign_recheck");

            SignModel.Operate((int)SignType.makeup);
        }

		GuideController.HideGuide();
		// Marks guide 8 as skipped once a sign or makeup is sent.
		GuideController.skipArr[8] = true;
    }

	private void OnConnectError(EventBase evt)
	{
		Console.print("网络连接异常，签到操作失败");

		PopManager.showNotice(12);
	}

    private void onOkClick(GameObject button)
    {
		MusicManager.instObj.PlaySound("sound/button");

        Console.print("ok btn click:" + button.name);

        // Deactivating first runs OnDisable at once, removing the listeners before the deferred
        // destroy.
        transform.gameObject.SetActive(false);

        GuideController.HideGuide();
        DestroyObject(gameObject);
    }

    private void onCloseClick(GameObject button)
    {
		MusicManager.instObj.PlaySound("sound/button");

		GuideController.HideGuide();

        DestroyObject(gameObject);
    }

    private void UpdateSignPanel()
    {
        // Exactly one of the sign, makeup and ok buttons ends up visible.
        btn_sign.SetActive(false);
        btn_buqian.SetActive(false);
        btn_ok.SetActive(false);
        txt_buqian.SetActive(false);
        
        if (status == (int)SignContant.END)
        {
            // Once today is claimed, makeup is offered while remain_cnt is above zero, otherwise
            // only ok.
            if (remain_cnt <= 0)
            {
                btn_ok.SetActive(true);
            }
            else 
            {
                btn_buqian.SetActive(true);
                txt_buqian.SetActive(true);
                txt_buqian.GetComponent<UILabel>().text = "还可补签" + remain_cnt + "次";
            }
        }
        else
        {
            btn_sign.SetActive(true);
        }

        // With one day left the count label is blanked and a one-day message shown; otherwise the
        // count sits beside a message that follows it.
        if (remain_day == 1)
        {
            txt_remainDay.GetComponent<UILabel>().text = string.Empty;
            txt_info.GetComponent<UILabel>().text = "明天清空签到信息";
        }
        else
        {
            txt_remainDay.GetComponent<UILabel>().text = remain_day + string.Empty;
            txt_info.GetComponent<UILabel>().text = "天后清空签到信息";
        }

        UpdateSignNode();
    }

    private void UpdateSignNode()
    {
        // The calendar has 30 nodes, signitem_0 to signitem_29, matching reward days 1 to 30.
        for (int i = 0; i < 30; i ++ )
        {
            SignNode node;
            GameObject item = grid.transform.Find("signitem_" + i).gameObject;
            node = item.GetComponent("SignNode") as SignNode;

            // The old click handler is cleared before NodeClickFun sets a fresh one.
            UIEventListener.Get(item).onClick = null;

            List<RewardData> list = SignConfig.getData(i + 1);
            
            if (list != null)
            {
                // Nodes before the current day are claimed, and the current node too once status
                // is END: with index 5 that is nodes 0 to 3, or 0 to 4 when END. Days with more
                // than one reward use the special states.
                if (i < (index - 1) || (i == index - 1 && status == (int)SignContant.END))
                {
                    //已领取过
                    if (list.Count == 1)
                    {
                        node.SetSignStatus(i, (int)SignStatus.Signed);
                    }
                    else 
                    {
                        node.SetSignStatus(i, (int)SignStatus.SpecialSigned);
                    }
                }
                else
                {
                    //未领取过
                    if (list.Count == 1)
                    {
                        node.SetSignStatus(i, (int)SignStatus.None);
                    }
                    else
                    {
                        node.SetSignStatus(i, (int)SignStatus.Special);
                    }
                }
            }
            else
            {
                // Days without config fall back to the plain unsigned state.
                node.SetSignStatus(i, (int)SignStatus.None);
            }

            NodeClickFun(item, i);
        }

        int focus = 0;

        // Focus goes to today's node while it is unsigned, otherwise to the next day's node,
        // capped at the last: index 5 with END focuses signitem_5, and index 30 with END stays on
        // signitem_29.
        if (status != (int)SignContant.END)
        {
            focus = index - 1;
        }
        else 
        {
            focus = index > 29 ? 29 : index;
        }
         
        onNodeClick(grid.transform.Find("signitem_" + focus).gameObject, focus);
    }

    private void NodeClickFun(GameObject item, int i)
    {
        // The lambda captures i through this parameter, so each node reports its own index.
        UIEventListener.Get(item).onClick = delegate(GameObject button)
        {
            onNodeClick(button, i);
        };
    }

    private void onNodeClick(GameObject button, int i)
    {
        // When the tooltip is fully shown, a node click only fades it out; clicks at any other
        // alpha select the node.
        if (tips.GetComponent<UIPanel>().alpha == 1)
        {
            TweenAlpha.Begin(tips, 0.3f, 0);
        }
        else
        {
            grid.transform.Find("signitem_" + selectIndex).Find("now").gameObject.SetActive(false);
            button.transform.Find("now").gameObject.SetActive(true);
            selectIndex = i;

            // Day i + 1 is either already claimed, today's unclaimed day, or a future day.
            if (i + 1 < index || (i + 1 == index && status == (int)SignContant.END))
            {
                txt_tipTitle.GetComponent<UILabel>().text = "已签到";
            }
            else if ((i + 1 == index && status != (int)SignContant.END))
            {
                txt_tipTitle.GetComponent<UILabel>().text = "今天签到可获得：";
            }
            else
            {
                // Days still to sign count today when it is unclaimed: with index 5, node 7 (day
                // 8) needs 3 more after END and 4 before it.
                if (status == (int)SignContant.END)
                {
                    txt_tipTitle.GetComponent<UILabel>().text = "再签到" + (i + 1 - index) + "天可获得：";
                }
                else
                {
                    txt_tipTitle.GetComponent<UILabel>().text = "再签到" + (i + 1 - index + 1) + "天可获得：";
                }
            }

            foreach (Transform child in tipsPanel.transform)
            {
                // Unity removes the old reward rows at the end of the frame.
                Destroy(child.gameObject);
            }

            List<RewardData> list = SignConfig.getData(i + 1);

            for (int j = 0; j < list.Count; j++)
            {
                GameObject item = ResourceManager.inst.InstantiatePrefab("gui/RewardItem", tipsPanel.transform);
                // Rows stack downward 55 units apart.
                item.transform.localPosition = new Vector3(0, -j * 55, 0);

                RewardData rewardData = list[j];

                GameObject icon = item.transform.Find("icon").gameObject;
                icon.GetComponent<UISprite>().spriteName = ItemDataManager.getData(rewardData.type).png;
                
                GameObject txt_num = item.transform.Find("txt_num").gameObject;
                txt_num.GetComponent<UILabel>().text = "x" + rewardData.num;
            }

            // Tooltip height grows by 55 per reward: two rewards give 80 + 110 + 15 = 205.
            int height = 80 + list.Count * 55 + 15;

            bg_tips.GetComponent<UISprite>().height = height;

            // Nodes are grouped in threes. Even groups (nodes 0–2, 6–8, …) show the left arrow
            // with the tooltip 190 left of the node; odd groups show the right arrow with it 550
            // left.
            int groupMode = i / 3;

            if (groupMode % 2 == 0)
            {
                tipsArrowLeft.SetActive(true);
                tipsArrowRight.SetActive(false);

                tipsArrowLeft.transform.localRotation = Quaternion.Euler(0, 0, -180);
                tipsArrowLeft.transform.localPosition = new Vector3(3, -(height / 2), 0);

                tips.transform.localPosition = new Vector3(button.transform.localPosition.x - 190, button.transform.localPosition.y + height / 2 + 405, 0);
            }
            else
            {
                tipsArrowLeft.SetActive(false);
                tipsArrowRight.SetActive(true);

                tipsArrowRight.transform.localPosition = new Vector3(238, -(height / 2), 0);

                tips.transform.localPosition = new Vector3(button.transform.localPosition.x - 550, button.transform.localPosition.y + height / 2 + 405, 0);
            }

            // If the tooltip's bottom edge would fall below -160, it is raised so the bottom sits
            // at -160, and both arrows take minus the new tooltip y: height 205 gives y 45 and
            // arrows at -45.
            if (tips.transform.localPosition.y - height < -160)
            {
                tips.transform.localPosition = new Vector3(tips.transform.localPosition.x, height - 160, 0);
                tipsArrowLeft.transform.localPosition = new Vector3(tipsArrowLeft.transform.localPosition.x, -tips.transform.localPosition.y, 0);
                tipsArrowRight.transform.localPosition = new Vector3(tipsArrowRight.transform.localPosition.x, -tips.transform.localPosition.y, 0);
            }

            // Fades in from 0.5 to 1 over 0.3 seconds; until it reaches 1, node clicks select
            // rather than close.
            tips.GetComponent<UIPanel>().alpha = 0.5f;
            TweenAlpha.Begin(tips, 0.3f, 1);
        }
    }
}
