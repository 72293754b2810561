/*
 * Builds the prefabs once and keeps them in static fields that Levels.BuildGame copies into the
 * GameManager. Build holds Engine.BuildingPrefabs true while it runs. It makes the javelins first,
 * since Thrower copies them into each thrower, then the grand stand, the flags and the windows.
 * Windows makes each window with SceneBuilder.Window, which adds handler buttons. Nest then moves
 * field objects under their containers, and the goodies pages are wired in a loop.
 */
using System;
using System.Linq;
using UnityEngine;
using static SceneBuilder;

/// <summary>
/// The prefabs, built once outside any level: three throwers, four javelins, the grand stand, the
/// flags and every window, with the inspector values that the code reads.
/// </summary>
public static class Prefabs {

	/// <summary>
	/// Set before building starts, so a second call returns at once and a Build that throws partway
	/// is not run again.
	/// </summary>
	static bool built;
	public static PlayerControl basicThrower, strongThrower, fastThrower;
	public static JavelinController basicJavelin, advancedJavelin, proJavelin, superJavelin;
	public static GrandStandController grandStand;
	public static GameObject[] flags;
	public static ResultWindowController resultWindow;
	public static CompetitionResultWindowController competitionResultWindow;
	public static SuperSkillWindowController superSkillInfoWindow;
	public static ScoresWindowController leaderboardsWindow;
	public static GameMenuWindowController gameMenuWindow;
	public static SettingsWindowController settingsWindow;
	public static LanguageWindowController languageWindow;
	public static ControlsAdjustWindowController controlsAdjustWindow;
	public static GameInfoWindowController gameInfoWindow;
	public static RateWindowController rateWindow;
	public static TrophiesWindowController trophiesWindow;
	public static SocialProviderWindowController socialProviderWindow;
	public static CountrySelectionWindowController countrySelectionWindow;
	public static GoodiesWindowController goodiesWindow;
	public static CompetitionWindowController competitionWindow;
	public static CompetitionFinishedWindowController competitionFinishedWindow;
	public static VitaminsReceivedWindowController vitaminsReceivedWindow;

	public static void Build() {
		if (built) {
			return;
		}
		built = true;
		Engine.BuildingPrefabs = true;
		// The finally block sets BuildingPrefabs back to false even when building throws.
		try {
			// Each javelin differs only by its throw speed factor: 1, 1.03, 1.06 and 1.1.
			basicJavelin = Javelin("BasicJavelin", 1f);
			advancedJavelin = Javelin("AdvancedJavelin", 1.03f);
			proJavelin = Javelin("ProJavelin", 1.06f);
			superJavelin = Javelin("SuperJavelin", 1.1f);
			// The throwers read the four javelin fields. Built before the javelins, those fields
			// would be null, and Fill would then give each thrower a fresh, blank
			// JavelinController object for them.
			basicThrower = Thrower("BasicThrower", 365f, 12f);
			strongThrower = Thrower("StrongThrower", 345f, 13f);
			fastThrower = Thrower("FastThrower", 385f, 11f);
			grandStand = GrandStand();
			flags = new GameObject[11];
			for (int i = 0; i < flags.Length; i++) {
				flags[i] = Obj("Flag" + i);
				flags[i].AddComponent<SpriteRenderer>();
			}
			Windows();
		} finally {
			Engine.BuildingPrefabs = false;
		}
	}

	static GrandStandController GrandStand() {
		GameObject spectator = Obj("Spectator");
		spectator.AddComponent<SpriteRenderer>();
		spectator.AddComponent<Animator>();
		// The stand stands at x = 30. Each row's start is at local x -20 and its end at 60, so a
		// row spans world x 10 to 90, at heights 2, 4 and 6 for rows 0 to 2.
		GrandStandController stand = Obj("GrandStand", null, 30f, 0f).AddComponent<GrandStandController>();
		stand.gameObject.AddComponent<AudioSource>();
		stand.spectatorPrefabs = new GameObject[] { spectator };
		stand.minSpectators = 50;
		stand.maxSpectators = 600;
		stand.rowStarts = new Transform[3];
		stand.rowEnds = new Transform[3];
		for (int row = 0; row < 3; row++) {
			stand.rowStarts[row] = Obj("RowStart" + row, stand.transform, -20f, 2f + 2f * row).transform;
			stand.rowEnds[row] = Obj("RowEnd" + row, stand.transform, 60f, 2f + 2f * row).transform;
		}
		// The stand now holds three AudioSources: the one added above, plus one for each of the
		// two background fields.
		stand.bgAudio1 = stand.gameObject.AddComponent<AudioSource>();
		stand.bgAudio2 = stand.gameObject.AddComponent<AudioSource>();
		Fill(stand);
		return stand;
	}

