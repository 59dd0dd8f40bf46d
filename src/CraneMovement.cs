/*
 * Pauses and resumes this object's Animator at random 5 to 8 second intervals, and fires the
 * "trolley" trigger on every second TriggerTrolley call.
 */
using UnityEngine;

public class CraneMovement : MonoBehaviour {
    private int trigger = 0;

    private Animator animator {
        get { return GetComponent<Animator>(); }
    }

    private void Start() {
        Invoke("TriggerPause", Random.Range(5f, 8f));
    }

    private void TriggerPause() {
        // Flips speed between 1 and 0: (1+1)%2 gives 0 (paused), (0+1)%2 gives 1 (running).
        animator.speed = (animator.speed+1) % 2;
        Invoke("TriggerPause", Random.Range(5f, 8f));
    }

    public void TriggerTrolley() {
        // Alternates 0 and 1, so only the 1st, 3rd, 5th… calls fire the trigger.
        trigger = (trigger + 1) % 2;
        if (trigger == 1) {
            animator.SetTrigger("trolley");
        }
        
    }
}
