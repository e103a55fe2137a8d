/*
 * Runs one alien device on the map as a state machine whose bulb (popupAction) opens a
 * science/engineering popup when the active player clicks it. Update catches the click and
 * ShowPopup builds the popup. ShowPopup decides which buttons work from the player's remaining
 * steps, the done flags and the device's order. The button handlers go through ApplyAction to
 * RevealInteractable for science or StartInteract for engineering. Both charge the step cost to
 * the player, point AlienDeviceManager.currentInteractable at this device and switch that player
 * to PlayerStateInteracting, while TriggerAlienDevice shows or hides the bulb as players come
 * within one tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlienDeviceStateMachine : IOBase
{
    
    /*	Start of specific Alien Device States	*/	

    public enum DEVICE_STATE
    {
        INACTIVE,
        INACTIVE_REVEALED,
        ACTIVE,
        ACTIVE_REVEALED,
    };

    /*	End of specific Alien Device States	*/	
    
    /*	Start of Alien Device specific Variables Declaration	*/
    public int   alienDeviceOrder;
    public DEVICE_STATE alienDeviceState;
    public GameObject popupAction;
    public GameObject tileRangeObj;
    /// <summary>
    /// Tile the device stands on; TriggerAlienDevice reads its PathNode to measure how far the
    /// player is.
    /// </summary>
    public GameObject currentTile;
    /// <summary>
    /// Set once the matching action is finished; ShowPopup disables the button of a done action,
    /// and with both set the trigger keeps the bulb hidden.
    /// </summary>
    public bool isScienceDone = false;
    public bool isEngineeringDone = false;
    public bool bIsRevealedFOW = false;
    /*	End of Alien Device specific Variables Declaration */	

    public string code;

    public string label;

    public string description;

    public string categoryCode;



    /// <summary>
    /// action1 is paired with science and action2 with engineering throughout: the science button
    /// spends action1Points and its success rate uses action1SkillPoints, while the engineering
    /// button uses the action2 values.
    /// </summary>
    public ActionType action1;
    public ActionType action2;

    public int action1SkillPoints;
    public int action2SkillPoints;

    public string action1Description;
    public string action2Description;

    /// <summary>
    /// Step costs of each action, compared in ShowPopup and ApplyAction with the active player's
    /// remaining steps (max step count minus steps used).
    /// </summary>
    public int action1Points;
    public int action2Points;


    /// <summary>
    /// Marks an earlier failed attempt; the next attempt of that kind clears it and sends a retry
    /// analytics event.
    /// </summary>
    public bool isFailedScience = false;
    public bool isFailedEngineering = false;

    public Animator anim;
    /// <summary>
    /// Player that last touched the device, set by the trigger on entry and by ShowPopup to the
    /// current player.
    /// </summary>
    public PlayerStateMachine playerInterected;

    /// <summary>
    /// Registers the four device states with Init as the starting one, and clears the progress and
    /// failure flags so the machine starts with no action done or failed.
    /// </summary>
    public override void AddStates()
    {
        AddState<AlienDeviceStateInit>();
        AddState<AlienDeviceStateIdle>();
        AddState<AlienDeviceStateInteracting>();
        AddState<AlienDeviceStateInteractComplete>();

        SetInitialState<AlienDeviceStateInit>();
        isFailedEngineering = isFailedScience = false;
        isScienceDone = false;
        isEngineeringDone = false;
        bIsRevealedFOW = false;
    }
    public override void Update()
    {
        base.Update();

        // A left click is only examined while this device's bulb is showing.
        if (Input.GetMouseButtonDown(0))
        {
            if (popupAction.activeSelf)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                // The mask 1 << layer keeps only colliders on the Player layer; if that layer were
                // 8, the mask would be 256.
                RaycastHit2D hit = Physics2D.Raycast( ray.origin, ray.direction, 1000f, 1 << LayerMask.NameToLayer("Player"));

                // Only this device's own bulb counts: the hit must be named popupAction, tagged
                // alienDevice (as addPopupActionButton sets them) and be a child of this object,
                // so a click on another device's bulb is left to that device.
                if (hit != null && hit.collider != null && hit.collider.transform.CompareTag("alienDevice") && hit.collider.name.Equals("popupAction") && hit.collider.transform.parent.gameObject == gameObject)
                {
                    // The bulb is hidden before the popup opens; cancelButtonAction shows it
                    // again.
                    EnableAlienDevicePopUp(false);
                    ShowPopup();
                }
            }
        }
    }

    /// <summary>
    /// If the player can afford neither action, the warning alert appears instead. Example: 10 max
    /// steps with 8 used leaves 2, so costs of 3 and 4 give the warning, while costs of 3 and 2
    /// open the popup with science disabled further down.
    /// </summary>
    private void ShowPopup()
    {
		PlayerStateMachine psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();	//	Getting only Current Active Player

        playerInterected = psm;
		int remainSteps = psm.GetMaxStepCount() - psm.GetPlayerStepCount();

        if (remainSteps < action1Points && remainSteps < action2Points)
		{
            /// calling warning on AP is not sufficient
			ShowWarning();
			return;
		}

        // These keys, together with the two success rates computed from the player's skill against
        // each action's skill points, are handed to the shared popup builder.
        string eng = "AM_ACTIVATE";
		string sci = "AM_ANALYZE";

        string title = LocalizationManager.Instance.GetText("ALIENDEVICE_NAME");

        // Create PopUP
        PopUp.Instance().createInteractivePopUpCommon(title, description, action1.ToString(), action2.ToString(), action1Description, action2Description, transform.Find("renderImage").GetComponent<SpriteRenderer>().sprite, playerInterected, sci, eng, action1Points, action2Points, AMManager.Instance().getSuccessRate(psm.scienceSkills, action1SkillPoints), AMManager.Instance().getSuccessRate(psm.engineeringSkills, action2SkillPoints), 2);

        // The sub-panels are found by path inside the popup that createInteractivePopUpCommon has
        // just built, so the build must come first.
        GameObject popup = PopUp.Instance()._popupObject;

        // Buttons
        /// Science section
        Sprite scienceBarSprite = ResourceDatabase.Instance().GetSprite("Science bar");
		Transform scienceTransform = popup.transform.Find("Panel/SubPanel_1").transform;
		scienceTransform.transform.Find("SubPanelTitle").GetComponent<Image>().sprite = scienceBarSprite;

        Button scienceBtn = scienceTransform.transform.Find("InitiateButton").GetComponent<Button>();
		// Clearing first leaves exactly one handler on each button, whatever was attached before.
		scienceBtn.onClick.RemoveAllListeners();
		scienceBtn.onClick.AddListener(() => { TweenAnimationManager.Instance().ButtonFeedback(scienceBtn.transform, Vector3.one, Vector3.one * 0.8f); scienceButtonAction();  });

        /// Engineering Section
		Sprite engineeringBarSprite = ResourceDatabase.Instance().GetSprite("Engineering bar");
		Transform engineeringTransform = popup.transform.Find("Panel/SubPanel_2").transform;
		engineeringTransform.transform.Find("SubPanelTitle").GetComponent<Image>().sprite = engineeringBarSprite;

        Button engBtn = engineeringTransform.transform.Find("InitiateButton").GetComponent<Button>();
		engBtn.onClick.RemoveAllListeners();
		engBtn.onClick.AddListener(() => { TweenAnimationManager.Instance().ButtonFeedback(engBtn.transform, Vector3.one, Vector3.one * 0.8f); engineeringButtonAction(); engBtn.onClick.RemoveAllListeners();});

        Button closeButton = popup.transform.Find("Panel/Close").GetComponent<Button>();
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() => { TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f); cancelButtonAction(); closeButton.onClick.RemoveAllListeners();});

        PopUp.Instance().negativeActionButton = closeButton;

        // The attack button is turned off while the popup is open.
        AMManager.Instance().amsm.enableAttackButton(false, false);

		// The button rules run in order, and later ones win: the done flags, then the last-device
		// rule, then the first-device rule, and finally the step checks, which can disable a
		// button that any earlier rule enabled.
		engBtn.interactable = !isEngineeringDone;
		scienceBtn.interactable = !isScienceDone;
		
		// When only one device remains and this one is last in order (its order equals the total),
		// science cannot be chosen.
		if (AlienDeviceManager.Instance().GetRemaingingDevicesCount() == 1 &&
			AlienDeviceManager.Instance().GetTotalDevicesCount() == alienDeviceOrder)
		{
			scienceBtn.interactable = false;
		}

		// With more than one device, the first in order keeps science enabled while its science is
		// not yet done.
		if (AlienDeviceManager.Instance().GetTotalDevicesCount() > 1 &&
			alienDeviceOrder== 1 &&
			!isScienceDone)
		{
			scienceBtn.interactable = true;
		}

        // The tutorial is told about the bulb click only when a tutorial manager exists.
        if (MainDriver.Instance()._tutManager != null)
        {
            MainDriver.Instance()._tutManager.FireEvent("BULBCLICKED");
        }
        
		// Per-action affordability is checked last so it overrides the rules above; the early
		// return only covered the case where neither action is affordable.
		if (remainSteps < action1Points)
		{
			scienceBtn.interactable = false;
		}
		
		if (remainSteps < action2Points)
		{
			engBtn.interactable = false;
		}

	}


    /// <summary>
    /// Method to apply the actions from Intractable objects
    /// </summary>
    /// <param name="actionType"> type of  action</param>
    /// <param name="actionpoints"></param>
    private void ApplyAction(ActionType actionType,int actionpoints)
    {
        PopUp.Instance().Destroy();

        this.actionType = actionType;
        
		// Only the first active player in the list is handled, and the loop breaks after either
		// starting the action or showing the warning. Example: 10 max steps, 7 used and a cost of
		// 4 give 3 < 4, so the warning appears and nothing is charged.
		for (int i = 0; i < PlayerManager.Instance()._playerList.Count; i++)
		{
			PlayerStateMachine psm = PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>();

			if (psm.IsPlayerActive())
			{
                // checking whether this active player is having sufficnt steps then  only we StartIteract. otherwise say not enough APs. 
				if ((psm.GetMaxStepCount() - psm.GetPlayerStepCount()) >= actionpoints)
				{
					if (actionType == ActionType.Engineering)
					{
						StartInteract(psm);

                        // A retry after a failed attempt clears the flag and reports a retry
                        // analytics event with the device's label.
                        if (isFailedEngineering)
                        {
                            isFailedEngineering = false;
                            AMManager.Instance().TriggerInteractableAnalyticsEvent(this.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);              
                        }
					}
					else if (actionType == ActionType.Science)
					{
						RevealInteractable(psm);

                        if (isFailedScience)
                        {
                            isFailedScience = false;
                            AMManager.Instance().TriggerInteractableAnalyticsEvent(this.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);
                        }
					}

					break;
				}
				else
				{
					ShowWarning();
					break;
				}
			}
		}
    }
    /// <summary>
    /// Engineering handler: it lowers the volume to 0.4, starts the engineering music loop, marks
    /// this device as IOManager's current interactable and spends action2Points. Reading the cost
    /// back through IOManager yields this device's own value, because the current interactable was
    /// set to this object just before.
    /// </summary>
    private void engineeringButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();
        SoundManager.Instance().HandleVolume(0.4f);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_ENGINEERING);
        IOManager.Instance().currentIntractable =  gameObject;
        int actionPoints = IOManager.Instance().currentIntractable.GetComponent<AlienDeviceStateMachine>().action2Points;
        ApplyAction(ActionType.Engineering, actionPoints);
    }
    /// <summary>
    /// Science handler, the same as the engineering one but with the science music and
    /// action1Points.
    /// </summary>
    private void scienceButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();
        SoundManager.Instance().HandleVolume(0.4f);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_SCIENCE);
        IOManager.Instance().currentIntractable = gameObject;
        int actionPoints = IOManager.Instance().currentIntractable.GetComponent<AlienDeviceStateMachine>().action1Points;
        ApplyAction(ActionType.Science, actionPoints);
    }

    /// <summary>
    /// Method to reveal Inter Activeable on running Science , disables the popup and changes the Current Player state
    /// </summary>
    /// <param name="psm">State machine for current player </param>
    public void RevealInteractable(PlayerStateMachine psm)
    {
        PopUp.Instance().Destroy();	//	Destroy immediately
        // Records this device as AlienDeviceManager's current interactable before the player
        // switches state.
        AlienDeviceManager.Instance().currentInteractable = gameObject;

        // Points are charged to psm, the player whose state changes.
        psm.UpdatePlayerStepCount(action1Points);
		actionType = ActionType.Science;

        psm.ChangeState<PlayerStateInteracting>();
    }
   

    /// <summary>
    /// Close handler: it restores the bulb so the device can be clicked again, then removes the
    /// popup.
    /// </summary>
    private void cancelButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        EnableAlienDevicePopUp(true);
        PopUp.Instance().Destroy();
    }

    /// <summary>
    /// Method to Start Interactions , disables the popup and changes the Current Player state
    /// </summary>
    /// <param name="psm">State machine for current player </param>
    private void StartInteract(PlayerStateMachine psm)
    {
        // The popup is destroyed only if one exists; ApplyAction has already destroyed it on the
        // button path.
        if (PopUp.Instance()._popupObject)
        {
            PopUp.Instance().Destroy();	//	Destroy immediately
        }

        AlienDeviceManager.Instance().currentInteractable = gameObject;
        psm.UpdatePlayerStepCount(action2Points);
        actionType = ActionType.Engineering;

        psm.ChangeState<PlayerStateInteracting>();
        // Unlike RevealInteractable, this also turns AMManager's buttons off.
        AMManager.Instance().enableButtons(false);

    }

    /// <summary>
    /// Shows the warning alert
    /// </summary>
    private void ShowWarning()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT);
        // Alert built from localization keys with a single OK button.
        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_AP_SHORTAGE", "OK", null, false);
    }

    /// <summary>
    /// returns the popup action game object
    /// </summary>
    public GameObject getPopupActionObject()
    {
        return popupAction;
    }


    public GameObject getTileRangeGO()
    {
        return tileRangeObj;
    }


    public void setTileRangeGO(GameObject obj)
    {
        tileRangeObj = obj;
    }


    /// <summary>
    /// Creates the clickable bulb from the popupAction prefab under the given object. Its name and
    /// tag are the ones Update checks, so changing them stops clicks from opening the popup. It
    /// sits 1.1 units above its parent at 0.8 scale, starts hidden and replaces the previous
    /// popupAction reference.
    /// </summary>
    public GameObject addPopupActionButton(GameObject interactable)
    {
        GameObject popupActionObj = (GameObject)Instantiate(ResourceDatabase.Instance().GetPrefab("popupAction"));
        popupActionObj.name = "popupAction";
        popupActionObj.tag = "alienDevice";
        popupActionObj.transform.SetParent(interactable.transform);
        popupActionObj.transform.localPosition = new Vector3(0, 1.1f, 1f);
        popupActionObj.transform.localScale = Vector3.one * 0.8f;
        popupActionObj.SetActive(false);
        popupAction = popupActionObj;

        return popupActionObj;
    }

    /// <summary>
    /// Return the status of popup object SetActive to the caller
    /// </summary>
    public bool isPopupEnabled()
    {
        // Unlike EnableAlienDevicePopUp, this does not check popupAction for null.
        return popupAction.activeSelf;
    }

    /// <summary>
    /// enables the popup on alien specific device
    /// </summary>
    public void EnableAlienDevicePopUp(bool enable)
    {
        if (popupAction != null)
        {
            popupAction.SetActive(enable);        
        }
    }

    /// <summary>
    /// Method to enable and disable Tarteting Icon for objects
    /// </summary>
    /// <param name="enable"> bool value to target icon true / false</param>
    public void enableTargetIcon(bool enable)
    {
        // The device needs a child named targetIcon with an Animator; the grey crosshair animation
        // restarts on each call, whether enabling or disabling.
        GameObject targetIcon = transform.Find("targetIcon").gameObject;

        targetIcon.SetActive( enable);
        targetIcon.GetComponent<Animator>().Play("Crosshair_Grey");
    }

}
