/*
 * Fetches news in pages of 18. A reset requests offset 0 and replaces the inherited list, while a
 * next page requests from the current count and appends; for example, holding 36 items gives
 * offset 36. ListUpdated receives only the new page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewsfeedDataManager : DataManager<RlNewsItem> {
    const int Limit = 18;

    public override void GetNextPage() {
        UpdateNewsfeed(false);
    }

    public void UpdateNewsfeed(bool clearCurrent) {
        FootballInfoHTTPCalls.GetNewsfeed(clearCurrent ? 0 : list.Count, Limit, (RlNewsList newsList) => {
            if (clearCurrent)
                list.Clear();
            List<RlNewsItem> newNewsItemList = newsList.rlNewsItems;
            if (clearCurrent)
                list = newNewsItemList;
            else
                list.AddRange(newNewsItemList);
            ListUpdated(newNewsItemList, clearCurrent);
        });
    }

}
