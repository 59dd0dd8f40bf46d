/*
 * Drives the counter button on one challenge row. Initialise picks the label, the colours and
 * whether a countdown runs, and Update then ticks that countdown each frame until it reaches zero.
 * The countdown is the challenge's remaining-time string parsed into a TimeSpan and measured
 * against the local clock read during Initialise. DisableTimer is the shared end state: it greys
 * the button, hides the timer and this object's Image, and stops Update.
 */
using RenneVo.Tools;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCounterBtn : MonoBehaviour
{
    [SerializeField]
    private TMP_Text btnTxt;
    [SerializeField]
    private Text timerTxt;
    [SerializeField]
    private GameObject btnShadow;
    [SerializeField]
    private GameObject timerContainer;
    [SerializeField]
    private Image btnBack;

    [SerializeField]
    private Color normalBtnColor;
    [SerializeField]
    private Color deactivatedBtnCol;

    /// <summary>
    /// The remaining time exactly as parsed; it is never decreased, because Update subtracts the
    /// elapsed time from it on every frame.
    /// </summary>
    private TimeSpan countDown;
    /// <summary>
    /// Local time at which countDown was parsed, the reference point for measuring elapsed time.
    /// </summary>
    private DateTime timeReceived;

    public void Initialise(PChallenge challenge, string myClubId, bool isCurrent, int counterCost)
    {
        bool show = true;
        // Only a current challenge can have a running countdown; a past one just shows whether it
        // was countered.
        if (isCurrent)
        {
            if (challenge.isCountered)
            {
                DisableTimer(LanguageManager.Get("countered"));
                return;
            }

            show = true;

            // The challenger cannot counter their own challenge, so the button is greyed while the
            // timer may still run.
            if (challenge.isChallenger)
            {
                btnTxt.text = LanguageManager.Get("not_countered");
                btnTxt.color = Color.black;
                btnShadow.SetActive(false);
                btnBack.color = deactivatedBtnCol;
            }
            else
            {
                btnTxt.text = LanguageManager.Format("counter_cost", "<sprite=1> " + SolmebexUtilities.MoneyToString(counterCost, true));
                btnTxt.color = Color.white;
                btnShadow.SetActive(true);
                btnBack.color = normalBtnColor;
            }

            timeReceived = DateTime.Now;

            if (show && !string.IsNullOrEmpty(challenge.timeRemainingForCounterChallenge))
            {
                // "01:30:00" parses to 1.5 hours and starts the countdown. A zero, negative or
                // unparseable value goes to the else branch. Calling Update here fills the timer
                // text straight away instead of a frame later.
                if (TimeSpan.TryParse(challenge.timeRemainingForCounterChallenge, out countDown) && countDown.TotalSeconds > 0)
                {
                    Update();
                }
                else
                {
                    // The string is parsed again only to tell a parse failure, which is logged,
                    // apart from a value that is not positive.
                    if (!TimeSpan.TryParse(challenge.timeRemainingForCounterChallenge, out countDown))
                        Debug.Log("Unable to Parse Countdown: " + challenge.timeRemainingForCounterChallenge);
                    DisableTimer(LanguageManager.Get("not_countered"));
                    show = false;
                }
            }
            else
            {
                show = false;
            }

            // With an empty time string the button keeps the label set above but loses its image
            // and timer. enabled follows show, so Update runs only while a countdown is live.
            GetComponent<Image>().enabled = show;
            timerContainer.SetActive(show);
            enabled = show;
        }
        else if (challenge.isCountered)
        {
            DisableTimer(LanguageManager.Get("countered"));
        }
        else
        {
            DisableTimer(LanguageManager.Get("not_countered"));
        }
    }

    private void Update()
    {
        // Duration makes the elapsed time positive even if the clock moves back. Example: a
        // countdown of 00:00:10, read 4 seconds after Initialise, shows "00h 00m 06s".
        TimeSpan timeCountingDown = countDown.Subtract((DateTime.Now.Subtract(timeReceived)).Duration());
        timerTxt.text = string.Format("{0:00}h {1:00}m {2:00}s", timeCountingDown.Hours, timeCountingDown.Minutes, timeCountingDown.Seconds);

        // DisableTimer sets enabled to false, so Update stops being called once the countdown runs
        // out.
        if (timeCountingDown.TotalSeconds <= 0)
        {
            DisableTimer(LanguageManager.Get("not_countered"));
        }
    }

    private void DisableTimer(string btnText)
    {
        enabled = false;
        btnTxt.text = btnText;
        btnTxt.color = Color.black;
        btnShadow.SetActive(false);
        btnBack.color = deactivatedBtnCol;
        timerContainer.SetActive(false);
        GetComponent<Image>().enabled = false;
    }
}
