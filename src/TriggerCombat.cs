/*
 * Runs on a child of an enemy object and handles the player's contact with that enemy. Trigger
 * callbacks check the tile range and show, hide or register the enemy's popup action object with
 * AMManager, while mouse clicks are raycast to open an interaction popup. A click recorded in
 * Update is handled in FixedUpdate; when it hits a popup-tagged collider of a non-hostile enemy,
 * ShowDiplomacyPopup builds a one- or two-action popup from that enemy's data and wires its
 * buttons. The button callbacks read interactingESM, set at click time, check the active player's
 * remaining steps and either start science or diplomacy on the enemy or show a warning.
 */
using UnityEngine;


public class TriggerCombat : MonoBehaviour {
    /// <summary>
    /// Used as the tag compared in the trigger callbacks and as a layer name in the click raycast.
    /// </summary>
    const string			PLAYER_TAG = "Player";
    
    /// <summary>
    /// Enemy whose popup was clicked. The button lambdas read this field when they fire, not when
    /// they are added, so it must still point to that enemy when the player taps.
    /// </summary>
    EnemyStateMachine		interactingESM;
    
    /// <summary>
    /// Machine of this object's parent enemy. The trigger callbacks act on it, while a click may
    /// hit any enemy's popup.
    /// </summary>
    EnemyStateMachine		esm;
    Camera					mainCam;
    /// <summary>
    /// Carries a press seen in Update over to FixedUpdate.
    /// </summary>
    bool					clickPending						= false;
    
    AMManager				ammanagerInstance					= null;
    STGameManager			stgamemanagerInstance				= null;
    PlayerManager			playermanagerInstance				= null;
    
    /// <summary>
    /// Caches the manager singletons and the main camera. The parent must carry an
    /// EnemyStateMachine and a SpriteRenderer, or the lookups below fail.
    /// </summary>
    private void Start() {
        ammanagerInstance		= AMManager.Instance();
        stgamemanagerInstance	= STGameManager.Instance();
        playermanagerInstance	= PlayerManager.Instance();
        
        esm	= transform.parent.GetComponent<EnemyStateMachine>();

        // Hides the parent enemy's sprite as soon as this component starts.
        esm.GetComponent<SpriteRenderer>().enabled = false;

        mainCam = Camera.main;
    }

    private void Update() {
        // GetMouseButtonDown is true only during the frame of the press, and FixedUpdate may run
        // zero or several times per frame, so polling there could miss or repeat a press. Several
        // presses before one physics step collapse into one.
        if(Input.GetMouseButtonDown(0))
            clickPending = true;
    }

