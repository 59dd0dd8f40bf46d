/*
 * Places a Google Mobile Ads banner over the area of a SolmebexBannerRect found in the scene, with
 * size and position in dp taken from that rect. Show creates and loads the banner, or shows an
 * existing one again; Hide destroys it. While notification, loading, help or tutorial panels are
 * open the banner is hidden, and it comes back afterwards if it was showing. A size change of the
 * rect destroys and rebuilds the banner.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class SolmebexBannerAd : MonoBehaviour {

	private const string bannerAUID = "YOUR_ADMOB_BANNER_UNIT_ID";
	private BannerView bannerView;

	/// <summary>
	/// showingAd means the banner should be visible; wasShowingAd keeps that value from when a
	/// panel opened, so closing the panel can restore it.
	/// </summary>
	private bool showingAd = false;
	private bool wasShowingAd = false;
	private Action<AdFailedToLoadEventArgs> onFailedToLoad;

	void Start ()
	{
		NotificationPanel.onShowPanel += ShowingNotificationPanel;
		LoadingPanel.onShowLoading += ShowingNotificationPanel;
		HelpManager.onShowHelp += ShowingNotificationPanel;
		TutorialManager.onShowTutorial += ShowingNotificationPanel;
		NotificationPanel.onHidePanel += HidingNotificationPanel;
		LoadingPanel.onHideLoading += HidingNotificationPanel;
		HelpManager.onHideHelp += HidingNotificationPanel;
		TutorialManager.onHideTutorial += HidingNotificationPanel;
	}

	/// <summary>
	/// Rebuilding is needed because the banner's size and position are fixed when it is built from
	/// the rect.
	/// </summary>
	void DimensionsChanged ()
	{
		if (bannerView != null && showingAd) {
			bannerView.Destroy ();
			bannerView = null;
			Show (delegate(AdFailedToLoadEventArgs onFail) {
				Debug.LogError ("Failed Banner Show On Dimension Changed:\n" + onFail.Message);
			});
		}
	}

	void ShowingNotificationPanel ()
	{
		wasShowingAd = showingAd;
		if (showingAd && bannerView != null)
			bannerView.Hide ();
	}

	void HidingNotificationPanel ()
	{
		// Restores only while a banner rect still exists, so a scene without the slot does not get
		// the banner back.
		if (wasShowingAd && bannerView != null && FindObjectOfType<SolmebexBannerRect> ())
			bannerView.Show ();
	}

	public void Show (Action<AdFailedToLoadEventArgs> onFailedToLoad)
	{
		if (bannerView == null) {
			SolmebexBannerRect solmebexBannerRect = FindObjectOfType<SolmebexBannerRect> ();
			if (solmebexBannerRect) {
				solmebexBannerRect.onDimensionsChanged = DimensionsChanged;
				Rect rect = solmebexBannerRect.GetRect ();
				showingAd = true;
				// Example: a rect of 320.6 by 50 dp at (0, 10) gives an AdSize of 320 by 50 at (0,
				// 10), because the int casts truncate fractions.
				bannerView = new BannerView (bannerAUID, new AdSize ((int)rect.size.x, (int)rect.size.y), (int)rect.position.x, (int)rect.position.y);
			} else {
				Debug.LogWarning ("No Banner Rect Found to init banner in.");
				return;
			}

			// Kept in a field so the asynchronous failed-load handler can report the error to this
			// caller.
			this.onFailedToLoad = onFailedToLoad;
			bannerView.OnAdLoaded += HandleAdLoaded;
			bannerView.OnAdFailedToLoad += HandleAdFailedLoad;

            AdRequest request = new AdRequest.Builder ().Build ();

			if (bannerView != null) {
				bannerView.LoadAd (request);
			} 
			else if (onFailedToLoad != null) {
				AdFailedToLoadEventArgs adFailedToLoadEventArgs = new AdFailedToLoadEventArgs ();
				adFailedToLoadEventArgs.Message = "NoBannerRect";
				onFailedToLoad.Invoke (adFailedToLoadEventArgs);
			}
		} else if (FindObjectOfType<SolmebexBannerRect> ()) {
			showingAd = true;
			bannerView.Show ();
		}
	}

	public void Hide ()
	{
		if (bannerView != null)
			bannerView.Destroy ();
		bannerView = null;
		showingAd = false;
	}

	private void HandleAdFailedLoad (object sender, AdFailedToLoadEventArgs eventArgs)
	{
		Debug.LogError ("Failed to load Banner Ad\n" + eventArgs.Message);
		if (bannerView != null)
			bannerView.Destroy ();
		bannerView = null;

		if (onFailedToLoad != null)
			onFailedToLoad.Invoke (eventArgs);
	}

	private void HandleAdLoaded (object sender, EventArgs eventArgs)
	{
		Debug.Log ("Banner Loaded");
		if (!showingAd && bannerView != null)
			Hide ();
	}

	void OnDestroy ()
	{
		if (GameManager.exists) {
			NotificationPanel.onShowPanel -= ShowingNotificationPanel;
			NotificationPanel.onHidePanel -= HidingNotificationPanel;
			LoadingPanel.onShowLoading -= ShowingNotificationPanel;
			LoadingPanel.onHideLoading -= HidingNotificationPanel;
			HelpManager.onShowHelp -= ShowingNotificationPanel;
			HelpManager.onHideHelp -= HidingNotificationPanel;
			TutorialManager.onShowTutorial -= ShowingNotificationPanel;
			TutorialManager.onHideTutorial -= HidingNotificationPanel;

            if (bannerView != null)
				bannerView.Destroy ();
		}
	}

	/// <summary>
	/// Divides by the screen's density relative to 160 dpi; on a 320 dpi screen, 100 px becomes 50
	/// dp.
	/// </summary>
	public static float PXtoDP (float px)
	{
		float num = Screen.dpi / 160f;
		return px / num;
	}
}