	static JavelinController Javelin(string name, float throwSpeedFactor) {
		GameObject go = Obj(name);
		// A gravity scale of 0 means gravity does not pull this body down.
		go.AddComponent<Rigidbody2D>().gravityScale = 0f;
		go.AddComponent<AudioSource>();
		JavelinController javelin = go.AddComponent<JavelinController>();
		javelin.tip = Obj("Tip", go.transform, 1.3f).transform;
		javelin.tail = Obj("Tail", go.transform, -1.3f).transform;
		javelin.wobblingVisualizations = new Animator[] { Obj("StrongWobble", go.transform).AddComponent<Animator>(), Obj("Wobble", go.transform).AddComponent<Animator>() };
		// These limits pair by index with the visualizations above: 0.2 for StrongWobble and 0.05
		// for Wobble.
		javelin.wobblingVisualizationDragLimits = new float[] { 0.2f, 0.05f };
		javelin.throwSpeedFactor = throwSpeedFactor;
		// Fill creates the particle system fields as child GameObjects, which is why the
		// components are added only afterwards.
		Fill(javelin);
		javelin.tailParticleSystem.AddComponent<ParticleSystem>();
		javelin.problemParticleSystem.AddComponent<ParticleSystem>();
		javelin.tailParticleSystem.SetActive(false);
		return javelin;
	}

	static PlayerControl Thrower(string name, float moveForce, float staticThrowSpeed) {
		GameObject go = Obj(name);
		go.tag = "Player";
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.gravityScale = 2f;
		body.mass = 2f;
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		// The box spans y from 0 to 1.8 above the thrower's origin, and groundCheck sits just
		// under it at y = -0.1.
		box.center = new Vector2(0f, 0.9f);
		box.size = new Vector2(0.6f, 1.8f);
		go.AddComponent<AudioSource>();
		Obj("groundCheck", go.transform, 0f, -0.1f);
		PlayerControl thrower = go.AddComponent<PlayerControl>();
		thrower.moveForce = moveForce;
		thrower.staticThrowSpeed = staticThrowSpeed;
		thrower.greatThrowSpeed = 30f;
		thrower.basicJavelinPrefab = basicJavelin;
		thrower.advancedJavelinPrefab = advancedJavelin;
		thrower.proJavelinPrefab = proJavelin;
		thrower.superJavelinPrefab = superJavelin;
		thrower.javelinAttachPointRunning = Obj("JavelinAttachPointRunning", go.transform, 0.3f, 1.5f);
		// javelingAttachPointAiming is the field's real name; it differs from the object name
		// given here.
		thrower.javelingAttachPointAiming = Obj("JavelinAttachPointAiming", go.transform, -0.3f, 1.7f);
		thrower.specialThrowBackgroundAudioSource = Obj("SpecialThrowBackground", go.transform).AddComponent<AudioSource>();
		// Fill leaves throwStartLine, throwLine and javelin null. The fields it does create, such
		// as the shoe visualizations below, exist only after this call, so their SpriteRenderers
		// must be added afterwards.
		Fill(thrower, 0, "throwStartLine", "throwLine", "javelin");
		thrower.shoesRunAnimator.gameObject.AddComponent<SpriteRenderer>();
		thrower.aimShoesVisualization.AddComponent<SpriteRenderer>();
		thrower.throwShoesVisualization.AddComponent<SpriteRenderer>();
		thrower.aimVisualization.SetActive(false);
		thrower.throwVisualization.SetActive(false);
		return thrower;
	}

