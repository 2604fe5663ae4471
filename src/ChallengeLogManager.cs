/*
 * Holds boss battle logs in a static dictionary keyed by log id and records the medals won in a
 * battle. Init with a list replaces the whole set. Init with one log adds or replaces it when its
 * state is 0 and drops it otherwise. InsertChallengeLog writes the current battle's score to
 * storage and adds the medals either to the snapshot or to the live count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChallengeLog
{
    public ulong id;
    public ulong battle_id;
    public int boss_id;
    public int score;
    public int time;
    public int state;
}

public class ChallengeLogManager
{
    private static Dictionary<ulong, ChallengeLog> challengeLogs = new Dictionary<ulong, ChallengeLog>();

    public static void Init(List<ChallengeLog> list)
    {
        // Dictionary.Add throws when the list holds a duplicate id.
        challengeLogs.Clear();
        foreach (ChallengeLog log in list)
        {
            challengeLogs.Add(log.id, log);
        }
    }

    /// <summary>
    /// 初始化所有BOSS的战斗记录
    /// </summary>
    /// <param name="challengeLog">Challenge log.</param>
    public static void Init(ChallengeLog challengeLog)
    {
        if (challengeLog.state == 0)
        {
            if (challengeLogs.ContainsKey(challengeLog.id))
            {
                challengeLogs[challengeLog.id] = challengeLog;
            }
            else
            {
                challengeLogs.Add(challengeLog.id, challengeLog);
            }
        }
        else if (challengeLogs.ContainsKey(challengeLog.id))
        {
            challengeLogs.Remove(challengeLog.id);
        }
    }

    public static List<ChallengeLog> GetChallengeLogs()
    {
        List<ChallengeLog> logs = new List<ChallengeLog>();
        foreach (KeyValuePair<ulong, ChallengeLog> log in challengeLogs)
        {
            // Filters by state 0 again, because logs loaded through the list Init keep whatever
            // state they have.
            if (log.Value.state == 0)
            {
                logs.Add(log.Value);
            }
        }
        return logs;
    }

    private static ChallengeLog GetChallengeLogByBattleID(UInt64 battleID)
    {
        // A linear scan that returns the first log with that battle id, or null.
        foreach (KeyValuePair<ulong, ChallengeLog> log in challengeLogs)
        {
            if (log.Value.battle_id == battleID)
            {
                return log.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// 插入BOSS战数据，并自动完成增加奖章的数量
    /// </summary>
    /// <param name="bossID">Boss identifier.</param>
    /// <param name="count">Count.</param>
    public static void InsertChallengeLog(int bossID, int count)
    {
        ChallengeLog log = new ChallengeLog();
        log.battle_id = GameController.BattleID;
        log.boss_id = bossID;
        int time = BattleLogManager.GetBattleLogByID(GameController.BattleID).createTime;
        log.time = time;
        ChallengeLog challengeLog = GetChallengeLogByBattleID(GameController.BattleID);
        // A battle that is already logged has its score raised by count under the same id;
        // otherwise a new row is inserted. Neither path changes the dictionary here.
        if (challengeLog == null)
        {
            log.score = count;
            SqliteManager.Instance.InsertChallengeLogData(log);
        }
        else
        {
            log.id = challengeLog.id;
            log.score = challengeLog.score + count;
            SqliteManager.Instance.UpdateChallengeLogDataByBattleID(log);
        }
        //1上次挑战时间距离现在是否超过1天
        int diff = DateTimeUtil.DaysBetweenTwoDate(DateTimeUtil.ConvertTimeByUnix(time), DateTime.Now);
        // Only a gap of exactly 1 adds the medals to the snapshot alone. Any other gap, 0
        // included, stores the live count plus count and then copies UserModel.medal into
        // lastMedal.
        if (diff == 1)
        {
            //2如果少于1天，累加到上次挑战的卡牌上
            UserModel.lastMedal = UserModel.lastMedal + count;
        }
        else
        {
            //3如果超过1天， 直接累加到当天的奖章上，并更新“昨天”前的挑战数据为最后数据
            SqliteManager.Instance.UpdateUserMedal(UserModel.medal + count);
            UserModel.lastMedal = UserModel.medal;
        }
        Debug.Log("获得boss挑战奖章：" + count);
    }
}
