/*
 * Upgrade tab that shows or hides its whole object and turns its animation on or off through the
 * required Animator.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class UpgradeTab : AnimatorEvent 
{
	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void EnableAnimation(bool enable)
	{
		var anim = GetComponent<Animator>();
		anim.enabled = enable;
	}
}
