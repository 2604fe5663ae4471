/*
 * Static table of sign-in rewards keyed by day index. SetSignData appends one reward per call and
 * creates the day's list on first use; getData returns null for days never set.
 */
using UnityEngine;
using System.Collections.Generic;

public class SignConfig : MonoBehaviour
{
	
	private static Dictionary<int, List<RewardData>> _dic = new Dictionary<int, List<RewardData>>();

	public static void SetSignData(int index, int type, int num)
	{
        List<RewardData> list = getData(index);
        if (list == null)
        {
            list = new List<RewardData>();
            _dic.Add(index, list);
        }

        RewardData data = new RewardData(type, num);
        list.Add(data);
	}

    public static List<RewardData> getData(int index)
    {
        List<RewardData> list;
        _dic.TryGetValue(index, out list);
        return list;
    }
}
