/*
 * Fetches pages of current or previous challenges into the inherited list and mirrors that list to
 * a local file. UpdateChallenges sets the kind and club and starts again from the first page.
 * GetNextPage then appends further pages of up to 25, using the list length as the offset. Each
 * page received triggers ListUpdated and a local save.
 */
using System.Collections.Generic;
using UnityEngine;
using RenneVo.Tools;

public class ChallengesDataManager : DataManager<PChallenge> {

    public System.Action<string> onFail;

    private ChallengesController controller
    {
        get
        {
            return this.GetComponent<ChallengesController>();
        }
    }

    /// <summary>
    /// Page size; with 25 items already held, the next request starts at offset 25.
    /// </summary>
    const int Limit = 25;

    string clubId;
	bool currentChallenges;

    /// <summary>
    /// Must run before GetNextPage, because it sets the kind and club that every later request
    /// uses.
    /// </summary>
    public void UpdateChallenges(bool currentChallenges, string clubId)
    {
        this.currentChallenges = currentChallenges;
        this.clubId = clubId;

        GetChallenges(true);
    }

    public override void GetNextPage()
    {
        Debug.Log("GET NEXT PAGE");
        GetChallenges(false);
    }

    /// <summary>
    /// With clearCurrent true, the list is replaced by the page at offset 0; with false, the
    /// request starts at list.Count and the page is appended.
    /// </summary>
    void GetChallenges(bool clearCurrent)
    {
        GameManager.ShowLoading();
        System.Action<PChallengeList> onSuccess = challengeList =>
        {
            if (clearCurrent)
            {
                list.Clear();
            }

            List<PChallenge> newChallenges = challengeList.pChallenges;
            if (clearCurrent)
            {
                list = newChallenges;
            }
            else
            {
                list.AddRange(newChallenges);
            }
            ListUpdated(newChallenges, clearCurrent);
            SaveChallengesLocal();
        };

        if (currentChallenges)
        {
            ChallengesHTTPCalls.GetCurrentChallenges(clubId, clearCurrent ? 0 : list.Count, Limit, onSuccess, onFail);
        }
        else
        {
            ChallengesHTTPCalls.GetPreviousChallenges(clubId, clearCurrent ? 0 : list.Count, Limit, onSuccess, onFail);
        }
    }

    private const string key = "YOUR_SERIALIZER_KEY";
    public void SaveChallengesLocal() => SaveChallengesLocal(currentChallenges);
    /// <summary>
    /// Current and previous lists are written to separate files under the persistent data path, and
    /// nothing is written when the list is null.
    /// </summary>
    public void SaveChallengesLocal(bool isCurrent)
    {
        if (list == null) return;
        var serializer = new Serializer<PChallengeList>(key);
        serializer.SaveSerialized(Application.persistentDataPath + "/" + (isCurrent ? "cc" : "lc") + ".pmb", new PChallengeList(list), true);
    }

    /// <summary>
    /// When the file yields nothing, the in-memory list is returned unchanged.
    /// </summary>
    public List<PChallenge> LoadChallengesLocal(bool isCurrent)
    {
        var serializer = new Serializer<PChallengeList>(key);
        PChallengeList pchallengeList = serializer.LoadSerialized(Application.persistentDataPath + "/" + (isCurrent ? "cc" : "lc") + ".pmb", true);
        if (pchallengeList != null)
        {
            list = pchallengeList.pChallenges;
        }
        return list;
    }
}
