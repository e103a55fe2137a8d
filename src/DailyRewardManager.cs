using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily reward calendar (entity group oc25, master value EnableDailyRewards): one reward a
/// day, the days in dayOrder, starting again after the last one. A reward can be claimed 24 hours
/// after the previous claim. The state lives in the HUD (currentDailyRewardDay = days claimed in
/// the current round, lastRewardClaimTime, lastSeenDailyReward, in seconds) and is saved with
/// SessionCommon.UpdateDailyRewardData. On the first ship view of a launch the popup opens by
/// itself when a reward is waiting and the popup was not seen in the last 24 hours; Quark's
/// calendar button opens it at any time.
/// Also picks a random officer of a rarity for the spin wheel's officer prizes.
/// Lives on its own object "DailyRewardManager", kept across scenes.
/// </summary>
public class DailyRewardManager : MonoBehaviour
{
	private const int SECONDS_IN_ONE_DAY = 24 * 60 * 60;

	private static DailyRewardManager _instance;

	/// <summary>
	/// The open popup; null when closed.
	/// </summary>
	public GameObject dailyRewardPopup;

	/// <summary>
	/// Whether 24 hours have passed since the last claim, as found by CheckandUpdateis24HourBool.
	/// </summary>
	public bool is24HourCompleted;

	public static DailyRewardManager Instance()
	{
		if (_instance == null)
		{
			GameObject managerObject = GameObject.Find("DailyRewardManager");
			if (managerObject == null)
			{
				managerObject = new GameObject("DailyRewardManager");
				DontDestroyOnLoad(managerObject);
			}
			_instance = managerObject.GetComponent<DailyRewardManager>();
			if (_instance == null)
			{
				_instance = managerObject.AddComponent<DailyRewardManager>();
			}
		}
		return _instance;
	}

	public int GetServerTime()
	{
		return TimerManager.Instance().GetTimeStamp();
	}

	#region Saved state

	private static int ReadSessionInt(string key)
	{
		object value = SessionCommon.Instance().GetValue(key);
		int result = 0;
		if (value != null)
			int.TryParse(value.ToString(), out result);
		return result;
	}

	/// <summary>
	/// Copies the saved day, claim time and last seen time of the session into the HUD.
	/// </summary>
	private void LoadFromSession()
	{
		Hud hud = Hud.Instance();
		hud.currentDailyRewardDay = ReadSessionInt(SessionCommon.KEY_DAILYREWARD_DAY);
		hud.lastRewardClaimTime = ReadSessionInt(SessionCommon.KEY_LAST_REWARD_CLAIM_TIME);
		hud.lastSeenDailyReward = ReadSessionInt(SessionCommon.KEY_LAST_SEEN_DAILY_REWARD);
	}

	private List<StructDailyRewardData> RewardList()
	{
		List<StructDailyRewardData> list = GameInfoController.Instance().GetDailyRewardDataList();
		return list ?? new List<StructDailyRewardData>();
	}

	#endregion

	#region Checks

	/// <summary>
	/// Whether the popup may open by itself: daily rewards are on, there are rewards, no popup is
	/// open and a reward is waiting. (The callers open it only once the ship view tutorial is
	/// done.)
	/// </summary>
	public bool CanPopUp()
	{
		if (Hud.Instance() == null)
			return false;
		if (MVController.Instance().getMasterValueBasedOnKey(MVController.ENABLE_DAILY_REWARDS) != 1)
			return false;
		if (RewardList().Count == 0)
			return false;
		if (dailyRewardPopup != null)
			return false;
		CheckandUpdateis24HourBool();
		return is24HourCompleted;
	}

	/// <summary>
	/// True when the popup was not seen in the last 24 hours.
	/// </summary>
	public bool CheckLastSeenOfDailyReward()
	{
		if (Hud.Instance() == null)
			return false;
		LoadFromSession();
		int lastSeen = Hud.Instance().lastSeenDailyReward;
		return lastSeen <= 0 || GetServerTime() - lastSeen >= SECONDS_IN_ONE_DAY;
	}

