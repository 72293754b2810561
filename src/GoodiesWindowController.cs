/*
 * Runs a sliding menu window where the player views and switches equipment and perks, each
 * unlocked once the player's rounded superSkill reaches a threshold. Every page change goes
 * through ShowGoodiesMenuRoutine. It slides the window up, hides all content panels, lets one
 * _Set…Menu method enable its panel and set buttons and texts from GameManager state, then slides
 * the window back. Activate and Disable handlers write the choice into the GameManager singleton,
 * return to the parent page and save; vitamins instead start an in-app purchase.
 * AreNewGoodiesAvailable tells other code whether a skill increase crossed a threshold for an item
 * the player does not yet hold. OnEnable resets the window to the top-level page and may swap in
 * the development thresholds.
 */
using System.Collections;
using UnityEngine;

public class GoodiesWindowController : WindowController
{
    /// <summary>
    /// Pages the window can show. Clothes selects the shoes list page, and each item-named value
    /// selects that item's detail page with its activate buttons.
    /// </summary>
    public enum GoodieWindowMode
    {
        TopLevel,
        PlayerGoodies,
        MentalGoodies,
        Javelins,
        Clothes,
        Rage,
        Zen,
        BasicJavelin,
        AdvancedJavelin,
        ProJavelin,
        SuperJavelin,
        BasicShoes,
        AdvancedShoes,
        ProShoes,
        SuperShoes,
        BasicThrower,
        StrongThrower,
        FastThrower,
        GrandStand,
        Vitamins
    }

    /// <summary>
    /// Set to TopLevel in OnEnable. The page switch routine receives its target mode as an argument
    /// instead of reading this field.
    /// </summary>
    private GoodiesWindowController.GoodieWindowMode currentMode;
    /// <summary>
    /// Each content GameObject is the root of one page. DisableContents turns every one of them
    /// off, so a page added here must also be added there or it stays visible under the next page.
    /// </summary>
    public GameObject topLevelContent;
    public GameObject playerGoodiesContent;
    /// <summary>
    /// Rows of the list pages. When its list page is built, each row gets a skill and threshold
    /// pair through SetAvailability and an equipped flag through SetEnabledVisualization.
    /// </summary>
    public GoodieLineController basicThrowerGoodieLine;
    public GoodieLineController strongThrowerGoodieLine;
    public GoodieLineController fastThrowerGoodieLine;
    public GameObject mentalGoodiesContent;
    public GoodieLineController rageGoodieLine;
    public GoodieLineController grandStandGoodieLine;
    public GoodieLineController zenGoodieLine;
    public GoodieLineController vitaminsGoodieLine;
    public GameObject javelinsGoodiesContent;
    public GoodieLineController basicJavelinGoodieLine;
    public GoodieLineController advancedJavelinGoodieLine;
    public GoodieLineController proJavelinGoodieLine;
    public GoodieLineController superJavelinGoodieLine;
    public GameObject shoesGoodiesContent;
    public GoodieLineController basicShoesGoodieLine;
    public GoodieLineController advancedShoesGoodieLine;
    public GoodieLineController proShoesGoodieLine;
    public GoodieLineController superShoesGoodieLine;
    public GameObject rageContent;
    /// <summary>
    /// A detail page holds up to three buttons: activate, a greyed activate shown while locked or
    /// equipped, and, for the on/off perks, a disable button. The page's _Set…Menu method chooses
    /// which of them are active.
    /// </summary>
    public GameObject activateRageButton;
    public GameObject disabledActivateRageButton;
    public GameObject disableRageButton;
    /// <summary>
    /// Receives the localized "Goodies_Activation Rule" text formatted with the page's threshold
    /// each time the page is built.
    /// </summary>
    public tk2dTextMesh rageActivationRuleText;
    public GameObject zenContent;
    public GameObject activateZenButton;
    public GameObject disabledActivateZenButton;
    public GameObject disableZenButton;
    public tk2dTextMesh zenActivationRuleText;
    public GameObject vitaminsContent;
    public GameObject activateVitaminsButton;
    public GameObject disabledActivateVitaminsButton;
    public tk2dTextMesh vitaminsActivationRuleText;
    /// <summary>
    /// Read only by BackFromVitaminsMenu. Each of the two vitamins entry points sets it before the
    /// page opens.
    /// </summary>
    private bool cameFromCompetitionWindow;
    public GameObject basicJavelinContent;
    public GameObject activateBasicJavelinButton;
    public GameObject disabledActivateBasicJavelinButton;
    public tk2dTextMesh basicJavelinActivationRuleText;
    public GameObject advancedJavelinContent;
    public GameObject activateAdvancedJavelinButton;
    public GameObject disabledActivateAdvancedJavelinButton;
    public tk2dTextMesh advancedJavelinActivationRuleText;
    public GameObject proJavelinContent;
    public GameObject activateProJavelinButton;
    public GameObject disabledActivateProJavelinButton;
    public tk2dTextMesh proJavelinActivationRuleText;
    public GameObject superJavelinContent;
    public GameObject activateSuperJavelinButton;
    public GameObject disabledActivateSuperJavelinButton;
    public tk2dTextMesh superJavelinActivationRuleText;
    public GameObject basicShoesContent;
    public GameObject activateBasicShoesButton;
    public GameObject disabledActivateBasicShoesButton;
    public tk2dTextMesh basicShoesActivationRuleText;
    public GameObject advancedShoesContent;
    public GameObject activateAdvancedShoesButton;
    public GameObject disabledActivateAdvancedShoesButton;
    public tk2dTextMesh advancedShoesActivationRuleText;
    public GameObject proShoesContent;
    public GameObject activateProShoesButton;
    public GameObject disabledActivateProShoesButton;
    public tk2dTextMesh proShoesActivationRuleText;
    public GameObject superShoesContent;
    public GameObject activateSuperShoesButton;
    public GameObject disabledActivateSuperShoesButton;
    public tk2dTextMesh superShoesActivationRuleText;
    public GameObject basicThrowerContent;
    public GameObject activateBasicThrowerButton;
    public GameObject disabledActivateBasicThrowerButton;
    public tk2dTextMesh basicThrowerActivationRuleText;
    public GameObject strongThrowerContent;
    public GameObject activateStrongThrowerButton;
    public GameObject disabledActivateStrongThrowerButton;
    public tk2dTextMesh strongThrowerActivationRuleText;
    public GameObject fastThrowerContent;
    public GameObject activateFastThrowerButton;
    public GameObject disabledActivateFastThrowerButton;
    public tk2dTextMesh fastThrowerActivationRuleText;
    public GameObject grandStandContent;
    public GameObject activateGrandStandButton;
    public GameObject disabledActivateGrandStandButton;
    public GameObject disableGrandStandButton;
    public tk2dTextMesh grandStandActivationRuleText;
    /// <summary>
    /// Unlock thresholds in skill points. Each is compared with the player's superSkill rounded to
    /// an integer, and a goodie counts as unlocked once the rounded value is greater than or equal
    /// to it. Example with rage at 370: Mathf.RoundToInt rounds halves to the even integer, so
    /// 369.5 becomes 370 and unlocks, while 369.4 becomes 369 and does not.
    /// </summary>
    public int basicShoesActivationLimit = 160;
    public int advancedJavelinActivationLimit = 260;
    public int rageActivationLimit = 370;
    public int advancedShoesActivationLimit = 500;
    public int proShoesActivationLimit = 600;
    public int proJavelinActivationLimit = 700;
    public int strongThrowerActivationLimit = 800;
    public int grandStandActivationLimit = 1000;
    public int fastThrowerActivationLimit = 2000;
    public int zenActivationLimit = 3000;
    public int superShoesActivationLimit = 4000;
    public int superJavelinActivationLimit = 6000;
    /// <summary>
    /// The *DevLimit values replace the thresholds above in OnEnable. This happens only when this
    /// flag is set and GameManager also reports debug logging; otherwise the dev values have no
    /// effect.
    /// </summary>
    public bool useDevelopmentLimits = true;
    public int basicShoesDevLimit = 16;
    public int advancedJavelinDevLimit = 26;
    public int rageDevLimit = 60;
    public int advancedShoesDevLimit = 100;
    public int proShoesDevLimit = 120;
    public int proJavelinDevLimit = 160;
    public int strongThrowerDevLimit = 180;
    public int grandStandDevLimit = 200;
    public int fastThrowerDevLimit = 210;
    public int zenDevLimit = 220;
    public int superShoesDevLimit = 230;
    public int superJavelinDevLimit = 250;
    /// <summary>
    /// Starting price text. It is overwritten with the store's price string each time the mental
    /// list or the vitamins page is built.
    /// </summary>
    private string vitaminsPrice = "$4.99";

