/*
 * Runs the competition window, which SetWindow opens on one of three screens: a block when the
 * daily competition check fails, a search for a rival, or a rival already held in
 * gm.targetCompetitionEntry. The search, found and failed screens are coroutines that first hide
 * everything through DeactivateVisualizations, then switch on the sprites matching the player's
 * and the rival's thrower, gear and goodies. currentMode is the shared state: the search loop
 * polls it to stop waiting, and Update polls it to rebuild the window once login or vitamins lift
 * the block. Cancel and both start methods close through Continue, which hands back to
 * GameManager.
 */
using System.Collections;
using UnityEngine;

public class CompetitionWindowController : WindowController
{
    /// <summary>
    /// Cached by SetWindow; Update's NomoreCompetitions check, the routines and the start methods
    /// read it, so SetWindow has to run first.
    /// </summary>
    private GameManager gm;
    /// <summary>
    /// Exactly one of these two is active after SetWindow: nomoreContent on the blocked screen,
    /// normalContent otherwise.
    /// </summary>
    public GameObject normalContent;
    public GameObject nomoreContent;
    /// <summary>
    /// Each pose (ranting while searching, ready, disappointed) has one object per thrower type;
    /// the routines switch on only the one matching currentThrowerType, and
    /// DeactivateVisualizations hides them all.
    /// </summary>
    public GameObject basicThrowerRanting;
    public GameObject strongThrowerRanting;
    public GameObject fastThrowerRanting;
    /// <summary>
    /// Rival poses, chosen from the entry's "tt" value rather than from the player's thrower.
    /// </summary>
    public GameObject basicCompetitorReady;
    public GameObject strongCompetitorReady;
    public GameObject fastCompetitorReady;
    public GameObject basicThrowerReady;
    public GameObject strongThrowerReady;
    public GameObject fastThrowerReady;
    public GameObject basicThrowerDisappointed;
    public GameObject strongThrowerDisappointed;
    public GameObject fastThrowerDisappointed;
    /// <summary>
    /// Rival javelin sprites, chosen from the entry's "jt" value; the player side has no javelin
    /// sprite on this screen.
    /// </summary>
    public GameObject competitorBasicJavelin;
    public GameObject competitorAdvancedJavelin;
    public GameObject competitorProJavelin;
    public GameObject competitorSuperJavelin;
    /// <summary>
    /// Shoe and goodie sprites for each side: the player's come from gm, the rival's from the
    /// entry's "st", "r" and "z" data.
    /// </summary>
    public GameObject playerBasicShoes;
    public GameObject playerAdvancedShoes;
    public GameObject playerProShoes;
    public GameObject playerSuperShoes;
    public GameObject playerRage;
    public GameObject playerZen;
    public GameObject competitorBasicShoes;
    public GameObject competitorAdvancedShoes;
    public GameObject competitorProShoes;
    public GameObject competitorSuperShoes;
    public GameObject competitorRage;
    public GameObject competitorZen;
    /// <summary>
    /// On the search, found and failed screens exactly one of these three buttons is shown.
    /// </summary>
    public GameObject startButton;
    public GameObject startAloneButton;
    public GameObject disabledStartButton;
    public tk2dTextMesh searchingCompetitorText;
    public tk2dTextMesh searchFailedText;
    public tk2dTextMesh competitorFoundText;
    public GameObject friendVisualization;
    /// <summary>
    /// Each name has two renderers: the tk2d mesh normally, the system-font TextMesh when the tk2d
    /// font lacks characters in the name; only one is turned on.
    /// </summary>
    public tk2dTextMesh competitorNameText;
    public TextMesh competitorNameSysfont;
    public tk2dTextMesh playerNameText;
    public TextMesh playerNameSysfont;
    public tk2dTextMesh competitorSuperSkillText;
    public tk2dTextMesh playerSuperSkillText;
    public SpriteRenderer playerCountryFlag;
    public SpriteRenderer competitorCountryFlag;

    public CompetitionWindowController.CompetitionWindowMode currentMode;

