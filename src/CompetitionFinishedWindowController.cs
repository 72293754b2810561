/*
 * Builds the end-of-competition screen each time its window is enabled. It reads the player's and
 * the competitor's best scores from the current competition list, writes names and scores, and
 * starts either the won or the lost presentation. Both presentations pick the player's pose by
 * thrower type and the competitor's pose and javelin from the target entry's app data, then set
 * flags and start looping music after a short delay; the won one also launches fireworks.
 * Continue, reached from the keyboard or from outside, closes the competition and restarts play.
 */
using System;
using System.Collections;
using UnityEngine;

public class CompetitionFinishedWindowController : WindowController
{
	/// <summary>
	/// Cached in OnEnable before SetWindow runs, and used by every method after that.
	/// </summary>
	private GameManager gm;

	// visualizations
	public GameObject basicPlayerWonVisualization;
	public GameObject strongPlayerWonVisualization;
	public GameObject fastPlayerWonVisualization;
	public GameObject basicPlayerLostVisualization;
	public GameObject strongPlayerLostVisualization;
	public GameObject fastPlayerLostVisualization;

	public GameObject basicCompetitorWonVisualization;
	public GameObject strongCompetitorWonVisualization;
	public GameObject fastCompetitorWonVisualization;
	public GameObject basicCompetitorLostVisualization;
	public GameObject strongCompetitorLostVisualization;
	public GameObject fastCompetitorLostVisualization;
	public GameObject competitorBasicJavelinVisualization;
	public GameObject competitorAdvancedJavelinVisualization;
	public GameObject competitorProJavelinVisualization;
	public GameObject competitorSuperJavelinVisualization;

	// flags
	public SpriteRenderer playerCountryFlag;
	public SpriteRenderer competitorCountryFlag;

	// text texts
	public tk2dTextMesh resultText;
	public tk2dTextMesh headingText;
	public tk2dTextMesh competitorNameText;
	public TextMesh competitorNameSysfont;
	public tk2dTextMesh playerNameText;
	public TextMesh playerNameSysfont;
	public tk2dTextMesh playerResultText;
	public tk2dTextMesh competitorResultText;

	// sounds
	public AudioClip happyLoop;
	public AudioClip sadLoop;

	// loss particles
	public GameObject fireworksPrefab;
	public GameObject loseParticleSystem;
	public GameObject buttonsContainer;

	/// <summary>
	/// Runs on every enable, so the screen is rebuilt for each finished competition.
	/// </summary>
	private void OnEnable()
    {
		gm = GameManager.Instance;
		SetWindow();
	}

	/// <summary>
	/// Resets every optional element, so that only what the following Set* calls enable is visible,
	/// even when the window is reused.
	/// </summary>
	private void DisableVisualizations()
    {
		basicPlayerWonVisualization.SetActive(false);
		strongPlayerWonVisualization.SetActive(false);
		fastPlayerWonVisualization.SetActive(false);
		basicPlayerLostVisualization.SetActive(false);
		strongPlayerLostVisualization.SetActive(false);
		fastPlayerLostVisualization.SetActive(false);

		basicCompetitorWonVisualization.SetActive(false);
		strongCompetitorWonVisualization.SetActive(false);
		fastCompetitorWonVisualization.SetActive(false);
		basicCompetitorLostVisualization.SetActive(false);
		strongCompetitorLostVisualization.SetActive(false);
		fastCompetitorLostVisualization.SetActive(false);
		competitorBasicJavelinVisualization.SetActive(false);
		competitorAdvancedJavelinVisualization.SetActive(false);
		competitorProJavelinVisualization.SetActive(false);
		competitorSuperJavelinVisualization.SetActive(false);

		loseParticleSystem.SetActive(false);

		playerNameText.gameObject.SetActive(false);
		playerNameSysfont.gameObject.SetActive(false);
		competitorNameText.gameObject.SetActive(false);
		competitorNameSysfont.gameObject.SetActive(false);
		playerCountryFlag.gameObject.SetActive(false);
		competitorCountryFlag.gameObject.SetActive(false);
	}

