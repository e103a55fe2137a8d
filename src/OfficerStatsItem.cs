/*
 * Drives one officer card in a scrolling list. It fills the card from the officer's session record
 * and static definition, chooses what the card's single action button does in the current game
 * mode, and turns a press-and-hold into a drag onto away-mission or ship officer slots.
 * SetOfficerStats has to run first, because it sets currentOfficerData and officerDataStruct,
 * which the display, button and drag logic all read; Refresh later re-reads the session entry by
 * code. EnableOrDisableAssignButton branches on MainDriver's mode (system, fleet setup, ship view)
 * and rewires the one button as assign, unassign, heal, finish or train. OnPointerDown arms a hold
 * timer that Update advances. Past the threshold, a checked ghost object follows the pointer, and
 * GraphicsRaycastWhileDraggingOfficer highlights the slot under it and drops the officer into a
 * tagged slot on release.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class OfficerStatsItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Hold threshold for holdCounter. Update grows the counter by five units per second, so a
	/// press must last about 0.3 seconds (1.5 / 5) before a drag starts.
	/// </summary>
	private const float MAX_TIME_TO_TAP = 1.5f;

	public Text rangeText;
	public Text actionPointsText;
	public Text comabatPointsText;
	public Text sciencePointsText;
	public Text EnggPointsText;
	public Text diplomacyPointsText;
	public Text nameText;
	public Text assignedStatusText;
	public Text repairShipMessageText;
	public Text healingStatusText;
	public Text assignButtonText;
	public Text officerInfoText;
	public Text officerRarityTypeText;	
	public Image officerImage;
	public Image healthBar;
	/// <summary>
	/// The one action button on the card. Its label, animator trigger and click listener are
	/// swapped among assign, unassign, heal, finish and train depending on mode and officer state.
	/// Paths that rewire it call RemoveAllListeners first, so a click runs a single action.
	/// </summary>
	public GameObject assignButton;
	public GameObject infoPanel;
	/// <summary>
	/// Ghost spawned by CreatePlayerGhost for a drag. While it is non-null, Update runs the
	/// per-frame slot raycast.
	/// </summary>
	private GameObject draggedObject;
	public Button infoButton;
	/// <summary>
	/// Localization keys passed to LocalizationManager.GetText for the action button label and the
	/// heal-in-fleet message.
	/// </summary>
	private string healingButtonText_key = "UI_HEAL";
	private string assignButtonText_key = "UI_ASSIGN";
	private string unAssignButtonText_key = "UI_UNASSIGN";
	private string trainingButtonText_key = "UI_TRAIN_TITLE";
	private string speedUpButtonText_key = "UI_FINISH";
	private string healInFleetText_key = "HEAL_IN_FLEET";

 	/// <summary>
 	/// Ship-view state machine for this officer, looked up only when SetOfficerStats runs in ship
 	/// view. While it is null, the ship-view hold-to-drag path does nothing.
 	/// </summary>
 	private SVPlayerStateMachine psm;

 	/// <summary>
 	/// Per-session record holding skills, health, ship and job assignment, and sick bay, healing
 	/// and training flags. Refresh replaces it with the stored entry for the same code.
 	/// </summary>
 	public SessionOfficerData currentOfficerData;

 	/// <summary>
 	/// Static definition looked up by officer code. It supplies range, action points, label,
 	/// rarity, special abilities and healing cost.
 	/// </summary>
 	public OfficerDataStruct officerDataStruct;

 	/// <summary>
 	/// Cached away-mission manager. Start sets it only when the away-mission panel is open;
 	/// otherwise IsAssignedToAwayMissionSlot fills it on first use.
 	/// </summary>
 	private AwayMissionInfoManager awaymissionInfoInsta;
 	/// <summary>
 	/// Set through BlockOrUnblockOfficerDrag. While true, OnPointerDown ignores presses, so no hold
 	/// timer and no drag can start from this card.
 	/// </summary>
 	private bool isDraggingBlocked;

 	void Start()
 	{
 		// The info button hands the whole card, not just the officer code, to the room store.
 		infoButton.onClick.AddListener (() => {
			RoomStore.Instance.OfficerInfoButtonAction(this);
		});

 		// The manager is cached early only in system view with the away-mission selection panel
 		// showing; in every other case it stays null until needed.
 		if (MainDriver.Instance ().IsInSystem () && PSectorManager.Instance ().AwayMissionSelectionPanel.activeSelf) {
 			awaymissionInfoInsta = AwayMissionInfoManager.Instance ();
 		}
 	}
	
	public void OnPointerDown (PointerEventData eventData)
	{	
		if (isDraggingBlocked) {
			return;
		}
		// The hold timer arms only in system, ship view and fleet setup modes; in any other mode a
		// press never turns into a drag.
		if (MainDriver.Instance ().IsInSystem () || MainDriver.Instance ().IsInShipView () || MainDriver.Instance ().IsInFleetSetUp ()) {
			startCheckingForHoldTimer = true;
		}
	}	
	public void OnPointerUp (PointerEventData eventData)
	{	
		// Releasing before the threshold cancels the pending drag and zeroes the counter, so the
		// next press is timed from the start.
		startCheckingForHoldTimer = false;
		holdCounter = 0f;
	}

	public void BlockOrUnblockOfficerDrag (bool shouldBlock)
	{
		isDraggingBlocked = shouldBlock;
	}

 	/// <summary>
 	/// Fills the card for one officer and must run before the other methods, which read the two
 	/// fields set here. isTrue decides whether the portrait sprite is loaded for the code; index is
 	/// not read. The method ends by choosing the button state and starting the healing coroutine.
 	/// </summary>
 	public void SetOfficerStats(SessionOfficerData officerData, bool isTrue,int index)
 	{
 		currentOfficerData = officerData;
 		// This is an indexer lookup, so an officer code missing from the dictionary throws
 		// KeyNotFoundException, and the rest of the card is not filled.
 		officerDataStruct = GameInfoController.Instance().GetOfficerDataDict()[officerData.code];

 		if (MainDriver.Instance ().IsInShipView ()) {
			psm= SVPlayerManager.Instance().getPlayer(currentOfficerData.code);
 		}

 		// Only the first special ability is described. Officers with none keep whatever
 		// description and rarity label the card already had.
 		if (officerDataStruct.specialAbility.Count > 0) {
				OfficerAbilityData odgoal = GameInfoController.Instance().GetofficerAbilityDataDict()[officerDataStruct.specialAbility [0].ToString()];
				officerInfoText.text = LocalizationManager.Instance.GetText (odgoal.description);
				STGameManager.Instance().SetOfficerRarityTypeText(officerRarityTypeText, officerDataStruct.rarity);
			}
 		
 		// Range, action points and name come from the static definition, while the four skill
 		// values below come from the session record.
 		rangeText.text = officerDataStruct.sightRange.ToString();
		
		actionPointsText.text = officerDataStruct.actionPoints.ToString();
		
		nameText.text = officerDataStruct.label.ToUpper();
		STGameManager.Instance().SetTextColorBasedOnOfficerRarity(nameText, officerDataStruct.rarity);

		comabatPointsText.text = currentOfficerData.combatSkills.ToString();
		sciencePointsText.text = currentOfficerData.scienceSkills.ToString();
		EnggPointsText.text = currentOfficerData.engineeringSkills.ToString();
		diplomacyPointsText.text = currentOfficerData.diplomacySkills.ToString();

		// The job text and the health bar are optional on the card; when they are not assigned,
		// those steps are skipped.
		if(assignedStatusText!=null){
			ShowOfficerJob(currentOfficerData);
		}
		
		if (healthBar!= null) {
			// Both values are cast to float so the ratio is fractional. For example, health 30 of
			// maxHealth 120 gives 0.25, where integer division would give 0.
			healthBar.fillAmount = ((float)currentOfficerData.health/(float)currentOfficerData.maxHealth);
		}
		
		if (isTrue) {
			officerImage.sprite = ResourceDatabase.Instance().GetSprite(currentOfficerData.code);
		}
		
		EnableOrDisableAssignButton();
		
		// Started on every call. It runs each frame until fillAmount is exactly 1, and OnDisable
		// stops it.
		StartCoroutine(UpdateHealthBar());
		
	}

	public void Refresh(bool isStoreOpen = false)
	{
		// The session data is re-read by code, so the card reflects changes made elsewhere. A
		// code that is no longer stored leaves the card as it was.
		SessionOfficerData storedData = SessionOfficerSavedData.Instance().getOfficerData(currentOfficerData.code);
		if (storedData == null)
			return;
		currentOfficerData = storedData;
		
		if(assignedStatusText != null && currentOfficerData != null){
			ShowOfficerJob(currentOfficerData);
		}

		// Button state and health bar are re-evaluated only when the store is open; otherwise only
		// the job text is updated.
		if (isStoreOpen) {
			EnableOrDisableAssignButton();
			FillHealthBar();
		}
	}

	/// <summary>
	/// Shows the job when one is set and falls back to the ship name, which may itself be empty for
	/// an unassigned officer.
	/// </summary>
	private void ShowOfficerJob(SessionOfficerData sd){

		if(sd.jobAssigned == string.Empty)
		{
			assignedStatusText.text = sd.shipAssigned;
		}
		else
		{
			assignedStatusText.text = sd.jobAssigned;
		}
	}

	/// <summary>
	/// Chooses the button for the current mode. Three separate mode checks run in order, and each
	/// first hides the button and repair message. It then shows one of assign/unassign, heal,
	/// finish or train based on health, sick bay, training and assignment. Helpers called later
	/// overwrite the label, trigger and listener, so call order inside a branch decides the final
	/// state.
	/// </summary>
	public void EnableOrDisableAssignButton()
	{
		//#SystemView
		if (MainDriver.Instance ().IsInSystem ()) {
			assignButton.SetActive(false);
			repairShipMessageText.gameObject.SetActive(false);

			// In system view with the away-mission panel open, the button assigns or unassigns.
			// With the panel closed, the same button handles healing instead.
			if (PSectorManager.Instance ().AwayMissionSelectionPanel.activeInHierarchy) {
				assignButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
				assignButton.GetComponent<Button> ().onClick.AddListener (() => {
					TweenAnimationManager.Instance ().ButtonFeedback (assignButton.transform, Vector3.one, Vector3.one * 0.8f);
					AssignButtonAction ();
				});
				
				// Dead, sick-bay and training officers keep the button hidden. So do officers
				// already serving on a ship other than the current flagship.
				if (currentOfficerData.health != 0 
					&& !currentOfficerData.isInSickBay 
					&& !currentOfficerData.isUnderTraining) 
				{
					//Check if PVP ship already contain this officer
					if (AnyPVPShipContainsThisOfficer (false)) {
						assignButton.SetActive (false);
					} else {
							assignButton.SetActive (true);
							assignButton.GetComponent<Button> ().interactable = true;
							// The label reflects whether the officer already sits in an
							// away-mission slot, so officers placed earlier show Unassign.
							if (IsAssignedToAwayMissionSlot (currentOfficerData.code)) {
								ToggleButtonToAssignOrUnAssign (true);
							} else {
								ToggleButtonToAssignOrUnAssign (false);
							}
					}
				}
			} else { // Healing outside shipView
				// && binds tighter than ||, so this reads (alive and below max) or (healing in
				// sick bay). For example, health 40 of 100 shows Finish, health 0 falls to the
				// heal branch, and health 100 with no healing leaves the button hidden.
				if (currentOfficerData.health != 0 && (currentOfficerData.health < currentOfficerData.maxHealth) || (currentOfficerData.isHealing && currentOfficerData.isInSickBay)) {
					UpdateFinishButton ();
				} else if (currentOfficerData.health == 0) {
					//Update Healing Button
					assignButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
					assignButton.GetComponent<Button> ().onClick.AddListener (() => {
						TweenAnimationManager.Instance ().ButtonFeedback (assignButton.transform, Vector3.one, Vector3.one * 0.8f);
						HealButtonActionOutsideShipView ();
					});

					// Officers on the flagship, or with neither a ship nor a job, get a Heal
					// button. Dead officers assigned elsewhere get the heal-in-fleet message
					// instead.
					if (SessionCommon.Instance ().CheckIfFlagShipContainsThisOfficer (currentOfficerData)) {
						UpdateHealButton ();
					} else {
						if (currentOfficerData.shipAssigned == string.Empty && currentOfficerData.jobAssigned == string.Empty) {
							UpdateHealButton ();
						} else {
							RepairOrUnassignOfficerToHealMessage ();
						}	
					}
				}
			}
		}

		//#FleetSetUpView
		if (MainDriver.Instance ().IsInFleetSetUp ())
		{
			assignButton.GetComponent<Button>().onClick.RemoveAllListeners();
			assignButton.GetComponent<Button>().onClick.AddListener(()=>{	
				TweenAnimationManager.Instance().ButtonFeedback(assignButton.transform,Vector3.one,Vector3.one*0.8f);
				AssignButtonAction();
			});

			assignButton.SetActive(false);
			repairShipMessageText.gameObject.SetActive(false);

			// Ship assignment applies only when a platform is selected and the view is not focused
			// on it; otherwise the healing logic below is used.
			if(SpaceStation.Instance().selectedPlatformIndex != -1 && !SpaceStation.Instance().isFocusingOnPlatform){
				// Officers with a job never get a button here. Free officers get Assign unless
				// their health is zero. Officers already on a ship get Unassign only when that
				// ship's label matches the ship currently being set up.
				if (currentOfficerData.jobAssigned == string.Empty) {
					if (currentOfficerData.shipAssigned == string.Empty) {
						if(currentOfficerData.health == 0)
						{
							assignButton.SetActive(false);
						}
						else
						{
							assignButton.SetActive(true);
							ToggleButtonToAssignOrUnAssign(false);
						}
					}
					else if(SpaceStation.Instance().currentShipStateMachine != null)
					{
						string currentShip = SpaceStation.Instance().currentShipStateMachine.GetCurrentShipData().label;

						if (currentOfficerData.shipAssigned == currentShip) {
							assignButton.SetActive(true);
							ToggleButtonToAssignOrUnAssign(true);
						}
						else
						{
							assignButton.SetActive(false);
						}
					}
				}
			}else{
				//Outside shipView
				if (currentOfficerData.health != 0 && (currentOfficerData.health < currentOfficerData.maxHealth) || (currentOfficerData.isHealing && currentOfficerData.isInSickBay)) {
					UpdateFinishButton ();
				} else if (currentOfficerData.health == 0) {
					//Update Healing Button
					assignButton.GetComponent<Button> ().onClick.RemoveAllListeners();
					assignButton.GetComponent<Button> ().onClick.AddListener(()=>{
						TweenAnimationManager.Instance().ButtonFeedback(assignButton.transform,Vector3.one,Vector3.one*0.8f);
						HealButtonActionOutsideShipView ();
					});

					if (SessionCommon.Instance ().CheckIfFlagShipContainsThisOfficer (currentOfficerData)) {
						UpdateHealButton ();
					} else {
						if (currentOfficerData.shipAssigned == string.Empty && currentOfficerData.jobAssigned == string.Empty) {
							UpdateHealButton ();
						} else {
							RepairOrUnassignOfficerToHealMessage ();
						}	
					}
				}
			}

		}

		//#ShipView
		if (MainDriver.Instance ().IsInShipView ()) {
			
			// Label of the current flagship. Assignment checks in ship view compare shipAssigned
			// against this label.
			var currentFlagShip = SessionShipSavedData.Instance ().getShipData (SessionShipSavedData.Instance ().currentFlagShipCode).label;			

			assignButton.SetActive (false);
			repairShipMessageText.gameObject.SetActive (false);

			// The officer-story away-mission panel is handled entirely in this block; the return
			// below skips the room-based logic.
			if(SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
			{
				//Logic for officer story 
				assignButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
				assignButton.GetComponent<Button> ().onClick.AddListener (() => {
					AssignButtonAction ();
				});

				if (currentOfficerData.health != 0 
					&& !currentOfficerData.isInSickBay 
					&& !currentOfficerData.isUnderTraining) 
				{
					//Check if PVP ship already contain this officer
					if (AnyPVPShipContainsThisOfficer (false)) {

						assignButton.SetActive (false);

					} else {

						assignButton.SetActive (true);
						assignButton.GetComponent<Button> ().interactable = true;

					}
				}

				//Check if assign button needs to be set as UnAssign for the default officer
				if (currentOfficerData.code == SV_OfficerStorymanager.Instance ().selectedOfficerCode
					&& !SV_OfficerStorymanager.Instance ().isDefaultOfficerassignedToAm) {

					// The story's default officer is assigned automatically, once. On success
					// isDefaultOfficerassignedToAm is set so later calls skip this, and the button
					// shows Unassign but is made non-interactive while the panel is open.
					bool canAssignDefOfficerToAM = AwayMissionInfoManager.Instance ().AssignOfficerToAwayMissionOfOfficerStory (SV_OfficerStorymanager.Instance ().selectedOfficerCode);

					if (canAssignDefOfficerToAM) {

						SV_OfficerStorymanager.Instance ().isDefaultOfficerassignedToAm = true;
						ToggleButtonToUnAssignForDefaultOfficerInOfficerStory(true);

					}
				}

				return;
			}

			// With a room zoomed in, only officers on the flagship or unassigned get a button.
			// Training and ordinary rooms offer Train, and the sick bay offers Heal or Finish.
			if (ShipView.Instance()._tileToZoom != null) {

				if (currentOfficerData.shipAssigned == currentFlagShip || currentOfficerData.shipAssigned == string.Empty) {
					
					RoomStateMachine roomStateMachineComponent = ShipView.Instance ()._tileToZoom.GetComponent<RoomStateMachine> ();
					
					if (roomStateMachineComponent.IsTrainingRoom ()) {

						if (!currentOfficerData.isInSickBay && !currentOfficerData.isUnderTraining) {
								EnableOrDisableTrainButton (true);
						}
					} else if (roomStateMachineComponent.IsSickbayRoom ()) {

						EnableOrDisableHealButton();

					} else {
						if (!currentOfficerData.isInSickBay && !currentOfficerData.isUnderTraining) {
								EnableOrDisableTrainButton (true);
						}
					}
				} else {
					assignButton.SetActive (false);
				}
			} else {
				
				// With no room zoomed, heal or finish is chosen first. Train may then replace it,
				// since EnableOrDisableTrainButton overwrites label and listener whenever it
				// enables the button.
				EnableOrDisableHealButton();
				EnableOrDisableTrainButton (false);
			}
		}
	}

	/// <summary>
	/// Ship-view heal logic. Unlike the system and fleet branches, it wires HealButtonAction, which
	/// sends the officer to a sick bay room rather than opening the heal popup.
	/// </summary>
	private void EnableOrDisableHealButton()
	{
		if(currentOfficerData.health != 0 
			&& (currentOfficerData.health < currentOfficerData.maxHealth) 
			|| (currentOfficerData.isHealing && currentOfficerData.isInSickBay)) {

			UpdateFinishButton ();

		} else if (currentOfficerData.health == 0) {
			assignButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
			assignButton.GetComponent<Button> ().onClick.AddListener (() => {
				TweenAnimationManager.Instance ().ButtonFeedback (assignButton.transform, Vector3.one, Vector3.one * 0.8f);
				HealButtonAction ();
			});

			if (SessionCommon.Instance ().CheckIfFlagShipContainsThisOfficer (currentOfficerData)) {
				UpdateHealButton ();
			} else {
				if (currentOfficerData.shipAssigned == string.Empty && currentOfficerData.jobAssigned == string.Empty) {
					UpdateHealButton ();
				} else {
					RepairOrUnassignOfficerToHealMessage ();
				}	
			}
		}
	}

	/// <summary>
	/// With trainingRoomSelected, only a living officer who is not in the story is needed.
	/// Otherwise the officer must also be at full health, not already training, and on the flagship
	/// or on no ship. When the checks fail, nothing is hidden, so the state the caller set earlier
	/// remains.
	/// </summary>
	private void EnableOrDisableTrainButton(bool trainingRoomSelected)
	{
		bool shouldEnableButton = false;

		if (trainingRoomSelected) {
			
			if(currentOfficerData.health > 0 && !IsOfficerInStory()){
				shouldEnableButton = true;
			}

		} else {
			if (currentOfficerData.health >= currentOfficerData.maxHealth 
				&& !IsOfficerInStory()
				&& !currentOfficerData.isUnderTraining) {
				var currentFlagShip = SessionShipSavedData.Instance ().getShipData (SessionShipSavedData.Instance ().currentFlagShipCode).label;
					
				if (currentOfficerData.shipAssigned == currentFlagShip || currentOfficerData.shipAssigned == string.Empty) {
					shouldEnableButton = true;
				}
			}
		}

		if (shouldEnableButton) {

			assignButton.SetActive(true);
			assignButtonText.text = LocalizationManager.Instance.GetText (trainingButtonText_key);
			assignButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
			assignButton.GetComponent<Button> ().onClick.AddListener (() => {
				TweenAnimationManager.Instance().ButtonFeedback(assignButton.transform,Vector3.one,Vector3.one*0.8f);
				TrainButtonAction ();
			});
		}
	}

	/// <summary>
	/// isAssigned true shows the Unassign label and fires the "Unassigned" trigger. Both triggers
	/// are reset first, so one left pending by an earlier toggle cannot fire afterwards. The
	/// listener captures isAssigned, so the click action always matches the label set here.
	/// </summary>
	public void ToggleButtonToAssignOrUnAssign (bool isAssigned)
	{
		assignButton.SetActive(true);
		assignButton.GetComponent<Button> ().interactable = true;
		
		assignButtonText.text = isAssigned ? LocalizationManager.Instance.GetText (unAssignButtonText_key) : LocalizationManager.Instance.GetText(assignButtonText_key);
		assignButton.GetComponent<Animator>().ResetTrigger("Unassigned");
		assignButton.GetComponent<Animator>().ResetTrigger("Assigned");
		assignButton.GetComponent<Animator>().SetTrigger(isAssigned ? "Unassigned" : "Assigned");
		
		assignButton.GetComponent<Button>().onClick.RemoveAllListeners();
		assignButton.GetComponent<Button>().onClick.AddListener(()=>{
			TweenAnimationManager.Instance().ButtonFeedback(assignButton.transform,Vector3.one,Vector3.one*0.8f);
			if (isAssigned) {
				UnAssignButtonAction ();
			} else {
				AssignButtonAction ();
			}
		});
	}

	/// <summary>
	/// Changes only visibility, label and animator trigger; the caller must already have wired the
	/// heal listener.
	/// </summary>
	private void UpdateHealButton()
	{
		assignButton.SetActive(true);
		assignButtonText.text = LocalizationManager.Instance.GetText (healingButtonText_key);
		assignButton.GetComponent<Animator>().SetTrigger("Heal");
	}

	/// <summary>
	/// The Finish button asks the healing manager to speed up healing for this officer's code.
	/// </summary>
	private void UpdateFinishButton()
	{
		assignButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		assignButton.GetComponent<Button> ().onClick.AddListener (() => {
			TweenAnimationManager.Instance ().ButtonFeedback (assignButton.transform, Vector3.one, Vector3.one * 0.8f);
			OfficerHealingManager.Instance ().SpeedUpOfficerHealing (currentOfficerData.code, false);
		});
		assignButton.SetActive(true);
		assignButtonText.text = LocalizationManager.Instance.GetText (speedUpButtonText_key);
		assignButton.GetComponent<Animator>().SetTrigger("Finish");
	}

	/// <summary>
	/// Used for dead officers assigned to a ship or job: the button is hidden and the localized
	/// heal-in-fleet message is shown in its place.
	/// </summary>
	private void RepairOrUnassignOfficerToHealMessage()
	{
		assignButton.SetActive(false);
		repairShipMessageText.gameObject.SetActive(true);
		repairShipMessageText.text = LocalizationManager.Instance.GetText (healInFleetText_key);
	}

	//use to update ui of unassign button if default officer is unassign
	public void ToggleButtonToUnAssignForDefaultOfficerInOfficerStory (bool isAssigned)
	{
		assignButton.SetActive(true);
		assignButton.GetComponent<Button> ().interactable = true;
		
		// Writes to the child named "Text" rather than to assignButtonText, and leaves the click
		// listener unchanged.
		assignButton.transform.Find("Text").GetComponent<Text>().text = isAssigned ? LocalizationManager.Instance.GetText (unAssignButtonText_key) : LocalizationManager.Instance.GetText(assignButtonText_key);
		assignButton.GetComponent<Animator>().ResetTrigger("Unassigned");
		assignButton.GetComponent<Animator>().ResetTrigger("Assigned");
		assignButton.GetComponent<Animator>().SetTrigger(isAssigned ? "Unassigned" : "Assigned");

		if(SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened){
			assignButton.GetComponent<Button> ().interactable = false;
		} 
	}

	/// <summary>
	/// The checks run in a fixed order, and the first failure shows its popup and returns false:
	/// slots full, already taken, sick bay/healing/training, zero health, then serving on a
	/// non-flagship ship. For example, with 3 active slots and 3 officers already listed, the
	/// slots-full message wins even for a sick officer.
	/// </summary>
	private bool CanTakeOfficerToAwayMissionOfficerStory ()
	{
		bool availability = true;
		
		//for AMofficerStory
		List<string> AMOfficers = SV_OfficerStorymanager.Instance ().assignedOfficerForAMofOfficerStory;
		
		// Equal counts mean every active slot is filled, so a fourth officer is refused when there
		// are three slots.
		if(SV_OfficerStorymanager.Instance ().assignedOfficerForAMofOfficerStory.Count >= AwayMissionInfoManager.Instance ().NumberOfActiveOfficerSlots){
			
			SV_OfficerStorymanager.Instance ().ShowPopUpMsg (LocalizationManager.Instance.GetText ("ALL_SLOT_ARE_FULL"), 5f, Const.COLOR_ALERT);
			return availability = false;
		}
		
		if (SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened && AMOfficers.Contains(currentOfficerData.code)) {
			
			SV_OfficerStorymanager.Instance ().ShowPopUpMsg (LocalizationManager.Instance.GetText ("POPUP_OFFICER_TAKEN"), 5f, Const.COLOR_ALERT);
			return availability = false;
		}
		
		//Check whether officer is available
		if (currentOfficerData.isInSickBay || currentOfficerData.isUnderTraining || currentOfficerData.isHealing) {
			
			if(currentOfficerData.isInSickBay || currentOfficerData.isHealing){
				
				SV_OfficerStorymanager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + currentOfficerData.label + LocalizationManager.Instance.GetText("POPUP_IS_SICK"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
				
			} else if(currentOfficerData.isUnderTraining){
				
				SV_OfficerStorymanager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + currentOfficerData.label + LocalizationManager.Instance.GetText("POPUP_IS_UNDER_TRAINING"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
			}
			
			return availability = false;
		}
		
		if (currentOfficerData.health <= 0) {
			
			SV_OfficerStorymanager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + " " + LocalizationManager.Instance.GetText("POPUP_IS_SICK"), 4f, Color.red);
			return availability = false;
		}
		
		if (AnyPVPShipContainsThisOfficer ()) {
			
			SV_OfficerStorymanager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_LABEL") + " " + currentOfficerData.label + " " + LocalizationManager.Instance.GetText("POPUP_OFFICER_IS_IN_SHIP"), 5f, Const.COLOR_ALERT);
			return availability = false;
		}
		
		return availability;
	}

	#region Assign And Unassign functions
	/// <summary>
	/// The mode checks are independent ifs. In system view the manager may refuse the assignment,
	/// and only success toggles the button and logs analytics. In ship view only the officer-story
	/// assignment is attempted.
	/// </summary>
	public void AssignButtonAction()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ASSIGN_DONE);

		
		//#System view for AM
		if (MainDriver.Instance ().IsInSystem ()) {

			//Assign Officers to AM

			bool canAssignOfficerToAM = AwayMissionInfoManager.Instance().AssignOfficerToAwayMission(currentOfficerData.code);

			if (canAssignOfficerToAM){
			
				ToggleButtonToAssignOrUnAssign(true);

				// The selected planet's active mission code indexes the away-mission dictionary,
				// giving the map code and description used for analytics.
				PlanetSessionData psd = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);
				AwayMissionMapStruct awayMissionMapStructData = GameInfoController.Instance().GetAwayMissionDataDict()[psd.currentActiveMission];
				
	            Dictionary<string, object> parameters = new Dictionary<string, object>
	            {
	                 {"Current_level",Hud.Instance()._currentLevel},
	                 {"Map_code",awayMissionMapStructData.code},
	                 {"Officer_name",currentOfficerData.label},
	                 {"Type of Action","Assign"}
	            };
	            
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_ASSIGN, parameters);

				STGameManager.Instance().TriggerNavActionsEvent("Assign", currentOfficerData.label,awayMissionMapStructData.missionDescription,"System","Officer Assigned");

			}
		}

		//#FleetSetUpView for PVP
		if (MainDriver.Instance ().IsInFleetSetUp () && Hud.Instance ().shipOption.AssignOfficerToPVPShip (this)) {

			//Officers assigned analytics
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                 {"Current_level",Hud.Instance()._currentLevel},
                 {"Ship_name",Hud.Instance().shipOption.ship.label},
                 {"Officer_name",currentOfficerData.label}
            };
            
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_OFFICER_ASSIGN, parameters);
			STGameManager.Instance().TriggerNavActionsEvent("Ship Store", currentOfficerData.label, "ship_name: "+Hud.Instance().shipOption.ship.label+" officer_name: "+currentOfficerData.label,"Fleet Setup","Officer Assigned to Ship");

			// The tutorial event fires only while the fleet setup tutorial is not yet completed.
			if (!MainDriver.Instance ().IsFleetSetupTutorialCompleted ()) {
				MainDriver.Instance ()._tutManager.FireEvent ("OFFICER_ASSIGNED");
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_11);
			}
			ToggleButtonToAssignOrUnAssign(true);
		}

		//#ShipView
		if (MainDriver.Instance ().IsInShipView ()) {

			bool canAssignOfficerToAM = AwayMissionInfoManager.Instance ().AssignOfficerToAwayMissionOfOfficerStory (currentOfficerData.code);
			
			if(canAssignOfficerToAM){
				ToggleButtonToAssignOrUnAssign(true);
			}
		}
	}
	
	/// <summary>
	/// In each mode, unassigning toggles the button back to Assign without checking a result.
	/// </summary>
	public void UnAssignButtonAction()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		
		if (MainDriver.Instance ().IsInSystem ()) {
			
			AwayMissionInfoManager.Instance().UnAssignOfficerFromAwayMission(currentOfficerData.code);
			
			ToggleButtonToAssignOrUnAssign (false);
			
		}

		if (MainDriver.Instance ().IsInFleetSetUp ()) { 

			Hud.Instance ().shipOption.UnAssignOfficerFromPVPShip (this);
			ToggleButtonToAssignOrUnAssign (false);

		}

		if (MainDriver.Instance ().IsInShipView ()) {
			//AM officer story unassignment
			
			AwayMissionInfoManager.Instance ().UnAssignOfficerFromAwayMissionOfOfficerStory (currentOfficerData.code);
			
			ToggleButtonToAssignOrUnAssign (false);
		}
	}
	#endregion Assign and Unassign functions

	#region Heal And Train Functions
	public void HealButtonAction()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);

      	SVPlayerManager.Instance ().AssignOfficerToSickBayRoom (currentOfficerData.code);
	}

		//Out side shipview healing
	public void HealButtonActionOutsideShipView()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			
		// Outside ship view, a full sick bay shows an alert instead of the heal popup.
		if (!MainDriver.Instance().IsSickbayFull()) {
			Hud.Instance().OfficerHealPopup (currentOfficerData.code);
		} else {
			Hud.Instance().ShowPopUpMsg ("SV_SICKBAY_ALERT",Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
		}

	}

	public void TrainButtonAction()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);

		SVPlayerManager.Instance ().AssignOfficerToTrainingRoom (currentOfficerData.code);
	}
	#endregion Heal and train functions

	#region Availability and checking functions
	/// <summary>
	/// The first failing check shows a popup and returns false. The already-taken test runs only
	/// when the panel reference exists, and there is no slot-count check, unlike the officer-story
	/// variant.
	/// </summary>
	private bool CanTakeOfficerToAwayMission()
	{
		bool availability = true;

		if (PSectorManager.Instance ().AwayMissionSelectionPanel != null) {
			var officers = SessionCommon.Instance ().GetOfficersAssignedToAM ();
			if (officers.Contains (currentOfficerData.code)) {

				PSectorManager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TAKEN"), 5f, Const.COLOR_ALERT);
				return availability = false;
			} 
		}

		//Check whether officer is available
		if (currentOfficerData.isInSickBay || currentOfficerData.isUnderTraining || currentOfficerData.isHealing) {
			
			if(currentOfficerData.isInSickBay || currentOfficerData.isHealing){

				PSectorManager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + " " + currentOfficerData.label + " " + LocalizationManager.Instance.GetText("POPUP_IS_SICK"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
				
			} else if(currentOfficerData.isUnderTraining){

				PSectorManager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + " " + currentOfficerData.label + " " + LocalizationManager.Instance.GetText("POPUP_IS_UNDER_TRAINING"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
			}
			return availability = false;
		}

		if (currentOfficerData.health <= 0) {
			
			PSectorManager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + " " + LocalizationManager.Instance.GetText("POPUP_IS_SICK"), 4f, Color.red);
			return availability = false;
		}

		if (AnyPVPShipContainsThisOfficer ()) {
			
			PSectorManager.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_LABEL") + " " + currentOfficerData.label + " " + LocalizationManager.Instance.GetText("POPUP_OFFICER_IS_IN_SHIP"), 5f, Const.COLOR_ALERT);
			return availability = false;
		}
		return availability;
	}

	/// <summary>
	/// Passes true so the flagship is included: an officer on any saved ship counts as taken for a
	/// PVP ship.
	/// </summary>
	private bool CanTakeOfficerToPVPShip()
	{
		bool availability = true;

		if (AnyPVPShipContainsThisOfficer (true)) {

			Hud.Instance().ShowPopUpMsg (LocalizationManager.Instance.GetText ("POPUP_OFFICER_TAKEN"), 5f, Const.COLOR_ALERT);
			return availability = false;
		} 

		//Check whether officer is available
		if (currentOfficerData.isInSickBay || currentOfficerData.isUnderTraining || currentOfficerData.isHealing) {
			
			if(currentOfficerData.isInSickBay || currentOfficerData.isHealing){

				Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + " " + currentOfficerData.label + " " + LocalizationManager.Instance.GetText("POPUP_IS_SICK"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
				
			} else if(currentOfficerData.isUnderTraining){

				Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_OFFICER_TITLE") + " " + currentOfficerData.label + " " + LocalizationManager.Instance.GetText("POPUP_IS_UNDER_TRAINING"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
			}
			return availability = false;
		}

		if (currentOfficerData.health <= 0) {
			Hud.Instance().ShowPopUpMsg("POPUP_IS_SICK", 4f, Color.red);
			return availability = false;
		}
		return availability;
	}

	/// <summary>
	/// Scans every saved ship and stops at the first match; ships with a null officer list are
	/// skipped. With includeFlagShip false, the current flagship is skipped, so its crew still
	/// count as free for away missions.
	/// </summary>
	public bool AnyPVPShipContainsThisOfficer(bool includeFlagShip = false)
	{
		bool doesExist = false;

		foreach (string code in SessionShipSavedData.Instance().getAllShipHash().Keys) {
		
			if(includeFlagShip){

				ShipSessionData ssd = SessionShipSavedData.Instance().getShipData(code);

				if(ssd.officersAssigned != null && ssd.officersAssigned.Contains(currentOfficerData.code))
				{
					doesExist =  true;
					break;
				}
			}else{
				if(code != SessionShipSavedData.Instance().currentFlagShipCode){
					ShipSessionData ssd = SessionShipSavedData.Instance().getShipData(code);

					if(ssd.officersAssigned != null && ssd.officersAssigned.Contains(currentOfficerData.code))
					{
						doesExist = true;
						break;
					}
				}
			}
		}
		return doesExist;
	}

	/// <summary>
	/// Fetches the away-mission manager on first use when Start did not cache it, then asks it
	/// about the given code.
	/// </summary>
	public bool IsAssignedToAwayMissionSlot(string _officerCode)
	{
		bool exist = false;

		if(awaymissionInfoInsta == null){
			awaymissionInfoInsta = AwayMissionInfoManager.Instance ();
		}

		exist =  awaymissionInfoInsta.IsAssignedToAwayMission (_officerCode);
		return exist;
	}
	#endregion Availability and checking functions

	#region Dragging Section
	/// <summary>
	/// Drag state. OnPointerDown sets startCheckingForHoldTimer, and OnPointerUp or the threshold
	/// clears it. isDragging turns on once the threshold is passed. holdCounter accumulates the
	/// hold time.
	/// </summary>
	private bool startCheckingForHoldTimer;
	private bool isDragging;
	private float holdCounter;
	/// <summary>
	/// Ghost position minus pointer world position at grab time. It is added back each frame so the
	/// ghost keeps its offset from the finger.
	/// </summary>
	private Vector2 touchOffset;
	private Camera mainCamera;
	
	/// <summary>
	/// Runs four stages each frame: advance the hold timer and start a drag, move the ghost, clean
	/// up on release, then raycast slots while a ghost exists.
	/// </summary>
	void Update()
	{	
		if (startCheckingForHoldTimer) {
			// At 60 frames per second, deltaTime is about 0.0167, so the counter grows about 0.083
			// per frame and passes 1.5 after roughly 18 frames.
			holdCounter+= Time.deltaTime*5;//Increase by 5 per tap input in one second
			if(holdCounter>MAX_TIME_TO_TAP)
			{
				//Start drag object
				holdCounter = 0f;
				startCheckingForHoldTimer = false;

				isDragging = true;
				
				// mainCamera must be set here, because CreatePlayerGhost and the offset math below
				// read it.
				getCamera ();

				if (MainDriver.Instance ().IsInShipView ()) {

					if(psm != null)
					{

						// The officer-story drag uses a ghost like system view. Other ship-view
						// drags go through psm.DragFromPanel with the store disabled, or show a
						// popup explaining sick bay or training.
						if(SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened){
							//Officer story script
							if (!CanTakeOfficerToAwayMissionOfficerStory ()) {
								return;
							}

							holdCounter = 0f;
							startCheckingForHoldTimer = false;
							
							GameObject go = CreatePlayerGhost();
							go.transform.localScale = new Vector3(30f, 30f, 1f);
							draggedObject = go;
							draggedObject.transform.name = transform.name;	
							go.layer = LayerMask.NameToLayer("UI");

							// Pointer and ghost are compared in world space as Vector2, so depth
							// is ignored.
							touchOffset = (Vector2)draggedObject.transform.position - (Vector2)mainCamera.ScreenToWorldPoint(Input.mousePosition);		
							
							// Force Sorting layer while Dragging
							SpriteRenderer[] srs = draggedObject.transform.GetComponentsInChildren<SpriteRenderer>();
							foreach (SpriteRenderer sr in srs){
								sr.sortingLayerName = "Foreground";
								// 32767 is the largest sorting order Unity allows, so the ghost
								// draws above other sprites in the Foreground layer.
								sr.sortingOrder = 32767;
								sr.color = Color.white;
							}

							return;
						} 

						if (!psm.isInSickBay && !psm.isUnderTraining && !psm.isHealing) {
							Hud.Instance().DisableStore();
							psm.DragFromPanel(currentOfficerData.code);
						} else if(psm.isInSickBay || psm.isHealing) {
							
							Hud.Instance ().ShowPopUpMsg (LocalizationManager.Instance.GetText ("SV_SICKBAY_HEALING"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
							
						} else if (psm.isUnderTraining) {
							
							Hud.Instance ().ShowPopUpMsg (LocalizationManager.Instance.GetText ("POPUP_OFFICER_TITLE") + " " + psm.label + " " + LocalizationManager.Instance.GetText ("POPUP_IS_UNDER_TRAINING"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
						}
					}

				} else if (MainDriver.Instance ().IsInSystem ()) {

					if (!CanTakeOfficerToAwayMission ()) {	
						return;
					}

					// Availability is checked before panel visibility, so its popups can appear
					// even when the selection panel is not active.
					if (!PSectorManager.Instance ().AwayMissionSelectionPanel.activeInHierarchy) {
						return;
					}

					holdCounter = 0f;
					startCheckingForHoldTimer = false;

					GameObject go = CreatePlayerGhost();
					go.transform.localScale = new Vector3(40f, 40f, 1f);
					draggedObject = go;
					draggedObject.transform.name = transform.name;				
					go.layer = LayerMask.NameToLayer("UI");

					touchOffset = (Vector2)draggedObject.transform.position - (Vector2)mainCamera.ScreenToWorldPoint(Input.mousePosition);		
					
					// Force Sorting layer while Dragging
					SpriteRenderer[] srs = draggedObject.transform.GetComponentsInChildren<SpriteRenderer>();
					foreach (SpriteRenderer sr in srs){
						sr.sortingLayerName = "Foreground";
						sr.sortingOrder = 32767;
						sr.color = Color.white;
					}

				} else if (MainDriver.Instance ().IsInFleetSetUp ()) {

					if (!CanTakeOfficerToPVPShip ()) {
						return;
					}

					if (!Hud.Instance ().shipOption.gameObject.activeInHierarchy) {
						return;
					}

					holdCounter = 0f;
					startCheckingForHoldTimer = false;

					GameObject go = CreatePlayerGhost();
					go.transform.localScale = new Vector3(12.5f, 12.5f, 1f);
					draggedObject = go;
					draggedObject.transform.name = transform.name;				
					go.layer = LayerMask.NameToLayer("UI");
					// The fleet setup ghost also moves its DragAnimation_001 child to the UI
					// layer; Find returns null and this line throws if that child is absent.
					go.transform.Find("DragAnimation_001").gameObject.layer = LayerMask.NameToLayer("UI");

					touchOffset = (Vector2)draggedObject.transform.position - (Vector2)mainCamera.ScreenToWorldPoint(Input.mousePosition);		
					
					// Force Sorting layer while Dragging
					SpriteRenderer[] srs = draggedObject.transform.GetComponentsInChildren<SpriteRenderer>();
					foreach (SpriteRenderer sr in srs){
						sr.sortingLayerName = "Foreground";
						sr.sortingOrder = 32767;
						sr.color = Color.white;
					}
				}
			}
		}
		
		// Outside ship view the ghost follows the pointer; in ship view it does so only while the
		// officer-story panel is open, since other ship-view drags create no ghost here.
		if (isDragging) {

			if (!MainDriver.Instance ().IsInShipView ()) {
				
				Vector3 mousepos  = Vector3.zero;
				if(mainCamera != null){
					mousepos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
				}
				
				if (draggedObject != null) {
					// The round trip through Vector2 drops depth, so the ghost ends at z 0.
					draggedObject.transform.position = (Vector3)((Vector2)mousepos + touchOffset);
				}
			}

			if (MainDriver.Instance ().IsInShipView () && SV_OfficerStorymanager.Instance ().isAwayMissionPanelOpened) {
				
				Vector3 mousepos  = Vector3.zero;
				if(mainCamera != null){
					mousepos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
				}
				
				if (draggedObject != null) {
					draggedObject.transform.position = (Vector3)((Vector2)mousepos + touchOffset);
				}
			}
		}
		
		// On release the ghost is destroyed. Destroy takes effect after the current Update, so
		// draggedObject still tests non-null below and the drop logic in the raycast runs in this
		// same frame.
		if (Input.GetMouseButtonUp (0)) {
			if (!MainDriver.Instance ().IsInShipView ()) {

				if (draggedObject != null) {
					Destroy (draggedObject);
					if (MainDriver.Instance ().IsInSystem () && PSectorManager.Instance ().AwayMissionSelectionPanel != null) {
						AwayMissionInfoManager.Instance ().ClearOfficerSlotHighlight ();
					}
				}
			} else if (MainDriver.Instance ().IsInShipView () && SV_OfficerStorymanager.Instance ().isAwayMissionPanelOpened) {

				if (draggedObject != null) {
					Destroy (draggedObject);
					AwayMissionInfoManager.Instance ().ClearOfficerSlotHighlight ();
				}
			}
		}
		
		if(draggedObject != null){
		
			GraphicsRaycastWhileDraggingOfficer();
		}
	}

	/// <summary>
	/// Raycasts UI under the pointer on the canvas for the current mode. While the button is held,
	/// it highlights a tagged slot; on release, it places the officer there. With no hits,
	/// highlights are cleared, and a release re-enables the scroll list that CreatePlayerGhost
	/// disabled.
	/// </summary>
	private void GraphicsRaycastWhileDraggingOfficer()
	{
		// "Canvas" is the default, replaced by "CommonHUDCanvas" in fleet setup and ship view.
		// Both are found by name on every frame of the drag.
		GraphicRaycaster gr = GameObject.Find("Canvas").GetComponent<GraphicRaycaster>();

		if(MainDriver.Instance().IsInFleetSetUp() || MainDriver.Instance().IsInShipView()){
			gr = GameObject.Find("CommonHUDCanvas").GetComponent<GraphicRaycaster>();
		}

		// A hand-built pointer event carrying only the screen position, which is what the
		// GraphicRaycaster reads here.
		PointerEventData ped = new PointerEventData(null);
		ped.position = (Vector2)Input.mousePosition;

		List<RaycastResult> results = new List<RaycastResult>();
		gr.Raycast(ped, results);

		if (MainDriver.Instance ().IsInSystem ()) {
			for (int i = 0; i < results.Count; i++) {

				// Every hit on the release frame re-enables the officer scroll list, not only slot
				// hits.
				if(Input.GetMouseButtonUp(0)){
					RoomStore.Instance.EnableOrDisableOfficerScrollComponent(true);

					// Only objects tagged "officerselection" are slots. The ghost's
					// DraggedOfficerForSelection carries the sprite and code that slot placement
					// uses.
					if(results[i].gameObject.tag == "officerselection"){

						if(results [i].gameObject != null && draggedObject != null && draggedObject.GetComponent<DraggedOfficerForSelection> ()!= null){
							AwayMissionInfoManager.Instance ().PlaceOfficerIntoSlot (results [i].gameObject, draggedObject.GetComponent<DraggedOfficerForSelection> ());
						}
						Destroy (draggedObject);
					}
				}

				if(Input.GetMouseButton(0)){
					if(results[i].gameObject.tag == "officerselection"){

						if(results [i].gameObject != null && draggedObject != null && draggedObject.GetComponent<DraggedOfficerForSelection> ()!= null){
							AwayMissionInfoManager.Instance ().HighLightOfficerSlotWhileDragging (results [i].gameObject);
						}
					}
				}
			}

			if (results.Count <= 0 && PSectorManager.Instance ().AwayMissionSelectionPanel != null) {
				AwayMissionInfoManager.Instance ().ClearOfficerSlotHighlight ();
			}

			if (Input.GetMouseButtonUp (0) && results.Count <= 0) {//if we drag and drop outside AM selection window
				RoomStore.Instance.EnableOrDisableOfficerScrollComponent(true);
			}
		}

		if (MainDriver.Instance ().IsInFleetSetUp ()) {
			for (int i = 0; i < results.Count; i++) {
				
				if(Input.GetMouseButtonUp(0)){
					RoomStore.Instance.EnableOrDisableOfficerScrollComponent(true);

					if(results[i].gameObject.tag == "officerselection"){
						
						Hud.Instance ().shipOption.PlaceOfficerIntoSlot (results [i].gameObject, draggedObject.GetComponent<DraggedOfficerForSelection> ());
						Destroy (draggedObject);
					}
				}
				
				if(Input.GetMouseButton(0)){
					if(results[i].gameObject.tag == "officerselection"){
						// Every slot glow is cleared and then the hovered one is lit, so at most
						// one slot glows at a time.
						Hud.Instance ().shipOption.ClearOfficerSlotHighlight ();
						results[i].gameObject.GetComponent<OfficerSlot>().Glow(true);
					}
				}
			}

			if (results.Count <= 0) {
				Hud.Instance ().shipOption.ClearOfficerSlotHighlight ();
			}

			if (Input.GetMouseButtonUp (0) && results.Count <= 0) {//if we drag and drop outside FleetSetup window
				RoomStore.Instance.EnableOrDisableOfficerScrollComponent(true);
			}
		}

		if (MainDriver.Instance ().IsInShipView ()) {

			for (int i = 0; i < results.Count; i++) {
				
				if(Input.GetMouseButtonUp(0)){
					RoomStore.Instance.EnableOrDisableOfficerScrollComponent(true);

					if(results[i].gameObject.tag == "officerselection"){
						
						if(results [i].gameObject != null && draggedObject != null && draggedObject.GetComponent<DraggedOfficerForSelection> ()!= null){
							AwayMissionInfoManager.Instance ().PlaceOfficerIntoSlotForOfficerStory (results [i].gameObject, draggedObject.GetComponent<DraggedOfficerForSelection> ());
						}
						Destroy (draggedObject);
					}
				}

				if(Input.GetMouseButton(0)){
					if(results[i].gameObject.tag == "officerselection"){

						if(results [i].gameObject != null && draggedObject != null && draggedObject.GetComponent<DraggedOfficerForSelection> ()!= null){
							AwayMissionInfoManager.Instance ().HighLightOfficerSlotWhileDragging (results [i].gameObject);
						}
					}
				}
			}

			if (results.Count <= 0) {
				AwayMissionInfoManager.Instance ().ClearOfficerSlotHighlight ();
			}

			if (Input.GetMouseButtonUp (0) && results.Count <= 0) {//if we drag and drop outside AM selection window

				RoomStore.Instance.EnableOrDisableOfficerScrollComponent(true);
			}
		}
	}
		
	/// <summary>
	/// Each frame while the officer is hurt or healing, it reads the remaining healing timer and
	/// derives the bar as 1 - time / (healingCost.time * 60). For example, healingCost.time 10
	/// gives 600, and 150 remaining gives 0.75. The loop ends only when fillAmount is exactly 1, so
	/// a card already full at start exits at once.
	/// </summary>
	IEnumerator UpdateHealthBar()
	{
		while(healthBar.fillAmount != 1f){
			if(currentOfficerData.health != 0 && (currentOfficerData.health < currentOfficerData.maxHealth) || (currentOfficerData.isHealing && currentOfficerData.isInSickBay)) {
				
					int time = OfficerHealingManager.Instance ().GetRemainingHealingTimer (currentOfficerData.code);

					if (time > 0) {
						// With one unit left on the timer, the Finish button is hidden.
						if (time == 1) {
							assignButton.SetActive (false);
						}
						
						if (!healingStatusText.gameObject.activeInHierarchy) {
							healingStatusText.gameObject.SetActive (true);
						}
						
						healingStatusText.text = new Time_HHMMSS (time, false).formattedTime;
						// The timer is compared against healingCost.time times 60, so the bar
						// rises linearly as the remaining time falls to zero.
						healthBar.fillAmount = 1f - (1f / (officerDataStruct.healingCost.time * 60)) * time;

					} else {
						healingStatusText.gameObject.SetActive (false);
					}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Sets the bar straight from health and hides the healing countdown; Refresh calls it while
	/// the store is open.
	/// </summary>
	private void FillHealthBar()
	{
		healthBar.fillAmount = (float)currentOfficerData.health/(float)currentOfficerData.maxHealth;
		healingStatusText.gameObject.SetActive (false);
	}

	/// <summary>
	/// Needs mainCamera, which getCamera sets. It disables the officer scroll list so the list does
	/// not scroll during the drag, and spawns the ghost 2.5 world units above the pointer. The
	/// sprite and officer code are handed to DraggedOfficerForSelection for the drop.
	/// </summary>
	public GameObject CreatePlayerGhost()
	{
		RoomStore.Instance.EnableOrDisableOfficerScrollComponent(false);

		Vector3 spawnPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		spawnPos.y+=2.5f;
		
		GameObject go = Instantiate (Resources.Load ("Prefabs/AwayMission/AM_OfficerDragAnim"), spawnPos, Quaternion.identity) as GameObject;
		Animator anim=go.GetComponent<Animator>();
		anim.Play("Drag Animation");		
		go.GetComponent<DraggedOfficerForSelection> ().SetProperty (officerImage.sprite, currentOfficerData.code);
		return go;
	}

	public void getCamera()
	{
		mainCamera = Camera.main;
	}

	#endregion Dragging Section

	#region Info Panel script

	//Enable or disable info panel for small and large officer item
	public void ShowOrHideInfoPanel(bool shouldShow)
	{
		infoPanel.SetActive (shouldShow);
	}

	public void SnapToParticularElement(RectTransform target, RectTransform contentPanel, ScrollRect scrollRect)
	{
		// Forces a layout pass so the positions read below reflect the current content.
		Canvas.ForceUpdateCanvases();
		 
		// diff is the content position minus the target position in the scroll view's local space.
		// The result resets x to 0 and shifts y by 270. For example, content at local y 0 and
		// target at y -500 give diff.y 500 and an anchored y of 230.
		var diff = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
		contentPanel.anchoredPosition = new Vector2(0, diff.y-(270));
	}
	
	#endregion Info Panel script

	/// <summary>
	/// True only when this officer is the story's selected officer and its state machine's last
	/// step is IN_STORY. The bare SVPlayerManager.Instance() test uses Unity's object-to-bool
	/// check, which is false for a missing or destroyed object.
	/// </summary>
	private bool IsOfficerInStory()
	{
		bool isAvailable = false;

		if (!string.IsNullOrEmpty (SV_OfficerStorymanager.Instance ().selectedOfficerCode) && SV_OfficerStorymanager.Instance ().selectedOfficerCode.Equals (currentOfficerData.code) && SVPlayerManager.Instance ()) {
			SVPlayerStateMachine psm_ = SVPlayerManager.Instance().getPlayer(currentOfficerData.code);
			if(psm_ != null && psm_.lastStep == OfficerLastStep.IN_STORY){
				isAvailable = true;
			}
		}

		return isAvailable;
	}

	/// <summary>
	/// Stops UpdateHealthBar when the card is disabled; only another SetOfficerStats call starts it
	/// again.
	/// </summary>
	void OnDisable(){
		StopAllCoroutines ();
	}
}
