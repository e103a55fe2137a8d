/*
 * Fills an officer card's UI: the name in upper case, four skill values as text, and a portrait
 * sprite built from a texture loaded from Resources under OfficerPortraits plus the officer code,
 * reusing the current sprite's rect and pivot.
 */
using UnityEngine;
using UnityEngine.UI;

public class FleetOfficerInfo : MonoBehaviour
{
	public Text OfficerName;
	public Text EngineeringValue;
	public Text DiplomacyValue;
	public Text ScienceValue;
	public Text CombatValue;
	public Image OfficerImage;

	public string code = string.Empty;

	public void setOfficerStats (SessionOfficerData officerData)
	{
		this.OfficerName.text = officerData.label.ToUpper ();
		this.EngineeringValue.text = System.Convert.ToString (officerData.engineeringSkills);
		this.DiplomacyValue.text = System.Convert.ToString (officerData.diplomacySkills);
		this.ScienceValue.text = System.Convert.ToString (officerData.scienceSkills);
		this.CombatValue.text = System.Convert.ToString (officerData.combatSkills);
		this.OfficerImage.sprite = Sprite.Create ((Resources.Load ("OfficerPortraits/" + officerData.code)) as Texture2D, this.OfficerImage.sprite.rect, this.OfficerImage.sprite.pivot);
	}
}
