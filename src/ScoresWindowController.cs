/*
 * Drives the high score window: picks which of five leaderboards to show, turns on its header,
 * flag and buttons, and moves the continue and next-list buttons when Google Play Games buttons
 * need room. OnEnable picks the starting list from GameManager's fetched data and refreshes
 * through SetHighscoreList. AnimatedToggleHighscoreList slides the window away, advances to the
 * next list, refreshes and slides it back. The remaining handlers and key presses forward to
 * GameManager, which holds all the lists and their fetch flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ScoresWindowController : WindowController {
	/// <summary>
	/// The toggle cycles WorldDaily, FriendDaily, CountryDaily, FriendAlltime, WorldAlltime and
	/// back to WorldDaily, skipping daily lists that lack entries.
	/// </summary>
	private enum HighScoreListType {
		WorldDailyTop,
		FriendDailyTop,
		FriendAlltimeTop,
		WorldAlltimeTop,
		CountryDailyTop
	}
	
	public MenuHighScoreList highScoreList;
	public GameObject inviteFriendsButton;
	public GameObject loginFacebookButton;
	public GameObject nextHighScoreListButton;
    public GameObject continueButton;
	public tk2dTextMesh headerText;
	public ScaleTextsToFit headerTextScaler;
	public tk2dTextMesh loginFacebookInfoText;
	public GameObject loadingTopText;
    public GameObject googlePlayGamesLeaderboardsButton;
    public GameObject googlePlayGamesAchievementsButton;
    public GameObject gameCenterAchievementsButton;

    /// <summary>
    /// Vector3.zero means not captured yet, so the first OnEnable records the layout positions that
    /// the Google Play Games shift is measured from and restored to.
    /// </summary>
    private Vector3 continueStartPosition;
    private Vector3 nextHighScoreButtonStartPosition;

	public GameObject worldDailyTopFlag;
	public GameObject worldAlltimeTopFlag;
	public GameObject friendDailyTopFlag;
	public GameObject friendAlltimeTopFlag;
	public GameObject dailyCountryTopFlag;
	
	
	/// <summary>
	/// Starts as WorldDailyTop, the enum's zero value, and keeps its value across OnEnable calls.
	/// </summary>
	HighScoreListType shownHighscoreList; 
	
	
	public void UpdateWindow() {
		SetHighscoreList();
	}
	
	
	void OnEnable() {
        if (continueStartPosition == Vector3.zero)
            continueStartPosition = continueButton.transform.localPosition;
        if (nextHighScoreButtonStartPosition == Vector3.zero)
            nextHighScoreButtonStartPosition = nextHighScoreListButton.transform.localPosition;

		GameManager gm = Singleton<GameManager>.Instance;
		
		// With country data fetched, the country list is chosen only if the player has no world
		// daily rank but has one in a country list of two or more; otherwise the list shown last
		// is kept.
		if (gm.CountryDailyTop != null && gm.countryTopFetched) {
			// if world daily top has players we show it
			if (gm.WorldDailyTop.GetBestRank(gm.PlayerId) == null) {
				// if world daily top doesn't have player world list then we show country list if player is in it
				if (gm.CountryDailyTop.GetBestRank(gm.PlayerId) != null && gm.CountryDailyTop.Count > 1) {
					shownHighscoreList = HighScoreListType.CountryDailyTop;
				}
			}
		} else { // otherwise we show world daily top because we don't have any other data
			shownHighscoreList = HighScoreListType.WorldDailyTop;
		}
		
		UpdateWindow();
	}
	
		
	public void SetHighscoreList() {
		GameManager gm = Singleton<GameManager>.Instance;
		// Every optional element is hidden first, so the branch below only turns on what the
		// current list needs and nothing stays visible from the previous list.
		inviteFriendsButton.SetActive(false);
		loginFacebookButton.SetActive(false);
		loginFacebookInfoText.gameObject.SetActive(false);
		highScoreList.gameObject.SetActive(true);
		loadingTopText.gameObject.SetActive(false);
		
		worldDailyTopFlag.SetActive(false);
		worldAlltimeTopFlag.SetActive(false);
		friendDailyTopFlag.SetActive(false);
		friendAlltimeTopFlag.SetActive(false);
		dailyCountryTopFlag.SetActive(false);
        googlePlayGamesAchievementsButton.gameObject.SetActive(false);
        googlePlayGamesLeaderboardsButton.gameObject.SetActive(false);
        gameCenterAchievementsButton.gameObject.SetActive(false);
	
		if (shownHighscoreList == HighScoreListType.FriendAlltimeTop) {
			headerText.text = STools.GetTextValue("Result_Friends Top");
			friendAlltimeTopFlag.SetActive(true);
			if (gm.IsPlayerLoggedIn(true)) {
                // For google play games unity social leaderboard this is implemented separately with unity social
                if (Singleton<GameManager>.Instance.IsUnitySocialActive() && Singleton<GameManager>.Instance.socialProvider == GameManager.SocialProvider.GooglePlayGames)
                {
                }
                else
                {
                    highScoreList.SetEntries(gm.FriendAlltimeTop);
                    inviteFriendsButton.SetActive(true);
                }
			}
			else {
				// A logged-out player gets the login prompt and button in place of the list.
				highScoreList.gameObject.SetActive(false);
				loginFacebookInfoText.gameObject.SetActive(true);
				loginFacebookButton.gameObject.SetActive(true);
			}
		}
		else if (shownHighscoreList == HighScoreListType.FriendDailyTop) {
			headerText.text = STools.GetTextValue("Result_Daily Friend Top");
			friendDailyTopFlag.SetActive(true);
			if (gm.friendTopFetched) {
				highScoreList.SetEntries(gm.FriendDailyTop);
				inviteFriendsButton.SetActive(true);
			}
			else {
				// Not fetched yet: the loading text shows, and the list stays active with whatever
				// entries it last received.
				loadingTopText.gameObject.SetActive(true);
			}
		}
		else if (shownHighscoreList == HighScoreListType.WorldDailyTop) {
			headerText.text = STools.GetTextValue("Result_Daily World Top");
			worldDailyTopFlag.SetActive(true);
			if (gm.worldTopFetched) {
				highScoreList.SetEntries(gm.WorldDailyTop);
				if (gm.IsPlayerLoggedIn(true)) {
					inviteFriendsButton.SetActive(true);
				} else {
					loginFacebookButton.gameObject.SetActive(true);
				}
			}
			else {
				loadingTopText.gameObject.SetActive(true);
			}
		}
		else if (shownHighscoreList == HighScoreListType.CountryDailyTop) {
			headerText.text = STools.GetTextValue("Result_Daily Country Top");
			dailyCountryTopFlag.SetActive(true);
			// Also checks for null, since the country list may be missing even after the fetch
			// flag is set.
			if (gm.countryTopFetched && gm.CountryDailyTop != null) {
				highScoreList.SetEntries(gm.CountryDailyTop);
				if (gm.IsPlayerLoggedIn(true)) {
					inviteFriendsButton.SetActive(true);
				} else {
					loginFacebookButton.gameObject.SetActive(true);
				}
			}
			else {
				loadingTopText.gameObject.SetActive(true);
			}
		}
		else if (shownHighscoreList == HighScoreListType.WorldAlltimeTop) {
			headerText.text = STools.GetTextValue("Result_Wall of Fame");
			worldAlltimeTopFlag.SetActive(true);
			if (gm.worldTopFetched) {
				highScoreList.SetEntries(gm.WorldAlltimeTop);
				if (gm.IsPlayerLoggedIn(true)) {
					inviteFriendsButton.SetActive(true);
				} else {
					loginFacebookButton.gameObject.SetActive(true);
				}
			}
			else {
				loadingTopText.gameObject.SetActive(true);
			}
		}

        // Platform buttons are decided after the list branch and turn off the invite button that
        // branch may have enabled.
        bool leaderboardAndAchievementsAvailable = false;
        if (Singleton<GameManager>.Instance.IsUnitySocialActive()) 
            leaderboardAndAchievementsAvailable = true;
        if (leaderboardAndAchievementsAvailable)
        {
            if (Singleton<GameManager>.Instance.socialProvider == GameManager.SocialProvider.GameCenter &&
                Singleton<GameManager>.Instance.IsPlayerLoggedIn(true))
            {
                inviteFriendsButton.SetActive(false);
                gameCenterAchievementsButton.SetActive(true);
            }
            else if (Singleton<GameManager>.Instance.socialProvider == GameManager.SocialProvider.GooglePlayGames
                && Singleton<GameManager>.Instance.IsPlayerLoggedIn(true))
            {
                inviteFriendsButton.SetActive(false);
                googlePlayGamesAchievementsButton.SetActive(true);
                googlePlayGamesLeaderboardsButton.SetActive(true);
                
                // Move continue and next high score list button to make room for google play games buttons
                float xMove = -0.6f;
                nextHighScoreListButton.transform.localPosition =
                    new Vector3(nextHighScoreButtonStartPosition.x - 0.4f + xMove,
                    nextHighScoreButtonStartPosition.y, nextHighScoreButtonStartPosition.z);
                continueButton.transform.localPosition = new Vector3(continueStartPosition.x + xMove,
                    continueStartPosition.y, continueStartPosition.z);
                
            }
        }
        else
        {
            // Only this branch restores the captured positions; with Unity social active but no
            // logged-in Game Center or Google Play Games player, the buttons stay where they were
            // last put.
            nextHighScoreListButton.transform.localPosition = nextHighScoreButtonStartPosition;
            continueButton.transform.localPosition = continueStartPosition;
        }


	}
	
	
	public IEnumerator AnimatedToggleHighscoreList() {
		Vector3 moveTargetPosition = transform.localPosition;
		// Moves 21 units up in local space over two thirds of the inherited moveAnimationTime.
		moveTargetPosition.y += 21;
		
		StartCoroutine(MoveWindow(transform.localPosition, moveTargetPosition, true, moveAnimationTime * 0.66f));
		
		// Waits out the slide so the list changes while the window is moved away.
		yield return new WaitForSeconds(moveAnimationTime * 0.66f);
		
		// Highscore list is going to be toggled here
		if (shownHighscoreList == HighScoreListType.WorldDailyTop) {
			// Friend daily needs more than one entry, the country list at least one; with neither,
			// the cycle goes to FriendAlltime.
			if (Singleton<GameManager>.Instance.FriendDailyTop.Count > 1) {
				shownHighscoreList = HighScoreListType.FriendDailyTop;
			} else if (Singleton<GameManager>.Instance.CountryDailyTop != null && Singleton<GameManager>.Instance.CountryDailyTop.Count >= 1) {
				shownHighscoreList = HighScoreListType.CountryDailyTop;
			} else {
				shownHighscoreList = HighScoreListType.FriendAlltimeTop;
			}
		} else if (shownHighscoreList == HighScoreListType.FriendDailyTop) {
			if (Singleton<GameManager>.Instance.CountryDailyTop != null && Singleton<GameManager>.Instance.CountryDailyTop.Count >= 1) {
				shownHighscoreList = HighScoreListType.CountryDailyTop;
			} else {
				shownHighscoreList = HighScoreListType.FriendAlltimeTop;
			}
		} else if (shownHighscoreList == HighScoreListType.CountryDailyTop) {
			shownHighscoreList = HighScoreListType.FriendAlltimeTop;
		} else if (shownHighscoreList == HighScoreListType.FriendAlltimeTop) {
			shownHighscoreList = HighScoreListType.WorldAlltimeTop;
		} else if (shownHighscoreList == HighScoreListType.WorldAlltimeTop) {
			shownHighscoreList = HighScoreListType.WorldDailyTop;
		} else {
			Debug.LogError("ScoresWindowController::AnimatedToggleHighscoreList - can't toggle well from " + shownHighscoreList + "!!!");
			shownHighscoreList = HighScoreListType.WorldDailyTop;
		}

        // Friend lists are replaced by WorldAlltime for Google Play Games; from WorldDaily with
        // empty friend and country lists this lands on WorldAlltime.
        if (Singleton<GameManager>.Instance.socialProvider == GameManager.SocialProvider.GooglePlayGames)
        {
            if (shownHighscoreList == HighScoreListType.FriendDailyTop || shownHighscoreList == HighScoreListType.FriendAlltimeTop)
            {
                shownHighscoreList = HighScoreListType.WorldAlltimeTop;
            }
        }
		SetHighscoreList();
		
		// Slides back to the inherited activatedTargetPosition, not to the position the slide-out
		// started from.
		StartCoroutine(MoveWindow(transform.localPosition, activatedTargetPosition, true, moveAnimationTime * 0.66f));
	}
	
	
	void Update() {
        // Space, Return and Escape all restart the game.
        if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
        {
            Continue();
        }
	}
	
	
	void ToggleHighscoreList() {
		StartCoroutine(AnimatedToggleHighscoreList());
	}
	
	
	void Continue() {
		Singleton<GameManager>.Instance.RestartNow();
	}
	
	
	void InviteFriends() {
		Singleton<GameManager>.Instance.InviteFriends();
	}

    void ShowSocialLeaderboards()
    {
        Singleton<GameManager>.Instance.ShowSocialLeaderboards();
    }

    void ShowSocialAchievements()
    {
        Singleton<GameManager>.Instance.ShowSocialAchievements();
    }
	
	void Login() {
        // Reset social provider when it is manually altered
        Singleton<GameManager>.Instance.socialProvider = GameManager.SocialProvider.None;
        if (!Singleton<GameManager>.Instance.LoginPlayer(SocialProviderWindowController.NextWindow.LeaderboardsWindow))
            DeactivateWindow();
	}
}
