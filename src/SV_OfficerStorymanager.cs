using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Officer stories in the ship view. A story is a quest entry of the master data with
/// "isOfficerstory" = 1 (GameInfoController.FilterQuest hands it to AddStoryList):
///   "code", "label", "description", "reward_description", "level_id" (first player level),
///   "cost": { "income": reward }, optional "officer" (the officer the story is about; without it
///   the captain, the profile officer) and "entities": the steps in order, each
///   { "code", "label", "description", "actionType", "actionsubtype", "count" }:
///   actionType "room": the officer beams into the room named by actionsubtype (a
///     ShipView.RoomType name such as "EngineeringRoom", or the code of a placed room) and works
///     there for "count" seconds (officerInRoomTimeDelay);
///   actionType "awaymission": actionsubtype is the away-mission map code (optional "planet": the
///     planet code; without it the planet whose missionMaps lists the map); won, the story goes on.
/// The story of the moment is picked when the ship view loads or the player levels up: the first
/// story not completed whose level is reached and whose officer the player owns. The story icon
/// starts the current step; when the last step is done the reward popup is shown and the story is
/// recorded as completed. Progress (selected officer, story, step, completed stories) is kept in
/// SessionCommon. One object, kept across scenes (the away mission reads it too).
/// </summary>
public class SV_OfficerStorymanager : MonoBehaviour
{
	private static SV_OfficerStorymanager _instance;

	public const string STEP_ROOM = "room";
	public const string STEP_AWAYMISSION = "awaymission";
	public const string REWARD_POPUP_PREFAB = "Prefabs/ShipView/OfficerStoryRewardPopUp";

	// Story state (saved in SessionCommon)
	public string selectedOfficerCode = string.Empty;
	public string currentStoryCode = string.Empty;
	public int currentStoryStep = 0;
	public List<string> completedStories = new List<string>();

	// Away mission of a story
	public bool isAwayMissionPanelOpened = false;
	public List<string> assignedOfficerForAMofOfficerStory = new List<string>();
	public bool isDefaultOfficerassignedToAm = false;
	public bool isCutSceneCompleted = false;
	public bool isReturningFromAwayMissionAfterWon = false;

	// Room step
	public bool isOfficerFree = true;
	public bool isRoomStepRunning = false;
	public int officerInRoomTimeDelay = 10;

	// Scene objects (ship view HUD)
	public GameObject storyIcon;
	public GameObject engagePopUp;

	/// <summary>Raised (and cleared) when the ship view is shown again; level-up outside the
	/// ship view queues the story check here.</summary>
	public event Action OnStoryTrigger;
	/// <summary>Raised (and cleared) when the ship view loads; officers beamed into a story room
	/// queue the completion of that step here, in case the ship view was left during it.</summary>
	public event Action OnRoomStoryBeginStory;

	private List<Hashtable> storyList = new List<Hashtable>();
	private Dictionary<string, SV_OfficerStoryInfo> storyInfoDict = new Dictionary<string, SV_OfficerStoryInfo>();
	private GameObject cutSceneObj;

	public static SV_OfficerStorymanager Instance()
	{
		if (_instance == null)
		{
			GameObject managerObject = new GameObject("SV_OfficerStorymanager");
			_instance = managerObject.AddComponent<SV_OfficerStorymanager>();
			DontDestroyOnLoad(managerObject);
		}
		return _instance;
	}

	#region Story data

	public void AddStoryList(Hashtable storyData)
	{
		string code = storyData["code"].ToString();
		if (storyInfoDict.ContainsKey(code))
		{
			return;
		}
		storyList.Add(storyData);
		storyInfoDict.Add(code, new SV_OfficerStoryInfo(storyData));
	}

	public SV_OfficerStoryInfo GetStorydataByCode(string storyCode)
	{
		SV_OfficerStoryInfo info = null;
		storyInfoDict.TryGetValue(storyCode, out info);
		return info;
	}

	private Hashtable GetStory(string storyCode)
	{
		if (string.IsNullOrEmpty(storyCode))
		{
			return null;
		}
		for (int i = 0; i < storyList.Count; i++)
		{
			if (storyList[i]["code"].ToString() == storyCode)
			{
				return storyList[i];
			}
		}
		return null;
	}

	private ArrayList GetSteps(Hashtable story)
	{
		ArrayList steps = story != null ? story["entities"] as ArrayList : null;
		return steps ?? new ArrayList();
	}

