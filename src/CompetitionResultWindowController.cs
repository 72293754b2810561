/*
 * Shows the result of the latest competition throw: the score in either the competitor heading or
 * the player heading, the current competition list, and a video button while a recording is
 * running. A running recording is stopped two seconds after the window opens, or at once when the
 * video is played. Space, Return or Escape restarts play.
 */
using System;
using System.Collections;
using UnityEngine;

public class CompetitionResultWindowController : WindowController
{
	public MenuHighScoreList highScoreList;
	public GameObject buttonsContainer;
	public GameObject continueButton;
	public GameObject videoButton;
	public GameObject novideoButton;
	public tk2dTextMesh competitorResultHeading;
	public tk2dTextMesh playerResultHeading;

	private enum HighScoreListType
    {
		/// <summary>
		/// Only one list type exists, so SetHighscoreList always shows CurrentCompetitionTop.
		/// </summary>
		CompetitionTop
	}

	private HighScoreListType shownHighscoreList;

	private void OnEnable()
    {
		UpdateWindow();
	}

	public void UpdateWindow()
    {
        GameManager gm = GameManager.Instance;

		float score = Singleton<Score>.Instance.score;

		// Exactly one heading is active, and both show the score through the same localized
		// template.
		if (gm.IsCompetitorsTurn())
        {
			competitorResultHeading.text = STools.GetTextValue("Result_Result x meters", score, 2);
			competitorResultHeading.gameObject.SetActive(true);
			playerResultHeading.gameObject.SetActive(false);
		}
		else
        {
			playerResultHeading.text = STools.GetTextValue("Result_Result x meters", score, 2);
			competitorResultHeading.gameObject.SetActive(false);
			playerResultHeading.gameObject.SetActive(true);
		}

		// Show video button only while recording
		if (Everyplay.IsRecording()) {
			videoButton.SetActive(true);
			novideoButton.SetActive(false);

			StartCoroutine(StopRecordingRoutine());
		}
		else {
			videoButton.SetActive(false);
			novideoButton.SetActive(true);
		}

		// Disable video while competitor's turn
		if (gm.IsCompetitorsTurn()) {
			videoButton.SetActive(false);
			novideoButton.SetActive(false);
		}

		SetHighscoreList();
	}


	private IEnumerator StopRecordingRoutine()
    {
		yield return new WaitForSeconds(2.0f);
		StopRecording();
	}

	private void StopRecording()
	{
		// Checked again because the recording may already have stopped, e.g. when ShowVideo ran
		// before the 2 s timer; the score goes into the metadata with two decimals.
		if(Everyplay.IsRecording())
		{
			Everyplay.SetMetadata("score", String.Format("{0:0.00}", Score.Instance.score));
			GameManager.Instance.StopEveryplayRecording();
		}
	}
	
	public void ShowVideo()
    {
		// Stops the recording before playing the last one, and logs an analytics event carrying
		// gameStartCount.
		StopRecording();
		GA.API.Design.NewEvent("Video:PlayCompetition", GameManager.Instance.gameStartCount);
		Everyplay.PlayLastRecording();
	}

	public void SetHighscoreList()
    {
        GameManager gm = GameManager.Instance;

		if(shownHighscoreList == HighScoreListType.CompetitionTop)
			highScoreList.SetEntries(gm.CurrentCompetitionTop, null);
	}

	private void ShareResults()
    {
		if (GameManager.Instance.watermarkText != null) {
			GameManager.Instance.watermarkText.SetActive(true);
		}
		buttonsContainer.SetActive(false);
		GameManager.Instance.ShareCompetitionResultsScreenshot();
	}

	public void ShareResultsCompleted()
    {
		buttonsContainer.SetActive(true);
		if (GameManager.Instance.watermarkText != null) {
			GameManager.Instance.watermarkText.SetActive(false);
		}
	}

	private void Update()
    {
		if(Input.GetKeyDown(KeyCode.Space) 
			|| Input.GetKeyDown(KeyCode.Return) 
			|| Input.GetKeyDown(KeyCode.Escape))
        {
			Continue();
		}
	}

	private void Continue()
    {
		GameManager.Instance.RestartNow();
	}
}
