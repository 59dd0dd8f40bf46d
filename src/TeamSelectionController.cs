/*
 * Controls the team selection scene. Start waits for the logged-in user, hooks up the team view
 * and player panel events and draws the club's players; OnDestroy unhooks them. While the club's
 * setup is unfinished, a finish button replaces the transfer and substitution counters, and
 * FinishSetup asks the server to validate the team. One validation error switches into
 * captain-picking mode, where the next player click makes that player captain instead of opening
 * the player panel. Layout offsets follow the device orientation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(NavigationPage))]
public class TeamSelectionController : SceneController
{
    private PTeam currentTeam;

    public GameObject remainingTransfersGo;
    public GameObject remainingSubsGo;

    public TeamView teamView;
    public Button finishBtn;
    public RectTransform container;
    public RectTransform bottomUI;
    public RectTransform pageTitle;
    public RectTransform backImage;
    public PlayerInformation playerInfo;

    private bool isSettingUp = false;
    /// <summary>
    /// Set by the validation error in FinishSetup and cleared once MakeCaptain returns; while it is
    /// set, player clicks go straight to MakeCaptain.
    /// </summary>
    private bool makingCaptain = false;

    Navigation_TeamSelect navPage
    {
        get
        {
            return GetComponent<Navigation_TeamSelect>();
        }
    }

    public void Initialise(PClub club)
    {
        // Setup stays unfinished until the server validates the team in FinishSetup.
        isSettingUp = !club.isSetupFinished;
        finishBtn.gameObject.SetActive(isSettingUp);
        remainingTransfersGo.SetActive(!isSettingUp);
        remainingSubsGo.SetActive(!isSettingUp);

        navPage.Initialise(isSettingUp);
    }

    IEnumerator Start()
    {
        playerInfo.Show(false);
        SetOrientation(OrientationManager.IsLandscape());
        // Subscribed before the wait, so orientation changes are followed even before the user is
        // ready.
        OrientationManager.onOrientationChange += SetOrientation;

        //Wait till user is finished logging in
        while (!user.ready)
        {
            // Checks once per frame, so the team view and events are set up only after user.ready
            // is true.
            yield return new WaitForEndOfFrame();
        }

        User.UserRefreshed += UpdatePlayers;
        teamView.onPlayersSwapped += SwappedPlayers;
        teamView.onPlayerClick = OnPlayerClicked;
        playerInfo.onSellPlayer += SellPlayer;
        playerInfo.onMakeCaptain += MakeCaptain;

        teamView.Initialise(user.club, TeamModificationLevel.FullModification);

        UpdatePlayers(user.club);
    }

    private void SetOrientation(bool isLandscape)
    {
        if (isLandscape)
        {
            // In landscape the bottom bar's and title's left edges move right by 550 and 500
            // units, and the back image gets a 480 offset; portrait uses 150, 0 and no offset.
            bottomUI.offsetMin = new Vector2(550, bottomUI.offsetMin.y);
            pageTitle.offsetMin = new Vector2(500, pageTitle.offsetMin.y);
            RectTransformHelper.SetAnchor(backImage, RectTransformHelper.AnchorPresets.StretchAll, 0f, 0f, 480f, 0f, 0f, 0f);
        }
        else
        {
            bottomUI.offsetMin = new Vector2(150, bottomUI.offsetMin.y);
            pageTitle.offsetMin = new Vector2(0, pageTitle.offsetMin.y);
            RectTransformHelper.SetAnchor(backImage, RectTransformHelper.AnchorPresets.StretchAll, 0f, 0f, 0f, 0f, 0f, 0f);
        }
    }

    private void OnPlayerClicked(PPlayer pPlayer)
    {
        if (makingCaptain)
        {
            MakeCaptain(pPlayer);
        }
        else
        {
            playerInfo.SetPlayer(pPlayer, TeamModificationLevel.FullModification, user.club.isSetupFinished);
            playerInfo.Show(true);
        }
    }

    private void UpdatePlayers(PClub club)
    {
        // Repeats the setup-state check from Initialise on each refresh, so the finish button
        // hides as soon as a refreshed club has finished setup.
        if (club.isSetupFinished)
        {
            finishBtn.gameObject.SetActive(false);
            remainingTransfersGo.SetActive(true);
            remainingSubsGo.SetActive(true);
        }
        else
        {
            finishBtn.gameObject.SetActive(true);
            remainingTransfersGo.SetActive(false);
            remainingSubsGo.SetActive(false);
        }

        teamView.UpdatePlayers(club);
        // Also closes any loading indicator still open from earlier requests.
        GameManager.CloseLoading();
    }

    private void SwappedPlayers(PTeam team)
    {
        user.UpdateUserTeam(team);
    }

    private void MakeCaptain(PPlayer captain)
    {
        GameManager.ShowLoading();
        TeamViewHTTPCalls.MakeCaptain(captain.rlPlayer.id, (team) =>
        {
            // The player is looked up again in the returned team by rlPlayer id, skipping null
            // slots, so the panel shows the server's data.
            captain = Array.Find(team.pPlayers, (player) => { return player != null && player.rlPlayer.id == captain.rlPlayer.id; });
            user.SetDefaultTeam(team);

            //Refresh PlayerInfo if this was player clicked
            if (!makingCaptain)
            {
                playerInfo.SetPlayer(captain, TeamModificationLevel.FullModification, user.club.isSetupFinished);
                playerInfo.Show(true);
            }

            makingCaptain = false;
            GameManager.CloseLoading();
        });
    }

    private void SellPlayer(PPlayer pPlayer)
    {
        // With no transfers left, the sale is not attempted and the scouting perk upgrade is
        // offered instead.
        if (user.club.remainingTransfers > 0)
        {
            TeamViewHTTPCalls.SellPlayerWithPrompt(pPlayer.rlPlayer, (updatedClub) =>
            {
                user.UpdateUserClub(updatedClub);
                NavigationManager.Back();
            }, true);
        }
        else
        {
            GameManager.ShowPerkUpgrade(Perks.scoutingTeam);
        }
    }

    public void FinishSetup()
    {
        GameManager.ShowLoading();
        TeamViewHTTPCalls.ValidateTeam((pTeam) =>
        {
            // The local club is marked finished directly, because the reply carries only the team.
            user.club.isSetupFinished = true;
            user.SetDefaultTeam(pTeam);
            NavigationManager.ToMap();

            string evt = "finishTeamSetup";
            var paras = new Dictionary<string, string>();
            paras.Add("coinsBalance", user.club.pCoinsBalance.ToString());
            paras.Add("dollarsBalance", user.club.pFinancialBalance.ToString());
            FirebaseAnalyticsController.FirebaseLogEvent(evt, paras);

            GameManager.ShowShare(LanguageManager.Get("congrats"), LanguageManager.Get("notif_finish_setup"),
                LanguageManager.Get("continue"), "share", null, () =>
                {
                    FacebookShare.instance.StartShare(FacebookShare.Reasons.NewTeam);
                }, null);
        }, (body) =>
        {
            try
            {
                ErrorResponse error = JsonUtility.FromJson<ErrorResponse>(body);
                // This one error code turns on captain-picking mode and prompts the user; any
                // other code is logged to analytics with the balances and shown with the raw body.
                if (error.errorCode == 400004020)
                {
                    makingCaptain = true;

                    GameManager.ShowMessage(LanguageManager.Get("select_a_captain"), LanguageManager.Get("notif_select_captain"),
                        LanguageManager.Get("select_captain"));
                }
                else
                {
                    string evtError = "TeamSelectError";
                    var paras = new Dictionary<string, string>();
                    paras.Add("coinsBalance", user.club.pCoinsBalance.ToString());
                    paras.Add("dollarsBalance", user.club.pFinancialBalance.ToString());
                    paras.Add("errorCode", error.errorCode.ToString());
                    FirebaseAnalyticsController.FirebaseLogEvent(evtError, paras);

                    GameManager.ShowError(LanguageManager.Get("fail_team_validation"), body);
                }
            }
            catch (Exception)
            {
                // A body that cannot be parsed into ErrorResponse, or any other exception in the
                // handler, still shows the raw body.
                GameManager.ShowError(LanguageManager.Get("fail_team_validation"), body);
            }
        });
    }

    void OnDestroy()
    {
        User.UserRefreshed -= UpdatePlayers;
        OrientationManager.onOrientationChange -= SetOrientation;

        // The handlers on the team view and player panel are removed only while the GameManager
        // still exists.
        if (GameManager.exists)
        {
            teamView.onPlayersSwapped -= SwappedPlayers;
            playerInfo.onSellPlayer -= SellPlayer;
            playerInfo.onMakeCaptain -= MakeCaptain;
        }
    }
}
