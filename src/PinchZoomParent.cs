/*
 * Base for the map input controllers: it turns InputHandler drag events into map pans, clamped by
 * PinchZoom and damped by its inertia, and bounces the map back on release. SetInteractable(false)
 * makes every drag handler return early.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using ExtensionMethods;

[RequireComponent(typeof(PinchZoom))]
public class PinchZoomParent : MonoBehaviour {

    protected Vector3 dragOrigin;
    protected Vector3 prevMousePos;
    protected PinchZoom pinchZoom;
    protected Action onZoomedOrMoved;
    protected bool dragging;
    protected bool interactable = true;

    protected Camera myCamera {
        get {
            return GetComponent<Camera>();
        }
    }

    public void Initialise(Action onZoomedOrMoved) {
        pinchZoom = GetComponent<PinchZoom>();
        this.onZoomedOrMoved = onZoomedOrMoved;
    }

    public void SetInteractable(bool interactable) {
        this.interactable = interactable;
    }

    protected virtual void Start() {
        InputHandler.onBeginDrag += OnBeginDrag;
        InputHandler.onDrag += OnDrag;
        InputHandler.onEndDrag += OnEndDrag;
    }

    protected virtual void OnDestroy() {
        if (GameManager.exists) {
            InputHandler.onBeginDrag -= OnBeginDrag;
            InputHandler.onDrag -= OnDrag;
            InputHandler.onEndDrag -= OnEndDrag;
        }
    }

    protected void OnBeginDrag(BaseEventData eventData) {
        if (!interactable) {
            return;
        }
        dragOrigin = Input.mousePosition;
        prevMousePos = Input.mousePosition;
    }

    protected void OnDrag(BaseEventData eventData) {
        if (!interactable) {
            return;
        }
        dragging = true;
        // The pixel delta is converted to world units, then scaled by the inertia at the position
        // it would reach, so drags slow inside the bounce band.
        Vector3 difference = (Input.mousePosition - prevMousePos) * Camera.main.UnitsPerPixel();
        difference *= pinchZoom.GetInertia(pinchZoom.map.position + difference);
        pinchZoom.map.position = pinchZoom.CheckInBounds(pinchZoom.map.position + difference);
        prevMousePos = Input.mousePosition;
        // The callback fires only once IsDragging holds, so in the mouse subclass a press without
        // movement reports nothing.
        if (onZoomedOrMoved != null && IsDragging()) {
            onZoomedOrMoved();
        }
    }

    protected void OnEndDrag(BaseEventData eventData) {
        if (!interactable) {
            return;
        }
        // Release eases the map back inside the limits before dragging is cleared.
        pinchZoom.BounceBack();
        dragging = false;
    }

    public virtual bool IsDragging() {
        return dragging;
    }
}
