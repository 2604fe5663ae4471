// Stand-in for the Umeng analytics SDK (Analytics, GA): each call is recorded in Analytics.Calls and printed; nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace Umeng
{
	public class Analytics
	{
		/// <summary>Every call so far, as "Name(arg, arg, ...)".</summary>
		public static readonly List<string> Calls = new List<string>();

		protected static void Record(string name, params object[] args)
		{
			string call = name + "(" + string.Join(", ", args.Select(a => a is Dictionary<string, string> d
				? "{" + string.Join(", ", d.Select(p => p.Key + "=" + p.Value)) + "}" : a)) + ")";
			Calls.Add(call);
			System.Console.WriteLine("Umeng: " + call);
		}

		/// <summary>
		/// Only records the call, where the Umeng SDK would start its analytics session with this
		/// key and channel.
		/// </summary>
		public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Record("StartWithAppKeyAndChannelId", appKey, channelId); }
		/// <summary>
		/// The value is only recorded: Record prints every call whether logging is set on or off.
		/// </summary>
		public static void SetLogEnabled(bool value) { Record("SetLogEnabled", value); }
		public static void Event(string eventId) { Record("Event", eventId); }
		public static void Event(string eventId, string label) { Record("Event", eventId, label); }
		public static void Event(string eventId, Dictionary<string, string> attributes) { Record("Event", eventId, attributes); }
		public static void Event(string eventId, Dictionary<string, string> attributes, int value) { Record("Event", eventId, attributes, value); }
	}

	public class GA : Analytics
	{
		public enum PaySource { silvershell = 1 }
		public enum BonusSource { Source_battleDrop = 1, Source_friendSend, Source_signItem, Source_newGift, Source_battleGift, Source_starsAward }

		public static void StartLevel(string level) { Record("StartLevel", level); }
		public static void FinishLevel(string level) { Record("FinishLevel", level); }
		public static void FailLevel(string level) { Record("FailLevel", level); }
		public static void Pay(double cash, PaySource source, string item, int amount, double price) { Record("Pay", cash, source, item, amount, price); }
		public static void Buy(string item, int amount, double price) { Record("Buy", item, amount, price); }
		public static void Use(string item, int amount, double price) { Record("Use", item, amount, price); }
		public static void Bonus(double coin, BonusSource source) { Record("Bonus", coin, source); }
		public static void Bonus(string item, int amount, double price, BonusSource source) { Record("Bonus", item, amount, price, source); }
		public static void SetUserLevel(string level) { Record("SetUserLevel", level); }
	}
}
