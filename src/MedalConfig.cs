/*
 * Static registry of medal definitions keyed by medal index. SetMedalData fills it, and getData
 * and getMedalDes read it. Each definition holds four descriptions and four exp thresholds, one
 * per level.
 */
using UnityEngine;
using System.Collections.Generic;

public class MedalConfig
{
		private static Dictionary<int, MedalData> _dic = new Dictionary<int, MedalData> ();

		public static void SetMedalData (int index, int _type, string _name, string _des1, string _des2, string _des3, string _des4, int _maxlevel, int _exp1, int _exp2, int _exp3, int _exp4)
		{
				// The first registration for an index wins, and later calls with the same index
				// are ignored.
				MedalData info = getData (index);
				if (info == null) {
						info = new MedalData (_type, _name, _des1, _des2, _des3, _des4, _maxlevel, _exp1, _exp2, _exp3, _exp4);
						_dic.Add (index, info);
				}
		}

		public static MedalData getData (int index)
		{
				MedalData data;
				// TryGetValue leaves data null for an unknown index, so callers must handle null.
				_dic.TryGetValue (index, out data);
				return data;
		}

		public static string getMedalDes (int index, int level)
		{
				string des = string.Empty;
				MedalData mData;
				_dic.TryGetValue (index, out mData);
				// Level 1 maps to desArr[0]. Level 0 or an unknown index returns an empty string.
				if (mData != null && level > 0) {
						des = mData.desArr [level - 1];
				}
				return des;
		}
}

public class MedalData
{
		public int type;
		public string name;
		public string[] desArr = new string[4];
		public int maxlevel;
		/// <summary>
		/// Thresholds are in ascending level order: MedalModel.getMedalLevel counts reaching
		/// expArr[i] as reaching level i + 1.
		/// </summary>
		public int[] expArr = new int[4];
	
		public MedalData (int _type, string _name, string _des1, string _des2, string _des3, string _des4, int _maxlevel, int _exp1, int _exp2, int _exp3, int _exp4)
		{
				type = _type;
				name = _name;
				desArr [0] = _des1;
				desArr [1] = _des2;
				desArr [2] = _des3;
				desArr [3] = _des4;
				maxlevel = _maxlevel;
				expArr [0] = _exp1;
				expArr [1] = _exp2;
				expArr [2] = _exp3;
				expArr [3] = _exp4;
		}
}
