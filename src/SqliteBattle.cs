/// <summary>
/// Plain record of battle fields, all public integers.
/// </summary>
public class SqliteBattle
{
    public int id;
    public int gameID;
    public int score;
    public int result;
    public int step;
    public int createTime;
    public int spendTime;
    public int state;
}