    /// <summary>
    /// Called each time the window opens and again by RefreshWindowRoutine; it re-evaluates the
    /// block, so a refresh after login lands on the normal screen.
    /// </summary>
    public void SetWindow()
    {
        this.ActivateWindow();
        this.gm = Singleton<GameManager>.Instance;
        this.gm.SetSysfontShader(this.playerNameSysfont);
        // Blocked only when the player is neither logged in nor has vitamins received, and either
        // five or more competitions were played today or PlayerControl.Calc of the count with
        // tccut differs from tcccs. E.g. logged out, no vitamins and a count of 5 gives the block
        // whatever Calc returns; a logged-in player is never blocked.
        if ((!this.gm.IsPlayerLoggedIn(true) && !this.gm.AreVitaminsReallyReceived()) && (this.gm.todaysCompetitionCount >= 5 || PlayerControl.Calc((float) this.gm.todaysCompetitionCount, this.gm.tccut) != this.gm.tcccs))
        {
            this.currentMode = CompetitionWindowController.CompetitionWindowMode.NomoreCompetitions;
            this.nomoreContent.SetActive(true);
            this.normalContent.SetActive(false);

            // Analytics event for each time the block is shown, carrying the game start count.
            GA.API.Design.NewEvent("Competition:NomoreCompetitions", Singleton<GameManager>.Instance.gameStartCount);
        }
        else
        {
            this.nomoreContent.SetActive(false);
            this.normalContent.SetActive(true);
            // A null entry means no rival is held yet, so a search starts; a held entry is shown
            // again without fetching.
            if (this.gm.targetCompetitionEntry == null)
            {
                this.currentMode = CompetitionWindowController.CompetitionWindowMode.SearchingCompetitor;
                this.StartCoroutine(this.CompetitorSearchRoutine());
            }
            else
            {
                this.currentMode = CompetitionWindowController.CompetitionWindowMode.CompetitorFound;
                this.StartCoroutine(this.CompetitorFoundRoutine());
            }
        }
    }

    private void Update()
    {
        // Any of the three keys closes the window on every screen; during a search this sets
        // currentMode to None, which ends the polling loop.
        if ((Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)) || Input.GetKeyDown(KeyCode.Escape))
        {
            this.Continue();
        }
        
