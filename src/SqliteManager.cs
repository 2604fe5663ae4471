/*
 * Keeps the game's local SQLite save and the game server in step. QueryData reads each table once
 * into its in-memory manager through that manager's Init. Most write methods change the manager or
 * UserModel at once and only queue an SQL statement, which Update, OnApplicationPause, OnDestroy
 * and OnClose later run in one transaction. Log tables carry a state column that is 0 until a 115
 * upload response arrives and 1 after it; the upload lists also mark an upload in progress. When
 * an upload finishes, a 119 request can replace local items, battles and shop purchases with the
 * server's copy. OpenDB must run before any method that touches the database.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using common.Common_Base;
using Assets.Scripts.cmd;
using CMD_REQ_115;
using CMD_RES_115;
using CMD_REQ_119;
using CMD_RES_119;
using LitJson;
using System.Linq;
using Umeng;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Single scene-persistent component reached through Instance. Instance is set in Start, so code
/// that runs before this component's Start sees it unset.
/// </summary>
public class SqliteManager : MonoBehaviour
{
    /// <summary>
    /// Stays null until OpenDB and becomes null again after OnClose. FlushDB checks for null, but
    /// every other method that calls HasConnection on it needs OpenDB to have run first.
    /// </summary>
    private SQLiteDB sqliteDB;
    public static SqliteManager Instance;
    /// <summary>
    /// Counts frames that pass while statements are waiting; Update flushes once it passes 60.
    /// </summary>
    private int nSkipFrames = 0;//跳帧
    /// <summary>
    /// Statements waiting to run, in the order they were queued. FlushDB steps them in that order,
    /// so a delete queued before inserts into the same table runs first. The list is public, so
    /// other code can add to it directly without QueueQuery's null check.
    /// </summary>
    public List<SQLiteQuery> mCacheQuerys = new List<SQLiteQuery>();
    /// <summary>
    /// The six upload lists hold the logs gathered for the 115 request in progress. While any of
    /// them has entries, UploadServer returns without sending, and uploadServerComplete walks them
    /// to mark their entries as uploaded. Update empties them when the socket reports a disconnect,
    /// so a later upload is not blocked.
    /// </summary>
    private List<ItemLog> uploadItemLogs;
    private List<BattleLog> uploadBattleLogs;
    private List<UserInfoLog> uploadUserInfoLogs;
    private List<StarLog> uploadStarLogs;
    private List<UnlockLog> uploadUnlockLogs;
    private List<ChallengeLog> uploadChallengeLogs;
    /// <summary>
    /// Set by UpdateUserEnergy to the size of a gain from source 4.
    /// </summary>
    public int energyCount = 0;
    /// <summary>
    /// Set by UpdateUserRmb to the effect frequency (2 to 5) for gains from source 11, and set to 0
    /// when the effect is played instead.
    /// </summary>
    public int rmbCount = 0;
    /// <summary>
    /// Set by UpdateUserMoney to the effect frequency (2 to 5) for gains from source 17, and set to
    /// 0 when the effect is played instead.
    /// </summary>
    public int moneyCount = 0;

    void Start()
    {
        // Keeps the object alive across scene loads, so the queue and the open database survive
        // scene changes.
        DontDestroyOnLoad(this.gameObject);
        Instance = this;
        // Registers the response handlers for the 115 upload and the 119 request. Sends made
        // before Start has run would have no handler on this component.
        ClientSocket.inst.AddCallback(CommandID.UPLOAD_SERVER, uploadServerComplete);
        ClientSocket.inst.AddCallback(CommandID.REQUEST_SERVER, requestServerComplete);
    }

    public void OpenDB()
    {
        // A new handle replaces any earlier one without closing it, so OpenDB is expected to run
        // once, or only after OnClose.
        sqliteDB = new SQLiteDB();
        sqliteDB.Open(ResourceManager.DataPath + "game1.db");
    }

    void OnDestroy()
    {
        // Writes out pending statements when the object is destroyed. FlushDB returns early if
        // OnClose has already run.
        FlushDB();
    }

    /// <summary>
    /// 返回应用切换时进行操作
    /// </summary>
    /// <param name="paused"></param>
    void OnApplicationPause(bool paused)
    {
        // Flushes only when the app is paused, so queued writes reach the file before the app goes
        // to the background. Resuming does nothing here.
        if (paused)
        {
            FlushDB();
        }
    }

    /// <summary>
    /// 处理query
    /// </summary>
    /// <param name="query"></param>
    public void QueueQuery(SQLiteQuery query)
    {
        // A null query is dropped quietly, so FlushDB never has to step a null entry.
        if (query == null)
        {
            return;
        }
        mCacheQuerys.Add(query);
    }

    /// <summary>
    /// 处理缓存的query
    /// </summary>
    private void FlushDB()
    {
        // After OnClose, or before OpenDB, the queue is left as it is and waits for a database.
        if (sqliteDB == null)
        {
            return;
        }
        // Wrapping every queued statement in one transaction lets a burst of writes commit in a
        // single step instead of one commit per statement.
        sqliteDB.BeginTransaction();
        try
        {
            // Queries run in the order they were queued, inside one transaction. A query that
            // throws is skipped and the others still commit. Queries are released after the commit.
            foreach (SQLiteQuery item in mCacheQuerys)
            {
                try
                {
                    item.Step();
                }
                catch (Exception)
                {
                }
            }
            // The queue is cleared only after a commit that succeeds. If the commit throws, the
            // transaction is rolled back and the list keeps its entries for the next flush.
            sqliteDB.CommitTransaction();
            mCacheQuerys.ForEach(item => item.Release());
            mCacheQuerys.Clear();
        }
        catch (Exception)
        {
            // On rollback the queued queries are neither released nor removed, so the next flush
            // tries them all again.
            sqliteDB.RollbackTransaction();
        }
    }

    /// <summary>
    /// 跳帧处理sqliteDB线程
    /// </summary>
    void Update()
    {
        // The counter only rises while statements are waiting. Example: from 0 it reaches 61 on
        // the 61st such frame, which triggers a flush and a reset. When the queue is emptied by a
        // pause or close flush, the counter is not reset, so the next batch can flush sooner.
        if (mCacheQuerys.Count > 0)
        {
            nSkipFrames++;
            if (nSkipFrames > 60)
            {
                FlushDB();
                nSkipFrames = 0;
            }
        }

        // On disconnect the pending 115 batch is dropped. The logs keep state 0, so UploadServer
        // sends them again after reconnecting.
        if (ClientSocket.inst.Disconnectd)
        {
            if (uploadItemLogs != null && uploadItemLogs.Count > 0)
            {
                uploadItemLogs.Clear();
            }
            if (uploadBattleLogs != null && uploadBattleLogs.Count > 0)
            {
                uploadBattleLogs.Clear();
            }
            if (uploadUserInfoLogs != null && uploadUserInfoLogs.Count > 0)
            {
                uploadUserInfoLogs.Clear();
            }
            if (uploadStarLogs != null && uploadStarLogs.Count > 0)
            {
                uploadStarLogs.Clear();
            }
            if (uploadUnlockLogs != null && uploadUnlockLogs.Count > 0)
            {
                uploadUnlockLogs.Clear();
            }
            if (uploadChallengeLogs != null && uploadChallengeLogs.Count > 0)
            {
                uploadChallengeLogs.Clear();
            }
        }
    }

    /// <summary>
    /// 关闭sqliteDB接口
    /// </summary>
    public void OnClose()
    {
        // Flushes first, because once sqliteDB is null FlushDB returns early and anything still
        // queued would stay unwritten.
        FlushDB();
        sqliteDB.Close();
        // After this, every method that calls sqliteDB.HasConnection needs OpenDB to run again
        // first.
        sqliteDB = null;
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    public void QueryData()
    {
        // Loads each table into its manager. queryUserInfo runs near the end, fills UserModel and
        // dispatches PLAYER_CHANGE. Each loader does nothing if HasConnection is false, which
        // leaves that manager without an Init call.
        queryBattleData();
        queryBattleLogData();
        queryChallengeLogData();
        queryFriendData();
        queryFriendRankData();
        queryItemData();
        queryItemLogData();
        queryMailData();
        queryMedalData();
        queryPayLogData();
        queryShopLogData();
        queryStarAward();
        queryUnlockLog();
        queryUserInfo();
        queryUserInfoLog();
    }

    /// <summary>
    /// Sends at most one retention event per call, for the day band the player has reached since
    /// createTime, and records it in day_level so the same band is not sent twice.
    /// </summary>
    public void UpdateLevelDay()
    {
        // An unset creation time would give a meaningless day count, so nothing is read or written
        // until queryUserInfo or the server has set it.
        if ((int)UserModel.createTime == 0)
        {
            return;
        }

        bool isDay360 = false;
        bool isDay90 = false;
        bool isDay30 = false;
        bool isDay14 = false;
        bool isDay7 = false;
        bool isDay6 = false;
        bool isDay5 = false;
        bool isDay4 = false;
        bool isDay3 = false;
        bool isDay2 = false;
        bool isDay1 = false;

        // Reads the flags from the first row only. If the table has no row, every flag stays
        // false.
        SQLiteQuery query = new SQLiteQuery(sqliteDB, "select day1,day2,day3,day4,day5,day6,day7,day14,day30,day90,day360 from day_level");
        bool find = query.Step();
        if (find)
        {
            string[] columnNames = query.columnNames;
            // A stored 0 means the event was not yet sent; any other value counts as sent.
            isDay1 = query.GetInteger(columnNames[0]) == 0 ? false : true;
            isDay2 = query.GetInteger(columnNames[1]) == 0 ? false : true;
            isDay3 = query.GetInteger(columnNames[2]) == 0 ? false : true;
            isDay4 = query.GetInteger(columnNames[3]) == 0 ? false : true;
            isDay5 = query.GetInteger(columnNames[4]) == 0 ? false : true;
            isDay6 = query.GetInteger(columnNames[5]) == 0 ? false : true;
            isDay7 = query.GetInteger(columnNames[6]) == 0 ? false : true;
            isDay14 = query.GetInteger(columnNames[7]) == 0 ? false : true;
            isDay30 = query.GetInteger(columnNames[8]) == 0 ? false : true;
            isDay90 = query.GetInteger(columnNames[9]) == 0 ? false : true;
            isDay360 = query.GetInteger(columnNames[10]) == 0 ? false : true;
        }

        query.Release();

        DateTime dt = DateTimeUtil.ConvertTimeByUnix((int)UserModel.createTime);
        // The day difference decides the band. Only the first matching branch of the chain below
        // runs.
        int DaysDiff = DateTimeUtil.DaysBetweenTwoDate(dt, System.DateTime.Now);

        var sendDatas = new Dictionary<string, string>();
        sendDatas.Add("level", UserModel.level.ToString());

        // The checks go from the largest gap down, so only the highest band reached is considered.
        // Example: a gap of 10 days fails > 90, > 30 and > 14, passes > 7, and sends level_day14
        // if isDay14 is false. A gap of 0 matches no branch and sends nothing.
        if (DaysDiff > 90)
        {
            if (!isDay360)
            {
                isDay360 = true;
                UM.Event("level_day360", sendDatas);
            }
        }
        else if (DaysDiff > 30)
        {
            if (!isDay90)
            {
                isDay90 = true;
                UM.Event("level_day90", sendDatas);
            }
        }
        else if (DaysDiff > 14)
        {
            if (!isDay30)
            {
                isDay30 = true;
                UM.Event("level_day30", sendDatas);
            }
        }
        else if (DaysDiff > 7)
        {
            if (!isDay14)
            {
                isDay14 = true;
                UM.Event("level_day14", sendDatas);
            }
        }
        else if (DaysDiff > 6)
        {
            if (!isDay7)
            {
                isDay7 = true;
                UM.Event("level_day7", sendDatas);
            }
        }
        else if (DaysDiff > 5)
        {
            if (!isDay6)
            {
                isDay6 = true;
                UM.Event("level_day6", sendDatas);
            }
        }
        else if (DaysDiff > 4)
        {
            if (!isDay5)
            {
                isDay5 = true;
                UM.Event("level_day5", sendDatas);
            }
        }
        else if (DaysDiff > 3)
        {
            if (!isDay4)
            {
                isDay4 = true;
                UM.Event("level_day4", sendDatas);
            }
        }
        else if (DaysDiff > 2)
        {
            if (!isDay3)
            {
                isDay3 = true;
                UM.Event("level_day3", sendDatas);
            }
        }
        else if (DaysDiff > 1)
        {
            if (!isDay2)
            {
                isDay2 = true;
                UM.Event("level_day2", sendDatas);
            }
        }
        else if (DaysDiff > 0)
        {
            if (!isDay1)
            {
                isDay1 = true;
                UM.Event("level_day1", sendDatas);
            }
        }

        // The update has no where clause, so it sets these flags on every row of day_level. Flags
        // not changed above are written back with the values just read.
        query = new SQLiteQuery(sqliteDB, "update day_level set day1=?,day2=?,day3=?,day4=?,day5=?,day6=?,day7=?,day14=?,day30=?,day90=?,day360=?");
        query.BindAt(isDay1 ? 1 : 0, 1);
        query.BindAt(isDay2 ? 1 : 0, 2);
        query.BindAt(isDay3 ? 1 : 0, 3);
        query.BindAt(isDay4 ? 1 : 0, 4);
        query.BindAt(isDay5 ? 1 : 0, 5);
        query.BindAt(isDay6 ? 1 : 0, 6);
        query.BindAt(isDay7 ? 1 : 0, 7);
        query.BindAt(isDay14 ? 1 : 0, 8);
        query.BindAt(isDay30 ? 1 : 0, 9);
        query.BindAt(isDay90 ? 1 : 0, 10);
        query.BindAt(isDay360 ? 1 : 0, 11);

        // This statement runs at once instead of going through QueueQuery, so it is outside the
        // flush transaction and is released right after.
        query.Step();
        query.Release();
    }

    private void queryStarAward()
    {
        // Loads star awards whose state is still 0, meaning not yet marked uploaded, and passes
        // them to StarLogManager.Init.
        if (sqliteDB.HasConnection())
        {
            List<StarLog> StarAwards = new List<StarLog>();
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from star_award where state=?");
            // BindAt takes the value first and the 1-based parameter position second; this binds 0
            // to the single ? in the where clause.
            query.BindAt(0, 1);
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                StarLog award = new StarLog();
                // Columns are read by position from select *, so the order of the table's columns
                // must match these indexes.
                award.id = (ulong)query.GetInteger64(columnNames[0]);
                award.sceneID = query.GetInteger(columnNames[1]);
                award.level = query.GetInteger(columnNames[2]);
                award.time = query.GetInteger(columnNames[3]);
                StarAwards.Add(award);
                find = query.Step();
            }
            query.Release();
            // StarLogManager.Init runs even when no rows match, with an empty list.
            StarLogManager.Init(StarAwards);
        }
    }

    private void queryFriendRankData()
    {
        if (sqliteDB.HasConnection())
        {
            List<FriendRank> friendRanks = new List<FriendRank>();
            // Loads every friend_rank row; unlike the log loaders there is no state filter.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from friend_rank");
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                FriendRank friendRank = new FriendRank();
                friendRank.id = query.GetInteger(columnNames[0]);
                friendRank.roleID = query.GetInteger(columnNames[1]);
                friendRank.gameID = query.GetInteger(columnNames[2]);
                friendRank.scroe = query.GetInteger(columnNames[3]);
                friendRanks.Add(friendRank);
                find = query.Step();
            }
            query.Release();
            FriendRankManager.Init(friendRanks);
        }
    }

    private void queryUnlockLog()
    {
        if (sqliteDB.HasConnection())
        {
            List<UnlockLog> unlockLogs = new List<UnlockLog>();
            // Only unlock logs with state 0 are loaded; rows marked 1 after an upload stay in the
            // table but are not loaded.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from unlock_log where state=?");
            query.BindAt(0, 1);
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                UnlockLog unlockLog = new UnlockLog();
                unlockLog.id = (ulong)query.GetInteger64(columnNames[0]);
                unlockLog.mapID = query.GetInteger(columnNames[1]);
                unlockLog.type = query.GetInteger(columnNames[2]);
                unlockLog.time = query.GetInteger(columnNames[3]);
                unlockLog.state = query.GetInteger(columnNames[4]);
                unlockLogs.Add(unlockLog);
                find = query.Step();
            }
            query.Release();
            UnlockLogManager.Init(unlockLogs);
        }
    }

    private void queryUserInfo()
    {
        if (sqliteDB.HasConnection())
        {
            // user_info is read as a single row. The 25 columns are read by position, so adding or
            // reordering a column changes which field each index fills.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from user_info");
            bool find = query.Step();
            if (find)
            {
                string[] columnNames = query.columnNames;
                UserModel.myId = (long)query.GetInteger(columnNames[0]);
                UserModel.nickName = query.GetString(columnNames[1]);
                UserModel.head = query.GetString(columnNames[2]);
                UserModel.level = query.GetInteger(columnNames[3]);
                UserModel.signStatus = query.GetInteger(columnNames[4]);
                UserModel.signIndex = query.GetInteger(columnNames[5]);
                UserModel.signRemainCnt = query.GetInteger(columnNames[6]);
                UserModel.signCnt = query.GetInteger(columnNames[7]);
                UserModel.signRemainDay = query.GetInteger(columnNames[8]);
                UserModel.energy = query.GetInteger(columnNames[9]);
                UserModel.money = query.GetInteger(columnNames[10]);
                UserModel.rmb = query.GetInteger(columnNames[11]);
                UserModel.replayEnergyTime = query.GetInteger(columnNames[12]);
                UserModel.createTime = query.GetInteger(columnNames[13]);
                UserModel.lastClearTime = query.GetInteger(columnNames[14]);
                UserModel.get_new_gift = query.GetInteger(columnNames[15]);
                int music = query.GetInteger(columnNames[16]);
                // Any stored value other than 1 turns music off; the same rule applies to sound
                // below.
                MusicManager.instObj.isOpenMusic = music == 1 ? true : false;
                int sound = query.GetInteger(columnNames[17]);
                MusicManager.instObj.isOpenSound = sound == 1 ? true : false;
                UserModel.OpenWorldID = query.GetInteger(columnNames[18]);
                UserModel.starAward = query.GetString(columnNames[19]);
                UserModel.firstSale = query.GetString(columnNames[20]);
                UserModel.rmbPay = query.GetString(columnNames[21]);
                // The current world map starts at the highest opened world.
                UserModel.currentWorldMap = UserModel.OpenWorldID;
                
                UserModel.medal = query.GetInteger(columnNames[22]);
                // Each last* copy starts equal to the loaded value, so code that compares the two
                // sees no change right after loading.
                UserModel.lastMedal = UserModel.medal;
                UserModel.medalCount = query.GetInteger(columnNames[23]);
                UserModel.lastMedalCount = UserModel.medalCount;
                UserModel.medalAward = query.GetInteger(columnNames[24]);
                UserModel.lastMedalAward = UserModel.medalAward;
            }
            query.Release();
            // PLAYER_CHANGE is dispatched even if no row was found, in which case UserModel keeps
            // whatever it held before.
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);

            // A player with no creation time and level 1 or lower gets the current time as
            // creation time. The value is set in UserModel at once, but the row is only written at
            // the next flush.
            if ((int)UserModel.createTime == 0 && (int)UserModel.level <= 1)
            {
                UserModel.createTime =  System.Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
                query = new SQLiteQuery(sqliteDB, "update user_info set create_time=?");
                query.BindAt((int)UserModel.createTime, 1);
                QueueQuery(query);
            }
        }
    }

    private void queryItemData()
    {
        if (sqliteDB.HasConnection())
        {
            List<Item> items = new List<Item>();
            // Loads every item row into ItemManager. The id column is read as a 64-bit integer and
            // cast to ulong.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from item");
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                Item item = new Item();
                item.id = (ulong)query.GetInteger64(columnNames[0]);
                item.itemID = query.GetInteger(columnNames[1]);
                item.count = query.GetInteger(columnNames[2]);
                items.Add(item);
                find = query.Step();
            }
            query.Release();
            ItemManager.Init(items);
        }
    }

    private void queryItemLogData()
    {
        if (sqliteDB.HasConnection())
        {
            List<ItemLog> itemLogs = new List<ItemLog>();
            // Only item logs with state 0 are loaded. Eleven columns are read by position, ending
            // with limit_buy.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from item_log where state=?");
            query.BindAt(0, 1);
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                ItemLog itemLog = new ItemLog();
                itemLog.autoID = (ulong)query.GetInteger64(columnNames[0]);
                itemLog.id = (ulong)query.GetInteger64(columnNames[1]);
                itemLog.itemID = query.GetInteger(columnNames[2]);
                itemLog.shopCount = query.GetInteger(columnNames[3]);
                itemLog.count = query.GetInteger(columnNames[4]);
                itemLog.type = query.GetInteger(columnNames[5]);
                itemLog.time = query.GetInteger(columnNames[6]);
                itemLog.source = query.GetInteger(columnNames[7]);
                itemLog.sourceID = query.GetInteger(columnNames[8]);
                itemLog.state = query.GetInteger(columnNames[9]);
                itemLog.limit = query.GetInteger(columnNames[10]);
                itemLogs.Add(itemLog);
                find = query.Step();
            }
            query.Release();
            ItemLogManager.Init(itemLogs);
        }
    }

    private void queryBattleLogData()
    {
        if (sqliteDB.HasConnection())
        {
            List<BattleLog> battleLogs = new List<BattleLog>();
            // Only battle logs with state 0 are loaded, so after a restart the logs not yet
            // uploaded are available for the next UploadServer.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from battle_log where state=?");
            query.BindAt(0, 1);
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                BattleLog battleLog = new BattleLog();
                battleLog.id = (ulong)query.GetInteger64(columnNames[0]);
                battleLog.gameID = query.GetInteger(columnNames[1]);
                battleLog.score = query.GetInteger(columnNames[2]);
                battleLog.star = query.GetInteger(columnNames[3]);
                battleLog.result = query.GetInteger(columnNames[4]);
                battleLog.step = query.GetInteger(columnNames[5]);
                battleLog.createTime = query.GetInteger(columnNames[6]);
                battleLog.spendTime = query.GetInteger(columnNames[7]);
                battleLog.state = query.GetInteger(columnNames[8]);
                battleLog.addStar = query.GetInteger(columnNames[9]);
                battleLogs.Add(battleLog);
                find = query.Step();
            }
            query.Release();
            BattleLogManager.Init(battleLogs);
        }
    }

    private void queryChallengeLogData()
    {
        if (sqliteDB.HasConnection())
        {
            List<ChallengeLog> challengeLogs = new List<ChallengeLog>();
            // Only challenge logs with state 0 are loaded, with the 64-bit id and battle_id read
            // first.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from challenge_log where state=?");
            query.BindAt(0, 1);
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                ChallengeLog challengeLog = new ChallengeLog();
                challengeLog.id = (ulong)query.GetInteger64(columnNames[0]);
                challengeLog.battle_id = (ulong)query.GetInteger64(columnNames[1]);
                challengeLog.boss_id = query.GetInteger(columnNames[2]);
                challengeLog.score = query.GetInteger(columnNames[3]);
                challengeLog.time = query.GetInteger(columnNames[4]);
                challengeLog.state = query.GetInteger(columnNames[5]);
                challengeLogs.Add(challengeLog);
                find = query.Step();
            }
            query.Release();
            ChallengeLogManager.Init(challengeLogs);
        }
    }

    private void queryUserInfoLog()
    {
        if (sqliteDB.HasConnection())
        {
            List<UserInfoLog> userInfoLogs = new List<UserInfoLog>();
            // Only user-info logs with state 0 are loaded. source_id is read as a string, unlike
            // the integer source.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from user_info_log where state=?");
            query.BindAt(0, 1);
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                UserInfoLog userInfoLog = new UserInfoLog();
                userInfoLog.id = (ulong)query.GetInteger64(columnNames[0]);
                userInfoLog.type = query.GetInteger(columnNames[1]);
                userInfoLog.useType = query.GetInteger(columnNames[2]);
                userInfoLog.count = query.GetInteger(columnNames[3]);
                userInfoLog.time = query.GetInteger(columnNames[4]);
                userInfoLog.source = query.GetInteger(columnNames[5]);
                userInfoLog.sourceID = query.GetString(columnNames[6]);
                userInfoLog.state = query.GetInteger(columnNames[7]);
                userInfoLogs.Add(userInfoLog);
                find = query.Step();
            }
            query.Release();
            UserInfoLogManager.Init(userInfoLogs);
        }
    }

    private void queryFriendData()
    {
        if (sqliteDB.HasConnection())
        {
            List<Friend> friends = new List<Friend>();
            // Loads every friend row; role_id is read with GetInteger, the 32-bit getter.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from friend");
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                Friend friend = new Friend();
                friend.roleID = query.GetInteger(columnNames[0]);
                friend.roleName = query.GetString(columnNames[1]);
                friend.roleResource = query.GetString(columnNames[2]);
                friend.starCount = query.GetInteger(columnNames[3]);
                friend.gameLevel = query.GetInteger(columnNames[4]);
                friend.getGift = query.GetInteger(columnNames[5]);
                friend.sendGift = query.GetInteger(columnNames[6]);
                friend.requestGift = query.GetInteger(columnNames[7]);
                friend.createTime = query.GetInteger(columnNames[8]);
                friend.requestHelp = query.GetInteger(columnNames[9]);
                friends.Add(friend);
                find = query.Step();
            }
            query.Release();
            FriendManager.Init(friends);
        }
    }

    private void queryBattleData()
    {
        if (sqliteDB.HasConnection())
        {
            List<Battle> battles = new List<Battle>();
            // The battle table holds one best record per level (game_id), as kept up by
            // UpdateBattleLogData.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from battle");
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                Battle battle = new Battle();
                battle.gameID = query.GetInteger(columnNames[0]);
                battle.star = query.GetInteger(columnNames[1]);
                battle.score = query.GetInteger(columnNames[2]);
                battle.step = query.GetInteger(columnNames[3]);
                battles.Add(battle);
                find = query.Step();
            }
            query.Release();
            BattleManager.Init(battles);
        }
    }

    private void queryShopLogData()
    {
        if (sqliteDB.HasConnection())
        {
            List<ShopLog> logs = new List<ShopLog>();
            // shop_log holds the total bought per shop entry; InsertItemLogData adds to these
            // counts.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from shop_log");
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                ShopLog log = new ShopLog();
                log.shopID = query.GetInteger(columnNames[0]);
                log.count = query.GetInteger(columnNames[1]);
                logs.Add(log);
                find = query.Step();
            }
            query.Release();
            ShopLogManager.Init(logs);
        }
    }

    private void queryMailData()
    {
        if (sqliteDB.HasConnection())
        {
            List<RoleMailInfo> mails = new List<RoleMailInfo>();
            // The mail id is read as a 64-bit value and kept as long, not cast to ulong like the
            // log ids.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from mail");
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                RoleMailInfo info = new RoleMailInfo();
                info.id = query.GetInteger64(columnNames[0]);
                info.type = query.GetInteger(columnNames[1]);
                info.title = query.GetString(columnNames[2]);
                info.content = query.GetString(columnNames[3]);
                info.senderId = query.GetInteger(columnNames[4]);
                info.senderName = query.GetString(columnNames[5]);
                info.senderIcon = query.GetString(columnNames[6]);
                info.sendTime = query.GetInteger(columnNames[7]);
                info.expireTime = query.GetInteger(columnNames[8]);
                mails.Add(info);
                find = query.Step();
            }
            query.Release();
            MailManager.Init(mails);
        }
    }

    private void queryMedalData()
    {
        if (sqliteDB.HasConnection())
        {
            List<MedalVO> medalVOs = new List<MedalVO>();
            // Each medal row is an index and its experience. UpdateMedalExp either inserts a row
            // or updates one by index.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from medal");
            bool find = query.Step();
            while (find)
            {
                string[] columnNames = query.columnNames;
                int index = query.GetInteger(columnNames[0]);
                int exp = query.GetInteger(columnNames[1]);
                var vo = new MedalVO(index, exp);
                medalVOs.Add(vo);
                find = query.Step();
            }
            query.Release();
            MedalManager.Init(medalVOs);
        }
    }

    private void queryPayLogData()
    {
        if (sqliteDB.HasConnection())
        {
            List<PayLog> logs = new List<PayLog>();
            // Only pay logs with state 0 are loaded. This table is not part of the 115 upload
            // built below.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "select * from pay_log where state=?");
            query.BindAt(0, 1);
            bool find = query.Step();
            while (find)
            {
                PayLog log = new PayLog();
                log.id = (ulong)query.GetInteger64(query.columnNames[0]);
                log.payID = query.GetString(query.columnNames[1]);
                log.count = query.GetInteger(query.columnNames[2]);
                log.time = query.GetInteger(query.columnNames[3]);
                log.state = query.GetInteger(query.columnNames[4]);
                log.rmb = query.GetInteger(query.columnNames[5]);
                logs.Add(log);
                find = query.Step();
            }
            query.Release();
            PayLogManager.Init(logs);
        }
    }

    /// <summary>
    /// Builds one 115 request from every pending log and the role's profile fields, then sends it.
    /// The login parameter is not read here.
    /// </summary>
    public void UploadServer(bool login = false)
    {
        // Any non-empty upload list means an earlier request has not been answered or cleared, so
        // this call sends nothing rather than sending the same logs twice.
        if (uploadItemLogs != null && uploadItemLogs.Count > 0)
        {
            return;
        }

        if (uploadBattleLogs != null && uploadBattleLogs.Count > 0)
        {
            return;
        }

        if (uploadUserInfoLogs != null && uploadUserInfoLogs.Count > 0)
        {
            return;
        }

        if (uploadStarLogs != null && uploadStarLogs.Count > 0)
        {
            return;
        }

        if (uploadUnlockLogs != null && uploadUnlockLogs.Count > 0)
        {
            return;
        }

        if (uploadChallengeLogs != null && uploadChallengeLogs.Count > 0)
        {
            return;
        }

        CMD_REQ_115.CMD_REQ_115 req = new CMD_REQ_115.CMD_REQ_115();

        // Each manager's list is kept in a field so the response handler can mark the same
        // entries. Entries already at state 1 are skipped when the request is built.
        uploadBattleLogs = BattleLogManager.GetBattleLogs();
        foreach (var log in uploadBattleLogs)
        {
            if (log.state == 1)
            {
                continue;
            }
            common.Common_Base.UploadBattleInfo battle = new common.Common_Base.UploadBattleInfo();
            battle.id = log.id;
            battle.gameId = log.gameID;
            battle.score = log.score;
            battle.result = log.result;
            battle.step = log.step;
            battle.createTime = log.createTime;
            battle.spendTime = log.spendTime;
            battle.addStar = log.addStar;
            req.battleList.Add(battle);
        }

        uploadItemLogs = ItemLogManager.GetItemLogs();
        foreach (var log in uploadItemLogs)
        {
            if (log.state == 1)
            {
                continue;
            }
            // Item logs send both the generated autoID and the item record id; the response
            // handler later updates item_log by autoID.
            common.Common_Base.UploadItemInfo item = new common.Common_Base.UploadItemInfo();
            item.autoId = log.autoID;
            item.id = log.id;
            item.baseId = log.itemID;
            item.shopCount = log.shopCount;
            item.count = log.count;
            item.type = log.type;
            item.time = log.time;
            item.source = log.source;
            item.sourceId = log.sourceID;
            item.limit = log.limit;
            req.itemList.Add(item);
        }

        uploadUserInfoLogs = UserInfoLogManager.GetUserInfoLogs();
        foreach (var log in uploadUserInfoLogs)
        {
            if (log.state == 1)
            {
                continue;
            }
            common.Common_Base.UploadUserInfo userInfo = new common.Common_Base.UploadUserInfo();
            userInfo.id = log.id;
            userInfo.type = log.type;
            userInfo.useType = log.useType;
            userInfo.count = log.count;
            userInfo.time = log.time;
            userInfo.source = log.source;
            userInfo.sourceId = log.sourceID;
            req.userInfoList.Add(userInfo);
        }

        uploadStarLogs = StarLogManager.GetStarLogs();
        foreach (var log in uploadStarLogs)
        {
            if (log.state == 1)
            {
                continue;
            }
            common.Common_Base.UploadStarInfo starInfo = new common.Common_Base.UploadStarInfo();
            starInfo.id = log.id;
            starInfo.sceneId = log.sceneID;
            starInfo.giftLevel = log.level;
            starInfo.createTime = log.time;
            req.starInfoList.Add(starInfo);
        }

        uploadUnlockLogs = UnlockLogManager.GetUnlockLogs();
        foreach (var log in uploadUnlockLogs)
        {
            if (log.state == 1)
            {
                continue;
            }
            common.Common_Base.UploadUnlockInfo unlockInfo = new common.Common_Base.UploadUnlockInfo();
            unlockInfo.id = log.id;
            unlockInfo.sceneId = log.mapID;
            unlockInfo.type = log.type;
            unlockInfo.time = log.time;
            req.unlockInfoList.Add(unlockInfo);
        }

        uploadChallengeLogs = ChallengeLogManager.GetChallengeLogs();
        foreach (var log in uploadChallengeLogs)
        {
            if (log.state == 1)
            {
                continue;
            }
            // Challenge logs send their generated id as autoId together with score and time;
            // battle_id and boss_id are not part of this message.
            common.Common_Base.UploadBossScoreInfo bossScoreInfo = new common.Common_Base.UploadBossScoreInfo();
            bossScoreInfo.autoId = log.id;
            bossScoreInfo.score = log.score;
            bossScoreInfo.time = log.time;
            req.bossScoreInfoList.Add(bossScoreInfo);
        }

        // The status field is sent as 3 on every upload.
        req.status = 3;

        common.Common_Base.UploadRoleInfo roleInfo = new common.Common_Base.UploadRoleInfo();
        roleInfo.nickname = UserModel.nickName;
        roleInfo.head = UserModel.head;
        // get_new_gift is stored as 1 or 0 and sent as a bool.
        roleInfo.newGift = (int)UserModel.get_new_gift == 1 ? true : false;
        roleInfo.nextAddEnergyTime = (int)UserModel.replayEnergyTime;
        req.roleInfo = roleInfo;

        Console.print("正在同步数据中：115");
        ClientSocket.inst.Send(CommandID.UPLOAD_SERVER, req);
    }

    /// <summary>
    /// Handles the 115 response. Every log in the lists just sent that still has state 0 is set to
    /// state 1 and an update is queued, whatever res.result says. The managers are then read again;
    /// if new logs were added while the request was out, the lists are cleared and another upload
    /// starts. Otherwise a 119 request follows when the result is not 1 or
    /// MainController.startCount is 0.
    /// </summary>
    private void uploadServerComplete(object sender, MessageEventArgs e)
    {
        using (MemoryStream ms = e.data)
        {
            CMD_RES_115.CMD_RES_115 res = Serializer.Deserialize<CMD_RES_115.CMD_RES_115>(ms);

            // The Update*LogData calls below queue statements and pass the entry to the manager's
            // Init; the rows in SQLite only change at the next flush.
            foreach (var log in uploadBattleLogs)
            {
                if (log.state == 0)
                {
                    log.state = 1;
                    UpdateBattleLogData(log);
                }
            }
            foreach (var log in uploadItemLogs)
            {
                if (log.state == 0)
                {
                    log.state = 1;
                    UpdateItemLogData(log);
                }
            }
            foreach (var log in uploadStarLogs)
            {
                if (log.state == 0)
                {
                    log.state = 1;
                    UpdateStarLogData(log);
                }
            }
            foreach (var log in uploadUserInfoLogs)
            {
                if (log.state == 0)
                {
                    log.state = 1;
                    UpdateUserInfoLogData(log);
                }
            }
            foreach (var log in uploadUnlockLogs)
            {
                if (log.state == 0)
                {
                    log.state = 1;
                    UpdateUnlockLogData(log);
                }
            }
            foreach (var log in uploadChallengeLogs)
            {
                if (log.state == 0)
                {
                    log.state = 1;
                    UpdateChallengeLogData(log);
                }
            }

            uploadBattleLogs = BattleLogManager.GetBattleLogs();
            uploadItemLogs = ItemLogManager.GetItemLogs();
            uploadUserInfoLogs = UserInfoLogManager.GetUserInfoLogs();
            uploadStarLogs = StarLogManager.GetStarLogs();
            uploadUnlockLogs = UnlockLogManager.GetUnlockLogs();
            uploadChallengeLogs = ChallengeLogManager.GetChallengeLogs();

            // Clearing all six lists before calling UploadServer passes its in-progress guard. In
            // the else branch every re-read list already has Count 0, so the guard passes there
            // too.
            if (uploadBattleLogs.Count > 0 || uploadItemLogs.Count > 0 || uploadUserInfoLogs.Count > 0 || uploadStarLogs.Count > 0 || uploadUnlockLogs.Count > 0 || uploadChallengeLogs.Count > 0)
            {
                uploadBattleLogs.Clear();
                uploadItemLogs.Clear();
                uploadUserInfoLogs.Clear();
                uploadStarLogs.Clear();
                uploadUnlockLogs.Clear();
                uploadChallengeLogs.Clear();
                UploadServer(false);
            }
            else
            {
                // Example: result 1 with startCount 2 ends here with no request. Result 1 with
                // startCount 0, or any other result, asks the server for its copy of the data.
                if (res.result != 1 || MainController.startCount == 0)
                {
                    RequestServer();
                }
            }
            Console.print("返回同步数据结果："+ res.result);
        }
    }

    /// <summary>
    /// Sends the 119 request; the answer arrives in requestServerComplete.
    /// </summary>
    public void RequestServer()
    {
        CMD_REQ_119.CMD_REQ_119 req = new CMD_REQ_119.CMD_REQ_119();
        req.valid = true;
        ClientSocket.inst.Send(CommandID.REQUEST_SERVER, req);
    }

    /// <summary>
    /// Replaces local profile, items, battle records and shop counts with the server's data. Each
    /// table is emptied with a queued delete before the inserts are queued, and FlushDB runs them
    /// in queue order, so the deletes never remove the new rows. Finally Login is told the sync is
    /// done, if it exists.
    /// </summary>
    private void requestServerComplete(object sender, MessageEventArgs e) 
    {
        using (MemoryStream ms = e.data)
        {
            CMD_RES_119.CMD_RES_119 res = Serializer.Deserialize<CMD_RES_119.CMD_RES_119>(ms);
            //UserInfo
            UploadUserInfo(res.roleInfo);

            //Item
            DeleteItems();
            foreach (var item in res.props)
            {
                // Server items only carry a base id and a count; InsertItemData gives each a new
                // local id.
                Item findItem = new Item();
                findItem.itemID = item.baseId;
                findItem.count = item.count;
                InsertItemData(findItem);
            }

            //Battle
            DeleteBattles();
            foreach (var item in res.gameInfo)
            {
                Battle findBattle = new Battle();
                // Server battle records have no step count, so step keeps the Battle default.
                findBattle.gameID = item.id;
                findBattle.star = item.stars;
                findBattle.score = item.highScore;
                InsertBattleData(findBattle);
            }

            //shop
            DeleteShopLogs();
            foreach (var item in res.mallBuyInfos)
            {
                ShopLog findShop = new ShopLog();
                findShop.shopID = item.baseId;
                findShop.count = item.count;
                InsertShopLogData(findShop);
            }

            // Builds a JSON object that maps each base id to its count, both as strings. Example:
            // base ids 3 and 7 with counts 1 and 2 give {"3":"1","7":"2"}. It is stored in
            // rmb_pay.
            JSONNode rmbPayInfo = JSONNode.Parse("{}");
            foreach (var item in res.rmbBuyInfo)
            {
                rmbPayInfo.Add(item.baseId.ToString(), item.count.ToString());
            }
            UpdateRmbPayInfo(rmbPayInfo.ToString());

            // Same shape as above, stored in user_info.first_sale through UpdateUserEverydaySale.
            JSONNode userShopInfo = JSONNode.Parse("{}");
            foreach (var item in res.userBuyInfos)
            {
                userShopInfo.Add(item.baseId.ToString(), item.count.ToString());
            }
            UpdateUserEverydaySale(userShopInfo.ToString());

            if (Login.instObj != null)
            {
                Login.instObj.CompleteUploadData();
            }
        }
    }

    /// <summary>
    /// Queues a state change for one item log, matched by auto_id, and passes the entry to
    /// ItemLogManager.Init.
    /// </summary>
    public void UpdateItemLogData(ItemLog itemLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update item_log set state=? where auto_id=?");
            query.BindAt(itemLog.state, 1);
            query.BindAt(itemLog.autoID, 2);
            QueueQuery(query);
            ItemLogManager.Init(itemLog);
        }
    }

    /// <summary>
    /// Queues an update of the battle log, then keeps the per-level best record in the battle
    /// table. With no record for the level, a new one is inserted from this log whatever the
    /// result. With a record, a result of 1 takes the higher star and score and keeps the stored
    /// step; any other result leaves the record as it is.
    /// </summary>
    public void UpdateBattleLogData(BattleLog battleLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update battle_log set score=?,star=?,result=?,step=?,spend_time=?,state=?,add_star=? where id=?");
            query.BindAt(battleLog.score, 1);
            query.BindAt(battleLog.star, 2);
            query.BindAt(battleLog.result, 3);
            query.BindAt(battleLog.step, 4);
            query.BindAt(battleLog.spendTime, 5);
            query.BindAt(battleLog.state, 6);
            query.BindAt(battleLog.addStar, 7);
            query.BindAt(battleLog.id, 8);
            QueueQuery(query);
            BattleLogManager.Init(battleLog);

            Battle battle = new Battle();
            Battle findBattle = BattleManager.GetBattleByLevel(battleLog.gameID);
            if (findBattle == null)
            {
                battle.gameID = battleLog.gameID;
                battle.star = battleLog.star;
                battle.score = battleLog.score;
                battle.step = battleLog.step;
                InsertBattleData(battle);
            }
            else
            {
                if (battleLog.result == 1)
                {
                    battle.gameID = battleLog.gameID;
                    battle.step = findBattle.step; ;
                    battle.star = findBattle.star;
                    battle.score = findBattle.score;
                    // Example: stored star 2 and score 1500, log star 3 and score 1200; the record
                    // becomes star 3, score 1500.
                    if (battleLog.star > findBattle.star)
                    {
                        battle.star = battleLog.star;
                    }
                    if (battleLog.score > findBattle.score)
                    {
                        battle.score = battleLog.score;
                    }
                    UpdateBattleData(battle);
                }
            }
        }
    }

    /// <summary>
    /// Queues an insert of one shop purchase count and adds the entry to ShopLogManager.
    /// </summary>
    private void InsertShopLogData(ShopLog log)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into shop_log(shop_id, count) values(?, ?)");
            query.BindAt(log.shopID, 1);
            query.BindAt(log.count, 2);
            QueueQuery(query);
            ShopLogManager.Init(log);
        }
    }

    /// <summary>
    /// Queues a new count for one shop_id. Callers pass the total, not an increment.
    /// </summary>
    public void UpdateShopLogData(ShopLog log)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update shop_log set count=? where shop_id=?");
            query.BindAt(log.count, 1);
            query.BindAt(log.shopID, 2);
            QueueQuery(query);
            ShopLogManager.Init(log);
        }
    }

    /// <summary>
    /// Empties shop_log and resets ShopLogManager with an empty list; requestServerComplete runs
    /// this before re-inserting the server's counts.
    /// </summary>
    public void DeleteShopLogs()
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from shop_log");
            QueueQuery(query);
            List<ShopLog> logs = new List<ShopLog>();
            ShopLogManager.Init(logs);
        }
    }

    /// <summary>
    /// Gives the log a new id before binding, so the id in the queued row matches the id the
    /// caller's object now holds.
    /// </summary>
    public void InsertPayLogData(PayLog log)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into pay_log(id, pay_id, count, rmb, time, state) values(?, ?, ?, ?, ?, ?)");
            log.id = UniqueID.GenID(ID.TYPE_PAY);
            query.BindAt(log.id, 1);
            query.BindAt(log.payID, 2);
            query.BindAt(log.count, 3);
            query.BindAt(log.rmb, 4);
            query.BindAt(log.time, 5);
            query.BindAt(log.state, 6);
            QueueQuery(query);
            PayLogManager.Init(log);
        }
    }

    /// <summary>
    /// Queues a state change for one pay log matched by id.
    /// </summary>
    public void UpdatePayLogData(PayLog log)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update pay_log set state=? where id=?");
            query.BindAt(log.state, 1);
            query.BindAt(log.id, 2);
            QueueQuery(query);
            PayLogManager.Init(log);
        }
    }

    /// <summary>
    /// Queues an insert of a per-level best record and adds it to BattleManager.
    /// </summary>
    private void InsertBattleData(Battle battle)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into battle(game_id, star, score, step) values(?, ?, ?, ?)");
            query.BindAt(battle.gameID, 1);
            query.BindAt(battle.star, 2);
            query.BindAt(battle.score, 3);
            query.BindAt(battle.step, 4);
            QueueQuery(query);
            BattleManager.Init(battle);
        }
    }

    /// <summary>
    /// Overwrites star, score and step for one game_id.
    /// </summary>
    private void UpdateBattleData(Battle battle)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update battle set star=?, score=?, step=? where game_id=?");
            query.BindAt(battle.star, 1);
            query.BindAt(battle.score, 2);
            query.BindAt(battle.step, 3);
            query.BindAt(battle.gameID, 4);
            QueueQuery(query);
            BattleManager.Init(battle);
        }
    }

    /// <summary>
    /// Empties the battle table and resets BattleManager with an empty list.
    /// </summary>
    private void DeleteBattles()
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from battle");
            QueueQuery(query);
            List<Battle> battles = new List<Battle>();
            BattleManager.Init(battles);
        }
    }

    /// <summary>
    /// Removes the record for one level from both the table and BattleManager.
    /// </summary>
    private void DeleteBattleData(int level)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from battle where game_id=?");
            query.BindAt(level, 1);
            QueueQuery(query);
            BattleManager.Init(level);
        }
    }

    /// <summary>
    /// Reports the item change through UM for the item-log sources 0, 2, 3, 4, 5, 8 and 9 when the
    /// item has data, then queues the log with a new autoID. A shop source also adds shopCount to
    /// the shop_log total for sourceID.
    /// </summary>
    public void InsertItemLogData(ItemLog itemLog)
    {
        ItemData itemData = ItemDataManager.getData(itemLog.itemID);
        // With no ItemData for the id, nothing is reported, but the log is still stored.
        if (itemData!=null)
        {
            // Source 0 is reported through UM.Use; the sources below go through UM.Bonus with the
            // price converted to double.
            if (itemLog.source == 0)
            {
                UM.Use(itemData.name, itemLog.count, itemData.price);
            }
            if (itemLog.source == 2)
            {
                UM.Bonus(itemData.name, itemLog.count, (double)itemData.price, GA.BonusSource.Source_battleDrop);
            }
            if (itemLog.source == 3)
            {
                UM.Bonus(itemData.name, itemLog.count, (double)itemData.price, GA.BonusSource.Source_friendSend);
            }
            if (itemLog.source == 4)
            {
                UM.Bonus(itemData.name, itemLog.count, (double)itemData.price, GA.BonusSource.Source_signItem);
            }
            if (itemLog.source == 5)
            {
                UM.Bonus(itemData.name, itemLog.count, (double)itemData.price, GA.BonusSource.Source_newGift);
            }
            if (itemLog.source == 8)
            {
                UM.Bonus(itemData.name, itemLog.count, (double)itemData.price, GA.BonusSource.Source_battleGift);
            }
            if (itemLog.source == 9)
            {
                UM.Bonus(itemData.name, itemLog.count, (double)itemData.price, GA.BonusSource.Source_starsAward);
            }
        }

        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into item_log(auto_id, id, item_id, shop_count, count, type, time, source, source_id, state, limit_buy) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            itemLog.autoID = UniqueID.GenID(ID.TYPE_ITEM);
            query.BindAt(itemLog.autoID, 1);
            query.BindAt(itemLog.id, 2);
            query.BindAt(itemLog.itemID, 3);
            query.BindAt(itemLog.shopCount, 4);
            query.BindAt(itemLog.count, 5);
            query.BindAt(itemLog.type, 6);
            query.BindAt(itemLog.time, 7);
            query.BindAt(itemLog.source, 8);
            query.BindAt(itemLog.sourceID, 9);
            query.BindAt(itemLog.state, 10);
            query.BindAt(itemLog.limit, 11);
            QueueQuery(query);
            ItemLogManager.Init(itemLog);
            // Example: an existing shop count of 2 and a shopCount of 1 give 3, written with
            // UpdateShopLogData. With no existing entry, a new one starts at shopCount.
            if (itemLog.source == (int)Item_Source.Item_Source_Shop)
            {
                ShopLog shop = ShopLogManager.GetShopLogByID(itemLog.sourceID);
                if (shop == null)
                {
                    shop = new ShopLog();
                    shop.shopID = itemLog.sourceID;
                    shop.count = itemLog.shopCount;
                    InsertShopLogData(shop);
                }
                else
                {
                    shop.count += itemLog.shopCount;
                    UpdateShopLogData(shop);
                }
            }
        }
    }

    /// <summary>
    /// Inserts a new battle log with a fresh id and returns that id. UpdateBattleLogData is called
    /// right after, so an update of the same row is queued behind the insert and the per-level best
    /// record is brought up to date. Without a connection, the returned id is whatever the log
    /// already held.
    /// </summary>
    public ulong InsertBattleLogData(BattleLog battleLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into battle_log(id, game_id, score ,star , result, step, create_time, spend_time, state, add_star) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            battleLog.id = UniqueID.GenID(ID.TYPE_BATTLE);
            query.BindAt(battleLog.id, 1);
            query.BindAt(battleLog.gameID, 2);
            query.BindAt(battleLog.score, 3);
            query.BindAt(battleLog.star, 4);
            query.BindAt(battleLog.result, 5);
            query.BindAt(battleLog.step, 6);
            query.BindAt(battleLog.createTime, 7);
            query.BindAt(battleLog.spendTime, 8);
            query.BindAt(battleLog.state, 9);
            query.BindAt(battleLog.addStar, 10);
            QueueQuery(query);
            UpdateBattleLogData(battleLog);
            BattleLogManager.Init(battleLog);
        }
        return battleLog.id;
    }

    /// <summary>
    /// Sets the nickname in UserModel at once; the row changes at the next flush. No PLAYER_CHANGE
    /// is dispatched.
    /// </summary>
    public void UpdateUserName(string name)
    {
        if (sqliteDB.HasConnection())
        {
            UserModel.nickName = name;
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set nick=?");
            query.BindAt(name, 1);
            QueueQuery(query);
        }
    }

    /// <summary>
    /// Sets the role id in UserModel and queues the same value for user_info.id.
    /// </summary>
    public void UpdateUserID(long roleID)
    {
        if (sqliteDB.HasConnection())
        {
            UserModel.myId = roleID;
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set id=?");
            query.BindAt(roleID, 1);
            QueueQuery(query);
        }
    }

    /// <summary>
    /// Sets energy and writes an energy log (type 1). Negative values and values equal to the
    /// current energy are ignored, so no log with count 0 is written. The log stores the size of
    /// the change, with useType 1 for a gain and 2 for a loss.
    /// </summary>
    public void UpdateUserEnergy(int energy, int source)
    {
        if (sqliteDB.HasConnection())
        {
            if (energy < 0)
            {
                return;
            }
            if (energy == (int)UserModel.energy)
            {
                return;
            }

            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set energy=?");
            query.BindAt(energy, 1);
            QueueQuery(query);

            //更新体力日志
            int count = energy - (int)UserModel.energy;
            UserInfoLog log = new UserInfoLog();
            log.type = 1;
            log.useType = count > 0 ? 1 : 2;
            log.count = count > 0 ? count : -count;
            log.time = System.Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
            log.source = source;
            InsertUserInfoLogData(log);

            if ((int)UserModel.energy != energy)
            {
                // Only a gain from source 4 records its size in energyCount, before UserModel is
                // updated, since the size is computed from the old value.
                if (source == 4 && (int)UserModel.energy < energy)
                {
                    energyCount = energy - (int)UserModel.energy;
                }
                UserModel.energy = energy;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, "energy");
            }
        }
    }

    /// <summary>
    /// Sets the premium currency and writes a type 2 log. Unlike energy and money there is no
    /// equality check, so an unchanged value still queues the update and writes a log with count 0
    /// and useType 1, because 0 counts as a gain here.
    /// </summary>
    public void UpdateUserRmb(int rmb, int source, string sourceID = "")
    {
        if (sqliteDB.HasConnection())
        {
            if (rmb < 0)
            {
                return;
            }

            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set rmb=?");
            query.BindAt(rmb, 1);
            QueueQuery(query);

            //更新rmb日志
            int count = rmb - (int)UserModel.rmb;
            UserInfoLog log = new UserInfoLog();
            log.type = 2;
            log.useType = count >= 0 ? 1 : 2;
            log.count = count >= 0 ? count : -count;
            log.time = System.Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
            log.source = source;
            // Only sources 10 and 14 keep the caller's sourceID in the log.
            if (source == 10 || source == 14)
            {
                log.sourceID = sourceID;
            }
            InsertUserInfoLogData(log);

            if ((int)UserModel.rmb != rmb)
            {
                if ((int)UserModel.rmb < rmb)
                {
                    // The number of effect repeats grows by one for each 10 gained and is kept
                    // between 2 and 5. Example: a gain of 35 gives 35 / 10 + 1 = 4; a gain of 5
                    // gives 1, raised to 2; a gain of 100 gives 11, lowered to 5.
                    int frequency = (rmb - (int)UserModel.rmb) / 10 + 1;
                    frequency = frequency < 2 ? 2 : frequency;
                    frequency = frequency > 5 ? 5 : frequency;
                    // For source 11 the frequency is stored in rmbCount instead of the effect
                    // playing now.
                    if (source == 11)
                    {
                        rmbCount = frequency;
                    }
                    else
                    {
                        // The effect is placed under the shop panel when it is open, otherwise
                        // under the UIRoot found in the scene. GetResourceEffect.instObj is used
                        // right after instantiating, so the prefab is expected to set it.
                        GameObject shopObj = GameObject.Find("gui/Shop");
                        if (shopObj != null)
                        {
                            ResourceManager.inst.InstantiatePrefab("effect/getresource", shopObj.transform, null);
                        }
                        else
                        {
                            ResourceManager.inst.InstantiatePrefab("effect/getresource", FindObjectOfType<UIRoot>().transform, null);
                        }
                        GetResourceEffect.instObj.getResource(1, frequency);
                        rmbCount = 0;
                    }
                }
                UserModel.rmb = rmb;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// Sets the soft currency and writes a type 3 log. Negative values and unchanged values are
    /// ignored.
    /// </summary>
    public void UpdateUserMoney(int money, int source)
    {
        if (sqliteDB.HasConnection())
        {
            if (money < 0)
            {
                return;
            }

            if (money == (int)UserModel.money)
            {
                return;
            }

            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set money=?");
            query.BindAt(money, 1);
            QueueQuery(query);

            //更新money日志
            int count = money - (int)UserModel.money;
            UserInfoLog log = new UserInfoLog();
            log.type = 3;
            log.useType = count > 0 ? 1 : 2;
            log.count = count > 0 ? count : -count;
            log.time = System.Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
            log.source = source;
            // A source of 21 always logs the fixed sourceID item_gold.
            if (source == 21)
            {
                log.sourceID = "item_gold";
            }
            InsertUserInfoLogData(log);

            if ((int)UserModel.money != money)
            {
                // Gains from source 15 change the value without any effect. The frequency rises by
                // one per 2000 gained and is kept between 2 and 5. Example: a gain of 5000 gives
                // 5000 / 2000 + 1 = 3.
                if ((int)UserModel.money < money && source != 15)
                {
                    int frequency = (money - (int)UserModel.money) / 2000 + 1;
                    frequency = frequency < 2 ? 2 : frequency;
                    frequency = frequency > 5 ? 5 : frequency;
                    // For source 17 the frequency is kept in moneyCount instead of the effect
                    // playing now.
                    if (source == 17)
                    {
                        moneyCount = frequency;
                    }
                    else
                    {
                        GameObject shopObj = GameObject.Find("gui/Shop");
                        if (shopObj != null)
                        {
                            ResourceManager.inst.InstantiatePrefab("effect/getresource", shopObj.transform, null);
                        }
                        else
                        {
                            ResourceManager.inst.InstantiatePrefab("effect/getresource", FindObjectOfType<UIRoot>().transform, null);
                        }
                        GetResourceEffect.instObj.getResource(2, frequency);
                        moneyCount = 0;
                    }
                }
                UserModel.money = money;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE,null);
            }
        }
    }

    /// <summary>
    /// Queues the next energy refill time; PLAYER_CHANGE is dispatched only when the value changed.
    /// </summary>
    public void UpdateUserReplayEnergyTime(int time)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set replay_energy_time=?");
            query.BindAt(time, 1);
            QueueQuery(query);
            if ((int)UserModel.replayEnergyTime != time)
            {
                UserModel.replayEnergyTime = time;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// Queues the last clear time and updates UserModel only when the value differs.
    /// </summary>
    public void UpdateUserLastClearTime(int time)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set last_clear_time=?");
            query.BindAt(time, 1);
            QueueQuery(query);
            if ((int)UserModel.lastClearTime != time)
            {
                UserModel.lastClearTime = time;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// Queues the avatar value and dispatches PLAYER_CHANGE only on change.
    /// </summary>
    public void UpdateUserHead(string head)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set head=?");
            query.BindAt(head, 1);
            QueueQuery(query);
            if (UserModel.head != head)
            {
                UserModel.head = head;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// Stored as 1 or 0, which queryUserInfo turns back into a bool for MusicManager.
    /// </summary>
    public void UpdateUserMusic(bool music)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set music=?");
            query.BindAt(music?1:0, 1);
            QueueQuery(query);
        }
    }

    public void UpdateUserSound(bool sound)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set sound=?");
            query.BindAt(sound ? 1 : 0, 1);
            QueueQuery(query);
        }
    }

    /// <summary>
    /// Queues the star award string; requestServerComplete also overwrites it through
    /// UploadUserInfo.
    /// </summary>
    public void UpdateUserStarAward(string award)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set star_award=?");
            query.BindAt(award, 1);
            QueueQuery(query);
            if (UserModel.starAward != award)
            {
                UserModel.starAward = award;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// Stores the string in the first_sale column. requestServerComplete passes it the JSON of the
    /// server's user purchase counts.
    /// </summary>
    public void UpdateUserEverydaySale(string sale = "")
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set first_sale=?");
            query.BindAt(sale, 1);
            QueueQuery(query);
            if (UserModel.firstSale != sale)
            {
                UserModel.firstSale = sale;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// The three medal setters change only the current value in UserModel; the last* copies set at
    /// load time are left as they were.
    /// </summary>
    public void UpdateUserMedal(int medal = 0)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set medal=?");
            query.BindAt(medal, 1);
            QueueQuery(query);
            if (UserModel.medal != medal)
            {
                UserModel.medal = medal;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    public void UpdateUserMedalCount(int medalCount = 0)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set medal_count=?");
            query.BindAt(medalCount, 1);
            QueueQuery(query);
            if (UserModel.medalCount != medalCount)
            {
                UserModel.medalCount = medalCount;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    public void UpdateUserMedalAward(int medalAward = 0)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set medal_award=?");
            query.BindAt(medalAward, 1);
            QueueQuery(query);
            if (UserModel.medalAward != medalAward)
            {
                UserModel.medalAward = medalAward;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// Stores the JSON of base id to count built in requestServerComplete, or an empty string by
    /// default.
    /// </summary>
    public void UpdateRmbPayInfo(string str = "")
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set rmb_pay=?");
            query.BindAt(str, 1);
            QueueQuery(query);
            if (UserModel.rmbPay != str)
            {
                UserModel.rmbPay = str;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, null);
            }
        }
    }

    /// <summary>
    /// The sign-in setters below queue their column and update UserModel on change, but dispatch no
    /// event.
    /// </summary>
    public void UpdateUserSignStatus(int status)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set sign_status=?");
            query.BindAt(status, 1);
            QueueQuery(query);
            if ((int)UserModel.signStatus != status)
            {
                UserModel.signStatus = status;
            }
        }
    }

    public void UpdateUserSignIndex(int index)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set sign_index=?");
            query.BindAt(index, 1);
            QueueQuery(query);
            if ((int)UserModel.signIndex != index)
            {
                UserModel.signIndex = index;
            }
        }
    }

    public void UpdateUserSignRemainCnt(int remain)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set sign_remain_cnt=?");
            query.BindAt(remain, 1);
            QueueQuery(query);
            if ((int)UserModel.signRemainCnt != remain)
            {
                UserModel.signRemainCnt = remain;
            }
        }
    }

    public void UpdateUserSignCnt(int cnt)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set sign_cnt=?");
            query.BindAt(cnt, 1);
            QueueQuery(query);
            if ((int)UserModel.signCnt != cnt)
            {
                UserModel.signCnt = cnt;
            }
        }
    }

    public void UpdateUserSignRemainDay(int day)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set sign_remain_day=?");
            query.BindAt(day, 1);
            QueueQuery(query);
            if ((int)UserModel.signRemainDay != day)
            {
                UserModel.signRemainDay = day;
            }
        }
    }

    /// <summary>
    /// Copies the server's role data into user_info and UserModel. Level is stored as the server's
    /// last game level plus one. Example: lastGameLevel 12 gives level 13. The energy refill time
    /// and the medal values go to UserModel only and are not written to user_info here.
    /// </summary>
    private void UploadUserInfo(common.Common_Base.LoginInfo data)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set level=?, energy=?, money=?, rmb=?, get_new_gift=?, OpenWorldID=?, star_award=?");
            query.BindAt(data.lastGameLevel+1, 1);
            query.BindAt(data.energy, 2);
            query.BindAt(data.coins, 3);
            query.BindAt(data.rmb, 4);
            query.BindAt(data.newGift ? 1 : 0, 5);
            query.BindAt(data.currentSceneId, 6);
            query.BindAt(data.starInfo, 7);
            QueueQuery(query);
            UserModel.level = data.lastGameLevel + 1;
            UserModel.energy = data.energy;
            // coins is cast to int for UserModel but bound to the query as received.
            UserModel.money = (int)data.coins;
            UserModel.rmb = data.rmb;
            UserModel.get_new_gift = data.newGift ? 1 : 0;
            UserModel.OpenWorldID = data.currentSceneId;
            UserModel.currentWorldMap = UserModel.OpenWorldID;
            UserModel.starAward = data.starInfo;
            UserModel.replayEnergyTime = data.nextAddEnergyTime;
            //奖牌
            UserModel.medal = data.todayBossScore;
            UserModel.lastMedal = UserModel.medal;

            UserModel.medalCount = data.todayBossCount;
            UserModel.lastMedalCount = UserModel.medalCount;

            UserModel.medalAward = data.todayBossRewardIndex;
            UserModel.lastMedalAward = UserModel.medalAward;
            // Dispatches PLAYER_CHANGE with "OpenWorldID" so listeners can tell that the world
            // data changed.
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.PLAYER_CHANGE, "OpenWorldID");
        }
    }

    /// <summary>
    /// Reports the unlock type through UM.Event for types 1 to 3, then queues the new world id and
    /// an unlock log. ON_WORLD_OPEN fires only when the id actually changes, but the unlock log is
    /// written on every call.
    /// </summary>
    public void UpdateOpenWorldID(int OpenWorldID, int type)
    {
        if (type == 1)
        {
            UM.Event("battle_unlock", "好友解锁");
        }
        if (type == 2)
        {
            UM.Event("battle_unlock", "星星解锁");
        }
        if (type == 3)
        {
            UM.Event("battle_unlock", "RMB解锁");
        }
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set OpenWorldID=?");
            query.BindAt(OpenWorldID, 1);
            QueueQuery(query);

            UnlockLog unlockLog = new UnlockLog();
            unlockLog.mapID = OpenWorldID;
            unlockLog.type = type;
            unlockLog.time = System.Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
            InsertUnlockLogData(unlockLog);
            if (UserModel.OpenWorldID != OpenWorldID)
            {
                UserModel.OpenWorldID = OpenWorldID;
                EventDispatcher.Instance().DispatchEvent(ModuleEvent.ON_WORLD_OPEN,null);
            }
        }
    }

    /// <summary>
    /// Gives the item a new id before binding, so the caller's object and the queued row share it.
    /// </summary>
    public void InsertItemData(Item item)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into item(id, item_id, count) values(?, ?, ?)");
            item.id = UniqueID.GenID(ID.TYPE_ITEM);
            query.BindAt(item.id, 1);
            query.BindAt(item.itemID, 2);
            query.BindAt(item.count, 3);
            QueueQuery(query);
            ItemManager.Init(item);
        }
    }

    /// <summary>
    /// Updates the count of one item row matched by its local id.
    /// </summary>
    public void UpdateItemData(Item item)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update item set count=? where id=?");
            query.BindAt(item.count, 1);
            query.BindAt(item.id, 2);
            QueueQuery(query);
            ItemManager.Init(item);
        }
    }

    /// <summary>
    /// Empties the item table and ItemManager; requestServerComplete re-inserts the server's items
    /// afterwards.
    /// </summary>
    private void DeleteItems()
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from item");
            QueueQuery(query);
            List<Item> items = new List<Item>();
            ItemManager.Init(items);
        }
    }

    /// <summary>
    /// Removes one item row by local id from both the table and ItemManager.
    /// </summary>
    public void DeleteItemData(ulong id)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from item where id=?");
            query.BindAt(id, 1);
            QueueQuery(query);
            ItemManager.Init(id);
        }
    }

    public void InsertFriendData(Friend friend)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into friend(role_id, nick, icon, star, level, get_gift, send_gift, request_gift, create_time,request_help) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            query.BindAt(friend.roleID, 1);
            query.BindAt(friend.roleName, 2);
            query.BindAt(friend.roleResource, 3);
            query.BindAt(friend.starCount, 4);
            query.BindAt(friend.gameLevel, 5);
            query.BindAt(friend.getGift, 6);
            query.BindAt(friend.sendGift, 7);
            query.BindAt(friend.requestGift, 8);
            // The creation time is always set to the current Unix time here, replacing any value
            // the caller set.
            friend.createTime = System.Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
            query.BindAt(friend.createTime, 9);
            query.BindAt(friend.requestHelp, 10);
            QueueQuery(query);
            FriendManager.Init(friend);
        }
    }

    /// <summary>
    /// Overwrites every stored field except create_time for the friend matched by role_id.
    /// </summary>
    public void UpdateFriendData(Friend friend)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update friend set nick=?, icon=?, star=?, level=?, get_gift=?, send_gift=?, request_gift=?, request_help=? where role_id=?");
            query.BindAt(friend.roleName.ToString(), 1);
            query.BindAt(friend.roleResource, 2);
            query.BindAt(friend.starCount, 3);
            query.BindAt(friend.gameLevel, 4);
            query.BindAt(friend.getGift, 5);
            query.BindAt(friend.sendGift, 6);
            query.BindAt(friend.requestGift, 7);
            query.BindAt(friend.requestHelp, 8);
            query.BindAt(friend.roleID, 9);
            QueueQuery(query);

            FriendManager.Init(friend);
        }
    }

    /// <summary>
    /// Removing a friend also removes that friend's rank rows.
    /// </summary>
    public void DeleteFriendData(long roleID)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from friend where role_id=?");
            query.BindAt(roleID, 1);
            QueueQuery(query);
            FriendManager.Init(roleID);
            DeleteFriendRankData(roleID);
        }
    }

    public void DeleteFriends()
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from friend");
            QueueQuery(query);
            List<Friend> friends = new List<Friend>();
            FriendManager.Init(friends);
        }
    }

    /// <summary>
    /// Calls UM.SetUserLevel before the connection check, so that call happens even without a
    /// connection. BATTLE_CHANGE is dispatched on every call that gets through the check.
    /// </summary>
    public void UpdateLevel(int _level)
    {
        UM.SetUserLevel(_level.ToString());
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set level=?");
            query.BindAt(_level, 1);
            QueueQuery(query);
            if (UserModel.level != _level)
            {
                UserModel.level = _level;
            }
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.BATTLE_CHANGE,null);
        }
    }

    public void UpdateIsGetNewgift(int _isGet)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info set get_new_gift=?");
            query.BindAt(_isGet, 1);
            QueueQuery(query);
            if (UserModel.get_new_gift != _isGet)
            {
                UserModel.get_new_gift = _isGet;
            }
        }
    }

    /// <summary>
    /// Inserts the mail when MailManager does not know its id and updates it otherwise. The update
    /// path only changes type, sender name, sender icon and expiry; title, content, sender id and
    /// send time keep their stored values.
    /// </summary>
    public void UpdateMailData(RoleMailInfo mail)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query;
            if (MailManager.GetMailByID(mail.id) != null)
            {
                query = new SQLiteQuery(sqliteDB, "update mail set type=?, senderName=?, senderIcon=?, expireTime=? where id=?");
                query.BindAt(mail.type, 1);
                query.BindAt(mail.senderName, 2);
                query.BindAt(mail.senderIcon, 3);
                query.BindAt(mail.expireTime, 4);
                query.BindAt(mail.id, 5);
            }
            else
            {
                query = new SQLiteQuery(sqliteDB, "insert into mail(id, type, title, content, senderId, senderName, senderIcon, sendTime, expireTime) values(?, ?, ?, ?, ?, ?, ?, ?, ?)");
                query.BindAt(mail.id, 1);
                query.BindAt(mail.type, 2);
                query.BindAt(mail.title, 3);
                query.BindAt(mail.content, 4);
                query.BindAt(mail.senderId, 5);
                query.BindAt(mail.senderName, 6);
                query.BindAt(mail.senderIcon, 7);
                query.BindAt(mail.sendTime, 8);
                query.BindAt(mail.expireTime, 9);
            }
            QueueQuery(query);
            MailManager.Init(mail);
        }
    }

    public void DeleteMailByID(long mailID)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from mail where id=?");
            query.BindAt(mailID, 1);
            QueueQuery(query);
            MailManager.Init(mailID);
        }
    }

    /// <summary>
    /// Inserts or updates by whether MedalManager already has the index. index is a reserved word
    /// in SQL, hence the square brackets.
    /// </summary>
    public void UpdateMedalExp(int index, int exp)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query;
            MedalVO medalVO = MedalManager.GetMedalVOByIndex(index);
            if (medalVO != null)
            {
                query = new SQLiteQuery(sqliteDB, "update medal set exp=? where [index]=?");
                query.BindAt(exp, 1);
                query.BindAt(index, 2);
            }
            else
            {
                query = new SQLiteQuery(sqliteDB, "insert into medal([index], exp) values(?, ?)");
                query.BindAt(index, 1);
                query.BindAt(exp, 2);
            }
            QueueQuery(query);
            MedalManager.Init(new MedalVO(index, exp));
        }
    }

    /// <summary>
    /// Queues a new rank row; the roleID, gameID and scroe fields fill role_id, game_id and score.
    /// </summary>
    public void InserFriendRankData(FriendRank friendRank)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into friend_rank(role_id, game_id, score) values(?, ?, ?)");
            query.BindAt(friendRank.roleID, 1);
            query.BindAt(friendRank.gameID, 2);
            query.BindAt(friendRank.scroe, 3);
            QueueQuery(query);
            FriendRankManager.Init(friendRank);
        }
    }

    /// <summary>
    /// A rank row is identified by the pair of role_id and game_id.
    /// </summary>
    public void UpdateFriendRankData(FriendRank friendRank)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update friend_rank set score=? where role_id=? and game_id=?");
            query.BindAt(friendRank.scroe, 1);
            query.BindAt(friendRank.roleID, 2);
            query.BindAt(friendRank.gameID, 3);
            QueueQuery(query);
            FriendRankManager.Init(friendRank);
        }
    }

    public void DeleteFriendRankData(long roleID)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from friend_rank where role_id=?");
            query.BindAt(roleID, 1);
            QueueQuery(query);
            FriendRankManager.Init(roleID);
        }
    }

    public void DeleteFriendRanks()
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from friend_rank");
            QueueQuery(query);
            List<FriendRank> friendRanks = new List<FriendRank>();
            FriendRankManager.Init(friendRanks);
        }
    }

    /// <summary>
    /// Removes every rank row for one level across all friends.
    /// </summary>
    public void DeleteFriendRankByGameID(int gameID)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "delete from friend_rank where game_id=?");
            query.BindAt(gameID, 1);
            QueueQuery(query);
            FriendRankManager.Init(gameID);
        }
    }

    /// <summary>
    /// Reports the log through UM.Event, then stores it with a new id. useType 1 reports a gain and
    /// any other value a use; type 1, 2 and 3 choose the event name, and the source picks the
    /// source label. A source with no case leaves the dictionary empty, and the event is still sent
    /// with the count.
    /// </summary>
    public void InsertUserInfoLogData(UserInfoLog info)
    {
        // 体力获得来源
        if (info.useType == 1)
        {
            switch (info.type)
            {
                case 1:
                    {
                        string eventID = "tili_get";
                        Dictionary<string, string> dict = new Dictionary<string, string>();

                        switch (info.source)
                        {
                            case 1:
                                dict.Add("source", "auto");
                                break;
                            case 2:
                                dict.Add("source", "item");
                                break;
                            case 3:
                                dict.Add("source", "rmb");
                                break;
                            case 4:
                                dict.Add("source", "battle");
                                break;
                            case 5:
                                dict.Add("source", "gift");
                                break;
                            case 6:
                                dict.Add("source", "sign");
                                break;
                            case 20:
                                dict.Add("source", "shop");
                                break;
                        }
                        UM.Event(eventID, dict, info.count);
                    }
                    break;
                case 2:
                    {
                        string eventID = "rmb_get";
                        Dictionary<string, string> dict = new Dictionary<string, string>();

                        switch (info.source)
                        {
                            case 8:
                                dict.Add("source", "sign");
                                break;
                            case 9:
                                dict.Add("source", "gift");
                                break;
                            case 10:
                                dict.Add("source", "buy");
                                break;
                            case 11:
                                dict.Add("source", "battle");
                                break;
                        }
                        UM.Event(eventID, dict, info.count);
                    }
                    break;
                case 3:
                    {
                        string eventID = "money_get";
                        Dictionary<string, string> dict = new Dictionary<string, string>();

                        switch (info.source)
                        {
                            case 15:
                                dict.Add("source", "sign");
                                break;
                            case 16:
                                dict.Add("source", "gift");
                                break;
                            case 17:
                                dict.Add("source", "battle");
                                break;
                            case 18:
                                dict.Add("source", "buy");
                                break;
                        }
                        UM.Event(eventID, dict, info.count);
                    }
                    break;
            }
        }
        else
        {
            switch (info.type)
            {
                case 1:
                    {
                        string eventID = "tili_use";
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        switch (info.source)
                        {
                            case 7:
                                dict.Add("source", "battle");
                                break;
                        }
                        UM.Event(eventID, dict, info.count);
                    }
                    break;
                case 2:
                    {
                        string eventID = "rmb_use";
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        switch (info.source)
                        {
                            case 12:
                                dict.Add("source", "buyitem");
                                break;
                            case 13:
                                dict.Add("source", "sign");
                                break;
                            case 14:
                                dict.Add("source", "tili");
                                break;
                        }
                        UM.Event(eventID, dict, info.count);
                    }
                    break;
                case 3:
                    {
                        string eventID = "money_use";
                        var dict = new Dictionary<string, string>();
                        switch (info.source)
                        {
                            case 19:
                                dict.Add("source", "battle");
                                break;
                            case 21:
                                dict.Add("source", "battle_trytip");
                                break;
                        }
                        UM.Event(eventID, dict, info.count);
                    }
                    break;
            }
        }


        // The log gets its id only here, after it has been reported.
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into user_info_log(id, type, use_type, count, time, source, source_id, state) values(?, ?, ?, ?, ?, ?, ?, ?)");
            info.id = UniqueID.GenID(ID.TYPE_USER);
            query.BindAt(info.id, 1);
            query.BindAt(info.type, 2);
            query.BindAt(info.useType, 3);
            query.BindAt(info.count, 4);
            query.BindAt(info.time, 5);
            query.BindAt(info.source, 6);
            query.BindAt(info.sourceID, 7);
            query.BindAt(info.state, 8);
            QueueQuery(query);
            UserInfoLogManager.Init(info);
        }
    }

    /// <summary>
    /// Queues a state change for one user-info log; uploadServerComplete uses it to set state 1.
    /// </summary>
    public void UpdateUserInfoLogData(UserInfoLog info)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update user_info_log set state=? where id=?");
            query.BindAt(info.state, 1);
            query.BindAt(info.id, 2);
            QueueQuery(query);
            UserInfoLogManager.Init(info);
        }
    }

    /// <summary>
    /// Star award rows are the StarLog entries that UploadServer sends and queryStarAward loads
    /// while their state is 0.
    /// </summary>
    public void InsertStarAwardData(StarLog award)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into star_award(id, scene_id, level, time, state) values(?, ?, ?, ?, ?)");
            award.id = UniqueID.GenID(ID.TYPE_STAR);
            query.BindAt(award.id, 1);
            query.BindAt(award.sceneID, 2);
            query.BindAt(award.level, 3);
            query.BindAt(award.time, 4);
            query.BindAt(award.state, 5);
            QueueQuery(query);
            StarLogManager.Init(award);
        }
    }

    public void UpdateStarLogData(StarLog starLog)
    {
        if (sqliteDB.HasConnection())
        {
            // Matches by the id generated in InsertStarAwardData.
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update star_award set state=? where id=?");
            query.BindAt(starLog.state, 1);
            query.BindAt(starLog.id, 2);
            QueueQuery(query);
            StarLogManager.Init(starLog);
        }
    }

    /// <summary>
    /// Called from UpdateOpenWorldID on every unlock; the row starts with the log's state as the
    /// caller left it.
    /// </summary>
    public void InsertUnlockLogData(UnlockLog unlockLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into unlock_log(id, map_id, type, time, state) values(?, ?, ?, ?, ?)");
            unlockLog.id = UniqueID.GenID(ID.TYPE_UNLOCK);
            query.BindAt(unlockLog.id, 1);
            query.BindAt(unlockLog.mapID, 2);
            query.BindAt(unlockLog.type, 3);
            query.BindAt(unlockLog.time, 4);
            query.BindAt(unlockLog.state, 5);
            QueueQuery(query);
            UnlockLogManager.Init(unlockLog);
        }
    }

    public void UpdateUnlockLogData(UnlockLog unlockLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update unlock_log set state=? where id=?");
            query.BindAt(unlockLog.state, 1);
            query.BindAt(unlockLog.id, 2);
            QueueQuery(query);
            UnlockLogManager.Init(unlockLog);
        }
    }

    /// <summary>
    /// Runs the given SQL at once, outside the queue and its transaction, and throws away any rows
    /// it returns. A failure is caught and the query released, so the caller gets no sign that it
    /// failed.
    /// </summary>
    public void QuerySqliteLog(string sqllog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery sqliteQuery = null;
            try
            {
                sqliteQuery = new SQLiteQuery(sqliteDB, sqllog);                
                sqliteQuery.Step();
                sqliteQuery.Release();
            }
            catch (Exception)
            {
                if (sqliteQuery!=null)
                {
                    sqliteQuery.Release();
                }
            }            
        }
    }

    /// <summary>
    /// Gives the challenge log a new id that UploadServer later sends as autoId.
    /// </summary>
    public void InsertChallengeLogData(ChallengeLog challengeLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "insert into challenge_log(id, battle_id, boss_id, score, time, state) values(?, ?, ?, ?, ?, ?)");
            challengeLog.id = UniqueID.GenID(ID.TYPE_CHALLENGE);
            query.BindAt(challengeLog.id, 1);
            query.BindAt(challengeLog.battle_id, 2);
            query.BindAt(challengeLog.boss_id, 3);
            query.BindAt(challengeLog.score, 4);
            query.BindAt(challengeLog.time, 5);
            query.BindAt(challengeLog.state, 6);
            QueueQuery(query);
            ChallengeLogManager.Init(challengeLog);
        }
    }

    public void UpdateChallengeLogData(ChallengeLog challengeLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update challenge_log set state=? where id=?");
            query.BindAt(challengeLog.state, 1);
            query.BindAt(challengeLog.id, 2);
            QueueQuery(query);
            ChallengeLogManager.Init(challengeLog);
        }
    }

    /// <summary>
    /// Updates the score of every challenge row with this battle_id, which can be more than one
    /// row.
    /// </summary>
    public void UpdateChallengeLogDataByBattleID(ChallengeLog challengeLog)
    {
        if (sqliteDB.HasConnection())
        {
            SQLiteQuery query = new SQLiteQuery(sqliteDB, "update challenge_log set score=? where battle_id=?");
            query.BindAt(challengeLog.score, 1);
            query.BindAt(challengeLog.battle_id, 2);
            QueueQuery(query);
            ChallengeLogManager.Init(challengeLog);
        }
    }
}
