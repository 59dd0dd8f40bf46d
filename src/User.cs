/*
 * Holds the signed-in player's club and keeps it in step with the server and a local file.
 * RefreshData fetches the club from the API, parses and validates it, then saves it and raises the
 * static UserRefreshed event. A refreshing flag rejects overlapping refreshes. The mutation
 * methods change the held club and then go through CallUserRefreshed, which saves the club, may
 * close loading, and raises the event.
 */
using System.Collections.Generic;
using UnityEngine;
using RenneVo.Tools;

public delegate void UserRefreshedHandler(PClub club);
public class User
{
    /// <summary>
    /// Shared by all User instances. Each constructor adds a logging handler, so the event is never
    /// null once a User exists; CallUserRefreshed relies on that when it invokes the event
    /// directly.
    /// </summary>
    public static event UserRefreshedHandler UserRefreshed;

    public PClub club { get; private set; }
    /// <summary>
    /// Set only by a successful server refresh; loading from the local file does not set it.
    /// </summary>
    public bool ready;
    private bool refreshing;

    public bool acceptedTerms
    {
        get { return club != null && club.acceptedTerms; }
        set { if (club != null) club.acceptedTerms = value; }
    }
    public bool IsValid { get { return club != null && club.IsValid; } }
    /// <summary>
    /// Needs a stored Facebook id and a live, logged-in SDK session.
    /// </summary>
    public bool IsUsingFacebook { get { return club != null && !string.IsNullOrEmpty(club.facebookId) && Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn; } }

    public User()
    {
        UserRefreshed += (club) => { Debug.Log("User Refreshed"); };
    }

    /// <summary>
    /// Returns the request coroutine, or null while another refresh is running. In that case
    /// neither callback nor onFail is called.
    /// </summary>
    public Coroutine RefreshData(System.Action<bool> callback, bool showError = true, bool closeLoading = true, System.Action<string> onFail = null)
    {
        if (refreshing)
        {
            Debug.LogError("Attempting to refresh user, already refreshing");
            return null;
        }

        refreshing = true;

        // On success this is closed through CallUserRefreshed when closeLoading is true.
        GameManager.ShowLoading();

        Debug.Log("Refresh Data");

        return
        HTTPCall.APIGet("pclubs/default", "expand=profile,pPerks,pTeams", (bool success, Dictionary<string, string> headers, string body) =>
        {
            if (success)
            {                
                try
                {
                    Debug.Log("Refreshed User:\n" + body);
                    // club is replaced before the validity check, so a body without identity still
                    // replaces the held club, although it is not saved or announced.
                    club = JsonUtility.FromJson<PClub>(body);
                    
                    if (!club.IsValid)
                    {
                        Debug.LogError("Club Identity is Null\n" + body);
                        success = false;
                        if (showError)
                        {
                            GameManager.ShowErrorException(LanguageManager.Get("failed_user_refresh"), null, body, "defaultErrorMessage", null, null, "NoIdentity");
                        }

                        if(onFail != null)
                        {
                            onFail(body);
                        }
                    }
                }
                catch(System.ArgumentException exception)
                {
                    // JsonUtility throws ArgumentException on malformed JSON before the
                    // assignment, so club keeps its previous value.
                    Debug.LogError("Unable to parse user\n" + body);
                    success = false;
                    if (showError)
                    {
                        GameManager.ShowErrorException(LanguageManager.Get("failed_user_refresh"), exception, body, "defaultErrorMessage", null, null, string.Empty);
                    }

                    if (onFail != null)
                    {
                        onFail(body);
                    }
                }

                // A body that does not parse or has no identity is a failure: nothing is saved or
                // raised, and the callback gets false.
                if (success)
                {
                    ready = true;

                    CallUserRefreshed(true, closeLoading);
                }
            }
            else
            {
                if (showError)
                {
                    GameManager.ShowError(LanguageManager.Get("failed_user_refresh"), body, null, null, string.Empty);
                    }

                if (onFail != null)
                {
                    onFail(body);
                }
            }

            if (callback != null)
            {
                callback(success);
            }

            // Cleared only after the callback, so a refresh started from inside the callback is
            // rejected as already running.
            refreshing = false;

        });

    }

    public PTeam GetDefaultTeam()
    {
        if (club == null)
            return null;

        return club.GetDefaultTeam();
    }

    public void UpdateUserClub(PClub latestClub)
    {
        if(latestClub == null)
        {
            Debug.LogError("Updating club to a null value");
            return;
        }

        // Copies into the existing club, so a club must already be loaded.
        club.CopyOver(latestClub);

        CallUserRefreshed();
    }

    public void UpdateUserTeam(PTeam latestTeam)
    {
        if (latestTeam == null)
        {
            Debug.LogError("Updating club team to a null value");
            return;
        }

        club.SetDefaultTeam(latestTeam);

        CallUserRefreshed();
    }

    public void MakeCaptain(PPlayer captain)
    {
        PTeam team = GetDefaultTeam();

        foreach(PPlayer player in team.pPlayers)
        {
            // Exactly the players whose rlPlayer id matches become captain, and all others are
            // cleared. Captain id 7 on a team of ids 3, 7 and 9 marks only id 7.
            player.isCaptain = player.rlPlayer.id == captain.rlPlayer.id;
        }

        CallUserRefreshed();
    }

    public void SetDefaultTeam(PTeam team)
    {
        if (team == null)
        {
            Debug.LogError("Updating club to a null value");
            return;
        }

        SetTeam(team);
        CallUserRefreshed();
    }

    /// <summary>
    /// Saves first, then may close loading, and always raises the event last, so handlers see the
    /// saved club.
    /// </summary>
    private void CallUserRefreshed(bool saveLocal = true, bool closeLoading = true)
    {
        if(saveLocal)
        {
            SaveClubLocal();
        }

        if (closeLoading)
        {
            Debug.Log("User Refreshed. Close Loading");
            GameManager.CloseLoading();
        }

        UserRefreshed(club);
    }

    public bool LoadLocalUser()
    {
        Serializer<PClub> serializer = new Serializer<PClub>("LOCAL_STORAGE_KEY_PLACEHOLDER");
        PClub club = serializer.LoadSerialized(Application.persistentDataPath + "/u.pmb", true);
        
        if (club != null)
        {
            this.club = club;
            // saveLocal is false because the club was just read from that file.
            CallUserRefreshed(false);
            return true;
        }

        return false;
    }

    private void SaveClubLocal()
    {
        if (club == null)
            return;

        Serializer<PClub> serializer = new Serializer<PClub>("LOCAL_STORAGE_KEY_PLACEHOLDER");
        serializer.SaveSerialized(Application.persistentDataPath + "/u.pmb", club, true);
    }

    private void SetTeam(PTeam team)
    {

        if (club == null)
        {
            Debug.LogError("Club is Null");
            return;
        }

        // A missing or empty team list becomes a one-team list; otherwise only the first slot is
        // replaced, so [A, B] becomes [team, B].
        if (club.pTeams == null || club.pTeams.Count == 0)
        {
            club.pTeams = new List<PTeam>();
            club.pTeams.Add(team);
        }
        else
        {
            club.pTeams[0] = team;
        }
    }
}
