/*
 * Small data holders: a grid offset pair, a drop description, and item-use info whose Clear
 * disposes its Lua callback.
 */
using UnityEngine;

public struct DIROFFSET
{
	public int x;
	public int y;
	public DIROFFSET(int _x, int _y)
	{
		x = _x;
		y = _y;
	}
}

public class DropRole
{
	public int x;
	public int type;
	public int role;
	public int layer;
}

public class UseItemInfo
{
	public int itemid;
	public LuaInterface.LuaFunction cb;
	public bool useOnElement = false;
	public bool useOnSwap = false;
	
	public void Clear()
	{
		if(cb != null)
		{
			cb.Dispose();
			cb = null;
		}
	}
}