        // Polled every frame while blocked, so logging in or receiving vitamins elsewhere rebuilds
        // this window without the player reopening it.
        if (currentMode == CompetitionWindowMode.NomoreCompetitions)
        {
            if (gm.IsPlayerLoggedIn(true) || gm.AreVitaminsReallyReceived())
            {
                // RefreshWindowRoutine sets currentMode to None before its first yield, so this
                // branch starts only one refresh instead of one per frame.
                StartCoroutine(RefreshWindowRoutine());
            }
        }
    }

    private IEnumerator RefreshWindowRoutine()
    {
        currentMode = CompetitionWindowMode.None;
        // Slides out, waits the slide time, rebuilds through SetWindow, then slides back in from
        // wherever the transform now is.
        StartCoroutine(MoveWindow(this.transform.localPosition, inactivatedTargetPosition, true, moveAnimationTime, true));
        yield return new WaitForSeconds(moveAnimationTime);
        SetWindow();
        StartCoroutine(MoveWindow(this.transform.localPosition, activatedTargetPosition, true, moveAnimationTime, true));
    }

    public void Cancel()
    {
        // Dropping the held rival makes the next SetWindow search for a new one instead of showing
        // this rival again.
        Singleton<GameManager>.Instance.targetCompetitionEntry = null;
        Continue();
    }

    public void Continue()
    {
        // Clearing the mode also stops a running CompetitorSearchRoutine at its next poll.
        this.currentMode = CompetitionWindowController.CompetitionWindowMode.None;
        this.DeactivateWindow();
        Singleton<GameManager>.Instance.ContinueAfterMenu();
    }

    public void StartCompetition()
    {
        // The InitCompetition flag is the only difference from StartAlone: false here, true there.
        this.gm.InitCompetition(false);
        Continue();
    }

    public void StartAlone()
    {
        this.gm.InitCompetition(true);
        Continue();
    }

    /// <summary>
    /// Hides every sprite, text and button of the normal screen so each routine starts blank and
    /// shows only what it turns on; an object added to the screen must also be hidden here, or it
    /// stays visible from the previous screen.
    /// </summary>
    private void DeactivateVisualizations()
    {
        this.basicThrowerRanting.SetActive(false);
        this.strongThrowerRanting.SetActive(false);
        this.fastThrowerRanting.SetActive(false);
        this.basicCompetitorReady.SetActive(false);
        this.strongCompetitorReady.SetActive(false);
        this.fastCompetitorReady.SetActive(false);
        this.basicThrowerReady.SetActive(false);
        this.strongThrowerReady.SetActive(false);
        this.fastThrowerReady.SetActive(false);
        this.basicThrowerDisappointed.SetActive(false);
        this.strongThrowerDisappointed.SetActive(false);
        this.fastThrowerDisappointed.SetActive(false);
        this.competitorBasicJavelin.SetActive(false);
        this.competitorAdvancedJavelin.SetActive(false);
        this.competitorProJavelin.SetActive(false);
        this.competitorSuperJavelin.SetActive(false);
        this.searchingCompetitorText.gameObject.SetActive(false);
        this.searchFailedText.gameObject.SetActive(false);
        this.startButton.SetActive(false);
        this.startAloneButton.SetActive(false);
        this.disabledStartButton.SetActive(false);
        this.playerNameText.gameObject.SetActive(false);
        this.playerNameSysfont.gameObject.SetActive(false);
        this.competitorNameText.gameObject.SetActive(false);
        this.competitorNameSysfont.gameObject.SetActive(false);
        this.competitorFoundText.gameObject.SetActive(false);
        this.playerBasicShoes.SetActive(false);
        this.playerAdvancedShoes.SetActive(false);
        this.playerProShoes.SetActive(false);
        this.playerSuperShoes.SetActive(false);
        this.playerRage.SetActive(false);
        this.playerZen.SetActive(false);
        this.competitorBasicShoes.SetActive(false);
        this.competitorAdvancedShoes.SetActive(false);
        this.competitorProShoes.SetActive(false);
        this.competitorSuperShoes.SetActive(false);
        this.competitorRage.SetActive(false);
        this.competitorZen.SetActive(false);
        this.playerCountryFlag.gameObject.SetActive(false);
        this.competitorCountryFlag.gameObject.SetActive(false);
        this.playerSuperSkillText.gameObject.SetActive(false);
        this.competitorSuperSkillText.gameObject.SetActive(false);
        this.friendVisualization.SetActive(false);
    }

    private IEnumerator CompetitorSearchRoutine()
    {
        this.DeactivateVisualizations();
        this.searchingCompetitorText.gameObject.SetActive(true);
        if (this.gm.currentThrowerType == GameManager.ThrowerType.BasicThrower)
        {
            this.basicThrowerRanting.SetActive(true);
        }
        else if (this.gm.currentThrowerType == GameManager.ThrowerType.StrongThrower)
        {
            this.strongThrowerRanting.SetActive(true);
        }
        else if (this.gm.currentThrowerType == GameManager.ThrowerType.FastThrower)
        {
            this.fastThrowerRanting.SetActive(true);
        }
        this.disabledStartButton.SetActive(true);
        // Start of the search, used below to keep the failure screen from appearing in under 1.5
        // seconds.
        float startTime = Time.time;
        // A fetch already running, e.g. one left from a window closed mid-search, is waited on
        // rather than started twice.
        if (!this.gm.IsFetchingCompetitor())
        {
            this.gm.FetchCompetitor();
        }
        // Polls every 0.2 s; ends when the fetch finishes or when Continue or a refresh moves
        // currentMode off SearchingCompetitor.
        while (this.gm.IsFetchingCompetitor() && this.currentMode == CompetitionWindowController.CompetitionWindowMode.SearchingCompetitor)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // A window closed while the fetch still runs shows nothing; opening it again waits anew.
        if (this.gm.IsFetchingCompetitor())
        {
            yield break;
        }
        // The found routine also runs when the loop ended because the mode changed, as long as the
        // fetch ended and did not fail.
        if (!this.gm.FetchingCompetitorFailed())
        {
            StartCoroutine(this.CompetitorFoundRoutine());
        }
        else
        {
            this.currentMode = CompetitionWindowController.CompetitionWindowMode.CommunicationFailed;
            // Pads the failure to at least 1.5 s after the search began: a failure at 0.4 s waits
            // another 1.1 s, one at 2 s shows at once.
            if ((Time.time - startTime) < 1.5f)
            {
                yield return new WaitForSeconds(1.5f - (Time.time - startTime));
            }
            this.StartCoroutine(this.FetchFailedRoutine());
        }
    }

    /// <summary>
    /// Needs gm.targetCompetitionEntry to be set, since the appdata reads below dereference it. It
    /// never yields before its end, so StartCoroutine builds the whole screen at once.
    /// </summary>
    private IEnumerator CompetitorFoundRoutine()
    {
        this.DeactivateVisualizations();
        if (this.gm.currentThrowerType == GameManager.ThrowerType.BasicThrower)
        {
            this.basicThrowerReady.SetActive(true);
        }
        else if (this.gm.currentThrowerType == GameManager.ThrowerType.StrongThrower)
        {
            this.strongThrowerReady.SetActive(true);
        }
        else if (this.gm.currentThrowerType == GameManager.ThrowerType.FastThrower)
        {
            this.fastThrowerReady.SetActive(true);
        }
        if (this.gm.currentShoeType == GameManager.ShoeType.BasicShoes)
        {
            this.playerBasicShoes.SetActive(true);
        }
        else if (this.gm.currentShoeType == GameManager.ShoeType.AdvancedShoes)
        {
            this.playerAdvancedShoes.SetActive(true);
        }
        else if (this.gm.currentShoeType == GameManager.ShoeType.ProShoes)
        {
            this.playerProShoes.SetActive(true);
        }
        else if (this.gm.currentShoeType == GameManager.ShoeType.SuperShoes)
        {
            this.playerSuperShoes.SetActive(true);
        }
        if (this.gm.isRageGoodieEnabled)
        {
            this.playerRage.SetActive(true);
        }
        if (this.gm.isZenGoodieEnabled)
        {
            this.playerZen.SetActive(true);
        }

        this.playerSuperSkillText.gameObject.SetActive(true);
        // Label then rounded skill, e.g. a superSkill of 49.6 shows the label followed by 50; the
        // rival's text below puts the number first.
        this.playerSuperSkillText.text = LanguageManager.Instance.GetTextValue("Game_Superskill") + " " + Mathf.RoundToInt(gm.player.superSkill);

        playerCountryFlag.gameObject.SetActive(true);
        playerCountryFlag.sprite = Singleton<GameManager>.Instance.GetCountryFlagSprite(gm.PlayerCountryCode);

        // The rival's gear comes from the entry's app data as boxed values: the types are stored
        // as long and "ss" as a number, whole (long) or not (double).
        GameManager.ThrowerType competitorThrowerType = (GameManager.ThrowerType)((long)this.gm.targetCompetitionEntry.GetAppdataObject("tt"));
        GameManager.JavelinType competitorJavelinType = (GameManager.JavelinType)((long)this.gm.targetCompetitionEntry.GetAppdataObject("jt"));
        GameManager.ShoeType competitorShoeType = (GameManager.ShoeType)((long)this.gm.targetCompetitionEntry.GetAppdataObject("st"));
        bool competitorRageEnabled = false;
        bool competitorZenEnabled = false;
        string competitorCountryCode = this.gm.targetCompetitionEntry.GetAppdataString("cc");
        // Convert.ToSingle accepts either box, whereas a direct (float) cast would throw on a
        // boxed long or double.
        float competitorSuperSkill = System.Convert.ToSingle(this.gm.targetCompetitionEntry.GetAppdataObject("ss"));
        // Rage and zen count as on whenever the key is present; its value is not read.
        if (this.gm.targetCompetitionEntry.appData.ContainsKey("r"))
        {
            competitorRageEnabled = true;
        }
        if (this.gm.targetCompetitionEntry.appData.ContainsKey("z"))
        {
            competitorZenEnabled = true;
        }
        // A type value outside these branches leaves that rival slot without a sprite; the javelin
        // and shoe chains work the same way.
        if (competitorThrowerType == GameManager.ThrowerType.BasicThrower)
        {
            this.basicCompetitorReady.SetActive(true);
        }
        else if (competitorThrowerType == GameManager.ThrowerType.StrongThrower)
        {
            this.strongCompetitorReady.SetActive(true);
        }
        else if (competitorThrowerType == GameManager.ThrowerType.FastThrower)
        {
            this.fastCompetitorReady.SetActive(true);
        }
        if (competitorJavelinType == GameManager.JavelinType.BasicJavelin)
        {
            this.competitorBasicJavelin.SetActive(true);
        }
        else if (competitorJavelinType == GameManager.JavelinType.AdvancedJavelin)
        {
            this.competitorAdvancedJavelin.SetActive(true);
        }
        else if (competitorJavelinType == GameManager.JavelinType.ProJavelin)
        {
            this.competitorProJavelin.SetActive(true);
        }
        else if (competitorJavelinType == GameManager.JavelinType.SuperJavelin)
        {
            this.competitorSuperJavelin.SetActive(true);
        }
        if (competitorShoeType == GameManager.ShoeType.BasicShoes)
        {
            this.competitorBasicShoes.SetActive(true);
        }
        else if (competitorShoeType == GameManager.ShoeType.AdvancedShoes)
        {
            this.competitorAdvancedShoes.SetActive(true);
        }
        else if (competitorShoeType == GameManager.ShoeType.ProShoes)
        {
            this.competitorProShoes.SetActive(true);
        }
        else if (competitorShoeType == GameManager.ShoeType.SuperShoes)
        {
            this.competitorSuperShoes.SetActive(true);
        }
        if (competitorRageEnabled)
        {
            this.competitorRage.SetActive(true);
        }
        if (competitorZenEnabled)
        {
            this.competitorZen.SetActive(true);
        }

        competitorCountryFlag.gameObject.SetActive(true);
        competitorCountryFlag.sprite = Singleton<GameManager>.Instance.GetCountryFlagSprite(competitorCountryCode);

        competitorSuperSkillText.gameObject.SetActive(true);
        competitorSuperSkillText.text = Mathf.RoundToInt(competitorSuperSkill) + " " + LanguageManager.Instance.GetTextValue("Game_Superskill");

        this.startButton.SetActive(true);
        // The player's name goes through TrimName both for the font check and for display; the
        // rival's name below is used as stored.
        if (this.playerNameText.HasUnsupportedCharacters(this.gm.TrimName(this.gm.PlayerName)))
        {
            this.playerNameSysfont.text = this.gm.TrimName(this.gm.PlayerName);
            this.playerNameSysfont.gameObject.SetActive(true);
        }
        else
        {
            this.playerNameText.text = this.gm.TrimName(this.gm.PlayerName);
            this.playerNameText.gameObject.SetActive(true);
        }

        // The friend marker is picked by the rival's playerId.
        if (this.gm.IsFriend(gm.targetCompetitionEntry.playerId))
        {
            this.friendVisualization.SetActive(true);
        }
        if (this.competitorNameText.HasUnsupportedCharacters(gm.targetCompetitionEntry.playerName))
        {
            this.competitorNameSysfont.text = gm.targetCompetitionEntry.playerName;
            this.competitorNameSysfont.gameObject.SetActive(true);
        }
        else
        {
            this.competitorNameText.text = gm.targetCompetitionEntry.playerName;
            this.competitorNameText.gameObject.SetActive(true);
        }
        this.competitorFoundText.text = "Play with " + gm.targetCompetitionEntry.playerName + " for 50 super skill!?!";
        this.competitorFoundText.gameObject.SetActive(true);
        yield break;
    }

    /// <summary>
    /// Failure screen: the disappointed pose, the failure text, and a start-alone button only when
    /// debug logging is on, otherwise the disabled start button.
    /// </summary>
    private IEnumerator FetchFailedRoutine()
    {
        this.DeactivateVisualizations();
        if (this.gm.currentThrowerType == GameManager.ThrowerType.BasicThrower)
        {
            this.basicThrowerDisappointed.SetActive(true);
        }
        else if (this.gm.currentThrowerType == GameManager.ThrowerType.StrongThrower)
        {
            this.strongThrowerDisappointed.SetActive(true);
        }
        else if (this.gm.currentThrowerType == GameManager.ThrowerType.FastThrower)
        {
            this.fastThrowerDisappointed.SetActive(true);
        }
        this.searchFailedText.gameObject.SetActive(true);
        if (this.gm.IsDebugLogging())
        {
            this.startAloneButton.SetActive(true);
        }
        else
        {
            this.disabledStartButton.SetActive(true);
        }
        yield break;
    }

    /// <summary>
    /// Clears the social provider, starts login with the competition window as the one to return
    /// to, and closes this window with DeactivateWindow rather than Continue, so ContinueAfterMenu
    /// is not called here.
    /// </summary>
    private void LoginPlayer()
    {
        this.gm.socialProvider = GameManager.SocialProvider.None;
        this.gm.LoginPlayer(SocialProviderWindowController.NextWindow.CompetitionWindow);
        this.DeactivateWindow();
    }

    /// <summary>
    /// The goodies window is enabled before this window closes, then opened on its vitamins menu
    /// through the competition-window path.
    /// </summary>
    private void ShowVitaminsMenu()
    {
        this.gm.EnableGoodiesWindow();
        this.DeactivateWindow();
        this.gm.goodiesWindow.ShowVitaminsMenuViaCompetitionWindow();
    }

    /// <summary>
    /// Of these, only SearchingCompetitor (search loop) and NomoreCompetitions (Update) are tested
    /// here; the other values record which screen is up.
    /// </summary>
    public enum CompetitionWindowMode
    {
        None,
        SearchingCompetitor,
        CommunicationFailed,
        NoCompetitorsFound,
        CompetitorFound,
        NomoreCompetitions
    }
}
