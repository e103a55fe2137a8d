/*
 * Runs the popup that opens an officer pack: a capsule animation plays, the purchased officers are
 * shown one card at a time, and at the end every card floats into a scroll panel before the popup
 * closes. SetData picks the capsule tier from the list size and starts the capsule animation.
 * CapsuleAnimFinished builds the next card through SetUI and advances officerCount.
 * ShowNextOfficer either reopens the capsule for the next officer or, once all are shown, runs the
 * closing sequence. Each card waits in the capsule until its handler clears
 * isWaitingToaddToscroll, and is then parked hidden in officerPanel until AppearingOfficerOnPanel
 * reveals all parked cards together. The skip button raises the global Time.timeScale, several
 * steps set it back to 1, and at the end the same button is rebound to close the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PackOpen : MonoBehaviour
{
    /// <summary>
    /// Officer codes in reveal order. officerCount indexes into this list, and its Count is
    /// compared with mvofficerCount to pick the capsule tier.
    /// </summary>
    private List<string> officerList;
    /// <summary>
    /// Codes found here are shown as newly gained officers. Any code not in this list is shown as a
    /// duplicate with a skill bonus.
    /// </summary>
    private List<string> uniqofficerList;
    /// <summary>
    /// Handler of the card built most recently; each SetUI call overwrites it.
    /// </summary>
    private OfficerPurchaseAnimationHandler officerAnimScript;

    /// <summary>
    /// Capsule animator. States are played by name, with the name chosen by the same tier test in
    /// SetData, ShowNextOfficer and CapsuleAnimation.
    /// </summary>
    [HideInInspector]
    public Animator anim;
    /// <summary>
    /// Animator of the latest card. It stays null until the first SetUI, and SkipButtonAction
    /// checks for that.
    /// </summary>
    private Animator officerAnim;
    public GameObject go_packbutton;
    GameObject officerObj;
    public GameObject scrollViewPanel;
    public GameObject officerPanel;
    public GameObject Capsule;
    public Button skipAnimationButton;
    public Button OkButton;

    //Texts of Popup and Officer
    public Text packName;
    /// <summary>
    /// These card Text fields are reassigned by every SetUI, so after the first card they point at
    /// the latest card only; CalltextFlashOndisplay animates whichever card was built last.
    /// </summary>
    Text officerName;
    Text duplicateOfficerName;
    Text combatSkill;
    Text scienceSkill;
    Text engineeringSkill;
    Text diplomacySkill;
    Text duplicateCombatSkill;
    Text duplicateScienceSkill;
    Text duplicateEngineeringSkill;
    Text duplicateDiplomacySkill;
    Text addedCombatSkill;
    Text addedScienceSkill;
    Text addedEngineeringSkill;
    Text addedDiplomacySkill;
    private Text officerButtonName;
    private Text officerTypeText;
    private Text dupOfficerFoundTitleText;
    private Text dupOfficerFoundText;

    /// <summary>
    /// Index in officerList of the next officer to build. SetData resets it to 0 and
    /// CapsuleAnimFinished increments it after each SetUI.
    /// </summary>
    private int officerCount;
    /// <summary>
    /// Time.timeScale is global, so while this value is applied every scaled wait and animation in
    /// the game runs five times faster until something sets the scale back to 1.
    /// </summary>
    private float timeScaleIncreamentValue = 5f;
    /// <summary>
    /// Delay before the capsule reopens or closes in ShowNextOfficer. It is 1 s normally and 0.3 s
    /// after a skip, and ShowNextOfficer resets it to 1 after each use.
    /// </summary>
    public float waitTimeOfOffAppearance;

    /// <summary>
    /// Entries of the shop data string split on '@'. mvofficerCount holds the second '&amp;' field
    /// of each entry, and the tier tests parse it as officer-count thresholds.
    /// </summary>
    public string[] mvShopString;
	public string[] mvofficerCount;

    private void Awake()
    {
		// Every entry needs at least one '&', or indexing [1] throws. The tier tests read up to
		// index 2, so up to three entries can be needed.
		mvShopString = Hud.Instance().shopDatafullString.Split('@');
		mvofficerCount = new string[mvShopString.Length];
		for(int i =0;i<mvShopString.Length;i++){
			// For a hypothetical entry "A&5&B", officerCount[1] is "5".
			string[] officerCount = mvShopString[i].Split('&');
			mvofficerCount[i] = officerCount[1];
		}
    }

    void Start()
    {
        // The prefab is loaded once and cloned for every officer in SetUI, so Start must run
        // before the first card is built.
        officerObj = Resources.Load("Prefabs/Common/OfficerContent") as GameObject;
        waitTimeOfOffAppearance = 1.0f;
        // Clearing first leaves exactly one listener. AppearingOfficerOnPanel later swaps it for
        // OnTapAction in the same way.
        skipAnimationButton.onClick.RemoveAllListeners();
        skipAnimationButton.onClick.AddListener(delegate
        {
            SkipButtonAction();
        });
    }

    public void OkButtonAction()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        // Hides the container two levels up, then destroys this popup object.
        transform.parent.parent.gameObject.SetActive(false);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Stores the pack contents and starts the tier-specific capsule opening. With hypothetical
    /// thresholds 1, 5 and 10: a list of 1 plays bronze, 3 plays the medium capsule, 8 plays gold,
    /// and 12 (or 0) falls to the last branch.
    /// </summary>
    public void SetData(List<string> data, List<string> uniqList, string packname)
    {
        officerCount = 0;
        officerList = data;
        // The pack name is uppercased to form the localization key.
        packName.text = LocalizationManager.Instance.GetText(packname.ToUpper());
        uniqofficerList = uniqList;

        // int.Parse runs on every test, so a non-numeric threshold throws here.
        if (data.Count == int.Parse(mvofficerCount[0]))
        {
            packName.color = Const.COLOR_CODE_BASIC_PACK;
            anim.Play("CharacterCapsuleBronze");
        }
        else if (data.Count > int.Parse(mvofficerCount[0]) && data.Count <= int.Parse(mvofficerCount[1]))
        {
            packName.color = Const.COLOR_CODE_MEDIUM_PACK;
            anim.Play("CharacterCapsule");
        }
        else if (data.Count > int.Parse(mvofficerCount[1]) && data.Count <= int.Parse(mvofficerCount[2]))
        {
            packName.color = Const.COLOR_CODE_PREMIUM_PACK;
            anim.Play("CharacterCapsuleGold");
        }
        else
        {
            // Counts below the first threshold or above the third get the basic colour but the
            // medium capsule animation.
            packName.color = Const.COLOR_CODE_BASIC_PACK;
            anim.Play("CharacterCapsule");
        }
    }

    /// <summary>
    /// Builds one officer card inside the capsule. It fills in names, skills and sprites, styles
    /// the card by rarity, plays the reveal sound and sets the handler state that drives the card's
    /// move.
    /// </summary>
    private void SetUI(string officerCode)
    {
        SessionOfficerData officer = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
        // The dictionary indexer throws KeyNotFoundException if the code is missing from the
        // static officer data.
        OfficerDataStruct off = GameInfoController.Instance().GetOfficerDataDict()[officerCode];
        Sprite spriteHead = ResourceDatabase.Instance().GetSprite(officerCode + "_head");

        GameObject officerGo = Instantiate(officerObj);
        // worldPositionStays false keeps the prefab's local layout. Sibling index 1 puts the card
        // after the capsule's first child, so the card draws above it.
        officerGo.transform.SetParent(Capsule.transform, false);
        officerGo.transform.SetSiblingIndex(1);
        officerObj.name = officer.label;
        officerAnimScript = officerGo.GetComponent<OfficerPurchaseAnimationHandler>();
        officerAnim = officerGo.GetComponent<Animator>();

        // This flag keeps the card in the capsule. MoveOfficerToScrollPanel polls it every frame
        // and moves the card only once it is cleared.
        officerAnimScript.isWaitingToaddToscroll = true;
        StartCoroutine(MoveOfficerToScrollPanel(officerGo));
        officerGo.transform.Find("mainCharacterHolder/HeadImage").GetComponent<Image>().sprite = spriteHead;
        officerGo.transform.Find("Duplicate/HeadImage (1)").GetComponent<Image>().sprite = spriteHead;

        Image platformColorImage = officerGo.transform.Find("mainCharacterHolder/Platform/Color").GetComponent<Image>();
        Image rareRaysImage = officerGo.transform.Find("RareRays").GetComponent<Image>();
        officerButtonName = officerGo.transform.Find("OfficerName").GetComponent<Text>();
        officerName = officerGo.transform.Find("mainCharacterHolder/InfoPanel/OfficerName").GetComponent<Text>();
        GameObject skillPanel = officerGo.transform.Find("mainCharacterHolder/SkillPanel").gameObject;
        GameObject duplicateSkillPanel = officerGo.transform.Find("Duplicate/DuplicateSkillPanel").gameObject;

        officerName.text = officer.label;
        officerButtonName.text = officer.labelShort;
        officerTypeText = officerGo.transform.Find("mainCharacterHolder/InfoPanel/OfficerType").GetComponent<Text>();

        combatSkill = skillPanel.transform.Find("Combat/Text").GetComponent<Text>();
        scienceSkill = skillPanel.transform.Find("Science/Text").GetComponent<Text>();
        engineeringSkill = skillPanel.transform.Find("Engineering/Text").GetComponent<Text>();
        // Transform.Find matches names exactly, so the trailing space in "Text " (and in
        // "BodyImage " below) must match the prefab hierarchy.
        diplomacySkill = skillPanel.transform.Find("Diplomacy/Text ").GetComponent<Text>();

        duplicateCombatSkill = duplicateSkillPanel.transform.Find("Combat/Text").GetComponent<Text>();
        duplicateScienceSkill = duplicateSkillPanel.transform.Find("Science/Text").GetComponent<Text>();
        duplicateEngineeringSkill = duplicateSkillPanel.transform.Find("Engineering/Text").GetComponent<Text>();
        duplicateDiplomacySkill = duplicateSkillPanel.transform.Find("Diplomacy/Text ").GetComponent<Text>();

        addedCombatSkill = duplicateSkillPanel.transform.Find("Combat/DuplicateSkill").GetComponent<Text>();
        addedScienceSkill = duplicateSkillPanel.transform.Find("Science/DuplicateSkill").GetComponent<Text>();
        addedEngineeringSkill = duplicateSkillPanel.transform.Find("Engineering/DuplicateSkill").GetComponent<Text>();
        addedDiplomacySkill = duplicateSkillPanel.transform.Find("Diplomacy/DuplicateSkill").GetComponent<Text>();

        dupOfficerFoundTitleText = officerGo.transform.Find("DuplicateOfficerNametext/DupOfficerFoundTextTitle").GetComponent<Text>();
        dupOfficerFoundText = officerGo.transform.Find("DuplicateOfficerNametext/DupOfficerFoundText").GetComponent<Text>();
        dupOfficerFoundTitleText.text = "DUPLICATE OFFICER FOUND";
        dupOfficerFoundText.text = officerName.text + " GAINS SKILL!";
        dupOfficerFoundTitleText.color = new Color32(100, 255, 255, 255);

		// This is the new-officer case. Only the main skill panel is shown, with the officer's
		// current skills.
		if (uniqofficerList.Contains(officerCode))
		{
			skillPanel.SetActive(true);
			duplicateSkillPanel.SetActive(false);
			combatSkill.text = officer.combatSkills.ToString();
			scienceSkill.text = officer.scienceSkills.ToString();
			engineeringSkill.text = officer.engineeringSkills.ToString();
			diplomacySkill.text = officer.diplomacySkills.ToString();
		}
		else
		{
			string[] oadJson;
			// The second comma-separated field of this master value is parsed as a whole-number
			// percentage of base skill.
			string duplicateData = MVController.Instance().getStringMasterValueBasedOnKey("DuplicateOfficerAMStore");
			oadJson = duplicateData.Split(',');
			float factor = int.Parse(oadJson[1]);
			skillPanel.SetActive(false);
			duplicateSkillPanel.SetActive(true);

			// Bonus = factor% of the base skill. Example: factor 10 and base combat 45 give 4.5,
			// and Mathf.RoundToInt rounds halves to even, so the bonus is 4.
			float amountToDeductCombat = (factor * 0.01f) * off.baseCombatSkills;
			float amountToDeductScience = (factor * 0.01f) * off.baseScienceSkill;
			float amountToDeductEngineering = (factor * 0.01f) * off.baseEngineeringSkill;
			float amountToDeductDiplomacy = (factor * 0.01f) * off.baseDiplomacySkill;

			int combatSkillOff = officer.combatSkills;
			int scienceSkillOff = officer.scienceSkills;
			int engineeringSkillOff = officer.engineeringSkills;
			int diplomacySkillOff = officer.diplomacySkills;

			// The main panel is hidden in this branch, but its texts are still filled with the
			// pre-bonus values.
			combatSkill.text = (combatSkillOff - Mathf.RoundToInt(amountToDeductCombat)).ToString();
			scienceSkill.text = (scienceSkillOff - Mathf.RoundToInt(amountToDeductScience)).ToString();
			engineeringSkill.text = (engineeringSkillOff - Mathf.RoundToInt(amountToDeductEngineering)).ToString();
			diplomacySkill.text = (diplomacySkillOff - Mathf.RoundToInt(amountToDeductDiplomacy)).ToString();

			// Shows current minus bonus, e.g. current combat 60 with bonus 4 shows 56 next to
			// "+4". AddTextAndFlashtext later adds the two back to 60.
			duplicateCombatSkill.text = (combatSkillOff - Mathf.RoundToInt(amountToDeductCombat)).ToString();
			duplicateScienceSkill.text = (scienceSkillOff - Mathf.RoundToInt(amountToDeductScience)).ToString();
			duplicateEngineeringSkill.text = (engineeringSkillOff - Mathf.RoundToInt(amountToDeductEngineering)).ToString();
			duplicateDiplomacySkill.text = (diplomacySkillOff - Mathf.RoundToInt(amountToDeductDiplomacy)).ToString();

			addedCombatSkill.text = "+" + Mathf.RoundToInt(amountToDeductCombat).ToString();
			addedScienceSkill.text = "+" + Mathf.RoundToInt(amountToDeductScience).ToString();
			addedEngineeringSkill.text = "+" + Mathf.RoundToInt(amountToDeductEngineering).ToString();
			addedDiplomacySkill.text = "+" + Mathf.RoundToInt(amountToDeductDiplomacy).ToString();
		}

		officerGo.SetActive(true);
        Sprite spriteBody = ResourceDatabase.Instance().GetSprite(Const.BodyIdleSpriteWithColor(officerCode));
        officerGo.transform.Find("mainCharacterHolder/BodyImage ").GetComponent<Image>().sprite = spriteBody;
        officerGo.transform.Find("Duplicate/BodyImage (1)").GetComponent<Image>().sprite = spriteBody;

        // Both rarity blocks below are identical except for the final stateAnim. Rarity 1 to 4
        // maps to super rare, rare, medium and common, and any other value gets the common label.
        if (uniqofficerList.Contains(officerCode))
        {
            // Rarity 4 changes only the type text and sound, so the platform, ray and name colours
            // stay as they are in the prefab.
            if (off.rarity == 4)
            {
                officerAnimScript.typePack = OfficerPacktype.COMMON;
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_COMMON") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(255, 255, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_COMMON);
            }
            else if (off.rarity == 3)
            {
                // Rarity 3 is labelled medium but uses the COMMON pack type for the handler.
                officerAnimScript.typePack = OfficerPacktype.COMMON;
                platformColorImage.color = new Color32(255, 184, 0, 255);
                officerButtonName.color = new Color32(255, 184, 0, 255);
                rareRaysImage.color = new Color32(255, 184, 0, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_MEDIUM") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(255, 184, 0, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_MEDIUM);
            }
            else if (off.rarity == 2)
            {
                officerAnimScript.typePack = OfficerPacktype.RARE;
                platformColorImage.color = new Color32(0, 186, 255, 255);
                officerButtonName.color = new Color32(0, 186, 255, 255);
                rareRaysImage.color = new Color32(0, 186, 255, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_RARE") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(0, 186, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_RARE);
            }
            else if (off.rarity == 1)
            {
                officerAnimScript.typePack = OfficerPacktype.SUPER_RARE;
                platformColorImage.color = new Color32(213, 46, 255, 255);
                officerButtonName.color = new Color32(213, 46, 255, 255);
                rareRaysImage.color = new Color32(213, 46, 255, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_SUPERRARE") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(213, 46, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_SUPERRARE);

            }
            else
            {
                // The fallback uses the rare blue for platform and rays but keeps the common
                // label, and it leaves the button name colour unchanged.
                officerAnimScript.typePack = OfficerPacktype.COMMON;
                platformColorImage.color = new Color32(0, 186, 255, 255);
                rareRaysImage.color = new Color32(0, 186, 255, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_COMMON") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(255, 255, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_COMMON);
            }

            // New officers move right with the plain state, and duplicates use
            // MOVE_DUPLICATE_TO_RIGHT below.
            officerAnimScript.stateAnim = OfficerAnimationState.MOVE_TO_RIGHT;
        }
        else
        {
            if (off.rarity == 4)
            {
                officerAnimScript.typePack = OfficerPacktype.COMMON;
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_COMMON") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(255, 255, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_COMMON);
            }
            else if (off.rarity == 3)
            {
                officerAnimScript.typePack = OfficerPacktype.COMMON;
                platformColorImage.color = new Color32(255, 184, 0, 255);
                officerButtonName.color = new Color32(255, 184, 0, 255);
                rareRaysImage.color = new Color32(255, 184, 0, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_MEDIUM") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(255, 184, 0, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_MEDIUM);
            }
            else if (off.rarity == 2)
            {
                officerAnimScript.typePack = OfficerPacktype.RARE;
                platformColorImage.color = new Color32(0, 186, 255, 255);
                officerButtonName.color = new Color32(0, 186, 255, 255);
                rareRaysImage.color = new Color32(0, 186, 255, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_RARE") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(0, 186, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_RARE);
            }
            else if (off.rarity == 1)
            {
                officerAnimScript.typePack = OfficerPacktype.SUPER_RARE;
                platformColorImage.color = new Color32(213, 46, 255, 255);
                officerButtonName.color = new Color32(213, 46, 255, 255);
                rareRaysImage.color = new Color32(213, 46, 255, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_SUPERRARE") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(213, 46, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_SUPERRARE);
            }
            else
            {
                officerAnimScript.typePack = OfficerPacktype.COMMON;
                platformColorImage.color = new Color32(0, 186, 255, 255);
                rareRaysImage.color = new Color32(0, 186, 255, 255);
                officerTypeText.text = LocalizationManager.Instance.GetText("OFFICER_COMMON") + " " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
                officerTypeText.color = new Color32(255, 255, 255, 255);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_OFFICER_COMMON);
            }

            officerAnimScript.stateAnim = OfficerAnimationState.MOVE_DUPLICATE_TO_RIGHT;
        }

        // Runs after every card, so the skip button becomes interactable again 0.8 s after each
        // reveal.
        StartCoroutine(SkipAnimationButtonEnableDisable());

    }

    IEnumerator SkipAnimationButtonEnableDisable()
    {
        // WaitForSeconds uses scaled time, so at the skip scale of 5 this wait lasts about 0.16
        // real seconds.
        yield return new WaitForSeconds(0.8f);
        skipAnimationButton.interactable = true;
    }
    /// <summary>
    /// Speeds things up only while an animation is still playing, going by a comparison of the
    /// state's length with its normalizedTime on layer 0. Both animators are checked, and either
    /// one can trigger the same speed-up.
    /// </summary>
    public void SkipButtonAction()
    {
        if (officerAnim != null)
        {
            if (officerAnim.GetCurrentAnimatorStateInfo(0).length > officerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime)
            {
                Time.timeScale = timeScaleIncreamentValue;
                waitTimeOfOffAppearance = 0.3f;
            }
        }

        if (anim != null)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).length > anim.GetCurrentAnimatorStateInfo(0).normalizedTime)
            {
                Time.timeScale = timeScaleIncreamentValue;
                waitTimeOfOffAppearance = 0.3f;
            }
        }

    }

    /// <summary>
    /// Final close, reached through the skip button once it has been rebound. It updates the quest
    /// check, hides the purchase content, releases sprites and destroys the popup.
    /// </summary>
    public void OnTapAction()
    {
        QuestManager.Instance().CheckBuyOfficerPackQuest();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        Hud.Instance().purchaseContent.SetActive(false);

        for (int i = 0; i < officerPanel.transform.childCount; i++)
        {
            Transform child = officerPanel.transform.GetChild(i);
            // Only children whose name contains "Rare" and that still have a sprite are unloaded.
            // Setting the sprite to null afterwards drops the reference to the unloaded asset.
            if (child.name.Contains("Rare") && child.GetComponent<Image>().sprite != null)
            {
                Debug.Log("Unloaded Sprite: " + child.GetComponent<Image>().sprite.name);
                Resources.UnloadAsset(child.GetComponent<Image>().sprite);
                child.GetComponent<Image>().sprite = null;
            }
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Builds the card at officerCount and only then advances the index. Calls made after the list
    /// is used up, or before SetData, do nothing.
    /// </summary>
    public void CapsuleAnimFinished()
    {
        if (officerList != null)
        {
            if (officerCount < officerList.Count)
            {
                SetUI(officerList[officerCount]);
                officerCount++;
            }
        }
    }

    /// <summary>
    /// Returns the capsule to its tier idle state, then either reopens it for the next officer or
    /// runs the closing sequence.
    /// </summary>
    public void ShowNextOfficer()
    {
        if (officerList.Count == int.Parse(mvofficerCount[0]))
        {
            anim.Play("CapsuleIdleBronze");
        }
        else if (officerList.Count > int.Parse(mvofficerCount[0]) && officerList.Count <= int.Parse(mvofficerCount[1]))
        {
            anim.Play("CapsuleIdle");
        }
        else if (officerList.Count > int.Parse(mvofficerCount[1]) && officerList.Count <= int.Parse(mvofficerCount[2]))
        {
            anim.Play("CapsuleIdleGold");
        }
        else
        {
            anim.Play("CapsuleIdle");
        }

        // officerCount was already advanced by CapsuleAnimFinished. With 3 officers, after the
        // third card the count is 3, so this branch goes to the final sequence.
        if (officerCount < officerList.Count)
        {
            StartCoroutine(CapsuleAnimation(false, waitTimeOfOffAppearance));
        }
        else
        {
            StartCoroutine(CapsuleAnimation(true, waitTimeOfOffAppearance));
        }

        // The delay argument was already evaluated when the coroutine started, so a skip shortens
        // only this one wait.
        waitTimeOfOffAppearance = 1.0f;

    }

    /// <summary>
    /// Resets the global speed, then animates the latest card's bonuses into its values. The
    /// argument order pairs position i with i+4 by skill (combat, diplomacy, engineering, science),
    /// and AddTextAndFlashtext relies on that pairing.
    /// </summary>
    public void CalltextFlashOndisplay()
    {
        Time.timeScale = 1.0f;
        StartCoroutine(AddTextAndFlashtext(addedCombatSkill, addedDiplomacySkill, addedEngineeringSkill, addedScienceSkill, duplicateCombatSkill, duplicateDiplomacySkill, duplicateEngineeringSkill, duplicateScienceSkill));
    }

    /// <summary>
    /// Waits, then either replays the tier's opening animation for the next officer or plays the
    /// move-away animation and reveals every parked card.
    /// </summary>
    IEnumerator CapsuleAnimation(bool isAllDone, float delay)
    {
        Time.timeScale = 1.0f;
        // The scale is reset before waiting, so the delay runs at normal speed even after a skip.
        yield return new WaitForSeconds(delay);

        if (!isAllDone)
        {
            if (officerList.Count == int.Parse(mvofficerCount[0]))
            {
                anim.Play("CharacterCapsuleBronze");
            }
            else if (officerList.Count > int.Parse(mvofficerCount[0]) && officerList.Count <= int.Parse(mvofficerCount[1]))
            {
                anim.Play("CharacterCapsule");
            }
            else if (officerList.Count > int.Parse(mvofficerCount[1]) && officerList.Count <= int.Parse(mvofficerCount[2]))
            {
                anim.Play("CharacterCapsuleGold");
            }
            else
            {
                anim.Play("CharacterCapsule");
            }
        }
        else
        {
            // The final sequence waits one more second before the capsule moves away.
            yield return new WaitForSeconds(1.0f);
            if (officerList.Count == int.Parse(mvofficerCount[0]))
            {
                anim.Play("CapsuleMoveBronze");
            }
            else if (officerList.Count > int.Parse(mvofficerCount[0]) && officerList.Count <= int.Parse(mvofficerCount[1]))
            {
                anim.Play("CapsuleMove");
            }
            else if (officerList.Count > int.Parse(mvofficerCount[1]) && officerList.Count <= int.Parse(mvofficerCount[2]))
            {
                anim.Play("CapsuleMoveGold");
            }
            else
            {
                anim.Play("CapsuleMove");
            }
            // Shows the container two levels above officerPanel, which is where the parked cards
            // live.
            officerPanel.transform.parent.parent.gameObject.SetActive(true);
            StartCoroutine(AppearingOfficerOnPanel());
        }

    }

    /// <summary>
    /// Holds a card in the capsule until its handler clears isWaitingToaddToscroll, then parks it,
    /// hidden and idle, in officerPanel.
    /// </summary>
    IEnumerator MoveOfficerToScrollPanel(GameObject GO)
    {
        OfficerPurchaseAnimationHandler refScript = GO.GetComponent<OfficerPurchaseAnimationHandler>();
        while (refScript != null && refScript.isWaitingToaddToscroll)
        {
            yield return null;
        }

        refScript.isWaitingToaddToscroll = false;
        // With worldPositionStays false, the card keeps its local layout values in the new parent.
        GO.transform.SetParent(officerPanel.transform, false);

        refScript.OfficerIdealAnimation();
        // The animator is turned off and the card and its duplicate overlays are hidden.
        // AppearingOfficerOnPanel later reactivates the card and sets a float state on its
        // handler.
        GO.GetComponent<Animator>().enabled = false;
        GO.SetActive(false);
        GO.transform.Find("Duplicate").gameObject.SetActive(false);
        GO.transform.Find("Duplicate_1").gameObject.SetActive(false);
        GO.GetComponent<RectTransform>().anchoredPosition = new Vector2(245f, -254f);

    }

    /// <summary>
    /// Sizes the scroll panel to fit the number of parked cards, then reveals them one by one and
    /// turns the skip button into the close button.
    /// </summary>
    IEnumerator AppearingOfficerOnPanel()
    {
        scrollViewPanel.SetActive(true);
        int count = officerPanel.transform.childCount;
        // Up to 5 cards show at full scale at y 0. 6 to 9 cards show at 0.75 scale raised by 150.
        // 10 or more show at 0.4 scale at (-10, 200).
        if (count <= 5)
        {
            scrollViewPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            scrollViewPanel.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0f);
            scrollViewPanel.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0f);
            scrollViewPanel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            scrollViewPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (count > 5 && count < 10)
        {
            scrollViewPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
            scrollViewPanel.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0f);
            scrollViewPanel.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0f);
            scrollViewPanel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            scrollViewPanel.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        }
        else
        {
            scrollViewPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-10, 200);
            scrollViewPanel.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0f);
            scrollViewPanel.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0f);
            scrollViewPanel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            scrollViewPanel.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        }
        Time.timeScale = 1.0f;
        yield return new WaitForSeconds(1.0f);
        // Reveal timing: after the first second, each card appears 0.5 s after the previous one,
        // so 4 cards finish 3 s after the scale reset.
        for (int i = 0; i < officerPanel.transform.childCount; i++)
        {
            yield return new WaitForSeconds(0.5f);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.STORE_LAST_OFFICER_REVEALED);
            Transform child = officerPanel.transform.GetChild(i);
            child.gameObject.SetActive(true);
            child.localScale = new Vector3(1, 1, 1);
            OfficerPurchaseAnimationHandler pp = child.GetComponent<OfficerPurchaseAnimationHandler>();
            pp.OfficerIdealAnimation();
            pp.stateAnim = OfficerAnimationState.FLOAT_IN_AIR;
            pp.speed = 1;
            pp.height = 40;
            // The scale is reset on every pass, so a skip pressed during the reveal lasts only
            // until the next card appears.
            Time.timeScale = 1.0f;
        }
        Time.timeScale = 1.0f;

        // From here on the skip button closes the popup through OnTapAction instead of speeding up
        // animations.
        skipAnimationButton.onClick.RemoveAllListeners();
        skipAnimationButton.onClick.AddListener(delegate
        {
            OnTapAction();
        });
    }

    /// <summary>
    /// Expects at least eight texts: indices 0 to 3 are the "+bonus" texts and 4 to 7 are the
    /// matching value texts, paired by index.
    /// </summary>
    IEnumerator AddTextAndFlashtext(params Text[] sourceObj)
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
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < 4; i++)
            {
                int number1;
                // Example: "+4" parses as 4 and "56" as 56, so the tween target is 60. Text that
                // fails to parse counts as 0.
                int.TryParse(addedText[i].text.ToString().TrimStart('+'), out number1);
                int number2;
                int.TryParse(valueText[i].text.ToString(), out number2);
                // valueFinal is recomputed for each skill pair; it is not a running total.
                valueFinal = number1 + number2;
                TweenAnimationManager.Instance().AddTwoTextAnimation(addedText[i], valueText[i], valueFinal);
            }
            yield return null;
        }
    }

}
