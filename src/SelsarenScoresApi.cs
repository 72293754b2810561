using MiniJSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;


/// <summary>
/// Selsaren Scores API. Connects player and app to Selsaren Scores infrastructure. Scores Manager provides the same functionality as Scores API, with additional support for
/// scores manager callbacks, handling ignored messages by server and tracking last performed scores for current session.
/// </summary>
public class SelsarenScoresApi : Singleton<SelsarenScoresApi>
{
    /// <summary>
    /// Serializers that can be used to serialize/deserialize app data that are transmitted between app client and server.
    /// </summary>
	public enum Serializer
	{
        /// <summary>
        /// MiniJSON to serialize app data. Serializes into JSON format. Supports Dictionaries and Lists of basic values. MiniJSON equals format used by Scores API 2.
        /// </summary>
		MiniJSON,

	}

	#region Parameters
	
	public string appVersion;
	public string osInfo;
    public Serializer dataSerializer;

    public string serverEndPoint = "http://scores.example/scores.php";

    public string appKey = string.Empty;

    public string appId = string.Empty;

    public bool fetchPerformTimes = true;

	#endregion Parameters

    void Start()
    {
        if (string.IsNullOrEmpty(appKey))
            Debug.LogError("SelsarenScoresApi::Start - App Key not set! It is required for SHA checksum calculations. Scores API won't work.");

        if (string.IsNullOrEmpty(appId))
            Debug.LogError("SelsarenScoresApi::Start - App Id not set! Scores API won't work.");
    }

	#region "Request Methods"
	
	/// <summary>
	/// Post a score by POST. If game is registered scores manager the callbacks are triggered if corresponding events take place (score is inserted or already existing score is updated).
	/// For the server to process score post successfully, 'SelsarenScoreInfo.played_at' must be set and equal to date & time of scoring and 'SelsarenScoreInfo.player_id' must be set.
	/// Depending on 'scoreType' parameter, the post can be either "global" score, or otherwise.
	/// </summary>
	/// <param name="scoreType">Score type. (Example: 'highscore' )</param>
	/// <param name="playerId">Player id.</param>
    /// <param name="score">Score.</param>
	/// <param name="appData">Data to be sent alongside score. Data will be passed to scores manager callbacks successfully performed score post.</param>
	/// <returns>ScoresWriteRequest object.</returns>
	public SelsarenScoresWriteRequest InsertScore (string scoreType, string playerId, float score, Dictionary<string, object> appData)
	{
		if (string.IsNullOrEmpty(appId))
		{
			Debug.LogError("SelsarenScoresApi::InsertScore - App Id not set! Scores won't work.");
			return null;
		}
		if (string.IsNullOrEmpty(appVersion))
		{
			Debug.LogError("SelsarenScoresApi::InsertScore - App Version not set! Scores won't work.");
			return null;
		}
		if (string.IsNullOrEmpty(playerId))
		{
			Debug.LogError("SelsarenScoresApi::InsertScore - Empty player id was supplied.");
			return null;
		}
		// Returns null when appId, appVersion or playerId is empty. Callers must check for null
		// before using the request.
		return new SelsarenScoresWriteRequest(scoreType, playerId, score, appData, SelsarenScoresWriteRequest.WriteMode.Insert);
	}
	
	/// <summary>
	/// Overwrites a score by POST. If game is registered scores manager the callbacks are triggered if corresponding events take place (score is inserted or already existing score is updated).
    /// For the server to process score post successfully, 'SelsarenScoreInfo.played_at' must be set and equal to date & time of scoring and 'SelsarenScoreInfo.player_id' must be set.
	/// </summary>
	/// <param name="scoreType">Score type. (Example: 'highscore' )</param>
	/// <param name="playerId">Player id.</param>
	/// <param name="score">Score.</param>
	/// <param name="appData">Data to be sent alongside score. Data will be passed to scores manager callbacks successfully performed score post.</param>
	/// <returns>ScoresWriteRequest object.</returns>
	public SelsarenScoresWriteRequest UpdateScore (string scoreType, string playerId, float score, Dictionary<string, object> appData)
	{
		if (string.IsNullOrEmpty(appId))
		{
			Debug.LogError("SelsarenScoresApi::UpdateScore - App Id not set! Scores won't work.");
			return null;
		}
		if (string.IsNullOrEmpty(appVersion))
		{
			Debug.LogError("SelsarenScoresApi::UpdateScore - App Version not set! Scores won't work.");
			return null;
		}
		if (string.IsNullOrEmpty(playerId))
		{
			Debug.LogError("SelsarenScoresApi::UpdateScore - Empty player id was supplied.");
			return null;
		}
		// Overwrite mode is sent to the server as action=update.
		return new SelsarenScoresWriteRequest(scoreType, playerId, score, appData, SelsarenScoresWriteRequest.WriteMode.Overwrite);
	}
	
