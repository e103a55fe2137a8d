/*
 * Keeps the probe counter on the top HUD and its purchase flows, and rewires the shared HUD each
 * time Unity loads a scene. Spending a probe starts a regeneration timer when none exists. The
 * purchase popup attaches two button handlers that check dilithium and then refill one probe or
 * all of them through the speed-up and fill methods. OnLevelWasLoaded branches on the scene index,
 * closes popups and stores, swaps the bottom-panel button listeners for scene-specific actions and
 * picks which side buttons show. The ship-view button actions save session data and unload asset
 * bundles before moving on, downloading the planet bundle first when it is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/**
 * Hud class will have all the logics related to toolbar panel that stays on top of screen everytime
 */
public partial class Hud : MonoBehaviour
{
    #region----------------------------------------------PROBE---------------------------------------------------------

    /// <summary>
    /// this function decreases the probe count
    /// </summary>
    public void DecreaseProbeCount()
    {
        // The count is clamped right after UpdateProbeCount(-1), so the code below never sees a
        // negative value. For example, a count of 0 goes to -1 and is reset to 0.
        UpdateProbeCount(-1);
        if (_probeCount <= 0)
        {
            _probeCount = 0;
        }
        // A timer is created only when none exists, so several probes spent in a row share one
        // regeneration timer. Its finish time is cached in probeTimerFinishTime.
        if (probeTimer == null)
        {
            probeTimer = new Timer(probeGenerationTimeInSeconds, 1212);
            probeTimerFinishTime = probeTimer.getFinishTime();
        }
        //schedule a local alert for the moment all probes are refilled
        if ( _probeCount == ( maxProbes - 1 ) )
        {
            // This runs only on the spend that takes the count from full to one below full.
            // Because of that condition the delay is always one generation period: with maxProbes
            // 5, a count of 4 and a generation time of 600, the delay is (5 - 4) * 600 = 600.
            Utility.ScheduleNotification( Utility.NOTIFICATION_TYPE.PROBES_FULL,  ( maxProbes - _probeCount ) * probeGenerationTimeInSeconds, "Probe Full", "o9999" );
        }
        // The label reads count over maximum, for example "3/5".
        probeCountText.text = _probeCount.ToString() + "/" + (maxProbes).ToString();
        probeTimerText.gameObject.SetActive(true);
        // The timer label is switched on just above, so activeInHierarchy here depends only on its
        // parents. When they are active, the count label moves up to y 15 to make room for the
        // timer; otherwise it stays at y 0.
        if (probeTimerText.gameObject.activeInHierarchy)
        {
            probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 15);
        }
        else
        {
            probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);
        }
        SessionCommon.Instance().UpdateProbeCount();
    }

    public void SpeedUpProbeGenerationPopUp()
    {
        // speedUpCost is reset on every open. It stays 0 when no regeneration timer exists. The
        // purchase listeners read this field when they are tapped, not when they are added.
        speedUpCost = 0;
        if (probeTimer != null)
        {
            speedUpCost = STGameManager.Instance().GetRequiredDilithium(probeTimer.getRemainingTime());
        }
        // Each call builds a fresh popup and caches its script and timer in fields.
        // OnInfiniteProbePurchaseSuccessful later uses the cached script to close this popup.
        probePopUp = PopUp.Instance().CreateResourceProbePurchasePopUp("Purchase Probe", LocalizationManager.Instance.GetText("PRODUCTION_SPEEDUP_MESSAGE"));
        probePurchaseUIScript = probePopUp.GetComponent<ProbePurchaseScript>();
        probePurchaseTimer = probePurchaseUIScript.UpdateUIPanelData();

        bool bProbeAreFull = ( _probeCount >= maxProbes ) ? true : false;

        // At or above the maximum, the panel switches to its full state and its countdown is
        // disabled. No purchase listeners are attached in this case.
        if (bProbeAreFull)
        {
            probePurchaseUIScript.UpdateUIIfProbeAreFull();
            probePurchaseTimer.enabled = false;

        }
        else
        {
            // The single-probe button checks only the fourth resource against speedUpCost. When
            // the player is short, it opens the insufficient-resource popup, hands it the same
            // success method the affordable path calls, and destroys this popup.
            probePurchaseUIScript.panel1PurchaseButton.onClick.AddListener(() =>
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1.0f, false);
                if (!HasEnoughResources(0, 0, 0, speedUpCost))
                {
                    ShowInsufficientResourcePopup(0, 0, 0, speedUpCost, SingleProbePurchaseSuccess);
                    Destroy(probePopUp);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_BUY_1_PROBE, false, false, 1.0f, false);
                    SingleProbePurchaseSuccess();
                }
            });
            // The full-pack button follows the same pattern, using probeFullPackCost and
            // FullProbePurchaseSuccess.
            probePurchaseUIScript.panel2PurchaseButton.onClick.AddListener(() =>
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1.0f, false);
                if (!HasEnoughResources(0, 0, 0, probeFullPackCost))
                {
                    ShowInsufficientResourcePopup(0, 0, 0, probeFullPackCost, FullProbePurchaseSuccess);
                    Destroy(probePopUp);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_BUY_FULL_PROBE, false, false, 1.0f, false);
                    FullProbePurchaseSuccess();
                }
            });
        }
        // When speedUpCost is 0, the displayed single price falls back to GetRequiredDilithium(1),
        // but speedUpCost itself stays 0. The full-pack and IAP prices are passed through
        // unchanged.
        updatedProbePurchaseAmount = probePurchaseUIScript.UpdateDilithiumValues((speedUpCost == 0 ? (STGameManager.Instance().GetRequiredDilithium(1)) : speedUpCost), probeFullPackCost, probeIAPCost);
        probePurchaseUIScript.UpdateProbeCountValue(1, maxProbes);
    }

    /// <summary>
    /// This parameterless adapter fits the callback type of ShowInsufficientResourcePopup and reads
    /// probeFullPackCost at call time.
    /// </summary>
    private void FullProbePurchaseSuccess()
    {
        FullAllProbe(probeFullPackCost);
    }

    /// <summary>
    /// speedUpCost is read when this runs, so it uses the value set by the most recent popup open.
    /// </summary>
    private void SingleProbePurchaseSuccess()
    {
        SpeedUpProbe(speedUpCost);
    }

    private void SpeedUpProbe(int dilithium)
    {
        // The dilithium goes to UpdateResources and the popup is destroyed before the count check,
        // so both happen even when the count is already at maximum. Below the maximum, setting the
        // elapsed time equal to the interval makes the remaining time 0. The label then gets
        // Time_HHMMSS(0, true), since 0 / 3600 < 1, one probe is added and an event records
        // planet, level and cost.
        UpdateResources(0, 0, 0, dilithium, true);
        PopUp.Instance().Destroy();
        if (_probeCount < maxProbes)
        {
            probeTimerCurrentTime = totalTimeInterval;
            probeTimerText.text = new Time_HHMMSS(totalTimeInterval - probeTimerCurrentTime, ((totalTimeInterval - probeTimerCurrentTime) / 3600 < 1)).formattedTime;
            IncreaseProbeCount(1);

            // Analytics
            Dictionary<string, object> analyticParameter = new Dictionary<string, object>(){
                {"Planet_name", _planetNameEvent},
                {"Current_level", _currentLevel},
                {"Dilithium", dilithium}
            };
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.PLANET_PROBE_SPEEDUP, analyticParameter, false);
        }
    }
    private void FullAllProbe(int dilithium)
    {
        // This mirrors SpeedUpProbe but refills to full. It logs to all analytics channels and
        // reads the level through Instance() instead of this object's field.
        UpdateResources(0, 0, 0, dilithium, true);
        PopUp.Instance().Destroy();
        if (_probeCount < maxProbes)
        {
            probeTimerCurrentTime = totalTimeInterval;
            probeTimerText.text = new Time_HHMMSS(totalTimeInterval - probeTimerCurrentTime, ((totalTimeInterval - probeTimerCurrentTime) / 3600 < 1)).formattedTime;
            IncreaseProbeCountToFull();

            // Analytics
            Dictionary<string, object> analyticParameter = new Dictionary<string, object>(){
                {"Current_level", Instance()._currentLevel},
                {"Dilithium", dilithium}
            };
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.PROBE_FUFILL, analyticParameter, false);

        }
    }

    private int GetSpeedUpCostForProbe()
    {
        // Whole minutes remain after integer division, with a floor of 1. For example, 150 seconds
        // gives 2, 90 gives 1, 60 gives 1 because it is not above 60, and 0 or a negative value
        // gives 1.
        int remainingTime = totalTimeInterval - probeTimerCurrentTime;
        // Time less than a minute gives minimum speed up cost as 1
        int dilithiumCost = (remainingTime > 60) ? remainingTime / 60 : 1;
        return dilithiumCost;
    }

    /// <summary>
    /// This will called when infinite probe IAP purchase is confirmed
    /// Start the infinite probe timer and make the timer as the source for probe counter update 
    /// </summary>
    public void OnInfiniteProbePurchaseSuccessful()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_BUY_UNLIMITED_PROBE, false, false, 1.0f, false);
        //Destroy the old timer
        if ( ( null != probeTimer ) && ( probeTimer.getFinishTime() > 0 ) )
        {
            // The old regeneration timer is dropped only when it exists with a positive finish
            // time, and only then is the count forced to maximum. With no timer, the count is left
            // as it was.
            probeTimer.Destroy();
            probeTimer = null;
            _probeCount = maxProbes;
        }

        // The duration converts hours to seconds, for example 24 becomes 86400. The finish time is
        // stored in the session before the session files are uploaded.
        infiniteProbeTimer = new Timer( probeIAPTotalTime * 3600, 1 );
        SessionCommon.Instance().UpdateInfiniteProbeFinishTime( infiniteProbeTimer.getFinishTime() );
        SessionManager.Instance().zipAndUploadFiles( SessionManager.UPLOAD_SESSION.ProbePurchase );
        // The labels refresh before the following line closes the purchase popup by invoking its
        // close button's handlers. That close needs probePurchaseUIScript, which is set only by
        // SpeedUpProbeGenerationPopUp.
        UpdateProbeCountAndTimerText();   
        //Close the original probe IAP popup
        probePurchaseUIScript.closeButton.onClick.Invoke();
        PopUp.Instance().CreatePopUp( (int)PopUp.POPUP_BUTTONS.DOUBLE, "ALERT_TITLE", "You have successfully purchased the unlimited probe", "OK", string.Empty, string.Empty, null );
        // The confirmation popup is fetched back through _popupObject so its two buttons can be
        // found by path under Panel.
        GameObject popup = PopUp.Instance()._popupObject;
        Button okButton = popup.transform.Find("Panel/Button1").GetComponent<Button>();
        // Clearing the listeners first leaves only the handler below, which plays a sound,
        // animates the button and destroys the popup.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {

            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1.0f, false);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
        });

        Button closeButton = popup.transform.Find("Panel/Button2").GetComponent<Button>();
        // Button2 gets the same treatment with the close sound.
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1.0f, false);
            TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
        });
        PopUp.Instance().negativeActionButton = closeButton;
    }
    
    /// <summary>
    /// Check if infinite probe timer is running
    /// </summary>
    /// <returns></returns>
    public bool IsInfiniteProbeTimerRunning()
    {
        bool bIsRunning = false;
        // Running here means only that the timer object exists with a positive finish time. The
        // finish time is not compared with the current time in this method.
        if ( ( null != infiniteProbeTimer ) && ( infiniteProbeTimer.getFinishTime() > 0 ) )
        {
            bIsRunning = true;
        }
        return bIsRunning;
    }



    #endregion----------------------------------------------------------------------------------------------------------

    public void enableCommonHudCanvas(bool enable)
    {
        // This acts on the Canvas of _instance, not on the object this component sits on.
        _instance.GetComponent<Canvas>().enabled = enable;
    }



    #region -------------------------------------------- OFFICER SECTION ---------------------

    // If one/more officer is/are availiable for fleet setup, Return True
    private bool FindAtleastOneOfficerisAvailiableForFleetSetup()
    {
        // The method returns false without a RoomStore or its officerStatsList. Otherwise it
        // returns true at the first saved officer code found in no planet's assigned list. An
        // empty officer table gives false, and each officer check scans every planet.
        if ( RoomStore.Instance == null )
            return false;

        if ( ( null == RoomStore.Instance.officerStatsList ) )
        {
            return false;
        }

        foreach ( string code in SessionOfficerSavedData.Instance().GetAllOfficersHashtable().Keys )
        {
            if ( false == AnyAwayMissionContainsThisOfficer( code ) )
            {
                return true;
            }
        }

        return false;
    }

    // If all of your officers are sick, Return True
    public bool allOfficerSick()
    {
        // The flag starts true and flips at the first officer with health above 0 that is neither
        // healing nor training. An empty officer table therefore gives true, and an officer in
        // training counts as unavailable just like a sick one.
        bool allOfficerSick = true;
        foreach ( string code in SessionOfficerSavedData.Instance().GetAllOfficersHashtable().Keys )
        {
            SessionOfficerData officer = SessionOfficerSavedData.Instance().getOfficerData( code );
            if ( officer.health > 0 && officer.isHealing == false && officer.isUnderTraining == false )
            {
                allOfficerSick = false;
                break;
            }
        }
        return allOfficerSick;
    }

    // If officer is still in away mission Return True
    private bool AnyAwayMissionContainsThisOfficer( string officerCode )
    {
        // This is a linear scan over every saved planet's officersAssignedArrayList, and it stops
        // at the first match.
        bool awayMissionHasThisOfficer = false;
        foreach ( string code in PlanetSessionSavedData.Instance().GetAllPlanetsData().Keys )
        {
            PlanetSessionData planetData = PlanetSessionSavedData.Instance().getPlanetData( code );
            if ( planetData.officersAssignedArrayList.Contains( officerCode ) )
            {
                awayMissionHasThisOfficer = true;
                break;
            }
        }
        return awayMissionHasThisOfficer;
    }

    #endregion 

    public void ClearAllPopUp()
    {
        // Each target is checked before closing, so absent panels are skipped. The social window
        // closes through ShowSocialWindow(false) and the profile panel through
        // ProfileCloseButtonAction, not Destroy.
        if (PopUp.Instance()._popupObject != null)
        {
            PopUp.Instance().Destroy();
        }
        if (QuestManager.Instance().questPanel != null)
        {
            Destroy(QuestManager.Instance().questPanel);
        }
        if (AchievementManager.Instance().AchievementPanel != null)
        {
            Destroy(AchievementManager.Instance().AchievementPanel);
        }
        if (socialActivityScreen.gameObject.activeSelf)
        {
            ShowSocialWindow(false);
        }
        if (go_SettingPanel != null)
        {
            Destroy(go_SettingPanel);
        }
        if (fireAlert.activeSelf)
        {
            fireAlert.SetActive(false);
        }
        if (getPlayerNameGO != null)
        {
            ProfileCloseButtonAction();
        }
    }

    private void UploadFilesOnSceneChange()
    {
        // The method only turns off the black-out background and disables the store. Every handled
        // scene branch below calls it first.
        BlackOutBackground(false);
        DisableStore();
    }

	/// <summary>
	/// Unity calls this with the build index of the loaded scene, which is compared against
	/// Const.SCENE cast to int, so those enum values must match the build order. An unmatched index
	/// skips the switch, but ExitTheGame's action list is still cleared at the end.
	/// </summary>
	private void OnLevelWasLoaded( int level )
	{
		switch( level )
		{
			case (int)Const.SCENE.ShipView:
			{
                UploadFilesOnSceneChange();
				//If the player completes the ship view tutorial, the sound should played always in ShipView else it is enough to play only at tutorial
                if ( ( bool )TutorialSessionSavedData.Instance().GetTutorialData( Const.TUTORIAL_STATUS.SHIPVIEWCOMPLETED ) )
                {
					// The launch music and the delayed loop play only on the first ShipView load
					// after the tutorial. Clearing isFirstLaunch sends later loads to the else
					// branch, which starts the loop directly. If the tutorial is not complete, no
					// music starts here.
					if (isFirstLaunch)
					{
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LAUNCH_MUSIC, false, false, 1.0f, false);
						isFirstLaunch = false;
						//No need to bother about animation finish, because its looped for first time play
						StartCoroutine(this.PlayMusicAfterDelay(44f, SoundManager.SOUND_ID.LOOP_SV, Const.SCENE.ShipView));
                                           //If Daily Reward is Seen Once call the Daily Reward popup else no.
                    if (DailyRewardManager.Instance() != null &&
                        DailyRewardManager.Instance().CanPopUp() &&
                        DailyRewardManager.Instance().CheckLastSeenOfDailyReward())
                    {
                        DailyRewardManager.Instance().OnClickDailyReward();
                    }
                    // This check and the daily reward call above sit inside the isFirstLaunch
                    // branch despite their indentation, so they run only on that first load. The
                    // reward opens only when the manager exists and both of its checks pass.
                    if ( MainDriver.Instance().IsShipViewTutorialCompleted() )
                    {
                        specialOfferManager.CheckFor24HourseCompleted();
                    }
					}
					else
					{
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_SV, true, false, 1.0f, false);
					}
                }

                // Officer healing is initialised only in the ShipView and System branches. PvP
                // pauses it instead.
                OfficerHealingManager.Instance().Init();

                // Here the store and quark windows close only when the quark object has children,
                // whereas the System and FleetSetup branches close them unconditionally.
                if (go_QuarkObject.transform.childCount > 0)
                {
                    CloseStoreAndQuarkWindows();
                }

                ClearAllPopUp();
                // The crew counters are zeroed here and in FriendShipView.
                _crewFreeCount = 0;
                _crewTotal = 0;
                CloseShop();
                MainDriver.Instance().UpdateOfficerHealth();
				// Each branch removes a button's listeners before adding its own, so repeated
				// scene loads do not stack duplicate handlers. The ship button is cleared here and
				// again below, just before its handler is added.
				hudBottomPanel.shipButton.GetComponent<Button>().onClick.RemoveAllListeners();
				hudBottomPanel.HighlightSelectedButton(hudBottomPanel.shipButton);
				hudBottomPanel.fleetButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.fleetButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SVFleetBUttonAction();
                });

                hudBottomPanel.systemButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.systemButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // In this handler, SVSystemButtonAction runs first. The tap sound and the
                    // tutorial officer alert come after it.
                    SVSystemButtonAction();
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
                    if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_STATUS.SYSCOMPLETED))
                    {
                        if (SessionOfficerSavedData.Instance().OfficerUnavailableForTutorial(Const.SCENE.System.ToString()))
                        {
                            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "POPUP_NO_OFFICER_FOR_SYSTEM_TUTORIAL", "OK", null, false);
                            return;
                        }
                    }
                });

                hudBottomPanel.shipButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.shipButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SVShipViewButtonAction();
                });

                // The support icon is level-gated. The side panel shows the settings, officer and
                // build buttons in ship view.
                CheckAndEnableSupportIcon(true);
                go_SideButtonPanel.EnableButtons(go_SideButtonPanel.settingButtonObject,
                                                go_SideButtonPanel.officerButtonObject,
                                                go_SideButtonPanel.buildButtonObject);
                go_SideButtonPanel.StartPlayingAnimation();
				// RoomStore is reactivated in ShipView, System and FleetSetup, and hidden in
				// AwayMission and PvP.
				if (!RoomStore.Instance.gameObject.activeSelf)
				{
					RoomStore.Instance.gameObject.SetActive( true );
				}
                // The 2x icon gets its sprite only while the multiplier is active. Every other
                // scene branch except FriendShipView hides the icon.
                if (ProductionMultiplierStatus())
                {
                    productionMultiplierIcon.SetActive(true);
                    Sprite productionMultiplier = ResourceDatabase.Instance().GetSprite("2x-boost-icon");
                    productionMultiplierIcon.GetComponent<Image>().sprite = productionMultiplier;
                }
			}
			break;
			
			case (int)Const.SCENE.System:
			{
                UploadFilesOnSceneChange();

                OfficerHealingManager.Instance().Init();

                CloseStoreAndQuarkWindows();
                ClearAllPopUp();
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_SYSTEM, true, false, 1.0f, false);
                CloseShop();
                go_RoomOptionsPanel.SetActive(false);
                CheckAndEnableSupportIcon(true);
                MainDriver.Instance().UpdateOfficerHealth();
                SystemCounter.SetActive(false);
                hudBottomPanel.HighlightSelectedButton(hudBottomPanel.systemButton);
                
                hudBottomPanel.shipButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.shipButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SystemShipViewButtonAction();
                });

                hudBottomPanel.fleetButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.fleetButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SystemFleetButtonAction();
                });

                hudBottomPanel.systemButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.systemButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SystemButtonAction();
                });

                // While the battle lobby panel is open, the side panel shows only the abort
                // button.
                if (FleetBattleUIManager.Instance() != null && FleetBattleUIManager.Instance().lobbyPanel.activeSelf)
                {
                    go_SideButtonPanel.EnableButtons( go_SideButtonPanel.abortButtonObject );
                    go_SideButtonPanel.StartPlayingAnimation();
                }
                else
                {
                    go_SideButtonPanel.EnableButtons(go_SideButtonPanel.settingButtonObject,
                                                     go_SideButtonPanel.officerButtonObject );
                    go_SideButtonPanel.StartPlayingAnimation();
                }
                if (!RoomStore.Instance.gameObject.activeSelf)
                {
                    RoomStore.Instance.gameObject.SetActive( true );
                }
                // COUNTER_SYSTEM is reset and SystemCounter hidden on entering System.
                COUNTER_SYSTEM = 0;
                productionMultiplierIcon.SetActive(false);
            }
			break;

			case (int)Const.SCENE.FleetSetup:
			{
                UploadFilesOnSceneChange();

                CloseStoreAndQuarkWindows();
                ClearAllPopUp();
                StopCoroutine("ShipViewMusicAfterDelay");
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_FLEET_SETUP, true, false, 1.0f, false);
                CloseShop();
                // In FleetSetup the crew button is shown and the probe button hidden.
                GameObject[] objects = new GameObject[] { crewButtonObject };
                EnableOrDisableGameobjects(objects, true);
                GameObject[] objectsToDisable = new GameObject[] { probeButtonObject};
                EnableOrDisableGameobjects(objectsToDisable, false);
                CheckAndEnableSupportIcon(true);
                go_RoomOptionsPanel.SetActive(false);
                MainDriver.Instance().UpdateOfficerHealth();
                FleetCounter.SetActive(false);
                hudBottomPanel.HighlightSelectedButton(hudBottomPanel.fleetButton);

                hudBottomPanel.shipButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.shipButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    FleetShipViewButtonAction();
                });

                hudBottomPanel.systemButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.systemButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    FleetSystemButtonAction();
                });

                hudBottomPanel.fleetButton.GetComponent<Button>().onClick.RemoveAllListeners();
                hudBottomPanel.fleetButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    FleetButtonAction();
                });
                
                // The third side button here comes from GetProperWrenchButton.
                go_SideButtonPanel.EnableButtons( go_SideButtonPanel.settingButtonObject,
                                            go_SideButtonPanel.officerButtonObject,
                                            GetProperWrenchButton() );
                go_SideButtonPanel.StartPlayingAnimation();
                if (!RoomStore.Instance.gameObject.activeSelf)
                {
                    RoomStore.Instance.gameObject.SetActive(true);
                }
                productionMultiplierIcon.SetActive(false);
            }
			break;

			case (int)Const.SCENE.AwayMission:
			{
                UploadFilesOnSceneChange();

                // During away missions, the directional buttons start non-interactive and the
                // bottom panel is hidden. The tutorial event fires only when a tutorial manager
                // exists and the away mission tutorial is incomplete.
                AMManager.Instance().SetDirectionalButtonInteractivity(false);
                go_SideButtonPanel.EnableButtons( go_SideButtonPanel.settingButtonObject,
                                            go_SideButtonPanel.abortButtonObject );
                go_SideButtonPanel.StartPlayingAnimation();
                hudBottomPanel.gameObject.SetActive(false);
                if (MainDriver.Instance()._tutManager != null && !MainDriver.Instance().IsAwayMissionTutorialCompleted())
                {
                    MainDriver.Instance()._tutManager.FireEvent("SCENELOADED");
                }

                if ( null != FBNetworkManager.Instance )
                {
                    FBNetworkManager.Instance.Disconnect();
                }
    
                if (RoomStore.Instance.gameObject.activeSelf)
                {
                    RoomStore.Instance.gameObject.SetActive(false);
                }
                CheckAndEnableSupportIcon(false);
                productionMultiplierIcon.SetActive(false);
			}
			break;

            case (int)Const.SCENE.PvP:
            {
                UploadFilesOnSceneChange();

                // PvP pauses the healing timer. Its tutorial check reads the saved PVPCOMPLETED
                // flag directly.
                OfficerHealingManager.Instance().PauseHealingTimer();
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_PVP_BATTLE, true, false, 1.0f, false);
                go_SideButtonPanel.EnableButtons( go_SideButtonPanel.settingButtonObject,
                                            go_SideButtonPanel.abortButtonObject );
                go_SideButtonPanel.StartPlayingAnimation();
                hudBottomPanel.gameObject.SetActive(false);
                if (MainDriver.Instance()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_STATUS.PVPCOMPLETED))
                {
                    MainDriver.Instance()._tutManager.FireEvent("SCENELOADED");
                }

                if (RoomStore.Instance.gameObject.activeSelf)
                {
                    RoomStore.Instance.gameObject.SetActive(false);
                }
                CheckAndEnableSupportIcon(false);
                productionMultiplierIcon.SetActive(false);
            }
            break;

            case (int)Const.SCENE.FriendShipView:
            {
                UploadFilesOnSceneChange();
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_SV, true, false, 1.0f, false);
                // FriendShipView loads the friend session file. It does not touch the support
                // icon, the side buttons or RoomStore.
                FriendSessionManager.Instance().LoadFriendSessionFile();
                hudBottomPanel.gameObject.SetActive(false);
                go_RoomOptionsPanel.gameObject.SetActive(false);
                _crewFreeCount = 0;
                _crewTotal = 0;
            }
            break;
            
		}
        // This runs after every scene load, handled or not.
        ExitTheGame.Instance().ClearActionList();
    }

    /// <summary>
    /// Based on the input parameter status it enables / disables support icon
    /// </summary>
    /// <param name="isEnable"></param>
    public void CheckAndEnableSupportIcon(bool isEnable)
    {
        if (isEnable)
        {
            int supportIconLevel = 0;
            // The master value "SupportIcon" acts as a minimum level, and a negative value hides
            // the icon. For example, with a value of 5, level 7 shows the icon, level 3 hides it,
            // and a value of -1 hides it at any level.
            supportIconLevel = mvController.getMasterValueBasedOnKey("SupportIcon");
            if ((supportIconLevel >= 0) && (_currentLevel >= supportIconLevel))
            {
                go_HUD_SupportButton.gameObject.SetActive(true);
            }
            else
            {
                go_HUD_SupportButton.gameObject.SetActive(false);
            }
        }
        else
        {
            go_HUD_SupportButton.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Shows or hides the Google Play button
    /// </summary>
    /// <param name="enable"></param>
    public void CheckAndEnablePlayStoreIcon(bool enable)
    {
        go_HUD_GooglePlayButton.SetActive(enable);
    }

    #region --------------------SHIPVIEW BUTTON CLICK SECTION---------------------

        private void TriggerSystemButtonTapAnalyticEvent()
            {
                Dictionary<string, object> analyticParameter = new Dictionary<string, object>(){
                        {"Current_level", _currentLevel}
                    };
                // The event carries only the current level and goes to all analytics channels.
                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SYSTEM_BUTTONTAP, analyticParameter, false);
            }
    
        private void SVFleetBUttonAction()
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
                // Below the minimum, the alert reads the localized text, a space, then the level.
                // For example, with MIN_LVL_TO_FLEET 10 the text ends in " 10".
                if (_currentLevel < MIN_LVL_TO_FLEET)
                {
                    string message = LocalizationManager.Instance.GetText("YOU_NEED_REACH") + " " + MIN_LVL_TO_FLEET;
                    PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", message, "OK", null,false );
                    return;
                }
                else
                {
                    // The tutorial gate applies only while fleet setup is incomplete and no
                    // officer is free for it.
                    if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_STATUS.FLEETSETUPCOMPLETED) && SessionOfficerSavedData.Instance().OfficerUnavailableForTutorial(Const.SCENE.FleetSetup.ToString()))
                    {
                        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "POPUP_NO_OFFICER_FOR_FLEET_TUTORIAL", "OK", null, false);
                        return;
                    }
                    // Room and officer data are saved before the three bundles are unloaded and
                    // the scene loads, so no change is lost during the switch.
                    SessionRoomSavedData.Instance().saveData();
                    SessionOfficerSavedData.Instance().saveData();

                    MainDriver.Instance().shipMapAssetDownloader.UnloadAssetBundle();
                    MainDriver.Instance().officerAssetDownloader.UnloadAssetBundle();
                    MainDriver.Instance().roomAssetDownloader.UnloadAssetBundle();
                    MainDriver.Instance().setLoadingHint((int)LOADING_SCREEN_TYPE.ENTER_ROOM_FROM_SHIP_VIEW);
                    MainDriver.Instance().LoadSceneByName(Const.SCENE.FleetSetup.ToString());
                }

                // Both alerts return early, so the disconnect runs only after the scene load has
                // been started.
                if ( null != FBNetworkManager.Instance )
                {
                    FBNetworkManager.Instance.Disconnect();
                }
            }
            
            private void ShipviewLoadSystem()
            {
                // The healing timer is paused before the tutorial check, and an early return here
                // starts it again.
                OfficerHealingManager.Instance().PauseHealingTimer();
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
                TriggerSystemButtonTapAnalyticEvent();
                if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_STATUS.SYSCOMPLETED) && SessionOfficerSavedData.Instance().OfficerUnavailableForTutorial(Const.SCENE.System.ToString()))
                {
                    PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "POPUP_NO_OFFICER_FOR_SYSTEM_TUTORIAL", "OK", null, false);
                    OfficerHealingManager.Instance().ResumeHealingTimer();
                    return;
                }

                // The method saves and unloads in the same order as the fleet path, then continues
                // into AwayMissionMenu.
                SessionRoomSavedData.Instance().saveData();
                SessionOfficerSavedData.Instance().saveData();
                MainDriver.Instance().officerAssetDownloader.UnloadAssetBundle();
                MainDriver.Instance().roomAssetDownloader.UnloadAssetBundle();
                MainDriver.Instance().shipMapAssetDownloader.UnloadAssetBundle();
                AwayMissionMenu();

                if (null != FBNetworkManager.Instance)
                {
                    FBNetworkManager.Instance.Disconnect();
                }
            }
            
            private void SVSystemButtonAction()
            {
                MainDriver mainDriver = MainDriver.Instance();
                // The method checks whether the "PlanetAnimAsset" bundle is already on the device.
                StructBundle bundleData = MainDriver.Instance()._downloadManager.GetBundleLink("PlanetAnimAsset");
                bool planetBundleDownloaded = MainDriver.Instance()._downloadManager.IsBundleDownloaded(bundleData.bundleName);
                bool currentSceneIsShipView = mainDriver.IsInShipView();
                bool currentSceneIsFleetSetup = mainDriver.IsInFleetSetUp();
                // With the bundle present, the action routes by the current scene. In any scene
                // other than ShipView or FleetSetup it does nothing.
                if (planetBundleDownloaded)
                {
                    if (currentSceneIsShipView)
                        ShipviewLoadSystem();
                    else if (currentSceneIsFleetSetup)
                        FleetLoadSystem();
                }
                else
                {
                    // Offline with the bundle missing, the method shows a timed message and stops.
                    if (!Utility.IsInternetAvailable())
                    {
                        string message = "Check your internet connection. One/More file(s) are missing to enter into system";
                        ShowPopUpMsg(message, Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
                        return;
                    }
                    
                    // A new download starts only when none is running. It resets MainDriver's
                    // progress fields and flags before starting.
                    if (!MainDriver.Instance().downloadStarted)
                    {
                        MainDriver.Instance()._iAssetStartTime = (int)Time.time;
                        MainDriver.Instance()._iLastBundleLoadedIndex = -1;
                        MainDriver.Instance()._iCurrentBundleIndex = 0;
                        MainDriver.Instance().EnableDownloadLoading(true);
                        mainDriver.bNoNetwork = false;
                        mainDriver.bLowNetWork = false;

                        List<string> bundleNamesArray = new List<string>();
                        bundleNamesArray.Add("PlanetAnimAsset");
                        if (currentSceneIsShipView)
                        {
                            // The scene's load method is passed as the download's completion
                            // callback.
                            StartCoroutine(MainDriver.Instance().DownloadBundlesData(bundleNamesArray, ShipviewLoadSystem));
                        }
                        else if (currentSceneIsFleetSetup)
                        {
                            StartCoroutine(MainDriver.Instance().DownloadBundlesData(bundleNamesArray, FleetLoadSystem));
                        }
                        // This method is passed as the completion check's callback, so the check
                        // re-enters it. Once the bundle is present, it takes the downloaded
                        // branch.
                        StartCoroutine(MainDriver.Instance().CheckDownloadComplete(SVSystemButtonAction) );
                    }
                    else
                    {
                        // A download is already in progress, so the method shows an alert and does
                        // not start another.
                        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "ASSETS_LOADING", "COMMON_OK", null, false);
                        return;
                    }
                }
            }
            
            private void SVShipViewButtonAction()
            {
                // The method acts only while the shop or quark window is open. That closes them
                // and re-highlights the ship button.
                if (go_Shop.activeInHierarchy || go_QuarkObject.activeInHierarchy)
                {
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
					CloseStoreAndQuarkWindows();
					hudBottomPanel.HighlightSelectedButton(hudBottomPanel.shipButton);
                }
            }

    #endregion

    #region --------------------SYSTEM BUTTON CLICK SECTION---------------------

    private void SystemLoadShipview()
        {
            // The method hides the download overlay, unloads the system bundle, then hands the
            // switch to PSectorManager before disconnecting.
            MainDriver.Instance().EnableDownloadLoading(false);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
            MainDriver.Instance().systemAssetDownloader.UnloadAssetBundle();
            PSectorManager.Instance().OnClickShipViewButton();

            if ( null != FBNetworkManager.Instance )
            {
                FBNetworkManager.Instance.Disconnect();
            }
        }
    #endregion
}
