/*
 * Fills a sibling TextMeshPro component with the localised string for its key and case modifier.
 * The text is rewritten at Start, on enable, when Key is set and on each language change while
 * enabled; an unknown or empty key gives empty text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RenneVo.Tools
{
	[AddComponentMenu("UI/Localised TMP")]
	[ExecuteInEditMode]
	[RequireComponent(typeof(TMP_Text))]
	public class LocalisedTextMeshPro : MonoBehaviour
	{
		public ModifierType Modifier = ModifierType.None;

		private TMP_Text _tmp;
		/// <summary>
		/// Looked up lazily and cached after the first lookup, so repeated rewrites skip
		/// GetComponent.
		/// </summary>
		private TMP_Text tmp
		{
			get
			{
				if (_tmp == null)
				{
					_tmp = GetComponent<TMP_Text>();
				}
				return _tmp;
			}
		}

		[SerializeField] private string key;

		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
				ReWriteText();
			}
		}

		void Replace (string placeholder, string actualText)
		{
			tmp.text = tmp.text.Replace("{{" + placeholder + "}}", actualText);
		}

		protected void Start()
		{
			ReWriteText();
		}

		protected void OnEnable()
		{
			// Subscribed only while enabled; a language change while disabled is applied on
			// re-enable.
			LanguageManager.onLanguageChanged += ReWriteText;
			ReWriteText();
		}

		protected void OnDisable()
		{
			LanguageManager.onLanguageChanged -= ReWriteText;
		}

		public void ReWriteText()
		{
			tmp.text = LanguageManager.instance.GetText(key, Modifier);
		}
	}
}
