/*
 * Polls input each frame and passes the first touch, or the left mouse button when no touch
 * exists, to Begin on press and End on release. Begin stores the start point and time, which End
 * reads to drop short drags, derive velocity and direction, and raise OnSwipeDetected.
 */
using System;
using UnityEngine;

/// <summary>
/// Turns a touch or mouse drag into one of eight directions when it is released, with its
/// velocity in pixels per second.
/// </summary>
public class SwipeManager : MonoBehaviour {

    public static event Action<Swipe, Vector2> OnSwipeDetected;

    [SerializeField]
    private float minSwipeLength = 100f;

    private bool dragging;
    private Vector2 startPosition;
    private float startTime;

    void Update() {
        if (Input.touchCount > 0) {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began) {
                Begin(touch.position);
            } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                End(touch.position);
            }
        } else if (Input.GetMouseButtonDown(0)) {
            Begin(Input.mousePosition);
        } else if (Input.GetMouseButtonUp(0)) {
            End(Input.mousePosition);
        }
    }

    private void Begin(Vector2 position) {
        dragging = true;
        startPosition = position;
        startTime = Time.unscaledTime;
    }

    private void End(Vector2 position) {
        if (!dragging) {
            return;
        }
        dragging = false;

        Vector2 delta = position - startPosition;
        // Only the straight distance counts, so a 60-pixel drag under the default 100 raises
        // nothing.
        if (delta.magnitude < minSwipeLength) {
            return;
        }

        // A floor of 0.01 s prevents division by zero when press and release land in one frame.
        // For example, 300 pixels right over 0.5 s gives (600, 0).
        Vector2 velocity = delta / Mathf.Max(Time.unscaledTime - startTime, 0.01f);
        if (OnSwipeDetected != null) {
            OnSwipeDetected(GetDirection(delta), velocity);
        }
    }

    /// <summary>
    /// Each direction covers 45 degrees, so a straight swipe may lean 22.5 degrees either way.
    /// </summary>
    private static Swipe GetDirection(Vector2 delta) {
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        // Each 45-degree step is one sector: 30 degrees gives 0.67, which rounds to 1, UpRight.
        int sector = Mathf.RoundToInt(angle / 45f);
        switch (sector) {
            case 0: return Swipe.Right;
            case 1: return Swipe.UpRight;
            case 2: return Swipe.Up;
            case 3: return Swipe.UpLeft;
            case -1: return Swipe.DownRight;
            case -2: return Swipe.Down;
            case -3: return Swipe.DownLeft;
            // Sectors 4 and -4 both mean Left; these are angles beyond 157.5 degrees either way.
            default: return Swipe.Left;
        }
    }
}
