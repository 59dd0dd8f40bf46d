/*
 * Sends changes to the club's default team to the server and turns each reply into a callback.
 * Each public method builds a parameter dictionary, calls HTTPCall with a path under
 * pteams/default, and parses the reply with JsonUtility inside the response lambda. Team replies
 * go through ParseTeam. Club replies go through HandleClubResponse, which also logs a Firebase
 * analytics event. ValidateTeam parses on its own and hands the raw body back on failure.
 * SellPlayerWithPrompt chains a confirmation dialog, the loading overlay and SellPlayer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenneVo.Tools;

/// <summary>
/// Changes to the club's default team. Callbacks run only on success and the callers update the
/// user with the result; failures are shown here, except where an onFail is given.
/// </summary>
public class TeamViewHTTPCalls
{
    /// <summary>
    /// There is no failure callback: on failure ParseTeam has already shown the error, and
    /// onSuccess is simply not called.
    /// </summary>
    public static void MakeCaptain(string rlPlayerId, Action<PTeam> onSuccess)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("rlPlayerId", rlPlayerId);

        HTTPCall.APIPut("pteams/default/captain", parameters, (bool success, Dictionary<string, string> headers, string body) =>
        {
            PTeam team = ParseTeam(success, body, "fail_make_captain");
            if (team != null)
                onSuccess(team);
        });
    }

    /// <summary>
    /// onFail may be null; when given, it runs after ParseTeam has shown the error.
    /// </summary>
    public static void ChangeFormation(string pFormationId, Action<PTeam> onSuccess, Action onFail)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("pFormationId", pFormationId);

        HTTPCall.APIPut("pteams/default/formation", parameters, (bool success, Dictionary<string, string> headers, string body) =>
        {
            PTeam team = ParseTeam(success, body, "fail_change_formation");
            if (team != null)
                onSuccess(team);
            else if (onFail != null)
                onFail();
        });
    }

    /// <summary>
    /// The caller reads the error body itself (400004020: no captain chosen) and shows it.
    /// </summary>
    public static void ValidateTeam(Action<PTeam> onSuccess, Action<string> onFailBody)
    {
        HTTPCall.APIPost("pteams/default/validations", new Dictionary<string, object>(), (bool success, Dictionary<string, string> headers, string body) =>
        {
            if (success)
            {
                PTeam team = null;
                // A parse failure here is only logged, not shown, so the reply falls through to
                // onFailBody just as an HTTP failure does.
                try
                {
                    team = JsonUtility.FromJson<PTeam>(body);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }

                if (team != null)
                {
                    onSuccess(team);
                    return;
                }
            }

            // Reached on an HTTP failure or when no team could be parsed; with a null onFailBody
            // the failure passes without any message.
            if (onFailBody != null)
                onFailBody(body);
        });
    }

    /// <summary>
    /// isSetupFinished changes nothing in the request; it only goes into the analytics data that
    /// HandleClubResponse logs.
    /// </summary>
    public static void PurchasePlayer(string rlPlayerId, int positionId, Action<PClub> onSuccess, bool isSetupFinished)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("rlPlayerId", rlPlayerId);
        parameters.Add("positionId", positionId);

        HTTPCall.APIPost("pteams/default/rlplayers", parameters, (bool success, Dictionary<string, string> headers, string body) =>
        {
            HandleClubResponse("buyPlayer", "fail_purchase_player", success, body, onSuccess, isSetupFinished);
        });
    }

    public static void SellPlayer(string rlPlayerId, Action<PClub> onSuccess, bool isSetupFinished)
    {
        // The player id travels in the path, so the body is an empty dictionary.
        HTTPCall.APIDelete("pteams/default/rlplayers/" + rlPlayerId, new Dictionary<string, object>(), (bool success, Dictionary<string, string> headers, string body) =>
        {
            HandleClubResponse("sellPlayer", "fail_sell_player", success, body, onSuccess, isSetupFinished);
        });
    }

    /// <summary>
    /// Asks first, naming the player and the selling price; only a yes sells. Defaults to a
    /// finished setup, where selling is offered from the team views.
    /// </summary>
    public static void SellPlayerWithPrompt(RlPlayer rlPlayer, Action<PClub> onSuccess, bool isSetupFinished = true)
    {
        // Before the setup is finished the selling cost is the full price.
        int price = GameManager.perksManager.GetPlayerSellingCost(rlPlayer.price);

        GameManager.ShowMessage(LanguageManager.Get("sell_player"), LanguageManager.Format("notif_sell_player", SolmebexUtilities.GetPlayerName(rlPlayer, true), price.MoneyToString()),
            LanguageManager.Get("yes"), LanguageManager.Get("no"), string.Empty, (obj) =>
            {
                // The loading overlay opens before the request and is closed in the success
                // callback, before onSuccess runs.
                GameManager.ShowLoading();
                SellPlayer(rlPlayer.id, (PClub club) =>
                {
                    GameManager.CloseLoading();
                    onSuccess(club);
                }, isSetupFinished);
            });
    }

    /// <summary>
    /// Logs eventName, or eventName + "Error" with the error code, and passes on a valid club.
    /// </summary>
    private static void HandleClubResponse(string eventName, string failKey, bool success, string body, Action<PClub> onSuccess, bool isSetupFinished)
    {
        // One dictionary serves both events: a success logs only isSetupFinished, while an error
        // adds errorCode as well.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("isSetupFinished", isSetupFinished.ToString());

        if (success)
        {
            PClub club = null;
            try
            {
                club = JsonUtility.FromJson<PClub>(body);
            }
            catch (Exception e)
            {
                GameManager.ShowErrorException(LanguageManager.Get(failKey), e, body);
            }

            // A club that parses but fails IsValid counts as an error, like a parse failure or an
            // HTTP failure.
            if (club != null && club.IsValid)
            {
                FirebaseAnalyticsController.FirebaseLogEvent(eventName, data);
                onSuccess(club);
                return;
            }
            // This is skipped when the club is null, so a parse exception already shown above is
            // not followed by a second message.
            if (club != null)
                GameManager.ShowErrorException(LanguageManager.Get(failKey), null, body, "defaultErrorMessage", null, null, "NoIdentity");
        }
        else
        {
            GameManager.ShowError(LanguageManager.Get(failKey), body);
        }

        // The code is read best effort and stays empty if the read throws. For example, a failed
        // sale logs sellPlayerError with isSetupFinished "True" and the code from the body.
        string errorCode = string.Empty;
        try
        {
            errorCode = JsonUtility.FromJson<ErrorResponse>(body).errorCode.ToString();
        }
        catch (Exception)
        {
        }
        data.Add("errorCode", errorCode);
        FirebaseAnalyticsController.FirebaseLogEvent(eventName + "Error", data);
    }

    /// <summary>
    /// The team, or null after showing why there is none.
    /// </summary>
    private static PTeam ParseTeam(bool success, string body, string failKey)
    {
        // On an HTTP failure the body is shown under the failKey text; a body that fails to parse
        // shows the exception instead.
        if (!success)
        {
            GameManager.ShowError(LanguageManager.Get(failKey), body);
            return null;
        }

        try
        {
            return JsonUtility.FromJson<PTeam>(body);
        }
        catch (Exception e)
        {
            GameManager.ShowErrorException(LanguageManager.Get(failKey), e, body);
            return null;
        }
    }
}
