/*
 * Registers the same page under two navigation states, the user's team and the opponent's team,
 * instead of the single inherited state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Navigation_ChallengeTeamView : NavigationPage {

    public override void UpdateNavigationPages () {
        NavigationManager.UpdateNavigation(new NavigationItem(this, SceneManager.GetActiveScene().name, NavigationState.Challenges_TeamUser, upgradesPerk ? perk : new Perks?(), addToQueue));
        NavigationManager.UpdateNavigation(new NavigationItem(this, SceneManager.GetActiveScene().name, NavigationState.Challenges_TeamOpponent, upgradesPerk ? perk : new Perks?(), addToQueue));
    }
}
