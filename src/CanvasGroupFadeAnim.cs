using System;
using System.Collections;
using RenneVo.Tools;
using UnityEngine;

/// <summary>
/// Fades a panel by driving its CanvasGroup alpha; the attribute guarantees the component exists,
/// so the lazy getter never returns null.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupFadeAnim : MonoBehaviour {
    CanvasGroup _canvasGroup;

    CanvasGroup canvasGroup
    {
        get {
            if (_canvasGroup == null) {
                _canvasGroup = GetComponent<CanvasGroup> ();
            }
            return _canvasGroup;
        }
    }

    public float time = 0.2f;

    public void FadeIn ()
    {
        FadeIn (null);
    }

    /// <summary>
    /// An inactive object starts from alpha 0 so it fades up from invisible; an already visible
    /// object fades from its current alpha, so repeated calls do not flicker.
    /// </summary>
    public void FadeIn (Action onComplete)
    {
        //If out then set alpha to 0
        if (!gameObject.activeInHierarchy)
        {
            canvasGroup.alpha = 0f;
        }
        //Set the Gameobject active and start the fade
        gameObject.SetActive (true);
        // A fade still running is stopped first, so a fade out cannot hide the panel afterwards.
        StopAllCoroutines ();
        // The coroutine can only start once the object is active, so SetActive must come first.
        StartCoroutine (C_FadeIn (onComplete));
    }

    public void FadeOut ()
    {
        // The parameterless overload hides the object when the fade ends; the overload taking an
        // action leaves it active.
        FadeOut (()=> 
        {
            gameObject.SetActive(false);
        });
    }

    public void FadeOut (Action onComplete)
    {
        //If active then begin the fade
        if (gameObject.activeInHierarchy)
        {
            StopAllCoroutines ();
            StartCoroutine (C_FadeOut (onComplete));
        }
        else
        {
            Debug.LogWarning("Fading out inactive gameobject", gameObject);
        }
    }

    private IEnumerator C_FadeIn (Action onComplete)
    {
        float val = canvasGroup.alpha;
        // Steps by deltaTime/time each frame, so a full fade lasts about time seconds; at 0.2 and
        // 60 fps that is about 12 frames. A time of zero makes the step infinite and ends in one
        // frame.
        while (val < 1)
        {
            val += Time.deltaTime / time;
            canvasGroup.alpha = val;
            yield return null;
        }
        // Clamps the overshoot of the last step, which can push alpha past 1.
        canvasGroup.alpha = 1;
        //Fire Action oncomplete
        if(onComplete != null) onComplete();
    }

    private IEnumerator C_FadeOut (Action onComplete)
    {
        float val = canvasGroup.alpha;
        while (val > 0)
        {
            val -= Time.deltaTime / time;
            canvasGroup.alpha = val;
            yield return null;
        }
        // Clamps the overshoot of the last step, which can push alpha below 0.
        canvasGroup.alpha = 0;
        //Fire Action oncomplete
        if (onComplete != null) onComplete();
    }
}
