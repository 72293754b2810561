/*
 * Drives a sliding rankings window that shows one of three views: the player's ranking top, the
 * league's live top, or the ranking rules. Changing view runs a coroutine that slides the window
 * up through MoveWindow, waits for that slide, switches shownInfo and refreshes the content
 * through UpdateWindow or SetHighscoreList, then slides back to activatedTargetPosition. Enabling
 * the window always resets it to the ranking top. Share hides the controls and swaps masks before
 * requesting a screenshot, and ShareCompleted puts them back.
 */
using UnityEngine;
using System;
using System.Collections;

public class TrophiesWindowController : WindowController {

	private enum ShownInfoType {
		PlayersRankingTop,
		PlayersLeagueLiveTop,
		RankingRules
	}

	public MenuHighScoreList highScoreList;
	public GameObject loginFacebookButton;
	public GameObject continueButton;
	public GameObject buttonsContainer;
	public GameObject shareButton;
	public GameObject rulesButton;
	public tk2dTextMesh headerText;
	public tk2dTextMesh infoText;
	public tk2dTextMesh finalRankingsText;
	public tk2dTextMesh nextTopButtonText;
	public tk2dUIScrollableArea scrollableArea;
	public GameObject scrollableAreaBottomMask;
	public GameObject scrollableAreaBottomMaskDuringScreenshot;
	public ScaleTextsToFit scaleTextController;

	private ShownInfoType shownInfo = ShownInfoType.PlayersRankingTop;

	public void UpdateWindow() {

		// Both list views go through SetHighscoreList. The rules view hides the list, share,
		// rules, login and final-rankings elements and shows only the info text.
		if (shownInfo == ShownInfoType.PlayersRankingTop || shownInfo == ShownInfoType.PlayersLeagueLiveTop) {

			SetHighscoreList();

		} else if (shownInfo == ShownInfoType.RankingRules) {

			shareButton.gameObject.SetActive(false);
			
			finalRankingsText.gameObject.SetActive(false);
			loginFacebookButton.SetActive(false);
			highScoreList.gameObject.SetActive(false);
			infoText.gameObject.SetActive(true);
			rulesButton.gameObject.SetActive(false);

			nextTopButtonText.text = STools.GetTextValue("Buttons_Tops");

		}
	}

	/// <summary>
	/// Converts a fixed UTC time of 15:00 to the device's local hour, returned without a leading
	/// zero; callers append ":00". At UTC+2 this returns "17".
	/// </summary>
	string GetRankingTopUpdateHour() {
		System.DateTime utcTime = new System.DateTime(2014, 8, 8, 15, 0, 0, System.DateTimeKind.Utc);
		System.DateTime localTime = utcTime.ToLocalTime();

		return "" + localTime.Hour;
	}

	IEnumerator AnimatedShowRulesRoutine() {

		// Slides 21 local units up over two thirds of moveAnimationTime, which is about 0.33 s at
		// the default 0.5.
		Vector3 moveTargetPosition = transform.localPosition;
		moveTargetPosition.y += 21f;
		StartCoroutine(MoveWindow(transform.localPosition, moveTargetPosition, true, moveAnimationTime * 0.66f, true));

		yield return new WaitForSeconds(moveAnimationTime * 0.66f);
		shownInfo = ShownInfoType.RankingRules;
		headerText.text = STools.GetTextValue("Rankings_Ranking Rules Heading", GetRankingTopUpdateHour()+":00");

		// Calculate offset so that the scroll starts from the correct point
		infoText.text = "";
		// Yielding a frame after each text change lets the mesh rebuild before its renderer bounds
		// are read.
		yield return true;


		infoText.text = STools.GetTextValue("Rankings_Rules", GetRankingTopUpdateHour()+":00");
		yield return true;

		// extents is half the size, so it is doubled to get the full text height. The extra 0.5 is
		// added as margin to the scroll length.
		float contentLength = infoText.renderer.bounds.extents.y*2;

		scrollableArea.ContentLength = contentLength + 0.5f;
		// Each time the rules are opened, scrolling restarts at the top.
		scrollableArea.Value = 0f;

		UpdateWindow();

		// Slides back to activatedTargetPosition rather than to the position the slide started
		// from.
		StartCoroutine(MoveWindow(transform.localPosition, activatedTargetPosition, true, moveAnimationTime * 0.66f, true));
	}

	void ShowRules() {
		GA.API.Design.NewEvent("League:ShowRules", GameManager.Instance.GetPlayersRankingLeague());
		StartCoroutine(AnimatedShowRulesRoutine());
	}

	/// <summary>
	/// ShareCompleted undoes each of these changes. Until it is called, the buttons stay hidden and
	/// the watermark stays shown.
	/// </summary>
	void Share() {
		GA.API.Design.NewEvent("League:Share", GameManager.Instance.GetPlayersRankingLeague());

		if (GameManager.Instance.watermarkText != null) {
			GameManager.Instance.watermarkText.SetActive(true);
		}

		buttonsContainer.SetActive(false);

		scrollableAreaBottomMask.SetActive(false);
		scrollableAreaBottomMaskDuringScreenshot.SetActive(true);

		GameManager.Instance.ShareRankingsScreenshot();
	}