	/// <summary>
	/// Update more than one score in one request by POST.
	/// </summary>
	/// <param name="scores">List of scores.</param>
	/// <param name="scoresVerifyData">This data is passed to all callbacks 'checksComputationCallback'.</param>
	/// <returns>ScoresWriteRequest object.</returns>
	public SelsarenScoresWriteRequest UpdateScores(List<SelsarenScoreInfo> scores, Dictionary<string, object> scoresVerifyData = null)
	{
		if (string.IsNullOrEmpty(appId))
		{
			Debug.LogError("SelsarenScoresApi::UpdateScores - App Id not set! Scores won't work.");
			return null;
		}
		if (string.IsNullOrEmpty(appVersion))
		{
			Debug.LogError("SelsarenScoresApi::UpdateScores - App Version not set! Scores won't work.");
			return null;
		}
		if (scores == null || scores.Count == 0)
		{
			Debug.LogError("SelsarenScoresApi::UpdateScores - Parameter scores was null or empty.");
			return null;
		}
		return new SelsarenScoresWriteRequest(scores, scoresVerifyData, SelsarenScoresWriteRequest.WriteMode.Overwrite);
	}

	/// <summary>
	/// Fetch scores by GET. Only scores matching search filters will be fetched.
	/// </summary>
	/// <param name="filters">List scores search filters.</param>
	/// <returns>ScoresFetchRequest object.</returns>
	public SelsarenScoresFetchRequest GetScores(List<SelsarenScoresRequestFilter> filters)
	{
		if (string.IsNullOrEmpty(appId))
		{
			Debug.LogError("SelsarenScoresApi::GetScores - App Id not set! Scores won't work.");
			return null;
		}
		if (string.IsNullOrEmpty(appVersion))
		{
			Debug.LogError("SelsarenScoresApi::GetScores - App Version not set! Scores won't work.");
			return null;
		}

		return new SelsarenScoresFetchRequest(filters);
	}

	#endregion "Request Methods"

    /// <summary>
    /// This produces one byte per UTF-16 char, so the result length equals s.Length. Anything above
    /// 0x7F, including each half of a surrogate pair, becomes '?'. A null s throws.
    /// </summary>
    public static byte[] StringToAscii(string s)
    {
        byte[] retval = new byte[s.Length];
        for (int ix = 0; ix < s.Length; ++ix)
        {
            char ch = s[ix];
            if (ch <= 0x7f) retval[ix] = (byte)ch;
            else retval[ix] = (byte)'?';
        }
        return retval;
    }
}


/// <summary>
/// Scores request class for abstracting details of constructing scores requests.
/// </summary>
public class SelsarenScoresRequest
{
	#region protected

	protected WWW request;

	#endregion protected

	#region "Properties"

	public WWW GetWWWRequest ()
	{
		return request;
	}

	#endregion "Properties"
}


public class SelsarenScoresWriteRequest : SelsarenScoresRequest
{
    public enum WriteMode
    {
        Insert,
        Overwrite
    }

	public SelsarenScoresWriteRequest(string scoreType, string playerId, float score, Dictionary<string, object> appData, WriteMode writeMode)
	{
        List<SelsarenScoreInfo> scores = new List<SelsarenScoreInfo>();
        SelsarenScoreInfo singleScore = new SelsarenScoreInfo();
        singleScore.scoreType = scoreType;
        singleScore.playerId = playerId;
        singleScore.score = score;
        singleScore.appData = appData;
        scores.Add(singleScore);
        SetRequest(scores, null, writeMode);
	}

