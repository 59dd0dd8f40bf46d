/*
 * Sends Facebook app invites and reports the reward progress they earn. StartInvite makes sure the
 * player is linked through FacebookConnect.CheckConnected, opens the SDK request dialog for
 * non-users and reads recipient ids from the raw result in either of two JSON shapes. SendRequests
 * posts the encrypted invite list with the player's facebookId and hands back the updated club,
 * whose incentivizedInvites are compared with values captured before the dialog to build the
 * success message. Early exits in StartInvite close the loading screen shown at its start.
 */
using System;

using UnityEngine;

using Facebook.Unity;

using RenneVo.Tools;

public class FacebookInvites : MonoBehaviour
{
    #region Singleton

    private static FacebookInvites _instance;

    /// <summary>
    /// Created lazily as a new GameObject carrying this component; Unity's null check also reports
    /// a destroyed object as null, so a fresh one is made on the next access.
    /// </summary>
    public static FacebookInvites instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("FacebookInvites").AddComponent<FacebookInvites>();
            return _instance;
        }
    }

    #endregion

    /// <summary>
    /// incentivizedInvites is the reward state before inviting; its limit flag and free challenge
    /// count are captured so the gain can be worked out from the club the server returns.
    /// </summary>
    public void StartInvite(PIncentivize incentivizedInvites)
    {
        GameManager.ShowLoadingWithoutSafety();
        FacebookConnect.CheckConnected(() =>
        {
            string inviteString = LanguageManager.Get("invite_fb");
            // The app_non_users filter limits the dialog to friends who do not use the app yet.
            var customFilters = new [] { "app_non_users" };
            FB.AppRequest(inviteString, null, customFilters, null, null, string.Empty, string.Empty, result => {

                if (result != null)
                {
                    Debug.Log("FB Invite raw result:\n" + result.RawResult);
                    var allRewardsGained = incentivizedInvites.freeChallengesLimitReached;
                    var challengesGained = incentivizedInvites.freeChallengesThisRound;
                    try
                    {
                        // Check Invite format in response
                        var commaDelimited = JsonUtility.FromJson<FBAppRequestResult_CommaDelimited>(result.RawResult);
                        // Both shapes are parsed from the same text; the comma-delimited form wins
                        // when it yields ids and the string array form is the fallback. If neither
                        // yields any, nothing is sent and loading is closed.
                        var stringArray = JsonUtility.FromJson<FBAppRequestResult_StringArray>(result.RawResult);
                        FBAppRequestResult response = null;

                        if (commaDelimited?.toAsArray() != null && commaDelimited.toAsArray().Length > 0)
                        {
                            response = commaDelimited;
                        }
                        else if (stringArray?.toAsArray() != null && stringArray.toAsArray().Length > 0)
                        {
                            response = stringArray;
                        }

                        //Send invites
                        if (response?.toAsArray() != null && response.toAsArray().Length > 0)
                        {
                            SendRequests(
                                GameManager.instance.user.club.facebookId,
                                response.GetFacebookInvitesClass(),
                                (club) =>
                                {
                                    
                                    string message = string.Empty;
                                    if (!allRewardsGained)
                                    {
                                        // Gain is the new free challenge count minus the captured
                                        // one, e.g. 3 after and 2 before gives 1 and the singular
                                        // text; it is skipped when the limit was already reached
                                        // before inviting, and a gain of zero or less adds
                                        // nothing.
                                        int gainedChallenges = club.incentivizedInvites.freeChallengesThisRound - challengesGained;
                                        if (gainedChallenges > 0)
                                        {
                                            if (gainedChallenges == 1)
                                            {
                                                message += "\n" + LanguageManager.Format("invite_gain_chall_singular", gainedChallenges);
                                            }
                                            else
                                            {
                                                message += "\n" + LanguageManager.Format("invite_gain_chall_plural", gainedChallenges);
                                            }
                                        }
                                    }

                                    // The message then ends with either the limit text or the
                                    // invites still needed for the next free challenge, using
                                    // singular wording only for exactly 1.
                                    if (club.incentivizedInvites.freeChallengesLimitReached)
                                    {
                                        message += "\n" + LanguageManager.Get("invite_more");
                                    }
                                    else
                                    {
                                        int remainingInvites = club.incentivizedInvites.invitesToNextFreeChallenge;
                                        if(remainingInvites == 1)
                                        {
                                            message += "\n" + LanguageManager.Format("invite_more_singular", remainingInvites);
                                        }
                                        else
                                        {
                                            message += "\n" + LanguageManager.Format("invite_more_plural", remainingInvites);
                                        }
                                       
                                    }

                                    GameManager.ShowMessage(LanguageManager.Get("fb_invites_sent"),
                                                            message,
                                                            LanguageManager.Get("continue"));
                                    // Storing the returned club makes its reward state the
                                    // baseline for the next invite.
                                    GameManager.instance.user.UpdateUserClub(club);
                                });
                        }
                        else
                        {
                            GameManager.CloseLoading();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse failures log both the exception and the raw result so the
                        // unexpected response shape can be inspected.
                        Debug.LogError("Error with FB Invites:\n" + ex);
                        Debug.LogError("Error with FB Invites:\n" + result.RawResult);
                        GameManager.CloseLoading();
                    }

                }
                else
                {
                    Debug.LogError("Error with FB Invites: Null Result");
                    GameManager.CloseLoading();
                }
            });
        }, 
        (fail) => 
        {
            GameManager.CloseLoading();
        });
    }

    //Finish off Invites
    void SendRequests(string socialId, FBInvitesAll invitesAll, Action<PClub> onSuccess)
    {
        // Serialises the invite set to JSON, AES-encrypts it and sends it with the sender's social
        // id. onSuccess gets the club only when it parses and IsValid is true; otherwise the body
        // is logged and loading closed, and an unsuccessful call shows the localised error with
        // the body.
        GameManager.ShowLoading();
        var invAll = JsonUtility.ToJson(invitesAll);
        Debug.Log("Invites unencrypted: " + invAll);
        HTTPCall.APIPut("social/invites", 
                        "{ \"sourceSocialId\":\"" + socialId + "\", \"invites\":\"" + AESEncryption.EncryptText(invAll) + "\" }",
                        (success, headers, body) =>
        {
            if(success)
            {
                try
                {
                    var club = JsonUtility.FromJson<PClub>(body);
                    if (club.IsValid)
                    {
                        onSuccess(club);
                    }
                    else
                    {
                        Debug.LogError("Invalid Club Returned:\n" + body);
                        GameManager.CloseLoading();
                    }
                }
                catch(Exception e)
                {
                    Debug.LogError(e);
                    Debug.LogError("Unable to parse returned body:\n" + body);
                    GameManager.CloseLoading();
                }
            }
            else
            {
                GameManager.ShowError(LanguageManager.Get("failed_fb_invites"), body);
            }
        });
    }
}
