/*
 * Holds per-map tutorial settings given to SetMapGuideData and answers per-step queries from them.
 * MapGuideConfig keeps one static MapGuideData per map id. MapGuideData parses up to six hole-grid
 * and six limit-grid strings into 0-based board coordinates keyed by step 1 to 6. Grid lookups for
 * an unknown map or a step with no grid string return an empty array. The move-right and
 * click-next flags return 0 for steps past the end of their list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.com.tortaren.app.guide
{
public class MapGuideConfig : MonoBehaviour
{
	/// <summary>
	/// Static store keyed by map id; it lives for the whole process.
	/// </summary>
	private static Dictionary<int, MapGuideData> _dic=new Dictionary<int, MapGuideData>();
	
	public static void SetMapGuideData(int _mapID, int _num, string _isMoveRight, string _isClickNext, string holeGrid1, string holeGrid2, string holeGrid3, string holeGrid4, string holeGrid5, string holeGrid6, string limitGrid1, string limitGrid2, string limitGrid3, string limitGrid4, string limitGrid5, string limitGrid6){
		MapGuideData tmpMapGuidData=getData(_mapID);
		// The first registration of a map id wins; later calls with the same id are ignored.
		if(tmpMapGuidData==null){
			// A comma list holds one flag per step, so "0,1,0" gives flags for steps 1 to 3.
			string[] _isMoveRightArr=_isMoveRight.Split(',');
			string[] _isClickNextArr=_isClickNext.Split(',');
			tmpMapGuidData=new MapGuideData(_mapID,_num,_isMoveRightArr,_isClickNextArr,
			                                holeGrid1, holeGrid2, holeGrid3, holeGrid4, holeGrid5, holeGrid6,
			                                limitGrid1, limitGrid2, limitGrid3, limitGrid4, limitGrid5, limitGrid6);
			_dic.Add(_mapID, tmpMapGuidData);
		}
	}
	
	public static MapGuideData getData(int mapID)
	{
		MapGuideData tmpMapGuideData;
		_dic.TryGetValue(mapID, out tmpMapGuideData);
		return tmpMapGuideData;
	}
	
	
	
	public static Vector2[] GetHoleGrids(int sceneID, int step)
	{
		Vector2[] grids;
		MapGuideData mapGuideData=getData(sceneID);
		if(mapGuideData!=null){
			grids=mapGuideData.GetHoleGrids(step);
		}else{
			grids=new Vector2[0];
		}
		return grids;
	}
	
	public static Vector2[] GetLimitGrids(int sceneID, int step)
	{
		Vector2[] grids;
		MapGuideData mapGuideData=getData(sceneID);
		if(mapGuideData!=null){
			grids=mapGuideData.GetLimitGrids(step);
		}else{
			grids=new Vector2[0];
		}
		return grids;
	}
	
	/// <summary>
	/// step is 1-based. With "0,1,0", step 2 reads index 1 and returns 1, while step 4 is past
	/// length 3 and returns 0.
	/// </summary>
	public static int IsMoveRight(int sceneID, int step)
	{
		int result = 0;
		string[] _isMoveRightArr;
		MapGuideData mapGuideData=getData(sceneID);
		if(mapGuideData!=null){
			_isMoveRightArr=mapGuideData.isMoveRightArr;
		}else{
			_isMoveRightArr=new string[1];
		}
		if(step <= _isMoveRightArr.Length)
		{
			result = int.Parse(_isMoveRightArr[step - 1]);
		}
		return result;
	}
	
	/// <summary>
	/// Same lookup as IsMoveRight, applied to the click-next flags.
	/// </summary>
	public static int  IsClickNext(int sceneID, int step)
	{
		int result = 0;
		string[] _isClickNextArr;
		MapGuideData mapGuideData=getData(sceneID);
		if(mapGuideData!=null){
			_isClickNextArr=mapGuideData.isClickNextArr;
		}else{
			_isClickNextArr=new string[1];
		}
		if(step <= _isClickNextArr.Length)
		{
			result = int.Parse(_isClickNextArr[step - 1]);
		}
		return result;
	}
}
}

/// <summary>
/// Parsed guide data for one map: the step count, per-step flags and per-step grid lists.
/// </summary>
public class MapGuideData{

	public int mapID;
	/// <summary>
	/// Number of guide steps; CheckNextMapGuide closes the guide once the step would pass this
	/// value.
	/// </summary>
	public int num;
	public string[] isMoveRightArr=new string[6];
	public string[] isClickNextArr=new string[6];
	
	public MapGuideData(int _mapID, int _num, string[] _isMoveRightArr, string[] _isClickNextArr,string holeGrid1,string holeGrid2,string holeGrid3,string holeGrid4,string holeGrid5,string holeGrid6
	                    ,string limitGrid1,string limitGrid2,string limitGrid3,string limitGrid4,string limitGrid5,string limitGrid6){

		mapID=_mapID;
		num=_num;
		isMoveRightArr=_isMoveRightArr;
		isClickNextArr=_isClickNextArr;
		ParseHoleGrid(1,holeGrid1);
		ParseHoleGrid(2,holeGrid2);
		ParseHoleGrid(3,holeGrid3);
		ParseHoleGrid(4,holeGrid4);
		ParseHoleGrid(5,holeGrid5);
		ParseHoleGrid(6,holeGrid6);

		ParseLimitGrid(1,limitGrid1);
		ParseLimitGrid(2,limitGrid2);
		ParseLimitGrid(3,limitGrid3);
		ParseLimitGrid(4,limitGrid4);
		ParseLimitGrid(5,limitGrid5);
		ParseLimitGrid(6,limitGrid6);

	}

	/// <summary>
	/// Field initializers run before the constructor body, so both dictionaries exist when the
	/// constructor calls the Parse methods.
	/// </summary>
	private Dictionary<int, Vector2[]> _holeDic=new Dictionary<int, Vector2[]>();
	private Dictionary<int, Vector2[]> _limitDic=new Dictionary<int, Vector2[]>();

	/// <summary>
	/// The string holds "x,y" pairs separated by ";" in 1-based board coordinates, so "3,4;5,6"
	/// becomes (2,3) and (4,5). A null string adds no entry for that step.
	/// </summary>
	public void ParseHoleGrid(int step,string holeStr){
		if(holeStr!=null){
			
			string[] positionsStr=holeStr.Split(';');
			Vector2[] holeGrids=new Vector2[positionsStr.Length];
			for (int i = 0; i < positionsStr.Length; i++)
			{
				string[] position = positionsStr[i].Split(',');
				Vector2 grid = new Vector2(float.Parse(position[0]) - 1, float.Parse(position[1]) - 1);
				holeGrids[i]=grid;
			}
			// Add would throw if the same step were parsed twice; the constructor parses each step
			// once.
			_holeDic.Add(step,holeGrids);
		}
	}

	public void ParseLimitGrid(int step,string limitStr){
		if(limitStr!=null){
			
			string[] positionsStr=limitStr.Split(';');
			Vector2[] limitGrids=new Vector2[positionsStr.Length];
			for (int i = 0; i < positionsStr.Length; i++)
			{
				string[] position = positionsStr[i].Split(',');
				Vector2 grid = new Vector2(float.Parse(position[0]) - 1, float.Parse(position[1]) - 1);
				limitGrids[i]=grid;
			}
			_limitDic.Add(step,limitGrids);
		}
	}

	/// <summary>
	/// Never returns null: a step with no entry gets a new empty array.
	/// </summary>
	public Vector2[] GetHoleGrids(int step)
	{
		Vector2[] grids;
		_holeDic.TryGetValue(step, out grids);
		if(grids==null){
			grids=new Vector2[0];
		}
		return grids;
	}
	
	public Vector2[] GetLimitGrids(int step)
	{
		Vector2[] grids;
		_limitDic.TryGetValue(step, out grids);
		if(grids==null){
			grids=new Vector2[0];
		}
		return grids;
	}

}
