/*
 * Sits on a child of a cloaked officer object and drives the player's side of the interaction.
 * Trigger callbacks show the floating action button while an active player is one tile away and
 * the talk has not yet happened. A click on that button opens a diplomacy dialog and checks action
 * points. On confirmation it charges the points, starts the talk sound and puts the player into
 * PlayerStateInteracting. CloakedStateInteracting and CloakedStateInteractComplete then take over
 * on the cloaked machine.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriggerCloaked : MonoBehaviour
{
    CloakedStateMachine csm;
    bool enteredOnce;

    void Start()
    {
        // The CloakedStateMachine must be on the parent, because Update dereferences csm every
        // frame.
        csm = transform.parent.GetComponent<CloakedStateMachine>();
    }

    void Update()
    {
        if (csm.getPopupActionObject().activeSelf && Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The ray is cast in 2D up to 1000 units and only against the Player layer, and the
            // hit must carry the cloak tag set by addPopupActionButton.
            RaycastHit2D hitInfo = Physics2D.Raycast(ray.origin, ray.direction, 1000, 1 << LayerMask.NameToLayer("Player"));
            if (hitInfo != null && hitInfo.collider != null && hitInfo.collider.transform.tag == "cloak")
            {
                DiplomacyPopUp();
            }
        }
    }

    void DiplomacyPopUp()
    {
        PlayerStateMachine playerStateMachine = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
        csm.playerInteracted = playerStateMachine;
        // Remaining action points are the maximum step count minus the steps used. With a maximum
        // of 10 and 7 used, 3 remain, so an action costing 4 shows the warning instead of the
        // dialog.
        int availableAP = playerStateMachine.GetMaxStepCount() - playerStateMachine.GetPlayerStepCount();
        if (availableAP < csm.action1Points)
        {
            ShowWarning();
        }
        else
        {
            PopUp.Instance().createInteractivePopUpCommon(LocalizationManager.Instance.GetText(csm.label), csm.description, csm.action1.ToString(), string.Empty, csm.action1Description, string.Empty, csm.gameObject.transform.Find("renderImage").GetComponent<SpriteRenderer>().sprite, csm.playerInteracted, "AM_TALK", string.Empty, csm.action1Points, 0, AMManager.Instance().getSuccessRate(csm.playerInteracted.diplomacySkills, csm.action1SkillPoints), 0, 1);
            GameObject popUpObject = PopUp.Instance()._popupObject;
            Sprite sprite = ResourceDatabase.Instance().GetSprite("Diplomacy bar Plane");
            Transform subPanel1_Transform = popUpObject.transform.Find("Panel/SubPanel_1").transform;
            subPanel1_Transform.Find("SubPanelTitle").GetComponent<Image>().sprite = sprite;

            Button engBtn = subPanel1_Transform.Find("InitiateButton").GetComponent<Button>();
            engBtn.onClick.RemoveAllListeners();
            // The listener removes itself after the first click, so repeated taps cannot start the
            // interaction twice.
            engBtn.onClick.AddListener(() => { engineeringButtonAction(csm.action1Points); engBtn.onClick.RemoveAllListeners(); });
            if (availableAP < csm.action1Points)
            {
                engBtn.interactable = false;
            }
        }
    }

    void engineeringButtonAction(int actionpoints)
    {
        HUDUI.Instance().MovePlayeInfoHUDToOrigin();
        IOManager.Instance().currentIntractable = gameObject.transform.parent.gameObject;
        // StartInteract replaces this Engineering value with Diplomacy when the interaction
        // starts; if the warning is shown instead, Engineering stays.
        csm.actionType = ActionType.Engineering;

        // Only the first active player in the list is considered; the loop breaks after it whether
        // or not that player had enough points.
        for (int i = 0; i < PlayerManager.Instance()._playerList.Count; i++)
        {
            PlayerStateMachine psm = PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>();
            if (psm.IsPlayerActive() == true)
            {
                int availableAP = psm.GetMaxStepCount() - psm.GetPlayerStepCount();
                if (availableAP >= actionpoints)
                {
                    if (csm.isDiplomacyFailed == true)
                    {
                        csm.isDiplomacyFailed = false;
                        AMManager.Instance().TriggerInteractableAnalyticsEvent(csm.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_RETRY);
                    }
                    SoundManager.Instance().HandleVolume(0.4f, 0);
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_DIPLOMACY_TALK_MALE, false, false, 1.0f, false);
                    // The back button stays disabled for three seconds, until the Invoke call
                    // re-enables it.
                    ExitTheGame.Instance().isBackButtonEnable = false;
                    Invoke("EnableDisableBackButton", 3.0f);
                    StartInteract(psm);
                }
                else
                {
                    ShowWarning();
                }
                break;
            }
        }
    }

    void EnableDisableBackButton()
    {
        ExitTheGame.Instance().isBackButtonEnable = true;
    }

    void StartInteract(PlayerStateMachine psm)
    {
        PopUp.Instance().Destroy(0, null);
        AlienDeviceManager.Instance().currentInteractable = csm.gameObject;
        // isInteracting is cleared again in CloakedStateInteractComplete.Exit.
        AMManager.Instance().isInteracting = true;
        // Marking the talk as done makes UpdateCloakedPopup keep the button hidden from now on.
        csm.isDiplomacyDone = true;
        // Points are charged to playerInteracted as DiplomacyPopUp set it, before it is replaced
        // with psm below.
        csm.playerInteracted.UpdatePlayerStepCount(csm.action1Points);
        csm.actionType = ActionType.Diplomacy;
        csm.playerInteracted = psm;
        psm.ChangeState<PlayerStateInteracting>();
        AMManager.Instance().enableButtons(false);
    }

    void ShowWarning()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT, false, false, 1.0f, false);
        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_AP_SHORTAGE", "OK", null, false);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player") == false)
            return;
        GameObject player = other.gameObject;

        PlayerStateMachine psm = player.GetComponent<PlayerStateMachine>();
        if (psm.IsPlayerActive() == false)
            return;

        // Being inside the trigger volume is not enough: the player's tile must be within one tile
        // of the object's path node, otherwise the button is hidden.
        PathNode playerNode = psm.playerCurrentTile.GetComponent<PathNode>();
        PathNode intNode = csm.currentTile.GetComponent<PathNode>();
        if (STGameManager.Instance().IsOneTileRange(playerNode, intNode) == false)
        {
            if (csm.isPopupEnabled())
            {
                csm.EnableCloakedPopUp(false);
            }
            return;
        }
        UpdateCloakedPopup(psm);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player") == false)
            return;
        GameObject player = other.gameObject;
        PlayerStateMachine psm = player.GetComponent<PlayerStateMachine>();
        PathNode playerNode = psm.playerCurrentTile.GetComponent<PathNode>();
        PathNode intNode = csm.currentTile.GetComponent<PathNode>();
        // The popup is hidden on any exit, whether or not the nodes are still one tile apart.
        if (STGameManager.Instance().IsOneTileRange(playerNode, intNode) == false)
        {
            csm.EnableCloakedPopUp(false);
            enteredOnce = false;
            return;
        }
        csm.EnableCloakedPopUp(false);
        enteredOnce = false;
    }

    void UpdateCloakedPopup(PlayerStateMachine psm)
    {
        // When bulbs may not be shown, the button is left in whatever state it already has.
        if (AMManager.Instance().CanShowBulb() == false)
        {
            return;
        }

        if (psm.bIsActive != true)
        {
            csm.EnableCloakedPopUp(false);
            return;
        }

        if (csm.isDiplomacyDone != true)
        {
            csm.EnableCloakedPopUp(true);
        }
        else
        {
            csm.EnableCloakedPopUp(false);
        }
    }
}
