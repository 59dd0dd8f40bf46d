// Stand-in for the Unity player's FootballInfo scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void FootballInfo()
    {
        Common();
        var canvas = Make<Canvas>("Canvas").gameObject;
        var info = Fill(Make<FootballInfoSceneController>("FootballInfo", canvas));
        Add<Navigation_StartShow>(info.gameObject);
        var news = Get<NewsfeedController>(info, "newsfeed");
        Add<NewsfeedDataManager>(news.gameObject);
        Set(news, "newsfeedItemTextGO", Make<NewsfeedItemText>("NewsItemText", news.gameObject).gameObject);
        Set(news, "newsfeedItemPicGO", Make<NewsfeedItemPic>("NewsItemPic", news.gameObject).gameObject);
        RowPrefabs(news, "newsfeedItemTextGO", "newsfeedItemPicGO");
        RowPrefabs(Get<FixturesController>(info, "fixtures"), "fixtureItemGO");
    }
}
