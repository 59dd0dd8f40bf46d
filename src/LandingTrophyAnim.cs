/*
 * Starts the trophy animation through an Animator trigger and passes the animation's end on to
 * onStartShowLogin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LandingTrophyAnim : MonoBehaviour
{
	public UnityEvent onStartShowLogin = null;

	public void Show ()
	{
		GetComponent<Animator> ().SetTrigger ("trigger");
	}

	public void AnimationFinished ()
	{
		if (onStartShowLogin != null) {
			onStartShowLogin.Invoke ();
		}
	}
}
