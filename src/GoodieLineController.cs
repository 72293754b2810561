/*
 * Drives one goodie row. Its name and availability texts come in an available and a not-available
 * pair, and the row also has an enabled and a disabled visual that are shown opposite each other.
 */
using UnityEngine;

public class GoodieLineController : MonoBehaviour {
	
	public tk2dTextMesh nameTextAvailable;
	public tk2dTextMesh nameTextNotAvailable;
	public tk2dTextMesh availabilityTextAvailable;
	public tk2dTextMesh availabilityTextNotAvailable;
	public GameObject enabledVisualization;
	public GameObject disabledVisualization;
	
	/// <summary>
	/// Both name texts get the same string, so switching pairs keeps the name.
	/// </summary>
	public void SetName(string name){
		nameTextAvailable.text = name;
		nameTextNotAvailable.text = name;
	}
	
	/// <summary>
	/// Both availability texts show the required value. Clamping superSkill does not change the
	/// outcome: 1500 against 1000 becomes 1000 and shows the available pair, while 800 against 1000
	/// toggles nothing and keeps whichever pair was already visible.
	/// </summary>
	public void SetAvailability(int superSkill, int requiredSuperSkill){
		if(superSkill>requiredSuperSkill)
			superSkill = requiredSuperSkill;
		availabilityTextAvailable.text = STools.GetTextValue("Goodies_AvailableRatio_Superskill", requiredSuperSkill);
		availabilityTextNotAvailable.text = STools.GetTextValue("Goodies_AvailableRatio_Superskill", requiredSuperSkill);
		if(superSkill>=requiredSuperSkill)
		{
			nameTextAvailable.gameObject.SetActive(true);
			availabilityTextAvailable.gameObject.SetActive(true);
			nameTextNotAvailable.gameObject.SetActive(false);
			availabilityTextNotAvailable.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Overwrites the available text with a price and forces the available pair on, whatever the
	/// super skill.
	/// </summary>
	public void SetPriceText(string text){
		availabilityTextAvailable.text = text;
		availabilityTextAvailable.gameObject.SetActive(true);
		nameTextAvailable.gameObject.SetActive(true);
		nameTextNotAvailable.gameObject.SetActive(false);
		availabilityTextNotAvailable.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The two visuals are always set to opposite states.
	/// </summary>
	public void SetEnabledVisualization(bool enabled){
		enabledVisualization.SetActive(enabled);
		disabledVisualization.SetActive(!enabled);
	}
}
