/*
 * Plain data holders: an event id, counter and Lua callback; and an effect's time, cascade type
 * and id.
 */
using UnityEngine;
using LuaInterface;

public class CEventListner
{
	public int eventid;

	public int counter;

	public LuaFunction callback;
}
public class CAttachEffect
{
	public float effectTime;

	public int cascadeType;

	public int effectID;
}
