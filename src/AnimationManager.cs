/*
 * Populates the scene with moving cars and buses by cloning template movers, then removes the
 * templates. For route i, carCount[i] and busCount[i] set how many clones come from
 * originalMovements[i]. Each clone's index j doubles as its spawn point, so carCount {2,0} yields
 * Car 0_0 and Car 0_1 at points 0 and 1 on route 0.
 */
using UnityEngine;

public class AnimationManager : MonoBehaviour {
    public Sprite carFront, carBack;
    public Sprite[] busFront, busBack;
    public Color[] carColors;

    public int[] carCount, busCount;

    public ObjectMovement[] originalMovements;

    void Start() {
        for (int i = 0; i < originalMovements.Length && i < carCount.Length; i++) {
            for (int j = 0; j < carCount[i]; j++) {
                ObjectMovement clone = Instantiate(originalMovements[i], transform).GetComponent<ObjectMovement>();

                clone.SetImage(carFront, carBack, 10);
                clone.name = "Car " + i + "_" + j;
                clone.SetColor(carColors[Random.Range(0, carColors.Length)]);
                clone.SetSpeed(1f);
                clone.SetSpawnPoint(j);
            }
        }

        for (int i = 0; i < originalMovements.Length && i < busCount.Length; i++) {
            for (int j = 0; j < busCount[i]; j++) {
                ObjectMovement clone = Instantiate(originalMovements[i], transform).GetComponent<ObjectMovement>();

                // The index is capped by the shorter sprite array so front and back always come
                // from the same pair.
                int random = Random.Range(0, Mathf.Min(busFront.Length, busBack.Length));
                clone.SetImage(busFront[random], busBack[random], 12);
                clone.name = "Bus " + i + "_" + j;
                clone.SetSpeed(0.8f);
                clone.SetSpawnPoint(j);
                clone.SetMoveOnCorner(0.6f);
            }
        }

        for (int i = 0; i < originalMovements.Length; i++) {
            Destroy(originalMovements[i].gameObject);
        }
    }
}
