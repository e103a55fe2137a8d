/*
 * Drives one achievement row in the UI: it shows the current level's description, progress and
 * single reward, and grants that reward when the claim button is pressed. Awake finds child
 * objects by fixed names, so UpdateAchievementRewards must run after it. That method must also run
 * before a claim, because it fills the private reward amounts that claimButtonAction grants. Saved
 * progress comes from AchievementSessionSavedData, keyed by achievement code. A claim advances the
 * stored level index and then re-runs UpdateAchievementRewards to show the next level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class AchievementItem: MonoBehaviour
{
	public GameObject ClaimButtonGO;
	public Achievement achievementStructreff;

	Button ClaimButton;
	public Text achievementTitle;
	public Text achievementLevel;

	public string code;
	public bool isCompleted;
	public bool isClaimed;

	public List<GameObject> rewards;
	public int rewardAmount;

	/// <summary>
	/// These are the reward amounts for the shown level. Only the field matching the level's reward
	/// type is set, and claimButtonAction zeroes all of them after granting.
	/// </summary>
	private int command;
	private int research;
	private int power;
	private int dilithium;
	private int xp;
    private int probe;

	public Image progressbar;
	public Text progreeText;
	public int targetCount;
	public int completedCount;

	private void Awake()
	{
		ClaimButtonGO = transform.Find ("ClaimButton").gameObject;

		ClaimButton = transform.Find ("ClaimButton").GetComponent<Button> ();
		ClaimButton.onClick.AddListener (() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION);
			claimButtonAction ();
		});

		achievementTitle = gameObject.transform.Find ("AchievementTitle").GetComponent<Text> ();	
		achievementLevel = gameObject.transform.Find ("AchievementText").GetComponent<Text> ();	


		progressbar = gameObject.transform.Find ("ProgressBg/ProgressBar").GetComponent<Image> ();	
		progreeText = gameObject.transform.Find ("ProgressText").GetComponent<Text> ();	
	}

    public void UpdateAchievementRewards (Achievement achievementStruct)
	{
		this.code = achievementStruct.code;
		achievementStructreff = achievementStruct;
		achievementTitle.text = LocalizationManager.Instance.GetText (achievementStruct.title.ToString ());
		int levelIndexTemp = AchievementSessionSavedData.Instance().GetAchievementTargetIndex(this.code);
		this.completedCount = AchievementSessionSavedData.Instance().GetAchievedCount(this.code);

		// An index one past the last target, as claimButtonAction stores once every level is done,
		// falls back to the last target so the final level stays shown.
		if (levelIndexTemp < achievementStruct.countStringArray.Length) {
			this.targetCount = int.Parse (achievementStruct.countStringArray [levelIndexTemp]);
		} else {
			this.targetCount = int.Parse (achievementStruct.countStringArray [levelIndexTemp-1]);
		}
		// A target of zero or less is replaced with Count, the first level's target. This keeps
		// the later division from using zero unless Count is itself zero.
		if (targetCount <= 0) 
		{
			targetCount = achievementStruct.Count;
		}

		int orginalLevelIndex = 0;
		int indexValue = 0;

		// The level used for description and reward is the first position whose target equals
		// targetCount, so duplicate targets resolve to the earliest level. With no match it stays
		// 0.
		for(int i = 0; i < achievementStruct.countStringArray.Length; i++) {
			if (targetCount == int.Parse (achievementStruct.countStringArray [i].ToString ())) 
			{
				orginalLevelIndex = i;
				indexValue = i;
				break;
			}
		}

		achievementLevel.text = achievementStruct.descriptionAllString [orginalLevelIndex];
		rewardAmount = int.Parse (achievementStruct.rewardAll [indexValue]);

		// Example: 5 achieved against a target of 20 fills the bar to 0.25 and shows "5/20" after
		// the localized prefix.
		progressbar.fillAmount = (float)completedCount/ (float)targetCount;
		progreeText.text = LocalizationManager.Instance.GetText("COMMON_PROGRESS") +" : "+completedCount+"/"+targetCount;

        if(completedCount >= targetCount)
        {
            progreeText.text = LocalizationManager.Instance.GetText("UI_COMPLETED_LABEL"); 
        }

		char[] delimiter = new char[] { '@' };
		string[] rewardString = null;
		string type = null;
		// Each rule has the form "type@limit", and the first rule whose limit exceeds the level
		// index picks the type. With rules C@2 and R@3, levels 0 and 1 give C and level 2 gives R.
		// If no rule matches, type stays null and no reward is shown.
		for(int i=0;i < achievementStruct.rewardTypeString.Length ;i++)
		{
			rewardString = achievementStruct.rewardTypeString [i].Split (delimiter, StringSplitOptions.RemoveEmptyEntries);
			if (orginalLevelIndex < int.Parse (rewardString [1].ToString ())) {
				type = rewardString [0].ToString ();
				break;
			}
		}


		// All slots are hidden first so that only the chosen type's slot shows. Slots are fixed by
		// index: 0 command, 1 research, 2 power, 3 XP, 4 dilithium, 5 probe.
		for (int i = 0; i < rewards.Count; i++)
		{
			rewards[i].SetActive(false);
		}

		if (type == "C")
		{
			rewards[0].SetActive(true);
			rewards[0].GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite("commandIcon");
            rewards[0].transform.Find("Value").GetComponent<Text>().text = rewardAmount.ToString();
			command = rewardAmount;
		}
		else if (type == "R")
		{
			rewards[1].SetActive(true);
			rewards[1].GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite("researchIcon");
            rewards[1].transform.Find("Value").GetComponent<Text>().text = rewardAmount.ToString();
			research = rewardAmount;
		}
		else if (type == "P")
		{
			rewards[2].SetActive(true);
			rewards[2].GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite("powerIcon");
            rewards[2].transform.Find("Value").GetComponent<Text>().text = rewardAmount.ToString();
			power = rewardAmount;
		}
        if (type == "D")
        {
            rewards[4].SetActive(true);
            rewards[4].GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite("dilithiumIcon");
            rewards[4].transform.Find("Value").GetComponent<Text>().text = rewardAmount.ToString();
            dilithium = rewardAmount;
        }
        if (type == "XP")
        {
            rewards[3].SetActive(true);
            rewards[3].transform.Find("Value").GetComponent<Text>().text = rewardAmount.ToString();
            xp = rewardAmount;
        }
        if (type == "O")
        {
            rewards[5].SetActive(true);
            rewards[5].GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite("probe");
            rewards[5].transform.Find("Value").GetComponent<Text>().text = rewardAmount.ToString();
            probe = rewardAmount;
        }

	}

	public void claimButtonAction()
	{
		TweenAnimationManager.Instance().ButtonFeedback(ClaimButtonGO.transform, Vector3.one, Vector3.one * 0.8f);


		// An already claimed row is recognised by its button's localized caption, which is set
		// below and is not reset by UpdateAchievementRewards.
		if (ClaimButtonGO.transform.Find ("Text").GetComponent<Text> ().text == LocalizationManager.Instance.GetText ("UI_CLAIMED").ToUpper ()) {
			return;
		}

        // Each && binds before ||, so the claim is refused when any resource this level grants has
        // its HUD total at or below the matching collectible value.
        if (Hud.Instance()._commandTotal <= Hud.Instance()._CollectibleCommand && command>0 ||
            Hud.Instance()._researchTotal <= Hud.Instance()._CollectibleResearch && research > 0 ||
            Hud.Instance()._powerTotal <= Hud.Instance()._CollectiblePower && power > 0 )
        {
            Hud.Instance().ShowPopUpMsg("RESOURCE_CANT_CLAIM", 1.5f, Color.green);
			return;
        }

		// The stored index is advanced first, and the achieved count is compared with the next
		// level's target. Example: with targets 10@20@50, index 0 and 25 achieved, the new index
		// is 1 and the target is 20. Since 25 is above 20 the button stays claimable, while 15
		// would mark the row claimed.
		int _levelIndex = AchievementSessionSavedData.Instance().GetAchievementTargetIndex(achievementStructreff.code);
		_levelIndex += 1;
		int completedCountTemp = AchievementSessionSavedData.Instance().GetAchievedCount(achievementStructreff.code);

		int targetCountTemp = 0;
		bool isObjectiveComplete = false;
		if (_levelIndex < achievementStructreff.countStringArray.Length) 
		{
			
			isObjectiveComplete = false;
			targetCountTemp = int.Parse (achievementStructreff.countStringArray [_levelIndex]);
			if (completedCountTemp > targetCountTemp) {
				ClaimButton.interactable = true;
				ClaimButtonGO.transform.Find ("Text").GetComponent<Text> ().text = LocalizationManager.Instance.GetText ("UI_CLAIM").ToUpper ();
				LocalizationManager.Instance.AddText (ClaimButtonGO.transform.Find ("Text").GetComponent<Text> (), "UI_CLAIM");
				// achievementStructreff is a struct copy, so isClaimed changes only this item's
				// copy.
				achievementStructreff.isClaimed = false;
			} else {
				ClaimButton.interactable = false;
				ClaimButtonGO.transform.Find ("Text").GetComponent<Text> ().text = LocalizationManager.Instance.GetText ("UI_CLAIMED").ToUpper ();
				LocalizationManager.Instance.AddText (ClaimButtonGO.transform.Find ("Text").GetComponent<Text> (), "UI_CLAIMED");
				achievementStructreff.isClaimed = true;
				// Claimed rows move to the end of their parent's children.
				gameObject.transform.SetAsLastSibling ();
			}

		} else {
			
			isObjectiveComplete = true;
			// Past the last level, the index is pinned to the target count, which
			// UpdateAchievementRewards maps back to the last target.
			_levelIndex = achievementStructreff.countStringArray.Length;
			ClaimButton.interactable = false;
			ClaimButtonGO.transform.Find ("Text").GetComponent<Text> ().text = LocalizationManager.Instance.GetText ("AM_OBJECTIVE_COMPLETED").ToUpper ();
			LocalizationManager.Instance.AddText (ClaimButtonGO.transform.Find ("Text").GetComponent<Text> (), "AM_OBJECTIVE_COMPLETED");
            achievementStructreff.isClaimed = true;
			gameObject.transform.SetAsLastSibling ();
		}

		// The new index is saved before the refresh at the end, so UpdateAchievementRewards reads
		// the next level.
		AchievementSessionSavedData.Instance().UpdateTargetIndex(achievementStructreff.code, _levelIndex);
		AchievementSessionSavedData.Instance().SaveAchievementData(achievementStructreff.code, 0, false, isObjectiveComplete);


		Hud.Instance ().UpdateResources (command, research, power, dilithium, false);


		if(command >0)Hud.Instance ().MoveResourceIconToHUD (ShipView.RESOURCE.COMMAND, ClaimButtonGO.transform.position);
		if(research>0)Hud.Instance ().MoveResourceIconToHUD (ShipView.RESOURCE.RESEARCH, ClaimButtonGO.transform.position);
		if(power>0)	Hud.Instance ().MoveResourceIconToHUD (ShipView.RESOURCE.POWER, ClaimButtonGO.transform.position);
        if (dilithium > 0) Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.DILITHIUM, ClaimButtonGO.transform.position);

        // XP is always passed to the HUD. The button transform is passed only when xp is positive,
        // and null otherwise.
        if (xp > 0)
        {
            Hud.Instance().UpdateRewardsXP(xp, ClaimButton.transform);
        }
        else
        {
            Hud.Instance().UpdateRewardsXP(xp, null);
        }

        if (probe > 0)
        {
            Hud.Instance().IncreaseProbeCountFromReward(probe);
        }

		Hud.Instance ().COUNTER_ACHIEVEMENT--;
		Hud.Instance ().UpdateNotificationCounter ();

		Dictionary<string, object> dic = new Dictionary<string, object> ();

		dic.Add ("Current_level", Hud.Instance()._currentLevel);
		dic.Add ("Acheivement_code", code);
		dic.Add ("Command", command);
		dic.Add ("Research", research);
		dic.Add ("Power", power);
		dic.Add ("Dilithium", dilithium);
		dic.Add ("XP", xp);
        dic.Add("Probe", 1);
        STAnalytics.Instance ().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.ACHEIVEMENT_CLAIM, dic);

		STGameManager.Instance().TriggerTaskCompletesEvent(code, "Achievement", achievementStructreff.description, dilithium, command, research, power, null);

		// Amounts are zeroed so that the refresh sets only the next level's type, and a later
		// claim cannot grant this level's reward again.
		command = research = power = dilithium = xp = probe = 0;
		UpdateAchievementRewards (achievementStructreff);
	}
}
