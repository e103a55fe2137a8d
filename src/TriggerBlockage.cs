/*
 * Handles a player's interaction with the blockage whose state machine sits on this object's
 * parent. The 2D trigger callbacks check whether the player stands one tile from the blockage,
 * keep the blockage in the player's in-range list and show or hide its popup button. A left click
 * on that button in Update opens a two-choice dialog. The combat and engineering buttons charge
 * the matching step cost to the active player through disableBlockage and move that player into
 * PlayerStateInteracting. Start must set _bsm before Update or any trigger callback runs, since
 * they all read it.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.StateMachine;

public class TriggerBlockage : MonoBehaviour
{
    /// <summary>
    /// Matches the tag that addPopupActionButton gives the popup; a click counts only when the
    /// raycast hits an object with this tag.
    /// </summary>
    private string BLOCKAGE_TAG = "blockage";
    public BlockageStateMachine _bsm;
    /// <summary>
    /// Last player seen by a trigger callback or chosen in ShowPopup.
    /// </summary>
    private PlayerStateMachine playerSM;

    // Use this for initialization
    void Start()
    {
        // This trigger must be a child of the blockage object; otherwise _bsm is null.
        _bsm = this.transform.parent.GetComponent<BlockageStateMachine>();
    }

    // Update is called once per frame
    void Update()
    {
        // Clicks are checked only while the popup button is visible. The button is hidden before
        // ShowPopup runs, so a second click cannot open another dialog.
        if (_bsm.getPopupActionObject().activeSelf == true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                // The mask limits the ray to colliders on the Player layer, so the popup can only
                // be hit if it sits on that layer; 1000 is the maximum distance.
                RaycastHit2D hit2 = (Physics2D.Raycast(camRay.origin, camRay.direction,
                  1000.0f, 1 << LayerMask.NameToLayer("Player")));

                if (hit2 != null && hit2.collider != null && hit2.collider.transform.tag == BLOCKAGE_TAG)
                {
                    _bsm.EnableBlockagePopUp(false);
                    ShowPopup();
                }
            }
        }
    }

    private void ShowPopup()
    {
        // Uses PlayerManager's current player, not playerSM from the trigger callbacks.
        GameObject player = PlayerManager.Instance().currentPlayerGO;
        PlayerStateMachine psm = player.GetComponent<PlayerStateMachine>();
        _bsm.playerInterected = playerSM = psm;

        // Remaining steps: for example, a maximum of 6 with 4 used gives 2.
        int totalAPremaining = psm.GetMaxStepCount() - psm.GetPlayerStepCount(); ;
        // The warning is shown only when both costs exceed the remaining points; otherwise the
        // choice opens and the unaffordable action is disabled below.
        if (totalAPremaining < _bsm.action1Points && totalAPremaining < _bsm.action2Points)
        {
            ShowWarning();
            return;
        }

        string diplomacyButtonText = "AM_DESTROY";
        string scienceButtonText = "HACK";

        // action1 fills the combat side and action2 the engineering side: labels, descriptions,
        // costs, and success rates from the player's combat and engineering skills against each
        // action's skill points. The blockage needs a renderImage child with a SpriteRenderer.
        PopUp.Instance().createInteractivePopUpCommon(
            LocalizationManager.Instance.GetText(_bsm.label),
            _bsm.description,
            _bsm.action1.ToString(),
            _bsm.action2.ToString(),
            _bsm.action1Description,
            _bsm.action2Description,
                                  _bsm.transform.Find("renderImage").GetComponent<SpriteRenderer>().sprite, psm, diplomacyButtonText, scienceButtonText, _bsm.action1Points, _bsm.action2Points,
            AMManager.Instance().getSuccessRate(psm.combatSkills, _bsm.action1SkillPoints),
            AMManager.Instance().getSuccessRate(psm.engineeringSkills, _bsm.action2SkillPoints), 2);

        // The dialog built above is read back through _popupObject so its subpanels can be
        // restyled and rewired; SubPanel_1 is combat and SubPanel_2 is engineering.
        GameObject Panel226 = PopUp.Instance()._popupObject;
        Sprite combatBarSprite = ResourceDatabase.Instance().GetSprite("Combat bar");
        Transform subpanel_combat = Panel226.transform.Find("Panel/SubPanel_1").transform;// SubPanelTitle
        subpanel_combat.transform.Find("SubPanelTitle").GetComponent<Image>().sprite = combatBarSprite;

        var _combatBtnComp = subpanel_combat.transform.Find("InitiateButton").GetComponent<UnityEngine.UI.Button>();
        var combatButton = Panel226.transform.Find("Panel/SubPanel_1/InitiateButton").GetComponent<UnityEngine.UI.Button>();
        // Clearing before adding leaves exactly one handler on the button. Each handler removes
        // all listeners after it runs, so further clicks do nothing.
        combatButton.onClick.RemoveAllListeners();
        combatButton.onClick.AddListener(() =>
        {
            TweenAnimationManager.Instance().ButtonFeedback(_combatBtnComp.transform, Vector3.one, Vector3.one * 0.8f);
            combatButtonAction();
            combatButton.onClick.RemoveAllListeners();
        });

        Sprite engineeringBarSprite = ResourceDatabase.Instance().GetSprite("Engineering bar");
        Transform subpanel_engineering = Panel226.transform.Find("Panel/SubPanel_2").transform;
        subpanel_engineering.transform.Find("SubPanelTitle").GetComponent<Image>().sprite = engineeringBarSprite;

        var _engineeringBtnComp = subpanel_engineering.transform.Find("InitiateButton").GetComponent<UnityEngine.UI.Button>();
        var engineeringButton = Panel226.transform.Find("Panel/SubPanel_2/InitiateButton").GetComponent<UnityEngine.UI.Button>();
        engineeringButton.onClick.RemoveAllListeners();
        engineeringButton.onClick.AddListener(() =>
        {
            engineeringButtonAction();
            engineeringButton.onClick.RemoveAllListeners();
        });

        var cancelButton = Panel226.transform.Find("Panel/Close").GetComponent<UnityEngine.UI.Button>();
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() =>
        {
            cancelButtonAction();
        });

        PopUp.Instance().negativeActionButton = cancelButton;

        // Order matters here: the done flags set each button's starting state, and the cost checks
        // below can only turn a button off, never back on.
        combatButton.interactable = !_bsm.isCombatDone;
        engineeringButton.interactable = !_bsm.isEngineeringDone;

        AMManager.Instance().amsm.enableAttackButton(false, false);
        // For example, with 2 steps remaining and costs of 3 and 1, the dialog opens with only
        // engineering enabled; with costs of 3 and 4 the earlier check shows the warning instead.
        if (totalAPremaining < _bsm.action1Points)
        {
            combatButton.interactable = false;
        }

        if (totalAPremaining < _bsm.action2Points)
        {
            engineeringButton.interactable = false;
        }
    }

    /// <summary>
    /// Closes the dialog and acts only for the first active player in _playerList; the loop stops
    /// after that player whether or not the action went through. The cost is checked again against
    /// that player's remaining steps, and a shortfall shows the warning instead. If no player is
    /// active, only the dialog close and currentIntractable take effect.
    /// </summary>
    private void ApplyAction(ActionType actionType, int actionpoints)
    {

        PopUp.Instance().Destroy(0f);

        IOManager.Instance().currentIntractable = this.gameObject.transform.parent.gameObject;

        for (int i = 0; i < PlayerManager.Instance()._playerList.Count; ++i)
        {
            PlayerStateMachine psm = PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>();
            if (psm.IsPlayerActive())
            {
                if (psm.GetMaxStepCount() - psm.GetPlayerStepCount() >= actionpoints)
                {
                    disableBlockage(psm, actionType);

                    // After a successful apply, at most one pending failed flag is cleared,
                    // engineering first, and one retry analytics event is sent, whichever action
                    // is chosen now.
                    if (_bsm.isEngineeringFailed)
                    {
                        _bsm.isEngineeringFailed = false;
                        AMManager.Instance().TriggerInteractableAnalyticsEvent(_bsm.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);
                    }
                    else if (_bsm.isCombatFailed)
                    {
                        _bsm.isCombatFailed = false;
                        AMManager.Instance().TriggerInteractableAnalyticsEvent(_bsm.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);
                    }
                }
                else
                {
                    ShowWarning();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Lowers the volume and starts the engineering music, then applies the cost in action2Points.
    /// The parent object read here is the same blockage as _bsm.
    /// </summary>
    void engineeringButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();

        SoundManager.Instance().HandleVolume(0.4f, 0);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_ENGINEERING);
        IOManager.Instance().currentIntractable = this.transform.parent.gameObject;
        GameObject go = IOManager.Instance().currentIntractable;
        int actionpoints = go.GetComponent<BlockageStateMachine>().action2Points;
        ApplyAction(ActionType.Engineering, actionpoints);
    }

    /// <summary>
    /// Same flow as the engineering handler, but it uses action1Points and does not change the
    /// music.
    /// </summary>
    void combatButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();

        IOManager.Instance().currentIntractable = this.transform.parent.gameObject;
        GameObject go = IOManager.Instance().currentIntractable;
        int actionpoints = go.GetComponent<BlockageStateMachine>().action1Points;
        ApplyAction(ActionType.Combat, actionpoints);
    }

    /// <summary>
    /// Always charges action1Points and marks the action as combat, whatever was chosen. It also
    /// closes the dialog and turns off AMManager's buttons.
    /// </summary>
    public void destroyBlockage(PlayerStateMachine psm)
    {
        PopUp.Instance().Destroy(0f);

        BlockageManager.Instance().currentIntractable = _bsm.gameObject;
        _bsm.playerInterected = psm;
        _bsm.playerInterected.UpdatePlayerStepCount(_bsm.action1Points);
        _bsm.actionType = ActionType.Combat;
        _bsm.playerInterected = psm;
        psm.ChangeState<PlayerStateInteracting>();
        AMManager.Instance().enableButtons(false);
    }

    /// <summary>
    /// Hands the interaction to the blockage: it records the blockage as BlockageManager's current
    /// interactable, stores the action type and player, deducts the cost and then switches the
    /// player to PlayerStateInteracting. It does not check the cost itself; ApplyAction checks it
    /// first.
    /// </summary>
    public void disableBlockage(PlayerStateMachine psm, ActionType type)
    {
        PopUp.Instance().Destroy(0f);

        BlockageManager.Instance().currentIntractable = _bsm.gameObject;
        _bsm.actionType = type;
        _bsm.playerInterected = psm;
        // Deducts the cost of the given type: action1Points for combat, action2Points otherwise.
        _bsm.playerInterected.UpdatePlayerStepCount(type == ActionType.Combat ? _bsm.action1Points : _bsm.action2Points);
        psm.ChangeState<PlayerStateInteracting>();
    }

    /// <summary>
    /// Switches the music and marks the action as diplomacy, without deducting steps or changing
    /// the player's state.
    /// </summary>
    void diplomacyButtonAction()
    {

        SoundManager.Instance().HandleVolume(0.4f, 0);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_DIPLOMACY);

        PopUp.Instance().Destroy(0f);

        IOManager.Instance().currentIntractable = this.gameObject.transform.parent.gameObject;

        _bsm.actionType = ActionType.Diplomacy;
    }

    void scienceButtonAction()
    {
    }

    /// <summary>
    /// Shows the popup button again (Update hid it before opening the dialog) so the player can
    /// click it again, then closes the dialog.
    /// </summary>
    void cancelButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        _bsm.EnableBlockagePopUp(true);
        PopUp.Instance().Destroy(0f);
    }

    /// <summary>
    /// Plays an alert sound and shows a one-button alert using the step-shortage text key.
    /// </summary>
    private void ShowWarning()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT);
        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_AP_SHORTAGE", "OK", null);
    }

    /// <summary>
    /// On entry, continues only for Player-tagged colliders whose current tile is within one tile
    /// of the blockage's tile; both tiles need a PathNode. The blockage is added to the in-range
    /// list once. For an active player the popup is hidden when both actions are done; otherwise it
    /// is shown only in the idle state with isActive false, and the blockage tile is revealed with
    /// the value 2.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        var player = other.gameObject;
        var p = player.GetComponent<PlayerStateMachine>();
        playerSM = p;

        PathNode playerNode = p.playerCurrentTile.GetComponent<PathNode>();
        PathNode blockageNode = _bsm.currentTile.GetComponent<PathNode>();

        if (!STGameManager.Instance().IsOneTileRange(playerNode, blockageNode))
        {
            return;
        }

        if (!p.inRangeInteractables.Contains(_bsm.gameObject))
        {
            p.inRangeInteractables.Add(_bsm.gameObject);
            PlayerManager.Instance().playerInteractibleInRange(p);
        }
        if (p.bIsActive)
        {
            if (_bsm.isEngineeringDone && _bsm.isCombatDone)
            {
                _bsm.EnableBlockagePopUp(false);
            }
            else
            {
                if (_bsm.IsCurrentState<BlockageStateIdle>() && !_bsm.isActive)
                {
                    _bsm.EnableBlockagePopUp(true);
                }

                BlockageManager.Instance().revealInteractible(_bsm.currentTile, 2);
            }
        }
    }
    /// <summary>
    /// Repeats the range test on every physics step for the active player, who can change tiles
    /// while still inside the collider. Leaving one-tile range hides the popup but keeps the
    /// blockage in the in-range list.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        GameObject player = other.gameObject;
        PlayerStateMachine p = player.GetComponent<PlayerStateMachine>();
        playerSM = p;
        if (!p.bIsActive)
        {
            return;
        }

        PathNode playerNode = p.playerCurrentTile.GetComponent<PathNode>();
        PathNode blockageNode = _bsm.currentTile.GetComponent<PathNode>();

        if (!STGameManager.Instance().IsOneTileRange(playerNode, blockageNode))
        {
            if (_bsm.isPopupEnabled())
            {
                _bsm.EnableBlockagePopUp(false);
            }
            return;
        }

        if (!p.inRangeInteractables.Contains(_bsm.gameObject))
        {
            p.inRangeInteractables.Add(_bsm.gameObject);
            PlayerManager.Instance().playerInteractibleInRange(p);
        }

        UpdateBlockagePopUp(p);
    }

    /// <summary>
    /// Runs for any Player-tagged collider, active or not: it removes the blockage from the
    /// player's list and hides the popup.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        GameObject player = other.gameObject;
        PlayerStateMachine p = player.GetComponent<PlayerStateMachine>();
        if (p.inRangeInteractables.Contains(_bsm.gameObject))
        {
            p.inRangeInteractables.Remove(_bsm.gameObject);
        }
        _bsm.EnableBlockagePopUp(false);
    }

    /// <summary>
    /// When CanShowBulb is false the popup is hidden and nothing else changes. Otherwise the popup
    /// is hidden once both actions are done, or shown in the idle state. Unlike the enter handler
    /// this ignores isActive, and in any other state the popup is left as it is.
    /// </summary>
    void UpdateBlockagePopUp(PlayerStateMachine psm)
    {
        if (!AMManager.Instance().CanShowBulb())
        {
            if (_bsm.getPopupActionObject().activeInHierarchy)
            {
                _bsm.EnableBlockagePopUp(false);
            }
            return;
        }

        if (_bsm.isEngineeringDone && _bsm.isCombatDone)
        {
            _bsm.EnableBlockagePopUp(false);
        }
        else if (_bsm.IsCurrentState<BlockageStateIdle>())
        {
            _bsm.EnableBlockagePopUp(true);
        }
    }
}
