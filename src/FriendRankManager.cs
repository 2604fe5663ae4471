/*
 * Keeps friends' per-level scores in memory, grouped by gameID, and raises FRIEND_RANK_CHANGE
 * after each Init overload changes that store. The list overload replaces everything and, on its
 * first call, registers GetFriendRankList for server replies. The other overloads add or update
 * one rank, drop all ranks of a role, or drop one level. requestFriendRankList asks the server
 * about a level only while its ID is not yet in MainController.gameIDs. The reply handler writes
 * scores to Sqlite, not to this in-memory store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.cmd;
using common.Common_Base;
using ProtoBuf;
using System.Linq;

using CMD_REQ_117;
using CMD_RES_117;

public class FriendRank
{
	public int id;
	public long roleID;
	public int gameID;
	public int scroe;
}

public class FriendRankManager
{
	private static bool isInit = false;
	private static Dictionary<int,List<FriendRank>> friendRanks = new Dictionary<int, List<FriendRank>>();
	public static void Init(List<FriendRank> list)
	{
		friendRanks.Clear ();
		foreach(FriendRank friendRank in list)
		{
			if(!friendRanks.ContainsKey(friendRank.gameID))
			{
				friendRanks.Add(friendRank.gameID,new List<FriendRank>());
			}
			
			friendRanks[friendRank.gameID].Add(friendRank);
		}

		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_RANK_CHANGE,null);

		// The socket callback is registered only once, however often the list is reloaded.
		if(!isInit)
		{
			isInit=true;
			ClientSocket.inst.AddCallback(CommandID.FRIEND_RANK_GET, GetFriendRankList);
		}
	}

	public static void Init(FriendRank friendRank)
	{
		if(friendRanks.ContainsKey(friendRank.gameID))
		{
			bool isAdd=false;
			for(int i=0;i<friendRanks[friendRank.gameID].Count;i++)
			{
				// Matching is by roleID within the level, so an existing entry is replaced rather
				// than duplicated.
				if(friendRanks[friendRank.gameID][i].roleID==friendRank.roleID)
				{
					friendRanks[friendRank.gameID][i]=friendRank;
					isAdd=true;
					break;
				}
			}

			if(!isAdd)
			{
				friendRanks[friendRank.gameID].Add(friendRank);
			}
		}else
		{
			friendRanks.Add(friendRank.gameID,new List<FriendRank>());
			friendRanks[friendRank.gameID].Add(friendRank);
		}

		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_RANK_CHANGE,null);
	}

	public static void Init(long roleID)
	{
		List<int> gameids=new List<int>(friendRanks.Keys);
		for(int i=0;i<gameids.Count;i++)
		{
			List<FriendRank> list=friendRanks[gameids[i]];
			for(int j=0;j<list.Count;j++)
			{
				if(list[j].roleID==roleID)
				{
					list.Remove(list[j]);
					// Stepping back keeps the index on the element that shifted into the removed
					// slot.
					j--;
				}
			}
		}

		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_RANK_CHANGE,null);
	}

	public static void Init(int gameID)
	{
		if(friendRanks.ContainsKey(gameID))
		{
			friendRanks.Remove(gameID);
		}

		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_RANK_CHANGE,null);
	}

	public static void requestFriendRankList(int gameID)
	{
		// Levels already recorded in gameIDs, which the reply handler adds on success, are not
		// requested again.
		if(MainController.gameIDs.Contains(gameID))
		{
			return;
		}
		
		CMD_REQ_117.CMD_REQ_117 cmd = new CMD_REQ_117.CMD_REQ_117();
		cmd.gameLevel=gameID;
		ClientSocket.inst.Send (CommandID.FRIEND_RANK_GET,cmd);
	}

	private static void GetFriendRankList(System.Object sender, MessageEventArgs e)
	{
		using(MemoryStream stream=e.data)
		{
			CMD_RES_117.CMD_RES_117 cmd = ProtoBuf.Serializer.Deserialize<CMD_RES_117.CMD_RES_117>(stream);
			if(cmd.result==1)
			{
				if(!MainController.gameIDs.Contains(cmd.gameId))
				{
					MainController.gameIDs.Add(cmd.gameId);
				}

				// Stored ranks for the level are cleared first, and friends no longer known to
				// FriendManager are then deleted by role instead of saved.
				SqliteManager.Instance.DeleteFriendRankByGameID(cmd.gameId);
				for(int i=0;i<cmd.friendList.Count;i++)
				{
					GameLevelFriendInfo friend = cmd.friendList[i];
					if(FriendManager.GetFriendByID(friend.roleId)==null)
					{
						SqliteManager.Instance.DeleteFriendRankData(friend.roleId);
						continue;
					}

					FriendRank friendRank = new FriendRank();
					friendRank.roleID=friend.roleId;
					friendRank.gameID=cmd.gameId;
					friendRank.scroe=friend.score;

					// The in-memory store decides between insert and update.
					if(GetFriendRank(friend.roleId,cmd.gameId)==null)
					{
						SqliteManager.Instance.InserFriendRankData(friendRank);
					}else
					{
						SqliteManager.Instance.UpdateFriendRankData(friendRank);
					}
				}
			}
		}
	}

	//获取关卡好友的数据
	public static List<FriendRank> GetFriendRanksByGameID(int gameID)
	{
		List<FriendRank> list = new List<FriendRank>();
		if(friendRanks.ContainsKey(gameID))
		{
			// When the level exists, this is the stored list itself, so the sort below reorders it
			// in place and callers share it.
			list=friendRanks[gameID];
		}

		list.Sort(onSort);
		return list;
	}

	private static int onSort(FriendRank left,FriendRank right)
	{
		// Higher score comes first; e.g. scores 300 and 500 give 200, which places the 500 entry
		// ahead.
		return right.scroe-left.scroe;
	}

	//获取好友关卡的数据
	public static List<FriendRank> GetFriendRanksByRoleID(long roleID)
	{
		List<FriendRank> list = new List<FriendRank>();
		
		foreach(KeyValuePair<int,List<FriendRank>> item in friendRanks)
		{
			foreach(FriendRank friendRank in item.Value)
			{
				if(friendRank.roleID==roleID)
				{
					list.Add(friendRank);
				}
			}
		}
		
		return list;
	}

	public static FriendRank GetFriendRank(long roleID,int gameID)
	{
		FriendRank friendRank=null;
		foreach(KeyValuePair<int,List<FriendRank>> item in friendRanks)
		{
			foreach(FriendRank rank in item.Value)
			{
				if(rank.roleID==roleID&&rank.gameID==gameID)
				{
					// Scanning continues, so if several entries match, the last one found is
					// returned; null when none match.
					friendRank=rank;
				}
			}
		}
		
		return friendRank;
	}
}
