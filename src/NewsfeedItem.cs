/*
 * One news row that shows the description and, when publishedAt parses, a localized date; Click
 * opens the item's URL, and NewsfeedItemPic also loads the item's picture.
 */
using System;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class NewsfeedItem : MonoBehaviour {
    [SerializeField] Text newsItem;
    [SerializeField] Text publishedAt;
    protected RlNewsItem rlNewsItem;

    public virtual void SetNewsItem(RlNewsItem temp) {
        rlNewsItem = temp;
        newsItem.text = temp.description;
        // A date that fails to parse hides the date label instead of showing raw text; parsing
        // uses the current culture.
        if (DateTime.TryParse(temp.publishedAt, out DateTime parsedDateTime)) {
            publishedAt.text = LanguageManager.Format("published_date", parsedDateTime);
            publishedAt.gameObject.SetActive(true);
        }
        else {
            publishedAt.gameObject.SetActive(false);
        }
    }

    public void Click() {
        SolmebexUtilities.OpenURL(rlNewsItem.url);
    }
}

public class NewsfeedItemPic : NewsfeedItem {
    [SerializeField] ImageURL pic;

    public override void SetNewsItem(RlNewsItem temp) {
        base.SetNewsItem(temp);
        pic.Initialise(temp.pic, false);
    }
}
