/*
 * Prepares the game scene each time it loads and keeps the scene's UI in step with the saved game
 * state. SetScene is a coroutine that resets per-turn flags. It then polls frame by frame until
 * each named scene object exists, caches references and attaches click handlers. Next it plants
 * marker flags along the throw axis, opens a new ThrowRecord, applies rage or zen goodies, places
 * the control buttons, and finally sets levelLoaded. The smaller methods cover button state, the
 * grand stand, checked copying of stored super skill data into the player, recording,
 * trophy-button league notices and league name lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public partial class GameManager : Singleton<GameManager> {

	/// <summary>
	/// Each `while` loop yields one frame until GameObject.Find returns a match, so the steps after
	/// it never run against a missing object. If a named object never appears, the coroutine stays
	/// stuck at that loop and levelLoaded is never set. The steps are ordered so that every
	/// reference is cached before a later step reads it; for example, every flag is placed relative
	/// to throwLine.
	/// </summary>
	private IEnumerator SetScene() {
		
		// Both flags are per-scene and are cleared before any yield, so nothing that runs while
		// this coroutine waits sees the previous turn's values.
		reloading = false;
		competitionModeTransitionSetThisTurn = false;
		
		SetTimeScale(1);
		
		// Camera.main can be null while the scene is still coming up, so the effect lookups are
		// guarded and simply skipped in that case; both effects start each scene disabled.
		if (Camera.main != null) {
			bloomEffect = Camera.main.GetComponent<FastBloom>();
			if (bloomEffect != null) {
				bloomEffect.enabled = false;
			}
			
			zenEffect = Camera.main.GetComponent<Vignetting>();
			if (zenEffect != null) {
				zenEffect.enabled = false;
			}
		}
		
		// The target...Entry fields that decide which leaderboard flags are placed further down
		// are read only after this call.
		UpdateTargetTopEntries();
		
		// Wait for game objects to initialize
		while(GameObject.Find("ThrowLine") == null) {
			yield return true;
		}
			
		throwLine = GameObject.Find("ThrowLine");
		
		throwLine.transform.FindChild("HelpVisualization").gameObject.SetActive(false);
		throwLine.transform.FindChild("OverstepVisualization").gameObject.SetActive(false);
		
		while(GameObject.Find("ThrowStartLine") == null) {
			yield return true;
		}
		
		throwStartLine = GameObject.Find("ThrowStartLine");
		
		throwStartLine.transform.FindChild("HelpVisualization").gameObject.SetActive(false);
		
		while(GameObject.Find("RunRightFootButton") == null) {
			yield return true;
		}
		
		rightStepButton = GameObject.Find("RunRightFootButton").GetComponent<tk2dUIItem>();
			
		while(GameObject.Find("RunLeftFootButton") == null) {
			yield return true;
		}
		
		leftStepButton = GameObject.Find("RunLeftFootButton").GetComponent<tk2dUIItem>();
		
		while(GameObject.Find("ThrowButton") == null) {
			yield return true;
		}
		
		throwButton = GameObject.Find("ThrowButton").GetComponent<tk2dUIItem>();
		
		rightStepButtonSprite = rightStepButton.GetComponentInChildren<tk2dSprite>();
		leftStepButtonSprite = leftStepButton.GetComponentInChildren<tk2dSprite>();
		throwButtonSprite = throwButton.GetComponentInChildren<tk2dSprite>();
		
		// A throw counts as completed only if an earlier throw exists, it has a record and it went
		// farther than 30. For example, 31 in Alone mode counts, but exactly 30 does not. In VSOne
		// it counts only when IsCompetitorsTurn() is false, and that check runs before
		// competitionTurnNumber is incremented below.
		if(throwNumber > 0 && currentThrowRecord != null && currentThrowRecord.throwResultDistance > 30) {
			if(currentCompetitionMode == CompetitionMode.None || currentCompetitionMode == CompetitionMode.Alone) {
				completedThrowNumber++;
			}else if(currentCompetitionMode == CompetitionMode.VSOne && !IsCompetitorsTurn()) {
				completedThrowNumber++;
			}
		}
		
		if(currentCompetitionMode != CompetitionMode.None) {
			competitionTurnNumber++;
		}
		
		SetButtonScale();
		
		SetPlayer();
		
		while(GameObject.Find("Anchor (MiddleCenter)") == null) {
			yield return true;
		}
		
		centerCameraAnchor = GameObject.Find("Anchor (MiddleCenter)").transform;
		
		while(GameObject.Find("SuperSkillText") == null) {
			yield return true;
		}
		
		superSkillText = GameObject.Find("SuperSkillText").GetComponent<tk2dTextMesh>();
		
		while(GameObject.Find("SuperSkillLinkText") == null) {
			yield return true;
		}
		
		superSkillLinkText = GameObject.Find("SuperSkillLinkText").GetComponent<tk2dTextMesh>();
		
		while(GameObject.Find("SuperSkillParticleSystem") == null) {
			yield return true;
		}
		
		superSkillParticleSystem = GameObject.Find("SuperSkillParticleSystem");
		
		while(GameObject.Find("SuperSkillInfoButton") == null) {
			yield return true;
		}
		
		superSkillInfoButton = GameObject.Find("SuperSkillInfoButton").GetComponent<tk2dUIItem>();
		
		while(GameObject.Find("GameMenuButton") == null) {
			yield return true;
		}
		
		gameMenuButton = GameObject.Find("GameMenuButton").GetComponent<tk2dUIItem>();
		
		while(GameObject.Find("RestartButton") == null) {
			yield return true;
		}
		
		restartButton = GameObject.Find("RestartButton").GetComponent<tk2dUIItem>();
		// The restart button exists in the scene but starts hidden each load.
		restartButton.gameObject.SetActive(false);
		
		// Help
		
		while(GameObject.Find("HelpButton") == null) {
			yield return true;
		}
		
		helpButton = GameObject.Find("HelpButton").GetComponent<tk2dUIItem>();
		
		while(GameObject.Find("HelpGameObject") == null) {
			yield return true;
		}
		
		helpGameObject = GameObject.Find("HelpGameObject");
	
		while(GameObject.Find("InGameHelp") == null) {
			yield return true;
		}
		
		inGameHelpGameObject = GameObject.Find("InGameHelp");
		
		while(GameObject.Find("WatermarkText") == null) {
			yield return true;
		}
		
		watermarkText = GameObject.Find("WatermarkText");
		watermarkText.SetActive(false);
		
		// Handlers are attached only after every object they rely on has been found.
		superSkillInfoButton.OnClick += EnableSuperSkillInfoWindow;
		
		gameMenuButton.OnClick += EnableGameMenuWindow;
		
		restartButton.OnClick += RestartNow;
		
		helpButton.OnClick += EnableHelp;
		
		isHelpOn = false;
		helpGameObject.SetActive(false);
		
		// Parenting under the middle-centre anchor with a zero local position pins the help
		// overlay to the screen centre.
		helpGameObject.transform.parent = centerCameraAnchor;
		helpGameObject.transform.localPosition = Vector3.zero;
		
		// On the very first start (gameStartCount 0 and throwNumber 0) the in-game help stays
		// visible and the help button is hidden; in every other case it is the in-game help that
		// is hidden.
		if(gameStartCount != 0 || throwNumber != 0) {
			inGameHelpGameObject.SetActive(false);
			
		}else {
			helpButton.gameObject.SetActive(false);
		}
		
		inGameHelpGameObject.transform.parent = centerCameraAnchor;
		inGameHelpGameObject.transform.localPosition = Vector3.zero;
		
		while(GameObject.Find("CountryButton") == null) {
			yield return true;
		}
		
		countryButton = GameObject.Find("CountryButton").GetComponent<tk2dUIItem>();
		SetCountryButtonFlag();
		
		countryButton.OnClick += EnableCountrySelection;
		
		// Trophies
		
		while(GameObject.Find("TrophyButton") == null) {
			yield return true;
		}
		
		trophyButton = GameObject.Find("TrophyButton").GetComponent<tk2dUIItem>();
		trophyButton.OnClick += EnableTrophiesMenu;
		SetTrophyButton();
		
		// Goodies
		
		while(GameObject.Find("GoodiesButton") == null) {
			yield return true;
		}
		
		goodiesButton = GameObject.Find("GoodiesButton").GetComponent<tk2dUIItem>();
		goodiesButton.OnClick += EnableGoodiesWindow;
		
		UpdateGoodiesButtonText();
		
		goodiesButton.transform.FindChild("HelpVisualization").gameObject.SetActive(false);
		
		// Results
		
		while(GameObject.Find("CompetitionButton") == null) {
			yield return true;
		}
		
		competitionButton = GameObject.Find("CompetitionButton").GetComponent<tk2dUIItem>();
		
		competitionButton.OnClick += EnableCompetitionWindow;
		
		// The competition button appears only when today's best is at least 60, super skill is at
		// least 25 and at least one throw was made. For example, a best of 59.9 keeps it hidden.
		// From the fourth time it is shown, its oscillation stops and the press tween takes over.
		if(todaysBestResult < 60f || player.superSkill < 25f || throwNumber < 1) {
			competitionButton.gameObject.SetActive(false);
			
		}else {
			competitionButtonEnableCount++;
			GameObject competitionButtonVisualization = competitionButton.transform.Find("ButtonVisualization").gameObject;
			if(competitionButtonEnableCount > 3) {
				SimpleObjectMover oscillator = competitionButtonVisualization.GetComponent<SimpleObjectMover>();
				oscillator.enabled = false;
				
				tk2dUITweenItem pressScaler = competitionButtonVisualization.GetComponent<tk2dUITweenItem>();
				
				if(pressScaler != null) {
					pressScaler.enabled = true;
				}
			}
		}
		
		// A flag's x offset from ThrowLine equals the result, so a best of 72.5 puts the flag 72.5
		// world units past the line.
		if(alltimeBestResult > 0) {
			GameObject bestResultFlag = Instantiate(alltimeBestFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += alltimeBestResult;
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		// The session-best flag is skipped when it equals the all-time best, so two flags are not
		// stacked at the same x.
		if(todaysBestResult > 0 && todaysBestResult != alltimeBestResult) {
			GameObject bestResultFlag = Instantiate(sessionBestFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += todaysBestResult;
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		if(targetFriendAlltimeTopEntry != null) {
			GameObject bestResultFlag = Instantiate(friendAlltimeFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += targetFriendAlltimeTopEntry.score;
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		if(targetFriendDailyTopEntry != null) {
			GameObject bestResultFlag = Instantiate(friendDailyTopFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += targetFriendDailyTopEntry.score;
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		if(targetWorldDailyTopEntry != null) {
			GameObject bestResultFlag = Instantiate(worldDailyTopFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += targetWorldDailyTopEntry.score;
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		if(targetWorldAlltimeTopEntry != null) {
			GameObject bestResultFlag = Instantiate(worldAlltimeTopFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += targetWorldAlltimeTopEntry.score;
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		if(targetCountryDailyTopEntry != null) {
			GameObject bestResultFlag = Instantiate(countryDailyTopFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += targetCountryDailyTopEntry.score;
			
			// The country daily flag is raised by 0.75 when its score equals any other flag's
			// score, so it is not drawn on top of that flag.
			if(targetCountryDailyTopEntry.score == alltimeBestResult ||
				(targetCountryDailyTopEntry.score == todaysBestResult)||
				(targetFriendDailyTopEntry != null && targetFriendDailyTopEntry.score == targetCountryDailyTopEntry.score)||
				(targetFriendAlltimeTopEntry != null && targetFriendAlltimeTopEntry.score == targetCountryDailyTopEntry.score)||
				(targetWorldDailyTopEntry != null && targetWorldDailyTopEntry.score == targetCountryDailyTopEntry.score)||
				(targetWorldAlltimeTopEntry != null && targetWorldAlltimeTopEntry.score == targetCountryDailyTopEntry.score)) {
				bestResultFlagPos.y += 0.75f;
			}
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		if(targetPlayersLeagueLiveTopEntry != null) {
			GameObject bestResultFlag = Instantiate(playersLeagueLiveTopFlagPrefab) as GameObject;
			
			Vector3 bestResultFlagPos = throwLine.transform.position;
			bestResultFlagPos.x += targetPlayersLeagueLiveTopEntry.score;
			
			bestResultFlag.transform.position = bestResultFlagPos;
		}
		
		// Competition flags are placed only in a competition mode with at least one entry; each
		// GetBestScore result may be null, and a null result places no flag.
		if(currentCompetitionMode != CompetitionMode.None && CurrentCompetitionTop.Count > 0) {
			float? playersBestScore = CurrentCompetitionTop.GetBestScore(PlayerId);
			float? competitorBestScore = null;
			
			if(targetCompetitionEntry != null) {
				competitorBestScore = CurrentCompetitionTop.GetBestScore(targetCompetitionEntry.playerId);
			}
			
			if(playersBestScore != null) {
			
				GameObject competitionFlag = Instantiate(competitionPlayerFlagPrefab) as GameObject;
			
				Vector3 competitionFlagPos = throwLine.transform.position;
				competitionFlagPos.x += (float)playersBestScore;
			
				competitionFlag.transform.position = competitionFlagPos;
			}
			
			if(competitorBestScore != null) {
				GameObject competitionFlag = Instantiate(competitionCompetitorFlagPrefab) as GameObject;
			
				Vector3 competitionFlagPos = throwLine.transform.position;
				competitionFlagPos.x += (float)competitorBestScore;
			
				competitionFlag.transform.position = competitionFlagPos;
			}
		}
		
		// Places 25 plain distance markers at 10, 20, … 250 units past ThrowLine.
		for(int i=0; i<25; i++) {
			GameObject distanceFlag = Instantiate(distanceFlagPrefab) as GameObject;
			
			Vector3 distanceFlagPos = throwLine.transform.position;
			distanceFlagPos.x += (i+1)*10;
			
			distanceFlag.transform.position = distanceFlagPos;
		}
		
		wasRageOn = false;
		wasZenOn = false;
		
		// The finished turn's record is kept as previousThrowRecord, and a fresh record is
		// appended to throwRecords before the new throw starts.
		previousThrowRecord = currentThrowRecord;
		currentThrowRecord = new ThrowRecord();
		throwRecords.Add(currentThrowRecord);
	
		// On the first throw, or in VSOne, the displayed super skill snaps to the real value.
		// Otherwise it animates only when the rounded values differ. For example, shown 24.6 and
		// actual 25.3 both round to 25, so nothing is animated.
		if(throwNumber == 0 || currentCompetitionMode == CompetitionMode.VSOne) {
			currentlyShownSuperSkillValue = player.superSkill;
		
		}else if(Mathf.RoundToInt(currentlyShownSuperSkillValue) != Mathf.RoundToInt(player.superSkill)) {
			// Super skill has increased!
			
			StartCoroutine(AnimateSuperSkill());
			
			bool wereNewGoodiesAvailable = goodiesWindowPrefab.AreNewGoodiesAvailable(player.superSkill, currentlyShownSuperSkillValue);
			
			if(wereNewGoodiesAvailable) {
				
				// Puts the goodies button into its attention state: press tween off, oscillator
				// and help marker on. UpdateGoodiesButtonText, called earlier in this method, had
				// turned the oscillator off.
				Transform goodiesButtonVisualization = goodiesButton.transform.FindChild("ButtonVisualization");
				
				tk2dUITweenItem pressScaler = goodiesButtonVisualization.GetComponent<tk2dUITweenItem>();
			
				if(pressScaler != null) {
					pressScaler.enabled = false;
				}
				
				SimpleObjectMover oscillator = goodiesButtonVisualization.GetComponent<SimpleObjectMover>();
				oscillator.enabled = true;
				
				goodiesButton.transform.FindChild("HelpVisualization").gameObject.SetActive(true);
				
				SendSocialSuperSkillAchievements();
			}
		}
		
		// Goodies
		if(throwNumber > 0) {
			if(!IsCompetitorsTurn()) {
				if(isRageGoodieEnabled && player.ChooseToRage()) {
					SetRageThrow();
					
				}else if(isZenGoodieEnabled && player.TryAchieveZen()) {
					
					SetZenThrow();
				}
			}else {
				CompetitionThrowRecord throwRecord = opponentsCompetitionThrows[CompetitorsTurnNumber()];
			
				if(throwRecord.wasRageOn) {
					player.Rage();
					SetRageThrow();
				}
			
				if(throwRecord.wasZenOn) {
					player.AchieveZen();
					SetZenThrow();
				}
			}
		}
		
		if(gameStartCount == 0 && throwNumber == 0) {
			OptimizeInitialRunButtonPositions();
		}
		
		UpdateSuperSkillText();
		
		superSkillLinkText.gameObject.SetActive(false);
		superSkillParticleSystem.gameObject.SetActive(false);
		
		Singleton<AdManager>.Instance.HideAds();
		
		throwButtonHelpVisualization = throwButton.transform.Find("HelpVisualization").gameObject;
		throwButtonHelpVisualization.SetActive(false);
		
		throwButton.transform.parent = centerCameraAnchor;
		leftStepButton.transform.parent = centerCameraAnchor;
		rightStepButton.transform.parent = centerCameraAnchor;
		
		Vector3 newThrowButtonPos = throwButtonPos;
		// Stored screen positions are clamped to the current screen before conversion. For
		// example, x 2000 on a 1280-wide screen becomes 1280. The stored z is used as the camera
		// depth for ScreenToWorldPoint and is then zeroed.
		newThrowButtonPos.x = Mathf.Clamp(newThrowButtonPos.x, 0, Screen.width);
		newThrowButtonPos.y = Mathf.Clamp(newThrowButtonPos.y, 0, Screen.height);
		newThrowButtonPos = Camera.main.ScreenToWorldPoint(newThrowButtonPos);
		newThrowButtonPos.z = 0;
		throwButton.transform.position = newThrowButtonPos;
		
		Vector3 newLeftStepButtonPos = leftStepButtonPos;
		newLeftStepButtonPos.x = Mathf.Clamp(newLeftStepButtonPos.x, 0, Screen.width);
		newLeftStepButtonPos.y = Mathf.Clamp(newLeftStepButtonPos.y, 0, Screen.height);
		newLeftStepButtonPos = Camera.main.ScreenToWorldPoint(newLeftStepButtonPos);
		newLeftStepButtonPos.z = 0;
		leftStepButton.transform.position = newLeftStepButtonPos;

		Vector3 newRightStepButtonPos = rightStepButtonPos;
		newRightStepButtonPos.x = Mathf.Clamp(newRightStepButtonPos.x, 0, Screen.width);
		newRightStepButtonPos.y = Mathf.Clamp(newRightStepButtonPos.y, 0, Screen.height);
		newRightStepButtonPos = Camera.main.ScreenToWorldPoint(newRightStepButtonPos);
		newRightStepButtonPos.z = 0;
		rightStepButton.transform.position = newRightStepButtonPos;
		
		throwButton.transform.localScale = new Vector3(buttonScale, buttonScale, buttonScale);
		rightStepButton.transform.localScale = new Vector3(buttonScale, buttonScale, buttonScale);
		// A negative x scale mirrors the left step button horizontally.
		leftStepButton.transform.localScale = new Vector3(-buttonScale, buttonScale, buttonScale);
		
		// The inverse scale cancels the parent's scale. For example, buttonScale 1.5 gives the
		// child about 0.667, so the help marker keeps its unscaled size.
		throwButton.transform.FindChild("HelpVisualization").localScale = new Vector3(1/buttonScale, 1/buttonScale, 1/buttonScale);
		
		Vector3 gameMenuButtonPos = gameMenuButton.transform.position;
		// Sets the game menu button's z to minus the throw button collider's x extent, which
		// depends on the scale just applied.
		float buttonRadius = throwButton.collider.bounds.extents.x;
		gameMenuButtonPos.z = -buttonRadius;
		gameMenuButton.transform.position = gameMenuButtonPos;
		
		ActivateCountryButton();
		
		// When it is the competitor's turn in VSOne, the player's controls are greyed out and made
		// untappable.
		if(currentCompetitionMode == CompetitionMode.VSOne && IsCompetitorsTurn()) {
			DeactivateControlButtons();
		}
		
		// The help button stops bobbing and switches to its press tween once this is not the very
		// first session's first two throws.
		if(gameStartCount != 0 || throwNumber > 1) {
			helpButton.gameObject.GetComponent<SimpleObjectMover>().enabled = false;
			
			tk2dUITweenItem helpTextScaler = helpButton.gameObject.transform.FindChild("HelpText").gameObject.GetComponent<tk2dUITweenItem>();
			helpTextScaler.enabled = true;
		}
		
		// levelLoaded is set only after every reference above has been cached and positioned.
		levelLoaded = true;
		
		// The Score text is chosen by mode. VSOne shows the competitor's name on their turn, and
		// on the player's turn it shows the target distance, falling back to the plain prompt when
		// GetScore(0) is null.
		if(currentCompetitionMode == CompetitionMode.Alone) {
			Singleton<Score>.Instance.SetRedColor();
		}else if(currentCompetitionMode == CompetitionMode.VSOne) {
			Singleton<Score>.Instance.SetRedColor();
			
			if(IsCompetitorsTurn()) {
				Singleton<Score>.Instance.SetText(targetCompetitionEntry.playerName);
			}else {
				float? competitorScore = CurrentCompetitionTop.GetScore(0);
				
				if(competitorScore != null) {
					Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Beat_N_m", competitorScore.Value, 2));
				}else {
					Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Throw!"));
				}
			}
		}else if(!Singleton<Score>.Instance.ShowingRage() && !Singleton<Score>.Instance.ShowingZen()) {
			Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Throw!"));
		}
		
		SetupGrandStand();
		
		if(IsRecordingEnabled() && isEveryplayReadyForRecording) {
			StartEveryplayRecording();
		}
		
		if(currentCompetitionMode != CompetitionMode.None) {
			DisableStartingButtons();
		}
		
		// On the player's turn with vitamins waiting, a non-empty vitaminsReceived just clears the
		// flag. Otherwise vwcs must equal PlayerControl.Calc of the given constant and vwut. If it
		// matches, the window opens after 0.1 s only if no menu is open and the throw is still in
		// its Starting phase. If it does not match, xiitor is set and a design event is logged.
		if(!IsCompetitorsTurn() && vitaminsWaiting) {
			if(!string.IsNullOrEmpty(vitaminsReceived)) {
				vitaminsWaiting = false;
				
			}else if(vwcs == PlayerControl.Calc(0.5f + 430803, Singleton<GameManager>.Instance.vwut)) {
				yield return new WaitForSeconds(0.1f);
				
				if(!IsAnyMenuActive() && player.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Starting) {
					EnableVitaminsReceivedWindow();
				}
			}else {
				xiitor = true;
				GA.API.Design.NewEvent("Cheat:GM:VitaminsWaiting");
			}
		}
	}
	
	/// <summary>
	/// Swaps each control sprite to its inactive image and disables each SphereCollider, so taps on
	/// the buttons no longer register.
	/// </summary>
	private void DeactivateControlButtons() {
		rightStepButtonSprite.spriteId = rightStepButtonSprite.GetSpriteIdByName("button-rfoot-inactive-hires");
		leftStepButtonSprite.spriteId = leftStepButtonSprite.GetSpriteIdByName("button-rfoot-inactive-hires");
		throwButtonSprite.spriteId = throwButtonSprite.GetSpriteIdByName("button-throw-inactive-hires");
		
		rightStepButton.GetComponent<SphereCollider>().enabled = false;
		leftStepButton.GetComponent<SphereCollider>().enabled = false;
		throwButton.GetComponent<SphereCollider>().enabled = false;
	}
	
	/// <summary>
	/// Returns early when called before SetScene has found the goodies button. It also turns the
	/// button's oscillation off and shows only the first character of the localized title.
	/// </summary>
	public void UpdateGoodiesButtonText() {
		if(goodiesButton == null) return;
		
		GameObject visualizationObj = goodiesButton.transform.FindChild("ButtonVisualization").gameObject;
		if(visualizationObj == null) return;
		
		SimpleObjectMover oscillator = visualizationObj.GetComponent<SimpleObjectMover>();
		oscillator.enabled = false;
		
		visualizationObj.GetComponent<tk2dTextMesh>().text = STools.GetTextValue("Goodies_Title").Substring(0, 1);
	}
	
	/// <summary>
	/// Creates the grand stand once and reuses it across scenes while the goodie is enabled,
	/// rebinding it to the current player and resetting its audio pitch to 1; it destroys it and
	/// clears the field when the goodie is disabled.
	/// </summary>
	public void SetupGrandStand() {
		if(isGrandStandGoodieEnabled) {
			if(grandStand == null) {
				grandStand = Instantiate(grandStandPrefab) as GrandStandController;
				grandStand.gameObject.SetActive(true);
			}
			
			grandStand.SetPlayer(player);
			grandStand.audio.pitch = 1;
		}else if(grandStand != null) {
			Destroy(grandStand.gameObject);
			grandStand = null;
		}
	}
	
	/// <summary>
	/// Fills the player's 51 super skill slots. For each stored value copied, it records a
	/// timestamp from Time.time and recomputes the paired check value with PlayerControl.Calc. The
	/// method finishes with UpdateSuperSkill.
	/// </summary>
	private void SetPlayerValues() {
		// On the competitor's turn, every slot is zeroed and only slot 0 receives the competitor's
		// "ss" appdata value.
		if(IsCompetitorsTurn()) {
			for(int i=0; i<51; i++) {
				player.superSkillDistances[i] = 0;
				player.superSkillBonuses[i] = 0;
			}
			
			player.superSkillDistances[0] = System.Convert.ToSingle(targetCompetitionEntry.GetAppdataObject("ss"));
			player.ssduts[0] = Time.time;
			player.ssds[0] = PlayerControl.Calc(player.superSkillDistances[0], player.ssduts[0]);
		}else {
			// The stored all-time best is copied only if it is zero or PlayerControl.Calc of it
			// and abrut equals abrs; on a mismatch xiitor is set and a design event is logged.
			if(alltimeBestResult == 0 || PlayerControl.Calc(alltimeBestResult, abrut) == abrs) {
				player.alltimeBestResult = alltimeBestResult;
				player.abrut = Time.time;
				player.abrs = PlayerControl.Calc(alltimeBestResult, player.abrut);
			}else {
				xiitor = true;
				GA.API.Design.NewEvent("Cheat:GM:AlltimeBestResult", alltimeBestResult);
			}
			
			DateTime now = DateTime.Now;
			
			// Slots 0–49 map to dates going back from today; for example, i = 2 reads the key for
			// two days ago. Slot 50 reads the "old" key. A missing key leaves that slot unchanged,
			// and a value that fails its Calc check is not copied but sets xiitor.
			for(int i=0; i<51; i++) {
				string dateVariable = FormatAsDate(now);
				
				if(i == 50) {
					dateVariable = "old";
				}
				
				if(superSkillDistances.ContainsKey(dateVariable)) {
					if(superSkillDistances[dateVariable] == 0 || PlayerControl.Calc(superSkillDistances[dateVariable], ssduts[dateVariable]) == ssds[dateVariable]) {
						player.superSkillDistances[i] = superSkillDistances[dateVariable];
						player.ssduts[i] = Time.time;
						player.ssds[i] = PlayerControl.Calc(player.superSkillDistances[i], player.ssduts[i]);
					}else {
						xiitor = true;
						GA.API.Design.NewEvent("Cheat:GM:SuperSkillDistance", superSkillDistances[dateVariable]);
					}
				}
				if(superSkillBonuses.ContainsKey(dateVariable)) {
					if(superSkillBonuses[dateVariable] == 0 || PlayerControl.Calc(superSkillBonuses[dateVariable], ssbuts[dateVariable]) == ssbs[dateVariable]) {
						player.superSkillBonuses[i] = superSkillBonuses[dateVariable];
						player.ssbuts[i] = Time.time;
						player.ssbs[i] = PlayerControl.Calc(player.superSkillBonuses[i], player.ssbuts[i]);
					}else {
						xiitor = true;
						GA.API.Design.NewEvent("Cheat:GM:SuperSkillBonus", superSkillBonuses[dateVariable]);
					}
				}
				
				now = now.AddDays(-1);
			}
		}
		
		player.UpdateSuperSkill();
	}
	
	public void StartEveryplayRecording() {
		// Recording is never started on the competitor's turn. With the Automatic setting, a
		// monitoring coroutine is started as well.
		if(IsCompetitorsTurn()) return;
		
		Everyplay.StartRecording();
		
		if(recordingSetting == RecordingSetting.Automatic) {
			StartCoroutine(MonitorAutomaticRecording());
		}
	}
	
	public void StopEveryplayRecording() {
		// Stops recording only if it is running, so calling this when idle does nothing.
		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}
	}

	
	/// <summary>
	/// The trophy button is shown only once the players' ranking list has been fetched. Its help
	/// marker is reset to hidden on every call and turned on only when there is news to report.
	/// </summary>
	public void SetTrophyButton() {
		trophyButtonHelpVisualization = trophyButton.transform.FindChild("HelpVisualization").gameObject;
		GameObject trophyHelp = trophyButtonHelpVisualization.transform.FindChild("HelpText").gameObject;
		tk2dTextMesh trophyHelpText = trophyHelp.GetComponent<tk2dTextMesh>();
		trophyButtonHelpVisualization.SetActive(false);
		
		if(PlayersRankingTop != null && playersRankingTopFetched) {
			trophyButton.gameObject.SetActive(true);
			
			// A lower league number counts as a better league, since going from 5 to 3 shows the
			// "advanced" text. A previous value of 0 means the player was never placed, which
			// gives the "entered" text. Saving the new league and list name right away makes each
			// notice appear once.
			if(previouslyInformedRankingLeague != playersRankingLeague) {
				trophyButtonHelpVisualization.SetActive(true);
				
				if(previouslyInformedRankingLeague == 0) {
					trophyHelpText.text = STools.GetTextValue("Rankings_Entered league", GetToLeagueName(playersRankingLeague));
				}else if(previouslyInformedRankingLeague > playersRankingLeague) {
					trophyHelpText.text = STools.GetTextValue("Rankings_Advanced to league", GetToLeagueName(playersRankingLeague));
				}else {
					trophyHelpText.text = STools.GetTextValue("Rankings_League changed", GetLeagueName(playersRankingLeague));
				}
			
				previouslyInformedRankingLeague = playersRankingLeague;
				previouslyInformedRankingListName = PlayersRankingTop.listName;
				
				SaveLoad.Save();
				
			}else if(previouslyInformedRankingListName != PlayersRankingTop.listName) {
				trophyButtonHelpVisualization.SetActive(true);
				
				trophyHelpText.text = STools.GetTextValue("Rankings_League status updated", GetLeagueName(playersRankingLeague));
				
				previouslyInformedRankingLeague = playersRankingLeague;
				previouslyInformedRankingListName = PlayersRankingTop.listName;
				
				SaveLoad.Save();
			}
			
		}else {
			trophyButton.gameObject.SetActive(false);
		}
	}
	
	public bool IsUnitySocialActive() {
		if(socialProvider == SocialProvider.GooglePlayGames || socialProvider == SocialProvider.GameCenter) {
			return true;
		}else {
			return false;
		}
	}
	
	public void UpdateSuperSkillText() {
		// Rounds the shown value with Mathf.RoundToInt, which rounds halves to even, so 24.5
		// displays as 24 and 25.5 as 26.
		superSkillText.text = STools.GetTextValue("Game_Superskill") + ": " + (Mathf.RoundToInt(currentlyShownSuperSkillValue));
		
		if(IsCompetitorsTurn()) {
			SetRedSuperskillText();
		}
	}
	
	public string GetLeagueName(int leagueNumber) {
		// Leagues 1–3 have their own text keys. Higher leagues use a shared key with the number
		// minus 3; for example, league 5 is shown as N = 2.
		if(leagueNumber <= 3) {
	        return STools.GetTextValue("Rankings_League " + leagueNumber);
	    }else {
	        return STools.GetTextValue("Rankings_League N", leagueNumber-3);
	    }
	}
	
	public string GetToLeagueName(int leagueNumber) {
		// These are the "to league" forms used by the trophy notices, with the same split: 1–3
		// have their own keys and higher leagues pass the number minus 3.
		if(leagueNumber <= 3) {
	        return STools.GetTextValue("Rankings_To League " + leagueNumber);
	    }else {
	        return STools.GetTextValue("Rankings_To League N", leagueNumber-3);
	    }
	}
}
