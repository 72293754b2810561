/*
 * Handles social sign-in through Facebook, Google Play Games or Game Center, tracking progress in
 * currentSOMEStatus, which the login callbacks move from initializing through loggingIn to
 * fetchingInfo and which IsPlayerLoggedIn and IsPlayerLoggingIn read. The Facebook path runs
 * LoginFacebook, FB.Init, OnFacebookInitComplete, FB.Login, FBLoginCallback and
 * FBFriendsFetchedCallback. The Unity Social path runs LoginUnitySocial,
 * OnUnitySocialInitCompleted and OnUnitySocialFriendsLoaded. Both paths replace the "Me"
 * placeholder in the high score lists with the real id and name, store the friend list and start
 * GetScoresFromServer, and LogoutPlayer undoes this. Screenshot sharing, Facebook invites tracked
 * in pendingInvites, the controls adjustment window and country flag, date and sound helpers are
 * also here.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using Facebook;

public partial class GameManager : Singleton<GameManager>
{
    #region social connections
    /// <summary>
    /// Coroutine that redraws visible score windows after new scores arrive. Each active window
    /// slides out, waits its moveAnimationTime, and is shown again only if throwNumber has not
    /// changed, so a throw started during the wait is not covered by a stale window. The results
    /// window is handled only while the provider session exists; the check passes false, so
    /// currentSOMEStatus is ignored. It is destroyed and built again from resultWindowPrefab under
    /// centerCameraAnchor rather than refreshed in place.
    /// </summary>
    private IEnumerator RefreshMenuAfterReceivingScores() {
        if (IsWindowActive(leaderboardsWindow)) {
            leaderboardsWindow.DeactivateWindow();
            // Snapshot compared after the wait; a changed throwNumber means a new throw began and
            // the window stays hidden.
            int throwNumStart = throwNumber;
            yield return new WaitForSeconds(leaderboardsWindow.moveAnimationTime);
            if (throwNumber == throwNumStart) {
                leaderboardsWindow.SetHighscoreList();
                leaderboardsWindow.ActivateWindow();
            }
        }
        if (IsPlayerLoggedIn(false) && IsWindowActive(resultWindow)) {
            int throwNumStart = throwNumber;
            resultWindow.DeactivateWindow();
            yield return new WaitForSeconds(resultWindow.moveAnimationTime);
            if (throwNumber == throwNumStart) {
                Destroy(resultWindow.gameObject);
                resultWindow = Instantiate(resultWindowPrefab) as ResultWindowController;
                resultWindow.gameObject.SetActive(false);
                resultWindow.transform.parent = centerCameraAnchor;
                resultWindow.ActivateWindow();
                resultWindow.SetResults();
            }
        }
    }
    /// <summary>
    /// Uses realtimeSinceStartup, which ignores Time.timeScale, so the timestamp keeps advancing
    /// while OnHideUnity has frozen the game at scale 0.
    /// </summary>
    private void UpdateSOMEStatus(SOMEStatus newStatus) {
        currentSOMEStatus = newStatus;
        lastSOMEStatusUpdateTime = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// With checkSomeStatus true, both the provider session and one of the connected,
    /// sendingUpdatedInfo or fetchingUpdatedInfo states are required, so it returns false during a
    /// first login still in fetchingInfo. With false, only the provider session is checked.
    /// Provider None leaves socialProviderConnected true, so IsPlayerLoggedIn(false) returns true
    /// when no provider is chosen, while the default call then depends on the status alone.
    /// </summary>
    public bool IsPlayerLoggedIn(bool checkSomeStatus = true) { 
        bool socialProviderConnected = true; 
        if (socialProvider == SocialProvider.Facebook) {
            socialProviderConnected = FB.IsLoggedIn;
        }
        else if (socialProvider == SocialProvider.GooglePlayGames || socialProvider == SocialProvider.GameCenter) {
            socialProviderConnected = Social.localUser.authenticated;
        }
        if (!checkSomeStatus) {
            return socialProviderConnected;
        }
        if (socialProviderConnected) {
            if (currentSOMEStatus == SOMEStatus.connected || currentSOMEStatus == SOMEStatus.sendingUpdatedInfo || currentSOMEStatus == SOMEStatus.fetchingUpdatedInfo) {
                return true;
            }
        }
        return false;
    }
    public bool IsPlayerLoggingIn() {
        // Covers only the first-login stages; the "updated" stages of a refresh count as logged
        // in, not logging in.
        return (currentSOMEStatus == SOMEStatus.initializing) || (currentSOMEStatus == SOMEStatus.loggingIn) || (currentSOMEStatus == SOMEStatus.fetchingInfo) || (currentSOMEStatus == SOMEStatus.sendingInfo);
    }
    public bool IsPlayerLoginFailed() {
        return (currentSOMEStatus == SOMEStatus.connectFailed);
    }
    /// <summary>
    /// Keeps the first word plus the first letter after the first space. Example: "Foo Bar" has its
    /// space at 3 and length 7; 3 &lt; 5, so Substring(0, 5) gives "Foo B". A name with no space, a
    /// leading space, or a space in its last two characters is returned unchanged, e.g. "Foo B"
    /// (space at 3, 3 &lt; 3 fails).
    /// </summary>
    public string TrimName(string name) {
        int spaceIndex = name.IndexOf(" ");

        if (spaceIndex > 0 && spaceIndex < name.Length - 2) {
            return name.Substring(0, spaceIndex + 2);
        }
        return name;
    }
    public void LoginFacebook() {
        socialProvider = SocialProvider.Facebook;
        // Ignores a repeat tap when an init callback ran under 10 seconds ago and the last attempt
        // did not fail. Example: last run at 100 s, now 105 s, 5 < 10, so it returns unless the
        // status is connectFailed.
        if (Time.realtimeSinceStartup - onFacebookInitCompleteLastExecuteTime < 10.0f && currentSOMEStatus != SOMEStatus.connectFailed) { 
            return;
        }
        onFacebookInitCompleteLastExecuteTime = -10.0f;    // be able to restart it, if falls through (userpermission dialog for instance)
        UpdateSOMEStatus(SOMEStatus.initializing);
        GA.API.Design.NewEvent("Social:StartLogin:" + socialProvider, Time.realtimeSinceStartup);
        if (!facebookInitCalled) {
            FB.Init(OnFacebookInitComplete, OnHideUnity); 
            facebookInitCalled = true;
        } else {
            OnFacebookInitComplete();
        }
    }
    public void LoginGooglePlayGames() {
        socialProvider = SocialProvider.GooglePlayGames;
        if (IsDebugLogging()) {
            // Set before Activate so the platform logs from the start.
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        }
        // Activate makes PlayGamesPlatform the Social.Active platform. LoginUnitySocial then
        // authenticates against it, and LogoutPlayer and ShowSocialLeaderboards cast Social.Active
        // to PlayGamesPlatform.
        GooglePlayGames.PlayGamesPlatform.Activate();
        LoginUnitySocial();
    }
    public void LoginGameCenter() {
        socialProvider = SocialProvider.GameCenter;
        // No platform is activated here, so Social.localUser refers to whatever Social.Active
        // already is.
        LoginUnitySocial();
    }
    public void LoginUnitySocial() {
        UpdateSOMEStatus(SOMEStatus.initializing);
        GA.API.Design.NewEvent("Social:StartLogin:" + socialProvider, Time.realtimeSinceStartup);
        // Asynchronous; the outcome is handled in OnUnitySocialInitCompleted.
        Social.localUser.Authenticate(OnUnitySocialInitCompleted);
    }
    // return true when player is logged in or login was started successfully
    public bool LoginPlayer(SocialProviderWindowController.NextWindow nextWindow) {
        // With no provider chosen, the provider menu opens with nextWindow and false is returned.
        // For Google Play Games the login goes straight to LoginUnitySocial, so Activate from
        // LoginGooglePlayGames is not repeated.
        if (socialProvider == SocialProvider.None) {
            EnableSocialProviderMenu(nextWindow);
            return false;
        }
        else if (socialProvider == SocialProvider.Facebook) {
            LoginFacebook();
        }
        else if (socialProvider == SocialProvider.GameCenter || socialProvider == SocialProvider.GooglePlayGames) {
            LoginUnitySocial();
        }
        return true;
    }
    public void LogoutPlayer() {
        // Restores the "Me" placeholder that UpdateHighScoreListsAfterLogin looks for on the next
        // login.
        PlayerId = "Me";
        PlayerName = "Me";
        PlayerCountryCode = GetDefaultCountryCode();
        isDefaultCountryCode = true;
        if (socialProvider == SocialProvider.Facebook) {
            FB.Logout();
        }
        else if (socialProvider == SocialProvider.GooglePlayGames) {
            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
        }
        else if (socialProvider == SocialProvider.GameCenter) {
            // For Game Center the only provider call is a new Authenticate request whose result is
            // ignored.
            Social.localUser.Authenticate(delegate(bool success) { }); 
        }
        socialProvider = SocialProvider.None;
        // Set directly rather than through UpdateSOMEStatus, so lastSOMEStatusUpdateTime keeps its
        // earlier value.
        currentSOMEStatus = SOMEStatus.none;
        SetCountryButtonFlag();
        friends.Clear();
        friendListFetched = false;
        ClearHighScoreListsAfterLogout();
        ResetCompetition();
        // Saves after all clearing so the stored state matches the logged-out player, then fetches
        // scores again as the anonymous player.
        SaveLoad.Save();
        StartCoroutine(GetScoresFromServer());
    }
    private void ClearHighScoreListsAfterLogout() {
        FriendAlltimeTop.Clear();
        FriendDailyTop.Clear();
        friendTopFetched = false;
        WorldDailyTop.Clear();
        WorldAlltimeTop.Clear();
        // These two lists are null-checked here, while the world and friend lists are cleared
        // without a check. All fetched flags are reset below so the next fetch fills them again.
        if (_countryDailyTop != null) {
            _countryDailyTop.Clear();
        }
        if (_playersRankingTop != null) {
            _playersRankingTop.Clear();
        }
        worldTopFetched = false;
        countryTopFetched = false;
        playersRankingTopFetched = false;
        playersLeagueLiveTopFetched = false;
        // League number and the last informed league and list name go back to their empty values
        // after logout.
        playersRankingLeague = 0;
        previouslyInformedRankingLeague = 0;
        previouslyInformedRankingListName = string.Empty;
    }
    /// <summary>
    /// Passed to FB.Init as the hide callback. When Facebook UI covers the game it saves the
    /// current time scale and freezes time at 0; when the game is shown again the saved scale is
    /// restored.
    /// </summary>
    private void OnHideUnity(bool isGameShown) {
        if (!isGameShown) {
            timeScaleBeforeSomeSuspend = Time.timeScale;
            SetTimeScale(0.0f);
        }
        else {
            SetTimeScale(timeScaleBeforeSomeSuspend);
        }
    }
    public void SetTimeScale(float newTimeScale) {
        Time.timeScale = newTimeScale;
    }
    /// <summary>
    /// Same 10-second guard as LoginFacebook, but with the timestamp freshly reset to -10 by
    /// LoginFacebook so a user-started login passes. A second init callback arriving within 10 s of
    /// the first is dropped unless the earlier attempt ended in connectFailed.
    /// </summary>
    private void OnFacebookInitComplete() {
        if (Time.realtimeSinceStartup - onFacebookInitCompleteLastExecuteTime < 10.0f && currentSOMEStatus != SOMEStatus.connectFailed) { 
            return;
        }
        // Stamped before login starts, which arms the 10-second guard both here and in
        // LoginFacebook.
        onFacebookInitCompleteLastExecuteTime = Time.realtimeSinceStartup;
        UpdateSOMEStatus(SOMEStatus.loggingIn);
        // An existing session skips the dialog. FBLoginCallback never reads its argument, so
        // passing null is fine.
        if (!FB.IsLoggedIn) {
            // Requests profile, friends, location and hometown access, the fields
            // FBFriendsFetchedCallback reads later.
            FB.Login ("public_profile,user_friends,user_location,user_hometown", FBLoginCallback);
        } else {
            FBLoginCallback (null);
        }	
    }
    /// <summary>
    /// Called after login has completed and GPGS has cached authentication.
    /// </summary>
    private void OnUnitySocialInitCompleted(bool authenticated) { // sucess
        // Failure sets connectFailed, which IsPlayerLoginFailed reports and which lets
        // LoginFacebook bypass its 10-second guard.
        if (!authenticated) {
            Debug.LogError("GameManager::OnUnitySocialInitCompleted - authentication failed with provider" + socialProvider + ". Reason: ???.");
            GA.API.Design.NewEvent("Social:LoginFailed:" + socialProvider, Time.realtimeSinceStartup);
            UpdateSOMEStatus(SOMEStatus.connectFailed);
            return;
        }
        UpdateSOMEStatus(SOMEStatus.loggingIn);

        PlayerName = Social.localUser.userName;
        PlayerId = Social.localUser.id;
        // A device-locale code is used only when no code is stored, and only if a flag sprite
        // exists for it. It is marked as default so a later Facebook login may replace it.
        // GetDefaultCountryCode falls back to "US" and never returns null.
        if (PlayerCountryCode == null) {
            string countryCode = GetDefaultCountryCode();
            if (countryCode != null) {
                Sprite sprite = GetCountryFlagSprite(countryCode);
                if (sprite != null) {
                    PlayerCountryCode = countryCode;
                    isDefaultCountryCode = true;
                }
            }
        }
        // With no usable flag the player is marked to be asked for a country.
        if (PlayerCountryCode == null) {
            shouldAskCountryCode = true;
        }
        GA.API.Design.NewEvent("Social:LoginOK" + socialProvider, Time.realtimeSinceStartup);
        UpdateSOMEStatus(SOMEStatus.fetchingInfo);
        // Called before friends load so the "Me" score entries carry the new id and name right
        // away.
        UpdateHighScoreListsAfterLogin();

        // The friends are loaded; OnUnitySocialFriendsLoaded marks the list fetched and fetches
        // the scores.
        Social.localUser.LoadFriends(OnUnitySocialFriendsLoaded);
    }
    private void OnUnitySocialFriendsLoaded(bool success) {
        if (success) {
            // A new dictionary replaces friends only on success, so a failed load keeps the
            // previous list. Add throws if two friends share an id.
            Dictionary<string, FacebookFriendInfo> newFriends = new Dictionary<string, FacebookFriendInfo>();
            foreach (IUserProfile friend in Social.localUser.friends) {
                string friendId = friend.id;
                string friendName = TrimName(friend.userName);
                // Every provider friend is marked as having the app, so GetNonPlayingFriendIds
                // excludes all of them.
                FacebookFriendInfo friendInfo = new FacebookFriendInfo(friendId, friendName, true);
                newFriends.Add(friendId, friendInfo);
            }
            friends = newFriends;
            friendListFetched = true;
        }
        else {
            Debug.LogError("GameManager::OnUnitySocialFriendsLoaded - loading friends failed with " + socialProvider);
        }
        StartCoroutine(GetScoresFromServer());
    }
    /// Android specific:
    private string GetDefaultCountryCode() {
        string countryCode = null;
        // Reads java.util.Locale.getDefault().getCountry() through JNI; the using blocks dispose
        // the Java references.
        using (AndroidJavaClass jc = new AndroidJavaClass("java.util.Locale")) {
            using (AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getDefault")) {
                countryCode = jo.Call<string>("getCountry");
            }
        }
        // An empty or null result falls back to "US"; GetCountryFlagSprite lowercases codes before
        // lookup.
        if (String.IsNullOrEmpty(countryCode)) {
            countryCode = "US";
        }
        return countryCode;
    }
    public void FBLoginCallback(FBResult result) {
        // Decides only from FB.IsLoggedIn; the result argument is never read, which is why
        // OnFacebookInitComplete may pass null.
        if (!FB.IsLoggedIn) {
            GA.API.Design.NewEvent("Social:LoginFailed:" + socialProvider, Time.realtimeSinceStartup);
            UpdateSOMEStatus(SOMEStatus.connectFailed);
            return;
        }
        // The permissions response is discarded by the empty callback.
        FB.API("/me/permissions", HttpMethod.GET, delegate(FBResult result2) {
        }, null);
        // A login while already connected is a refresh and goes to fetchingUpdatedInfo, which
        // IsPlayerLoggedIn still accepts and SetSOMEStatusOnFailure turns back into connected.
        // Otherwise it is a first login, logged as LoginOK and moved to fetchingInfo.
        if (currentSOMEStatus == SOMEStatus.connected) {
            UpdateSOMEStatus(SOMEStatus.fetchingUpdatedInfo);
        }
        else {
            GA.API.Design.NewEvent("Social:LoginOK" + socialProvider, Time.realtimeSinceStartup);
            UpdateSOMEStatus(SOMEStatus.fetchingInfo);
        }
        // One request returns the player's id, name, location and hometown plus up to 1000 friends
        // with their installed flag, all parsed in FBFriendsFetchedCallback.
        FB.API("/me?fields=id,name,location,hometown,friends.limit(1000).fields(name,id,installed)", HttpMethod.GET, FBFriendsFetchedCallback);
    }
    // Possible formats:
    /*
    {
      "profile_id": id,
      "name": "foo",
      "profile": "https://www.facebook.com/app_scoped_user_id/foo/"
    }
    and:
    {
      "data": [
        {
          "name": "Foo",
          "id": id,
          "profile": "https://www.facebook.com/app_scoped_user_id/Foo/"
        },
        {
          "name": "Bar",
          "id": id,
          "profile": "https://www.facebook.com/app_scoped_user_id/Bar/"
        }
        ...
        ,
        ],
        "paging": {
          "cursors": {
          "before": "...",
          "after": "..."
        }
      }
    }
    */
    private void FBFriendsFetchedCallback(FBResult result) {
        // Every failure here goes through SetSOMEStatusOnFailure: a refresh falls back to
        // connected, a first login becomes connectFailed.
        if (!String.IsNullOrEmpty(result.Error)) {
            Debug.LogError("GameManager::FBFriendsFetchedCallback - got error from FBResult: " + result.Error);
            SetSOMEStatusOnFailure();
            GA.API.Design.NewEvent("Facebook:FriendsFetchFailed:" + result.Error, Time.realtimeSinceStartup);
            return;
        }
        string resultText = result.Text;
        // Only text starting with "{" is accepted. A top-level "cancelled" key counts as
        // cancellation whatever its value, because the value is never read.
        if (resultText.StartsWith("{")) {
            Dictionary<string, object> responseData = Json.Deserialize(resultText) as Dictionary<string, object>;
            if (responseData != null && responseData.ContainsKey("cancelled")) {
                SetSOMEStatusOnFailure();
                GA.API.Design.NewEvent("Facebook:FriendsFetchFailed:Cancelled", Time.realtimeSinceStartup);
                return;
            }
        } else {
            SetSOMEStatusOnFailure();
            GA.API.Design.NewEvent("Facebook:FriendsFetchFailed:UnsupportedResponse", Time.realtimeSinceStartup);
            return;
        }
        // Parsed again here for the fields below; a response without "name" fails the fetch.
        Dictionary<string, object> dict = Json.Deserialize(resultText) as Dictionary<string, object>;
        // playerName
        if (!dict.ContainsKey("name")) {
            SetSOMEStatusOnFailure();
            return;
        }
        playerName = (string)dict["name"];
        playerId = FB.UserId;
        // The hometown is tried first, then the location, each only while the code is missing or
        // still the device default. Example: hometown "Springfield" matches no name in
        // CountryArrays.Names, so shouldAskCountryCode becomes true. Location "Lyon, France" then
        // matches if that name is listed, setting a non-default code and clearing the flag. Once
        // the hometown resolves, the location block is skipped. A code the player chose is never
        // overwritten, and the flag is then left as is.
        if (PlayerCountryCode == null || isDefaultCountryCode) {
            if (dict.ContainsKey("hometown")) {
                Dictionary<string, object> hometown = (Dictionary<string, object>)dict["hometown"];
                if (hometown.ContainsKey("name")) {
                    string placeName = (string)hometown["name"];
                    string countryCode = ResolveCountryCode(placeName);
                    if (countryCode != null) {
                        PlayerCountryCode = countryCode;
                        isDefaultCountryCode = false;
                        shouldAskCountryCode = false;
                    }
                    else {
                        shouldAskCountryCode = true;
                    }
                }
                else {
                    shouldAskCountryCode = true;
                }
            }
            else {
                shouldAskCountryCode = true;
            }
        }
        // Reached only if the hometown produced no code, so the location can still clear a
        // shouldAskCountryCode the hometown set.
        if (PlayerCountryCode == null || isDefaultCountryCode) {
            if (dict.ContainsKey("location")) {
                Dictionary<string, object> location = (Dictionary<string, object>)dict["location"];
                if (location.ContainsKey("name")) {
                    string placeName = (string)location["name"];
                    string countryCode = ResolveCountryCode(placeName);
                    if (countryCode != null) {
                        PlayerCountryCode = countryCode;
                        isDefaultCountryCode = false;
                        shouldAskCountryCode = false;
                    }
                    else {
                        shouldAskCountryCode = true;
                    }
                }
                else {
                    shouldAskCountryCode = true;
                }
            }
            else {
                shouldAskCountryCode = true;
            }
        }
        // Renames the "Me" entries now that playerName and playerId are known.
        UpdateHighScoreListsAfterLogin();
        // list of eligible friends (and their info), also check if friend has installed the app
        object friendsPair;
        // TryGetValue leaves friendsPair null when the key is missing; then friends and
        // friendListFetched stay as they were.
        dict.TryGetValue("friends", out friendsPair);
        if (friendsPair != null) {
            // Reads the "data" array of the second response format shown above.
            List<object> friendsData = (List<object>)((Dictionary<string, object>)friendsPair)["data"];
            Dictionary<string, FacebookFriendInfo> newFriends = new Dictionary<string, FacebookFriendInfo>();
            foreach (object friend in friendsData)
            {
                Dictionary<string, object> friendData = (Dictionary<string, object>)friend;
                string friendName = "N/A";
                string friendId = "N/A";
                bool friendAppInstalled = false;
                if (friendData.ContainsKey("name")) {
                    friendName = friendData["name"] as string;
                }
                if (friendData.ContainsKey("id")) {
                    friendId = friendData["id"] as string;
                }
                // The "installed" key's presence alone marks the friend as a player. A friend with
                // pending invites moves from pendingInvites to joinedInvitedFriends.
                if (friendData.ContainsKey("installed")) {
                    friendAppInstalled = true;
                    if (pendingInvites.ContainsKey(friendId)) {
                        pendingInvites.Remove(friendId);
                        joinedInvitedFriends.Add(friendId);
                    }
                }
                // Entries missing a name or id are dropped. The indexer keeps the last of
                // duplicate ids instead of throwing.
                if (friendName.CompareTo("N/A") != 0 && friendId.CompareTo("N/A") != 0) {
                    FacebookFriendInfo friendInfo = new FacebookFriendInfo(friendId, friendName, friendAppInstalled);
                    newFriends[friendId] = friendInfo;
                }
            }
            // The list counts as fetched even when empty, but an empty result keeps the previous
            // friends.
            friendListFetched = true;
            if (newFriends.Count > 0) {
                friends = newFriends;
            }
        }
        GA.API.Design.NewEvent("Social:FriendsFetchSucceeded:Facebook", Time.realtimeSinceStartup);
        StartCoroutine(GetScoresFromServer());
    }
    private void UpdateHighScoreListsAfterLogin() {
        // Each list holding a "Me" entry has it renamed to the player's id and trimmed name, then
        // DropOutEveryoneBut(playerId) is applied; lists without "Me" are untouched. The
        // competition list is renamed without that check and without dropping. CountryDailyTop may
        // be null and is checked first.
        string trimmedName = TrimName(playerName);
        if (WorldDailyTop.GetBestEntry("Me") != null) {
            WorldDailyTop.ChangePlayerIdentity("Me", playerId, trimmedName);
            WorldDailyTop.DropOutEveryoneBut(playerId);
        }
        if (WorldAlltimeTop.GetBestEntry("Me") != null) {
            WorldAlltimeTop.ChangePlayerIdentity("Me", playerId, trimmedName);
            WorldAlltimeTop.DropOutEveryoneBut(playerId);
        }
        if (FriendAlltimeTop.GetBestEntry("Me") != null) {
            FriendAlltimeTop.ChangePlayerIdentity("Me", playerId, trimmedName);
            FriendAlltimeTop.DropOutEveryoneBut(playerId);
        }
        if (FriendDailyTop.GetBestEntry("Me") != null) {
            FriendDailyTop.ChangePlayerIdentity("Me", playerId, trimmedName);
            FriendDailyTop.DropOutEveryoneBut(playerId);
        }
        if (CountryDailyTop != null && CountryDailyTop.GetBestEntry("Me") != null) {
            CountryDailyTop.ChangePlayerIdentity("Me", playerId, trimmedName);
            CountryDailyTop.DropOutEveryoneBut(playerId);
        }
        if (CurrentCompetitionTop != null) {
            CurrentCompetitionTop.ChangePlayerIdentity("Me", playerId, trimmedName);
        }
    }
    private void SetSOMEStatusOnFailure() {
        // A failed refresh keeps the existing session as connected; a failed first login becomes
        // connectFailed.
        if (currentSOMEStatus == SOMEStatus.fetchingUpdatedInfo || currentSOMEStatus == SOMEStatus.sendingUpdatedInfo) {
            UpdateSOMEStatus(SOMEStatus.connected);
        } else {
            UpdateSOMEStatus(SOMEStatus.connectFailed);
        }
    }
    // sharing
    public void ShareResultsScreenshot() {
        // Blocks until SaveLoad's pending save ends, then asks Share for a screenshot and passes
        // the matching completion method for Share to call. The three methods below follow the
        // same pattern.
        SaveLoad.WaitForSaveToFinish();
        Singleton<Share>.Instance.CaptureScreenshot(ShareResultsScreenshotCompleted);
    }
    public void ShareCompetitionResultsScreenshot() {
        SaveLoad.WaitForSaveToFinish();
        Singleton<Share>.Instance.CaptureScreenshot(ShareCompetitionResultsScreenshotCompleted);
    }
    public void ShareCompetitionFinishedScreenshot() {
        SaveLoad.WaitForSaveToFinish();
        Singleton<Share>.Instance.CaptureScreenshot(ShareCompetitionFinishedScreenshotCompleted);
    }
    public void ShareRankingsScreenshot() {
        SaveLoad.WaitForSaveToFinish();
        Singleton<Share>.Instance.CaptureScreenshot(ShareRankingsScreenshotCompleted);
    }
    public void ShareResultsScreenshotCompleted() {
        float distance = Singleton<Score>.Instance.score;
        // Two decimals: a score of 87.456 appears as "87.46". The distance is also the analytics
        // value, and the results window is notified last.
        string message = "I threw " + String.Format("{0:0.00}", distance) + " meters in Javelin Masters 2!";
        Singleton<Share>.Instance.ShareScreenshot(STools.GetTextValue("Buttons_Share"), message, string.Empty);
        GA.API.Design.NewEvent("Share:Result", distance);
        resultWindow.ShareResultsCompleted();
    }
    public void ShareCompetitionResultsScreenshotCompleted() {
        // Here the distance is only the analytics value; the message text is fixed.
        float distance = Singleton<Score>.Instance.score;
        string message = "Competition results in Javelin Masters 2!";
        Singleton<Share>.Instance.ShareScreenshot(STools.GetTextValue("Buttons_Share"), message, string.Empty);
        GA.API.Design.NewEvent("Share:CompetitionResult", distance);
        competitionResultWindow.ShareResultsCompleted();
    }
    public void ShareCompetitionFinishedScreenshotCompleted() {
        float distance = Singleton<Score>.Instance.score;
        string message = "Competition results in Javelin Masters 2!";
        Singleton<Share>.Instance.ShareScreenshot(STools.GetTextValue("Buttons_Share"), message, string.Empty);
        GA.API.Design.NewEvent("Share:CompetitionResult", distance);
        competitionFinishedWindow.ShareResultsCompleted();
    }
    public void ShareRankingsScreenshotCompleted() {
        string message = string.Empty;
        Singleton<Share>.Instance.ShareScreenshot( STools.GetTextValue("Buttons_Share"), message, string.Empty);
        // The event name carries the league number, and the value is the player's best score in
        // PlayersRankingTop.
        GA.API.Design.NewEvent("Share:Ranking:" + playersRankingLeague, PlayersRankingTop.GetBestScore(PlayerId).Value);
        trophiesWindow.ShareCompleted();
    }
    #endregion
    #region opponents
    /// <summary>
    /// Friends without the app; FBInviteCallback accepts only recipients from this list.
    /// </summary>
    private List<string> GetNonPlayingFriendIds() {
        List<string> listFriends = new List<string>();
        foreach(FacebookFriendInfo friend in friends.Values) {
            if (!friend.appInstalled) {
                listFriends.Add(friend.id);
            }
        }
        return listFriends;
    }
    public void ShowSocialLeaderboards() {
        // Google Play Games opens the leaderboard with id leaderboardBestThrowIdGPG, while Game
        // Center opens the default UI. Facebook and None do nothing.
        if (socialProvider == SocialProvider.GooglePlayGames) {
            GooglePlayGames.PlayGamesPlatform pgp = (GooglePlayGames.PlayGamesPlatform)Social.Active;
            pgp.ShowLeaderboardUI(leaderboardBestThrowIdGPG);
        }
        else if (socialProvider == SocialProvider.GameCenter) {
            Social.ShowLeaderboardUI();
        }
    }
    public void ShowSocialAchievements() {
        if (socialProvider == SocialProvider.GooglePlayGames || socialProvider == SocialProvider.GameCenter) {
            Social.ShowAchievementsUI();
        }
    }
    public void InviteFriends() {
        // Needs a full login with a connected-type status, not only a Facebook session. The logged
        // "logged in" value repeats the same check.
        if (!IsPlayerLoggedIn()) {
            Debug.LogError("GameManager::InviteFriends - some status: " + currentSOMEStatus
                + ", logged in: " + IsPlayerLoggedIn() + " -> abort");
            return;
        }
        GA.API.Design.NewEvent("InviteFriends:Started", Time.realtimeSinceStartup);
        // Only the message is set; every other argument is null or empty, and the reply goes to
        // FBInviteCallback.
        FB.AppRequest(
            "Try Javelin Masters!",
            null,
            null,
            null,
            null,
            string.Empty,
            string.Empty,
            FBInviteCallback
        );
    }
    private void FBInviteCallback(FBResult result) {
        if (result.Error != null) {
            Debug.LogError("GameManager::FBInviteCallback - Error occurred: " + result.Error + ", Message: " + result.Text);
            return;
        }
        // The reply is JSON with optional "cancelled", "request" and "to" keys; a cancelled send
        // ends with an analytics event only.
        Dictionary<string, object> responseData = Json.Deserialize(result.Text) as Dictionary<string, object>;
        if (responseData.ContainsKey("cancelled")) {
            bool cancelled = (bool)responseData["cancelled"];
            if (cancelled) {
                GA.API.Design.NewEvent("InviteFriends:Cancelled", Time.realtimeSinceStartup);
                return;
            }
        }
        string requestId;
        if (responseData.ContainsKey("request")) {
            requestId = (string)responseData["request"];
        } else {
            // A missing request id is logged and replaced by a fixed string, and processing
            // continues with it.
            Debug.LogError("GameManager::FBInviteCallback - no request found from response: " + result.Text);
            requestId = "Foobar";
        }
        object toPair;
        // Without a "to" list nothing is recorded and no count event is sent.
        if (!responseData.TryGetValue("to", out toPair)) {
            Debug.LogError("GameManager::FBInviteCallback - FATAL: no friends found from response: " + result.Text);
            return;
        }
        List<object> toIds = (List<object>)toPair;
        List<string> nonPlayingFriends = GetNonPlayingFriendIds();
        int sentInvites = 0;
        // A recipient who already plays or is missing from friends has the request deleted. With
        // several recipients the path is requestId_friendId, e.g. request 123 with B already
        // playing deletes "123_B?method=delete"; a single recipient deletes the whole request.
        // Valid recipients get the request id added to their pendingInvites list, so one friend
        // may gather several ids.
        foreach (string friendId in toIds) {
            if (!nonPlayingFriends.Contains(friendId)) {
                // Not the right ID -> destroy!
                string destroyRequest;
                if (toIds.Count > 1) {
                    destroyRequest = requestId + "_" + friendId + "?method=delete";
                } else {
                    destroyRequest = requestId;
                }
                FB.API(destroyRequest, HttpMethod.DELETE, delegate(FBResult result2) {
                });
            } else {
                // Valid ID -> store it
                if (!pendingInvites.ContainsKey(friendId)) {
                    pendingInvites.Add(friendId, new List<string>());
                }
                pendingInvites[friendId].Add(requestId);
                sentInvites++;
            }
        }
        GA.API.Design.NewEvent("InviteFriends:SentInvites", sentInvites);
    }
    #endregion
    #region adjust controls
    public void StartAdjustControls() {
        // Entering adjustment mode sets the flag, hides ads, shows the touch buttons and closes
        // the game and settings menus first.
        adjustingControls = true;
        Singleton<AdManager>.Instance.HideAds();
        Singleton<PlayerControl>.Instance.ShowTouchControlButtons();
        if (IsWindowActive(gameMenuWindow)) {
            gameMenuWindow.DeactivateWindow();
        }
        if (IsWindowActive(settingsWindow)) {
            settingsWindow.DeactivateWindow();
        }

        // Built once and reused; later calls only activate it again.
        if (controlsAdjustWindow == null) {
            controlsAdjustWindow = Instantiate(controlsAdjustWindowPrefab) as ControlsAdjustWindowController;
            controlsAdjustWindow.gameObject.SetActive(false);
            controlsAdjustWindow.transform.parent = centerCameraAnchor;
        }
        controlsAdjustWindow.ActivateWindow();
        GA.API.Design.NewEvent("Settings:AdjustControls", gameStartCount);
    }
    #endregion
    #region helper functions 
    
    /// <summary>
    /// Linear, case-sensitive substring scan that returns the abbreviation at the same index as the
    /// first listed country name found. It relies on Names and Abbreviations being parallel arrays,
    /// and earlier entries win when several match. Returns null when none match, which callers turn
    /// into shouldAskCountryCode.
    /// </summary>
    private string ResolveCountryCode(string locationName) {
        // FB doesn't give us stable reference to city's country, so hardcoding..
        int index = 0;
        foreach (string countryName in CountryArrays.Names) {
            if (locationName.Contains(countryName)) {
                return CountryArrays.Abbreviations[index];
            }
            index++;
        }
        return null;
    }
    public bool IsAnyMenuActive() {
        // A window that is null has not been created and counts as inactive.
        if ((gameMenuWindow != null && gameMenuWindow.gameObject.activeInHierarchy) ||
            (settingsWindow != null && settingsWindow.gameObject.activeInHierarchy) ||
            (gameInfoWindow != null && gameInfoWindow.gameObject.activeInHierarchy) ||
            (superSkillInfoWindow != null && superSkillInfoWindow.gameObject.activeInHierarchy) ||
            (leaderboardsWindow != null && leaderboardsWindow.gameObject.activeInHierarchy) ||
            (resultWindow != null && resultWindow.gameObject.activeInHierarchy) ||
            (competitionResultWindow != null && competitionResultWindow.gameObject.activeInHierarchy) ||
            (languageWindow != null && languageWindow.gameObject.activeInHierarchy) ||
            (controlsAdjustWindow != null && controlsAdjustWindow.gameObject.activeInHierarchy) ||
            (rateWindow != null && rateWindow.gameObject.activeInHierarchy) ||
            (trophiesWindow != null && trophiesWindow.gameObject.activeInHierarchy) ||
            (countrySelectionWindow != null && countrySelectionWindow.gameObject.activeInHierarchy) ||
            (goodiesWindow != null && goodiesWindow.gameObject.activeInHierarchy) ||
            (competitionWindow != null && competitionWindow.gameObject.activeInHierarchy) ||
            (vitaminsReceivedWindow != null && vitaminsReceivedWindow.gameObject.activeInHierarchy))
            {
            return true;
        }
        return false;
    }
    public Sprite GetCountryFlagSprite(string countryCode) {
        if (String.IsNullOrEmpty(countryCode)) {
            return null;
        }
        // Lowercased so "FI" and "fi" share one cache key and resource name.
        countryCode = countryCode.ToLower();
        if (countryFlagSprites.ContainsKey(countryCode)) {
            return countryFlagSprites[countryCode];
        }
        Texture2D texture = null;
        // The flag image is stored as a TextAsset named by the code and decoded by LoadImage. A
        // missing resource returns null without caching, so later calls try again.
        TextAsset flagBytesAsset = Resources.Load(countryCode) as TextAsset;
        if(flagBytesAsset == null) {
            return null;
        }
        texture = new Texture2D(64, 44, TextureFormat.RGB24, false);
        texture.name = "CountryFlag-" + countryCode;
        texture.LoadImage(flagBytesAsset.bytes);
        // The sprite uses a fixed 64x44 rect, a centered pivot and 250 pixels per unit, and is
        // cached for later calls.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, 64.0f, 44.0f), new Vector2(0.5f, 0.5f), 250.0f);
        sprite.name = texture.name;
        countryFlagSprites[countryCode] = sprite;
        return sprite;
    }
    public void QuitApp() {
        // Waits for a save in progress so quitting does not cut it short.
        if (SaveLoad.IsSaveInProgress()) {
            SaveLoad.WaitForSaveToFinish();
        }
        Application.Quit();
    }
    public string FormatAsDate(DateTime time) {
        // Uses the invariant culture's calendar without zero padding: year 5, month 3, day 7
        // become "5-3-7".
        CultureInfo culture = CultureInfo.InvariantCulture;
        int year = culture.Calendar.GetYear(time);
        int month = culture.Calendar.GetMonth(time);
        int day = culture.Calendar.GetDayOfMonth(time);
        return year + "-" + month + "-" + day;
    }
    public string FormatAsTimestamp(DateTime time) {
        // The time part is unpadded too: hour 9, minute 5, second 0 give "9:5:0".
        return FormatAsDate(time) + " " + time.Hour + ":" + time.Minute + ":" + time.Second;
    }
    public void ToggleSounds() {
        // Toggles the global listener volume between 0 and 1 and reports the new state with
        // gameStartCount.
        if (audioEnabled) {
            AudioListener.volume = 0.0f;
            audioEnabled = false;
        }
        else {
            AudioListener.volume = 1.0f;
            audioEnabled = true;
        }
        GA.API.Design.NewEvent("Settings:Sounds:" + (audioEnabled ? "On" : "Off"), gameStartCount);
    }
    #endregion
}
