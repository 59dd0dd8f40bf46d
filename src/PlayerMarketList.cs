/*
 * Shows market search results as PlayerRecord rows under content, reusing row objects. A reset
 * marks every current child as unused. Each player then takes the first unused record, or a newly
 * instantiated prefab, and moves it to the end. Records left over are hidden afterwards. Calls
 * without a reset append after the existing rows and reuse hidden leftovers before instantiating
 * new ones. Clicks are forwarded to onPlayerClicked.
 */
using System.Collections.Generic;
using UnityEngine;
using RenneVo.Tools;
using System;

public class PlayerMarketList : MonoBehaviour {
    [SerializeField]
    GameObject playerRecordGO;
    [SerializeField]
    RectTransform content;

    List<PlayerRecord> unusedPlayerRecords = new List<PlayerRecord>();
    /// <summary>
    /// Counts the rows filled since the last reset.
    /// </summary>
    int rowIndex;

    public Action<RlPlayer> onPlayerClicked;

    public void UpdatePlayersList(List<RlPlayer> rlPlayers, bool isSetupFinished, bool resetList) {
        // Mark all the records as unused
        if(resetList) {
            MarkToHide();
            rowIndex = 0;
        }

        foreach(var rlPlayer in rlPlayers) {
            var temp = rlPlayer;
            var rec = GetNewPlayerRecord(rowIndex);
            rec.SetPlayer(temp, isSetupFinished, PlayerRecordClicked);
            rowIndex++;
        }

        if(resetList) {
            // The list scrolls back to the top only on a reset, so appending a page keeps the
            // current scroll position.
            content.anchoredPosition = Vector2.zero;
        }
        HideUnusedRecords();
        GameManager.CloseLoading();
    }

    void PlayerRecordClicked(RlPlayer rlPlayer) {
        // onPlayerClicked must be assigned before any row is clicked, since it is invoked without
        // a null check.
        onPlayerClicked.Invoke(rlPlayer);
    }

    void MarkToHide() {
        unusedPlayerRecords.Clear();

        foreach(Transform trans in content) {
            unusedPlayerRecords.Add(trans.GetComponent<PlayerRecord>());
        }
    }

    void HideUnusedRecords () {
        foreach(var record in unusedPlayerRecords) {
            record.gameObject.SetActive(false);
        }
    }

    PlayerRecord GetNewPlayerRecord(int index) {
        PlayerRecord playerRecord = null;

        if(unusedPlayerRecords.Count > 0) {
            playerRecord = unusedPlayerRecords[0];
            playerRecord.gameObject.SetActive(true);
            unusedPlayerRecords.RemoveAt(0);
        }

        if(playerRecord == null) {        
            playerRecord = Instantiate(playerRecordGO, content).GetComponent<PlayerRecord>();
        }

        // Reused records come from the front of the child order and are moved to the end, so the
        // row order follows the player order.
        playerRecord.transform.SetAsLastSibling();
        return playerRecord;
    }

    /// <summary>
    /// Only active rows are refreshed; hidden pooled rows are skipped.
    /// </summary>
    public void UpdateList() {
        foreach(Transform trans in content) {
            if(trans.gameObject.activeSelf) {
                trans.GetComponent<PlayerRecord>().UpdateRecord();
            }
        }
    }

    /// <summary>
    /// Every active record compares the id itself, so only the matching player changes state, but
    /// every active row is redrawn.
    /// </summary>
    public void SetPurchasedAndUpdate(string id, bool v) {
        foreach(Transform trans in content) {
            if(trans.gameObject.activeSelf) {
                var pr = trans.GetComponent<PlayerRecord>();
                pr.SetPurchased(id, v);
                pr.UpdateRecord();
            }
        }
    }
}