    private void FixedUpdate() {
        // Mouse clicks are recorded in Update and handled here on the next physics step.
        if(clickPending) {
            // Cleared before the raycast, so a press is handled once even when nothing is hit.
            clickPending = false;
            Ray			ray = mainCam.ScreenPointToRay(Input.mousePosition);
            // Casts from the camera through the cursor with no distance limit, against the Player
            // and EnemyCollision layers only. The shifts bind tighter than |, so both bits end up
            // in one mask.
            RaycastHit2D hit= Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, 1<<LayerMask.NameToLayer(PLAYER_TAG) | 1<<LayerMask.NameToLayer("EnemyCollision"));
            // RaycastHit2D converts to false when nothing was hit.
            if(hit != false) {
                // Only colliders tagged popup count, and only while this component's own enemy has
                // not interacted with the player.
                if(hit.collider != null && hit.collider.transform.tag == "popup" && !esm.isInteractedwithPlayer) {
                    // Clicks are ignored while AMManager's diplomacy timer still has time left.
                    if((ammanagerInstance._esmDiplomacy != null) && (ammanagerInstance._esmDiplomacy._timer != null)) {
                        if(ammanagerInstance._esmDiplomacy._timer.getRemainingTime() > 0) return;
                    }

                    // This local hides the esm field. It is the clicked collider's parent enemy,
                    // which need not be this object's parent.
                    EnemyStateMachine esm = hit.collider.transform.parent.GetComponent<EnemyStateMachine>();
                    // Hostile enemies never open the popup, and the popup action object must be
                    // active. It is hidden before the popup opens.
                    if((esm._subType != EnemyStateMachine.SubType.Hostile)
                    && (esm.getPopupActionObject().activeSelf)) {
                        esm.EnablePopupActionObject(false);
                        interactingESM = esm;
                        ShowDiplomacyPopup();
                    }
                }
            }
        }
    }

    private void ShowDiplomacyPopup() {
		// The popup is built for PlayerManager's current player, while the callbacks below search
		// the player list for the first active one.
		PlayerStateMachine	psm				= playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine>();
		
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false);
		
        // There are three layouts. A Lifeform race offers only action2 as a science action, an
        // InjuredNPC offers both actions, and any other enemy offers action2 as a diplomacy
        // action.
        if(interactingESM._enemyRaceType == EnemyStateMachine.RaceType.Lifeform) {
            // Remaining steps must cover action2Points: with 3 left and a cost of 4, only the
            // warning appears.
            int		actionPoints		= psm.GetRemainingSteps();
            if(actionPoints < interactingESM.action2Points) {
                ShowWarning();
            } else {
                PopUp.Instance().createInteractivePopUpCommon(LocalizationManager.Instance.GetText(interactingESM.label)
                                                               , interactingESM.description
                                                               , interactingESM.action2.ToString()
                                                               , string.Empty
                                                               , interactingESM.action2Description
                                                               , string.Empty
                                                               , interactingESM.gameObject.GetComponent<SpriteRenderer>().sprite
                                                               , psm
                                                               , "AM_NEUTRALIZE"
                                                               , string.Empty
															   , interactingESM.action2Points
                                                               , 0
                                                               , ammanagerInstance.getSuccessRate(psm.scienceSkills, interactingESM.action1SkillPoints)
                                                               , ammanagerInstance.getSuccessRate(psm.diplomacySkills, interactingESM.action2SkillPoints)
                                                               , 1);

                // After the shared builder runs, the first sub-panel is reskinned with the science
                // bar sprite and its button is rewired to the science callback at action2Points.
                GameObject popupObject = PopUp.Instance()._popupObject;
                Sprite sciencSkill = ResourceDatabase.Instance().GetSprite("Science bar");
				
                Transform subPanelContentTr = popupObject.transform.Find("Panel/SubPanel_1");

                subPanelContentTr.Find("SubPanelTitle").GetComponent<UnityEngine.UI.Image>().sprite = sciencSkill;
                UnityEngine.UI.Button scienceBtn = subPanelContentTr.Find("InitiateButton").GetComponent<UnityEngine.UI.Button>();
                // Listeners left from earlier popups are removed first. The new listener removes
                // them again after running, so one tap fires the action once.
                scienceBtn.onClick.RemoveAllListeners();
                scienceBtn.onClick.AddListener(() => { scienceButtonAction(interactingESM.action2Points); scienceBtn.onClick.RemoveAllListeners(); });

                if(actionPoints < interactingESM.action2Points)
                    scienceBtn.interactable = false;
            }
        } else {
            if(interactingESM._subType == EnemyStateMachine.SubType.InjuredNPC) {
				int		actionPoints		= psm.GetRemainingSteps();
                // At least one action must be affordable before the popup opens; with 5 points,
                // costs of 6 and 7 show only the warning.
                if(actionPoints < interactingESM.action1Points && actionPoints < interactingESM.action2Points) {
                    ShowWarning();
                } else {
                    PopUp.Instance().createInteractivePopUpCommon(LocalizationManager.Instance.GetText(interactingESM.label)
                                                                   , interactingESM.description
                                                                   , interactingESM.action1.ToString()
                                                                   , interactingESM.action2.ToString()
                                                                   , interactingESM.action1Description
                                                                   , interactingESM.action2Description
                                                                   , interactingESM.gameObject.GetComponent<SpriteRenderer>().sprite
                                                                   , psm
                                                                   , "UI_HEAL"
                                                                   , "AM_COMFORT"
                                                                   , interactingESM.action1Points
                                                                   , interactingESM.action2Points
                                                                   , ammanagerInstance.getSuccessRate(psm.scienceSkills, interactingESM.action1SkillPoints)
                                                                   , ammanagerInstance.getSuccessRate(psm.diplomacySkills, interactingESM.action2SkillPoints)
                                                                   , 2);

                    // Sub-panel one becomes the science action at action1Points and sub-panel two
                    // the diplomacy action at action2Points, each reskinned with its bar sprite.
                    GameObject popupObject = PopUp.Instance()._popupObject;
                    Sprite sciencSkill = ResourceDatabase.Instance().GetSprite("Science bar");
					
                    Transform subPanelContentTr = popupObject.transform.Find("Panel/SubPanel_1");

                    subPanelContentTr.Find("SubPanelTitle").GetComponent<UnityEngine.UI.Image>().sprite = sciencSkill;
                    UnityEngine.UI.Button scienceBtn = subPanelContentTr.Find("InitiateButton").GetComponent<UnityEngine.UI.Button>();
                    scienceBtn.onClick.RemoveAllListeners();
                    scienceBtn.onClick.AddListener(() => { scienceButtonAction(interactingESM.action1Points); scienceBtn.onClick.RemoveAllListeners(); });

                    Sprite engSkill = ResourceDatabase.Instance().GetSprite("Diplomacy bar Plane");

                    subPanelContentTr = popupObject.transform.Find("Panel/SubPanel_2");

                    subPanelContentTr.Find("SubPanelTitle").GetComponent<UnityEngine.UI.Image>().sprite = engSkill;
                    UnityEngine.UI.Button engBtn = subPanelContentTr.Find("InitiateButton").GetComponent<UnityEngine.UI.Button>();
                    engBtn.onClick.RemoveAllListeners();
                    engBtn.onClick.AddListener(() => { diplomacyButtonAction(interactingESM.action2Points); engBtn.onClick.RemoveAllListeners(); });

                    // The close button is rewired to CancelButtonAction and handed to PopUp as its
                    // negativeActionButton.
                    UnityEngine.UI.Button closeBtn = popupObject.transform.Find("Panel/Close").GetComponent<UnityEngine.UI.Button>();
                    closeBtn.onClick.RemoveAllListeners();
                    closeBtn.onClick.AddListener(() => { CancelButtonAction(); });

                    PopUp.Instance().negativeActionButton = closeBtn;

                    // Each button is disabled on its own, so with 5 points and costs of 4 and 7,
                    // only the science button stays usable.
                    if(actionPoints < interactingESM.action1Points)
                        scienceBtn.interactable = false;

                    if(actionPoints < interactingESM.action2Points)
                        engBtn.interactable = false;
                }
            } else {
				int		actionPoints		= psm.GetRemainingSteps();
				if(actionPoints < interactingESM.action2Points) {
                    ShowWarning();
                } else {
                    // The button label key defaults to AM_TALK and becomes AM_BEFRIEND for allied
                    // NPCs.
                    string actionBtn = "AM_TALK";
                    if(interactingESM._subType == EnemyStateMachine.SubType.AlliedNPC) {
                        actionBtn = "AM_BEFRIEND";
                    } else if(interactingESM._subType == EnemyStateMachine.SubType.InjuredNPC) {
                        actionBtn = "AM_COMFORT";
                    }

                    PopUp.Instance().createInteractivePopUpCommon(LocalizationManager.Instance.GetText(interactingESM.label)
                                                                   , interactingESM.description
                                                                   , interactingESM.action2.ToString()
                                                                   , string.Empty
                                                                   , interactingESM.action2Description
                                                                   , string.Empty
                                                                   , interactingESM.gameObject.GetComponent<SpriteRenderer>().sprite
                                                                   , psm
                                                                   , actionBtn
                                                                   , string.Empty
                                                                   , interactingESM.action2Points
                                                                   , 0
                                                                   , ammanagerInstance.getSuccessRate(psm.diplomacySkills, interactingESM.action1SkillPoints)
                                                                   , ammanagerInstance.getSuccessRate(psm.scienceSkills, interactingESM.action2SkillPoints)
                                                                   , 1);

                    // Sub-panel one is reskinned with the diplomacy bar sprite and wired to the
                    // diplomacy callback at action2Points.
                    GameObject popupObject = PopUp.Instance()._popupObject;
                    Sprite engSkill = ResourceDatabase.Instance().GetSprite("Diplomacy bar Plane");
					
                    Transform subPanelContentTr = popupObject.transform.Find("Panel/SubPanel_1");

                    subPanelContentTr.Find("SubPanelTitle").GetComponent<UnityEngine.UI.Image>().sprite = engSkill;
                    UnityEngine.UI.Button engBtn = subPanelContentTr.Find("InitiateButton").GetComponent<UnityEngine.UI.Button>();
                    engBtn.onClick.RemoveAllListeners();
                    engBtn.onClick.AddListener(() => { diplomacyButtonAction(interactingESM.action2Points); engBtn.onClick.RemoveAllListeners(); });

                    if(actionPoints < interactingESM.action2Points)
                        engBtn.interactable = false;
                }
            }
        }
		
        // Runs after the popup and after the warning alike, turning off the attack button through
        // AMManager's state machine.
        ammanagerInstance.amsm.enableAttackButton(false, false);
    }

    //	BUTTON CALLBACKS
    private void diplomacyButtonAction(int actionpoints) {
		// Closes the popup, then acts for the first active player in the list. Remaining steps are
		// the maximum minus those used, so with a maximum of 10 and 7 used, 3 remain, and a cost
		// of 4 shows the warning instead of starting diplomacy on interactingESM.
		HUDUI.Instance().MovePlayeInfoHUDToOrigin();

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false);

        PopUp.Instance().Destroy();
		
        // The loop stops at the first active player whether or not the action started. With no
        // active player, nothing more happens after the popup closes.
        for(int i=0; i < playermanagerInstance._playerList.Count; i++) {
            PlayerStateMachine	psm	= playermanagerInstance._playerList[i].GetComponent<PlayerStateMachine>();
            if(psm.IsPlayerActive()) {
                int		totalSteps		= psm.GetMaxStepCount()-psm.GetPlayerStepCount();
                if(totalSteps >= actionpoints) {
                    // The attack button is switched off again before diplomacy starts.
                    ammanagerInstance.amsm.enableAttackButton(false, false);
					
                    interactingESM.StartDiplomacy(psm.gameObject, actionpoints);
                } else {
                    ShowWarning();
                }
				
                break;
            }
        }
    }

    /// <summary>
    /// Close path: restores the player info HUD, plays the close sound and destroys the popup
    /// without spending any steps.
    /// </summary>
    private void CancelButtonAction() {
		HUDUI.Instance().MovePlayeInfoHUDToOrigin();

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false);

        PopUp.Instance().Destroy();
    }

    /// <summary>
    /// Uses the same step check as the diplomacy callback. On success the player plays the
    /// stand-gesture animation before StartScience runs on interactingESM.
    /// </summary>
    private void scienceButtonAction(int actionpoints) {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false);

        PopUp.Instance().Destroy();

        for(int i = 0; i < playermanagerInstance._playerList.Count; i++) {
            PlayerStateMachine psm = playermanagerInstance._playerList[i].GetComponent<PlayerStateMachine>();
            if(psm.IsPlayerActive()) {
                int totalSteps = psm.GetMaxStepCount() - psm.GetPlayerStepCount();
                if(totalSteps >= actionpoints) {
                    psm.playAnimation(GlobalVariable.ANIMATION_STAND_GESTURE, string.Empty);
						interactingESM.StartScience(psm.gameObject, actionpoints);
                } else {
                    ShowWarning();
                }
				
                break;
            }
        }
    }
    
    /// <summary>
    /// Shows a one-button alert built from localisation keys, together with the alert sound.
    /// </summary>
    private void ShowWarning() {
        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_AP_SHORTAGE", "OK", null);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT, false);
    }

    /// <summary>
    /// For the enemy to be marked when a player collider enters, the enemy must be alive, no attack
    /// may be running, and the player's tile must be within one tile of the enemy's. Only an active
    /// player's contact then marks the enemy.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other) {
        if(esm == null || !esm.IsEnemyAlive())
            return;
		
        if(!other.CompareTag(PLAYER_TAG))
            return;
		
        if(playermanagerInstance.isAttackAnimRunning() || ammanagerInstance.amsm.IsCurrentState<AMStateAttack>())
            return;

        GameObject				playerGO				= other.gameObject;
        PlayerStateMachine		playerStateMachine		= playerGO.GetComponent<PlayerStateMachine>();

        PathNode				tile1	= playerStateMachine.playerCurrentTile.GetComponent<PathNode>();
        PathNode				tile2	= esm.enemyCurrentTile.GetComponent<PathNode>();
		
        if(!stgamemanagerInstance.IsOneTileRange(tile1, tile2))
            return;

        // InjuredNPC and Hostile enemies go through showDiplomacyBulb. A special-AI Lifeform is
        // only flagged here; UpdateDiplomacyBulbStatus registers it with AMManager later.
        if(playerStateMachine.IsPlayerActive()) {
            if(esm._subType == EnemyStateMachine.SubType.InjuredNPC) {
                showDiplomacyBulb(playerStateMachine);

                // The orange healing marker is shown exactly when the green one is not.
                if(esm.healingRootGreen.activeSelf)
                    esm.healingRootOrange.SetActive(false);
                else
                    esm.healingRootOrange.SetActive(true);

                ammanagerInstance.AddCharacterToList(esm.gameObject);
            } else if(esm._subType == EnemyStateMachine.SubType.Hostile) {
                showDiplomacyBulb(playerStateMachine);
            } else if(esm._subType == EnemyStateMachine.SubType.Lifeform && esm._AIType == EnemyStateMachine.AIType.Special) {
                esm.isSpecialType = true;
            }
        }
    }

    /// <summary>
    /// Runs on every physics step while a player overlaps. During an attack or an AMManager
    /// interaction, the popup action object is kept hidden.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other) {
        if(esm == null || !esm.IsEnemyAlive())
            return;
		
        if(!other.CompareTag(PLAYER_TAG))
            return;
		
        if(playermanagerInstance.isAttackAnimRunning() || ammanagerInstance.amsm.IsCurrentState<AMStateAttack>() || ammanagerInstance.isInteracting) {
            esm.EnablePopupActionObject(false);
			
            return;
        }

        GameObject				playerGO=  other.gameObject;
        PlayerStateMachine	playerStateMachine= playerGO.GetComponent<PlayerStateMachine>();

        // An active player refreshes the bulb for the InjuredNPC, Lifeform and Hostile subtypes.
        // While the player is inactive and the enemy is active, the object is hidden instead.
        if(playerStateMachine.IsPlayerActive()) {
            if(esm._subType == EnemyStateMachine.SubType.InjuredNPC || esm._subType == EnemyStateMachine.SubType.Lifeform || esm._subType == EnemyStateMachine.SubType.Hostile) {
                UpdateDiplomacyBulbStatus(playerStateMachine);
            }
        } else if(esm.IsEnemyActive()) {
            esm.EnablePopupActionObject(false);
        }
    }
    
    /// <summary>
    /// On exit, the popup action object is hidden and the move direction panel is shown again,
    /// unless an attack is running.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other) {
        if(esm == null || !esm.IsEnemyAlive())
            return;

        if(!other.CompareTag(PLAYER_TAG))
            return;
        
        if(playermanagerInstance.isAttackAnimRunning() || ammanagerInstance.amsm.IsCurrentState<AMStateAttack>())
            return;
		
        esm.EnablePopupActionObject(false);
		
        // Special case for Lifeform type
        if(esm._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
        {
            // A flagged special Lifeform is unflagged and removed from AMManager's list when no
            // players remain in range or the leaving player is no longer one tile away.
            if(esm.isSpecialType) {
                esm.isSpecialType	= false;
				
                GameObject				playerGO				= other.gameObject;
                PlayerStateMachine		playerStateMachine		= playerGO.GetComponent<PlayerStateMachine>();
				
                PathNode				tile1	= playerStateMachine.playerCurrentTile.GetComponent<PathNode>();
                PathNode				tile2	= esm.enemyCurrentTile.GetComponent<PathNode>();
				
                if(esm.inRangePlayers.Count <= 0 || !stgamemanagerInstance.IsOneTileRange(tile1, tile2)) {
                    ammanagerInstance.RemovePlayerFromList(esm.gameObject, null);
                }
            }
        }

        HUDUI.Instance().moveDirectionPanel.SetActive(true);
    }

    /// <summary>
    /// Does nothing while AMManager disallows bulbs. Hostile subtypes and the Klingon, Gorn and
    /// Borg races get their popup object hidden, while an InjuredNPC updates its healing marker and
    /// is registered with AMManager.
    /// </summary>
    private void showDiplomacyBulb(PlayerStateMachine psm) {
        if(!ammanagerInstance.CanShowBulb())
            return;

        if(esm._subType == EnemyStateMachine.SubType.Hostile
        || esm._enemyRaceType == EnemyStateMachine.RaceType.Klingon
        || esm._enemyRaceType == EnemyStateMachine.RaceType.Gorn
        || esm._enemyRaceType == EnemyStateMachine.RaceType.Borg) {
            if(esm.getPopupActionObject().activeInHierarchy) {
                esm.EnablePopupActionObject(false);
            }
        } else if(esm._subType == EnemyStateMachine.SubType.InjuredNPC) {
            if(esm.healingRootGreen.activeSelf)
                esm.healingRootOrange.SetActive(false);
            else
                esm.healingRootOrange.SetActive(true);

            ammanagerInstance.AddCharacterToList(esm.gameObject);
        }
    }

    /// <summary>
    /// Outside one-tile range the object is hidden. Inside range, an open popup also keeps it
    /// hidden; otherwise it is shown and then adjusted by type.
    /// </summary>
    private void UpdateDiplomacyBulbStatus(PlayerStateMachine psm) {
        PathNode				tile1	= psm.playerCurrentTile.GetComponent<PathNode>();
        PathNode				tile2	= esm.enemyCurrentTile.GetComponent<PathNode>();
		
        if(stgamemanagerInstance.IsOneTileRange(tile1, tile2)) {
            // While bulbs are disallowed, the object is left as it was.
            if(!ammanagerInstance.CanShowBulb())
                return;

            if(PopUp.IsPopupExists())
                esm.EnablePopupActionObject(false);
            else {
                esm.EnablePopupActionObject(true);
				
                if(esm._subType == EnemyStateMachine.SubType.InjuredNPC) {
                    if(esm.healingRootGreen.activeSelf)
                        esm.healingRootOrange.SetActive(false);
                    else
                        esm.healingRootOrange.SetActive(true);

                } else if(esm._enemyRaceType == EnemyStateMachine.RaceType.Lifeform && esm._AIType == EnemyStateMachine.AIType.Special) {
                    // A special Lifeform is flagged and registered again on every stay step while
                    // it stays in range.
                    esm.isSpecialType	= true;
                    ammanagerInstance.AddCharacterToList(esm.gameObject);
                } else if(esm._enemyRaceType == EnemyStateMachine.RaceType.Borg
                        || esm._enemyRaceType == EnemyStateMachine.RaceType.Gorn
                        || esm._enemyRaceType == EnemyStateMachine.RaceType.Klingon) 
                {
                    // The Klingon, Gorn and Borg races have the object hidden right after it was
                    // shown, so it never stays visible for them.
                    esm.EnablePopupActionObject(false);
                }
            }
        } else
            esm.EnablePopupActionObject(false);
    }
}
