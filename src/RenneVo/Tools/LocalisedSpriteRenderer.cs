/*
 * Shows the current language's sprite on the attached SpriteRenderer, set at Start and on each
 * language change while enabled; an out-of-range index falls back to the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenneVo.Tools
{
	[RequireComponent(typeof(SpriteRenderer))]
	[ExecuteInEditMode]
	public class LocalisedSpriteRenderer : MonoBehaviour
	{
		[SerializeField] protected LocalisationArray_Sprite sprites;
		
		protected virtual void Start()
		{
			SetSprite();
		}
	
		void OnEnable()
		{
			LanguageManager.onLanguageChanged += SetSprite;
		}

		void OnDisable()
		{
			LanguageManager.onLanguageChanged -= SetSprite;
		}

		protected virtual void SetSprite()
		{
			GetComponent<SpriteRenderer>().sprite = sprites.GetItem();
		}
	}
}
