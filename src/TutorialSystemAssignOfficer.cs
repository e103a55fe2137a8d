/*
 * Guides the player through assigning two officers to an away mission and then tapping engage.
 * Enter locks unrelated UI, moves the shared tutorial panel under the sector manager, and reorders
 * the officer list so the tutorial's officers come first. It then picks the text and the
 * hand-pointer position from AwayMissionInfoManager's selectedOfficersCount (0, 1 or 2). Execute
 * polls that count every frame, and the _b flags let each stage's setup run once. Once two
 * officers are in, the next button or a three-second timer reveals the hand on engage; engage
 * saves completion and switches to TutorialIdle, and Exit lifts the panel, button, slot and drag
 * blocks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
public class TutorialSystemAssignOfficer : Framework.StateMachine.State
{
    /// <summary>
    /// Owning tutorial machine, fetched in Enter; every other method relies on Enter having run
    /// first.
    /// </summary>
    TutorialStateMachine instance;
    GameObject awayMissionPanel;
	GameObject officerContent;
	GameObject officerPanel;
	GameObject AssignButton;
	Button engageButton;
	bool officerDragStarted;
	bool officerDragEnded;
	bool officerPlacedInSlot;
	/// <summary>
	/// Seconds accumulated by Execute after _bMissionLoaded is set; past 3 the hand is shown on the
	/// engage button.
	/// </summary>
	float timerForHandPosition;
	Transform officerSlotHolder;

    Transform currentOfficerStatsItemTransform;
    GameObject dragArrowIndicator;
    bool checkForOfficerPanelIsOpened;
    bool officerSlotsClickBolcked;
    bool officerPanelInitialized;

    /// <summary>
    /// One-shot guards, one per selected-count stage, so Execute configures each stage once instead
    /// of every frame.
    /// </summary>
    bool _bFirstOfficerPointed;
    bool _bSecOfficerPointed;
    bool _bMissionLoaded;
    /// <summary>
    /// Set by ShowHandonEngagebutton so the timer path in Execute calls it at most once.
    /// </summary>
    bool isengaged;
    UnityEngine.Events.UnityAction engageHandler;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();
        base.Enter();
        // Reports this as step 4 of the system tutorial with the final flag false; the completion
        // report in the engage handler passes step 5 and true.
        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SYSTEM.ToString(), "TutorialSystemAssignOfficer", 4, false);
        instance.ShowAllButton(false);
        officerPanelInitialized = false;
        officerDragStarted = false;
        officerDragEnded = false;
        officerPlacedInSlot = false;
        checkForOfficerPanelIsOpened = true;
        officerSlotsClickBolcked = false;
        _bFirstOfficerPointed = false;
        _bSecOfficerPointed=false;
        _bMissionLoaded=false;
      
		awayMissionPanel = PSectorManager.Instance().AwayMissionSelectionPanel.gameObject;
        // Hiding the back button keeps the player on the away mission panel during this step.
        awayMissionPanel.transform.Find("AwayMission/BackButton").gameObject.SetActive(false);

        engageButton = awayMissionPanel.transform.Find("AwayMission/NextButton").GetComponent<Button>();
        // Engage stays disabled until two officers are selected, either in the count-2 block below
        // or in Execute.
        engageButton.interactable = false;

        

        instance.TutorialPanel.transform.SetParent(PSectorManager.Instance().gameObject.transform);
        instance.TutorialPanel.transform.localScale=Vector3.one;
        instance.TutorialPanel.transform.position =PSectorManager.Instance().gameObject.transform.position;

        // Zero offsetMin puts the panel's lower-left corner on its anchors after the reparent.
        instance.TutorialPanel.GetComponent<RectTransform>().offsetMin=new Vector2(0,0);
        // Without a raycast target the panel background lets taps reach the officer list and
        // buttons beneath it.
        instance.TutorialPanel.GetComponent<Image>().raycastTarget=false;

        officerContent = Hud.Instance().roomStorePanel.transform.Find("OfficersScroll View/Viewport/Content").gameObject;
        // Freezing the scroll keeps the first two list entries where the hand points; Execute
        // repeats this every frame.
        Hud.Instance().roomStorePanel.transform.Find("OfficersScroll View").GetComponent<ScrollRect>().enabled = false;
		
        instance.EnableDisableAssinButton(false);
        instance.EnableDisableUIPanels(false, "o2");
        // Must run before the GetChild(0) and GetChild(1) lookups below, since it is what puts the
        // tutorial's officers at those indices.
        RearrangeOfficerPanel();
        instance.TutorialNextButton.transform.Find("Image").GetComponent<Image>().enabled = false;
        // Slot tapping is blocked only when a GameObject named AwayMissionPanel is found in the
        // scene.
        if (GameObject.Find("AwayMissionPanel") != null)
		{
            AwayMissionInfoManager.Instance().BlockOrUnblockAllOfficerSlotForTapping(true);
		}
		if (officerContent != null)
		{
			// Counts 0 and 1 point at an assign button here; count 2 is handled by the next block,
			// and any higher count matches neither.
			if(AwayMissionInfoManager.Instance().selectedOfficersCount<2) {
				
				// Provisional choice; with count 1 this child 0 button is the one disabled below
				// before the hand moves to child 1.
				officerPanel = officerContent.transform.GetChild(0).gameObject;
				AssignButton = officerPanel.transform.Find ("BG/AssignButton").gameObject;
                instance.BlockAllOfficerPanelFromDraggin(true);
				if (AwayMissionInfoManager.Instance().selectedOfficersCount == 0) {
					officerPanel = officerContent.transform.GetChild (0).gameObject;
                    currentOfficerStatsItemTransform=officerPanel.transform;
					instance.TutorialText.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYSTEM_ASSIGN_OFFICER1");
                    instance.TutorialPanel.SetActive(true);
					instance.TutorialNextButton.gameObject.SetActive (false);

					// With no officer chosen, dragging of the first item is blocked so the player
					// assigns it through its button; the count-1 branch passes false to lift that
					// block.
					officerContent.transform.GetChild (0).GetComponent <OfficerStatsItem> ().BlockOrUnblockOfficerDrag (true);

                    AssignButton = officerPanel.transform.Find("BG/AssignButton").gameObject;
                    AssignButton.GetComponent<Button>().interactable = true;

                    // Parenting with worldPositionStays false makes the anchoredPosition (112, 6)
                    // relative to the assign button; Execute reuses the same size and offset.
                    instance.TutorialHandTapGesture.transform.SetParent(AssignButton.transform, false);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(112, 6, 0);
                    instance.TutorialHandTapGesture.SetActive(true);

                    engageButton.interactable = false;
                    STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_7);
				}
				if (AwayMissionInfoManager.Instance().selectedOfficersCount == 1) {

                    AssignButton = officerPanel.transform.Find("BG/AssignButton").gameObject;
                    // Disabling the first officer's button leaves only the second officer's button
                    // tappable.
                    AssignButton.GetComponent<Button>().interactable = false;
                   
					instance.TutorialText.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYSTEM_ASSIGN_OFFICER2");
                    instance.TutorialPanel.SetActive(true);
					instance.TutorialNextButton.gameObject.SetActive (false);


					officerPanel = officerContent.transform.GetChild (1).gameObject;
                    currentOfficerStatsItemTransform=officerPanel.transform;

                    instance.TutorialHandTapGesture.transform.SetParent(officerPanel.transform, false);

					officerContent.transform.GetChild (0).GetComponent <OfficerStatsItem> ().BlockOrUnblockOfficerDrag (false);


                    AssignButton = officerPanel.transform.Find("BG/AssignButton").gameObject;
                    AssignButton.GetComponent<Button>().interactable = true;

                    instance.TutorialHandTapGesture.transform.SetParent(AssignButton.transform, false);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(112, 6, 0);
                    instance.TutorialHandTapGesture.SetActive(true);

                    engageButton.interactable = false;
                    STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_8);
				}

                // Whichever branch ran, this ends as the officer currently pointed at, child 0 for
                // count 0 and child 1 for count 1.
                currentOfficerStatsItemTransform = officerPanel.transform;


			}
			if(AwayMissionInfoManager.Instance().selectedOfficersCount == 2)
			{
                instance.TutorialText.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYSTEM_ASSIGN_OFFICER3");

                // The hand is parked on engage at (150, 0) but kept hidden until
                // ShowHandonEngagebutton shows it.
                instance.TutorialHandTapGesture.transform.SetParent(engageButton.transform, false);
                instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(150, 0, 0);
                instance.TutorialHandTapGesture.SetActive(false);
                instance.TutorialNextButton.gameObject.SetActive (true);
                engageButton.interactable=true;

				instance.TutorialNextButton.gameObject.SetActive (true);
                // Clearing first makes the shared next button run only this step's callback, not
                // ones left by earlier states.
                instance.TutorialNextButton.onClick.RemoveAllListeners();
				instance.TutorialNextButton.onClick.AddListener (() => {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
					ShowHandonEngagebutton();
				});
                // Marks the two-officer stage as done, so Execute skips its count-2 setup and
                // starts the three-second timer.
                _bMissionLoaded=true;
			}
		}
		// The engage handler is kept so Exit can remove it, which stops re-entering this state
		// from stacking duplicate engage handlers.
		engageButton.onClick.AddListener (engageHandler = () =>
        {
            // Engage completes the tutorial: it shows the approach text, saves SYSCOMPLETED and
            // reports completion, and the change to TutorialIdle runs Exit, which removes this
            // handler.
            instance.ShowInstructionAtCutScene(LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_APPROACHING_PLANET"));
            TutorialSessionSavedData.Instance().SaveTutorialData("SYSCOMPLETED", true);
            STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SYSTEM.ToString(), "System tutorial completed", 5, true);
            instance.ChangeState<TutorialIdle>();
        });
    }

    /// <summary>
    /// Re-reads selectedOfficersCount each frame. When the player assigns the first officer, the
    /// count moves from 0 to 1 while _bSecOfficerPointed is false, so the second branch runs once,
    /// disables child 0's button and points at child 1.
    /// </summary>
    public override void Execute()
    {
        if (officerContent == null)
        {
            officerContent = Hud.Instance().roomStorePanel.transform.Find("OfficersScroll View/Viewport/Content").gameObject;
        }

            if (officerContent != null)
            {
                Hud.Instance().roomStorePanel.transform.Find("OfficersScroll View").GetComponent<ScrollRect>().enabled = false;
                // Enter does not set _bFirstOfficerPointed, so with count 0 this branch repeats
                // Enter's pointing once on the first frame and then stays idle.
                if (AwayMissionInfoManager.Instance().selectedOfficersCount == 0 && _bFirstOfficerPointed==false)
                {
                    officerPanel = officerContent.transform.GetChild(0).gameObject;
                    instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_ASSIGN_OFFICER1");

                    AssignButton = officerPanel.transform.Find("BG/AssignButton").gameObject;
                    AssignButton.GetComponent<Button>().interactable = true;

                    instance.TutorialHandTapGesture.transform.SetParent(AssignButton.transform, false);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(112, 6, 0);
                    instance.TutorialHandTapGesture.SetActive(true);
                    _bFirstOfficerPointed=true;
                    
                }
                else if (AwayMissionInfoManager.Instance().selectedOfficersCount == 1 && _bSecOfficerPointed==false)
                {
                    // officerPanel still holds the previously pointed officer here, so that
                    // officer's button is disabled before officerPanel moves to child 1.
                    AssignButton = officerPanel.transform.Find("BG/AssignButton").gameObject;
                    AssignButton.GetComponent<Button>().interactable = false;

                    officerPanel = officerContent.transform.GetChild(1).gameObject;
                    instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_ASSIGN_OFFICER2");


                    AssignButton = officerPanel.transform.Find("BG/AssignButton").gameObject;
                    AssignButton.GetComponent<Button>().interactable = true;

                    instance.TutorialHandTapGesture.transform.SetParent(AssignButton.transform, false);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(112, 6, 0);
                    instance.TutorialHandTapGesture.SetActive(true);
                    _bSecOfficerPointed=true;

                    STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_8);

                }
                else if (AwayMissionInfoManager.Instance().selectedOfficersCount == 2 && _bMissionLoaded==false)
                {
                    // officerPanel is the second officer at this point, so its button is disabled
                    // and all officer panels are blocked from dragging once both are chosen.
                    AssignButton = officerPanel.transform.Find("BG/AssignButton").gameObject;
                    AssignButton.GetComponent<Button>().interactable = false;

                    instance.BlockAllOfficerPanelFromDraggin(true);
                    instance.TutorialHandTapGesture.transform.SetParent(engageButton.transform, false);
                    instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(150, 0, 0);
                    instance.TutorialHandTapGesture.SetActive(false);
                    engageButton.interactable=true;
                    // Uses a different text key from Enter's two-officer case, because this path
                    // is reached by assigning officers during the step.
                    instance.TutorialText.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYSTEM_ASSIGN_OFFICER5");
                    instance.TutorialNextButton.gameObject.SetActive (true);
                    instance.TutorialNextButton.onClick.RemoveAllListeners();
                    instance.TutorialNextButton.onClick.AddListener (() => {
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                        ShowHandonEngagebutton();
                    });
                    _bMissionLoaded=true;
                    STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_9);
                }
                if (_bMissionLoaded==true)
                {
                    // At 60 frames per second, deltaTime is about 0.0167, so the limit of 3 is
                    // passed after roughly 180 frames unless the next button already showed the
                    // hand.
                    timerForHandPosition+=Time.deltaTime;
                    if(timerForHandPosition>3 && isengaged==false)
                    {
                        ShowHandonEngagebutton();
                    }
                }
            }
	}

    /// <summary>
    /// Hides the tutorial panel so engage is reachable and shows the hand that was parked on engage
    /// earlier; a second call sets the same state again.
    /// </summary>
    void ShowHandonEngagebutton()
    {
        isengaged=true;
        instance.TutorialPanel.SetActive(false);
        instance.TutorialHandTapGesture.SetActive(true);
        engageButton.interactable = true;
    }
    
	public override void Exit()
	{
        base.Exit();
        // Removes only the stored engage listener; other listeners on the engage button stay.
        engageButton.onClick.RemoveListener(engageHandler);
        instance.EnableDisableUIPanels(true, "o2");
        instance.EnableDisableAssinButton(true);
        instance.ShowAllButton(true);
        // Lifts the slot-tap and drag blocking that Enter and Execute applied.
        AwayMissionInfoManager.Instance().BlockOrUnblockAllOfficerSlotForTapping(false);
        instance.BlockAllOfficerPanelFromDraggin(false);
    }
	
	#region All officer drag panel blocker
	/// <summary>
	/// The drag callbacks ignore their index and only change the three drag flags, clearing the
	/// other phase flags as they go.
	/// </summary>
	void OfficerDragStarted(int i)
	{
		officerDragStarted = true;
        
		officerDragEnded = false;
	}
	
	void OfficerDragEnded(int i)
	{
		officerDragStarted = false;
		officerDragEnded = true;
	}
	
	void OfficerPlacedInSlot(int i)
	{
		officerPlacedInSlot = true;
		officerDragStarted = false;
		officerDragEnded = false;
	}
	
	#endregion
	
    /// <summary>
    /// Builds the list of officer items to move to the top, then calls SetAsFirstSibling on each in
    /// turn, so the last one in the list ends at index 0. For [free, assigned], free goes first,
    /// then assigned goes before it, which leaves the assigned officer at child 0 and the free one
    /// at child 1, where the hand points. Any other assigned count leaves the list empty and the
    /// order unchanged.
    /// </summary>
    void RearrangeOfficerPanel()
    {
        // Enter clears this flag right before calling, so the guard only stops repeat reordering
        // within one entry.
        if(officerPanelInitialized==true)
        {
            return;
        }
        List<GameObject> OfficerStatsItemList = new List<GameObject>();
       if( SessionCommon.Instance().GetOfficersAssignedToAM().Count==0)
       {
            OfficerStatsItemList= RoomStore.Instance.GetFreeOfficerStats(2);
       }
       else if(SessionCommon.Instance().GetOfficersAssignedToAM().Count==1)
       {
            // Indexing [0] requires GetFreeOfficerStats(1) to return at least one officer.
            OfficerStatsItemList.Add(RoomStore.Instance.GetFreeOfficerStats(1)[0]);
            OfficerStatsItemList.Add(RoomStore.Instance.GetAlreadyAssignedOfficer());
       }
        for(int i=0;i<OfficerStatsItemList.Count; i++)
        {
            OfficerStatsItemList[i].transform.SetAsFirstSibling();
        }
        officerPanelInitialized=true;
    }

    void EnableOrDisableDragArrowIndicator(bool shouldEnable)
    {
        dragArrowIndicator.SetActive(shouldEnable);
    }
	
	/// <summary>
	/// Scans every saved planet's assigned-officer list and stops at the first match; with no saved
	/// planets it returns false.
	/// </summary>
	bool AnyAwayMissionContainsThisOfficer(string officerCode)
	{
		bool missionContainsOfficer = false;
		foreach(string missionPlanetName in PlanetSessionSavedData.Instance().GetAllPlanetsData().Keys)
		{
			PlanetSessionData missionPlanetData = PlanetSessionSavedData.Instance().getPlanetData(missionPlanetName);
			if(missionPlanetData.officersAssignedArrayList.Contains(officerCode))
			{
				missionContainsOfficer = true;
				break;
			}
		}
		return missionContainsOfficer;
	}
	
	/// <summary>
	/// Same scan over saved ships, skipping ships whose officersAssigned is null.
	/// </summary>
	bool AnyPVPShipContainsThisOfficer(string officerCode)
	{
		bool PVPcontainsOfficer = false;
		foreach(string pvpPlanetName in SessionShipSavedData.Instance().getAllShipHash().Keys)
		{
			ShipSessionData PVPShipData = SessionShipSavedData.Instance().getShipData(pvpPlanetName);
			if(PVPShipData.officersAssigned != null && PVPShipData.officersAssigned.Contains(officerCode))
			{
				PVPcontainsOfficer = true;
				break;
			}
		}
		return PVPcontainsOfficer;
	}
}
