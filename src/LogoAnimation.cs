/*
 * Hooks for the intro logo animation's events: it plays the ball and cheer sound effects, starts
 * random theme music, and forwards the trophy start and the animation end to two UnityEvents.
 * Start stops all sounds so the intro begins without earlier audio.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LogoAnimation : MonoBehaviour
{
	[Space]
	[SerializeField] AudioClipHolder ballSfx = null;
	[SerializeField] AudioClipHolder cheerSfx = null;

	[Space]
	public UnityEvent onAnimateTrophy = null;

	[Space]
	public UnityEvent onAnimationFinished = null;

	public void PlayBallSfx ()
	{
		MasterSoundController.instance.PlaySfx (ballSfx);
	}

	public void PlayCheerSfx ()
	{
		MasterSoundController.instance.PlaySfx (cheerSfx);
	}

	public void StartThemeMusic ()
	{
		MasterSoundController.instance.RandomMusic ();
	}

	private void Start ()
	{
		MasterSoundController.instance.StopAllSounds ();
	}

	public void StartAnimatingTrophy ()
	{
		// Listeners set in the inspector decide what starts here, such as the trophy animation.
		if (onAnimateTrophy != null) {
			onAnimateTrophy.Invoke (); 
		}
	}

	public void AnimationFinished ()
	{
		if (onAnimationFinished != null) {
			onAnimationFinished.Invoke ();
		}
	}
}