    public SelsarenScoresWriteRequest(List<SelsarenScoreInfo> scores, Dictionary<string, object> scoresVerifyData, WriteMode writeMode)
    {
        SetRequest(scores, scoresVerifyData, writeMode);
    }
	
    void SetRequest(List<SelsarenScoreInfo> scores, Dictionary<string, object> scoresVerifyData, WriteMode writeMode)
    {
        SelsarenScoresApi api = Singleton<SelsarenScoresApi>.Instance;
        // appId and appVersion are concatenated without URL escaping. Insert maps to action=insert
        // and Overwrite maps to action=update.
        string url = api.serverEndPoint + "?gid=" + api.appId + "&ver=" + api.appVersion + "&action=" + (writeMode == WriteMode.Insert ? "insert" : "update") + "&ifv=3";

        List<object> scoresList = new List<object>();
        foreach (SelsarenScoreInfo scoreInfo in scores)
        {
            Dictionary<string, string> scoreDict = new Dictionary<string, string>();
            scoreDict["sct"] = scoreInfo.scoreType;
            scoreDict["pid"] = scoreInfo.playerId;
            // A score whose score and topScore are both zero is dropped from the batch, so a real
            // zero score cannot be sent this way. If every entry is dropped, "[]" is still posted.
            if (scoreInfo.score == 0 && scoreInfo.topScore == 0)
                Debug.LogError("SelsarenScoresApi::SetRequest - score and topScore were both zero for SelsarenScoreInfo identified by score type: "
                               + scoreInfo.scoreType + " and player id " + scoreInfo.playerId + ". Skipping sending this score.");
            else
            {
                // Zero values are left out of the entry rather than sent as "0". The server tells
                // which fields are present by which keys exist.
                if (scoreInfo.score != 0)
                    scoreDict["s"] = scoreInfo.score.ToString(CultureInfo.InvariantCulture);
                if (scoreInfo.topScore != 0)
                    scoreDict["ts"] = scoreInfo.topScore.ToString(CultureInfo.InvariantCulture);
                // App data is sent only when it is non-empty and the serializer is MiniJSON.
                // Otherwise "d" is omitted.
                if (scoreInfo.appData != null && scoreInfo.appData.Count > 0 && api.dataSerializer == SelsarenScoresApi.Serializer.MiniJSON)
                    scoreDict["d"] = Json.Serialize(scoreInfo.appData);
                // "{0:s}" is the sortable pattern yyyy-MM-ddTHH:mm:ss, with a 'T' between date and
                // time. Fetched "pt" values are parsed with a space there instead.
                scoreDict["pt"] = string.Format("{0:s}", scoreInfo.performedAt);
                scoresList.Add(scoreDict);
            }
        }
        string scoresJson = Json.Serialize(scoresList); 

        string scoresVerifyDataJson = null;
        if (scoresVerifyData != null)
            scoresVerifyDataJson = Json.Serialize(scoresVerifyData); 

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("scores", scoresJson);
        if (scoresVerifyData != null)
            wwwForm.AddField("svd", scoresVerifyDataJson);
        if (!string.IsNullOrEmpty(api.osInfo))
            wwwForm.AddField("os", api.osInfo);
        // The checksum is SHA-1 of appKey + ":" + the exact scoresJson string posted in "scores".
        // Any change to that string after this line breaks the check. "svd" and "os" are not
        // covered by it.
        string scoresChecksum = STools.sha1(api.appKey + ":" + scoresJson);
        wwwForm.AddField("scs", scoresChecksum);

		// Passing a form makes WWW send a POST, and the request starts as soon as it is
		// constructed.
		request = new WWW(url, wwwForm);
    }
}


public class SelsarenScoresFetchRequest : SelsarenScoresRequest
{
    private Dictionary<string, object> responseObject;

