/*
 * Per-level record of game ID, stars, score and steps, stored obscured.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class Battle
{
    public ObscuredInt gameID;
    public ObscuredInt star;
    public ObscuredInt score;
    public ObscuredInt step;
}