	private void SetWindow()
    {
		// Turns off the game's starting controls and restart button before the window is filled
		// in.
		GameManager.Instance.DisableStartingControls();
		GameManager.Instance.DisableRestartButton();

		DisableVisualizations();

		HighScoreList highscoreList = gm.CurrentCompetitionTop;

		// cache score type
		float playerScore = highscoreList.GetBestScore(gm.PlayerId).Value;

		// Fallbacks for modes other than VSOne. In every mode the competitor's score is then read
		// from the list by this id, replacing the 80 default.
		string competitorName = "Nobody S";
		string competitorId = "Nobody5p3c141";

		float competitorScore = 80f;

		if(gm.currentCompetitionMode == GameManager.CompetitionMode.VSOne)
        {
			competitorName = gm.targetCompetitionEntry.playerName;
			competitorId = gm.targetCompetitionEntry.playerId;
		}

		competitorScore = highscoreList.GetBestScore(competitorId).Value;

		// setting player name

		if(playerNameText.HasUnsupportedCharacters(gm.TrimName(gm.PlayerName)))
        {
			playerNameSysfont.text = gm.TrimName(gm.PlayerName);
			playerNameSysfont.gameObject.SetActive(true);
		}
		else
        {
			playerNameText.text = gm.TrimName(gm.PlayerName);
			playerNameText.gameObject.SetActive(true);
		}

		// Two decimals, e.g. 87.456 becomes 87.46 m.
		playerResultText.text = string.Format("{0:0.00}", playerScore) + " m";

		// setting competitor name

		if(competitorNameText.HasUnsupportedCharacters(competitorName))
        {
			competitorNameSysfont.text = competitorName;
			competitorNameSysfont.gameObject.SetActive(true);
		}
		else
        {
			competitorNameText.text = competitorName;
			competitorNameText.gameObject.SetActive(true);
		}

		competitorResultText.text = string.Format("{0:0.00}", competitorScore) + " m";

		// Only a strictly greater score wins, so a tie shows the lost presentation.
		if(playerScore > competitorScore)
			StartCoroutine(SetWonVisualizations());
		else
			StartCoroutine(SetLostVisualizations());
	}

	private IEnumerator SetLostVisualizations()
    {
		// Shows the lost screen; the player's pose comes from gm.currentThrowerType and the
		// competitor's from the target entry.
		headingText.text = STools.GetTextValue("Competition_Competition Lost");
		resultText.text = STools.GetTextValue("Competition_Better luck next time");

		// Defaults used outside VSOne: a basic thrower with a basic javelin and no country code.
		GameManager.ThrowerType competitorType = GameManager.ThrowerType.BasicThrower;
		GameManager.JavelinType competitorJavelin = GameManager.JavelinType.BasicJavelin;
		GameManager.ShoeType competitorShoes = GameManager.ShoeType.None;
		bool competitorRageEnabled = false;
		bool competitorZenEnabled = false;
		string competitorCountryCode = string.Empty;

		if(gm.currentCompetitionMode == GameManager.CompetitionMode.VSOne)
        {
			// App-data values are unboxed as long before the int cast, so each stored value must
			// be a boxed long or the unbox throws InvalidCastException; r and z count as enabled
			// by their presence alone.
			competitorType = (GameManager.ThrowerType)(int)(long)gm.targetCompetitionEntry.GetAppdataObject("tt");
			competitorJavelin = (GameManager.JavelinType)(int)(long)gm.targetCompetitionEntry.GetAppdataObject("jt");
			competitorShoes = (GameManager.ShoeType)(int)(long)gm.targetCompetitionEntry.GetAppdataObject("st");
			competitorRageEnabled = gm.targetCompetitionEntry.appData.ContainsKey("r");
			competitorZenEnabled = gm.targetCompetitionEntry.appData.ContainsKey("z");
			competitorCountryCode = gm.targetCompetitionEntry.GetAppdataString("cc");
		}

		// set player lost visu
		if(gm.currentThrowerType == GameManager.ThrowerType.BasicThrower)
        {
			// An unknown thrower type only logs an error and leaves that pose hidden.
			basicPlayerLostVisualization.SetActive(true);
		}
		else if(gm.currentThrowerType == GameManager.ThrowerType.StrongThrower)
        {
			strongPlayerLostVisualization.SetActive(true);
		}
		else if(gm.currentThrowerType == GameManager.ThrowerType.FastThrower)
        {
			fastPlayerLostVisualization.SetActive(true);
		}
		else
        {
			Debug.LogError("CompetitionFinishedWindow::SetLostVisualizations - current thrower type unsupported: " + gm.currentThrowerType);
		}

		// set competitor won visu
		if(competitorType == GameManager.ThrowerType.BasicThrower)
        {
			basicCompetitorWonVisualization.SetActive(true);
		}
		else if(competitorType == GameManager.ThrowerType.StrongThrower)
        {
			strongCompetitorWonVisualization.SetActive(true);
		}
		else if(competitorType == GameManager.ThrowerType.FastThrower)
        {
			fastCompetitorWonVisualization.SetActive(true);
		}
		else
        {
			Debug.LogError("CompetitionFinishedWindow::SetLostVisualizations - competitor type unsupported: " + competitorType);
		}

		if(competitorJavelin == GameManager.JavelinType.BasicJavelin)
        {
			// At most one javelin visual is enabled, matching the competitor's stored type.
			competitorBasicJavelinVisualization.SetActive(true);
		}
		else if(competitorJavelin == GameManager.JavelinType.AdvancedJavelin)
        {
			competitorAdvancedJavelinVisualization.SetActive(true);
		}
		else if(competitorJavelin == GameManager.JavelinType.ProJavelin)
        {
			competitorProJavelinVisualization.SetActive(true);
		}
		else if(competitorJavelin == GameManager.JavelinType.SuperJavelin)
        {
			competitorSuperJavelinVisualization.SetActive(true);
		}
		else
        {
			Debug.LogError("CompetitionFinishedWindow::SetLostVisualizations - competitor javelin type unsupported: " + competitorJavelin);
		}

		// set flags
		playerCountryFlag.gameObject.SetActive(true);
		playerCountryFlag.sprite = GameManager.Instance.GetCountryFlagSprite(gm.PlayerCountryCode);

		// The competitor's flag stays hidden when no country code is known.
		if (!String.IsNullOrEmpty(competitorCountryCode)) {
			competitorCountryFlag.gameObject.SetActive(true);
			competitorCountryFlag.sprite = GameManager.Instance.GetCountryFlagSprite(competitorCountryCode);
		}

		// set particle effects
		loseParticleSystem.SetActive(true);

		// have the music start a little later
		yield return new WaitForSeconds(0.7f);

		// play sounds
		audio.loop = true;
		// Starts 0.7 s after the visuals and replaces any clip on the window's AudioSource with
		// the repeating sad loop.
		audio.clip = sadLoop;
		audio.Play();

		yield break;
	}