	static void Windows() {
		// For example, "buttonsContainer:Continue" puts the Continue button under the object in
		// buttonsContainer, while a bare "Continue" goes under continueButton, or under the window
		// root if no such field exists.
		resultWindow = Window<ResultWindowController>("ResultWindow", "buttonsContainer:Continue", "buttonsContainer:ShowLeaderBoards", "buttonsContainer:ShareResults", "videoButton:ShowVideo", "loginTextButton:Login");
		// Nest runs after Window, so a button already placed under videoButton moves with it into
		// buttonsContainer.
		Nest(resultWindow, "buttonsContainer", "videoButton", "novideoButton");
		Nest(resultWindow, "loginTextButton", "loginText", "loginLinkText");
		resultWindow.contentMover.text = resultWindow.headingText;
		// The MovePerTextSize on the window shifts these three texts as the heading's rendered
		// height changes.
		resultWindow.contentMover.content = new Transform[] { resultWindow.dailyBestText.transform, resultWindow.bestEverText.transform, resultWindow.worldTopText.transform };
		competitionResultWindow = Window<CompetitionResultWindowController>("CompetitionResultWindow", "Continue", "videoButton:ShowVideo", "buttonsContainer:ShareResults");
		Nest(competitionResultWindow, "buttonsContainer", "continueButton", "videoButton", "novideoButton");
		competitionFinishedWindow = Window<CompetitionFinishedWindowController>("CompetitionFinishedWindow", "buttonsContainer:Continue", "buttonsContainer:ShareResults");
		competitionFinishedWindow.gameObject.AddComponent<AudioSource>();
		competitionWindow = Window<CompetitionWindowController>("CompetitionWindow", "Cancel", "Continue", "startButton:StartCompetition", "StartAlone",
			"nomoreContent:LoginPlayer", "nomoreContent:ShowVitaminsMenu");
		// With "*", every field object still at the window root moves under normalContent. Fields
		// ending in Content are skipped, normalContent itself and nomoreContent included.
		Nest(competitionWindow, "normalContent", "*");
		Translate(competitionWindow.searchingCompetitorText, "Competition_Searching competitor");
		Translate(competitionWindow.searchFailedText, "Competition_Search failed");
		controlsAdjustWindow = Window<ControlsAdjustWindowController>("ControlsAdjustWindow", "Continue");
		countrySelectionWindow = Window<CountrySelectionWindowController>("CountrySelectionWindow", "Continue");
		CountrySelectionEntry countryEntry = countrySelectionWindow.countrySelectionList.entryPrefab;
		countryEntry.gameObject.layer = LayerMask.NameToLayer("CountrySelector");
		// The entry prefab's box is 2 by 1.5 by 1; the scroll area's collider is scaled to 44 by
		// 26.
		countryEntry.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 1f);
		countrySelectionWindow.scrollAreaCollider.transform.localScale = new Vector3(44f, 26f, 1f);
		MenuCountrySelectionList countryList = countrySelectionWindow.countrySelectionList;
		countryList.transform.localPosition = new Vector3(-14f, 12f, 0f);
		countryList.scrollableArea.contentContainer = countryList.gameObject;
		// The list object itself is the scrolled container, and 24 units of it are visible at
		// once.
		countryList.scrollableArea.VisibleAreaLength = 24f;
		gameInfoWindow = Window<GameInfoWindowController>("GameInfoWindow", "Continue", "PrivacyPolicy", "OpenSelsarenWebsite", "OpenValrerexFacebook", "OpenJavelinMastersFacebook");
		gameMenuWindow = Window<GameMenuWindowController>("GameMenuWindow", "Settings", "SelsarenGames", "ValrerexGames", "AdjustControls", "GameInfo", "ExitGame", "Logout", "Continue");
		goodiesWindow = Window<GoodiesWindowController>("GoodiesWindow", "Continue", "topLevelContent:ShowPlayerGoodiesMenu", "topLevelContent:ShowMentalGoodiesMenu",
			"topLevelContent:ShowJavelinsMenu", "topLevelContent:ShowShoesMenu", "topLevelContent:ShowClothesMenu", "vitaminsContent:BackFromVitaminsMenu",
			"playerGoodiesContent,mentalGoodiesContent,javelinsGoodiesContent,shoesGoodiesContent:ShowTopLevelMenu", "ActivateRage", "ActivateZen", "ActivateVitamins",
			"ActivateGrandStand", "DisableGrandStand", "ActivateBasicJavelin", "ActivateAdvancedJavelin", "ActivateProJavelin", "ActivateSuperJavelin", "ActivateBasicThrower",
			"ActivateStrongThrower", "ActivateFastThrower", "ActivateBasicShoes", "ActivateAdvancedShoes", "ActivateProShoes", "ActivateSuperShoes", "DisableRage", "DisableZen");
		// Each list page holds its goodie lines, each line opens its goodie's page, and each goodie's
		// page holds its buttons and rule text and leads back to the list.
		string[][] lists = {
			new[] { "playerGoodiesContent", "ShowPlayerGoodiesMenu", "BasicThrower", "StrongThrower", "FastThrower" },
			new[] { "mentalGoodiesContent", "ShowMentalGoodiesMenu", "Rage", "GrandStand", "Zen", "Vitamins" },
			new[] { "javelinsGoodiesContent", "ShowJavelinsMenu", "BasicJavelin", "AdvancedJavelin", "ProJavelin", "SuperJavelin" },
			new[] { "shoesGoodiesContent", "ShowShoesMenu", "BasicShoes", "AdvancedShoes", "ProShoes", "SuperShoes" } };
		foreach (string[] list in lists) {
			foreach (string goodie in list.Skip(2)) {
				// Lowering only the first letter turns BasicThrower into basicThrower. That gives
				// the field names basicThrowerGoodieLine, basicThrowerContent and
				// activateBasicThrowerButton.
				string field = char.ToLower(goodie[0]) + goodie.Substring(1);
				Nest(goodiesWindow, list[0], field + "GoodieLine");
				Nest(goodiesWindow, field + "Content", "activate" + goodie + "Button", "disabledActivate" + goodie + "Button", "disable" + goodie + "Button", field + "ActivationRuleText");
				// A goodie line's button sends Show<goodie>Menu to the goodies window, opening
				// that goodie's page.
				Button("Show" + goodie + "Menu", Part(goodiesWindow, field + "GoodieLine"), goodiesWindow.gameObject, "Show" + goodie + "Menu");
				// The vitamins page gets no back-to-list button here; its back button is the
				// BackFromVitaminsMenu one given in the Window call above.
				if (goodie != "Vitamins") {
					// list[1] is both the button's name and its message, so for example
					// rageContent gets a ShowMentalGoodiesMenu button that returns to the mental
					// list.
					Button(list[1], Part(goodiesWindow, field + "Content"), goodiesWindow.gameObject, list[1]);
				}
			}
		}
		goodiesWindow.useDevelopmentLimits = false;
		// A line starts as not available; SetAvailability switches it to available.
		foreach (GoodieLineController line in goodiesWindow.GetComponentsInChildren<GoodieLineController>()) {
			line.nameTextAvailable.gameObject.SetActive(false);
			line.availabilityTextAvailable.gameObject.SetActive(false);
		}
		languageWindow = Window<LanguageWindowController>("LanguageWindow", "Continue");
		languageWindow.langFrench = "Français";
		languageWindow.langSpanish = "Español";
		languageWindow.langRussian = "Русский";
		languageWindow.langPortuguese = "Português";
		// The field name ends in Prefab, so Fill made this object without a parent. It is
		// completed here as a button entry, with langWindowController left null.
		GameObject languageEntry = languageWindow.languageButtonEntryPrefab;
		languageEntry.AddComponent<SphereCollider>();
		languageEntry.AddComponent<tk2dUIItem>();
		Fill(languageEntry.AddComponent<LanguageSelectionEntry>(), 0, "langWindowController");
		rateWindow = Window<RateWindowController>("RateWindow", "Rate", "Later");
		leaderboardsWindow = Window<ScoresWindowController>("LeaderboardsWindow", "nextHighScoreListButton:ToggleHighscoreList", "Continue", "InviteFriends",
			"googlePlayGamesLeaderboardsButton:ShowSocialLeaderboards", "googlePlayGamesAchievementsButton,gameCenterAchievementsButton:ShowSocialAchievements", "loginFacebookButton:Login");
		Translate(leaderboardsWindow.loginFacebookInfoText, "Result_Login for Friend Scores");
		// Each toggle pair has a button under both its enable and its disable object, and the pair
		// sends the same toggle message.
		settingsWindow = Window<SettingsWindowController>("SettingsWindow", "enableSoundsButton,disableSoundsButton:ToggleSounds", "enableRecordingButton,disableRecordingButton:ToggleRecording", "AdjustControls", "ChangeLanguage", "ExitGame", "Logout", "RestorePurchases", "Login", "Continue");
		socialProviderWindow = Window<SocialProviderWindowController>("SocialProviderWindow", "Cancel", "facebookLoginButton:LoginFacebook", "googlePlayGamesLoginButton:LoginGooglePlayGames",
			"gameCenterLoginButton:LoginGameCenter");
		Translate(socialProviderWindow.infoText, "Social_Login info");
		// Two Continue buttons result: one under continueButton and one under
		// continueButtonCentered.
		superSkillInfoWindow = Window<SuperSkillWindowController>("SuperSkillInfoWindow", "detailsButton:ShowDetails", "Continue", "continueButtonCentered:Continue");
		superSkillInfoWindow.calculationRowSpacing = 0.5f;
		// Both objects move under the scroll area, but only if each is still at the window root.
		Nest(superSkillInfoWindow, "calculationScrollArea", "calculationContent", "calculationText");
		trophiesWindow = Window<TrophiesWindowController>("TrophiesWindow", "rulesButton:ShowRules", "Share", "buttonsContainer:ToggleHighscoreList", "Continue",
			"buttonsContainer:InviteFriends", "infoText:OpenRankingRules");
		// Runs after Window, so the Share button already under shareButton moves with it into
		// buttonsContainer.
		Nest(trophiesWindow, "buttonsContainer", "shareButton", "rulesButton", "continueButton", "nextTopButtonText");
		vitaminsReceivedWindow = Window<VitaminsReceivedWindowController>("VitaminsReceivedWindow", "Continue");
	}
}
