using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class U3DAnimationItem
{
	public int id;
	public int effectid;
	public int followid;
	public float holdtime;
	public bool active;
	public Transform obj;
	/// <summary>
	/// Negative means no effect time has been set for this item.
	/// </summary>
	public float effectTime = -1.0f;
	public List<Behaviour> modifies = new List<Behaviour>();
	public LuaFunction callback = null;
}
