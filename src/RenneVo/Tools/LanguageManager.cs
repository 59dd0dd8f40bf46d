using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RenneVo.Tools
{
	[ExecuteInEditMode]
	public class LanguageManager : MonoBehaviour
	{
		public static event LanguageChanger onLanguageChanged;

		private static LanguageManager _instance;
		
		[SerializeField]
		private string[] myLanguages = new string[] {"English"};

		[SerializeField]
		private int m_currentLangIndex = 0;
		public int currentLangIndex
		{
			get { return m_currentLangIndex; }
		}
		public string currentLang
		{
			get { return instance.myLanguages[currentLangIndex]; }
		}

		private Dictionary<string,string> langRef;
		private Serializer<LocalisationData> _ser;
		private Serializer<LocalisationData> ser
		{
			get
			{
				if (_ser == null)
				{
					// Created on first use so a manager that never loads a language builds no
					// serializer.
					_ser = new Serializer<LocalisationData>("01234567890123456789012345678901");
				}
				return _ser;
			}
		}
		

		public bool enc = false;
		
		/// <summary>
		/// The static reference to the active LanguageManager
		/// </summary>
		public static LanguageManager instance
		{
			get
			{
				if (_instance == null)
				{
					// Lazily builds the manager from the "LanguageManager" prefab under Resources
					// when no instance exists yet, then restores the saved language.
					_instance = (Instantiate(Resources.Load("LanguageManager")) as GameObject).GetComponent<LanguageManager>();
					_instance.name = "LanguageManager";
					_instance.langRef = new Dictionary<string, string>();
					// A missing preference defaults to index 0, the first entry of myLanguages.
					if (!PlayerPrefs.HasKey("Language"))
					{
						PlayerPrefs.SetInt("Language", 0);
					}
					// This also raises onLanguageChanged, so any localised component already
					// subscribed refreshes here.
					_instance.SetLanguage(PlayerPrefs.GetInt("Language"));
				}

				return _instance;
			}
		}

		public static bool exists
		{
			get { return _instance != null; }
		}

		private void Awake()
		{
			// The first manager to wake becomes the instance; any later copy destroys its own
			// GameObject.
			if (_instance == null)
			{
				_instance = this;
				langRef = new Dictionary<string, string>();
				if (!PlayerPrefs.HasKey("Language"))
				{
					PlayerPrefs.SetInt("Language", 0);
				}
				SetLanguage(PlayerPrefs.GetInt("Language"));
			}
			else if (_instance != this)
			{
				Destroy(this.gameObject);
			}
			// Only kept across scenes in play mode, since the class also runs in the editor.
			if (Application.isPlaying)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		/// <summary>
		/// Gets the next derivative key
		/// </summary>
		/// <returns>The new key</returns>
		public string GetNewKey()
		{
			//Return if there are no keys
			if (langRef == null)
			{
				return "0";
			}

			//Parse the keys in reverse
			List<string> keys = new List<string>(langRef.Keys);
			// Reversal assumes the dictionary yields keys in insertion order, so the newest
			// numeric key is met first.
			keys.Reverse();
			int k = 0;
			foreach (string key in keys)
			{
				if (int.TryParse(key, out k))
				{
					//If the key is a number, increment it by 1 and return it
					int newKey = k + 1;
					return newKey.ToString();
				}
			}

			//If there are no numbered keys, give the first key as 0
			return k.ToString();
		}

		/// <summary>
		/// Format the text associated with the given key.
		/// </summary>
		/// <param name="key">The key for the value</param>
		/// <param name="args">An array of string that will be passed to the string.Format method as params string[] args</param>
		/// <returns>The text with format applied</returns>
		public static string Format(string key, params object[] args)
		{
			// Throws FormatException if the text holds more placeholders than args; a missing key
			// formats the empty string.
			return string.Format(Get(key), args);
		}
		
		/// <summary>
		/// Format the text associated with the given key.
		/// </summary>
		/// <param name="key">The key for the value</param>
		/// <param name="args">An array of string that will be passed to the string.Format method as params string[] args</param>
		/// <returns>The text with format applied</returns>
		public static string Format(string key, ModifierType modType, params object[] args)
		{
			return string.Format(Get(key, modType), args);
		}

		/// <summary>
		/// Gets the text associated with the given key.
		/// </summary>
		/// <param name="key">The key for the value</param>
		/// <returns>The localised text associated with the given key, or string.Empty if the key could not be found.</returns>
		public static string Get(string key)
		{
			return instance.GetText(key);
		}

		/// <summary>
		/// Gets the text associated with the given key.
		/// </summary>
		/// <param name="key">The key for the value</param>
		/// <returns>The localised text associated with the given key, or string.Empty if the key could not be found.</returns>
		public static string Get(string key, ModifierType modType)
		{
			return instance.GetText(key, modType);
		}

		/// <summary>
		/// Gets the text associated with the given key.
		/// </summary>
		/// <param name="key">The key for the value</param>
		/// <returns>The localised text associated with the given key, or string.Empty if the key could not be found.</returns>
		public string GetText(string key)
		{
			return GetText(key, ModifierType.None);
		}

		/// <summary>
		/// Gets the text associated with the given key.
		/// </summary>
		/// <param name="key">The key for the value</param>
		/// <returns>The localised text associated with the given key, or string.Empty if the key could not be found.</returns>
		public string GetText(string key, ModifierType modType)
		{
			// Empty or unknown keys yield string.Empty rather than throwing, so UI shows blank
			// text.
			if (langRef != null && !string.IsNullOrEmpty(key) && langRef.ContainsKey(key))
			{
				return ApplyModifier(langRef[key], modType);
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Use this function to set the active language in code.
		/// </summary>
		/// <param name="language">The LanguageType to set it to.</param>
		public void SetLanguage(int language)
		{
			// The index is not range-checked; an index outside myLanguages throws in currentLang.
			m_currentLangIndex = language;
			//Save the langauge
			PlayerPrefs.SetInt("Language", currentLangIndex);

			//Reset the local refrence for the active language, and reload it from the active file
			LocalisationData data = ser.LoadSerializedResource("Localisation/"+currentLang, enc);

			// If the file fails to load, the previous language's texts stay in langRef while the
			// index has already changed.
			if (data == null)
			{
				print("No "+currentLang+" File.");
			}

			else
			{
				langRef = new Dictionary<string, string>();
				for (int i = 0; i < data.items.Count; i++)
				{
					// A key that comes twice in the file keeps its last value.
					langRef[data.items[i].key] = data.items[i].value;
				}
			}

			//Call the language callback event to make sure all the localised text items are correct
			if (onLanguageChanged != null)
			{
				onLanguageChanged();
			}
		}

		//Check if the instance is ready
		public static bool IsInstanceReady()
		{
			return _instance != null;
		}

		/// <summary>
		/// Null or empty strings are returned unchanged. Case mapping uses the current culture.
		/// </summary>
		public static string ApplyModifier(string str, ModifierType modType)
		{
			if (!string.IsNullOrEmpty(str))
			{
				switch (modType)
				{
					case ModifierType.LowerCase:
						str = str.ToLower();
						break;
					case ModifierType.UpperCase:
						str = str.ToUpper();
						break;
					case ModifierType.Title:
						// ToTitleCase leaves all-upper words as they are, so "FC united" becomes
						// "FC United".
						str = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str);
						break;
					case ModifierType.FirstCapital:
						// Lowercases the rest and capitalises only the first character, e.g.
						// "hELLO world" becomes "Hello world".
						char[] chArr = str.ToLower().ToCharArray();
						chArr[0] = char.ToUpper(str[0]);
						str = new string(chArr);
						break;
				}
			}

			return str;
		}
	}

	#region Localisation Data

	[Serializable]
	public class LocalisationData
	{
		public List<LocalisationItem> items = new List<LocalisationItem>();

		public LocalisationData ()
		{
			items = new List<LocalisationItem>();
		}

		public LocalisationData (Dictionary<string,string> data)
		{
			items = new List<LocalisationItem>();
			foreach (KeyValuePair<string,string> entry in data)
			{
				items.Add(new LocalisationItem(entry.Key, entry.Value));
			}
		}
	}

	[Serializable]
	public class LocalisationItem
	{
		public string key;
		public string value;
		public DuplicateState duplicateState;

		public LocalisationItem ()
		{
			key = string.Empty;
			value = string.Empty;
			duplicateState = DuplicateState.None;
		}

		public LocalisationItem (string key, string value)
		{
			this.key = key;
			this.value = value;
			duplicateState = DuplicateState.None;
		}
	}

	#endregion
	
	[Serializable]
	public class LocalisationArray<T>
	{
		public T[] items;

		public LocalisationArray(params T[] items)
		{
			this.items = items;
		}
		
		public LocalisationArray()
		{
			items = new T[1];
		}

		private T GetDefault()
		{
			if (items == null || items.Length <= 0)
				return default(T);
			return items[0];
		}
		public T GetItem()
		{
			int index = LanguageManager.instance.currentLangIndex;
			// The array is indexed by language index, so its order must match myLanguages; missing
			// entries fall back to the first one.
			if (index < 0 || items == null || index >= items.Length)
				return GetDefault();
			return items[index];
		}
	}

	[Serializable]
	public class LocalisationArray_Sprite : LocalisationArray<Sprite>
	{
		
	}
}