    /// <summary>
    /// Fetch scores filtered by following constraints. By giving filters you can specify which scores are received in response.
    /// </summary>
    /// <param name="fetchFilters">List of filters</param>
    public SelsarenScoresFetchRequest(List<SelsarenScoresRequestFilter> fetchFilters)
	{
        SelsarenScoresApi api = Singleton<SelsarenScoresApi>.Instance;
        string url = api.serverEndPoint + "?gid=" + api.appId + "&ver=" + api.appVersion + "&action=fetch&fetchptimes=" + (api.fetchPerformTimes ? 1 : 0) + "&ifv=3";

        List<object> filters = new List<object>();
        // fetchFilters must not be null. Each filter becomes one JSON object, and a filter with
        // nothing set is sent as an empty object.
        foreach (SelsarenScoresRequestFilter singleFilter in fetchFilters)
        {
            Dictionary<string, string> filterDict = new Dictionary<string, string>();

            // Values are joined with commas and no escaping, so a value containing a comma cannot
            // be told apart from two values.
            if (singleFilter.scoreTypes != null && singleFilter.scoreTypes.Count > 0)
                filterDict["scts"] = string.Join(",", singleFilter.scoreTypes.ToArray());
            if (singleFilter.playerIds != null && singleFilter.playerIds.Count > 0)
                filterDict["pids"] = string.Join(",", singleFilter.playerIds.ToArray());
            if (singleFilter.excludedPlayerIds != null && singleFilter.excludedPlayerIds.Count > 0)
                filterDict["epids"] = string.Join(",", singleFilter.excludedPlayerIds.ToArray());
            if (singleFilter.searchGlobalTopScoresOnly == true)
                filterDict["top"] = "true";
            if (singleFilter.scoreTypesLike != null && singleFilter.scoreTypesLike.Count > 0)
                filterDict["sct_likes"] = string.Join(",", singleFilter.scoreTypesLike.ToArray());
            if (singleFilter.orderby != SelsarenScoresRequestFilter.OrderbyField.None)
            {
                // Enums are sent as their integer values: Score=1, ServerSaveTime=2, Ascending=1,
                // Descending=2. ordering is sent only together with order_by.
                filterDict["order_by"] = (int)singleFilter.orderby + "";
                filterDict["ordering"] = (int)singleFilter.ordering + "";
            }
            // A limit of 0 is omitted, which means no limit. Any other value, including a negative
            // one, is sent as is.
            if (singleFilter.limit != 0)
                filterDict["limit"] = singleFilter.limit + "" ; 
            if (singleFilter.maxScore != null)
                filterDict["maxs"] = singleFilter.maxScore.Value.ToString(CultureInfo.InvariantCulture);
            if (singleFilter.minScore != null)
                filterDict["mins"] = singleFilter.minScore.Value.ToString(CultureInfo.InvariantCulture);

            filters.Add(filterDict);
        }
        string filtersJson = Json.Serialize(filters); 

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("filters", filtersJson);
        // The checksum covers the exact filtersJson string posted in "filters", in the same form
        // as the write checksum.
        string filtersChecksum = STools.sha1(api.appKey + ":" + filtersJson);
        wwwForm.AddField("fcs", filtersChecksum);
        
        request = new WWW(url, wwwForm);
    }
    
