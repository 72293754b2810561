/*
 * Sets up one language button: it shows the country flag if a sprite exists, sets the label and
 * name, and forwards a click to the window controller with its language code.
 */
using UnityEngine;

public class LanguageSelectionEntry : MonoBehaviour
{
	public tk2dTextMesh languageText;

	public SpriteRenderer languageFlagRenderer;

	public LanguageWindowController langWindowController;

	private string languageCode = string.Empty;

	public void SetLanguage(string languageCode, string countryCode, string languageText)
	{
		this.languageCode = languageCode;
		Sprite countryFlagSprite = Singleton<GameManager>.Instance.GetCountryFlagSprite(countryCode);
		if (countryFlagSprite == null)
		{
			languageFlagRenderer.gameObject.SetActive(false);
		}
		else
		{
			languageFlagRenderer.gameObject.SetActive(true);
			languageFlagRenderer.sprite = countryFlagSprite;
		}
		this.languageText.text = languageText;
		gameObject.name = "LanguageEntry-" + languageCode;
		// Labels longer than 8 characters get a fixed 2.5 scale, and shorter ones keep the
		// prefab's scale.
		if (languageText.Length > 8)
		{
			this.languageText.scale = new Vector3(2.5f, 2.5f, 3f);
		}
		tk2dUIItem button = gameObject.GetComponent<tk2dUIItem>();
		// Each call adds one more click handler.
		button.OnClick += ButtonClicked;
	}

	public void ButtonClicked()
	{
		// The controller is assigned by AddLanguageButton after SetLanguage; with none set, a
		// click does nothing.
		if (langWindowController != null)
		{
			langWindowController.SetLanguage(languageCode);
		}
	}
}
