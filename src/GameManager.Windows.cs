/*
 * Runs the game manager's on-screen layer. It opens, reuses and closes the popup windows, switches
 * the start-screen buttons and player input off and on around them, animates the superskill
 * counter and the rage bloom, and sends touch gestures to draggable and swipe buttons. Most
 * windows are created from a prefab on first use, parented under centerCameraAnchor and kept in a
 * field, so IsWindowActive has to allow for null. Opening a window usually goes through
 * DisableStartingControls, and EnableStartingControls or ContinueAfterMenu undoes it. The touch
 * handlers share dragUIItem, dragStartPosition and the per-finger lastSwipeButtons map across
 * press, move and release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager : Singleton<GameManager>
{
  /// <summary>
  /// Sets both colours of the superskill text, yellow for color and red for color2.
  /// </summary>
  void SetRedSuperskillText()
  {
    superSkillText.color = Color.yellow;
    superSkillText.color2 = Color.red;
  }
  
  /// <summary>
  /// Coroutine that shows the floating superskill link text and shows at most one of its three
  /// explanation children. It counts the shown value toward player.superSkill while fading the text
  /// in, then fades it out. The text stays up until at least 3.33 s after it appeared.
  /// </summary>
  IEnumerator AnimateSuperSkill()
  {
    // In a Unity coroutine, yielding a plain value waits one frame, not one second.
    yield return 1f;
    
    superSkillLinkText.gameObject.SetActive(true);
    
    // Records whether the trophy help is showing, so the superskill help hint is not shown on top
    // of it.
    bool trophyTextActive = false;
    if(trophyButtonHelpVisualization != null && 
       trophyButtonHelpVisualization.activeInHierarchy)
    {
      trophyTextActive = true;
    }
    
    // FindChild returns null for a missing child, and .gameObject would then throw, so all three
    // children must exist. All three are hidden first so that only the branch chosen below is
    // visible.
    var trainingBonusVisualization = superSkillLinkText.transform.FindChild("TrainingBonusVisualization").gameObject;
    var helpVisualization = superSkillLinkText.transform.FindChild("HelpVisualization").gameObject;
    var betVisualization  = superSkillLinkText.transform.FindChild("CompetitionBetVisualization").gameObject;
    
    trainingBonusVisualization.SetActive(false);
    helpVisualization.SetActive(false);
    betVisualization.SetActive(false);
    
    // Training bonus case: the throw count is a nonzero multiple of ten and the shown value is
    // exactly ten below the rounded skill. Example: completedThrowNumber 20, shown 35, skill 45.2
    // gives 45 - 10 = 35, so the bonus child shows.
    if(completedThrowNumber > 0 && 
       completedThrowNumber % 10 == 0 &&
       (int)currentlyShownSuperSkillValue == Mathf.RoundToInt(player.superSkill)-10)
    {
      trainingBonusVisualization.SetActive(true);
    }
    else if((int)currentlyShownSuperSkillValue > Mathf.RoundToInt(player.superSkill))
    {
      betVisualization.SetActive(true);
    }
    else if(!sessionFirstSuperskillAnimationShown)
    {
      // The help hint needs a previous game start or more than ten throws. It also needs the skill
      // not yet learned, no trophy text and no competition.
      if(gameStartCount > 0 || throwNumber > 10)
      {
        if(!superSkillLearned &&
           trophyTextActive == false && 
           currentCompetitionMode == CompetitionMode.None)
        {
          helpVisualization.SetActive(true);
        }
      }
    }
    
    // Start time for three things: the fade-in, the one-second minimum of the count loop and the
    // 3.33 s hold below.
    float superSkillLinkActivateTime = Time.time;
    
    Color superSkillLinkTextColor  = superSkillLinkText.color;
    Color superSkillLinkTextColor2 = superSkillLinkText.color2;
    
    // Alpha is set to zero in the same frame the object was activated, so the text appears
    // transparent and fades in.
    superSkillLinkTextColor.a  = 0f;
    superSkillLinkTextColor2.a = 0f;
    
    superSkillLinkText.color  = superSkillLinkTextColor;
    superSkillLinkText.color2 = superSkillLinkTextColor2;
    
    // Particles and a random grow sound play only when the value is rising and it is not the
    // competitor's turn.
    if(currentlyShownSuperSkillValue < Mathf.RoundToInt(player.superSkill) && !IsCompetitorsTurn())
    {
      superSkillParticleSystem.SetActive(true);
      superSkillParticleSystem.particleSystem.Play();
      AudioSource.PlayClipAtPoint(STools.RandomSelect(superSkillGrowSounds), Camera.main.transform.position);
    }
    
    // Loops until the rounded shown value matches the rounded skill and at least one second has
    // passed, stepping every 0.05 s. Alpha equals the elapsed time capped at 1, so 0.5 s gives
    // alpha 0.5.
    while(Mathf.RoundToInt(currentlyShownSuperSkillValue) != 
            Mathf.RoundToInt(player.superSkill) || 
          Time.time - superSkillLinkActivateTime < 1f)
    {
      // The localized label is fetched again on every step.
      string superSkill = STools.GetTextValue("Game_Superskill");
      
      // iTween eases the shown value toward the skill at speed 4. Both texts show the rounded
      // result.
      currentlyShownSuperSkillValue = iTween.FloatUpdate(currentlyShownSuperSkillValue, player.superSkill, 4f);
      superSkillText.text           = superSkill + ": "+Mathf.RoundToInt(currentlyShownSuperSkillValue);
      superSkillLinkText.text       = superSkillText.text;
      
      superSkillLinkTextColor.a = Mathf.Min(Time.time - superSkillLinkActivateTime, 1f);
      superSkillLinkTextColor2.a = Mathf.Min(Time.time - superSkillLinkActivateTime, 1f);
      
      superSkillLinkText.color  = superSkillLinkTextColor;
      superSkillLinkText.color2  = superSkillLinkTextColor2;
      
      yield return new WaitForSeconds(0.05f);
    }
    
    // Fade-out over one second: alpha is 1 minus the elapsed time, never below 0, so 0.25 s in
    // gives 0.75.
    float deactivateStartTime = Time.time;
    while(Time.time - deactivateStartTime < 1f)
    {
      superSkillLinkTextColor.a  = Mathf.Max(0f, 1f - (Time.time - deactivateStartTime));
      superSkillLinkTextColor2.a  = Mathf.Max(0f, 1f - (Time.time - deactivateStartTime));
      
      superSkillLinkText.color  = superSkillLinkTextColor;
      superSkillLinkText.color2 = superSkillLinkTextColor2;
      
      yield return new WaitForSeconds(0.05f);
    }
    
    // Holds until 3.33 s after activation. If counting and fading took longer, this exits at once.
    // Each pass waits one frame.
    while(Time.time - superSkillLinkActivateTime < 3.33f)
    {
      yield return true;
    }
    
    superSkillLinkText.gameObject.SetActive(false);
    // The flag is set only when the coroutine runs to the end. If it is stopped early, the help
    // hint stays eligible.
    sessionFirstSuperskillAnimationShown = true;

    yield break;
  }

  /// <summary>
  /// Logs a design event with the start count, then opens the page in the system browser.
  /// </summary>
  public void OpenPrivacyPolicy()
  {
    GA.API.Design.NewEvent("OpenPage:Privacypolicy", gameStartCount);
    Application.OpenURL("http://www.javelinmasters.example/javelinmasters2-privacypolicy.php");
  }
  
  public void OpenSelsarenWebsite()
  {
    GA.API.Design.NewEvent("OpenPage:Selsaren", gameStartCount);
    Application.OpenURL("http://www.selsaren.example");
  }
  
  /// <summary>
  /// Turns off delayed help first. Switching the help object off and then on makes it disable and
  /// enable again even if it was already showing, and the help button and coach message are then
  /// hidden.
  /// </summary>
  public void EnableHelp()
  {
    var helpController = inGameHelpGameObject.GetComponent<InGameHelpController>();
    if(helpController != null)
    {
      helpController.SetDelayedHelp(false);
    }
    
    inGameHelpGameObject.SetActive(false);
    inGameHelpGameObject.SetActive(true);
    
    helpButton.gameObject.SetActive(false);
    
    Singleton<CoachController>.Instance.DisableMessage();
  }
  
  /// <summary>
  /// Does nothing while the country, result or competition result window is active, or while the
  /// player is throwing.
  /// </summary>
  public void EnableCountrySelection()
  {
    if(!IsWindowActive(countrySelectionWindow)  && 
       !IsWindowActive(resultWindow)       &&
       !IsWindowActive(competitionResultWindow))
    { 
    if(                      player.GetCurrentThrowPhase() != PlayerControl.ThrowPhase.Throwing)
    {
      player.enabled = false;
      Score.Instance.gameObject.SetActive(false);
      PlayerControl.Instance.HideTouchControlButtons();

      helpButton.gameObject.SetActive(false);

      Singleton<CoachController>.Instance.DisableMessage();
      helpGameObject.SetActive(false);

      if(countrySelectionWindow == null)
      {
        // The instance is kept inactive until ActivateWindow, so activation goes through the
        // window's own path. Later calls reuse the stored instance.
        countrySelectionWindow = Instantiate(countrySelectionWindowPrefab) as CountrySelectionWindowController;
        countrySelectionWindow.gameObject.SetActive(false);  
        countrySelectionWindow.transform.parent = centerCameraAnchor;
      }
      countrySelectionWindow.ActivateWindow();
      // The list is repopulated on every opening, after activation.
      countrySelectionWindow.countrySelectionList.SetEntries();
    }
    }
  }

  /// <summary>
  /// Opens the trophies window, creating it once, and shows ads.
  /// </summary>
  public void EnableTrophiesMenu()
  {
    DisableStartingControls();
    
    if(trophiesWindow == null)
    {
      trophiesWindow = Instantiate(trophiesWindowPrefab) as TrophiesWindowController;
      trophiesWindow.gameObject.SetActive(false);  
      trophiesWindow.transform.parent = centerCameraAnchor;
    }

    trophiesWindow.ActivateWindow();
    Singleton<AdManager>.Instance.ShowAds();
  }

  /// <summary>
  /// Opens the social provider window but keeps the game menu button visible. The settings, result
  /// and competition result windows are closed after it has been activated.
  /// </summary>
  public void EnableSocialProviderMenu(SocialProviderWindowController.NextWindow nextWindow)
  {
    DisableStartingControls();
    gameMenuButton.gameObject.SetActive(true);

    if(socialProviderWindow == null)
    {
      socialProviderWindow = Instantiate(socialProviderWindowPrefab) as SocialProviderWindowController;
      socialProviderWindow.gameObject.SetActive(false);  
      socialProviderWindow.transform.parent = centerCameraAnchor;
    }
    
    // The window's inactivated target is y = 21 when returning to settings and y = -20 otherwise.
    var inactivatedTargetPositionY = -20f;
    if(nextWindow == SocialProviderWindowController.NextWindow.SettingsWindow)
    {
      inactivatedTargetPositionY = 21f;
    }
    
    socialProviderWindow.inactivatedTargetPosition = new Vector3(0f,inactivatedTargetPositionY,0f);
    socialProviderWindow.nextWindow = nextWindow;
    socialProviderWindow.ActivateWindow();

    if(IsWindowActive(settingsWindow     )) settingsWindow     .DeactivateWindow();
    if(IsWindowActive(resultWindow       )) resultWindow       .DeactivateWindow();
    if(IsWindowActive(competitionResultWindow)) competitionResultWindow.DeactivateWindow();
  }
  
  /// <summary>
  /// Logs the event and opens a freshly instantiated vitamins window on every call, storing it in
  /// the field.
  /// </summary>
  public void EnableVitaminsReceivedWindow()
  {
    GA.API.Design.NewEvent("Vitamins:ShowReceivedWindow", gameStartCount);
    
    DisableStartingControls();
    
    vitaminsReceivedWindow = Instantiate(vitaminsReceivedWindowPrefab) as VitaminsReceivedWindowController;
    vitaminsReceivedWindow.transform.parent = centerCameraAnchor;
    vitaminsReceivedWindow.ActivateWindow();
  }

  public void EnableGoodiesWindow()
  {
    if(goodiesWindow == null)
    {
      goodiesWindow = Instantiate(goodiesWindowPrefab) as GoodiesWindowController;
      goodiesWindow.gameObject.SetActive(false);  
      goodiesWindow.transform.parent = centerCameraAnchor;
    }
    
    GA.API.Design.NewEvent("Goodies:ShowMenu", gameStartCount);
    
    DisableStartingControls();
    goodiesWindow.ActivateWindow();
    Singleton<AdManager>.Instance.ShowAds();
  }

  /// <summary>
  /// The competition window is opened through SetWindow rather than ActivateWindow.
  /// </summary>
  public void EnableCompetitionWindow()
  {
    GA.API.Design.NewEvent("Competition:ShowMenu", gameStartCount);

    DisableStartingControls();

    if(competitionWindow == null)
    {
      competitionWindow = Instantiate(competitionWindowPrefab) as CompetitionWindowController;
      competitionWindow.gameObject.SetActive(false);  
      competitionWindow.transform.parent = centerCameraAnchor;
    }
    competitionWindow.SetWindow();
    Singleton<AdManager>.Instance.ShowAds();
  }
  
  /// <summary>
  /// The player's own id counts as a friend. Any other id must be a key in friends.
  /// </summary>
  public bool IsFriend(string friendPlayerId)
  { 
    if(PlayerId == friendPlayerId)
      return true;
    
    if(friends.ContainsKey(friendPlayerId))
      return true;
    
    return false;
  }
  
  /// <summary>
  /// Same steps as EnableHelp without the off-on switch, so a help object that is already active is
  /// not restarted. The routine ends at once.
  /// </summary>
  IEnumerator EnableHelpRoutine()
  {
    var helpController = inGameHelpGameObject.GetComponent<InGameHelpController>();
    if(helpController != null)
    {
      helpController.SetDelayedHelp(false);
    }
    
    inGameHelpGameObject.SetActive(true);
    helpButton.gameObject.SetActive(false);
    Singleton<CoachController>.Instance.DisableMessage();
    
    yield break;
  }
  
  public bool IsHelpOn()
  {
    return isHelpOn;
  }

  /// <summary>
  /// Hides every start-screen button, including the competition and trophy buttons.
  /// </summary>
  public void DisableStartingButtons()
  {
    helpButton.gameObject.SetActive(false);
    
    superSkillInfoButton.gameObject.SetActive(false);
    countryButton.gameObject.SetActive(false);
    goodiesButton.gameObject.SetActive(false);
    competitionButton.gameObject.SetActive(false);
    
    trophyButton.gameObject.SetActive(false);
  }
  
  /// <summary>
  /// Used before opening windows. It hides the start buttons and disables player input, the score,
  /// the touch buttons, the coach message and the help object.
  /// </summary>
  public void DisableStartingControls()
  {
    DisableStartingButtons();

	player.enabled = false;
    Score.Instance.gameObject.SetActive(false);
    PlayerControl.Instance.HideTouchControlButtons();

    Singleton<CoachController>.Instance.DisableMessage();
    helpGameObject.SetActive(false);
  }

  /// <summary>
  /// The start buttons come back only outside competitions. Player input, score and touch buttons
  /// are re-enabled in every mode.
  /// </summary>
  public void EnableStartingControls()
  {
	if(currentCompetitionMode == CompetitionMode.None)
	{
	  helpButton.gameObject.SetActive(true);
      
      superSkillInfoButton.gameObject.SetActive(true);	    
	  countryButton.gameObject.SetActive(true);
	  goodiesButton.gameObject.SetActive(true);
	    
	  // The competition button needs a best result of at least 60 today, a superskill of at least
	  // 25 and at least one throw.
	  if(todaysBestResult >= 60f && 
	     player.superSkill >= 25f &&
	     throwNumber >= 1)
	  {
	    competitionButton.gameObject.SetActive(true);
	  }
	    
	  // The trophy button needs a nonzero league and a fetched ranking.
	  if(playersRankingLeague != 0 && playersRankingTopFetched)
	  {
        trophyButton.gameObject.SetActive(true);
	  }
	}

    player.enabled = true;
    
    Score.Instance.gameObject.SetActive(true);
    PlayerControl.Instance.ShowTouchControlButtons();
  }

  /// <summary>
  /// Measures the on-screen gap between the two run buttons' collider centres in millimetres. Only
  /// if it exceeds 26.5 mm does it move the left button toward the right one. Both buttons must
  /// exist in the scene.
  /// </summary>
  void OptimizeInitialRunButtonPositions()
  {
    var leftButton  = GameObject.Find("RunLeftFootButton");
    var rightButton = GameObject.Find("RunRightFootButton");
    
    Vector2 screenPointLeft  = Camera.main.WorldToScreenPoint(leftButton.collider.bounds.center);
    Vector2 screenPointRight = Camera.main.WorldToScreenPoint(rightButton.collider.bounds.center);

    Vector2 distanceVector   = screenPointRight-screenPointLeft;
    float   distancePx       = distanceVector.magnitude;
    float   distanceMm       = TouchScreenGestureReader.PixelsToMillimeters * distancePx;

    if(distanceMm > 26.5f)
    {
      // The excess is a fraction of the gap. Example: 31.8 mm gives 1 - 26.5 / 31.8 = 1/6, so
      // the left button moves a sixth of the world-space gap, which leaves 26.5 mm.
      float percentFromTarget = 
        1f-26.5f/distanceMm;
      
      // The shift is taken from transform positions, while the gap was measured between collider
      // centres. Only the left button moves.
      Vector3 moveVector = rightButton.transform.position - leftButton.transform.position;
      
      leftButton.transform.position += moveVector*percentFromTarget;
      
      // The cached screen positions are refreshed after the move.
      ReadButtonPositions();
    }
  }
  
  /// <summary>
  /// Sets buttonScale so the throw button is at most 15 mm wide and at most a quarter of the screen
  /// height. Example: 1280 px at 320 dpi gives 101.6 mm, a quarter of which is 25.4 mm. A 10 mm
  /// button then gives min(1.5, 2.54) = 1.5.
  /// </summary>
  public void SetButtonScale()
  {
    float screenHeightPx   = Screen.height;
    float referenceImageDp = Screen.dpi;
    
    // Unity reports a dpi of 0 when the device's value is unknown, so the scale falls back to 1.
    if(referenceImageDp == 0)
    {
      buttonScale = 1f;
      return;
    }
    
    // Pixels divided by dpi give inches, and 25.4 converts inches to millimetres.
    float screenHeightMm = (screenHeightPx/referenceImageDp)*25.4f;
    
    Vector3 bcenter = throwButton.collider.bounds.center;
    float   bextents= throwButton.collider.bounds.extents.x;
    
    Vector2 screenPointCenter  = Camera.main.WorldToScreenPoint(bcenter);
    // Measures from the collider centre to its right edge, using the x extent, which is half the
    // width, so the diameter is twice that.
    Vector2 screenPointEdge    = Camera.main.WorldToScreenPoint(bcenter + new Vector3(bextents, 0f, 0f));

    float   diameterPx         = 2f*(screenPointCenter-screenPointEdge).magnitude;
    float   diameterMm         = (diameterPx/referenceImageDp)*25.4f;

    buttonScale = Mathf.Min(15f / diameterMm, screenHeightMm/4f / diameterMm);
  }
  
  /// <summary>
  /// Caches the screen positions of the throw and run buttons. The local throwButton hides the
  /// field of the same name. A button that is not found is logged and its previous stored position
  /// is kept.
  /// </summary>
  public void ReadButtonPositions()
  {
    var throwButton     = GameObject.Find("ThrowButton");
    var leftStepButton  = GameObject.Find("RunLeftFootButton");
    var rightStepButton = GameObject.Find("RunRightFootButton");
    
    if(throwButton != null)
    {
      throwButtonPos = Camera.main.WorldToScreenPoint(throwButton.transform.position);
    }
    else
    {
      Debug.LogError("GameManager::ReadButtonPositions - throw button not found from scene while reading");
    }
      
    if(leftStepButton != null)
    {
      leftStepButtonPos = Camera.main.WorldToScreenPoint(leftStepButton.transform.position);
    }
    else
    {
      Debug.LogError("GameManager::ReadButtonPositions - left step button not found from scene while reading");
    }
      
    if(rightStepButton != null)
    {
      rightStepButtonPos = Camera.main.WorldToScreenPoint(rightStepButton.transform.position);
    }
    else
    {
      Debug.LogError("GameManager::ReadButtonPositions - right step button not found from scene while reading");
    }
  }

  /// <summary>
  /// In adjust mode, a raycast of up to 1000 units picks an object with an AdjustableControl child
  /// as the drag target and records its start position. Separately, any press while help is on asks
  /// the help to skip.
  /// </summary>
  void PressHandler(int fingerId, GestureInfo gestureInfo)
  {
    if(adjustingControls)
    {
      var ray = Camera.main.ScreenPointToRay(gestureInfo.LastTouch.position);
      
      RaycastHit hit;
      if(Physics.Raycast(ray, out hit, 1000f))
      {
        GameObject hitObject = hit.collider.gameObject;

        if(hitObject.transform.FindChild("AdjustableControl") != null)
        {
          dragUIItem = hitObject;
          dragStartPosition = hitObject.transform.position;
        }
      }
    }
    
    if(isHelpOn)
    {
      HelpController help = helpGameObject.GetComponent<HelpController>();
      
      if(help != null)
      {
        help.SetSkipPressed();
      }
    }
  }
  
  /// <summary>
  /// Forwards the release to an open country window, ends any drag, and releases and forgets the
  /// swipe button held by this finger.
  /// </summary>
  void ReleaseHandler(int fingerId, GestureInfo gestureInfo)
  {
    if(IsWindowActive(countrySelectionWindow))
    {
      countrySelectionWindow.ReleaseHandler(gestureInfo);
    }
    dragUIItem = null;
    
    if(lastSwipeButtons.ContainsKey(fingerId))
    {
      lastSwipeButtons[fingerId].GetComponent<tk2dUIItem>().Release();
      lastSwipeButtons.Remove(fingerId);
    }
  }
  
  /// <summary>
  /// In adjust mode, the dragged item follows the finger. Otherwise, sliding onto a different
  /// SwipeButton releases the finger's previous button and presses the new one. Staying on the same
  /// button, or moving onto empty space, changes nothing until release.
  /// </summary>
  void MoveHandler(int fingerId, GestureInfo gestureInfo)
  {
    if(adjustingControls)
    {
      if(dragUIItem)
      {
        var ray = Camera.main.ScreenPointToRay(gestureInfo.LastTouch.position);
        
        // Takes x and y from the point one unit along the touch ray. z stays at the drag start, so
        // the item keeps its depth.
        var posInWorld = ray.GetPoint(1f);
        
        var moveToPos = dragStartPosition;
        moveToPos.x = posInWorld.x;
        moveToPos.y = posInWorld.y;
        
        dragUIItem.transform.position = moveToPos;
      }
    }
    else
    {
      var ray = Camera.main.ScreenPointToRay(gestureInfo.LastTouch.position);
      
      RaycastHit hit;
      if(Physics.Raycast(ray, out hit, 1000f))
      {
        GameObject hitObject = hit.collider.gameObject;

        if(hitObject.transform.FindChild("SwipeButton") != null)
        {
          GameObject lastSwipeButton = null;
          if(lastSwipeButtons.ContainsKey(fingerId))
          {
            lastSwipeButton = lastSwipeButtons[fingerId];
          }
          
          if(hitObject != lastSwipeButton)
          {
            if(lastSwipeButton != null)
            {
              lastSwipeButton.GetComponent<tk2dUIItem>().Release();
            }
            // The press gets a tk2dUITouch built from the last touch's phase, finger, position and
            // deltas.
            hitObject.GetComponent<tk2dUIItem>().Press(new tk2dUITouch(gestureInfo.LastTouch.phase,
                                                                       gestureInfo.LastTouch.fingerId,
                                                                       gestureInfo.LastTouch.position,
                                                                       gestureInfo.LastTouch.deltaPosition,
                                                                       gestureInfo.LastTouch.deltaTime));
            // Remembers the pressed button per finger so a later move or release can release it.
            lastSwipeButtons[fingerId] = hitObject;
          }
        }
      }
    }
  }
  
  /// <summary>
  /// Destroys any existing instance and creates a new one on each call, so the window starts from
  /// the prefab's state. Destroy takes effect at the end of the frame.
  /// </summary>
  public void EnableSuperSkillInfoWindow()
  {
    if(superSkillInfoWindow != null)
    {
       Destroy(superSkillInfoWindow.gameObject);
       superSkillInfoWindow = null;
    }

    if(superSkillInfoWindow == null)
    {
      superSkillInfoWindow = Instantiate(superSkillInfoWindowPrefab) as SuperSkillWindowController;
      superSkillInfoWindow.gameObject.SetActive(false);  
      superSkillInfoWindow.transform.parent = centerCameraAnchor;
    }
    
    
       // Opens only when no result window is up and the player is not throwing. It then disables
       // play like the other openers, opens the window and shows ads.
       if(!IsWindowActive(superSkillInfoWindow)  && 
          !IsWindowActive(resultWindow)          &&
          !IsWindowActive(competitionResultWindow) &&
          player.GetCurrentThrowPhase() != PlayerControl.ThrowPhase.Throwing)
    {
      GA.API.Design.NewEvent("SuperskillInfo:ShowBasic", gameStartCount);

      player.enabled = false;
      Score.Instance.gameObject.SetActive(false);
      PlayerControl.Instance.HideTouchControlButtons();

      helpButton.gameObject.SetActive(false);

      Singleton<CoachController>.Instance.DisableMessage();
      helpGameObject.SetActive(false);
      
      superSkillInfoWindow.ActivateWindow();
      Singleton<AdManager>.Instance.ShowAds();
    }
  }
  
  public bool IsGameMenuOn()
  {
    return IsWindowActive(gameMenuWindow);
  }
  
  /// <summary>
  /// Acts only when neither the game menu nor the info window is in the middle of an operation. It
  /// closes the game menu, if open, and then opens the info window.
  /// </summary>
  public void EnableGameInfoWindow()
  {
    if(gameMenuWindow == null || gameMenuWindow.currentOperation == WindowController.WindowOperation.none)
    {
      if(gameInfoWindow == null || gameInfoWindow.currentOperation     == WindowController.WindowOperation.none)
      {
        if(IsWindowActive(gameMenuWindow))
        {
          gameMenuWindow.DeactivateWindow();
        }
        
        if(gameInfoWindow == null)
        {
          gameInfoWindow = Instantiate(gameInfoWindowPrefab) as GameInfoWindowController;
          gameInfoWindow.gameObject.SetActive(false);  
          gameInfoWindow.transform.parent = centerCameraAnchor;
        }
        gameInfoWindow.ActivateWindow();
      }
    }
  }
  
  /// <summary>
  /// The null check comes first, and a destroyed Unity object also compares equal to null.
  /// activeInHierarchy is false if any parent is inactive.
  /// </summary>
  public bool IsWindowActive(WindowController window)
  {
    return window != null && window.gameObject.activeInHierarchy;
  }
  
  /// <summary>
  /// Works as a back/menu toggle. Only the first open window in this order is closed, using
  /// Continue, or Cancel for competition and social provider. With none open, the game menu opens.
  /// </summary>
  public void EnableGameMenuWindow()
  {  
    if(IsWindowActive(gameMenuWindow))
    {
      gameMenuWindow.Continue();
    }
    else if(IsWindowActive(settingsWindow))
    {
      settingsWindow.Continue();
    }
    else if(IsWindowActive(languageWindow))
    {
      languageWindow.Continue();
    }
    else if(IsWindowActive(controlsAdjustWindow))
    {
      controlsAdjustWindow.Continue();
    }
    else if(IsWindowActive(superSkillInfoWindow))
    {
      superSkillInfoWindow.Continue();
    }
    else if(IsWindowActive(countrySelectionWindow))
    {
      countrySelectionWindow.Continue();
	}
	else if(IsWindowActive(gameInfoWindow))
	{
      gameInfoWindow.Continue();
    }
    else if(IsWindowActive(goodiesWindow))
    {
      goodiesWindow.Continue();
    }
    else if(IsWindowActive(competitionWindow))
    {
      competitionWindow.Cancel();
    }
    else if(IsWindowActive(trophiesWindow))
    {
      trophiesWindow.Continue();
    }
    else if(IsWindowActive(vitaminsReceivedWindow))
    {
      vitaminsReceivedWindow.Continue();
    }
	else if(IsWindowActive(socialProviderWindow))
    {
      socialProviderWindow.Cancel();
    }
    else
    {
      if(IsDebugLogging() && fpsCounter != null)
      {
      }

      // Opening the menu stops play and hides the coach and help. The touch and help buttons are
      // hidden after the window is activated.
      if(!IsWindowActive(gameMenuWindow))
      {
        player.enabled = false;
        Score.Instance.gameObject.SetActive(false);

        Singleton<CoachController>.Instance.DisableMessage();
        helpGameObject.SetActive(false);

        if(gameMenuWindow == null)
        {
          gameMenuWindow = Instantiate(gameMenuWindowPrefab) as GameMenuWindowController;
          gameMenuWindow.gameObject.SetActive(false);  
          gameMenuWindow.transform.parent = centerCameraAnchor;
        }
        gameMenuWindow.ActivateWindow();
        Singleton<AdManager>.Instance.ShowAds();
        
        PlayerControl.Instance.HideTouchControlButtons();
        helpButton.gameObject.SetActive(false);
      }
    }
  }
  
  /// <summary>
  /// Hides the game menu button and opens leaderboards through a coroutine, creating the window
  /// once.
  /// </summary>
  public void EnableLeaderboardsWindow()
  {
    if(leaderboardsWindow == null)
    {
      leaderboardsWindow = Instantiate(leaderboardsWindowPrefab) as ScoresWindowController;
      leaderboardsWindow.gameObject.SetActive(false);  
      leaderboardsWindow.transform.parent = centerCameraAnchor;
    }
    
    gameMenuButton.gameObject.SetActive(false);
    
    StartCoroutine(EnableLeaderboardsWindowRoutine());
  }
  
  /// <summary>
  /// If the result window is up, it closes first, and the coroutine waits for its move animation
  /// before the leaderboards appear.
  /// </summary>
  public IEnumerator EnableLeaderboardsWindowRoutine()
  {
    if(IsWindowActive(resultWindow))
    {
      resultWindow.DeactivateWindow();
      yield return new WaitForSeconds(resultWindow.moveAnimationTime);
    }
    
    leaderboardsWindow.ActivateWindow();
  }
  
  /// <summary>
  /// Restores controls and hides ads. Any running recording is stopped, and a new one starts only
  /// when recording is ready and enabled.
  /// </summary>
  public void ContinueAfterMenu()
  {
    EnableStartingControls();

    Singleton<AdManager>.Instance.HideAds();
    
    if(Everyplay.IsRecording())
    {
      StopEveryplayRecording();
    }

    if(isEveryplayReadyForRecording && IsRecordingEnabled())
    {
      StartEveryplayRecording();
    }
  }
  
  /// <summary>
  /// The country button is visible only when a country code is set.
  /// </summary>
  private void ActivateCountryButton()
  {
    if(PlayerCountryCode != null)
    {
      countryButton.gameObject.SetActive(true);
    }
    else
    {
      countryButton.gameObject.SetActive(false);
    }
  }
  
  public int GetLastRageThrowNumber()
  {
    return lastRageThrowNumber;
  }
  
  public int GetLastZenThrowNumber()
  {
    return lastZenThrowNumber;
  }
  
  /// <summary>
  /// Records the rage throw number and marks rage as seen. It enables bloom at zero intensity,
  /// hides the competition button and starts the bloom coroutine, which fades the intensity in and
  /// out.
  /// </summary>
  public void SetRageThrow()
  {
    wasRageOn = true;
    Score.Instance.SetRage();
    
    lastRageThrowNumber = throwNumber;
    
    bloomEffect.intensity = 0f;
    bloomEffect.enabled   = true;

    competitionButton.gameObject.SetActive(false);
    
    StartCoroutine(ControlRageBloomIntensity());
  }
  
  /// <summary>
  /// Zen counterpart of SetRageThrow, with its own intensity coroutine.
  /// </summary>
  public void SetZenThrow()
  {
    wasZenOn = true;
    Score.Instance.SetZen();
    
    lastZenThrowNumber = throwNumber;
    
    competitionButton.gameObject.SetActive(false);
    
    StartCoroutine(ControlZenIntensity());
  }
  
  /// <summary>
  /// After 0.1 s, bloom ramps from 0 to 0.25 over one second. For example, 0.4 s in gives 0.4 ×
  /// 0.25 = 0.1. It then holds, fades to zero over one second, resets the score text and disables
  /// bloom.
  /// </summary>
  IEnumerator ControlRageBloomIntensity()
  {
    yield return new WaitForSeconds(0.1f);
    
    float fadeInTime            = 1f;
    float fadeInStartTime       = Time.time;
    float rageTime              = 15f;
    
    float bloomMaxIntensity     = 0.25f;
    
    while(Time.time - fadeInStartTime < fadeInTime)
    {
      bloomEffect.intensity = Mathf.Min(Mathf.Lerp(0f, 1f, (Time.time-fadeInStartTime)/fadeInTime)*bloomMaxIntensity,bloomMaxIntensity);
      yield return true;
    }
    
    // The 15 s hold counts from the start of the fade-in. It ends early once a throw begins,
    // checked every 0.1 s.
    while(Time.time - fadeInStartTime < rageTime)
    {
      yield return new WaitForSeconds(0.1f);

      if(player.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Throwing)
      {
        break;
      }
    }
    
    float fadeOutStartTime      = Time.time;
    
    while(Time.time - fadeOutStartTime < fadeInTime)
    {
      bloomEffect.intensity = Mathf.Min(Mathf.Lerp(1f, 0f, (Time.time-fadeOutStartTime)/fadeInTime)*bloomMaxIntensity,bloomMaxIntensity);
      yield return true;
    }
    
    // If the score still shows the rage or zen label, it is replaced by the localized throw
    // prompt.
    if(Singleton<Score>.Instance.ShowingRage() ||
       Singleton<Score>.Instance.ShowingZen())
    {
      Singleton<Score>.Instance.SetText(STools.GetTextValue("Game_Throw!"));
    }
    
    bloomEffect.enabled = false;
  }
}
