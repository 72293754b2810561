/*
 * Records each finished throw's score into the daily, all-time, friend, country, league and
 * competition tops and reports it to the social leaderboard and achievements. It also flags throws
 * whose stored check values do not match, and saves when a best result or bonus changes.
 * HandleScore runs that path: it fills the current throw record, passes competition turns to
 * HandleCompetitionScore, snapshots the previous ranks, then adds the score and starts sync or
 * fetch coroutines. RestartNow closes a turn by filling any missing competition entry and opening
 * the competition-finished, rating or interstitial flow; unless it returns early, it increments
 * throwNumber and reloads the level. Update watches for overstepping the throw line, and
 * ControlZenIntensity runs a timed slow-motion effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Facebook.MiniJSON;

public partial class GameManager : Singleton<GameManager> {
	/// <summary>
	/// Slows time to 0.8 and audio pitch to 0.6, fades the effect in over 1 s, holds it, then fades
	/// it and the slowdown out over 1 s and restores normal time and pitch.
	/// </summary>
	IEnumerator ControlZenIntensity() {
		// The time scale is kept in a local so the fade-out can interpolate from this same value
		// back to 1.
		float zenTimeScale = 0.8f;
		SetTimeScale(zenTimeScale);
		// The sources are captured once, so any AudioSource created after this point keeps its
		// normal pitch, and the same array is restored at the end.
		AudioSource[] audioSources = FindObjectsOfType<AudioSource>();
		foreach (AudioSource source in audioSources) {
			source.pitch = 0.6f;
		}
		zenEffect.intensity = 0.0f;
		zenEffect.enabled = true;
		// Time.time runs in scaled time, so at scale 0.8 the 1 s fade-in takes about 1.25 s of
		// real time.
		yield return new WaitForSeconds(0.1f);
		float fadeInTime = 1.0f;
		float fadeInStartTime = Time.time;
		// zenTime is measured from the start of the fade-in, so the 1 s fade counts toward the 15
		// s limit.
		float zenTime = 15.0f;
		float zenMaxIntensity = 5.0f;
		while (Time.time - fadeInStartTime < fadeInTime) {
			// Intensity ramps from 0 to zenMaxIntensity; for example, 0.5 s into the fade it is
			// 0.5 * 5 = 2.5.
			zenEffect.intensity = Mathf.Min(Mathf.Lerp(0.0f, 1.0f, (Time.time - fadeInStartTime)/fadeInTime) * zenMaxIntensity, zenMaxIntensity); 
			yield return true;
		}
		// A throwTime of 0 means no throw has been seen yet; the first check that finds the
		// Throwing phase stores the time.
		float throwTime = 0.0f;
		// The hold checks every 0.1 s and ends at the 15 s mark or 4 s after the throw is first
		// detected, whichever comes first.
		while (Time.time - fadeInStartTime < zenTime) {
			yield return new WaitForSeconds(0.1f);
			if (player.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Throwing && throwTime == 0.0f) {
				throwTime = Time.time;
			}
			if (throwTime != 0.0f && Time.time - throwTime > 4.0f) {
				break;
			}
		}
		float fadeOutStartTime = Time.time;
		while (Time.time - fadeOutStartTime < fadeInTime) {
			// Intensity and time scale fade out together; for example, 0.25 s in, intensity is
			// 0.75 * 5 = 3.75 and the scale is 0.8 + 0.25 * 0.2 = 0.85.
			zenEffect.intensity = Mathf.Min(Mathf.Lerp(1.0f, 0.0f, (Time.time - fadeOutStartTime)/fadeInTime) * zenMaxIntensity, zenMaxIntensity); 
			SetTimeScale(Mathf.Lerp(zenTimeScale, 1.0f, (Time.time - fadeOutStartTime)/fadeInTime));
			yield return true;
		}
		SetTimeScale(1.0f);
		foreach (AudioSource source in audioSources) {
			// Sources destroyed during the effect compare equal to null in Unity and are skipped.
			if (source != null) {
				source.pitch = 1.0f;
			}
		}
		// Replaces the rage or zen banner with the localized throw prompt, but only if one of
		// those banners is still showing.
		if (Singleton<Score>.Instance.ShowingRage() || Singleton<Score>.Instance.ShowingZen()) {
			Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Throw!"));
		}
		zenEffect.enabled = false;
	}

	public int GetThrowNumber() {
		return throwNumber;
	}
	
	public ThrowRecord GetCurrentThrowRecord() {
		return currentThrowRecord;
	}

	public ThrowRecord GetPreviousThrowRecord() {
		return previousThrowRecord;
	}
	
	public List<ThrowRecord> GetThrowRecords() {
		return throwRecords;
	}

	/// <summary>
	/// Runs every frame, so each block below repeats for as long as its condition holds.
	/// </summary>
	void Update() {
		// Stepping past the throw line shows the overstep marker, plays its sound, hides the help
		// marker and starts a reload; this repeats on every frame in which reloading is still
		// false.
		if (player.transform.position.x > throwLine.transform.position.x && !reloading) {
			throwLine.transform.Find("OverstepVisualization").gameObject.SetActive(true);
			throwLine.transform.Find("OverstepVisualization").gameObject.audio.Play();
			throwLine.transform.Find("HelpVisualization").gameObject.SetActive(false);
			StartCoroutine(ReloadGame());
		}
		
		if (Input.GetKeyDown(KeyCode.S)) {
	        // Writes the screenshot at twice the screen resolution, overwriting the same file each
	        // time.
	        Application.CaptureScreenshot(Application.persistentDataPath + "/screenshot.png", 2);
		}
		
		// The prompt is retried each frame during the Starting phase, and the flag is cleared only
		// once the window is actually active.
		if (shouldAskCountryCode) {
			if (player.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Starting) {
				EnableCountrySelection();
				if (IsWindowActive(countrySelectionWindow)) {
					shouldAskCountryCode = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Only VSOne has a competitor; turns alternate, so if the local player started, odd turns
	/// belong to the competitor, otherwise even turns do.
	/// </summary>
	public bool IsCompetitorsTurn() {
		if (currentCompetitionMode == CompetitionMode.VSOne) {
			if (localPlayerStartedCompetition && competitionTurnNumber % 2 == 1) {
				return true;
			}
			if (!localPlayerStartedCompetition && competitionTurnNumber % 2 == 0) {
				return true;
			}
		}
		return false;
	}
	
	public bool LastThrowWasCompetitors() {
		return lastThrowWasCompetitors;
	}
	
	public void SetLastThrowWasCompetitors(bool wasIt) {
		lastThrowWasCompetitors = wasIt;
	}
	
	/// <summary>
	/// Maps a competitor turn to an index in the opponent's throws: if the local player started,
	/// turn 3 gives 1; if the opponent started, turn 2 gives 1. Returns -1 and logs an error
	/// outside VSOne or on the local player's turn.
	/// </summary>
	private int CompetitorsTurnNumber() {
		if (currentCompetitionMode != CompetitionMode.VSOne) {
			Debug.LogError("GameManager::CompetitorsTurnNumber - called while competition mode is " + currentCompetitionMode + ", returning -1");
			return -1;
		}
		if (!IsCompetitorsTurn()) {
			Debug.LogError("GameManager::CompetitorsTurnNumber - called while it is not competitor's turn (local player started=" + localPlayerStartedCompetition + ", comp turn numer=" + competitionTurnNumber + "), returning -1");
			return -1;
		}
		return competitionTurnNumber / 2;
	}
	
	/// <summary>
	/// Adds one entry per throw to the competition table, under the competitor's id and name on
	/// their turn and under the local player's otherwise.
	/// </summary>
	private void HandleCompetitionScore() {
		string competitorId = playerId;
		string competitorName = TrimName(playerName);
		if (IsCompetitorsTurn()) {
			competitorId = targetCompetitionEntry.playerId;
			competitorName = targetCompetitionEntry.playerName;
		} else {
			// store local player's score
			playersCompetitionThrows.Add(new CompetitionThrowRecord(currentThrowRecord));
		}
		CurrentCompetitionTop.Add(competitorId, competitorName, Singleton<Score>.Instance.score, null);

		if (currentCompetitionMode == CompetitionMode.Alone) {
			// In Alone mode each local throw is paired with a generated entry scored within 10 of
			// csm.
			CurrentCompetitionTop.Add("Nobody5p3c141", "Nobody S", UnityEngine.Random.Range(csm - 10f, csm + 10f), null);
		}
	}

	private void HandleScore() {
		
		// The record is filled before any early return, so competitor turns and zero scores still
		// carry their distance and thrower data.
		currentThrowRecord.throwResultDistance = Singleton<Score>.Instance.score;
		currentThrowRecord.throwerType = currentThrowerType;
		currentThrowRecord.throwerSuperSkill = player.superSkill;
		
		if (currentCompetitionMode != CompetitionMode.None) {
			HandleCompetitionScore();
			// A competitor's throw ends here and never reaches the personal bests, leaderboards or
			// save.
			if (IsCompetitorsTurn())
				return;
		}

		// On the first score of a new day, today's best and every cached target entry are cleared
		// so UpdateTargetTopEntries picks them again.
		if (FormatAsDate(System.DateTime.Now) != todayString) {
			todaysBestResult = 0f;
			targetFriendAlltimeTopEntry = null;
			targetFriendDailyTopEntry = null;
			targetWorldDailyTopEntry = null;
			targetCountryDailyTopEntry = null;
			targetWorldAlltimeTopEntry = null;
			targetPlayersLeagueLiveTopEntry = null;
			todayString = FormatAsDate(System.DateTime.Now);
		}
		
		// These snapshots are taken before the Add calls below, so they hold the standing from
		// before this throw; country and league values are null when those tops do not exist.
		previousWorldDailyTopRank = WorldDailyTop.GetBestRank(PlayerId);
		previousWorldDailyTopScore = WorldDailyTop.GetBestScore(PlayerId);
		if (CountryDailyTop != null) {
			previousCountryDailyTopRank = CountryDailyTop.GetBestRank(PlayerId);
			previousCountryDailyTopScore = CountryDailyTop.GetBestScore(PlayerId);
		}
		else {
			previousCountryDailyTopRank = null;
			previousCountryDailyTopScore = null;
		}
		previousWorldAlltimeTopRank = WorldAlltimeTop.GetBestRank(PlayerId);
		previousWorldAlltimeTopScore = WorldAlltimeTop.GetBestScore(PlayerId);
		previousFriendDailyTopRank = FriendDailyTop.GetBestRank(PlayerId);
		previousFriendDailyTopScore = FriendDailyTop.GetBestScore(PlayerId);
		previousFriendAlltimeTopRank = FriendAlltimeTop.GetBestRank(PlayerId);
		previousFriendAlltimeTopScore = FriendAlltimeTop.GetBestScore(PlayerId);
		previousTodaysBestResult = todaysBestResult;
		previousAlltimeBestResult = alltimeBestResult;
		if (PlayersLeagueLiveTop != null) {
			previousPlayersLeagueLiveTopRank = PlayersLeagueLiveTop.GetBestRank(PlayerId);
			previousPlayersLeagueLiveTopScore = PlayersLeagueLiveTop.GetBestScore(PlayerId);
		}
		else {
			previousPlayersLeagueLiveTopRank = null;
			previousPlayersLeagueLiveTopScore = null;
		}
		
		// A zero score stops here, after the snapshot but before bests, bonuses, leaderboards and
		// saving.
		if (Singleton<Score>.Instance.score == 0)
			return;
		
		// A mismatch between a stored check value and one recomputed with Calc sets xiitor and
		// records an event; once set, xiitor blocks bests, bonuses and social reporting below.
		if (player.superSkill != 0.0f && PlayerControl.Calc(player.superSkill, player.ssut) != player.sss) {
			GA.API.Design.NewEvent("Cheat:GM:SuperSkill", player.superSkill);
			xiitor = true;
		}
		if (Singleton<Score>.Instance.score != 0.0f && player.javelin.Calc(Singleton<Score>.Instance.score, player.javelin.landedTime) != player.javelin.rs) {
			GA.API.Design.NewEvent("Cheat:GM:Score", Singleton<Score>.Instance.score);
			xiitor = true;
		}
		// Saving happens once at the end and only if a best result or a bonus changed.
		bool savegame = false;

		// A new daily best is stored, with its time and check value, both in the today fields and
		// in the per-date dictionaries keyed by the formatted date.
		if (Singleton<Score>.Instance.score > todaysBestResult && !xiitor) {
			todaysBestResult = Singleton<Score>.Instance.score;
			tbrut = Time.time;
			tbrs = PlayerControl.Calc(todaysBestResult, tbrut);
			superSkillDistances[FormatAsDate(System.DateTime.Now)] = Singleton<Score>.Instance.score;
			ssduts[FormatAsDate(System.DateTime.Now)] = Time.time;
			ssds[FormatAsDate(System.DateTime.Now)] = PlayerControl.Calc(Singleton<Score>.Instance.score, ssduts[FormatAsDate(System.DateTime.Now)]);
			savegame = true;
		}

		// The bonus fires when completedThrowNumber + 1 is a multiple of 10; for example,
		// completedThrowNumber 9, 19 or 29 each add 10.
		if (completedThrowNumber > 0 && (completedThrowNumber + 1 ) % 10 == 0 && !xiitor) {
			float bonus = 10.0f;
			AddSuperSkillBonus(System.DateTime.Now, bonus);
			savegame = true;
		}

		if (Singleton<Score>.Instance.score > alltimeBestResult && !xiitor) {
			AlltimeBestResult = Singleton<Score>.Instance.score;
			abrut = Time.time;
			abrs = PlayerControl.Calc(AlltimeBestResult, abrut);
			savegame = true;
		}
		
		string trimmedPlayerName = TrimName(PlayerName);
		// The same info dictionary of trimmed name and country code is attached to every top
		// entry.
		var info = new Dictionary<string, object>() {{"pn", TrimName(PlayerName)}, {"cc", PlayerCountryCode}};
		var worldPosDaily = WorldDailyTop.Add(PlayerId, trimmedPlayerName, Singleton<Score>.Instance.score, info);
		int? countryPosDaily = null;
		var worldPosAlltime = WorldAlltimeTop.Add(PlayerId, trimmedPlayerName, Singleton<Score>.Instance.score, info);
		var friendPosAlltime = FriendAlltimeTop.Add(PlayerId, trimmedPlayerName, Singleton<Score>.Instance.score, info);
		var friendPosDaily = FriendDailyTop.Add(PlayerId, trimmedPlayerName, Singleton<Score>.Instance.score, info);
		int? playersLeaguePosLive = null;
		if (CountryDailyTop != null) {
			countryPosDaily = CountryDailyTop.Add(PlayerId, trimmedPlayerName, Singleton<Score>.Instance.score, info);
		}
		if (PlayersLeagueLiveTop != null) {
			playersLeaguePosLive = PlayersLeagueLiveTop.Add(PlayerId, trimmedPlayerName, Singleton<Score>.Instance.score, info);
		}

		// Social reporting and server sync need a logged-in player and an unflagged throw.
		if (IsPlayerLoggedIn(true) && !xiitor) {
			SendSocialLeaderboardScore();
			SendSocialDistanceAchievements(Singleton<Score>.Instance.score);
			// Each Add result is checked for null, and a sync starts only if at least one top
			// returned a value.
			if (worldPosDaily != null || countryPosDaily != null || friendPosAlltime != null || worldPosAlltime != null || 
				friendPosDaily != null || playersLeaguePosLive != null) {
				// sync only if we have something to sync
				StartCoroutine(SyncHighScoresToServer(0f));
			}
		}

		// For the "Me" id, scores are fetched only while the world top has never been fetched;
		// other ids also refetch after 3600 s of real time.
		if (PlayerId == "Me") {
			if (!worldTopFetched) {
				StartCoroutine(GetScoresFromServer());
			}
		}
		else {
			if (Time.realtimeSinceStartup - leaderBoardsRefreshTime > 3600f || !worldTopFetched) {
				StartCoroutine(GetScoresFromServer());
			}
			else {
				// Between full refreshes, rankings are fetched only if the ranking top exists and
				// either the ranking or the live league top is still unfetched.
				if (PlayersRankingTop != null) {
					if (!playersRankingTopFetched || !playersLeagueLiveTopFetched) {
						StartCoroutine(GetRankingsFromServer());
					}
				}
			}
		}

		if (savegame) {
			SaveLoad.Save();
		}
	}
	
	/// <summary>
	/// Bonuses add up per calendar day; two bonuses of 10 on one day give 20. The time and check
	/// value are recomputed from the running total each time.
	/// </summary>
	private void AddSuperSkillBonus(System.DateTime date, float bonus) {
       	string dateString = FormatAsDate(date);
		if (superSkillBonuses.ContainsKey(dateString)) {
			superSkillBonuses[dateString] += bonus;
		}
		else {
			superSkillBonuses[dateString] = bonus;
		}
		ssbuts[dateString] = Time.time;
		ssbs[dateString] = PlayerControl.Calc(superSkillBonuses[dateString], ssbuts[dateString]);
	}
	
	private void SendSocialLeaderboardScore() {
		// Rounds the distance to two decimals and scales it to an integer; 87.5 m is reported as
		// 8750.
		long socialScore = (long)(100f * System.Math.Round(Singleton<Score>.Instance.score, 2));
		// Scores of 1 or less after scaling are not reported.
		if (socialScore <= 1) {
			return;
		}
		// Only Google Play Games and Game Center have a leaderboard id; any other provider leaves
		// it empty and returns.
		string leaderboardId = string.Empty;
		if (socialProvider == SocialProvider.GooglePlayGames) {
			leaderboardId = leaderboardBestThrowIdGPG;
		}
		if (socialProvider == SocialProvider.GameCenter) {
			leaderboardId = leaderboardBestThrowIdGC;
		}
		if (leaderboardId == string.Empty) {
			return;
		}
		// The result of the report is ignored.
		Social.ReportScore(socialScore, leaderboardId, (bool success) => {});
	}
	
	/// <summary>
	/// Reports a one-shot achievement at 100% progress once the score, rounded to two decimals,
	/// reaches the threshold; for example, 69.999 rounds to 70.0 and unlocks the 70 m achievement.
	/// </summary>
	private void SendSocialAchievement(float score, float minScoreToSend, string achievementIdGPG, string achievementIdGC) {
		double floorScore = System.Math.Round(score, 2);
		if (floorScore >= minScoreToSend) {
			// report
			string achievementId = string.Empty;
			if (socialProvider == SocialProvider.GooglePlayGames) {
				achievementId = achievementIdGPG;
			}
			else if (socialProvider == SocialProvider.GameCenter) {
				achievementId = achievementIdGC;
			}
			else {
				// No id is set for other providers, so nothing is reported after the error.
				Debug.LogError("GameManager::SendSocialAchievement - sending not implemented for social provider: " + socialProvider);
			}
			if (!string.IsNullOrEmpty(achievementId)) {
				Social.ReportProgress(achievementId, 100.0f, (bool success) => {});
			}
		}
	}

	/// <summary>
	/// Thresholds are checked independently, so a 95 m throw reports the 70, 80 and 90 m
	/// achievements together.
	/// </summary>
	private void SendSocialDistanceAchievements(float score) {
		if (socialProvider == SocialProvider.None || socialProvider == SocialProvider.Facebook) {
			return;
		}
		SendSocialAchievement(score, 70f, achievement70MThrowGPG, achievement70MThrowGC);
		SendSocialAchievement(score, 80f, achievement80MThrowGPG, achievement80MThrowGC);
		SendSocialAchievement(score, 90f, achievement90MThrowGPG, achievement90MThrowGC);
		SendSocialAchievement(score, 100f, achievement100MThrowGPG, achievement100MThrowGC);
		SendSocialAchievement(score, 110f, achievement110MThrowGPG, achievement110MThrowGC);
		SendSocialAchievement(score, 120f, achievement120MThrowGPG, achievement120MThrowGC);
		SendSocialAchievement(score, 130f, achievement130MThrowGPG, achievement130MThrowGC);
	}
	
	/// <summary>
	/// A league of 0 reports nothing; otherwise lower league numbers rank higher and also report
	/// every tier below them.
	/// </summary>
	private void SendSocialLeagueAchievements() {
		if (socialProvider == SocialProvider.None || socialProvider == SocialProvider.Facebook) {
			return;
		}
		if (playersRankingLeague == 0) {
			return;
		}
		
		// League 1 reports gold, silver, bronze and the general award; league 2 reports silver,
		// bronze and general; league 4 reports only general.
		if (playersRankingLeague <= 1) {
			// Passing 1 as both score and threshold makes the threshold always met, so these calls
			// always report.
			SendSocialAchievement(1, 1, achievementGoldLeagueThrowerGPG, achievementGoldLeagueThrowerGC);
		}
		if (playersRankingLeague <= 2) {
			SendSocialAchievement(1, 1, achievementSilverLeagueThrowerGPG, achievementSilverLeagueThrowerGC);
		}
		if (playersRankingLeague <= 3) {
			SendSocialAchievement(1, 1, achievementBronzeLeagueThrowerGPG, achievementBronzeLeagueThrowerGC);
		}
		SendSocialAchievement(1, 1, achievementLeagueThrowerGPG, achievementLeagueThrowerGC);
	}
	
	private void SendSocialSuperSkillAchievements() {
		if (socialProvider == SocialProvider.None || socialProvider == SocialProvider.Facebook) {
			return;
		}
		// The super skill is rounded to a whole number and compared against each goodies unlock
		// limit, with each one reported on its own.
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.basicShoesActivationLimit, achievementRunnersGPG, achievementRunnersGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.advancedShoesActivationLimit, achievementSprintersGPG, achievementSprintersGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.proShoesActivationLimit, achievementDevilsGPG, achievementDevilsGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.advancedJavelinActivationLimit, achievementAdvancedJavelinGPG, achievementAdvancedJavelinGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.proJavelinActivationLimit, achievementProJavelinGPG, achievementProJavelinGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.rageActivationLimit, achievementRageGPG, achievementRageGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.strongThrowerActivationLimit, achievementSeppoGPG, achievementSeppoGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.grandStandActivationLimit, achievementGrandStandGPG, achievementGrandStandGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.fastThrowerActivationLimit, achievementNinjaGPG, achievementNinjaGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.zenActivationLimit, achievementZenGPG, achievementZenGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.superShoesActivationLimit, achievementSuperShoesGPG, achievementSuperShoesGC);
		SendSocialAchievement(Mathf.RoundToInt(player.superSkill), goodiesWindowPrefab.superJavelinActivationLimit, achievementSuperJavelinGPG, achievementSuperJavelinGC);
	}
	
	/// <summary>
	/// For each top, a new target is chosen only when none is cached or today's best has passed the
	/// cached target's score.
	/// </summary>
	public void UpdateTargetTopEntries() {
		if (targetFriendAlltimeTopEntry == null || todaysBestResult > targetFriendAlltimeTopEntry.score) {
			int? bestRank = FriendAlltimeTop.GetBestRank(playerId);
			// Rank 0 is the top spot; a positive rank targets the entry one place above, so rank 3
			// targets entry 2. A null rank fails both comparisons and falls through to the last
			// entry.
			if (bestRank > 0) {
				targetFriendAlltimeTopEntry = FriendAlltimeTop.GetEntry(bestRank.Value - 1);
			}
			else if (bestRank == 0) {
				// Already first among all-time friends, the target becomes the entry just below.
				targetFriendAlltimeTopEntry = FriendAlltimeTop.GetEntry(bestRank.Value + 1);
			}
			else {
				targetFriendAlltimeTopEntry = FriendAlltimeTop.GetEntry(FriendAlltimeTop.Count - 1);
			}
		}
		if (targetFriendDailyTopEntry == null || todaysBestResult > targetFriendDailyTopEntry.score) {
			int? bestRank = FriendDailyTop.GetBestRank(playerId);
			if (bestRank > 0) {
				targetFriendDailyTopEntry = FriendDailyTop.GetEntry(bestRank.Value - 1);
			}
			else if (bestRank == 0) {
				// Already first among daily friends, there is no target.
				targetFriendDailyTopEntry = null;
			}
			else {
				targetFriendDailyTopEntry = FriendDailyTop.GetEntry(FriendDailyTop.Count - 1);
			}
		}
		if (targetWorldDailyTopEntry == null || todaysBestResult > targetWorldDailyTopEntry.score) {
			int? bestRank = WorldDailyTop.GetBestRank(playerId);
			if (bestRank > 0) {
				targetWorldDailyTopEntry = WorldDailyTop.GetEntry(bestRank.Value - 1);
			}
			else if (bestRank == 0) {
				// Already first in the world daily top, the player's own entry at index 0 becomes
				// the target.
				targetWorldDailyTopEntry = WorldDailyTop.GetEntry(0);
			}
			else {
				targetWorldDailyTopEntry = WorldDailyTop.GetEntry(WorldDailyTop.Count - 1);
			}
		}
		// Country and live league targets are picked only after those tops exist and have been
		// fetched.
		if (CountryDailyTop != null && countryTopFetched) {
			if (targetCountryDailyTopEntry == null || todaysBestResult > targetCountryDailyTopEntry.score) {
				int? bestRank = CountryDailyTop.GetBestRank(playerId);
				if (bestRank > 0) {
					targetCountryDailyTopEntry = CountryDailyTop.GetEntry(bestRank.Value - 1);
				}
				else if (bestRank == 0) {
					targetCountryDailyTopEntry = CountryDailyTop.GetEntry(0);
				}
				else {
					targetCountryDailyTopEntry = CountryDailyTop.GetEntry(CountryDailyTop.Count - 1);
				}
			}
		}
		if (PlayersLeagueLiveTop != null && playersLeagueLiveTopFetched) {
			if (targetPlayersLeagueLiveTopEntry == null || todaysBestResult > targetPlayersLeagueLiveTopEntry.score) {
				int? bestRank = PlayersLeagueLiveTop.GetBestRank(playerId);
				if (bestRank > 0) {
					targetPlayersLeagueLiveTopEntry = PlayersLeagueLiveTop.GetEntry(bestRank.Value - 1);
				}
				else if (bestRank == 0) {
					targetPlayersLeagueLiveTopEntry = null;
				}
				else {
					targetPlayersLeagueLiveTopEntry = PlayersLeagueLiveTop.GetEntry(PlayersLeagueLiveTop.Count - 1);
				}
			}
		}
		if (targetWorldAlltimeTopEntry == null || todaysBestResult > targetWorldAlltimeTopEntry.score) {
			int? bestRank = WorldAlltimeTop.GetBestRank(playerId);
			if (bestRank > 0) {
				targetWorldAlltimeTopEntry = WorldAlltimeTop.GetEntry(bestRank.Value - 1);
			}
			else if (bestRank == 0) {
				targetWorldAlltimeTopEntry = WorldAlltimeTop.GetEntry(0);
			}
			else {
				targetWorldAlltimeTopEntry = WorldAlltimeTop.GetEntry(WorldAlltimeTop.Count - 1);
			}
		}
	}

	/// <summary>
	/// Ends the current throw and, unless a competition-finished or rating window takes over,
	/// reloads the level for the next throw.
	/// </summary>
	public void RestartNow() {
		
		if (IsRecordingEnabled() && Everyplay.IsRecording()) {
			StopEveryplayRecording();
		}
		
		// save last entry's owners type so that opponent knows whether he's throwing first or second
		if (currentCompetitionMode == CompetitionMode.VSOne && IsCompetitorsTurn()) {
			lastThrowWasCompetitors = true;
		}
		else {
			lastThrowWasCompetitors = false;
		}
		
		// A player not in the Throwing phase is frozen in place so it cannot move during the
		// reload.
		if (player.GetCurrentThrowPhase() != PlayerControl.ThrowPhase.Throwing) {
			player.enabled = false;
			player.gameObject.rigidbody2D.isKinematic = true;
		}
		if (player.javelin.IsFlying()) {
			// stop javelin from flying
			player.javelin.enabled = false;
			player.javelin.gameObject.rigidbody2D.isKinematic = true;
			player.javelin.audio.enabled = false;
		}
		if (currentCompetitionMode != CompetitionMode.None) {
			// A turn with no recorded distance gets a placeholder entry, added only while
			// CurrentCompetitionTop.Count is at most competitionTurnNumber.
			if (currentThrowRecord == null || currentThrowRecord.throwResultDistance == 0.0f) {
				if (CurrentCompetitionTop.Count <= competitionTurnNumber) {
					if (currentCompetitionMode == CompetitionMode.VSOne && IsCompetitorsTurn()) {
						// On a competitor turn that ends behind the throw line, the opponent's
						// stored result for this turn is used; past the line it scores 0.
						if (player.transform.position.x < throwLine.transform.position.x) {
							CurrentCompetitionTop.Add(targetCompetitionEntry.playerId, targetCompetitionEntry.playerName, opponentsCompetitionThrows[CompetitorsTurnNumber()].result, null);
						}
						else {
							CurrentCompetitionTop.Add(targetCompetitionEntry.playerId, targetCompetitionEntry.playerName, 0.0f, null);
						}
					}
					else {
						CurrentCompetitionTop.Add(PlayerId, TrimName(PlayerName), 0.0f, null);
					}
					// Alone mode pairs the placeholder with a generated entry between 40 and 80.
					if (currentCompetitionMode == CompetitionMode.Alone) {
						CurrentCompetitionTop.Add("Nobody5p3c141", "Nobody S", UnityEngine.Random.Range(40f, 80f), null);
					}
				}
			}
		}
		if (currentCompetitionMode != CompetitionMode.None) {
			// The competition ends in Alone mode when the local player's stored throws reach
			// aloneCompetitionThrows, and in VSOne when the table holds two entries per opponent
			// throw. Either case opens the finished window and returns without reloading.
			if (currentCompetitionMode == CompetitionMode.Alone && playersCompetitionThrows.Count == aloneCompetitionThrows) {
				if (IsWindowActive(competitionResultWindow)) {
					competitionResultWindow.DeactivateWindow();
				}
				// The finished window is created once, hidden and parented to the center anchor,
				// then reused.
				if (competitionFinishedWindow == null) {
					competitionFinishedWindow = Instantiate(competitionFinishedWindowPrefab) as CompetitionFinishedWindowController;
					competitionFinishedWindow.gameObject.SetActive(false);
					competitionFinishedWindow.transform.parent = centerCameraAnchor;
				}
				competitionFinishedWindow.ActivateWindow();
				return;
			}
			if (currentCompetitionMode == CompetitionMode.VSOne && CurrentCompetitionTop.Count == (2 * opponentsCompetitionThrows.Count)) {
				if (IsWindowActive(competitionResultWindow)) {
					competitionResultWindow.DeactivateWindow();
				}
				if (competitionFinishedWindow == null) {
					competitionFinishedWindow = Instantiate(competitionFinishedWindowPrefab) as CompetitionFinishedWindowController;
					competitionFinishedWindow.gameObject.SetActive(false);
					competitionFinishedWindow.transform.parent = centerCameraAnchor;
				}
				competitionFinishedWindow.ActivateWindow();
				return;
			}
		}

		// The rating prompt returns before the reload; the interstitial branch closes the same
		// windows but continues to the reload.
		if (ShouldAskRating()) {
			if (IsWindowActive(leaderboardsWindow)) {
				leaderboardsWindow.DeactivateWindow();
			}
			if (IsWindowActive(resultWindow)) {
				resultWindow.DeactivateWindow();
			}
			if (IsWindowActive(competitionResultWindow)) {
				competitionResultWindow.DeactivateWindow();
			}
			if (IsWindowActive(competitionFinishedWindow)) {
				competitionFinishedWindow.DeactivateWindow();
			}
			if (rateWindow == null) {
				rateWindow = Instantiate(rateWindowPrefab) as RateWindowController;
				rateWindow.gameObject.SetActive(false);
				rateWindow.transform.parent = centerCameraAnchor;
			}
			rateWindow.ActivateWindow();
			ratingAsked = true;
			return;
		}
		else if (ShouldShowInterstitialAd()) {
			// The throw number is recorded before it is incremented below, so on the next restart
			// throwNumber equals this value plus one.
			lastInterstitialThrowNumber = throwNumber;
			if (IsWindowActive(leaderboardsWindow)) {
				leaderboardsWindow.DeactivateWindow();
			}
			if (IsWindowActive(resultWindow)) {
				resultWindow.DeactivateWindow();
			}
			if (IsWindowActive(competitionResultWindow)) {
				competitionResultWindow.DeactivateWindow();
			}
			if (IsWindowActive(competitionFinishedWindow)) {
				competitionFinishedWindow.DeactivateWindow();
			}
			Singleton<AdManager>.Instance.ShowInterstitialAd();
		}

		// On the restart right after an interstitial request that was displayed, the next
		// interstitial is loaded.
		if (throwNumber == (lastInterstitialThrowNumber + 1) && Singleton<AdManager>.Instance.WasRequestedInterstitialAdDisplayed()) {
			Singleton<AdManager>.Instance.LoadInterstitialAd();
		}

		// The transition is cleared unless it was set during this turn.
		if (!competitionModeTransitionSetThisTurn) {
			lastCompetitionModeTransition = CompetitionModeTransition.None;
		}

		UnlockScreenRotation();
		
		// The counter is incremented before the level reload, so the next throw sees the new
		// number.
		throwNumber++;
		
		restarted = true;
		levelLoaded = false;
		Application.LoadLevel(Application.loadedLevel);
	}
	
	void OnApplicationPause(bool paused) {
	}

	/// <summary>
	/// After the local player's own VSOne turn, no interstitial is shown.
	/// </summary>
	private bool ShouldShowInterstitialAd() {
		if (currentCompetitionMode == CompetitionMode.VSOne && !IsCompetitorsTurn()) {
			// don't show interstitial after local player's turn
			return false;
		}
		// If an interstitial was requested on the previous restart but never displayed, it is
		// retried without increasing the displayed count.
		if (lastInterstitialThrowNumber > 0 && lastInterstitialThrowNumber == throwNumber - 1 && 
			!Singleton<AdManager>.Instance.WasRequestedInterstitialAdDisplayed()) {
			return true;
		}
		else if (throwNumber - lastInterstitialThrowNumber >= interstitialThrowFrequency) {
			interstitialsDisplayed++;
			GA.API.Design.NewEvent("Ads:ShowInterstitial", interstitialsDisplayed);
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Asks at most once, from throw 5 on, after a landed javelin, and only from the second game
	/// start or after throw 30. The score must also equal today's best or exceed 80 after throw 15,
	/// so a non-best 85 m throw qualifies at throw 20.
	/// </summary>
	private bool ShouldAskRating() {
		return askRating && !ratingAsked && (gameStartCount >= 1 || throwNumber > 30) && throwNumber >= 5 && player.javelin.landedTime > 0.0f && (Singleton<Score>.Instance.score == todaysBestResult || (Singleton<Score>.Instance.score > 80.0f && throwNumber > 15));
	}
	
	public void DelayedEnableResultWindow() {
		// Opens the result window after a 1.5 s delay.
		StartCoroutine(EnableResultWindow(1.5f));
	}
}
