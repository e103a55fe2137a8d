/*
 * Turns a press-and-hold on this object's collider into a drag. OnMouseDown records when and where
 * the press began. OnMouseOver promotes it to the TAP state once it has been held for holdTime and
 * has moved more than dragDistance. Update then moves holdObject to the pointer's world position
 * while the pointer is on screen. During a drag the SpaceShipMotionHandler on DragObj is enabled
 * and PSectorManager's panning flag is set, and OnMouseUp resets the press state and clears that
 * flag after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnMouseHandler : MonoBehaviour
{
    public GameObject holdObject;
    public GameObject DragObj;
    public RectTransform centreObjTransform;
    public Camera cameraMain;

    public float holdTime=0.5f;
    public float dragDistance=0.5f;
    public float resetTimeAfterDrag = 0.2f;
    public TapState tapState = TapState.NONE;
    /// <summary>
    /// Zero means no press is in progress; OnMouseUp writes zero back so the next press starts
    /// fresh.
    /// </summary>
    private float onTapTime;
    private Vector2 tapPos = Vector2.zero;

    private FleetBattleUIManager fleetBattleUIManager;

    private float xMax, xMin, yMax, yMin; //system map boundary

    private void Awake()
    {
        fleetBattleUIManager = FleetBattleUIManager.Instance();

        xMax = 6.2f;
        yMax = -0.8f;
        xMin = -2.1f;
        yMin = -4.8f;
    }

    void OnMouseDown()
    {
        // Presses are ignored while the game blocks touch or while the searching or lobby panel is
        // shown.
        if (STGameManager.Instance().CanAllowTouch(null) == true && checkIfAnyPanelIsEnable()==false)
        {
            tapState = TapState.IDEL;
            // Only the first press time is kept, so repeated down events during one hold do not
            // restart the hold timer.
            if (onTapTime == 0)
            {
                onTapTime = Time.time;
                tapPos = Input.mousePosition;
            }
        }
    }

    private bool checkIfAnyPanelIsEnable()
    {
        bool tut = false;
        if (fleetBattleUIManager!=null)
        {
            if (fleetBattleUIManager.searchingPanel.activeInHierarchy==true || fleetBattleUIManager.lobbyPanel.activeInHierarchy==true)
            {
                tut = true;
            }
        }
        return tut;
    }

    void OnMouseOver()
    {
        Vector2 temp = Input.mousePosition;

        // Both tests must pass. For example, with holdTime 0.5 a press at 10.0s that has moved 3
        // pixels counts as a drag from 10.5s. dragDistance is in screen pixels because both points
        // come from Input.mousePosition.
        if (onTapTime != 0 && Time.time - onTapTime >= holdTime && Mathf.Abs(Vector3.Distance(temp, tapPos)) > dragDistance)
        {
            tapState = TapState.TAP;

            EnableDisableTouch(true);
            DragObj.GetComponent<SpaceShipMotionHandler>().enabled = true;
        }
    }

    private void Update()
    {
        if (tapState == TapState.TAP)
        {
            Vector3 vec3 = Input.mousePosition;
            // Leaving the screen, or any position before the system tutorial is completed, pauses
            // motion without ending the drag.
            if (IsInBoundary(vec3) == false)
            {
                DragObj.GetComponent<SpaceShipMotionHandler>().enabled = false;
                return;
            }
            else
            {
                if(DragObj.GetComponent<SpaceShipMotionHandler>().enabled==false)
                DragObj.GetComponent<SpaceShipMotionHandler>().enabled = true;
            }
            vec3 = cameraMain.ScreenToWorldPoint(vec3);
            vec3.z = 0;
            holdObject.transform.position = vec3;
        }
        
    }

    private void EnableDisableTouch(bool isEnable)
    {
        if (isEnable)
        {
            Vector2 vec2 = Input.mousePosition;
            vec2 = Camera.main.ScreenToWorldPoint(vec2);
            holdObject.transform.position = vec2;
            PSectorManager.Instance().isPanningSystemView = true;
        }
        else
        {
            StartCoroutine(EnablePlanetClick());
        }
    }

    /// <summary>
    /// Keeps the panning flag set for resetTimeAfterDrag seconds after release; this runs on every
    /// release, including ones that never became a drag.
    /// </summary>
    private IEnumerator EnablePlanetClick()
    {
        yield return new WaitForSeconds(resetTimeAfterDrag);
       PSectorManager.Instance().isPanningSystemView = false;
    }


    void OnMouseUp()
    {
        tapState = TapState.NONE;
        EnableDisableTouch(false);
        onTapTime = 0f;
        tapPos = Vector2.zero;
        DragObj.GetComponent<SpaceShipMotionHandler>().enabled = false;
    }

    private bool IsInBoundary(Vector2 pos)
    {
        bool tut = false;

        if (MainDriver.Instance().IsSystemTutorialCompleted() == true)
        {
            // Strict comparisons, so a pointer exactly on a screen edge counts as outside.
            if (pos.x < Screen.width && pos.x > 0 && pos.y < Screen.height && pos.y > 0)
            {
                tut = true;
            }
            else
            {
                tut = false;
            }
        }
        else
        {
            tut = false;
        }

        return tut;
    }
}
