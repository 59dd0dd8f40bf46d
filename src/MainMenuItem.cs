/*
 * A menu entry that tints its Image and scales itself along an AnimationCurve when the pointer
 * enters or leaves. It records pointerOver so that MainMenu can call Clicked on pointer up.
 * Clicked runs the UnityEvent assigned in the inspector, then plays the click sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

public class MainMenuItem : MonoBehaviour, IPointerClickHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool pointerOver = false;

    [SerializeField] AnimationCurve sizeOnEnter;
    [SerializeField] AnimationCurve sizeOnExit;
    [SerializeField] Image button;
    [SerializeField] Color onHover;
    private Color startingColor;
    [SerializeField, Space]UnityEvent onClick;

    private Coroutine coroutine;

    [SerializeField] float time = 0.1f;

    // Use this for initialization
    void Start()
    {
        // Kept so that pointer exit can restore the original tint after the hover colour.
        startingColor = button.color;
    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerOver = true;
        button.color = onHover;

        // Stops any running resize so the enter and exit animations never write localScale at the
        // same time.
        if (coroutine != null)
            StopCoroutine(coroutine);

        coroutine = StartCoroutine(AnimateSize(sizeOnEnter, null));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerOver = false;
        button.color = startingColor;

        if (coroutine != null)
            StopCoroutine(coroutine);

        coroutine = StartCoroutine(AnimateSize(sizeOnExit, null));
    }

    public void Clicked()
    {
        if (onClick != null)
            onClick.Invoke();

        MasterSoundController.instance.PlayClick();
    }

    IEnumerator AnimateSize(AnimationCurve curve, Action onComplete)
    {
        float val = 0;
        while (val < 1)
        {
            // Progress runs from 0 to 1 over `time` seconds. With time 0.1 at 60 fps each frame
            // adds about 0.0167/0.1 = 0.167, so the animation takes six frames.
            val += (Time.deltaTime / time);

            transform.localScale = Vector3.one * curve.Evaluate(Mathf.Clamp01(val));

            yield return null;
        }

        // Applies the curve's end value once more after the loop exits.
        transform.localScale = Vector3.one * curve.Evaluate(Mathf.Clamp01(val));

        if (onComplete != null)
            onComplete();
    }
}
