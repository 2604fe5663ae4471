/*
 * Loads a comma-separated pay table from a Unity text resource into dictionaries and answers
 * lookups from it; the table is built once, on first access to inst. Column 0 of each row maps to
 * an id in column 1, and that id keys the count, description, type and price. When the file's
 * platform is PLATFORM_INTEGRATE, every lookup first prefixes its key with the SIM type from
 * PayManager ("wo" when that returns "no"). So in that mode the file's ids carry the prefix, and
 * lookupID strips it before returning.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class PayTable
{   
    private static PayTable _inst;
    /// <summary>
    /// Maps column 0 to column 1; Add throws during Init if a column 0 value repeats.
    /// </summary>
    private Dictionary<string, string> _ids = new Dictionary<string, string>();
	/// <summary>
	/// This and the next three tables are keyed by the column 1 id, and only the first row seen for
	/// an id is kept.
	/// </summary>
	private Dictionary<string, int> _counts = new Dictionary<string, int>();
	private Dictionary<string, string> _des = new Dictionary<string, string>();
	private Dictionary<string, int> _types = new Dictionary<string, int>();
    private Dictionary<string, int> _prices = new Dictionary<string, int>();

    /// <summary>
    /// Filled from the second line of the file. Both fields stay empty when no resource loads,
    /// which also turns off the integrate prefixing.
    /// </summary>
    public string platform = string.Empty;
    public string gamename = string.Empty;

    public static string PLATFORM_WO = "wo";
    public static string PLATFORM_EGAME = "egame";
    public static string PLATFORM_CMCC = "cmcc";
    public static string PLATFORM_INTEGRATE = "integrate";
    public static string PLATFORM_CTKJ = "ctkj";

    public static PayTable inst {
        get {
            if (_inst == null) {
                _inst = new PayTable ();
                _inst.Init ();
            }
            return _inst;
        }
    }
        
    private void Init() { 
        TextAsset asset;

        // The Windows editor reads the test table; every other runtime reads "pay".
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            asset = Resources.Load("data/paytest") as TextAsset;
        }else {
            asset = Resources.Load("pay") as TextAsset;
        }
            
        // With no resource the tables stay empty and every lookup returns its default.
        if (asset == null) {
            return;
        }

		StringReader reader = new StringReader(asset.text);
        string itemLine;
        string[] items;
        // The first line is skipped; the second supplies platform in field 1 and gamename in field
        // 2.
        itemLine = reader.ReadLine();
        itemLine = reader.ReadLine();
        items = itemLine.Split(new char[] { ',' });
        platform = items[1];
        gamename = items[2];
        itemLine = reader.ReadLine();

        // Reading stops at end of file or at the first empty line. Rows without exactly six fields
        // are skipped, and int.Parse throws on a non-numeric count, type or price.
        while (itemLine != null && itemLine.Length > 0) {
            items = itemLine.Split(new char[] { ',' });
            if (items.Length == 6) {
                _ids.Add(items[0], items[1]);
                if (!_counts.ContainsKey(items[1]))
                {
			_counts.Add(items[1], int.Parse(items[2].Trim()));
                }
                if (!_des.ContainsKey(items[1]))
                {
			_des.Add(items[1], items[3]);
                }
                if (!_types.ContainsKey(items[1]))
                {
			_types.Add(items[1], int.Parse(items[4].Trim()));
                }
                if (!_prices.ContainsKey(items[1]))
                {
                    _prices.Add(items[1], int.Parse(items[5].Trim()));
                }
            }
            itemLine = reader.ReadLine();
        }
    }
    
    public string lookupID(string titleStr) {
        string finalTitleStr = titleStr;

        if (platform == PLATFORM_INTEGRATE) {
            string simtype = PayManager.inst.GetSIMType ();
            if (simtype == "no") {
                finalTitleStr = "wo_" + titleStr;
            } else {
                finalTitleStr = PayManager.inst.GetSIMType() + "_" + titleStr;
            }
        }   
		// Returns null when the key is absent, unless the key contains "_first". In that case
		// every "_first" is removed and the lookup is tried again, e.g. "wo_gold_first" falls back
		// to "wo_gold".
		if (!_ids.ContainsKey (finalTitleStr)) {
            if (finalTitleStr.IndexOf("_first") != -1) {
                finalTitleStr = finalTitleStr.Replace("_first", string.Empty);
                if (!_ids.ContainsKey(finalTitleStr)) {
                   return null;                
                }
            } else {
                return null;                
            }
		}
		string lid = _ids [finalTitleStr];
        string retid = _ids[finalTitleStr];
        // Integrate ids are split at the first underscore and the remainder is returned, e.g.
        // "wo_123" gives "123". The other lookups accept that value because they add the same
        // prefix back.
        if (platform == PLATFORM_INTEGRATE) {
            string[] parts = lid.Split(new Char[] {'_'}, 2);

            retid = parts[1];

        }
        return retid;
    }
	/// <summary>
	/// Missing ids count as 1, while lookupDes gives null and lookupType and lookupPrice give 0.
	/// </summary>
	public int lookupCount(string idStr) {
        string finalTitleStr = idStr;
        if (platform == PLATFORM_INTEGRATE) {
            string simtype = PayManager.inst.GetSIMType ();
            if (simtype == "no") {
                finalTitleStr = "wo_" + idStr;
            } else {
                finalTitleStr = PayManager.inst.GetSIMType() + "_" + idStr;
            }
        }
        if (!_counts.ContainsKey(finalTitleStr)) {
			return 1;
		}
		return _counts[finalTitleStr];
	}
	public string lookupDes(string idStr) {
        string finalTitleStr = idStr;
        if (platform == PLATFORM_INTEGRATE) {
            string simtype = PayManager.inst.GetSIMType ();
            if (simtype == "no") {
                finalTitleStr = "wo_" + idStr;
            } else {
                finalTitleStr = PayManager.inst.GetSIMType() + "_" + idStr;
            }
        }
        if (!_des.ContainsKey(finalTitleStr)) {
			return null;
		}
		return _des[finalTitleStr];
	}

    public int lookupType(string idStr)
    {
        string finalTitleStr = idStr;
        if (platform == PLATFORM_INTEGRATE) {
            string simtype = PayManager.inst.GetSIMType ();
            if (simtype == "no") {
                finalTitleStr = "wo_" + idStr;
            } else {
                finalTitleStr = PayManager.inst.GetSIMType() + "_" + idStr;
            }
        }
        if (!_types.ContainsKey(finalTitleStr))
        {
            return 0;
        }
        return _types[finalTitleStr];
    }

    public int lookupPrice(string idStr)
    {
        string finalTitleStr = idStr;
        if (platform == PLATFORM_INTEGRATE) {
            string simtype = PayManager.inst.GetSIMType ();
            if (simtype == "no") {
                finalTitleStr = "wo_" + idStr;
            } else {
                finalTitleStr = PayManager.inst.GetSIMType() + "_" + idStr;
            }
        }
        if (!_prices.ContainsKey(finalTitleStr))
        {
            return 0;
        }
        return _prices[finalTitleStr];
    }
}
