/*
 * Keeps the client's friend state in static dictionaries and exchanges it with the server over
 * ClientSocket as protobuf request/reply pairs. Each request method sends a CMD_REQ message. The
 * matching private handler deserializes the CMD_RES reply, writes to the dictionaries or to SQLite
 * through SqliteManager, and in some cases dispatches a ModuleEvent. These handlers are registered
 * only by the first Init(List) call, so that call must come before replies are expected. friends
 * holds the confirmed list, addFriends the roles whose add request got a reply, autoFindFriends
 * the suggested roles, and findFriend the last search hit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using Assets.Scripts.cmd;

public class FriendManager
{
	public const int FRIEND_LIMIT = 50;
	public const int MAX_FRIEND_SEND_ENERGY = 10;
	public const int MAX_FRIEND_REQUEST_ENERGY = 10;
	public const int MAX_FRIEND_GET_ENERGY = 10;
	/// <summary>
	/// Confirmed friends keyed by roleID; the getters, sums and resets below all read this
	/// dictionary.
	/// </summary>
	private static Dictionary<long,Friend> friends = new Dictionary<long, Friend>();
	private static Dictionary<long,Friend> addFriends = new Dictionary<long, Friend>();
	private static Dictionary<long,Friend> autoFindFriends = new Dictionary<long, Friend>();
	private static Friend findFriend;
	private static List<long> deleteRoleIDs;
	/// <summary>
	/// Set on the first list load so the socket callbacks are registered only once across repeated
	/// Init(List) calls.
	/// </summary>
	private static bool isInit=false;

	public static void Init(List<Friend> list)
	{
		// The dictionary is replaced, not merged. The list must not repeat a roleID, because Add
		// throws on a duplicate key.
		friends.Clear();
		foreach(Friend f in list)
		{
			friends.Add(f.roleID,f);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_CHANGE, null);

		if(isInit==false)
		{
			isInit=true;
			ClientSocket.inst.AddCallback(CommandID.FRIEND_GET, GetFriendList);
			ClientSocket.inst.AddCallback(CommandID.ADD_FRIEND, AddFriendComplete);
			ClientSocket.inst.AddCallback(CommandID.DELETE_FRIEND, DeleteFriendComplete);
			ClientSocket.inst.AddCallback(CommandID.REFRESH_ADD_FRIEND, RefreshAddFriendComplete);
			ClientSocket.inst.AddCallback(CommandID.FIND_FRIEND, FindFriendComplete);
			ClientSocket.inst.AddCallback(CommandID.FRIEND_SEND_ENERGY, FriendSendEnergyComplete);
		}
	}

	/// <summary>
	/// Inserts the friend or replaces the stored object with the same roleID, then notifies
	/// listeners.
	/// </summary>
	public static void Init(Friend friend)
	{
		if(friends.ContainsKey(friend.roleID))
		{
			friends[friend.roleID]=friend;
		}
		else
		{
			friends.Add(friend.roleID,friend);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_CHANGE, null);
	}

	/// <summary>
	/// Removes the entry if present. FRIEND_CHANGE fires even when the id was not stored.
	/// </summary>
	public static void Init(long roleID)
	{
		if(friends.ContainsKey(roleID))
		{
			friends.Remove(roleID);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_CHANGE, null);
	}

	//----------------------------------------------------------------------------
	//功能：请求 好友列表
	public static void requestFriendList()
	{
		CMD_REQ_109.CMD_REQ_109 request=new CMD_REQ_109.CMD_REQ_109();
		 ClientSocket.inst.Send(CommandID.FRIEND_GET, request);
	}
	
	//服务器响应-好友列表
	private static void ServerSendEvent(object sender, MessageEventArgs e)
	{
		using(MemoryStream ms = e.data)
		{
		}
	}

	/// <summary>
	/// Syncs SQLite with the server list; each row written calls Init back (SqliteManager), which
	/// updates the in-memory dictionary and fires FRIEND_CHANGE.
	/// </summary>
	private static void GetFriendList(object sender, MessageEventArgs e)
	{
		using(MemoryStream ms = e.data)
		{
			CMD_RES_109.CMD_RES_109 response=Serializer.Deserialize<CMD_RES_109.CMD_RES_109>(ms);
			if(response.result==1)
			{
				List<long> ids=new List<long>();
				for(int i=0;i<response.friendList.Count;i++)
				{
					Friend tmpFriend=new Friend();
					tmpFriend.roleID=response.friendList[i].roleId;
					tmpFriend.roleName=response.friendList[i].roleName;
					tmpFriend.roleResource=response.friendList[i].roleResource;
					tmpFriend.starCount=response.friendList[i].starCount;
					tmpFriend.gameLevel=response.friendList[i].gameLevel;
					ids.Add(tmpFriend.roleID);

					// Carries the local-only counters (gift flags, createTime, requestHelp) over
					// from the cached entry, because the server reply does not hold them.
					if(friends.ContainsKey(tmpFriend.roleID))
					{
						Friend t;
						friends.TryGetValue(tmpFriend.roleID, out t);
						tmpFriend.getGift=t.getGift;
						tmpFriend.sendGift=t.sendGift;
						tmpFriend.requestGift=t.requestGift;
						tmpFriend.createTime=t.createTime;
                        tmpFriend.requestHelp = t.requestHelp;
						SqliteManager.Instance.UpdateFriendData(tmpFriend);
					}
					else
					{
						SqliteManager.Instance.InsertFriendData(tmpFriend);
					}

				}
				// The keys are copied into a list first, so the loop never enumerates the
				// dictionary while the deletes run. With cached ids {1,2,3} and a reply of
				// {2,3,4}, ids 2 and 3 are updated, 4 is inserted and 1 is deleted.
				List<long> keys=new List<long>(friends.Keys);
				for(int i=0;i<keys.Count;i++)
				{
					if(!ids.Contains(keys[i]))
					{
						SqliteManager.Instance.DeleteFriendData(keys[i]);
					}
				}
			}
		}
	}

	//----------------------------------------------------------------------------
	//功能：请求 添加好友
	public static void AddFriend(long roleID)
	{
		// The limit counts confirmed friends only. At 50 friends the request is not sent, and
		// notice 21 is shown with "50".
		if(friends.Count>=FRIEND_LIMIT)
		{
			PopManager.showNotice(21,FRIEND_LIMIT.ToString());
			return;
		}
		UM.Event ("addfriend");
		CMD_REQ_107.CMD_REQ_107 request=new CMD_REQ_107.CMD_REQ_107();
		request.roleId=(int)roleID;
		ClientSocket.inst.Send(CommandID.ADD_FRIEND, request);
	}
	
	//服务器响应-添加好友
	private static void AddFriendComplete(object sender, MessageEventArgs e)
	{
		using(MemoryStream ms = e.data)
		{
			CMD_RES_107.CMD_RES_107 response=Serializer.Deserialize<CMD_RES_107.CMD_RES_107>(ms);
			// Marks the role as requested with a null value; a repeated reply for the same roleId
			// (a double tap) marks it again.
			addFriends[response.roleId]=null;
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.FIND_FRIEND_CHANGE, null);
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.AUTO_FIND_FRIEND_CHANGE, null);
		}
	}

	//----------------------------------------------------------------------------
	//功能：请求 删除好友
	public static void DeleteFriend(List<long> roleIDs)
	{
		UM.Event ("delfriend");
		// The list is kept for DeleteFriendComplete. A second call before the reply replaces it,
		// so the handler removes the latest list.
		deleteRoleIDs=roleIDs;
		CMD_REQ_108.CMD_REQ_108 request=new CMD_REQ_108.CMD_REQ_108();
		for(int i=0;i<roleIDs.Count;i++)
		{
			// The player's own id is left out of the request.
			if((int)roleIDs[i]!=UserModel.myId)
			{
				request.roleIds.Add((int)roleIDs[i]);
			}
		}
		ClientSocket.inst.Send(CommandID.DELETE_FRIEND, request);
	}
	
	//服务器响应-删除好友
	private static void DeleteFriendComplete(object sender, MessageEventArgs e)
	{
		using(MemoryStream ms = e.data)
		{
			CMD_RES_108.CMD_RES_108 response=Serializer.Deserialize<CMD_RES_108.CMD_RES_108>(ms);
			// Only result 1 applies the removal, to SQLite, friends and addFriends alike. No
			// FRIEND_CHANGE is dispatched here.
			if(response.result==1)
			{
				for(int i=0;i<deleteRoleIDs.Count;i++)
				{
					SqliteManager.Instance.DeleteFriendData(deleteRoleIDs[i]);
					friends.Remove(deleteRoleIDs[i]);
					addFriends.Remove(deleteRoleIDs[i]);
				}
			}
		}
	}

	//----------------------------------------------------------------------------
	//功能：请求刷新添加好友
	public static void RefreshAddFriend()
	{
		// Cleared before sending, so GetAutoFindFriends returns an empty list until the reply
		// arrives.
		autoFindFriends.Clear();
		CMD_REQ_110.CMD_REQ_110 request=new CMD_REQ_110.CMD_REQ_110();
		ClientSocket.inst.Send(CommandID.REFRESH_ADD_FRIEND, request);
	}

	//服务器响应-刷新添加好友
	private static void RefreshAddFriendComplete(object sender, MessageEventArgs e)
	{
		using(MemoryStream ms = e.data)
		{
			CMD_RES_110.CMD_RES_110 response=Serializer.Deserialize<CMD_RES_110.CMD_RES_110>(ms);
			if(response.result==1)
			{
				for(int i=0;i<response.friendList.Count;i++)
				{
					Friend tmpFriend=new Friend();
					tmpFriend.roleID=response.friendList[i].roleId;
					tmpFriend.roleName=response.friendList[i].roleName;
					tmpFriend.roleResource=response.friendList[i].roleResource;
					tmpFriend.starCount=response.friendList[i].starCount;
					tmpFriend.gameLevel=response.friendList[i].gameLevel;
					// A roleId repeated in this reply, or already given by an earlier reply to a
					// repeated refresh, is kept once.
					autoFindFriends[tmpFriend.roleID]=tmpFriend;
				}
			}
			// Dispatched whatever the result, so after a failed refresh listeners see the cleared,
			// empty list.
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.AUTO_FIND_FRIEND_CHANGE, null);
		}
	}

	//----------------------------------------------------------------------------
	//功能：请求 查找好友
	public static void FindFriend(int roleID)
	{
		CMD_REQ_114.CMD_REQ_114 request=new CMD_REQ_114.CMD_REQ_114();
		request.roleId=roleID;
		ClientSocket.inst.Send(CommandID.FIND_FRIEND, request);
	}

	//服务器响应-查找好友
	private static void FindFriendComplete(object sender, MessageEventArgs e)
	{
		using(MemoryStream ms = e.data)
		{
			CMD_RES_114.CMD_RES_114 response=Serializer.Deserialize<CMD_RES_114.CMD_RES_114>(ms);
			if(response.friendInfo!=null)
			{
				findFriend=new Friend();
				findFriend.roleID=response.friendInfo.roleId;
				findFriend.roleName=response.friendInfo.roleName;
				findFriend.roleResource=response.friendInfo.roleResource;
				findFriend.starCount=response.friendInfo.starCount;
				findFriend.gameLevel=response.friendInfo.gameLevel;
			}
			else
			{
				// A reply with no friendInfo clears any earlier hit, so GetFindFriend returns
				// null.
				findFriend=null;
			}
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.FIND_FRIEND_CHANGE, null);
		}
	}

	//----------------------------------------------------------------------------
	//功能：请求 赠送体力
	public static void FriendSendEnergy(long roleID)
	{
		CMD_REQ_116.CMD_REQ_116 request=new CMD_REQ_116.CMD_REQ_116();
		request.roleId=(int)roleID;
		ClientSocket.inst.Send(CommandID.FRIEND_SEND_ENERGY, request);
	}
	
	//服务器响应-赠送体力
	private static void FriendSendEnergyComplete(object sender, MessageEventArgs e)
	{
		using(MemoryStream ms = e.data)
		{
			CMD_RES_116.CMD_RES_116 response=Serializer.Deserialize<CMD_RES_116.CMD_RES_116>(ms);
			if(response.result==1)
			{
				Friend tmp=GetFriendByID(response.roleId);
				// 116 asks the friend for energy: marks this friend as asked today (the callers
				// ask only friends whose requestGift is 0).
				tmp.requestGift=1;
				SqliteManager.Instance.UpdateFriendData(tmp);
			}
		}
	}

	public static List<Friend> GetFriendsByLevel(int level)
	{
		List<Friend> list=new List<Friend>();
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			if(item.Value.gameLevel==level)
			{
				list.Add(item.Value);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns null for an id that is not stored.
	/// </summary>
	public static Friend GetFriendByID(long roleID)
	{
		Friend f;
		friends.TryGetValue(roleID, out f);
		return f;
	}

	public static List<Friend> GetFriends()
	{
		List<Friend> list=new List<Friend>();
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			list.Add(item.Value);
		}
		list.Sort(onSort);
		return list;
	}

	/// <summary>
	/// Friends whose requestHelp is 0, sorted by onSort.
	/// </summary>
	public static List<Friend> GetNotHelpFriends()
	{
		List<Friend> list=new List<Friend>();
		foreach(KeyValuePair<long,Friend> item in friends)
		{
            if(item.Value.requestHelp==0)
            {
                list.Add(item.Value);
            }
		}
		list.Sort(onSort);
		return list;
	}

	/// <summary>
	/// Right minus left puts the higher starCount first, so stars 3, 10 and 7 sort as 10, 7, 3.
	/// </summary>
	static public int onSort(Friend left, Friend right){
		return right.starCount - left.starCount;
	}

	/// <summary>
	/// Order follows dictionary enumeration; no sort is applied.
	/// </summary>
	public static List<Friend> GetAutoFindFriends()
	{
		List<Friend> list=new List<Friend>();
		foreach(KeyValuePair<long,Friend> item in autoFindFriends)
		{
			list.Add(item.Value);
		}
		return list;
	}

	/// <summary>
	/// Gives the same sum as GetFriendGetEnergyCount.
	/// </summary>
	public static int GetGift()
	{
		int total=0;
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			total+=item.Value.getGift;
		}
		return total;
	}

	public static Friend GetFindFriend()
	{
		return findFriend;
	}

	/// <summary>
	/// Returns the live dictionary, not a copy. Its values are the null marks set by
	/// AddFriendComplete.
	/// </summary>
	public static Dictionary<long,Friend> GetAddFriends()
	{
		return addFriends;
	}

	public static int GetFriendSendEnergyCount()
	{
		int total=0;
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			total+=item.Value.sendGift;
		}
		return total;
	}

	/// <summary>
	/// Changes the Friend objects in place and writes only rows whose counter was above 0, so
	/// unchanged friends cause no SQLite update.
	/// </summary>
	public static void ResetFriendSendEnergy()
	{
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			if(item.Value.sendGift > 0)
			{
				item.Value.sendGift=0;
				SqliteManager.Instance.UpdateFriendData(item.Value);
			}
		}
	}

    /// <summary>
    /// Same reset-and-write pattern, applied to requestHelp.
    /// </summary>
    public static void ResetRequestHelp()
    {
        foreach (KeyValuePair<long, Friend> item in friends)
        {
            if (item.Value.requestHelp > 0)
            {
                item.Value.requestHelp = 0;
                SqliteManager.Instance.UpdateFriendData(item.Value);
            }
        }
    }

	public static int GetFriendGetEnergyCount()
	{
		int total=0;
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			total+=item.Value.getGift;
		}
		return total;
	}

	/// <summary>
	/// Same reset-and-write pattern, applied to getGift.
	/// </summary>
	public static void ResetFriendGetEnergy()
	{
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			if(item.Value.getGift > 0)
			{
				item.Value.getGift=0;
				SqliteManager.Instance.UpdateFriendData(item.Value);
			}
		}
	}

	public static int GetFriendRequestEnergyCount()
	{
		int total=0;
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			total+=item.Value.requestGift;
		}
		return total;
	}

	/// <summary>
	/// Same reset-and-write pattern, applied to requestGift.
	/// </summary>
	public static void ResetFriendRequestEnergy()
	{
		foreach(KeyValuePair<long,Friend> item in friends)
		{
			if(item.Value.requestGift > 0)
			{
				item.Value.requestGift=0;
				SqliteManager.Instance.UpdateFriendData(item.Value);
			}
		}
	}
}

public class GiftData{

	public int type;
	public int num;

	public GiftData(int _type, int _num)
	{
		type=_type;
		num=_num;
	}

}
