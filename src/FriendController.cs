/*
 * Drives a friends screen and its add-friend panel. Start builds the friend list and subscribes to
 * FriendManager events, whose handlers re-read FriendManager and redraw the list, the ID-search
 * result or the auto-found slots, while OnDestroy removes the same four listeners. The list shows
 * all friends plus a row for the player, sorted and ranked, and a flag turns the add and delete
 * buttons into confirm-delete and cancel. The add panel has two modes, search by a typed numeric
 * ID with an on-screen keyboard, or a refreshable list of suggested roles with one add button
 * each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendController : MonoBehaviour {
    // 好友入口
    public static FriendController instObj;
    // 屏蔽Mask
    public GameObject mask;

    // 无好友
    public GameObject noFriendTip;
    // 好友页面
    public GameObject pageGrid;
    // 添加好友按钮的文字
    public GameObject addButtonTitle;
    // 删除好友按钮的文字
    public GameObject deleteButtonTitle;
    // 添加好友按钮
    public GameObject addButton;
    // 删除好友
    public GameObject deleteButton;
    // 添加好友页面
    public GameObject addPanel;
    // 添加页面缩放
    public GameObject addPanelObject;
    // 键盘输入
    public GameObject keyboard;
    // 搜索箭头
    public GameObject searchArrow;
    // 搜索页面
    public GameObject searchPanel;
    // 输入框
    public GameObject input;
    // 输入显示Label
    public GameObject inputLabel;

    // 提示
    public GameObject onFriendTip;
    // 查找的好友展示
    public GameObject findFriendItem;
    // 自己的ID
    public GameObject myID;
    // 查找好友名字
    public GameObject findFriendName;
    // 查找好友记录
    public GameObject findFriendRecord;
    // 请求添加好友
    public GameObject requestAddFriend;
    // 查找好友头像
    public GameObject findFriendHead;

    // 自动查找按钮
    public GameObject autoButton;
    // 自动查找箭头
    public GameObject autoArrow;
    // 自动查找好友页面
    public GameObject autoPanel;
    // 刷新按钮
    public GameObject refreshButton;
    // 查找的好友
    public GameObject[] findFriends;
    // 数字键盘按钮
    public GameObject[] numButtons;

    /// <summary>
    /// Looked up in Init and not used elsewhere in this class.
    /// </summary>
    private UIRoot root;
    // 是否删除好友
    private bool isDeleteFriend = false;
    // 好友队列
    private List<Friend> friends;
    // 好友显示列表
    private List<GameObject> friendGrids;
    
    /// <summary>
    /// Caret selection captured on each press of the input and reset when the input is cleared.
    /// </summary>
    private int selectionStart = 0;
    private int selectionEnd = 0;

    /// <summary>
    /// Init runs before the list request, so the screen first draws from whatever FriendManager
    /// holds, then redraws when FRIEND_CHANGE arrives.
    /// </summary>
    void Start () {
        instObj = this;
        Init();
        FriendManager.requestFriendList();
        EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);
        EventDispatcher.Instance().addEventListener(ModuleEvent.FRIEND_CHANGE, friendChange);
        EventDispatcher.Instance().addEventListener(ModuleEvent.FIND_FRIEND_CHANGE, findFriendChange);
        EventDispatcher.Instance().addEventListener(ModuleEvent.AUTO_FIND_FRIEND_CHANGE, autoFindFriendChange);
    }

    //-------------------------------------监听---------------------------------------
    
    void Init()
    {
        // Friend rows are rebuilt from scratch, and the own ID label is tappable to copy it.
        isDeleteFriend = false;
        friendGrids = new List<GameObject>();
        root = FindObjectOfType<UIRoot>();
        myID.GetComponent<UILabel>().text = UserModel.myId + "";
        UIEventListener.Get(myID).onClick = OnMyIDClick;
        UIEventListener.Get(mask).onClick = OnMaskClick;
        UIEventListener.Get(input).onClick = OnInputClick;
        UIEventListener.Get(input).onPress = OnInputPress;

        // Each suggestion slot's add button is the child named after the slot's index, so
        // OnAddFriendClick can parse the index back from the button's name.
        for (int i = 0; i < findFriends.Length; i++)
        {
            UIEventListener.Get(findFriends[i].transform.Find(i + "").gameObject).onClick = OnAddFriendClick;
        }
        for(int i = 0; i < numButtons.Length; i++)
        {
            UIEventListener.Get(numButtons[i]).onClick = OnNumClick;
        }
        // A param other than -1 opens the add panel straight into auto-find mode; isDeleteFriend
        // is false here, so OnAddFriend takes its add branch.
        updateFriend();

        int param = (int)GetComponent<AppParams>().param;
        if(param != -1)
        {
            OnAddFriend();
            OnRefresh();
            setFindFriendType(1);
        }
    }

    void OnMyIDClick(GameObject id)
    {
        // Puts the ID label's text in a TextEditor and calls Copy, placing it on the system
        // clipboard.
        TextEditor te = new TextEditor();
        te.content = new GUIContent(myID.GetComponent<UILabel>().text);
        te.OnFocus();
        te.Copy();
    }

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.FRIEND_CHANGE, friendChange);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.FIND_FRIEND_CHANGE, findFriendChange);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.AUTO_FIND_FRIEND_CHANGE, autoFindFriendChange);
    }

    private void OnConnectError(EventBase evt)
    {
        // Shows the notice only when the failed command is one of the four friend commands; other
        // disconnects are left to other listeners.
        int type = (int)evt.eventValue;
        if (type == Assets.Scripts.cmd.CommandID.ADD_FRIEND ||
            type == Assets.Scripts.cmd.CommandID.DELETE_FRIEND ||
            type == Assets.Scripts.cmd.CommandID.REFRESH_ADD_FRIEND ||
            type == Assets.Scripts.cmd.CommandID.FIND_FRIEND)
        {
            PopManager.showNotice((int)NoticeType.NOT_WORK);
        }
    }

    void friendChange(EventBase eb)
    {
        updateFriend();
    }

    void findFriendChange(EventBase eb)
    {
        updateFindFriend();
    }

    void autoFindFriendChange(EventBase eb)
    {
        updateAutoFindFriend();
    }

    private void OnAddFriendClick(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button");
        // The button name is the slot index set up in Init, e.g. "2" picks the third auto-found
        // role; an index past the current list is ignored.
        int index = Convert.ToInt32(button.name);
        List<Friend> friends = FriendManager.GetAutoFindFriends();
        if (index < friends.Count)
        {
            FriendManager.AddFriend(friends[index].roleID);
        }
    }

    private void OnNumClick(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button");
        string str = input.GetComponent<UIInput>().value;
        // Caps the ID at 9 digits, so the largest input 999999999 still fits the Convert.ToInt32
        // done when searching.
        if(str.Length < 9)
        {
            int cursor = input.GetComponent<UIInput>().cursorPosition;
            input.GetComponent<UIInput>().value = str.Insert(cursor, button.name);
        }
    }

    /// <summary>
    /// Closing the keyboard, whether by tapping the mask or through setFindFriendType, also starts
    /// a search if any digits were entered; with the keyboard already hidden nothing happens.
    /// </summary>
    private void OnMaskClick(GameObject mask = null)
    {
        if (keyboard.activeSelf)
        {
            keyboard.SetActive(false);
            string str = input.GetComponent<UIInput>().value;
            if(str != string.Empty)
            {
                FriendManager.FindFriend(Convert.ToInt32(str));
            }
        }
    }

    private void OnInputClick(GameObject button) {
        // Replays the keyboard's tween from its start each time it opens.
        if (!keyboard.activeSelf)
        {
            keyboard.SetActive(true);
            keyboard.GetComponent<UITweener>().ResetToBeginning();
            keyboard.GetComponent<UITweener>().PlayForward();
        }
    }

    private void OnInputPress(GameObject input, bool isPress)
    {
        selectionStart = input.GetComponent<UIInput>().selectionStart;
        selectionEnd = input.GetComponent<UIInput>().selectionEnd;
    }
    
    //-------------------------------------更新---------------------------------------
    public void updateFriend()
    {
        // Rows are rebuilt first so updateData can fill them by index.
        updatePage();
        updateData();
    }

    private void updatePage()
    {
        // An empty list shows the no-friend tip, hides delete and moves the add button to the
        // middle; any rebuild also leaves delete mode.
        friends = FriendManager.GetFriends();
        noFriendTip.SetActive(friends.Count == 0);
        deleteButton.SetActive(friends.Count != 0);
        addButton.transform.localPosition = friends.Count == 0 ? new Vector3(0f, -562f, 0f) : new Vector3(-188f, -562f, 0f);
        isDeleteFriend = false;
        showCheckBox();

        // The player's own row joins the list only when there is at least one friend, so it is
        // ranked among them by FriendManager.onSort.
        if(friends.Count > 0)
        {
            Friend my = new Friend();
            my.roleID = UserModel.myId;
            my.roleName = UserModel.nickName;
            my.roleResource = UserModel.head;
            my.starCount = BattleManager.GetAllSatr();
            // Shown level is one less than UserModel.level except at level 1 and at MAX_STAGE_NUM,
            // e.g. level 5 shows 4, level 1 stays 1.
            if((int)UserModel.level == 1  || (int)UserModel.level == (int)UserModel.MAX_STAGE_NUM)
            {
                my.gameLevel = (int)UserModel.level;
            } else
            {
                my.gameLevel = (int)UserModel.level - 1;
            }
            friends.Add(my);
            friends.Sort(FriendManager.onSort);
        }

        friendGrids.Clear();
        // Child count is read once because DestroyImmediate removes each child at once, shifting
        // the next one to index 0.
        int count = pageGrid.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            DestroyImmediate(pageGrid.transform.GetChild(0).gameObject);
        }
        for (int i = 0; i < friends.Count; i++)
        {
            GameObject item = ResourceManager.inst.InstantiatePrefab("gui/FriendItem", pageGrid.transform);
            item.transform.Find("check").gameObject.SetActive(false);
            // The player's own row uses a separate background.
            item.transform.Find("background").gameObject.SetActive(friends[i].roleID != UserModel.myId);
            item.transform.Find("backgroundMy").gameObject.SetActive(friends[i].roleID == UserModel.myId);
            friendGrids.Add(item);
        }
        pageGrid.GetComponent<UIGrid>().Reposition();
    }

    private void updateData()
    {
        // friendGrids and friends line up by index; a row without a matching friend is hidden.
        for (int i = 0; i < friendGrids.Count; i++)
        {
            if (i < friends.Count)
            {
                updateFriendItem(friendGrids[i], friends[i]);
            }
            else
            {
                updateFriendItem(friendGrids[i], null);
            }
        }
    }

    private void updateFriendItem(GameObject friendItem, Friend friend)
    {
        if (friend != null)
        {
            friendItem.SetActive(true);
            friendItem.transform.Find("roleName").GetComponent<UILabel>().text = friend.roleName;
            // Level shown is at least 1, so a 0 displays as 1.
            friendItem.transform.Find("record").GetComponent<UILabel>().text = "第 " + Mathf.Max(1, friend.gameLevel) + " 关";
            friendItem.transform.Find("starScore").GetComponent<UILabel>().text = friend.starCount + "";
            // Rank comes from the sorted list position; ranks 1 to 3 get sprites no_1 to no_3 and
            // later rows get an empty sprite name.
            int rank = friends.IndexOf(friend) + 1;
            friendItem.transform.Find("rank").GetComponent<UILabel>().text = rank + "";
            friendItem.transform.Find("head").GetComponent<UISprite>().spriteName = rank <= 3 ? "no_" + rank : "";
            friendItem.transform.Find("headIcon").GetComponent<UISprite>().spriteName = friend.roleResource;
        }
        else
        {
            friendItem.SetActive(false);
        }
    }
    //----------------------------------------------------------------------------

    // 添加好友
    public void OnAddFriend()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // 删除
        if (isDeleteFriend)
        {
            // In delete mode this button confirms: every row whose check toggle is on gives its
            // role ID, and nothing is sent if none is checked.
            List<long> roleIDs = new List<long>();
            for(int i = 0; i < friends.Count; i++)
            {
                if(i < friendGrids.Count && friendGrids[i].transform.Find("check").GetComponent<UIToggle>().value)
                {
                    roleIDs.Add(friends[i].roleID);
                }
            }
            if(roleIDs.Count > 0)
            {
                FriendManager.DeleteFriend(roleIDs);
            }
        }
        else // 添加
        {
            // Opening the add panel clears the ID input, defaults to search mode and replays the
            // scale tween.
            addPanel.SetActive(true);
            input.GetComponent<UIInput>().value = string.Empty;
            selectionStart = selectionEnd = 0;
            setFindFriendType();
            addPanelObject.GetComponent<TweenScale>().ResetToBeginning();
            addPanelObject.GetComponent<TweenScale>().PlayForward();
        }
    }

    /// <summary>
    /// 设置查找好友方式  0：指定ID  1：自动查找
    /// </summary>
    /// <param name="type"></param>
    private void setFindFriendType(int type = 0)
    {
        // Mode 0 shows the search panel and drops the auto button low; mode 1 shows the auto panel
        // and refresh button and raises the auto button. Any other value changes no layout but
        // still closes the keyboard.
        if (type == 0)
        {
            searchPanel.SetActive(true);
            searchArrow.transform.localRotation = Quaternion.Euler(0, 0, 0);

            autoPanel.SetActive(false);
            refreshButton.SetActive(false);
            autoButton.transform.localPosition = new Vector3(0, -250, 0);
            autoArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
        }
        else if (type == 1)
        {
            searchPanel.SetActive(false);
            searchArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
            
            autoPanel.SetActive(true);
            refreshButton.SetActive(true);
            autoButton.transform.localPosition = new Vector3(0, 195, 0);
            autoArrow.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        OnMaskClick();
    }

    // 删除好友
    public void OnDeleteFriend()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // 切换状态
        isDeleteFriend = !isDeleteFriend;
        // showCheckBox resets every toggle, so each entry into or out of delete mode starts with
        // nothing checked.
        showCheckBox();
    }
    
    void showCheckBox()
    {
        // Button captions follow the mode, so the add and delete buttons read as confirm and
        // cancel while deleting.
        if (isDeleteFriend)
        {
            addButtonTitle.GetComponent<UILabel>().text = "确认删除";
            deleteButtonTitle.GetComponent<UILabel>().text = "取消";
        }
        else
        {
            addButtonTitle.GetComponent<UILabel>().text = "添加好友";
            deleteButtonTitle.GetComponent<UILabel>().text = "删除好友";
        }
        // friends stays null until updatePage first runs.
        if (friends == null)
        {
            return;
        }
        // Only rows that have both a friend and a built item get a check box, which is shown only
        // in delete mode.
        for (int i = 0; i < friends.Count; i++)
        {
            if (i < friendGrids.Count)
            {
                GameObject checkbox = friendGrids[i].transform.Find("check").gameObject;
                checkbox.SetActive(isDeleteFriend);
                checkbox.GetComponent<UIToggle>().value = false;
            }
        }
    }

    // 通过ID查找
    public void OnFindFriendByID()
    {
        MusicManager.instObj.PlaySound("sound/button");
        setFindFriendType();
    }

    // 自动查找
    public void OnAutoFindFriend()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // Refresh is requested before switching so the slots are hidden while new suggestions
        // load.
        OnRefresh();
        setFindFriendType(1);
    }

    // 发送添加请求
    public void OnRequestAddFriend()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // Sends no request, only a notice, when the found role is the player or is already a
        // friend.
        long roleID = FriendManager.GetFindFriend().roleID;
        if(roleID == UserModel.myId)
        {
            PopManager.showNotice(7);
            return;
        }
        if(FriendManager.GetFriendByID(roleID) != null)
        {
            PopManager.showNotice(8);
            return;
        }
        FriendManager.AddFriend(FriendManager.GetFindFriend().roleID);
    }

    // 刷新
    public void OnRefresh()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // All slots stay hidden until AUTO_FIND_FRIEND_CHANGE makes updateAutoFindFriend fill
        // them.
        for(int i = 0; i < findFriends.Length; i++)
        {
            findFriends[i].SetActive(false);
        }
        FriendManager.RefreshAddFriend();
    }

    private void updateAutoFindFriend()
    {
        List<Friend> autoFindFirends = FriendManager.GetAutoFindFriends();
        // Slots beyond the number of suggestions are hidden.
        for (int i = 0; i < findFriends.Length; i++)
        {
            if (i < autoFindFirends.Count)
            {
                updateAutoFindFriendItem(findFriends[i], autoFindFirends[i]);
            }
            else
            {
                updateAutoFindFriendItem(findFriends[i], null);
            }
        }
    }

    private void updateAutoFindFriendItem(GameObject findFriend, Friend autoFinsFriend)
    {
        if (autoFinsFriend != null)
        {
            findFriend.SetActive(true);
            findFriend.transform.Find("roleName").GetComponent<UILabel>().text = autoFinsFriend.roleName;
            findFriend.transform.Find("record").GetComponent<UILabel>().text = "第  " + Mathf.Max(1, autoFinsFriend.gameLevel) + " 关";
            // With an empty roleResource the slot keeps whatever head sprite it had.
            if (autoFinsFriend.roleResource != string.Empty)
            {
                findFriend.transform.Find("headIcon").GetComponent<UISprite>().spriteName = autoFinsFriend.roleResource;
            }
            // A role whose ID is a key in FriendManager.GetAddFriends() shows the result marker
            // and hides its add button; otherwise the add button shows.
            if (FriendManager.GetAddFriends().ContainsKey(autoFinsFriend.roleID))
            {
                findFriend.transform.Find("result").gameObject.SetActive(true);
                findFriend.transform.Find(findFriend.name.ToString()).gameObject.SetActive(false);
            }
            else
            {
                findFriend.transform.Find("result").gameObject.SetActive(false);
                findFriend.transform.Find(findFriend.name.ToString()).gameObject.SetActive(true);
            }
        }
        else
        {
            findFriend.SetActive(false);
        }
    }

    public void OnSureNumber()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // Same as closing the keyboard via the mask: an empty input sends no search.
        keyboard.SetActive(false);
        string str = input.GetComponent<UIInput>().value;
        if (str != string.Empty)
        {
            FriendManager.FindFriend(Convert.ToInt32(str));
        }
    }

    private void updateFindFriend()
    {
        Friend findFriend = FriendManager.GetFindFriend();
        // A null result shows the tip in place of the result card.
        if (findFriend != null)
        {
            onFriendTip.SetActive(false);
            findFriendItem.SetActive(true);
            findFriendName.GetComponent<UILabel>().text = findFriend.roleName;
            if (findFriend.roleResource != string.Empty)
            {
                findFriendHead.GetComponent<UISprite>().spriteName = findFriend.roleResource;
            }
            findFriendRecord.GetComponent<UILabel>().text = "第  " + Mathf.Max(1, findFriend.gameLevel) + " 关";
            // The request button is hidden for a role already in FriendManager.GetAddFriends().
            if (FriendManager.GetAddFriends().ContainsKey(findFriend.roleID))
            {
                requestAddFriend.SetActive(false);
            }
            else
            {
                requestAddFriend.SetActive(true);
            }
        }
        else
        {
            onFriendTip.SetActive(true);
            findFriendItem.SetActive(false);
        }
    }

    //点击"←"按钮
    public void OnCancelNumber()
    {
        MusicManager.instObj.PlaySound("sound/button");
        string str = input.GetComponent<UIInput>().value;
        // Removes the last character, not the one before the caret.
        if (str != string.Empty)
        {
            input.GetComponent<UIInput>().value = str.Substring(0, str.Length - 1);
        }
    }

    //点击清空按钮
    public void OnCleanID()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // Hides both the not-found tip and any result card, and resets the stored selection.
        onFriendTip.SetActive(false);
        findFriendItem.SetActive(false);
        input.GetComponent<UIInput>().value = string.Empty;
        selectionStart = selectionEnd = 0;
    }

    //点击界面上关闭按钮
    public void OnCloseClick()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // Destroying the screen runs OnDestroy, which unsubscribes the four event handlers.
        DestroyObject(gameObject);
    }

    //关闭添加好友界面
    public void OnCloseAddFriendClick()
    {
        MusicManager.instObj.PlaySound("sound/button");
        // Unlike OnMaskClick, closing here hides the keyboard without searching.
        addPanel.SetActive(false);
        keyboard.SetActive(false);
    }

    void Update()
    {
    }
}
