using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quests (the "quests" root list of the master data): which quests are open at the player's
/// level, their progress and the quest panel. Progress hooks are called from the game (collect,
/// build, probe, visit store or Quark's, away-mission actions ...); a quest whose type and subtype
/// match the hook counts the action and, once its count is reached, goes to the completed list,
/// where the quest panel lets the player claim it.
/// Everything is kept in QuestSessionSavedData's questHashSavedData (questHashSavedData.json):
/// the completed, claimed and seen lists, the per-quest progress and the collect counters, so the
/// lists stay right after the store loads another session.
/// Collect quests (type COLLECT) share one running counter per subtype, shown by QuestItem.
/// </summary>
public class QuestManager
{
	public enum QUEST_SUBTYPE
	{
		COMMAND,
		RESEARCH,
		POWER,
		PROBE
	}

	// Keys in QuestSessionSavedData.questHashSavedData
	private const string KEY_COMPLETED_LIST = "completedQuestList";
	private const string KEY_CLAIMED_LIST = "claimedQuestList";
	private const string KEY_SEEN_LIST = "seenQuestList";
	private const string KEY_PROGRESS = "questProgress";
	private const string KEY_COMMAND_COLLECTED = "commandCollectedQuest";
	private const string KEY_RESEARCH_COLLECTED = "researchCollectedQuest";
	private const string KEY_POWER_COLLECTED = "powerCollectedQuest";
	private const string KEY_PROBE_COUNT = "probeCountQuest";

	// Quest types (actionType of the quest's first entity, upper case)
	public const string TYPE_COLLECT = "COLLECT";
	public const string TYPE_CONSTRUCT = "CONSTRUCT";
	public const string TYPE_UPGRADE = "UPGRADE";
	public const string TYPE_PURCHASE = "PURCHASE";
	public const string TYPE_FLAGSHIP = "FLAGSHIP";
	public const string TYPE_TRAIN = "TRAIN";
	public const string TYPE_PROBE = "PROBE";
	public const string TYPE_FREE = "FREE";
	public const string TYPE_DEFEAT = "DEFEAT";
	public const string TYPE_HEAL = "HEAL";
	public const string TYPE_DIPLOMACY = "DIPLOMACY";
	public const string TYPE_ACTIVATE = "ACTIVATE";
	public const string TYPE_MINE = "MINE";
	public const string TYPE_SHARE = "SHARE";
	public const string TYPE_VISIT = "VISIT";
	public const string TYPE_BUY = "BUY";
	public const string TYPE_WATCH = "WATCH";

	private static QuestManager _instance;

	/// <summary>
	/// The open quest panel (destroyed by Hud when other windows open); null when closed.
	/// </summary>
	public GameObject questPanel;

	/// <summary>
	/// The object that carries the QuestUIManager of the open panel.
	/// </summary>
	public GameObject questUIManager;

	public bool isQuestPanelActive;

	/// <summary>
	/// Counted up by QuestUIManager for each finished quest while it builds the list, then reset.
	/// </summary>
	public int completedQuest;

	/// <summary>
	/// Open quests the player has not seen in the quest panel yet.
	/// </summary>
	public int newQuest;

	/// <summary>
	/// The quests open at the current level that are not claimed, as found by the last initQuests.
	/// </summary>
	private List<Quest> activeQuests = new List<Quest>();

	public static QuestManager Instance()
	{
		if (_instance == null)
		{
			_instance = new QuestManager();
		}
		return _instance;
	}

	#region Saved data

	private Hashtable SavedData()
	{
		QuestSessionSavedData store = QuestSessionSavedData.Instance();
		if (store.questHashSavedData == null)
		{
			store.questHashSavedData = new Hashtable();
		}
		return store.questHashSavedData;
	}

	private ArrayList GetList(string key)
	{
		Hashtable data = SavedData();
		ArrayList list = data[key] as ArrayList;
		if (list == null)
		{
			list = new ArrayList();
			data[key] = list;
		}
		return list;
	}

	private int GetCount(string key)
	{
		object value = SavedData()[key];
		int count = 0;
		if (value != null)
		{
			int.TryParse(value.ToString(), out count);
		}
		return count;
	}

	private void SetCount(string key, int value)
	{
		SavedData()[key] = value;
	}

