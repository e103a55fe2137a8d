/*
 * Runs the PvP lobby screen: it starts a match search after a row of entry checks, fills in both
 * players' names, ranks, portraits and fleet grids, and loads the PvP scene once both sides are
 * ready. There are two ready paths. In network mode (PSectorManager.isOnlineBattleMode), each side
 * sets its own flag on FBNetworkPlayer and Update polls both flags. Otherwise, timers kept on
 * FBOnlineGameplayHandler decide when the battle starts. Those timers are created by
 * ReadyForBattleButtonAction_UNET, polled in Update and cleared by Update or BackButtonUNET. Init
 * writes through netManager, which Start assigns, so Init must come after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class FleetBattleUIManager : MonoBehaviour
{
    /// <summary>
    /// Cached by Instance() on first successful lookup and then reused for every later call.
    /// </summary>
    static FleetBattleUIManager instance;

    public GameObject lobbyPanel;
    public GameObject waitingPanel;
    public GameObject waitingPanelUNET;
    public GameObject searchingPanel;
    public Button readyforBattleButton;
    public Button searchingCancelButton;
    public Button searchCloseButton;
    public Button newOpponentButton;
    public Text playerName;
    public Text opponentName;
    /// <summary>
    /// Localization keys, not display text; Start overwrites whatever the inspector set with these
    /// same keys.
    /// </summary>
    public string StrWaitingForOpponent = "WAITING_OPPONENT";
    public string StrOpponentIsReady = "WAITING_YOU";
    public GameObject playerGrid; 
    public GameObject enemyGrid;
    public GameObject pvpShipInfoPanel;
    public Color playerProfileBGColor;
    public Color opponenetProfileBGColor;

    private FBNetworkManager netManager;
    private FBNetworkPlayer networkPlayer;
    private FBOnlineGameplayHandler fbogHandler;

    /// <summary>
    /// States for the network-mode ready check in Update; the flow only moves forward, NONE to
    /// GO_TO_BATTLE to BATTLE_STARTED.
    /// </summary>
    const int NONE = -1;
    const int GO_TO_BATTLE = 0;
    const int BATTLE_STARTED = 1;
    /// <summary>
    /// Never reset to NONE in this class, so the network-mode scene load runs at most once per
    /// instance.
    /// </summary>
    private int _state = NONE;

    /// <summary>
    /// Looks up this component on the scene object named "Canvas". If no such object exists, it
    /// returns null, and each later call searches again until one is found.
    /// </summary>
    public static FleetBattleUIManager Instance()
    {
        if (instance == null)
        {
            // Find GameObject in scene.
            if (GameObject.Find("Canvas") != null)
            {
                instance = GameObject.Find("Canvas").GetComponent<FleetBattleUIManager>();
            }
        }
        return instance;
    }

    /// <summary>
    /// Stores the player both here and on the network manager in one chained assignment. netManager
    /// is only set in Start, so calling this earlier would dereference null.
    /// </summary>
    public void Init(FBNetworkPlayer netPlayer)
    {
         networkPlayer = netManager.m_NetPlayer = netPlayer;
    }

    private void OnDisable()
    {
    }

    public void OnClientBattleStartedChanged(bool value)
    {
    }

    public void OnServerBattleStartedChanged(bool value)
    {
    }

    /// <summary>
    /// Order matters: Instance lookups come first because Init and Update rely on netManager and
    /// fbogHandler.
    /// </summary>
    void Start()
    {
        StrWaitingForOpponent = "WAITING_OPPONENT";
        StrOpponentIsReady = "WAITING_YOU";
        netManager = FBNetworkManager.Instance;        
        fbogHandler = FBOnlineGameplayHandler.Instance();

        // The grids are found by child name under lobbyPanel, replacing any references set in the
        // inspector.
        playerGrid = lobbyPanel.transform.Find("PlayerGrid").gameObject;
        enemyGrid = lobbyPanel.transform.Find("OpponentGrid").gameObject;

        //Loc
        searchingPanel.transform.Find("CancelButton/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_CANCEL");
        // Each label gets its current translation at once and is also handed to
        // LocalizationManager.AddText with its key.
        LocalizationManager.Instance.AddText(searchingPanel.transform.Find("CancelButton/Text").GetComponent<Text>(), "UI_CANCEL");
        lobbyPanel.transform.Find("NewOpponent/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("NEW");
        LocalizationManager.Instance.AddText(lobbyPanel.transform.Find("NewOpponent/Text").GetComponent<Text>(), "NEW");
        lobbyPanel.transform.Find("Fight/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_ENGAGE");
        LocalizationManager.Instance.AddText(lobbyPanel.transform.Find("Fight/Text").GetComponent<Text>(), "UI_ENGAGE");
    }

    /// <summary>
    /// Activates the ship info panel and shows the label from the saved data entry for shipCode.
    /// </summary>
    public void ShowPVPShipInfo(string shipCode)
    {
        pvpShipInfoPanel.SetActive(true);
        pvpShipInfoPanel.transform.Find(string.Empty).GetComponent<Text>().text = SessionShipSavedData.Instance().getShipData(shipCode).label;
    }

    void Update()
    {
        // Network mode waits on the two ready flags; the other mode waits on the timers that
        // ReadyForBattleButtonAction_UNET created.
        if (PSectorManager.isOnlineBattleMode)
        {
            // Update can run before Init has supplied the player, so it does nothing until then.
            if (networkPlayer == null)
            { return; }

            switch (_state)
            {
                case NONE:
                    // The server and client each set their own flag in
                    // ReadyForBattleButtonAction_UNET, so this holds only after both sides have
                    // pressed engage.
                    if (networkPlayer.serverBattleStarted && networkPlayer.clientBattleStarted) // Start battle 
                        _state = GO_TO_BATTLE;
                    break;

                // The scene load is put off to the frame after both flags are seen, and the state
                // then moves on so it cannot start again.
                case GO_TO_BATTLE:
                    StartOnlineBattle_UNET();
                    _state = BATTLE_STARTED;
                    break;

                case BATTLE_STARTED:
                    break;
            }
        }
        else
        {
            // playerEngageTimer is set only after the player taps engage while the engage timer is
            // still running, so this branch covers the wait for the simulated opponent.
            if(fbogHandler.playerEngageTimer != null)
            {
                // Both timers are destroyed and nulled before the scene load so this branch cannot
                // fire again on the next frame.
                if (fbogHandler.playerEngageTimer.isTimerCompleted)
                {
                    fbogHandler.playerEngageTimer.Destroy();
                    fbogHandler.playerEngageTimer = null;
                    fbogHandler.waitingForOpponentTimer.Destroy();
                    fbogHandler.waitingForOpponentTimer = null;
                    StartOnlineBattle_UNET();
                }
                else
                {
                    // draw timer 
                    Time_HHMMSS timeLeft = new Time_HHMMSS(fbogHandler.waitingForOpponentTimer.getDuration() - fbogHandler.waitingForOpponentTimer.getRemainingTime(), false);
                    // The figure shown is elapsed time, that is duration minus remaining; a
                    // 30-unit wait with 12 remaining shows 18.
                    waitingPanelUNET.transform.Find("Timer").GetComponent<Text>().text = timeLeft.formattedTime;
                }
            }
        }
    }

    /// <summary>
    /// Sets interactable only on the engage button but greys or whitens both labels, so callers
    /// pair it with UINewOpponentButtonEnableDisable to keep the new-opponent button in step.
    /// </summary>
    public void UIEngageButtonEnableDisable(bool enable)
    {
        readyforBattleButton.GetComponent<Button>().interactable = enable;
        if (enable)
        {
            readyforBattleButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
            newOpponentButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
        }
        else
        {
            readyforBattleButton.transform.Find("Text").GetComponent<Text>().color = Color.grey;
            newOpponentButton.transform.Find("Text").GetComponent<Text>().color = Color.grey;
        }
    }

    /// <summary>
    /// The label colour follows interactable: white when enabled, grey when disabled.
    /// </summary>
    public void UINewOpponentButtonEnableDisable(bool enable)
    {
        newOpponentButton.GetComponent<Button>().interactable = enable;
        if (enable)
        {            
            newOpponentButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
        }
        else
        {            
            newOpponentButton.transform.Find("Text").GetComponent<Text>().color = Color.grey;
        }
        
    }

    /// <summary>
    /// Both buttons are locked first so a second tap cannot send a duplicate ready signal or leave
    /// mid-handshake.
    /// </summary>
    public void ReadyForBattleButtonAction_UNET()
    {
        UIEngageButtonEnableDisable(false);
        UINewOpponentButtonEnableDisable(false);

        if (PSectorManager.isOnlineBattleMode)
        {
            if (!waitingPanelUNET.activeSelf)
                waitingPanelUNET.SetActive(true);

            // Each side sets only its own flag and then tells the other side (RPC from the server,
            // command from the client); Update starts the battle once both flags are true.
            if (networkPlayer.isServer)
            {
                networkPlayer.NetworkserverBattleStarted = true;
                networkPlayer.CallRpcServerReady();
            }
            else
            {
                networkPlayer.NetworkclientBattleStarted = true;
                networkPlayer.CallCmdClientReady();
            }
        }
        else
        {
            // A non-null engageTimer means the player is engaging first. A null engageTimer means
            // the opponent is already waiting, so the battle starts at once. If engageTimer exists
            // but has completed, neither happens and only the analytics below are logged.
            if (fbogHandler.engageTimer != null)
            {
                if (!fbogHandler.engageTimer.isTimerCompleted)
                {
                    fbogHandler.engageTimer.Destroy();
                    fbogHandler.engageTimer = null;

                    // The simulated opponent's ready delay is drawn between the handler's minimum
                    // and maximum. Update starts the battle when playerEngageTimer completes.
                    int playerTimeOffi = UnityEngine.Random.Range(fbogHandler.MIN_BOT_ENGAGE_TIME, fbogHandler.MAX_BOT_ENGAGE_TIME);
                    const int WAIT_TIME = 30;
                    // The two timers are always created together here, so Update can read
                    // waitingForOpponentTimer whenever playerEngageTimer is non-null.
                    fbogHandler.playerEngageTimer = new Timer(playerTimeOffi, 10 * 1000, 0, 0);
                    fbogHandler.waitingForOpponentTimer = new Timer(WAIT_TIME, 100 * 1000, 0, 0);

                    if (!waitingPanelUNET.activeSelf)
                        waitingPanelUNET.SetActive(true);

                    Text waitingText = waitingPanelUNET.transform.Find("Text").GetComponent<Text>();
                    LoadingText(StrWaitingForOpponent, waitingText);
                }
            }
            else
            {
                // This branch assumes waitingForYouTimer exists whenever engageTimer is null.
                fbogHandler.waitingForYouTimer.Destroy();
                fbogHandler.waitingForYouTimer = null;
                StartOnlineBattle_UNET();
            }

            // Both analytics events are logged on every tap outside network mode, whichever branch
            // ran above.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("Current_level", Hud.Instance()._currentLevel);
            dict.Add("No.of_ships", STGameManager.Instance().getAvailableShipsforBattle().Count);
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.BATTLE_ENGAGE, dict);


            // A fresh dictionary is needed because the first one has already been passed to
            // OnLogEvent.
            dict = new Dictionary<string, object>();
            dict.Add("play_id", SessionManager.Instance().getUser());
            dict.Add("mode", "PvP");
            dict.Add("defender_id", null);
            dict.Add("pve_energy_used", null);
            dict.Add("pvp_energy_used", null);
            dict.Add("map_name", null);
            dict.Add("mission_number", SessionCommon.Instance().GetNoOfBattledsPlayed() + 1); // Battles played count is increased only after the battle, so add one for the current mission
            dict.Add("mastery_number", null);
            dict.Add("is_revenge", false);
            dict.Add("is_pvp", false);
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.play_starts, dict);
        }
    }

    /// <summary>
    /// The peer is told the player left before the lobby is torn down. An RPC is sent from the
    /// server and a command from the client, mirroring the ready signalling.
    /// </summary>
    public void NewOpponentButtonAction_UNET()
    {
        if (waitingPanelUNET.activeSelf)
            waitingPanelUNET.SetActive(false);

        if (PSectorManager.isOnlineBattleMode)
        {
            if (networkPlayer.isServer)
            {
                networkPlayer.CallRpcPlayerLeft();
            }
            else
            {
                networkPlayer.CallCmdPlayerLeft();
            }
        }

        STGameManager.Instance().TriggerCurrentLevelOnlyEvent(STAnalytics.EVENT_NAME.NEW_OPPONENT);
        // Invoke finds the target by method name, so renaming InvokeFindNewOpponent silently
        // breaks this call. The 0.25 s delay lets the leave message go out before BackButtonUNET
        // disconnects.
        base.Invoke("InvokeFindNewOpponent", 0.25f);
    }

    /// <summary>
    /// Resets the lobby, then searches again. Passing true makes FindMatch skip the RIFT_TAP
    /// analytics event, because NEW_OPPONENT was already logged.
    /// </summary>
    private void InvokeFindNewOpponent()
    {
        BackButtonUNET();
        FindMatch(true);
    }

    /// <summary>
    /// Checks run in this order, and the first failing check shows one alert and stops: panning
    /// view (silent return), the StopPvP master value, player level, fleet setup tutorial, ship
    /// count, then officer assignment. Only when every check passes is the HUD changed and a search
    /// or the PvP tutorial started.
    /// </summary>
    public void FindMatch(bool isFromNewOpponent = false)
    {
        if(PSectorManager.Instance().isPanningSystemView)
        {
            return;
        }

        // A StopPvP master value of 1 shows the disabled alert and blocks the search; any other
        // value lets it continue.
        int stopPVPValue = MVController.Instance().getMasterValueBasedOnKey("StopPvP");
        bool isPVPAllowed = (stopPVPValue == 1);
        if (isPVPAllowed)
        {
            PopUp.Instance().CreateAlertWithOneButton("DISABLE_PVP_TITLE", "DISABLE_PVP_MESSAGE", "COMMON_OK", null);
            return;
        }

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);

        if(!isFromNewOpponent)
            STGameManager.Instance().TriggerCurrentLevelOnlyEvent(STAnalytics.EVENT_NAME.RIFT_TAP);

        // For example, with MIN_LVL_FOR_PVP at 5, the message reads the "YOU_NEED_REACH" text
        // followed by " 5".
        if (Hud.Instance()._currentLevel < Hud.Instance().MIN_LVL_FOR_PVP)
        {
            string message = LocalizationManager.Instance.GetText("YOU_NEED_REACH") + " " + Hud.Instance().MIN_LVL_FOR_PVP;
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", message, "COMMON_OK", null);
        }
        else if (!MainDriver.Instance().IsFleetSetupTutorialCompleted())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", LocalizationManager.Instance.GetText("FINISH_FLEET_FIRST"), "OK", null);
        }
        else if (STGameManager.Instance().getAvailableShipsforBattle().Count == 0)
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_START_FAILURE", "OK", null);
        }
        else if (!STGameManager.Instance().CheckIfOfficersAssignedToAllShips())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_ASSIGN_OFFICER_REQUEST", "OK", null);
        }
        else
        {
                Hud.Instance().ToggleDilithiumButton(false);
                Hud.Instance().hudBottomPanel.ShowCommonBottomPanel(false);
                Hud.Instance().BlockTouchBackground(true);
                // A first visit during an active tutorial goes into the PvP tutorial instead of a
                // real search. The cast assumes "PVPCOMPLETED" always holds a bool.
                if(MainDriver.Instance().isTutorialActive && !MainDriver.Instance()._tutManager.isPVPstarted && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
                {                    
                    StartPVPTutorial();
                }
                else
                {
                    // Back is blocked until the PvP tutorial is completed, so a new player cannot
                    // leave the search halfway through.
                    if(!MainDriver.Instance().IsPvPTutorialCompleted())
                    {
                        ExitTheGame.Instance().isBackButtonEnable = false;
                    }
                    else
                    {
                        ExitTheGame.Instance().isBackButtonEnable = true;
                    }

                    searchingPanel.SetActive(true);
                    Text searchingText = searchingPanel.transform.Find("Text").GetComponent<Text>();
                    LoadingText(Const.PVP_LOADINGMSG, searchingText);
                    // Earlier runtime listeners are removed before a new one is added each time a
                    // search starts.
                    searchingCancelButton.onClick.RemoveAllListeners();
                    searchingCancelButton.onClick.AddListener(() =>
                    {
                        TweenAnimationManager.Instance().ButtonFeedback(searchingCancelButton.transform, Vector3.one, Vector3.one*0.8f);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
                        CancelSearch();
                    });
                
                    // Sets the match name before the bot timer and button setup below;
                    // UpdateRoomName sets the same name again later.
                    netManager.SetMatchName(STGameManager.Instance().GetPvP_MatchName(STGameManager.PvPPlayerType.None));

                    int playerReadyTime = UnityEngine.Random.Range(2, Const.BOT_START_TIME + 1);
                    // botStartTimer lasts Const.BOT_START_TIME; CancelSearch stops it through
                    // StopBotTime.
                    FBOnlineGameplayHandler.Instance().botStartTimer = new Timer(Const.BOT_START_TIME, 10 * 1000, 0, 0);

                    UIEngageButtonEnableDisable(true);
                    UINewOpponentButtonEnableDisable(true);
                    // Runs on this component, so the rank request stops if this object is
                    // destroyed or deactivated.
                    StartCoroutine(SKApiHandler.Instance.GetUserGlobalRank());
                }
        }
    }

    /// <summary>
    /// Acts only while MainDriver reports being in the system view. The "NOPVP" cheat value skips
    /// the tutorial by marking it completed; otherwise the intro state starts unless it is already
    /// completed.
    /// </summary>
    public void StartPVPTutorial()
    {
        if(MainDriver.Instance().IsInSystem())
        {
            TutorialStateMachine tutStateMachine = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();

            if (tutStateMachine.tutorialPVP_CHEAT == "NOPVP")
            {
                tutStateMachine.ShowAllButton(true);
                tutStateMachine.tutorialSessionData.SaveTutorialData("PVPCOMPLETED", true);
            }
            else
            {
                if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
                {
                    tutStateMachine.ChangeState<TutorialPVPIntroduction>();
                }
            }
        }
    }

    /// <summary>
    /// Undoes FindMatch's HUD changes, stops the bot timer and disconnects at once; the panel
    /// itself is hidden only when the outgoing tween finishes.
    /// </summary>
    public void CancelSearch()
    {
        Hud.Instance().ToggleDilithiumButton(true);
        Hud.Instance().BlockTouchBackground(false);
        Hud.Instance().hudBottomPanel.ShowCommonBottomPanel(true);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        FBOnlineGameplayHandler.Instance().StopBotTime();
        netManager.Disconnect();
        if (TweenAnimationManager.Instance()) {
            TweenAnimationManager.Instance().PopUpOutgoing(searchingPanel.transform, 0.15f, () =>
            {
                Hud.Instance().BlockTouchBackground(false);
                searchingPanel.SetActive(false);
                // The scale is left at 0.75 after hiding; searchNewOpponent sets it back to one
                // before showing the panel again.
                searchingPanel.transform.localScale = Vector3.one*0.75f;
            });
        }
        ExitTheGame.Instance().isBackButtonEnable = true;
    }

    /// <summary>
    /// Shared by both ready paths. It records the PvP scene as the one loading, shows the loading
    /// screen with hint 1, frees unused assets and starts the asynchronous scene load.
    /// </summary>
    public void StartOnlineBattle_UNET()
    {
        MainDriver.Instance().sceneLoading = Const.SCENE.PvP.ToString();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        MainDriver.Instance().enableLoading(true, true, false);
        Resources.UnloadUnusedAssets();
        waitingPanel.SetActive(false);

        MainDriver.Instance().setLoadingHint(1);
        SceneManager.LoadSceneAsync(Const.SCENE.PvP.ToString());
    }

    public void UpdateRoomName()
    {
        netManager.SetMatchName(STGameManager.Instance().GetPvP_MatchName(STGameManager.PvPPlayerType.None));
    }

    /// <summary>
    /// Sets the opponent's rank, then fills both profile cards. Outside network mode, once the PvP
    /// tutorial is completed, the opponent rank is random. A player rank of 53 or lower gives 51 to
    /// 99, since the int Random.Range excludes its maximum. A higher rank gives a value within
    /// rankRange of it; for example, rank 200 with range 50 gives 150 to 249.
    /// </summary>
    public void setNames(string player, string opponent, string opponentProfileCode)
    {
        // Random opponent rank within the configured range around the player rank
        var rankRange = MVController.Instance().getMasterValueBasedOnKey("OpponentPublicRankRange");

        if (!MainDriver.Instance().IsPvPTutorialCompleted())
        {             

            // During the PvP tutorial the opponent gets a rank from 90000 to 99998.
            Hud.Instance()._publicRankOfOpponent = UnityEngine.Random.Range(90000, 99999);          
        }
        else if(!PSectorManager.isOnlineBattleMode)
        {
            if (Hud.Instance()._publicRank < 54)
            {
                Hud.Instance()._publicRankOfOpponent = UnityEngine.Random.Range(51, 100);
            }
            else if (Hud.Instance()._publicRank > 53)
            {
                Hud.Instance()._publicRankOfOpponent = UnityEngine.Random.Range(Hud.Instance()._publicRank - rankRange, Hud.Instance()._publicRank + rankRange);
            }
            else if (Hud.Instance()._publicRank < 10 && Hud.Instance()._publicRank != 1)
            {
                Hud.Instance()._publicRankOfOpponent = UnityEngine.Random.Range(1, rankRange);
            }
            else if (Hud.Instance()._publicRank == 1)
            {
                // In case of player has rank 1 and opponent rank is zero which have results as NA 
                Hud.Instance()._publicRankOfOpponent = UnityEngine.Random.Range(2, rankRange);
            }
        }

        // The two ranks are never shown as equal; a tie moves the opponent one place up, for
        // example 120 to 119.
        if (Hud.Instance()._publicRankOfOpponent == Hud.Instance()._publicRank)
        {
            Hud.Instance()._publicRankOfOpponent = Hud.Instance()._publicRank - 1;
        }

        lobbyPanel.transform.Find("PlayerProfile/ProfileName").GetComponent<Text>().text = player;        
        lobbyPanel.transform.Find("PlayerProfile/ProfileImage").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite( Hud.Instance()._playerProfileImgCode);

        // A player rank of zero is shown as the localized "NA" text instead of a number.
        if (Hud.Instance()._publicRank == 0)
        {
            lobbyPanel.transform.Find("PlayerProfile/Rank").GetComponent<Text>().text = LocalizationManager.Instance.GetText("TXT_RANK") + " " + 
                LocalizationManager.Instance.GetText("NA");
        }
        else
        {
            lobbyPanel.transform.Find("PlayerProfile/Rank").GetComponent<Text>().text = LocalizationManager.Instance.GetText("TXT_RANK") + " " + Hud.Instance()._publicRank;
        }


        lobbyPanel.transform.Find("OpponentProfile/ProfileName").GetComponent<Text>().text = opponent;

        lobbyPanel.transform.Find("OpponentProfile/ProfileName").GetComponent<Text>().color = Color.white;
        lobbyPanel.transform.Find("OpponentProfile").GetComponent<Image>().color = opponenetProfileBGColor;

        // The opponent rank is shown as an absolute value, and zero is shown as "NA" like the
        // player's.
        if (Mathf.Abs(Hud.Instance()._publicRankOfOpponent) == 0)
        {
            
            lobbyPanel.transform.Find("OpponentProfile/Rank").GetComponent<Text>().text = LocalizationManager.Instance.GetText("TXT_RANK") + " " +
                LocalizationManager.Instance.GetText("NA"); // Zero is not good  so To avoid its, checking with Mathf
        }
        else
        {
            lobbyPanel.transform.Find("OpponentProfile/Rank").GetComponent<Text>().text = LocalizationManager.Instance.GetText("TXT_RANK") + " " + Mathf.Abs(Hud.Instance()._publicRankOfOpponent);
        }
        // Every portrait is checked, so if several sprites share the name the last one wins. If
        // none matches, the image keeps its previous sprite.
        Sprite[] officerImageSprites = MainDriver.Instance().GetAllOfficerPortraitSpriteArray();
        for(int i = 0; i < officerImageSprites.Length; i ++)
        {
            if(officerImageSprites[i].name.Equals(opponentProfileCode))
            {
                lobbyPanel.transform.Find("OpponentProfile/ProfileImage").GetComponent<Image>().sprite = officerImageSprites[i];
            }
        }
    }

    /// <summary>
    /// Shows the search panel at full scale with an incoming tween, starts the dot animation and
    /// adds a cancel listener that only hides the panel.
    /// </summary>
    public void searchNewOpponent()
    {        
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT);
        searchingPanel.SetActive(true);
        searchingPanel.transform.localScale = Vector2.one;

        if (TweenAnimationManager.Instance())
        {
            TweenAnimationManager.Instance().PopUpIncoming(searchingPanel.transform, 0.4f);
        }

        Text searchingText = searchingPanel.transform.Find("Text").GetComponent<Text>();
        if (searchingPanel.activeSelf)
        {
            LoadingText(Const.PVP_LOADINGMSG, searchingText);
        }

        searchingCancelButton.onClick.AddListener(() =>
        {
            TweenAnimationManager.Instance().ButtonFeedback(searchingCancelButton.transform, Vector3.one, Vector3.one * 0.8f);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
            if (TweenAnimationManager.Instance())
            {
                TweenAnimationManager.Instance().PopUpOutgoing(searchingPanel.transform, 0.15f, () =>
                {
                    Hud.Instance().BlockTouchBackground(false);
                    searchingPanel.SetActive(false);
                    searchingPanel.transform.localScale = Vector3.one;
                });
            }
        });

    }


    /// <summary>
    /// Shows the localized message at once, then starts a separate coroutine that animates dots
    /// after it on the same Text.
    /// </summary>
    public void LoadingText(string loadingMsg, Text textPlace)
    {
        textPlace.text = LocalizationManager.Instance.GetText(loadingMsg);
        LocalizationManager.Instance.AddText(textPlace, loadingMsg);
        StartCoroutine(AddDotsWithText(textPlace, loadingMsg));
    }

    
    /// <summary>
    /// Each cycle lasts four seconds: one, two and three dots each for a second, then the bare
    /// message for a second. The active check runs only between cycles, so the loop ends up to four
    /// seconds after the text is hidden.
    /// </summary>
    public IEnumerator AddDotsWithText(Text loadingText, string msg)
    {
        loadingText.text = LocalizationManager.Instance.GetText(msg);
        LocalizationManager.Instance.AddText(loadingText, msg);
        while (loadingText.gameObject.activeInHierarchy)
        {
            for (int i = 0; i < 3; i++)
            {
                loadingText.text = loadingText.text + ".";
                yield return new WaitForSeconds(1.0f);
            }
            // The text is rebuilt from the key instead of trimming dots, so a language change
            // mid-cycle appears at the next reset.
            loadingText.text = LocalizationManager.Instance.GetText(msg);
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Works like StartOnlineBattle_UNET, but it also asks the server for a battle id and
    /// re-enables both lobby buttons before the scene load.
    /// </summary>
    public void StartOnlineBattle()
    {
        MainDriver.Instance().sceneLoading = Const.SCENE.PvP.ToString();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        // The request runs on MainDriver, which outlives the scene load that unloads the lobby.
        MainDriver.Instance().StartCoroutine(UpdateBattleStarted());

        MainDriver.Instance().enableLoading(true, true, false);
        Resources.UnloadUnusedAssets();
        waitingPanel.SetActive(false);
        UIEngageButtonEnableDisable(true);
        UINewOpponentButtonEnableDisable(true);

        MainDriver.Instance().setLoadingHint(1);
        SceneManager.LoadSceneAsync(Const.SCENE.PvP.ToString());
    }

    /// <summary>
    /// Asks the server for the battle id of this user and opponentSKUserName. On a response that
    /// Utility.isSuccess rejects, or one without "battleId", battleID keeps its previous value.
    /// </summary>
    IEnumerator UpdateBattleStarted()
    {
        string userName = SessionManager.Instance().getUser();
        string opponentUserName = FBOnlineGameplayHandler.Instance().opponentSKUserName;
        // The user names are put into the query string exactly as they are.
        string startBattleUrl = MainDriver.Instance().getSKURL() + "users/findOpponent.json?username=" + userName + 
            "&opUsername=" + opponentUserName;

        WWW www = new WWW(startBattleUrl);
        yield return www;

        if (Utility.isSuccess(www.text))
        {
            SimpleJSON.JSONNode node = SimpleJSON.JSONResult.Parse(www.text);

            if (node != null && node["battleId"] != null)
            {
                // int.Parse throws if the value is not an integer, which ends the coroutine
                // without setting battleID.
                FBOnlineGameplayHandler.Instance().battleID = int.Parse(node["battleId"].Value);
            }
        }
    }

    /// <summary>
    /// Each timer is destroyed and nulled only if present, so this can run whether or not an engage
    /// was in progress. It then restores the HUD, disconnects, closes the lobby and shows the
    /// sector map.
    /// </summary>
    public void BackButtonUNET()
    {
        if(fbogHandler.playerEngageTimer != null)
        {
            fbogHandler.playerEngageTimer.Destroy();
            fbogHandler.playerEngageTimer = null;
        }

        if (fbogHandler.waitingForYouTimer != null)
        {
            fbogHandler.waitingForYouTimer.Destroy();
            fbogHandler.waitingForYouTimer = null;
        }

        if (fbogHandler.waitingForOpponentTimer != null)
        {
            fbogHandler.waitingForOpponentTimer.Destroy();
            fbogHandler.waitingForOpponentTimer = null;
        }

        Hud.Instance().go_SideButtonPanel.EnableButtons(Hud.Instance().go_SideButtonPanel.settingButtonObject, Hud.Instance().go_SideButtonPanel.officerButtonObject);

        Hud.Instance().go_SideButtonPanel.StartPlayingAnimation();

        GameObject[] huds = { Hud.Instance().go_HUDInfoBoxMiddlePanel};
        Hud.Instance().EnableOrDisableGameobjects(huds, true);

        waitingPanel.SetActive(false);
        // Disconnecting here is what ends the match session for both the back and new-opponent
        // flows.
        netManager.Disconnect();
        lobbyPanel.SetActive(false);
        PSectorManager.Instance().SectorMap.SetActive(true);
    }

    /// <summary>
    /// Shows the "opponent left" alert and replaces the OK button's listeners, so OK returns to the
    /// sector map through BackButtonUNET and then closes the popup.
    /// </summary>
    public void OnOpponentSideBackButonPressed()
    {        
        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "PVP_OPPONENTS_LEFT", "OK", null);
        Button okButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        // This must come after CreateAlertWithOneButton, which builds the button; clearing it
        // first would leave the popup's own listeners in place.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            BackButtonUNET();
            PopUp.Instance().Destroy(0.0f, null);
        });
    }

    /// <summary>
    /// Fills either the local or the opponent grid with ship icons. Each sprite is found by the key
    /// shipCode + "_" + tag, where tag is 0 for the local player and 1 for the opponent, and each
    /// slot receives its FBShipInfo for PVPShip.
    /// </summary>
    public void updateFBPlayerGrid(FBPlayerData playerData, bool isLocalPlayer)
    {
        // Create a map required sprites
        Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>();

        Sprite[] shipsImage = ResourceDatabase.Instance().GetSpriteArray("PvPShips");
        for (int i = 0; i < shipsImage.Length; i++)
        {
            // Dictionary.Add throws if two sprites in "PvPShips" share a name.
            spriteMap.Add(shipsImage[i].name, shipsImage[i]);
        }

        Transform grid = null;
        int tag = 0;

        if (isLocalPlayer)
        {
            tag = 0;
            grid = playerGrid.transform;
        }
        else
        {
            tag = 1;
            grid = enemyGrid.transform;
        }

        // All five slots are hidden first, so slots beyond the ship count stay hidden. The grid
        // needs at least five children and at least as many as shipsList.
        for (int i = 0; i < 5; i++)
        {
            grid.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < playerData.shipsList.Count; i++)
        {
            FBShipInfo shipInfo = playerData.shipsList[i];
            // For example, ship code "abc" on the opponent grid gives the key "abc_1".
            string str = shipInfo.shipCode + "_" + tag.ToString();

            if(spriteMap.ContainsKey(str))
            {
                grid.GetChild(i).gameObject.SetActive(true);
                grid.GetChild(i).GetComponent<Image>().sprite = spriteMap[str];
            }
            else
            {
                grid.GetChild(i).gameObject.SetActive(true);
                // An unknown ship code falls back to the "o9" sprite for the same side, so that
                // sprite must exist in "PvPShips" or this lookup throws.
                grid.GetChild(i).GetComponent<Image>().sprite = spriteMap["o9" + "_" + tag.ToString()];
            }
            
            grid.GetChild(i).GetComponent<Image>().color = Color.white;
            // PVPShip receives the ship's data along with its image.
            grid.GetChild(i).GetComponent<PVPShip>().shipInfo = shipInfo;
        }

        spriteMap.Clear();
        spriteMap = null;
    }
}
