/*
 * Static registry of world maps by id, filled through Init and read by level-to-world lookups,
 * star totals and unlock checks. Star figures come from BattleManager battles across a map's level
 * range, with a missing battle treated as no stars. CanUnlock compares UserModel.level and
 * OpenWorldID, and GetCurrentWorldMap uses it to hold the player on the opened world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
	public class WorldMapDataManager
	{
		private static Dictionary<int,WorldMapData> maps = new Dictionary<int, WorldMapData>();
		
		public static void Init (int id,string name,int frist,int last,string food,string map,int boss, int unlockstar)
		{
			WorldMapData data = new WorldMapData (id,name,frist,last,food,map,boss, unlockstar);
			// Dictionary.Add throws if the same id is loaded twice.
			maps.Add(id,data);
		}
		
		public static WorldMapData GetData(int id)
		{
			WorldMapData data;
			maps.TryGetValue(id,out data);
			return data;
		}
		public static List<WorldMapData> GetMaps()
		{
			List<WorldMapData> datas = new List<WorldMapData>();
			foreach(var item in maps)
			{
				datas.Add(item.Value);
			}
			return datas;
		}
		
		public static int GetCurrentWorldMap()
		{
			int level = (int)UserModel.level;
			// When the next world can open but is not yet opened, the level steps back one: with
			// the next world's first level at 21, level 21 becomes 20 and stays in the current
			// world.
			if (CanUnlock(UserModel.OpenWorldID + 1)) {
				level--;
			}
			return GetWorldMapByLevel(level);
		}
		
		public static int GetWorldMapByLevel(int level)
		{
			// World 1 is the fallback when no range covers the level; otherwise the first covering
			// map in enumeration order wins.
			int worldid=1;
			foreach(var item in maps)
			{
				if(item.Value.frist <= level && item.Value.last >= level)
				{
					worldid=item.Key;
					break;
				}
			}
			return worldid;
		}
		
		public static int GetStarByWorldMap(int worldID)
		{
			int star=0;
			WorldMapData data;
			maps.TryGetValue (worldID, out data);
			// worldID must be a loaded id, since data is read without a null check.
			for (int i=data.frist; i<=data.last; i++) {
								Battle b=BattleManager.GetBattleByLevel(i);
								if(b!=null)
								{
									star+=b.star;
								}
			}
			return star;
		}
		
		public static int GetLessStarLevel(int worldID)
		{
			int less=10000;
			WorldMapData data;
			maps.TryGetValue (worldID, out data);
			int global_less_level = data.frist;
			for (int i=data.frist; i<=data.last; i++) {
								Battle b = BattleManager.GetBattleByLevel (i);
								// An unplayed level counts as zero stars, and the strict
								// comparison keeps the earliest level on ties: stars 3, 1, 1 give
								// the second level.
								if(b == null && less > 0)
								{
									global_less_level = i;
									less = 0;
								}
								else if(b != null && b.star < less){
									global_less_level = i;
									less = b.star;
								}
			}
			return global_less_level;
		}
		public static int GetAllGetStar()
		{
			int star=0;
			WorldMapData data;
			maps.TryGetValue (UserModel.currentWorldMap, out data);
			// Sums stars from level 1 up to the current map's last level, covering every earlier
			// world too.
			for (int i=1; i<=data.last; i++) {
								Battle b=BattleManager.GetBattleByLevel(i);
								if(b!=null)
								{
									star+=b.star;
								}
			}
			return star;
		}
		public static bool CanUnlock(int worldID)
		{
			bool canUnlock = false;
			// Ids above maps.Count are refused before lookup; a world opens once the player's
			// level reaches its first level and its id is above OpenWorldID.
			if (worldID <= maps.Count) {
				WorldMapData unlockdata = GetData (worldID);
				if (UserModel.level >= unlockdata.frist && worldID >UserModel.OpenWorldID ) {
					canUnlock = true;
				}
			}
			return canUnlock;
		}
}
