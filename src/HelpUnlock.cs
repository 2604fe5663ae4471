/*
 * Shows a panel of friends who can be asked for help, lets the player toggle them, and sends one
 * help request naming the chosen friends, or all of them, for the world after OpenWorldID. The
 * friends list, the mSelectHead flags and the head objects share one index, carried in each head's
 * name. The friends sent are kept in requestFriends until the NEED_HELP_BACK event arrives. Then
 * each is marked as asked and saved, and the panel destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpUnlock : MonoBehaviour
{
	public GameObject btn_close;
	public GameObject btn_send;
	public GameObject btn_sendAll;
	
	private const int ITEM_NUM = 12;
	/// <summary>
	/// One flag per entry of friends, at the same index, sized in ShowFriends.
	/// </summary>
	public bool[] mSelectHead;
	private List<Friend> friends;

	public GameObject headContainer;

	/// <summary>
	/// Friends named in the last request sent; replaced on each send and marked when the reply
	/// event arrives.
	/// </summary>
	private List<Friend> requestFriends = new List<Friend>();

	void Start()
	{
		UIEventListener.Get(btn_close).onClick = OnCloseClick;
		UIEventListener.Get(btn_send).onClick = OnSendClick;
		UIEventListener.Get(btn_sendAll).onClick = OnSendAllClick;

        EventDispatcher.Instance().addEventListener(ModuleEvent.NEED_HELP_BACK, OnNeedHelpReciever);

		// Registers the socket reply handler if no earlier call has, so the NEED_HELP_BACK event
		// this panel listens for can fire.
		HelpModel.init();

		ShowFriends();
	}

	private void ShowFriends()
	{
		friends = FriendManager.GetNotHelpFriends();
		
		mSelectHead = new bool[friends.Count];
		for (int i = 0; i < friends.Count; i ++)
		{
			GameObject head = ResourceManager.inst.InstantiatePrefab("gui/HelpHead", headContainer.transform);
            // The number after the underscore is parsed back in OnHeadClick to find the matching
            // flag and friend.
            head.name = "head_" + i;
            head.transform.parent = headContainer.transform;
            head.transform.Find("selected").gameObject.SetActive(false);
			head.transform.Find("headIcon").GetComponent<UISprite>().spriteName = friends[i].roleResource;

			// Names over three characters are cut to three plus an ellipsis, so a six-character
			// name shows its first three characters then "...".
			head.transform.Find("txt_name").GetComponent<UILabel>().text = friends[i].roleName.Length > 3
				? friends[i].roleName.Substring(0, 3) + "..." : friends[i].roleName;

			UIEventListener.Get(head).onClick = OnHeadClick;
		}
	}
	
	void OnHeadClick(GameObject btn)
	{
        string[] keyarray = btn.name.Split(new char[] { '_' });
        int indexItem = int.Parse(keyarray[1]);
        
        if (btn.transform.Find("selected").gameObject.activeSelf)
		{
			btn.transform.Find("selected").gameObject.SetActive(false);
			mSelectHead[indexItem] = false;
		}
		else
        {
			btn.transform.Find("selected").gameObject.SetActive(true);
			mSelectHead[indexItem] = true;
        }
	}
	
	void OnSendClick(GameObject btn)
	{
        // Offline sends stop with a notice and leave the previous requestFriends as they were.
        if (!ClientSocket.inst.Connected)
        {
            PopManager.showNotice((int)NoticeType.NOT_WORK);
            return;
        }

		requestFriends = new List<Friend>();

		CMD_REQ_120.CMD_REQ_120 data = new CMD_REQ_120.CMD_REQ_120();
		// sceneId is the world after OpenWorldID: OpenWorldID 4 sends 5.
		data.sceneId = (int)UserModel.OpenWorldID + 1;
		for (int i = 0; i < mSelectHead.Length; i++)
		{
			if (mSelectHead[i])
			{
				data.friendId.Add((int)friends[i].roleID);
				requestFriends.Add(friends[i]);
			}
		}
		
		// With nothing selected no request goes out, and the upload text shows a prompt instead.
		if (requestFriends.Count > 0)
		{
			MainController.instObj.StartUploadData("正在发送请求...");
			ClientSocket.inst.Send(Assets.Scripts.cmd.CommandID.NEED_HELP, data);
		}
        else
        {
            MainController.instObj.StartUploadData("请选择求助的好友");
        }
	}
	
	void OnSendAllClick(GameObject btn)
	{
        if (!ClientSocket.inst.Connected)
        {
            PopManager.showNotice((int)NoticeType.NOT_WORK);
            return;
        }

		requestFriends = new List<Friend>();

		CMD_REQ_120.CMD_REQ_120 cmd = new CMD_REQ_120.CMD_REQ_120();
		cmd.sceneId = (int)UserModel.OpenWorldID + 1;
		for (int i = 0; i < friends.Count; i++)
		{
			cmd.friendId.Add((int)friends[i].roleID);
			requestFriends.Add(friends[i]);
		}


		MainController.instObj.StartUploadData("正在发送请求...");
		HelpModel.NeedHelp(cmd);
	}
	
	private void OnNeedHelpReciever(EventBase e)
	{
		foreach (Friend friend in requestFriends)
		{
			friend.requestHelp = 1;
			SqliteManager.Instance.UpdateFriendData(friend);
		}

        MainController.instObj.CompleteUploadData();

		PopManager.showNotice(19);

        Destroy(gameObject);
	}
	
	void OnCloseClick(GameObject btn)
	{
        Destroy(gameObject);
	}

	void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.NEED_HELP_BACK, OnNeedHelpReciever);
	}

	void Update()
	{
		
	}
}
