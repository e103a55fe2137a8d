/*
 * Trigger and click handler for an alien transponder, placed on a child of the object holding its
 * AlienTransponderStateMachine. Its trigger callbacks track nearby players and enemies and show or
 * hide the transponder's action popup while an active player stands within one tile. Clicking that
 * popup opens a choice of diplomacy or engineering, each priced in player steps, with buttons
 * disabled when an action is done or can't be afforded. Choosing an action charges the steps,
 * stores the action and player on the machine and puts the player into PlayerStateInteracting.
 */
using Framework.StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TriggerAlienTransponder : MonoBehaviour
{
    /// <summary>
    /// Looked up on the parent in Start, and every other method dereferences it, so the parent must
    /// carry the component.
    /// </summary>
    public AlienTransponderStateMachine _atsm = null;
    bool enteredOnce = false;
    /// <summary>
    /// Tag the raycast hit must carry for a click to open the choice popup.
    /// </summary>
    private string ALIEN_TRANSPONDER_TAG = "alienTransponder";

    private void Start()
    {
        _atsm = this.transform.parent.GetComponent<AlienTransponderStateMachine>();
    }

    void Update()
    {
        // A click counts only while no player is interacting with the machine and its small action
        // popup is showing.
        if (!_atsm.IsInteractedWithPlayer)
        {
            if (_atsm.getPopupActionObject().activeSelf)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    // Only colliders on the Player layer are hit, so the clickable transponder
                    // collider must be on that layer and tagged alienTransponder.
                    RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 1000.0f, 1 << LayerMask.NameToLayer("Player"));
                    if ((hit != null && hit.collider != null && hit.collider.transform.tag == ALIEN_TRANSPONDER_TAG) && !_atsm.IsInteractedWithPlayer)
                    {
                        // The small popup is hidden before the full choice popup opens, and
                        // cancelButtonAction shows it again.
                        _atsm.EnableAlienTransponderPopUp(false);
                        ShowPopup();
                    }
                }
            }
        }
    }

    private void ShowPopup()
    {
        // The current player is stored as the interacting player before any affordability check.
        PlayerStateMachine psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
        _atsm.playerInterected = psm;

        // Steps left are the player's max step count minus the steps already used this turn.
        int stepsRemaining = psm.GetMaxStepCount() - psm.GetPlayerStepCount();
        // At least one action must be affordable to open the popup at all; with 5 steps left and
        // costs 6 and 7, only the warning shows.
        if (stepsRemaining < _atsm.action1Points && stepsRemaining < _atsm.action2Points)
        {
            ShowWarning();
            return;
        }
        // Keys passed to the shared popup builder as the two actions' messages. The success rates
        // pair diplomacy with action1SkillPoints and engineering with action2SkillPoints.
        string DIPLOMATIC_SUCCESS_MSG = "AM_HAIL";
        string ENGINEERING_SUCCESS_MSG = "HACK";

        PopUp.Instance().createInteractivePopUpCommon(LocalizationManager.Instance.GetText(_atsm.label), _atsm.description, _atsm.action2.ToString(), _atsm.action1.ToString(), _atsm.action1Description, _atsm.action2Description, _atsm.gameObject.transform.Find("renderImage").GetComponent<SpriteRenderer>().sprite, _atsm.playerInterected, DIPLOMATIC_SUCCESS_MSG, ENGINEERING_SUCCESS_MSG, _atsm.action1Points, _atsm.action2Points,
        AMManager.Instance().getSuccessRate(psm.diplomacySkills, _atsm.action1SkillPoints),
        AMManager.Instance().getSuccessRate(psm.engineeringSkills, _atsm.action2SkillPoints), 2);

        // The shared popup is reskinned after creation. SubPanel_1 becomes the diplomacy panel and
        // SubPanel_2 the engineering panel, each with its own bar sprite and button handler.
        var popupGo = PopUp.Instance()._popupObject;
        var diplomacyBarImage = ResourceDatabase.Instance().GetSprite("Diplomacy bar Plane");
        Transform diplomacyBackground = popupGo.transform.Find("Panel/SubPanel_1").transform;
        diplomacyBackground.transform.Find("SubPanelTitle").GetComponent<Image>().sprite = diplomacyBarImage;
        Button scienceBtn = diplomacyBackground.transform.Find("InitiateButton").GetComponent<Button>();
        // The popup object is shared, so old listeners are removed before adding. Each handler
        // also removes itself after one click, so a second tap can't start a second action.
        scienceBtn.onClick.RemoveAllListeners();
        scienceBtn.onClick.AddListener(() =>
        {
            TweenAnimationManager.Instance().ButtonFeedback(scienceBtn.transform, Vector3.one, Vector3.one * 0.8f);
            diplomacyButtonAction();
            scienceBtn.onClick.RemoveAllListeners();
        });

        var engBarImage = ResourceDatabase.Instance().GetSprite("Engineering bar");
        Transform engineeringBackground = popupGo.transform.Find("Panel/SubPanel_2").transform;
        engineeringBackground.transform.Find("SubPanelTitle").GetComponent<Image>().sprite = engBarImage;
        Button engBtn = engineeringBackground.transform.Find("InitiateButton").GetComponent<Button>();
        engBtn.onClick.RemoveAllListeners();
        engBtn.onClick.AddListener(() =>
        {
            TweenAnimationManager.Instance().ButtonFeedback(engBtn.transform, Vector3.one, Vector3.one * 0.8f);
            engineeringButtonAction();
            engBtn.onClick.RemoveAllListeners();
        });

        Button closeButton = popupGo.transform.Find("Panel/Close").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        // Unlike the action buttons, the close handler stays attached after a click, and the
        // button is also stored as the popup's negativeActionButton.
        closeButton.onClick.AddListener(() =>
        {
            TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
            cancelButtonAction();
        });
        PopUp.Instance().negativeActionButton = closeButton;

        // Enable Interaction Button only if current Action is not already done
        engBtn.interactable = !_atsm.isEngineeringDone;
        scienceBtn.interactable = !_atsm.isScienceDone;

        AMManager.Instance().amsm.enableAttackButton(false, false);
        // If stepsReamining is leass than the actionpoints needed, disable the action button
        if (stepsRemaining < _atsm.action1Points)
        {
            scienceBtn.interactable = false;
        }

        // With 5 steps left and costs of 4 for diplomacy and 7 for engineering, only the diplomacy
        // button stays enabled, unless diplomacy is already done.
        if (stepsRemaining < _atsm.action2Points)
        {
            engBtn.interactable = false;
        }
    }
    
    /// <summary>
    /// Closes the popup and acts for the first active player in _playerList. If that player has at
    /// least actionpoints steps left, the chosen action starts; otherwise the warning shows. Either
    /// way the loop stops there, so later players are never tried.
    /// </summary>
    private void ApplyAction(ActionType actionType, int actionpoints)
    {
        PopUp.Instance().Destroy(0);
        IOManager.Instance().currentIntractable = this.gameObject.transform.parent.gameObject;
        // Interact overwrites this with the chosen type once a player qualifies.
        _atsm.actionType = ActionType.Engineering; // Initialization
        for (int i = 0; i < PlayerManager.Instance()._playerList.Count; i++)
        {
            PlayerStateMachine psm = PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>();
            if (psm.IsPlayerActive())
            {
                if (psm.GetMaxStepCount() - psm.GetPlayerStepCount() >= actionpoints)
                {
                    if (actionType == ActionType.Engineering)
                    {
                        StartInteract(psm);
                        // A previous failure turns this start into a retry, so the flag is cleared
                        // and a retry analytics event is logged.
                        if (_atsm.isEngineeringFailed)
                        {
                            _atsm.isEngineeringFailed = false;
                            AMManager.Instance().TriggerInteractableAnalyticsEvent(_atsm.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);
                        }
                    }
                    else if (actionType == ActionType.Diplomacy)
                    {
                        RevealInteractable(psm);
                        if (_atsm.isDiplomacyFailed)
                        {
                            _atsm.isDiplomacyFailed = false;
                            AMManager.Instance().TriggerInteractableAnalyticsEvent(_atsm.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);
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

    void engineeringButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();
        // Volume drops to 0.4 before the examine sound and the engineering music loop start.
        SoundManager.Instance().HandleVolume(0.4f, 0);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SCINCE_EXAMINE);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_ENGINEERING);
        IOManager.Instance().currentIntractable = this.gameObject.transform.parent.gameObject;
        // currentIntractable is the parent, the same object _atsm was taken from in Start, so this
        // reads the same action2Points.
        int actionPoints = IOManager.Instance().currentIntractable.GetComponent<AlienTransponderStateMachine>().action2Points;

        ApplyAction(ActionType.Engineering, actionPoints);

        // The tutorial event is sent only while the away-mission tutorial is not completed.
        if (!(MainDriver.Instance().IsAwayMissionTutorialCompleted()))
        {
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION3_TUT_6);
        }
    }

    void diplomacyButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();
        SoundManager.Instance().HandleVolume(0.4f, 0);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_DIPLOMACY);

        IOManager.Instance().currentIntractable = this.gameObject.transform.parent.gameObject;
        int actionPoints = IOManager.Instance().currentIntractable.GetComponent<AlienTransponderStateMachine>().action1Points;

        ApplyAction(ActionType.Diplomacy, actionPoints);
    }

    void cancelButtonAction()
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        // Cancel brings back the small action popup that was hidden when the choice popup opened,
        // then destroys the choice popup.
        _atsm.EnableAlienTransponderPopUp(true);
        PopUp.Instance().Destroy(0);
    }

    /// <summary>
    /// Shared end of both actions. It makes this transponder the current interactable, charges
    /// actionpoints steps through UpdatePlayerStepCount, stores the action type and player on the
    /// machine and moves the player into PlayerStateInteracting.
    /// </summary>
    private void Interact(ActionType actionType, int actionpoints, PlayerStateMachine psm)
    {
        PopUp.Instance().Destroy(0);

        AlienTransponderManager.Instance().currentIntractable = _atsm.gameObject;
        psm.UpdatePlayerStepCount(actionpoints);
        _atsm.actionType = actionType;
        _atsm.playerInterected = psm;
        psm.ChangeState<PlayerStateInteracting>();
    }

    /// <summary>
    /// Diplomacy costs action1Points and engineering costs action2Points, matching the popup's two
    /// panels.
    /// </summary>
    public void RevealInteractable(PlayerStateMachine psm)
    {
        Interact(ActionType.Diplomacy, _atsm.action1Points, psm);
    }

    void StartInteract(PlayerStateMachine psm)
    {
        Interact(ActionType.Engineering, _atsm.action2Points, psm);
    }

    /// <summary>
    /// Used both when neither action is affordable and when the first active player lacks the steps
    /// for the chosen one.
    /// </summary>
    void ShowWarning()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT);
        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_AP_SHORTAGE", "OK", null);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only Player- or Enemy-tagged colliders matter. Players are told apart by a
        // PlayerStateMachine and enemies by an EnemyStateMachine.
        if (!other.CompareTag("Player") && !other.CompareTag("Enemy"))
            return;
        GameObject go = other.gameObject;
        if (go.GetComponent<PlayerStateMachine>() != null)
        {
            PlayerStateMachine psm = go.GetComponent<PlayerStateMachine>();
            // The player is recorded before the active and range checks, so an inactive or distant
            // player still replaces the stored one.
            _atsm.playerInterected = psm;
            if (!psm.IsPlayerActive())
                return;

            PathNode playerCurrentNode = psm.playerCurrentTile.GetComponent<PathNode>();
            PathNode currentNode = _atsm.currentTile.GetComponent<PathNode>();

            // Overlapping the trigger is not enough, because the player's path node must be within
            // one tile of the transponder's node.
            if (!STGameManager.Instance().IsOneTileRange(playerCurrentNode, currentNode))
                return;

            // The Contains check keeps the player's list free of duplicates and calls
            // playerInteractibleInRange only on the first add.
            if (!psm.inRangeInteractables.Contains(this._atsm.gameObject))
            {
                psm.inRangeInteractables.Add(this._atsm.gameObject);
                PlayerManager.Instance().playerInteractibleInRange(psm);
            }

            UpdateTransponderPopup(psm);
        }
        else if (go.GetComponent<EnemyStateMachine>() != null)
        {
            EnemyStateMachine esm = go.GetComponent<EnemyStateMachine>();
            if (!_atsm.inRangeESMList.Contains(esm))
            {
                _atsm.inRangeESMList.Add(esm);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Stay handles only Player-tagged colliders and repeats the one-tile test on each physics
        // step, so a player who moves away while still overlapping loses the popup.
        if (!other.CompareTag("Player"))
            return;
        GameObject go = other.gameObject;
        PlayerStateMachine psm = go.GetComponent<PlayerStateMachine>();
        if (!psm.IsPlayerActive())
            return;

        PathNode playerCurrentNode = psm.playerCurrentTile.GetComponent<PathNode>();
        PathNode currentNode = _atsm.currentTile.GetComponent<PathNode>();

        if (!STGameManager.Instance().IsOneTileRange(playerCurrentNode, currentNode))
        {
            if (_atsm.isPopupEnabled())
                _atsm.EnableAlienTransponderPopUp(false);
            return;
        }

        if (!psm.inRangeInteractables.Contains(this._atsm.gameObject))
        {
            psm.inRangeInteractables.Add(this._atsm.gameObject);
            PlayerManager.Instance().playerInteractibleInRange(psm);
        }
        UpdateTransponderPopup(psm);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player") && !other.CompareTag("Enemy"))
            return;

        GameObject go = other.gameObject;
        if (go.GetComponent<PlayerStateMachine>() != null)
        {
            PlayerStateMachine psm = go.GetComponent<PlayerStateMachine>();

            // Leaving removes the transponder from the player's list if present and hides the
            // action popup in both cases.
            if (psm.inRangeInteractables.Contains(this._atsm.gameObject))
            {
                psm.inRangeInteractables.Remove(this._atsm.gameObject);
            }
            else
            {
            }

            _atsm.EnableAlienTransponderPopUp(false);
        }
        else if (go.GetComponent<EnemyStateMachine>() != false)
        {
            // Enemies that leave are dropped from inRangeESMList, mirroring the add in
            // OnTriggerEnter2D.
            EnemyStateMachine esm = go.GetComponent<EnemyStateMachine>();
            if (_atsm.inRangeESMList.Contains(esm))
            {
                _atsm.inRangeESMList.Remove(esm);
            }
        }
        enteredOnce = false;
    }

    private void UpdateTransponderPopup(PlayerStateMachine psm)
    {
        // When CanShowBulb is false, the popup is hidden if it is showing, and no other check
        // runs.
        if (!AMManager.Instance().CanShowBulb())
        {
            if (_atsm.getPopupActionObject().activeInHierarchy)
                _atsm.EnableAlienTransponderPopUp(false);
            return;
        }

        // For an active player with no interaction under way, the popup is hidden once both
        // engineering and science are done. It is shown only while the machine is in
        // AlienTransponderStateIdle, and any other state leaves it unchanged.
        if (psm.bIsActive && !_atsm.IsInteractedWithPlayer)
        {
            if (_atsm.isEngineeringDone && _atsm.isScienceDone)
                _atsm.EnableAlienTransponderPopUp(false);
            else if (_atsm.IsCurrentState<AlienTransponderStateIdle>())
                _atsm.EnableAlienTransponderPopUp(true);
        }
    }
}
