/*
 * On every second call of FountainLastFrame, sets the Animator's "trigger" parameter twice: once
 * immediately and once more after a random 2 to 5 second delay.
 */
using UnityEngine;

public class FountainAnimation : MonoBehaviour {

    private int trigger = 0;
    private Animator _animator;
    private Animator animator {
        get {
            if (_animator == null) {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    public void FountainLastFrame () {
        trigger = (trigger + 1) % 2;

        if (trigger == 1) {
            Trigger();
            Invoke("Trigger", Random.Range(2f, 5f));
        }
    }

    private void Trigger () {
        animator.SetTrigger("trigger");
    }
}
