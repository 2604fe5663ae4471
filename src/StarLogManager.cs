/*
 * Holds a static table of star log entries keyed by id: Init(list) replaces the whole table,
 * Init(entry) applies one add or delete, and GetStarLogs returns a new list of the current
 * entries.
 */
using System.Collections.Generic;

public class StarLog
{
	public ulong id;//关卡场号+这个关卡里面种数字
	public int sceneID;
	public int level;//等级
	public int time;
	public int state; //0 = add, 1 = delete
}

public class StarLogManager
{
	static Dictionary<ulong, StarLog> starLogs = new Dictionary<ulong, StarLog>();

	static public void Init(List<StarLog> list)
	{
		starLogs.Clear();
		foreach(StarLog log in list)
		{
			// Dictionary.Add throws if the list has two entries with the same id.
			starLogs.Add(log.id, log);
		}
	}

	static public void Init(StarLog starLog)
	{
		// State 0 inserts or overwrites by id; any other state removes the id if present and is
		// otherwise ignored.
		if(starLog.state == 0)
		{
			if(starLogs.ContainsKey(starLog.id))
			{
				starLogs[starLog.id] = starLog;
			}
			else
			{
				starLogs.Add(starLog.id, starLog);
			}
		}
		else
		{
			if(starLogs.ContainsKey(starLog.id))
			{
				starLogs.Remove(starLog.id);
			}
		}
	}
	
	static public List<StarLog> GetStarLogs()
	{
		List<StarLog> list = new List<StarLog>();
		foreach(KeyValuePair<ulong, StarLog> log in starLogs)
		{
			list.Add(log.Value);
		}

		return list;
	}
}
