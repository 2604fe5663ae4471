/*
 * Plain record of one battle log entry: ids, results, times and state.
 */
using UnityEngine;


public class BattleLog {
    public ulong id;//对局ID
    public int gameID;//对局ID
    public int score;
    public int star;
    public int result;
    public int step;
    public int createTime;//操作时间
    public int spendTime;//花费时间（暂时不用）
    public int state;//状态
    public int addStar;
}
