/*
 * Drives part of the heads-up display: it opens the room store on a chosen tab, turns master
 * values into spin-wheel reward amounts, refreshes the notification badges on the HUD buttons,
 * adds storage room capacity to the resource totals, runs the player name and avatar popup, and
 * tracks the probe count with its regeneration timer. The methods read and write fields shared
 * across the partial class, such as the COUNTER_ values, _probeCount and probeTimer.
 * OnGlobalTimerTickEvent polls probeTimer on every tick and calls IncreaseProbeCount when it
 * completes, and that call starts the next timer while the count is below the cap of 5. The
 * methods that change the probe count save it through SessionCommon, and IncreaseProbeCount also
 * re-runs UpdateNotificationCounter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.SceneManagement;
using Facebook.Unity;
public partial class Hud : MonoBehaviour
{
    /// <summary>
    /// Hides the training window and opens the store before choosing a tab. 0 selects command, 1
    /// research, 2 power and 3 other. Any other number leaves the store open on whatever tab it
    /// shows.
    /// </summary>
    public void OpenStoreAndRedirectToSubcategory(int subCategoryNo = 0)
    {
        HideOfficerTrainingWindow();
        ShowStore(0);
        switch (subCategoryNo)
        {
            case 0:
                RoomStore.Instance.CommandButtonAction();
                break;
            case 1:
                RoomStore.Instance.ResearchButtonAction();
                break;
            case 2:
                RoomStore.Instance.PowerButtonAction();
                break;
            case 3:
                RoomStore.Instance.OtherButtonAction();
                break;
        }
    }

    /// <summary>
    /// Recomputes the spin-wheel reward amounts from master values and writes them into the reward
    /// labels. The factor depends on COUNTER_SPIN: up to 1 it is 1, at 2 it is spinRewardValue1,
    /// and from 3 up it is spinRewardValue1 * spinRewardValue2. It is then multiplied by the
    /// paid-spin bonus.
    /// </summary>
    public void SetSpinProbability()
    {
        spinCosttext.text =  mvController.getMasterValueBasedOnKey("DaboWheelPaidSpinCost").ToString();
        spinwheelResetTime = mvController.getMasterValueBasedOnKey("DaboWheelTimer");
        // The increment string must hold at least two comma-separated numbers, or the indexing
        // below throws. Invariant culture makes "1.5" parse the same on every device locale.
        string[] rewardMultiplier = mvController.getStringMasterValueBasedOnKey("DaboWheelPaidRewardIncrement").Split(',');
        spinRewardValue1 = float.Parse(rewardMultiplier[0], System.Globalization.CultureInfo.InvariantCulture);
        spinRewardValue2 = float.Parse(rewardMultiplier[1], System.Globalization.CultureInfo.InvariantCulture);

        // The base reward string must hold six comma-separated integers in the order command,
        // research, power, dilithium, XP, probe. A missing or non-numeric entry throws when it is
        // read below.
        string[] baseValue = mvController.getStringMasterValueBasedOnKey("DaboWheelBaseReward").Split(',');

        float _spinRewardValue = 1;
        // Example: with increments "1.5,2", the third paid spin with a bonus of 1.2 gives 1.5 * 2
        // * 1.2 = 3.6, so a base of 100 becomes 360.
        if (COUNTER_SPIN > 1)
        {
            if (COUNTER_SPIN == 2)
                _spinRewardValue = spinRewardValue1;
            else
                _spinRewardValue = spinRewardValue1 * spinRewardValue2;
        }
        if (isPaidSpin) // bonus percentage applies to paid spin only
            paidSpinBonusPercentage = mvController.getFloatValueBasedOnKey("paidspinbonusmultiplier");
        else
            paidSpinBonusPercentage = 1;

        // The bonus scales the whole factor, so it reaches all six rewards, including on the first
        // spin.
        _spinRewardValue *= paidSpinBonusPercentage;

        //COMMAND
        commandBaseValue = int.Parse(baseValue[0]);
        // Mathf.RoundToInt sends halves to the even integer. For example, 5 * 1.5 = 7.5 gives 8,
        // but 3 * 1.5 = 4.5 gives 4.
        commandBaseValue = Mathf.RoundToInt(commandBaseValue * _spinRewardValue);
        // The same value is shown in two places, so both labels must be written to stay in step.
        commandBaseValueText1.text = commandBaseValue.ToString();
        commandBaseValueText2.text = commandBaseValue.ToString();

        //RESEARCH
        researchBaseValue = int.Parse(baseValue[1]);
        researchBaseValue = Mathf.RoundToInt(researchBaseValue * _spinRewardValue);
        researchBaseValueText1.text = researchBaseValue.ToString();
        researchBaseValueText2.text = researchBaseValue.ToString();

        //POWER
        powerBaseValue = int.Parse(baseValue[2]);
        powerBaseValue = Mathf.RoundToInt(powerBaseValue * _spinRewardValue);
        powerbaseValuetext1.text = powerBaseValue.ToString();
        powerbaseValuetext2.text = powerBaseValue.ToString();

        //DILITHIUM
        dilithiumBaseValue = int.Parse(baseValue[3]);
        dilithiumBaseValue = Mathf.RoundToInt(dilithiumBaseValue * _spinRewardValue);
        dilithiumBaseValueText.text = dilithiumBaseValue.ToString();

        //XP
        xpBasevalue = int.Parse(baseValue[4]);
        xpBasevalue = Mathf.RoundToInt(xpBasevalue * _spinRewardValue);  //XP 
        xpBaseValueText1.text = xpBasevalue.ToString();
        xpBaseValueText2.text = xpBasevalue.ToString();

        //PROBE
        probeBaseValue = int.Parse(baseValue[5]);
        probeBaseValue = Mathf.RoundToInt(probeBaseValue * _spinRewardValue);
        probeBaseValueText.text = probeBaseValue.ToString();
        
    }

    /// <summary>
    /// Sets the visibility and number of each HUD badge from the counters and unvisited lists. It
    /// then sends the counter data to SessionCommon. Last, it hides the badges that tutorial
    /// progress and the fleet level rule out, so these later steps override the earlier ones.
    /// </summary>
    public void UpdateNotificationCounter()
    {
        // When the count is positive and the System scene is active, neither branch runs and the
        // badge keeps its previous state.
        if (COUNTER_SYSTEM > 0)
        {
            if (SceneManager.GetActiveScene().buildIndex != (int)Const.SCENE.System)
            {
                SystemCounter.SetActive(true);
                SystemCounter.transform.Find("SystemCounter").GetComponent<Text>().text = COUNTER_SYSTEM.ToString();
            }
        }
        else if (COUNTER_SYSTEM == 0 || SceneManager.GetActiveScene().buildIndex == (int)Const.SCENE.System)
        {
            // This branch is reached only when the count is not positive, so a negative count is
            // reset to 0 here.
            COUNTER_SYSTEM = 0;
            SystemCounter.SetActive(false);
        }

        // The fleet badge shows how many unlocked ships are still unvisited. In the FleetSetup
        // scene it is left as it is.
        if (listOfUnlockedRoomsNotVisited != null)
        {
            if (listOfUnlockedShipNotVisited.Count > 0)
            {
                if (SceneManager.GetActiveScene().buildIndex != (int)Const.SCENE.FleetSetup)
                {
                    FleetCounter.SetActive(true);
                    FleetCounter.transform.Find("FleetCounter").GetComponent<Text>().text = listOfUnlockedShipNotVisited.Count.ToString();
                }
            }
            else if (listOfUnlockedShipNotVisited.Count == 0)
            {
                FleetCounter.SetActive(false);
            }
        }

        if (listOfUnlockedRoomsNotVisited != null)
        {
            // Room badges show "1" rather than the real number of unvisited rooms.
            if (listOfUnlockedRoomsNotVisited.Count > 0)
            {
                counterOnBuildBtn.SetActive(false);
                ShipViewCounter.SetActive(false);
                ShipViewCounter.transform.Find("ShipViewCounter").GetComponent<Text>().text = (1).ToString();
                // Only in ShipView are unvisited rooms split by store category. A room found in
                // several lists counts only toward the first match in the order command, research,
                // power, other. A room in none of them is not counted.
                if (SceneManager.GetActiveScene().buildIndex == (int)Const.SCENE.ShipView)
                {
                    ShipViewCounter.SetActive(false);
                    // The build-button badge is hidden now and reappears after the coroutine's
                    // default delay of 2.5 seconds.
                    StartCoroutine(ActivateObjWithDelay());
                    int commandCounter = 0;
                    int researchCounter = 0;
                    int powerCounter = 0;
                    int otherCounter = 0;
                    int totalCounter = 0;
					// Without a RoomStore every category count stays 0, which takes the branch
					// that clears the list.
					if (RoomStore.Instance != null)
					{
						for (int i = 0; i < listOfUnlockedRoomsNotVisited.Count; i++)
						{
							if (RoomStore.Instance.listOfCommandRoom.Contains(listOfUnlockedRoomsNotVisited[i]))
							{
								commandCounter++;
							}
							else if (RoomStore.Instance.listOfResearchRoom.Contains(listOfUnlockedRoomsNotVisited[i]))
							{
								researchCounter++;
							}
							else if (RoomStore.Instance.listOfPowerRoom.Contains(listOfUnlockedRoomsNotVisited[i]))
							{
								powerCounter++;
							}
							else if (RoomStore.Instance.listOfOtherRoom.Contains(listOfUnlockedRoomsNotVisited[i]))
							{
								otherCounter++;
							}
						}
					}

                    totalCounter = commandCounter + researchCounter + powerCounter + otherCounter;
                    if (totalCounter > 0)
                    {
                       counterOnBuildBtn.transform.Find("ShipViewCounter").GetComponent<Text>().text = (1).ToString();
                    }
                    else
                    {
                        // Clearing the list makes later calls take the empty-list branch, which
                        // hides every room badge, including the inventory one.
                        listOfUnlockedRoomsNotVisited.Clear();
                        counterOnBuildBtn.SetActive(false);
                        StopCoroutine("ActivateObjWithDelay");
                    }

                    if (commandCounter > 0)
                    {
                        counterOnCommand.transform.Find("Text").GetComponent<Text>().text = (1).ToString();
                        counterOnCommand.SetActive(true);
                    }
                    else
                    {
                        counterOnCommand.SetActive(false);
                    }

                    if (researchCounter > 0)
                    {
                        counterOnResearch.transform.Find("Text").GetComponent<Text>().text = (1).ToString();
                        counterOnResearch.SetActive(true);
                    }
                    else
                    {
                        counterOnResearch.SetActive(false);
                    }

                    if (powerCounter > 0)
                    {
                        counterOnPower.transform.Find("Text").GetComponent<Text>().text = (1).ToString();
                        counterOnPower.SetActive(true);
                    }
                    else
                    {
                        counterOnPower.SetActive(false);
                    }

                    if (otherCounter > 0)
                    {
                        counterOnOther.transform.Find("Text").GetComponent<Text>().text = (1).ToString();
                        counterOnOther.SetActive(true);
                    }
                    else
                    {
                        counterOnOther.SetActive(false);
                    }
                }
                else
                {
                    // Outside ShipView only the ShipView button badge is shown.
                    ShipViewCounter.SetActive(true);
                }
            }
            else if (listOfUnlockedRoomsNotVisited.Count == 0)
            {
                ShipViewCounter.SetActive(false);
                counterOnBuildBtn.SetActive(false);
                counterOnCommand.SetActive(false);
                counterOnResearch.SetActive(false);
                counterOnPower.SetActive(false);
                counterOnOther.SetActive(false);
                counterOnInventory.SetActive(false);
            }
        }

        // The field itself is capped at 1, so the stored quark count is 1 after this call, not
        // only the displayed number.
        if (COUNTER_QUARK > 0)
        {
            if (COUNTER_QUARK > 1)
            {
                COUNTER_QUARK = 1;
            }
            QuarkCounter.SetActive(true);
            QuarkCounter.transform.Find("QuarkCounter").GetComponent<Text>().text = COUNTER_QUARK.ToString();
        }
        else if (COUNTER_QUARK == 0)
        {
            QuarkCounter.SetActive(false);
        }

        // Store, quest and achievement badges show the real count. A negative count matches
        // neither branch and leaves the badge as it was.
        if (COUNTER_STORE > 0)
        {
            StoreCounter.SetActive(true);
            StoreCounter.transform.Find("StoreCounter").GetComponent<Text>().text = COUNTER_STORE.ToString();
        }
        else if (COUNTER_STORE == 0)
        {
            StoreCounter.SetActive(false);
        }

        if (COUNTER_QUEST > 0)
        {
            QuestCounter.SetActive(true);
            QuestCounter.transform.Find("QuestCounter").GetComponent<Text>().text = COUNTER_QUEST.ToString();
        }
        else if (COUNTER_QUEST == 0)
        {
            QuestCounter.SetActive(false);
        }

        if (COUNTER_ACHIEVEMENT > 0)
        {
            AchievementCounter.SetActive(true);
            AchievementCounter.transform.Find("AchievementCounter").GetComponent<Text>().text = COUNTER_ACHIEVEMENT.ToString();
        }
        else if (COUNTER_ACHIEVEMENT == 0)
        {
            AchievementCounter.SetActive(false);
        }

        // This check uses <= 0, so a negative social count hides the badge.
        if (social_counters > 0)
        {
            SocialCounter.SetActive(true);
            SocialCounter.transform.Find("SocialCounter").GetComponent<Text>().text = social_counters.ToString();
        }
        else if (social_counters <= 0)
        {
            SocialCounter.SetActive(false);
        }
        // This runs after the system counter was reset and the quark counter capped, but before
        // the tutorial block below sets COUNTER_SYSTEM to 1.
        SessionCommon.Instance ().UpdateCounterData ();
        // The tutorial value is unboxed to bool, so a missing (null) value throws here.
        if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED")) // if shipview tutotial is not completed . hide all counter
        {
            SocialCounter.SetActive(false);
            QuestCounter.SetActive(false);
            StoreCounter.SetActive(false);
            QuarkCounter.SetActive(false);
            AchievementCounter.SetActive(false);
            // Setting this to 1 makes the next call show the system badge with "1" in any scene
            // except System.
            COUNTER_SYSTEM = 1; //to behave like tutorial  system is complete , 
        }
		if (_currentLevel >= MIN_LVL_TO_FLEET) {
			go_fleetLock.SetActive (false);
		} else if (_currentLevel < MIN_LVL_TO_FLEET) {
			go_fleetLock.SetActive (true);
		}
        
        // && binds tighter than ||, so each scene is paired with its own tutorial check. Scenes
        // are matched here by name via the enum's ToString, while the checks above use build
        // indices.
        if(SceneManager.GetActiveScene().name == Const.SCENE.FleetSetup.ToString()&& !MainDriver.Instance().IsFleetSetupTutorialCompleted() || SceneManager.GetActiveScene().name == Const.SCENE.System.ToString() && !MainDriver.Instance().IsSystemTutorialCompleted()
            || SceneManager.GetActiveScene().name == Const.SCENE.AwayMission.ToString() && !MainDriver.Instance().IsAwayMissionTutorialCompleted() || SceneManager.GetActiveScene().name == Const.SCENE.PvP.ToString() && !MainDriver.Instance().IsPvPTutorialCompleted())
        {
            QuestCounter.SetActive(false);
            AchievementCounter.SetActive(false);
        }
    }

    

    /// <summary>
    /// Waits _time seconds and then sets the build-button badge active or inactive. The defaults
    /// are 2.5 seconds and active.
    /// </summary>
    public IEnumerator ActivateObjWithDelay(float _time = 2.5f, bool enableDisable = true)
    {
        yield return new WaitForSeconds(_time);
        counterOnBuildBtn.SetActive(enableDisable);
    }

    /// <summary>
    /// Does nothing unless bUpdateStorageValues is set. Each total is its base value plus the
    /// summed storage capacity, and the overload is chosen by the enum type. If the game is in
    /// neither kind of ship view, the totals keep their old values, but UpdateHUDData still runs.
    /// </summary>
    public void UpdateAllResourceCapacityOfShipInHUD()
    {
        if (!bUpdateStorageValues)
            return;
        if (MainDriver.Instance().IsInShipView() || MainDriver.Instance().IsInFleetSetUp())
        {
            _commandTotal = BASE_COMMAND_VALUE + GetAllStorageRoomCapacitySumByType(ShipView.RoomType.BinCommandRoom);
            _researchTotal = BASE_RESEARCH_VALUE + GetAllStorageRoomCapacitySumByType(ShipView.RoomType.BinResearchRoom);
            _powerTotal = BASE_POWER_VALUE + GetAllStorageRoomCapacitySumByType(ShipView.RoomType.BinPowerRoom);

        }
        if (MainDriver.Instance().IsInFriendShipView())
        {
            _commandTotal = BASE_COMMAND_VALUE + GetAllStorageRoomCapacitySumByType(FriendShipView.RoomType.BinCommandRoom);
            _researchTotal = BASE_RESEARCH_VALUE + GetAllStorageRoomCapacitySumByType(FriendShipView.RoomType.BinResearchRoom);
            _powerTotal = BASE_POWER_VALUE + GetAllStorageRoomCapacitySumByType(FriendShipView.RoomType.BinPowerRoom);
        }
        UpdateHUDData();
    }

    //  this method will be used to get total sum of specific storage capacities of room
    public int GetAllStorageRoomCapacitySumByType(ShipView.RoomType type)
    {
        // Returns 0 outside ShipView. Rooms that are for sale or under construction add nothing.
        // For example, bins of 500 and 300 plus one under construction sum to 800.
        int storageCap = 0;
        if(MainDriver.Instance().IsInShipView())
        {
            List<RoomStateMachine> roomList = Ship.Instance().GetAllStorageRoomsInShipByType(type);
            for (int i = 0; i < roomList.Count; i++)
            {
                if (roomList[i].roomState == ShipView.RoomState.Sale ||
                    roomList[i].roomState == ShipView.RoomState.Construction)
                    continue;
                storageCap += roomList[i].totalStorageCapacity;
            }
        }
        return storageCap;
    }

    /// <summary>
    /// The friend-ship version adds every storage room whatever its state. It returns 0 outside the
    /// friend ship view.
    /// </summary>
    public int GetAllStorageRoomCapacitySumByType(FriendShipView.RoomType type)
    {
        int storageCap = 0;
        if (MainDriver.Instance().IsInFriendShipView())
        {
            List<FriendRoomStateMachine> roomList = FriendShip.Instance().GetAllStorageRoomsInShipByType(type);
            for (int i = 0; i < roomList.Count; i++)
            {
                storageCap += roomList[i].totalStorageCapacity;
            }
        }
        return storageCap;
    }
    /// <summary>
    /// Builds the name and avatar popup only when none exists, so repeated calls while it is open
    /// do nothing. Child index 1 of the popup is the panel that animates in and out. The current
    /// avatar is preselected with a yellow marker, and its sprite name becomes
    /// _playerProfileImgCode.
    /// </summary>
    public void GetPlayerName()
    {
        if (getPlayerNameGO == null)
        {
            getPlayerNameGO = Instantiate(Resources.Load("Prefabs/Common/GetPlayerName")) as GameObject;
            getPlayerNameGO.transform.SetParent(_instance.transform, false);

            if(TweenAnimationManager.Instance() != null)
            {
                TweenAnimationManager.Instance().PopUpIncoming(getPlayerNameGO.transform.GetChild(1).transform);
            }

            GameObject continueButton = getPlayerNameGO.transform.Find("PopUpBG/Continue").gameObject;
            GameObject closeButton = getPlayerNameGO.transform.Find("PopUpBG/Close Button").gameObject;
            selectedImage = getPlayerNameGO.transform.Find("extraSlot").GetComponent<Image>();
            closeButton.SetActive(true);
            selectedImage.sprite = _avatarImage.sprite;
            GameObject avatarRoot = getPlayerNameGO.transform.Find("PopUpBG/Scroll View/Viewport/Content").gameObject;
            getPlayerNameGO.transform.Find("PopUpBG/Avatar").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_AVATAR");
            Sprite[] m_array = MainDriver.Instance().GetAllOfficerPortraitSpriteArray();
            for (int i = 0; i < m_array.Length; i++)
            {
                GameObject newItem = Instantiate(Resources.Load("Prefabs/Common/AvatarImage") as GameObject);
                newItem.GetComponent<Image>().sprite = m_array[i];
                newItem.transform.SetParent(avatarRoot.transform, false);
                newItem.name = "avatar" + i;
                
                // newItem is declared inside the loop, so each delegate captures its own avatar
                // button rather than the last one made.
                newItem.GetComponent<Button>().onClick.RemoveAllListeners();
                newItem.GetComponent<Button>().onClick.AddListener(
                delegate
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                    ClickedImage(newItem, selectedImage);
                }
                );

                // Avatars are matched to the current picture by sprite name, so two sprites that
                // share a name would both be marked.
                if (selectedImage.sprite != null && m_array[i].name == selectedImage.sprite.name)
                {
                    _playerProfileImgCode = m_array[i].name.ToString();
                    newItem.transform.Find("Image").gameObject.SetActive(true);
                    newItem.transform.Find("Image").GetComponent<Image>().color = Color.yellow;
                }
            }

            getPlayerNameGO.transform.Find("PopUpBG/InputField").GetComponent<InputField>().text = _playerName;

            continueButton.GetComponent<Button>().onClick.RemoveAllListeners();
            // SetPlayerProfile must run before Destroy, because it reads the input field inside
            // the popup. Both run only in the fade-out callback and only when a
            // TweenAnimationManager exists.
            continueButton.GetComponent<Button>().onClick.AddListener(
                    (() =>
                    {
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
                        TweenAnimationManager.Instance().ButtonFeedback(continueButton.transform, Vector3.one, Vector3.one * 0.8f);

                        if (TweenAnimationManager.Instance() != null)
                        {
                            TweenAnimationManager.Instance().PopUpOutgoing(getPlayerNameGO.transform.GetChild(1).transform, 0.15f, () =>
                            {
                                SetPlayerProfile();
                                Destroy(getPlayerNameGO);
                            });
                        }
                    })
                );

            closeButton.GetComponent<Button>().onClick.RemoveAllListeners();
            closeButton.GetComponent<Button>().onClick.AddListener(
                    (() =>
                    {
                        TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
                        ProfileCloseButtonAction();
                    })
                );

            // Registers the close action with ExitTheGame's action list. ProfileCloseButtonAction
            // removes it again when it runs.
            ExitTheGame.Instance().AddActionToList(ProfileCloseButtonAction);
            
        }
    }
    

    /// <summary>
    /// Removes itself from ExitTheGame's list first, so it is not run a second time. It then fades
    /// the popup out and destroys it without saving any edits.
    /// </summary>
    private void ProfileCloseButtonAction()
    {
        ExitTheGame.Instance().RemoveActionFromList(ProfileCloseButtonAction);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        
        
        if (TweenAnimationManager.Instance() != null)
        {
            TweenAnimationManager.Instance().PopUpOutgoing(getPlayerNameGO.transform.GetChild(1).transform, 0.15f, () =>
            {
                Destroy(getPlayerNameGO);
            });
        }
    }

    public void BlackOutBackground(bool shouldBlackout, bool isInvisible = false)
    {
        if (shouldBlackout)
        {
            transform.Find("BlackBG").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("BlackBG").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Has no effect until the PvP tutorial is complete. After that, passing true turns off this
    /// HUD's GraphicRaycaster, so its UI stops taking clicks until false is passed.
    /// </summary>
    public void BlockTouchBackground(bool shouldBlackout)
    {
        if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")) return;    // because PVP is not revealed to player yet
        transform.GetComponent<GraphicRaycaster>().enabled = !shouldBlackout;
    }

    /// <summary>
    /// Moves the selection marker: the previously clicked avatar's marker is hidden, and the
    /// clicked one is shown in green. The clicked sprite is copied into the preview image that
    /// SetPlayerProfile later reads.
    /// </summary>
    public void ClickedImage(GameObject go, Image tempImage)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        if (avatarPrev != null)
        {
            avatarPrev.transform.Find("Image").gameObject.SetActive(false);
        }
        tempImage.sprite = go.GetComponent<Image>().sprite;

        go.transform.Find("Image").gameObject.SetActive(true);
        go.transform.Find("Image").GetComponent<Image>().color = Color.green;

        avatarPrev = go;
    }

    /// <summary>
    /// Reads the name from the input field's displayed Text child. An empty name leaves the old
    /// name and logs no analytics or navigation event. The avatar is taken from the preview image
    /// whenever it has a sprite. Both session values are pushed either way.
    /// </summary>
    public void SetPlayerProfile()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        string _inputText = getPlayerNameGO.transform.Find("PopUpBG/InputField/Text").GetComponent<Text>().text;
        if (!string.IsNullOrEmpty(_inputText))
        {
            _playerName = getPlayerNameGO.transform.Find("PopUpBG/InputField/Text").GetComponent<Text>().text;
            _playerNameText.text = _playerName;
            MainDriver.Instance().playerName = _playerName;

            Dictionary<string, object> data;
            data = new Dictionary<string, object>{ { "Current_level", _currentLevel} };
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.NAME_EDIT, data, false);

            STGameManager.Instance().TriggerNavActionsEvent("Name Edit Screen", null, null, "HUD", "To edit player name or display picture");
        }
        if (selectedImage.sprite != null)
        {
            _avatarImage.sprite = selectedImage.sprite;
            _playerProfileImgCode = _avatarImage.sprite.name;
        }
        SessionCommon.Instance().UpdatePlayerName();
        SessionCommon.Instance().UpdatePlayerProfileCode();
    }

    void Awake()
    {
        // Sets the shared instance and caches child references by fixed paths. A renamed or
        // missing child makes Awake throw at startup.
        _instance = this;
        mvController = MVController.Instance();
        hudBottomPanel = transform.Find("HUD BottomPanel").GetComponent<HUDBottomPanel>();
        roomStorePanelRoot = transform.Find("StorePanelRoot").gameObject;
        roomStorePanel = roomStorePanelRoot.transform.Find("StorePanel").gameObject;
        storepanelAnim = roomStorePanel.GetComponent<Animator> ();
        // The store animator starts in its inactive state, so the store panel opens hidden.
        storepanelAnim.SetInteger ("storeAnimState", (int)STORE_ANIM_CONSTANTS.STORE_INACTIVE_INT);

        pvpShipInfoPanel = transform.Find("PVP_ShipInfoBox").gameObject;
        shipNameText = pvpShipInfoPanel.transform.Find("ShipName").GetComponent<Text>();
        shipHPText = pvpShipInfoPanel.transform.Find("HP/count").GetComponent<Text>();
        shipSPText = pvpShipInfoPanel.transform.Find("SP/count").GetComponent<Text>();
        shipPhaserText = pvpShipInfoPanel.transform.Find("Photons/count").GetComponent<Text>();
        shipPhotonText = pvpShipInfoPanel.transform.Find("Phasers/count").GetComponent<Text>();

        fireAlert = transform.Find("FireAlertPanel").gameObject;
        // The training window starts hidden, so inactive children are searched too.
        trainingOfficerUI = GetComponentInChildren<TrainingOfficerUI>(true);
        specialOfferManager = GetComponentInChildren<SpecialOfferManager>(true);
        if (string.IsNullOrEmpty(countryCode))
        {
            // Starts the country lookup only when no code is known yet. It runs as a coroutine on
            // this HUD.
            StartCoroutine(SKApiHandler.Instance.GetUserCountry());
        }
    }

    /// <summary>
    /// Loads the avatar code from the session. The sprite is replaced only when the code is
    /// non-empty, and the name label always shows the current _playerName.
    /// </summary>
    public void UpdatePlayerProfileImageAndName()
    {
        _playerProfileImgCode = SessionCommon.Instance().GetValue("avatarimagecode").ToString();
        if (!string.IsNullOrEmpty(_playerProfileImgCode))
        {
            _avatarImage.sprite = ResourceDatabase.Instance().GetSprite(_playerProfileImgCode);
        }
        _playerNameText.text = _playerName;
    }

    /// <summary>
    /// Each call starts its own 1.5-second hide coroutine. A timer left over from an earlier call
    /// can therefore hide the panel sooner than 1.5 seconds after a later call.
    /// </summary>
    public void ShowPVPShipInfo(FBShipInfo shipInfo)
    {
        pvpShipInfoPanel.SetActive(true);
        shipNameText.text = shipInfo.shipName;
        shipHPText.text = shipInfo.healthPoints.ToString();
        shipSPText.text = shipInfo.shieldPoints.ToString();
        shipPhaserText.text = shipInfo.phasarPoints.ToString();
        StartCoroutine(HideShipInfoAfterSomeTime());
    }

    IEnumerator HideShipInfoAfterSomeTime()
    {
        yield return new WaitForSeconds(1.5f);
        pvpShipInfoPanel.SetActive(false);
    }

    /// <summary>
    /// Runs on every global timer tick and handles three cases. A completed timer is destroyed and,
    /// below 5 probes, adds one probe, which starts a new timer. At 5 or more, a running timer is
    /// only marked completed, so the next tick removes it and hides the timer text. Otherwise the
    /// tick refreshes the countdown text.
    /// </summary>
    public void OnGlobalTimerTickEvent()
    {
        if (probeTimer != null )
        {
            if (probeTimer.isTimerCompleted)
            {
                probeTimer.Destroy();
                probeTimer = null;
                if (_probeCount < 5)
                {
                    IncreaseProbeCount(1);
                }
                else
                {
                    probeTimerText.gameObject.SetActive(false);
                    probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);
                }
            }
            else if (_probeCount >= 5)
            {
                probeTimer.isTimerCompleted = true;
            }
            else
            {
                // The same countdown feeds the purchase popup when it is open, together with the
                // dilithium price for the remaining time.
                string str = new Time_HHMMSS(probeTimer.getRemainingTime(), true).formattedTime;
                probeTimerText.text = str;

                if (probePurchaseTimer != null)
                {
                    probePurchaseTimer.text = str;
                    updatedProbePurchaseAmount.text = STGameManager.Instance().GetRequiredDilithium(probeTimer.getRemainingTime(), Const.Dilithium_Type.NONE).ToString();
                }
            }
        }
    }

    /// <summary>
    /// Leaves the display untouched during an away mission. It shows the count as "n/5". While a
    /// timer runs, the countdown appears only in the System scene, and the count label moves up 15
    /// units to make room for it.
    /// </summary>
    public void FormatProbeCountAndDisplay()
    {
        if (MainDriver.Instance().IsInAwayMission())
        {
            return;
        }
        probeCountText.text = _probeCount.ToString() + "/" + (5).ToString();
        if (probeTimer != null && probeTimer.getRemainingTime() > 0)
        {
            if (MainDriver.Instance().IsInSystem())
            {
                probeTimerText.gameObject.SetActive(true);
                probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 15f);
            }
            else
            {
                probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);

            }
        }
        else if (MainDriver.Instance().IsInSystem() || MainDriver.Instance().IsInAwayMission())
        {
            probeTimerText.gameObject.SetActive(false);
            probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);
        }
    }

    /// <summary>
    /// Below the cap it starts a fresh timer of ProbrGenerationTime * 60, then adds the probes.
    /// Example: at 4 the count becomes 5 and a timer is still started. The next tick marks it
    /// completed, and the tick after that destroys it. At or above the cap it only removes any
    /// running timer.
    /// </summary>
    public void IncreaseProbeCount(int probeCount = 1)
    {
        if (_probeCount < 5)
        {
            probeTimer = new Timer(ProbrGenerationTime * 60, 1212);
            probeTimerFinishTime = probeTimer.getFinishTime();
            UpdateProbeCount(probeCount, false);
            // On reaching exactly 5, the pending "probes full" notification is cancelled.
            if (_probeCount == 5)
            {
                Utility.cancleNotification(Utility.NOTIFICATION_TYPE.PROBES_FULL);
            }
            probeCountText.text = _probeCount.ToString() + "/" + 5;

            probeTimerText.gameObject.SetActive(true);

            // activeInHierarchy stays false if a parent is inactive. In that case the count label
            // keeps its lower position even after the SetActive above.
            if (probeTimerText.gameObject.activeInHierarchy)
            {
                probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 15f);
            }
            else
            {
                probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);
            }

            if (_probeCount >= 5 && probePurchaseUIScript != null)
            {
                probePurchaseUIScript.UpdateUIIfProbeAreFull();
            }
        }
        else
        {
            if (probeTimer != null)
            {
                probeTimerFinishTime = 0;
                probeTimer.Destroy();
                probeTimer = null;
            }
        }
        // Both branches save the count and refresh the badges.
        SessionCommon.Instance().UpdateProbeCount();
        UpdateNotificationCounter();
    }

    /// <summary>
    /// Adds rewarded probes with no cap. For example, 4 plus a reward of 3 gives 7, shown as "7/5".
    /// At 5 or more, a still-running timer is removed and its notification cancelled.
    /// </summary>
    public void IncreaseProbeCountFromReward(int rewardedProbe)
    {
        _probeCount += rewardedProbe;

        if (_probeCount >= 5)
        {
            if (probeTimer != null && probeTimer.getRemainingTime() > 0)
            {
                Utility.cancleNotification(Utility.NOTIFICATION_TYPE.PROBES_FULL);
                probeTimer.Destroy();
                probeTimer = null;
                probeTimerText.gameObject.SetActive(false);
                probeTimerFinishTime = 0;
            }
        }
        else
        {
            probeTimerText.gameObject.SetActive(true);
        }
        // Sets COUNTER_PROBE to 1 on every reward, whatever the count.
        COUNTER_PROBE = 1;

        probeCountText.text = _probeCount.ToString() + "/" + 5;

        if (probeTimerText.gameObject.activeInHierarchy)
        {
            probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 15f);
        }
        else
        {
            probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);
        }

        if (_probeCount >= 5 && probePurchaseUIScript != null)
        {
            probePurchaseUIScript.UpdateUIIfProbeAreFull();
        }
        SessionCommon.Instance().UpdateProbeCount();
    }

   

    /// <summary>
    /// Only acts when below 5. It sets the count to 5 and clears the finish time, but leaves
    /// probeTimer in place; the tick handler then marks it completed and removes it. COUNTER_PROBE
    /// is set to 1 even when the count was already full.
    /// </summary>
    public void IncreaseProbeCountToFull()
    {
        if (_probeCount < 5)
        {
            Utility.cancleNotification(Utility.NOTIFICATION_TYPE.PROBES_FULL);
            _probeCount = 5;
            probeTimerFinishTime = 0;
            SessionCommon.Instance().UpdateProbeCount();
            probeCountText.text = _probeCount.ToString() + "/" + 5;
            probeTimerText.gameObject.SetActive(false);
            probePurchaseTimer.gameObject.SetActive(false);

            if (probePurchaseUIScript != null)
            {
                probePurchaseUIScript.UpdateUIIfProbeAreFull();
            }
        }
        COUNTER_PROBE = 1;

    }
                
                
}