    private bool ParseResponse()
    {
        if (request == null)
        {
            Debug.LogError("SelsarenScoresFetchRequest::ParseResponse - www request is null.");
            return false;
        }
        if (string.IsNullOrEmpty(request.error) == false)
        {
            Debug.LogWarning("SelsarenScoresFetchRequest::ParseResponse - www request reports error '" + request.error +"'.");
            return false;
        }
        string raw = request.text; // bytes to string ascii
        
        // parse the response if any
        if (string.IsNullOrEmpty(raw))
            return false;
        
        // This check runs before deserializing because an ignored response has a different shape.
        // Cached responseObject stays null, so each later call parses again.
        if (IsRequestIgnored())
            return false;
        
        responseObject = Json.Deserialize(raw) as Dictionary<string, object>;
        if (responseObject == null)
        {
            // Failure leaves responseObject null, so each getter retries the parse on its next
            // call.
            Debug.LogError("SelsarenScoresFetchRequest::ParseResponse - MiniJSON could not parse dictionary from response " + raw);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns integer containing the amount of top scores integer is null if called before www request is done.
    /// </summary>
    public int? GetTopScoresCount()
    {
        if (responseObject == null)
        {
            // first time accessing the response
            if (!ParseResponse())
            {
                return null;
            }
        }

        // all nums come as longs
        return (int)(long)responseObject["tsc"];
    }

    /// <summary>
    /// Key-value pairs containing information about score neighbourhood in topscores. 
    /// </summary>
    /// <returns>Returns top scores top details or null if called before www request is done.</returns>
    public Dictionary<string, object> GetTopDetails(string scoreType)
    {
        if (responseObject == null)
        {
            // first time accessing the response
            if (!ParseResponse())
            {
                return null;
            }
        }

        // inner objects are parsed as Dictionaries
        if (responseObject.ContainsKey("td"))
        {
            // A "td" value that is not a JSON object throws InvalidCastException here, and so does
            // a per-type value that is not an object.
            Dictionary<string, object> topDetails = (Dictionary<string, object>)responseObject["td"];
            if (topDetails != null && topDetails.ContainsKey(scoreType))
            {
                return (Dictionary<string, object>)topDetails[scoreType];
            }
        }
        return null;
    }

    /// <summary>
    /// List of scores that came as a response. Returns null if called before www request is done.
    /// </summary>
    /// <returns>List of scores.</returns>
    public List<SelsarenScoreInfo> GetScores()
	{
        if (responseObject == null)
        {
            // first time accessing the response
            if (!ParseResponse())
            {
                return null;
            }
        }

        string raw = request.text; // bytes to string ascii

     // inner objects are parsed as Dictionaries, Lists, ints, strings and booleans
     Dictionary<string, object> scoresObject = responseObject.ContainsKey("scores") ? responseObject["scores"] as Dictionary<string, object> : null;
     if (scoresObject == null)
     {
         if (responseObject.ContainsKey("scores")) // from json with no results
             return null;

         Debug.LogError("SelsarenScoresFetchRequest::GetScores - scores missing, MiniJSON could not correctly parse response: " + raw);
         return null;
     }

     List<SelsarenScoreInfo> scores = new List<SelsarenScoreInfo>();
     // An empty scores object gives an empty list, unlike the null returned when parsing fails.
     if (scoresObject.Count == 0)
     {
         return scores;
     }
     foreach (string scoreType in scoresObject.Keys)
     {
         // Each score type must map to a JSON array, or the cast throws.
         List<object> curScores = (List<object>)scoresObject[scoreType];
         
         // The index is counted per score type and restarts at 0 for each type, so log messages
         // identify entries within a type only.
         int si = -1;
         foreach (object o in curScores)
         {
             si++;
             Dictionary<string, object> s = (Dictionary<string, object>)o;

             // required keys
             object playerId = null, publicPlayerId = null, scoreStr = null, performTimeStr = null, appData = null;

             bool ok = s.TryGetValue("pid", out playerId);
             if (!ok)
             {
                 Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + si + " misses element pid (player id). JSON Response: " + raw);
                 continue;
             }
             // public player id is optional
             if (s.ContainsKey("ppid"))
             {
                 ok = s.TryGetValue("ppid", out publicPlayerId);
                 if (!ok)
                 {
                     Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + si + " has invalid ppid (public player id). JSON Response: " + raw);
                     continue;
                 }
             }

             ok = s.TryGetValue("s", out scoreStr);
             if (!ok)
             {
                 Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + si + " misses element s (score). JSON Response: " + raw);
                 continue;
             }

             // perform time is optional
             if (s.ContainsKey("pt"))
             {
                 ok = s.TryGetValue("pt", out performTimeStr);
                 if (!ok)
                 {
                     Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + si + " misses element pt (perform time). JSON Response: " + raw);
                     continue;
                 }
             }

             // parse float score
             float score;
             // "s" must arrive as a JSON string: a numeric value throws InvalidCastException on
             // the cast, not a parse failure. It is parsed with invariant culture, so "." is the
             // decimal separator.
             ok = float.TryParse((string)scoreStr, NumberStyles.Float, CultureInfo.InvariantCulture, out score);
             if (!ok)
             {
                 Debug.LogError("SelsarenScoresFetchRequest::GetScores - could not parse float score from s '" + (string)scoreStr + "' in JSON object at index " + si + ". JSON Response: " + raw);
                 continue;
             }

             // parse perform time
             DateTime performTime;
             // When "pt" is absent, the entry gets the local time of parsing, not the time the
             // score was performed.
             if (string.IsNullOrEmpty((string)performTimeStr))
                 performTime = DateTime.Now;
             else
             {
                 // Only the exact pattern with a space separator is accepted, and no time zone is
                 // applied. An entry with any other form is skipped.
                 ok = DateTime.TryParseExact((string)performTimeStr, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out performTime);
                 if (!ok)
                 {
                     Debug.LogError("SelsarenScoresFetchRequest::GetScores - could not parse perform time from pt '" + (string)performTimeStr + "' in JSON object at index " + si + ". JSON Response: " + raw);
                     continue;
                 }
             }

             // app data
             if (s.ContainsKey("d"))
                s.TryGetValue("d", out appData);

             SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
             scoreInfo.scoreType = scoreType;
             scoreInfo.playerId = (string)playerId;
             scoreInfo.publicPlayerId = (string)publicPlayerId;
             scoreInfo.score = score;
             scoreInfo.performedAt = performTime;

             // appData must be a string if present, or the cast throws. When deserialization
             // fails, appData is left null and the score is still added.
             if (string.IsNullOrEmpty((string)appData) == false)
             {
                 SelsarenScoresApi api = Singleton<SelsarenScoresApi>.Instance;
                 if (api.dataSerializer == SelsarenScoresApi.Serializer.MiniJSON)
                     scoreInfo.appData = Json.Deserialize((string)appData) as Dictionary<string, object>;
                 // appData starts as an empty dictionary, so null here means only a failed
                 // deserialize.
                 if (scoreInfo.appData == null)
                 {
                     Debug.LogError("SelsarenScoresApi::GetScores - could not deserialize app data string '" + appData + "' with serializer " + api.dataSerializer);
                 }
             }

             scores.Add(scoreInfo);
         }
     }

		return scores;
	}

    public bool IsRequestIgnored()
	{
		if (request == null)
			return false;

		if (!string.IsNullOrEmpty(request.error)) 
			return false;

		string raw = request.text;
		if (raw == null)
			return false;

		// This is a plain substring test on the whole body, so the text "request_ignored" anywhere
		// in the response, including inside app data, counts as ignored.
		if (raw.IndexOf("request_ignored") != -1)
			return true;
		return false;
	}

	public string GetServerIgnoreMessage()
	{
		if (!IsRequestIgnored())
		{
			Debug.LogWarning("SelsarenScoresFetchRequest::GetServerIgnoreMessage - request was not ignored.");
			return null;
		}
		
		string raw = request.text;
		
		object o;
		// The body is known to contain "request_ignored" but is parsed again here, since it is not
		// cached.
		Dictionary<string, object> response = Json.Deserialize(raw) as Dictionary<string, object>;
		bool ok = response.TryGetValue("request_ignored", out o);

		if (!ok)
		{
			Debug.LogError("SelsarenScoresFetchRequest::GetServerIgnoreMessage - response misses element request_ignored. JSON Response: " + raw);
			return null;
		}

		return (string)o;
	}
}


