/*
 * Builds and caches the named score lists used for daily, country, league, friend and all-time
 * tables, opens the end-of-throw result window, and runs the one-on-one competition flow. Most
 * list properties build a name from the current local day, and sometimes the country or league,
 * and replace the cached list whenever that name changes, clearing the matching fetched flag. A
 * competition starts with FetchCompetitor, which picks from the cached competition list or fetches
 * candidates from the score server, then unpacks the chosen entry's throws into
 * opponentsCompetitionThrows. InitCompetition sets up the match from that state, and
 * CloseCompetition scores it, adjusts CSM, uploads the player's packed throws and ends in
 * ResetCompetition.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

public partial class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Coroutine that waits the given delay, then polls every 0.05 seconds while the super skill
	/// info window is visible, so the result window never opens over it. The restarted flag is
	/// cleared first; if a restart sets it during the wait, or the player is no longer in the
	/// Throwing phase, no result is shown. Screen rotation is unlocked in either case.
	/// </summary>
	public IEnumerator EnableResultWindow(float delay)
	{
		restarted = false;
		yield return new WaitForSeconds(delay);
		while (superSkillInfoWindow != null && superSkillInfoWindow.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(0.05f);
		}
		if (!restarted && player.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Throwing)
		{
			
			Score.Instance.gameObject.SetActive(false);
			CoachController.Instance.DisableMessage();
			helpGameObject.SetActive(false);

			// HandleScore runs only on this branch, so a throw interrupted by a restart is never
			// scored here.
			HandleScore();

			if (currentCompetitionMode == CompetitionMode.None)
			{
				// The window is created once, kept inactive until ActivateWindow and parented to
				// the center camera anchor; later throws reuse the same instance.
				if (resultWindow == null)
				{
					resultWindow = Instantiate(resultWindowPrefab) as ResultWindowController;
					resultWindow.gameObject.SetActive(false);
					resultWindow.transform.parent = centerCameraAnchor;	
				}
				resultWindow.ActivateWindow();
				resultWindow.SetResults();
			}
			else
			{
				if (competitionResultWindow == null)
				{
					// Competition modes use their own result window, created and reused in the
					// same lazy way.
					competitionResultWindow = Instantiate(competitionResultWindowPrefab) as CompetitionResultWindowController;
					competitionResultWindow.gameObject.SetActive(false);
					competitionResultWindow.transform.parent = centerCameraAnchor;
				}
				competitionResultWindow.ActivateWindow();
			}
			
			// Ads are shown only when one of the result windows was opened.
			Singleton<AdManager>.Instance.ShowAds();
		}
		UnlockScreenRotation();		
	}
	
	/// <summary>
	/// Unlike the lazy path, this always destroys any existing result window and builds a new one,
	/// then hides the game menu button.
	/// </summary>
	public void EnableResultWindowAfterLogin()
	{
		if (resultWindow != null)
		{
			Destroy(resultWindow.gameObject);
		}
		resultWindow = Instantiate(resultWindowPrefab) as ResultWindowController;
		resultWindow.gameObject.SetActive(false);
		resultWindow.transform.parent = centerCameraAnchor;		
		resultWindow.ActivateWindow();
		resultWindow.SetResults();
		gameMenuButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Sets reloading, waits two seconds and restarts only if throwNumber is unchanged, so a throw
	/// made during the wait cancels the restart. reloading is not cleared here.
	/// </summary>
	public IEnumerator ReloadGame()
	{
		reloading = true;
		int reloadStartThrow = throwNumber;
		yield return new WaitForSeconds(2);
		if(throwNumber == reloadStartThrow) {
			RestartNow();
		}
	}
	
	/// <summary>
	/// Week of year from the invariant calendar, with weeks starting on Monday and week 1 being the
	/// week that holds the first day of the year.
	/// </summary>
	public int GetWeekNumber(DateTime time)
	{
	    return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
	}
	
	/// <summary>
	/// Day of year, 1 to 366, from the invariant calendar; every dated list name here uses it.
	/// </summary>
	public int GetDayOfYear(DateTime time)
	{
		return CultureInfo.InvariantCulture.Calendar.GetDayOfYear(time);
	}
	
	/// <summary>
	/// Today's world list, capped at 10 entries. Its name is the prefix, the local year, "d" and
	/// the day of year, so on day 45 it ends in d45. When the local day changes the name differs,
	/// so a new empty list replaces the cached one and worldTopFetched and the target entry are
	/// reset.
	/// </summary>
	public HighScoreList WorldDailyTop
	{
		get
		{
			string name = "WDT_" + DateTime.Now.Year + "d" + GetDayOfYear(DateTime.Now);
			if (_worldDailyTop == null || name.CompareTo(_worldDailyTop.listName) != 0)
			{
				_worldDailyTop = new HighScoreList();
				_worldDailyTop.listName = name;
				_worldDailyTop.ListType = HighScoreList.HighScoreListType.RankingList;
				_worldDailyTop.MaxEntries = 10;
				worldTopFetched = false;
				targetWorldDailyTopEntry = null;
			}
			return _worldDailyTop;
		}
	}
		
	public HighScoreList CountryDailyTop
	{
		get
		{
			// Without a country code there is no country list, so callers must handle null.
			if (string.IsNullOrEmpty(PlayerCountryCode))
			{
				return null;
			}				
			// Same daily rollover as the world list, with the country code inside the name and a
			// cap of 100 entries.
			string name = "CDT_" + PlayerCountryCode + "_" + DateTime.Now.Year + "d" + GetDayOfYear(DateTime.Now);
			if (_countryDailyTop == null || name.CompareTo(_countryDailyTop.listName) != 0)
			{
				_countryDailyTop = new HighScoreList();
				_countryDailyTop.listName = name;
				_countryDailyTop.ListType = HighScoreList.HighScoreListType.RankingList;
				_countryDailyTop.MaxEntries = 100;
				countryTopFetched = false;
				targetCountryDailyTopEntry = null;
			}
			return _countryDailyTop;
		}
	}
	
	/// <summary>
	/// The candidate list has a fixed name, so it is created once and never replaced;
	/// FetchCompetitorsFromServer clears and refills it, and ChooseCompetitorFromCompetitionList
	/// removes used entries.
	/// </summary>
	public HighScoreList CompetitionList
	{
		get
		{
			string name = "COMP";
			if (_competitionList == null)
			{
				_competitionList = new HighScoreList();
				_competitionList.listName = name;
				_competitionList.ListType = HighScoreList.HighScoreListType.HighScoresList;
				_competitionList.MaxEntries = 10;
			}
			return _competitionList;
		}
	}
	
	/// <summary>
	/// Holds the scores of the match in progress; created once and cleared by InitCompetition and
	/// ResetCompetition. CloseCompetition treats whoever is at position 0 as the winner.
	/// </summary>
	public HighScoreList CurrentCompetitionTop
	{
		get
		{
			string name = "LCOMP";
			if (_currentCompetitionTop == null)
			{
				_currentCompetitionTop = new HighScoreList();
				_currentCompetitionTop.listName = name;
				_currentCompetitionTop.ListType = HighScoreList.HighScoreListType.HighScoresList;
				_currentCompetitionTop.MaxEntries = 10;
			}
			return _currentCompetitionTop;
		}
	}
	
	/// <summary>
	/// Returns the local date whose ranking list should be read, moved back by daysInHistory. The
	/// default offset is -1, yesterday. It goes back one more day when the UTC date is before the
	/// local date, or when UTC and local time share the day of month and the UTC time is before
	/// 15:10. For example, at UTC 14:00 on the same day with daysInHistory 1, daysDiff is -3.
	/// </summary>
	public DateTime GetRankingTopDate(int daysInHistory = 0)
	{
		DateTime utcTime = DateTime.UtcNow;
		int daysDiff = -1 - daysInHistory;
		if (utcTime.Date < DateTime.Now.Date || (utcTime.Day == DateTime.Now.Day && (utcTime.Hour < 15 || (utcTime.Hour == 15 && utcTime.Minute < 10))))
		{
			// not yet time to fetch today's ranking top, so fetch yesterday's instead
			daysDiff = -2 - daysInHistory;
		}
		return DateTime.Now.AddDays(daysDiff);
	}
	
	/// <summary>
	/// Ranking name without the league suffix, for the same date that GetRankingTopDate picks.
	/// </summary>
	public string GetRankingTopNameWithoutLeague(int daysInHistory = 0)
	{
		DateTime queryTime = GetRankingTopDate(daysInHistory);
		return "RANK_" + queryTime.Year + "d" + GetDayOfYear(queryTime);
	}
	
	/** Returns the ranking top list name or null if the target should not exist (e.g. league zero) */
	public string GetPlayersRankingTopName(int daysInHistory = 0)
	{
		if (playersRankingLeague == 0)
		{
			return null;
		}
		
		DateTime queryTime = GetRankingTopDate(daysInHistory);
		// The league number follows an underscore, so league 3 on day 45 ends in d45_3.
		return "RANK_" + queryTime.Year + "d" + GetDayOfYear(queryTime) + "_" + playersRankingLeague;
	}
	
	/// <summary>
	/// Current ranking list for the player's league, rebuilt whenever the chosen date or the league
	/// changes its name. Unlike the daily lists it sets no MaxEntries.
	/// </summary>
	public HighScoreList PlayersRankingTop
	{
		get
		{
			if (playersRankingLeague == 0)
			{
				return null;
			}
			string name = GetPlayersRankingTopName(0);
			if (_playersRankingTop == null || name.CompareTo(_playersRankingTop.listName) != 0)
			{
				_playersRankingTop = new HighScoreList();
				_playersRankingTop.listName = name;
				_playersRankingTop.ListType = HighScoreList.HighScoreListType.RankingList;
				playersRankingTopFetched = false;
			}
			return _playersRankingTop;
		}
	}
	
	/// <summary>
	/// List for the day before PlayersRankingTop's date (daysInHistory 1). It shares the
	/// playersRankingTopFetched flag with PlayersRankingTop, so rebuilding either list clears that
	/// one flag.
	/// </summary>
	public HighScoreList PrevDayPlayersRankingTop
	{		
		get
		{
			if (playersRankingLeague == 0)
			{
				return null;
			}
			string name = GetPlayersRankingTopName(1);
			if (_prevDayPlayersRankingTop == null || name.CompareTo(_prevDayPlayersRankingTop.listName) != 0)
			{
				_prevDayPlayersRankingTop = new HighScoreList();
				_prevDayPlayersRankingTop.listName = name;
				_prevDayPlayersRankingTop.ListType = HighScoreList.HighScoreListType.RankingList;
				playersRankingTopFetched = false;
			}
			return _prevDayPlayersRankingTop;
		}
	}

	/// <summary>
	/// The name is fixed, so the name check only matters on first use; no fetched flag is touched.
	/// </summary>
	public HighScoreList WorldAlltimeTop {
		get {
			string name = "alltime";
			if (_worldAlltimeTop == null || name.CompareTo(_worldAlltimeTop.listName) != 0)
			{
				_worldAlltimeTop = new HighScoreList();
				_worldAlltimeTop.listName = name;
				_worldAlltimeTop.ListType = HighScoreList.HighScoreListType.RankingList;			
				_worldAlltimeTop.MaxEntries = 10;
			}
			return _worldAlltimeTop;
		}
	}
	
	/// <summary>
	/// Created once and never rebuilt by name; only that first creation clears friendTopFetched.
	/// </summary>
	public HighScoreList FriendAlltimeTop {
		get {
			string name = "friendtop";
			if (_friendAlltimeTop == null)
			{
				_friendAlltimeTop = new HighScoreList();
				_friendAlltimeTop.listName = name;
				_friendAlltimeTop.ListType = HighScoreList.HighScoreListType.RankingList;			
				friendTopFetched = false;
			}
			return _friendAlltimeTop;
		}
	}
	
	/// <summary>
	/// Dated friend list; on a day change it clears the same friendTopFetched flag that
	/// FriendAlltimeTop uses.
	/// </summary>
	public HighScoreList FriendDailyTop {
		get {
			string name = "PB_" + DateTime.Now.Year + "d" + GetDayOfYear(DateTime.Now);
			if (_friendDailyTop == null || _friendDailyTop.listName != name)
			{
				_friendDailyTop = new HighScoreList();
				_friendDailyTop.listName = name;
				_friendDailyTop.ListType = HighScoreList.HighScoreListType.RankingList;			
				friendTopFetched = false;
			}
			return _friendDailyTop;
		}
	}
	
	/// <summary>
	/// Live list for the player's league on the current local day, or null for league 0; a change
	/// of league or day gives a new list and clears its fetched flag and target entry.
	/// </summary>
	public HighScoreList PlayersLeagueLiveTop {
		get {
			if (playersRankingLeague == 0)
			{
				return null;
			}
			string name = "LT" + playersRankingLeague + "_" + DateTime.Now.Year + "d" + GetDayOfYear(DateTime.Now);
			if (_playersLeagueLiveTop == null || _playersLeagueLiveTop.listName != name)
			{
				_playersLeagueLiveTop = new HighScoreList();
				_playersLeagueLiveTop.listName = name;
				_playersLeagueLiveTop.ListType = HighScoreList.HighScoreListType.RankingList;
				playersLeagueLiveTopFetched = false;
				targetPlayersLeagueLiveTopEntry = null;
			}
			return _playersLeagueLiveTop;
		}
	}
   	
   	public void OpenRating()
   	{
   		Application.OpenURL("market://details?id=com.valrerex.javelinmasters2");
   	}
   	
   	public int GetPlayersRankingLeague()
   	{
   		return playersRankingLeague;
   	}
   	
   	/// <summary>
   	/// Logs an analytics event with gameStartCount, then passes the page name and id to
   	/// Share.LaunchFacebook.
   	/// </summary>
   	public void OpenJavelinFacebookPage()
   	{
   		string pageId = "JAVELIN_FACEBOOK_PAGE_ID";
        string pageUrlName = "javelinmasters";
   		GA.API.Design.NewEvent("OpenFacebook:Javelin", gameStartCount);
   		Singleton<Share>.Instance.LaunchFacebook(pageUrlName, pageId);
   	}
   	
   	public void OpenValrerexFacebookPage()
   	{
   		string pageId = "COMPANY_FACEBOOK_PAGE_ID";
   		string pageUrlName = "Valrerex";
   		GA.API.Design.NewEvent("OpenFacebook:Valrerex", gameStartCount);
   		Singleton<Share>.Instance.LaunchFacebook(pageUrlName, pageId);
   	}
   	
   	/// <summary>
   	/// Starts a match once FetchCompetitor has set opponentsCompetitionThrows; with
   	/// okWithoutOpponent, a null throw list gives an Alone match instead of VSOne. It charges 25
   	/// super skill, sets the bet to 50, records the opponent as done, saves and randomly decides
   	/// who throws first.
   	/// </summary>
   	public void InitCompetition(bool okWithoutOpponent = false)
   	{
   		if (opponentsCompetitionThrows == null && ! okWithoutOpponent)
   		{
   			Debug.LogError("GameManager::InitCompetition - opponents throws unavailable, can't initialize a competition!");
   			return;
   		}
   		
   		AddSuperSkillBonus(DateTime.Now, -25f);
   		
   		competitionSuperSkillBet = 50f;
   		if (targetCompetitionEntry != null)
   		{
   			// Recording the opponent's id and score lets IsDoneCompetition filter this exact entry
   			// out of later fetches; friends go to the shorter queue.
   			AddDoneCompetition(targetCompetitionEntry.playerId, targetCompetitionEntry.score, friends.ContainsKey(targetCompetitionEntry.playerId));
   			todaysCompetitionCount++;
				tccut = Time.realtimeSinceStartup;
				tcccs = PlayerControl.Calc(todaysCompetitionCount,tccut);
   		}
   		
   		SetPlayerValues();
   		SaveLoad.Save();
   		if (opponentsCompetitionThrows == null)
   		{
   			currentCompetitionMode = CompetitionMode.Alone;
   		}
   		else
   		{
   			currentCompetitionMode = CompetitionMode.VSOne;
   		}   		
   		
   		// True with probability one half. When false, the opponent's name or the Alone label is
   		// shown, control buttons are disabled and the super skill text is set directly without
   		// animation.
   		localPlayerStartedCompetition = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f;
   		competitionTurnNumber = 0;
   		lastCompetitionModeTransition = CompetitionModeTransition.Started;
   		competitionModeTransitionSetThisTurn = true;
   		playersCompetitionThrows = new List<CompetitionThrowRecord>();
   		
   		// Clearing the match list means CloseCompetition ranks only scores from this match.
   		CurrentCompetitionTop.Clear();
   		
   		Score.Instance.gameObject.SetActive(true);
   		if (! localPlayerStartedCompetition)
   		{
			if (currentCompetitionMode == CompetitionMode.Alone)
			{
				Score.Instance.SetText("Nobody S");
			}
			else
			{
				Score.Instance.SetText(targetCompetitionEntry.playerName);
			}
   			DeactivateControlButtons();
   			SetPlayer();
   			currentlyShownSuperSkillValue = player.superSkill;
   			UpdateSuperSkillText();
   		}
   		else
   		{
   			StartCoroutine(AnimateSuperSkill());   			
   		}
   		
   		Score.Instance.SetRedColor();
   		
   		GA.API.Design.NewEvent("Competition:Init", CSM);
   	}
   	
   	/// <summary>
   	/// Remembers finished opponents as id plus score in bounded first-in, first-out queues: at most
   	/// 10 friend entries and 20 others, so an 11th friend entry drops the oldest one.
   	/// </summary>
   	public void AddDoneCompetition(string competitorId, float score, bool friendCompetition)
   	{
   		HighScoreListEntry entry = new HighScoreListEntry(competitorId, string.Empty, score, DateTime.Now, null);
   		if (friendCompetition)
   		{
   			doneFriendCompetitions.Enqueue(entry);
   			while (doneFriendCompetitions.Count > 10)
   			{
   				doneFriendCompetitions.Dequeue();
   			}
   		}
   		else
   		{
   			doneCompetitions.Enqueue(entry);
   			while (doneCompetitions.Count > 20)
   			{
   				doneCompetitions.Dequeue();
   			}
   		}
   	}
   	
   	/// <summary>
   	/// Matches only when both id and score are exactly equal, so a new score from the same player
   	/// counts as a new opponent. Both queues are searched.
   	/// </summary>
   	public bool IsDoneCompetition(string competitorId, float score)
   	{
   		foreach (HighScoreListEntry entry in doneCompetitions)
   		{
   			if (entry.playerId == competitorId && entry.score == score)
   			{
   				return true;
   			}
   		}   		
   		
   		foreach (HighScoreListEntry entry in doneFriendCompetitions)
   		{
   			if (entry.playerId == competitorId && entry.score == score)
   			{
   				return true;
   			}
   		}   		
   		
   		return false;
   	}
   	
   	/// <summary>
   	/// Ends the current match. Position 0 of CurrentCompetitionTop decides the result, so a tie
   	/// that leaves the player first counts as a win. A win raises CSM by a random 2 to 6 and adds
   	/// 50 super skill; a loss lowers CSM by 3 to 8. Every path past the null check ends in
   	/// ResetCompetition.
   	/// </summary>
   	public void CloseCompetition()
   	{
   		if (playersCompetitionThrows == null)
   		{
   			Debug.LogError("GameManager::CloseCompetition - players competition throws was null!");
   			return;
   		}
   		
   		bool won = false; // or tied
   		if (CurrentCompetitionTop.GetPlayerId(0) == PlayerId)
   		{
   			won = true;
			CSM += UnityEngine.Random.Range(2f, 6f);
   		}
   		else
   		{
			CSM -= UnityEngine.Random.Range(3f, 8f);
   		}
   		
   		if (currentCompetitionMode == CompetitionMode.VSOne)
   		{
	   		// If the match ends on the competitor's turn, the turn number advances and the super
	   		// skill text is refreshed first.
	   		if (IsCompetitorsTurn())
	   		{
	   			competitionTurnNumber++;
	   			SetPlayerValues();
	  			currentlyShownSuperSkillValue = player.superSkill;
	   			UpdateSuperSkillText();
	   		}
   		}
   		else if (currentCompetitionMode == CompetitionMode.Alone && playersCompetitionThrows.Count < aloneCompetitionThrows)
   		{
   			ResetCompetition();
   			return;
   		}
   		
   		if (won)
   		{
   			AddSuperSkillBonus(DateTime.Now, 50f);
   			lastCompetitionModeTransition = CompetitionModeTransition.Won; 
   			competitionModeTransitionSetThisTurn = true;  			
   		}
   		else
   		{
   			lastCompetitionModeTransition = CompetitionModeTransition.Lost; 
   			competitionModeTransitionSetThisTurn = true;  			
   		}

   		SaveLoad.Save();
   		if (won)
   		{
		   	GA.API.Design.NewEvent("Competition:Won", CSM);   		
   		}
   		else
   		{
		   	GA.API.Design.NewEvent("Competition:Lost", CSM);   		
   		}
   		
   		// A throw count that differs from the opponent's stops the upload.
   		if (opponentsCompetitionThrows != null && playersCompetitionThrows.Count != (opponentsCompetitionThrows.Count))
   		{
   			ResetCompetition();
   			return;
   		}
   		
   		if (! IsPlayerLoggedIn(true))
   		{
   			ResetCompetition();
   			return;
   		}
   		
   		// GetBestScore returns a nullable value; .Value requires the player to have a score in the
   		// match list.
   		float playerTotalPerformance = CurrentCompetitionTop.GetBestScore(PlayerId).Value;

   		// The upload payload uses short keys. r and z are added only when those goodies are on,
   		// and ct carries every throw packed by PackCompetitionThrowRecord, which is what
   		// ChooseCompetitorFromCompetitionList later reads back.
   		Dictionary<string, object> appData = new Dictionary<string, object>
			(){
				{ "pn", TrimName(PlayerName) },
				{ "cc", PlayerCountryCode },
				{ "ss", player.superSkill },
				{ "tt", (int) currentThrowerType },
				{ "st", (int) currentShoeType },
				{ "jt", (int) currentJavelinType}
				};
		
		if (isRageGoodieEnabled)
		{
			appData["r"] = 1;
		}
		if (isZenGoodieEnabled)
		{
			appData["z"] = 1;
		}		
		
		List<Dictionary<string, object>> packedThrows = new List<Dictionary<string, object>>();
		foreach (CompetitionThrowRecord thr in playersCompetitionThrows)
   		{
   			packedThrows.Add(PackCompetitionThrowRecord(thr));
   		}
		appData.Add("ct", packedThrows);
		
		HighScoreListEntry totalScoreEntry = new HighScoreListEntry(playerId, TrimName(playerName), playerTotalPerformance, DateTime.Now, appData);
		totalScoreEntry.performedAt = DateTime.Now;
		
		
		// Sent under the COMP list name, the same score type FetchCompetitorsFromServer filters
		// on.
		StartCoroutine(SendHighScoreEntryToServer(CompetitionList.listName, totalScoreEntry, true));
		
		ResetCompetition();
   	}
   	
   	/// <summary>
   	/// Clears the opponent and match state and returns the mode to None; playersCompetitionThrows
   	/// is left as it is.
   	/// </summary>
   	private void ResetCompetition()
   	{
   		targetCompetitionEntry = null;
   		opponentsCompetitionThrows = null;
   		currentCompetitionMode = CompetitionMode.None;
   		CurrentCompetitionTop.Clear();			
   	}
   	
   	/// <summary>
   	/// Stores each float as an int of hundredths, truncated toward zero: 23.456 becomes 2345 and
   	/// -0.019 becomes -1. The rage and zen keys are present only when set.
   	/// </summary>
   	public Dictionary<string, object> PackCompetitionThrowRecord(CompetitionThrowRecord throwRecord)
   	{
		Dictionary<string, object> data = new Dictionary<string, object>
		(){
			{ "taps", throwRecord.TapHundredths },
			{ "ja", (int) (throwRecord.jAngle * 100) },
			{ "js", (int) (throwRecord.jSpeed * 100) },
			{ "ae", (int) (throwRecord.aimError * 100) },
			{ "tp", (int) (throwRecord.throwPosition * 100) },
			{ "s", (int) (throwRecord.result * 100) }
			};
		if (throwRecord.wasRageOn)
		{
			data.Add("r", 1);
		}		
		if (throwRecord.wasZenOn)
		{
			data.Add("z", 1);
		}		
		return data;
   	}
   	
   	/// <summary>
   	/// Reverses PackCompetitionThrowRecord. Values are expected boxed as long, so each is unboxed
   	/// to long before dividing by 100, and 2345 gives 23.45. A missing key or another boxed type
   	/// throws, which ChooseCompetitorFromCompetitionList catches.
   	/// </summary>
   	public CompetitionThrowRecord UnpackCompetitionThrowRecord(Dictionary<string, object> throwData)
   	{
   		CompetitionThrowRecord record = new CompetitionThrowRecord();
   		record.jAngle = ((long) throwData["ja"]) / 100.0f;
   		record.jSpeed = ((long) throwData["js"]) / 100.0f;
   		record.aimError = ((long) throwData["ae"]) / 100.0f;
   		record.throwPosition = ((long) throwData["tp"]) / 100.0f;
   		record.result = ((long) throwData["s"]) / 100.0f;
   		
   		// A null taps value becomes an empty array; each tap is unboxed from long and narrowed to
   		// int.
   		List<object> l = (List<object>) throwData["taps"] ?? new List<object>();
   		int[] taps = new int[l.Count];
   		for (int i = 0; i < l.Count; i++)
   		{
   			taps[i] = (int) (long) l[i];
   		}
   		
   		record.TapHundredths = taps;
   		// Flags are read by key presence only, matching how they are written.
   		if (throwData.ContainsKey("r"))
   		{
   			record.wasRageOn = true;
   		}
   		if (throwData.ContainsKey("z"))
   		{
   			record.wasZenOn = true;   			
   		}
   		   		
   		return record;
   	}
   	
   	public bool IsFetchingCompetitor()
   	{
   		return isFetchingCompetitor;
   	}
   	
   	public bool FetchingCompetitorFailed()
   	{
   		return fetchingCompetitorFailed;
   	}
   	
   	/// <summary>
   	/// Starts the search for an opponent. If CSM is still 0, it starts 15 below alltimeBestResult,
   	/// so 80 gives 65. With at least 5 cached candidates one is picked at once; otherwise a server
   	/// fetch runs as a coroutine. The outcome is exposed through IsFetchingCompetitor and
   	/// FetchingCompetitorFailed.
   	/// </summary>
   	public void FetchCompetitor()
   	{
   		if (isFetchingCompetitor)
   		{
   			Debug.LogError("GameManager::FetchCompetitor - tried to start fetching competitor while already fetching. Ignoring request.");
   		}
   		
   		isFetchingCompetitor = true;
   		fetchingCompetitorFailed = false;
   		
   		if (CSM == 0)
   		{
			CSM = alltimeBestResult - 15f;
   		}
   		
   		if (CompetitionList.Count >= 5)
   		{
   			ChooseCompetitorFromCompetitionList();
   		}
   		else
   		{
   			StartCoroutine(FetchCompetitorsFromServer());
   		}
   	}
   	
   	/// <summary>
   	/// Asks the score server for the newest competition entries within 15 of CSM, leaving out the
   	/// player: up to 10 from anyone, plus up to 3 from friends who have the app when using a social
   	/// provider. For CSM 70 the window is 55 to 85. Every failure path sets the failed flag and
   	/// clears isFetchingCompetitor.
   	/// </summary>
   	private IEnumerator FetchCompetitorsFromServer()
   	{
   		
   		List<SelsarenScoresRequestFilter> requestFilters = new List<SelsarenScoresRequestFilter>();
   		// normal fetch, close enough players
   		SelsarenScoresRequestFilter filter = new SelsarenScoresRequestFilter();
		filter.AddScoreTypeConstraint("COMP");
   		filter.AddExcludedPlayerIdConstraint(PlayerId);
   		filter.orderby = SelsarenScoresRequestFilter.OrderbyField.ServerSaveTime;
   		filter.ordering = SelsarenScoresRequestFilter.Ordering.Descending;
		filter.maxScore = CSM + 15f; 
		filter.minScore = CSM - 15f;
		filter.limit = 10;
		requestFilters.Add(filter);

   		if (socialProvider == SocialProvider.Facebook || socialProvider == SocialProvider.GameCenter)
   		{
   			// if playing with friends (independent of whether playing with facebook friends only) fetch also recent competitions by friends
   			List<string> fetchFriendIds = new List<string>();
   			foreach (FacebookFriendInfo friend in friends.Values)
   			{
   				if (friend.appInstalled)
   				{
					fetchFriendIds.Add(friend.id);
				}
			}
			if (fetchFriendIds.Count > 0)
			{
				SelsarenScoresRequestFilter friendsFilter = new SelsarenScoresRequestFilter();
				friendsFilter.SetPlayerIds(fetchFriendIds);
		   		friendsFilter.AddScoreTypeConstraint("COMP");
		   		friendsFilter.AddExcludedPlayerIdConstraint(PlayerId);
		   		friendsFilter.orderby = SelsarenScoresRequestFilter.OrderbyField.ServerSaveTime;
		   		friendsFilter.ordering = SelsarenScoresRequestFilter.Ordering.Descending;
				friendsFilter.maxScore = CSM + 15f; 
				friendsFilter.minScore = CSM - 15f;
				friendsFilter.limit = 3;
				requestFilters.Add(friendsFilter);
			}
   		}
		
   		SelsarenScoresFetchRequest request = Singleton<SelsarenScoresApi>.Instance.GetScores(requestFilters);
   		yield return request.GetWWWRequest();
   		
   		// A null result is a failure; the three branches differ only in what they log and report.
   		List<SelsarenScoreInfo> scoreInfos = request.GetScores();
   		
   		if (scoreInfos == null)
   		{
   			fetchingCompetitorFailed = true;
   			if (request.IsRequestIgnored())
   			{
   				Debug.LogWarning("GameManager::FetchCompetitorFromServer - server ignored our fetch request. Response text: " + request.GetWWWRequest().text);
   				GA.API.Design.NewEvent("Competition:FetchFailure:RequestIgnored", Time.realtimeSinceStartup);
   				isFetchingCompetitor = false;
   				yield break;
   			}
   			else if (! string.IsNullOrEmpty (request.GetWWWRequest().error))
   			{
   				Debug.LogError("GameManager::FetchCompetitorFromServer - web request error: " + request.GetWWWRequest().error);
   				GA.API.Design.NewEvent("Competition:FetchFailure:" + request.GetWWWRequest().error, Time.realtimeSinceStartup);
   				isFetchingCompetitor = false;
   				yield break;
   			}
   			else
   			{
	   			Debug.LogWarning("GameManager::FetchCompetitorFromServer - got null from request.GetScores. This is NOT OK. Huh!");
	   			GA.API.Design.NewEvent("Competition:FetchFailure:NullFromServer", Time.realtimeSinceStartup);
   				isFetchingCompetitor = false;
   				yield break;   				
   			}
   		}
   		
   		// Clearing only after a usable response keeps the old candidates when the fetch fails.
   		CompetitionList.Clear();
   		foreach(SelsarenScoreInfo scoreInfo in scoreInfos)
		{
			// Entries with a public id also update identities in the list and the
			// public-to-private id map before filtering.
			if (! string.IsNullOrEmpty(scoreInfo.publicPlayerId))
			{
				CompetitionList.ChangePlayerIdentity(scoreInfo.publicPlayerId, scoreInfo.playerId, scoreInfo.GetString("pn"));
				this.playerPubidToPrividMap[scoreInfo.publicPlayerId] = scoreInfo.playerId;
			}
			
   			if (scoreInfo.playerId == PlayerId)
   			{
   				Debug.LogError("GameManager::FetchCompetitorFromServer - one fetched competitor was player '" + playerId + "' himself. Ignoring.");
   				continue;
   			}
			// Skips opponents already played with this same score, as recorded by
			// AddDoneCompetition.
			if (IsDoneCompetition(scoreInfo.playerId, scoreInfo.score))
			{
				continue;
			}
			CompetitionList.Add(scoreInfo.playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
		}
		
		// If every entry was filtered out, the fetch fails.
		if (CompetitionList.Count == 0)
		{
			GA.API.Design.NewEvent("Competition:FetchFailure:NoSuitableCompetitions", CSM);
			Debug.LogWarning("GameManager::FetchCompetitorFromServer - no competition scores received from server. FAIL!");
			fetchingCompetitorFailed = true;
			isFetchingCompetitor = false;
			yield break;
		}
   		
   		ChooseCompetitorFromCompetitionList();
		
   		yield break;
   	}

	/// <summary>
	/// Picks the entry whose score is closest to CSM, with friends favoured by 5. For CSM 60, a
	/// stranger at 63 has distance 3 and a friend at 67 has 7 - 5 = 2, so the friend is chosen; on
	/// equal distances the earlier entry stays. The chosen entry's throws are then unpacked into
	/// opponentsCompetitionThrows.
	/// </summary>
	private void ChooseCompetitorFromCompetitionList()
   	{
   		targetCompetitionEntry = null;
   		float score = 0;
  		foreach (HighScoreListEntry entry in CompetitionList.GetEntries())
		{
			float newScore = Mathf.Abs(entry.score - CSM);
			if (IsFriend(entry.playerId))
			{
				newScore -= 5f;
			}
			// The null check lets the first entry be taken whatever its distance, since score
			// starts at 0.
			if (targetCompetitionEntry == null || score > newScore)
			{
				targetCompetitionEntry = entry;
				score = newScore;
			}
		}
		
		if (targetCompetitionEntry == null)
		{
			Debug.LogError("GameManager::ChooseCompetitorFromCompetitionList - could not choose from competition list with " + CompetitionList.Count + " entries");
   			isFetchingCompetitor = false;
   			fetchingCompetitorFailed = true;
   			opponentsCompetitionThrows = null;
   			return;
		}
		
		// Any malformed payload, such as a missing ct or wrong types, is caught and leaves
		// opponentsCompetitionThrows null, even if some throws were already added.
		try
		{
			Dictionary<string, object> data = targetCompetitionEntry.appData;
			List<object> ct = (List<object>) data["ct"];
			opponentsCompetitionThrows = new List<CompetitionThrowRecord>();
			foreach (object o in ct)
			{
				Dictionary<string, object> td = (Dictionary<string, object>) o;
				CompetitionThrowRecord record = UnpackCompetitionThrowRecord(td);
				opponentsCompetitionThrows.Add(record);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("GameManager::FetchCompetitorFromServer - tried to unpack opponents performance caused an exception: " + e.ToString() + " " + e.StackTrace);
   			isFetchingCompetitor = false;
   			fetchingCompetitorFailed = true;
   			opponentsCompetitionThrows = null;
		}		
		// The chosen player's entries are removed even when unpacking failed, so that player is
		// not picked again from the cache.
		CompetitionList.RemoveEntries(targetCompetitionEntry.playerId);

		isFetchingCompetitor = false;
   		// Throws that could not be read leave the search failed, with no competitor held.
   		fetchingCompetitorFailed = opponentsCompetitionThrows == null;
   		if (fetchingCompetitorFailed) targetCompetitionEntry = null;
   	}
	
   }
