/*
 * Detects taps on this building through InputHandler.onClick and ignores them while the main
 * camera's PinchZoom reports a drag. The pointer is turned into a world point, and the click
 * counts only when the collider found there is this object's own; MapBuilding.BuildingClicked on
 * the same object is then called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapBuildingInteraction : MonoBehaviour {

    #region Unity Methods

    protected virtual void Start () {
        InputHandler.onClick += OnClick;
    }

    protected virtual void OnDestroy () {
        if (GameManager.exists) {
            InputHandler.onClick -= OnClick;
        }
    }

    #endregion

    #region Private Non-Serialised Fields

    protected Collider2D myCollider;

    #endregion

    #region Private Methods

    private void Awake () {
        myCollider = GetComponent<Collider2D>();
    }

    private void OnClick (BaseEventData eventData) {
        if (IsDragging()) {
            return;
        }

        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // OverlapPoint returns one collider at the point, so where colliders overlap only the one
        // it returns gets the click.
        if (myCollider == Physics2D.OverlapPoint(new Vector2(point.x, point.y))) {
            BuildingClicked();
        }
    }

    protected bool IsDragging () {
        if (Camera.main.GetComponent<PinchZoom>()) {
            return Camera.main.GetComponent<PinchZoom>().IsDragging();
        }

        return false;
    }

    protected void BuildingClicked () {
        GetComponent<MapBuilding>().BuildingClicked();
    }

    #endregion
}
