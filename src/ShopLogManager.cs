/*
 * Keeps one ShopLog per shopID. The list overload replaces the whole table, the single-log
 * overload inserts or overwrites, and the int overload removes; GetShopLogByID returns null when
 * the id is absent.
 */
using System.Collections.Generic;
using UnityEngine;


public class ShopLogManager
{	
	private static Dictionary<int, ShopLog> shopLogs = new Dictionary<int, ShopLog>();
	
	public static void Init(List<ShopLog> list)
	{
		shopLogs.Clear();
		foreach (ShopLog log in list) {
			// A duplicate shopID in the list makes Dictionary.Add throw partway through.
			shopLogs.Add(log.shopID, log);
		}
	}

    public static void Init(ShopLog shopLog)
    {
        if (shopLogs.ContainsKey(shopLog.shopID))
        {
            shopLogs[shopLog.shopID] = shopLog;
        }
        else
        {
            shopLogs.Add(shopLog.shopID, shopLog);
        }
    }

    public static void Init(int shopID)
    {
        if (shopLogs.ContainsKey(shopID))
        {
            shopLogs.Remove(shopID);
        }
    }

	public static ShopLog GetShopLogByID(int shopID)
	{
		ShopLog log = null;
		shopLogs.TryGetValue(shopID, out log);
		return log;
	}
}
