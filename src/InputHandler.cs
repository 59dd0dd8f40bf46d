/*
 * Passes EventSystem click and drag callbacks on to static events, but only while
 * GameManager.allowInput is set and at most one touch is down. While exactly two touches are
 * present, it raises onPinch in each LateUpdate with both touches' positions and movement. The
 * pinching flag also blocks clicks until every finger has lifted.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class InputHandler : MonoBehaviour {
    public static event Action<BaseEventData> onClick;
    public static event Action<BaseEventData> onBeginDrag;
    public static event Action<BaseEventData> onDrag;
    public static event Action<BaseEventData> onEndDrag;

    public static event Action<Vector3, Vector3, Vector3, Vector3> onPinch;

    /// <summary>
    /// Set on the first two-finger frame and cleared only when the touch count returns to zero, so
    /// lifting one finger of a pinch can't register a stray click.
    /// </summary>
    bool pinching = false;

    public void OnClick (BaseEventData eventData) {
        if (Input.touchCount > 1) {
            return;
        }
        
        if (onClick != null && GameManager.allowInput && !pinching) {
            onClick(eventData);
        }
    }

    public void OnBeginDrag (BaseEventData eventData) {
        if (Input.touchCount > 1) {
            return;
        }

        if (onBeginDrag != null && GameManager.allowInput) {
            onBeginDrag(eventData);
        }
    }

    public void OnDrag (BaseEventData eventData) {
        if (Input.touchCount > 1) {
            return;
        }

        if (onDrag != null && GameManager.allowInput) { 
            onDrag(eventData);
        }
    }

    public void OnEndDrag (BaseEventData eventData) {
        if(Input.touchCount > 1) {
            return;
        }

        if (onEndDrag != null && GameManager.allowInput) {
            onEndDrag(eventData);
        }
    }

    
    void LateUpdate () {
        
        //handle pinch gesture
        if (Input.touchCount == 2 && GameManager.allowInput) {
            pinching = true;
            if (onPinch != null) {
                // Arguments are touch 0's position and per-frame delta, followed by the same pair
                // for touch 1.
                onPinch(Input.GetTouch(0).position, Input.GetTouch(0).deltaPosition, Input.GetTouch(1).position, Input.GetTouch(1).deltaPosition);
            }
        }

        if (pinching == true && Input.touchCount == 0) {
            pinching = false;
        }
    }
}
