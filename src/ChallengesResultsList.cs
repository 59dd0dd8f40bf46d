/*
 * Builds the player list for one club's challenge result and lays out the screen around the
 * footer. Initialise recycles record rows, fills one row per player of the club's default team,
 * and sets the header. It then asks the footer what it shows and resizes the body and footer
 * anchors to match. Row clicks become a player plus index passed to onRecordClicked, and
 * ShowBreakdown forwards side clicks to onShowClubBreakdownClicked. An exception during setup is
 * logged rather than thrown, which can leave the list partly built.
 */
using System;
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesResultsList : MonoBehaviour
{
    [SerializeField] private ChallengesResultsHeader header;
    [SerializeField] private ChallengesResultsFooter footer;
    [SerializeField] private Transform container;
    [SerializeField] private RectTransform body;
    [SerializeField] private GameObject teamPointerLeft;
    [SerializeField] private GameObject teamPointerRight;
    [SerializeField] private GameObject resultRecordGO;
    [SerializeField] private VerticalLayoutGroup layoutGroup;
    [SerializeField] private RectTransform footerTr;

    /// <summary>
    /// Rows hidden by HideAllRecords and waiting for reuse. The list is created the first time a
    /// row is hidden.
    /// </summary>
    private List<GameObject> unusedRecords;
    private PTeam currentTeam;

    public Action<PPlayer, int> onRecordClicked;
    public Action<bool> onShowClubBreakdownClicked;

    /// <summary>
    /// Looked up on every access rather than cached.
    /// </summary>
    public NavigationPage navPage
    {
        get { return GetComponent<NavigationPage>(); }
    }

    public void Initialise(PClub currentClub, PChallenge challenge, PWinnings winnings, bool isCurrent)
    {
        try
        {
            // Hiding first returns every active row to the pool, so a team smaller than the
            // previous one leaves no stale rows visible.
            HideAllRecords();

            currentTeam = currentClub.GetDefaultTeam();
            int i = 0;
            foreach (PPlayer pPlayer in currentTeam.pPlayers)
            {
                // Takes a pooled row or makes a new one, so the number of active rows equals the
                // number of players.
                ChallengesResultsRecord record = GetRecord(i);
                record.SetPlayer(pPlayer);
                record.onClick = RecordClicked;
                i++;
            }

            header.Initialise(challenge, winnings, isCurrent);

            // True when the listed club is the user's own. The footer is shown only for the user's
            // own club and only when the challenge is not current.
            bool myTeam = GameManager.instance.user.club.identityId == currentClub.identityId;

            NavigationManager.SetData("resultsismyteam_bool", myTeam);
            switch (footer.SetValues(currentClub.identityId, challenge, winnings, (!isCurrent && myTeam)))
            {
                // A Full footer takes the bottom 20% of the parent, and the body starts above it.
                // In both footer cases the body's top is pulled in by 400 units.
                case WinningsFooter.Full:
                    body.anchorMin = new Vector2(0, 0.2f);
                    body.anchorMax = Vector2.one;
                    body.anchoredPosition = Vector2.zero;
                    body.offsetMin = Vector2.zero;
                    body.offsetMax = new Vector2(0f, -400f);
                    layoutGroup.padding.bottom = 0;
                    footerTr.anchorMin = Vector2.zero;
                    footerTr.anchorMax = new Vector2(1, 0.2f);
                    footerTr.SetAnchor(null);
                    break;
                // Same as Full, but with a footer band of 10%.
                case WinningsFooter.Half:
                    body.anchorMin = new Vector2(0, 0.1f);
                    body.anchorMax = Vector2.one;
                    body.anchoredPosition = Vector2.zero;
                    body.offsetMin = Vector2.zero;
                    body.offsetMax = new Vector2(0f, -400f);
                    layoutGroup.padding.bottom = 0;
                    footerTr.anchorMin = Vector2.zero;
                    footerTr.anchorMax = new Vector2(1f, 0.1f);
                    footerTr.SetAnchor(null);
                    break;
                // Without a footer, the body stretches over the whole parent with the same
                // 400-unit top inset, and the layout gets 200 units of bottom padding instead.
                case WinningsFooter.None:
                    body.SetAnchor(RectTransformHelper.AnchorPresets.StretchAll, 0f, 0f, 0f, 0f, 0f, -400f);
                    layoutGroup.padding.bottom = 200;
                    break;
            }

            // The pointer marks which header side the listed club is on: left for the challenger,
            // right otherwise.
            if (challenge.IsChallenger(currentClub.identityId))
            {
                teamPointerLeft.SetActive(true);
                teamPointerRight.SetActive(false);
            }
            else
            {
                teamPointerLeft.SetActive(false);
                teamPointerRight.SetActive(true);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("White Walker Error in List\n" + ex);
        }
    }

    /// <summary>
    /// Tells the navigation page it is showing only when showing; hiding just deactivates the
    /// object.
    /// </summary>
    public void Show(bool show)
    {
        if (show)
        {
            navPage.Showing();
        }
        gameObject.SetActive(show);
    }

    private void RecordClicked(PPlayer player)
    {
        // Matches by reference within the current team and gives -1 if the player is not found.
        int index = Array.FindIndex(currentTeam.pPlayers, temp => temp == player);
        if (onRecordClicked != null)
        {
            onRecordClicked(player, index);
        }
    }

    private ChallengesResultsRecord GetRecord(int index)
    {
        // A pooled row is reused only if it is still inactive. Otherwise the template is copied
        // and parented under the container, keeping its local layout values.
        GameObject newObject = unusedRecords != null ? unusedRecords.Find(temp => !temp.gameObject.activeSelf) : null;
        if (newObject)
        {
            unusedRecords.Remove(newObject);
            newObject.SetActive(true);
        }
        else
        {
            newObject = Instantiate(resultRecordGO);
            newObject.transform.SetParent(container, false);
        }

        return newObject.GetComponent<ChallengesResultsRecord>();
    }

    private void HideAllRecords()
    {
        foreach (Transform child in container)
        {
            // Only active children that carry a record component are pooled, so other children of
            // the container are left alone.
            if (child.gameObject.activeSelf && child.GetComponent<ChallengesResultsRecord>())
            {
                child.gameObject.SetActive(false);
                if (unusedRecords == null)
                {
                    unusedRecords = new List<GameObject>();
                }
                unusedRecords.Add(child.gameObject);
            }
        }
    }

    /// <summary>
    /// The controller treats true as the challenger side and false as the challengee side.
    /// </summary>
    public void ShowBreakdown(bool left)
    {
        if (onShowClubBreakdownClicked != null)
        {
            onShowClubBreakdownClicked(left);
        }
    }
}
