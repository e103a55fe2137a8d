/*
 * Handles the player side of a dilithium outcrop from a child object of it. 2D trigger callbacks
 * track whether a crew member stands one tile from the outcrop and show or hide its marker. A left
 * click on a visible marker opens a popup offering only the engineering action. Pressing that
 * popup's initiate button checks the remaining steps, charges action2Points, marks engineering
 * done and moves the crew member into its interacting state. All shared data lives on the parent's
 * DilithiumOutcropStateMachine, found in Start; Update and the trigger callbacks use it directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TriggerDilithiumOutcrop : MonoBehaviour
{
    public DilithiumOutcropStateMachine _ism;

    void Start()
    {
        // The machine is read from the parent, so this component has to sit on a direct child of
        // the outcrop.
        _ism = transform.parent.GetComponent<DilithiumOutcropStateMachine>();
    }

    void Update()
    {
        // Reacts only to a left click while this outcrop's marker is active and no popup is
        // already open.
        if (_ism.getPopupActionObject().activeSelf && Input.GetMouseButtonDown(0))
        {
            if (!PopUp.IsPopupExists())
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // The ray tests only the Player layer, up to 1000 units, and the hit must also
                // carry the dilout tag, so other objects on that layer do not open the popup.
                RaycastHit2D raycastHit2D = Physics2D.Raycast(ray.origin, ray.direction, 1000.0f, 1 << LayerMask.NameToLayer("Player"));
                if (raycastHit2D.collider != null && raycastHit2D.transform.CompareTag("dilout"))
                {
                    _ism.EnableDilithiumOutcropPopUp(false);
                    ShowPopup();
                }
            }
        }
    }

    void ShowPopup()
    {
        PlayerStateMachine player = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
        _ism.playerInteracted = player;
        // Remaining steps are max minus used; for example max 10 with 7 used leaves 3, so an
        // action2Points of 4 plays the shortage alert and no popup is built.
        int step = player.GetMaxStepCount() - player.GetPlayerStepCount();

        if (step < _ism.action2Points)
        {
            ShowWarning();
            return;
        }

        string species = "AM_MINE";
        // Only the engineering slot is filled from action2 data and the second slot is left empty;
        // the success rate compares the crew member's engineering skill with action2SkillPoints.
        PopUp.Instance().createInteractivePopUpCommon(
            LocalizationManager.Instance.GetText(_ism.label), 
            _ism.description, 
            _ism.action2.ToString(),
            string.Empty,
            _ism.action2Description,
            string.Empty,
            _ism.gameObject.transform.Find("renderImage").GetComponent<SpriteRenderer>().sprite,
            player,
            species,
            string.Empty,
            _ism.action2Points,
            0,
            AMManager.Instance().getSuccessRate(player.engineeringSkills, _ism.action2SkillPoints),
            0,
            1);

        GameObject popObject = PopUp.Instance()._popupObject;    
        
        Sprite _subTitleSprite = ResourceDatabase.Instance().GetSprite("Engineering bar");
        Transform SubPanel = popObject.transform.Find("Panel/SubPanel_1").transform;
        SubPanel.Find("SubPanelTitle").GetComponent<Image>().sprite = _subTitleSprite;
        Button engBtn = SubPanel.Find("InitiateButton").GetComponent<Button>();
        // Listeners are cleared before adding and again after the click, so one press runs the
        // action once and handlers from earlier popups do not pile up.
        engBtn.onClick.RemoveAllListeners();
        engBtn.onClick.AddListener(() =>
        {
            _ism.playerInteracted = player;
            engineeringButtonAction(_ism.action2Points);
            engBtn.onClick.RemoveAllListeners();
        });

        AMManager.Instance().amsm.enableAttackButton(false);

        if (MainDriver.Instance()._tutManager != null && !MainDriver.Instance().IsAwayMissionTutorialCompleted())
            MainDriver.Instance()._tutManager.FireEvent("BULBCLICKED");

        if (step < _ism.action2Points)
        {
            engBtn.interactable = false;
        }
    }

    void engineeringButtonAction(int actionpoints)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SCINCE_EXAMINE, false);
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();

        //track clicked interactable
        IOManager.Instance().currentIntractable = gameObject.transform.parent.gameObject;
        
        _ism.actionType = ActionType.Engineering;

        PlayerStateMachine player = _ism.playerInteracted;
        // Steps are checked again at click time against the cost passed in; when short, the alert
        // is shown and nothing is charged.
        int step = player.GetMaxStepCount() - player.GetPlayerStepCount();

        if (step >= actionpoints)
        {
            // A previously failed engineering attempt is cleared here and reported to analytics as
            // a retry before the new attempt starts.
            if (_ism.isEngineeringFailed)
            {   
                _ism.isEngineeringFailed = false;
                AMManager.Instance().TriggerInteractableAnalyticsEvent(_ism.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);
            }
            SoundManager.Instance().HandleVolume(0.4f);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_ENGINEERING, false);

            StartInteract(player);
        }
        else
        {
            ShowWarning();
        }
    }

    /// <summary>
    /// Science path: it closes the popup, charges action1Points and enters the interacting state,
    /// with no step check of its own.
    /// </summary>
    public void ScienceAction(PlayerStateMachine psm)
    {
        SoundManager.Instance().HandleVolume(0.4f);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_SCIENCE, false);

        PopUp.Instance().Destroy();

        // The cost is charged to the crew member performing the action.
        psm.UpdatePlayerStepCount(_ism.action1Points);

        _ism.actionType = ActionType.Science;
        _ism.playerInteracted = psm;
        psm.ChangeState<PlayerStateInteracting>();
    }

    /// <summary>
    /// Shows the marker again unless the outcrop is used, then closes the popup.
    /// </summary>
    void cancelButtonAction()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);

        if (_ism.dilOutState != DilithiumOutcropStateMachine.DilOutState.USED)
        {
            _ism.EnableDilithiumOutcropPopUp(true);
        }
        PopUp.Instance().Destroy();
    }

    /// <summary>
    /// Closes the popup and records the outcrop as current. It flags engineering done and charges
    /// action2Points to playerInteracted, then moves psm into the interacting state and turns the
    /// AMManager buttons off.
    /// </summary>
    void StartInteract(PlayerStateMachine psm)
    {
        PopUp.Instance().Destroy();
        //track clicked interactable
        AlienDeviceManager.Instance().currentInteractable = _ism.gameObject;
        _ism.isEngineeringDone = true;
        _ism.playerInteracted.UpdatePlayerStepCount(_ism.action2Points);
        //Track Interaction type
        _ism.actionType = ActionType.Engineering;
        psm.ChangeState<PlayerStateInteracting>();
        AMManager.Instance().enableButtons(false);
    }

    void ShowWarning()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT, false);
        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_AP_SHORTAGE", "OK", null, false);
    }

    /// <summary>
    /// On entry the crew member is recorded as the interacting player. If it stands within one
    /// tile, the outcrop is added to its in-range list once, PlayerManager is notified and the
    /// marker is updated.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        GameObject triggeredObject = other.gameObject;
        PlayerStateMachine player = triggeredObject.GetComponent<PlayerStateMachine>();
        _ism.playerInteracted = player;

        PathNode playerCurrentPathNode = player.playerCurrentTile.GetComponent<PathNode>();
        PathNode outcropCurrentPathNode = _ism.currentTile.GetComponent<PathNode>();

        if (STGameManager.Instance().IsOneTileRange(playerCurrentPathNode, outcropCurrentPathNode))
        {
            if (!player.inRangeInteractables.Contains(_ism.gameObject))
            {
                player.inRangeInteractables.Add(_ism.gameObject);
                PlayerManager.Instance().playerInteractibleInRange(player);
            }
            UpdateOutcropPopup(player);
        }
    }

    /// <summary>
    /// Repeats the range test each physics step, so moving in or out of one-tile range inside the
    /// trigger is picked up. Unlike entry, it does not overwrite playerInteracted, and when out of
    /// range it only hides the marker and leaves the list entry until exit.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;
        
        GameObject triggeredObject = other.gameObject;
        PlayerStateMachine player = triggeredObject.GetComponent<PlayerStateMachine>();
        PathNode playerCurrentPathNode = player.playerCurrentTile.GetComponent<PathNode>();
        PathNode outcropCurrentPathNode = _ism.currentTile.GetComponent<PathNode>();

        if (STGameManager.Instance().IsOneTileRange(playerCurrentPathNode, outcropCurrentPathNode))
        {
            if (!player.inRangeInteractables.Contains(_ism.gameObject))
            {
                player.inRangeInteractables.Add(_ism.gameObject);
                PlayerManager.Instance().playerInteractibleInRange(player);
            }
            UpdateOutcropPopup(player);
        }
        else
        {
            if (_ism.isPopupEnabled())
            {
                _ism.EnableDilithiumOutcropPopUp(false);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        GameObject triggeredObject = other.gameObject;
        PlayerStateMachine player = triggeredObject.GetComponent<PlayerStateMachine>();
        PathNode playerCurrentPathNode = player.playerCurrentTile.GetComponent<PathNode>();
        PathNode outcropCurrentPathNode = _ism.currentTile.GetComponent<PathNode>();

        // The list entry is removed and the marker hidden whenever the crew member leaves the
        // trigger, whatever the distance.
        if (player.inRangeInteractables.Contains(_ism.gameObject))
        {
            player.inRangeInteractables.Remove(_ism.gameObject);
        }
        _ism.EnableDilithiumOutcropPopUp(false);
    }

    /// <summary>
    /// Only the active crew member affects the marker. When bulbs are not allowed, an active marker
    /// is hidden and nothing else is checked.
    /// </summary>
    void UpdateOutcropPopup(PlayerStateMachine psm)
    {
        if (psm.bIsActive)
        {
            if (!AMManager.Instance().CanShowBulb())
            {
                if (_ism.getPopupActionObject().activeInHierarchy)
                {
                    _ism.EnableDilithiumOutcropPopUp(false);
                }
                return;
            }

            // An open popup hides the marker, and so does an outcrop with both actions done and
            // marked USED. Otherwise the marker is shown only while the machine is Idle and is
            // left unchanged in any other state.
            if (PopUp.IsPopupExists())
            {
                _ism.EnableDilithiumOutcropPopUp(false);
            }
            else if (_ism.isEngineeringDone && _ism.isScienceDone && _ism.dilOutState == DilithiumOutcropStateMachine.DilOutState.USED)
            {
                _ism.EnableDilithiumOutcropPopUp(false);
            }
            else
            {
                if (_ism.IsCurrentState<DilithiumOutcropStateIdle>())
                {
                    _ism.EnableDilithiumOutcropPopUp(true);
                }
            }
        }
    }

}
