/*
 * Wraps one Google Mobile Ads interstitial: LoadAd creates and requests a new ad unless one is
 * already loaded, and Show displays it, loading first when asked. The latest callbacks are kept in
 * fields and fired from the ad's load, fail and close events. While the ad is open, game sounds
 * pause; on close they resume, the ad is destroyed and a new one is preloaded, then the finish
 * callback reports true.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class SolmebexInterstitialAd : MonoBehaviour {

	private const string interstitialAUID = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

	private InterstitialAd interstitialAd;

	private Action<AdFailedToLoadEventArgs> onFailedToLoad;
	private Action<EventArgs> onSuccessLoaded;
	private Action<bool> onAdFinished;

	private void InitInterstitialView ()
	{
		this.interstitialAd = new InterstitialAd (interstitialAUID);

		// Register for ad events.
		this.interstitialAd.OnAdLoaded += HandleAdLoaded;
		this.interstitialAd.OnAdFailedToLoad += HandleAdFailedLoad;
		this.interstitialAd.OnAdOpening += HandleAdOpened;
		this.interstitialAd.OnAdClosed += HandleAdClosed;
	}

	/// <summary>
	/// With loadIfNeed false and no loaded ad, both callbacks fire at once: a failure with the
	/// message AdNotLoaded, then finished with false.
	/// </summary>
	public void Show (Action<bool> onAdFinished, Action<AdFailedToLoadEventArgs> onFailedToLoad, bool loadIfNeed = true)
	{
		this.onAdFinished = onAdFinished;
		this.onFailedToLoad = onFailedToLoad;
		if (interstitialAd != null && interstitialAd.IsLoaded ()) {
			Show ();
		} else if (loadIfNeed) {
            LoadAd(delegate (EventArgs eventArgs) {
				Show ();
            }, onFailedToLoad);
		} else {
			AdFailedToLoadEventArgs adFailedToLoadEventArgs = new AdFailedToLoadEventArgs();
			adFailedToLoadEventArgs.Message = "AdNotLoaded";
			if (onFailedToLoad != null) {
				onFailedToLoad.Invoke (adFailedToLoadEventArgs);
			}
			if (onAdFinished != null)
				onAdFinished.Invoke (false);
		}
	}

	public void LoadAd (Action<EventArgs> onSuccessLoaded, Action<AdFailedToLoadEventArgs> onFailedToLoad)
	{
		// Callbacks are replaced only when a new load starts; a call made while an ad is already
		// loaded keeps the stored ones.
		if (interstitialAd == null || !interstitialAd.IsLoaded ()) {
			this.onFailedToLoad = onFailedToLoad;
			this.onSuccessLoaded = onSuccessLoaded;
			// An ad still loading is dropped with its handlers before the new one replaces it.
			if (interstitialAd != null)
				interstitialAd.Destroy ();
			InitInterstitialView ();

			// Create an empty ad request.
			AdRequest request = new AdRequest.Builder ().Build ();

			// Load the interstitial with the request.
			this.interstitialAd.LoadAd (request);
		}

		// Covers the already-loaded case, so the success callback runs at once instead of waiting
		// for a load event.
		if (interstitialAd.IsLoaded () && onSuccessLoaded != null) {
			onSuccessLoaded.Invoke (null);
		}
	}

	/// <summary>
	/// Clearing the success callback stops a pending load started by Show from displaying the ad
	/// when it finishes.
	/// </summary>
	public void Hide ()
	{
		onSuccessLoaded = null;
	}

	private void Show ()
	{
		if (interstitialAd.IsLoaded ()) {
			this.interstitialAd.Show ();
		} else {
			Debug.LogError ("Interstitial Ad Not Loaded");
		}
	}

	private void HandleAdFailedLoad (object sender, AdFailedToLoadEventArgs eventArgs)
	{
		Debug.LogError ("Failed to load Banner Ad\n" + eventArgs.Message);

		if (onFailedToLoad != null) {
			onFailedToLoad.Invoke (eventArgs);
		}
	}

	private void HandleAdLoaded (object sender, EventArgs eventArgs)
	{
		Debug.Log ("Interstitial Loaded");
		if (onSuccessLoaded != null) {
			onSuccessLoaded.Invoke (eventArgs);
		}
	}


	private void HandleAdOpened (object sender, EventArgs eventArgs)
	{
		// The dispatcher runs the sound calls on Unity's main thread instead of the thread that
		// raised the ad event.
		UnityToolbag.Dispatcher.InvokeAsync (() => {
			MasterSoundController.instance.PauseAllSounds ();
		});
	}

	private void HandleAdClosed (object sender, EventArgs eventArgs)
	{
		UnityToolbag.Dispatcher.InvokeAsync (() => {
			MasterSoundController.instance.ContinuePlayAllSounds ();
			// The closed ad is destroyed and nulled first, so the LoadAd below always builds and
			// requests a fresh one.
			interstitialAd.Destroy ();
			interstitialAd = null;
			// This preload replaces the stored load callbacks with logging ones, while
			// onAdFinished from the last Show is still the one called below.
			LoadAd (delegate(EventArgs e) {
				Debug.Log ("PreLoaded Banner Ad : SolmebexInterstitialAd");
			}, delegate(AdFailedToLoadEventArgs fe) {
				Debug.LogError ("Unable to preload Banner Ad : SolmebexInterstitialAd : " + fe.Message);
			});
			if (onAdFinished != null) {
				onAdFinished.Invoke (true);
			}
		});
	}

	void OnDestroy ()
	{
		if (interstitialAd != null)
			interstitialAd.Destroy ();
	}
}
