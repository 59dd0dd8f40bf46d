/*
 * Slides a filters tray in and out horizontally and fades a backdrop image to match, either
 * animated or dragged by the pointer. Every step reduces the tray's x position to a normalised
 * value: 0 is fully open (x = 0) and 1 is fully closed (x = minus the width of sizeRect). OpenTray
 * and CloseTray step that value toward 0 or 1, and the drag handlers move it directly. The
 * coroutine field holds whichever animation is running, so a new animation or a press can stop it
 * first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FiltersTab : MonoBehaviour {

    [SerializeField]
    private RectTransform tray;
    [SerializeField]
    private RectTransform sizeRect;
    [SerializeField]
    private float animationTime;

    private Coroutine coroutine;
    private bool isOpen;

    [SerializeField]
    private Image backImg;

    private bool dragging;

    [SerializeField]
    private float bounceDistance = 100;
    private Vector2 currentMousePos;
    private Vector2 prevMousePos;

    /// <summary>
    /// The backdrop starts hidden, matching a tray that is expected to begin closed.
    /// </summary>
    void Start () {
        backImg.gameObject.SetActive(false);
    }

    public void Close () {
        if(coroutine != null)
        StopCoroutine(coroutine);
        coroutine = StartCoroutine(CloseTray());
    }

    /// <summary>
    /// Animates toward open. It starts from the tray's current position, so a half-open tray takes
    /// half of animationTime. Both values are snapped to exactly 0 at the end so the last frame's
    /// clamping leaves no gap.
    /// </summary>
    IEnumerator OpenTray () {
        float time = GetNormalisedPosition();
        // Each frame removes deltaTime / animationTime, so a full sweep from 1 to 0 lasts
        // animationTime seconds.
        while (time > 0) {
            time -= Time.deltaTime / animationTime;
            SetPosition(Mathf.Clamp01(time));
            SetBackTransparency(Mathf.Clamp01(time));
            yield return null;
        }
        SetPosition(0);
        SetBackTransparency(0);
    }

    /// <summary>
    /// Mirror of OpenTray toward 1 (closed). Reaching 1 also deactivates the backdrop through
    /// SetBackTransparency.
    /// </summary>
    IEnumerator CloseTray () {
        float time = GetNormalisedPosition();
        while (time < 1) {
            time += Time.deltaTime / animationTime;
            SetPosition(Mathf.Clamp01(time));
            SetBackTransparency(Mathf.Clamp01(time));
            yield return null;
        }
        SetPosition(1);
        SetBackTransparency(1);
    }

    /// <summary>
    /// For example, with a width of 400 and x = -100 this gives 0.25. Dragged past the open point
    /// (x &gt; 0) it turns negative, and OnPointerUp relies on that.
    /// </summary>
    private float GetNormalisedPosition () {
        return tray.anchoredPosition.x / -sizeRect.sizeDelta.x;
    }

    private void SetPosition (float val) {
        SetPosition(Vector2.right * val * -sizeRect.sizeDelta.x);
    }

    private void SetPosition (Vector2 pos) {
        // x may range from fully closed (-width) to bounceDistance to the right of open. That
        // extra room is the bounce that GetPull damps.
        pos.x = Mathf.Clamp(pos.x, - sizeRect.sizeDelta.x, bounceDistance);
        tray.anchoredPosition = pos;
    }

    private void SetBackTransparency ( float val ) {
        // Alpha is 1 - val, so the backdrop is opaque when the tray is open and fades as it
        // closes. At val 0.25 the alpha is 0.75.
        backImg.canvasRenderer.SetAlpha(1-val);
        backImg.gameObject.SetActive(val < 1);
    }

    #region DRAGABLE MENU

    public void OnPointerDown (BaseEventData eventData) {
        // A running open or close stops once the tray is held, as in Close.
        if(coroutine != null)
        StopCoroutine(coroutine);
        dragging = true;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, Input.mousePosition, null, out prevMousePos);
    }

    public void OnDrag (BaseEventData eventData) {
        if (dragging) {
            // The pointer is converted into this object's local space so that the delta is in the
            // same units as anchoredPosition.
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, Input.mousePosition, null, out currentMousePos);
            float val = tray.anchoredPosition.x + GetPull(currentMousePos.x - prevMousePos.x);
            SetPosition( new Vector2(val, tray.anchoredPosition.y));
            // prevMousePos is sampled again after each move, so the next call applies only the
            // movement since this frame.
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, Input.mousePosition, null, out prevMousePos);
            SetBackTransparency(GetNormalisedPosition());
        }
    }

    /// <summary>
    /// Opens if the tray is still fully closed (a tap), if it was pulled past open, or if the last
    /// pointer movement went right. Otherwise it closes.
    /// </summary>
    public void OnPointerUp (BaseEventData eventData) {
        dragging = false;
        float norm = GetNormalisedPosition();
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, Input.mousePosition, null, out currentMousePos);
        if(norm == 1 || norm < 0 || currentMousePos.x - prevMousePos.x > 0)
        coroutine = StartCoroutine(OpenTray());
        else
        coroutine = StartCoroutine(CloseTray());
    }

    /// <summary>
    /// Moving left, or moving while at or left of the open point, passes through unchanged. Moving
    /// right past open is scaled down linearly. With bounceDistance 100 at x = 50 the factor is
    /// 0.5, and at x = 100 it is 0.
    /// </summary>
    private float GetPull (float direction) {
        return direction * ((tray.anchoredPosition.x <= 0 || direction < 0) ? 1 : Mathf.Clamp01(1 - Mathf.Abs(tray.anchoredPosition.x) / bounceDistance));
    }

    #endregion
}
