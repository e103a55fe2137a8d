/*
 * Holds the data of one alien transponder and the helpers its states call: the tile range and bulb
 * accessors, bulb creation, the target icon and the conversion of in-range enemies. AddStates
 * registers five states with Init first. Init fills in the tile range, the bulb and inRangeESMList
 * and restores the saved flags. SetInrangeEnemiesSubtype walks inRangeESMList, changing the
 * subtype of matching enemies and dropping those that become allied NPCs from the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework.StateMachine;

/// <summary>
/// Alien transponder state machine. Initialize different states and starting state
/// </summary>
public class AlienTransponderStateMachine : IOBase
{
    public Timer timer;
    public int index;
    public bool IsInteractedWithPlayer = false;
    /// <summary>
    /// Restored from the session data by Init, together with IsInteractedWithPlayer.
    /// </summary>
    public int alienTransponderOrder;
    public PathFinder transponderPath;
    /// <summary>
    /// Progress flags; Init copies isActive, isScienceDone and isEngineeringDone from the session
    /// entry whose index matches this ID.
    /// </summary>
    public bool isActive, isRevealed, isScienceDone, isEngineeringDone;
    public GameObject popupAction;
    public GameObject tileRangeObj;
    public GameObject currentTile;

    public string code;
    public string label;
    public string description;
    public string categoryCode;
    public ActionType action1;
    public ActionType action2;
    public int action1SkillPoints;
    public int action2SkillPoints;
    public string action1Description;
    public string action2Description;
    public int action1Points;
    public int action2Points;

    public bool isDiplomacyFailed = false, isEngineeringFailed = false;
    public bool bIsRevealedFOW = false;

    public Animator anim;
    public PlayerStateMachine playerInterected;

    public override void AddStates()
    {
        AddState<AlienTransponderStateInit>();
        AddState<AlienTransponderStateIdle>();
        AddState<AlienTransponderStateRevealed>();
        AddState<AlienTransponderStateInteractComplete>();
        AddState<AlienTransponderStateInteracting>();
        SetInitialState<AlienTransponderStateInit>();

        // Failure and fog-of-war flags start cleared; the other flags keep their field values
        // until Init restores them.
        isDiplomacyFailed = isEngineeringFailed = false;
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

    /// <summary>Adds popup action button.</summary>
    public GameObject addPopupActionButton(GameObject interactable)
    {
        GameObject OB = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("popupAction"));
        OB.name = "popupAction";
        // Same layout as the alien device's bulb, but tagged alienTransponder.
        OB.tag = "alienTransponder";

        OB.transform.SetParent(interactable.transform);
        OB.transform.localPosition = new Vector3(0f, 1.1f, 1f);
        OB.transform.localScale = Vector3.one * 0.8f;
        OB.SetActive(false);
        popupAction = OB;
        return OB;
    }

    public bool isPopupEnabled()
    {
        return popupAction.activeSelf;
    }

    public void EnableAlienTransponderPopUp(bool enable)
    {
        // Needs popupAction to exist, so addPopupActionButton must have run first, as Init does.
        popupAction.SetActive(enable);
    }

    public void enableTargetIcon(bool enable)
    {
        GameObject targetIcon = transform.Find("targetIcon").gameObject;
        targetIcon.SetActive(enable);
        targetIcon.GetComponent<Animator>().Play("Crosshair_Grey");
    }

    /// <summary>
    /// Note this will set in range enemy subtype from current to new
    /// if current subtype is none after this action in range enemys will not be in any range of this transponder
    /// </summary>
    /// <param name="currentSubtype"></param>
    /// <param name="subtypeToChange"></param>
    public void SetInrangeEnemiesSubtype(EnemyStateMachine.SubType currentSubtype, EnemyStateMachine.SubType subtypeToChange)
    {
        // Example: with A hostile, B of another subtype and C hostile, a call from Hostile to
        // AlliedNPC converts A, removes it and steps i back, skips B and then reaches C, unless an
        // early return below stops the loop first.
        for (int i = Const.ZERO; i < inRangeESMList.Count; i++)
        {
            EnemyStateMachine aESM = inRangeESMList[i];
            // Only enemies whose subtype matches currentSubtype are converted.
            if (aESM._subType == currentSubtype)
            {
                // A converted enemy has its sprite renderer switched on and its base color
                // refreshed.
                aESM.gameObject.transform.GetComponent<SpriteRenderer>().enabled = true;
                aESM._subType = subtypeToChange;
                aESM.UpdateBaseColor();

                // The test reads the new subtype, so removal happens exactly when subtypeToChange
                // is AlliedNPC; i-- keeps the loop on the element that slid into the freed slot.
                if (aESM._subType == EnemyStateMachine.SubType.AlliedNPC)
                {
                    inRangeESMList.Remove(aESM);
                    i--;
                }

                if (subtypeToChange == EnemyStateMachine.SubType.AlliedNPC)
                {
                    // If the defeat-aliens objective has failed for this race, the method returns
                    // at once and later matching enemies stay unconverted; otherwise the alien
                    // friend count is updated.
                    if (AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.DEFEATALIENS, aESM._enemyRaceType))
                    {
                        return;
                    }
                    EnemyManager.Instance().UpdateAlienFriendCount(aESM);
                }
                else if (subtypeToChange == EnemyStateMachine.SubType.Hostile)
                {
                    // For Hostile the same early return happens when the make-friend objective has
                    // failed for the race, and no counter is updated.
                    if (AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.MAKEALIENFRIEND, aESM._enemyRaceType))
                    {
                        return;
                    }
                }
            }
        }
    }
}