	private Hashtable GetCurrentStep()
	{
		ArrayList steps = GetSteps(GetStory(currentStoryCode));
		if (currentStoryStep >= 0 && currentStoryStep < steps.Count)
		{
			return steps[currentStoryStep] as Hashtable;
		}
		return null;
	}

	private static string ReadString(Hashtable data, string key)
	{
		return data != null && data[key] != null ? data[key].ToString() : string.Empty;
	}

	private string GetStepType()
	{
		return ReadString(GetCurrentStep(), "actionType").ToLower();
	}

	private bool IsCurrentStoryFinished()
	{
		Hashtable story = GetStory(currentStoryCode);
		return story != null && currentStoryStep >= GetSteps(story).Count;
	}

	private string GetStoryOfficer(Hashtable story)
	{
		string officer = ReadString(story, "officer");
		if (string.IsNullOrEmpty(officer) && Hud.Instance() != null)
		{
			officer = Hud.Instance()._playerProfileImgCode;
		}
		return officer;
	}

	#endregion

	#region Saved state

	/// <summary>
	/// Reads the saved story progress of the session.
	/// </summary>
	public void LoadData()
	{
		completedStories = new List<string>();
		selectedOfficerCode = string.Empty;
		currentStoryCode = string.Empty;
		currentStoryStep = 0;

		Hashtable data = SessionCommon.Instance().GetOfficerStorySessionData();
		if (data == null)
		{
			return;
		}
		ArrayList completed = data[SessionCommon.KEY_OFFICER_STORY_COMPLETED_STORY] as ArrayList;
		if (completed != null)
		{
			for (int i = 0; i < completed.Count; i++)
			{
				completedStories.Add(completed[i].ToString());
			}
		}
		selectedOfficerCode = ReadString(data, SessionCommon.KEY_OFFICER_STORY_SELECTED_OFFICER);
		currentStoryCode = ReadString(data, SessionCommon.KEY_OFFICER_STORY_CURRENT_STORY);
		int.TryParse(ReadString(data, SessionCommon.KEY_OFFICER_STORY_CURRENT_STEP), out currentStoryStep);
	}

	private void SaveProgress()
	{
		SessionCommon.Instance().UpdateOfficerStoryData();
	}

	#endregion

	#region Availability and the story icon

	/// <summary>
	/// True when a story is running, or when one can start now (it is then made the current one).
	/// </summary>
	public bool CheckIfStoryIsAvailable()
	{
		// The ship view's load reads storyIcon right after this check.
		FindSceneObjects();
		if (GetStory(currentStoryCode) != null)
		{
			return true;
		}

		int level = Hud.Instance() != null ? Hud.Instance()._currentLevel : 0;
		for (int i = 0; i < storyList.Count; i++)
		{
			Hashtable story = storyList[i];
			string code = story["code"].ToString();
			if (completedStories.Contains(code))
			{
				continue;
			}
			int storyLevel = 0;
			int.TryParse(ReadString(story, "level_id"), out storyLevel);
			if (storyLevel > level)
			{
				continue;
			}
			string officer = GetStoryOfficer(story);
			if (string.IsNullOrEmpty(officer) || !SessionOfficerSavedData.Instance().IsPurchased(officer))
			{
				continue;
			}

			currentStoryCode = code;
			selectedOfficerCode = officer;
			currentStoryStep = 0;
			isRoomStepRunning = false;
			SaveProgress();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Looks up the story icon (a HUD child named "StoryIcon") and the ship view's away-mission
	/// panel (the HUD's AwayMissionInfoManager) when they are not set.
	/// </summary>
	private void FindSceneObjects()
	{
		if (Hud.Instance() == null)
		{
			return;
		}
		if (storyIcon == null)
		{
			Transform[] children = Hud.Instance().GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < children.Length; i++)
			{
				if (children[i].name == "StoryIcon")
				{
					storyIcon = children[i].gameObject;
					break;
				}
			}
		}
		if (engagePopUp == null)
		{
			AwayMissionInfoManager panel = Hud.Instance().GetComponentInChildren<AwayMissionInfoManager>(true);
			if (panel != null)
			{
				engagePopUp = panel.gameObject;
			}
		}
	}

	/// <summary>
	/// Shows the story icon while a story waits for its next step, and makes it start that step.
	/// </summary>
	public void EnableStoryIcon()
	{
		FindSceneObjects();
		if (storyIcon == null)
		{
			return;
		}
		bool show = GetStory(currentStoryCode) != null && !isRoomStepRunning && !isAwayMissionPanelOpened;
		storyIcon.SetActive(show);
		Button button = storyIcon.GetComponent<Button>();
		if (button != null)
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(OnClickStoryIcon);
		}
	}

