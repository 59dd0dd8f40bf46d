/*
 * Shows the current language's sprite on the attached Image, set at Start and again on each
 * language change while enabled; an out-of-range language index falls back to the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenneVo.Tools
{
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public class LocalisedImage : MonoBehaviour
	{
		[SerializeField] protected LocalisationArray_Sprite sprites;
		
		protected virtual void Start()
		{
			SetImage();
		}
		
		void OnEnable()
		{
			LanguageManager.onLanguageChanged += SetImage;
		}

		void OnDisable()
		{
			LanguageManager.onLanguageChanged -= SetImage;
		}

		protected virtual void SetImage()
		{
			GetComponent<Image>().sprite = sprites.GetItem();
		}
	}
}