/// <summary>
/// Class containing information of single score.
/// </summary>
public class SelsarenScoreInfo
{
    /// <summary>
    /// Score type.
    /// </summary>
    public string    scoreType;

    /// <summary>
    /// Player id.
    /// </summary>
    public string    playerId;

    /// <summary>
    /// Public player id.
    /// </summary>
    public string    publicPlayerId;

    /// <summary>
    /// Score.
    /// </summary>
    public float     score;

    /// <summary>
    /// current top score for given score type and player that was last played. Will not change as regular scores change.
    /// Is set by calling SelsarenScoresTopManager.SetupTopScores, which must be done after setup of Selsaren Scores callbacks.
    /// </summary>
    public float     topScore;

    /// <summary>
    /// Perform time of score.
    /// </summary>
    public System.DateTime performedAt;

    /// <summary>
    /// App data received alongside personal scores. Contains dictionary of data entries if available, otherwise null.
    /// </summary>
    public Dictionary<string, object> appData = new Dictionary<string, object>();

    /// <summary>
    /// Helper function to obtain a string value from app data.
    /// </summary>
    /// <param name="key">Key of app data dictionary.</param>
    /// <returns></returns>
    public string GetString(string key)
	{
		if (appData != null && appData.ContainsKey(key))
			return (string)appData[key];
		else
			return null;
	}

