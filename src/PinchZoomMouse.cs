/*
 * Mouse-wheel zoom that keeps the world point under the cursor fixed; dragging comes from the base
 * class.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PinchZoomMouse : PinchZoomParent {

    private Vector3 startingMouseToWorld;

	void Update() {
        if (!interactable) {
            if(dragging) {
                dragging = false;
            }
            return;
        }
        if (!Mathf.Approximately(Input.mouseScrollDelta.y, 0f)) {
            if(!new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition)) {
                return;
            }
            // Scrolling up shrinks the orthographic size: size 5, delta 1 and speed 0.03 give 5 −
            // 0.3 = 4.7 before clamping.
            float orthoZoomDestination = Mathf.Clamp(myCamera.orthographicSize - Input.mouseScrollDelta.y * pinchZoom.orthoZoomSpeed * 10f, pinchZoom.maxZoom, pinchZoom.minZoom);
            if (orthoZoomDestination != myCamera.orthographicSize) {
                // The cursor's world point is sampled before and after resizing, and moving the
                // map by the difference keeps the same map point under the cursor.
                startingMouseToWorld = myCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
                myCamera.orthographicSize = orthoZoomDestination;
                Vector3 finalMouseToWorld = myCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
                pinchZoom.map.position = pinchZoom.CheckInBounds(pinchZoom.map.position + finalMouseToWorld - startingMouseToWorld, true);
                if (onZoomedOrMoved != null) {
                    onZoomedOrMoved();
                }
            }
        }
    }

    /// <summary>
    /// A drag that hasn't left its starting pixel doesn't count, so a plain click doesn't report
    /// movement.
    /// </summary>
    public override bool IsDragging() {
        if(dragging) {
            return dragOrigin != Input.mousePosition;
        }
        return false;
    }
}
