/*
 * One payment record; PayLogManager keeps it only while state is 0.
 */
using UnityEngine;

public class PayLog {
    public ulong id;
	public string payID;
	public int count;
	public int rmb;
	public int time;
    public int state;
}