	/// <summary>
	/// After a level-up: shows a story that became available (outside the ship view this runs
	/// through OnStoryTrigger when the ship view is back).
	/// </summary>
	public void CheckAndUpdateStateForStory()
	{
		OnStoryTrigger -= CheckAndUpdateStateForStory;
		if (!MainDriver.Instance().IsInShipView())
		{
			return;
		}
		FindSceneObjects();
		if (CheckIfStoryIsAvailable() && storyIcon != null)
		{
			storyIcon.SetActive(true);
			EnableStoryIcon();
		}
	}

	/// <summary>
	/// Quark's bar closed: the story icon is shown again as the story state says.
	/// </summary>
	public void CheckAfterQuarkandUpdate()
	{
		if (!MainDriver.Instance().IsInShipView())
		{
			return;
		}
		FindSceneObjects();
		if (storyIcon != null)
		{
			if (CheckIfStoryIsAvailable())
			{
				EnableStoryIcon();
			}
			else
			{
				storyIcon.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Ship view loaded: the away mission of a story is over, queued story events run, and a
	/// finished story's reward popup follows.
	/// </summary>
	public void CheckAndShowRewardOnstartUp()
	{
		isAwayMissionPanelOpened = false;
		isDefaultOfficerassignedToAm = false;
		assignedOfficerForAMofOfficerStory.Clear();
		isReturningFromAwayMissionAfterWon = false;

		Action roomStory = OnRoomStoryBeginStory;
		OnRoomStoryBeginStory = null;
		if (roomStory != null)
		{
			roomStory();
		}
		Action trigger = OnStoryTrigger;
		OnStoryTrigger = null;
		if (trigger != null)
		{
			trigger();
		}

		EnableStoryIcon();
		if (IsCurrentStoryFinished())
		{
			Invoke("CheckpopUpStatusAndShow", 1.5f);
		}
	}

	/// <summary>
	/// Shows the reward popup of a finished story once no other popup is open in the ship view.
	/// </summary>
	public void CheckpopUpStatusAndShow()
	{
		if (!MainDriver.Instance().IsInShipView() || !IsCurrentStoryFinished())
		{
			return;
		}
		if (PopUp.Instance() != null && PopUp.Instance()._popupObject != null)
		{
			Invoke("CheckpopUpStatusAndShow", 1.5f);
			return;
		}
		ShowStoryReward();
	}

	public void ShowPopUpMsg(string textToShow, float visibleTime, Color colorOfBG)
	{
		if (Hud.Instance() != null)
		{
			Hud.Instance().ShowPopUpMsg(textToShow, visibleTime, colorOfBG);
		}
	}

	#endregion

	#region Steps

	/// <summary>
	/// The story icon was tapped: starts the current step.
	/// </summary>
	public void OnClickStoryIcon()
	{
		if (!CheckIfStoryIsAvailable())
		{
			return;
		}
		if (IsCurrentStoryFinished())
		{
			CheckpopUpStatusAndShow();
			return;
		}
		string stepType = GetStepType();
		if (stepType == STEP_ROOM)
		{
			StartRoomStep();
		}
		else if (stepType == STEP_AWAYMISSION)
		{
			OpenAwayMissionPanel();
		}
	}

	/// <summary>
	/// The room of the current room step: a static room of the named ShipView.RoomType, or the
	/// (parent) room placed with that room code. Null when the ship has none.
	/// </summary>
	public GameObject GetTheRoomObjectassociatedToStep()
	{
		Hashtable step = GetCurrentStep();
		if (step == null || GetStepType() != STEP_ROOM || ShipView.Instance() == null)
		{
			return null;
		}
		string roomName = ReadString(step, "actionsubtype");
		if (Enum.IsDefined(typeof(ShipView.RoomType), roomName))
		{
			ShipView.RoomType type = (ShipView.RoomType)Enum.Parse(typeof(ShipView.RoomType), roomName);
			GameObject staticRoom = ShipView.Instance().GetStaticRoomWithType(type);
			if (staticRoom != null)
			{
				return staticRoom;
			}
		}
		if (Ship.Instance() != null)
		{
			List<GameObject> rooms = Ship.Instance().placedRoomsList;
			for (int i = 0; i < rooms.Count; i++)
			{
				RoomStateMachine rsm = rooms[i] != null ? rooms[i].GetComponent<RoomStateMachine>() : null;
				if (rsm != null && (rsm.code == roomName || rsm.roomType.ToString() == roomName))
				{
					return ShipView.Instance().getParentRoom(rooms[i]);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Sends the story officer into the room of the step: the officer beams out and, with
	/// lastStep IN_STORY, beams into that room and works there (SVPlayerStoryState) for
	/// officerInRoomTimeDelay seconds, the step's "count".
	/// </summary>
	private void StartRoomStep()
	{
		SVPlayerStateMachine psm = SVPlayerManager.Instance() != null ? SVPlayerManager.Instance().getPlayer(selectedOfficerCode) : null;
		if (psm == null || !isOfficerFree || psm.isUnderTraining || psm.isHealing || psm.isInFleet || psm.isInSickBay)
		{
			ShowPopUpMsg("POPUP_OFFICER_BUSY", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
			return;
		}
		if (GetTheRoomObjectassociatedToStep() == null)
		{
			ShowPopUpMsg("POPUP_ROOM_NOT_AVAILABLE", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
			return;
		}

		int seconds = 0;
		if (int.TryParse(ReadString(GetCurrentStep(), "count"), out seconds) && seconds > 0)
		{
			officerInRoomTimeDelay = seconds;
		}

		isRoomStepRunning = true;
		if (storyIcon != null)
		{
			storyIcon.SetActive(false);
		}
		psm.lastStep = OfficerLastStep.IN_STORY;
		psm.roomObj = null;
		psm.ChangeState<SVPlayerStateBeamOut>();
	}

	/// <summary>
	/// The current step is done: the story moves to its next step and the progress is saved.
	/// </summary>
	public void MoveToNextStep()
	{
		if (GetStory(currentStoryCode) == null)
		{
			return;
		}
		currentStoryStep++;
		SaveProgress();
	}

	/// <summary>
	/// The officer finished the room step: it leaves the story room and the story waits for the
	/// next step (or shows its reward when it was the last).
	/// </summary>
	public void StepCompleteMoveToNextStep(SVPlayerStateMachine psm)
	{
		isRoomStepRunning = false;
		if (psm != null)
		{
			psm.lastStep = OfficerLastStep.NONE;
			psm.roomObj = null;
			psm.ChangeState<SVPlayerStateBeamOut>();
		}
		if (IsCurrentStoryFinished())
		{
			CheckpopUpStatusAndShow();
		}
		else
		{
			EnableStoryIcon();
		}
	}

	/// <summary>
	/// On loading the ship view: a room step that was running when the ship view was left is
	/// taken as done, with a message.
	/// </summary>
	public void CompleteStepAndShowAlertOnLevelLoad()
	{
		OnRoomStoryBeginStory -= CompleteStepAndShowAlertOnLevelLoad;
		if (!isRoomStepRunning)
		{
			return;
		}
		Hashtable step = GetCurrentStep();
		isRoomStepRunning = false;
		MoveToNextStep();
		if (step != null)
		{
			ShowPopUpMsg(ReadString(step, "description"), Const.DEFAULT_MESSAGE_POPUP_TIME, Color.green);
		}
	}

	private void ShowStoryReward()
	{
		GameObject prefab = Resources.Load(REWARD_POPUP_PREFAB) as GameObject;
		if (prefab == null)
		{
			Debug.Log("SV_OfficerStorymanager: no reward popup " + REWARD_POPUP_PREFAB + "; the reward stays pending");
			return;
		}
		GameObject popUp = Instantiate(prefab, Hud.Instance().transform) as GameObject;
		Hashtable story = GetStory(currentStoryCode);
		popUp.GetComponent<SV_OfficerStoryRewardPopUp>().CreatOfficerStoryCongratulationPopUp(LocalizationManager.Instance.GetText(ReadString(story, "label")), true);

		// The popup has read the rewards; the story is recorded as completed.
		completedStories.Add(currentStoryCode);
		SessionCommon.Instance().UpdateOfficerStoryData(currentStoryCode);
		currentStoryCode = string.Empty;
		selectedOfficerCode = string.Empty;
		currentStoryStep = 0;
		if (storyIcon != null)
		{
			storyIcon.SetActive(false);
		}
	}

	#endregion

	#region Away mission of a story

	public string GetMapCodeOfAwayMission()
	{
		return ReadString(GetCurrentStep(), "actionsubtype");
	}

	public string GetPlanetCodeOfAwayMission()
	{
		Hashtable step = GetCurrentStep();
		string planet = ReadString(step, "planet");
		if (!string.IsNullOrEmpty(planet))
		{
			return planet;
		}
		string mapCode = GetMapCodeOfAwayMission();
		foreach (PlanetDataStruct planetData in GameInfoController.Instance().GetPlanetDataDict().Values)
		{
			string[] maps = planetData.missionMaps.Split(',');
			for (int i = 0; i < maps.Length; i++)
			{
				if (maps[i].Substring(maps[i].IndexOf('-') + 1).Trim() == mapCode)
				{
					return planetData.code;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// The map's name, which with the planet code names the away-mission map bundle.
	/// </summary>
	public string GetmapnameOfAwayMission()
	{
		AwayMissionMapStruct map;
		if (GameInfoController.Instance().GetAwayMissionDataDict().TryGetValue(GetMapCodeOfAwayMission(), out map))
		{
			return map.label;
		}
		return string.Empty;
	}

	/// <summary>
	/// Opens the ship view's away-mission panel for the story: the story officer is put in the
	/// first slot when the officer list opens (OfficerStatsItem); Engage starts the mission.
	/// </summary>
	private void OpenAwayMissionPanel()
	{
		FindSceneObjects();
		if (engagePopUp == null)
		{
			return;
		}
		isAwayMissionPanelOpened = true;
		isDefaultOfficerassignedToAm = false;
		assignedOfficerForAMofOfficerStory.Clear();
		if (storyIcon != null)
		{
			storyIcon.SetActive(false);
		}

		engagePopUp.SetActive(true);
		AwayMissionInfoManager panel = engagePopUp.GetComponent<AwayMissionInfoManager>();
		if (panel.engageButton != null)
		{
			Button engage = panel.engageButton.GetComponent<Button>();
			engage.onClick.RemoveAllListeners();
			engage.onClick.AddListener(OnEngageButtonClick);
		}
		Transform back = engagePopUp.transform.Find("AwayMission/BackButton");
		if (back != null)
		{
			Button close = back.GetComponent<Button>();
			close.onClick.RemoveAllListeners();
			close.onClick.AddListener(panel.AwayMissionPanelCloseButtonAction);
		}
		Hud.Instance().ShowStore(1);
	}

	/// <summary>
	/// The story's away-mission panel was closed without engaging.
	/// </summary>
	public void OnAwayMissionSelectionPanelClose()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1, false);
		isAwayMissionPanelOpened = false;
		isDefaultOfficerassignedToAm = false;
		assignedOfficerForAMofOfficerStory.Clear();
		if (engagePopUp != null)
		{
			engagePopUp.SetActive(false);
		}
		EnableStoryIcon();
	}

	private void OnEngageButtonClick()
	{
		if (assignedOfficerForAMofOfficerStory.Count == 0)
		{
			return;
		}
		SoundManager.Instance().stopMusic();
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_ENGAGE_MISSION, false, false, 1.0f, false);
		OfficerHealingManager.Instance().PauseHealingTimer();
		Hud.Instance().DisableStore();
		if (RoomStore.Instance != null)
		{
			RoomStore.Instance.storeClosed();
		}
		engagePopUp.SetActive(false);
		StartCoroutine(PlayCutSceneBeforeGoingToMission());
	}

	/// <summary>
	/// Plays the warp cut scene (its animation sets isCutSceneCompleted), then loads the away
	/// mission; the map comes from this story (AMManager.InitCurrentMap).
	/// </summary>
	private IEnumerator PlayCutSceneBeforeGoingToMission()
	{
		ExitTheGame.Instance().isBackButtonEnable = false;
		isCutSceneCompleted = false;
		GameObject cutScenePrefab = Resources.Load("Prefabs/AwayMission/AwayMissionCutScenePrefab") as GameObject;
		if (cutScenePrefab != null)
		{
			cutSceneObj = Instantiate(cutScenePrefab) as GameObject;
			Transform planet = cutSceneObj.transform.Find("WarpCanvas/Panel/Warp/Planet");
			if (planet != null)
			{
				planet.GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(GetPlanetCodeOfAwayMission() + "_planet");
			}
			while (!isCutSceneCompleted)
			{
				yield return null;
			}
			Destroy(cutSceneObj);
		}
		MainDriver.Instance().enableLoading(true, true);
		MainDriver.Instance().LoadSceneByName(Const.SCENE.AwayMission.ToString());
	}

	#endregion
}
