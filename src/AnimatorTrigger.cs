/*
 * Fires a named trigger on the Animator attached to the same GameObject, looking the Animator up
 * once and then reusing it.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorTrigger : MonoBehaviour {
    public string triggerName;

    private Animator _animator;
    private Animator animator
    {
        get
        {
            if (_animator == null)
                _animator = GetComponent<Animator>();

            return _animator;
        }
    }

	public void Trigger()
    {
        // Nothing happens while no trigger name is set.
        if (!string.IsNullOrEmpty(triggerName) && animator)
        {
            animator.SetTrigger(triggerName);
        }
    }
}
