/*
 * Defines power-of-two flag sets for colours, cascade triggers, removal constraints and event
 * notifications, plus the records for an element role and for a type's list of roles. TripletRole
 * tests its bitmask fields against these flags, forwards matching events to
 * GameController.onRoleChange and loads its atlas on first use; TripletType picks one of its roles
 * at random by cumulative per-slot weights. Clear on a type resets it and every role it holds.
 */
using UnityEngine;
using System.Collections.Generic;

class Const
{
	public static string AppPrefix = "tortaren";
}

class Bit
{
	public static int BIT(int x)
	{
		return 1 << x;
	}
}

class CascadeType
{
	public static int C_COLOR1 = Bit.BIT(0);
	public static int C_COLOR2 = Bit.BIT(1);
	public static int C_COLOR3 = Bit.BIT(2);
	public static int C_COLOR4 = Bit.BIT(3);
	public static int C_COLOR5 = Bit.BIT(4);
	public static int C_COLOR6 = Bit.BIT(5);
}

public class CascadeBy
{
	public static int E_TRIPLET = Bit.BIT(0);
	public static int E_NEARBYTRIPLET = Bit.BIT(1);
	public static int E_EFFECTTRIPLET = Bit.BIT(2);
	public static int E_NEARBYEFFECTTRIPLET = Bit.BIT(3);
}

class Constraint
{
	public static int L_TRIPLET = Bit.BIT(0);
	public static int L_NEARBYTRIPLET = Bit.BIT(1);
	public static int L_EFFECTTRIPLET = Bit.BIT(2);
	public static int L_NEARBYEFFECTTRIPLET = Bit.BIT(3);
	public static int L_MOVE = Bit.BIT(4);
	public static int L_PORTAL = Bit.BIT(5);
	public static int L_SWAP = Bit.BIT(6);
}

class UserEvent
{
	public static int E_POS = Bit.BIT(0);
	public static int E_LAYERCHANGE = Bit.BIT(1);
	public static int E_MOVE = Bit.BIT(2);
}

public class TripletRole
{
	public int uid;
	public int typesn;
	public int type;
	public int role;
	public int cascadeCount;

	public string atlasFile;
	public string defrole;

	private UIAtlas _atlas;
	/// <summary>
	/// Loaded from atlasFile on first read and cached; Clear unloads it and drops the cache, so the
	/// next read loads it again.
	/// </summary>
	public UIAtlas atlas {
		get {
			if(_atlas == null)
				_atlas = ResourceManager.inst.LoadAtlas(atlasFile);
			return _atlas;
		}
	}

	public int layer;
	public int constraint;			// 消除限制
	public int cascadetype;			// 影响类型
	public int cascadecondition;	// 影响条件
	public int eventmask;			// 启用事件通知

	public float deleteTime = 0.3f;
	public float effectTime = 0.4f;

	public float[] droprate = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
	public int[] randnum = new int[9];
	public bool randIgnore;

	/// <summary>
	/// True only when every bit of con is set in constraint. Example: constraint = L_MOVE|L_SWAP =
	/// 80; con = L_MOVE (16) gives 16 &amp; 80 = 16, true; con = L_MOVE|L_PORTAL (48) gives 16, not
	/// 48, false. A con of 0 is always true.
	/// </summary>
	public bool HasConstraint(int con)
	{
		return (con & constraint) == con;
	}

	public bool HasCascade(int con)
	{
		return (con & cascadecondition) == con;
	}

	/// <summary>
	/// Nothing is sent while eventmask is 0; otherwise every bit of con must be enabled in
	/// eventmask.
	/// </summary>
	public void OnEvent(int x, int y, int con, int param)
	{
		if(eventmask == 0)
			return;

		if((con & eventmask) == con)
		{
			GameController.onRoleChange.Call(type, role, x, y, con, param);
		}
	}

	public void Clear()
	{
		if(_atlas != null)
		{
			ResourceManager.inst.UnloadComponent(atlasFile);
			_atlas = null;
		}
		cascadeCount = 0;
		eventmask = 0;
		randIgnore = false;

		for(int i = 0; i < droprate.Length; ++i)
			droprate[i] = 1.0f;
		System.Array.Clear(randnum, 0, randnum.Length);
	}

	/// <summary>
	/// Layers of 0 or less, or 9999 or more, fall back to 1; e.g. layer 0 with defrole "hero" gives
	/// "hero/layer1".
	/// </summary>
	public string GetLayerName(int layer)
	{
		if(layer <= 0)
			layer = 1;

		if(layer >= 9999)
			layer = 1;

		if(defrole == string.Empty)
			return string.Format("layer{0}", layer);

		return string.Format("{0}/layer{1}", defrole, layer);
	}

	public void AddCascadeCount()
	{
		cascadeCount++;
	}

	public string GetAnimationName(string name)
	{
		if(defrole == string.Empty)
			return name;

		return string.Format("{0}/{1}", defrole, name);
	}

	public int depth {
		get {
			return 10;
		}
	
	}

	public int resetdepth {
		get {
			return 10;
		}
	}

	public bool boss {
		get {
			if(type>(int)TRIPLETTYPE.T_HEATER && type <=(int)TRIPLETTYPE.T_HEATER_MAX)
			{
				return true;
			}
			return false;
		}
	}
}

public class TripletType
{
	public int type;
	public int sn;
	public int cascadeCount;

	public float[] droprate = new float[9];
	public int[] randnum = new int[9];
	
	public List<TripletRole> roles = new List<TripletRole>();

	public void IgnoreRole(int roleidx)
	{
		roles[roleidx].randIgnore = true;
	}

	public void UnIgnoreAll()
	{
		foreach(var item in roles)
			item.randIgnore = false;
	}

	/// <summary>
	/// Weighted pick for slot x, which must be 0 to 8: each role that is not ignored weighs
	/// droprate[x] times 1000, truncated, and randnum[x] keeps the running total. Example: weights
	/// 1.0, 0.5 and an ignored third role store 1000, 1500 and 0; a draw of 1200 is not below 1000,
	/// so index 1 is returned. The index counts ignored roles too; with every role ignored no role
	/// is tested and -1 is returned.
	/// </summary>
	public int RandRole(int x)
	{
		int total = 0;
		foreach(var role in roles)
		{
			if(role.randIgnore)	// 该角色被忽略
			{
				role.randnum[x] = 0;
				continue;
			}

			int rate = (int)(role.droprate[x] * 1000);
			total += rate;
			role.randnum[x] = total;
		}

		// The integer Random.Range excludes its upper bound, so draws run from 0 to total-1.
		int rd = Random.Range(0, total);
		for(int i=0; i<roles.Count; ++i)
		{
			var role = roles[i];
			if(role.randIgnore)
				continue;

			if(rd < role.randnum[x])
			{
				return i;
			}
		}

		return -1;
	}

	public void Clear()
	{
		System.Array.Clear(droprate, 0, droprate.Length);
		System.Array.Clear(randnum, 0, randnum.Length);

		cascadeCount = 0;
		foreach(var item in roles)
		{
			item.Clear();
		}
	}
}
