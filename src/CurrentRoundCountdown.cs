/*
 * Shows a live countdown to the end of the current round. Start waits until the game manager's
 * user is ready. It then asks the round manager for the end time, and asks again each time the Map
 * scene loads. Update runs only while the component is enabled, so the callback enables it only
 * for a future end time and otherwise shows either the ended text or a dash.
 */
using System;
using System.Collections;
using RenneVo.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CurrentRoundCountdown : MonoBehaviour
{
    public TMP_Text value;
    
    private DateTime endTime;

    public PRound currentRound { get; private set; }

    /// <summary>
    /// Disabling first keeps Update from running before an end time has arrived.
    /// </summary>
    private IEnumerator Start()
    {
        enabled = false;
        value.text = string.Empty;

        while (GameManager.instance == null || !GameManager.instance.user.ready)
        {
            yield return new WaitForEndOfFrame();
        }

        UpdateRoundEndDate();
        SceneManager.sceneLoaded += SceneLoaded;
    }

    private void UpdateRoundEndDate()
    {
        GameManager.roundManager.UpdateCurrentRound((success, end) =>
        {
            // Unity's overloaded null check catches a callback that arrives after this object was
            // destroyed.
            if (this == null)
            {
                return;
            }

            if (success)
            {
                endTime = end;
                // Compares local time with the returned end time.
                if (DateTime.Compare(DateTime.Now, endTime) < 0)
                {
                    enabled = true;
                }
                else
                {
                    value.text = LanguageManager.Get("round_ended");
                    enabled = false;
                }
            }
            else
            {
                value.text = "-";
                enabled = false;
                Debug.LogError("Unable to get PRound");
            }
        });
    }

    private void Update()
    {
        TimeSpan timeSpan = endTime.Subtract(DateTime.Now);
        // Days are not zero-padded, e.g. 1 day 2 hours gives "1d 02h 00m 05s"; past the end the
        // round shows as ended.
        if (timeSpan < TimeSpan.Zero) { value.text = LanguageManager.Get("round_ended"); enabled = false; return; }
        value.text = string.Format("{0}d {1:00}h {2:00}m {3:00}s", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }

    private void SceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        if (scene.name == "Map")
        {
            UpdateRoundEndDate();
        }
    }

    private void OnDestroy()
    {
        if (GameManager.exists)
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }
    }
}