	public void ShareCompleted() {
		scrollableAreaBottomMask.SetActive(true);
		scrollableAreaBottomMaskDuringScreenshot.SetActive(false);
		buttonsContainer.SetActive(true);
	
		if (GameManager.Instance.watermarkText != null) {
			GameManager.Instance.watermarkText.SetActive(false);
		}
	}

	void OnEnable() {
		// Reopening the window always starts at the ranking top, whatever view was open before.
		shownInfo = ShownInfoType.PlayersRankingTop;
		UpdateWindow();
	}

	public void SetHighscoreList() {

		GameManager gameManager = GameManager.Instance;

		// Every optional element is hidden first and then re-enabled for the chosen view, which
		// clears anything left over from the rules view.
		loginFacebookButton.SetActive(false);
		highScoreList.gameObject.SetActive(false);
		infoText.gameObject.SetActive(false);
		finalRankingsText.gameObject.SetActive(false);

		shareButton.gameObject.SetActive(true);
		rulesButton.gameObject.SetActive(true);

		nextTopButtonText.text = STools.GetTextValue("Buttons_Next Top");

		int tmpLeague = gameManager.GetPlayersRankingLeague();
		string leagueName = gameManager.GetLeagueName(tmpLeague);

		if (shownInfo == ShownInfoType.PlayersRankingTop) {
			// If PlayersRankingTop is null, the header keeps its previous text, the list stays
			// hidden and nothing is logged.
			if (gameManager.PlayersRankingTop != null) {

				headerText.text = leagueName;

				if (gameManager.playersRankingTopFetched) {
					finalRankingsText.gameObject.SetActive(true);

					// The date is formatted as day and month with trailing dots, placed between
					// the two chevron pairs.
					finalRankingsText.text = "<< " + STools.GetTextValue("Rankings_Final Rankings") + " " + gameManager.GetRankingTopDate(0).ToString("dd.MM.") + " >>";
					
					highScoreList.gameObject.SetActive(true);
					// The previous day's top is passed in alongside the current one.
					highScoreList.SetEntries(gameManager.PlayersRankingTop, gameManager.PrevDayPlayersRankingTop);
				} else {
					Debug.LogError("TrophiesWindowController::SetHighscoreList - showing players ranking league while players ranking top not fetched, this won't work!!!");
				}
	
			}

			GA.API.Design.NewEvent("League:ShowRankings", GameManager.Instance.GetPlayersRankingLeague());


		} else if (shownInfo == ShownInfoType.PlayersLeagueLiveTop) {
			if (gameManager.PlayersLeagueLiveTop != null && gameManager.playersLeagueLiveTopFetched) {
				
				headerText.text = leagueName;
				
				finalRankingsText.gameObject.SetActive(true);
				finalRankingsText.text = "<< " + STools.GetTextValue("Rankings_Todays Entries") + " >>";
				
				highScoreList.gameObject.SetActive(true);
				// The live view passes no previous-day data.
				highScoreList.SetEntries(gameManager.PlayersLeagueLiveTop, null);
				
			} else {
				Debug.LogError("TrophiesWindowController::SetHighscoreList - showing players league live status while players ranking top not fetched, this won't work!!!");
			}

			GA.API.Design.NewEvent("League:ShowLiveTop", GameManager.Instance.GetPlayersRankingLeague());
		} else {
			Debug.LogError("TrophiesWindowController::SetHighscoreListNum - showing info type " + shownInfo + " not implemented");
		}
	}
	
	public IEnumerator AnimatedToggleHighscoreList() {

		Vector3 moveTargetPosition = transform.localPosition;
		moveTargetPosition.y += 21f;
		StartCoroutine(MoveWindow(transform.localPosition, moveTargetPosition, true, moveAnimationTime * 0.66f, true));
		
		yield return new WaitForSeconds(moveAnimationTime * 0.66f);
		// Toggling goes from the ranking top to the live top. Both the live top and the rules view
		// go back to the ranking top.
		if (shownInfo == ShownInfoType.PlayersRankingTop) {
			shownInfo = ShownInfoType.PlayersLeagueLiveTop;
		} else {
			shownInfo = ShownInfoType.PlayersRankingTop;
		}

		SetHighscoreList();

		StartCoroutine(MoveWindow(transform.localPosition, activatedTargetPosition, true, moveAnimationTime * 0.66f, true));
	}

	void Update() {
		// Space, Return and Escape all act like the continue button.
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape)) {
			Continue();
		}
	}

	void ToggleHighscoreList() {
		StartCoroutine(AnimatedToggleHighscoreList());
	}

	public void Continue() {
		// The trophy button is updated before the window starts sliding out and before play
		// continues.
		GameManager.Instance.SetTrophyButton();
		DeactivateWindow();
		GameManager.Instance.ContinueAfterMenu();
	}

	void InviteFriends() {
		GameManager.Instance.InviteFriends();
	}

	void OpenRankingRules() {
		Application.OpenURL("http://game.example/ranking-rules.php?lang=" + GameManager.Instance.languageCode);
	}
}
