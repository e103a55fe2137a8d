using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Achievements (entity group oc20): each has an achievement system ("achievementSystem" in the
/// master data, Achievement.valueCode) naming what it counts, and a list of targets, one per level.
/// The Check… hooks add to the achieved count of every achievement of their system in
/// AchievementSessionSavedData; passing the target of the level not yet claimed raises the
/// achievement counter of the HUD. The achievement panel lists them with AchievementItem, which
/// grants the reward of a level and moves the saved target index on.
/// </summary>
public class AchievementManager
{
	// Achievement systems (Achievement.valueCode) counted by the hooks below
	public const string COLLECT_PREFIX = "COLLECT_";
	public const string AM_COLLECT_PREFIX = "AM_COLLECT_";
	public const string SPEND_DILITHIUM = "SPEND_DILITHIUM";
	public const string OFFICER_SKILL_PREFIX = "OFFICER_SKILL_";
	public const string SHIP_UPGRADE = "SHIP_UPGRADE";
	public const string ROOM_CONSTRUCT = "ROOM_CONSTRUCT";
	public const string ROOM_BUY = "ROOM_BUY";
	public const string SHIP_FULL = "SHIP_FULL";
	public const string SHIP_REPAIR = "SHIP_REPAIR";
	public const string SHIP_BUY = "SHIP_BUY";
	public const string PROBE_SYSTEM = "PROBE_SYSTEM";
	public const string DEFEAT_ENEMY = "DEFEAT_ENEMY";
	public const string HEAL_INJURED_NPC = "HEAL_INJURED_NPC";
	public const string ACTIVATE_ALIEN_DEVICE = "ACTIVATE_ALIEN_DEVICE";
	public const string LOSE_OFFICER = "LOSE_OFFICER";
	public const string LOSE_ALL_OFFICERS = "LOSE_ALL_OFFICERS";
	public const string RED_ALERT_COMPLETE = "RED_ALERT_COMPLETE";
	public const string SHARE_PVP_RESULT = "SHARE_PVP_RESULT";

	private static AchievementManager _instance;

	/// <summary>
	/// The open achievement panel; null when closed.
	/// </summary>
	public GameObject AchievementPanel;

	/// <summary>
	/// Achievements by system, built by Init from the master data.
	/// </summary>
	private Dictionary<string, List<Achievement>> achievementsBySystem = new Dictionary<string, List<Achievement>>();

	public static AchievementManager Instance()
	{
		if (_instance == null)
		{
			_instance = new AchievementManager();
		}
		return _instance;
	}

	/// <summary>
	/// Groups the achievements of the master data by their system; runs each time the master data
	/// is read.
	/// </summary>
	public void Init()
	{
		achievementsBySystem = new Dictionary<string, List<Achievement>>();
		Dictionary<string, Achievement> achievementDict = GameInfoController.Instance().GetAchievementDataDict();
		if (achievementDict == null)
			return;
		foreach (Achievement achievement in achievementDict.Values)
		{
			string system = string.IsNullOrEmpty(achievement.valueCode) ? string.Empty : achievement.valueCode.ToUpper();
			if (!achievementsBySystem.ContainsKey(system))
				achievementsBySystem.Add(system, new List<Achievement>());
			achievementsBySystem[system].Add(achievement);
		}
	}

	#region Progress

	private static int Target(Achievement achievement, int levelIndex)
	{
		int target = 0;
		int.TryParse(achievement.countStringArray[levelIndex], out target);
		return target;
	}

	/// <summary>
	/// True when progress is past the target of the level after the claimed ones (more than it,
	/// as AchievementItem keeps the button claimable only then).
	/// </summary>
	private static bool IsClaimable(Achievement achievement)
	{
		int levelIndex = AchievementSessionSavedData.Instance().GetAchievementTargetIndex(achievement.code);
		if (levelIndex >= achievement.countStringArray.Length)
			return false;
		return AchievementSessionSavedData.Instance().GetAchievedCount(achievement.code) > Target(achievement, levelIndex);
	}

	/// <summary>
	/// Adds amount to the achieved count of every achievement of the system (or, with keepHighest,
	/// raises it to amount when that is more). An achievement whose every level is claimed counts
	/// no more. Passing the target of the level not yet claimed raises the HUD counter once.
	/// </summary>
	private void AddProgress(string system, int amount, bool keepHighest = false)
	{
		if (amount <= 0 || MainDriver.Instance().IsInFriendShipView())
			return;
		List<Achievement> achievements;
		if (!achievementsBySystem.TryGetValue(system, out achievements))
			return;

		AchievementSessionSavedData savedData = AchievementSessionSavedData.Instance();
		for (int i = 0; i < achievements.Count; i++)
		{
			Achievement achievement = achievements[i];
			int levelIndex = savedData.GetAchievementTargetIndex(achievement.code);
			if (levelIndex >= achievement.countStringArray.Length)
				continue;

			int before = savedData.GetAchievedCount(achievement.code);
			int after = keepHighest ? Mathf.Max(before, amount) : before + amount;
			if (after == before)
				continue;

			if (keepHighest)
				savedData.SaveAchievementData(achievement.code, after, true, false);
			else
				savedData.SaveAchievementData(achievement.code, amount, false, false);

			int target = Target(achievement, levelIndex);
			if (before <= target && after > target && Hud.Instance() != null)
			{
				Hud.Instance().COUNTER_ACHIEVEMENT++;
				Hud.Instance().UpdateNotificationCounter();
			}
		}
	}

	/// <summary>
	/// Resources picked up: fromAwayMission for the collectibles of an away mission, otherwise
	/// collected from the ship's rooms.
	/// </summary>
	public void CheckCollectResource(bool fromAwayMission, int command, int research, int power, int dilithium)
	{
		string prefix = fromAwayMission ? AM_COLLECT_PREFIX : COLLECT_PREFIX;
		AddProgress(prefix + "COMMAND", command);
		AddProgress(prefix + "RESEARCH", research);
		AddProgress(prefix + "POWER", power);
		AddProgress(prefix + "DILITHIUM", dilithium);
	}

	public void CheckSpendDilithiumAchievement(int dilithium)
	{
		AddProgress(SPEND_DILITHIUM, dilithium);
	}

	/// <summary>
	/// Skill points gained by training; trainingCode is the skill (COMBAT, SCIENCE, ENGINEERING,
	/// DIPLOMACY).
	/// </summary>
	public void CheckOfficerSkillAchievement(string trainingCode, int skillIncrease)
	{
		if (string.IsNullOrEmpty(trainingCode))
			return;
		AddProgress(OFFICER_SKILL_PREFIX + trainingCode.ToUpper(), skillIncrease);
	}

	/// <summary>
	/// A ship got its last upgrade.
	/// </summary>
	public void CheckShipUpgradeAchievement(ShipSessionData shipData)
	{
		AddProgress(SHIP_UPGRADE, 1);
	}

	/// <summary>
	/// A room finished construction: counts for every room, and for the achievements that name
	/// this room (its code, category or room type) as their system.
	/// </summary>
	public void BuildSpecificRoom(RoomStateMachine rsm)
	{
		AddProgress(ROOM_CONSTRUCT, 1);
		if (!string.IsNullOrEmpty(rsm.code))
			AddProgress(rsm.code.ToUpper(), 1);
		if (!string.IsNullOrEmpty(rsm.categoryCode))
			AddProgress(rsm.categoryCode.ToUpper(), 1);
		AddProgress(rsm.roomType.ToString().ToUpper(), 1);
	}

	public void CheckbuyRoomAchievement()
	{
		AddProgress(ROOM_BUY, 1);
	}

	/// <summary>
	/// How full the ship is, in percent of its room slots; the best value counts.
	/// </summary>
	public void CheckShipFullAchievement(int placedRooms, int totalRooms)
	{
		if (totalRooms <= 0)
			return;
		AddProgress(SHIP_FULL, placedRooms * 100 / totalRooms, true);
	}

	public void CheckShipRepair()
	{
		AddProgress(SHIP_REPAIR, 1);
	}

	public void CheckBuyShipAchievement()
	{
		AddProgress(SHIP_BUY, 1);
	}

	public void CheckProbeSystemAchievement()
	{
		AddProgress(PROBE_SYSTEM, 1);
	}

	public void CheckDefeatEnemyAchievement()
	{
		AddProgress(DEFEAT_ENEMY, 1);
	}

	public void CheckHealnjuredNpcAchievement()
	{
		AddProgress(HEAL_INJURED_NPC, 1);
	}

	public void CheckActivateAlienDeviceAchievement()
	{
		AddProgress(ACTIVATE_ALIEN_DEVICE, 1);
	}

	public void CheckLooseAnOfficer()
	{
		AddProgress(LOSE_OFFICER, 1);
	}

	public void CheckLooseAllOfficer()
	{
		AddProgress(LOSE_ALL_OFFICERS, 1);
	}

	public void CheckRedAlertCompleteAchievement()
	{
		AddProgress(RED_ALERT_COMPLETE, 1);
	}

	public void CheckSharePvpResultAchievement()
	{
		AddProgress(SHARE_PVP_RESULT, 1);
	}

	/// <summary>
	/// Reports every reached level of every achievement to the signed-in social platform (the
	/// level's id in the achievement's googleplayid list). Nothing is sent while not signed in.
	/// </summary>
	public void syncAchievementStatusWithSocial()
	{
		if (!Social.localUser.authenticated)
			return;
		Dictionary<string, Achievement> achievementDict = GameInfoController.Instance().GetAchievementDataDict();
		if (achievementDict == null)
			return;
		foreach (Achievement achievement in achievementDict.Values)
		{
			if (achievement.googleID == null)
				continue;
			int achievedCount = AchievementSessionSavedData.Instance().GetAchievedCount(achievement.code);
			for (int level = 0; level < achievement.countStringArray.Length && level < achievement.googleID.Count; level++)
			{
				string socialId = achievement.googleID[level];
				if (string.IsNullOrEmpty(socialId) || achievedCount < Target(achievement, level))
					continue;
				Social.ReportProgress(socialId, 100.0, (bool success) => { });
			}
		}
	}

	#endregion

	#region Panel

	/// <summary>
	/// Opens the achievement panel on the HUD with one AchievementItem per achievement: claimable
	/// ones first, fully claimed ones last. The HUD counter is set to the number claimable.
	/// </summary>
	public void OpenAchievementPopUpPanel()
	{
		if (AchievementPanel != null)
			return;
		Dictionary<string, Achievement> achievementDict = GameInfoController.Instance().GetAchievementDataDict();
		if (achievementDict == null)
			return;

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);

		AchievementPanel = Object.Instantiate(Resources.Load("Prefabs/Common/AchievementPanel")) as GameObject;
		AchievementPanel.transform.SetParent(Hud.Instance().transform, false);

		Text titleText = AchievementPanel.transform.Find("TitleParent/Title").GetComponent<Text>();
		titleText.text = LocalizationManager.Instance.GetText("UI_ACHIEVEMENT").ToUpper();
		LocalizationManager.Instance.AddText(titleText, "UI_ACHIEVEMENT");

		GameObject closeButtonObj = AchievementPanel.transform.Find("CloseButton").gameObject;
		closeButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
		closeButtonObj.GetComponent<Button>().onClick.AddListener(() =>
		{
			TweenAnimationManager.Instance().ButtonFeedback(closeButtonObj.transform, Vector3.one, Vector3.one * 0.8f);
			CloseAchievementPanel();
		});

		Transform content = AchievementPanel.transform.Find("Scroll View/Viewport/Content");
		int claimableCount = 0;
		foreach (Achievement achievement in achievementDict.Values)
		{
			GameObject itemObj = Object.Instantiate(Resources.Load("Prefabs/Common/Achievement")) as GameObject;
			itemObj.name = achievement.code;
			itemObj.transform.SetParent(content, false);
			itemObj.transform.localScale = Vector3.one;

			AchievementItem item = itemObj.GetComponent<AchievementItem>();
			item.UpdateAchievementRewards(achievement);

			if (SetClaimState(item, achievement))
			{
				claimableCount++;
				itemObj.transform.SetAsFirstSibling();
			}
			else if (item.isCompleted)
			{
				itemObj.transform.SetAsLastSibling();
			}
		}

		if (TweenAnimationManager.Instance() != null)
			TweenAnimationManager.Instance().PopUpIncoming(AchievementPanel.transform);

		Hud.Instance().COUNTER_ACHIEVEMENT = claimableCount;
		Hud.Instance().UpdateNotificationCounter();
		ExitTheGame.Instance().AddActionToList(CloseAchievementPanel);
	}

	/// <summary>
	/// Sets the claim button of an item: claimable, every level claimed ("completed"), or not yet
	/// reached. Returns whether it is claimable.
	/// </summary>
	private bool SetClaimState(AchievementItem item, Achievement achievement)
	{
		int levelIndex = AchievementSessionSavedData.Instance().GetAchievementTargetIndex(achievement.code);
		bool allClaimed = levelIndex >= achievement.countStringArray.Length;
		bool claimable = IsClaimable(achievement);

		item.isCompleted = allClaimed;
		item.isClaimed = allClaimed;

		Button claimButton = item.ClaimButtonGO.GetComponent<Button>();
		Text claimText = item.ClaimButtonGO.transform.Find("Text").GetComponent<Text>();
		string key = allClaimed ? "AM_OBJECTIVE_COMPLETED" : "UI_CLAIM";
		claimText.text = LocalizationManager.Instance.GetText(key).ToUpper();
		LocalizationManager.Instance.AddText(claimText, key);
		claimButton.interactable = claimable;
		return claimable;
	}

	public void CloseAchievementPanel()
	{
		ExitTheGame.Instance().RemoveActionFromList(CloseAchievementPanel);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1.0f, false);
		if (Hud.Instance() != null)
			Hud.Instance().BlackOutBackground(false, false);
		GameObject panel = AchievementPanel;
		AchievementPanel = null;
		if (panel == null)
			return;
		if (TweenAnimationManager.Instance() != null)
		{
			TweenAnimationManager.Instance().PopUpOutgoing(panel.transform, 0.15f, () =>
			{
				Object.Destroy(panel);
			});
		}
		else
		{
			Object.Destroy(panel);
		}
	}

	#endregion
}