	private IEnumerator SetWonVisualizations()
    {
		// Mirrors SetLostVisualizations with the won texts, swapped poses and fireworks in place
		// of the lose particles; here the competitor's flag is enabled even when the country code
		// is empty.
		headingText.text = STools.GetTextValue("Competition_Competition Won");
		resultText.text = STools.GetTextValue("Competition_The prize is yours");

		GameManager.ThrowerType competitorType = GameManager.ThrowerType.BasicThrower;
		GameManager.JavelinType competitorJavelin = GameManager.JavelinType.BasicJavelin;
		GameManager.ShoeType competitorShoes = GameManager.ShoeType.None;
		bool competitorRageEnabled = false;
		bool competitorZenEnabled = false;
		string competitorCountryCode = string.Empty;

		if(gm.currentCompetitionMode == GameManager.CompetitionMode.VSOne)
        {
			competitorType = (GameManager.ThrowerType)(int)(long)gm.targetCompetitionEntry.GetAppdataObject("tt");
			competitorJavelin = (GameManager.JavelinType)(int)(long)gm.targetCompetitionEntry.GetAppdataObject("jt");
			competitorShoes = (GameManager.ShoeType)(int)(long)gm.targetCompetitionEntry.GetAppdataObject("st");
			competitorRageEnabled = gm.targetCompetitionEntry.appData.ContainsKey("r");
			competitorZenEnabled = gm.targetCompetitionEntry.appData.ContainsKey("z");
			competitorCountryCode = gm.targetCompetitionEntry.GetAppdataString("cc");
		}

		// set player won visu
		if(gm.currentThrowerType == GameManager.ThrowerType.BasicThrower)
        {
			basicPlayerWonVisualization.SetActive(true);
		}
		else if(gm.currentThrowerType == GameManager.ThrowerType.StrongThrower)
        {
			strongPlayerWonVisualization.SetActive(true);
		}
		else if(gm.currentThrowerType == GameManager.ThrowerType.FastThrower)
        {
			fastPlayerWonVisualization.SetActive(true);
		}
		else
        {
			Debug.LogError("CompetitionFinishedWindow::SetWonVisualizations - current thrower type unsupported: " + gm.currentThrowerType);
		}

		// set competitor lost visu
		if(competitorType == GameManager.ThrowerType.BasicThrower)
        {
			basicCompetitorLostVisualization.SetActive(true);
		}
		else if(competitorType == GameManager.ThrowerType.StrongThrower)
        {
			strongCompetitorLostVisualization.SetActive(true);
		}
		else if(competitorType == GameManager.ThrowerType.FastThrower)
        {
			fastCompetitorLostVisualization.SetActive(true);
		}
		else
        {
			Debug.LogError("CompetitionFinishedWindow::SetWonVisualizations - competitor type unsupported: " + competitorType);
		}



		if(competitorJavelin == GameManager.JavelinType.BasicJavelin)
        {
			competitorBasicJavelinVisualization.SetActive(true);
		}
		else if(competitorJavelin == GameManager.JavelinType.AdvancedJavelin)
        {
			competitorAdvancedJavelinVisualization.SetActive(true);
		}
		else if(competitorJavelin == GameManager.JavelinType.ProJavelin)
        {
			competitorProJavelinVisualization.SetActive(true);
		}
		else if(competitorJavelin == GameManager.JavelinType.SuperJavelin)
        {
			competitorSuperJavelinVisualization.SetActive(true);
		}
		else
        {
			Debug.LogError("CompetitionFinishedWindow::SetWonVisualizations - competitor javelin type unsupported: " + competitorJavelin);
		}

		// set flags
		playerCountryFlag.gameObject.SetActive(true);
		playerCountryFlag.sprite = GameManager.Instance.GetCountryFlagSprite(gm.PlayerCountryCode);

		competitorCountryFlag.gameObject.SetActive(true);
		competitorCountryFlag.sprite = GameManager.Instance.GetCountryFlagSprite(competitorCountryCode);

		// set particle effects
		StartCoroutine(FireworksRoutine());

		// have the music start a little later
		yield return new WaitForSeconds(0.7f);

		// play sounds
		audio.loop = true;
		audio.clip = happyLoop;
		audio.Play();

		yield break;
	}

