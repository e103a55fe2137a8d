/*
 * Drives one selectable row in an officer training list whose first child is a Button. Awake wires
 * that button to OnSkillSelected and caches the normal sprite and the button's pressed sprite. A
 * click reads the selected object from the EventSystem, sets SVPlayerManager's training type from
 * the row's name, and swaps sprites across all sibling rows. SetData fills the two labels from the
 * GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OfficerSkillsItem : MonoBehaviour
{
    /// <summary>
    /// Static, so every row shares it; it holds the sibling index of the last selected row.
    /// </summary>
    public static int selectedItemIndex;
    
	GameObject go_OfficerStats;
    GameObject go_OfficerDilithiumStat;
    Text commandTxt;
    Text researchTxt;
    Text powerTxt;
    Text dilithiumTxt;
    Text timeToTrainTxt;
    Sprite normalSprite;
    Sprite selectedSprite;
    Image officerImage;

    public Text nameOftheButtonText;
    public Text requiredValueText;

    GameObject traingingPanelObj;
    GameObject officer;
    
    private void Awake()
    {
        this.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
            OnSkillSelected(this.gameObject);
        });
        normalSprite = this.transform.GetChild(0).GetComponent<Image>().sprite;
        // The button's pressed sprite is reused as the lasting selected look.
        selectedSprite = this.transform.GetChild(0).GetComponent<Button>().spriteState.pressedSprite;
        officerImage = GameObject.Find("OfficerImage").GetComponent<Image>();
        if (go_OfficerDilithiumStat != null)
        {
            go_OfficerDilithiumStat.SetActive(false);
        }
    }

	public void SetData(SessionOfficerData data, bool isTrue)
	{
        // For example, a row named Science shows SCIENCE TRAINING and +10 SCIENCE.
        nameOftheButtonText.text = this.gameObject.name.ToUpper() + " TRAINING";
        requiredValueText.text = "+10 " + this.gameObject.name.ToUpper();
    }
    
    public void OnSkillSelected(GameObject go)
    {
        GameObject selectedItem = EventSystem.current.currentSelectedGameObject;
        Sprite selectedItemSprite = selectedItem.GetComponent<Image>().sprite;
        Button selectedItemButton = selectedItem.GetComponent<Button>();

		// The clicked Button's parent is the row. Its lower-cased name picks the training type,
		// and any other name leaves the previous type in place.
		if (selectedItem.transform.parent.name.ToLower() == "engineering") {
            SVPlayerManager.Instance().trainingTypeSelected = ShipView.TrainingType.Engineering;
        } else if (selectedItem.transform.parent.name.ToLower() == "diplomacy") {
            SVPlayerManager.Instance().trainingTypeSelected = ShipView.TrainingType.Diplomacy;
        } else if (selectedItem.transform.parent.name.ToLower() == "science") {
            SVPlayerManager.Instance().trainingTypeSelected = ShipView.TrainingType.Science;
        } else if (selectedItem.transform.parent.name.ToLower() == "combat") {
            SVPlayerManager.Instance().trainingTypeSelected = ShipView.TrainingType.Combat;
        } else if (selectedItem.transform.parent.name.ToLower() == "special") {
            SVPlayerManager.Instance().trainingTypeSelected = ShipView.TrainingType.Special;
        }

        // Every sibling row except the clicked one gets this row's normalSprite; the clicked row
        // gets selectedSprite and its index is stored.
        for (int i = 0; i < this.transform.parent.childCount; i++)
        {
            if (i != selectedItem.transform.parent.GetSiblingIndex())
            {
                this.transform.parent.GetChild(i).GetChild(0).GetComponent<Image>().sprite = normalSprite;
            }
            else
            {
                selectedItemIndex = i;
                selectedItemButton.GetComponent<Image>().sprite = selectedSprite;
                timeToTrainTxt.text = new Time_HHMMSS(10, false).formattedTime;
            }
        }
    }

    public void SetDefault()
	{
        Button selectedItemButton = this.transform.GetChild(0).GetComponent<Button>();
		selectedItemButton.GetComponent<Image>().sprite = selectedSprite;
        timeToTrainTxt.text = new Time_HHMMSS(10, false).formattedTime;
    }
}
