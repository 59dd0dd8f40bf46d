/*
 * Keeps a single persistent ad manager whose game object carries the video, interstitial and
 * banner components, which are exposed through properties. The lazy getter builds that object when
 * none exists, and Awake keeps the first instance and destroys later duplicates. On start it waits
 * for a ready user and, if ads are shown, preloads an interstitial.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof (SolmebexVideoAd), typeof (SolmebexInterstitialAd), typeof (SolmebexBannerAd))]
public class SolmebexAdManager : MonoBehaviour
{
	private static SolmebexAdManager _instance;

	public static SolmebexAdManager instance
	{
		get
		{
			if (_instance == null) {
				// The components are added on creation, matching RequireComponent, so the
				// GetComponent properties always find them on this object.
				_instance = new GameObject ("AdManager", new System.Type [] { typeof (SolmebexVideoAd), typeof (SolmebexInterstitialAd), typeof (SolmebexBannerAd)}).AddComponent<SolmebexAdManager>();
				DontDestroyOnLoad (_instance.gameObject);
			}

			return _instance;
		}
	}

	void Awake ()
	{
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (_instance != this)
			Destroy (gameObject);
	}

	IEnumerator Start ()
	{
		// Polls once per frame until the user exists and is ready, since ShowAds depends on the
		// user's club.
		while (GameManager.instance.user == null || !GameManager.instance.user.ready)
			yield return null;
		
		if (ShowAds ()){
			interstitialAd.LoadAd (delegate(System.EventArgs eventArgs) {
				Debug.Log ("PreLoaded Banner Ad : AdManager");
			}, delegate (GoogleMobileAds.Api.AdFailedToLoadEventArgs failedEventArgs) {
			});
		}
	}

	public SolmebexVideoAd rewardVideoAd {
		get {
			return GetComponent<SolmebexVideoAd>();
		}
	}

	public SolmebexBannerAd bannerAd {
		get {
			return GetComponent<SolmebexBannerAd>();
		}
	}

	public SolmebexInterstitialAd interstitialAd{
		get {
			return GetComponent<SolmebexInterstitialAd>();
		}
	}

	public static bool ShowAds ()
	{
		if (!GameManager.exists) {
			Debug.Log ("Called Show Ads without GameManager");
			return false;
		} else {
			User user = GameManager.instance.user;
			// Ads are shown unless a ready user has a club with removeAds set; a missing or
			// not-ready user, or no club, means ads are shown.
			return (user == null) || !user.ready || (user.club == null) || (!user.club.removeAds);
		}
	}
}
