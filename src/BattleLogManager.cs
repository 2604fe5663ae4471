/*
 * Keeps a static cache of battle logs keyed by id, filled in bulk or one log at a time.
 */
using System.Collections.Generic;

public class BattleLogManager {
    static Dictionary<ulong, BattleLog> battleLogs = new Dictionary<ulong, BattleLog>();

	/// <summary>
	/// A duplicate id in the list makes Dictionary.Add throw.
	/// </summary>
	public static void Init(List<BattleLog> list){
		battleLogs.Clear ();
		foreach (BattleLog ce in list) {
			battleLogs.Add(ce.id, ce);
		}
	}

    public static void Init(BattleLog battleLog)
    {
        // State 0 adds or replaces the log, and any other state removes it.
        if (battleLog.state == 0)
        {
            if (battleLogs.ContainsKey(battleLog.id))
            {
                battleLogs[battleLog.id] = battleLog;
            }
            else {
                battleLogs.Add(battleLog.id, battleLog);
            }
        }
        else {
            if (battleLogs.ContainsKey(battleLog.id)) {
                battleLogs.Remove(battleLog.id);
            }
        }
    }

	public static BattleLog GetBattleLogByID(ulong id){
		BattleLog battleLog = null;
		// Returns null for an unknown id.
		battleLogs.TryGetValue (id, out battleLog);
		return battleLog;
	}

    public static List<BattleLog> GetBattleLogs()
    {
        List<BattleLog> list = new List<BattleLog>();
        foreach (KeyValuePair<ulong,BattleLog> kvp in battleLogs) {
            // This filter matters for logs from the list overload, which stores every state.
            if (kvp.Value.state == 0) {
                list.Add(kvp.Value);
            }
        }
        return list;
    }
}
