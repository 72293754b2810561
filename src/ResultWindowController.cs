/*
 * Fills the results screen after a throw. SetResults hides every message and flag, then goes
 * through the world all-time top, today's best, all-time best or today's league, friends, and the
 * world and country daily tops, turning on the messages that apply. It reads the score, current
 * list ranks and the stored previous* values from GameManager. Ranks from GetBestRank are used as
 * indices where lower is better, and are shown plus one. Any golden world all-time, daily-best or
 * all-time-best result switches the heading to its golden text. The class also stops an Everyplay
 * recording, handles the keyboard, share, video and login actions, and moves the content once.
 */
using UnityEngine;
using System.Collections;
using System;

public class ResultWindowController : WindowController
{

	public tk2dTextMesh headingText;
	public tk2dTextMesh worldAlltimeTopText;
	public tk2dTextMesh dailyBestText;
	public tk2dTextMesh bestEverText;
	public tk2dTextMesh worldTopText;
	public tk2dTextMesh friendTopText;
	public tk2dTextMesh leagueLiveTopText;

	public tk2dTextMesh headingGoldenText;
	public tk2dTextMesh dailyBestGoldenText;
	public tk2dTextMesh bestEverGoldenText;
	public tk2dTextMesh worldTopGoldenText;
	public tk2dTextMesh friendTopGoldenText;

	public SelsarenTK2DText loginText;
	public SelsarenTK2DText loginLinkText;
	public GameObject loginTextButton;

	public GameObject alltimeWorldTopFlag;
	public GameObject alltimeFriendTopFlag;
	public GameObject dailyFriendTopFlag;
	public GameObject buttonsContainer;
	public GameObject leagueLiveTopFlag;
	public GameObject worldDailyTopFlag;
	public GameObject countryDailyTopFlag;
	public GameObject videoButton;
	public GameObject novideoButton;
	public ScaleTextsToFit headingScaler;
	public ScaleTextsToFit textScaler;
	public MovePerTextSize contentMover;

	/// <summary>
	/// Stored on the first SetResults call; later calls put the flag back here, because the Google
	/// Play step may move it onto the friend flag's position.
	/// </summary>
	private Vector3? countryDailyTopFlagOriginalPosition = null;
	/// <summary>
	/// Makes the content move run only on the first SetResults call of this controller.
	/// </summary>
	private bool textsScaled=false;

