/*
 * Fades a CanvasGroup in and out over animTime seconds, activating the object before a fade-in and
 * deactivating it when a fade-out ends. Each call stops any running fade first, so the latest
 * request wins, and Hide skips the animation and sets the alpha to zero at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(CanvasGroup))]
public class TutorialTextBox : MonoBehaviour {

	protected const float animTime = 0.1f;

	private CanvasGroup _canvasGroup;
	private CanvasGroup canvasGroup{
		get{
			if (_canvasGroup == null) {
				_canvasGroup = GetComponent<CanvasGroup> ();
			}
			return _canvasGroup;
		}
	}
	private Coroutine coroutine;

	public void Hide(){
		if (coroutine != null) {
			StopCoroutine (coroutine);
		}
		canvasGroup.alpha = 0;
		gameObject.SetActive (false);
	}

	public void FadeIn(){
		if (coroutine != null) {
			StopCoroutine (coroutine);
		}
		gameObject.SetActive (true);
		coroutine = StartCoroutine (FadeInCR());
	}

	public void FadeOut(){
		if (coroutine != null) {
			StopCoroutine (coroutine);
		}
		// An inactive object cannot start a coroutine, so fading out a box that is already hidden
		// does nothing.
		if (gameObject.activeInHierarchy) {
			coroutine = StartCoroutine (FadeOutCR());
		}
	}

	private IEnumerator FadeInCR(){
		// Starting from the current alpha lets an interrupted fade carry on; for example, from 0.5
		// at 60 frames per second each step adds about 0.167, so alpha shows 0.5, 0.667 and 0.833
		// before ending at 1.
		float val = Mathf.Clamp01 (canvasGroup.alpha);
		while (val < 1) {
			canvasGroup.alpha = val;
			val += (Time.deltaTime / animTime);
			yield return new WaitForEndOfFrame (); 
		}
		canvasGroup.alpha = 1;
	}

	private IEnumerator FadeOutCR(){
		float val = Mathf.Clamp01 (canvasGroup.alpha);
		while (val > 0) {
			canvasGroup.alpha = val;
			val -= (Time.deltaTime / animTime);
			yield return new WaitForEndOfFrame (); 
		}
		canvasGroup.alpha = 0;
		gameObject.SetActive (false);
	}
}