	/// <summary>
	/// A reward can be claimed when none was ever claimed or 24 hours have passed since the last
	/// claim.
	/// </summary>
	public void CheckandUpdateis24HourBool()
	{
		if (Hud.Instance() == null)
		{
			is24HourCompleted = false;
			return;
		}
		LoadFromSession();
		int lastClaim = Hud.Instance().lastRewardClaimTime;
		is24HourCompleted = lastClaim <= 0 || GetServerTime() - lastClaim >= SECONDS_IN_ONE_DAY;
	}

	#endregion

	#region Popup

	/// <summary>
	/// Opens the calendar with the current claim state.
	/// </summary>
	public void OnClickDailyReward()
	{
		CheckandUpdateis24HourBool();
		ShowDailyRewardPopUp();
	}

	/// <summary>
	/// Index in the reward list of the reward to claim next.
	/// </summary>
	private int NextRewardIndex(int rewardCount)
	{
		int day = Hud.Instance().currentDailyRewardDay;
		if (day < 0)
			day = 0;
		return day % rewardCount;
	}

	private static string RewardText(Cost reward)
	{
		List<string> parts = new List<string>();
		if (reward.command > 0)
			parts.Add("+" + reward.command + " " + LocalizationManager.Instance.GetText("UI_COMMAND"));
		if (reward.research > 0)
			parts.Add("+" + reward.research + " " + LocalizationManager.Instance.GetText("UI_RESEARCH"));
		if (reward.power > 0)
			parts.Add("+" + reward.power + " " + LocalizationManager.Instance.GetText("UI_POWER"));
		if (reward.dilithium > 0)
			parts.Add("+" + reward.dilithium + " " + LocalizationManager.Instance.GetText("UI_DILITHIUM"));
		if (reward.points > 0)
			parts.Add("+" + reward.points + " XP");
		if (reward.probes > 0)
			parts.Add("+" + reward.probes + " " + LocalizationManager.Instance.GetText("UI_PROBE"));
		return string.Join("\n", parts.ToArray());
	}

	/// <summary>
	/// Shows the calendar on the HUD: one slot per day ("Days/Day1" …) with its label and reward,
	/// the days claimed in this round marked, today's highlighted; the claim button works while a
	/// reward is waiting. Seeing it is remembered.
	/// </summary>
	public void ShowDailyRewardPopUp()
	{
		if (dailyRewardPopup != null || Hud.Instance() == null)
			return;
		List<StructDailyRewardData> rewards = RewardList();
		if (rewards.Count == 0)
			return;

		LoadFromSession();
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);

		dailyRewardPopup = Instantiate(Resources.Load("Prefabs/Common/DailyReward")) as GameObject;
		dailyRewardPopup.transform.SetParent(Hud.Instance().transform, false);

		int nextIndex = NextRewardIndex(rewards.Count);
		for (int i = 0; i < rewards.Count; i++)
		{
			Transform daySlot = dailyRewardPopup.transform.Find("Days/Day" + (i + 1));
			if (daySlot == null)
				continue;
			daySlot.Find("DayText").GetComponent<Text>().text = LocalizationManager.Instance.GetText(rewards[i].label);
			daySlot.Find("RewardText").GetComponent<Text>().text = RewardText(rewards[i].rewards);
			daySlot.Find("Claimed").gameObject.SetActive(i < nextIndex);
			daySlot.Find("Current").gameObject.SetActive(i == nextIndex);
		}

		Button claimButton = dailyRewardPopup.transform.Find("ClaimButton").GetComponent<Button>();
		claimButton.interactable = is24HourCompleted;
		claimButton.onClick.RemoveAllListeners();
		claimButton.onClick.AddListener(() =>
		{
			TweenAnimationManager.Instance().ButtonFeedback(claimButton.transform, Vector3.one, Vector3.one * 0.8f);
			ClaimDailyReward();
		});