	/// <summary>
	/// Safe to call repeatedly on the same window, since every item is reset first. Improvements
	/// are found by comparing the score and the current list ranks with GameManager's previous*
	/// fields.
	/// </summary>
	public void SetResults()
	{
		GameManager gameManager = GameManager.Instance;
		float score = Score.Instance.score;
		// Both values are previous best minus score, so a negative value means that best was
		// beaten; e.g. previous 40.00 and score 42.50 give -2.50.
		float todayImprovement = gameManager.previousTodaysBestResult - score;
		float tehdasImprovement = gameManager.previousAlltimeBestResult - score;
		// Start from a blank screen so nothing from an earlier call stays visible; the steps below
		// turn on what applies.
		worldAlltimeTopText.gameObject.SetActive(false);
		dailyBestText.gameObject.SetActive(false);
		bestEverText.gameObject.SetActive(false);
		worldTopText.gameObject.SetActive(false);
		friendTopText.gameObject.SetActive(false);
		loginTextButton.SetActive(false);
		leagueLiveTopText.gameObject.SetActive(false);
		headingGoldenText.gameObject.SetActive(false);
		dailyBestGoldenText.gameObject.SetActive(false);
		bestEverGoldenText.gameObject.SetActive(false);
		worldTopGoldenText.gameObject.SetActive(false);
		friendTopGoldenText.gameObject.SetActive(false);
		alltimeWorldTopFlag.gameObject.SetActive(false);
		alltimeFriendTopFlag.gameObject.SetActive(false);
		dailyFriendTopFlag.gameObject.SetActive(false);

		// Caches the first position, or restores it on later calls.
		if (countryDailyTopFlagOriginalPosition == null)
		{
			countryDailyTopFlagOriginalPosition = countryDailyTopFlag.gameObject.transform.localPosition;
		}
		else
		{
			countryDailyTopFlag.gameObject.transform.localPosition = countryDailyTopFlagOriginalPosition.Value;
		}

		countryDailyTopFlag.gameObject.SetActive(false);
		leagueLiveTopFlag.gameObject.SetActive(false);

		// The world daily flag is the default; it is turned off only where a country message
		// replaces the world one.
		worldDailyTopFlag.gameObject.SetActive(true);

		// Set by a golden world all-time, today's best or all-time best result; it picks the
		// golden heading at the end.
		bool bigImprovementFound = false;
		float? previousWorldAlltimeTopScore = gameManager.previousWorldAlltimeTopScore;
		int? previousWorldAlltimeTopRank = gameManager.previousWorldAlltimeTopRank;
		// Null means the player has no rank in the list; shown values add one to this index.
		int? currentWorldAlltimeTopRank = gameManager.WorldAlltimeTop.GetBestRank(gameManager.PlayerId);
		// Tested in order: first entry into the list, a smaller index than before (e.g. index 7 to
		// 3 shows rank 4), otherwise a score above the previous top score.
		if (gameManager.worldTopFetched && currentWorldAlltimeTopRank != null)
		{
			if (previousWorldAlltimeTopRank == null)
			{
				worldAlltimeTopText.text = STools.GetTextValue("Result_Entered Wall of Fame at N. rank!!!", (currentWorldAlltimeTopRank.Value + 1));
				worldAlltimeTopText.gameObject.SetActive(true);
				alltimeWorldTopFlag.gameObject.SetActive(true);
				bigImprovementFound = true;
			}
			else if (previousWorldAlltimeTopRank != null && currentWorldAlltimeTopRank != null && previousWorldAlltimeTopRank > currentWorldAlltimeTopRank)
			{
				worldAlltimeTopText.text = STools.GetTextValue("Result_Achieved Wall of Fame N. rank!!!", currentWorldAlltimeTopRank.Value + 1);
				worldAlltimeTopText.gameObject.SetActive(true);
				alltimeWorldTopFlag.gameObject.SetActive(true);
				bigImprovementFound = true;
			}
			else if (previousWorldAlltimeTopScore != null && score > previousWorldAlltimeTopScore)
			{
				worldAlltimeTopText.text = STools.GetTextValue("Result_Best Wall of Fame throw +X m!!!", string.Format("{0:0.00}", score - previousWorldAlltimeTopScore));
				worldAlltimeTopText.gameObject.SetActive(true);
				alltimeWorldTopFlag.gameObject.SetActive(true);
				bigImprovementFound = true;
			}
		}

		// Today's best is reported only when no world all-time message was shown;
		// activeInHierarchy also needs every parent active, so it reads true here only while the
		// window itself is active.
		if (!worldAlltimeTopText.gameObject.activeInHierarchy)
		{
			if (todayImprovement < 0f)
			{
				// todayImprovement is negative here, so it is negated; e.g. 40.00 then 42.50
				// reports 2.50.
				string dailyBestText = STools.GetTextValue("Result_Improved Today's Best by X m!!!", -todayImprovement, 2);
				// A previous best of exactly 0 is taken as no result yet today, so the score
				// itself is shown.
				if (gameManager.previousTodaysBestResult == 0f)
				{
					dailyBestText = STools.GetTextValue("Result_Today's First Result X m!", score, 2);
				}
				dailyBestGoldenText.text = dailyBestText;
				dailyBestGoldenText.gameObject.SetActive(true);
				bigImprovementFound = true;
			}
			else
			{
				// Shows how far short the throw was and the current best; a tie gives 0.00.
				string dailyBestText = STools.GetTextValue("Result_X m to today's best Y m", string.Format("{0:0.00}",todayImprovement), string.Format("{0:0.00}",gameManager.todaysBestResult));
				// Both zero means nothing has been thrown yet today, so the plain "still 0"
				// message is used.
				if (gameManager.previousTodaysBestResult == 0f && score == 0f)
				{
					dailyBestText = STools.GetTextValue("Result_Today's best is still X m.","0");
				}
				this.dailyBestText.text = dailyBestText;
				this.dailyBestText.gameObject.SetActive(true);
			}
		}

		// Handled independently of the sections above; a beaten all-time best shows golden and
		// sets the heading flag.
		if (tehdasImprovement < 0f)
		{
			string bestEverText = STools.GetTextValue("Result_Improved Alltime Best by X m!!!", -tehdasImprovement, 2);
			if (gameManager.previousAlltimeBestResult == 0f)
			{
				bestEverText = STools.GetTextValue("Result_First Result Ever X m!",score, 2);
			}
			bestEverGoldenText.text = bestEverText;
			bestEverGoldenText.gameObject.SetActive(true);
			bigImprovementFound = true;
		}
		else
		{
			// When the all-time best was not beaten, a new or improved place in today's league
			// list takes this slot instead of the distance text.
			bool leagueUsed = false;
			if (gameManager.PlayersLeagueLiveTop != null)
			{
				int? currentRank = gameManager.PlayersLeagueLiveTop.GetBestRank(gameManager.PlayerId);
				int? previousRank = gameManager.previousPlayersLeagueLiveTopRank;
				if (currentRank != null)
				{
					// The list's last index does not count, so a list of 10 reports only indices 0
					// to 8 (ranks 1 to 9).
					if (currentRank != null && currentRank.Value < gameManager.PlayersLeagueLiveTop.Count - 1)
					{
						// Reported for a first entry or a smaller index than before; an unchanged
						// or worse rank falls through to the distance text.
						if (previousRank == null || (currentRank != null && previousRank != null && currentRank.Value < previousRank.Value))
						{
							leagueUsed = true;
							string liveTopText = STools.GetTextValue("Result_N. rank in todays league entries!", currentRank.Value + 1);
							leagueLiveTopText.text = liveTopText;
							leagueLiveTopText.gameObject.SetActive(true);						
							leagueLiveTopFlag.gameObject.SetActive(true);
						}
					}
				}
			}

			if (!leagueUsed)
			{
				string bestEverText = STools.GetTextValue("Result_X m to alltime best Y m!", string.Format("{0:0.00}", tehdasImprovement), string.Format("{0:0.00}", Singleton<GameManager>.Instance.AlltimeBestResult));
				// As with today's best, both zero means there is still no result.
				if (gameManager.previousAlltimeBestResult == 0f && score == 0f )
				{
					bestEverText = STools.GetTextValue("Result_Alltime best is still X m.", "0");
				}
				this.bestEverText.text = bestEverText;
				this.bestEverText.gameObject.SetActive(true);
			}
		}

		// Three cases: friend scores not fetched, a chosen target friend, or the player's own
		// standing in the friend all-time list.
		if(!gameManager.friendTopFetched)
		{
			friendTopText.gameObject.SetActive(false);
			loginTextButton.SetActive(true);
			// The full sentence goes to loginText and only its first word or two to loginLinkText,
			// whose scale follows loginText through OnLoginTextScaled.
			string loginText = STools.GetTextValue("Result_Login for Friend Scores");
			// Removed first, so a window set again keeps one handler.
			this.loginText.onScaleCallback -= OnLoginTextScaled;
			this.loginText.onScaleCallback += OnLoginTextScaled;
			this.loginText.text = loginText;
			this.loginLinkText.text = TrimLoginText(loginText);
			alltimeFriendTopFlag.gameObject.SetActive(true);
		}
		else if(gameManager.targetFriendAlltimeTopEntry != null)
		{
			// Non-negative means the friend's all-time score is still ahead; a tie counts as not
			// beaten.
			float toFriendAlltimeBest = gameManager.targetFriendAlltimeTopEntry.score - score;
			if(toFriendAlltimeBest >= 0f)
			{
				bool friendDailyUsed = false;
				// The daily friend entry wins when it was beaten or is closer; e.g. all-time
				// 50.00, daily 45.00 and score 43.00 give 7.00 against 2.00, so the daily text and
				// daily flag are shown.
				if(gameManager.targetFriendDailyTopEntry != null)
				{
					float toFriendDailyBest = gameManager.targetFriendDailyTopEntry.score - score;
					if(toFriendDailyBest < 0)
					{
						friendTopGoldenText.text = STools.GetTextValue("Result_Beat YYYY day best by X m!!", (gameManager.targetFriendDailyTopEntry.playerName), string.Format("{0:0.00}", -toFriendDailyBest));
						friendTopGoldenText.gameObject.SetActive(true);
						friendDailyUsed = true;
					}
					else if(toFriendDailyBest < toFriendAlltimeBest)
					{
						friendTopText.text = STools.GetTextValue("Result_X m to YYYYY day best", string.Format("{0:0.00}", toFriendDailyBest), (gameManager.targetFriendDailyTopEntry.playerName));
						friendTopText.gameObject.SetActive(true);
						friendDailyUsed = true;
					}
				}
				if(!friendDailyUsed)
				{
					friendTopText.text = STools.GetTextValue("Result_X m to YYYYY", string.Format("{0:0.00}", toFriendAlltimeBest), (gameManager.targetFriendAlltimeTopEntry.playerName));
					friendTopText.gameObject.SetActive(true);
					alltimeFriendTopFlag.gameObject.SetActive(true);
				}
				else
				{
					dailyFriendTopFlag.gameObject.SetActive(true);
				}
			}
			else
			{
				// Friend top was beaten
				friendTopGoldenText.text = STools.GetTextValue("Result_Beat YYYY by X m!!", (gameManager.targetFriendAlltimeTopEntry.playerName), string.Format("{0:0.00}", -toFriendAlltimeBest));
				friendTopGoldenText.gameObject.SetActive(true);
				alltimeFriendTopFlag.gameObject.SetActive(true);
			}
		} 
		else 
		{
			// No target friend: report the player's place in the friend all-time list against the
			// stored previous score.
			alltimeFriendTopFlag.gameObject.SetActive(true);
			float? previousFriendAlltimeTopScore = gameManager.previousFriendAlltimeTopScore;
			int? previousFriendAlltimeTopRank = gameManager.previousFriendAlltimeTopRank;
			int? currentFriendAlltimeTopRank = gameManager.FriendAlltimeTop.GetBestRank(gameManager.PlayerId);
			// A null previous score is treated as a first entry when a rank now exists.
			if(previousFriendAlltimeTopScore == null)
			{
				if(currentFriendAlltimeTopRank != null)
				{
					friendTopGoldenText.text = STools.GetTextValue("Result_Entered friend top at N. rank!", currentFriendAlltimeTopRank.Value+1);
					friendTopGoldenText.gameObject.SetActive(true);
				}
				else
				{
					friendTopText.text = STools.GetTextValue("Result_Throw more to enter friend top!");
					friendTopText.gameObject.SetActive(true);
				}
			}
			else if(previousFriendAlltimeTopScore != null && score > previousFriendAlltimeTopScore)
			{
				friendTopGoldenText.text = STools.GetTextValue("Result_Best friend top throw +X m!!", score - previousFriendAlltimeTopScore.Value, 2);
				friendTopGoldenText.gameObject.SetActive(true);
			}
			else
			{
				// Reached only with a non-null previous score that the throw did not beat.
				float toBestFriendTopValue = previousFriendAlltimeTopScore.Value - score;
				friendTopText.text = STools.GetTextValue("Result_X m to best friend top throw", toBestFriendTopValue, 2);
				friendTopText.gameObject.SetActive(true);
			}
		}

		// Targets whose player is no longer in the fetched lists are cleared, so the world section
		// below can read their ranks with .Value. The friend target is cleared after the friend
		// section has used it, so that change shows on the next call.
		if (gameManager.targetWorldDailyTopEntry != null)
		{
			if (gameManager.WorldDailyTop.GetBestRank(gameManager.targetWorldDailyTopEntry.playerId) == null)
			{
				gameManager.targetWorldDailyTopEntry = null;
			}
		}

		// A missing country list also clears the country target, which keeps CountryDailyTop
		// non-null wherever the target is used below.
		if (gameManager.CountryDailyTop == null || (gameManager.targetCountryDailyTopEntry != null && gameManager.CountryDailyTop.GetBestRank(gameManager.targetCountryDailyTopEntry.playerId) == null))
		{
			gameManager.targetCountryDailyTopEntry = null;
		}

		if (gameManager.targetFriendAlltimeTopEntry != null)
		{
			if (gameManager.FriendAlltimeTop.GetBestRank(gameManager.targetFriendAlltimeTopEntry.playerId) == null)
			{
				gameManager.targetFriendAlltimeTopEntry = null;
			}
		}

		// Off for Google Play Games, which keeps country messages out of the world slot; the
		// Google Play step near the end puts them in the friend slot instead.
		bool fetchImagesFromProfiles = true;
		if(gameManager.socialProvider == GameManager.SocialProvider.GooglePlayGames)
		{
			// For android only
			fetchImagesFromProfiles = false;
		}

		// Hold message strings for the Google Play step: the first a golden country message, the
		// second a plain country distance or rank message. Each stays empty when no such message
		// was built.
		string topCountryEntryColor = string.Empty;
		string topWorldEntryColor = string.Empty;
		// World section: list not fetched, a target entry to chase, or no target.
		if (!gameManager.worldTopFetched)
		{
			worldTopText.text = STools.GetTextValue("Result_Fetching World Top ...");
			worldTopText.gameObject.SetActive(true);
		}
		else if (gameManager.targetWorldDailyTopEntry != null)
		{
			topWorldEntryColor = string.Empty;
			float toWorldDailyBest = gameManager.targetWorldDailyTopEntry.score - score;
			// Non-null here because the target was cleared above when its player left the list.
			int worldDailyTopRank = gameManager.WorldDailyTop.GetBestRank(gameManager.targetWorldDailyTopEntry.playerId).Value;
			bool worldImproved = false;
			if (gameManager.targetCountryDailyTopEntry != null)
			{
				float toCountryDailyBest = gameManager.targetCountryDailyTopEntry.score - score;
				int countryDailyTopRank = gameManager.CountryDailyTop.GetBestRank(gameManager.targetCountryDailyTopEntry.playerId).Value;
				// Set in every country-target case; when the country target is beaten, the golden
				// country message built below takes priority in the Google Play step.
				topWorldEntryColor = STools.GetTextValue("Result_X m to country top N.",string.Format("{0:0.00}", toCountryDailyBest), (countryDailyTopRank+1).ToString());
				// Not beaten: the country distance replaces the world text only when the target is
				// someone else, profile images are on and the country target is closer than the
				// world one.
				if (toCountryDailyBest >= 0f)
				{
					if (gameManager.targetCountryDailyTopEntry.playerId != gameManager.PlayerId)
					{
						if (fetchImagesFromProfiles && toCountryDailyBest < toWorldDailyBest)
						{
							worldImproved = true;
							worldTopText.text = topWorldEntryColor;
							worldTopText.gameObject.SetActive(true);
						}
					}
				}
				else
				{
					int? currentCountryTopRank = gameManager.CountryDailyTop.GetBestRank(gameManager.PlayerId);
					int? previousCountryTopRank = gameManager.previousCountryDailyTopRank;
					float? previousCountryTopScore = gameManager.previousCountryDailyTopScore;
					if(previousCountryTopRank == null)
					{
						topCountryEntryColor = STools.GetTextValue("Result_Entered country top at N. rank!", currentCountryTopRank.Value+1);
						if (fetchImagesFromProfiles && toCountryDailyBest < toWorldDailyBest)
						{
							worldTopGoldenText.text = topCountryEntryColor;
							worldTopGoldenText.gameObject.SetActive(true);
							worldImproved = true;
						}
					}
					else if(currentCountryTopRank != previousCountryTopRank)
					{
						// The entry one index below the player's new place is the one just passed;
						// e.g. new index 3, score 42.00 and 41.20 at index 4 show rank 4 and 0.80.
						float currentCountryRankScore = gameManager.CountryDailyTop.GetScore(currentCountryTopRank.Value + 1).Value;
						topCountryEntryColor = STools.GetTextValue("Result_Beat country top N by X m!!", "" + (currentCountryTopRank + 1), string.Format("{0:0.00}", (score - currentCountryRankScore)));
						if (fetchImagesFromProfiles && toCountryDailyBest < toWorldDailyBest)
						{
							worldTopGoldenText.text = topCountryEntryColor;
							worldTopGoldenText.gameObject.SetActive(true);
							worldImproved = true;
						}
					}
					else
					{
						topCountryEntryColor = STools.GetTextValue("Result_Best country top throw +X m!!", string.Format("{0:0.00}",(score - previousCountryTopScore.Value)));
						if (fetchImagesFromProfiles && toCountryDailyBest < toWorldDailyBest)
						{
							worldTopGoldenText.text = topCountryEntryColor;
							worldTopGoldenText.gameObject.SetActive(true);
							worldImproved = true;
						}
					}
				}
			}

			if (toWorldDailyBest >= 0f)
			{
				// The closer country message already holds the world slot, so only the flags swap.
				if (worldImproved)
				{
					// Non 100 text is shown, don't show
					worldDailyTopFlag.SetActive(false);
					countryDailyTopFlag.SetActive(true);
				}
				else
				{
					worldTopText.text = STools.GetTextValue("Result_X m to world top Y.",string.Format("{0:0.00}", toWorldDailyBest), "" + (worldDailyTopRank+1));
					worldTopText.gameObject.SetActive(true);
				}
			}
			else
			{
				int? currentWorldTopRank = gameManager.WorldDailyTop.GetBestRank(gameManager.PlayerId);
				int? previousWorldTopRank = gameManager.previousWorldDailyTopRank;
				float? previousWorldTopScore = gameManager.previousWorldDailyTopScore;
				// An unchanged index means the player improved their own score in place; otherwise
				// the margin is taken to the entry now just below, or a rank message is shown when
				// that entry's score is null.
				if (currentWorldTopRank == previousWorldTopRank)
				{
					worldTopGoldenText.text = STools.GetTextValue("Result_Best world top throw +X m!!", string.Format("{0:0.00}", (score - previousWorldTopScore.Value)));
				}
				else
				{
					float? currentWorldRankScore = gameManager.WorldDailyTop.GetScore(currentWorldTopRank.Value + 1);
					if (currentWorldRankScore != null)
					{
						worldTopGoldenText.text = STools.GetTextValue("Result_Beat world N. by X m!!", "" + (currentWorldTopRank.Value + 1), string.Format("{0:0.00}", (score - currentWorldRankScore)));
					}
					else
					{
						worldTopGoldenText.text = STools.GetTextValue("Result_Advanced in world top to N. rank!", currentWorldTopRank.Value + 1);
					}
				}
				worldTopGoldenText.gameObject.SetActive(true);
			}
		}
		else
		{
			float? previousWorldTopScore = null;
			int? previousWorldTopRank = null;
			int? currentWorldTopRank = null;
			if (gameManager.worldTopFetched)
			{
				previousWorldTopScore = gameManager.previousWorldDailyTopScore;
				previousWorldTopRank = gameManager.previousWorldDailyTopRank;
				currentWorldTopRank = gameManager.WorldDailyTop.GetBestRank(gameManager.PlayerId);
			}
			bool worldTopEntered = false;
			// Country standing is prepared first; worldTopEntered records that a golden country
			// message took the world slot.
			if (gameManager.CountryDailyTop != null)
			{
				int? countryTopRank = gameManager.CountryDailyTop.GetBestRank(gameManager.PlayerId);
				int? previousCountryTopRank = gameManager.previousCountryDailyTopRank;
				float? previousCountryTopScore = gameManager.previousCountryDailyTopScore;
				// Player is in the country list: first entry, a better score, the same rank with a
				// known previous score, or a plain rank message otherwise.
				if (countryTopRank != null)
				{
					if (previousCountryTopRank == null)
					{
						topCountryEntryColor = STools.GetTextValue("Result_Entered country top at N. rank!", countryTopRank.Value + 1);
						if (fetchImagesFromProfiles)
						{
							worldTopGoldenText.text = topCountryEntryColor;
							worldTopGoldenText.gameObject.SetActive(true);

							worldTopEntered = true;
						}
					}
					else if (score > previousCountryTopScore.Value)
					{
						topCountryEntryColor = STools.GetTextValue("Result_Best country top throw +X m!!", string.Format("{0:0.00}", (score - previousCountryTopScore.Value)));
						if (fetchImagesFromProfiles)
						{
							worldTopGoldenText.text = topCountryEntryColor;
							worldTopGoldenText.gameObject.SetActive(true);
							worldTopEntered = true;
						}
					}
					else if (countryTopRank == previousCountryTopRank && previousCountryTopScore != null)
					{
						float toBestCountryTopValue = previousCountryTopScore.Value - score;
						topWorldEntryColor = STools.GetTextValue("Result_X m to country top N.", string.Format("{0:0.00}", (toBestCountryTopValue)), "" + (countryTopRank.Value + 1));
					}
					else
					{
						topWorldEntryColor = STools.GetTextValue("Result_Entered country top at N. rank!", countryTopRank.Value + 1);
					}
				}
				else
				{
					// Not in the country list: distance to the last entry, e.g. a 100-entry list
					// measures to index 99 and shows rank 100; nothing is set when that score is
					// null.
					int index = (gameManager.CountryDailyTop.Count - 1);
					HighScoreList topList = gameManager.CountryDailyTop;
					if (topList != null)
					{
						float? score100 = topList.GetScore(index);
						float toBestCountryTopValue = 0f;
						if (score100 != null)
						{
							toBestCountryTopValue = score100.Value;
							float difference = toBestCountryTopValue - score;
							topWorldEntryColor = STools.GetTextValue("Result_X m to country top N.", string.Format("{0:0.00}", difference), "" + (index + 1));
						}
					}
				}
			}

			// Same order as the world all-time tests: first entry, smaller index, higher score,
			// else distance to the previous score.
			if (currentWorldTopRank != null)
			{
				if (previousWorldTopRank == null)
				{
					worldTopGoldenText.text = STools.GetTextValue("Result_Entered world top at N. rank!", currentWorldTopRank.Value + 1);
					worldTopGoldenText.gameObject.SetActive(true);
				}
				else if (previousWorldTopRank != null && currentWorldTopRank != null && previousWorldTopRank > currentWorldTopRank)
				{
					worldTopGoldenText.text = STools.GetTextValue("Result_Advanced in world top to N. rank!", currentWorldTopRank.Value + 1);
					worldTopGoldenText.gameObject.SetActive(true);
				}
				else
				{
					if (previousWorldTopScore != null && score > previousWorldTopScore)
					{
						worldTopGoldenText.text = STools.GetTextValue("Result_Best world top throw +X m!!", string.Format("{0:0.00}", (score - previousWorldTopScore.Value)));
						worldTopGoldenText.gameObject.SetActive(true);
					}
					else
					{
						float toBestWorldTopValue = previousWorldTopScore.Value - score;
						worldTopText.text = STools.GetTextValue("Result_X m to best world top throw", toBestWorldTopValue, 2);
						worldTopText.gameObject.SetActive(true);
					}
				}
			}
			else if (previousWorldTopRank == null)
			{
				if (gameManager.WorldDailyTop.Count > 0)
				{
					if (worldTopEntered)
					{
						worldDailyTopFlag.SetActive(false);
						countryDailyTopFlag.SetActive(true);
					}
					else
					{
						int lastIndex = gameManager.WorldDailyTop.Count - 1;
						float lastWorldTopScore = gameManager.WorldDailyTop.GetScore(lastIndex).Value;
						float toBestWorldTopValue = (lastWorldTopScore - score);
						worldTopText.text = STools.GetTextValue("Result_X m to world top Y.", string.Format("{0:0.00}", toBestWorldTopValue), "" + (lastIndex + 1));
						worldTopText.gameObject.SetActive(true);
					}
				}
				else
				{
					worldTopText.text = STools.GetTextValue("Result_Throw more to enter world top");
					worldTopText.gameObject.SetActive(true);
				}
			}
			else
			{
				// Listed before but not now: distance to the previous world score.
				float toBestWorldTopValue = previousWorldTopScore.Value - score;
				worldTopText.text = STools.GetTextValue("Result_X m to best world top throw", toBestWorldTopValue, 2);
				worldTopText.gameObject.SetActive(true);
			}
		}

		// Google Play hides the friend slot and reuses it for the country message, preferring the
		// golden one, then moves the country flag onto the friend flag's place; the cached
		// position restores it on the next call.
		if(gameManager.socialProvider == GameManager.SocialProvider.GooglePlayGames)
		{
			// Don't show friend top for Google Play.
			friendTopText.gameObject.SetActive(false);
			alltimeFriendTopFlag.gameObject.SetActive(false);
			friendTopGoldenText.gameObject.SetActive(false);

			if(topCountryEntryColor != string.Empty || topWorldEntryColor != string.Empty)
			{
				// Country or world top was entered
				if(topCountryEntryColor != string.Empty)
				{
					friendTopGoldenText.gameObject.SetActive(true);
					friendTopGoldenText.text = topCountryEntryColor;
				}
				else if(topWorldEntryColor != string.Empty)
				{
					friendTopText.gameObject.SetActive(true);
					friendTopText.text = topWorldEntryColor;
				}
				countryDailyTopFlag.SetActive(true);
				countryDailyTopFlag.gameObject.transform.localPosition = alltimeFriendTopFlag.gameObject.transform.localPosition;
				// Don't show Login for Google Play.
				loginTextButton.SetActive(false);
			}
		}

		// When both world texts are active and a golden country message was built, the plain world
		// text is dropped.
		if(fetchImagesFromProfiles && topCountryEntryColor != string.Empty && worldTopGoldenText.gameObject.activeInHierarchy && worldTopText.gameObject.activeInHierarchy)
		{
			worldTopText.gameObject.SetActive(false);
		}

		if (bigImprovementFound)
		{
			// Same score text either way; only the heading style changes.
			headingGoldenText.text = STools.GetTextValue("Result_Result x meters", score, 2);
			headingText.gameObject.SetActive(false);
			headingGoldenText.gameObject.SetActive(true);
		}
		else
		{
			headingText.text = STools.GetTextValue("Result_Result x meters", score, 2);
			headingText.gameObject.SetActive(true);
			headingGoldenText.gameObject.SetActive(false);
		}

		// mp4 part
		if (Everyplay.IsRecording())
		{
			videoButton.SetActive(true);
			novideoButton.SetActive(false);
			// Recording keeps running for two more seconds before being stopped; StopRecording
			// checks again in case a button has already stopped it.
			StartCoroutine(StopRecordingRoutine());
		}
		else
		{
			videoButton.SetActive(false);
			novideoButton.SetActive(true);
		}

		if(!textsScaled)
		{
			// Runs only once per controller, since textsScaled is never reset.
			StartCoroutine(MoveContentAfterTextRescale());		
			textsScaled=true;
		}
	}

