/*
 * Data record for one unlock entry, keyed by id in UnlockLogManager.
 */
using UnityEngine;

public class UnlockLog
{
	public ulong id;
	public int mapID;
	public int type;
	public int time;
	public int state;
}
