/*
 * Holds the data and flags for one blockage: display text, two actions with their step costs and
 * required skill points, and done and failed flags for each action. AddStates registers four
 * states, starts the machine in BlockageStateInit and clears every done, failed and revealed flag.
 * The popup getters and toggles read popupAction directly, so addPopupActionButton has to run
 * before them.
 */
using UnityEngine;
using Framework.StateMachine;
using Framework;

public enum BLOCKAGE_CATEGORY
{
    GRAVITY,
    BOARDING,
    BATTLE,
    SHIELDMUFFLER
}


public class BlockageStateMachine : IOBase
{
    public int index = 0;
    public bool isActive = false;
    public bool isCombatDone = false;
    public bool isEngineeringDone = false;

    public bool bIsRevealedFOW = false;

    public GameObject popupAction;
    public GameObject tileRangeObj;
    public GameObject currentTile;

    public string code;
    public string label;
    public string description;
    public string categoryCode;
    /// <summary>
    /// TriggerBlockage uses action1 as the combat choice and action2 as the engineering choice,
    /// each paired with the Points and SkillPoints fields of the same number.
    /// </summary>
    public ActionType action1;
    public ActionType action2;
    public int action1SkillPoints;
    public int action2SkillPoints;

    public string action1Description;
    public string action2Description;
    /// <summary>
    /// Step costs taken from the player's remaining steps; any choice whose cost is above the
    /// remaining steps is disabled in the dialog.
    /// </summary>
    public int action1Points = 0;
    public int action2Points = 0;

    public int phaserPoints = 0;

    public bool isCombatFailed = false;
    public bool isEngineeringFailed = false;

    public Animator anim;

    public PlayerStateMachine playerInterected;

    public override void AddStates()
    {
        AddState<BlockageStateIdle>();
        AddState<BlockageStateInteractComplete>();
        AddState<BlockageStateInteracting>();
        AddState<BlockageStateInit>();

        SetInitialState<BlockageStateInit>();

        isCombatFailed = isEngineeringFailed = false;
        isCombatDone = false;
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

    public GameObject addPopupActionButton(GameObject interactable)
    {
        // Creates a hidden popup under the interactable and tags it "blockage", which is the tag
        // TriggerBlockage's click raycast checks for. Each call replaces the stored popupAction
        // reference.
        GameObject a = Instantiate(ResourceDatabase.Instance().GetPrefab("popupAction")) as GameObject;
        a.name = "popupAction";
        a.tag = "blockage";
        a.transform.SetParent(interactable.transform);
        a.transform.localPosition = new Vector3(0f, 1.1f, 1f);
        a.transform.localScale = Vector3.one * 0.8f;
        a.SetActive(false);

        popupAction = a;

        return a;
    }

    public bool isPopupEnabled()
    {
        return popupAction.activeSelf;
    }

    public void EnableBlockagePopUp(bool enable)
    {
        popupAction.SetActive(enable);
    }


    public void enableTargetIcon(bool enable)
    {
        // Needs a child named targetIcon with an Animator; the crosshair animation restarts on
        // both enable and disable.
        GameObject icon = (GameObject)transform.Find("targetIcon").gameObject;
        icon.SetActive(enable);
        icon.GetComponent<Animator>().Play("Crosshair_Grey");
    }
}
