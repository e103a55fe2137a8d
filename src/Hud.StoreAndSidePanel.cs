/*
 * Covers the HUD's resource checks and shortfall popup, the free/total crew counter, the
 * right-hand store panel and its room, officer, ship and ship-upgrade sub-panels, the social,
 * quest and achievement windows, timed popup messages, the room-options overlay and resource icons
 * that fly to the HUD bars. The store's open state lives in two places that must agree: the
 * animator integer "storeAnimState" (1 after ShowStore, -1 after DisableStore) and
 * openedPanelType. Opening runs BuildButtonAction or ShipButtonAction, then StorePanelAnim or
 * ShowStore, then setActivePanels, which picks a sub-panel by type 0 to 3. Several actions
 * register a close callback with ExitTheGame, and each registration is paired with a removal in
 * the matching close method.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Facebook.MiniJSON;

public partial class Hud : MonoBehaviour
{
    /// <summary>
    /// Shows only the shortfall for each resource, not the full cost: a command cost of 500 with
    /// 320 collected shows 180, and any cost already covered shows 0. Resources the caller leaves
    /// at the default 0 therefore never show a shortfall.
    /// </summary>
    public void ShowInsufficientResourcePopup(int commandCost = 0, int researchCost = 0, int powerCost = 0, int dilithiumCost = 0, System.Action _callback = null)
    {
        PopUp.Instance().CreateResourcePopUp(
             "ALERT_RESOURCE_DEFICIENCY",
             commandCost > _CollectibleCommand ? commandCost - _CollectibleCommand : 0,
             researchCost > _CollectibleResearch ? researchCost - _CollectibleResearch : 0,
             powerCost > _CollectiblePower ? powerCost - _CollectiblePower : 0,
             dilithiumCost > _CollectibleDilithium ? dilithiumCost - _CollectibleDilithium : 0,
             isPoor: true, _callback: _callback
         );
    }

    /// <summary>
    /// Acts only in the AwayMission scene, where it reports the enemy manager's current enemy as
    /// defeated; in other scenes it does nothing.
    /// </summary>
    public void OnclikButton()
    {
       if(SceneManager.GetActiveScene().name.Equals(Const.SCENE.AwayMission.ToString()))
        {
            EnemyManager.Instance().UpdateEnemiesDefeatCount(EnemyManager.Instance()._currentEnemy);
        }
    }

    /// <summary>
    /// Adds crewCount, which may be negative, to both the free and the total counts, then clamps
    /// free into 0..total. Example: free 2, total 5, crewCount -3 gives free -1, clamped to 0, and
    /// total 2, so the label reads "0/2". The upper clamp runs second, so it decides the result if
    /// the total itself drops below zero.
    /// </summary>
    public void UpdateCrewCountTotal(int crewCount)
    {
        _crewFreeCount = _crewFreeCount + crewCount;
        _crewTotal = _crewTotal + crewCount;
        if (_crewFreeCount <= 0)
        {
            _crewFreeCount = 0;
        }

        if (_crewFreeCount >= _crewTotal)
        {
            _crewFreeCount = _crewTotal;
        }

        crewTotalText.text = _crewFreeCount.ToString() + "/" + _crewTotal;
    }
    /// <summary>
    /// Changes only the free count and leaves the total alone, with the same clamping as
    /// UpdateCrewCountTotal. Example: free 4, total 5, crewCount +3 gives 7, clamped to 5, and the
    /// label reads "5/5".
    /// </summary>
    public void UpdateFreeCrewCount(int crewCount)
    {
       
         _crewFreeCount = _crewFreeCount + crewCount;
        if (_crewFreeCount <= 0)
        {
            _crewFreeCount = 0;
        }

        if (_crewFreeCount >= _crewTotal)
        {
            _crewFreeCount = _crewTotal;
        }

        crewTotalText.text = _crewFreeCount.ToString() + "/" + _crewTotal;
    }

    /// <summary>
    /// A positive dilithium cost makes dilithium the only check, and command, research and power
    /// are ignored. Otherwise those three are each compared with the collected amounts. Example:
    /// (100, 0, 0, 10) with 5 dilithium collected returns false even if command is plentiful.
    /// </summary>
    public bool HasEnoughResources(int command, int research, int power, int dilithium)
    {
        bool result = false;
        //if dilithium value is greater than 0 you can use dilithium to buy the room
        if (dilithium > 0)
        {
            if (dilithium > _CollectibleDilithium)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            if (command > _CollectibleCommand || research > _CollectibleResearch ||
                power > _CollectiblePower)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns false and shows the shortfall popup when HasEnoughResources fails. The callback is
    /// forwarded to the popup only when the caller supplies one.
    /// </summary>
    public bool CheckIfResourceAvailable(Cost requiredCost, System.Action _callback = null)
    {
        if (!HasEnoughResources(requiredCost.command, requiredCost.research, requiredCost.power, requiredCost.dilithium))
        {
            if (_callback == null)
            {
                ShowInsufficientResourcePopup(requiredCost.command, requiredCost.research, requiredCost.power, requiredCost.dilithium);
            }
            else
            {
                ShowInsufficientResourcePopup(requiredCost.command, requiredCost.research, requiredCost.power, requiredCost.dilithium, _callback);
            }
            return false;
        }
        else
            return true;

    }

    #region storepanel

    /// <summary>
    /// Opens the store only when the animator state is -1 (closed by DisableStore) or 0; while it
    /// is 1 the panel is already open and the call is ignored.
    /// </summary>
    public void StorePanelAnim()
    {
        if(storepanelAnim.GetInteger("storeAnimState") == -1 || storepanelAnim.GetInteger("storeAnimState") == 0)
            ShowStore(openedPanelType);
    }

    /// <summary>
    /// The close sound plays before the tutorial check, so a blocked close still gives audio
    /// feedback.
    /// </summary>
    public void CloseStoreButtonAction()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_RIGHT_MENU_CLOSE);
        // While the tutorial for the current scene is unfinished, the store stays open and none of
        // the cleanup below runs.
        if ((MainDriver.Instance().IsInShipView() && !MainDriver.Instance().IsShipViewTutorialCompleted()) || (MainDriver.Instance().IsInFleetSetUp() && !MainDriver.Instance().IsFleetSetupTutorialCompleted()) ||
              (MainDriver.Instance().IsInSystem() && !MainDriver.Instance().IsSystemTutorialCompleted()) || ((MainDriver.Instance().IsInAwayMission() && !MainDriver.Instance().IsAwayMissionTutorialCompleted()) 
            || (MainDriver.Instance().IsInPvP() && !MainDriver.Instance().IsPvPTutorialCompleted())))
        {
            return;
        }

        if (MainDriver.Instance().IsInFleetSetUp())
        {
            SpaceStation.Instance().ResetFleetStation();
        }
        // Also closes the away mission selection panel if it is visible in the system view.
        if (MainDriver.Instance().IsInSystem() && PSectorManager.Instance().AwayMissionSelectionPanel.activeInHierarchy)
        {
            PSectorManager.Instance().AwayMissionSelectionPanel.GetComponent<AwayMissionInfoManager>().AwayMissionPanelCloseButtonAction();
        }

        if (MainDriver.Instance().IsInShipView())
        {
            if (SV_OfficerStorymanager.Instance().engagePopUp != null && SV_OfficerStorymanager.Instance().engagePopUp.activeInHierarchy)
            {
                SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened = false;
                SV_OfficerStorymanager.Instance().engagePopUp.GetComponent<AwayMissionInfoManager>().AwayMissionPanelCloseButtonAction();
            }

            // A zoomed training room is told to return to its normal position.
            if (ShipView.Instance()._tileToZoom != null)
            {
                RoomStateMachine pStateMachine = ShipView.Instance()._tileToZoom.GetComponent<RoomStateMachine>();
                if (pStateMachine.IsTrainingRoom())
                {
                    ShipView.Instance().backToNormalPos = true;
                }
            }

            // Hides the placement indicator on the empty room that was tapped and clears the
            // reference, so a later close does not touch that room again.
            if (ShipView.Instance()._emptyRoomClicked != null)
            {
                RoomStateMachine _roomStateMachine = ShipView.Instance()._emptyRoomClicked.GetComponent<RoomStateMachine>();
                _roomStateMachine.EnableRoomPlaceIndicator(1, 1, false, false);
                ShipView.Instance()._emptyRoomClicked = null;
            }
        }
        DisableStore();
        // DisableStore leaves openedPanelType at -1; resetting it to 0 here means a following
        // BuildButtonAction(0) takes the same-type branch.
        openedPanelType = 0;
    }

    /// <summary>
    /// Opens the store panel of the given type. If the store is open with another type, it closes
    /// and reopens after 0.75 s so the close animation can play first. If the type is the same,
    /// StorePanelAnim reopens it only when it is closed. Room thumbnails re-check their level
    /// unlock on every call.
    /// </summary>
    public void BuildButtonAction(int type)
    {
        if(openedPanelType != type)
        {
            openedPanelType = type;
            if(storepanelAnim.GetInteger("storeAnimState") == -1 || storepanelAnim.GetInteger("storeAnimState") == 0)
                StorePanelAnim();
            else
            {
                // DisableStore sets openedPanelType back to -1, so the type is stored again for
                // the delayed CallStorePanelAnim to read.
                DisableStore();
                openedPanelType = type;
                // Invoke finds the method by its string name, so renaming CallStorePanelAnim
                // silently stops the delayed reopen.
                Invoke("CallStorePanelAnim",0.75f);
            }
        }else
        {
            openedPanelType = type;
            StorePanelAnim();
        }
        foreach (string s in RoomStore.Instance.roomthumbnailDict.Keys)
        {
            RoomThumbnail roomthumbnail = RoomStore.Instance.roomthumbnailDict[s];
            roomthumbnail.unlockBasedOnLevel();
        }
    }

    /// <summary>
    /// Closes the store before opening the social window. Adding the close action to ExitTheGame
    /// lets the exit/back handling close it, and SocialWindowCloseButtonAction removes that entry
    /// again.
    /// </summary>
    public void SocialButtonAction()
    {
        if (MainDriver.Instance().IsInFleetSetUp())
        {
            SpaceStation.Instance().ResetFleetStation();
        }

        DisableStore();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        TweenAnimationManager.Instance().ButtonFeedback(go_SocialButton.transform,Vector3.one, Vector3.one*0.8f);
        ShowSocialWindow(true);
        ExitTheGame.Instance().AddActionToList(SocialWindowCloseButtonAction);
    }
    public void SupportButtonAction()
    {
        TweenAnimationManager.Instance().ButtonFeedback(go_HUD_SupportButton.transform, Vector3.one, Vector3.one * 0.8f);
        ShowSettingPanel(true);
    }

    public void ShowFriendVisitWindow(bool shouldShow)
    {
        friendVisitListPanel.SetActive(shouldShow);
    }

    /// <summary>
    /// Removes the ExitTheGame entry added in SocialButtonAction before hiding, so the window is
    /// not closed a second time later.
    /// </summary>
    public void SocialWindowCloseButtonAction()
    {
        TweenAnimationManager.Instance().ButtonFeedback(socialCloseButton.transform, Vector3.one, Vector3.one * 0.8f);
        ExitTheGame.Instance().RemoveActionFromList(SocialWindowCloseButtonAction);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        ShowSocialWindow(false);
    }

    /// <summary>
    /// Opens the ship store (type 2) straight through ShowStore, skipping the animator-state check
    /// in StorePanelAnim, then recolors each ship's cost text.
    /// </summary>
    public void ShipButtonAction()
    {
        ShowStore(2);
        for (int i = 0; i < ShipStore.Instance().allShipThumbnails.Count; i++)
        {
            ShipThumbnail shipthumbnail = ShipStore.Instance().allShipThumbnails[i];
            shipthumbnail.UpdateCostTextColor();
        }
    }

    public void ProbeButtonAction()
    {
        // Blocked in the AwayMission scene, and in the System scene until the system tutorial flag
        // is saved as completed; the saved value is cast straight to bool.
        if(SceneManager.GetActiveScene().name == Const.SCENE.AwayMission.ToString() || (SceneManager.GetActiveScene().name == Const.SCENE.System.ToString() && (
            bool)TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_KEY.SYSCOMPLETED.ToString())==false))
        {
            return;
        }

        // The speed-up popup is offered only while fewer than 5 probes are held.
        if (_probeCount < 5)
        {
            SpeedUpProbeGenerationPopUp();
        }
    }

    void CallStorePanelAnim()
    {
        StorePanelAnim();
    }

    /// <summary>
    /// Shows the room list with its tab row, selects the command tab, and hides the officer, ship,
    /// upgrade and inventory lists.
    /// </summary>
    public void EnableRoomStore()
    {
        RoomStore.Instance._officersScrollPanel.SetActive(false);
        RoomStore.Instance._shipScrollPanel.SetActive(false);
        RoomStore.Instance._shipUpgradeScrollPanel.SetActive(false);
        RoomStore.Instance._tabHolderObj.SetActive(true);
        RoomStore.Instance._roomsScrollPanel.SetActive(true);
        RoomStore.Instance._inventoryRoomsScrollPanel.SetActive(false);
        RoomStore.Instance._inventoryShipsScrollPanel.SetActive(false);

        RoomStore.Instance.CommandButtonAction();
        // The inventory tab is switched on here and then set again below from the saved inventory
        // count, so the second setting wins.
        RoomStore.Instance._tabHolderObj.transform.Find("InventoryTab").gameObject.SetActive(true);
        RoomStore.Instance._tabHolderObj.transform.Find("CommandTab").gameObject.SetActive(true);
        RoomStore.Instance._tabHolderObj.transform.Find("ResearchTab").gameObject.SetActive(true);
        RoomStore.Instance._tabHolderObj.transform.Find("PowerTab").gameObject.SetActive(true);
        RoomStore.Instance._tabHolderObj.transform.Find("OtherTab").gameObject.SetActive(true);

        // Hides the inventory tab when no rooms are saved in inventory.
        if(SessionRoomSavedData.Instance().inventoryRoomsSaveData.Count==0)
        {
            RoomStore.Instance._tabHolderObj.transform.Find("InventoryTab").gameObject.SetActive(false);
        }else
        {
            RoomStore.Instance._tabHolderObj.transform.Find("InventoryTab").gameObject.SetActive(true);
        }

        // Ship tabs share the same tab row, so they are hidden while rooms are shown.
        RoomStore.Instance._tabHolderObj.transform.Find("ShipTab").gameObject.SetActive(false);
        RoomStore.Instance._tabHolderObj.transform.Find("ShipInventoryTab").gameObject.SetActive(false);

        // Each room thumbnail refreshes so its displayed state matches the current data.
        foreach (string s in RoomStore.Instance.roomthumbnailDict.Keys)
        {
            RoomThumbnail roomthumbnail = RoomStore.Instance.roomthumbnailDict[s];
            roomthumbnail.Refresh();
        }
    }

    /// <summary>
    /// Refreshes officer entries with isStoreOpen false, hides the tab row, and builds the officer
    /// list with sort index 0, the same index sortByName uses.
    /// </summary>
    public void EnableOfficerStore()
    {
        RefreshOfficerStore(false);
        RoomStore.Instance._officersScrollPanel.SetActive(true);
        RoomStore.Instance._shipScrollPanel.SetActive(false);
        RoomStore.Instance._tabHolderObj.SetActive(false);
        RoomStore.Instance._roomsScrollPanel.SetActive(false);
        RoomStore.Instance._inventoryRoomsScrollPanel.SetActive(false);
        RoomStore.Instance._shipUpgradeScrollPanel.SetActive(false);
        RoomStore.Instance._inventoryShipsScrollPanel.SetActive(false);
        RoomStore.Instance.createOfficerFor_OfficerShopPanel(0);
    }

    /// <summary>
    /// Passes isStoreOpen to every entry in officerStatsList; an empty list refreshes nothing.
    /// </summary>
    public void RefreshOfficerStore(bool isStoreOpen = false)
    {
        for (int i = 0; i < RoomStore.Instance.officerStatsList.Count; i++)
        {
            RoomStore.Instance.officerStatsList[i].Refresh(isStoreOpen);
        }
    }

    /// <summary>
    /// Shows the ship list and the shared tab row, hides the room tabs and shows ShipTab, which
    /// comes after the ship store has refreshed.
    /// </summary>
    public void EnableShipStore()
    {
        RoomStore.Instance._officersScrollPanel.SetActive(false);
        RoomStore.Instance._shipScrollPanel.SetActive(true);
        RoomStore.Instance._tabHolderObj.SetActive(true);
        RoomStore.Instance._roomsScrollPanel.SetActive(false);
        RoomStore.Instance._inventoryRoomsScrollPanel.SetActive(false);
        RoomStore.Instance._shipUpgradeScrollPanel.SetActive(false);
        RoomStore.Instance.ShipButtonAction();

        RoomStore.Instance._tabHolderObj.transform.Find("InventoryTab").gameObject.SetActive(false);
        RoomStore.Instance._tabHolderObj.transform.Find("CommandTab").gameObject.SetActive(false);
        RoomStore.Instance._tabHolderObj.transform.Find("ResearchTab").gameObject.SetActive(false);
        RoomStore.Instance._tabHolderObj.transform.Find("PowerTab").gameObject.SetActive(false);
        RoomStore.Instance._tabHolderObj.transform.Find("OtherTab").gameObject.SetActive(false);
        ShipStore.Instance().EnableOrDisableShipHanger();
        ShipStore.Instance().RefreshShipStoreOnOpen();
        RoomStore.Instance._tabHolderObj.transform.Find("ShipTab").gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the tab row and the other lists. Upgrade info is built only when a ShipUpgradeStore
    /// instance exists.
    /// </summary>
    public void EnableShipUpgradeStore()
    {
        RoomStore.Instance._officersScrollPanel.SetActive(false);
        RoomStore.Instance._shipScrollPanel.SetActive(false);
        RoomStore.Instance._tabHolderObj.SetActive(false);
        RoomStore.Instance._roomsScrollPanel.SetActive(false);
        RoomStore.Instance._inventoryRoomsScrollPanel.SetActive(false);
        RoomStore.Instance._shipUpgradeScrollPanel.SetActive(true);

        RoomStore.Instance._tabHolderObj.transform.Find("ShipTab").gameObject.SetActive(false);
        RoomStore.Instance._tabHolderObj.transform.Find("ShipInventoryTab").gameObject.SetActive(false);
        if (ShipUpgradeStore.Instance() != null)
        {
            ShipUpgradeStore.Instance().InitializeShipUpgradeInfo();
        }
    }

    /// <summary>
    /// Registers DisableStore with ExitTheGame and hides the side buttons before choosing a
    /// sub-panel. A type outside 0 to 3 changes no panels but still leaves the side buttons hidden.
    /// </summary>
    public void setActivePanels(int type)
    {
        ExitTheGame.Instance().AddActionToList(DisableStore);
        DisableSideButtonPanel();
        switch (type)
        {
            case 0:
                EnableRoomStore();
                break;
            case 1:
                EnableOfficerStore();
                break;
            case 2:
                EnableShipStore();
                break;
            case 3:
                EnableShipUpgradeStore();
                break;
        }
    }
    private void DisableSideButtonPanel()
    {
        go_SideButtonPanel.EnableOrDisableSideButtonPanel(false);
    }
    private void EnableSideButtonPanel()
    {
        go_SideButtonPanel.EnableOrDisableSideButtonPanel(true);
    }

    /// <summary>
    /// BlackBG is toggled at once. On show, the scale is reset to one before the 0.4 s pop-in. On
    /// hide, the screen is deactivated only in the 0.15 s tween's completion callback, so without a
    /// TweenAnimationManager the screen stays active while BlackBG is off.
    /// </summary>
    public void ShowSocialWindow(bool shouldShow)
    {
        transform.Find("BlackBG").gameObject.SetActive(shouldShow);
        if (shouldShow)
        {
            socialActivityScreen.gameObject.SetActive(shouldShow);
            socialActivityScreen.transform.localScale = Vector2.one;
            if (TweenAnimationManager.Instance())
            {
                TweenAnimationManager.Instance().PopUpIncoming(socialActivityScreen.transform, 0.4f);
            }
        }
        else
        {
            if (TweenAnimationManager.Instance())
            {
                TweenAnimationManager.Instance().PopUpOutgoing(socialActivityScreen.transform, 0.15f, () =>
                {
                    socialActivityScreen.gameObject.SetActive(shouldShow);
                });
            }
        }
    }

    /// <summary>
    /// DisableStore runs first to reset the panels and drop the ExitTheGame entry. The animator is
    /// then set to 1, and setActivePanels adds the entry again, so the back action is registered
    /// only once.
    /// </summary>
    public void ShowStore(int type = 0)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_RIGHT_MENU_OPEN);
        DisableStore();
        UpdateNotificationCounter();
        storepanelAnim.SetInteger("storeAnimState", 1);
        setActivePanels(type);
    }

    /// <summary>
    /// Restores the side buttons and marks the store closed with -1 in both openedPanelType and the
    /// animator, which lets StorePanelAnim open it again.
    /// </summary>
    public void DisableStore()
    {
        EnableSideButtonPanel();
        openedPanelType = -1;
        storepanelAnim.SetInteger("storeAnimState", -1);
        RoomStore.Instance.CloseInfoPanel();
        RoomStore.Instance.ResetOfficerPanel();
        ShipStore.Instance().ResetShipStoreScroll();
        ExitTheGame.Instance().RemoveActionFromList(DisableStore);
    }

    public void EnableStoreObject(bool enable)
    {
        roomStorePanel.SetActive(enable);
    }
    #endregion

    public void ShowAchievements()
    {
        BlackOutBackground(true);
        DisableStore();
        AchievementManager.Instance().OpenAchievementPopUpPanel();
        TweenAnimationManager.Instance().ButtonFeedback(go_AchievementsButton.transform, Vector3.one, Vector3.one * 0.8f);
    }

    /// <summary>
    /// Resets the fleet station in fleet setup and closes the store before opening quests. If the
    /// ship-view tutorial is unfinished, a tutorial step event is also sent.
    /// </summary>
    public void ShowQuests()
    {
        if (MainDriver.Instance().IsInFleetSetUp())
        {
            SpaceStation.Instance().ResetFleetStation();
        }

        BlackOutBackground(true);
        DisableStore();
        QuestManager.Instance().openQuestPopUpPanel();
        if(!MainDriver.Instance().IsShipViewTutorialCompleted())
             STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_27);
        TweenAnimationManager.Instance().ButtonFeedback(go_QuestButton.transform, Vector3.one, Vector3.one * 0.8f);
    }

    /// <summary>
    /// Cancelling the pending DisablePopUpMsg gives a new message its full display time instead of
    /// ending when an earlier one expires.
    /// </summary>
    public void ShowPopUpMsg(string textToShow_key, float time, Color outerColor)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        CancelInvoke("DisablePopUpMsg");
        popupMsgGO.SetActive(true);
        string text = LocalizationManager.Instance.GetText(textToShow_key);
        Text textComponent = popupMsgGO.transform.Find("Text").GetComponent<Text>();
        // An empty or null localized text is assigned as it is; otherwise the text is set and the
        // component is registered with LocalizationManager under its key.
        if (string.IsNullOrEmpty(text))
            textComponent.text = text;
        else
        {
            textComponent.text = LocalizationManager.Instance.GetText(textToShow_key);
            LocalizationManager.Instance.AddText(textComponent, textToShow_key);
        }
        // The same color tints both the text and the background image.
        textComponent.color = outerColor;
		popupMsgGO.GetComponent<Image>().color = outerColor;
        Invoke("DisablePopUpMsg", time);
    }

    /// <summary>
    /// Coroutine that shows the popup after time seconds and hides it after a further duration; it
    /// reuses whatever text the popup already holds.
    /// </summary>
    IEnumerator delayForPopUpMsg(float time, float duration)
    {
        yield return new WaitForSeconds(time);
        popupMsgGO.SetActive(true);
        Invoke("DisablePopUpMsg", duration);
    }

    public void DisablePopUpMsg()
    {
        if(popupMsgGO != null)
        popupMsgGO.SetActive(false);
    }

    /// <summary>
    /// Highlights the name tab, dims the others and rebuilds the officer list; sortByJob and
    /// sortBySkill below do the same with indices 1 and 2.
    /// </summary>
    public void sortByName()
    {
        TweenAnimationManager.Instance().ButtonFeedback(sortByNameGO.transform, Vector3.one, Vector3.one * 0.8f);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        RoomStore.Instance.nameSortButton.GetComponent<Image>().sprite = officerPanelActiveTabSprite;
        RoomStore.Instance.jobSortButton.GetComponent<Image>().sprite = officerPanelInactiveTabSprite;
        RoomStore.Instance.skillSortButton.GetComponent<Image>().sprite = officerPanelInactiveTabSprite;
        RoomStore.Instance.createOfficerFor_OfficerShopPanel(0);
    }

    public void sortByJob()
    {
        TweenAnimationManager.Instance().ButtonFeedback(sortByJobGO.transform, Vector3.one, Vector3.one * 0.8f);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        RoomStore.Instance.nameSortButton.GetComponent<Image>().sprite = officerPanelInactiveTabSprite;
        RoomStore.Instance.jobSortButton.GetComponent<Image>().sprite = officerPanelActiveTabSprite;
        RoomStore.Instance.skillSortButton.GetComponent<Image>().sprite = officerPanelInactiveTabSprite;
        RoomStore.Instance.createOfficerFor_OfficerShopPanel(1);
    }

    public void sortBySkill()
    {
        TweenAnimationManager.Instance().ButtonFeedback(sortBySkillGO.transform, Vector3.one, Vector3.one * 0.8f);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        RoomStore.Instance.nameSortButton.GetComponent<Image>().sprite = officerPanelInactiveTabSprite;
        RoomStore.Instance.jobSortButton.GetComponent<Image>().sprite = officerPanelInactiveTabSprite;
        RoomStore.Instance.skillSortButton.GetComponent<Image>().sprite = officerPanelActiveTabSprite;
        RoomStore.Instance.createOfficerFor_OfficerShopPanel(2);
    }

    /// <summary>
    /// Sets every object in the array to enable, then re-applies the level rules for the social and
    /// achievement buttons, so those two follow the player level rather than this call.
    /// </summary>
    public void EnableOrDisableGameobjects(GameObject[] goArray, bool enable)
    {
        if (goArray != null && goArray.Length > 0)
        {
            for (int i = 0; i < goArray.Length; i++)
            {
                goArray[i].SetActive(enable);
            }
        }

        if (go_SocialButton != null)
        {
            SocialButtonAsPerPlayerLevelRequired();
        }
        if (go_AchievementsButton != null)
        {
            AchievementButtonAsPerPlayerLevelRequired();
        }
        goArray = null;
    }

	/// <summary>
	/// When shown, the HUD canvas renders through the "Main CameraFG" camera at sorting order 0.
	/// When hidden, it goes back to overlay mode at sorting order 30001 and the officer details are
	/// hidden.
	/// </summary>
	public void ShowShipOption(bool shouldShow)
	{
		shipOptionpanel.SetActive(shouldShow);
        //hud sorting layer functionality
        if (!shouldShow)
        {
            if (shipOption.officerDetails != null)
            {
                shipOption.officerDetails.gameObject.SetActive(false);
            }
        }
		if (shouldShow)
		{
			GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			GetComponent<Canvas>().worldCamera = GameObject.Find("Main CameraFG").GetComponent<Camera>();
            GetComponent<Canvas>().sortingOrder = 0;
        }
		else
		{
			GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            //hud sorting layer functionality
            GetComponent<Canvas>().sortingOrder = 30001;
		}
	}

    /// <summary>
    /// Blocks ShowRoomOptions for delay seconds; the flag is cleared by a string-named Invoke of
    /// ResetMultiTouchForDelay.
    /// </summary>
    public void AvoidTouchRoomOptionForDelay(float delay)
    {
        isMultiTouchForDelay = true;
        Invoke("ResetMultiTouchForDelay", delay);
    }
    void ResetMultiTouchForDelay()
    {
        isMultiTouchForDelay = false;
    }

    /// <summary>
    /// While the touch delay is active the call is ignored. Hiding clears the ship blackout.
    /// Without a room the panel is only toggled.
    /// </summary>
    public void ShowRoomOptions(bool show, RoomStateMachine rsm = null)
    {
        if (isMultiTouchForDelay) return;

        go_RoomOptionsPanel.SetActive(show);

        if(!show)
        {
            ShipView.Instance().BlackoutShip(Color.clear);
        }

        if (rsm == null)
        {
            return;
        }

        RectTransform roomActionRT = go_RoomOptionsPanel.transform.Find("Panel").GetComponent<RectTransform>();

        Vector3 screenPos = rsm.transform.position;

        // Multi-room sizes use multiplier entry 0. A 1x1 room uses entry 1 with x and y swapped, x
        // for height and y for width.
        float offsetX = rsm.multiRoomWidth * roomSizeOffsetMultiplier[0].x;
        float offsetY = rsm.multiRoomHeight * roomSizeOffsetMultiplier[0].y;

        if (rsm.multiRoomWidth == 1 && rsm.multiRoomHeight == 1)
        {
            offsetY = rsm.multiRoomHeight * roomSizeOffsetMultiplier[1].x;
            offsetX = rsm.multiRoomWidth * roomSizeOffsetMultiplier[1].y;
        }

        // Width comes from the screen distance between the projected top corners, and height from
        // the top-left corner down to the room's origin.
        Vector3 topRight = Camera.main.WorldToScreenPoint(new Vector3(screenPos.x + offsetX, screenPos.y + offsetY, screenPos.z));
        Vector3 refresh = Camera.main.WorldToScreenPoint(screenPos);

        Vector3 topLeft = Camera.main.WorldToScreenPoint(new Vector3(screenPos.x, screenPos.y + offsetY, screenPos.z));

        float width = Mathf.Abs(topLeft.x - topRight.x);
        float height = Mathf.Abs(topLeft.y - refresh.y);

        // Converts screen pixels to canvas units: a 300 px width on a HUD scaled 0.5 gives 600.
        roomActionRT.sizeDelta = new Vector2(width, height) * (1 / transform.localScale.x);

        // Sickbay and training rooms use fixed horizontal offsets that differ from other rooms;
        // the vertical offset is 13 in every case.
        if (rsm.IsSickbayRoom())
        {
            roomActionRT.anchoredPosition = new Vector2(-190, 13);
        }
        else if (rsm.IsTrainingRoom())
        {
            roomActionRT.anchoredPosition = new Vector2(-70, 13);
        }
        else
        {
            roomActionRT.anchoredPosition = new Vector2(4, 13);
        }
    }

    /// <summary>
    /// Debug helpers: adds 100 XP here, or 4000 of each resource below, and then refreshes the HUD.
    /// </summary>
    public void CheatIncreaseXP()
    {
        UpdateRewardsXP(100);
        UpdateHUDData();
    }

    public void CheatIncreaseResource()
    {
        UpdateResources(4000, 4000, 4000, 4000);
        UpdateHUDData();
    }

    /// <summary>
    /// Stores a room type and amount; UpdateTempDataToHud applies them later.
    /// </summary>
    public void SaveTempDataOfResorces(ShipView.RoomType _tempRoomType, int quantity)
    {
        tempRoomType = _tempRoomType;
        tempQuantity = quantity;
    }
    /// <summary>
    /// Only the command, research and power generator rooms add the stored amount to their
    /// resource; any other stored type changes nothing.
    /// </summary>
    void UpdateTempDataToHud()
    {
        switch (tempRoomType)
        {
            case ShipView.RoomType.CommandGenRoom:
                UpdateResources(tempQuantity, 0, 0, 0);
                break;
            case ShipView.RoomType.ResearchGenRoom:
                UpdateResources(0, tempQuantity, 0, 0);
                break;
            case ShipView.RoomType.PowerGenRoom:
                UpdateResources(0, 0, tempQuantity, 0);
                break;
        }
    }

    /// <summary>
    /// Chooses the icon prefab, target bar and resource type from the room type. Any other room
    /// type keeps the command prefab with no target, so no flight starts.
    /// </summary>
    public void MoveResourceIconToHUD(ShipView.RoomType collectionType, Vector3 pos)
    {
        pos.z = 0;
        GameObject destObj = null;
        ShipView.RESOURCE type = ShipView.RESOURCE.NONE;
        string path = "ResourceFlyCommand";
        if (collectionType == ShipView.RoomType.CommandGenRoom)
        {
            path = "ResourceFlyCommand";
            destObj = _commandBar.gameObject;
            type = ShipView.RESOURCE.COMMAND;
        }
        else if (collectionType == ShipView.RoomType.ResearchGenRoom)
        {
            path = "ResourceFlyResearch";
            destObj = _researchBar.gameObject;
            type = ShipView.RESOURCE.RESEARCH;
        }
        else if (collectionType == ShipView.RoomType.PowerGenRoom)
        {
            path = "ResourceFlyPower";
            destObj = _powerBar.gameObject;
            type = ShipView.RESOURCE.POWER;
        }
        else if (collectionType == ShipView.RoomType.BoostDilithiumRoom)
        {
            path = "ResourceFlyDilithium";
            destObj = DilithiumCountText.gameObject;
            type = ShipView.RESOURCE.DILITHIUM;
        }
        else if(collectionType == ShipView.RoomType.ProbeRoom)
        {
            path = "Probe";
            destObj = probeButtonObject;
            type = ShipView.RESOURCE.PROBE;
        }

        GameObject iconToMove = Instantiate(Resources.Load("Prefabs/Common/" + path)) as GameObject;
        // Scales the icon with the main camera's orthographic size, so it looks the same size at
        // any zoom.
        iconToMove.transform.localScale = Vector3.one * Camera.main.orthographicSize / 2;
        iconToMove.transform.position = pos;
        if (TweenAnimationManager.Instance() != null && destObj != null)
        {
            // The fly camera copies the main camera's size and position, so ScreenToWorldPoint
            // maps the HUD target, read as screen coordinates, into the same world space the icon
            // moves in.
            Camera cam = FlyResourceCamera;
            cam.enabled = true;
            cam.orthographicSize = Camera.main.orthographicSize;
            cam.transform.position = Camera.main.transform.position;
            // The destination is the "flysourcedestinationObj" child of the target's parent, and
            // that parent is what gets bumped on arrival.
            destObj = destObj.transform.parent.Find("flysourcedestinationObj").gameObject;
            Vector3 destPosition = destObj.transform.position;
            destPosition = cam.ScreenToWorldPoint(destPosition);
            // After 1.5 s the icon is destroyed, the resource animation plays, the HUD data
            // refreshes and the bar bumps.
            TweenAnimationManager.Instance().MoveObjectToTarget(iconToMove.transform, destPosition, 1.5f, () =>
            {
                Destroy(iconToMove);
                TweenAnimationManager.Instance().MoveObjectToResourceAnimation(type);
                UpdateHUDData();
                TweenAnimationManager.Instance().LoopBump(destObj.transform.parent, false, Vector3.one, Vector3.one * 0.8f);
            }, 0);
        }

        // The FlyResources layer is set in the same frame the flight starts.
        iconToMove.layer = LayerMask.NameToLayer("FlyResources");
    }
}
