/*
 * Fades a tint image by writing a float named _Alpha on its material, not its colour, over
 * animTime seconds. Each call stops the running fade, and the object is enabled before fading in
 * and disabled after fading out. OnDestroy sets the alpha to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialTintFade : MonoBehaviour {

	[SerializeField]
	private Image tint;
	private Material m_tintMat;
	private Material tintMaterial{
		get{
			if(m_tintMat == null){
				m_tintMat = tint.material;
			}
			return m_tintMat;
		}
	}
	private Coroutine coroutine;
	[SerializeField]
	private float animTime = 0.5f;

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
		if (gameObject.activeSelf) {
			coroutine = StartCoroutine (FadeOutCR());
		}
	}

	private IEnumerator FadeInCR(){
		// The alpha is read back from the material, so a fade resumes from its current value; at
		// 60 frames per second with animTime 0.5, each step adds about 0.033, so a full fade takes
		// about 30 frames.
		float val = Mathf.Clamp01 (GetAlpha());
		while (val < 1) {
			SetAlpha(val);
			val += (Time.deltaTime / animTime);
			yield return new WaitForEndOfFrame (); 
		}
		SetAlpha(1);
	}

	private IEnumerator FadeOutCR(){
		float val = Mathf.Clamp01 (GetAlpha());
		while (val > 0) {
			SetAlpha(val);
			val -= (Time.deltaTime / animTime);
			yield return new WaitForEndOfFrame (); 
		}
		SetAlpha(0);
		gameObject.SetActive (false);
	}

	private void SetAlpha(float val){
		tintMaterial.SetFloat ("_Alpha", val);
	}

	private float GetAlpha(){
		return tintMaterial.GetFloat ("_Alpha");
	}

	private void OnDestroy(){
		// Leaves the material's alpha at zero once this object is destroyed.
		SetAlpha (0);
	}
}
