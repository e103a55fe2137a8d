/*
 * Shows and pays out the reward pop-up for a finished officer story.
 * CreatOfficerStoryCongratulationPopUp must run first. It reads the current story's reward Cost
 * and caches the five amounts in fields. It fills the "+n" labels, turns on icons for positive
 * amounts, localizes the fixed labels and disables the back button. OnClickOkButton then credits
 * the cached amounts through the Hud once, flies resource icons to it, re-enables the back button
 * and destroys the pop-up a second later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SV_OfficerStoryRewardPopUp : MonoBehaviour
{
	public Text titleTxt;

	public Text descriptionReward;

	public Text commandTxt;

	public Text dilithiumTxt;

	public Text powerTxt;

	public Text researchTxt;

	public Text pointsTxt;

	public Text lostText;

	public GameObject commandGO;

	public GameObject powerGO;

	public GameObject researchGO;

	public GameObject dilithiumGO;

	public GameObject XpGO;

	public GameObject officerGO;

	private int commandRewards;

	private int researchRewards;

	private int powerRewards;

	private int dilithiumRewards;

	private int pointsReward;

	/// <summary>
	/// Set by the first OK click so later clicks on this pop-up return before crediting anything
	/// again.
	/// </summary>
	private bool tapped;

	public SV_OfficerStoryRewardPopUp()
	{
	}

	public void CreatOfficerStoryCongratulationPopUp(string title, bool isWon)
	{
		if (TweenAnimationManager.Instance() != null)
		{
			TweenAnimationManager.Instance().PopUpIncoming(base.gameObject.transform, 0.4f);
		}
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_STING_CONGRATULATION, false, false, 1f, false);
		this.titleTxt.text = title.ToUpper();
		// Reset to zero before the story lookup fills them from the reward Cost.
		this.commandRewards = 0;
		this.researchRewards = 0;
		this.powerRewards = 0;
		this.dilithiumRewards = 0;
		this.pointsReward = 0;
		SV_OfficerStoryInfo sVOfficerStoryInfo = null;
		// The story lookup only runs when a current story code is set.
		if (!string.IsNullOrEmpty(SV_OfficerStorymanager.Instance().currentStoryCode))
		{
			sVOfficerStoryInfo = SV_OfficerStorymanager.Instance().GetStorydataByCode(SV_OfficerStorymanager.Instance().currentStoryCode);
		}
		Cost rewards = sVOfficerStoryInfo.rewards;
		this.descriptionReward.text = LocalizationManager.Instance.GetText(sVOfficerStoryInfo.rewardDescription);
		this.commandRewards = rewards.command;
		this.researchRewards = rewards.research;
		this.powerRewards = rewards.power;
		this.dilithiumRewards = rewards.dilithium;
		this.pointsReward = rewards.points;
		// Every label shows its amount, zero included (for example "+0"); only the icon containers
		// below depend on a positive amount.
		this.commandTxt.text = "+" + this.commandRewards.ToString();
		this.dilithiumTxt.text = "+" + this.dilithiumRewards.ToString();
		this.powerTxt.text = "+" + this.powerRewards.ToString();
		this.researchTxt.text = "+" + this.researchRewards.ToString();
		this.pointsTxt.text = "+" + this.pointsReward.ToString();
		// Containers are only switched on here, never off, so any already active in the prefab
		// stay visible.
		if (this.commandRewards > 0)
		{
			this.commandGO.SetActive(true);
		}
		if (this.researchRewards > 0)
		{
			this.researchGO.SetActive(true);
		}
		if (this.powerRewards > 0)
		{
			this.powerGO.SetActive(true);
		}
		if (this.dilithiumRewards > 0)
		{
			this.dilithiumGO.SetActive(true);
		}
		if (this.pointsReward > 0)
		{
			this.XpGO.SetActive(true);
		}
		base.transform.Find("PopUpBG/DoubleFrame/Title").GetComponent<Text>().text = LocalizationManager.Instance.GetText("CONGRATULATION_TITLE");
		// Each fixed label gets its text now and is also registered with LocalizationManager under
		// the same key.
		LocalizationManager.Instance.AddText(base.transform.Find("PopUpBG/DoubleFrame/Title").GetComponent<Text>(), "CONGRATULATION_TITLE");
		base.transform.Find("PopUpBG/DoubleFrame/Continue/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_CONTINUE");
		LocalizationManager.Instance.AddText(base.transform.Find("PopUpBG/DoubleFrame/Continue/Text").GetComponent<Text>(), "UI_CONTINUE");
		base.transform.Find("PopUpBG/DoubleFrame/BeamOut/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("COMMON_OK");
		LocalizationManager.Instance.AddText(base.transform.Find("PopUpBG/DoubleFrame/BeamOut/Text").GetComponent<Text>(), "COMMON_OK");
		// Stays disabled until OnClickOkButton turns it back on.
		ExitTheGame.Instance().isBackButtonEnable = false;
	}

	public void OnClickOkButton()
	{
		if (this.tapped)
		{
			return;
		}
		this.tapped = true;
		// All four resource amounts go to the Hud in one call; dilithium is credited here but gets
		// no flying icon or sound below.
		Hud.Instance().UpdateResources(this.commandRewards, this.researchRewards, this.powerRewards, this.dilithiumRewards, false, false, false, true, false);
		if (this.pointsReward > 0)
		{
			// XP uses the points label's transform as the animation origin.
			Hud.Instance().UpdateRewardsXP(this.pointsReward, this.pointsTxt.transform);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_COLLECT_XP, false, false, 1f, false);
		}
		if (this.commandRewards > 0)
		{
			Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.COMMAND, this.commandTxt.transform.position);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_COMMAND, false, false, 1f, false);
		}
		if (this.powerRewards > 0)
		{
			Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.POWER, this.powerTxt.transform.position);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_POWER, false, false, 1f, false);
		}
		if (this.researchRewards > 0)
		{
			Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.RESEARCH, this.researchTxt.transform.position);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_RESEARCH, false, false, 1f, false);
		}
		ExitTheGame.Instance().isBackButtonEnable = true;
		// Destroyed after one second rather than immediately; the tapped flag keeps clicks in that
		// interval from paying out again.
		UnityEngine.Object.Destroy(base.gameObject, 1f);
	}
}
