/*
 * Builds and runs the team screen: one PlayerPlaceholder per starting slot and per substitute slot
 * for the current orientation, filled from the club's default team, with starting slots arranged
 * into defence, midfield and forward rows by formation. Placeholders call back here while
 * dragging, and a drop goes through SwapPlayersCheck, which may ask for confirmation or a perk
 * upgrade before SwapPlayers sends the change to the server and hands the returned team to
 * onPlayersSwapped. The slot IDs set by SetFormation and Initialise are what UpdatePlayers matches
 * against each player's pPosition.
 */
using System;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class TeamView : MonoBehaviour
{
    protected PClub currentClub;
    protected TeamModificationLevel modLevel;
    [SerializeField]
    private TeamPositionMarker[] startingTeamPos;
    [SerializeField]
    private TeamPositionMarker[] subsPortraitPos;
    [SerializeField]
    private TeamPositionMarker[] subsLandscapePos;
    [SerializeField]
    private RectTransform startingTeam;
    [SerializeField]
    private GameObject subsPortrait;
    [SerializeField]
    private GameObject subsLandscape;
    [SerializeField]
    private FormationsUI formationUI;
    [SerializeField]
    protected Transform goalerTr;
    [SerializeField]
    protected Transform defenceTr;
    [SerializeField]
    protected Transform midfieldTr;
    [SerializeField]
    protected Transform forwardTr;
    [SerializeField]
    private GameObject playerMarkerPortrait;
    [SerializeField]
    private GameObject playerMarkerLandscape;
    [SerializeField]
    protected Text subsValue;
    [SerializeField]
    protected Text transfersValue;

    /// <summary>
    /// Starting markers first, then substitutes, in the order of startingTeamPos and
    /// currentSubsPos.
    /// </summary>
    private PlayerPlaceholder[] playerMarkers;
    /// <summary>
    /// Either the portrait or the landscape substitute array, chosen in Initialise.
    /// </summary>
    private TeamPositionMarker[] currentSubsPos;

    public Action<PPlayer> onPlayerClick;
    public Action<PTeam> onPlayersSwapped;

    [SerializeField]
    private float playerLandscapeWidth = 300f;
    [SerializeField]
    private float playerPortraitWidth = 200f;

    public virtual void Initialise(PClub currentClub, TeamModificationLevel modLevel)
    {
        this.currentClub = currentClub;
        this.modLevel = modLevel;
        bool isLandscape = OrientationManager.IsLandscape();
        currentSubsPos = isLandscape ? subsLandscapePos : subsPortraitPos;
        GameObject marker = isLandscape ? playerMarkerLandscape : playerMarkerPortrait;

        // Sized on the first call only; later calls reuse existing placeholders and just reparent
        // and rewire them.
        if (playerMarkers == null)
        {
            playerMarkers = new PlayerPlaceholder[startingTeamPos.Length + currentSubsPos.Length];
        }
        int i = 0;
        for (; i < startingTeamPos.Length; i++)
        {
            if(playerMarkers[i] == null)
            {
                playerMarkers[i] = Instantiate(marker, startingTeamPos[i].transform).GetComponent<PlayerPlaceholder>();
            }
            playerMarkers[i].SetPosition(startingTeamPos[i].transform);
            playerMarkers[i].position = startingTeamPos[i];
            startingTeamPos[i].currentPlayer = playerMarkers[i];
            startingTeamPos[i].currentPlayer.onClickEmpty = OnPlayerClick;
            startingTeamPos[i].currentPlayer.onClickPlayer = OnPlayerClick;
        }
        subsLandscape.SetActive(isLandscape);
        subsPortrait.SetActive(!isLandscape);
        for (int j = 0; j < currentSubsPos.Length; j++)
        {
            if (playerMarkers[i + j] == null)
            {
                playerMarkers[i + j] = Instantiate(marker, currentSubsPos[j].transform).GetComponent<PlayerPlaceholder>();
            }
            playerMarkers[i + j].SetPosition(currentSubsPos[j].transform);
            playerMarkers[i + j].position = currentSubsPos[j];
            // Substitute IDs follow the starting IDs: the first substitute slot is 12, the second
            // 13, and so on.
            currentSubsPos[j].positionID = j + 12;
            currentSubsPos[j].currentPlayer = playerMarkers[i + j];
            currentSubsPos[j].currentPlayer.onClickEmpty = OnPlayerClick;
            currentSubsPos[j].currentPlayer.onClickPlayer = OnPlayerClick;
        }
        if (isLandscape)
        {
            // In landscape the starting team's left edge moves to 500 units, keeping its vertical
            // offset.
            startingTeam.offsetMin = new Vector2(500f, startingTeam.offsetMin.y);
        }
        // Placeholders need modLevel before UpdatePlayers chooses their empty-slot labels.
        CanModifyPlayers(modLevel);
        UpdatePlayers(currentClub);
        formationUI.Initialise(currentClub, modLevel);
        formationUI.onFormationChanged = FormationChanged;
        SetFormation(currentClub.GetDefaultTeam().currentFormation);
    }

    protected virtual void Start()
    {
        // Every starting slot needs a LayoutElement to take this width.
        float width = OrientationManager.IsLandscape() ? playerLandscapeWidth : playerPortraitWidth;
        foreach (TeamPositionMarker tp in startingTeamPos)
        {
            tp.GetComponent<LayoutElement>().preferredWidth = width;
        }
    }

    public TeamPositionMarker GetClosestPosition(Vector2 pos)
    {
        // Linear search over starting slots, then substitutes; id indexes whichever array current
        // names, and the strict comparison lets a tie keep the earlier slot. Needs at least one
        // starting slot.
        int id = 0;
        float distance = Mathf.Abs(Vector2.Distance(pos, startingTeamPos[0].transform.position));
        bool current = true;
        for (int i = 1; i < startingTeamPos.Length; i++)
        {
            float newDis = Mathf.Abs(Vector2.Distance(pos, startingTeamPos[i].transform.position));
            if (newDis < distance)
            {
                distance = newDis;
                id = i;
            }
        }
        for (int i = 0; i < currentSubsPos.Length; i++)
        {
            float newDis = Mathf.Abs(Vector2.Distance(pos, currentSubsPos[i].transform.position));
            if (newDis < distance)
            {
                distance = newDis;
                id = i;
                current = false;
            }
        }
        return current ? startingTeamPos[id] : currentSubsPos[id];
    }

    public void HighlightPosition(TeamPositionMarker m)
    {
        // Passing null clears every highlight; a slot holding a locked placeholder is never
        // highlighted.
        foreach (TeamPositionMarker tpm in startingTeamPos)
        {
            tpm.currentPlayer.Highlight(m == tpm && !tpm.currentPlayer.locked);
        }

        foreach (TeamPositionMarker tpm in currentSubsPos)
        {
            tpm.currentPlayer.Highlight(m == tpm && !tpm.currentPlayer.locked);
        }
    }

    public virtual void SwapPlayersCheck(PlayerPlaceholder from, PlayerPlaceholder target)
    {
        // A locked slot on either side cancels the swap without a message.
        if(from.locked || target.locked)
        {
            return;
        }
        // After setup with no substitutions left, the physio perk upgrade opens instead. During
        // setup, or when both slots are starting slots (IDs up to 11), the swap goes straight
        // through. Any other swap needs confirmation first.
        if (currentClub.isSetupFinished && currentClub.remainingSubstitutions <= 0)
        {
            GameManager.ShowPerkUpgrade(Perks.physioTeam);
        }
        else if (!currentClub.isSetupFinished || (from.position.positionID <= 11 && target.position.positionID <= 11))
        {
            SwapPlayers(from, target);
        }
        else
        {
            string str = string.Empty;
            // Names the player who is present when one side is empty, otherwise both.
            if (from.pPlayer == null || target.pPlayer == null)
            {
                str = LanguageManager.Format("notif_swap_player_empty", new object[] { SolmebexUtilities.GetPlayerName(from.pPlayer == null ? target.pPlayer.rlPlayer : from.pPlayer.rlPlayer, true) });
            }
            else
            {
                str = LanguageManager.Format("notif_swap_players", new object[] { SolmebexUtilities.GetPlayerName(from.pPlayer.rlPlayer, true), SolmebexUtilities.GetPlayerName(target.pPlayer.rlPlayer, true) });
            }
            GameManager.ShowMessage(
                LanguageManager.Get("swap_players"),
                str,
                LanguageManager.Get("continue"),
                LanguageManager.Get("cancel"),
                string.Empty,
                (o) =>
                {
                    // The swap runs only from this callback.
                    SwapPlayers(from, target);
                },
                null, null, null, null, null);
        }
    }

    private void SwapPlayers(PlayerPlaceholder from, PlayerPlaceholder target)
    {
        GameManager.ShowLoading();
        // An empty slot sends an empty id.
        string fromId = from.pPlayer == null ? string.Empty : from.pPlayer.rlPlayer.id;
        string targetId = target.pPlayer == null ? string.Empty : target.pPlayer.rlPlayer.id;
        // Doubled braces are literal braces in string.Format; ids "a" and none with destination 12
        // give {"sourcePlayerId":"a","destinationPlayerId":"","destinationPosition":12}.
        string targetPayload = string.Format("{{\"sourcePlayerId\":\"{0}\",\"destinationPlayerId\":\"{1}\",\"destinationPosition\":{2}}}", fromId, targetId, target.position.positionID);
        HTTPCall.APIPut("pteams/default/substitutions", targetPayload, (success, headers, body) =>
        {
            if (success)
            {
                try
                {
                    Debug.Log(body);
                    // Only remainingSubstitutions is copied into currentClub; the first team in
                    // the reply goes to onPlayersSwapped, and any exception here shows the swap
                    // error with the body.
                    PClub club = JsonUtility.FromJson<PClub>(body);
                    currentClub.remainingSubstitutions = club.remainingSubstitutions;
                    onPlayersSwapped(club.pTeams[0]);
                }
                catch(Exception e)
                {
                    Debug.LogError(e);
                    GameManager.ShowError(
                      LanguageManager.Get("fail_swap_player"),
                      body);
                }
            }
            else
            {
                GameManager.ShowError(
                    LanguageManager.Get("fail_swap_player"),
                    body);
            }
        });
    }

    public void UpdatePlayers(PClub currentClub)
    {
        // A null club, or a default team with no players, leaves every slot and currentClub as
        // they were.
        if (currentClub == null)
        {
            return;
        }
        PTeam team = currentClub.GetDefaultTeam();
        if (team == null || team.pPlayers == null || team.pPlayers.Length == 0)
        {
            return;
        }
        this.currentClub = currentClub;       
        int startingTeamLength = startingTeamPos.Length;
        // One index covers both arrays: values below startingTeamLength are starting slots, the
        // rest map onto currentSubsPos.
        for (int i = 0; i < startingTeamLength + currentSubsPos.Length; i++)
        {
            TeamPositionMarker pos = i >= startingTeamLength ? currentSubsPos[i - startingTeamLength] : startingTeamPos[i];
            // Slots beyond the club's maximum team size show locked; with maximumTeamSize 13,
            // substitute slots 12 and 13 open and 14 locks.
            if(pos.positionID > currentClub.maximumTeamSize)
            {
                pos.currentPlayer.UpdateInfo(null, true);
            }
            else
            {
                PPlayer p = null;
                if (team != null && team.pPlayers.Length > 0)
                {
                    // The first unsold player whose pPosition equals the slot's ID fills it; with
                    // no match the slot shows empty.
                    for (int j = 0; j < team.pPlayers.Length; j++)
                    {
                        PPlayer rPlayer = team.pPlayers[j];
                        if (rPlayer != null && rPlayer.pPosition == pos.positionID && !rPlayer.isSold)
                        {
                            p = rPlayer;
                            break;
                        }
                    }
                }
                pos.currentPlayer.UpdateInfo(p, false);
            }
        }
        SetSubsAndTransfers(currentClub);
    }

    /// <summary>
    /// Empty or locked slot clicks go to the purchase flow; subclasses may override this.
    /// </summary>
    protected virtual void OnPlayerClick(int positionId, TeamPosition position, bool locked)
    {
        GameManager.instance.StartPurchasingPlayer(positionId, position, locked);
    }

    private void OnPlayerClick(PPlayer pPlayer)
    {
        if (onPlayerClick != null)
        {
            onPlayerClick(pPlayer);
        }
    }

    private void CanModifyPlayers(TeamModificationLevel modLevel)
    {
        // Needs playerMarkers filled, as Initialise does before calling this.
        foreach (PlayerPlaceholder p in playerMarkers)
        {
            p.CanModifyPlayers(modLevel);
        }
    }

    protected virtual void SetSubsAndTransfers(PClub club)
    {
        subsValue.text = club.remainingSubstitutions.ToString();
        transfersValue.text = club.remainingTransfers.ToString();
    }

    protected void SetFormation(Formations formation)
    {
        int defSize = DefensivePositionsCount(formation);
        int midSize = MidfielderPositionsCount(formation);
        int forSize = ForwardPositionsCount(formation);
        
        // The goalkeeper is slot 0 with ID 1 and is not reparented; others take ID i + 1 in row
        // order. For F442, indices 1 to 4 become defence with IDs 2 to 5, 5 to 8 midfield with IDs
        // 6 to 9, and 9 and 10 forwards with IDs 10 and 11.
        startingTeamPos[0].position = TeamPosition.Goalkeeper;
        startingTeamPos[0].positionID = 1;
        int i = 1;
        for (; i <= defSize; i++)
        {
            startingTeamPos[i].transform.SetParent(defenceTr);
            // Moving each slot last keeps every row's children in index order.
            startingTeamPos[i].transform.SetAsLastSibling();
            startingTeamPos[i].position = TeamPosition.Defence;
            startingTeamPos[i].positionID = i + 1;
        }
        for (; i <= midSize + defSize; i++)
        {
            startingTeamPos[i].transform.SetParent(midfieldTr);
            startingTeamPos[i].transform.SetAsLastSibling();
            startingTeamPos[i].position = TeamPosition.Midfield;
            startingTeamPos[i].positionID = i + 1;
        }
        for (; i <= forSize + midSize + defSize; i++)
        {
            startingTeamPos[i].transform.SetParent(forwardTr);
            startingTeamPos[i].transform.SetAsLastSibling();
            startingTeamPos[i].position = TeamPosition.Forward;
            startingTeamPos[i].positionID = i + 1;
        }
    }

    protected virtual void FormationChanged(PFormation formation, PTeam team)
    {
        // The new team becomes the user's default before the layout and occupants are refreshed
        // against the new IDs.
        GameManager.instance.user.SetDefaultTeam(team);
        SetFormation(formation.formation);
        UpdatePlayers(currentClub);
    }

    private int DefensivePositionsCount(Formations formation)
    {
        // Counts match the digits of the formation name: F352 gets 3 defenders by case, 5
        // midfielders by default and 2 forwards. Each of the seven formations named in these
        // switches adds up to 10 outfield slots, filling startingTeamPos indices 1 to 10.
        switch (formation)
        {
            case Formations.F451:
            case Formations.F442:
            case Formations.F433:
                return 4;
            case Formations.F343:
            case Formations.F352:
                return 3;
        }
        return 5;
    }

    private int MidfielderPositionsCount(Formations formation)
    {
        switch (formation)
        {
            case Formations.F541:
            case Formations.F442:
            case Formations.F343:
                return 4;
            case Formations.F433:
            case Formations.F532:
                return 3;
        }
        return 5;
    }

    private int ForwardPositionsCount(Formations formation)
    {
        switch (formation)
        {
            case Formations.F541:
            case Formations.F451:
                return 1;
            case Formations.F532:
            case Formations.F442:
            case Formations.F352:
                return 2;
        }
        return 3;
    }

    public void RemainingTransfersClicked()
    {
        // The perk screens open only once setup is finished; before that the click does nothing.
        if (currentClub.isSetupFinished)
        {
            UpgradePerksController.instance.Show(Perks.scoutingTeam);
        }
    }

    public void RemainingSubsClicked()
    {
        if (currentClub.isSetupFinished)
        {
            UpgradePerksController.instance.Show(Perks.physioTeam);
        }
    }
}
