/*
 * Base component that tells NavigationManager about a page. UpdateNavigationPages and Showing
 * build a NavigationItem from this page, the active scene's name, a state, the perk (only when
 * upgradesPerk is set) and addToQueue. They then pass it to UpdateNavigation or Show. Hide and
 * ShowOnBack raise events for listeners, and every method is virtual for subclasses.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NavigationPage : MonoBehaviour {

    public NavigationState state;
    public bool upgradesPerk;
    public Perks perk;
    public bool addToQueue = true;

    public event Action onHide;
    public event Action<NavigationState, NavigationItem> onBackShow;

    public virtual void UpdateNavigationPages () {
        // When upgradesPerk is false a null Perks? is passed instead of perk.
        NavigationItem item = new NavigationItem(this, SceneManager.GetActiveScene().name, state, upgradesPerk ? perk : new Perks?(), addToQueue);
        NavigationManager.UpdateNavigation(item);
    }

    public virtual void Hide () {
        if(onHide != null)
        onHide();
    }

    public virtual void ShowOnBack (NavigationState state, NavigationItem removed) {
        if(onBackShow != null)
        onBackShow(state, removed);
    }

    public virtual void Showing () {
        Showing(state);
    }

    /// <summary>
    /// Lets callers announce a state other than the page's own state field.
    /// </summary>
    public  virtual void Showing (NavigationState state) {
        NavigationItem item = new NavigationItem(this, SceneManager.GetActiveScene().name, state, upgradesPerk ? perk : new Perks?(), addToQueue);
        NavigationManager.Show(item);
    }
}