    /// <summary>
    /// Helper function to set a string value in app data.
    /// </summary>
    /// <param name="key">Key of app data dictionary.</param>
    /// <param name="value">Data value.</param>
    public void SetString(string key, string value)
	{
		appData[key] = value;
	}
}

/// <summary>
/// Filters for score query. Query can contain multiple filters. Only one given constraint is required for a score to match the filter.
/// </summary>
public class SelsarenScoresRequestFilter
{
    public enum OrderbyField
    {
        None,
        Score,
        ServerSaveTime
    }
    public enum Ordering
    {
        /// <summary>
        /// These explicit values are what is sent as "ordering". OrderbyField.None (0) is never
        /// sent.
        /// </summary>
        Ascending = 1,
        Descending = 2
    }

    /// <summary>
    ///  List of players to fetch the scores of. Only matching player ids are received. Can be 'null' or empty to receive all player ids.
    /// </summary>
    public List<string> playerIds;

    /// <summary>
    /// List of score types to fetch the scores of. Only scores with matching score types are received. Can be 'null' or empty to receive all score types.
    /// </summary>
    public List<string> scoreTypes;

    /// <summary>
    /// List of values. Only scores with scoreType field like this value received. Can be 'null' or empty to not search with like.
    /// </summary>
    public List<string> scoreTypesLike;

    /// <summary>
    /// List of player ids which scores are excluded from query. Scores with matching player id won't be fetched.
    /// </summary>
    public List<string> excludedPlayerIds;

    /// <summary>
    /// Minimum permitted score value. Lower scores are not fetched.
    /// </summary>
    public float?    minScore;

    /// <summary>
    /// Maximum permitted score value. Greater scores are not fetched.
    /// </summary>
    public float?    maxScore;

    /// <summary>
    /// Whether only global topscores are searched. If true the receiving scores are from topscores list. If false the scores are from players score list.
    /// </summary>
    public bool searchGlobalTopScoresOnly;

    /// <summary>
    /// Table field to order the received scores by. Can be Score or ServerSaveTime (time of POST request at server) or None if not ordered. If not 'None' you must also give ordering.
    /// </summary>
    public OrderbyField orderby = OrderbyField.None;

    /// <summary>
    /// Max amount of scores fetched. No limit if set to 0.
    /// </summary>
    public int limit;

    /// <summary>
    /// Sets the ordering of scores. Either ascending or descending. Results can be sorted by Score or ServerSaveTime field of the score.
    /// </summary>
    public Ordering ordering = Ordering.Ascending;

    public void SetScoreTypes(List<string> scoreTypes)
    {
        // The list reference is stored, not copied, so later changes by the caller affect the
        // filter.
        this.scoreTypes = scoreTypes;
    }

    public void SetPlayerIds(List<string> playerIds)
    {
        this.playerIds = playerIds;
    }

    /// <summary>
    /// Adds a constraint string that must share some portion with score types of fetched scores. Implemented mySql "like" query with wildcards. If wildcard is not found on both sides "like" is like "=".
    /// </summary>
    /// <param name="likeString">Like constraint string.</param>
    public void AddScoreTypeLikeConstraint(string likeString)
    {
        // The list is created lazily, so a filter with no constraints sends no key.
        if (scoreTypesLike == null)
            scoreTypesLike = new List<string>();
        scoreTypesLike.Add(likeString);
    }

    public void AddScoreTypeConstraint(string scoreType)
    {
        if (scoreTypes == null)
            scoreTypes = new List<string>();
        scoreTypes.Add(scoreType);
    }

    public void AddPlayerIdConstraint(string playerId)
    {
        if (playerIds == null)
            playerIds = new List<string>();
        playerIds.Add(playerId);
    }

    public void AddExcludedPlayerIdConstraint(string playerId)
    {
        if (excludedPlayerIds == null)
            excludedPlayerIds = new List<string>();
        excludedPlayerIds.Add(playerId);
    }
}
