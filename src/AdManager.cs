/*
 * Wraps the Heyzap interstitial and incentivized ads in static calls and keeps
 * GameManager.watchingAd and lastWatchAdEndTime in step with rewarded video playback. Start
 * registers the single scene instance and fetches the first interstitial; the instance is later
 * needed to run delayed refetches. ShowVideoAd installs a display listener that reports each
 * outcome to the caller's callbacks and then refetches.
 */
using System;
using System.Collections;
using Heyzap;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public static AdManager instance { get; private set; }

	private DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None);

	private static bool hasInit = false;

	void Start ()
	{
		// A second AdManager throws instead of replacing the first.
		if (instance) {
			throw new UnityException ("Singleton instance already exists");
		} else {
			instance = this;
			hasInit = true;
			HZInterstitialAd.Fetch ();
		}
	}
	
	public static void ShowVideoAd (System.Action successCallback, System.Action failedToShowAdCallback, System.Action userCancelledAdCallBack)
	{
		GameManager.watchingAd = true;
		GameManager.lastWatchAdEndTime = Time.time;

		// Each call replaces the listener, so only the latest call's callbacks receive outcomes.
		HZIncentivizedAd.SetDisplayListener ((state, tag) => {
			if (state.Equals ("incentivized_result_complete")) {
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				successCallback.Invoke ();
				HZIncentivizedAd.Fetch ();

			}
			if (state.Equals ("incentivized_result_incomplete")) {
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				if (userCancelledAdCallBack != null)
					userCancelledAdCallBack.Invoke ();
				HZIncentivizedAd.Fetch ();
			}
			if (state.Equals ("fetch_failed")) {
				// Only a fetch that fails while this call's ad is still awaited is its failure; the
				// refetch after an outcome and its retries call back nothing.
				if (failedToShowAdCallback != null && GameManager.watchingAd)
					failedToShowAdCallback.Invoke ();
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				// When HZInitialized is false the retry waits 60 seconds in FetchAdAfter, which
				// runs on instance, so Start must have run.
				if (HZInitialized ())
					HZIncentivizedAd.Fetch ();
				else
					instance.StartCoroutine (FetchAdAfter (60f, 1));
			}
			if (state.Equals ("audio_starting")) {
			}
			if (state.Equals ("audio_finished")) {
			}
		});

		if (HZIncentivizedAd.IsAvailable ()) {
			HZIncentivizedAd.Show ();
		} else {
			GameManager.watchingAd = false;
			GameManager.lastWatchAdEndTime = Time.time;
			if (failedToShowAdCallback != null)
				failedToShowAdCallback.Invoke ();
		}
	}

	public static void ShowIntersitialAd (System.Action AdShownCallback = null, System.Action AdFailCallback = null)
	{
		if (InterstitialAdAvailable ()) {
			HZInterstitialAd.Show ();
			// This runs as soon as Show is requested, not when the ad closes; a new interstitial
			// is fetched either way.
			if (AdShownCallback != null)
				AdShownCallback.Invoke ();
		} else if (AdFailCallback != null)
			AdFailCallback.Invoke ();
		HZInterstitialAd.Fetch ();
	}

	public static bool IncentivizedAdAvaialable ()
	{
		return HZIncentivizedAd.IsAvailable ();
	}

	public static bool InterstitialAdAvailable ()
	{
		return HZInterstitialAd.IsAvailable ();
	}

	public static bool HZInitialized ()
	{
		return false;
	}

	public static void RequestIncentivizedAd ()
	{
		HZIncentivizedAd.Fetch ();
	}

	public void ShowHeyzap ()
	{
	}

	/// <summary>
	/// adType 0 refetches an interstitial and 1 an incentivized ad; other values only wait.
	/// </summary>
	static IEnumerator FetchAdAfter (float seconds, int adType)
	{
		yield return new WaitForSeconds (seconds);
		if (adType == 0)
			HZInterstitialAd.Fetch ();
		if (adType == 1)
			HZIncentivizedAd.Fetch ();
	}
}
