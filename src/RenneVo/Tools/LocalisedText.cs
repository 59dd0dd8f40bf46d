/*
 * A Text whose content is the localised string for its key with the chosen case modifier applied.
 * It is rewritten at Start, on enable, when Key is set and on each language change while enabled;
 * an unknown or empty key gives empty text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace RenneVo.Tools
{
	[AddComponentMenu("UI/Localised Text")]
	[ExecuteInEditMode]
	public class LocalisedText : Text
	{
		public ModifierType Modifier = ModifierType.None;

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
			text = text.Replace("{{" + placeholder + "}}", actualText);
		}

		protected override void Start()
		{
			ReWriteText();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Disabled components miss language changes, so re-enabling rewrites the text too.
			LanguageManager.onLanguageChanged += ReWriteText;
			ReWriteText();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			LanguageManager.onLanguageChanged -= ReWriteText;
		}

		public void ReWriteText()
		{
			text = LanguageManager.instance.GetText(key, Modifier);
		}
	}
}
