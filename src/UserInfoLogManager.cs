/*
 * Caches user info logs by id. The list Init clears and refills the cache; the single-record Init
 * upserts a record whose state is 0 and removes it otherwise; GetUserInfoLogs returns the state-0
 * records.
 */
using System.Collections.Generic;


public partial class UserInfoLog
{
	public ulong id;
	public int type;
	public int useType;
	public int count;
	public int time;
	public int source;
	public string sourceID = string.Empty;
	public int state;
	
}

public class UserInfoLogManager
{
	private static Dictionary<ulong,UserInfoLog> userInfoLogs = new Dictionary<ulong, UserInfoLog>();
	
	public static void Init(List<UserInfoLog> list)
	{
		userInfoLogs.Clear();
		foreach(UserInfoLog log in list)
		{
			// Dictionary.Add throws on a repeated id in the list, after Clear has already emptied
			// the cache.
			userInfoLogs.Add(log.id,log);
		}
	}
	
	public static void Init(UserInfoLog userInfoLog)
	{
		if(userInfoLog.state == 0)
		{
			if(userInfoLogs.ContainsKey(userInfoLog.id))
				userInfoLogs[userInfoLog.id] = userInfoLog;
			else
				userInfoLogs.Add(userInfoLog.id,userInfoLog);
		}else{
			if(userInfoLogs.ContainsKey(userInfoLog.id))
				userInfoLogs.Remove(userInfoLog.id);
		}
	}
	
	public static List<UserInfoLog> GetUserInfoLogs()
	{
		List<UserInfoLog> list = new List<UserInfoLog>();
		foreach(var log in userInfoLogs)
		{
			if(log.Value.state == 0)
			{
				list.Add(log.Value);
			}
		}
		return list;
	}
}
