/*
 * Fills and animates an officer pop-up in two forms: a training-complete strip of officer panels
 * browsed with arrow buttons, or a single officer's name, art and four skill values with optional
 * "+N" increase labels. Init caches the Text fields under the "Panel" child, and the
 * single-officer methods write into those cached fields, so Init must run before them. Training
 * panels are built from a Resources prefab, parented under trainedOfficerContent, and scrolled by
 * tweening that container by the gap between the first two panels. For duplicates, each increase
 * is a master-value percentage of the base skill, and a coroutine later animates each increase
 * being added into its value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class OfficerPopUp : MonoBehaviour
{
    #region Variable Declarations
    /// <summary>
    /// Head transform that is reparented to the male or female neck point, so the head follows the
    /// body art for each gender.
    /// </summary>
    [SerializeField] public Transform officerHead;

    [SerializeField] public Transform maleOfficerNeckPoint;
    [SerializeField] public Transform femaleOfficerNeckPoint;
    /// <summary>
    /// Container of the training panels; scrolling moves this container rather than the panels.
    /// </summary>
    [SerializeField] public Transform trainedOfficerContent;

    [SerializeField] public Button rightArrowKey;
    [SerializeField] public Button leftArrowKey;
    [SerializeField] public Button okButton;
    [SerializeField] public Button closeButton;

    private Text titleText;
    private Text descText;
    private Text officerName;
    private Text combatSkillText;
    private Text scienceSkillText;
    private Text diplomacySkillText;
    private Text engineeringSkillText;
    private Text combatSkillAddText;
    private Text scienceSkillAddText;
    private Text diplomacySkillAddText;
    private Text engineeringSkillAddText;

    private Image characterBodyImage;
    private Image characterHeadImage;

    /// <summary>
    /// Panels added by UpdateTrainingCompletePopUp, in the order they were added;
    /// trainedOfficerPanelIndex is the one in view.
    /// </summary>
    private List<TrainedOfficerPanel> trainedOfficerPanelList;
    private int trainedOfficerPanelIndex;
    #endregion



    #region MonoBehaviour Methods
    // Use this for initialization
    public void Init()
    {
        titleText = transform.Find("Panel/titleText").GetComponent<Text>();
        descText = transform.Find("Panel/descText").GetComponent<Text>();
        officerName = transform.Find("Panel/OfficerName").GetComponent<Text>();
        combatSkillText = transform.Find("Panel/SkillsPanel/Combat/Text").GetComponent<Text>();
        scienceSkillText = transform.Find("Panel/SkillsPanel/Science/Text").GetComponent<Text>();
        diplomacySkillText = transform.Find("Panel/SkillsPanel/Diplomacy/Text").GetComponent<Text>();
        engineeringSkillText = transform.Find("Panel/SkillsPanel/Engineering/Text").GetComponent<Text>();
        combatSkillAddText = transform.Find("Panel/SkillsPanel/Combat/Add").GetComponent<Text>();
        scienceSkillAddText = transform.Find("Panel/SkillsPanel/Science/Add").GetComponent<Text>();
        diplomacySkillAddText = transform.Find("Panel/SkillsPanel/Diplomacy/Add").GetComponent<Text>();
        engineeringSkillAddText = transform.Find("Panel/SkillsPanel/Engineering/Add").GetComponent<Text>();
    }

    public void UpdateTrainingCompletePopUp(SessionOfficerData officerData, string trainingCode, int skillIncrease, bool isPopUpShowing = false)
    {
        // Created lazily so repeated calls append to the same list; the index is never reset here.
        if(trainedOfficerPanelList == null)
        {
            trainedOfficerPanelList = new List<TrainedOfficerPanel>();
        }

        // Looked up again here, so this path does not depend on Init having run.
        titleText = transform.Find("Panel/titleText").GetComponent<Text>();
        titleText.text = LocalizationManager.Instance.GetText("TRAINING_COMPLETE");

        // This runs before the new panel is added, so any interactivity refresh sees the list
        // count from before this call.
        EnableOrDisableArrowButtons(isPopUpShowing);

        TrainedOfficerPanel newTrainedOfficerPanel = CreateNewTrainedOfficerPanel();
        newTrainedOfficerPanel.UpdateOfficerTrainingInfo(officerData, trainingCode, skillIncrease);
        newTrainedOfficerPanel.transform.SetParent(trainedOfficerContent);
        newTrainedOfficerPanel.transform.localScale = Vector3.one;

        if(!trainedOfficerPanelList.Contains(newTrainedOfficerPanel))
        {
            trainedOfficerPanelList.Add(newTrainedOfficerPanel);
        }
    }

    /// <summary>
    /// Uses the fields cached by Init. officerCode must be a key of the officer data dictionary,
    /// since it is indexed directly.
    /// </summary>
    public void UpdateCloakedOfficerPopUp(string officerCode, bool newOfficer)
    {
        titleText.text = LocalizationManager.Instance.GetText("OFFICER_FOUND");

        descText.text = newOfficer ? LocalizationManager.Instance.GetText("NEW_OFFICER_FOUND") : LocalizationManager.Instance.GetText("OFFICER_SKILLS_INCREASED");

        OfficerDataStruct officerDefaultData = GameInfoController.Instance().GetOfficerDataDict()[officerCode];
        officerName.text = officerDefaultData.label;
        STGameManager.Instance().SetTextColorBasedOnOfficerRarity(officerName, officerDefaultData.rarity);

        UpdateCurrentSkillData(officerCode);

        // A new officer has no increase to show, so the "+N" labels are hidden; otherwise they are
        // computed from base skills.
        if(newOfficer)
        {
            EnableOrDisableIncreasedSkillText(false);
        }
        else
        {
            UpdateIncreasedSkillData(officerCode);
        }

        characterBodyImage = transform.Find("Panel/Character/Body").GetComponent<Image>();
        characterHeadImage = transform.Find("Panel/Character/Head").GetComponent<Image>();

        UpdateOfficerCharacterImage(officerCode, officerDefaultData.gender);
    }


    private TrainedOfficerPanel CreateNewTrainedOfficerPanel()
    {
        // Loads and instantiates the prefab on every call; the caller must parent and scale the
        // returned panel.
        GameObject prefabObject = Instantiate(Resources.Load("Prefabs/Common/TrainedOfficer") as GameObject);
        return prefabObject.GetComponent<TrainedOfficerPanel>();
    }
    
    private void EnableOrDisableArrowButtons(bool enable)
    {
        // Both arrows are shown or hidden together; interactivity is only recomputed when they are
        // shown.
        rightArrowKey.gameObject.SetActive(enable);
        leftArrowKey.gameObject.SetActive(enable);

        if(enable)
        {
            UpdateArrowButtonInteractivity();
        }
    }

    public void ArrowButtonAction(string arrowDir)
    {
        // Step size is the x gap between the first two panels, so at least two panels must exist.
        // Example: panels at x 100 and 400 give 300, and RIGHT moves the content by -300 to bring
        // the next panel into place.
        float xDistanceBetweenTwoPanel = Mathf.Abs(trainedOfficerPanelList[0].transform.position.x - trainedOfficerPanelList[1].transform.position.x);

        switch (arrowDir)
        {
            // Strings other than "RIGHT" and "LEFT" change nothing but still refresh the buttons
            // below.
            case "RIGHT":
                if (trainedOfficerPanelIndex < trainedOfficerPanelList.Count - 1)
                {
                    trainedOfficerPanelIndex++;
                    ScrollToOfficerPanel(xDistanceBetweenTwoPanel * -1f);
                }
                break;
            case "LEFT":
                if (trainedOfficerPanelIndex > 0)
                {
                    trainedOfficerPanelIndex--;
                    ScrollToOfficerPanel(xDistanceBetweenTwoPanel);
                }
                break;
        }

        UpdateArrowButtonInteractivity();
    }

    private void UpdateArrowButtonInteractivity()
    {
        // Index 0 is tested first, so with a single panel (where Count - 1 is also 0) left is
        // disabled and right stays enabled.
        if (trainedOfficerPanelIndex == 0)
        {
            leftArrowKey.interactable = false;
            rightArrowKey.interactable = true;
        }
        else if (trainedOfficerPanelIndex == trainedOfficerPanelList.Count - 1)
        {
            leftArrowKey.interactable = true;
            rightArrowKey.interactable = false;
        }
        else
        {
            leftArrowKey.interactable = true;
            rightArrowKey.interactable = true;
        }
    }

    private void ScrollToOfficerPanel(float xPosChange)
    {
        // World-space position; converting to Vector2 drops z, so the tween target only differs in
        // x and y.
        Vector2 trainedOfficerPanelOldPos = trainedOfficerContent.transform.position;
        Vector2 trainedOfficerPanelNewPos = trainedOfficerPanelOldPos + new Vector2(xPosChange, 0);

        // Arrows are hidden for the 0.5 s tween so a second click cannot start an overlapping
        // move; the completion callback shows them again and refreshes interactivity.
        EnableOrDisableArrowButtons(false);

        TweenAnimationManager.Instance().MoveObjectToTarget(trainedOfficerContent.transform, trainedOfficerPanelNewPos, 0.5f, delegate ()
        {
            EnableOrDisableArrowButtons(true);
        }, 0);
    }

    private void EnableOrDisableIncreasedSkillText(bool enable)
    {
        combatSkillAddText.gameObject.SetActive(enable);
        scienceSkillAddText.gameObject.SetActive(enable);
        diplomacySkillAddText.gameObject.SetActive(enable);
        engineeringSkillAddText.gameObject.SetActive(enable);
    }

    private void UpdateCurrentSkillData(string officerCode)
    {
        // Owned officers show their saved session skills; others show the base skills from game
        // data.
        bool purchased = SessionOfficerSavedData.Instance().IsPurchased(officerCode);
        if (purchased)
        {
            SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
            combatSkillText.text = officerData.combatSkills.ToString();
            scienceSkillText.text = officerData.scienceSkills.ToString();
            diplomacySkillText.text = officerData.diplomacySkills.ToString();
            engineeringSkillText.text = officerData.engineeringSkills.ToString();
        }
        else
        {
            OfficerDataStruct officerDefaultData = GameInfoController.Instance().GetOfficerDataDict()[officerCode];
            combatSkillText.text = officerDefaultData.baseCombatSkills.ToString();
            scienceSkillText.text = officerDefaultData.baseScienceSkill.ToString();
            diplomacySkillText.text = officerDefaultData.baseDiplomacySkill.ToString();
            engineeringSkillText.text = officerDefaultData.baseEngineeringSkill.ToString();
        }
    }

    private void UpdateIncreasedSkillData(string officerCode)
    {
        OfficerDataStruct officerDefaultData = GameInfoController.Instance().GetOfficerDataDict()[officerCode];
        // The master value is comma-separated and its first token is an integer percentage;
        // int.Parse throws if that token is not an integer.
        string text = MVController.Instance().getStringMasterValueBasedOnKey("DuplicateOfficerAMStore");
        string[] tokenText = text.Split(',');
        float percentageIncrease = int.Parse(tokenText[0]);
        
        // Example: a first token of "20" with baseCombatSkills 37 gives 0.2 × 37 = 7.4.
        float combatSkillMin = percentageIncrease * 0.01f * officerDefaultData.baseCombatSkills;
        float scienceSkillMin = percentageIncrease * 0.01f * officerDefaultData.baseScienceSkill;
        float engineeringSkillMin = percentageIncrease * 0.01f * officerDefaultData.baseEngineeringSkill;
        float diplomacySkillMin = percentageIncrease * 0.01f * officerDefaultData.baseDiplomacySkill;

        // Mathf.RoundToInt rounds halves to the even integer, so 7.4 becomes 7 and 2.5 becomes 2.
        int roundedCombatSkillMinValue = Mathf.RoundToInt(combatSkillMin);
        int roundedScienceSkillMinValue = Mathf.RoundToInt(scienceSkillMin);
        int roundedEngineeringSkillMinValue = Mathf.RoundToInt(engineeringSkillMin);
        int roundedDiplomacySkillMinValue = Mathf.RoundToInt(diplomacySkillMin);

        // Written with a leading "+", which AddTextAndFlashtext strips before parsing.
        combatSkillAddText.text = "+" + roundedCombatSkillMinValue;
        scienceSkillAddText.text = "+" + roundedScienceSkillMinValue;
        engineeringSkillAddText.text = "+" + roundedEngineeringSkillMinValue;
        diplomacySkillAddText.text = "+" + roundedDiplomacySkillMinValue;
    }

    private void UpdateOfficerCharacterImage(string officerCode, string gender)
    {
        // Body sprite key comes from Const.BodyIdleSpriteWithColor; head sprite key is the officer
        // code plus "_head".
        characterBodyImage.sprite = ResourceDatabase.Instance().GetSprite(Const.BodyIdleSpriteWithColor(officerCode));
        characterHeadImage.sprite = ResourceDatabase.Instance().GetSprite(officerCode + "_head");

        AllignOfficerHeadWithBody(gender);
    }

    private void AllignOfficerHeadWithBody(string gender)
    {
        // Each neck point uses its own fixed anchored offset. A gender other than "Male" or
        // "Female" leaves the head where it is.
        switch (gender)
        {
            case "Male":
                officerHead.SetParent(maleOfficerNeckPoint);
                officerHead.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2.53f, -0.49f);
                break;

            case "Female":
                officerHead.SetParent(femaleOfficerNeckPoint);
                officerHead.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1.76f, -1.52f);
                break;
        }
            
    }

    //******NEW OFFICER METHODS*******//
    public void UpdateDataForOfficerDailyReward(string officerCode)
    {
        // Read before anything changes: an already-owned officer counts as a duplicate, which gets
        // the skills-increased text and "+N" labels.
        bool purchased = SessionOfficerSavedData.Instance().IsPurchased(officerCode);
        OfficerDataStruct officerDefaultData = GameInfoController.Instance().GetOfficerDataDict()[officerCode];

        Transform panel = this.transform.Find("Panel");
        // Without a "Panel" child, the text, art, buttons and back action are skipped, but skill
        // values are still updated below.
        if (panel)
        {
            TweenAnimationManager.Instance().PopUpIncoming(panel, 0.4f);

            titleText.text = LocalizationManager.Instance.GetText("OFFICER_FOUND");

            descText.text = !purchased ? LocalizationManager.Instance.GetText("NEW_OFFICER_FOUND") : LocalizationManager.Instance.GetText("OFFICER_SKILLS_INCREASED");
            
            officerName.text = officerDefaultData.label;
            STGameManager.Instance().SetTextColorBasedOnOfficerRarity(officerName, officerDefaultData.rarity);
            characterBodyImage = panel.Find("Character/Body").GetComponent<Image>();
            characterHeadImage = panel.Find("Character/Head").GetComponent<Image>();

            UpdateOfficerCharacterImage(officerCode, officerDefaultData.gender);

            // Clearing first keeps reused buttons from stacking handlers across calls.
            okButton.onClick.RemoveAllListeners ();
            closeButton.onClick.RemoveAllListeners ();
            okButton.onClick.AddListener(() =>
            {
                // Both buttons play the same outgoing tween and then destroy the whole pop-up
                // object.
                TweenAnimationManager.Instance().PopUpOutgoing(panel, 0.15f, delegate ()
                {
                    Destroy(this.gameObject);
                });
                
            });

            closeButton.onClick.AddListener(() =>
            {
                TweenAnimationManager.Instance().PopUpOutgoing(panel, 0.15f, delegate ()
                {
                    Destroy(this.gameObject);
                });
                
            });

            // Lets the back action close the pop-up; ClosePopUp removes itself from
            // ExitTheGame.OnBackButtonPressed.
            ExitTheGame.Instance().AddActionToList(ClosePopUp);
        }
            
        //Update Skill Values
        UpdateCurrentSkillData(officerCode);
        // Owned officers get the "+N" labels and then the add animation; new officers have the
        // labels hidden.
        if (purchased)
        {
            UpdateIncreasedSkillData(officerCode);
            // Argument order matters: four add labels, then four value labels, in the same skill
            // order, so index i of each half refers to the same skill.
            StartCoroutine(AddTextAndFlashtext(combatSkillAddText, diplomacySkillAddText, engineeringSkillAddText, scienceSkillAddText, combatSkillText, diplomacySkillText, engineeringSkillText, scienceSkillText));
        }
        else
        {
            EnableOrDisableIncreasedSkillText(false);
        }
    }

    private void ClosePopUp()
    {
        // Destroy takes effect at the end of the frame, so the unsubscribe after it still runs.
        Destroy(this.gameObject);
        ExitTheGame.Instance().OnBackButtonPressed -= ClosePopUp;
    }

    /// <summary>
    /// Expects exactly eight Text entries, the first four being add labels and the next four value
    /// labels; fewer than eight throws an index error.
    /// </summary>
    private IEnumerator AddTextAndFlashtext(params Text[] sourceObj)
    {
        if (sourceObj != null && sourceObj.Length > 0)
        {
            List<Text> valueText = new List<Text>();
            List<Text> addedText = new List<Text>();
            for (int i = 0; i < 4; i++)
            {
                addedText.Add(sourceObj[i]);
            }
            for (int i = 4; i < 8; i++)
            {
                valueText.Add(sourceObj[i]);
            }

            int valueFinal = 0;
            // Half-second wait before the labels start animating.
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < 4; i++)
            {
                int temp1;
                // TryParse leaves 0 when a label is not a number. Example: "+7" becomes 7 and "37"
                // becomes 37, so 44 is passed as the final value.
                int.TryParse(addedText[i].text.ToString().TrimStart('+'), out temp1);
                int temp2;
                int.TryParse(valueText[i].text.ToString(), out temp2);
                valueFinal = temp1 + temp2;
                // AddTwoTextAnimation gets the add label, the value label and the final total for
                // each skill.
                TweenAnimationManager.Instance().AddTwoTextAnimation(addedText[i], valueText[i], valueFinal);
            }
            // Ends the coroutine one frame after starting the four animations.
            yield return null;
        }
    }
    #endregion
}
