using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The officer panel at "Assigned/OfficerDetails" of the fleet setup's ship options: shows the
/// name, portrait, health and four skills of the officer in the tapped slot (OfficerSlot).
/// Similar to FleetOfficerInfo, but given the officer code and read from the saved officer data.
/// </summary>
public class OfficerDetails : MonoBehaviour
{
	public Text OfficerName;
	public Text EngineeringValue;
	public Text DiplomacyValue;
	public Text ScienceValue;
	public Text CombatValue;
	public Text HealthValue;
	public Image OfficerImage;

	public string code = string.Empty;

	public void setOfficerStats(string officerCode)
	{
		SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
		if (officerData == null)
		{
			return;
		}
		code = officerCode;

		SetText(OfficerName, officerData.label.ToUpper());
		SetText(EngineeringValue, System.Convert.ToString(officerData.engineeringSkills));
		SetText(DiplomacyValue, System.Convert.ToString(officerData.diplomacySkills));
		SetText(ScienceValue, System.Convert.ToString(officerData.scienceSkills));
		SetText(CombatValue, System.Convert.ToString(officerData.combatSkills));
		SetText(HealthValue, officerData.health + "/" + officerData.maxHealth);
		if (OfficerImage != null)
		{
			OfficerImage.sprite = ResourceDatabase.Instance().GetSprite(officerCode);
		}
	}

	private static void SetText(Text field, string value)
	{
		if (field != null)
		{
			field.text = value;
		}
	}
}