		Button closeButton = dailyRewardPopup.transform.Find("CloseButton").GetComponent<Button>();
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() =>
		{
			TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
			CloseDailyRewardPopUp();
		});

		if (TweenAnimationManager.Instance() != null)
			TweenAnimationManager.Instance().PopUpIncoming(dailyRewardPopup.transform);
		ExitTheGame.Instance().AddActionToList(CloseDailyRewardPopUp);

		Hud.Instance().lastSeenDailyReward = GetServerTime();
		SessionCommon.Instance().UpdateDailyRewardData();
	}

	/// <summary>
	/// Grants the waiting reward (resources, XP, probes), moves to the next day and saves; the
	/// popup closes.
	/// </summary>
	public void ClaimDailyReward()
	{
		CheckandUpdateis24HourBool();
		if (!is24HourCompleted)
			return;
		List<StructDailyRewardData> rewards = RewardList();
		if (rewards.Count == 0)
			return;

		Hud hud = Hud.Instance();
		int index = NextRewardIndex(rewards.Count);
		Cost reward = rewards[index].rewards;

		hud.currentDailyRewardDay = (index + 1) % rewards.Count;
		hud.lastRewardClaimTime = GetServerTime();
		is24HourCompleted = false;
		SessionCommon.Instance().UpdateDailyRewardData();

		hud.UpdateResources(reward.command, reward.research, reward.power, reward.dilithium, false);
		Vector3 origin = dailyRewardPopup != null ? dailyRewardPopup.transform.position : hud.transform.position;
		if (reward.command > 0)
			hud.MoveResourceIconToHUD(ShipView.RESOURCE.COMMAND, origin);
		if (reward.research > 0)
			hud.MoveResourceIconToHUD(ShipView.RESOURCE.RESEARCH, origin);
		if (reward.power > 0)
			hud.MoveResourceIconToHUD(ShipView.RESOURCE.POWER, origin);
		if (reward.dilithium > 0)
			hud.MoveResourceIconToHUD(ShipView.RESOURCE.DILITHIUM, origin);
		if (reward.points > 0)
			hud.UpdateRewardsXP(reward.points, dailyRewardPopup != null ? dailyRewardPopup.transform : null);
		if (reward.probes > 0)
			hud.IncreaseProbeCountFromReward(reward.probes);
		hud.UpdateHUDData();
		SessionCommon.Instance().UpdateAllCommonDataToHash();

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION);
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("Current_level", hud._currentLevel);
		parameters.Add("Reward_code", rewards[index].code);
		parameters.Add("Day", rewards[index].dayOrder);
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.Daily_rewards, parameters);

		CloseDailyRewardPopUp();
	}

	public void CloseDailyRewardPopUp()
	{
		ExitTheGame.Instance().RemoveActionFromList(CloseDailyRewardPopUp);
		GameObject popup = dailyRewardPopup;
		dailyRewardPopup = null;
		if (popup == null)
			return;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1.0f, false);
		if (TweenAnimationManager.Instance() != null)
		{
			TweenAnimationManager.Instance().PopUpOutgoing(popup.transform, 0.15f, () =>
			{
				Destroy(popup);
			});
		}
		else
		{
			Destroy(popup);
		}
	}

	#endregion

	#region Officer by rarity

	/// <summary>
	/// A random officer of the rarity, preferring ones the player does not own yet; empty when
	/// the master data has none of that rarity.
	/// </summary>
	public string GetRandomOfficerBasedonRarety(Const.OFFICER_RARITY rarity)
	{
		List<string> notOwned = new List<string>();
		List<string> all = new List<string>();
		Dictionary<string, OfficerDataStruct> officerDict = GameInfoController.Instance().GetOfficerDataDict();
		if (officerDict == null)
			return string.Empty;
		foreach (OfficerDataStruct officer in officerDict.Values)
		{
			if (officer.rarity != (int)rarity)
				continue;
			all.Add(officer.code);
			if (!SessionOfficerSavedData.Instance().IsPurchased(officer.code))
				notOwned.Add(officer.code);
		}
		List<string> pool = notOwned.Count > 0 ? notOwned : all;
		if (pool.Count == 0)
			return string.Empty;
		return pool[Random.Range(0, pool.Count)];
	}

	#endregion
}
