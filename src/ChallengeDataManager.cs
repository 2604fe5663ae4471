/*
 * Static reward tables for the challenge screen, filled through the Init overloads and
 * SetDayMedalCount and read by the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeDataManager
{
    private static Dictionary<int, List<RewardData>> rewardDatas = new Dictionary<int, List<RewardData>>();

    public static List<RewardData> weekAwards = new List<RewardData>();

    public static int weekAwardRatio;

    public static List<int> dayMedalCount = new List<int>();

    public static void Init(int index, int type, int num)
    {
        if (!rewardDatas.ContainsKey(index))
        {
            rewardDatas[index] = new List<RewardData>();
        }
        rewardDatas[index].Add(new RewardData(type, num));
    }

    /// <summary>
    /// The index argument is unused here; each call appends a week award and overwrites the ratio,
    /// so the last call sets it.
    /// </summary>
    public static void Init(int index, int ratio, int type, int num)
    {
        weekAwardRatio = ratio;
        weekAwards.Add(new RewardData(type, num));
    }

    /// <summary>
    /// Returns the stored list itself when present; otherwise a fresh empty list.
    /// </summary>
    public static List<RewardData> GetChallengeDataByIndex(int index)
    {
        List<RewardData> datas = new List<RewardData>();
        if (rewardDatas.ContainsKey(index))
        {
            datas = rewardDatas[index];
        }
        return datas;
    }

    /// <summary>
    /// Each call appends four thresholds, one per chest.
    /// </summary>
    public static void SetDayMedalCount(int count0, int count1, int count2, int count3)
    {
        dayMedalCount.Add(count0);
        dayMedalCount.Add(count1);
        dayMedalCount.Add(count2);
        dayMedalCount.Add(count3);
    }
}
