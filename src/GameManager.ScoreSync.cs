/*
 * Keeps the game's cached high-score lists in step with a remote scores service.
 * GetScoresFromServer builds one filter per list, waits on a single web request, and merges each
 * returned entry into the matching local list. It then compares the player's cached best on each
 * list against the server's value; when a cached best is higher and would place on its list, it
 * starts SyncHighScoresToServer to push the eligible bests in one batch. League lists are filled
 * by GetRankingsFromServer, which GetScoresFromServer starts without waiting when they are stale.
 * The fetched flags and playerPubidToPrividMap written here are shared state that later rankings
 * fetches and syncs read, so those calls depend on an earlier score fetch.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

using UnityEngine;


public partial class GameManager : Singleton<GameManager>
{
	///////////////////////////////////////////////////////////////////////
	//
	// Score sync from the server
	//
	///////////////////////////////////////////////////////////////////////

	private IEnumerator GetScoresFromServer()
	{
		// Filters are added in list order, but the merge loop below routes results by scoreType,
		// so this order does not decide where entries land.
		List<SelsarenScoresRequestFilter> requestFilters = new List<SelsarenScoresRequestFilter>();

		// player specific global scores
		if (PlayerId != "Me")
		{
			// player + friend lists
			List<string> fetchPlayerIds = new List<string>();

			// The player's own id is included so the friend lists also return the player's own
			// scores, which the loop below treats as the remote best to compare against.
			fetchPlayerIds.Add(PlayerId);

			// Friends are added only for these two providers; with any other provider the friend
			// filters carry just the player's own id.
			if (socialProvider == SocialProvider.Facebook || socialProvider == SocialProvider.GameCenter)
			{
				// add all friends that have app installed
				foreach (FacebookFriendInfo friend in friends.Values)
				{
					if (friend.appInstalled == true)
					{
						fetchPlayerIds.Add(friend.id);
					}
				}
			}

			// Friend lists are requested by explicit player ids, whereas the world and country
			// filters below ask for global top scores instead.
			SelsarenScoresRequestFilter friendAlltimeTopFilter = new SelsarenScoresRequestFilter();
			friendAlltimeTopFilter.SetPlayerIds(fetchPlayerIds);
			friendAlltimeTopFilter.AddScoreTypeConstraint(FriendAlltimeTop.listName);
			requestFilters.Add(friendAlltimeTopFilter);

			SelsarenScoresRequestFilter friendDailyTopFilter = new SelsarenScoresRequestFilter();
			friendDailyTopFilter.SetPlayerIds(fetchPlayerIds);
			friendDailyTopFilter.AddScoreTypeConstraint(FriendDailyTop.listName);
			requestFilters.Add(friendDailyTopFilter);
		}

		// world lists
		SelsarenScoresRequestFilter worldDailyTopFilter = new SelsarenScoresRequestFilter();
		// searchGlobalTopScoresOnly is true for the world and country lists and explicitly false
		// for the player's league lookup further down.
		worldDailyTopFilter.searchGlobalTopScoresOnly = true;
		worldDailyTopFilter.AddScoreTypeConstraint(WorldDailyTop.listName);
		requestFilters.Add(worldDailyTopFilter);
		
		SelsarenScoresRequestFilter worldAlltimeTopFilter = new SelsarenScoresRequestFilter();
		worldAlltimeTopFilter.searchGlobalTopScoresOnly = true;
		worldAlltimeTopFilter.AddScoreTypeConstraint(WorldAlltimeTop.listName);
		requestFilters.Add(worldAlltimeTopFilter);

		// country lists if id exists
		if (CountryDailyTop != null)
		{
			// When CountryDailyTop is null no country filter is sent, and the loop's country
			// branch is skipped by its own null check.
			SelsarenScoresRequestFilter countryDailyTopFilter = new SelsarenScoresRequestFilter();
			countryDailyTopFilter.searchGlobalTopScoresOnly = true;
			countryDailyTopFilter.AddScoreTypeConstraint(CountryDailyTop.listName);
			requestFilters.Add(countryDailyTopFilter);
		}

	
		// The league lookup is keyed to the player rather than to one list name, because the
		// player's current league is only known once the returned score type is parsed.
		if (PlayerId != "Me")
		{
			// players league score
			SelsarenScoresRequestFilter playersRankingFilter = new SelsarenScoresRequestFilter();
			playersRankingFilter.AddPlayerIdConstraint(PlayerId);
			playersRankingFilter.searchGlobalTopScoresOnly = false;
			// Example: with a prefix P the constraint is "P%", and a reply of type "P_2" is turned
			// into league 2 by the parsing branch in the loop.
			playersRankingFilter.AddScoreTypeLikeConstraint(GetRankingTopNameWithoutLeague(0) + "%"); // different leagues use scoretype PlayersRankingTop_x
			requestFilters.Add(playersRankingFilter);
		}

		// fetch scores!
		SelsarenScoresFetchRequest request = SelsarenScoresApi.Instance.GetScores(requestFilters);
		// Yielding the web request suspends the coroutine until the request completes, so
		// everything after this runs only once a response or an error is in.
		yield return request.GetWWWRequest();

		// GetTopScoresCount may return null, so the cast runs only when a value is present;
		// otherwise WorldDailyTop keeps its previous MaxEntries.
		if (request.GetTopScoresCount() != null)
		{
			WorldDailyTop.MaxEntries = (int)request.GetTopScoresCount();
		}
		
		Dictionary<string, object> alltimeTopDetails = request.GetTopDetails(WorldAlltimeTop.listName);
		if (alltimeTopDetails != null
			&& alltimeTopDetails.ContainsKey("score_count"))
		{
			// The unbox cast needs the boxed value to be exactly a long, and any other numeric
			// type throws InvalidCastException; the int cast that follows wraps for counts above
			// int.MaxValue in an unchecked context.
			long alltimeTopEntries = (long)alltimeTopDetails["score_count"];
			WorldAlltimeTop.MaxEntries = (int)alltimeTopEntries;
		}

		// empty list usually means null because could not be converted
		// null could also mean that some error has happened...
		List<SelsarenScoreInfo> scoreInfos = request.GetScores();
		// A null result is handled three ways: an ignored request or a transport error ends the
		// coroutine with no cache, flag or status changes, while an unexplained null becomes an
		// empty list so the flags and sync checks below still run.
		if (scoreInfos == null)
		{
			if (request.IsRequestIgnored() == true)
			{
				Debug.LogWarning("GameManager::GetScoresFromServer - server ignored our score fetch request. Response text: " + request.GetWWWRequest().text);
				GA.API.Design.NewEvent("GetScores:Failure:RequestIgnored", Time.realtimeSinceStartup);
				yield break;
			}
			else if (!string.IsNullOrEmpty(request.GetWWWRequest().error))
			{
				Debug.LogError("GameManager::GetScoresFromServer - web request error: " + request.GetWWWRequest().error);
				GA.API.Design.NewEvent("GetScores:Failure:" + request.GetWWWRequest().error, Time.realtimeSinceStartup);
				yield break;
			}
			else
			{
				Debug.LogWarning("GameManager::GetScoresFromServer - got null from request.GetScores. Maybe scores was just empty. Huh!");
				GA.API.Design.NewEvent("GetScores:Failure:NullFromServer", Time.realtimeSinceStartup);
				scoreInfos = new List<SelsarenScoreInfo>();
			}
		}
		
		int friendAlltimeScores = 0;
		int friendDailyScores = 0;
		int worldDailyTopScores = 0;
		int countryDailyTopScores = 0;

		// Bests are read before the merge loop adds server entries, so these hold the cached
		// scores from earlier play or saved data, not the values just downloaded.
		HighScoreListEntry friendAlltimeTopBestEntry = FriendAlltimeTop.GetBestEntry(PlayerId);
		HighScoreListEntry friendDailyTopBestEntry = FriendDailyTop.GetBestEntry(PlayerId);
		HighScoreListEntry worldDailyTopBestEntry = WorldDailyTop.GetBestEntry(PlayerId);
		HighScoreListEntry countryDailyTopBestEntry = null;
		HighScoreListEntry worldAlltimeTopBestEntry = WorldAlltimeTop.GetBestEntry(PlayerId);
		
		if (CountryDailyTop != null)
		{
			countryDailyTopBestEntry = CountryDailyTop.GetBestEntry(PlayerId);
		}
		
		// local scores are read from our local cache in case for some reason request to selsaren has failed once..
		float friendAlltimeTopScoreLocal = 0f;
		// Each Remote value stays 0f until the player's own entry appears in the reply; 0f doubles
		// as "not seen yet", so a real remote score of 0 lets a later duplicate through without
		// the error log.
		float friendAlltimeTopScoreRemote = 0f;
		float friendDailyTopScoreLocal = 0f;
		float friendDailyTopScoreRemote = 0f;
		float worldDailyTopScoreLocal = 0f;
		float worldDailyTopScoreRemote = 0f;
		float countryDailyTopScoreLocal = 0f;
		float countryDailyTopScoreRemote = 0f;
		float worldAlltimeTopScoreLocal = 0f;
		float worldAlltimeTopScoreRemote = 0f;
		
		if (friendAlltimeTopBestEntry != null)
		{
			friendAlltimeTopScoreLocal = friendAlltimeTopBestEntry.score;
		}
		
		if (friendDailyTopBestEntry != null)
		{
			friendDailyTopScoreLocal = friendDailyTopBestEntry.score;
		}
		
		if (worldDailyTopBestEntry != null)
		{
			worldDailyTopScoreLocal = worldDailyTopBestEntry.score;
		}
		
		if (countryDailyTopBestEntry != null)
		{
			countryDailyTopScoreLocal = countryDailyTopBestEntry.score;
		}
		
		if (worldAlltimeTopBestEntry != null)
		{
			worldAlltimeTopScoreLocal = worldAlltimeTopBestEntry.score;
		}
		
	
		// update cache
		foreach (SelsarenScoreInfo scoreInfo in scoreInfos)
		{
			// Entries are routed by exact scoreType match in this order; the ranking prefix test
			// comes after all exact matches, and anything left over is logged and dropped.
			if (scoreInfo.scoreType == WorldDailyTop.listName)
			{
				// world top
				if (String.IsNullOrEmpty(scoreInfo.publicPlayerId) == false)
				{
					// public/facebook player id for this private player id. save this so that if selsaren
					// does not recognize public id, we can match it locally
					WorldDailyTop.ChangePlayerIdentity(scoreInfo.publicPlayerId, scoreInfo.playerId, scoreInfo.GetString("pn"));
					// Every list branch records this public-to-private mapping;
					// GetRankingsFromServer later uses it to translate public ids in ranking
					// replies to private ids.
					playerPubidToPrividMap[scoreInfo.publicPlayerId] = scoreInfo.playerId;
				}

				// World entries are added for every player returned, not only friends, and the
				// counter counts all of them.
				WorldDailyTop.Add(scoreInfo.playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				worldDailyTopScores++;

				// Only the player's own entry sets the remote best: with own entries of 90 and
				// then 85, the first sets 90 and the second only logs an error, though both were
				// already added to the list above.
				if (scoreInfo.playerId == PlayerId)
				{
					if (worldDailyTopScoreRemote == 0f)
					{
						worldDailyTopScoreRemote = scoreInfo.score;
					}
					else
					{
						Debug.LogError("GameManager::GetScoresFromServer - received many world top scores for player '" + playerId + "'");
					}
				}
				
				// NOTE local player is always included because player ids are the only things verified on client :|
			}
			else if (CountryDailyTop != null && scoreInfo.scoreType == CountryDailyTop.listName)
			{
				// country top
				if (String.IsNullOrEmpty(scoreInfo.publicPlayerId) == false)
				{
					// public/facebook player id for this private player id. save this so that if selsaren
					// does not recognize public id, we can match it locally
					CountryDailyTop.ChangePlayerIdentity(scoreInfo.publicPlayerId, scoreInfo.playerId, scoreInfo.GetString("pn"));
					playerPubidToPrividMap[scoreInfo.publicPlayerId] = scoreInfo.playerId;
				}

				CountryDailyTop.Add(scoreInfo.playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				countryDailyTopScores++;

				if (scoreInfo.playerId == PlayerId)
				{
					if (countryDailyTopScoreRemote == 0f)
					{
						countryDailyTopScoreRemote = scoreInfo.score;
					}
					else
					{
						Debug.LogError("GameManager::GetScoresFromServer - received many country top scores for player '" + playerId + "'");
					}
				}
				
				// NOTE local player is always included because player ids are the only things verified on client :|
			}
			else if (scoreInfo.scoreType == FriendAlltimeTop.listName)
			{
				if (String.IsNullOrEmpty(scoreInfo.publicPlayerId) == false)
				{
					// public/facebook player id for this private player id. save this so that if selsaren
					// does not recognize public id, we can match it locally
					playerPubidToPrividMap[scoreInfo.publicPlayerId] = scoreInfo.playerId;
				}

				// This counter counts every friend-alltime entry, including ones from unknown ids
				// that are not added to the list.
				friendAlltimeScores++;
					
				// Only ids present in friends, or the player's own id, reach FriendAlltimeTop; any
				// other id is logged and dropped.
				if (friends.ContainsKey(scoreInfo.playerId) == true)
				{
					FriendAlltimeTop.Add(scoreInfo.playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				}
				else if (scoreInfo.playerId == PlayerId)
				{
					// For the player's own alltime entry the add happens on every occurrence,
					// while only the first occurrence sets the remote best.
					FriendAlltimeTop.Add(playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
					if (friendAlltimeTopScoreRemote == 0f)
					{
						friendAlltimeTopScoreRemote = scoreInfo.score;
					}
					else
					{
						Debug.LogError("GameManager::GetScoresFromServer - received many friend list scores for player '" + playerId + "'");
					}
				}
				else
				{
					// seems like the best way to handle this
					Debug.LogError("GameManager::GetScoresFromServer - received score for unknown friend '" + scoreInfo.playerId + "'");
				}
			}
			else if (scoreInfo.scoreType == FriendDailyTop.listName)
			{
				if (String.IsNullOrEmpty(scoreInfo.publicPlayerId) == false)
				{
					// public/facebook player id for this private player id. save this so that if selsaren
					// does not recognize public id, we can match it locally
					playerPubidToPrividMap[scoreInfo.publicPlayerId] = scoreInfo.playerId;
				}
				
				friendDailyScores++;

				if (friends.ContainsKey(scoreInfo.playerId) == true)
				{
					FriendDailyTop.Add(scoreInfo.playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				}
				else if (scoreInfo.playerId == PlayerId)
				{
					// In the daily branch the player's own entry is added only the first time;
					// later own entries are logged and not added.
					if (friendDailyTopScoreRemote == 0f)
					{
						FriendDailyTop.Add(playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
						friendDailyTopScoreRemote = scoreInfo.score;
					}
					else
					{
						Debug.LogError("GameManager::GetScoresFromServer - received many daily top scores for player '" + playerId + "'");
						Debug.LogError("GameManager::GetScoresFromServer - another score " + scoreInfo.scoreType + "/" + scoreInfo.score + " for " + playerId);
					}
				}
				else
				{
					// seems like the best way to handle this
					Debug.LogError("GameManager::GetScoresFromServer - received score for unknown friend '" + scoreInfo.playerId + "'");
				}
			}
			else if (scoreInfo.scoreType == WorldAlltimeTop.listName)
			{
				if (String.IsNullOrEmpty(scoreInfo.publicPlayerId) == false)
				{
					// public/facebook player id for this private player id. save this so that if selsaren
					// does not recognize public id, we can match it locally
					WorldAlltimeTop.ChangePlayerIdentity(scoreInfo.publicPlayerId, scoreInfo.playerId, scoreInfo.GetString("pn"));
					playerPubidToPrividMap[scoreInfo.publicPlayerId] = scoreInfo.playerId;
				}

				// No counter is kept for world alltime entries.
				WorldAlltimeTop.Add(scoreInfo.playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				
				if (scoreInfo.playerId == PlayerId)
				{
					if (worldAlltimeTopScoreRemote == 0f)
					{
						worldAlltimeTopScoreRemote = scoreInfo.score;
					}
					else
					{
						Debug.LogError("GameManager::GetScoresFromServer - received many world alltime list scores for player '" + playerId + "'");
					}
				}

				// NOTE local player is always included because player ids are the only things verified on client :|
			}
			else if (scoreInfo.scoreType.StartsWith(GetRankingTopNameWithoutLeague(0)))
			{
				// playersranking
				// parse player's league
				string leagueNumberString = scoreInfo.scoreType.Substring((GetRankingTopNameWithoutLeague(0) + "_").Length);
				// The league number is whatever follows the prefix plus an underscore: with prefix
				// P and type "P_3", Substring(2) gives "3" and the parse yields 3; "P_" leaves an
				// empty string that fails to parse and is logged. Substring needs the type to be
				// at least one character longer than the prefix, so a type equal to the bare
				// prefix throws.
				int newRankingLeagueNum = 0;
				bool parseSuccess = Int32.TryParse(leagueNumberString, out newRankingLeagueNum);
				if (parseSuccess == true)
				{
					// A changed league clears both ranking fetched flags; the check after the loop
					// then sees them clear and starts GetRankingsFromServer for the new league.
					if (newRankingLeagueNum != playersRankingLeague)
					{
						// jee um, play league changed - which by itself should be impossible but hey, players can edit their data easily :/
						playersRankingLeague = newRankingLeagueNum;

						// we now need to refetch rankings - but we don't do this straight away, we do it only when we're going to use it
						playersRankingTopFetched = false;
						playersLeagueLiveTopFetched = false;
					}

					// League 0 sends no league achievements; any parsed non-zero league sends
					// them, whether or not it changed.
					if (playersRankingLeague != 0)
					{
						SendSocialLeagueAchievements();
					}
				}
				else
				{
					Debug.LogError("GameManager::GetScoresFromServer - could not parse player's ranking league from " + scoreInfo.scoreType + ", league number string is " + leagueNumberString);
				}
			}
			else
			{
				Debug.LogError("GameManager::GetScoresFromServer - received unknown score type '" + scoreInfo.scoreType + "', ignoring");
			}
		}

		// World lists are marked fetched after any reply that got this far, including the
		// empty-list fallback; SyncHighScoresToServer sends world entries only once this is set.
		worldTopFetched = true;
		
		// country top could be null if user did not have country code
		if (CountryDailyTop != null)
		{
			countryTopFetched = true;
		}

		// realtimeSinceStartup keeps counting while Time.timeScale is zero, so the refresh time is
		// not affected by pausing.
		leaderBoardsRefreshTime = Time.realtimeSinceStartup;

		bool needToSyncScoresToServer = false;

		GA.API.Design.NewEvent("GetScores:Success", Time.realtimeSinceStartup);

		// friendTopFetched is set only when the player is logged in and the friend list has
		// already been fetched; until then friend bests stay out of the comparisons below and out
		// of the sync batch.
		bool isLoggedIn = IsPlayerLoggedIn(false);

		// The menu refresh runs as its own coroutine and starts before the sync decision, so it
		// does not wait for any upload.
		StartCoroutine(RefreshMenuAfterReceivingScores());
		
		if (PlayerId != "Me")
		{
			if (isLoggedIn)
			{
				if (friendListFetched)
				{
					friendTopFetched = true;
				}
			}

			// A cached best requests an upload only if it beats the server value and
			// GetWouldBeIndex finds it a place: local 80 against remote 75 syncs when 80 would
			// rank. Otherwise, a server value above todaysBestResult is adopted locally and
			// recorded under today's date key.
			if (worldDailyTopScoreLocal > worldDailyTopScoreRemote
				&& WorldDailyTop.GetWouldBeIndex(worldDailyTopScoreLocal) != null)
			{
				needToSyncScoresToServer = true;
			}
			else if(worldDailyTopScoreRemote > todaysBestResult)
			{
				// Each dictionary below is keyed by FormatAsDate of the current local time, and
				// PlayerControl.Calc is fed the same time stamp just stored in tbrut.
				todaysBestResult			= worldDailyTopScoreRemote;
				tbrut						= Time.time;
				tbrs						= PlayerControl.Calc(todaysBestResult, tbrut);
				superSkillDistances[FormatAsDate(System.DateTime.Now)] = worldDailyTopScoreRemote;
				ssduts[FormatAsDate(System.DateTime.Now)] = tbrut;
				ssds[FormatAsDate(System.DateTime.Now)]	= PlayerControl.Calc(worldDailyTopScoreRemote, tbrut);
			}

			if (CountryDailyTop != null)
			{
				// Country uses the same rule as world daily and can raise todaysBestResult again:
				// world remote 70 followed by country remote 72 leaves 72.
				if (countryDailyTopScoreLocal > countryDailyTopScoreRemote
				    && CountryDailyTop.GetWouldBeIndex(countryDailyTopScoreLocal) != null)
				{
					needToSyncScoresToServer = true;
				}
				else if(countryDailyTopScoreRemote > todaysBestResult)
				{
					todaysBestResult			= countryDailyTopScoreRemote;
					tbrut						= Time.time;
					tbrs						= PlayerControl.Calc(todaysBestResult, tbrut);
					superSkillDistances[FormatAsDate(System.DateTime.Now)] = countryDailyTopScoreRemote;
					ssduts[FormatAsDate(System.DateTime.Now)] = tbrut;
					ssds[FormatAsDate(System.DateTime.Now)]	= PlayerControl.Calc(countryDailyTopScoreRemote, tbrut);
				}
			}
			
			// World alltime can only request an upload; a higher server alltime value is not
			// adopted locally here.
			if (worldAlltimeTopScoreLocal > worldAlltimeTopScoreRemote
				&& WorldAlltimeTop.GetWouldBeIndex(worldAlltimeTopScoreLocal) != null)
			{
				needToSyncScoresToServer = true;
			}
			
			// Friend comparisons skip the GetWouldBeIndex check, so any cached friend best above
			// the server value requests an upload.
			if(friendTopFetched == true)
			{
				if (friendAlltimeTopScoreLocal > friendAlltimeTopScoreRemote)
				{
					needToSyncScoresToServer = true;
				}
				else if (friendAlltimeTopScoreRemote > AlltimeBestResult)
				{
					// A server friend-alltime best above AlltimeBestResult replaces it and gets a
					// fresh time stamp; the friend daily value is compared but never adopted.
					AlltimeBestResult = friendAlltimeTopScoreRemote;
					abrut				= Time.time;
					abrs 				= PlayerControl.Calc(AlltimeBestResult, abrut);
				}
					
					
				if (friendDailyTopScoreLocal > friendDailyTopScoreRemote)
				{
					needToSyncScoresToServer = true;
				}
	
			}
		
			// we always want to get the latest rankings if we have them enabled
			if (PlayersRankingTop != null)
			{
				// Rankings are fetched only when a ranking list exists and one of its flags is
				// clear, which is the case before the first ranking fetch or after the league
				// change handled above.
				if (playersRankingTopFetched == false
				    || playersLeagueLiveTopFetched == false)
				{
					// let's not wait for this call to return...
				    StartCoroutine(GetRankingsFromServer());
				}
			}
			
			GA.API.Design.NewEvent("GetScores:FriendScores", friendAlltimeScores);
			
			// Achievements are skipped when xiitor is true, and distance achievements also need a
			// positive todaysBestResult.
			if (xiitor == false)
			{
				SendSocialSuperSkillAchievements();
				if (todaysBestResult > 0)
				{
					// just send all... we will ignore some based on level later
					SendSocialDistanceAchievements(todaysBestResult);
				}
			}
		}

		// after we are done syncing, publish new scores if local scores are higher
		if (needToSyncScoresToServer == true && xiitor == false)
		{
			// should this be any different? is it needed? is this used already for verifying http response? HMM
			if(currentSOMEStatus == SOMEStatus.fetchingUpdatedInfo)
			{
				// The sending state mirrors the current one: a fetch of updated info moves to
				// sending updated info, anything else to sending info.
				UpdateSOMEStatus(SOMEStatus.sendingUpdatedInfo);
			}
			else
			{
				UpdateSOMEStatus(SOMEStatus.sendingInfo);
			}
			
			// 0f - current throw result (will be added to world daily list without checks, this way there is always latest scores once updated)
			StartCoroutine(SyncHighScoresToServer(0f));
		}
		else if (needToSyncScoresToServer == true && xiitor == true)
		{
			// When no upload starts, including whenever xiitor is true, a player with a real id is
			// set to connected and state is saved right away.
			if (PlayerId != "Me")
			{
				UpdateSOMEStatus(SOMEStatus.connected);
				SaveLoad.Save();
			}
		}
		else
		{
			if (PlayerId != "Me")
			{
				UpdateSOMEStatus(SOMEStatus.connected);
				SaveLoad.Save();
			}
		}
	}
	

	/// <summary>
	/// Fills the league lists from one request; it uses playerPubidToPrividMap from an earlier
	/// GetScoresFromServer and sets both ranking fetched flags only after a usable reply.
	/// </summary>
	private IEnumerator GetRankingsFromServer()
	{
		List<SelsarenScoresRequestFilter> requestFilters = new List<SelsarenScoresRequestFilter>();

		// Current and previous-day ranking lists are requested only while playersRankingTopFetched
		// is false, but the live league list is requested on every call.
		if (playersRankingTopFetched == false)
		{
			SelsarenScoresRequestFilter playersRankingTopFilter = new SelsarenScoresRequestFilter();
			playersRankingTopFilter.searchGlobalTopScoresOnly = false;
			playersRankingTopFilter.AddScoreTypeConstraint(PlayersRankingTop.listName);
			requestFilters.Add(playersRankingTopFilter);

			SelsarenScoresRequestFilter playersPrevDayRankingTopFilter = new SelsarenScoresRequestFilter();
			playersPrevDayRankingTopFilter.searchGlobalTopScoresOnly = false;
			playersPrevDayRankingTopFilter.AddScoreTypeConstraint(PrevDayPlayersRankingTop.listName);
			requestFilters.Add(playersPrevDayRankingTopFilter);
		}

		SelsarenScoresRequestFilter playersLeagueLiveTopFilter = new SelsarenScoresRequestFilter();
		playersLeagueLiveTopFilter.searchGlobalTopScoresOnly = false;
		playersLeagueLiveTopFilter.AddScoreTypeConstraint(PlayersLeagueLiveTop.listName);
		requestFilters.Add(playersLeagueLiveTopFilter);

		// fetch scores!
		SelsarenScoresFetchRequest request = SelsarenScoresApi.Instance.GetScores(requestFilters);
		yield return request.GetWWWRequest();

		List<SelsarenScoreInfo> scoreInfos = request.GetScores();
		if (scoreInfos == null)
		{
			if (request.IsRequestIgnored() == true)
			{
				Debug.LogWarning("GameManager::GetRankingsFromServer - server ignored our fetch request");
				GA.API.Design.NewEvent("GetRankings:Failure:RequestIgnored", Time.realtimeSinceStartup);
			}
			else if (!String.IsNullOrEmpty(request.GetWWWRequest().error))
			{
				Debug.LogWarning("GameManager::GetRankingsFromServer - web request error: " + request.GetWWWRequest().error);
				GA.API.Design.NewEvent("GetRankings:Failure:" + request.GetWWWRequest().error, Time.realtimeSinceStartup);
			}
			else
			{
				Debug.LogError("GameManager::GetRankingsFromServer - got null from request.GetScores");
				GA.API.Design.NewEvent("GetRankings:Failure:NullFromServer", Time.realtimeSinceStartup);
			}
			// Every null outcome ends the coroutine here with both flags still clear, so the next
			// score fetch starts another rankings fetch.
			yield break;
		}
	
		int rankingScores = 0;
		int liveScores = 0;
		int prevDayRankingScores = 0;
	
		// update cache
		foreach (SelsarenScoreInfo scoreInfo in scoreInfos)
		{
			// check if we need to use public player id to private id mapping
			string playerId = scoreInfo.playerId;
			// Ranking replies may carry a public id; mapping it to the private id keeps each
			// player under one id across lists, and ids missing from the map pass through
			// unchanged.
			if (playerPubidToPrividMap.ContainsKey(playerId) == true)
			{
				playerId = playerPubidToPrividMap[playerId];
			}

			if (scoreInfo.scoreType == PlayersRankingTop.listName)
			{
				// playersranking
				PlayersRankingTop.Add(playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				rankingScores++;
			}
			else if (scoreInfo.scoreType == PrevDayPlayersRankingTop.listName)
			{
				PrevDayPlayersRankingTop.Add(playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				prevDayRankingScores++;
			}
			else if (scoreInfo.scoreType == PlayersLeagueLiveTop.listName)
			{
				// live rankings
				PlayersLeagueLiveTop.Add(playerId, scoreInfo.GetString("pn"), scoreInfo.score, scoreInfo.appData);
				liveScores++;
			}
			else
			{
				Debug.LogError("GameManager::GetScoresFromServer - received unknown score type '" + scoreInfo.scoreType + "', ignoring");
			}
		}
		
		// Both flags are set even when only the live list was requested, that is when
		// playersRankingTopFetched was already true on entry.
		playersRankingTopFetched = true;
		playersLeagueLiveTopFetched = true;
		
		GA.API.Design.NewEvent("GetRankings:Success", Time.realtimeSinceStartup);
	}
	
	
	///////////////////////////////////////////////////////////////////////
	//
	// Score sync to the server
	//
	///////////////////////////////////////////////////////////////////////

	// call this when user has just scored so new score gets published. setting score to 0 updates all scores
	private IEnumerator SendHighScoreEntryToServer(string scoreType, HighScoreListEntry entry, bool overWrite)
	{
		// overWrite picks UpdateScore, otherwise InsertScore; either may return null, which is
		// logged and ends the coroutine before any request is awaited.
		SelsarenScoresWriteRequest request = null;

		if (overWrite == true)
		{
			request = SelsarenScoresApi.Instance.UpdateScore(scoreType, entry.playerId, entry.score, entry.appData);
		}
		else
		{
			request = SelsarenScoresApi.Instance.InsertScore(scoreType, entry.playerId, entry.score, entry.appData);
		}

		if (request == null)
		{
			Debug.LogError("GameManager::SendHighScoreEntryToServer - insert request was null");
			GA.API.Design.NewEvent("SendScore:Failure:UpdateRequestNull", Time.realtimeSinceStartup);
			yield break;
		}

		yield return request.GetWWWRequest();
		
		// Success is judged only by an empty web error string; the response body is not read, and
		// no status change or save follows either way.
		if (String.IsNullOrEmpty(request.GetWWWRequest().error))
		{
			GA.API.Design.NewEvent("SendScore:Success", Time.realtimeSinceStartup);
		}
		else
		{
			Debug.LogError("GameManager::SendHighScoreEntryToServer - update request failed: " + request.GetWWWRequest().error);
			GA.API.Design.NewEvent("SendScore:Failure:" + request.GetWWWRequest().error, Time.realtimeSinceStartup);
		}
	}


	// call this to sync entire leaderboard, does overwrite if new scores are higher
	private IEnumerator SyncHighScoresToServer(float currentThrowResult = 0f)
	{
		// One outgoing entry is built per list from the player's cached best, and maxScore tracks
		// the highest value across them for the verify check below.
		List<SelsarenScoreInfo> scoresToSend = new List<SelsarenScoreInfo>();

		HighScoreListEntry friendAlltimeTopEntry = FriendAlltimeTop.GetBestEntry(PlayerId);
		HighScoreListEntry friendDailyTopEntry = FriendDailyTop.GetBestEntry(PlayerId);
		HighScoreListEntry worldDailyTopEntry = WorldDailyTop.GetBestEntry(PlayerId);
		HighScoreListEntry worldAlltimeTopEntry = WorldAlltimeTop.GetBestEntry(PlayerId);
		HighScoreListEntry countryDailyTopEntry = null;
		HighScoreListEntry playersLeagueLiveTopEntry = null;

		if (CountryDailyTop != null)
		{
			countryDailyTopEntry = CountryDailyTop.GetBestEntry(PlayerId);
		}
		
		if (PlayersLeagueLiveTop != null)
		{
			playersLeagueLiveTopEntry = PlayersLeagueLiveTop.GetBestEntry(PlayerId);
		}
		
		// check if we need to send stuff
		float maxScore = 0f;
		
		// A list is included only if the player has a cached best there and that list's fetched
		// flag is set, so lists not yet downloaded in this session are not written.
		if (friendAlltimeTopEntry != null && friendTopFetched == true)
		{
			SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
			scoreInfo.playerId = PlayerId;
			scoreInfo.score = friendAlltimeTopEntry.score;
			scoreInfo.scoreType = FriendAlltimeTop.listName;
			scoreInfo.performedAt = friendAlltimeTopEntry.performedAt;
			scoreInfo.appData = friendAlltimeTopEntry.appData;
			scoresToSend.Add(scoreInfo);
			if (scoreInfo.score > maxScore)
			{
				maxScore = scoreInfo.score;
			}
		}

		if (friendDailyTopEntry != null && friendTopFetched == true)
		{
			SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
			scoreInfo.playerId = PlayerId;
			scoreInfo.score = friendDailyTopEntry.score;
			scoreInfo.scoreType = FriendDailyTop.listName;
			scoreInfo.performedAt = friendDailyTopEntry.performedAt;
			scoreInfo.appData = friendDailyTopEntry.appData;
			scoresToSend.Add(scoreInfo);
			if (scoreInfo.score > maxScore)
			{
				maxScore = scoreInfo.score;
			}
		}

		if (worldDailyTopEntry != null && worldTopFetched == true)
		{
			SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
			scoreInfo.playerId = PlayerId;
			// World and country entries carry their value in topScore while friend and league
			// entries use score; maxScore reads whichever field was filled.
			scoreInfo.topScore = worldDailyTopEntry.score;
			scoreInfo.scoreType = WorldDailyTop.listName;
			scoreInfo.performedAt = worldDailyTopEntry.performedAt;
			scoreInfo.appData = worldDailyTopEntry.appData;
			scoresToSend.Add(scoreInfo);
			if (scoreInfo.topScore > maxScore)
			{
				maxScore = scoreInfo.topScore;
			}
		}

		if (worldAlltimeTopEntry != null && worldTopFetched == true)
		{
			SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
			scoreInfo.playerId = PlayerId;
			scoreInfo.topScore = worldAlltimeTopEntry.score;
			scoreInfo.scoreType = WorldAlltimeTop.listName;
			scoreInfo.performedAt = worldAlltimeTopEntry.performedAt;
			scoreInfo.appData = worldAlltimeTopEntry.appData;
			scoresToSend.Add(scoreInfo);
			if (scoreInfo.topScore > maxScore)
			{
				maxScore = scoreInfo.topScore;
			}
		}

		if (countryDailyTopEntry != null && countryTopFetched == true)
		{
			SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
			scoreInfo.playerId = PlayerId;
			scoreInfo.topScore = countryDailyTopEntry.score;
			scoreInfo.scoreType = CountryDailyTop.listName;
			scoreInfo.appData = countryDailyTopEntry.appData;
			scoreInfo.performedAt = countryDailyTopEntry.performedAt;
			scoresToSend.Add(scoreInfo);
			if (scoreInfo.topScore > maxScore)
			{
				maxScore = scoreInfo.topScore;
			}
		}
		
		if (playersLeagueLiveTopEntry != null && playersLeagueLiveTopFetched == true)
		{
			SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
			scoreInfo.playerId = PlayerId;
			scoreInfo.score = playersLeagueLiveTopEntry.score;
			scoreInfo.scoreType = PlayersLeagueLiveTop.listName;
			scoreInfo.appData = playersLeagueLiveTopEntry.appData;
			scoreInfo.performedAt = playersLeagueLiveTopEntry.performedAt;
			scoresToSend.Add(scoreInfo);
			if (scoreInfo.score > maxScore)
			{
				maxScore = scoreInfo.score;
			}
		}

		// social sdk - update leaderboard on every attempt
		SendSocialLeaderboardScore();

		// SendSocialLeaderboardScore above runs even when nothing is sent, because this empty
		// check comes after it.
		if (scoresToSend.Count == 0)
		{
			// don't sync, because user has logged out
			yield break;
		}
		
		Dictionary<string, object> scoresVerifyData = null;
		// Verify data is attached only when the highest outgoing value exceeds 125: bests of 90
		// and 130 attach it, bests of 90 and 120 send null. It reads the current throw record and
		// game state at the moment this coroutine runs.
		if (maxScore > 125f)
		{
			scoresVerifyData = new Dictionary<string, object>();
			scoresVerifyData["rrbp"] = rightStepButtonPos;
			scoresVerifyData["lrbp"] = leftStepButtonPos;
			scoresVerifyData["tp"] = currentThrowRecord.throwPosition;
			scoresVerifyData["tjp"] = currentThrowRecord.throwJavelinPosition;
			scoresVerifyData["tjv"] = currentThrowRecord.throwJavelinVelocity;
			scoresVerifyData["trd"] = currentThrowRecord.throwResultDistance;
			scoresVerifyData["rsts"] = currentThrowRecord.runSuccessTaps;
			scoresVerifyData["ss"] = player.superSkill;
			// Concatenating with string.Empty turns the thrower and shoe type values into their
			// string form.
			scoresVerifyData["ttype"] = string.Empty + currentThrowerType;
			scoresVerifyData["stype"] = string.Empty + currentShoeType;
			scoresVerifyData["rage"] = wasRageOn;
			scoresVerifyData["zen"] = wasZenOn;
		}

		// All entries go out in one UpdateScores call, so the whole batch shares a single success
		// or failure.
		SelsarenScoresWriteRequest request = SelsarenScoresApi.Instance.UpdateScores(scoresToSend, scoresVerifyData);

		if (request == null)
		{
			Debug.LogError("GameManager::SyncHighScoresToServer - update request was null");
			GA.API.Design.NewEvent("SyncScores:Failure:UpdateRequestNull", Time.realtimeSinceStartup);
			yield break;
		}

		yield return request.GetWWWRequest();
		
		// On success the status becomes connected and state is saved; on failure only logging
		// happens, so the sending status set before the sync stays in place.
		if (String.IsNullOrEmpty(request.GetWWWRequest().error))
		{
			UpdateSOMEStatus(SOMEStatus.connected);
			GA.API.Design.NewEvent("SyncScores:Success", Time.realtimeSinceStartup);

			SaveLoad.Save();
		}
		else
		{
			Debug.LogError("GameManager::SyncHighScoresToServer - update request failed: " + request.GetWWWRequest().error);
			GA.API.Design.NewEvent("SyncScores:Failure:" + request.GetWWWRequest().error, Time.realtimeSinceStartup);
		}

		yield break;
	}
}
