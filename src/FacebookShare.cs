/*
 * Shares links to Facebook for game events, with a settable result type for reporting outcomes.
 * Each Reasons value maps through four lookups to a localised title, a description format filled
 * with the caller's arguments, a content link and an image link; perk shares append the perk id to
 * the content link and use the perk's own image. Every public entry point funnels into the private
 * StartShare, which shows a loading screen, calls FB.ShareLink and closes the loading screen
 * before invoking the optional callback.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Serialization;

using Facebook.Unity;

using RenneVo.Tools;

/// <summary>
/// Lets code build an IShareResult, such as one carrying only an error, without going through the
/// SDK; the string constructor sets only Error.
/// </summary>
public class FBShareResult : IShareResult
{
    public FBShareResult()
    {
    }

    public FBShareResult(string error)
    {
        Error = error;
    }
    public string PostId { get; set; }

    public string Error { get; set; }

    public System.Collections.Generic.IDictionary<string, object> ResultDictionary { get; set; }

    public string RawResult { get; set; }

    public bool Cancelled { get; set; }
}

public class FacebookShare : MonoBehaviour
{
    private static FacebookShare _instance;

    /// <summary>
    /// Created lazily as a new GameObject carrying this component; Unity's null check also reports
    /// a destroyed object as null, so a fresh one is made on the next access.
    /// </summary>
    public static FacebookShare instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("FacebookSharing").AddComponent<FacebookShare>();
            return _instance;
        }
    }

    public void StartShare(Reasons reason, Action<IShareResult> shareFinished, params object[] args)
    {
        // args fill the placeholders of the localised description, e.g. a format with {0} and the
        // argument 3 gives the text with 3; too few arguments for the format makes string.Format
        // throw.
        StartShare(GetTitle(reason), string.Format(GetDefaultDescription(reason), args), GetContentURL(reason), GetImageURL(reason), shareFinished);
    }

    public void StartShare(Reasons reason, params object[] args)
    {
        StartShare(GetTitle(reason), string.Format(GetDefaultDescription(reason), args), GetContentURL(reason), GetImageURL(reason), null);
    }

    public void StartPerkShare(PPerk perk, Action<IShareResult> shareFinished, params object[] args)
    {
        StartShare(
               GetTitle(Reasons.PerkUpgrade),
               string.Format(GetDefaultDescription(Reasons.PerkUpgrade), args),
               GetContentURL(Reasons.PerkUpgrade) + perk.id,
               perk.pic.sharingURL,
               shareFinished
        );
    }

    private void StartShare(string title, string description, string contentURL, string imageURL, Action<IShareResult> shareFinished)
    {
        // Both links are parsed into System.Uri here and again below, so an empty link from a
        // lookup's default case throws before the loading screen appears.
        Debug.LogFormat("Facebook Share -> contentURL: {0}\ncontentTitle: {1}\ncontentDesc: {2}\nphotoURL: {3}", new System.Uri(contentURL), title, description, new System.Uri(imageURL));
        GameManager.ShowLoadingWithoutSafety();
        Debug.Log("Starting to share");
        
        FB.ShareLink(new System.Uri(contentURL),
                      title,
                      description,
                      new System.Uri(imageURL),
                      callback =>
                      {
                          if (!string.IsNullOrEmpty(callback.Error))
                          {
                              Debug.LogError("FB Sharing Error:\n" + callback.Error);
                          }
                          else if (callback.Cancelled)
                          {
                              Debug.Log("FB Sharing cancelled");
                          }
                          else
                          {
                              Debug.Log("Facebook post shared\n" + callback.RawResult);
                          }
                          // Loading closes for error, cancel and success alike, and the callback
                          // receives the SDK result in each case.
                          GameManager.CloseLoading();
                          shareFinished?.Invoke(callback);
                      });
    }

    private string GetTitle(Reasons reason)
    {
        switch (reason)
        {
            case Reasons.PlayerPurchase:
                return LanguageManager.Get("fb_share_title_player_purchase");
            case Reasons.ChallengeWin:
                return LanguageManager.Get("fb_share_title_win");
            case Reasons.ChallengeDraw:
                return LanguageManager.Get("fb_share_title_draw");
            case Reasons.PerkUpgrade:
                return LanguageManager.Get("fb_share_title_upgrade");
            case Reasons.Leaderboard:
                return LanguageManager.Get("fb_share_title_leaderboard");
            case Reasons.NewTeam:
                return LanguageManager.Get("fb_share_title_new_team");
            default:
                // Reasons without a case get this fixed title, while the other three lookups
                // return empty strings for them.
                return "SOLMEBEX";
        }
    }

    private string GetDefaultDescription(Reasons reason)
    {
        switch (reason)
        {
            case Reasons.PlayerPurchase:
                return LanguageManager.Get("fb_share_player_purchase");
            case Reasons.ChallengeWin:
                return LanguageManager.Get("fb_share_chall_win");
            case Reasons.ChallengeDraw:
                return LanguageManager.Get("fb_share_chall_draw");
            case Reasons.PerkUpgrade:
                return LanguageManager.Get("fb_share_perk_upgrade");
            case Reasons.Leaderboard:
                return LanguageManager.Get("fb_share_leaderboard");
            case Reasons.NewTeam:
                return LanguageManager.Get("fb_share_new_team");
            default:
                return string.Empty;
        }
    }

    private string GetImageURL(Reasons reason)
    {
        switch (reason)
        {
            case Reasons.PlayerPurchase:
                return "https://assets.gamesite.example/sharing/other/256x256/playerpurchase.png";
            case Reasons.ChallengeWin:
                return "https://assets.gamesite.example/sharing/other/256x256/challengewin.png";
            case Reasons.ChallengeDraw:
                return "https://assets.gamesite.example/sharing/other/256x256/challengedraw.png";
            case Reasons.PerkUpgrade:
                // The PerkUpgrade image path is a folder; StartPerkShare uses the perk's own
                // sharingURL instead, so only the plain StartShare overloads use this value.
                return "https://assets.gamesite.example/sharing/perks/256x256/";
            case Reasons.Leaderboard:
                return "https://assets.gamesite.example/sharing/other/256x256/leaderboard.png";
            case Reasons.NewTeam:
                return "https://assets.gamesite.example/sharing/other/256x256/newteam.png";
            default:
                return string.Empty;
        }
    }

    private string GetContentURL(Reasons reason)
    {
        switch (reason)
        {
            case Reasons.PlayerPurchase:
                return "http://sharing.gamesite.example/other/html/playerpurchase";
            case Reasons.ChallengeWin:
                return "http://sharing.gamesite.example/other/html/challengewin";
            case Reasons.ChallengeDraw:
                return "http://sharing.gamesite.example/other/html/challengedraw";
            case Reasons.PerkUpgrade:
                // Ends with a slash because StartPerkShare appends perk.id directly to it.
                return "http://sharing.gamesite.example/perks/html/";
            case Reasons.Leaderboard:
                return "http://sharing.gamesite.example/other/html/leaderboard";
            case Reasons.NewTeam:
                return "http://sharing.gamesite.example/other/html/newteam";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Each value needs a case in all four lookups; one without cases gets the fallback title and
    /// empty links, which then fail when turned into a Uri.
    /// </summary>
    public enum Reasons
    {
        ChallengeWin,
        ChallengeDraw,
        PerkUpgrade,
        Leaderboard,
        PlayerPurchase,
        NewTeam
    }
}
