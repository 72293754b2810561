/*
 * Holds the game-wide state of a persistent singleton and sets up a run. Its fields cover the
 * prefabs, windows, player identity, competition data, leaderboard caches and results. Start drops
 * any duplicate instance, then restores saved data or sets fresh defaults. It then picks a
 * language, fills in a default country, and either fetches scores at once or logs in to the chosen
 * social provider first. Finally it keeps the object across scenes and starts SetScene, which
 * OnLevelWasLoaded repeats on every later scene load. SetPlayer rebuilds the thrower, using either
 * the player's own equipment or the equipment stored on the competition opponent's entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Facebook;

public partial class GameManager : Singleton<GameManager> {
	
	[HideInInspector]
	public int assumedScreenDpi = 219;
	/// <summary>
	/// SetPlayer picks one of these three prefabs by ThrowerType; any type other than StrongThrower
	/// or FastThrower falls back to basicThrowerPrefab.
	/// </summary>
	public PlayerControl basicThrowerPrefab;
	public PlayerControl strongThrowerPrefab;
	public PlayerControl fastThrowerPrefab;
	public GrandStandController grandStandPrefab;
	
	public GrandStandController grandStand;
	/// <summary>
	/// Replaced on each SetPlayer call; the previous instance's GameObject is destroyed first, so
	/// other code should not hold on to an old reference.
	/// </summary>
	public PlayerControl player;
	/// <summary>
	/// Both lines are handed to every newly created player in SetPlayer, so they must be assigned
	/// before the first SetPlayer call.
	/// </summary>
	public GameObject throwLine;
	public GameObject throwStartLine;
	
	public GameObject distanceFlagPrefab;
	public GameObject sessionBestFlagPrefab;
	public GameObject alltimeBestFlagPrefab;
	public GameObject friendAlltimeFlagPrefab;
	public GameObject friendDailyTopFlagPrefab;
	public GameObject worldDailyTopFlagPrefab;
	public GameObject worldAlltimeTopFlagPrefab;
	public GameObject countryDailyTopFlagPrefab;
	public GameObject playersLeagueLiveTopFlagPrefab;
	public GameObject competitionCompetitorFlagPrefab;
	public GameObject competitionPlayerFlagPrefab;
	
	public ResultWindowController resultWindowPrefab;
	ResultWindowController resultWindow;
	public CompetitionResultWindowController competitionResultWindowPrefab;
	CompetitionResultWindowController competitionResultWindow;
	public WindowController superSkillInfoWindowPrefab;
	public SuperSkillWindowController superSkillInfoWindow;
	public ScoresWindowController leaderboardsWindowPrefab;
	ScoresWindowController leaderboardsWindow;
	public WindowController gameMenuWindowPrefab;
	GameMenuWindowController gameMenuWindow;
	public SettingsWindowController settingsWindowPrefab;
	public SettingsWindowController settingsWindow;
	public LanguageWindowController languageWindowPrefab;
	LanguageWindowController languageWindow;
	public ControlsAdjustWindowController controlsAdjustWindowPrefab;
	ControlsAdjustWindowController controlsAdjustWindow;
	public GameInfoWindowController gameInfoWindowPrefab;
	GameInfoWindowController gameInfoWindow;
	public RateWindowController rateWindowPrefab;
	RateWindowController rateWindow;
	public TrophiesWindowController trophiesWindowPrefab;
	TrophiesWindowController trophiesWindow;
	public SocialProviderWindowController socialProviderWindowPrefab;
	SocialProviderWindowController socialProviderWindow;
	public CountrySelectionWindowController countrySelectionWindowPrefab;
	public CountrySelectionWindowController countrySelectionWindow;
	public GoodiesWindowController goodiesWindowPrefab;
	public GoodiesWindowController goodiesWindow;
	public CompetitionWindowController competitionWindowPrefab;
	public CompetitionWindowController competitionWindow;
	public CompetitionFinishedWindowController competitionFinishedWindowPrefab;
	public CompetitionFinishedWindowController competitionFinishedWindow;
	public VitaminsReceivedWindowController vitaminsReceivedWindowPrefab;
	VitaminsReceivedWindowController vitaminsReceivedWindow;
	tk2dTextMesh superSkillText;
	tk2dTextMesh superSkillLinkText;
	public GameObject superSkillParticleSystem;
	public GameObject throwButtonHelpVisualization;
	tk2dUIItem superSkillInfoButton;
	GameObject helpGameObject;
	public tk2dUIItem helpButton;
	GameObject inGameHelpGameObject;
	public tk2dUIItem trophyButton;
	public tk2dUIItem countryButton;
	public tk2dUIItem goodiesButton;
	public tk2dUIItem competitionButton;
	int competitionButtonEnableCount;
	/// <summary>
	/// In Start, when no save is loaded, todaysCompetitionCount is reset to 0 and tccut is set to
	/// realtimeSinceStartup. tcccs is then computed from both with PlayerControl.Calc, so all three
	/// are written together and should be changed together.
	/// </summary>
	[HideInInspector]
	public int todaysCompetitionCount;
	[HideInInspector]
	public float tccut;
	[HideInInspector]
	public string tcccs;
	GameObject trophyButtonHelpVisualization;
	Transform centerCameraAnchor;
	
	public bool loadGameAtStartup = true;
	
	public bool askRating;
	
	/// <summary>
	/// Passed as the value of every GA.API.Design.NewEvent call made in Start and ChangeLanguage.
	/// </summary>
	public int gameStartCount;
	
	// GameVersion
	string gameVersion = "1.4.3";
	
	// PlayerId
	string playerId = "Me";
	
	// PlayerName (default name is Me)
	string playerName = "Me";
	
	// Player's current country codes (or recently selected)
	string playerCountryCode = null;
	/// <summary>
	/// Start fills an empty country code with GetDefaultCountryCode only while this flag is true.
	/// </summary>
	public bool isDefaultCountryCode = true;
	
	// FPS counter
	public FpsCounter fpsCounter;
	
	SOMEStatus currentSOMEStatus = SOMEStatus.none;
	float lastSOMEStatusUpdateTime;
	float onFacebookInitCompleteLastExecuteTime = -10f;
	bool facebookInitCalled;
	
	// Timescale saving
	float timeScaleBeforeSomeSuspend;
	bool wasZenOn;
	bool wasRageOn;
	
	// Current skill setting
	public float csm;
	
	// Competition data
	public CompetitionMode currentCompetitionMode = CompetitionMode.None;
	/// <summary>
	/// Exposed read-only through LastTurnCompetitionModeTransition.
	/// </summary>
	CompetitionModeTransition lastCompetitionModeTransition = CompetitionModeTransition.None;
	bool competitionModeTransitionSetThisTurn;
	int aloneCompetitionThrows = 3;
	int competitionTurnNumber;
	public float competitionSuperSkillBet;
	bool localPlayerStartedCompetition;
	
	bool isFetchingCompetitor;
	bool fetchingCompetitorFailed;
	/// <summary>
	/// On the competitor's turn SetPlayer reads "tt", "jt" and "st" from this entry's appdata and
	/// unboxes each as long. The entry must therefore hold those keys as boxed long values, or the
	/// cast throws.
	/// </summary>
	public HighScoreListEntry targetCompetitionEntry;
	/// <summary>
	/// SetPlayer indexes this list with CompetitorsTurnNumber() on the competitor's turn, so it
	/// needs an element for that turn number.
	/// </summary>
	public List<CompetitionThrowRecord> opponentsCompetitionThrows;
	public List<CompetitionThrowRecord> playersCompetitionThrows;
	bool lastThrowWasCompetitors;
	public Queue<HighScoreListEntry> doneCompetitions = new Queue<HighScoreListEntry>();
	public Queue<HighScoreListEntry> doneFriendCompetitions = new Queue<HighScoreListEntry>();
	
	// Social network
	
	public IAPManager iapManager;
	/// <summary>
	/// LoginSocial branches on this value; a provider other than Facebook, GooglePlayGames or
	/// GameCenter leads to no login at all.
	/// </summary>
	public SocialProvider socialProvider;
	string leaderboardBestThrowIdGPG = "YOUR_GPG_LEADERBOARD_BEST_THROW_ID";
	string achievement70MThrowGPG = "YOUR_GPG_ACHIEVEMENT_70M_THROW_ID";
	string achievement80MThrowGPG = "YOUR_GPG_ACHIEVEMENT_80M_THROW_ID";
	string achievement90MThrowGPG = "YOUR_GPG_ACHIEVEMENT_90M_THROW_ID";
	string achievement100MThrowGPG = "YOUR_GPG_ACHIEVEMENT_100M_THROW_ID";
	string achievement110MThrowGPG = "YOUR_GPG_ACHIEVEMENT_110M_THROW_ID";
	string achievement120MThrowGPG = "YOUR_GPG_ACHIEVEMENT_120M_THROW_ID";
	string achievement130MThrowGPG = "YOUR_GPG_ACHIEVEMENT_130M_THROW_ID";
	string achievementRunnersGPG = "YOUR_GPG_ACHIEVEMENT_RUNNERS_ID";
	string achievementAdvancedJavelinGPG = "YOUR_GPG_ACHIEVEMENT_ADVANCED_JAVELIN_ID";
	string achievementRageGPG = "YOUR_GPG_ACHIEVEMENT_RAGE_ID";
	string achievementSprintersGPG = "YOUR_GPG_ACHIEVEMENT_SPRINTERS_ID";
	string achievementDevilsGPG = "YOUR_GPG_ACHIEVEMENT_DEVILS_ID";
	string achievementProJavelinGPG = "YOUR_GPG_ACHIEVEMENT_PRO_JAVELIN_ID";
	string achievementSeppoGPG = "YOUR_GPG_ACHIEVEMENT_SEPPO_ID";
	string achievementGrandStandGPG = "YOUR_GPG_ACHIEVEMENT_GRAND_STAND_ID";
	string achievementNinjaGPG = "YOUR_GPG_ACHIEVEMENT_NINJA_ID";
	string achievementZenGPG = "YOUR_GPG_ACHIEVEMENT_ZEN_ID";
	string achievementSuperShoesGPG = "YOUR_GPG_ACHIEVEMENT_SUPER_SHOES_ID";
	string achievementSuperJavelinGPG = "YOUR_GPG_ACHIEVEMENT_SUPER_JAVELIN_ID";
	string achievementLeagueThrowerGPG = "YOUR_GPG_ACHIEVEMENT_LEAGUE_THROWER_ID";
	string achievementBronzeLeagueThrowerGPG = "YOUR_GPG_ACHIEVEMENT_BRONZE_LEAGUE_THROWER_ID";
	string achievementSilverLeagueThrowerGPG = "YOUR_GPG_ACHIEVEMENT_SILVER_LEAGUE_THROWER_ID";
	string achievementGoldLeagueThrowerGPG = "YOUR_GPG_ACHIEVEMENT_GOLD_LEAGUE_THROWER_ID";
	
	string leaderboardBestThrowIdGC = "worldtop";
	string achievement70MThrowGC = "LeagueLevelThrow";
	string achievement80MThrowGC = "GoodThrow";
	string achievement90MThrowGC = "GreatThrow";
	string achievement100MThrowGC = "TerrificThrow";
	string achievement110MThrowGC = "MagicalThrow";
	string achievement120MThrowGC = "UnbelievableThrow";
	string achievement130MThrowGC = "EpicThrow";
	string achievementRunnersGC = "Runners";
	string achievementAdvancedJavelinGC = "AdvancedJavelin";
	string achievementRageGC = "Rage";
	string achievementSprintersGC = "Sprinters";
	string achievementDevilsGC = "Devils";
	string achievementProJavelinGC = "ProJavelin";
	string achievementSeppoGC = "Seppo";
	string achievementGrandStandGC = "GrandStand";
	string achievementNinjaGC = "Ninja";
	string achievementZenGC = "Zen";
	string achievementSuperShoesGC = "Aces";
	string achievementSuperJavelinGC = "Lightning";
	string achievementLeagueThrowerGC = "LeagueThrower";
	string achievementBronzeLeagueThrowerGC = "BronzeLeagueThrower";
	string achievementSilverLeagueThrowerGC = "SilverLeagueThrower";
	string achievementGoldLeagueThrowerGC = "GoldLeagueThrower";
	
	
	// Types saved by SaveLoad
	
	public JavelinType currentJavelinType = JavelinType.BasicJavelin;
	public ShoeType currentShoeType = ShoeType.BasicShoes;
	/// <summary>
	/// SetPlayer builds the player from these three values, except on the competitor's turn in a
	/// competition.
	/// </summary>
	public ThrowerType currentThrowerType = ThrowerType.BasicThrower;
	
	bool ratingAsked;
	bool shouldAskCountryCode;
	
	/// <summary>
	/// An empty value means no language has been chosen yet. Start then derives one from the system
	/// language for ten languages, and otherwise leaves it empty. ChangeLanguage ignores the empty
	/// code, and the GA language event reports "en" instead.
	/// </summary>
	public string languageCode = string.Empty;
	
	public string googlePlayVitaminsPurchaseCode = string.Empty;
	
	
	public bool restarted;
	
	public bool levelLoaded;
	
	public bool xiitor;
	
	public AudioClip[] superSkillGrowSounds;
	
	// Friend list
	Dictionary<string, FacebookFriendInfo> friends = new Dictionary<string, FacebookFriendInfo>();
	public List<string> joinedInvitedFriends = new List<string>();
	public Dictionary<string, List<string>> pendingInvites = new Dictionary<string, List<string>>();  // <fbFriendId, invitedPlayerIdList>
	public string devFBIdAndName = "100000000000004;Morgan Lake";
	Dictionary<string, FacebookFriendInfo> devFriends = new Dictionary<string, FacebookFriendInfo>() {
		{"100000000000001", new FacebookFriendInfo("100000000000001", "Alex Rivers", true)},
		{"100000000000002", new FacebookFriendInfo("100000000000002", "Sam Hollow", true)},
		
		{"Sam Hollow", new FacebookFriendInfo("Sam Hollow", "Sam Hollow", true)},
		{"Robin Vale", new FacebookFriendInfo("Robin Vale", "Robin Vale", true)},
		{"Jordan Pike", new FacebookFriendInfo("Jordan Pike", "Jordan Pike", true)},
		{"Casey Moor", new FacebookFriendInfo("Casey Moor", "Casey Moor", true)},
		{"Sam Testing", new FacebookFriendInfo("Sam Testing", "Sam Testing", true)},
		
		{"100000000000003", new FacebookFriendInfo("100000000000003", "Taylor Brook", true)},
	};
	List<string> devJoinedInvitedFriends = new List<string>();
	
	// For testing - Get all country flags into Dictionary so sprite can be assigned to country by country code
	Dictionary<string, Sprite> countryFlagSprites = new Dictionary<string, Sprite>();
	
	// Throw record
	ThrowRecord currentThrowRecord;
	ThrowRecord previousThrowRecord;
	List<ThrowRecord> throwRecords = new List<ThrowRecord>();
	
	
	// Leaderboards
	public bool worldTopFetched;
	public bool countryTopFetched;
	public bool friendTopFetched;
	
	public bool playersRankingTopFetched;
	public bool playersLeagueLiveTopFetched;
	
	HighScoreList _friendAlltimeTop;
	HighScoreList _friendDailyTop;
	HighScoreList _worldDailyTop;
	HighScoreList _worldAlltimeTop;
	HighScoreList _countryDailyTop;
	HighScoreList _playersRankingTop;
	HighScoreList _prevDayPlayersRankingTop;
	HighScoreList _playersLeagueLiveTop;
	HighScoreList _currentCompetitionTop;
	HighScoreList _competitionList;
	
	int playersRankingLeague;
	
	public int previouslyInformedRankingLeague;
	public string previouslyInformedRankingListName = string.Empty;
	
	public HighScoreListEntry targetFriendAlltimeTopEntry = null;
	public HighScoreListEntry targetFriendDailyTopEntry = null;
	public HighScoreListEntry targetWorldDailyTopEntry = null;
	/// <summary>
	/// Cleared by the PlayerCountryCode setter when the country actually changes.
	/// </summary>
	public HighScoreListEntry targetCountryDailyTopEntry = null;
	public HighScoreListEntry targetWorldAlltimeTopEntry = null;
	public HighScoreListEntry targetPlayersLeagueLiveTopEntry = null;
	
	float leaderBoardsRefreshTime;
	bool friendListFetched;
	
	// Results of current player
	public float todaysBestResult;
	public float tbrut;
	public string tbrs;
	float alltimeBestResult;
	public float abrut;
	public string abrs;
	
	// Results previously informed to player
	public float previousTodaysBestResult;
	public float previousAlltimeBestResult;
	
	public int? previousWorldDailyTopRank;
	public float? previousWorldDailyTopScore;
	/// <summary>
	/// The PlayerCountryCode setter resets this country pair to null whenever the code actually
	/// changes, so ranks from the old country's list are not compared with the new one.
	/// </summary>
	public int? previousCountryDailyTopRank;
	public float? previousCountryDailyTopScore;
	public int? previousWorldAlltimeTopRank;
	public float? previousWorldAlltimeTopScore;
	public int? previousFriendAlltimeTopRank;
	public float? previousFriendAlltimeTopScore;
	public int? previousFriendDailyTopRank;
	public float? previousFriendDailyTopScore;
	public int? previousPlayersLeagueLiveTopRank;
	public float? previousPlayersLeagueLiveTopScore;
	
	/// <summary>
	/// Set once in Start from the local clock via FormatAsDate.
	/// </summary>
	public string todayString;
	
	public float AlltimeBestResult {
		get {return alltimeBestResult;}
		set {alltimeBestResult = value;}
	}
	
	public CompetitionModeTransition LastTurnCompetitionModeTransition {
		get {return lastCompetitionModeTransition;}
	}
	
	/// <summary>
	/// The same string is also given to GA as the build and to SelsarenScoresApi as appVersion in
	/// Start.
	/// </summary>
	public string GetVersion() {
		return gameVersion;
	}
	
	/// <summary>
	/// Returns the fixed string "Android", which Start passes to SelsarenScoresApi as osInfo.
	/// </summary>
	public string GetOS() {
		return "Android";
	}
	
	/// <summary>
	/// The setter clamps the value: the upper bound alltimeBestResult + 2 is checked first, and the
	/// floor of 60 only applies otherwise. With an all-time best of 75, setting 80 stores 77 and
	/// setting 50 stores 60.
	/// </summary>
	public float CSM {
		get {return csm;}
		set {
			csm = value;
			// When alltimeBestResult is below 58 the bounds cross: with a best of 50, setting 55
			// stores 52 while setting 40 stores 60. Writing the public csm field directly skips
			// this clamping entirely.
			if (csm > alltimeBestResult + 2f) {
				csm = alltimeBestResult + 2f;
			} else if (csm < 60f) {
				csm = 60f;
			}
		}
	}
	
	public string PlayerName {
		get {return playerName;}
		set {playerName = value;}
	}
	
	public string PlayerId {
		get {return playerId;}
		set {playerId = value;}
	}
	
	/// <summary>
	/// The setter refreshes the country button flag on every assignment, even when the code is
	/// unchanged.
	/// </summary>
	public string PlayerCountryCode {
		get {return playerCountryCode;}
		set {
			string oldCode = playerCountryCode;
			playerCountryCode = value;
			SetCountryButtonFlag();
			// Only a real change clears the cached country target and ranks and starts a new
			// GetScoresFromServer run, so re-assigning the same code costs no server request.
			if (oldCode != value) {
				targetCountryDailyTopEntry = null;
				previousCountryDailyTopRank = null;
				previousCountryDailyTopScore = null;
				StartCoroutine(GetScoresFromServer());  // Update country leaderboard
			}
		}
	}
	
	/// <summary>
	/// Assigns the field without the setter's flag refresh, state reset or score fetch.
	/// </summary>
	public void SetLoadedPlayerCountryCode(string code) {
		playerCountryCode = code;
	}
	
	/// <summary>
	/// sysFontColor is applied to the shared material in SetSysfontShader.
	/// </summary>
	public Color sysFontColor;
	public Color enabledButtonColor;
	public Color selectedButtonColor;
	public Color disabledButtonColor;
	
	public GameObject watermarkText;
	
	public Dictionary<string, float> superSkillDistances = new Dictionary<string, float>();
	public Dictionary<string, float> ssduts = new Dictionary<string, float>();
	public Dictionary<string, string> ssds = new Dictionary<string, string>();
	public Dictionary<string, float> superSkillBonuses = new Dictionary<string, float>();
	public Dictionary<string, float> ssbuts = new Dictionary<string, float>();
	public Dictionary<string, string> ssbs = new Dictionary<string, string>();
	
	bool reloading;
	public bool adjustingControls;
	public TouchScreenGestureReader gestureReader;
	public GameObject dragUIItem;
	public Vector3 dragStartPosition;
	public Vector2 throwButtonPos;
	public Vector2 leftStepButtonPos;
	public Vector2 rightStepButtonPos;
	public float buttonScale;
	bool audioEnabled = true;
	tk2dUIItem gameMenuButton;
	tk2dUIItem restartButton;
	public Dictionary<int, GameObject> lastSwipeButtons = new Dictionary<int, GameObject>();
	public Shader sysfontShader;
	int throwNumber;
	int completedThrowNumber;
	int lastRageThrowNumber;
	int lastZenThrowNumber;
	bool isHelpOn;
	/// <summary>
	/// -1 means no interstitial has been tied to a throw yet. Start lowers the frequency from 15 to
	/// 5 when IsDebugLogging returns true.
	/// </summary>
	int lastInterstitialThrowNumber = -1;
	int interstitialThrowFrequency = 15;
	int interstitialsDisplayed;
	float currentlyShownSuperSkillValue;
	FastBloom bloomEffect;
	Vignetting zenEffect;
	Dictionary<string, string> playerPubidToPrividMap = new Dictionary<string, string>();
	public bool isRageGoodieEnabled;
	public bool isZenGoodieEnabled;
	public string vitaminsReceived = string.Empty;
	public bool vitaminsWaiting;
	public JavelinController[] availableJavelins;
	public JavelinController selectedJavelin;
	public bool isGrandStandGoodieEnabled;
	public tk2dUIItem rightStepButton;
	public tk2dUIItem leftStepButton;
	public tk2dUIItem throwButton;
	public tk2dSprite rightStepButtonSprite;
	public tk2dSprite leftStepButtonSprite;
	public tk2dSprite throwButtonSprite;
	public Sprite stepButtonDisabledSprite;
	public Sprite throwButtonDisabledSprite;
	public RecordingSetting recordingSetting;
	bool isEveryplayReadyForRecording;
	public bool superSkillLearned;
	public bool sessionFirstSuperskillAnimationShown;
	public float vrut;
	public string vcs;
	public float vwut;
	public string vwcs;
	
	/// <summary>
	/// Static, so it holds across instances and scene loads. While it is true, SetSysfontShader
	/// returns without touching any material.
	/// </summary>
	public static bool sysFontShaderChanged = false;
	
	/// <summary>
	/// Called from the PlayerCountryCode setter on every assignment. When countryButton is unset it
	/// only logs an error, and the flag stays as it was.
	/// </summary>
	private void SetCountryButtonFlag () {
		if (countryButton != null) {
			// The button is activated briefly and the SpriteRenderer is looked up with inactive
			// children included, so a hidden parent does not hide it. The button's own earlier
			// active state is then restored.
			bool wasActive = countryButton.gameObject.activeSelf;
			countryButton.gameObject.SetActive(true);
			// Takes the first SpriteRenderer in hierarchy order, which can be one on the button
			// itself. If the button has none at all, indexing [0] throws.
			SpriteRenderer spriteRenderer = countryButton.gameObject.GetComponentsInChildren<SpriteRenderer>(true)[0];
			spriteRenderer.sprite = GetCountryFlagSprite(playerCountryCode);
			
			countryButton.gameObject.SetActive(wasActive);
		} else {
			Debug.LogError("GameManager::SetCountryButtonFlag - country button was null - could not set flag sprite for country " + playerCountryCode );
		}
	}
	
	void Awake () {
		
	}
	
	// Need this for Google to be able to use NSLog
	// GPGSettings - Advanced Options - "NSLog Enhancement"
	public static void NSLogIos (string logString, string stackTrace, LogType type) {
	}
	
	/// <summary>
	/// The setup order matters here: the duplicate check runs first, data is loaded before language
	/// and country are derived from it, and the gesture and Everyplay handlers are attached last.
	/// </summary>
	void Start () {
		// A second GameManager, for example one placed in a scene that is loaded again, destroys
		// itself before doing any setup. Only the first instance keeps running.
		if (Singleton<GameManager>.Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		Application.targetFrameRate = 60;
		
		ReadButtonPositions();
		
		todayString = FormatAsDate(System.DateTime.Now);
		
		// When SaveLoad.Load returns true the saved fields are used as they are. Otherwise only
		// the vitamins and competition fields are given fresh values here.
		if (SaveLoad.Load()) {
			
		} else {
			// VITAMINS
			vitaminsReceived = string.Empty;
			// vrut uses Time.time, while tccut below uses realtimeSinceStartup; each
			// checksum-style field is computed from its own pair of values.
			vrut = UnityEngine.Time.time; vcs = PlayerControl.Calc(vitaminsReceived, vrut);
			
			// COMPETITIONS
			todaysCompetitionCount = 0;
			tccut = UnityEngine.Time.realtimeSinceStartup;
			tcccs = PlayerControl.Calc((float)todaysCompetitionCount, tccut);
		}
		
		GA.SettingsGA.Build = gameVersion;
		
		// Check for new purchases
		iapManager.Initialize();
		
		string systemLanguage = UnityEngine.Application.systemLanguage.ToString();
		if (systemLanguage == null) systemLanguage = string.Empty;
		GA.API.Design.NewEvent("SystemLanguage:" + systemLanguage, gameStartCount);
		// If this hasn't been set yet
		if (languageCode == string.Empty) {
			if (Application.systemLanguage == SystemLanguage.Finnish) {  // Finnish
				languageCode = "fi";
			} else if (Application.systemLanguage == SystemLanguage.Swedish) {  // Swedish
				languageCode = "sv";
			} else if (Application.systemLanguage == SystemLanguage.Italian) {  // Italian
				languageCode = "it";
			} else if (Application.systemLanguage == SystemLanguage.Portuguese) {
				languageCode = "pt";
			} else if (Application.systemLanguage == SystemLanguage.Polish) {  // Polish
				languageCode = "pl";
			} else if (Application.systemLanguage == SystemLanguage.Spanish) {
				languageCode = "es";
			} else if (Application.systemLanguage == SystemLanguage.German) {  // German
				languageCode = "de";
			} else if (Application.systemLanguage == SystemLanguage.French) {  // French
				languageCode = "fr";
			} else if (Application.systemLanguage == SystemLanguage.Norwegian) {  // Norwegian
				languageCode = "no";
			} else if (Application.systemLanguage == SystemLanguage.Russian) {  // Russian
				languageCode = "ru";
			}
		}
		
		// saveOnChange is false, so startup neither sends a ChangeLanguage event nor saves. An
		// empty or unsupported code returns early and leaves LanguageManager unchanged.
		ChangeLanguage(languageCode, false);
		
		// GA: setting language
		string gaLanguage = languageCode;
		if (gaLanguage == string.Empty) gaLanguage = "en";
		GA.API.Design.NewEvent("Language:" + gaLanguage, gameStartCount);
		
		
		// Writing the field rather than the property skips the setter's flag refresh and score
		// fetch, since scores are fetched just below or after the social login.
		if (isDefaultCountryCode && string.IsNullOrEmpty(PlayerCountryCode)) {
			playerCountryCode = GetDefaultCountryCode();
		}
		
		SelsarenScoresApi.Instance.appVersion = gameVersion;
		SelsarenScoresApi.Instance.osInfo = GetOS();
		// "Me" is the default player id and means no social account is bound. Otherwise
		// LoginSocial runs 0.1 seconds later through Invoke, which looks the method up by its
		// string name, so renaming it breaks this call.
		if (PlayerId == "Me") {  // If no social network is bound, get scores straight away - if social network is bound, scores will be obtained when social network ready event is received
			StartCoroutine(GetScoresFromServer());
		} else {
			Invoke("LoginSocial", 0.1f);
		}
		
		// Keeps this object across scene changes; OnLevelWasLoaded then starts SetScene again for
		// each new scene.
		DontDestroyOnLoad(this.gameObject);
		StartCoroutine(SetScene());
		
		// Touch presses, moves and releases from the gesture reader are routed to this class's
		// handlers.
		gestureReader.RegisterPressHandler(PressHandler);
		gestureReader.RegisterMoveHandler(MoveHandler);
		gestureReader.RegisterReleaseHandler(ReleaseHandler);
		
		GA.API.Design.NewEvent("GameRun", gameStartCount);
		
		Everyplay.ReadyForRecording += OnEveryplayReadyForRecordingStateChange;
		Everyplay.UploadDidComplete += OnEveryplayUploadDidComplete;
		
		// Set a shorter interstitial throw frequency for debug
		if (IsDebugLogging()) interstitialThrowFrequency = 5;
	}
	
	/// <summary>
	/// Recording starts only on a change from not ready to ready, and only while recording is
	/// enabled and the player is still in the Starting phase. The flag is stored after the check,
	/// so a repeated "ready" report does not start a second recording.
	/// </summary>
	public void OnEveryplayReadyForRecordingStateChange (bool isReadyOrNot) {
		if (!isEveryplayReadyForRecording && isReadyOrNot && IsRecordingEnabled() && player != null && player.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Starting) {
			StartEveryplayRecording();
		}
		isEveryplayReadyForRecording = isReadyOrNot;
	}
	
	public void OnEveryplayUploadDidComplete (int videoId) {
		GA.API.Design.NewEvent("Video:UploadComplete", gameStartCount);
	}
	
	public bool IsEveryplayReadyForRecording () {
		return isEveryplayReadyForRecording;
	}
	
	/// <summary>
	/// Picks the login routine for the bound provider; it is called by name through Invoke from
	/// Start.
	/// </summary>
	public void LoginSocial () {
		if (socialProvider == SocialProvider.Facebook) {
			LoginFacebook();
		} else if (socialProvider == SocialProvider.GooglePlayGames) {
			LoginGooglePlayGames();
		} else if (socialProvider == SocialProvider.GameCenter) {
			LoginGameCenter();
		}
	}
	
	/// <summary>
	/// Null, empty or unsupported codes are ignored, so languageCode only ever holds a code
	/// LanguageManager accepted, apart from a value loaded from the save.
	/// </summary>
	public void ChangeLanguage(string newLanguageCode, bool saveOnChange = true) {
		
		if (newLanguageCode == null || newLanguageCode == string.Empty) return;
		if (!LanguageManager.Instance.IsLanguageSupported(newLanguageCode)) return;
		
		languageCode = newLanguageCode;
		LanguageManager.Instance.ChangeLanguage(newLanguageCode);
		
		// Only a change made by the user is reported and saved; the call from Start passes false.
		if (saveOnChange) {
			GA.API.Design.NewEvent("ChangeLanguage:" + newLanguageCode, gameStartCount);
			SaveLoad.Save();
		}
	}
	
	/// <summary>
	/// Repeats the duplicate check from Start, so an extra GameManager that arrives with a newly
	/// loaded scene removes itself instead of running SetScene.
	/// </summary>
	void OnLevelWasLoaded () {
		if (Singleton<GameManager>.Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		StartCoroutine(SetScene());
	}
	
	/// <summary>
	/// Changes the sharedMaterial, so every text using that material gets the new color and shader.
	/// The color is set before the shader lookup, so it still applies when "GUI/3D Text Shader" is
	/// not found. This method does not set sysFontShaderChanged itself.
	/// </summary>
	public void SetSysfontShader (TextMesh anyText) {
		if (sysFontShaderChanged) {
			return;
		}
		MeshRenderer mr = anyText.GetComponent<MeshRenderer>();
		Material m = mr.sharedMaterial;
		m.color = sysFontColor;
		
		Shader s = Shader.Find("GUI/3D Text Shader");
		if (s == null) {
			return;
		}
		
		m.shader = s;
	}
	
	/// <summary>
	/// Destroys any existing player and builds a fresh one, so it can run at the start of each
	/// throw and for each side of a competition.
	/// </summary>
	public void SetPlayer () {
		if (player != null) {
			Destroy(player.gameObject);
		}
		
		GameManager.ThrowerType playerThrowerType = currentThrowerType;
		GameManager.JavelinType playerJavelinType = currentJavelinType;
		GameManager.ShoeType playerShoeType = currentShoeType;
		
		// On the competitor's turn, the opponent's stored thrower, javelin and shoe types replace
		// the local player's equipment. The values are unboxed as long and then cast to the enums.
		if (IsCompetitorsTurn()) {
			playerThrowerType = (GameManager.ThrowerType)(long)targetCompetitionEntry.GetAppdataObject("tt");
			playerJavelinType = (GameManager.JavelinType)(long)targetCompetitionEntry.GetAppdataObject("jt");
			playerShoeType    = (GameManager.ShoeType)(long)targetCompetitionEntry.GetAppdataObject("st");
		}
		
		if (playerThrowerType == GameManager.ThrowerType.StrongThrower) {
			player = Instantiate(strongThrowerPrefab) as PlayerControl;
		} else if (playerThrowerType == GameManager.ThrowerType.FastThrower) {
			player = Instantiate(fastThrowerPrefab) as PlayerControl;
		} else {
			player = Instantiate(basicThrowerPrefab) as PlayerControl;
		}
		player.transform.position = new Vector3(-19f, 0, 0);
		player.throwLine = throwLine;
		player.throwStartLine = throwStartLine;
		player.SetJavelin(playerJavelinType);
		player.SetShoes(playerShoeType);
		SetPlayerValues();
		
		// The new player gets the opponent's recorded throw for the current competitor turn and
		// plays it back instead of taking input.
		if (IsCompetitorsTurn()) {
			player.SetSimulatedThrow(opponentsCompetitionThrows[CompetitorsTurnNumber()]);
		}
		
		// Registered with Score last, so the score tracks the instance that was just created and
		// fully set up.
		Score.Instance.SetPlayer(player);
	}
}
