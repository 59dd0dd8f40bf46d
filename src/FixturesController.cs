/*
 * Drives the fixtures tab: the first Initialise fetches the match list, shows a placeholder while
 * loading or when the list is empty, and adds one FixtureItem row per match, reusing pooled rows
 * before creating new ones under content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixturesController : MonoBehaviour
{
    [SerializeField]
    Button tabBtn;
    [SerializeField]
    GameObject fixtureItemGO;
    [SerializeField]
    RectTransform content;
    [SerializeField]
    GameObject noFixturesGO;

    /// <summary>
    /// Set only inside the fetch callback, so a call made while a fetch is still pending starts
    /// another fetch.
    /// </summary>
    bool inited;
    List<FixtureItem> unusedRecords = new List<FixtureItem>();

    public void Initialise()
    {
        if (!inited)
        {
            GameManager.ShowLoading();
            noFixturesGO.SetActive(true);

            FootballInfoHTTPCalls.GetFixtures(matchesList =>
            {
                Debug.Log("Matches: " + matchesList.rlMatches.Count);
                inited = true;

                int i = 0;
                noFixturesGO.SetActive(matchesList.rlMatches == null || matchesList.rlMatches.Count == 0);

                matchesList.rlMatches.ForEach(temp =>
                {
                    FixtureItem item = GetItem();
                    item.Initialise(temp, GameManager.leaguesManager.GetLeagueSprite(temp.rlLeague.id));
                    i++;
                });

                GameManager.CloseLoading();
            });
        }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
        // The tab button stays disabled while its own panel is visible.
        tabBtn.interactable = !show;
    }

    /// <summary>
    /// Takes the first non-null row left in unusedRecords, reactivates it and removes it from the
    /// pool; otherwise it instantiates a fresh row. Moving the row last keeps rows in the order
    /// they were requested.
    /// </summary>
    FixtureItem GetItem()
    {
        FixtureItem item = null;
        if (unusedRecords.Count > 0)
        {
            item = unusedRecords.Find(temp => temp != null);
        }

        if (item != null)
        {
            item.gameObject.SetActive(true);
            unusedRecords.Remove(item);
        }
        else
        {
            item = Instantiate(fixtureItemGO, content).GetComponent<FixtureItem>();
        }

        item.transform.SetAsLastSibling();
        return item;
    }

    /// <summary>
    /// MarkToHide pools every current row, GetItem then claims rows from that pool, and
    /// HideUnusedRecords deactivates whatever was left unclaimed.
    /// </summary>
    void MarkToHide()
    {
        unusedRecords.Clear();
        foreach (Transform child in content)
        {
            unusedRecords.Add(child.GetComponent<FixtureItem>());
        }
    }

    void HideUnusedRecords()
    {
        unusedRecords.ForEach(temp => { if (temp != null) { temp.gameObject.SetActive(false); } });
    }
}
