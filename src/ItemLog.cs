/*
 * Holds item log records in a static dictionary keyed by autoID, and can return the records whose
 * state is 0. A full load replaces every record. A single-record update adds or replaces a state-0
 * record and removes the record otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ItemLog
{
    public ulong autoID;          // 自增ID
    public ulong id;              // 数据表中的ID，物品logid
    public int itemID;              // 物品id
    public int shopCount;           // 商城数量
    public int count;               // 交易数量
    public int type;                // 交易类型，shop、say、take
    public int time;                // 交易时间
    public int source;              // 交易来源
    public int sourceID;            // 交易来源id
    public int state;               // 当前状态
    public int limit;               // 限时时间

    public ItemLog() { }
}

public class ItemLogManager
{
    /// <summary>
    /// Keyed by autoID, not by id, so one autoID has at most one record here.
    /// </summary>
    private static Dictionary<ulong, ItemLog> itemLogs = new Dictionary<ulong, ItemLog>();

    /// <summary>
    /// 初始化道具Log
    /// </summary>
    /// <param name="list"></param>
    public static void Init(List<ItemLog> list)
    {
        // The full load clears first, and Dictionary.Add throws if the list has two records with
        // the same autoID.
        itemLogs.Clear();

        foreach (ItemLog item in list)
        {
            // Records are stored whatever their state; GetItemLogs filters them later.
            itemLogs.Add(item.autoID, item);
        }
    }

    /// <summary>
    /// 初始化道具Log
    /// </summary>
    /// <param name="itemLog"></param>
    public static void Init(ItemLog itemLog)
    {
        // Upsert when the state is 0; any other state deletes the record, and an unknown autoID
        // with a nonzero state is ignored.
        if (itemLog.state == 0)
        {
            if (itemLogs.ContainsKey(itemLog.autoID))
            {
                itemLogs[itemLog.autoID] = itemLog;
            }
            else
            {
                itemLogs.Add(itemLog.autoID, itemLog);
            }
        }
        else
        {
            if (itemLogs.ContainsKey(itemLog.autoID))
            {
                itemLogs.Remove(itemLog.autoID);
            }
        }
    }

    /// <summary>
    /// Returns a new list each call, so changing it leaves the dictionary as it was, though the
    /// records in it are shared.
    /// </summary>
    public static List<ItemLog> GetItemLogs()
    {
        List<ItemLog> logs = new List<ItemLog>();
        foreach (KeyValuePair<ulong, ItemLog> item in itemLogs)
        {
            if (item.Value.state == 0)
            logs.Add(item.Value);
        }
        return logs;
    }
}