	private Hashtable GetProgressTable()
	{
		Hashtable data = SavedData();
		Hashtable progress = data[KEY_PROGRESS] as Hashtable;
		if (progress == null)
		{
			progress = new Hashtable();
			data[KEY_PROGRESS] = progress;
		}
		return progress;
	}

	private void Save()
	{
		QuestSessionSavedData.Instance().saveQuests(true);
	}

	/// <summary>
	/// Codes of quests whose goal is reached (claimed ones included).
	/// </summary>
	public ArrayList completedQuestList
	{
		get { return GetList(KEY_COMPLETED_LIST); }
	}

	/// <summary>
	/// Codes of quests whose reward was taken (QuestItem adds to it and saves).
	/// </summary>
	public ArrayList claimedQuestList
	{
		get { return GetList(KEY_CLAIMED_LIST); }
	}

	public int commandCollectedQuest
	{
		get { return GetCount(KEY_COMMAND_COLLECTED); }
		set { SetCount(KEY_COMMAND_COLLECTED, value); }
	}

	public int researchCollectedQuest
	{
		get { return GetCount(KEY_RESEARCH_COLLECTED); }
		set { SetCount(KEY_RESEARCH_COLLECTED, value); }
	}

	public int powerCollectedQuest
	{
		get { return GetCount(KEY_POWER_COLLECTED); }
		set { SetCount(KEY_POWER_COLLECTED, value); }
	}

	public int probeCountQuest
	{
		get { return GetCount(KEY_PROBE_COUNT); }
		set { SetCount(KEY_PROBE_COUNT, value); }
	}

	#endregion

	#region Quest list

	private int CurrentLevel()
	{
		return Hud.Instance() != null ? Hud.Instance()._currentLevel : 1;
	}

	/// <summary>
	/// The quests open at the current level (from its start level up to its max level) that the
	/// player has not claimed yet.
	/// </summary>
	public List<Quest> getUnclaimedList()
	{
		List<Quest> list = new List<Quest>();
		Dictionary<string, Quest> questDict = GameInfoController.Instance().GetQuestDataDict();
		if (questDict == null)
		{
			return list;
		}
		int level = CurrentLevel();
		ArrayList claimed = claimedQuestList;
		foreach (Quest quest in questDict.Values)
		{
			if (claimed.Contains(quest.code))
				continue;
			if (level < quest.startLevel)
				continue;
			if (quest.maxLevel > 0 && level > quest.maxLevel)
				continue;
			list.Add(quest);
		}
		return list;
	}

	/// <summary>
	/// Finds the quests open at the current level (at start and on each level up), marks the ones
	/// already reached as completed, counts the ones not seen yet and sets the quest counter of the
	/// HUD to finished-but-unclaimed plus new. The store is saved each time, so the device's
	/// session holds the quest file from the first start (SessionManager.CheckSessionExists).
	/// </summary>
	public void initQuests()
	{
		if (GameInfoController.Instance().GetQuestDataDict() == null)
			return;

		activeQuests = getUnclaimedList();

		for (int i = 0; i < activeQuests.Count; i++)
		{
			if (!completedQuestList.Contains(activeQuests[i].code) && IsGoalReached(activeQuests[i]))
			{
				completedQuestList.Add(activeQuests[i].code);
			}
		}

		ArrayList seen = GetList(KEY_SEEN_LIST);
		int unclaimedCompleted = 0;
		newQuest = 0;
		for (int i = 0; i < activeQuests.Count; i++)
		{
			if (completedQuestList.Contains(activeQuests[i].code))
				unclaimedCompleted++;
			else if (!seen.Contains(activeQuests[i].code))
				newQuest++;
		}

		Save();

		if (Hud.Instance() != null)
		{
			Hud.Instance().COUNTER_QUEST = unclaimedCompleted + newQuest;
			Hud.Instance().UpdateNotificationCounter();
		}
	}

	/// <summary>
	/// Opens the quest panel on the HUD (once); its QuestUIManager builds the items on Start. The
	/// open quests count as seen from now on.
	/// </summary>
	public void openQuestPopUpPanel()
	{
		if (isQuestPanelActive && questPanel != null)
			return;

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);

		initQuests();
		ArrayList seen = GetList(KEY_SEEN_LIST);
		for (int i = 0; i < activeQuests.Count; i++)
		{
			if (!seen.Contains(activeQuests[i].code))
				seen.Add(activeQuests[i].code);
		}
		newQuest = 0;
		completedQuest = 0;
		Save();

