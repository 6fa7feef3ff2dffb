// Plain stand-in for the Chartboost ad SDK, which can't run here: a rewarded video is there unless a
// test has set hasAd to false, and a load is answered one frame later, as the network answers later.
using System;
using System.Collections;
using UnityEngine;

public class ChartboostAd {
	static ChartboostAd ad = new ChartboostAd();
	public static bool hasAd = true;

	public static ChartboostAd Instance() { return ad; }

	public void LoadRewardedVideoAd(bool rewarded) {
		Engine.Run(ChartboostAdAgent.answerLoad(hasAd));
	}

	public void ShowRewardedVideoAd() {
		ChartboostAdAgent.watched(1);
	}
}

/// <summary>Nothing in the project asks for an interstitial: those two events are never raised.</summary>
public static class ChartboostAdAgent {
	public static event Action<string> OnReceiveAdRewardedVideo;
	public static event Action<string, string> OnFailedToReceiveAdRewardedVideo;
	public static event Action<string, int> OnAdRewardedVideoCompleted;
	public static event Action<string> OnDismissScreenRewardedVideo;
	public static event Action<string> OnReceiveAdInterstitial;
	public static event Action<string, string> OnFailedToReceiveAdInterstitial;

	internal static IEnumerator answerLoad(bool hasAd) {
		yield return null;
		if (hasAd)
			OnReceiveAdRewardedVideo?.Invoke("Default");
		else
			OnFailedToReceiveAdRewardedVideo?.Invoke("Default", "no ad");
	}

	internal static void watched(int reward) {
		OnAdRewardedVideoCompleted?.Invoke("Default", reward);
		OnDismissScreenRewardedVideo?.Invoke("Default");
	}
}