	void OnLoginTextScaled()
	{
		// Keeps the link text's scale equal to the full sentence's after loginText rescales.
		loginLinkText.scale = loginText.scale;
	}

	IEnumerator MoveContentAfterTextRescale()
	{
		// In a Unity coroutine each yield of a plain value waits one frame, so Move runs two
		// frames after SetResults started it.
		yield return true;
		yield return true;
		contentMover.Move();
	}

	IEnumerator StopRecordingRoutine()
	{
		yield return new WaitForSeconds(2f);
		StopRecording();
	}

	private void StopRecording()
	{
		// Guarded so the delayed stop and the button handlers can all call it; the score is stored
		// as recording metadata before the stop.
		if (Everyplay.IsRecording())
		{
			Everyplay.SetMetadata("score", string.Format("{0:0.00}", Score.Instance.score));
			GameManager.Instance.StopEveryplayRecording();
		}
	}

	void Update ()
	{
		// Next screen on space or enter or escape keys
		if(Input.GetKeyDown(KeyCode.Space) 
		   || Input.GetKeyDown(KeyCode.Return) 
		   || Input.GetKeyDown(KeyCode.Escape))
		{
			// Goes through Continue, so the recording is stopped before restarting.
			Continue();
		}
	}

	void Continue()
	{
		StopRecording();
		GameManager.Instance.RestartNow();
	}

