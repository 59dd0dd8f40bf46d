// Stand-in for the Unity player's TeamSelect scene (see SceneList.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    static void TeamSelect()
    {
        Common();
        var go = Obj("TeamSelect");
        // The lineup's own limit is its substitutions (the subs counter; TeamView refuses a swap without
        // them by offering the physio team), so the page offers the physio team.
        Upgrades(Add<Navigation_TeamSelect>(go), Perks.physioTeam);
        var team = Fill(Add<TeamSelectionController>(go));
        Click(team, "finishBtn", team, "FinishSetup");

        TeamView view = team.teamView;
        Set(view, "startingTeamPos", new TeamPositionMarker[11]);
        Set(view, "subsPortraitPos", new TeamPositionMarker[5]);
        Set(view, "subsLandscapePos", new TeamPositionMarker[5]);
        Fill(view);
        GameObject pitch = GO(view, "startingTeam");
        Under(pitch, view, "goalerTr", "defenceTr", "midfieldTr", "forwardTr");
        var starters = Get<TeamPositionMarker[]>(view, "startingTeamPos");
        // Each slot has a spot of its own on the screen, where the lines' layout would put it, so that a
        // finger finds it: the starters in rows of four, the bench below them.
        for (int i = 0; i < starters.Length; i++)
        {
            TeamPositionMarker m = starters[i];
            Add<LayoutElement>(m.gameObject);
            None(m, "currentPlayer");
            m.transform.SetParent(m == starters[0] ? GO(view, "goalerTr").transform : pitch.transform, false);
            m.transform.position = new Vector3(i % 4 * 1.4f - 2.1f, 3.5f - i / 4 * 2f);
        }
        foreach (string side in new[] { "Portrait", "Landscape" })
        {
            var bench = Get<TeamPositionMarker[]>(view, "subs" + side + "Pos");
            for (int i = 0; i < bench.Length; i++)
            {
                bench[i].position = TeamPosition.Bench;
                None(bench[i], "currentPlayer");
                bench[i].transform.SetParent(GO(view, "subs" + side).transform, false);
                bench[i].transform.position = new Vector3(i * 1.1f - 2.2f, -3.5f);
            }
        }
        // The slot prefab, kept out of the scene under an inactive holder.
        var marker = Add<PlayerPlaceholder>(Obj("PlayerMarker", Obj("Prefabs", go, false)));
        None(Fill(Add<Canvas>(marker.gameObject)), "worldCamera");
        Fill(marker);
        foreach (string field in new[] { "playerMarkerPortrait", "playerMarkerLandscape" })
        {
            None(view, field);
            Set(view, field, marker.gameObject);
        }
        Under(GO(team, "remainingTransfersGo"), view, "transfersValue");
        Under(GO(team, "remainingSubsGo"), view, "subsValue");

        var formations = Get<FormationsUI>(view, "formationUI");
        Set(formations, "formationOptions", new FormationOption[7]);
        Fill(formations);
        Click(formations, "button", formations, "Toggle");
        var group = Make<ToggleGroup>("formationGroup", GO(formations, "content"));
        foreach (FormationOption option in Get<FormationOption[]>(formations, "formationOptions"))
        {
            option.transform.SetParent(group.transform, false);
            Group(option.GetComponent<Toggle>(), group, option, "ValueChanged");
            On(Add<Button>(GO(option, "formationLock")).onClick, formations, "LockClicked");
        }

        PlayerInfo(team.playerInfo);
    }

    /// <summary>The player details page of TeamSelect and PlayerMarket, with its buttons and its two pages.</summary>
    static void PlayerInfo(PlayerInformation info)
    {
        info.GetComponent<NavigationPage>().state = NavigationState.Player_Info;
        Fill(info);
        Click(info, "makeCaptain", info, "MakeCaptain");
        Click(info, "sellPlayer", info, "SellPlayer");
        Click(info, "buyPlayer", info, "BuyPlayer");
        var pages = Fill(Add<PlayerInfoAnimation>(info.gameObject));
        // Its clips switch the pages: "to1" shows the first, "to2" the second; a swipe switches them too.
        var clips = Add<Animator>(info.gameObject);
        Add<SwipeManager>(info.gameObject);
        foreach (var (trigger, page, shown) in new[] { ("to1", "page1", true), ("to1", "page2", false), ("to2", "page1", false), ("to2", "page2", true) })
            clips.AddClipActive(trigger, 0.3f, page, shown);
        Under(GO(pages, "page1"), info, "mainInfo");
        Under(GO(pages, "page2"), info, "statsInfo");
        GO(pages, "page2").SetActive(false);
    }

    /// <summary>A reference the code sets at run time: the Inspector holds none.</summary>
    static void None(object target, string field)
    {
        Object.DestroyImmediate(GO(target, field));
    }

    /// <summary>A toggle in a group, its changes sent to a handler.</summary>
    static void Group(Toggle toggle, ToggleGroup group, Object target, string method)
    {
        toggle.group = group;
        On(toggle.onValueChanged, target, method);
    }
}
