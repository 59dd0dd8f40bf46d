/*
 * Plays a one-off upgrade transition over a map building. Setup moves this object onto the
 * building and loads the previous and next level sprites into two child renderers. It also hides
 * the building's own renderer and swaps that renderer to the new sprite ahead of time, so nothing
 * changes visually when it reappears. AnimationFinished shows the building again, clears the
 * perk's justUpgraded flag, destroys this object and then invokes the callback.
 */
using UnityEngine;

public class BuildingUpgradeAnimation : MonoBehaviour {

    #region Public Methods

    public void Setup (PPerk currentPerk, MapBuilding currentBuilding, System.Action onAnimated) {
        this.currentBuilding = currentBuilding;
        this.onAnimated = onAnimated;
        this.currentPerk = currentPerk;

        // visuals is indexed by level minus one, so a perk at level 3 shows visuals[2] as next and
        // visuals[1] as previous; the perk level must be at least 2 for the previous index to
        // exist.
        nextBuilding.sprite = currentBuilding.visuals[currentPerk.level - 1];
        previousBuilding.sprite = currentBuilding.visuals[currentPerk.level - 2];

        transform.position = currentBuilding.transform.position;
        transform.localScale = Vector3.one;

        currentBuilding.spriteRenderer.enabled = false;
        currentBuilding.spriteRenderer.sprite = nextBuilding.sprite;

    }


    public void AnimationFinished () {

        if (currentBuilding && currentBuilding.spriteRenderer) {
            currentBuilding.spriteRenderer.enabled = true;
        }

        currentPerk.justUpgraded = false;
        Destroy(gameObject);

        if (onAnimated != null) {
            onAnimated();
        }
    }

    public void SpriteChanged () {

    }

    #endregion

    #region Serialized Unity Inspector Fields

    [SerializeField]
    private SpriteRenderer previousBuilding;
    [SerializeField]
    private SpriteRenderer nextBuilding;

    #endregion



    #region Private Non-Serialised Fields

    private MapBuilding currentBuilding;
    private System.Action onAnimated;
    private PPerk currentPerk;

    #endregion
}
