/*
 * Frames the map in the main orthographic camera and animates zooms. SetCameraPosition picks
 * portrait or landscape bounds, sizes the camera to fit them plus a strip kept for the UI canvas,
 * centres the view and passes the size and offset to PinchZoom; it runs again on each aspect-ratio
 * change. ZoomTo and ZoomOut animate the orthographic size and the position of PinchZoom's map
 * transform along animCurve, with a new zoom cancelling the running one.
 */
using System.Collections;
using UnityEngine;
using ExtensionMethods;

[RequireComponent(typeof(Camera))]
public class MapCamera : MonoBehaviour {
    #region Public Methods

    public void SetCameraPosition() {
        RectBounds bounds = OrientationManager.IsLandscape() ? landscapeBounds : portraitBounds;

        // The offset is 200 times UnitsPerPixel() times the canvas x scale; at 0.01 and scale 1
        // that adds 2 units to the height and shifts the centre up by 1.
        float canvasOffset = (Camera.main.UnitsPerPixel() * 200f) * uiCanvas.transform.localScale.x;

        float width = bounds.bounds.size.x;
        float height = bounds.bounds.size.y + canvasOffset;

        float heightSize = height * .5f;
        float widthSize = width / Camera.main.aspect * .5f;

        // orthographicSize is half the visible height, so the larger of half the height and half
        // the width over aspect wins; width 20, height 10 and aspect 1.5 give max(5, 6.67) = 6.67,
        // which makes the width fit.
        Camera.main.orthographicSize = startOrthoSize = Mathf.Max(heightSize, widthSize);

        transform.position = new Vector3(bounds.bounds.x, bounds.bounds.y + (canvasOffset / 2f), transform.position.z);

        if (GetComponent<PinchZoom>()) {
            GetComponent<PinchZoom>().Initialise(startOrthoSize, canvasOffset, mapBack);
        }
    }

    public void ZoomTo (Vector3 pos, float animTime, System.Action onComplete) {
        if (zoomAnimation != null) {
            StopCoroutine(zoomAnimation);
        }

        // The animation moves the map under the camera rather than the camera itself; the target
        // map position is pos plus the camera position. ZoomOut returns the map to the origin.
        zoomAnimation = StartCoroutine(Zoom(zoomOrthoSize, pos + transform.position, animTime, onComplete));
    }

    public void ZoomOut (float animTime, System.Action onComplete) {
        if (zoomAnimation != null) {
            StopCoroutine(zoomAnimation);
        }

        zoomAnimation = StartCoroutine(Zoom(startOrthoSize, Vector3.zero, animTime, onComplete));
    }

    private IEnumerator Zoom (float toSize, Vector3 toPos, float time, System.Action onComplete) {

        Camera mainCam = Camera.main;
        float fromSize = mainCam.orthographicSize;

        // Positions are read from and written to pinchZoom.map, so PinchZoom must be on this
        // object for zooms to work.
        Vector3 fromPos = pinchZoom.map.position;

        float val = 0f;
        while (val < 1f) {
            val += Time.deltaTime / time;

            SetCameraAnimation(mainCam, Mathf.Lerp(fromSize, toSize, animCurve.Evaluate(val)), Vector3.Lerp(fromPos, toPos, animCurve.Evaluate(val)));
            yield return null;
        }
        // val usually ends above 1, so the exact size and position are applied after the loop.
        SetCameraAnimation(mainCam, toSize, toPos);

        if (onComplete != null) {
            onComplete();
        }
    }

    private void SetCameraAnimation (Camera cam, float orthographicSize, Vector3 pos) {
        cam.orthographicSize = orthographicSize;
        pinchZoom.map.position = new Vector3(pos.x, pos.y, 0f);
    }

    #endregion

    #region Serialized Unity Inspector Fields

    [SerializeField]
    private AnimationCurve animCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [SerializeField]
    private SpriteRenderer mapBack;

    [SerializeField]
    private RectBounds portraitBounds;
    [SerializeField]
    private RectBounds landscapeBounds;
    [SerializeField]
    private Canvas uiCanvas;

    [SerializeField]
    private float zoomOrthoSize = 3f;

    #endregion


    #region Private Properties

    PinchZoom pinchZoom {
        get {
            return GetComponent<PinchZoom>();
        }
    }

    #endregion

    #region Private Non-Serialised Fields

    private float startOrthoSize;

    private Coroutine zoomAnimation;

    #endregion

    #region Unity Methods

    void Start () {
        OrientationManager.onAspectRatioChange += SetCameraPosition;
    }

    void OnDestroy () {
        if (GameManager.exists) {
            OrientationManager.onAspectRatioChange -= SetCameraPosition;
        }
    }

    #endregion
}
