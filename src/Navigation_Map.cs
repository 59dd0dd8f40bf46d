/*
 * On start, registers this page as NavigationManager's home item for the Map scene, with a null
 * third argument.
 */
using UnityEngine;

public class Navigation_Map : NavigationPage {

    void Start () {
        NavigationItem item = new NavigationItem(this, SolmebexScenes.Map, null, addToQueue: addToQueue);
        NavigationManager.SetHomeItem(item);
    }

}
