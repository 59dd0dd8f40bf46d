/*
 * Map marker that snaps to a per-level local position, switches between show and hide animator
 * triggers, and calls onClick on a single touch outside UI.
 */
using System;
using UnityEngine;

public class MapMarker : MonoBehaviour {

    public Action onClick;

    public Vector2[] yPositions;

    public void SetPosition(int buildingLevel) {
        transform.localPosition = yPositions[buildingLevel];
    }

    public void AnimateMapMarker(bool show) {
        GetComponent<Animator>().ResetTrigger(show ? "hide" : "show");
        GetComponent<Animator>().SetTrigger(show ? "show" : "hide");
    }

	void OnMouseDown() {
        // Requires exactly one touch, so plain mouse clicks are ignored.
        if(Input.touchCount == 1 && !SolmebexUtilities.IsPointerOverUIObject(Input.touches[0].position)) {
            onClick();
        }
	}

}
