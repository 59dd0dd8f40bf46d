/*
 * Runs the football info scene's two tabs: an optional interstitial ad plays first, then the news
 * feed opens. Fixtures load only when their tab is first chosen, and each tab switch logs a
 * readingNews or readingFixtures analytics event.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FootballInfoSceneController : SceneController
{
    [SerializeField]
    NewsfeedController newsfeed;
    [SerializeField]
    FixturesController fixtures;

    void OnDestroy()
    {
		SolmebexAdManager.instance.interstitialAd.Hide ();
    }

    public void Initialise()
    {
        /// Check if needs to show ads
        if (SolmebexAdManager.ShowAds())
        {
            // LocalInit is passed to both the success and the failure callback, so either outcome
            // of the ad continues into the scene.
            GameManager.ShowLoadingWithoutSafety();

            SolmebexAdManager.instance.interstitialAd.Show(successShow =>
            {
                LocalInit();
            },
            failReason =>
            {
                LocalInit();
            }, false);
        }
        else
        {
            LocalInit();
        }
    }

    void LocalInit()
    {
        GameManager.ShowLoading();

        newsfeed.Initialise();
        newsfeed.Show(true);
        fixtures.Show(false);
    }

    public void NewsFeedClicked()
    {
        newsfeed.Show(true);
        fixtures.Show(false);
        sendFirebaseEventNews();
    }

    public void FixturesClicked()
    {
        fixtures.Initialise();
        newsfeed.Show(false);
        fixtures.Show(true);
        sendFirebaseEventFixtures();
    }

    private void sendFirebaseEventFixtures()
    {
        // Empty attributes are enough here: FirebaseLogEvent adds identityId, the only key these
        // events read.
        var eventData = new System.Collections.Generic.Dictionary<string, string>();
        FirebaseAnalyticsController.FirebaseLogEvent("readingFixtures", eventData);
    }

    private void sendFirebaseEventNews()
    {
        var eventData = new System.Collections.Generic.Dictionary<string, string>();
        FirebaseAnalyticsController.FirebaseLogEvent("readingNews", eventData);
    }
}
