// Stand-in for the Smart Localization plug-in's LanguageManager: one language file a code,
// Resources/Language.<code>.json (key to text), English until another language is chosen.
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager
{
	static LanguageManager instance;
	static int instanceStart;
	Dictionary<string, object> texts;

	public static LanguageManager Instance
	{
		get
		{
			if (instance == null || instanceStart != Engine.Starts)
			{
				instanceStart = Engine.Starts;
				instance = new LanguageManager();
				instance.ChangeLanguage("en");
			}
			return instance;
		}
	}

	static TextAsset File(string languageCode) { return Resources.Load("Language." + languageCode) as TextAsset; }

	public bool IsLanguageSupported(string languageCode) { return !string.IsNullOrEmpty(languageCode) && File(languageCode) != null; }

	public void ChangeLanguage(string languageCode)
	{
		if (!IsLanguageSupported(languageCode)) return;
		texts = (Dictionary<string, object>)MiniJSON.Json.Deserialize(File(languageCode).text);
	}

	/// <summary>The text of the key in the current language; null when the language has no such key.</summary>
	public string GetTextValue(string key)
	{
		return texts != null && texts.TryGetValue(key, out object text) ? (string)text : null;
	}
}
