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
	/// Time left until the callback; 0 calls it once the effect's tweens are done (EffectHold sets
	/// a time then), negative once it has been called.
	/// </summary>
	public float effectTime = 0.0f;
	public List<Behaviour> modifies = new List<Behaviour>();
	public LuaFunction callback = null;
}
