/// <summary>
/// Ranking row pairing a role id with its medal score.
/// </summary>
public class FriendMedalRank
{
    public int roleID;
    public int score;
}
