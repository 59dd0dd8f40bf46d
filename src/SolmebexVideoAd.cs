/*
 * Plays rewarded video ads from two ad units through the shared RewardBasedVideoAd instance, whose
 * events this component subscribes to in Awake and drops in OnDestroy. Show stores the caller's
 * three callbacks, then either plays an ad already loaded for that unit or requests one and plays
 * it when HandleAdLoaded runs. The reward from HandleAdRewarded is only passed on in
 * HandleAdClosed, which picks onRewarded or onClosedWithoutReward. Sound is paused while the ad is
 * open and resumed on close.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

/// <summary>
/// Rewarded video ads. One request runs at a time; its callbacks are replaced by the next Show.
/// </summary>
public class SolmebexVideoAd : MonoBehaviour {

	private const string winClaimAUID = "YOUR_ADMOB_REWARDED_WINCLAIM_UNIT_ID";
	private const string freeSpinsAUID = "YOUR_ADMOB_REWARDED_FREESPINS_UNIT_ID";

	/// <summary>
	/// The unit the loaded ad belongs to, or null when none is, so an ad is only played for the
	/// unit it was loaded for.
	/// </summary>
	private string loadedAUID;
	private string requestedAUID;
	/// <summary>
	/// True while a Show waits for its load; cleared when the ad plays or fails to load.
	/// </summary>
	private bool showWhenLoaded;
	private Reward reward;

	private Action<Reward> onRewarded;
	private Action onClosedWithoutReward;
	private Action<AdFailedToLoadEventArgs> onFailedToLoad;

	void Awake ()
	{
		RewardBasedVideoAd.Instance.OnAdLoaded += HandleAdLoaded;
		RewardBasedVideoAd.Instance.OnAdFailedToLoad += HandleAdFailedLoad;
		RewardBasedVideoAd.Instance.OnAdOpening += HandleAdOpened;
		RewardBasedVideoAd.Instance.OnAdRewarded += HandleAdRewarded;
		RewardBasedVideoAd.Instance.OnAdClosed += HandleAdClosed;
	}

	public void ShowWinClaim (Action<Reward> onRewarded, Action onClosedWithoutReward, Action<AdFailedToLoadEventArgs> onFailedToLoad)
	{
		Show (winClaimAUID, onRewarded, onClosedWithoutReward, onFailedToLoad);
	}

	public void ShowFreeSpins (Action<Reward> onRewarded, Action onClosedWithoutReward, Action<AdFailedToLoadEventArgs> onFailedToLoad)
	{
		Show (freeSpinsAUID, onRewarded, onClosedWithoutReward, onFailedToLoad);
	}

	/// <summary>
	/// Shows at once when this unit's ad is loaded, otherwise loads it and shows it on arrival.
	/// </summary>
	private void Show (string adUnitId, Action<Reward> onRewarded, Action onClosedWithoutReward, Action<AdFailedToLoadEventArgs> onFailedToLoad)
	{
		this.onRewarded = onRewarded;
		this.onClosedWithoutReward = onClosedWithoutReward;
		this.onFailedToLoad = onFailedToLoad;
		// Cleared so a reward from an earlier ad can't count for this one.
		reward = null;

		if (loadedAUID == adUnitId && RewardBasedVideoAd.Instance.IsLoaded ()) {
			showWhenLoaded = false;
			RewardBasedVideoAd.Instance.Show ();
		} else {
			showWhenLoaded = true;
			requestedAUID = adUnitId;
			// Until this load finishes, no unit counts as loaded.
			loadedAUID = null;
			AdRequest request = new AdRequest.Builder ().Build ();
			RewardBasedVideoAd.Instance.LoadAd (request, adUnitId);
		}
	}

	// Google Mobile Ads events can arrive off the main thread, so each handler dispatches its work.
	private void HandleAdLoaded (object sender, EventArgs eventArgs)
	{
		UnityToolbag.Dispatcher.InvokeAsync (() => {
			// The finished load is credited to the unit last requested.
			loadedAUID = requestedAUID;
			if (showWhenLoaded) {
				showWhenLoaded = false;
				RewardBasedVideoAd.Instance.Show ();
			}
		});
	}

	private void HandleAdFailedLoad (object sender, AdFailedToLoadEventArgs eventArgs)
	{
		UnityToolbag.Dispatcher.InvokeAsync (() => {
			Debug.LogError ("Failed to load Rewarded Video Ad\n" + eventArgs.Message);
			showWhenLoaded = false;
			if (onFailedToLoad != null) {
				onFailedToLoad.Invoke (eventArgs);
			}
		});
	}

	private void HandleAdOpened (object sender, EventArgs eventArgs)
	{
		UnityToolbag.Dispatcher.InvokeAsync (() => {
			MasterSoundController.instance.PauseAllSounds ();
		});
	}

	private void HandleAdRewarded (object sender, Reward reward)
	{
		UnityToolbag.Dispatcher.InvokeAsync (() => {
			Debug.Log ("Rewarded: " + reward.Amount + " " + reward.Type);
			// Kept until the ad closes; the caller hears of it only then, in HandleAdClosed.
			this.reward = reward;
		});
	}

	/// <summary>
	/// A shown ad is used up, so the next Show loads a new one.
	/// </summary>
	private void HandleAdClosed (object sender, EventArgs eventArgs)
	{
		UnityToolbag.Dispatcher.InvokeAsync (() => {
			MasterSoundController.instance.ContinuePlayAllSounds ();
			loadedAUID = null;
			if (reward != null) {
				if (onRewarded != null) {
					onRewarded.Invoke (reward);
				}
			} else if (onClosedWithoutReward != null) {
				onClosedWithoutReward.Invoke ();
			}
			// Reset so the next ad closed without a reward calls onClosedWithoutReward.
			reward = null;
		});
	}

	void OnDestroy ()
	{
		RewardBasedVideoAd.Instance.OnAdLoaded -= HandleAdLoaded;
		RewardBasedVideoAd.Instance.OnAdFailedToLoad -= HandleAdFailedLoad;
		RewardBasedVideoAd.Instance.OnAdOpening -= HandleAdOpened;
		RewardBasedVideoAd.Instance.OnAdRewarded -= HandleAdRewarded;
		RewardBasedVideoAd.Instance.OnAdClosed -= HandleAdClosed;
	}
}
