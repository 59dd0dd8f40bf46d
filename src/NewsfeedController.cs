/*
 * Shows the news feed as a scrolling list whose rows are pooled by type. Initialise shows loading
 * and asks the NewsfeedDataManager on the same object for a fresh first page; its callback,
 * NewsfeedListChanged, fills the rows and closes loading. A reset marks every existing row as
 * unused, each incoming item takes an unused row of the matching type or instantiates a new one,
 * and any rows left over are hidden. An analytics event is logged three seconds after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsfeedController : MonoBehaviour {
    [SerializeField] RectTransform content;
    [SerializeField] GameObject newsfeedItemTextGO;
    [SerializeField] GameObject newsfeedItemPicGO;
    [SerializeField] Button tabBtn;
    [SerializeField] GameObject noNewsGO;
    static Action<NewsfeedItem> itemClicked;

    List<NewsfeedItem> unusedRecords = new List<NewsfeedItem>();

    NewsfeedDataManager dataManager => GetComponent<NewsfeedDataManager>();

    void Start() {
        // This is a plain assignment, so it replaces any other listener the data manager had.
        dataManager.onListUpdated = NewsfeedListChanged;
        StartCoroutine(sendFirebaseEvent());
    }

    IEnumerator sendFirebaseEvent() {
        yield return new WaitForSeconds(3f);
        FirebaseAnalyticsController.FirebaseLogEvent("readingNews", new Dictionary<string, string>());
    }

    public void Initialise() {
        GameManager.ShowLoading();
        noNewsGO.SetActive(true);
        dataManager.UpdateNewsfeed(true);
    }

    void NewsfeedListChanged(List<RlNewsItem> list, bool resetList) {
        if (resetList) {
            MarkToHide();
        }

        list.ForEach(temp => {
            // A non-empty picture URL selects the picture row; temp.pic itself must not be null.
            NewsfeedItem item = GetItem(!string.IsNullOrEmpty(temp.pic.url));
            item.SetNewsItem(temp);
        });

        if (resetList) {
            content.anchoredPosition = Vector2.zero;
            noNewsGO.SetActive(list == null || list.Count == 0);
        }

        // On a next page, unusedRecords still holds the rows hidden at the last reset, so later
        // pages reuse those rows before instantiating new ones.
        HideUnusedRecords();

        GameManager.CloseLoading();
    }


    void MarkToHide() {
        unusedRecords.Clear();
        foreach (Transform child in content.transform) {
            unusedRecords.Add(child.GetComponent<NewsfeedItem>());
        }
    }

    void HideUnusedRecords() {
        unusedRecords.ForEach(temp => {
            if (temp != null)
                temp.gameObject.SetActive(false);
        });
    }

    NewsfeedItem GetItem(bool withPic) {

        NewsfeedItem record = null;
        Type itemType = withPic ? typeof(NewsfeedItemPic) : typeof(NewsfeedItemText);
        if (unusedRecords.Count > 0)
            record = unusedRecords.Find(temp => temp.GetType() == itemType);
        if (record != null) {
            record.gameObject.SetActive(true);
            unusedRecords.Remove(record);
        }
        else {
            record = (Instantiate(withPic ? newsfeedItemPicGO : newsfeedItemTextGO, content))
                        .GetComponent<NewsfeedItem>();
        }
        // Moving each row to the end makes display order follow arrival order; for example, after
        // a reset with children A (text), B (picture) and C (text) and an incoming list of picture
        // then text, B and then A move to the end, and C is hidden.
        record.transform.SetAsLastSibling();
        return record;
    }

    public void Show(bool show) {
        gameObject.SetActive(show);
        tabBtn.interactable = !show;
    }
}
