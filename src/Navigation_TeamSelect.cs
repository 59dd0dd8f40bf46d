using UnityEngine;

/// <summary>
/// During setup this page becomes the home item for team selection; otherwise it is shown as a
/// normal page.
/// </summary>
public class Navigation_TeamSelect : NavigationPage {

    public void Initialise(bool isSettingUp) {
        if(isSettingUp)
        NavigationManager.SetHomeItem(new NavigationItem(this, SolmebexScenes.TeamSelection, upgradesPerk ? perk : new Perks?(), addToQueue));
        else
        Showing();
    }
}
