/*
 * Shows a blocking loading overlay with a text and background colour, turns game input off while
 * it is visible and raises static show and hide events. Each show restarts a fail-safe coroutine
 * that closes the overlay after a timeout. An overlay opened for a scene change is closed by
 * SceneLoaded instead, and the fail-safe waits for as long as that scene flag stays set.
 */
using RenneVo.Tools;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour {

    [SerializeField]
    Text loadingTxt;
    [SerializeField]
    Image back;
    [SerializeField]
    float closeSafeTimer = 12, closeUnSafeTimer = 60;
    bool showingLoadNewScene;
    Color defaultBackCol;
    float startedShowingTime;
    Coroutine closeLoadingCoroutine;

    public static event System.Action onShowLoading;
    public static event System.Action onHideLoading;

    public void ShowLoadingNewScene()
    {
        ShowLoading("thinking", null);
        // Set after ShowLoading because ShowLoading clears the flag; while it is set the fail-safe
        // never fires.
        showingLoadNewScene = true;
    }

    public void SceneLoaded()
    {
        if(showingLoadNewScene)
        {
            CloseLoading();
        }
    }

    public void ShowLoading(string str = "thinking", Color? backCol = null, bool safety = true)
    {
        GameManager.AllowInput(false);
        // Only the default text is looked up as a translation key; any other text is shown as
        // passed.
        if (str == "thinking")
        {
            str = LanguageManager.Get(str);
        }
        loadingTxt.text = str;
        startedShowingTime = Time.time;
        gameObject.SetActive(true);
        showingLoadNewScene = false;

        if (backCol != null)
        {
            back.color = (Color)backCol;
        }
        else
        {
            back.color = defaultBackCol;
        }

        SafetyChecking(safety);

        if (onShowLoading != null)
        {
            onShowLoading();
        }
    }

    public void CloseLoading()
    {
        // When GameManager does not exist, the overlay stays as it is and no hide event is raised.
        if (GameManager.exists)
        {
            closeLoadingCoroutine = null;

            gameObject.SetActive(false);
            GameManager.AllowInput(true);

            if (onHideLoading != null)
            {
                onHideLoading();
            }
        }
    }

    /// <summary>
    /// Must run before any ShowLoading without a colour, or the background is set to an
    /// uninitialised colour.
    /// </summary>
    public void Awake_LoadingScreen()
    {
        defaultBackCol = back.color;
    }

    void SafetyChecking(bool useSafe)
    {
        // Stopping the previous timer keeps one fail-safe per show, timed from the latest
        // startedShowingTime.
        if(closeLoadingCoroutine != null)
            StopCoroutine(closeLoadingCoroutine);
        closeLoadingCoroutine = StartCoroutine(CloseLoadingSafety(useSafe));
    }

    System.Collections.IEnumerator CloseLoadingSafety(bool useSafe)
    {
        float time = useSafe ? closeSafeTimer : closeUnSafeTimer;
        // Example: shown at time 100 with safety true, the loop ends once Time.time reaches 112;
        // with safety false, at 160.
        while (Time.time-time < startedShowingTime || showingLoadNewScene)
        {
            yield return null;
        }

        closeLoadingCoroutine = null;
        Debug.LogWarning("Loading Closed through FAIL SAFE");
        CloseLoading();
    }
}
