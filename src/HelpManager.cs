/*
 * Opens the help panel that matches the current navigation scene and state, as a persistent
 * singleton that is found in the scene or spawned from the HelpAndTutorial resource. Show looks up
 * a HelpScreenDict entry, replaces any earlier spawned panel with a fresh copy under helpCanvas,
 * and wires its onClose to Hide. The private Show(bool) toggles the panel and the canvas together,
 * blocks game input while help is up, and raises the static show and hide events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HelpManager : MonoBehaviour {
    public static event Action onShowHelp;
    public static event Action onHideHelp;

    [SerializeField] private List<HelpScreenDict> helpScreens = new List<HelpScreenDict>();
    [SerializeField] private Canvas helpCanvas;
    /// <summary>
    /// Holds the spawned panel copy, not the prefab, so that copy can be reused or destroyed later.
    /// </summary>
    private HelpScreenDict currentHelpScreen;

    static HelpManager _instance;
    public static HelpManager instance {
        get {
            if (!_instance) {
                _instance = FindObjectOfType<HelpManager>();

                if (!_instance) {
                    _instance = (Instantiate(Resources.Load("HelpAndTutorial") as GameObject) as GameObject).GetComponent<HelpManager>();
                }
            }
            return _instance;
        }
    }

    void Awake() {
        // The first instance survives scene loads; any later duplicate destroys itself and stops
        // there, so the help showing is left alone.
        if (!_instance) {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            if (_instance != this) {
                Destroy(gameObject);
                return;
            }
        }

        Show(false);
    }

    public void Show() {
        NavigationItem navigationItem = NavigationManager.CurrentNavItem();
        if (navigationItem == null || !navigationItem.set) {
            Debug.LogError("Showing help and Current Nav Item is not set");
            return;
        }
        // If the scene and state are the same and the spawned copy is still alive, the copy is
        // shown again and nothing new is spawned.
        if (currentHelpScreen != null && currentHelpScreen.canvasItem != null && currentHelpScreen.scene == navigationItem.scene && currentHelpScreen.state == navigationItem.state) {
            Show(true);
            return;
        }

        HelpScreenDict help = GetHelpScreen(navigationItem);
        if(help == null) {
            Debug.LogErrorFormat("No Help Screen found for Scene: {0} - State:{1}", navigationItem.scene, navigationItem.state);
            return;
        }

        if(currentHelpScreen != null) {
            Destroy(currentHelpScreen.canvasItem.gameObject);
            currentHelpScreen = null;
        }

        // Clones the prefab under the canvas; storing the clone in a new entry leaves the prefab
        // entries in helpScreens untouched.
        var obj = Instantiate(help.canvasItem,  helpCanvas.transform);
        obj.onClose = Hide;
        currentHelpScreen = new HelpScreenDict(help.scene, help.state, obj);
        Show(true);
    }

    void Show(bool show) {
        if(currentHelpScreen != null && currentHelpScreen.canvasItem != null) {
            currentHelpScreen.canvasItem.Show(show);
            helpCanvas.gameObject.SetActive(show);
            // Game input is off while help shows and comes back on when it hides.
            GameManager.AllowInput(!show);
            if (show) {
                onShowHelp?.Invoke();
            } else {
                onHideHelp?.Invoke();
            }
        }
        else {
            // With no spawned panel this falls back to the hidden state, so input is turned back
            // on.
            GameManager.AllowInput(true);
            helpCanvas.gameObject.SetActive(false);
            onHideHelp?.Invoke();
        }
    }

    public bool HasHelpCanvas() {
        var navigationItem = NavigationManager.CurrentNavItem();
        if (navigationItem == null || !navigationItem.set) {
            return false;
        }
        
        // Uses the same lookup as Show, including the Default fallback, but spawns nothing.
        HelpScreenDict help = GetHelpScreen(navigationItem);
        return help != null;
    }

    public void Hide() {
        Show(false);
    }

    HelpScreenDict GetHelpScreen(NavigationItem navItem) {
        // Tries an exact scene and state match first; for example, a state S with no entry falls
        // back to the scene's Default entry, and null is returned if that is missing too or if the
        // state is already Default.
        HelpScreenDict help = helpScreens.Find(temp => temp.scene == navItem.scene && temp.state == navItem.state);
        if(help == null && navItem.state != NavigationState.Default) {
            help = helpScreens.Find(temp => temp.scene == navItem.scene && temp.state == NavigationState.Default);
        }
        return help;
    }
}
