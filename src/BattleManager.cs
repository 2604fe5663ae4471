/*
 * Keeps a static table of battle records keyed by game ID and derives gameLevel from them as
 * records are loaded, replaced or removed. The getters return a fresh list copy or a star total.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

public class BattleManager {
    public static int gameLevel = 1;
    private static Dictionary<int, Battle> battles = new Dictionary<int, Battle>();

    public static void Init(List<Battle> list) {
        battles.Clear();
        foreach (Battle b in list) {
            // Dictionary.Add throws on a duplicate game ID, so the list passed in must have unique
            // IDs.
            battles.Add(b.gameID, b);
            initGameLevel(b);
        }
    }

    /// <summary>
    /// Only a record at or above gameLevel that is not the boss challenge moves it: a starred
    /// record unlocks the next ID, an unstarred one sets its own ID, capped at MAX_STAGE_NUM. E.g.
    /// level 4, record 4 with 2 stars gives 5.
    /// </summary>
    private static void initGameLevel(Battle battle) {
        if (battle.gameID >= gameLevel && battle.gameID != GameController.bossChallengeID) {
            gameLevel = battle.star > 0 ? battle.gameID + 1 : battle.gameID;
            if (gameLevel > UserModel.MAX_STAGE_NUM) {
                gameLevel = UserModel.MAX_STAGE_NUM;
            }
        }
    }

    public static void Init(Battle battle) {
        if (battles.ContainsKey(battle.gameID)) {
            battles[battle.gameID] = battle;
        } else {
            battles.Add(battle.gameID, battle);
        }

        initGameLevel(battle);
    }

    public static void Init(int gameID) {
        if(battles.ContainsKey(gameID)) {
            battles.Remove(gameID);
        }

        // The level drops by one even when the ID was not in the table.
        gameLevel--;
    }

    public static List<Battle> GetBattles() {
        List<Battle> temp = new List<Battle>();

        foreach (KeyValuePair<int, Battle> kvp in battles) {
            temp.Add(kvp.Value);
        }

        return temp;
    }

    public static Battle GetBattleByLevel(int gameID) {
        Battle battle = null;

        battles.TryGetValue(gameID, out battle);

        return battle;
    }

    public static int GetAllSatr() {
        int star = 0;

        foreach (KeyValuePair<int, Battle> kvp in battles) {
            star += kvp.Value.star;
        }

        return star;
    }
}
