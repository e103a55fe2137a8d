/*
 * Shows the result of an officer's training: a description, the name, current skill values, a "+N"
 * label on the trained skill, and body and head sprites. The head is attached to a gender-specific
 * neck point. UpdateOfficerTrainingInfo drives the other methods.
 */
using UnityEngine;
using UnityEngine.UI;
public class TrainedOfficerPanel : MonoBehaviour
{
	public Transform officerHead;
	public Transform maleOfficerNeckPoint;
	public Transform femaleOfficerNeckPoint;

    public Image characterBodyImage, characterHeadImage;
    // officer panel
    public Text descText, officerName ;
    // add text
    public Text combatSkillAddText, scienceSkillAddText, diplomacySkillAddText, engineeringSkillAddText;
    // skill text
    public Text combatSkillText, scienceSkillText, diplomacySkillText, engineeringSkillText;


    /// <summary>
    /// Defaults are an empty trainingCode and 0. An empty code matches no case, so all four "+"
    /// labels are shown with whatever text they already hold.
    /// </summary>
    public void UpdateOfficerTrainingInfo(SessionOfficerData officerData,string trainingCode="",int skillIncrease=0)
    {
        // changing text
        descText.text = LocalizationManager.Instance.GetText("UI_OFFICER") + " " + officerData.label + " " + LocalizationManager.Instance.GetText("HAS_SUCCESS_OFFICER") + " " + LocalizationManager.Instance.GetText("UI_" + trainingCode);
        officerName.text = officerData.label;
        // they might have already trained so skill values could be changed
        UpdateCurrentSkillData(officerData);
        // All four add labels are turned on, but only the matching one gets new text. For example,
        // "COMBAT" with 3 sets combat to "+3", and the others keep their earlier text.
        EnableOrDisableIncreasedSkillText(true);
        switch (trainingCode)
        {
            case "COMBAT":
                combatSkillAddText.text = "+" + skillIncrease;
                break;
            case "SCIENCE":
                scienceSkillAddText.text = "+" + skillIncrease;
                break;
            case "DIPLOMACY":
                diplomacySkillAddText.text = "+" + skillIncrease;
                break;
            case "ENGINEERING":
                engineeringSkillAddText.text = "+" + skillIncrease;
                break;
            default:
                break;
        }



        UpdateOfficerCharacterImage(officerData);
    }
    public void UpdateCurrentSkillData(SessionOfficerData officerData)
    {
        combatSkillText.text = officerData.combatSkills.ToString();
        scienceSkillText.text = officerData.scienceSkills.ToString();
        diplomacySkillText.text = officerData.diplomacySkills.ToString();
        engineeringSkillText.text = officerData.engineeringSkills.ToString();
    }

    public void EnableOrDisableIncreasedSkillText(bool enable)
    {
        combatSkillAddText.gameObject.SetActive(enable);
        scienceSkillAddText.gameObject.SetActive(enable);
        diplomacySkillAddText.gameObject.SetActive(enable);
        engineeringSkillAddText.gameObject.SetActive(enable);
    }

    private void UpdateOfficerCharacterImage(SessionOfficerData officerData)
    {
        // The body sprite name comes from Const.BodyIdleSpriteWithColor for the officer code, and
        // the head sprite is the code plus "_head".
        characterBodyImage.sprite = ResourceDatabase.Instance().GetSprite(Const.BodyIdleSpriteWithColor(officerData.code));
        characterHeadImage.sprite = ResourceDatabase.Instance().GetSprite(officerData.code + "_head");

        AllignOfficerHeadWithBody(officerData.gender);
    }

    private void AllignOfficerHeadWithBody(string gender)
    {
        // Only the exact strings "Male" and "Female" reparent the head. Any other value leaves it
        // on its current parent and position.
        switch (gender)
        {
            case "Male":
                officerHead.SetParent(maleOfficerNeckPoint);
                // The anchored position is set after reparenting, so it is an offset within the
                // new neck point.
                officerHead.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2.53f, -0.49f);
                break;
            case "Female":
                officerHead.SetParent(femaleOfficerNeckPoint);
                officerHead.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1.76f, -1.52f);
                break;
            default:
                break;
        }
    }
}
