/*
 * Static in-memory cache of UnlockLog records keyed by id. The bulk Init replaces everything, the
 * single Init adds or removes one record by state, and GetUnlockLogs returns only the state-0
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlockLogManager
{
	private static Dictionary<ulong, UnlockLog> unlocgLogs = new Dictionary<ulong, UnlockLog>();
	
	public static void Init(List<UnlockLog> list)
	{
		unlocgLogs.Clear();
		foreach (UnlockLog ul in list)
		{
			// Dictionary.Add throws on a repeated id, which leaves the cache partly filled.
			unlocgLogs.Add(ul.id, ul);
		}
	}
	
	public static void Init(UnlockLog unlocgLog)
	{
		if (unlocgLog.state == 0)
		{
			if (unlocgLogs.ContainsKey(unlocgLog.id))
			{
				unlocgLogs[unlocgLog.id] = unlocgLog;
			}
			else
			{
				unlocgLogs.Add(unlocgLog.id, unlocgLog);	
			}
		}
		else
		{
			if (unlocgLogs.ContainsKey(unlocgLog.id))
			{
				unlocgLogs.Remove(unlocgLog.id);	
			}
		}
	}
	
	public static List<UnlockLog> GetUnlockLogs()
	{
		List<UnlockLog> list = new List<UnlockLog>();
		foreach (KeyValuePair<ulong, UnlockLog> kv in unlocgLogs)
		{
			if (kv.Value.state == 0)
			{
				list.Add(kv.Value);
			}
		}
		return list;
	}
}
