/*
 * Drives the result popup shown when an away mission ends. CreatePopUp or
 * CreatOfficerStoryCongratulationPopUp fills the reward texts from resources collected in battle
 * plus a computed XP amount. OnClickExit or OnClickContinueButton then closes the popup, passes
 * rewards to the HUD and resets mission state. The reward amounts live in private fields shared by
 * setup, the doubling coroutine and the exit actions, so exit must follow setup. After a win,
 * injured officers are listed with a dilithium heal price, and paying it heals them with a staged
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinLoosePopUp : MonoBehaviour
{
    public Text      titleTxt;

    public Text      commandTxt;
    public Text      dilithiumTxt;
    public Text      powerTxt;
    public Text      researchTxt;
    public Text      pointsTxt;

    public Text      lostText;
    public Text      officerFoundText;
    public Text      officerName;

    public Text      doubleRewardText;

    public Button    okayButton;

    public GameObject commandGO;
    public GameObject powerGO;
    public GameObject researchGO;
    public GameObject dilithiumGO;
    public GameObject XpGO;

    public GameObject officerGO;
    public GameObject officerFound;

    public GameObject go_RewardsSet;

    private Cost cost = Cost.Zero();
    /// <summary>
    /// Copied from isWon; rewards, texts and officers are filled in only when it is true.
    /// </summary>
    private bool isMissionCompleted;
    private int commandRewards;
    private int researchRewards;
    private int powerRewards;
    private int dilithiumRewards;
    private int pointsReward;

    //variable to check if rewards are doubled (watching ads)
    private bool isRewardsDoubled;

    //Document part. to show the healing info
    public GameObject injuredPanel;
    public GameObject injuredOfficerGO;
    public GameObject healButton;
    /// <summary>
    /// Rebuilt by ShowInjuredOfficers after each win and read by HealOfficerFromResultScreen; it
    /// stays null until ShowInjuredOfficers has run.
    /// </summary>
    private List<string> injuredOfficerCodes;
    /// <summary>
    /// Total dilithium price of healing. ShowInjuredOfficers adds the HUD's per-officer price onto
    /// whatever value this field already holds, and the heal button compares the total with the
    /// player's dilithium.
    /// </summary>
    public int deepLinkHealCost;
    public Text injuredOfficerTitle;//used to make changes when healing

    //analytics
    public string mapCode;
    public string planetName;
    /// <summary>
    /// Sets up the popup for a regular away mission end. Planet data is always saved, play_ends
    /// analytics always sent and the double-reward button always configured. Rewards, texts,
    /// officer display, the okay listener and the injured list are set only when isWon is true.
    /// </summary>
    public void CreatePopUp(string title, bool isWon)
    {
        /// [ZERO feedback #6] : Destroy range preview
        DestroyImmediate(AMManager.Instance().rangePrefab);
        AMManager.Instance().rangePrefab = null;
        /// -- ends
        AMManager.Instance().enableButtons(false);

        // On a win this title is overwritten further down by the localized congratulation text.
        titleTxt.text = title.ToUpper();
        isMissionCompleted = isWon;

        // Reward fields are cleared first, so a loss leaves zero totals for analytics and for the
        // XP later passed to the HUD.
        commandRewards = 0;
        researchRewards = 0;
        powerRewards = 0;
        dilithiumRewards = 0;
        pointsReward = 0;

        PlanetSessionData PlanetData = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);

        // These changes apply to both outcomes and are stored by UpdatePlanetData near the end of
        // the method.
        PlanetData.missionNumber++;
        PlanetData.isMissionWon = true;

        //analytics
        planetName = PlanetData.label;
        mapCode = AMManager.Instance().mapCode;

        if (isMissionCompleted)
        {

            if (TweenAnimationManager.Instance() != null)
            {
                TweenAnimationManager.Instance().PopUpIncoming(this.gameObject.transform, 0.4f);
            }
            
            AMManager.Instance().isMissionCompletedSuccessfully = true;

            // The map data is looked up by the current map code; an unknown code throws from the
            // dictionary indexer.
            AwayMissionMapStruct AMData = GameInfoController.Instance().GetAwayMissionDataDict()[AMManager.Instance().mapCode];

            string xpWeightageLevel      = MVController.Instance().getStringMasterValueBasedOnKey("XPWeightageLevel");
            string XPWeightageObj        = MVController.Instance().getStringMasterValueBasedOnKey("XPWeightageObjectives");
            // The master value holds per-objective XP weights separated by '#', one weight for
            // each objective type index.
            string[] XPWeightageObjSplit = XPWeightageObj.Split('#');

            // Target count per objective type index 0 to 4; indexes with no matching objective
            // stay 0.
            int[] objCount               = new int[5];

            for (int i = 0; i < objCount.Length; i++)
            {
                for (int j = 0; j < AMData.objectivesList.Count; j++)
                {
                    // Objective strings are '#'-separated. Only entries with exactly four parts
                    // whose first part equals the current index are counted, and the fourth part
                    // is the target count. A later matching entry overwrites an earlier one for
                    // the same index.
                    string[] objData = AMData.objectivesList[j].Split('#');
                    if (int.Parse(objData[0]) == i && objData.Length == 4)
                    {
                        int value = int.Parse(objData[3]);
                        // A count of 9999 is replaced by 20 before weighting.
                        if (value == 9999)
                        {
                            objCount[i] = 20;
                        }
                        else
                        {
                            objCount[i] = int.Parse(objData[3]);
                        }
                    }
                }
            }

            int XPWeightageCount = 0;
            // Each weight is multiplied by the count at the same index, and more than five weights
            // would index past objCount and throw. Example: weights '2#3' with objectives
            // '0#a#b#5' and '1#a#b#9999' give counts 5 and 20, so 2*5 + 3*20 = 70.
            for (int i = 0; i < XPWeightageObjSplit.Length; i++)
            {
                XPWeightageCount += (int.Parse(XPWeightageObjSplit[i]) * objCount[i]);
            }
            // The level bonus is XPWeightageLevel times the player's current level. A weight of 10
            // at level 4 adds 40, for a total of 110 XP in the example above.
            int playerCurrentLevelBonus = int.Parse(xpWeightageLevel) * Hud.Instance()._currentLevel;
            int currentXP = XPWeightageCount + playerCurrentLevelBonus;

            // Resource rewards are the amounts AMManager collected during the battle; they are not
            // computed here.
            commandRewards = AMManager.Instance().commandColletedInAMBattle;
            researchRewards = AMManager.Instance().researchColletedInAMBattle;
            powerRewards = AMManager.Instance().powerColletedInAMBattle;
            dilithiumRewards = AMManager.Instance().dilithiumColletedInAMBattle;
            pointsReward = currentXP;

            commandTxt.text = "+" + commandRewards.ToString();
            dilithiumTxt.text = "+" + dilithiumRewards.ToString();
            powerTxt.text = "+" + powerRewards.ToString();
            researchTxt.text = "+" + researchRewards.ToString();
            pointsTxt.text = "+" + pointsReward.ToString();

            // Each reward row is shown only when its amount is positive and hidden otherwise.
            if (commandRewards > 0)
            {
                commandGO.SetActive(true);
            }
            else
            {
                commandGO.SetActive(false);
            }

            if (researchRewards > 0)
            {
                researchGO.SetActive(true);
            }
            else
            {
                researchGO.SetActive(false);
            }

            if (powerRewards > 0)
            {
                powerGO.SetActive(true);
            }
            else
            {
                powerGO.SetActive(false);
            }

            if (dilithiumRewards > 0)
            {
                dilithiumGO.SetActive(true);
            }
            else
            {
                dilithiumGO.SetActive(false);
            }

            if (pointsReward > 0)
            {
                XpGO.SetActive(true);
            }
            else
            {
                XpGO.SetActive(false);
            }

            if (GlobalVariable.Instance.g_iCurrentLevel < 0)
                GlobalVariable.Instance.g_iCurrentLevel = 0;

            // A cloaked officer found in the mission is shown with its sprite, label and found
            // text, then unlocked through CloakedManager.
            if (CloakedManager.Instance().isOfficerCloaked == true)
            {
                OfficerDataStruct officerStruct = GameInfoController.Instance().GetOfficerDataDict()[CloakedManager.Instance().officerCloaked];
                officerFound.GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(officerStruct.code);
                officerGO.SetActive(true);
                officerFoundText.gameObject.SetActive(true);
                officerFoundText.text = LocalizationManager.Instance.GetText("OFFICER_FOUND");
                officerName.text = officerStruct.label;

                CloakedManager.Instance().UnlockCloakedOfficer();
            }
            else
            {
                officerFound.SetActive(false);
                officerFoundText.gameObject.SetActive(false);
            }

            titleTxt.text = LocalizationManager.Instance.GetText("CONGRATULATION_TITLE");
            LocalizationManager.Instance.AddText(titleTxt, "CONGRATULATION_TITLE");

            transform.Find("PopUpBG/DoubleFrame/videoButton/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("DOUBLE_MISSION_REWARDS");
            LocalizationManager.Instance.AddText(transform.Find("PopUpBG/DoubleFrame/videoButton/Text").GetComponent<Text>(), "DOUBLE_MISSION_REWARDS");

            doubleRewardText = transform.Find("PopUpBG/DoubleFrame/DoubleRewardsText").GetComponent<Text>();
            doubleRewardText.text = LocalizationManager.Instance.GetText("DOUBLE_REWARDS");
            LocalizationManager.Instance.AddText(transform.Find("PopUpBG/DoubleFrame/DoubleRewardsText").GetComponent<Text>(), "DOUBLE_REWARDS");

            // With the away-mission cheat off, the planet state is set to 1 and the map's own end
            // description is shown. With it on, a fixed text is used and the planet state stays as
            // it was.
            if (MainDriver.Instance().IsAwayMissionCheatEnabled() == false)
            {
                PlanetData.planetState = 1;

                transform.Find("PopUpBG/DoubleFrame/Scroll View/Viewport/Content/MissionCompletionText").GetComponent<Text>().text = LocalizationManager.Instance.GetText(AMData.missionEndDescription);
                LocalizationManager.Instance.AddText(transform.Find("PopUpBG/DoubleFrame/Scroll View/Viewport/Content/MissionCompletionText").GetComponent<Text>(), AMData.missionEndDescription);
            }
            else
            {
                transform.Find("PopUpBG/DoubleFrame/Scroll View/Viewport/Content/MissionCompletionText").GetComponent<Text>().text = "Cheat Map end description";
            }

            // Clearing listeners before adding keeps a single exit handler if setup runs again.
            okayButton.onClick.RemoveAllListeners();
            okayButton.onClick.AddListener(() =>
            {
                OnClickExit();
            });

            // Injured officers are listed only after a win.
            ShowInjuredOfficers();
        }

        // Saves the planet changes made above for both outcomes.
        PlanetSessionSavedData.Instance().UpdatePlanetData(PlanetData);
        // Play time is the difference of two timestamps and is sent multiplied by 1000 as
        // length_ms, so a difference of 90 is logged as 90000.
        int playTime            = TimerManager.Instance().GetTimeStamp() - AMManager.Instance().playStartTime;
        string missionNumber    = PlanetData.missionNumberAnalytics.ToString();
        // Currency changes come from the reward fields, which stay 0 on a loss because they were
        // cleared at the start.
        Dictionary<string, object> analyticsData = new Dictionary<string, object>()
        {
            { "play_id",                      SessionManager.Instance().getUser() },
            { "mode",                         "Mission" },
            { "defender_id",                  null },
            { "pve_energy_used",              1 },
            { "pvp_energy_used",              null },
            { "map_name",                     AMManager.Instance().mapName },
            { "mission_number",               PlanetData.missionNumberAnalytics },
            { "mastery_number",               null },
            { "mission_attempt_count",        null },
            { "is_revenge",                   false },
            { "is_pvp",                       false },
            { "length_ms",                    playTime * 1000 },
            { "pause_time_ms",                null },
            { "hard_currency_change",         dilithiumRewards },
            { "soft_currency_change",         commandRewards },
            { "end_type",                     "Mission Success" },
            { "resources_change",             null },
            { "min_frame_rate",               null },
            { "avg_frame_rate",               null },
            { "leaderboard_change",           null },
            { "player_loadout",               null },
            { "defender_leaderboard_change",  null },
            { "defender_hard_currency_change",null },
            { "defender_soft_currency_change",null },
            { "defender_resources_change",    null },
            { "defender_loadout",             null },
        };
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.play_ends, analyticsData);
        Button rewardVideoButton = transform.Find("PopUpBG/DoubleFrame/videoButton").GetComponent<Button>();
        // The double-reward button is interactable only once the away mission tutorial is
        // completed.
        if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
        {
            rewardVideoButton.interactable = false;
            doubleRewardText.gameObject.SetActive(false);
        }
        else
        {
            rewardVideoButton.interactable = true;
            doubleRewardText.gameObject.SetActive(true);
        }
        // When a double reward is available, the button gets exactly one listener. Otherwise the
        // button is hidden, the double text is cleared and the okay button moves to x = 0, keeping
        // its y.
        if (QuarkManager.CheckIfVideoRewardsToShowDoubleReward())
        {
            rewardVideoButton.onClick.RemoveAllListeners(); //to avoid multi adding
            rewardVideoButton.onClick.AddListener(() =>
            {
                // With no internet, an alert is shown and moved to the last sibling so it draws
                // above the popup, and nothing else changes.
                if (!Utility.IsInternetAvailable())
                {
                    PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK", null);
                    PopUp.Instance()._popupObject.transform.parent.SetAsLastSibling();
                    return;
                }
                // missionNumberAnalytics is incremented before the video is requested. The button
                // is disabled afterward so a second tap cannot start another video.
                PlanetData.missionNumberAnalytics++;
                ShowRewardVideo();
                rewardVideoButton.interactable = false;
                
            });
        }
        else
        {
            if (okayButton)
            {
                okayButton.transform.localPosition = new Vector2(0, okayButton.transform.localPosition.y);
            }
            rewardVideoButton.gameObject.SetActive(false);
            doubleRewardText.text = string.Empty;
        }
    }

    /// <summary>
    /// OncompleteRewardVideo is subscribed to the success callback before the video starts, so
    /// doubling happens only on a successful reward. The subscription uses += and is not removed
    /// here.
    /// </summary>
    private void ShowRewardVideo()
    {
        
        PlacementVideoReward.Instance().sourceType = RewardScreenType.AM_RESOURCE_DOUBLE;
        PlacementVideoReward.Instance().onSuccessCallback += OncompleteRewardVideo; //this is to observe when rewarding done
        ShowRewardedVideoScript.Instance.RewardPlacementTag = MVController.Instance().getStringMasterValueBasedOnKey("AdsPlacementDoubleMissionRewards");
        ShowRewardedVideoScript.Instance.ShowRewardedVideoButtonClicked();

        Dictionary<string, object> analyticsAd = new Dictionary<string, object>(){
            {"Watch_Ad","Mission_success"}
        };
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.Watch_Ad, analyticsAd);
    }

    /// <summary>
    /// Runs on a successful rewarded video. It records the double-reward use, then starts the
    /// doubling effect.
    /// </summary>
    public void OncompleteRewardVideo()
    {
        QuarkManager.UpdateValueOnRewardingDoubleReward();
        StartCoroutine(DoubleRewardAnimEffect());
    }

    /// <summary>
    /// Bumps each reward row, waits 0.1 seconds, then doubles every reward field in place and
    /// refreshes the texts; for example, command 150 becomes 300. The doubled pointsReward is the
    /// XP that exitAction later passes to the HUD.
    /// </summary>
    IEnumerator DoubleRewardAnimEffect()
    {
        TweenAnimationManager.Instance().LoopBump(commandGO.transform, false, Vector3.one, Vector3.one * 0.5f);
        TweenAnimationManager.Instance().LoopBump(dilithiumGO.transform, false, Vector3.one, Vector3.one * 0.5f);
        TweenAnimationManager.Instance().LoopBump(powerGO.transform, false, Vector3.one, Vector3.one * 0.5f);
        TweenAnimationManager.Instance().LoopBump(researchGO.transform, false, Vector3.one, Vector3.one * 0.5f);
        TweenAnimationManager.Instance().LoopBump(pointsTxt.transform.parent.transform, false, Vector3.one, Vector3.one * 0.5f);
        yield return new WaitForSeconds(0.1f);

        commandRewards += commandRewards;
        powerRewards += powerRewards;
        researchRewards += researchRewards;
        dilithiumRewards += dilithiumRewards;
        pointsReward += pointsReward;

        commandTxt.text = "+" + commandRewards.ToString();
        dilithiumTxt.text = "+" + dilithiumRewards.ToString();
        powerTxt.text = "+" + powerRewards.ToString();
        researchTxt.text = "+" + researchRewards.ToString();
        pointsTxt.text = "+" + pointsReward.ToString();
        // exitAction reads this flag to decide whether collected resources are passed to
        // UpdateResources.
        isRewardsDoubled = true;
    }

    /// <summary>
    /// Sets up the popup for an away mission played from the officer story. The planet and map come
    /// from SV_OfficerStorymanager, and XP is a flat amount per objective. On a win the story
    /// advances at once, while the popup is still open.
    /// </summary>
    public void CreatOfficerStoryCongratulationPopUp(string title , bool isWon)
    {
        if (TweenAnimationManager.Instance() != null)
        {
            TweenAnimationManager.Instance().PopUpIncoming(this.gameObject.transform, 0.4f);
        }
        AMManager.Instance().enableButtons(false);
        titleTxt.text = title.ToUpper();
        isMissionCompleted = isWon;

        commandRewards = 0;
        researchRewards = 0;
        powerRewards = 0;
        dilithiumRewards = 0;
        pointsReward = 0;


        if (isMissionCompleted)
        {
            PlanetSessionData PlanetData = PlanetSessionSavedData.Instance().getPlanetData(SV_OfficerStorymanager.Instance().GetPlanetCodeOfAwayMission());
           
            AMManager.Instance().isMissionCompletedSuccessfully = true;

            AwayMissionMapStruct AMData = GameInfoController.Instance().GetAwayMissionDataDict()[SV_OfficerStorymanager.Instance().GetMapCodeOfAwayMission()];

            // AMXPReward is comma-separated and only its first entry is used, times the number of
            // objectives. A first entry of 15 with 4 objectives gives 60 XP.
            string xpWeightageLevel = MVController.Instance().getStringMasterValueBasedOnKey("AMXPReward");
            string[] AMXPRewardSplit = xpWeightageLevel.Split(',');

            int currentxp =int.Parse(AMXPRewardSplit[0]) * AMData.objectivesList.Count;

            commandRewards = AMManager.Instance().commandColletedInAMBattle;
            researchRewards = AMManager.Instance().researchColletedInAMBattle;
            powerRewards = AMManager.Instance().powerColletedInAMBattle;
            dilithiumRewards = AMManager.Instance().dilithiumColletedInAMBattle;
            pointsReward = currentxp;

            commandTxt.text = "+" + commandRewards.ToString();
            dilithiumTxt.text = "+" + dilithiumRewards.ToString();
            powerTxt.text = "+" + powerRewards.ToString();
            researchTxt.text = "+" + researchRewards.ToString();
            pointsTxt.text = "+" + pointsReward.ToString();

            // Rows are only switched on here, never off, so a row with a zero amount keeps
            // whatever visibility it had before this call.
            if (commandRewards > 0)
            {
                commandGO.SetActive(true);
            }

            if (researchRewards > 0)
            {
                researchGO.SetActive(true);
            }

            if (powerRewards > 0)
            {
                powerGO.SetActive(true);
            }

            if (dilithiumRewards > 0)
            {
                dilithiumGO.SetActive(true);
            }

            if (pointsReward > 0)
            {
                XpGO.SetActive(true);
            }

            if (GlobalVariable.Instance.g_iCurrentLevel < 0)
                GlobalVariable.Instance.g_iCurrentLevel = 0;

            if (CloakedManager.Instance().isOfficerCloaked == true)
            {
                OfficerDataStruct officerStruct = GameInfoController.Instance().GetOfficerDataDict()[CloakedManager.Instance().officerCloaked];
                officerFound.GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(CloakedManager.Instance().officerCloaked);
                officerGO.SetActive(true);
                officerFoundText.gameObject.SetActive(true);
                officerName.text = officerStruct.label;
            }
            else
            {
                officerFound.SetActive(false);
                officerFoundText.gameObject.SetActive(false);
            }

            transform.Find("PopUpBG/DoubleFrame/Title").GetComponent<Text>().text = LocalizationManager.Instance.GetText("CONGRATULATION_TITLE");
            LocalizationManager.Instance.AddText(transform.Find("PopUpBG/DoubleFrame/Title").GetComponent<Text>(), "CONGRATULATION_TITLE");

            transform.Find("PopUpBG/DoubleFrame/Continue/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_CONTINUE");
            LocalizationManager.Instance.AddText(transform.Find("PopUpBG/DoubleFrame/Continue/Text").GetComponent<Text>(), "UI_CONTINUE");

            transform.Find("PopUpBG/DoubleFrame/BeamOut/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("COMMON_OK");
            LocalizationManager.Instance.AddText(transform.Find("PopUpBG/DoubleFrame/BeamOut/Text").GetComponent<Text>(), "COMMON_OK");

            //stop the map and move to story section
            SV_OfficerStorymanager.Instance().isReturningFromAwayMissionAfterWon = true;
            SV_OfficerStorymanager.Instance().MoveToNextStep();
            
        }

    }

    /// <summary>
    /// Starts the closing tween, which destroys the popup when it finishes, and runs continueAction
    /// right away without waiting for it. Without a TweenAnimationManager the popup is not
    /// destroyed, but continueAction still runs.
    /// </summary>
    public void OnClickContinueButton()
    {

        if (TweenAnimationManager.Instance() != null)
        {

            // The tween animates the popup's second child, not the root object.
            TweenAnimationManager.Instance().PopUpOutgoing(this.gameObject.transform.GetChild(1).transform, 0.15f, () =>
            {
                this.gameObject.SetActive(false);
                Destroy(this.gameObject);

            }
           );
        }

        continueAction();
        
    }
    /// <summary>
    /// Picks the exit path by whether the officer story's away mission panel is open. In both paths
    /// the popup is destroyed and the exit action runs only after the closing tween completes. With
    /// no TweenAnimationManager, neither happens.
    /// </summary>
    public void OnClickExit()
    {
        if (SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
        {

            if (TweenAnimationManager.Instance() != null)
            {

                TweenAnimationManager.Instance().PopUpOutgoing(this.gameObject.transform.GetChild(1).transform, 0.15f, () =>
                {
                    Destroy(this.gameObject);
                    OfficerStoryExitAction();

                }
               );
            }
        }
        else
        {

            if (TweenAnimationManager.Instance() != null)
            {

                TweenAnimationManager.Instance().PopUpOutgoing(this.gameObject.transform.GetChild(1).transform, 0.15f, () =>
                {
                    Destroy(this.gameObject);
                    exitAction();

                }
               );
            }
        }
    }

    /// <summary>
    /// Applies rewards to the HUD and restores the mission screen. When rewards were doubled, the
    /// battle-collected amounts from AMManager are passed to UpdateResources. XP uses pointsReward,
    /// which already includes any doubling. The away mission session data is reset at the end.
    /// </summary>
    public void exitAction()
    {
        if (isRewardsDoubled)
        {
            Hud.Instance().UpdateResources(AMManager.Instance().commandColletedInAMBattle, AMManager.Instance().researchColletedInAMBattle, AMManager.Instance().powerColletedInAMBattle, AMManager.Instance().dilithiumColletedInAMBattle, false,false,false,true, true);
        }
        Hud.Instance().UpdateRewardsXP(pointsReward, null);
        Hud.Instance().UpdateHUDData();

        AMManager.Instance().showWinLoosePopup = true;
        AMManager.Instance().enableAbortAndSkipTurnButtons(true);
        SessionAwayMissionData.getSessionAwayMissionData().resetAllData();

        //hud UI - show all the panels
        HUDUI.Instance().StartCoroutine(HUDUI.Instance().YesButtonAction(null));
    }

    /// <summary>
    /// Same closing steps as exitAction, but with no resource or XP update.
    /// </summary>
    public void OfficerStoryExitAction()
    {
        AMManager.Instance().showWinLoosePopup = true;
        AMManager.Instance().enableAbortAndSkipTurnButtons(true);
        SessionAwayMissionData.getSessionAwayMissionData().resetAllData();

        //hud UI - show all the panels
        HUDUI.Instance().StartCoroutine(HUDUI.Instance().YesButtonAction(null));
    }

    /// <summary>
    /// Gives XP with pointsTxt's transform passed along, refreshes the HUD and flags the away
    /// mission level for reset. No resources are passed here.
    /// </summary>
    public void continueAction()
    {
        Hud.Instance().UpdateRewardsXP(pointsReward, pointsTxt.transform);
        Hud.Instance().UpdateHUDData();
        AMManager.Instance().showWinLoosePopup = true;
        AMManager.Instance().enableAbortAndSkipTurnButtons(true);
        AMManager.Instance().resetAwayMissionLevel = true;
    }

    /// <summary>
    /// Lists every player unit whose health is below its maximum, adds one card under injuredPanel
    /// per officer and sums the heal price. The panel and heal button are activated only when at
    /// least one officer is injured, and the button setup below depends on that.
    /// </summary>
    private void ShowInjuredOfficers()
    {
        injuredOfficerCodes = new List<string>();
        // Per-officer price from the HUD, cast to int. With a price of 10 and three injured
        // officers, a field starting at 0 ends at 30.
        int Cost = (int)Hud.Instance().deepLinkHealCost;
        for (int i = 0; i < PlayerManager.Instance()._playerList.Count; i++)
        {
            PlayerStateMachine PlayerState = PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>();
            if (PlayerState != null && PlayerState.GetHealthPoints() < PlayerState.GetMaxHealthPoints())
            {
                injuredOfficerCodes.Add(PlayerState.officerCode);
                deepLinkHealCost += Cost;

                GameObject officerGO = Instantiate(injuredOfficerGO);
                officerGO.transform.SetParent(injuredPanel.transform);
                officerGO.name = PlayerState.officerCode;
                officerGO.transform.localScale = Vector3.one;
                officerGO.transform.Find("OfficerImage").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(PlayerState.officerCode);
                officerGO.SetActive(true);

                if (!injuredPanel.activeSelf)
                {
                    injuredPanel.SetActive(true);
                    healButton.SetActive(true);
                }
            }
        }
        // An active healButton means the loop found an injured officer. Listeners are reset so
        // only one handler exists.
        if (healButton.activeSelf)
        {
            healButton.transform.Find("Image/Cost").GetComponent<Text>().text = deepLinkHealCost.ToString();
            injuredOfficerTitle.text = LocalizationManager.Instance.GetText("INJURED_OFFICER_TITLE");

            healButton.GetComponent<Button>().onClick.RemoveAllListeners();
            healButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false);
                // If the total exceeds the player's dilithium, an alert is parented to this popup
                // and nothing is charged.
                if (deepLinkHealCost > Hud.Instance()._CollectibleDilithium)
                {
                    PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "ALERT_RESOURCE_DEFICIENCY", "COMMON_OK", null);
                    PopUp.Instance()._popupObject.transform.SetParent(transform);
                    return;
                }
                // Okay and heal buttons are disabled before healing; okay is enabled again at the
                // end of HealingEffect.
                okayButton.interactable = false;
                HealOfficerFromResultScreen();
                healButton.GetComponent<Button>().interactable = false;
            });
        }
    }

    
    /// <summary>
    /// Charges deepLinkHealCost as dilithium through the HUD, sets each listed officer's saved
    /// health to its maximum and re-adds the officer to the mission's assigned officers. It then
    /// plays the healing effect and logs analytics.
    /// </summary>
    private void HealOfficerFromResultScreen()
    {
        //update the hud
        Hud.Instance().UpdateResources(0, 0, 0, deepLinkHealCost, true, false, false, true, true);
        for (int i = 0; i < injuredOfficerCodes.Count; i++)
        {
            SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(injuredOfficerCodes[i]);
            //save the health in session player officers
            SessionOfficerSavedData.Instance().saveOfficerHealth(officerData.code, officerData.maxHealth);
            //update the card bar in up
            SessionCommon.Instance().UpdateAMAssignedOfficer(officerData.code, MISSION_OFFICER.ADD);
        }

        StartCoroutine(HealingEffect());
        Utility.DebugLog("Deep Link Healing: injured officer healed using deep link healing");

        //Analytics
        Dictionary<string, object> analyticsData = new Dictionary<string, object>()
        {
            {"Current_level", Hud.Instance()._currentLevel },
            { "Dilithium", deepLinkHealCost},
            { "Planet_Name", planetName},
            { "Map_code", mapCode},
        };
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.AM_Heal_Deeplink, analyticsData);
    }

    IEnumerator HealingEffect()
    {
        // Starts at child 1, so the first child of injuredPanel is not recolored. Each remaining
        // card turns green, its officer image turns white and its Animator stops, one card every
        // 0.25 seconds.
        for(int i = 1; i < injuredPanel.transform.childCount; i++)
        {
            GameObject injuredOfficerGO = injuredPanel.transform.GetChild(i).gameObject;
            injuredOfficerGO.GetComponent<Image>().color = Color.green;
            injuredOfficerGO.transform.Find("OfficerImage").GetComponent<Image>().color = Color.white;
            injuredOfficerGO.GetComponent<Animator>().enabled = false;
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_UNSELECT_CARD, false);
            yield return new WaitForSeconds(0.25f);
        }
        // The title changes and the okay button is enabled again only after every card has been
        // processed.
        injuredOfficerTitle.text = LocalizationManager.Instance.GetText("OFFICER_HEALED");
        injuredOfficerTitle.color = Color.green;
        okayButton.interactable = true;

    }
}
