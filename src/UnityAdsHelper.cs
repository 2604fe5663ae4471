using System;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded ads through Unity Ads: an ad is shown only when its zone has one ready, and the reward
/// is given only for an ad watched to the end.
/// </summary>
public static class UnityAdsHelper
{
	public static bool IsReady(string zoneId)
	{
		return Advertisement.isSupported && Advertisement.IsReady(zoneId);
	}

	public static void ShowAd(string zoneId, Action onFinished)
	{
		if (!IsReady(zoneId))
		{
			return;
		}
		ShowOptions options = new ShowOptions();
		options.resultCallback = delegate(ShowResult result) {
			if (result == ShowResult.Finished && onFinished != null)
				onFinished();
		};
		Advertisement.Show(zoneId, options);
	}
}
