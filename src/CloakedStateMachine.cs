/*
 * Per-object state machine for a cloaked officer on the map. It registers the Init, Idle, Active,
 * Interacting and InteractComplete states, holds the data shown in the interaction popup, and owns
 * the floating action button that TriggerCloaked toggles and clicks. It also shows the
 * revealed-officer popup and wires its buttons. Closing the popup with either button reports back
 * to CloakedManager, and claiming the officer also logs analytics.
 */
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CloakedStateMachine : IOBase
{
    public GameObject popupAction;
    public GameObject tileRangeObj;
    /// <summary>
    /// This field hides the currentTile property of IOBase, so code holding a CloakedStateMachine
    /// reads and writes this field, not the base property.
    /// </summary>
    public GameObject currentTile;
    /// <summary>
    /// Set once the player starts talking; while it is true, UpdateCloakedPopup in TriggerCloaked
    /// keeps the action button hidden.
    /// </summary>
    public bool isDiplomacyDone;
    public bool bIsRevealedFOW;
    public string code;
    public string label;
    public string description;
    public string categoryCode;
    
    public ActionType action1;
    public int action1SkillPoints;
    public string action1Description;
    public int action1Points;
    /// <summary>
    /// Set when the roll in CloakedStateInteractComplete fails, and cleared when the player
    /// retries.
    /// </summary>
    public bool isDiplomacyFailed;

    public Animator anim;
    public PlayerStateMachine playerInteracted;

    // Initial State
    public override void AddStates()
    {
        AddState<CloakedStateInit>();
        AddState<CloakedStateIdle>();
        AddState<CloakedStateActive>();
        AddState<CloakedStateInteracting>();
        AddState<CloakedStateInteractComplete>();
        SetInitialState<CloakedStateInit>();
        isDiplomacyFailed = false;
        isDiplomacyDone = false;
        bIsRevealedFOW = false;
    }

    public GameObject getPopupActionObject()
    {
        return popupAction;
    }

    public GameObject addPopupActionButton(GameObject interactable)
    {
        GameObject obj = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("popupAction"));
        obj.name = "popupAction";
        // TriggerCloaked opens the dialog only when its raycast hits a collider tagged cloak, so
        // this tag is what makes the button clickable.
        obj.tag = "cloak";
        obj.transform.SetParent(interactable.transform);
        obj.transform.localPosition = new Vector3(0, 1.1f, 1);
        obj.transform.localScale = Vector3.one * 0.8f;
        // The button starts hidden; TriggerCloaked shows it when an active player stands one tile
        // away.
        obj.SetActive(false);
        popupAction = obj;
        return obj;
    }

    public bool isPopupEnabled()
    {
        // Unlike EnableCloakedPopUp, this does not check for null, so addPopupActionButton must
        // have run first.
        return popupAction.activeSelf;
    }

    public void EnableCloakedPopUp(bool enable)
    {
        if (popupAction != null)
        {
            popupAction.SetActive(enable);
        }
    }

    public void ShowClockedOfficerRevealedPopUp()
    {
        // If another popup is already open, the revealed popup is not shown, but CloakedManager is
        // still told it was closed so its flow continues.
        if (PopUp.Instance()._popupObject != null)
        {
            CloakedManager.Instance().OfficerFoundPopUpClosed();
            return;
        }
        string code = CloakedManager.Instance().officerCloaked;
        // Indexing the dictionary throws KeyNotFoundException if the cloaked officer code has no
        // entry.
        OfficerDataStruct officerData = GameInfoController.Instance().GetOfficerDataDict()[code];
        bool isnew = CloakedManager.Instance().isOfficerNew();
        PopUp.Instance().ShowRevealedOfficerPopUp(code, isnew);
        Button okButton = PopUp.Instance()._popupTraining.GetComponent<OfficerPopUp>().okButton;
        Button closeButton = PopUp.Instance()._popupTraining.GetComponent<OfficerPopUp>().closeButton;
        // Listeners are cleared first so that handlers added by an earlier call on the shared
        // training popup's buttons do not also fire.
        okButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1.0f, false);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().DestroyTrainingPopUp(0.0f, () =>
            {
                CloakedManager.Instance().OfficerFoundPopUpClosed();
            });
            if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
            {
                STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION3_TUT_11);
            }
            //Analytics event handling

            PlanetSessionData planetData = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);

            // The claim event carries the map code, the current level, the selected planet's label
            // and the officer's label.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { STAnalytics.PARAMETER.Map_code.ToString(), AMManager.Instance().mapCode},
                { STAnalytics.PARAMETER.Current_level.ToString(), Hud.Instance()._currentLevel},
                { STAnalytics.PARAMETER.Planet_Name.ToString(), planetData.label },
                { "offer_name", officerData.label}
            };
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_FOUND_CLAIMED, param, false);
            
        });
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1.0f, false);
            TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().DestroyTrainingPopUp(0.0f, () =>
            {
                CloakedManager.Instance().OfficerFoundPopUpClosed();
            });
        });
        PopUp.Instance().negativeActionButton = closeButton;
    }

    public GameObject getTileRangeGO()
    {
        return tileRangeObj;
    }

    public void setTileRangeGO(GameObject obj)
    {
        tileRangeObj = obj;
    }
}
