/*
 * Two-finger pinch zoom centred on the midpoint between the touches, added on top of the base
 * class's drag handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PinchZoomTouch : PinchZoomParent {

    private Vector3 startingPinchToWorld;

    protected override void Start() {
        base.Start();
        InputHandler.onPinch += OnPinch;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (GameManager.exists) {
            InputHandler.onPinch -= OnPinch;
        }
    }

    private void OnPinch(Vector3 touchZero, Vector3 touchZeroDelta, Vector3 touchOne, Vector3 touchOneDelta) {
        if (!interactable) {
            return;
        }
        Vector2 touchZeroPrevPos = touchZero - touchZeroDelta;
        Vector2 touchOnePrevPos = touchOne - touchOneDelta;

        float prevTouchMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
        float touchMagnitude = (touchZero - touchOne).magnitude;

        // Fingers moving apart give a negative offset and a smaller size: 200 px apart growing to
        // 250 px gives −50 × 0.03 = −1.5.
        float zoomOffset = prevTouchMagnitude - touchMagnitude;

        // The midpoint's world position is taken before and after resizing, and the map shifts by
        // the difference so the pinched spot stays put.
        startingPinchToWorld = myCamera.ScreenToWorldPoint((touchZero + touchOne) / 2);
        myCamera.orthographicSize = Mathf.Clamp(myCamera.orthographicSize + zoomOffset * pinchZoom.orthoZoomSpeed, pinchZoom.maxZoom, pinchZoom.minZoom);
        Vector3 finalPinchToWorld = myCamera.ScreenToWorldPoint((touchZero + touchOne) / 2);
        pinchZoom.map.position = pinchZoom.CheckInBounds(pinchZoom.map.position + finalPinchToWorld - startingPinchToWorld, true);
        // Unlike the mouse path, this fires even when clamping left the size unchanged.
        if(onZoomedOrMoved != null) {
            onZoomedOrMoved();
        }
    }
}