	private IEnumerator FireworksRoutine()
    {
		// Spawns five fireworks, each after a random wait of 1 to 2 s, so the show lasts about 5
		// to 10 s. Each one appears within 10 units left or right of the result text, and between
		// 1.5 below and 2.5 above it.
		int i = 0;

		while(i < 5)
        {
			yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 2.0f));

			Vector3 position = resultText.transform.position + new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-1.5f, 2.5f), 0);

			GameObject firework = Instantiate(fireworksPrefab) as GameObject;
			// Parented to the window, so the fireworks become inactive along with it.
			firework.transform.parent = this.transform;
			firework.transform.position = position;

			i++;
		}
	}

	private void Update()
    {
		// Space, Return or Escape act like the continue button.
		if(Input.GetKeyDown(KeyCode.Space)
			|| Input.GetKeyDown(KeyCode.Return)
			|| Input.GetKeyDown(KeyCode.Escape))
        {
			Continue();
		}
	}

	public void Continue()
    {
		// The turn state is read before CloseCompetition and RestartNow run and written back after
		// them, so the restarted game keeps the value from when this window was open.
		bool beforeThrowWasCompetitor = gm.IsCompetitorsTurn();

		gm.CloseCompetition();
		gm.RestartNow();

		gm.SetLastThrowWasCompetitors(beforeThrowWasCompetitor); // Order is important!
	}

	private void ShareResults()
    {
		// Shows the watermark if one exists and hides the buttons before asking GameManager for
		// the screenshot; ShareResultsCompleted undoes both.
		if (GameManager.Instance.watermarkText != null) {
			GameManager.Instance.watermarkText.SetActive(true);
		}
		buttonsContainer.SetActive(false);
		GameManager.Instance.ShareCompetitionFinishedScreenshot();
	}

	public void ShareResultsCompleted()
    {
		// Counterpart of ShareResults: restores the buttons and hides the watermark again.
		buttonsContainer.SetActive(true);
		if (GameManager.Instance.watermarkText != null) {
			GameManager.Instance.watermarkText.SetActive(false);
		}
	}
}
