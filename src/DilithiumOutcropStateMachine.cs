/*
 * Holds the shared data for one dilithium outcrop: the state list, the action costs and texts, the
 * completion flags, and the floating action marker. The trigger component on a child object reads
 * and writes these fields. addPopupActionButton stores the marker, and the popup getters and
 * EnableDilithiumOutcropPopUp rely on it being set first. Once dilOutState is USED, the marker is
 * hidden whatever value is requested.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DilithiumOutcropStateMachine : IOBase
{
    public DilOutState dilOutState = DilOutState.INACTIVE;
    [HideInInspector] public GameObject popupAction;
    public GameObject tileRangeObj;
    public GameObject currentTile;
    public bool isScienceDone = false;
    public bool isEngineeringDone = false;
    public bool bIsRevealedFOW = false;
    [HideInInspector] public string code;
    [HideInInspector] public string label;
    [HideInInspector] public string description;
    [HideInInspector] public string categoryCode;
    [HideInInspector] public ActionType action1;
    [HideInInspector] public ActionType action2;
    [HideInInspector] public int action1SkillPoints;
    [HideInInspector] public int action2SkillPoints;
    [HideInInspector] public string action1Description;
    [HideInInspector] public string action2Description;
    [HideInInspector] public int action1Points;
    [HideInInspector] public int action2Points;
    public bool isEngineeringFailed = false;

    public Animator anim;

    [HideInInspector]
    public PlayerStateMachine playerInteracted;

    /// <summary>
    /// Registers the four states with Init as the start state, then clears the failed, done and
    /// fog-reveal flags so every setup begins from an untouched outcrop.
    /// </summary>
    public override void AddStates()
    {
        AddState<DilithiumOutcropStateInit>();
        AddState<DilithiumOutcropStateIdle>();
        AddState<DilithiumOutcropStateInteracting>();
        AddState<DilithiumOutcropStateInteractComplete>();
        SetInitialState<DilithiumOutcropStateInit>();
        isEngineeringFailed = false;
        isScienceDone = false;
        isEngineeringDone = false;
        bIsRevealedFOW = false;
    }

    public GameObject getPopupActionObject()
    {
        return popupAction;
    }

    public GameObject getTileRangeGO()
    {
        return tileRangeObj;
    }

    public void setTileRangeGO(GameObject obj)
    {
        tileRangeObj = obj;
    }

    /// <summary>
    /// Builds the marker from the popupAction prefab as a child of interactable, placed 0.6 up and
    /// 1 forward locally at 80% scale, and starts it hidden; the trigger's mouse raycast looks for
    /// the dilout tag given here.
    /// </summary>
    public GameObject addPopupActionButton(GameObject interactable)
    {
        GameObject popupAction = Instantiate(ResourceDatabase.Instance().GetPrefab("popupAction"));
        popupAction.name = "popupAction";
        popupAction.tag = "dilout";
        popupAction.transform.SetParent(interactable.transform);
        popupAction.transform.localPosition = new Vector3(0, 0.6f, 1);
        popupAction.transform.localScale = Vector3.one * 0.8f;
        popupAction.SetActive(false);
        this.popupAction = popupAction;
        return popupAction;
    }

    public bool isPopupEnabled()
    {
        return popupAction.activeSelf;
    }

    public enum DilOutState
    {
        INACTIVE,
        USED
    }

    /// <summary>
    /// USED takes priority over enable and always hides the marker; otherwise the request is
    /// applied only when a marker exists.
    /// </summary>
    public void EnableDilithiumOutcropPopUp(bool enable)
    {
        if (dilOutState == DilOutState.USED)
        {
            popupAction.SetActive(false);
        }
        else
        {
            if (popupAction != null)
            {
                popupAction.SetActive(enable);
            }
        }
    }
}
