/*
 * Static store of MedalVO records keyed by medal index. The Init overloads replace the whole set,
 * insert or replace one record, or remove one. GetMedalList dispatches the dictionary itself as
 * MEDAL_LIST_DB.
 */
using System.Collections.Generic;
using Assets.Scripts.cmd;
using UnityEngine;

public class MedalManager
{
		private static Dictionary<int, MedalVO> medalVOs = new Dictionary<int, MedalVO> ();

		public static void Init (List<MedalVO> list)
		{
				// The list fully replaces the store. A duplicate index in the list makes Add throw
				// partway through.
				medalVOs.Clear ();
				foreach (MedalVO medalVO in list) {
						medalVOs.Add ((int)medalVO.index, medalVO);
				}
		}

		public static void Init (MedalVO medalVO)
		{
				if (medalVOs.ContainsKey ((int)medalVO.index)) {
						medalVOs [(int)medalVO.index] = medalVO;
				} else {
						medalVOs.Add ((int)medalVO.index, medalVO);
				}
		}

		public static void Init (int index)
		{
				// Removing an index that is not stored does nothing.
				if (medalVOs.ContainsKey (index)) {
						medalVOs.Remove (index);
				} 
		}

		public static void GetMedalList ()
		{
				// The dictionary instance itself is sent, so any receiver that keeps it shares one
				// table with this class.
				EventDispatcher.Instance ().DispatchEvent (ModuleEvent.MEDAL_LIST_DB, medalVOs);
		}

		public static MedalVO GetMedalVOByIndex (int index)
		{
				MedalVO medalVO;
				medalVOs.TryGetValue (index, out medalVO);
				return medalVO;

		}
}
