/*
 * Holds a map building's type, level and per-level sprites, shows the sprite for a level, fades
 * its sprite alpha and reports clicks through onBuildingClicked with its type. Awake caches the
 * SpriteRenderer and a child MapMarker, and routes marker clicks into BuildingClicked. Start adds
 * a MapBuildingInteraction, which calls BuildingClicked when a tap lands on this object's
 * collider.
 */
using System.Collections;
using UnityEngine;

public class MapBuilding : MonoBehaviour {
    #region Public Fields

    /// <summary>
    /// The type of building
    /// </summary>
    public Building type;
    
    /// <summary>
    /// Current level of the building
    /// </summary>
    public int level;

    /// <summary>
    /// An array of sprites for all the levels
    /// </summary>
    public Sprite[] visuals;

    [HideInInspector]
    public SpriteRenderer spriteRenderer;

    public MapMarker mapMarker {
        get; private set;
    }

    #endregion

    #region Public Methods

    public void SetLevel (int lev) {
        level = lev;
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Levels are 1-based: level 1 uses visuals[0], and the marker is positioned with the same
        // 0-based index.
        spriteRenderer.sprite = visuals[lev - 1];

        if (mapMarker) {
            mapMarker.SetPosition(lev - 1);
        }
    }


    public void AnimateAlpha (float alpha, float time, System.Action onComplete = null) {
        // Exact float comparison: if the alpha already equals the target, no fade starts and
        // onComplete is not invoked.
        if (spriteRenderer.color.a != alpha) {
            if (alphaAnimation != null) {
                // Stopping the running fade leaves one coroutine driving the color, and the
                // stopped fade's onComplete never fires. The new fade starts from whatever alpha
                // the old one had reached.
                StopCoroutine(alphaAnimation);
            }

            alphaAnimation = StartCoroutine(SetAlpha(alpha, time, onComplete));
        }
    }

    private IEnumerator SetAlpha (float alpha, float time, System.Action onComplete) {

        float startAlpha = spriteRenderer.color.a;
        Color col = spriteRenderer.color;

        float v = 0f;
        while (v < 1f) {
            // v advances by the fraction of the duration elapsed; with time 0.5 and a 0.1 s frame
            // it grows by 0.2, so the fade takes about five frames.
            v += Time.deltaTime / time;
            col.a = Mathf.Lerp(startAlpha, alpha, v);

            spriteRenderer.color = col;
            yield return null;
        }
        
        // v usually ends a little above 1, so the exact target alpha is written after the loop.
        col.a = alpha;
        spriteRenderer.color = col;

        if (onComplete != null) {
            onComplete();
        }
    }

    public void BuildingClicked () {
        MasterSoundController.instance.PlayClick();
        
        if (onBuildingClicked != null) {
            onBuildingClicked(type);
        }
    }

    public void AnimateMapMarker(bool show) {
        if (mapMarker) {
            mapMarker.AnimateMapMarker(show);
        }
    }

    #endregion

    #region Event Handling

    public System.Action<Building> onBuildingClicked;

    #endregion

    #region Unity Methods

    void Awake () {
        spriteRenderer = GetComponent<SpriteRenderer>();
        mapMarker = GetComponentInChildren<MapMarker>();

        if (mapMarker) {
            mapMarker.onClick = BuildingClicked;
        }
    }

    void Start () {
        gameObject.AddComponent<MapBuildingInteraction>();
    }

    #endregion

    #region Private Non-Serialised Fields

    private Coroutine alphaAnimation = null;

    #endregion
}
