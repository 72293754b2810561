/*
 * One row of the super skill breakdown: either a dated entry showing distance, bonus and their
 * contribution, or the total row.
 */
using UnityEngine;

public class SuperSkillScoreCalculationRow : MonoBehaviour {
    public tk2dTextMesh dateText;
    public tk2dTextMesh bestScoreText;
    public tk2dTextMesh bonusScoreText;
    public tk2dTextMesh superSkillText;
    public tk2dTextMesh graySampleText;
    public GameObject totalRowHeaderVisualization;
    public tk2dTextMesh impliesText;
    private float superSkillAdd = 0f;

    public void Set(string dateStr, float score, float bonusScore, int daysInHistory){
        dateText.text = dateStr;
        // Shows two decimals plus a metre suffix, e.g. 12.5 shows as 12.50 m.
        bestScoreText.text = string.Format("{0:0.00}", score) + " m";

        // The bonus is rounded to a signed integer, so 2.6 shows +3 and -1.7 shows -2; anything
        // that rounds to 0 shows nothing.
        bonusScoreText.text = Mathf.RoundToInt(bonusScore) != 0 ? Mathf.RoundToInt(bonusScore).ToString("+0;-0") : string.Empty;

        float weight = 1f;
        float historyDaysForFullWeight = 7f;
        if (daysInHistory >= historyDaysForFullWeight){
            weight = 1f;
        }

        // GetSuperSkillAdd returns this value so the window can add it to the total.
        superSkillAdd = weight * (score + bonusScore);
        superSkillText.text = string.Format("{0:0.00}", superSkillAdd);

        if (weight < 1f){
            dateText.color = graySampleText.color; 
            dateText.color2 = graySampleText.color2;
            bestScoreText.color = graySampleText.color; 
            bestScoreText.color2 = graySampleText.color2;
            bonusScoreText.color = graySampleText.color; 
            bonusScoreText.color2 = graySampleText.color2;

            Color aimPlzCol1 = impliesText.color;
            Color aimPlzCol2 = impliesText.color2;
            impliesText.color = new Color(aimPlzCol1.r, aimPlzCol1.g, aimPlzCol1.b, Mathf.Max(weight, 0.1f));
            impliesText.color2 = new Color(aimPlzCol2.r, aimPlzCol2.g, aimPlzCol2.b, Mathf.Max(weight, 0.1f));
        }

        totalRowHeaderVisualization.SetActive(false);
    }

    public void SetTotalRow(float totalSuperSkill){
        // The total row relabels the date column, hides the score, bonus and implies columns, and
        // shows the header graphic.
        dateText.text = STools.GetTextValue("Superskill Info_TOTAL");
        bestScoreText.gameObject.SetActive(false);
        bonusScoreText.gameObject.SetActive(false);
        impliesText.gameObject.SetActive(false);
        totalRowHeaderVisualization.SetActive(true);

        superSkillText.text = string.Format("{0:0.00}", totalSuperSkill);
    }

    public float GetSuperSkillAdd(){
        return superSkillAdd;
    }
}
