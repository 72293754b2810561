/*
 * Shows the language menu. It builds a three-column grid of language buttons once, and when a
 * button is clicked it closes the window, switches the language and refreshes the visible texts
 * before resuming the game.
 */
using System.Collections;
using UnityEngine;

public class LanguageWindowController : WindowController
{
	public GameObject languageButtonEntryPrefab;

	public GameObject languageContent;

	private float langButtonStartX = 6.02f;

	private float langButtonY = -1.4f;

	private float langButtonX;

	private int langButtons;

	public string langFrench;

	public string langSpanish;

	public string langRussian;

	public string langPortuguese;

	public void SetLanguage(string languageCode)
	{
		StartCoroutine(SetLanguageRoutine(languageCode));
	}

	private IEnumerator SetLanguageRoutine(string languageCode)
	{
		// The window closes first, and the 0.35 s wait comes before the language change and the
		// text refreshes.
		DeactivateWindow();
		yield return new WaitForSeconds(0.35f);
		Singleton<GameManager>.Instance.ChangeLanguage(languageCode, true);
		// Only one headline is refreshed, chosen by whether the score display is in its rage
		// state, its zen state or neither.
		if (Singleton<Score>.Instance.ShowingRage())
		{
			Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Rage!!!"));
		}
		else if (Singleton<Score>.Instance.ShowingZen())
		{
			Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Zen."));
		}
		else
		{
			Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Throw!"));
		}
		Singleton<GameManager>.Instance.UpdateSuperSkillText();
		Singleton<GameManager>.Instance.SetTrophyButton();
		Singleton<GameManager>.Instance.UpdateGoodiesButtonText();
		// Continue closes the window again and schedules the resume.
		Continue();
	}

	private void Update()
	{
		// Space, Return and Escape all just close the menu, without changing the language.
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
		{
			Continue();
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Continue();
		}
	}

	public void Continue()
	{
		DeactivateWindow();
		// ContinueAfterMenu is called by name on the game manager 0.2 s later.
		Singleton<GameManager>.Instance.Invoke("ContinueAfterMenu", 0.2f);
	}

	private void OnEnable()
	{
		// langButtons > 0 means the grid already exists, so re-enabling the window does not
		// duplicate buttons.
		if (langButtons > 0 || languageButtonEntryPrefab == null || languageContent == null)
		{
			return;
		}
		langButtonX = langButtonStartX;
		AddLanguageButton("en", "gb", "English");
		AddLanguageButton("fi", "fi", "Suomi");
		// French, Portuguese, Russian and Spanish labels come from inspector fields instead of
		// literals.
		AddLanguageButton("fr", "fr", langFrench);
		AddLanguageButton("de", "de", "Deutsch");
		AddLanguageButton("it", "it", "Italiano");
		AddLanguageButton("no", "no", "Norsk");
		AddLanguageButton("pl", "pl", "Polski");
		AddLanguageButton("pt", "pt", langPortuguese);
		AddLanguageButton("ru", "ru", langRussian);
		AddLanguageButton("es", "es", langSpanish);
		// Swedish uses language code "sv" with the country flag "se".
		AddLanguageButton("sv", "se", "Svenska");
	}

	private void AddLanguageButton(string languageCode, string countryCode, string languageText)
	{
		GameObject gameObject = Object.Instantiate(languageButtonEntryPrefab) as GameObject;
		LanguageSelectionEntry component = gameObject.GetComponent<LanguageSelectionEntry>();
		if (component == null)
		{
			// A prefab without the entry component leaves its instance unpositioned and uncounted.
			return;
		}
		component.SetLanguage(languageCode, countryCode, languageText);
		component.langWindowController = this;
		gameObject.transform.parent = languageContent.transform;
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector3(langButtonX, langButtonY, 1f);
		langButtons++;
		// Three buttons per row: x starts at 6.02 and steps 8.57, and every third button moves the
		// next row down 2.8. The fourth button lands at (6.02, -4.2).
		if (langButtons % 3 == 0)
		{
			langButtonX = langButtonStartX;
			langButtonY += -2.8f;
		}
		else
		{
			langButtonX += 8.57f;
		}
	}
}
