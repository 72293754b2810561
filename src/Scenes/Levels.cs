/*
 * Registers two level builders with the engine and, for the game level, assembles every object in
 * code. BuildGame calls Prefabs.Build first, then gives one GameManager object its services and
 * the prefab references it reads. After that it adds the camera with a child anchor, the ground,
 * the throw lines and the interface objects hung under the anchor. ControlButton and
 * ButtonVisualization add the child objects that several buttons share, and return what they made
 * so callers can nest more under it.
 */
using System;
using UnityEngine;
using static SceneBuilder;

/// <summary>
/// The levels, built in code on each load: level 0 is the game, level 1 the splash screen.
/// </summary>
public static class Levels {

	public static void Register() {
		// The position in this array is the level number, so swapping the two entries swaps which
		// scene each level number builds.
		Engine.Levels = new Action[] { BuildGame, BuildSplash };
	}

	static void BuildSplash() {
		GameObject camera = Obj("Main Camera");
		// Tagging the camera MainCamera makes Camera.main return it; GameConsole's Down reads
		// Camera.main to turn a button's world position into a screen point.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<SplashScreenSceneController>();
	}

	static void BuildGame() {
		// Must come before the gm fields are set, because those read the static Prefabs fields,
		// which are null until the first Build. Later loads return at once from Build and reuse
		// the same prefab objects.
		Prefabs.Build();

		GameObject manager = Obj("GameManager");
		TouchScreenGestureReader gestureReader = manager.AddComponent<TouchScreenGestureReader>();
		IAPManager iapManager = manager.AddComponent<IAPManager>();
		SelsarenScoresApi scoresApi = manager.AddComponent<SelsarenScoresApi>();
		// When SCORES_URL or SCORES_KEY is unset, the ?? operator uses the local defaults, so the
		// level still builds.
		scoresApi.serverEndPoint = Environment.GetEnvironmentVariable("SCORES_URL") ?? "http://127.0.0.1:5080/scores.php";
		scoresApi.appId = "javelin2";
		scoresApi.appKey = Environment.GetEnvironmentVariable("SCORES_KEY") ?? "local";
		FpsCounter fpsCounter = manager.AddComponent<FpsCounter>();
		manager.AddComponent<Share>().watermark = new Texture2D(128, 32, TextureFormat.RGB24, false);
		manager.AddComponent<AdManager>();
		// The four named CoachController fields are skipped, so Fill leaves them null. Every other
		// unset public or serialized object field gets a new child object of the field's type.
		Fill(manager.AddComponent<CoachController>(), 0, "player", "throwLine", "ourMessage", "textRescaler");
		Unibiller.SetInventory(IAPManager.VITAMINS_IAP_ID);

		// Nothing calls Fill for GameManager, so every field it needs is assigned by hand below;
		// any field left out stays at its default.
		GameManager gm = manager.AddComponent<GameManager>();
		gm.iapManager = iapManager;
		gm.gestureReader = gestureReader;
		gm.fpsCounter = fpsCounter;
		gm.askRating = true;
		gm.socialProvider = GameManager.SocialProvider.None;
		gm.sysFontColor = Color.white;
		gm.enabledButtonColor = Color.white;
		gm.selectedButtonColor = Color.yellow;
		gm.disabledButtonColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		gm.superSkillGrowSounds = new AudioClip[] { new AudioClip() };
		gm.basicThrowerPrefab = Prefabs.basicThrower;
		gm.strongThrowerPrefab = Prefabs.strongThrower;
		gm.fastThrowerPrefab = Prefabs.fastThrower;
		gm.grandStandPrefab = Prefabs.grandStand;
		// Prefabs.Build makes exactly eleven flags, named Flag0 to Flag10, so indices 0 to 10 here
		// are all in range. Each index decides which role that flag object plays.
		GameObject[] flags = Prefabs.flags;
		gm.distanceFlagPrefab = flags[0];
		gm.sessionBestFlagPrefab = flags[1];
		gm.alltimeBestFlagPrefab = flags[2];
		gm.friendAlltimeFlagPrefab = flags[3];
		gm.friendDailyTopFlagPrefab = flags[4];
		gm.worldDailyTopFlagPrefab = flags[5];
		gm.worldAlltimeTopFlagPrefab = flags[6];
		gm.countryDailyTopFlagPrefab = flags[7];
		gm.playersLeagueLiveTopFlagPrefab = flags[8];
		gm.competitionPlayerFlagPrefab = flags[9];
		gm.competitionCompetitorFlagPrefab = flags[10];
		gm.resultWindowPrefab = Prefabs.resultWindow;
		gm.competitionResultWindowPrefab = Prefabs.competitionResultWindow;
		gm.superSkillInfoWindowPrefab = Prefabs.superSkillInfoWindow;
		gm.leaderboardsWindowPrefab = Prefabs.leaderboardsWindow;
		gm.gameMenuWindowPrefab = Prefabs.gameMenuWindow;
		gm.settingsWindowPrefab = Prefabs.settingsWindow;
		gm.languageWindowPrefab = Prefabs.languageWindow;
		gm.controlsAdjustWindowPrefab = Prefabs.controlsAdjustWindow;
		gm.gameInfoWindowPrefab = Prefabs.gameInfoWindow;
		gm.rateWindowPrefab = Prefabs.rateWindow;
		gm.trophiesWindowPrefab = Prefabs.trophiesWindow;
		gm.socialProviderWindowPrefab = Prefabs.socialProviderWindow;
		gm.countrySelectionWindowPrefab = Prefabs.countrySelectionWindow;
		gm.goodiesWindowPrefab = Prefabs.goodiesWindow;
		gm.competitionWindowPrefab = Prefabs.competitionWindow;
		gm.competitionFinishedWindowPrefab = Prefabs.competitionFinishedWindow;
		gm.vitaminsReceivedWindowPrefab = Prefabs.vitaminsReceivedWindow;

		GameObject camera = Obj("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(-15f, 3f, -10f);
		camera.AddComponent<Camera>();
		CameraFollow follow = camera.AddComponent<CameraFollow>();
		follow.minXAndY = new Vector2(-20f, 3f);
		// The camera starts at (-15, 3), which lies inside these pairs: x from -20 to 300, y from
		// 3 to 40.
		follow.maxXAndY = new Vector2(300f, 40f);
		camera.AddComponent<FastBloom>();
		camera.AddComponent<Vignetting>();
		Transform anchor = Obj("Anchor (MiddleCenter)", camera.transform).transform;
		// The camera sits at z = -10, so the anchor's local z of 10 puts it at world z 0 while the
		// camera is not rotated. Everything parented to it moves with the camera.
		anchor.localPosition = new Vector3(0f, 0f, 10f);

		GameObject ground = Obj("Ground", null, 200f, 0f);
		ground.layer = LayerMask.NameToLayer("Ground");
		BoxCollider2D groundBox = ground.AddComponent<BoxCollider2D>();
		groundBox.center = new Vector2(0f, -0.5f);
		// The ground object stands at x = 200, and the box is shifted down by half its 1 unit
		// height, so its top lies at y = 0. Its width of 1000 covers x from -300 to 700.
		groundBox.size = new Vector2(1000f, 1f);

		// The throw line stands at x = 15 and the start line at x = 8. Score keeps the throw line
		// through its throwLine field.
		GameObject throwLine = Obj("ThrowLine", null, 15f, 0f);
		Obj("HelpVisualization", throwLine.transform);
		Obj("OverstepVisualization", throwLine.transform).AddComponent<AudioSource>();
		GameObject throwStartLine = Obj("ThrowStartLine", null, 8f, 0f);
		Obj("HelpVisualization", throwStartLine.transform);

		// Both foot buttons sit left of centre at x = -17 and -23, and the throw button at x = 20,
		// all at y = -11 under the anchor. Only the foot buttons get a SwipeButton child.
		ControlButton("RunRightFootButton", anchor, -17f, true);
		ControlButton("RunLeftFootButton", anchor, -23f, true);
		Obj("HelpVisualization", ControlButton("ThrowButton", anchor, 20f, false).transform);

		Text("SuperSkillText", anchor).transform.localPosition = new Vector3(-20f, 12f, 0f);
		tk2dTextMesh linkText = Text("SuperSkillLinkText", anchor);
		Obj("TrainingBonusVisualization", linkText.transform);
		Obj("HelpVisualization", linkText.transform);
		Obj("CompetitionBetVisualization", linkText.transform);
		Obj("SuperSkillParticleSystem", anchor).AddComponent<ParticleSystem>();
		Button("SuperSkillInfoButton", anchor);
		Button("GameMenuButton", anchor);
		Button("RestartButton", anchor);
		tk2dUIItem help = Button("HelpButton", anchor);
		help.gameObject.AddComponent<SimpleObjectMover>();
		Text("HelpText", help.transform).gameObject.AddComponent<tk2dUITweenItem>();
		Build<HelpController>("HelpGameObject", anchor);
		Build<InGameHelpController>("InGameHelp", anchor);
		Text("WatermarkText", anchor);
		Obj("Flag", Button("CountryButton", anchor).transform).AddComponent<SpriteRenderer>();
		Text("HelpText", Obj("HelpVisualization", Button("TrophyButton", anchor).transform).transform);
		tk2dUIItem goodies = Button("GoodiesButton", anchor);
		// Only the goodies visualization gets a text mesh; the competition button's visualization
		// below has none.
		ButtonVisualization(goodies).AddComponent<tk2dTextMesh>();
		Obj("HelpVisualization", goodies.transform);
		ButtonVisualization(Button("CompetitionButton", anchor));
		tk2dTextMesh coachMessage = Text("CoachMessage", anchor);
		// ScaleTextsToFit receives a maxWidth of 14 for the coach message.
		coachMessage.gameObject.AddComponent<ScaleTextsToFit>().maxWidth = 14f;

		tk2dTextMesh score = Text("Score", anchor);
		score.transform.localPosition = new Vector3(0f, 10f, 0f);
		GameObject scoreSysfont = Obj("ScoreSysfont", score.transform);
		scoreSysfont.AddComponent<MeshRenderer>();
		// Score shows its value in two forms: the tk2d mesh and a child with a Unity TextMesh.
		// GameConsole.Texts lists both kinds.
		scoreSysfont.AddComponent<TextMesh>();
		score.gameObject.AddComponent<Score>().throwLine = throwLine;
	}

	/// <summary>
	/// Every control button shares y = -11 and gets a Sprite and an AdjustableControl child; foot
	/// decides whether a SwipeButton child is added.
	/// </summary>
	static tk2dUIItem ControlButton(string name, Transform anchor, float x, bool foot) {
		tk2dUIItem button = Button(name, anchor);
		button.transform.localPosition = new Vector3(x, -11f, 0f);
		Obj("Sprite", button.transform).AddComponent<tk2dSprite>();
		Obj("AdjustableControl", button.transform);
		if (foot) {
			Obj("SwipeButton", button.transform);
		}
		return button;
	}

	static GameObject ButtonVisualization(tk2dUIItem button) {
		GameObject visualization = Obj("ButtonVisualization", button.transform);
		visualization.AddComponent<SimpleObjectMover>();
		visualization.AddComponent<tk2dUITweenItem>();
		return visualization;
	}
}
