/*
 * Displays one high score row. Rank, name and score each have a normal and a friend variant, and
 * each setter hides both variants before showing and filling the chosen one. The name can fall
 * back to a system font mesh.
 */
using UnityEngine;

public class MenuHighScoreListEntry : MonoBehaviour
{
	public tk2dTextMesh rankingText;

	public tk2dTextMesh rankingTextFriend;

	public tk2dTextMesh nameText;

	public TextMesh nameTextSysFont;

	public tk2dTextMesh nameTextFriend;

	public TextMesh nameTextFriendSysFont;

	public tk2dTextMesh scoreText;

	public tk2dTextMesh scoreTextFriend;

	public SpriteRenderer countryFlagRenderer;

	public GameObject upRankVisualization;

	public GameObject downRankVisualization;

	public GameObject newEntryVisualization;

	private static bool sysFontShaderChanged;

	private void Awake()
	{
		// The static flag makes this run once for all rows, and only the first row's system font
		// mesh is passed to SetSysfontShader.
		if (!sysFontShaderChanged)
		{
			Singleton<GameManager>.Instance.SetSysfontShader(nameTextSysFont);
			sysFontShaderChanged = true;
		}
	}

	public void SetRanking(int ranking, bool isFriend)
	{
		rankingText.gameObject.SetActive(false);
		rankingTextFriend.gameObject.SetActive(false);
		tk2dTextMesh tk2dTextMesh = rankingText;
		if (isFriend)
		{
			tk2dTextMesh = rankingTextFriend;
		}
		tk2dTextMesh.gameObject.SetActive(true);
		// tk2d text meshes need Commit after a text change to update what is drawn.
		tk2dTextMesh.text = ranking.ToString();
		tk2dTextMesh.Commit();
	}

	public void SetName(string name, string extra, bool isFriend)
	{
		nameTextSysFont.gameObject.SetActive(false);
		nameText.gameObject.SetActive(false);
		nameTextFriendSysFont.gameObject.SetActive(false);
		nameTextFriend.gameObject.SetActive(false);
		TextMesh textMesh = nameTextSysFont;
		tk2dTextMesh tk2dTextMesh = nameText;
		if (isFriend)
		{
			textMesh = nameTextFriendSysFont;
			tk2dTextMesh = nameTextFriend;
		}
		// Only the part before the first comma is shown, trimmed, with any non-empty extra
		// appended.
		string[] array = name.Split(',');
		string text = array[0].Trim();
		if (extra != null && extra != string.Empty)
		{
			text += extra;
		}
		// Texts the tk2d font cannot draw fall back to the system font mesh; the check uses the
		// shown text.
		if (tk2dTextMesh.HasUnsupportedCharacters(text))
		{
			textMesh.gameObject.SetActive(true);
			textMesh.text = text;
		}
		else
		{
			tk2dTextMesh.gameObject.SetActive(true);
			tk2dTextMesh.text = text;
			tk2dTextMesh.Commit();
		}
	}

	public void SetCountry(string countryCode)
	{
		// A null code hides the flag here, and the sprite lookup below then decides the final
		// state.
		if (countryCode == null)
		{
			countryFlagRenderer.gameObject.SetActive(false);
		}
		Sprite countryFlagSprite = Singleton<GameManager>.Instance.GetCountryFlagSprite(countryCode);
		if (countryFlagSprite == null)
		{
			countryFlagRenderer.gameObject.SetActive(false);
		}
		else
		{
			countryFlagRenderer.gameObject.SetActive(true);
			countryFlagRenderer.sprite = countryFlagSprite;
		}
	}

	public void SetScore(string score, bool isFriend)
	{
		scoreText.gameObject.SetActive(false);
		scoreTextFriend.gameObject.SetActive(false);
		tk2dTextMesh tk2dTextMesh = scoreText;
		if (isFriend)
		{
			tk2dTextMesh = scoreTextFriend;
		}
		tk2dTextMesh.gameObject.SetActive(true);
		tk2dTextMesh.text = score;
		tk2dTextMesh.Commit();
	}
}
