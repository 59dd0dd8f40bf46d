// Stand-in for the Unity player's Challenges scene (see SceneList.cs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    static void Challenges()
    {
        Common();
        var canvas = Make<Canvas>("Canvas").gameObject;
        var challenges = Make<ChallengesController>("Challenges", canvas);
        GameObject root = challenges.gameObject;
        Set(challenges, "winningAnimationGO", EngineLoop.Asset(() => WinningsAnimationPrefab("WinAnimation")));
        Set(challenges, "drawAnimationGO", EngineLoop.Asset(() => WinningsAnimationPrefab("DrawAnimation")));
        var states = Add<ChallengesSceneState>(root);
        Add<ChallengesDataManager>(root);
        var results = root.GetComponent<ChallengesResultsController>();
        results.resultsList = Make<ChallengesResultsList>("resultsList", root);
        Set(results.resultsList, "resultRecordGO", EngineLoop.Asset(() => Make<ChallengesResultsRecord>("ChallengesResultsRecord").gameObject));
        Page(Add<NavigationPage>(results.resultsList.gameObject), NavigationState.Challenges_ResultsList);
        Fill(results);

        GameObject item = EngineLoop.Asset(ChallengeItemPrefab);
        states.currentChallenges = Make<ChallengesCurrent>("currentChallenges", root);
        states.currentChallenges.challengeItemGO = item;
        Page(states.currentChallenges, NavigationState.Challenges_Current);
        Upgrades(states.currentChallenges.GetComponent<NavigationPage>(), Perks.medicalTeam);
        states.previousChallenges = Make<ChallengesPrevious>("previousChallenges", root);
        states.previousChallenges.challengeItemGO = item;
        Page(states.previousChallenges, NavigationState.Challenges_Previous);
        states.finder = Make<ChallengeFinder>("finder", root);
        Page(Add<NavigationPage>(states.finder.gameObject), NavigationState.Challenges_Finder);
        states.finder.usersList = Make<ChallengeUsersList>("usersList", states.finder.gameObject);
        states.finder.usersList.userItemGO = EngineLoop.Asset(() => Add<Button>(Make<ChallengeUserItem>("ChallengeUserItem").gameObject).gameObject);
        Fill(states);
        Page(states.playerInfo, NavigationState.Player_Info);
        Add<Navigation_ChallengeTeamView>(states.teamView.gameObject);
        ChallengeTeam(states.teamView);

        Page(Add<NavigationPage>(results.resultsBreakdown.gameObject), NavigationState.Challenges_ResultsBreakdown);
        PlayerPoints(results.resultsBreakdown.playerPoints);
    }

    static void Page(Component page, NavigationState state)
    {
        page.GetComponent<NavigationPage>().state = state;
    }

    static GameObject ChallengeItemPrefab()
    {
        var item = Fill(Make<ChallengeItem>("ChallengeItem"));
        Set(item, "winCol", Color.green);
        Set(item, "drawCol", Color.yellow);
        Set(item, "lossCol", Color.red);
        Get<Slider>(item, "winLoseSlider").maxValue = 2;
        Add<Image>(GO(item, "inOrOut"));
        Add<Image>(GO(item, "counterBtn"));
        return item.gameObject;
    }

    /// <summary>The win or draw animation: its "out" clip ends with AnimationFinished.</summary>
    static GameObject WinningsAnimationPrefab(string name)
    {
        var animation = Fill(Make<ChallengesWinningsAnimation>(name));
        Add<Animator>(animation.gameObject).AddClipEvents("out", 0.5f, "AnimationFinished");
        return animation.gameObject;
    }

    /// <summary>The pitch: eleven starting markers, five on each bench, and the formation options.</summary>
    static void ChallengeTeam(ChallengeTeamView team)
    {
        Set(team, "startingTeamPos", new TeamPositionMarker[11]);
        Set(team, "subsPortraitPos", new TeamPositionMarker[5]);
        Set(team, "subsLandscapePos", new TeamPositionMarker[5]);
        Fill(team);
        var starting = Get<TeamPositionMarker[]>(team, "startingTeamPos");
        for (int i = 0; i < starting.Length; i++)
        {
            starting[i].positionID = i + 1;
            Add<LayoutElement>(starting[i].gameObject);
        }
        var formations = Get<FormationsUI>(team, "formationUI");
        Set(formations, "formationOptions", new FormationOption[7]);
        Fill(formations);
        Label(team.challengeBtn);
    }

    /// <summary>A player's points, one row for each group of categories and the cards row.</summary>
    static void PlayerPoints(ChallengesResultsPlayerPoints points)
    {
        var groups = new[]
        {
            new[] { ChallengePointsCategory.Starting, ChallengePointsCategory.Play_60Subbed, ChallengePointsCategory.Play_60All, ChallengePointsCategory.SubAppear },
            new[] { ChallengePointsCategory.GoalScore_G, ChallengePointsCategory.GoalScore_D, ChallengePointsCategory.GoalScore_M, ChallengePointsCategory.GoalScore_F, ChallengePointsCategory.HatTrick },
            new[] { ChallengePointsCategory.Assist },
            new[] { ChallengePointsCategory.Clean_G, ChallengePointsCategory.Clean_D },
            new[] { ChallengePointsCategory.StopShot_G },
            new[] { ChallengePointsCategory.GoalCon_G, ChallengePointsCategory.GoalCon_D },
            new[] { ChallengePointsCategory.OwnGoal },
        };
        points.pointsDetails = new ChallengePlayerPointsDetails[groups.Length];
        for (int i = 0; i < groups.Length; i++)
        {
            points.pointsDetails[i] = i == 1 ? Make<ChallengePlayerPointsScoredDetails>("Goals", points.gameObject) : Make<ChallengePlayerPointsDetails>(groups[i][0].ToString(), points.gameObject);
            PointsRow(points.pointsDetails[i], groups[i]);
        }
        PointsRow(Fill(points.cardsBd).pointDetails, new[] { ChallengePointsCategory.Yellow, ChallengePointsCategory.YellowRed, ChallengePointsCategory.Red });
    }

    static void PointsRow(ChallengePlayerPointsDetails row, ChallengePointsCategory[] categories)
    {
        Set(row, "categories", new List<ChallengePointsCategory>(categories));
        Add<Button>(row.gameObject);
    }
}