	void ShowLeaderBoards()
	{
		StopRecording();
		GameManager.Instance.EnableLeaderboardsWindow();
	}

	void ShareResults()
	{
		// The watermark and the hidden buttons stay until ShareResultsCompleted reverses both.
		if(GameManager.Instance.watermarkText != null)
		{
			GameManager.Instance.watermarkText.SetActive(true);
		}
		buttonsContainer.SetActive(false);
		GameManager.Instance.ShareResultsScreenshot();
	}

	public void ShareResultsCompleted()
	{
		buttonsContainer.SetActive(true);
		if(GameManager.Instance.watermarkText != null)
		{
			GameManager.Instance.watermarkText.SetActive(false);
		}
	}


	public void ShowVideo()
	{
		StopRecording();
		// Logs a play event with the game start count before playback.
		GA.API.Design.NewEvent("Video:Play", GameManager.Instance.gameStartCount);
		Everyplay.PlayLastRecording();
	}

	void Login()
	{
		// Clears the provider before login and asks to come back to the results window.
		GameManager.Instance.socialProvider = GameManager.SocialProvider.None;
		GameManager.Instance.LoginPlayer(SocialProviderWindowController.NextWindow.ResultsWindow);
	}

	private string TrimLoginText(string text)
	{
		// Trim from the first space. For all several languages will give nice first row,
		// for loginLinkText which is with scale 150%.

		int index = text.IndexOf(" ");
		string code = GameManager.Instance.languageCode;
		// Returns text up to the first space, e.g. "Login for Friend Scores" gives "Login"; for
		// fr, no and sv it cuts at the second space when there is one. No space, or a space at
		// index 0, returns the whole text.
		if(index > 0)
		{
			// French, Norwegian and Swedish have short first part.
			if(code == "fr" || code == "no" || code == "sv")
			{
				int index2 = text.IndexOf(" ",(index+1));
				if(index2 > 0)
				{
					index = index2;
				}
			}

			return text.Substring(0, index);
		}
		return text;

	}
}
