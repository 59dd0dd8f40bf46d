/*
 * Sets the map's panning limits and adds a touch or mouse controller in Initialise. Those
 * controllers move map and resize the camera, then pass each map position through CheckInBounds,
 * which shifts the map so the camera rectangle stays inside the padded sprite rectangle.
 * GetInertia damps drags inside the bouncePadding band, and BounceBack eases the map to the
 * tighter backPadding plus bouncePadding limit after release.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class PinchZoom : MonoBehaviour {

    public Transform map;
    /// <summary>
    /// Orthographic size is clamped with maxZoom as the lower bound and minZoom as the upper, since
    /// a smaller size means a closer zoom.
    /// </summary>
    public float orthoZoomSpeed = 0.03f, moveSpeed = 0.02f, maxZoom = 3;
    [HideInInspector]
    public float minZoom;
    public Vector2 backPadding = Vector2.zero;
    public Vector2 bouncePadding = Vector2.one;
    [SerializeField]
    private AnimationCurve elasticCurve = AnimationCurve.Linear(0, 1, 1, 0);
    [SerializeField]
    private AnimationCurve bounceBackCurve = AnimationCurve.Linear(0, 0, 1, 1);
    
    private float spriteWidthHalf, spriteHeightHalf, uiProfileHeight;

    public static Action onZoomedOrMoved;

    private Camera myCamera {
        get {
            return GetComponent<Camera>();
        }
    }

    /// <summary>
    /// Touch devices get PinchZoomTouch and others get PinchZoomMouse; the callback reads
    /// onZoomedOrMoved when fired, so listeners added later still hear it.
    /// </summary>
    public void Initialise(float minZoom, float uiProfileHeight, SpriteRenderer spriteRen) {
        spriteWidthHalf = spriteRen.sprite.bounds.size.x / 2f;
        spriteHeightHalf = spriteRen.sprite.bounds.size.y / 2f;
        this.minZoom = minZoom;
        this.uiProfileHeight = uiProfileHeight;

        if (Input.touchSupported) {
            gameObject.AddComponent<PinchZoomTouch>().Initialise(() => { if (onZoomedOrMoved != null) onZoomedOrMoved(); });
        } else {
            gameObject.AddComponent<PinchZoomMouse>().Initialise(() => { if (onZoomedOrMoved != null) onZoomedOrMoved(); });
        }
    }

    public Vector3 CheckInBounds(Vector3 position, bool withBouncePadding = false) {
        return CheckInBounds(position, backPadding + (withBouncePadding ? bouncePadding : Vector2.zero));
    }

    /// <summary>
    /// Each edge is tested on its own: if the camera's right edge lies past the map's, the map
    /// moves right by the gap, and likewise for the other three. For example, a camera right edge
    /// at 5 and a map right edge at 4 shift the map 1 unit right.
    /// </summary>
    private Vector3 CheckInBounds(Vector3 mapPosition, Vector2 padding) {
        Vector2 camTopRight, camBotLeft, mapTopRight, mapBotLeft;
        CameraBounds(out camTopRight, out camBotLeft);
        MapBounds(mapPosition, out mapTopRight, out mapBotLeft, padding);

        //left, right bounds
        if (camTopRight.x > mapTopRight.x) {
            mapPosition.x += camTopRight.x - mapTopRight.x;
        } if (camBotLeft.x < mapBotLeft.x) {
            mapPosition.x -= mapBotLeft.x - camBotLeft.x;
        }
        //top, bot bounds
        if (camTopRight.y > mapTopRight.y) {
            mapPosition.y += camTopRight.y - mapTopRight.y;
        } if (camBotLeft.y < mapBotLeft.y) {
            mapPosition.y -= mapBotLeft.y - camBotLeft.y;
        }

        mapPosition.z = 0;
        return mapPosition;
    }

    /// <summary>
    /// Returns a drag multiplier from elasticCurve: the share of bouncePadding by which the camera
    /// passes an edge, clamped to 0..1, with later checks overwriting earlier ones. With
    /// bouncePadding.x at 1, a 0.25 overshoot on the right evaluates the default curve at 0.25,
    /// giving 0.75.
    /// </summary>
    public float GetInertia(Vector3 mapPosition) {
        Vector2 camTopRight, camBotLeft, mapTopRight, mapBotLeft;
        CameraBounds(out camTopRight, out camBotLeft);
        MapBounds(mapPosition, out mapTopRight, out mapBotLeft, bouncePadding);

        float percentBounceBack = 0;
        //left, right bounds
        if (camTopRight.x > mapTopRight.x) {
            percentBounceBack = Mathf.Clamp01((camTopRight.x - mapTopRight.x) / bouncePadding.x);
        }
        if (camBotLeft.x < mapBotLeft.x) {
            percentBounceBack = Mathf.Clamp01((mapBotLeft.x - camBotLeft.x) / bouncePadding.x);
        }
        //top, bot bounds
        if (camTopRight.y > mapTopRight.y) {
            percentBounceBack = Mathf.Clamp01((camTopRight.y - mapTopRight.y) / bouncePadding.y);
        }
        if (camBotLeft.y < mapBotLeft.y) {
            percentBounceBack = Mathf.Clamp01((mapBotLeft.y - camBotLeft.y) / bouncePadding.y);
        }

        return elasticCurve.Evaluate(percentBounceBack);
    }

    public void BounceBack() {
        Vector3 bounceMapDestPos = CheckInBounds(map.position, backPadding + bouncePadding);
        if (bounceMapDestPos != map.position) {
            StartCoroutine(BounceMapTrBack(0.1f, bounceMapDestPos));
        }
    }

    /// <summary>
    /// val may pass 1 on the last frame, so the final assignment lands exactly on destination.
    /// </summary>
    IEnumerator BounceMapTrBack(float time, Vector3 destination) {
        float val = 0;
        Vector3 startingPos = map.position;
        while (val < 1f) {
            val += Time.deltaTime / time;
            map.position = Vector3.Lerp(startingPos, destination, bounceBackCurve.Evaluate(val));
            yield return null;
        }
        map.position = destination;
    }

    private void CameraBounds(out Vector2 topRight, out Vector2 botLeft) {
        // Half-size of the orthographic view in world units: size 5 with aspect 0.5 gives (2.5,
        // 5).
        Vector2 halfExtents = new Vector2(myCamera.orthographicSize * myCamera.aspect, myCamera.orthographicSize);
        topRight = myCamera.transform.position + (Vector3)halfExtents;
        botLeft = myCamera.transform.position - (Vector3)halfExtents;
    }

    private void MapBounds(Vector3 mapPosition, out Vector2 topRight, out Vector2 botLeft, Vector2 padding) {
        // Padding pulls every edge inward; only the top edge is also raised by half of
        // uiProfileHeight, which lets the view reach further up.
        topRight = mapPosition + new Vector3(spriteWidthHalf - padding.x, spriteHeightHalf - padding.y + uiProfileHeight / 2f);
        botLeft = mapPosition - new Vector3(spriteWidthHalf - padding.x, spriteHeightHalf - padding.y);
    }

    public bool IsDragging() {
        return GetComponent<PinchZoomParent>().IsDragging();
    }
}
