/*
 * Runs the away-mission officer selection panel, which fills and empties a fixed array of officer
 * slot objects. Only the first two or four slots are in use, depending on the current view and the
 * player's progress. There are two assignment paths. The normal path records codes in
 * SessionCommon's away-mission list, and the officer-story path records them in
 * SV_OfficerStorymanager's list. Every successful assign or unassign changes selectedOfficersCount
 * and then re-checks whether the engage button is interactable. OnEnable must find the buttons
 * before Start attaches listeners to them, and closing the panel vacates the slots and zeroes the
 * count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reached elsewhere through Instance(), which caches the component found on the object named
/// "AwayMissionPanel".
/// </summary>
public class AwayMissionInfoManager : MonoBehaviour{
	
	/// <summary>
	/// Static, so it is shared by every instance. OnBeginButtonClick reads its PSectorStateMachine,
	/// so it must be set before the non-cheat engage handler runs.
	/// </summary>
	public static GameObject go_SelectedSector;
	/// <summary>
	/// Looked up again from child paths on every OnEnable. The path differs between ship view and
	/// sector view.
	/// </summary>
	public GameObject engageButton;
	GameObject closeButton;

	/// <summary>
	/// Cleared in OnDestroy, so the next Instance() call searches the scene again.
	/// </summary>
	private static AwayMissionInfoManager instance;
	/// <summary>
	/// Occupied slots as counted by this class: incremented on each successful assign or drop and
	/// decremented on each unassign. It decides whether the engage button is interactable.
	/// </summary>
	public int selectedOfficersCount;

	/// <summary>
	/// Loops only touch indexes below NumberOfActiveOfficerSlots. Each entry needs an OfficerSlot
	/// component, and also a Button when BlockOrUnblockAllOfficerSlotForTapping is used.
	/// </summary>
	public GameObject[] officerSlots;
	
	/// <summary>
	/// GameObject.Find only returns active objects, so with nothing cached this works only while
	/// the panel object is active.
	/// </summary>
	public static AwayMissionInfoManager Instance()
	{
        if (instance == null)
			instance = GameObject.Find ("AwayMissionPanel").GetComponent<AwayMissionInfoManager>();
		return instance;
	}

	/// <summary>
	/// Runs each time the panel is shown. The button lookups must come first because
	/// EnableOrDisableNextButton reads engageButton. The close action is registered with
	/// ExitTheGame so an exit request can close the panel. AwayMissionPanelCloseButtonAction later
	/// removes it using a new delegate, which matches because C# delegate equality compares the
	/// target and the method.
	/// </summary>
	void OnEnable()
	{
        if (MainDriver.Instance().IsInShipView())
        {
            engageButton = transform.Find("AwayMission/ButtonPanel/NextButton").gameObject;
            closeButton = transform.Find("AwayMission/BackButton").gameObject;
        }
        else
        {
		    engageButton = transform.Find("AwayMission/NextButton").gameObject;
            closeButton = transform.Find("AwayMission/BackButton").gameObject;
        }

        EnableOrDisableNextButton();
        EnableNumberOfOfficerSlot();

        ExitTheGame.Instance().AddActionToList(new System.Action(AwayMissionPanelCloseButtonAction));
	}

    /// <summary>
    /// Recomputed on every read, so every loop condition queries the singletons again. Ship view
    /// always gives 2. Sector view gives 2 until the away-mission tutorial is done and
    /// TOTALMAPPLAYED reaches minMaptoPlayForAllSLot, and 4 after that. For example, with a minimum
    /// of 3, two maps played gives 2 slots and three gives 4. int.Parse throws if the saved value's
    /// text is not an integer.
    /// </summary>
    public int NumberOfActiveOfficerSlots
    {
        get
        {
            int numberOfOfficerSlot = 0;

            if (MainDriver.Instance().IsInShipView())
            {
                numberOfOfficerSlot = 2;
            }
            else
            {
                if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
                {
                    numberOfOfficerSlot = 2;
                }
                else
                {
                    if (int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("TOTALMAPPLAYED").ToString()) < PSectorManager.Instance().minMaptoPlayForAllSLot)
                    {
                        numberOfOfficerSlot = 2;
                    }
                    else
                    {
                        numberOfOfficerSlot = 4;
                    }
                }
            }

            return numberOfOfficerSlot;
        }
    }

    /// <summary>
    /// Shows the first N slot objects and hides the rest, so extra slots are never visible.
    /// </summary>
    private void EnableNumberOfOfficerSlot()
    {
        for (int i = 0; i < officerSlots.Length; i++)
        {
            if (i < NumberOfActiveOfficerSlots)
            {
                officerSlots[i].SetActive(true);
            }
            else
            {
                officerSlots[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// During the tutorial at least two officers are required, and afterwards one is enough. For
    /// example, a count of 1 disables the button before the tutorial is complete and enables it
    /// after.
    /// </summary>
    void EnableOrDisableNextButton()
    {
        if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
        {
            if (selectedOfficersCount < 2)
            {
                engageButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                engageButton.GetComponent<Button>().interactable = true;
            }
        }
        else
        {
            if (selectedOfficersCount > 0)
            {
                engageButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                engageButton.GetComponent<Button>().interactable = false;
            }
        }
    }

	/// <summary>
	/// Listeners are added once, here, and only when the story panel flag is not set. The cheat
	/// flag chooses which begin handler the engage button calls.
	/// </summary>
	void Start(){
        if (!SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
        {
            if (MainDriver.Instance().IsAwayMissionCheatEnabled())
            {
                engageButton.GetComponent<Button>().onClick.AddListener(() => OnBeginButtonClickCheat());
            }
            else
            {
                engageButton.GetComponent<Button>().onClick.AddListener(() => OnBeginButtonClick());
            }
            closeButton.GetComponent<Button>().onClick.AddListener(() => { AwayMissionPanelCloseButtonAction(); });
        }
	}

    /// <summary>
    /// Unregisters itself from ExitTheGame first so the exit action cannot fire twice. It then
    /// tells whichever view is active that the panel closed, vacates the active slots and resets
    /// the count.
    /// </summary>
    public void AwayMissionPanelCloseButtonAction()
    {
        ExitTheGame.Instance().RemoveActionFromList(new System.Action(AwayMissionPanelCloseButtonAction));

        TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_SYSTEM, true, false, 1.0f, false);

        if (MainDriver.Instance().IsInSystem())
        {
            PSectorManager.Instance().OnAwayMissionSelectionPanelClose();
        }

        if (MainDriver.Instance().IsInShipView())
        {
            SV_OfficerStorymanager.Instance().OnAwayMissionSelectionPanelClose();
        }

        ClearOfficerSlotList();

        Hud.Instance().DisableStore();

        selectedOfficersCount = 0;
    }

    /// <summary>
    /// Rebuilds the slots from SessionCommon's list. Each code goes into the first empty slot, and
    /// the matching officer stats item is switched to its assigned state. Once the slots run out,
    /// the remaining codes only produce the "slot not empty" popup, because the assign call returns
    /// false.
    /// </summary>
    public void UpdateOfficerSlots()
    {
        ArrayList assignedOfficer = SessionCommon.Instance().GetOfficersAssignedToAM();
        if (assignedOfficer != null)
        {
            for (int i = 0; i < assignedOfficer.Count; i++)
            {
                string officerCode = assignedOfficer[i].ToString();
                bool isAssignedToAS = Instance().AssignOfficerToAwayMission(officerCode);

                if (isAssignedToAS)
                {
                    for (int j=0; j<RoomStore.Instance.officerStatsList.Count; j++)
                    {
                        OfficerStatsItem officerStatus = RoomStore.Instance.officerStatsList[j];
                        if (officerStatus.currentOfficerData.code == officerCode)
                        {
                            officerStatus.ToggleButtonToAssignOrUnAssign(true);
                            break;
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Places the officer in the first empty active slot using the sprite looked up by code, then
	/// records an ADD in SessionCommon. When no active slot is empty, it shows a popup in the
	/// current view and returns false. officerClearValidation and the return flag change together,
	/// so either one signals success.
	/// </summary>
	public bool AssignOfficerToAwayMission(string officerCode="")
    {
		bool isThereAnEmptyOfficerSlot = false;
		int officerClearValidation = 0;
        for(int i=0;i< NumberOfActiveOfficerSlots;i++)
        {
			if(officerSlots[i].GetComponent<OfficerSlot>().IsEmpty())
            {
				Sprite officerSprite =  ResourceDatabase.Instance().GetSprite(officerCode);
                officerSlots[i].GetComponent<OfficerSlot>().Occupy(officerSprite, officerCode);
                selectedOfficersCount++;
                EnableOrDisableNextButton();
				officerClearValidation++;
				isThereAnEmptyOfficerSlot = true;

                SessionCommon.Instance().UpdateAMAssignedOfficer(officerCode, MISSION_OFFICER.ADD);
                break;
			}
		}
        if (officerClearValidation == 0)
        {
            if (MainDriver.Instance().IsInSystem())
            {
                PSectorManager.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
            }
            else if(MainDriver.Instance().IsInShipView())
            {
                SV_OfficerStorymanager.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
            }
		}
		return isThereAnEmptyOfficerSlot;

	}

    /// <summary>
    /// Checks only the active slots, so an officer left in a hidden slot is reported as not
    /// assigned.
    /// </summary>
    public bool IsAssignedToAwayMission(string _officerCode)
    {
        for (int i = 0; i < NumberOfActiveOfficerSlots; i++)
        {
            OfficerSlot officerSlot = officerSlots[i].GetComponent<OfficerSlot>();
            if(officerSlot.occupiedOfficerCode == _officerCode)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fills the slot and bumps the count the same way as AssignOfficerToAwayMission, but records
    /// the code in the officer-story list instead of the session. Duplicate and empty codes are
    /// left out of the list even though the slot is still occupied.
    /// </summary>
    public bool AssignOfficerToAwayMissionOfOfficerStory(string officerCode = "")
    {
        bool isThereAnEmptyOfficerSlot = false;
        int officerClearValidation = 0;
        for (int i = 0; i < NumberOfActiveOfficerSlots; i++)
        {
            if (officerSlots[i].GetComponent<OfficerSlot>().IsEmpty())
            {
                Sprite officerSprite = ResourceDatabase.Instance().GetSprite(officerCode);
                officerSlots[i].GetComponent<OfficerSlot>().Occupy(officerSprite, officerCode);
                selectedOfficersCount++;
                EnableOrDisableNextButton();
                officerClearValidation++;
                isThereAnEmptyOfficerSlot = true;

                if (!SV_OfficerStorymanager.Instance().assignedOfficerForAMofOfficerStory.Contains(officerCode) && !string.IsNullOrEmpty(officerCode))
                {
                    SV_OfficerStorymanager.Instance().assignedOfficerForAMofOfficerStory.Add(officerCode);
                }

                break;
            }
        }
        if (officerClearValidation == 0)
        {
            if (MainDriver.Instance().IsInSystem())
            {
                PSectorManager.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
            }
            else if (MainDriver.Instance().IsInShipView())
            {
                SV_OfficerStorymanager.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
            }
        }
        return isThereAnEmptyOfficerSlot;
    }

    /// <summary>
    /// Vacates a slot only while the code is still in the story list. Since List.Remove drops one
    /// occurrence, a code listed once empties at most one slot per call.
    /// </summary>
    public void UnAssignOfficerFromAwayMissionOfOfficerStory(string officerCode)
    {
        for (int i = 0; i < NumberOfActiveOfficerSlots; i++)
        {
            if (officerSlots[i].GetComponent<OfficerSlot>().occupiedOfficerCode == officerCode)
            {
                if (SV_OfficerStorymanager.Instance().assignedOfficerForAMofOfficerStory.Contains(officerCode))
                {
                    SV_OfficerStorymanager.Instance().assignedOfficerForAMofOfficerStory.Remove(officerCode);
                    selectedOfficersCount--;
                    officerSlots[i].GetComponent<OfficerSlot>().Vacate();
                    EnableOrDisableNextButton();
                }
            }
        }
    }

    /// <summary>
    /// Drop handler for the story path. A drop on an object outside the active slots does nothing
    /// at all, not even clearing the highlight. An occupied slot or an officer already in the story
    /// list is rejected with a popup, and the highlight is cleared after either result.
    /// </summary>
    public void PlaceOfficerIntoSlotForOfficerStory(GameObject slot, DraggedOfficerForSelection draggedOfficerData)
    {
        for (int i = 0; i < NumberOfActiveOfficerSlots; i++)
        {
            if (officerSlots[i].Equals(slot))
            {
                if (officerSlots[i].GetComponent<OfficerSlot>().IsEmpty())
                {
                    List<string> assignedOfficers = SV_OfficerStorymanager.Instance().assignedOfficerForAMofOfficerStory;
                    string officerCode = draggedOfficerData.GetOfficerCode();
                    if (!assignedOfficers.Contains(officerCode))
                    {
                        officerSlots[i].GetComponent<OfficerSlot>().Occupy(draggedOfficerData.GetOfficerImage(), officerCode);
                        SV_OfficerStorymanager.Instance().assignedOfficerForAMofOfficerStory.Add(officerCode);
                        selectedOfficersCount++;
                        EnableOrDisableNextButton();

                        for (int j = 0; j < RoomStore.Instance.officerStatsList.Count; j++)
                        {
                            OfficerStatsItem officerStatus = RoomStore.Instance.officerStatsList[j];
                            if (officerStatus.currentOfficerData.code == officerCode)
                            {
                                officerStatus.ToggleButtonToAssignOrUnAssign(true);
                                break;
                            }
                        }
                    }
                    else
                    {
                        SV_OfficerStorymanager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("OFFICER_PRESELECTED"), 4f, Color.red);
                    }
                }
                else
                {
                    SV_OfficerStorymanager.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
                }

                ClearOfficerSlotHighlight();
                break;
            }
        }
    }

    /// <summary>
    /// Unassigns only if SessionCommon still lists the code. The slot is vacated and the count
    /// decremented together, so the count stays in step with the session list.
    /// </summary>
    public void UnAssignOfficerFromAwayMission(string officerCode)
    {
        for (int i = 0; i < NumberOfActiveOfficerSlots; i++)
        {
            if (officerSlots[i].GetComponent<OfficerSlot>().occupiedOfficerCode == officerCode)
            {
                ArrayList officerData = SessionCommon.Instance().GetOfficersAssignedToAM();            
                // Check if its already assigned to AM.
                if (officerData.Contains(officerCode))
                {
                    SessionCommon.Instance().UpdateAMAssignedOfficer(officerCode, MISSION_OFFICER.REMOVE);
                    selectedOfficersCount--;
                    officerSlots[i].GetComponent<OfficerSlot>().Vacate();
                    EnableOrDisableNextButton();
                }
            }
        }
    }

	/// <summary>
	/// Drop handler for the session path. It matches the story version, but it checks and updates
	/// SessionCommon and shows popups through PSectorManager.
	/// </summary>
	public void PlaceOfficerIntoSlot (GameObject slot, DraggedOfficerForSelection draggedOfficerData)
	{
		for(int i=0;i< NumberOfActiveOfficerSlots; i++)
        {
			if(officerSlots[i].Equals(slot))
            {
				if(officerSlots[i].GetComponent<OfficerSlot>().IsEmpty())
                {
                    ArrayList officerData = SessionCommon.Instance().GetOfficersAssignedToAM();
                    string officerCode = draggedOfficerData.GetOfficerCode();

                    // Check if its already assigned to AM.
                    if (!officerData.Contains(officerCode))
                    {
                        officerSlots[i].GetComponent<OfficerSlot>().Occupy(draggedOfficerData.GetOfficerImage(), officerCode);
                        SessionCommon.Instance().UpdateAMAssignedOfficer(officerCode, MISSION_OFFICER.ADD);
                        selectedOfficersCount++;
                        EnableOrDisableNextButton();

                        for (int j = 0; j < RoomStore.Instance.officerStatsList.Count; j++)
                        {
                            OfficerStatsItem officerStatus = RoomStore.Instance.officerStatsList[j];
                            if (officerStatus.currentOfficerData.code == officerCode)
                            {
                                officerStatus.ToggleButtonToAssignOrUnAssign(true);
                                break;
                            }
                        }
                    }
                    else
                    {
                        PSectorManager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("OFFICER_PRESELECTED"), 4f, Color.red); 
                    }
				}else
                {
					PSectorManager.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
				}

				ClearOfficerSlotHighlight();
				break;
			}
		}
	}

	/// <summary>
	/// Glows only the slot under the drag and turns the glow off on the other active slots.
	/// </summary>
	public void HighLightOfficerSlotWhileDragging(GameObject slot)
    {
		for(int i=0;i< NumberOfActiveOfficerSlots;i++)
        {
			if(officerSlots[i].gameObject.Equals(slot))
            {
				officerSlots[i].GetComponent<OfficerSlot>().Glow(true);
			}else
            {
				officerSlots[i].GetComponent<OfficerSlot>().Glow(false);
			}
		}
	}

	/// <summary>
	/// Sets the glow image directly rather than through OfficerSlot.Glow.
	/// </summary>
	public void HighlightAllOfficerSlots(bool enable)
    {
		for(int i=0;i< NumberOfActiveOfficerSlots;i++)
			officerSlots[i].GetComponent<OfficerSlot>().slotGlowImage.enabled = enable;
	}

	/// <summary>
	/// While a tutorial is active and SYSCOMPLETED is false, the glow is left on. The cast throws
	/// if the saved value is not a boxed bool.
	/// </summary>
	public void ClearOfficerSlotHighlight ()
    {
        if (MainDriver.Instance().isTutorialActive)
        {
            bool isSystemTutorialCompleted = (bool)TutorialSessionSavedData.Instance().GetTutorialData("SYSCOMPLETED");
            if (!isSystemTutorialCompleted)
            {
                return;
            }
        }

        for (int i=0;i< NumberOfActiveOfficerSlots;i++)
			officerSlots[i].GetComponent<OfficerSlot>().Glow(false);
	}
	
	/// <summary>
	/// Vacates only the active slots. It does not remove anything from the session or story lists.
	/// </summary>
	public void ClearOfficerSlotList()
	{
		for(int i=0;i< NumberOfActiveOfficerSlots;i++)
			officerSlots[i].GetComponent<OfficerSlot>().Vacate();
	}

    /// <summary>
    /// Disables only the Button component, so the slot stays visible but ignores taps.
    /// </summary>
    public void BlockOrUnblockAllOfficerSlotForTapping(bool shouldBlock)
    {
        for (int i = 0; i < NumberOfActiveOfficerSlots; i++)
            officerSlots[i].GetComponent<Button>().enabled = !shouldBlock;
    }
	
	/// <summary>
	/// The feedback and sound play even when no officer is selected. Unlike OnBeginButtonClick,
	/// this path sets the level to 0 and does not change the sector state, save planet data or
	/// unload the sector map.
	/// </summary>
	void OnBeginButtonClickCheat()
    {
		TweenAnimationManager.Instance().ButtonFeedback(engageButton.transform, Vector3.one, Vector3.one * 0.8f);
        SoundManager.Instance().stopMusic();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_ENGAGE_MISSION, false, false, 1.0f, false);

        // if we have officers selected to send on this away mission
        if (selectedOfficersCount > 0){


            OfficerHealingManager.Instance().PauseHealingTimer();
            Hud.Instance().DisableStore();
            RoomStore.Instance.storeClosed();
            PSectorManager.Instance().OnAwayMissionSelectionPanelOpen(false);

            GlobalVariable.Instance.g_iCurrentLevel = 0;

            MainDriver.Instance().systemAssetDownloader.UnloadAssetBundle();
            MainDriver.Instance().roomAssetDownloader.UnloadAssetBundle();
            

            // The controller is unloaded, the reference is nulled and the Animator is destroyed
            // immediately, so UnloadUnusedAssets finds nothing still holding it.
            Animator anim = PSectorManager.Instance().SectorMap.transform.Find("RiftButton").GetComponent<Animator>();
            Resources.UnloadAsset(anim.runtimeAnimatorController);
            anim.runtimeAnimatorController = null;
            DestroyImmediate(anim);

            Hud.Instance().enableCommonHudCanvas(true);

            Resources.UnloadUnusedAssets();

            PSectorManager.Instance().StartCoroutine(PSectorManager.Instance().PlayCutSceneBeforeGoingToMission());
        }
	}

    /// <summary>
    /// Everything after the sound runs only when at least one officer is selected. The order is:
    /// close the stores, mark the sector and planet as in a mission, free asset bundles and the
    /// map, send analytics, then start the cut-scene.
    /// </summary>
    void OnBeginButtonClick()
    {
        TweenAnimationManager.Instance().ButtonFeedback(engageButton.transform, Vector3.one, Vector3.one * 0.8f);
        SoundManager.Instance().stopMusic();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_ENGAGE_MISSION, false, false, 1.0f, false);

        // if we have officers selected to send on this away mission
        if (selectedOfficersCount > 0)
        {
            OfficerHealingManager.Instance().PauseHealingTimer();
            Hud.Instance().DisableStore();
            RoomStore.Instance.storeClosed();
            PSectorManager.Instance().OnAwayMissionSelectionPanelOpen(false);

            // Update Planet State and Mission data
            PSectorStateMachine sector = go_SelectedSector.GetComponent<PSectorStateMachine>();
            // The current level comes from the selected sector's planetIndex.
            sector.ChangeState<PSectorMissionActiveState>();
            GlobalVariable.Instance.g_iCurrentLevel = sector.planetIndex;
            // The planet record is read by the selected planet code, and its state is set to 4 and
            // saved.
            PlanetSessionData planetData = PlanetSessionSavedData.Instance()
                                                                 .getPlanetData(GlobalVariable.Instance.planetCodeSelected);
            planetData.planetState = 4;
            PlanetSessionSavedData.Instance().UpdatePlanetData(planetData);

            MainDriver.Instance().systemAssetDownloader.UnloadAssetBundle();
            MainDriver.Instance().roomAssetDownloader.UnloadAssetBundle();

            // Unload the sector map
            Animator anim = PSectorManager.Instance().SectorMap.transform.Find("RiftButton").GetComponent<Animator>();
            Resources.UnloadAsset(anim.runtimeAnimatorController);
            anim.runtimeAnimatorController = null;
            DestroyImmediate(anim);

            // Unloads the sector map object through MainDriver with a 3-second argument.
            MainDriver.Instance().Unload(PSectorManager.Instance().SectorMap, false, true, 3.0f);
            Hud.Instance().enableCommonHudCanvas(true);

            // Trigger Analytics Event
            STGameManager.Instance().TriggerMissionAnalyticsEvents(STAnalytics.EVENT_NAME.MISSION_START, 
                                                                   (GameInfoController.Instance().GetAwayMissionDataDict() [planetData.currentActiveMission]).code);

            // Payload for the Kongregate play_starts event. mission_number is one-based: for
            // example, a missionNumberAnalytics of 0 is sent as 1.
            var dic = new Dictionary<string, object>
         {
                 {"play_id", SessionManager.Instance ().getUser ()},
                 {"mode", "Mission"},
                 {"defender_id", null},
                 {"pve_energy_used", 1},
                 {"pvp_energy_used", null},
                 {"map_name",  (GameInfoController.Instance().GetAwayMissionDataDict()[planetData.currentActiveMission]).label},
                 {"mission_number", (planetData.missionNumberAnalytics + 1)},
                 {"mastery_number", null},
                 {"is_revenge", false},
                 {"is_pvp", false}
         };

            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.play_starts, dic, false);

            MainDriver.Instance().setLoadingHint(0);

            // The coroutine runs on PSectorManager, so its lifetime follows that object rather
            // than this panel.
            PSectorManager.Instance().StartCoroutine(PSectorManager.Instance().PlayCutSceneBeforeGoingToMission());

            // Sends a different tutorial event for 0, 1 or 2 finished tutorial maps, and none for
            // higher counts.
            if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
            {
                int noOfTutorialCompletedYet = int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString());
                if (noOfTutorialCompletedYet == 0)
                {
                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.AM_TUT_10, new Dictionary<string, object>(), false);
                }
                else if (noOfTutorialCompletedYet == 1)
                {
                    STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_2);
                }
                else if (noOfTutorialCompletedYet == 2)
                {
                    STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION3_TUT_2);
                }
            }
        }
    }

	/// <summary>
	/// Zeroes the count and the cached static instance, so a recreated panel starts clean.
	/// </summary>
	void OnDestroy()
	{
		selectedOfficersCount=0;
		instance = null;
	}
}
