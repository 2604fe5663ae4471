/*
 * Drives the boss-challenge medal screen: daily chests unlocked by medal thresholds, and a weekly
 * award scaled by how many friends the player's medals match or beat. Start wires clicks, event
 * listeners and socket callbacks. Init then fills the day view from the UserModel snapshot
 * (lastMedal, lastMedalCount, lastMedalAward) and requests the friend rank, whose reply builds the
 * week view. A chest claim sends a request dated yesterday or today; on success it credits the
 * rewards and may roll the snapshot forward to the live medal values. Starting or leaving while
 * the snapshot differs from the live values goes through a confirm panel that rolls the snapshot
 * forward first.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Assets.Scripts.cmd;

public class ChallengeController : MonoBehaviour
{
    /// <summary>
    /// Compared with the snapshot's medalCount: below it, the remaining count shows in freeCount;
    /// at or above it, rmbPanel shows instead. E.g. medalCount 1 shows 1.
    /// </summary>
    static int maxMedalCount = 2;

    // 七到检查的总积分
    static int maxWeekScore = 60;

    public GameObject mask;

    public GameObject myMedal;

    public GameObject rmbPanel;

    public GameObject rmbLabel;
    public GameObject freeCount;

    public GameObject perLabel;

    public GameObject weekAward;

    public GameObject noFriend;
    public GameObject closePanel;
    public GameObject weekPanel;

    public GameObject rankPanel;

    public GameObject pageGrid;

    public GameObject toolTip;

    public GameObject medalIcon;

    public GameObject explain;

    public GameObject explainPanel;

    public GameObject bossExplain;
    public GameObject bossExplainPanel;

    public GameObject getWeekButton;

    /// <summary>
    /// Chest buttons. awardEffects is indexed in parallel, and dayMedalCount gives each chest's
    /// medal threshold, so both need at least awards.Length entries.
    /// </summary>
    public GameObject[] awards;

    /// <summary>
    /// Week award slots; slots past the size of ChallengeDataManager.weekAwards are hidden.
    /// </summary>
    public GameObject[] awardCounts;

    public GameObject[] awardEffects;

    /// <summary>
    /// Friend rank from the last GET_BOSS_MEDAL_RANK reply, sorted by score descending; the
    /// player's own row carries the snapshot medal count.
    /// </summary>
    private List<FriendMedalRank> friendMedalRank = new List<FriendMedalRank>();

    private int medal;

    private int medalCount;

    private int medalAward;

    /// <summary>
    /// The player's own score in the rank list, or 0 when the reply has no row with the player's
    /// id.
    /// </summary>
    private int myRankMedal = 0;

    /// <summary>
    /// Taken from the rank reply; it enables the week claim button only when the rank has at least
    /// 4 entries.
    /// </summary>
    private bool canGetWeekAward = false;

    /// <summary>
    /// Multiplier set by updateWeekMedal and applied to every week reward when the claim succeeds.
    /// </summary>
    private int weekRatio = 1;

    /// <summary>
    /// Tells OnSureCLose whether the confirm panel came from start (true) or from close (false).
    /// </summary>
    private bool isStartChallenge = false;

    void Start()
    {
        Init();
        UIEventListener.Get(mask).onClick = hideTip;
        UIEventListener.Get(explain).onClick = onExplain;
        UIEventListener.Get(bossExplain).onClick = onBossExplain;

        // The listeners and socket callbacks registered here are removed one for one in OnDestroy.
        EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);
        EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);

        ClientSocket.inst.AddCallback(CommandID.GET_BOSS_DAY_AWARD, getDayAward);
        ClientSocket.inst.AddCallback(CommandID.GET_BOSS_WEEK_AWARD, getWeekAward);
        ClientSocket.inst.AddCallback(CommandID.GET_BOSS_MEDAL_RANK, showMedalRank);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);

        ClientSocket.inst.DelCallback(CommandID.GET_BOSS_DAY_AWARD, getDayAward);
        ClientSocket.inst.DelCallback(CommandID.GET_BOSS_WEEK_AWARD, getWeekAward);
        ClientSocket.inst.DelCallback(CommandID.GET_BOSS_MEDAL_RANK, showMedalRank);
    }

    void OnConnectError(EventBase evt)
    {
        PopManager.showNotice((int)NoticeType.NOT_WORK);
    }

    void onExplain(GameObject obj)
    {
        explainPanel.SetActive(true);
    }

    void onBossExplain(GameObject obj)
    {
        bossExplainPanel.SetActive(true);
    }

    /// <summary>
    /// A player change redraws only the day view from the snapshot; the week view is not touched
    /// here.
    /// </summary>
    void playerChange(EventBase eb)
    {
        updateDayMedal();
    }

    void Init()
    {
        updateDayMedal();
        // 隐藏七挑信息
        weekPanel.SetActive(false);
        // The week panel stays hidden and its claim button stays off until showMedalRank fills
        // them.
        getWeekButton.GetComponent<UIButton>().isEnabled = false;

        // 更新七挑
        CMD_REQ_126.CMD_REQ_126 req = new CMD_REQ_126.CMD_REQ_126();
        ClientSocket.inst.Send(CommandID.GET_BOSS_MEDAL_RANK, req);
    }

    void showMedalRank(System.Object sender, MessageEventArgs e)
    {
        using (var ms = e.data)
        {
            var res = ProtoBuf.Serializer.Deserialize<CMD_RES_126.CMD_RES_126>(ms);
            // Resetting before each reply makes a second reply replace the list rather than add to
            // it.
            myRankMedal = 0;
            canGetWeekAward = res.canGet;
            friendMedalRank.Clear();
            for (int i = 0; i < res.rankList.Count; i++)
            {
                FriendMedalRank rank = new FriendMedalRank();
                rank.roleID = res.rankList[i].roleId;
                rank.score = res.rankList[i].score;
                friendMedalRank.Add(rank);

                // The player's own row takes the snapshot medal count instead of the server score;
                // since rank is already in the list, the list sees the change.
                if (rank.roleID == UserModel.myId)
                {
                    rank.score = (int)UserModel.lastMedal;
                    myRankMedal = rank.score;
                }
            }

            friendMedalRank.Sort(new Comparison<FriendMedalRank>(onSort));
            updateWeekMedal();
        }
    }

    /// <summary>
    /// Puts higher scores first, because a negative result places left before right. E.g. left 30
    /// and right 12 give -18, so 30 comes first.
    /// </summary>
    public int onSort(FriendMedalRank left, FriendMedalRank right)
    {
        return right.score - left.score;
    }

    void updateWeekMedal()
    {
        weekPanel.SetActive(true);
        // 少于4个人，不能参与
        if (friendMedalRank.Count < 4)
        {
            noFriend.SetActive(true);
            weekAward.SetActive(false);
        }
        else
        {
            noFriend.SetActive(false);
            weekAward.SetActive(true);
            getWeekButton.GetComponent<UIButton>().isEnabled = canGetWeekAward;

            List<RewardData> awards = ChallengeDataManager.weekAwards;
            // Slots show in table order with the item sprite; their counts are filled further
            // down, once the ratio is known.
            for (int i = 0; i < awardCounts.Length; i++)
            {
                if (i < awards.Count)
                {
                    awardCounts[i].SetActive(true);
                    awardCounts[i].transform.Find("item").gameObject.GetComponent<UISprite>().spriteName = ItemDataManager.getData(awards[i].type).png;
                    awardCounts[i].transform.Find("item").gameObject.GetComponent<UISprite>().MakePixelPerfect();
                }
                else
                {
                    awardCounts[i].SetActive(false);
                }
            }

            // Counts rows scoring at or below the player's own score, ties included, so the
            // player's row counts when present.
            int rankCount = 0;
            for (int i = 0; i < friendMedalRank.Count; i++)
            {
                if (friendMedalRank[i].score <= myRankMedal)
                {
                    rankCount++;
                }
            }
            //超出好友数量，总奖章积分

            int score = 0;
            // The tiers stack: rows 1-10 earn 2 each, rows 11-20 earn 1.5, rows 21-30 earn 1 and
            // rows past 30 earn 0.5, with truncation in the 1.5 and 0.5 bands. E.g. rankCount 25
            // gives 0 + 5 + 15 + 20 = 40.
            if (rankCount > 30)
            {
                score += (int)((rankCount - 30) * 0.5f);
            }

            if (rankCount > 20)
            {
                score += rankCount - 20 > 10 ? 10 : rankCount - 20;
            }

            if (rankCount > 10)
            {
                score += (int)(((rankCount - 10 > 10) ? 10 : (rankCount - 10)) * 1.5f);
            }

            if (rankCount >= 0)
            {
                score += ((rankCount > 10 ? 10 : rankCount) * 2);
            }

            // maxWeekScore caps the score and is the 100% mark for perLabel; the tiers reach it at
            // rankCount 60.
            score = score > maxWeekScore ? maxWeekScore : score;
            // score / weekAwardRatio is integer division before Floor, so the ratio steps in whole
            // bands. E.g. score 40 and weekAwardRatio 10 give 4 + 1 = 5; any score below
            // weekAwardRatio gives 1.
            int ratio = (int)Math.Floor((double)(score / ChallengeDataManager.weekAwardRatio)) + 1;
            weekRatio = ratio;

            // E.g. score 40 shows (int)(0.666 * 100) = 66%.
            float perValue = score * 1.0f / maxWeekScore;
            perLabel.GetComponent<UILabel>().text = (int)(perValue * 100) + "%";

            for (int i = 0; i < awards.Count; i++)
            {
                // The shown count is ratio times the table num, and getWeekAward credits the same
                // product.
                awardCounts[i].transform.Find("count").GetComponent<UILabel>().text = (ratio * awards[i].num) + string.Empty;
            }
        }
    }

    /// <summary>
    /// 初始化每日奖章界面
    /// </summary>
    void updateDayMedal()
    {
        // Reads the snapshot, not the live medal values; getDayAward and OnSureCLose move the
        // snapshot forward.
        medal = (int)UserModel.lastMedal;
        medalCount = (int)UserModel.lastMedalCount;
        medalAward = (int)UserModel.lastMedalAward;

        myMedal.GetComponent<UILabel>().text = medal.ToString();
        if (medalCount >= maxMedalCount)
        {
            rmbPanel.SetActive(true);
        }
        else
        {
            rmbPanel.SetActive(false);
            freeCount.GetComponent<UILabel>().text = (maxMedalCount - medalCount) + string.Empty;
        }

        for (int i = 0; i < awards.Length; i++)
        {
            awardEffects[i].SetActive(false);
            awards[i].transform.Find("medal").GetComponent<UILabel>().text = ChallengeDataManager.dayMedalCount[i].ToString();

            // Chests before medalAward are claimed and use the open sprite. Only the chest at
            // medalAward can glow, and only once the snapshot medals reach its threshold. E.g.
            // medalAward 1, medal 25, thresholds 10/20/40/60: chest 0 claimed, chest 1 glows,
            // chests 2 and 3 closed.
            if (i < medalAward)
            {
                awards[i].transform.Find("chest").GetComponent<UISprite>().spriteName = "moneybox2";
            }
            // 当前宝箱奖章已经达到
            else
            {
                awards[i].transform.Find("chest").GetComponent<UISprite>().spriteName = "moneybox";
                if (i == medalAward && medal >= ChallengeDataManager.dayMedalCount[i])
                {
                    awardEffects[i].SetActive(true);
                    awardEffects[i].GetComponent<Animator>().Play("effect27");
                }
            }

            // The loop variable is copied so each click handler keeps its own chest index. At
            // click time the claim test is checked again against the fields as they are then.
            int index = i;
            UIEventListener.Get(awards[i]).onClick = delegate (GameObject button)
            {
                showTip(index);
                if (index == medalAward && medal >= ChallengeDataManager.dayMedalCount[index])
                {
                    getAward(index);
                }
            };
        }
    }

    /// <summary>
    /// 隐藏tip
    /// </summary>
    /// <param name="obj"></param>
    void hideTip(GameObject obj)
    {
        toolTip.SetActive(false);
    }

    /// <summary>
    /// 显示tip
    /// </summary>
    /// <param name="index"></param>
    void showTip(int index)
    {
        toolTip.SetActive(true);

        // DestroyImmediate removes each child at once, so GetChild(0) reaches the next one on each
        // pass; count is read first because childCount falls during the loop.
        int count = toolTip.transform.Find("award").childCount;
        for (int i = 0; i < count; i++)
        {
            DestroyImmediate(toolTip.transform.Find("award").GetChild(0).gameObject);
        }

        List<RewardData> rewards = ChallengeDataManager.GetChallengeDataByIndex(index);
        // Once the threshold is reached, the label says claimed or claimable and the medal icon
        // hides; otherwise the label shows how many medals are still missing.
        if (medal >= ChallengeDataManager.dayMedalCount[index])
        {
            medalIcon.SetActive(false);
            if (index < medalAward)
            {
                toolTip.transform.Find("name").GetComponent<UILabel>().text = "已领取";
            }
            else
            {
                toolTip.transform.Find("name").GetComponent<UILabel>().text = "可领取";
            }
        }
        else
        {
            medalIcon.SetActive(true);
            int leftCount = ChallengeDataManager.dayMedalCount[index] - medal;
            // One-digit gaps get spaces around the number; longer gaps get none.
            if (leftCount > 9)
            {
                toolTip.transform.Find("name").GetComponent<UILabel>().text = "还差" + leftCount + "枚    可领取";
            }
            else
            {
                toolTip.transform.Find("name").GetComponent<UILabel>().text = "还差 " + leftCount + " 枚    可领取";
            }
        }

        for (int i = 0; i < rewards.Count; i++)
        {
            GameObject reward = ResourceManager.inst.InstantiatePrefab("gui/RewardItem", toolTip.transform.Find("award"));
            // Each reward row sits 55 units below the one before it.
            reward.transform.localPosition = new Vector3(0, -i * 55);
            RewardData rewardData = rewards[i];

            GameObject icon = reward.transform.Find("icon").gameObject;
            icon.GetComponent<UISprite>().spriteName = ItemDataManager.getData(rewardData.type).png;
            GameObject num = reward.transform.Find("txt_num").gameObject;
            num.GetComponent<UILabel>().text = "x" + rewardData.num;
        }

        // Background height, arrow and tooltip position all scale with the row count. E.g. 3
        // rewards give height 225, the arrow at y -122 and the tooltip 125 above the chest.
        toolTip.transform.Find("bg").GetComponent<UISprite>().height = (rewards.Count) * 55 + 60;
        toolTip.transform.Find("arrow").localPosition = new Vector3(0, -(rewards.Count) * 55 + 43);
        
        toolTip.transform.localPosition = new Vector3(awards[index].transform.localPosition.x, awards[index].transform.localPosition.y + rewards.Count * 55 - 40, 0);
    }

    /// <summary>
    /// 领取奖励
    /// </summary>
    /// <param name="index"></param>
    void getAward(int index)
    {
        CMD_REQ_125.CMD_REQ_125 req = new CMD_REQ_125.CMD_REQ_125();
        // A snapshot that differs from the live medals belongs to the previous day, so the claim
        // is dated yesterday; otherwise it is dated today.
        if ((int)UserModel.lastMedal != (int)UserModel.medal)
        {
            req.date = System.Convert.ToInt32(DateTimeUtil.DateToInt(DateTimeUtil.DateAfterToday(-1)));
        }
        else
        {
            req.date = System.Convert.ToInt32(DateTimeUtil.DateToInt(DateTime.Today));
        }
        // The server counts chests from 1, and getDayAward subtracts 1 again.
        req.index = index + 1;
        ClientSocket.inst.Send(CommandID.GET_BOSS_DAY_AWARD, req);
    }

    void getDayAward(System.Object sender, MessageEventArgs e)
    {
        using (var ms = e.data)
        {
            var res = ProtoBuf.Serializer.Deserialize<CMD_RES_125.CMD_RES_125>(ms);
            if (res.result == 1)
            {
                // res.index is the 1-based chest just claimed, which equals the number of claimed
                // chests, so it becomes lastMedalAward directly.
                UserModel.lastMedalAward = res.index;
                // A chest of yesterday's tally (dated so by getAward) leaves today's claimed count.
                if ((int)UserModel.lastMedal == (int)UserModel.medal)
                {
                    SqliteManager.Instance.UpdateUserMedalAward(res.index);
                }
                List<RewardData> rewards = ChallengeDataManager.GetChallengeDataByIndex(res.index - 1);
                // Rewards are looked up by the 0-based index. Currencies are stored as the current
                // value plus num; any other type is added as an item.
                for (int i = 0; i < rewards.Count; i++)
                {
                    RewardData rewardData = rewards[i];
                    if (rewardData.type == (int)ItemType.UserMoney)
                    {
                        SqliteManager.Instance.UpdateUserMoney(UserModel.money + rewardData.num, 28);
                    }
                    else if (rewardData.type == (int)ItemType.UserEnergy)
                    {
                        SqliteManager.Instance.UpdateUserEnergy(UserModel.energy + rewardData.num, 26);
                    }
                    else if (rewardData.type == (int)ItemType.UserRmb)
                    {
                        SqliteManager.Instance.UpdateUserRmb(UserModel.rmb + rewardData.num, 27, string.Empty);
                    }
                    else
                    {
                        ItemManager.addItem(rewardData.type, rewardData.num, 11, res.index - 1);
                    }
                }

                // Finds the first threshold the shown medals haven't reached, which is how many
                // chests they reach: all of them if every threshold is reached.
                int lastCount = ChallengeDataManager.dayMedalCount.Count;
                for (int i = 0; i < ChallengeDataManager.dayMedalCount.Count; i++)
                {
                    if (medal < ChallengeDataManager.dayMedalCount[i])
                    {
                        lastCount = i;
                        break;
                    }
                }
                // Once this claim takes the last chest the shown medals reach, the snapshot rolls
                // forward to the live values.
                if (lastCount == res.index)
                {
                    UserModel.lastMedal = UserModel.medal;
                    UserModel.lastMedalCount = UserModel.medalCount;
                    UserModel.lastMedalAward = UserModel.medalAward;
                }
                // The redraw uses the snapshot, possibly rolled forward, and the tooltip reopens
                // on the claimed chest to show its new label.
                updateDayMedal();
                showTip(res.index - 1);
            }
            else
            {
                PopManager.showNotice("领取失败，请重新登录尝试领取");
            }
        }
    }

    void getWeekAward(System.Object sender, MessageEventArgs e)
    {
        using (var ms = e.data)
        {
            var res = ProtoBuf.Serializer.Deserialize<CMD_RES_127.CMD_RES_127>(ms);
            if (res.result == 1)
            {
                // Recomputes weekRatio from the current rank list before crediting; the button is
                // then switched off whatever canGetWeekAward held.
                updateWeekMedal();
                getWeekButton.GetComponent<UIButton>().isEnabled = false;
                List<RewardData> rewards = ChallengeDataManager.weekAwards;
                // Credits each week reward's count as shown: its table num times the ranking's
                // ratio. Results other than 1 change nothing.
                for (int i = 0; i < rewards.Count; i++)
                {
                    RewardData rewardData = rewards[i];
                    if (rewardData.type == (int)ItemType.UserMoney)
                    {
                        SqliteManager.Instance.UpdateUserMoney(UserModel.money + weekRatio * rewardData.num, 28);
                    }
                    else if (rewardData.type == (int)ItemType.UserEnergy)
                    {
                        SqliteManager.Instance.UpdateUserEnergy(UserModel.energy + weekRatio * rewardData.num, 26);
                    }
                    else if (rewardData.type == (int)ItemType.UserRmb)
                    {
                        SqliteManager.Instance.UpdateUserRmb(UserModel.rmb + weekRatio * rewardData.num, 27, string.Empty);
                    }
                    else
                    {
                        ItemManager.addItem(rewardData.type, weekRatio * rewardData.num, 11, 0);
                    }
                }
            }
        }
    }

    void Update()
    {

    }

    public void OnStartChallenge()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        isStartChallenge = true;

        // Starting straight away needs the snapshot to equal the live medals; otherwise the
        // confirm panel runs OnSureCLose, which rolls it forward first.
        if ((int)UserModel.lastMedal == (int)UserModel.medal)
        {
            // With 2 or more challenges used and less than 50 rmb, a tip pops up and nothing
            // starts.
            if ((int)UserModel.medalCount >= 2 && (int)UserModel.rmb < 50)
            {
                PopManager.showtipsbig(this.gameObject.transform, 4, 2);
                return;
            }
            GameStart.lual.GetFunction("getMapGoal").Call(9999);
            GameStart.loadScene.Call(9999);
        }
        else
        {
            closePanel.SetActive(true);
        }
    }

    public void OnShowRank()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        rankPanel.SetActive(true);
        // Rows are rebuilt from the current friendMedalRank every time the panel opens.
        updateMedalRank();
    }

    /// <summary>
    /// 刷新每日奖章排名
    /// </summary>
    void updateMedalRank()
    {
        // Clears the old rows the same way as the tooltip does: count first, then destroy child 0
        // each time.
        int count = pageGrid.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            DestroyImmediate(pageGrid.transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < friendMedalRank.Count; i++)
        {
            // A role id with no friend entry is drawn as the player, using the player's nickname,
            // head, level and snapshot medal count.
            Friend friend = FriendManager.GetFriendByID(friendMedalRank[i].roleID);
            GameObject gift = ResourceManager.inst.InstantiatePrefab("gui/FriendItem", pageGrid.transform);
            gift.GetComponent<UIPanel>().sortingOrder = 120;
            gift.transform.Find("check").gameObject.SetActive(false);
            gift.transform.Find("star").GetComponent<UISprite>().spriteName = "Medal_bg";
            gift.transform.Find("star").GetComponent<UISprite>().MakePixelPerfect();
            gift.transform.Find("star").localScale = new Vector3(0.4f, 0.4f, 0.4f);

            gift.transform.Find("background").gameObject.SetActive(friendMedalRank[i].roleID != UserModel.myId);
            gift.transform.Find("backgroundMy").gameObject.SetActive(friendMedalRank[i].roleID == UserModel.myId);

            gift.transform.Find("roleName").GetComponent<UILabel>().text = (friend != null) ? friend.roleName : UserModel.nickName;
            int level = 0;
            // The player's level shows one less, except at level 1 and at MAX_STAGE_NUM. E.g.
            // level 7 shows 6.
            if ((int)UserModel.level == 1 || (int)UserModel.level == UserModel.MAX_STAGE_NUM)
            {
                level = UserModel.level;
            }
            else
            {
                level = (int)UserModel.level - 1;
            }
            gift.transform.Find("record").GetComponent<UILabel>().text = "第 " + ((friend != null) ? friend.gameLevel : level) + " 关";

            gift.transform.Find("starScore").GetComponent<UILabel>().text = (((friend != null) ? friendMedalRank[i].score : (int)UserModel.lastMedal)) + string.Empty;
            gift.transform.Find("rank").GetComponent<UILabel>().text = (i + 1) + string.Empty;

            // The first three ranks get the no_1 to no_3 badge; the rest get an empty sprite.
            gift.transform.Find("head").GetComponent<UISprite>().spriteName = i <= 2 ? "no_" + (i + 1) : string.Empty;
            gift.transform.Find("headIcon").GetComponent<UISprite>().spriteName = (friend != null) ? friend.roleResource : UserModel.head;
        }

        // Reposition lays out the freshly added rows in the grid.
        pageGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 跳到好友页面
    /// </summary>
    public void OnAddFriend()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        // The screen destroys itself before asking for the Friend panel, passing 1 as its
        // parameter.
        DestroyObject(this.gameObject);

        OpenPanelEvent evt = new OpenPanelEvent();
        evt.eventName = ModuleEvent.OPEN_PANEL;
        evt.path = "Friend";
        evt.param = 1;
        EventDispatcher.Instance().DispatchEvent(evt);
    }

    /// <summary>
    /// 领取七挑奖励
    /// </summary>
    public void OnGetWeekAward()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        CMD_REQ_127.CMD_REQ_127 req = new CMD_REQ_127.CMD_REQ_127();
        // getWeekAward handles the reply and credits the rewards by weekRatio.
        ClientSocket.inst.Send(CommandID.GET_BOSS_WEEK_AWARD, req);
    }

    public void OnCancelClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        closePanel.SetActive(false);
    }

    public void OnCloseRankClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        rankPanel.SetActive(false);
    }

    public void OnCloseExplain()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        explainPanel.SetActive(false);
    }

    public void OnCloseBossExplain()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        bossExplainPanel.SetActive(false);
    }

    public void OnCloseClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        // Clearing the flag makes a confirmed close destroy the screen rather than start a
        // challenge.
        isStartChallenge = false;

        if ((int)UserModel.lastMedal == (int)UserModel.medal)
        {
            DestroyObject(this.gameObject);
        }
        else
        {
            closePanel.SetActive(true);
        }
    }

    /// <summary>
    /// 确认退出挑战界面
    /// </summary>
    public void OnSureCLose()
    {
        // Rolls the snapshot forward to the live values, so the repeated OnStartChallenge now
        // takes its starting branch.
        UserModel.lastMedal = UserModel.medal;
        UserModel.lastMedalCount = UserModel.medalCount;
        UserModel.lastMedalAward = UserModel.medalAward;
        if (isStartChallenge)
        {
            OnStartChallenge();
        }
        else
        {
            DestroyObject(this.gameObject);
        }
    }
}
