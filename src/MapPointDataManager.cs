/*
 * Keeps an ordered list of points per map id, appended by Init in call order, and picks the marker
 * point for the player's progress; GetCurrentPoint indexes the current world map's list directly,
 * so points for that map must be loaded first.
 */
using System.Collections.Generic;

public class MapPointDataManager
{
	private static Dictionary<int,List<UnityEngine.Vector3>> points=new Dictionary<int, List<UnityEngine.Vector3>>();
	
	public static void Init(int map,int x,int y)
	{
		if (!points.ContainsKey(map)) {
			points.Add (map,new List<UnityEngine.Vector3>());
		}
		points [map].Add (new UnityEngine.Vector3(x,y,0));
	}
	public static List<UnityEngine.Vector3> GetPointsByMap(int map)
	{
		List<UnityEngine.Vector3> list=new List<UnityEngine.Vector3>();
		// An unknown map gets a fresh empty list; a known map returns the stored list itself.
		if (points.ContainsKey (map))
			list=points [map];
		return list;
	}
	
	public static UnityEngine.Vector3 GetCurrentPoint()
	{
		int level=(int)UserModel.level;
		if (WorldMapDataManager.CanUnlock (UserModel.OpenWorldID + 1)) {
			level--;
		}
		if (GameController.SceneID!=0&&WorldMapDataManager.GetWorldMapByLevel (GameController.SceneID) == UserModel.currentWorldMap) {
			level=GameController.SceneID;
		}
		int map = WorldMapDataManager.GetWorldMapByLevel (level);
		UnityEngine.Vector3 point = new UnityEngine.Vector3();
		int cur = UserModel.currentWorldMap;
		List<UnityEngine.Vector3> list = MapPointDataManager.points [cur];
		
		// On an already-opened map that is not the level's own map, the marker sits on that map's
		// last point.
		if (cur != map && cur < UserModel.OpenWorldID) {
			
			point=list[list.Count-1];
		}
		else{
			WorldMapData data = WorldMapDataManager.GetData (cur);
			for (int i = 0; i < list.Count; i++) {
				
				// The index is the level's offset from the map's first level: first 11 and level
				// 13 give list[2]; with no match, point stays zero.
				if (i == level - data.frist) {
					point = list[i];
					break;
				}
			}
		}
		
		return point;
	}
}
