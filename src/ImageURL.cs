/*
 * Loads a remote picture into the Image on the same object, showing defultSprite while loading or
 * when there is no picture. Initialise reuses a sprite already held by the PPic. Otherwise it
 * starts a coroutine that tries the disk cache in ImageDownloads, downloads with WWW when that
 * fails, and stores the result back on the PPic. The loadingImage flag drops calls made while a
 * load is running, and subclasses can override how sprites are applied.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Image))]
public class ImageURL : MonoBehaviour {

	[SerializeField]
	protected Sprite defultSprite;
	/// <summary>
	/// Fetched with GetComponent on every access rather than cached.
	/// </summary>
	protected Image image{ get { return GetComponent<Image> (); } }
	[SerializeField]
	private bool initOnEnable = true;

	private bool loadingImage;
	private PPic pPic;

	private void OnEnable(){
		// Reloads the last picture when re-enabled, since a coroutine stops when its object is
		// disabled; a load cut off that way no longer counts as running.
		loadingImage = false;
		if (initOnEnable && pPic != null && !string.IsNullOrEmpty (pPic.url)) {
			Initialise (pPic);
		}
	}

	public virtual void Initialise(PPic newPic, bool saveLocally = false){
		// A second picture requested while a download is still running is ignored, not queued.
		if (loadingImage) {
			return;
		}
		loadingImage = true;
		if (newPic == null || string.IsNullOrEmpty (newPic.url)) {
			pPic = null;
			SetDefaultSprite ();
			loadingImage = false;
			return;
		}
		// The same URL with a sprite already present just reapplies it, while a different URL
		// shows the default until the new one arrives.
		if (pPic != null) {
			if (pPic.url == newPic.url && pPic.sprite != null) {
				SetSprite (pPic.sprite);
				loadingImage = false;
				return;
			} else if (pPic.url != newPic.url) {
				SetDefaultSprite ();
			}
		}
		pPic = newPic;
		if (newPic.sprite != null) {
			SetSprite (newPic.sprite);
			loadingImage = false;
		} else {
			// StartCoroutine needs an active object; when inactive, the picture still stays in
			// pPic, so OnEnable can retry it.
			if (gameObject.activeInHierarchy) {
				StartCoroutine (SetImage (newPic.url, saveLocally, delegate(Sprite sprite) {

					newPic.sprite = sprite;
					if(sprite == null){
						SetDefaultSprite ();
					}else{
						SetSprite (sprite);
					}
					loadingImage = false;
				}));
			} else {
				Debug.LogWarning ("ImageURL is not active in hierarchy");
				loadingImage = false;
			}
		}
	}

	private IEnumerator SetImage(string url, bool save, System.Action<Sprite> onComplete){
		// When save is false the disk cache is neither read nor written.
		Sprite s = (save ? ImageDownloads.GetImage (url) : null);
		if (s == null) {
			SetDefaultSprite ();
			WWW www = new WWW (url);
			yield return www;
			if (string.IsNullOrEmpty (www.error)) {
				// Each read of www.texture makes a new texture, so it is read once.
				Texture2D texture = www.texture;
				Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0f, 0f));
				onComplete (sprite);
				// The cache is written after onComplete, so the sprite is shown before the PNG
				// encoding and file write.
				if (save) {
					ImageDownloads.AddImage (texture, url);
				}
			} else {
				onComplete (null);
			}
		} else {
			onComplete (s);
		}
	}

	protected virtual void SetSprite(Sprite s){
		image.sprite = s;
	}

	protected virtual void SetDefaultSprite(){
		if (defultSprite == null) {
			return;
		}
		image.sprite = defultSprite;
	}
}
