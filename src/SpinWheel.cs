using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prize wheel, turning its own transform. Slice i shows items[i] and sits i * 360 / count
/// degrees round from the pointer at the top, so turning the wheel by that angle brings it under
/// the pointer.
/// </summary>
public class SpinWheel : MonoBehaviour {

    [SerializeField] private WheelSlice[] slices = new WheelSlice[0];
    [SerializeField] private List<PWheelItem> items = new List<PWheelItem>();
    [SerializeField] private Sprite coinIcon = null;
    [SerializeField] private Sprite moneyIcon = null;
    [SerializeField] private Color[] backColors = new Color[] { Color.white };
    [SerializeField] private Color[] textColors = new Color[] { Color.black };
    /// <summary>
    /// Degrees per second while spinning freely; the stop eases out from this speed.
    /// </summary>
    [SerializeField] private float speed = 720f;
    [SerializeField] private int extraTurns = 2;

    private float angle;
    private float targetAngle;
    private bool hasTarget;
    private int winningSlice = -1;
    private Action<int> onStopped;
    private Coroutine spinning;

    private float sliceAngle {
        get { return 360f / Mathf.Max(1, slices.Length); }
    }

    void Start() {
        for (int i = 0; i < slices.Length && i < items.Count; i++) {
            slices[i].transform.localEulerAngles = new Vector3(0f, 0f, i * sliceAngle);
            slices[i].Set(items[i].pCoins > 0 ? coinIcon : moneyIcon, items[i], backColors[i % backColors.Length], textColors[i % textColors.Length]);
        }
    }

    /// <summary>
    /// Spins on until a slice is given.
    /// </summary>
    public void StartWheelSpin() {
        hasTarget = false;
        onStopped = null;
        if (spinning == null) {
            spinning = StartCoroutine(Spin());
        }
    }

    /// <summary>
    /// Turns at least extraTurns more times, then stops on the slice and calls onStopped with it.
    /// </summary>
    public void StartWheelSpin(int slice, Action<int> onStopped) {
        winningSlice = slice;
        this.onStopped = onStopped;
        float turn = Mathf.Repeat(slice * sliceAngle - angle, 360f);
        targetAngle = angle + turn + 360f * extraTurns;
        hasTarget = true;
        if (spinning == null) {
            spinning = StartCoroutine(Spin());
        }
    }

    /// <summary>
    /// Stops where the wheel is, without calling back.
    /// </summary>
    public void StopWheelSpin() {
        if (spinning != null) {
            StopCoroutine(spinning);
            spinning = null;
        }
        hasTarget = false;
        onStopped = null;
    }

    public PWheelItem GetWinningItem() {
        if (winningSlice < 0 || winningSlice >= items.Count) {
            return null;
        }
        return items[winningSlice];
    }

    private IEnumerator Spin() {
        while (!hasTarget) {
            SetAngle(angle + speed * Time.deltaTime);
            yield return null;
        }

        // Slows evenly from speed to a stop over the remaining turn.
        float startAngle = angle;
        float distance = targetAngle - startAngle;
        float duration = 2f * distance / speed;
        float time = 0f;
        while (time < duration) {
            time += Time.deltaTime;
            float t = Mathf.Min(time, duration);
            SetAngle(startAngle + speed * t - speed * t * t / (2f * duration));
            yield return null;
        }

        SetAngle(targetAngle);
        spinning = null;
        hasTarget = false;

        Action<int> stopped = onStopped;
        onStopped = null;
        if (stopped != null) {
            stopped(winningSlice);
        }
    }

    private void SetAngle(float value) {
        angle = Mathf.Repeat(value, 360f);
        transform.localEulerAngles = new Vector3(0f, 0f, -angle);
    }
}
