/*
 * Super skill info window with two views. On enable it shows a localized summary: all-time best,
 * this week's super skill and the earlier remainder. ShowDetails slides the window up, switches to
 * a scrolling list of rows built from GameManager's per-day records, then slides it back.
 * Continue, also bound to Space, keypad Enter and Escape, marks the feature as learned and returns
 * to the menu flow.
 */
using UnityEngine;
using System.Collections;

public class SuperSkillWindowController : WindowController {
    public tk2dTextMesh headingText;
    public tk2dTextMesh explainText;

    public tk2dUIScrollableArea calculationScrollArea;
    public GameObject calculationContent;
    public tk2dTextMesh calculationText;
    public SuperSkillScoreCalculationRow calculationRowPrefab;
    public GameObject detailsButton;
    public GameObject continueButton;
    public GameObject continueButtonCentered;
    public ScaleTextsToFit headingTextScaler;
    public ScaleTextsToFit buttonTextScaler;
    public float calculationRowSpacing;

    void ShowDetails(){
        // Analytics event carrying the player's game start count.
        GA.API.Design.NewEvent("SuperskillInfo:ShowDetails", Singleton<GameManager>.Instance.gameStartCount);
        StartCoroutine(ShowDetailsRoutine());
    }

    IEnumerator ShowDetailsRoutine(){
        Vector3 moveTargetPosition = transform.localPosition;
        // Slides up 21 units, then waits a little longer than the slide so the content changes
        // only after the slide ends.
        moveTargetPosition.y += 21f;
        StartCoroutine(MoveWindow(transform.localPosition, moveTargetPosition, true, moveAnimationTime * 0.66f, true));
        yield return new WaitForSeconds(moveAnimationTime * 0.67f);

        GameManager gm = Singleton<GameManager>.Instance;
        headingText.text = STools.GetTextValue("Superskill Info_My Super Skill");
        explainText.gameObject.SetActive(false);
        detailsButton.SetActive(false);
        continueButton.SetActive(false);
        continueButtonCentered.SetActive(true);
        calculationScrollArea.gameObject.SetActive(true);

        float totalSuperSkill = 0f;
        float nextRowYPos = 0f;
        System.DateTime throwDay = System.DateTime.Now;

        SuperSkillScoreCalculationRow newRow = Instantiate(calculationRowPrefab) as SuperSkillScoreCalculationRow; //best result first
        newRow.Set(STools.GetTextValue("Superskill Info_Best throw"), gm.AlltimeBestResult, 0f, 0);
        newRow.transform.parent = calculationContent.transform;
        newRow.transform.localPosition = new Vector3(0f, nextRowYPos, 10f);
        nextRowYPos -= calculationRowSpacing;
        totalSuperSkill += newRow.GetSuperSkillAdd();

        // i counts days back from today. Values 0 to 49 use date keys from FormatAsDate, and i =
        // 50 reads the single "old" bucket under a localized label.
        for (int i = 0; i < 51; i++){ //previous days
            float distanceOfTheDay = 0f;
            float bonusOfTheDay = 0f;
            string dateString = gm.FormatAsDate(throwDay);
            string shownDate = dateString;

            if (i == 50){
                dateString = "old";
                shownDate = LanguageManager.Instance.GetTextValue("Superskill Info_Older Scores");
            }

            if (gm.superSkillDistances.ContainsKey(dateString))
            {
                // A stored distance counts only if it is 0, or if PlayerControl.Calc of it with
                // the matching ssduts entry equals the ssds entry; otherwise the day counts as 0.
                if (gm.superSkillDistances[dateString] == 0f
                    || PlayerControl.Calc(gm.superSkillDistances[dateString], gm.ssduts[dateString]) == gm.ssds[dateString])
                {
                    distanceOfTheDay = gm.superSkillDistances[dateString];
                }
            }

            if (gm.superSkillBonuses.ContainsKey(dateString))
            {
                // Bonuses pass the same check against ssbuts and ssbs.
                if (gm.superSkillBonuses[dateString] == 0f
                    || PlayerControl.Calc(gm.superSkillBonuses[dateString], gm.ssbuts[dateString]) == gm.ssbs[dateString])
                {
                    bonusOfTheDay = gm.superSkillBonuses[dateString];
                }
            }

            // Days with no positive distance and no bonus get no row.
            if (distanceOfTheDay > 0f || bonusOfTheDay != 0f){
                newRow = Instantiate(calculationRowPrefab) as SuperSkillScoreCalculationRow;
                newRow.Set(shownDate, distanceOfTheDay, bonusOfTheDay, i);

                newRow.transform.parent = calculationContent.transform;
                newRow.transform.localPosition = new Vector3(0f, nextRowYPos, 10f);
                // Rows stack downward from 0 in steps of calculationRowSpacing.
                nextRowYPos -= calculationRowSpacing;
                totalSuperSkill += newRow.GetSuperSkillAdd();
            }

            throwDay = throwDay.AddDays(-1d);
        }

        nextRowYPos -= 0.4f * calculationRowSpacing; //spacing before total

        SuperSkillScoreCalculationRow totalRow = Instantiate(calculationRowPrefab) as SuperSkillScoreCalculationRow; //total row
        totalRow.SetTotalRow(totalSuperSkill);
        totalRow.transform.parent = calculationContent.transform;
        totalRow.transform.localPosition = new Vector3(0f, nextRowYPos, 10f);
        nextRowYPos -= calculationRowSpacing;
        
        // Content length is the total height used: with spacing 2, a best row and three day rows
        // end at -8, the total row sits at -8.8, and the length is 10.8.
        calculationScrollArea.ContentLength = -nextRowYPos;

        StartCoroutine(MoveWindow(transform.localPosition, activatedTargetPosition, true, moveAnimationTime * 0.66f, true));
    }

    void OnEnable()
    {
        string bodyText = STools.GetTextValue("Superskill Info_description");
        GameManager gm = Singleton<GameManager>.Instance;

        // Each figure is rounded to a signed integer, e.g. 57.6 shows as +58.
        bodyText += STools.GetTextValue("Superskill Info_Alltime best X.", Mathf.RoundToInt(gm.player.alltimeBestResult).ToString("+0;-0"));
        bodyText += " ";
        bodyText += STools.GetTextValue("Superskill Info_This week X.", Mathf.RoundToInt(gm.player.GetWeeklySuperSkill()).ToString("+0;-0"));
        bodyText += " ";
        // The earlier figure is the super skill left after subtracting the weekly part and the
        // all-time best.
        bodyText += STools.GetTextValue("Superskill Info_Earlier X.", Mathf.RoundToInt(gm.player.superSkill - gm.player.GetWeeklySuperSkill() - gm.AlltimeBestResult).ToString("+0;-0"));
        explainText.text = bodyText;
        explainText.gameObject.SetActive(true);

        // Resets to the summary view, undoing the button and list changes made by the details
        // view.
        continueButton.SetActive(true);
        detailsButton.SetActive(true);
        continueButtonCentered.SetActive(false);
        calculationScrollArea.gameObject.SetActive(false);
    }
    void Update(){
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape)){
            Continue();
        }
    }

    public void Continue(){
        // Saves only the first time the flag is set.
        if (!Singleton<GameManager>.Instance.superSkillLearned){
            Singleton<GameManager>.Instance.superSkillLearned = true;
            SaveLoad.Save();
        }

        DeactivateWindow();

        Singleton<GameManager>.Instance.ContinueAfterMenu();
    }
}
