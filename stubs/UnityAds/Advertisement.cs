// Stand-in for the Unity Ads API (classic Advertisement class): supported, but no ad is ever ready, so Show only reports a failure.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }

		public static bool IsReady(string zoneId) { return false; }

		public static void Show(string zoneId, ShowOptions options)
		{
			System.Console.WriteLine("UnityAds: no ad ready for zone " + zoneId);
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Failed);
		}
	}
}