    /// <summary>
    /// Runs each time the window object is enabled, so reopening always starts on the top-level
    /// page without the slide transition. The threshold swap writes into the public fields and is
    /// never undone, so the release values stay replaced for the lifetime of this component.
    /// Example: rageActivationLimit 370 becomes rageDevLimit 60.
    /// </summary>
    private void OnEnable()
    {
        this.DisableContents();
        this.topLevelContent.SetActive(true);
        this.currentMode = GoodiesWindowController.GoodieWindowMode.TopLevel;
        if (Singleton<GameManager>.Instance.IsDebugLogging() && this.useDevelopmentLimits)
        {
            this.basicShoesActivationLimit = this.basicShoesDevLimit;
            this.advancedJavelinActivationLimit = this.advancedJavelinDevLimit;
            this.rageActivationLimit = this.rageDevLimit;
            this.advancedShoesActivationLimit = this.advancedShoesDevLimit;
            this.proShoesActivationLimit = this.proShoesDevLimit;
            this.proJavelinActivationLimit = this.proJavelinDevLimit;
            this.strongThrowerActivationLimit = this.strongThrowerDevLimit;
            this.grandStandActivationLimit = this.grandStandDevLimit;
            this.fastThrowerActivationLimit = this.fastThrowerDevLimit;
            this.zenActivationLimit = this.zenDevLimit;
            this.superShoesActivationLimit = this.superShoesDevLimit;
            this.superJavelinActivationLimit = this.superJavelinDevLimit;
        }
    }

