/*
 * Shows a wheel prize by setting the text from a wheel item, bursting coin or money particles,
 * fading in a backdrop and scaling the panel up from zero. Continue plays the scale back down and
 * hides the popup. Initialise must run before Animate, because Animate reads the stored item.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;

using RenneVo.Tools;

public class WheelMiniGameWinnings : MonoBehaviour {
    #region Global Variables
    [SerializeField] private TextMeshProUGUI value = null;
    [SerializeField] private ParticleSystem coinsPS = null;
    [SerializeField] private ParticleSystem dollarsPS = null;
    [SerializeField] private RectTransform panel = null;
    [SerializeField] private Image back = null;
    [SerializeField] private float animationTime = 1f;

    public Action onContinue = null;

    private PWheelItem item;
    #endregion

    public void SetActive(bool active) {
        gameObject.SetActive(active);
        back.gameObject.SetActive(active);
    }

    /// <summary>
    /// Coins take priority. When pCoins is positive, money is not shown even if it is set. Sprite 0
    /// marks coins and sprite 1 marks money.
    /// </summary>
    public void Initialise(PWheelItem item) {
        this.item = item;
        string message = LanguageManager.Get("you_won") + "\n";
        if(item.pCoins > 0) {
            message = message + item.pCoins + " <sprite=0> ";
        }
        else {
            message = message + SolmebexUtilities.MoneyToString(item.pMoney, true, false) + " <sprite=1> ";
        }
        value.SetText(message);
    }

    public void Animate(Action onComplete) {
        panel.localScale = Vector3.zero;

        // If both amounts are zero, no particles are emitted.
        if(item.pCoins > 0) {
            coinsPS.Emit(250);
        }
        else if(item.pMoney > 0) {
            dollarsPS.Emit(250);
        }

        SetActive(true);
        back.canvasRenderer.SetAlpha(0f);
        back.CrossFadeAlpha(1f, animationTime * 0.5f, false);

        StartCoroutine(AnimateAll(0, 1, animationTime, onComplete));
    }

    /// <summary>
    /// Animation and local fade to manage both frame animations
    /// </summary>
    private IEnumerator AnimateAll(float from, float to, float time, Action onComplete) {
        float localFade = 0;
        while(localFade < 1) {
            // With time 1 at 60 fps, the loop takes about 60 frames. Any overshoot past 1 is
            // clamped by Lerp, then the scale is set exactly.
            localFade += (Time.deltaTime / time);
            panel.localScale = (Vector3.one * Mathf.Lerp(from, to, localFade));
            yield return null;
        }
        
        panel.localScale = (Vector3.one * to);

        if(onComplete != null) {
            onComplete();
        }
    }

    public void Continue() {
        StartCoroutine(AnimateAll(1, 0, animationTime, delegate {
            SetActive(false);
        }));
        back.CrossFadeAlpha(0f, animationTime, false);

        // Runs at once, not after the close animation. onContinue must be set before Continue is
        // called.
        onContinue();
    }
}
