/*
 * Moves a sprite along a list of local-space waypoints, easing its speed near each corner, and
 * swaps between front and back sprites to match its direction. Start places it at a random spawn
 * point, which is an index into the waypoint list, and aims it at the following waypoint. Each
 * Update moves it toward target. On arrival it advances targetIndex, wraps to the first waypoint
 * when circular is set, refreshes the sprite and nudges it moveOnCorner units toward the new
 * target. Without circular, target stays on the last waypoint, so the object rests there while
 * targetIndex keeps growing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectMovement : MonoBehaviour {



    #region Public Fields

    public List<Vector3> targetPosition {
        get { return m_TargetPosition; }
        set { m_TargetPosition = value; }
    }

    public List<int> spawnPoints {
        get { return m_SpawnPoints; }
        set { m_SpawnPoints = value; }
    }

    public bool circular;

    public Vector3 target;
    public Vector3 previous;

    private int targetIndex = 0;

    #endregion

    #region Serialized Unity Inspector Fields

    [SerializeField]
    private List<Vector3> m_TargetPosition = new List<Vector3>();

    [SerializeField]
    private List<int> m_SpawnPoints = new List<int>();

    [SerializeField]
    private Sprite front;

    [SerializeField]
    private Sprite back;

    [SerializeField]
    private float speed = 2f;

    [SerializeField]
    private float startEaseDist = 2f;

    [SerializeField]
    private float moveOnCorner = 0.1f;

    [SerializeField]
    private AnimationCurve cornerEaseIn = AnimationCurve.EaseInOut(0f, 0.2f, 1f, 1f);

    #endregion

    #region Private fields

    private float step;
    private float distanceTo;
    private float distanceFrom;

    #endregion

    void Start () {
        SetSpawnPoint(Random.Range(0, m_SpawnPoints.Count));
        CheckSprite();
    }

    void Update () {

        step = GetSpeed() * Time.deltaTime; // calculate distance to move
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, step);

        // Exact equality works because MoveTowards returns the target itself once the remaining
        // distance is within step.
        if (transform.localPosition == target) {
            targetIndex++;
            previous = target;

            if (m_TargetPosition.Count > targetIndex) {
                target = m_TargetPosition[targetIndex];
            } else if (circular) {
                targetIndex = 0;
                target = m_TargetPosition[0];
            }

            CheckSprite();
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, moveOnCorner);
        }
    }

    private float GetSpeed () {
        distanceTo = Vector3.Distance(transform.localPosition, target);
        distanceFrom = Vector3.Distance(previous, transform.localPosition);

        if (distanceTo >= startEaseDist && distanceFrom >= startEaseDist) {
            return speed;
        } else {
            // The end nearer to the object sets the speed. With startEaseDist 2, being 0.5 from
            // the target and 5 from the previous waypoint gives min(curve(0.25), curve(1)). With
            // the default curve the factor stays between 0.2 and 1, so the object never stops.
            return speed * Mathf.Min(cornerEaseIn.Evaluate(Mathf.Clamp01(distanceTo / startEaseDist)), cornerEaseIn.Evaluate(Mathf.Clamp01(distanceFrom / startEaseDist)));
        }
    }

    void CheckSprite () {

        // Direction is probed with a one-frame step at full speed. Right and up shows back
        // flipped, right and down shows front unflipped, left and up shows back unflipped, and
        // left and down shows front flipped.
        Vector3 nextpos = Vector3.MoveTowards(transform.localPosition, target, speed * Time.deltaTime);

        if ( nextpos.x > transform.localPosition.x) {
            if ( nextpos.y > transform.localPosition.y) {
                GetComponent<SpriteRenderer>().flipX = true;
                GetComponent<SpriteRenderer>().sprite = back;
            } else {
                GetComponent<SpriteRenderer>().flipX = false;
                GetComponent<SpriteRenderer>().sprite = front;
            }
        } else {
            if ( nextpos.y > transform.localPosition.y) {
                GetComponent<SpriteRenderer>().flipX = false;
                GetComponent<SpriteRenderer>().sprite = back;
            } else {
                GetComponent<SpriteRenderer>().flipX = true;
                GetComponent<SpriteRenderer>().sprite = front;
            }
        }
    }

    public void SetSpawnPoint (int index) {
        // The spawn index wraps by modulo, and the waypoint after the spawn point wraps to 0 at
        // the end of the list; with 5 waypoints, spawn point 4 targets waypoint 0.
        int currentSpawnPoint = m_SpawnPoints[index % m_SpawnPoints.Count];
        targetIndex = (currentSpawnPoint + 1) % (m_TargetPosition.Count);
        // previous is set to the spawn position so GetSpeed eases the start of the first leg.
        transform.localPosition = m_TargetPosition[currentSpawnPoint];
        previous = m_TargetPosition[currentSpawnPoint];
        target = m_TargetPosition[targetIndex];
    }

    public void SetImage (Sprite front, Sprite back, int renderOrder = 10) {
        this.front = front;
        this.back = back;
        GetComponent<SpriteRenderer>().sortingOrder = renderOrder;
    }

    public void SetColor (Color col) {
        GetComponent<SpriteRenderer>().color = col;
    }

    public void SetSpeed (float speed) {
        this.speed = speed;
    }

    public void SetMoveOnCorner (float val) {
        moveOnCorner = val;
    }
}
