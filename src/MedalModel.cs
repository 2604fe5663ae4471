/*
 * Holds medal experience and derives levels and progress from it. init subscribes once to
 * disconnects and to MEDAL_LIST_DB. A DB reply adopts MedalManager's dictionary as _dic and
 * re-sends it as MEDAL_LIST for the panel. A disconnect on the MEDAL_GET command falls back to the
 * same local list. AddMedalExp writes each change through SqliteManager.
 */
using UnityEngine;


using System.Collections.Generic;

using Assets.Scripts.cmd;
using CodeStage.AntiCheat.ObscuredTypes;

public class MedalModel
{
		private static bool isInit = false;
		private static Dictionary<int, MedalVO> _dic = new Dictionary<int, MedalVO> ();

		public static void init ()
		{
				// The isInit guard keeps repeated init calls from adding duplicate listeners.
				if (!isInit) {
						isInit = true;
						EventDispatcher.Instance ().addEventListener (ModuleEvent.NETDISCONNECTED, OnConnectError);
						EventDispatcher.Instance ().addEventListener (ModuleEvent.MEDAL_LIST_DB, OnDBMedalListReciever);
				}
		}

		static void OnConnectError (EventBase e)
		{
				int id = (int)e.eventValue;
				if (id == CommandID.MEDAL_GET) {
						MedalManager.GetMedalList ();
				}
		}

		public static void getMedalList ()
		{
				MedalManager.GetMedalList ();
		}

		private static void OnDBMedalListReciever (EventBase e)
		{
				// After this, _dic is the same object MedalManager holds, so records added by
				// AddMedalExp also show up there.
				_dic = (Dictionary<int, MedalVO>)e.eventValue;
				EventDispatcher.Instance ().DispatchEvent (ModuleEvent.MEDAL_LIST, _dic);
		}

		public static void AddMedalExp (int index, int _addExp)
		{
				// Adding zero exp returns early, with no record created and no database write.
				if (_addExp == 0)
						return;
				MedalVO v = getMedalVO (index);
				if (v == null) {
						v = new MedalVO (index, _addExp);
						_dic.Add (index, v);
				} else {
						v.exp = (int)v.exp + _addExp;
				}
				SqliteManager.Instance.UpdateMedalExp (index, (int)v.exp);
		}

		public static MedalVO getMedalVO (int index)
		{
				MedalVO v;
				_dic.TryGetValue (index, out v);
				return v;
		}

		public static int getMedalExp (int index)
		{
				MedalVO v;
				_dic.TryGetValue (index, out v);
				int _exp = 0;
				if (v != null) {
						_exp = (int)v.exp;
				}
				return _exp;
		}

		public static int getMedalLevel (int index)
		{
				MedalVO v;
				_dic.TryGetValue (index, out v);
				int _exp = 0;
				if (v != null) {
						_exp = (int)v.exp;
				}
				int level = 0;
				MedalData medal = MedalConfig.getData (index);
				if (medal != null) {
						// The level is the number of thresholds reached. With thresholds
						// {10,30,60,100}: exp 5 gives 0, exp 30 stops at i=2 giving 2, and exp 100
						// passes the last check giving 4.
						for (int i = 0; i < medal.expArr.Length; i++) {
								if (_exp < medal.expArr [i]) {
										level = i;
										break;
								} else if (i == medal.expArr.Length - 1 && _exp >= medal.expArr [i]) {
										level = medal.expArr.Length;
										break;
								}
						}
				}
				return level;
		}

		public static int getMedalProgress (int index)
		{
				MedalData medal = MedalConfig.getData (index);
				int exp = getMedalExp (index);
				int level = getMedalLevel (index);

				int startExp = 0;
				int endExp = 0;
				if (level > 0) {
						startExp = medal.expArr [level - 1];
				}
				if (level < medal.expArr.Length) {
						endExp = medal.expArr [level];
				} 

				int progress = 0;
				if (level == medal.expArr.Length) {
						progress = 100;
				} else {
						// This uses integer percent within the current level. With the thresholds
						// above and exp 45: level 2, start 30, end 60, so (15 * 100) / 30 = 50.
						progress = (exp - startExp) * 100 / (endExp - startExp);
				}
				return progress;
		}
}

public class MedalVO
{
		/// <summary>
		/// ObscuredInt comes from the anti-cheat library and keeps these values obscured in memory.
		/// It is cast to int wherever arithmetic is done.
		/// </summary>
		public ObscuredInt index;
		public ObscuredInt exp;

		public MedalVO (int _index, int _exp)
		{
				index = _index;
				exp = _exp;
		}
}
