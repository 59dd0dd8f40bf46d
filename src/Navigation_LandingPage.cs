/*
 * On start, registers this page as NavigationManager's home item for the Landing scene, with a
 * null third argument.
 */
using UnityEngine;

public class Navigation_LandingPage : NavigationPage {
    void Start () {
        NavigationItem item = new NavigationItem(this, SolmebexScenes.Landing, null, addToQueue: addToQueue);
        NavigationManager.SetHomeItem(item);
    }
}