    /// <summary>
    /// Escape is polled every frame while this component is enabled, so it closes the window even
    /// in the middle of a page slide. Unity also reports the Android back button as Escape.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.Continue();
        }
    }

    /// <summary>
    /// Returns true when the rounded skill went from below a threshold to at or above it, for an
    /// item the player does not already hold or exceed. The checks run in a fixed order and return
    /// at the first hit. If the new rounded value is not above the old one, nothing can be crossed
    /// and the result is false. Example: old 255.2 rounds to 255 and new 261.7 rounds to 262, which
    /// crosses advancedJavelin 260. The result is true while the javelin is still BasicJavelin.
    /// </summary>
    public bool AreNewGoodiesAvailable(float newSuperSkill, float oldSuperSkill)
    {
        // GameManager is read once here and used for every ownership test below.
        GameManager instance = Singleton<GameManager>.Instance;
        if (Mathf.RoundToInt(newSuperSkill) >= this.rageActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.rageActivationLimit && !instance.isRageGoodieEnabled)
        {
            return true;
        }
        // Javelin checks count a tier as new only while the current javelin is below it. The pro
        // check accepts basic or advanced, and the super check accepts basic, advanced or pro.
        if (Mathf.RoundToInt(newSuperSkill) >= this.advancedJavelinActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.advancedJavelinActivationLimit && instance.currentJavelinType == GameManager.JavelinType.BasicJavelin)
        {
            return true;
        }
        if (Mathf.RoundToInt(newSuperSkill) >= this.proJavelinActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.proJavelinActivationLimit && (instance.currentJavelinType == GameManager.JavelinType.BasicJavelin || instance.currentJavelinType == GameManager.JavelinType.AdvancedJavelin))
        {
            return true;
        }
        if (Mathf.RoundToInt(newSuperSkill) >= this.superJavelinActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.superJavelinActivationLimit && (instance.currentJavelinType == GameManager.JavelinType.BasicJavelin || instance.currentJavelinType == GameManager.JavelinType.AdvancedJavelin || instance.currentJavelinType == GameManager.JavelinType.ProJavelin))
        {
            return true;
        }
        // Shoe checks treat ShoeType.None as the lowest tier, so basic shoes count as new only
        // while no shoes are worn.
        if (Mathf.RoundToInt(newSuperSkill) >= this.basicShoesActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.basicShoesActivationLimit && instance.currentShoeType == GameManager.ShoeType.None)
        {
            return true;
        }
        if (Mathf.RoundToInt(newSuperSkill) >= this.advancedShoesActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.advancedShoesActivationLimit && (instance.currentShoeType == GameManager.ShoeType.None || instance.currentShoeType == GameManager.ShoeType.BasicShoes))
        {
            return true;
        }
        if (Mathf.RoundToInt(newSuperSkill) >= this.proShoesActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.proShoesActivationLimit && (instance.currentShoeType == GameManager.ShoeType.None || instance.currentShoeType == GameManager.ShoeType.BasicShoes || instance.currentShoeType == GameManager.ShoeType.AdvancedShoes))
        {
            return true;
        }
        if (Mathf.RoundToInt(newSuperSkill) >= this.superShoesActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.superShoesActivationLimit && (instance.currentShoeType == GameManager.ShoeType.None || instance.currentShoeType == GameManager.ShoeType.BasicShoes || instance.currentShoeType == GameManager.ShoeType.AdvancedShoes || instance.currentShoeType == GameManager.ShoeType.ProShoes))
        {
            return true;
        }
        // The strong thrower counts as new only while the basic thrower is active. The fast
        // thrower check below accepts any type other than FastThrower.
        if (Mathf.RoundToInt(newSuperSkill) >= this.strongThrowerActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.strongThrowerActivationLimit && instance.currentThrowerType == GameManager.ThrowerType.BasicThrower)
        {
            return true;
        }
        // Rage, grand stand and zen are on/off perks, so each counts as new only while its
        // GameManager flag is false.
        if (Mathf.RoundToInt(newSuperSkill) >= this.grandStandActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.grandStandActivationLimit && !instance.isGrandStandGoodieEnabled)
        {
            return true;
        }
        if (Mathf.RoundToInt(newSuperSkill) >= this.fastThrowerActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.fastThrowerActivationLimit && instance.currentThrowerType != GameManager.ThrowerType.FastThrower)
        {
            return true;
        }
        // Vitamins are never reported.
        return Mathf.RoundToInt(newSuperSkill) >= this.zenActivationLimit && Mathf.RoundToInt(oldSuperSkill) < this.zenActivationLimit && !instance.isZenGoodieEnabled;
    }

    /// <summary>
    /// Hides every page panel but leaves the buttons inside them untouched, because each _Set…Menu
    /// call sets its own buttons after this. Called by OnEnable before the top level is shown, and
    /// in the middle of each page switch.
    /// </summary>
    private void DisableContents()
    {
        this.topLevelContent.SetActive(false);
        this.javelinsGoodiesContent.SetActive(false);
        this.playerGoodiesContent.SetActive(false);
        this.mentalGoodiesContent.SetActive(false);
        this.rageContent.SetActive(false);
        this.zenContent.SetActive(false);
        this.vitaminsContent.SetActive(false);
        this.basicJavelinContent.SetActive(false);
        this.advancedJavelinContent.SetActive(false);
        this.proJavelinContent.SetActive(false);
        this.superJavelinContent.SetActive(false);
        this.shoesGoodiesContent.SetActive(false);
        this.basicShoesContent.SetActive(false);
        this.advancedShoesContent.SetActive(false);
        this.proShoesContent.SetActive(false);
        this.superShoesContent.SetActive(false);
        this.basicThrowerContent.SetActive(false);
        this.strongThrowerContent.SetActive(false);
        this.fastThrowerContent.SetActive(false);
        this.grandStandContent.SetActive(false);
    }

    /// <summary>
    /// The Show…Menu handlers each start the page switch coroutine with one mode and return at
    /// once. The new page appears only after the slide-out delay.
    /// </summary>
    private void ShowTopLevelMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.TopLevel));
    }

    private void ShowPlayerGoodiesMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.PlayerGoodies));
    }

    private void ShowMentalGoodiesMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.MentalGoodies));
    }

    private void ShowJavelinsMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.Javelins));
    }

    private void ShowShoesMenu()
    {
        // This and ShowClothesMenu both pass the Clothes mode, which builds the shoes list page.
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.Clothes));
    }

    private void ShowClothesMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.Clothes));
    }

    private void ShowRageMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.Rage));
    }

    private void ShowZenMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.Zen));
    }

    private void ShowVitaminsMenu()
    {
        // Opening from the goodies menu clears the flag, so Back returns to the mental list even
        // if the page was last reached from the competition window.
        this.cameFromCompetitionWindow = false;
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.Vitamins));
        // The analytics event carries the game start count as its value, the same as the other
        // goodies events.
        GA.API.Design.NewEvent("Goodies:ShowVitaminsMenu", Singleton<GameManager>.Instance.gameStartCount);
    }

    /// <summary>
    /// Setting this flag makes the back action on the vitamins page go back to the competition
    /// window instead of the mental goodies page. Opening the page from the goodies menu clears it.
    /// </summary>
    public void ShowVitaminsMenuViaCompetitionWindow()
    {
        this.cameFromCompetitionWindow = true;
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.Vitamins));
        GA.API.Design.NewEvent("Goodies:ShowVitaminsViaCompetitions", Singleton<GameManager>.Instance.gameStartCount);
    }

    private void ShowBasicThrowerMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.BasicThrower));
    }

    private void ShowStrongThrowerMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.StrongThrower));
    }

    private void ShowFastThrowerMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.FastThrower));
    }

    private void ShowGrandStandMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.GrandStand));
    }

    private void ShowBasicJavelinMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.BasicJavelin));
    }

    private void ShowAdvancedJavelinMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.AdvancedJavelin));
    }

    private void ShowProJavelinMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.ProJavelin));
    }

    private void ShowSuperJavelinMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.SuperJavelin));
    }

    private void ShowBasicShoesMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.BasicShoes));
    }

    private void ShowAdvancedShoesMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.AdvancedShoes));
    }

    private void ShowProShoesMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.ProShoes));
    }

    private void ShowSuperShoesMenu()
    {
        this.StartCoroutine(this.ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode.SuperShoes));
    }

    /// <summary>
    /// Slides the window 21 units up over 0.66 of moveAnimationTime and waits 0.67 of it, so the
    /// slide has ended before the page changes. It then swaps the page and slides back over the
    /// same 0.66 fraction. Example: moveAnimationTime 0.5 gives a 0.33 s slide and a 0.335 s wait.
    /// The routine does not wait for the return slide. Each call to a Show handler starts its own
    /// independent sequence.
    /// </summary>
    private IEnumerator ShowGoodiesMenuRoutine(GoodiesWindowController.GoodieWindowMode newMode)
    {
        // The upward target is taken from the current position, so a switch started while the
        // window is still moving offsets from wherever the window is at that moment.
        Vector3 moveTargetPosition = this.transform.localPosition;
        moveTargetPosition.y += 21f;
        this.StartCoroutine(this.MoveWindow(this.transform.localPosition, moveTargetPosition, true, this.moveAnimationTime * 0.66f, true));
        yield return new WaitForSeconds(this.moveAnimationTime * 0.67f);
        // Hiding all panels first means each branch below only has to enable its own panel.
        this.DisableContents();
        // Every GoodieWindowMode value has a branch here. A value added to the enum needs a branch
        // too, or the window slides back with every panel hidden.
        if (newMode == GoodiesWindowController.GoodieWindowMode.TopLevel)
        {
            this._SetTopLevelMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.PlayerGoodies)
        {
            this._SetPlayerGoodiesMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.MentalGoodies)
        {
            this._SetMentalGoodiesMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.Javelins)
        {
            this._SetJavelinsMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.Clothes)
        {
            this._SetShoesMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.Rage)
        {
            this._SetRageMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.Zen)
        {
            this._SetZenMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.Vitamins)
        {
            this._SetVitaminsMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.BasicJavelin)
        {
            this._SetBasicJavelinMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.AdvancedJavelin)
        {
            this._SetAdvancedJavelinMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.ProJavelin)
        {
            this._SetProJavelinMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.SuperJavelin)
        {
            this._SetSuperJavelinMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.BasicShoes)
        {
            this._SetBasicShoesMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.AdvancedShoes)
        {
            this._SetAdvancedShoesMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.ProShoes)
        {
            this._SetProShoesMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.SuperShoes)
        {
            this._SetSuperShoesMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.BasicThrower)
        {
            this._SetBasicThrowerMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.StrongThrower)
        {
            this._SetStrongThrowerMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.FastThrower)
        {
            this._SetFastThrowerMenu();
        }
        else if (newMode == GoodiesWindowController.GoodieWindowMode.GrandStand)
        {
            this._SetGrandStandMenu();
        }
        // The return slide targets the inherited activatedTargetPosition, so the window ends at
        // its resting place even if the upward slide started from an offset position.
        this.StartCoroutine(this.MoveWindow(this.transform.localPosition, this.activatedTargetPosition, true, this.moveAnimationTime * 0.66f, true));
    }

    /// <summary>
    /// The flag is set before the page switch, so the mental list, rebuilt after the slide-out
    /// delay, shows rage as enabled. Save runs at once, before that rebuild happens.
    /// </summary>
    private void ActivateRage()
    {
        GA.API.Design.NewEvent("Goodies:Activate:Rage", Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.isRageGoodieEnabled = true;
        this.ShowMentalGoodiesMenu();
        SaveLoad.Save();
    }

    private void ActivateZen()
    {
        GA.API.Design.NewEvent("Goodies:Activate:Zen", Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.isZenGoodieEnabled = true;
        this.ShowMentalGoodiesMenu();
        SaveLoad.Save();
    }

    /// <summary>
    /// Only starts a store purchase with a fixed product id. No GameManager flag changes and
    /// nothing is saved here. The page keeps its buttons until DisableActivateVitaminsButton is
    /// called or the vitamins page is rebuilt.
    /// </summary>
    private void ActivateVitamins()
    {
        GA.API.Design.NewEvent("Goodies:Activate:Vitamins", (float)Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.iapManager.StartPurchase("com.valrerex.javelinmasters2.vitamins");
    }

    /// <summary>
    /// Opened from the competition window, Back hands control to GameManager's competition window
    /// and deactivates this window without a slide. Otherwise it slides to the mental list.
    /// </summary>
    private void BackFromVitaminsMenu()
    {
        if (this.cameFromCompetitionWindow)
        {
            Singleton<GameManager>.Instance.EnableCompetitionWindow();
            this.DeactivateWindow();
            return;
        }
        this.ShowMentalGoodiesMenu();
    }

    /// <summary>
    /// SetupGrandStand is called after the flag is written and saved, so it runs with the new
    /// value. DisableGrandStand follows the same order.
    /// </summary>
    private void ActivateGrandStand()
    {
        GA.API.Design.NewEvent("Goodies:Activate:GrandStand", Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.isGrandStandGoodieEnabled = true;
        this.ShowMentalGoodiesMenu();
        SaveLoad.Save();
        Singleton<GameManager>.Instance.SetupGrandStand();
    }

    private void DisableGrandStand()
    {
        GA.API.Design.NewEvent("Goodies:Disable:GrandStand", Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.isGrandStandGoodieEnabled = false;
        this.ShowMentalGoodiesMenu();
        SaveLoad.Save();
        Singleton<GameManager>.Instance.SetupGrandStand();
    }

    /// <summary>
    /// The event name is built from the enum name, so ProJavelin logs
    /// "Goodies:Activate:ProJavelin". The type is stored on GameManager, which the list pages and
    /// AreNewGoodiesAvailable read, and is also passed to player.SetJavelin. No threshold is
    /// checked here; only the detail page's choice of button gates the call.
    /// </summary>
    private void SetJavelin(GameManager.JavelinType newJavelinType)
    {
        GA.API.Design.NewEvent("Goodies:Activate:" + newJavelinType, Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.currentJavelinType = newJavelinType;
        Singleton<GameManager>.Instance.player.SetJavelin(newJavelinType);
        this.ShowJavelinsMenu();
        SaveLoad.Save();
    }

    private void ActivateBasicJavelin()
    {
        this.SetJavelin(GameManager.JavelinType.BasicJavelin);
    }

    private void ActivateAdvancedJavelin()
    {
        this.SetJavelin(GameManager.JavelinType.AdvancedJavelin);
    }

    private void ActivateProJavelin()
    {
        this.SetJavelin(GameManager.JavelinType.ProJavelin);
    }

    private void ActivateSuperJavelin()
    {
        this.SetJavelin(GameManager.JavelinType.SuperJavelin);
    }

    /// <summary>
    /// Unlike javelins and shoes, the thrower is applied through GameManager.SetPlayer rather than
    /// by a call on the current player object. Afterwards the player list page is reopened.
    /// </summary>
    private void SetThrower(GameManager.ThrowerType newThrowerType)
    {
        GA.API.Design.NewEvent("Goodies:Activate:" + newThrowerType, Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.currentThrowerType = newThrowerType;
        // SetPlayer runs after currentThrowerType is written, so it sees the new type.
        Singleton<GameManager>.Instance.SetPlayer();
        this.ShowPlayerGoodiesMenu();
        SaveLoad.Save();
    }

    private void ActivateBasicThrower()
    {
        this.SetThrower(GameManager.ThrowerType.BasicThrower);
    }

    private void ActivateStrongThrower()
    {
        this.SetThrower(GameManager.ThrowerType.StrongThrower);
    }

    private void ActivateFastThrower()
    {
        this.SetThrower(GameManager.ThrowerType.FastThrower);
    }

    /// <summary>
    /// Follows the same sequence as SetJavelin. It reopens the shoes list through ShowShoesMenu,
    /// that is, the Clothes mode.
    /// </summary>
    private void SetShoes(GameManager.ShoeType newShoeType)
    {
        GA.API.Design.NewEvent("Goodies:Activate:" + newShoeType, Singleton<GameManager>.Instance.gameStartCount);
        Singleton<GameManager>.Instance.currentShoeType = newShoeType;
        Singleton<GameManager>.Instance.player.SetShoes(newShoeType);
        this.ShowShoesMenu();
        SaveLoad.Save();
    }

    private void ActivateBasicShoes()
    {
        this.SetShoes(GameManager.ShoeType.BasicShoes);
    }

    private void ActivateAdvancedShoes()
    {
        this.SetShoes(GameManager.ShoeType.AdvancedShoes);
    }

    private void ActivateProShoes()
    {
        this.SetShoes(GameManager.ShoeType.ProShoes);
    }

    private void ActivateSuperShoes()
    {
        this.SetShoes(GameManager.ShoeType.SuperShoes);
    }

    /// <summary>
    /// Clears the flag and saves without an analytics event, unlike DisableGrandStand. The rage
    /// page offers activation again whenever the threshold is still met.
    /// </summary>
    private void DisableRage()
    {
        Singleton<GameManager>.Instance.isRageGoodieEnabled = false;
        this.ShowMentalGoodiesMenu();
        SaveLoad.Save();
    }

    private void DisableZen()
    {
        Singleton<GameManager>.Instance.isZenGoodieEnabled = false;
        this.ShowMentalGoodiesMenu();
        SaveLoad.Save();
    }

    /// <summary>
    /// The top page has no dynamic content, so it is only switched on.
    /// </summary>
    private void _SetTopLevelMenu()
    {
        this.topLevelContent.SetActive(true);
    }

    /// <summary>
    /// Returns the rounded superSkill only when PlayerControl.Calc of superSkill and ssut equals
    /// sss. Otherwise it returns 0, so every list row built from it receives 0 as the skill. The
    /// detail pages read player.superSkill directly, without this comparison.
    /// </summary>
    private int GetSuperSkill()
    {
        int result = 0;
        PlayerControl player = Singleton<GameManager>.Instance.player;
        if (PlayerControl.Calc(player.superSkill, player.ssut) == player.sss)
        {
            result = Mathf.RoundToInt(player.superSkill);
        }
        return result;
    }

    /// <summary>
    /// The basic thrower row gets threshold 0, so it is never above the skill, even when
    /// GetSuperSkill returns 0. Labels come from localized text keys. At most one row is marked
    /// enabled, because currentThrowerType holds a single value.
    /// </summary>
    private void _SetPlayerGoodiesMenu()
    {
        int superSkill = this.GetSuperSkill();
        this.playerGoodiesContent.SetActive(true);
        this.basicThrowerGoodieLine.SetName(STools.GetTextValue("Goodies_BasicThrower"));
        this.basicThrowerGoodieLine.SetAvailability(superSkill, 0);
        this.basicThrowerGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentThrowerType == GameManager.ThrowerType.BasicThrower);
        this.strongThrowerGoodieLine.SetName(STools.GetTextValue("Goodies_StrongThrower"));
        this.strongThrowerGoodieLine.SetAvailability(superSkill, this.strongThrowerActivationLimit);
        this.strongThrowerGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentThrowerType == GameManager.ThrowerType.StrongThrower);
        this.fastThrowerGoodieLine.SetName(STools.GetTextValue("Goodies_FastThrower"));
        this.fastThrowerGoodieLine.SetAvailability(superSkill, this.fastThrowerActivationLimit);
        this.fastThrowerGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentThrowerType == GameManager.ThrowerType.FastThrower);
    }

    /// <summary>
    /// The vitamins row is priced rather than gated by skill. It gets the store price string and is
    /// marked enabled from AreVitaminsReallyReceived. The zen label is the literal "Zen", while the
    /// other labels are looked up by key.
    /// </summary>
    private void _SetMentalGoodiesMenu()
    {
        int superSkill = this.GetSuperSkill();
        this.mentalGoodiesContent.SetActive(true);
        this.rageGoodieLine.SetName(STools.GetTextValue("Goodies_Rage"));
        this.rageGoodieLine.SetAvailability(superSkill, this.rageActivationLimit);
        this.rageGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.isRageGoodieEnabled);
        this.grandStandGoodieLine.SetName(STools.GetTextValue("Goodies_Grandstand"));
        this.grandStandGoodieLine.SetAvailability(superSkill, this.grandStandActivationLimit);
        this.grandStandGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.isGrandStandGoodieEnabled);
        this.zenGoodieLine.SetName("Zen");
        this.zenGoodieLine.SetAvailability(superSkill, this.zenActivationLimit);
        this.zenGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.isZenGoodieEnabled);
        this.vitaminsGoodieLine.SetName(STools.GetTextValue("Goodies_Vitamins"));
        // The price is fetched from the IAPManager singleton on each rebuild, so a price the store
        // reports later appears the next time this page opens.
        this.vitaminsPrice = Singleton<IAPManager>.Instance.GetVitaminsPriceString();
        this.vitaminsGoodieLine.SetPriceText(this.vitaminsPrice);
        this.vitaminsGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.AreVitaminsReallyReceived());
    }

    /// <summary>
    /// Javelin row names are not set here. The basic row again gets threshold 0, and at most one
    /// row is marked equipped.
    /// </summary>
    private void _SetJavelinsMenu()
    {
        int superSkill = this.GetSuperSkill();
        this.javelinsGoodiesContent.SetActive(true);
        this.basicJavelinGoodieLine.SetAvailability(superSkill, 0);
        this.basicJavelinGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentJavelinType == GameManager.JavelinType.BasicJavelin);
        this.advancedJavelinGoodieLine.SetAvailability(superSkill, this.advancedJavelinActivationLimit);
        this.advancedJavelinGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentJavelinType == GameManager.JavelinType.AdvancedJavelin);
        this.proJavelinGoodieLine.SetAvailability(superSkill, this.proJavelinActivationLimit);
        this.proJavelinGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentJavelinType == GameManager.JavelinType.ProJavelin);
        this.superJavelinGoodieLine.SetAvailability(superSkill, this.superJavelinActivationLimit);
        this.superJavelinGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentJavelinType == GameManager.JavelinType.SuperJavelin);
    }

    /// <summary>
    /// Unlike the javelin and thrower lists, the basic shoes row has its own threshold, because the
    /// starting state is no shoes at all.
    /// </summary>
    private void _SetShoesMenu()
    {
        int superSkill = this.GetSuperSkill();
        this.shoesGoodiesContent.SetActive(true);
        this.basicShoesGoodieLine.SetAvailability(superSkill, this.basicShoesActivationLimit);
        this.basicShoesGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentShoeType == GameManager.ShoeType.BasicShoes);
        this.advancedShoesGoodieLine.SetAvailability(superSkill, this.advancedShoesActivationLimit);
        this.advancedShoesGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentShoeType == GameManager.ShoeType.AdvancedShoes);
        this.proShoesGoodieLine.SetAvailability(superSkill, this.proShoesActivationLimit);
        this.proShoesGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentShoeType == GameManager.ShoeType.ProShoes);
        this.superShoesGoodieLine.SetAvailability(superSkill, this.superShoesActivationLimit);
        this.superShoesGoodieLine.SetEnabledVisualization(Singleton<GameManager>.Instance.currentShoeType == GameManager.ShoeType.SuperShoes);
    }

    /// <summary>
    /// Chooses among three buttons. Disable shows when rage is on, activate shows when the rounded
    /// skill meets the threshold, and the greyed activate shows otherwise. Example with limit 370:
    /// skill 365.6 rounds to 366 and shows the greyed button, while 370.2 shows activate. The rule
    /// text is refreshed on every branch.
    /// </summary>
    private void _SetRageMenu()
    {
        this.rageContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.isRageGoodieEnabled)
        {
            this.activateRageButton.SetActive(false);
            this.disabledActivateRageButton.SetActive(false);
            this.disableRageButton.SetActive(true);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.rageActivationLimit)
        {
            this.activateRageButton.SetActive(true);
            this.disabledActivateRageButton.SetActive(false);
            this.disableRageButton.SetActive(false);
        }
        else
        {
            this.activateRageButton.SetActive(false);
            this.disabledActivateRageButton.SetActive(true);
            this.disableRageButton.SetActive(false);
        }
        this.rageActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.rageActivationLimit);
    }

    /// <summary>
    /// Makes the same three-way choice as the rage page, against zenActivationLimit.
    /// </summary>
    private void _SetZenMenu()
    {
        this.zenContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.isZenGoodieEnabled)
        {
            this.activateZenButton.SetActive(false);
            this.disabledActivateZenButton.SetActive(false);
            this.disableZenButton.SetActive(true);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.zenActivationLimit)
        {
            this.activateZenButton.SetActive(true);
            this.disabledActivateZenButton.SetActive(false);
            this.disableZenButton.SetActive(false);
        }
        else
        {
            this.activateZenButton.SetActive(false);
            this.disabledActivateZenButton.SetActive(true);
            this.disableZenButton.SetActive(false);
        }
        this.zenActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.zenActivationLimit);
    }

    /// <summary>
    /// Activation is blocked once the store reports the purchase or GameManager holds a non-empty
    /// vitaminsReceived, and either one is enough. There is no skill threshold. The rule text shows
    /// the current price string.
    /// </summary>
    private void _SetVitaminsMenu()
    {
        this.vitaminsContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.iapManager.VitaminsPurchased() || !string.IsNullOrEmpty(instance.vitaminsReceived))
        {
            this.disabledActivateVitaminsButton.SetActive(true);
            this.activateVitaminsButton.SetActive(false);
        }
        else
        {
            this.activateVitaminsButton.SetActive(true);
            this.disabledActivateVitaminsButton.SetActive(false);
        }
        this.vitaminsPrice = instance.iapManager.GetVitaminsPriceString();
        this.vitaminsActivationRuleText.text = STools.GetTextValue("Goodies_One time purchase X.", this.vitaminsPrice);
    }

    /// <summary>
    /// Switches the vitamins page to its greyed state without rebuilding it. No GameManager or
    /// purchase state changes.
    /// </summary>
    public void DisableActivateVitaminsButton()
    {
        this.disabledActivateVitaminsButton.SetActive(true);
        this.activateVitaminsButton.SetActive(false);
    }

    /// <summary>
    /// Makes the same three-way choice as the rage page, against grandStandActivationLimit.
    /// </summary>
    private void _SetGrandStandMenu()
    {
        this.grandStandContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.isGrandStandGoodieEnabled)
        {
            this.activateGrandStandButton.SetActive(false);
            this.disabledActivateGrandStandButton.SetActive(false);
            this.disableGrandStandButton.SetActive(true);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.grandStandActivationLimit)
        {
            this.activateGrandStandButton.SetActive(true);
            this.disabledActivateGrandStandButton.SetActive(false);
            this.disableGrandStandButton.SetActive(false);
        }
        else
        {
            this.activateGrandStandButton.SetActive(false);
            this.disabledActivateGrandStandButton.SetActive(true);
            this.disableGrandStandButton.SetActive(false);
        }
        this.grandStandActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.grandStandActivationLimit);
    }

    /// <summary>
    /// The rule text is hidden because the basic javelin has no threshold. The comparison with 0
    /// holds for any rounded skill that is not negative. When the basic javelin is already
    /// equipped, only the activate button is turned off.
    /// </summary>
    private void _SetBasicJavelinMenu()
    {
        this.basicJavelinContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        this.basicJavelinActivationRuleText.gameObject.SetActive(false);
        if (instance.currentJavelinType == GameManager.JavelinType.BasicJavelin)
        {
            this.activateBasicJavelinButton.SetActive(false);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= 0)
        {
            this.activateBasicJavelinButton.SetActive(true);
            this.disabledActivateBasicJavelinButton.SetActive(false);
        }
        else
        {
            this.activateBasicJavelinButton.SetActive(false);
            this.disabledActivateBasicJavelinButton.SetActive(true);
        }
    }

    /// <summary>
    /// When this javelin is equipped, the greyed activate button shows instead of a disable button.
    /// No handler here removes a javelin; only SetJavelin replaces it.
    /// </summary>
    private void _SetAdvancedJavelinMenu()
    {
        this.advancedJavelinContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentJavelinType == GameManager.JavelinType.AdvancedJavelin)
        {
            this.activateAdvancedJavelinButton.SetActive(false);
            this.disabledActivateAdvancedJavelinButton.SetActive(true);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.advancedJavelinActivationLimit)
        {
            this.activateAdvancedJavelinButton.SetActive(true);
            this.disabledActivateAdvancedJavelinButton.SetActive(false);
        }
        else
        {
            this.activateAdvancedJavelinButton.SetActive(false);
            this.disabledActivateAdvancedJavelinButton.SetActive(true);
        }
        this.advancedJavelinActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.advancedJavelinActivationLimit);
    }

    /// <summary>
    /// Follows the advanced javelin pattern against proJavelinActivationLimit.
    /// </summary>
    private void _SetProJavelinMenu()
    {
        this.proJavelinContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentJavelinType == GameManager.JavelinType.ProJavelin)
        {
            this.activateProJavelinButton.SetActive(false);
            this.disabledActivateProJavelinButton.SetActive(true);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.proJavelinActivationLimit)
        {
            this.activateProJavelinButton.SetActive(true);
            this.disabledActivateProJavelinButton.SetActive(false);
        }
        else
        {
            this.activateProJavelinButton.SetActive(false);
            this.disabledActivateProJavelinButton.SetActive(true);
        }
        this.proJavelinActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.proJavelinActivationLimit);
    }

    /// <summary>
    /// Follows the advanced javelin pattern against superJavelinActivationLimit.
    /// </summary>
    private void _SetSuperJavelinMenu()
    {
        this.superJavelinContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentJavelinType == GameManager.JavelinType.SuperJavelin)
        {
            this.activateSuperJavelinButton.SetActive(false);
            this.disabledActivateSuperJavelinButton.SetActive(true);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.superJavelinActivationLimit)
        {
            this.activateSuperJavelinButton.SetActive(true);
            this.disabledActivateSuperJavelinButton.SetActive(false);
        }
        else
        {
            this.activateSuperJavelinButton.SetActive(false);
            this.disabledActivateSuperJavelinButton.SetActive(true);
        }
        this.superJavelinActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.superJavelinActivationLimit);
    }

    /// <summary>
    /// Basic shoes have a threshold, 160 by default, so the rule text is always written. When these
    /// shoes are worn, only the activate button is hidden.
    /// </summary>
    private void _SetBasicShoesMenu()
    {
        this.basicShoesContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentShoeType == GameManager.ShoeType.BasicShoes)
        {
            this.activateBasicShoesButton.SetActive(false);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.basicShoesActivationLimit)
        {
            this.activateBasicShoesButton.SetActive(true);
            this.disabledActivateBasicShoesButton.SetActive(false);
        }
        else
        {
            this.activateBasicShoesButton.SetActive(false);
            this.disabledActivateBasicShoesButton.SetActive(true);
        }
        this.basicShoesActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.basicShoesActivationLimit);
    }

    /// <summary>
    /// Follows the basic shoes pattern against advancedShoesActivationLimit.
    /// </summary>
    private void _SetAdvancedShoesMenu()
    {
        this.advancedShoesContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentShoeType == GameManager.ShoeType.AdvancedShoes)
        {
            this.activateAdvancedShoesButton.SetActive(false);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.advancedShoesActivationLimit)
        {
            this.activateAdvancedShoesButton.SetActive(true);
            this.disabledActivateAdvancedShoesButton.SetActive(false);
        }
        else
        {
            this.activateAdvancedShoesButton.SetActive(false);
            this.disabledActivateAdvancedShoesButton.SetActive(true);
        }
        this.advancedShoesActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.advancedShoesActivationLimit);
    }

    /// <summary>
    /// Follows the basic shoes pattern against proShoesActivationLimit.
    /// </summary>
    private void _SetProShoesMenu()
    {
        this.proShoesContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentShoeType == GameManager.ShoeType.ProShoes)
        {
            this.activateProShoesButton.SetActive(false);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.proShoesActivationLimit)
        {
            this.activateProShoesButton.SetActive(true);
            this.disabledActivateProShoesButton.SetActive(false);
        }
        else
        {
            this.activateProShoesButton.SetActive(false);
            this.disabledActivateProShoesButton.SetActive(true);
        }
        this.proShoesActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.proShoesActivationLimit);
    }

    /// <summary>
    /// Follows the basic shoes pattern against superShoesActivationLimit.
    /// </summary>
    private void _SetSuperShoesMenu()
    {
        this.superShoesContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentShoeType == GameManager.ShoeType.SuperShoes)
        {
            this.activateSuperShoesButton.SetActive(false);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.superShoesActivationLimit)
        {
            this.activateSuperShoesButton.SetActive(true);
            this.disabledActivateSuperShoesButton.SetActive(false);
        }
        else
        {
            this.activateSuperShoesButton.SetActive(false);
            this.disabledActivateSuperShoesButton.SetActive(true);
        }
        this.superShoesActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.superShoesActivationLimit);
    }

    /// <summary>
    /// There is no threshold, so with any other thrower active the player can switch back at once.
    /// In that case the rule text is hidden.
    /// </summary>
    private void _SetBasicThrowerMenu()
    {
        this.basicThrowerContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentThrowerType == GameManager.ThrowerType.BasicThrower)
        {
            this.activateBasicThrowerButton.SetActive(false);
        }
        else
        {
            this.activateBasicThrowerButton.SetActive(true);
            this.disabledActivateBasicThrowerButton.SetActive(false);
            this.basicThrowerActivationRuleText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Follows the shoes pattern: hides activate when equipped, otherwise compares the rounded
    /// skill with strongThrowerActivationLimit.
    /// </summary>
    private void _SetStrongThrowerMenu()
    {
        this.strongThrowerContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentThrowerType == GameManager.ThrowerType.StrongThrower)
        {
            this.activateStrongThrowerButton.SetActive(false);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.strongThrowerActivationLimit)
        {
            this.activateStrongThrowerButton.SetActive(true);
            this.disabledActivateStrongThrowerButton.SetActive(false);
        }
        else
        {
            this.activateStrongThrowerButton.SetActive(false);
            this.disabledActivateStrongThrowerButton.SetActive(true);
        }
        this.strongThrowerActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.strongThrowerActivationLimit);
    }

    /// <summary>
    /// Follows the same pattern against fastThrowerActivationLimit.
    /// </summary>
    private void _SetFastThrowerMenu()
    {
        this.fastThrowerContent.SetActive(true);
        GameManager instance = Singleton<GameManager>.Instance;
        if (instance.currentThrowerType == GameManager.ThrowerType.FastThrower)
        {
            this.activateFastThrowerButton.SetActive(false);
        }
        else if (Mathf.RoundToInt(Singleton<GameManager>.Instance.player.superSkill) >= this.fastThrowerActivationLimit)
        {
            this.activateFastThrowerButton.SetActive(true);
            this.disabledActivateFastThrowerButton.SetActive(false);
        }
        else
        {
            this.activateFastThrowerButton.SetActive(false);
            this.disabledActivateFastThrowerButton.SetActive(true);
        }
        this.fastThrowerActivationRuleText.text = STools.GetTextValue("Goodies_Activation Rule", this.fastThrowerActivationLimit);
    }

    private void _SetClothesMenu()
    {
    }

    /// <summary>
    /// Closes the window and restores the goodies button, then lets GameManager resume. Also
    /// reached from the Escape check in Update.
    /// </summary>
    public void Continue()
    {
        this.DeactivateWindow();
        // Transform.FindChild returns null when no child has the given name. Both named children
        // must exist under the goodies button, or these lines throw before ContinueAfterMenu runs.
        Singleton<GameManager>.Instance.goodiesButton.transform.FindChild("HelpVisualization").gameObject.SetActive(false);
        Transform transform = Singleton<GameManager>.Instance.goodiesButton.transform.FindChild("ButtonVisualization");
        // Stops the mover on the button's visual child and re-enables its tween item, in that
        // order on the same transform.
        transform.GetComponent<SimpleObjectMover>().enabled = false;
        transform.GetComponent<tk2dUITweenItem>().enabled = true;
        Singleton<GameManager>.Instance.ContinueAfterMenu();
    }
}
