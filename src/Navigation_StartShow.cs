/*
 * Announces this page to NavigationManager on start through the inherited Showing.
 */
using UnityEngine;

public class Navigation_StartShow : NavigationPage {
    private void Start () {
        Showing();
    }
}