		questPanel = Object.Instantiate(Resources.Load("Prefabs/Common/QuestPanel")) as GameObject;
		questPanel.transform.SetParent(Hud.Instance().transform, false);
		questUIManager = questPanel;
		isQuestPanelActive = true;

		if (TweenAnimationManager.Instance() != null)
			TweenAnimationManager.Instance().PopUpIncoming(questPanel.transform);
	}

	#endregion

	#region Progress

	private bool IsGoalReached(Quest quest)
	{
		if (quest.type == TYPE_COLLECT)
		{
			int collected = CollectedCount(quest.subType);
			return collected >= 0 && collected >= quest.value;
		}
		object progress = GetProgressTable()[quest.code];
		int count = 0;
		if (progress != null)
			int.TryParse(progress.ToString(), out count);
		return count >= quest.value;
	}

	/// <summary>
	/// The running counter of a collect subtype, -1 for a subtype without one.
	/// </summary>
	private int CollectedCount(string subType)
	{
		if (subType == QUEST_SUBTYPE.COMMAND.ToString())
			return commandCollectedQuest;
		if (subType == QUEST_SUBTYPE.RESEARCH.ToString())
			return researchCollectedQuest;
		if (subType == QUEST_SUBTYPE.POWER.ToString())
			return powerCollectedQuest;
		if (subType == QUEST_SUBTYPE.PROBE.ToString())
			return probeCountQuest;
		return -1;
	}

	/// <summary>
	/// True while a quest of this type and subtype is open and not finished, so collecting before
	/// such a quest shows up does not count for it.
	/// </summary>
	private bool HasOpenQuest(string type, string subType)
	{
		for (int i = 0; i < activeQuests.Count; i++)
		{
			if (activeQuests[i].type == type && activeQuests[i].subType == subType && !completedQuestList.Contains(activeQuests[i].code))
				return true;
		}
		return false;
	}

	private void MarkCompleted(Quest quest)
	{
		completedQuestList.Add(quest.code);
		if (Hud.Instance() != null)
		{
			Hud.Instance().COUNTER_QUEST++;
			Hud.Instance().UpdateNotificationCounter();
		}
	}

	/// <summary>
	/// Adds amount to every open, unfinished quest of this type (and subtype, when given) and
	/// completes the ones that reach their count.
	/// </summary>
	private void ProgressQuests(string type, string subType, int amount)
	{
		if (amount <= 0 || MainDriver.Instance().IsInFriendShipView())
			return;

		bool changed = false;
		Hashtable progressTable = GetProgressTable();
		for (int i = 0; i < activeQuests.Count; i++)
		{
			Quest quest = activeQuests[i];
			if (quest.type != type)
				continue;
			if (subType != null && quest.subType != subType)
				continue;
			if (completedQuestList.Contains(quest.code))
				continue;

			int count = 0;
			if (progressTable[quest.code] != null)
				int.TryParse(progressTable[quest.code].ToString(), out count);
			count += amount;
			progressTable[quest.code] = count;
			changed = true;

			if (count >= quest.value)
				MarkCompleted(quest);
		}
		if (changed)
			Save();
	}

	/// <summary>
	/// Adds to a collect counter while a collect quest of that subtype is open and completes the
	/// collect quests of that subtype whose amount is reached.
	/// </summary>
	private bool AddCollected(QUEST_SUBTYPE subType, int amount)
	{
		string subTypeName = subType.ToString();
		if (amount <= 0 || !HasOpenQuest(TYPE_COLLECT, subTypeName))
			return false;

		int total = CollectedCount(subTypeName) + amount;
		switch (subType)
		{
			case QUEST_SUBTYPE.COMMAND:
				commandCollectedQuest = total;
				break;
			case QUEST_SUBTYPE.RESEARCH:
				researchCollectedQuest = total;
				break;
			case QUEST_SUBTYPE.POWER:
				powerCollectedQuest = total;
				break;
			case QUEST_SUBTYPE.PROBE:
				probeCountQuest = total;
				break;
		}

		for (int i = 0; i < activeQuests.Count; i++)
		{
			Quest quest = activeQuests[i];
			if (quest.type == TYPE_COLLECT && quest.subType == subTypeName && !completedQuestList.Contains(quest.code) && total >= quest.value)
				MarkCompleted(quest);
		}
		return true;
	}

	/// <summary>
	/// Resources collected from a room (dilithium has no collect quest).
	/// </summary>
	public void UpdateResources(int command, int research, int power, int dilithium, RoomStateMachine rsm)
	{
		if (MainDriver.Instance().IsInFriendShipView())
			return;
		bool changed = AddCollected(QUEST_SUBTYPE.COMMAND, command);
		changed |= AddCollected(QUEST_SUBTYPE.RESEARCH, research);
		changed |= AddCollected(QUEST_SUBTYPE.POWER, power);
		if (changed)
			Save();
	}

	/// <summary>
	/// Probes collected from the probe room.
	/// </summary>
	public void UpdateProbe(int count, RoomStateMachine rsm)
	{
		if (MainDriver.Instance().IsInFriendShipView())
			return;
		if (AddCollected(QUEST_SUBTYPE.PROBE, count))
			Save();
	}

	public void checkRoomConstruct(RoomStateMachine rsm)
	{
		ProgressQuests(TYPE_CONSTRUCT, "ROOM", 1);
	}

	public void checkRoomUpgrade(RoomStateMachine rsm)
	{
		ProgressQuests(TYPE_UPGRADE, "ROOM", 1);
	}

	public void checkShipPurchase(string shipCode)
	{
		ProgressQuests(TYPE_PURCHASE, "SHIP", 1);
	}

	public void SetFlagShipQuest(ShipSessionData shipData)
	{
		ProgressQuests(TYPE_FLAGSHIP, "SHIP", 1);
	}

	public void CheckShipUpgradeQuest(ShipSessionData shipData)
	{
		ProgressQuests(TYPE_UPGRADE, "SHIP", 1);
	}

	/// <summary>
	/// An officer finished a training; trainingCode is the skill (COMBAT, SCIENCE, ENGINEERING,
	/// DIPLOMACY). A quest with subtype OFFICER takes any training.
	/// </summary>
	public void TrainingQuest(string trainingCode)
	{
		ProgressQuests(TYPE_TRAIN, "OFFICER", 1);
		if (!string.IsNullOrEmpty(trainingCode))
			ProgressQuests(TYPE_TRAIN, trainingCode.ToUpper(), 1);
	}

	public void checkProbeSystem(PSectorStateMachine sectorMachine)
	{
		ProgressQuests(TYPE_PROBE, "SYSTEM", 1);
	}

	public void CheckFreeOccupiedPlanet()
	{
		ProgressQuests(TYPE_FREE, "PLANET", 1);
	}

	public void CheckDefeatEnemyQuest()
	{
		ProgressQuests(TYPE_DEFEAT, "ENEMY", 1);
	}

	public void CheckHealnjuredNpcQuest()
	{
		ProgressQuests(TYPE_HEAL, "NPC", 1);
	}

	public void CheckHealOfficerQuest()
	{
		ProgressQuests(TYPE_HEAL, "OFFICER", 1);
	}

	public void CheckDiplomacyWithLifeformQuest()
	{
		ProgressQuests(TYPE_DIPLOMACY, "LIFEFORM", 1);
	}

	public void CheckActivateAlienDeviceQuest()
	{
		ProgressQuests(TYPE_ACTIVATE, "ALIENDEVICE", 1);
	}

	public void CheckActivateTransponderQuest()
	{
		ProgressQuests(TYPE_ACTIVATE, "TRANSPONDER", 1);
	}

	public void CheckMineDilithiumQuest()
	{
		ProgressQuests(TYPE_MINE, "DILITHIUM", 1);
	}

	public void CheckShareLevelUpQuest()
	{
		ProgressQuests(TYPE_SHARE, "LEVELUP", 1);
	}

	public void CheckVisitStoreQuest()
	{
		ProgressQuests(TYPE_VISIT, "STORE", 1);
	}

	public void CheckVisitQuarkQuest()
	{
		ProgressQuests(TYPE_VISIT, "QUARK", 1);
	}

	public void CheckBuyOfficerPackQuest()
	{
		ProgressQuests(TYPE_BUY, "OFFICERPACK", 1);
	}

	public void CheckBuyResearcePackQuest()
	{
		ProgressQuests(TYPE_BUY, "RESEARCHPACK", 1);
	}

	public void CheckWatchVideoQuest()
	{
		ProgressQuests(TYPE_WATCH, "VIDEO", 1);
	}

	#endregion
}
