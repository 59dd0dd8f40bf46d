// Stand-in for the Unity player's TeamSelect scene (see SceneList.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    static void TeamSelect()
    {
        Common();
        var go = Obj("TeamSelect");
        Add<Navigation_TeamSelect>(go);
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
        foreach (TeamPositionMarker m in starters)
        {
            Add<LayoutElement>(m.gameObject);
            None(m, "currentPlayer");
            m.transform.SetParent(m == starters[0] ? GO(view, "goalerTr").transform : pitch.transform, false);
        }
        foreach (string side in new[] { "Portrait", "Landscape" })
        {
            foreach (TeamPositionMarker m in Get<TeamPositionMarker[]>(view, "subs" + side + "Pos"))
            {
                m.position = TeamPosition.Bench;
                None(m, "currentPlayer");
                m.transform.SetParent(GO(view, "subs" + side).transform, false);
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
        Add<Animator>(info.gameObject);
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
