/*
 * Drives the options panel for the ship room the player tapped. OnEnable finds every child widget
 * by path and maps the tapped tile to its owning room, parentRSM. It then fills the crew count,
 * picks which buttons are usable from the room's state and type, sets up the hurry gauge and
 * builds the header. The button handlers open confirmation popups (rush, upgrade, repair,
 * deconstruct) whose callbacks spend resources through Hud, change the room's state machine and
 * log analytics events. The *ForStoreLinked fields carry a pending action's cost and room into
 * callbacks that an insufficient-resource popup may run later, and Update advances the hurry
 * recharge gauge every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomOptions_v3 : MonoBehaviour
{
	/// <summary>
	/// OnEnable reassigns all of these public widget references by child lookup, so anything set in
	/// the inspector is replaced each time the panel is enabled.
	/// </summary>
	public GameObject go_Top;
	public Button btnDeconstructButton;
	public Button btnInventoryButton;
	public Button btnUpgrade;
	public Button btnMove;
	public Button btnRush;
	public Button btnAssign;
	public Button btnUnAssignButton;
	public Button btnHealAllButton;

	public Image hurryFill;
	public Text hurryText;
	public Text hurryTimer;
	public Text txtCrewCount;
	public Text txtAssigned;
	public Text txtRoomName;
	public Text txtRoomFunction;

	/// <summary>
	/// selectedRSM is the tapped tile. parentRSM is the room that owns that tile (a multi-tile room
	/// has one parent), and every option, count and action below works on parentRSM.
	/// </summary>
	public RoomStateMachine selectedRSM;
	RoomStateMachine parentRSM;
	/// <summary>
	/// Store data for the parent room. It is assigned only when the room is not static, so for
	/// static rooms it keeps whatever it held before; the upgrade and repair paths that read it are
	/// not reachable from the static layout.
	/// </summary>
	RoomDataStruct roomData;
	string roomShortDesc;
	/// <summary>
	/// Capacity is the parent room's tile count (width × height), so a 2×1 room takes 2 crew.
	/// </summary>
	int maxAssignableCount;
	/// <summary>
	/// Snapshot of parentRSM.assignedCharacters.Count, taken in ShowAssignedCrewCount. It is
	/// refreshed only when OnEnable runs again, so the button rules and the unassign index use the
	/// count from that moment.
	/// </summary>
	int assigedCount;

	public bool roomOptionsKeepEnable;

	/// <summary>
	/// Rush popup instance created by CreateRushPopUp. It is destroyed and cleared only in the
	/// outgoing tween callback of RushCloseButtonAction.
	/// </summary>
	GameObject _popupObject;
	/// <summary>
	/// Upgrade cost and target room saved by UpgradeButtonAction, so UpgradeRoomStoreLinked can
	/// finish the upgrade if the insufficient-resource popup calls it back.
	/// </summary>
	Cost _currentUpgradeCostForStoreLinked;
	RoomStateMachine rsmForStoreLinked;
	/// <summary>
	/// Repair cost saved by RepairButtonAction for StartRepair, whether StartRepair is reached from
	/// the confirm button or from the insufficient-resource callback.
	/// </summary>
	Cost repairCostForStoreLinked;

	/// <summary>
	/// Also called directly by UpgradeAndSpeedUpButtonAction to refresh the panel after an action.
	/// Every lookup below throws if the named child or component is absent from the prefab.
	/// </summary>
	private void OnEnable()
	{
		// Clears any crew speech bubble so it does not overlap the panel.
		DisableDestorySVSpeechBubble();
		go_Top = transform.Find("Top").gameObject;
		btnDeconstructButton = transform.Find("DeconstructButton").GetComponent<Button>();
		btnInventoryButton = transform.Find("InventoryButton").GetComponent<Button>();
		btnUpgrade = transform.Find("UpgradeButton").GetComponent<Button>();
		btnMove = transform.Find("MoveButton").GetComponent<Button>();

		btnRush = transform.Find("RushButton").GetComponent<Button>();
		hurryFill = btnRush.transform.Find("HurryFill").GetComponent<Image>();
		hurryText = btnRush.transform.Find("Text").GetComponent<Text>();
		hurryTimer = btnRush.transform.Find("HurryTimer").GetComponent<Text>();

		// Each label gets its localized text now and is also registered with its key through
		// AddText.
		Text label = btnMove.transform.Find("Text").GetComponent<Text>();
		label.text = LocalizationManager.Instance.GetText("UI_MOVE");
		LocalizationManager.Instance.AddText(label, "UI_MOVE");

		label = btnRush.transform.Find("Text").GetComponent<Text>();
		label.text = LocalizationManager.Instance.GetText("UI_RUSH");
		LocalizationManager.Instance.AddText(label, "UI_RUSH");
		
		label = btnInventoryButton.transform.Find("Text").GetComponent<Text>();
		label.text = LocalizationManager.Instance.GetText("SV_INVENTORY");
		LocalizationManager.Instance.AddText(label, "SV_INVENTORY");

		label = btnDeconstructButton.transform.Find("Text").GetComponent<Text>();
		label.text = LocalizationManager.Instance.GetText("SV_DESTROY");
		LocalizationManager.Instance.AddText(label, "SV_DESTROY");

		btnAssign = transform.Find("AssignButton").GetComponent<Button>();
		btnUnAssignButton = transform.Find("UnAssignButton").GetComponent<Button>();
		btnHealAllButton = transform.Find("HealAllButton").GetComponent<Button>();

		txtCrewCount = transform.Find("#CrewCount").GetComponent<Text>();
		txtAssigned = transform.Find("AssignedTxt").GetComponent<Text>();

		txtRoomName = go_Top.transform.Find("RoomName").GetComponent<Text>();
		txtRoomFunction = go_Top.transform.Find("Function txt").GetComponent<Text>();

		// The tapped tile comes from UIManager; it must carry a RoomStateMachine, and its parent
		// room is resolved through ShipView.
		selectedRSM = UIManager.Instance().filledRoomClicked.GetComponent<RoomStateMachine>();
		parentRSM = ShipView.Instance().getParentRoom(selectedRSM.gameObject).GetComponent<RoomStateMachine>();
		
		// Static rooms skip the store lookup. For other rooms the dictionary indexer throws if the
		// room code has no thumbnail entry.
		if (!parentRSM._isRoomStatic)
		{
			roomData = RoomStore.Instance.roomthumbnailDict[parentRSM.code]._roomData;
		}

		// Order matters: ShowAssignedCrewCount sets the counts that EnableRequiredOptions branches
		// on, and SetHeaderElements reads btnRush.interactable, which EnableRequiredOptions has
		// just set.
		ShowAssignedCrewCount();
		EnableRequiredOptions();
		HurryInit();
		SetHeaderElements();
	}

	public void DisableDestorySVSpeechBubble()
	{
		SVPlayerManager.Instance().isSpeechBubbleOn = false;
		SVPlayerManager.Instance().DestorySVSpeechBubble();
	}
	/// <summary>
	/// Shows "assigned/capacity" and a status word. Example: a 2×1 room with one crew shows "1/2"
	/// with UI_ASSIGNED; with none it shows "0/2" with UI_UNASSIGNED.
	/// </summary>
	public void ShowAssignedCrewCount()
	{
		maxAssignableCount = (parentRSM.multiRoomWidth * parentRSM.multiRoomHeight);
		assigedCount = parentRSM.assignedCharacters.Count;
		txtCrewCount.text = assigedCount + "/" + maxAssignableCount;

		if (assigedCount <= 0)
		{
			txtAssigned.text = LocalizationManager.Instance.GetText("UI_UNASSIGNED");
			LocalizationManager.Instance.AddText(txtAssigned, "UI_UNASSIGNED");
		}
		else
		{
			txtAssigned.text = LocalizationManager.Instance.GetText("UI_ASSIGNED");
			LocalizationManager.Instance.AddText(txtAssigned, "UI_ASSIGNED");
		}
	}
	
	/// <summary>
	/// Sets the header title, the function line and the header position, and shows the rush button
	/// only when it applies.
	/// </summary>
	public void SetHeaderElements()
	{
		// These room kinds show the bare label. All others get a level suffix, e.g. label "Power
		// Core" at upgrade level 2 becomes "Power Core [<LVL text>: 2]".
		if (parentRSM._isRoomStatic ||
			parentRSM.GetRoomType() == ShipView.RoomType.CrewRoom ||
			parentRSM.GetRoomType() == ShipView.RoomType.BoostCommandRoom ||
			parentRSM.GetRoomType() == ShipView.RoomType.BoostResearchRoom ||
			parentRSM.GetRoomType() == ShipView.RoomType.BoostPowerRoom ||
			parentRSM.GetRoomType() == ShipView.RoomType.BoostDilithiumRoom ||
			parentRSM.GetRoomType() == ShipView.RoomType.UnlockRewardRoom ||
			parentRSM.IsTrainingRoom())
		{
			txtRoomName.text = parentRSM.label;
		}
		else
		{
			string tempString = LocalizationManager.Instance.GetText("LVL");
			txtRoomName.text = parentRSM.label + " [" + tempString + ": " + parentRSM.upgradeLevelCount.ToString() + "]";
		}

		// Builds the description key from the label: spaces are removed, the text is upper-cased,
		// then hyphens become underscores. For example "Sick-Bay Deck" becomes
		// "ROOM_SHORTDESC_SICK_BAYDECK".
		roomShortDesc = "ROOM_SHORTDESC_" + parentRSM.label.Replace(" ", string.Empty).ToUpper();
		roomShortDesc = roomShortDesc.Replace("-", "_");
		SetRoomDescription();
		LocalizationManager.Instance.AddText(txtRoomFunction, roomShortDesc);

		// Only generator and probe rooms can show Rush. The header is raised to y 270 when the
		// button is visible and sits at y 140 otherwise; this overrides the position set in
		// ShowOptionsForStaticRooms.
		if (parentRSM.GetRoomType() == ShipView.RoomType.CommandGenRoom
			|| parentRSM.GetRoomType() == ShipView.RoomType.ResearchGenRoom
			|| parentRSM.GetRoomType() == ShipView.RoomType.PowerGenRoom
			|| parentRSM.GetRoomType() == ShipView.RoomType.ProbeRoom)
		{
			//If the button is active.
			if (btnRush.interactable)
			{
				btnRush.gameObject.SetActive(true);
				go_Top.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 270.0f);
			}
			else
			{
				btnRush.gameObject.SetActive(false);
				go_Top.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 140.0f);
			}
		}
		else
		{
			btnRush.gameObject.SetActive(false);
			go_Top.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 140.0f);
		}
	}

	/// <summary>
	/// For command, research and power generators, appends the per-cycle output to the description.
	/// Other rooms show the plain localized description.
	/// </summary>
	void SetRoomDescription()
	{
		if (parentRSM.GetRoomType() == ShipView.RoomType.CommandGenRoom
			|| parentRSM.GetRoomType() == ShipView.RoomType.ResearchGenRoom
			|| parentRSM.GetRoomType() == ShipView.RoomType.PowerGenRoom)
		{
			Ship myShip = Ship.Instance();
			if (parentRSM.GetRoomType() != ShipView.RoomType.ProbeRoom)
			{
				myShip.getBoostPercentage(parentRSM);
			}

			// Output is the store's recurring income scaled by the level-based increment. The
			// room's boost percentage is then added with integer math.
			int percentageIncrement = MVController.Instance().getRoomResourceUpgradeIncrementBasedOnLevel(parentRSM.upgradeLevelCount);
			RoomDataStruct rds = RoomStore.Instance.roomthumbnailDict[parentRSM.code]._roomData;
			Cost roomProductivity = STGameManager.Instance().getCostWithPercentage(rds.roomRecurringIncome, percentageIncrement, true);

			int amount = 0;
			if (parentRSM.GetRoomType() == ShipView.RoomType.CommandGenRoom)
			{
				amount = roomProductivity.command;
				if (parentRSM.percentageCommand > 0)
				{
					// Worked example: amount 120 with percentageCommand 25 gives 120 + 3000/100 =
					// 150. With amount 15 and 10%, 150/100 truncates to 1, giving 16.
					amount = amount + ((amount * parentRSM.percentageCommand) / 100);
				}
			}
			if (parentRSM.GetRoomType() == ShipView.RoomType.ResearchGenRoom)
			{
				amount = roomProductivity.research;
				if (parentRSM.percentageResearch > 0)
				{
					amount = amount + ((amount * parentRSM.percentageResearch) / 100);
				}
			}
			if (parentRSM.GetRoomType() == ShipView.RoomType.PowerGenRoom)
			{
				amount = roomProductivity.power;
				if (parentRSM.percentagePower > 0)
				{
					amount = amount + ((amount * parentRSM.percentagePower) / 100);
				}
			}
			//description

			txtRoomFunction.text = LocalizationManager.Instance.GetText(roomShortDesc) + ": " + amount + "/" + roomProductivity.time.ToString() + " " + LocalizationManager.Instance.GetText("TIME_MIN");
		}
		else
		{
			txtRoomFunction.text = LocalizationManager.Instance.GetText(roomShortDesc);
		}
	}

	/// <summary>
	/// Shows the static-room layout when isStatic is true and the normal layout when it is false.
	/// Heal All is always hidden here and only brought back for a sick bay holding two or more
	/// officers.
	/// </summary>
	private void ShowOptionsForStaticRooms(bool isStatic)
	{
		btnDeconstructButton.gameObject.SetActive(!isStatic);
		btnInventoryButton.gameObject.SetActive(!isStatic);
		btnUpgrade.gameObject.SetActive(!isStatic);
		btnMove.gameObject.SetActive(!isStatic);
		btnRush.gameObject.SetActive(!isStatic);
		btnAssign.gameObject.SetActive(!isStatic);
		btnUnAssignButton.gameObject.SetActive(!isStatic);
		txtCrewCount.gameObject.SetActive(!isStatic);
		txtAssigned.gameObject.SetActive(!isStatic);
		btnHealAllButton.gameObject.SetActive(false);

		// Only static rooms show the header background image. Their header stretches to the
		// panel's width, while normal rooms use a fixed 800×100 header.
		go_Top.GetComponent<Image>().enabled = isStatic;
		if (isStatic)
		{
			go_Top.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 131.0f);
			float width = GetComponent<RectTransform>().rect.width;
			go_Top.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 100.0f);
		}
		else
		{
			go_Top.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 262f);
			go_Top.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 100);
		}

		// A count of exactly one does not show Heal All; two or more are needed.
		if (parentRSM.IsSickbayRoom() && parentRSM.admittedSickOfficersList.Count > 1)
		{
			ShowSickBayRoomOption(parentRSM);
		}
	}

	/// <summary>
	/// Bases its decision on parentRSM's admitted list, not on the rsm argument.
	/// </summary>
	public void ShowSickBayRoomOption(RoomStateMachine rsm)
	{
		if (parentRSM.admittedSickOfficersList.Count > 1)
		{
			btnHealAllButton.gameObject.SetActive(true);
		}
		else
		{
			btnHealAllButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Baseline for every state branch: all seven option buttons become active, visible,
	/// non-interactable and grey. Heal All is left untouched.
	/// </summary>
	private void DisableAllButtons()
	{
		EnableDisableButton(btnDeconstructButton);
		EnableDisableButton(btnInventoryButton);
		EnableDisableButton(btnUpgrade);
		EnableDisableButton(btnMove);
		EnableDisableButton(btnRush);
		EnableDisableButton(btnAssign);
		EnableDisableButton(btnUnAssignButton);
	}

	/// <summary>
	/// Always activates the object and the Button component, so a "disabled" button stays visible
	/// with grey text and only its interactable flag blocks taps. The Text child is optional.
	/// </summary>
	public void EnableDisableButton(Button button, bool enable = false)
	{
		button.enabled = true;
		button.gameObject.SetActive(true);
		button.interactable = enable;
		if (button.transform.Find("Text") != null)
		{
			GameObject txtObj = button.transform.Find("Text").gameObject;
			if (enable)
			{
				txtObj.GetComponent<Text>().color = Color.white;
			}
			else
			{
				txtObj.GetComponent<Text>().color = Color.grey;
			}
		}
	}

	/// <summary>
	/// true activates all seven option button objects and false deactivates them; interactable
	/// flags are left as they were.
	/// </summary>
	void EnableAllButtonObjects(bool shouldDisappear)
	{
		//active state.
		btnDeconstructButton.gameObject.SetActive(shouldDisappear);
		btnInventoryButton.gameObject.SetActive(shouldDisappear);
		btnUpgrade.gameObject.SetActive(shouldDisappear);
		btnMove.gameObject.SetActive(shouldDisappear);
		btnRush.gameObject.SetActive(shouldDisappear);
		btnAssign.gameObject.SetActive(shouldDisappear);
		btnUnAssignButton.gameObject.SetActive(shouldDisappear);
	}

	/// <summary>
	/// Null entries are skipped, which lets the Assigned branch put a conditional null in place of
	/// btnUpgrade.
	/// </summary>
	public void EnableOrDisableButtons(Button[] _buttonsArray, bool enable)
	{
		if (_buttonsArray != null && _buttonsArray.Length > 0)
		{
			for (int i = 0; i < _buttonsArray.Length; i++)
			{
				if (_buttonsArray[i] == null)
				{
					continue;
				}
				EnableDisableButton(_buttonsArray[i], enable);
			}
		}
		_buttonsArray = null;
	}

	/// <summary>
	/// Hides only the label and stops the Button component. The image and GameObject stay active.
	/// The Text child must have an Outline component, or setting enabled throws.
	/// </summary>
	void HideButton(Button button)
	{
		if (button.transform.Find("Text") != null)
		{
			button.transform.Find("Text").GetComponent<Text>().color = new Color(0, 0, 0, 0);
			button.transform.Find("Text").GetComponent<Outline>().enabled = false;
		}
		button.enabled = false;
	}

	/// <summary>
	/// Reverses HideButton and also resets the button image tint to white.
	/// </summary>
	void ShowButton(Button button)
	{
		button.GetComponent<Image>().color = Color.white;
		if (button.transform.Find("Text") != null)
		{
			button.transform.Find("Text").GetComponent<Text>().color = Color.white;
			button.transform.Find("Text").GetComponent<Outline>().enabled = true;
		}
		button.enabled = true;
	}

	void EnableAssignedCrewDetails()
	{
		txtAssigned.gameObject.SetActive(true);
		btnAssign.gameObject.SetActive(true);
		btnUnAssignButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Also blanks the "n/m" crew count text while leaving its object active.
	/// </summary>
	void DisableAssignedCrewDetails()
	{
		txtAssigned.gameObject.SetActive(false);
		btnAssign.gameObject.SetActive(false);
		btnUnAssignButton.gameObject.SetActive(false);
		txtCrewCount.text = string.Empty;
	}

	/// <summary>
	/// Chooses the usable buttons from the parent room's state and then its type. Every non-static
	/// path first resets to the normal layout and all-grey buttons, then re-enables a subset.
	/// </summary>
	public void EnableRequiredOptions()
	{
		if (parentRSM._isRoomStatic == true)
		{
			ShowOptionsForStaticRooms(true);
			return;
		}

		// Check room max upgrade level and disable max level options
		int maxUpgradeLevel = MVController.Instance().getMasterValueBasedOnKey("roomMaxUpgradeLevel");
		// A master value of 0 is treated as missing and falls back to 3.
		if (maxUpgradeLevel == 0)
		{
			maxUpgradeLevel = 3;
		}

		ShowOptionsForStaticRooms(parentRSM._isRoomStatic);
		DisableAllButtons();
		switch (parentRSM.GetRoomState())
		{
			case ShipView.RoomState.Empty:
				{
					// Only Disable Options
					break;
				}
			// Timed work in progress. Upgrade turns into a Finish (speed-up) button priced in
			// dilithium. A paused timer takes priority and allows only Assign and Move; a partly
			// staffed room adds Assign to the default set.
			case ShipView.RoomState.Repair:
			case ShipView.RoomState.Construction:
			case ShipView.RoomState.Upgrade:
				{
					ToggleButtonGraphic(true);
					Button[] temp = { btnUnAssignButton, btnUpgrade, btnMove };

					if (parentRSM._timer != null && parentRSM._timer.isTimerPaused())
					{
						temp = new Button[] { btnAssign, btnMove };
					}
					else if ((assigedCount > 0) && assigedCount < maxAssignableCount)
					{
						temp = new Button[] { btnAssign, btnUnAssignButton, btnUpgrade, btnMove };
					}
					EnableOrDisableButtons(temp, true);
					break;
				}
			// With capacity 2: no crew enables Assign; 1 crew enables Assign and UnAssign; 2 crew
			// (full) enables only UnAssign.
			case ShipView.RoomState.Decay:
				{
					Button[] temp = { btnAssign };
					if ((assigedCount > 0) && assigedCount < maxAssignableCount)
					{
						temp = new Button[] { btnAssign, btnUnAssignButton };
					}
					else if (assigedCount == maxAssignableCount)
					{
						temp = new Button[] { btnUnAssignButton };
					}
					EnableOrDisableButtons(temp, true);
					break;
				}
			// ToggleButtonGraphic resets the graphic first, and then the label is replaced with
			// the repair text. UpgradeAndSpeedUpButtonAction routes taps by this label text.
			case ShipView.RoomState.Damaged:
				{
					ToggleButtonGraphic(false);
					Text label = btnUpgrade.transform.Find("Text").GetComponent<Text>();
					label.text = LocalizationManager.Instance.GetText("UI_REPAIR");
					LocalizationManager.Instance.AddText(label, "UI_REPAIR");

					Button[] temp = { btnUpgrade, btnMove, btnDeconstructButton };
					EnableOrDisableButtons(temp, true);
					break;
				}
			// Resets the upgrade label, since an earlier Damaged or Training pass may have renamed
			// it.
			case ShipView.RoomState.Idle:
				{
					Text label = btnUpgrade.transform.Find("Text").GetComponent<Text>();
					label.text = LocalizationManager.Instance.GetText("UI_UPGRADE");

					// Crew rooms never take assignments. With one or fewer crew on the ship, or
					// none in this room, only Move is allowed; otherwise Destroy and Inventory are
					// added. Upgrade is greyed explicitly because ToggleButtonGraphic(false) just
					// made it interactable.
					if (parentRSM.GetRoomType() == ShipView.RoomType.CrewRoom)
					{
						ToggleButtonGraphic(false);
						Button[] temp = { };
						HideButton(btnUnAssignButton);
						HideButton(btnAssign);
						txtAssigned.gameObject.SetActive(false);

						if (Hud.Instance()._crewTotal <= 1)
						{
							temp = new Button[] { btnMove };
						}
						else if (parentRSM.assignedCharacters.Count < 1)
						{
							temp = new Button[] { btnMove };
						}
						else
						{
							temp = new Button[] { btnMove, btnDeconstructButton, btnInventoryButton };
						}
						EnableOrDisableButtons(temp, true);
						EnableDisableButton(btnUpgrade, false);
						DisableAssignedCrewDetails();
					}
					else if (parentRSM.GetRoomType() == ShipView.RoomType.CommandGenRoom ||
							 parentRSM.GetRoomType() == ShipView.RoomType.ResearchGenRoom ||
							 parentRSM.GetRoomType() == ShipView.RoomType.PowerGenRoom)
					{
						ToggleButtonGraphic(false);
						// A level from 1 to upgradeUnlockLevels.Length counts as upgradable. With
						// Length 3, levels 1–3 take this branch and level 4 takes the max-level
						// branch.
						if ((parentRSM.upgradeLevelCount > 0) && parentRSM.upgradeLevelCount <= parentRSM.upgradeUnlockLevels.Length)
						{
							// Partly staffed rooms get everything. A full room loses Assign. An
							// unstaffed room loses Rush and UnAssign.
							if (assigedCount > 0 && assigedCount < maxAssignableCount)
							{
								Button[] temp = { btnRush, btnUpgrade, btnAssign, btnUnAssignButton, btnMove, btnDeconstructButton, btnInventoryButton };
								EnableOrDisableButtons(temp, true);
							}
							else if (assigedCount == maxAssignableCount)
							{
								Button[] temp = { btnRush, btnUpgrade, btnUnAssignButton, btnMove, btnDeconstructButton, btnInventoryButton };
								EnableOrDisableButtons(temp, true);
							}
							else
							{
								Button[] temp = { btnUpgrade, btnMove, btnAssign, btnDeconstructButton, btnInventoryButton };
								EnableOrDisableButtons(temp, true);
							}
						}
						else
						{
							// Reached max level;
							DisableAllButtons();
							if (assigedCount > 0 && assigedCount < maxAssignableCount)
							{
								Button[] temp = { btnMove, btnAssign, btnUnAssignButton, btnDeconstructButton, btnInventoryButton };
								EnableOrDisableButtons(temp, true);
							}
							else
							{
								Button[] temp = { btnMove, btnAssign, btnDeconstructButton, btnInventoryButton };
								EnableOrDisableButtons(temp, true);
							}
						}
						// While the ship-view tutorial is unfinished and at stage 0, everything is
						// greyed except Assign, so the player can only follow the tutorial step.
						if (MainDriver.Instance()._tutManager._tutorialGO != null)
						{
							bool isShipViewTutorialComplted = MainDriver.Instance().IsShipViewTutorialCompleted();
							if (!isShipViewTutorialComplted)
							{
								TutorialStateMachine tutorialSMInstance = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
								if (tutorialSMInstance != null && tutorialSMInstance.stage == 0)
								{
									DisableAllButtons();

									Button[] temp = { btnAssign };
									EnableOrDisableButtons(temp, true);
								}
							}
						}

					}
					else if (parentRSM.GetRoomType() == ShipView.RoomType.ProbeRoom)
					{
						ToggleButtonGraphic(false);
						if ((parentRSM.upgradeLevelCount > 0) && parentRSM.upgradeLevelCount <= parentRSM.upgradeUnlockLevels.Length)
						{
							Button[] temp = { btnUpgrade, btnMove, btnAssign, btnDeconstructButton, btnInventoryButton };
							EnableOrDisableButtons(temp, true);
						}
						else
						{
							// Reached max level;
							DisableAllButtons();
							Button[] temp = { btnMove, btnAssign, btnDeconstructButton, btnInventoryButton };
							EnableOrDisableButtons(temp, true);
						}
					}
					else if (parentRSM.GetRoomType() == ShipView.RoomType.BinCommandRoom || parentRSM.GetRoomType() == ShipView.RoomType.BinResearchRoom || parentRSM.GetRoomType() == ShipView.RoomType.BinPowerRoom)
					{
						// Bin rooms never show crew widgets; Upgrade is offered only below the max
						// level.
						ToggleButtonGraphic(false);
						if ((parentRSM.upgradeLevelCount > 0 && parentRSM.upgradeLevelCount <= parentRSM.upgradeUnlockLevels.Length))
						{
							Button[] temp = { btnUpgrade, btnMove, btnDeconstructButton, btnInventoryButton };
							EnableOrDisableButtons(temp, true);
						}
						else
						{
							DisableAllButtons();
							Button[] temp = { btnMove, btnDeconstructButton, btnInventoryButton };
							EnableOrDisableButtons(temp, true);
						}

						DisableAssignedCrewDetails();
					}
					else if (parentRSM.GetRoomType() == ShipView.RoomType.BoostCommandRoom
								|| parentRSM.GetRoomType() == ShipView.RoomType.BoostDilithiumRoom
								|| parentRSM.GetRoomType() == ShipView.RoomType.BoostResearchRoom
								|| parentRSM.GetRoomType() == ShipView.RoomType.BoostPowerRoom)
					{
						// Any staffed boost room allows only Move. An unstaffed one also allows
						// Destroy and Inventory, with Upgrade greyed again after
						// ToggleButtonGraphic re-enabled it.
						ToggleButtonGraphic(false);
						if (((assigedCount > 0) && assigedCount < maxAssignableCount))
						{
							Button[] temp = { btnMove };
							EnableOrDisableButtons(temp, true);
						}
						else if (assigedCount == maxAssignableCount)
						{
							Button[] temp = { btnMove };
							EnableOrDisableButtons(temp, true);
						}
						else
						{
							Button[] temp = { btnMove, btnDeconstructButton, btnInventoryButton };
							EnableOrDisableButtons(temp, true);
							Button[] uTemp = { btnUpgrade };
							EnableOrDisableButtons(uTemp, false);
						}

						DisableAssignedCrewDetails();
					}
					else if (parentRSM.IsTrainingRoom())
					{
						ToggleButtonGraphic(false);
						// When the store panel's animator reports state 1, the buttons are shown
						// and then hidden again 0.1 s later through Hud's delayed callback.
						if (Hud.Instance().roomStorePanel.GetComponent<Animator>().GetInteger("storeAnimState") == 1)
						{
							EnableAllButtonObjects(true);
							Hud.Instance().GetDelayed(0.1f, delegate{
								EnableAllButtonObjects(false);
							});
						}
						else
						{
							// Hides every option object, then EnableOrDisableButtons reactivates
							// only Move, Destroy, Inventory and the Upgrade button relabelled as
							// Train.
							EnableAllButtonObjects(false);
							Text trainLabel = btnUpgrade.transform.Find("Text").GetComponent<Text>();
							trainLabel.text = LocalizationManager.Instance.GetText("UI_TRAIN_TITLE");
							LocalizationManager.Instance.AddText(trainLabel, "UI_TRAIN_TITLE");
							Button[] temp = { btnMove, btnDeconstructButton, btnInventoryButton, btnUpgrade};
							EnableOrDisableButtons(temp, true);
						}

						HideButton(btnUnAssignButton);
						HideButton(btnAssign);
						txtAssigned.gameObject.SetActive(false);

						DisableAssignedCrewDetails();
					}

					else //all other rooms
					{
						// Generic rooms follow the same level test as generators: below max they
						// get Upgrade too; at max they get Move, Assign, Destroy and Inventory.
						if ((parentRSM.upgradeLevelCount > 0) && parentRSM.upgradeLevelCount <= parentRSM.upgradeUnlockLevels.Length)
						{
							Button[] temp = new Button[] { };
							temp = new Button[] { btnUpgrade, btnMove, btnAssign, btnDeconstructButton, btnInventoryButton };
							EnableOrDisableButtons(temp, true);
						}
						else
						{
							// Reached max level;
							DisableAllButtons();
							Button[] temp = new Button[] { };
							temp = new Button[] { btnMove, btnAssign, btnDeconstructButton, btnInventoryButton };
							EnableOrDisableButtons(temp, true);
						}
					}

					break;
				}
			// Crew is working in the room. The upgrade label is reset first because the graphic
			// toggle below only restyles it.
			case ShipView.RoomState.Assigned:
				{
					Text label = btnUpgrade.transform.Find("Text").GetComponent<Text>();
					label.text = LocalizationManager.Instance.GetText("UI_UPGRADE");
					if (parentRSM.GetRoomType() == ShipView.RoomType.BoostCommandRoom
							|| parentRSM.GetRoomType() == ShipView.RoomType.BoostResearchRoom
							|| parentRSM.GetRoomType() == ShipView.RoomType.BoostPowerRoom
							|| parentRSM.GetRoomType() == ShipView.RoomType.BoostDilithiumRoom)
					{
						// Boost rooms: the zero-crew case also allows Destroy and Inventory, while
						// any staffed case allows UnAssign and Move, plus Assign only when there
						// is spare capacity.
						ToggleButtonGraphic(false);
						Button[] temp = { btnMove, btnAssign };

						if ((assigedCount > 0) && assigedCount < maxAssignableCount)
						{
							temp = new Button[] { btnAssign, btnUnAssignButton, btnMove };
						}
						else if (assigedCount == maxAssignableCount)
						{
							temp = new Button[] { btnUnAssignButton, btnMove };
						}
						else
						{
							temp = new Button[] { btnUnAssignButton, btnMove, btnDeconstructButton, btnInventoryButton };
						}
						EnableOrDisableButtons(temp, true);
					}
					else if (parentRSM.GetRoomType() == ShipView.RoomType.CommandGenRoom ||
							parentRSM.GetRoomType() == ShipView.RoomType.ResearchGenRoom ||
							parentRSM.GetRoomType() == ShipView.RoomType.PowerGenRoom ||
							parentRSM.GetRoomType() == ShipView.RoomType.ProbeRoom)
					{
						ToggleButtonGraphic(false);
						// During the wait after a rush, every option stays greyed.
						if (parentRSM._rushWaitPeriod)
						{
							//Just to make sure that there is enough time to recover from failed rush.
							DisableAllButtons();
						}
						else
						{
							DisableAllButtons();
							Button[] temp = { btnMove, btnAssign };
							if ((assigedCount > 0) && assigedCount < maxAssignableCount)
							{
								// Upgrade is included only while upgradeLevelCount - 1 <
								// upgradeUnlockLevels.Length; otherwise the slot is null and is
								// skipped. With Length 3, level 3 keeps Upgrade and level 4 drops
								// it. With no crew the default Move and Assign stays.
								temp = new Button[] { btnRush, btnAssign, btnUnAssignButton, btnMove, parentRSM.upgradeLevelCount - 1 < parentRSM.upgradeUnlockLevels.Length ? btnUpgrade : null };
							}
							else if (assigedCount == maxAssignableCount)
							{
								temp = new Button[] { btnRush, btnUnAssignButton, btnMove, parentRSM.upgradeLevelCount - 1 < parentRSM.upgradeUnlockLevels.Length ? btnUpgrade : null };
							}
							EnableOrDisableButtons(temp, true);
						}
					}
					else
					{
						ToggleButtonGraphic(false);
						// probeCounter decides between these two branches. Both choose among Move,
						// Assign and UnAssign by staffing level.
						if (parentRSM.probeCounter >= 100)
						{
							Button[] temp = { btnMove, btnAssign };
							if ((assigedCount > 0) && assigedCount < maxAssignableCount)
							{
								temp = new Button[] { btnAssign, btnUnAssignButton, btnMove };
							}
							else if (assigedCount == maxAssignableCount)
							{
								temp = new Button[] { btnMove, btnUnAssignButton };
							}
							EnableOrDisableButtons(temp, true);
						}
						else
						{
							Button[] temp = { btnMove, btnAssign };
							if ((assigedCount > 0) && assigedCount < maxAssignableCount)
							{
								temp = new Button[] { btnAssign, btnUnAssignButton, btnMove };
							}
							else if (assigedCount == maxAssignableCount)
							{
								temp = new Button[] { btnUnAssignButton, btnMove };
							}
							EnableOrDisableButtons(temp, true);
						}
					}
					break;
				}
			// Rooms waiting for collection allow only Move and Destroy.
			case ShipView.RoomState.Collection:
				{
					Button[] temp = { btnMove, btnDeconstructButton };
					EnableOrDisableButtons(temp, true);
					break;
				}
			// Only training rooms get options here. Any other room in this state keeps the
			// all-grey baseline.
			case ShipView.RoomState.Training:
				{
					if (parentRSM.IsTrainingRoom())
					{
						// With the store panel open, all objects are simply activated. Otherwise
						// Upgrade becomes the Finish button alongside Move.
						if (Hud.Instance().roomStorePanel.GetComponent<Animator>().GetInteger("storeAnimState") == 1)
						{
							EnableAllButtonObjects(true);
						}
						else
						{
							ToggleButtonGraphic(true);
							Button[] temp = { btnUpgrade, btnMove };
							EnableOrDisableButtons(temp, true);
						}

						HideButton(btnUnAssignButton);
						HideButton(btnAssign);
						DisableAssignedCrewDetails();
					}
					break;
				}
		}
	}

	/// <summary>
	/// true turns Upgrade into the Finish button showing the dilithium price for parentRSM's
	/// remaining timer, which must not be null. false restores the Upgrade look and sets
	/// interactable to true, overriding a preceding DisableAllButtons for this button.
	/// </summary>
	public void ToggleButtonGraphic(bool isSpeedUp)
	{
		if (isSpeedUp)
		{
			//to Get the remaining dilithium for the task
			RoomStateMachine selectedRSM = parentRSM.GetComponent<RoomStateMachine>();
			int dilithium = 0;
			dilithium = STGameManager.Instance().GetRequiredDilithium(selectedRSM._timer.getRemainingTime(),
																	  Const.Dilithium_Type.ROOM_CONSTRUCTION);

			//Show speed up
			Sprite istCurrencyBtn = ResourceDatabase.Instance().GetSprite("SpeedUpBtn");

			btnUpgrade.GetComponent<Image>().sprite = istCurrencyBtn;
			Text _upgradeText = btnUpgrade.transform.Find("Text").GetComponent<Text>();
			// Upper-cased text is what UpgradeAndSpeedUpButtonAction matches to route taps to
			// SpeedUpButtonAction.
			_upgradeText.text = LocalizationManager.Instance.GetText("UI_FINISH").ToUpper();
			LocalizationManager.Instance.AddText(_upgradeText, "UI_FINISH");
			_upgradeText.alignment = TextAnchor.MiddleLeft;
			_upgradeText.GetComponent<RectTransform>().sizeDelta = new Vector2(180, 86.82f);

			GameObject finishCostObj = btnUpgrade.transform.Find("FinishCost").gameObject;
			finishCostObj.SetActive(true);
			Text _upgradeText1 = finishCostObj.transform.Find("CostText").GetComponent<Text>();
			_upgradeText1.text = dilithium.ToString();
		}
		else
		{
			Sprite istCurrencyBtn = ResourceDatabase.Instance().GetSprite("buttonActive");
			btnUpgrade.GetComponent<Image>().sprite = istCurrencyBtn;
			btnUpgrade.interactable = true;
			Text _upgradeText = btnUpgrade.transform.Find("Text").GetComponent<Text>();
			_upgradeText.text = LocalizationManager.Instance.GetText("UI_UPGRADE").ToUpper();
			LocalizationManager.Instance.AddText(_upgradeText, "UI_UPGRADE");
			_upgradeText.alignment = TextAnchor.MiddleCenter;
			_upgradeText.GetComponent<RectTransform>().sizeDelta = new Vector2(280, 86.82f);

			GameObject finishCostObj = btnUpgrade.transform.Find("FinishCost").gameObject;
			finishCostObj.SetActive(false);
		}
	}

    public void DisableRoomOptions()
    {
        gameObject.SetActive(false);
    }

	/// <summary>
	/// Refuses to move the room while any crew whose crew-room parent is this room is still walking
	/// there. Otherwise ShipView starts the move.
	/// </summary>
	public void MoveButtonAction()
	{
		STGameManager.Instance()._bROButtonTapped = true;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_MOVE_CHARACTER);

		List<GameObject> _crewlist = SVPlayerManager.Instance()._crewList;
		for (int i = 0; i < _crewlist.Count; i++)
		{
			SVPlayerStateMachine playerObj = _crewlist[i].GetComponent<SVPlayerStateMachine>();
			if (parentRSM.gameObject == playerObj._crewRoomParent && playerObj.IsCurrentState<SVPlayerStateOnTheWay>())
			{
				PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "Crew is on the way.", "OK", null, false);
				return;
			}
		}
		ShipView.Instance().startRoomMove(parentRSM.gameObject);
	}

	/// <summary>
	/// Rush confirmation handler. Timed states simply get their timer marked complete. An assigned
	/// (producing) room instead starts the hurry recharge cycle and the red-alert effects.
	/// </summary>
	void RushTheTask()
	{
		PopUp.Instance().Destroy();
		if (parentRSM != null)
		{
			//for red severe alert
			SoundManager.Instance().stopMusic();
			SoundManager.Instance().stopAllSounds();
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_RUSH_MENU_APPEAR, false, true);

			if (parentRSM.IsCurrentState<RoomStateConstructing>() || parentRSM.IsCurrentState<RoomStateUpgrade>() || parentRSM.IsCurrentState<RoomStateRepair>() || parentRSM.IsCurrentState<RoomStateTraining>())
			{
				parentRSM._timer.isTimerCompleted = true;
			}
			if (parentRSM.IsCurrentState<RoomStateAssisgned>())
			{
				int remainingTime = 0;
				// A recharge finish time already stored on the room is passed to the new Timer;
				// otherwise 0 is passed.
				if (parentRSM.hurryRechargeFinishTime > 0)
				{
					remainingTime = parentRSM.hurryRechargeFinishTime;
				}
				// Marks the rush wait period and clears _hurryActive, which makes RushButtonAction
				// ignore taps until Update sees the recharge timer finish. The finish time and
				// status are saved through SessionRoomSavedData.
				parentRSM._rushWaitPeriod = true;
				parentRSM._hurryTimer = new Timer(parentRSM.hurryExploitTimer, 121, remainingTime, 0);
				parentRSM._hurryActive = false;
				parentRSM.hurryRechargeFinishTime = parentRSM._hurryTimer.getFinishTime();
				SessionRoomSavedData.Instance().UpdateHurryRechargeFinishTime(parentRSM.code, parentRSM.hurryRechargeFinishTime);
				SessionRoomSavedData.Instance().UpdateHurryActiveStatus(parentRSM.code, parentRSM._hurryActive);
				if (parentRSM.roomAnimationPrefab != null)
				{
					Animator _roomanim = parentRSM.roomAnimationPrefab.GetComponent<Animator>();
					// Room animation runs at 4× speed during the rush.
					_roomanim.speed = 4;
				}
				parentRSM.StartCoroutine(parentRSM.FireAlert());
				parentRSM.StartCoroutine(parentRSM.StartRushAnimationForCharacters());
			}
			Dictionary<string, object> eventValues = new Dictionary<string, object>()
			{
				  {"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel},{"Room_level",parentRSM.upgradeLevelCount}
			};
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.ROOM_HURRY, eventValues);
			//Tutorial check
			if (!MainDriver.Instance().IsShipViewTutorialCompleted())
			{
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_17);
			}
			//transaction events
			STGameManager.Instance().TriggerEconamyTransactionEvents("Room_Hurry_Started", null, 0, 0, 0, 0, null, parentRSM.label);
		}
	}

	/// <summary>
	/// Charges the dilithium through Hud, then marks every affected timer complete: each part of a
	/// multi-tile room that is in a timed or assigned state, or the single room. The analytics
	/// event and economy message depend on the room's current state, with construction as the
	/// default.
	/// </summary>
	void SpeedUpTheTask(int dilithium)
	{
		Hud.Instance().UpdateResources(0, 0, 0, dilithium, true);
		PopUp.Instance().Destroy();

		if (parentRSM != null)
		{
			if (parentRSM.isMultipleRoom)
			{
				List<RoomStateMachine> rooms = ShipView.Instance().getRoomsContainedByMultipleRoom(parentRSM);
				for (int i = 0; i < rooms.Count; i++)
				{
					RoomStateMachine roomInMultipleRoom = rooms[i];
					if (roomInMultipleRoom.IsCurrentState<RoomStateConstructing>() ||
						roomInMultipleRoom.IsCurrentState<RoomStateUpgrade>() ||
						roomInMultipleRoom.IsCurrentState<RoomStateRepair>() ||
						roomInMultipleRoom.IsCurrentState<RoomStateTraining>() ||
						roomInMultipleRoom.IsCurrentState<RoomStateAssisgned>())
					{
						if (roomInMultipleRoom._timer != null)
						{
							roomInMultipleRoom._timer.isTimerCompleted = true;
						}
					}
				}
			}
			else
			{
				if (parentRSM.IsCurrentState<RoomStateConstructing>() ||
						parentRSM.IsCurrentState<RoomStateUpgrade>() ||
						parentRSM.IsCurrentState<RoomStateRepair>() ||
						parentRSM.IsCurrentState<RoomStateTraining>() ||
						parentRSM.IsCurrentState<RoomStateAssisgned>())
				{
					if (parentRSM._timer != null)
					{
						parentRSM._timer.isTimerCompleted = true;
					}
				}
			}


			Dictionary<string, object> eventValues = new Dictionary<string, object>()
			{
				{"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel},{"Dilithium",dilithium}
			};

			STAnalytics.EVENT_NAME e_Name = STAnalytics.EVENT_NAME.ROOM_CONSTRUCTION_SPEEDUP;
			string message = "Room construction completed";
			string analyticsRoomName = parentRSM.label;
			if (parentRSM.IsCurrentState<RoomStateUpgrade>())
			{
				eventValues.Add("Room_level", parentRSM.upgradeLevelCount);
				e_Name = STAnalytics.EVENT_NAME.ROOM_UPGRADE_SPEEDUP;
				message = "Room level Upgraded to " + parentRSM.upgradeLevelCount;
			}
			else if (parentRSM.IsCurrentState<RoomStateRepair>())
			{
				eventValues.Add("Room_level", parentRSM.upgradeLevelCount);
				e_Name = STAnalytics.EVENT_NAME.ROOM_REPAIR_SPEEDUP;
				message = "Room got repaired";
			}
			else if (parentRSM.IsCurrentState<RoomStateTraining>())
			{
				e_Name = STAnalytics.EVENT_NAME.OFFICER_TRAIN_SPEEDUP;
				// Training speed-ups report the officer under training, so SessionOfficerSavedData
				// must return data for that officer.
				SessionOfficerData data = SessionOfficerSavedData.Instance().getOfficerData(parentRSM.officerUnderTraining);
				eventValues.Add("Officer_name", data.label);
				eventValues.Add("Training_type", ((ShipView.TrainingType)data.trainingType).ToString());
				analyticsRoomName = data.label;
				message = LocalizationManager.Instance.GetText("UI_OFFICER") + " " + LocalizationManager.Instance.GetText("ALERT_TRAINING_COMPLETE");
			}
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, e_Name, eventValues);

			//Tutorial check
			if (!MainDriver.Instance().IsShipViewTutorialCompleted())
			{
				//For Tutorial - Flurry Event
				eventValues = new Dictionary<string, object>()
				{
					{"Dilithium",dilithium}
				};
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.SHIP_TUT_13, eventValues);
			}

			//transaction events
			STGameManager.Instance().TriggerEconamyTransactionEvents(
				e_Name.ToString(),
				message,
				-dilithium,
				0,
				0,
				0,
				null,
				analyticsRoomName);
		}
	}

	/// <summary>
	/// Builds the rush popup from a Resources prefab under Hud. It fills in the reward the rush
	/// would give and the success chance, wires its three buttons, and registers the close action
	/// with ExitTheGame.
	/// </summary>
	public void CreateRushPopUp()
	{
		PopUp.Instance().SetPopupExistsStatus(true);
		// Local shadowing the field; every parentRSM below refers to this copy of the same
		// component.
		RoomStateMachine parentRSM = this.parentRSM.GetComponent<RoomStateMachine>();

		// The rush counter (which feeds the success chance) resets once more than Hud's
		// hurryResetTime has passed since the last hurry.
		if (parentRSM.GetCurrentTime() - parentRSM.lastTimeHurry > Hud.Instance().hurryResetTime)
		{
			parentRSM._iRushCounter = 0;
		}

		_popupObject = Instantiate(Resources.Load("Prefabs/ShipView/RushAlertPopUp")) as GameObject;
		_popupObject.name = "RushAlertPopUp";
		_popupObject.transform.SetParent(Hud.Instance().transform, false);
		_popupObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
		_popupObject.transform.localScale = Vector3.one;
		// Tween Pop Up //
		if (TweenAnimationManager.Instance() != null)
		{
			// Child index 1 of the prefab is the panel that tweens in, and later out in
			// RushCloseButtonAction.
			TweenAnimationManager.Instance().PopUpIncoming(_popupObject.transform.GetChild(1).transform, 0.40f);
		}

		//Reset the All resource Icon
		GameObject ResearchIcon = _popupObject.transform.Find("Panel/Resource/#resourceResearchImage").gameObject;
		ResearchIcon.SetActive(false);

		GameObject CommandIcon = _popupObject.transform.Find("Panel/Resource/#resourceCommandImage").gameObject;
		CommandIcon.SetActive(false);

		GameObject PowerIcon = _popupObject.transform.Find("Panel/Resource/#resourcePowerImage").gameObject;
		PowerIcon.SetActive(false);

		GameObject ProbeIcon = _popupObject.transform.Find("Panel/Resource/#resourceProbeImage").gameObject;
		ProbeIcon.SetActive(false);

		Text popupTitleText = _popupObject.transform.Find("Panel/titleText").GetComponent<Text>();
		popupTitleText.text = LocalizationManager.Instance.GetText("UI_RUSH").ToUpper();
		LocalizationManager.Instance.AddText(popupTitleText, "UI_RUSH");

		Text popupDescText = _popupObject.transform.Find("Panel/descText").GetComponent<Text>();
		popupDescText.text = LocalizationManager.Instance.GetText("UI_RUSH_SUCCESS_RATE");
		LocalizationManager.Instance.AddText(popupDescText, "UI_RUSH_SUCCESS_RATE");


		Text SuccessTitle = _popupObject.transform.Find("Panel/Success").GetComponent<Text>();
		SuccessTitle.text = LocalizationManager.Instance.GetText("UI_RUSH_SUCCESS_TITLE");

		Text FailureTitle = _popupObject.transform.Find("Panel/Failure").GetComponent<Text>();
		FailureTitle.text = LocalizationManager.Instance.GetText("UI_RUSH_FAILURE_TITLE");

		RoomDataStruct rds = RoomStore.Instance.roomthumbnailDict[parentRSM.code]._roomData;
		// Boost percentages are reset and then requested again from Ship before the reward is
		// computed, using the same integer formula as SetRoomDescription.
		parentRSM.ResetBoostPercentageValues();
		Ship.Instance().getBoostPercentage(parentRSM);
		//Calculate the hurry success value
		int percentageIncrement = MVController.Instance().getRoomResourceUpgradeIncrementBasedOnLevel(parentRSM.upgradeLevelCount);
		Cost roomProductivity = STGameManager.Instance().getCostWithPercentage(rds.roomRecurringIncome, percentageIncrement, true);

		int sucessvalue = 0;
		string sucessValueSuffix = string.Empty;
		if (parentRSM.GetRoomType() == ShipView.RoomType.ResearchGenRoom)
		{
			sucessvalue = roomProductivity.research;
			if (parentRSM.percentageResearch > 0)
			{
				sucessvalue = sucessvalue + ((sucessvalue * parentRSM.percentageResearch) / 100);
			}
			sucessValueSuffix = " " + LocalizationManager.Instance.GetText("UI_RESEARCH");
		}
		else if (parentRSM.GetRoomType() == ShipView.RoomType.CommandGenRoom)
		{
			sucessvalue = roomProductivity.command;
			if (parentRSM.percentageCommand > 0)
			{
				sucessvalue = sucessvalue + ((sucessvalue * parentRSM.percentageCommand) / 100);
			}
			sucessValueSuffix = " " + LocalizationManager.Instance.GetText("UI_COMMAND");
		}
		else if (parentRSM.GetRoomType() == ShipView.RoomType.PowerGenRoom)
		{
			sucessvalue = roomProductivity.power;
			if (parentRSM.percentagePower > 0)
			{
				sucessvalue = sucessvalue + ((sucessvalue * parentRSM.percentagePower) / 100);
			}
			sucessValueSuffix = " " + LocalizationManager.Instance.GetText("UI_POWER");
		}
		else if (parentRSM.GetRoomType() == ShipView.RoomType.ProbeRoom)
		{
			// Probe rooms show their upgrade level as the probe reward, not an income value.
			sucessvalue = parentRSM.upgradeLevelCount;
			sucessValueSuffix = " " + LocalizationManager.Instance.GetText("PROBE");
		}
		Text SuccessValue = _popupObject.transform.Find("Panel/#sucessValue").GetComponent<Text>();
		if (Hud.Instance().ProductionMultiplierStatus())
		{
			
			// With the production multiplier on, e.g. 150 with index 2 gives 300, so the text
			// reads "150+150(BONUS) …".
			int sucessvaluevalue = sucessvalue * Hud.Instance().productionMultiplierIndex;
			int extraMultiValue = sucessvaluevalue - sucessvalue;
			SuccessValue.text = sucessvalue + "+" + extraMultiValue + "(BONUS)" + sucessValueSuffix + " " + LocalizationManager.Instance.GetText("UI_INSTANTLY").ToUpper();
		}
		else
		{
			SuccessValue.text = sucessvalue + sucessValueSuffix + " " + LocalizationManager.Instance.GetText("UI_INSTANTLY").ToUpper();
		}
		LocalizationManager.Instance.AddText(SuccessValue, "UI_INSTANTLY");
		Text severeAlert = _popupObject.transform.Find("Panel/#redAlertStatus").GetComponent<Text>();
		severeAlert.text = LocalizationManager.Instance.GetText("SV_RED_ALERT").ToUpper();
		LocalizationManager.Instance.AddText(severeAlert, "SV_RED_ALERT");

		// A negative success chance from the calculator is shown as 0%.
		parentRSM._successChancePercentage = parentRSM.SuccessCalulatorForRush(parentRSM._iRushCounter);
		if (parentRSM._successChancePercentage < 0)
		{
			parentRSM._successChancePercentage = 0;
		}
		Text FailureValue = _popupObject.transform.Find("Panel/#sucessRateValue").GetComponent<Text>();
		FailureValue.text = parentRSM._successChancePercentage + "%";

		// Button1 and Button3 only close the popup; Button2 performs the rush and then closes.
		Button btn = _popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() => {
			TweenAnimationManager.Instance().ButtonFeedback(btn.transform, Vector3.one, Vector3.one * 0.80f);
			RushCloseButtonAction();
		});

		Button btn1 = _popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
		Text postveText = btn1.transform.Find("Text").GetComponent<Text>();
		postveText.text = LocalizationManager.Instance.GetText("UI_RUSH").ToUpper();
		LocalizationManager.Instance.AddText(postveText, "UI_RUSH");


		btn1.onClick.RemoveAllListeners();
		btn1.onClick.AddListener(() => {
			TweenAnimationManager.Instance().ButtonFeedback(btn1.transform, Vector3.one, Vector3.one * 0.80f);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			RushTheTask();
			RushCloseButtonAction();
		});

		Button btn2 = _popupObject.transform.Find("Panel/Button3").GetComponent<Button>();
		btn2.onClick.RemoveAllListeners();
		btn2.onClick.AddListener(() => {
			TweenAnimationManager.Instance().ButtonFeedback(btn2.transform, Vector3.one, Vector3.one * 0.80f);
			RushCloseButtonAction();
		});


		//Tutorial Handling for rush.
		if (MainDriver.Instance()._tutManager._tutorialGO != null)
		{
			TutorialStateMachine tutorialSMInstance = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
			if (tutorialSMInstance != null)
			{
				// While the ship-view tutorial is unfinished, Button3 is disabled and the tutorial
				// hand is placed on the Rush button.
				if ((bool)tutorialSMInstance.tutorialFinishState[Const.SCENE.ShipView.ToString()] != true)
				{
					btn2.interactable = false;
					tutorialSMInstance.TutorialHandTapGesture.transform.SetParent(btn1.transform, false);
					tutorialSMInstance.TutorialHandTapGesture.GetComponent<RectTransform>().localPosition = new Vector3(118, 50, 0);
					tutorialSMInstance.TutorialHandTapGesture.SetActive(true);
					tutorialSMInstance.CreateRoomOption(parentRSM, false);
				}
			}
		}

		// Lets the exit/back handling close this popup; RushCloseButtonAction unregisters itself.
		ExitTheGame.Instance().AddActionToList(RushCloseButtonAction);
	}

	/// <summary>
	/// The popup object is deactivated, destroyed and cleared only inside the outgoing tween's
	/// completion callback.
	/// </summary>
	void RushCloseButtonAction()
	{
		ExitTheGame.Instance().RemoveActionFromList(RushCloseButtonAction);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
		if (TweenAnimationManager.Instance() != null)
		{
			// Tween Pop Up //
			TweenAnimationManager.Instance().PopUpOutgoing(_popupObject.transform.GetChild(1).transform, 0.15f, () => {

				_popupObject.gameObject.SetActive(false);
				Destroy(_popupObject);
				_popupObject = null;
			});
		}
		PopUp.Instance().SetPopupExistsStatus(false);
	}

	/// <summary>
	/// Taps are ignored until the hurry has recharged (_hurryActive).
	/// </summary>
	public void RushButtonAction()
	{
		if (parentRSM._hurryActive == false)
		{
			return;
		}

		TweenAnimationManager.Instance().ButtonFeedback(btnRush.transform, Vector3.one, Vector3.one * 0.80f);
		STGameManager.Instance()._bROButtonTapped = true;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
		if (parentRSM != null)
		{
			CreateRushPopUp();
		}

		if (!MainDriver.Instance().IsShipViewTutorialCompleted())
		{
			// Ship tutorial event fired when Rush is tapped; RushTheTask fires SHIP_TUT_17 once
			// the rush is confirmed.
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_16);
		}
	}

	/// <summary>
	/// The single Upgrade button serves four actions, chosen by comparing its current label with
	/// the upper-cased localized words Upgrade, Finish, Repair and Train, in that order; the first
	/// match wins. OnEnable then rebuilds the whole panel.
	/// </summary>
	public void UpgradeAndSpeedUpButtonAction()
	{
		STGameManager.Instance()._bROButtonTapped = true;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);

		if (btnUpgrade.transform.Find("Text").GetComponent<Text>().text.
			Contains(LocalizationManager.Instance.GetText("UI_UPGRADE").ToUpper()))
		{
			UpgradeButtonAction();
		}
		else if (btnUpgrade.transform.Find("Text").GetComponent<Text>().text.
			Contains(LocalizationManager.Instance.GetText("UI_FINISH").ToUpper()))
		{
			SpeedUpButtonAction();
		}
		else if (btnUpgrade.transform.Find("Text").GetComponent<Text>().text.
			Contains(LocalizationManager.Instance.GetText("UI_REPAIR").ToUpper()))
		{
			RepairButtonAction();
		}
		else if (btnUpgrade.transform.Find("Text").GetComponent<Text>().text.
			Contains(LocalizationManager.Instance.GetText("UI_TRAIN_TITLE").ToUpper()))
		{
			TrainButtonAction();
		}
		OnEnable();
	}

	/// <summary>
	/// Checks the player level needed for the next upgrade, prices it, and either opens the
	/// insufficient-resources popup or a confirmation showing current versus next output.
	/// </summary>
	public void UpgradeButtonAction()
	{
		if (parentRSM)
		{
			//Store the reference because we are going to remove the parent reference because of PopUp.
			RoomStateMachine rsm = parentRSM;
			rsmForStoreLinked = rsm;
			// The unlock table is indexed by level - 1, clamped at 0. Level 1 reads entry 0; a
			// level past the table's end returns without any message.
			int index = rsm.upgradeLevelCount - 1;
			if (index < 0)
				index = 0;

			int indexedUpgradeUnlockLevelsValue = 0;
			if (index < parentRSM.upgradeUnlockLevels.Length)
			{
				if (parentRSM.upgradeUnlockLevels != null && parentRSM.upgradeUnlockLevels.Length > 0)
				{
					// Entries are strings parsed with int.Parse, which throws on a non-numeric
					// entry.
					indexedUpgradeUnlockLevelsValue = int.Parse(parentRSM.upgradeUnlockLevels[index]);
				}
			}
			else
			{
				return;
			}

			// Example: entry "5" with player level 4 shows the level-required alert and stops.
			if (indexedUpgradeUnlockLevelsValue > Hud.Instance()._currentLevel)
			{
				PopUP(LocalizationManager.Instance.GetText("ROOM_LEVEL_MESSAGE")
					  + " <color=red>"
					  + LocalizationManager.Instance.GetText("UI_LEVEL") + " "
					  + indexedUpgradeUnlockLevelsValue + "</color> "
					  + LocalizationManager.Instance.GetText("ROOM_UPGRADE_MESSAGE"));
				return;
			}

			// Next level is capped at 3 for the preview and its cost.
			int nextLevel = rsm.upgradeLevelCount + 1;
			if (nextLevel >= 3)
			{
				nextLevel = 3;
			}

			int currPercentageIncrement = MVController.Instance().getRoomUpgradePriceIncrementBasedOnLevel(rsm.upgradeLevelCount);
			Cost currUpgradeCost = STGameManager.Instance().getCostWithPercentage(roomData.roomUpgradeCost, currPercentageIncrement, true);

			int nextPercentageIncrement = MVController.Instance().getRoomUpgradePriceIncrementBasedOnLevel(nextLevel);
			Cost nextUpgradeCost = STGameManager.Instance().getCostWithPercentage(roomData.roomUpgradeCost, nextPercentageIncrement, true);

			_currentUpgradeCostForStoreLinked = currUpgradeCost;
			// The insufficient popup receives dilithium as 0 and calls UpgradeRoomStoreLinked,
			// which relies on the two fields saved just above.
			if (!Hud.Instance().HasEnoughResources(currUpgradeCost.command, currUpgradeCost.research, currUpgradeCost.power, currUpgradeCost.dilithium))
			{
				Hud.Instance().ShowInsufficientResourcePopup(currUpgradeCost.command, currUpgradeCost.research,
					currUpgradeCost.power, 0, UpgradeRoomStoreLinked);
				return;
			}
			int _currentAmount = 0;
			int _currentTime = 0;
			int _nextAmount = 0;
			int _nextTime = 0;
			// Bin rooms preview from roomIncome; every other type previews from
			// roomRecurringIncome.
			Cost roomProductivity = roomData.roomRecurringIncome;
			if (rsm.GetRoomType() == ShipView.RoomType.BinCommandRoom || rsm.GetRoomType() == ShipView.RoomType.BinResearchRoom || rsm.GetRoomType() == ShipView.RoomType.BinPowerRoom)
			{
				roomProductivity = roomData.roomIncome;
			}

			int currPercentageIncrement2 = MVController.Instance().getRoomResourceUpgradeIncrementBasedOnLevel(rsm.upgradeLevelCount);
			Cost currProductivityCost = STGameManager.Instance().getCostWithPercentage(roomProductivity, currPercentageIncrement2, true);

			int nextPercentageIncrement2 = MVController.Instance().getRoomResourceUpgradeIncrementBasedOnLevel(nextLevel);
			Cost nextProductivityCost = STGameManager.Instance().getCostWithPercentage(roomProductivity, nextPercentageIncrement2, true);

			if (rsm.GetRoomType() == ShipView.RoomType.CommandGenRoom || rsm.GetRoomType() == ShipView.RoomType.BinCommandRoom)
			{
				_currentAmount = currProductivityCost.command;
				_currentTime = currProductivityCost.time;

				_nextAmount = nextProductivityCost.command;
				_nextTime = nextProductivityCost.time;
			}
			else if (rsm.GetRoomType() == ShipView.RoomType.ResearchGenRoom || rsm.GetRoomType() == ShipView.RoomType.BinResearchRoom)
			{
				_currentAmount = currProductivityCost.research;
				_currentTime = currProductivityCost.time;

				_nextAmount = nextProductivityCost.research;
				_nextTime = nextProductivityCost.time;
			}
			else if (rsm.GetRoomType() == ShipView.RoomType.PowerGenRoom || rsm.GetRoomType() == ShipView.RoomType.BinPowerRoom)
			{
				_currentAmount = currProductivityCost.power;
				_currentTime = nextProductivityCost.time;

				_nextAmount = nextProductivityCost.power;
				_nextTime = nextProductivityCost.time;
			}
			else if (rsm.GetRoomType() == ShipView.RoomType.UnlockRewardRoom)
			{
				_currentAmount = currProductivityCost.dilithium;
				_currentTime = currUpgradeCost.time;

				_nextAmount = nextProductivityCost.dilithium;
				_nextTime = nextUpgradeCost.time;
			}
			else if (rsm.GetRoomType() == ShipView.RoomType.ProbeRoom)
			{
				_currentAmount = currProductivityCost.probes;
				_currentTime = currUpgradeCost.time;

				_nextAmount = nextProductivityCost.probes;
				_nextTime = nextUpgradeCost.time;
			}

			// A time of 0 drops the "/time min" part, e.g. "Current: 100" as opposed to "Current:
			// 100/60 min".
			string label = LocalizationManager.Instance.GetText("UPGRADE_CONFIRM") + " " + roomData.label + " ?"
				 + "\n\n" + LocalizationManager.Instance.GetText("ROOM_CURRENT") + ": " + _currentAmount + (_currentTime == 0 ? string.Empty : "/" + _currentTime + " " + LocalizationManager.Instance.GetText("TIME_MIN"))
				 + "\n" + LocalizationManager.Instance.GetText("ROOM_NEXT") + ": " + _nextAmount + (_nextTime == 0 ? string.Empty : "/" + _nextTime + " " + LocalizationManager.Instance.GetText("TIME_MIN"));

			PopUp.Instance().CreateResourcePopUp(label,
				currUpgradeCost.command,
				currUpgradeCost.research,
				currUpgradeCost.power, 0);
			GameObject _popup = PopUp.Instance()._popupObject;

			Button yesButton = _popup.transform.Find("Panel/Button1").GetComponent<Button>();
			Button noButton = _popup.transform.Find("Panel/Button2").GetComponent<Button>();

			yesButton.onClick.RemoveAllListeners();
			yesButton.onClick.AddListener(() => {
				TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform, Vector3.one, Vector3.one * 0.80f);
				// With crew already present, the cost is paid at once, production stops and the
				// room enters the upgrade state. With no crew, StartUpgrade pays only if
				// AssignCharacter places a free crew member.
				if (assigedCount > 0)
				{
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
					Hud.Instance().UpdateResources(currUpgradeCost.command, currUpgradeCost.research, currUpgradeCost.power, currUpgradeCost.dilithium, true);
					ShipView.Instance().StopGeneratingResource(rsm);
					rsm.ChangeState<RoomStateUpgrade>();
					PopUp.Instance().Destroy();
					Dictionary<string, object> eventValues = new Dictionary<string, object>()
					{
					{"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel},
					{"Room_level",parentRSM.upgradeLevelCount},
					{"Dilithium",currUpgradeCost.dilithium},
					{"Command",currUpgradeCost.command},{"Research ",currUpgradeCost.research},
					{"Power",currUpgradeCost.power},
					  
					};
					STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.ROOM_UPGRADE, eventValues);
					//transaction events
					STGameManager.Instance().TriggerEconamyTransactionEvents(
						"Room_Upgrade",
						"Stops production and starts upgrade",
						-currUpgradeCost.dilithium,
						-currUpgradeCost.command,
						-currUpgradeCost.research,
						-currUpgradeCost.power,
						null,
						parentRSM.label);
				}
				else
				{
					StartUpgrade(currUpgradeCost);
				}
			});

			noButton.onClick.RemoveAllListeners();
			noButton.onClick.AddListener(() => {
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
				TweenAnimationManager.Instance().ButtonFeedback(noButton.transform, Vector3.one, Vector3.one * 0.80f);
				PopUp.Instance().Destroy();
				// Schedules DestoryLocalRoomoptions by name 0.2 s after the popup closes.
				base.Invoke("DestoryLocalRoomoptions", 0.2f);
			});
			//Added for the Backing PopUp need to Close.
			PopUp.Instance().negativeActionButton = noButton;
		}
	}

	/// <summary>
	/// Replays the confirm path of UpgradeButtonAction using the saved room and cost, for when the
	/// insufficient-resource popup calls back.
	/// </summary>
	void UpgradeRoomStoreLinked()
	{
		if (assigedCount > 0)
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			Hud.Instance().UpdateResources(_currentUpgradeCostForStoreLinked.command, _currentUpgradeCostForStoreLinked.research,
				_currentUpgradeCostForStoreLinked.power, _currentUpgradeCostForStoreLinked.dilithium, true);
			ShipView.Instance().StopGeneratingResource(rsmForStoreLinked);
			rsmForStoreLinked.ChangeState<RoomStateUpgrade>();
			PopUp.Instance().Destroy();
			Dictionary<string, object> eventValues = new Dictionary<string, object>()
					{
					{"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel},
					{"Room_level",parentRSM.upgradeLevelCount},
					{"Dilithium",_currentUpgradeCostForStoreLinked.dilithium},
					{"Command",_currentUpgradeCostForStoreLinked.command},{"Research ",_currentUpgradeCostForStoreLinked.research},
					{"Power",_currentUpgradeCostForStoreLinked.power},
					  
					};
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.ROOM_UPGRADE, eventValues);
			//transaction events
			STGameManager.Instance().TriggerEconamyTransactionEvents(
				"Room_Upgrade",
				"Stops production and starts upgrade",
				-_currentUpgradeCostForStoreLinked.dilithium,
				-_currentUpgradeCostForStoreLinked.command,
				-_currentUpgradeCostForStoreLinked.research,
				-_currentUpgradeCostForStoreLinked.power,
				null,
				parentRSM.label);
		}
		else
		{
			StartUpgrade(_currentUpgradeCostForStoreLinked);
		}
	}

	/// <summary>
	/// The price comes from the timer's remaining time. When dilithium is short, the popup retries
	/// this same method, so the price is worked out again from the time left at that moment.
	/// </summary>
	public void SpeedUpButtonAction()
	{
		if (parentRSM != null)
		{
			RoomStateMachine selectedRSM = parentRSM.GetComponent<RoomStateMachine>();
			int dilithium = 0;

			dilithium = STGameManager.Instance().GetRequiredDilithium(selectedRSM._timer.getRemainingTime(),
																	  Const.Dilithium_Type.ROOM_CONSTRUCTION);

			if (!Hud.Instance().HasEnoughResources(0, 0, 0, dilithium))
			{
				Hud.Instance().ShowInsufficientResourcePopup(0, 0, 0, dilithium, SpeedUpButtonAction);
				return;
			}
			SpeedUpTheTask(dilithium);
		}
	}

	/// <summary>
	/// Integer division of parentRSM's remaining time by Const.TIME_SPEEDUPCOST, with a floor of 1.
	/// Remaining time of 2.5× the constant gives 2; a completed timer gives 1. The roomObj argument
	/// is not read.
	/// </summary>
	public int GetCostOnTimeLeft(RoomStateMachine roomObj)
	{
		int value = 0;
		if (!parentRSM._timer.isTimerCompleted)
		{
			value = parentRSM._timer.getRemainingTime() / Const.TIME_SPEEDUPCOST;
		}

		if (value < 1)
		{
			value = 1;
		}

		return value;
	}

	/// <summary>
	/// Closes the popup, then sends a free crew member to repair, charging the saved repair cost.
	/// The analytics and economy events are logged after that call either way.
	/// </summary>
	void StartRepair()
	{
		PopUp.Instance().Destroy();
		AssignCharacter(ShipView.RoomState.Repair, repairCostForStoreLinked);

		Dictionary<string, object> eventValues = new Dictionary<string, object>()
		{
			{"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel},
			{"Dilithium",repairCostForStoreLinked.dilithium},
			{"Command",repairCostForStoreLinked.command},{"Research ",repairCostForStoreLinked.research},
			{"Power",repairCostForStoreLinked.power},
			  
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.ROOM_REPAIR, eventValues);
		//transaction events
		STGameManager.Instance().TriggerEconamyTransactionEvents(
			"Room_Repair",
			"Repair damaged room",
			-repairCostForStoreLinked.dilithium,
			-repairCostForStoreLinked.command,
			-repairCostForStoreLinked.research,
			-repairCostForStoreLinked.power,
			null,
			parentRSM.label);
	}

	/// <summary>
	/// Opens store tab 1, makes the zoom target tile the clicked room, zooms to it with 15 as the
	/// zoom value, and hides the option buttons while the store is up.
	/// </summary>
	public void TrainButtonAction()
	{
		//The propper position is set by this call.
		Hud.Instance().ShowStore(1);
		ShipView.Instance()._uiManager.filledRoomClicked = ShipView.Instance()._tileToZoom;
		ShipView.Instance().SetTileToZoomForOfficerServiceRoom(ShipView.Instance()._tileToZoom, 15f, false);
		EnableAllButtonObjects(false);
	}

	public void RepairButtonAction()
	{
		if (parentRSM != null)
		{
			// Repair cost is the store's base repair cost scaled by a level-based increment.
			int percentageIncrement = MVController.Instance().getUpgradedRoomRepairCostsBasedOnLevel(parentRSM.upgradeLevelCount);
			Cost upgradedRoomRepairCost = STGameManager.Instance().getCostWithPercentage(roomData.roomRepairCost, percentageIncrement, true);

			repairCostForStoreLinked = upgradedRoomRepairCost;
			if (!Hud.Instance().HasEnoughResources(upgradedRoomRepairCost.command, upgradedRoomRepairCost.research,
				upgradedRoomRepairCost.power, upgradedRoomRepairCost.dilithium))
			{
				// When resources are short, the callback goes straight to StartRepair without
				// showing the confirmation popup.
				Hud.Instance().ShowInsufficientResourcePopup(upgradedRoomRepairCost.command, upgradedRoomRepairCost.research,
					upgradedRoomRepairCost.power, upgradedRoomRepairCost.dilithium, StartRepair);
				return;
			}

			PopUp.Instance().CreateResourcePopUp(LocalizationManager.Instance.GetText("REPAIR_MESSAGE") + " " + parentRSM.label + "?",
				upgradedRoomRepairCost.command,
				upgradedRoomRepairCost.research,
				upgradedRoomRepairCost.power, 0);
			GameObject _popup = PopUp.Instance()._popupObject;

			Button yesButton = _popup.transform.Find("Panel/Button1").GetComponent<Button>();
			Button noButton = _popup.transform.Find("Panel/Button2").GetComponent<Button>();

			yesButton.onClick.RemoveAllListeners();
			yesButton.onClick.AddListener(() => {
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
				TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform, Vector3.one, Vector3.one * 0.80f);
				StartRepair();
			});

			noButton.onClick.RemoveAllListeners();
			noButton.onClick.AddListener(() => {
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
				TweenAnimationManager.Instance().ButtonFeedback(noButton.transform, Vector3.one, Vector3.one * 0.80f);
				PopUp.Instance().Destroy();
			});
			//Added for the Backing PopUp need to Close.
			PopUp.Instance().negativeActionButton = noButton;
		}
	}

	/// <summary>
	/// Places one free crew member in the first part of the room with no working crew, and charges
	/// the cost only then and only if any component is positive. Without an available crew member a
	/// popup message appears; if every part is already staffed, nothing happens.
	/// </summary>
	void AssignCharacter(ShipView.RoomState roomState, Cost cost)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ASSIGN_DONE);
		if (parentRSM != null)
		{
			if (SVPlayerManager.Instance().isCrewAvailable())
			{
				SVPlayerStateMachine freeCrew = SVPlayerManager.Instance().GetFreeCrew();
				if (freeCrew != null)
				{
					List<RoomStateMachine> rooms = ShipView.Instance().getRoomsContainedByMultipleRoom(parentRSM);
					for (int i = 0; i < rooms.Count; i++)
					{
						RoomStateMachine roomInMultipleRoom = rooms[i];
						if (string.IsNullOrEmpty(roomInMultipleRoom.workingCrewCode))
						{
							if (cost.command > 0 || cost.research > 0 || cost.power > 0 || cost.dilithium > 0)
								Hud.Instance().UpdateResources(cost.command, cost.research, cost.power, cost.dilithium, true);
							freeCrew.AssignCharacterToRoom(roomInMultipleRoom, roomState);

							break;
						}
					}
				}
				else
				{
					Hud.Instance().ShowPopUpMsg("SV_CREW_AVAILABILITY");
				}
			}
			else
			{
				Hud.Instance().ShowPopUpMsg("SV_CREW_AVAILABILITY");
			}
		}
	}
	/// <summary>
	/// The status text switches to Assigned before the attempt, and the analytics events are sent
	/// whether or not a crew member was actually placed.
	/// </summary>
	public void AssignButtonAction()
	{
		TweenAnimationManager.Instance().ButtonFeedback(btnAssign.transform, Vector3.one, Vector3.one * 0.80f);
		STGameManager.Instance()._bROButtonTapped = true;

		txtAssigned.text = LocalizationManager.Instance.GetText("UI_ASSIGNED");
		LocalizationManager.Instance.AddText(txtAssigned, "UI_ASSIGNED");

		AssignCharacter(ShipView.RoomState.Idle, Cost.Zero());
		Dictionary<string, object> eventValues = new Dictionary<string, object>()
		{
			{"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel},
			{"Room_level",parentRSM.upgradeLevelCount},
			{"Max_crew",Hud.Instance()._crewTotal},
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.ASSIGN_CREW, eventValues);
		string actionText = "Room Level: " +
			parentRSM.upgradeLevelCount +
			" Max Crew: " +
			Hud.Instance()._crewTotal;

		STGameManager.Instance().TriggerNavActionsEvent(
		  "Room Options",
		  parentRSM.label,
		  actionText,
		  "Ship View",
		  "Crew Assigned");
	}

	/// <summary>
	/// Picks a random crew member: Random.Range with ints excludes the max, so the index is in [0,
	/// assigedCount). The saved assignment entry is cleared, the character is sent back to its crew
	/// room as Idle, and the room is saved.
	/// </summary>
	public void UnAssignButtonAction()
	{
		TweenAnimationManager.Instance().ButtonFeedback(btnUnAssignButton.transform, Vector3.one, Vector3.one * 0.80f);
		STGameManager.Instance()._bROButtonTapped = true;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_UNSELECT_CARD);

		if (assigedCount > 0)
		{
			int index = UnityEngine.Random.Range(0, assigedCount);
			SVPlayerStateMachine character = parentRSM.assignedCharacters[index];
			SessionRoomSavedData.Instance().UpdateAssignedCharacterData(parentRSM.code + "_" + parentRSM.roomID, character.code + "," + parentRSM.imageIndex, false);
			character.AssignCharacterToRoom(character._crewRoomParent.GetComponent<RoomStateMachine>(), ShipView.RoomState.Idle);
			SessionRoomSavedData.Instance().SaveRoomData(parentRSM);

			txtAssigned.text = LocalizationManager.Instance.GetText("UI_UNASSIGN");
			LocalizationManager.Instance.AddText(txtAssigned, "UI_UNASSIGN");
		}
	}

	/// <summary>
	/// Shared by the no-crew upgrade paths. Payment happens inside AssignCharacter; the economy
	/// message reports the target level as upgradeLevelCount + 1.
	/// </summary>
	void StartUpgrade(Cost upgradeCost)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		PopUp.Instance().Destroy();
		AssignCharacter(ShipView.RoomState.Upgrade, upgradeCost);

		Dictionary<string, object> eventValues = new Dictionary<string, object>()
		{
			{"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel},
			{"Room_level",parentRSM.upgradeLevelCount},
			{"Dilithium",upgradeCost.dilithium},
			{"Command",upgradeCost.command},{"Research ",upgradeCost.research},
			{"Power",upgradeCost.power},
			  
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.ROOM_UPGRADE, eventValues);
		//transaction events
		STGameManager.Instance().TriggerEconamyTransactionEvents(
			"Room_Upgrade",
			"Upgrades room level to " + (parentRSM.upgradeLevelCount + 1),
			-upgradeCost.dilithium,
			-upgradeCost.command,
			-upgradeCost.research,
			-upgradeCost.power,
			null,
			parentRSM.label);
	}

	/// <summary>
	/// One-button alert built on PopUp's two-button layout, with Button2 hidden.
	/// </summary>
	public void PopUP(string description)
	{
		PopUp.Instance().CreatePopUp(1, "ALERT_TITLE", description, "OK", string.Empty, string.Empty);
		GameObject _popup = PopUp.Instance()._popupObject;

		Button okButton = _popup.transform.Find("Panel/Button1").GetComponent<Button>();
		_popup.transform.Find("Panel/Button2").gameObject.SetActive(false);

		okButton.onClick.RemoveAllListeners();
		okButton.onClick.AddListener(() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.80f);
			PopUp.Instance().Destroy();
		});
	}

	/// <summary>
	/// Confirmation for destroying the room; Yes runs DeconstructYes and then closes the popup.
	/// </summary>
	public void DeconstructionButtonAction()
	{
		STGameManager.Instance()._bROButtonTapped = true;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_RUSH_FAIL);
		PopUp.Instance().CreatePopUp(2, string.Empty, "CONFIRM_DECONSTRUCTION", "UI_YES", "UI_NO", string.Empty);
		GameObject _popup = PopUp.Instance()._popupObject;

		Button yesButton = _popup.transform.Find("Panel/Button1").GetComponent<Button>();
		Button noButton = _popup.transform.Find("Panel/Button2").GetComponent<Button>();

		yesButton.onClick.RemoveAllListeners();
		yesButton.onClick.AddListener(() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform, Vector3.one, Vector3.one * 0.80f);
			DeconstructYes();
			PopUp.Instance().Destroy();
		});

		noButton.onClick.RemoveAllListeners();
		noButton.onClick.AddListener(() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(noButton.transform, Vector3.one, Vector3.one * 0.80f);
			PopUp.Instance().Destroy();
		});
		//Added for the Backing PopUp need to Close.
		PopUp.Instance().negativeActionButton = noButton;
	}

	/// <summary>
	/// Destroys the room only when it is not constructing, upgrading, assigned, collecting or
	/// training. For a multi-tile room every part gets the destroy state.
	/// </summary>
	public void DeconstructYes()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);

		if (parentRSM != null)
		{
			ShipView.Instance().disableDoor(parentRSM);
			SessionRoomSavedData.Instance().removeRoomPurchased(parentRSM.code);

			if (parentRSM.isMultipleRoom)
			{
				if (!parentRSM.IsCurrentState<RoomStateConstructing>() &&
					!parentRSM.IsCurrentState<RoomStateUpgrade>() &&
					!parentRSM.IsCurrentState<RoomStateAssisgned>() &&
					!parentRSM.IsCurrentState<RoomStateCollection>() &&
					!parentRSM.IsCurrentState<RoomStateTraining>())
				{
					List<RoomStateMachine> rooms = ShipView.Instance().getRoomsContainedByMultipleRoom(parentRSM);
					for (int i = 0; i < rooms.Count; i++)
					{
						RoomStateMachine roomInMultipleRoom = rooms[i];
						roomInMultipleRoom.ChangeState<RoomStateDestroy>();
					}
				}
			}
			else
			{
				if (!parentRSM.IsCurrentState<RoomStateConstructing>() &&
					!parentRSM.IsCurrentState<RoomStateUpgrade>() &&
					!parentRSM.IsCurrentState<RoomStateAssisgned>() &&
					!parentRSM.IsCurrentState<RoomStateCollection>() &&
					!parentRSM.IsCurrentState<RoomStateTraining>())
				{
					parentRSM.ChangeState<RoomStateDestroy>();
				}
			}
		}
	}

	/// <summary>
	/// Acts only on an Idle room: copies its saved data into the inventory, marks it out of the
	/// ship, destroys every part and logs the move.
	/// </summary>
	public void InventoryButtonAction()
	{
		TweenAnimationManager.Instance().ButtonFeedback(btnInventoryButton.transform, Vector3.one, Vector3.one * 0.80f);
		STGameManager.Instance()._bROButtonTapped = true;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);

		ShipView.Instance().disableDoor(parentRSM);

		if (parentRSM.GetRoomState() == ShipView.RoomState.Idle)
		{
			parentRSM.isInShip = false;
			RoomSessionData roomSavedData = SessionRoomSavedData.Instance().getRoomSavedData(parentRSM.code + "_" + parentRSM.roomID);
			SessionRoomSavedData.Instance().addRoomInInventary(roomSavedData);

			if (!parentRSM.IsCurrentState<RoomStateConstructing>() &&
				!parentRSM.IsCurrentState<RoomStateUpgrade>() &&
				!parentRSM.IsCurrentState<RoomStateAssisgned>() &&
				!parentRSM.IsCurrentState<RoomStateCollection>())
			{
				List<RoomStateMachine> rooms = ShipView.Instance().getRoomsContainedByMultipleRoom(parentRSM);
				for (int i = 0; i < rooms.Count; i++)
				{
					RoomStateMachine roomInMultipleRoom = rooms[i];
					roomInMultipleRoom.isInShip = false;
					roomInMultipleRoom.ChangeState<RoomStateDestroy>();
				}
			}

			Dictionary<string, object> eventValues = new Dictionary<string, object>()
			{
				{"Room_name",parentRSM.label},{"Current_level",Hud.Instance()._currentLevel}
			};
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.ROOM_INVENTORY, eventValues);
			STGameManager.Instance().TriggerResourcesEvent(parentRSM.label, parentRSM.code + parentRSM.roomID, 1, "Move room to inventory");
		}
	}


	/// <summary>
	/// Heals through the ship's single static sick bay, not through parentRSM.
	/// </summary>
	public void HealAllButtonAction()
	{
		STGameManager.Instance()._bROButtonTapped = true;
		GameObject sickRoom = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.SickBayRoom);
		Hud.Instance().OfficerHealingSpeedUpPopup(sickRoom.GetComponent<RoomStateMachine>().admittedSickOfficersList);
	}
	/// <summary>
	/// Shows the recharged text and a full gauge when the hurry is ready. Otherwise Update drives
	/// the gauge.
	/// </summary>
	public void HurryInit()
	{
		if (parentRSM != null && parentRSM._hurryActive)
		{
			hurryTimer.text = LocalizationManager.Instance.GetText("HURRY_RECHARGED");
			hurryFill.fillAmount = 1.0f;
		}
	}

	/// <summary>
	/// While the room is assigned and a hurry timer exists, shows the time left and the elapsed
	/// fraction. Example: duration 120 with 30 remaining gives fill 90/120 = 0.75.
	/// </summary>
	void Update()
	{
		if ( parentRSM != null)
		{
			if (parentRSM.IsCurrentState<RoomStateAssisgned>() && parentRSM._hurryTimer != null)
			{
				int remainingTimer = parentRSM._hurryTimer.getRemainingTime();
				hurryTimer.text = new Time_HHMMSS((remainingTimer), true).formattedTime;
				float currentValue = (float)parentRSM._hurryTimer.getDuration() - (float)parentRSM._hurryTimer.getRemainingTime();
				float finalValue = (float)parentRSM._hurryTimer.getDuration();
				hurryFill.fillAmount = currentValue / finalValue;
				// On completion the gauge is filled and the timer is released. Rush becomes
				// interactable only once the ship tutorial is complete. _hurryActive is set true
				// and saved, and HurryInit updates the text.
				if(parentRSM._hurryTimer.isTimerCompleted)
				{
					hurryFill.fillAmount = 1.0f;
					btnRush.interactable = MainDriver.Instance().IsShipViewTutorialCompleted();
					parentRSM.hurryRechargeFinishTime = 0;
					parentRSM._hurryTimer.Destroy();
					parentRSM._hurryTimer = null;
					parentRSM._hurryActive = true;
					HurryInit();
					SessionRoomSavedData.Instance().UpdateHurryActiveStatus(parentRSM.code, parentRSM._hurryActive);
				}
			}
		}
	}
}
