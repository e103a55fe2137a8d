/*
 * Handles a press-and-hold on the crew HUD button in ship view, blocked while the ship view
 * tutorial is unfinished. Pointer down arms a hold timer that Update advances, and once it passes
 * its threshold, CreateADraggableCrewImage either puts the first free crew member into a drag or
 * raises a one-shot "all crew busy" popup. While a drag is active, a mouse release raycasts under
 * the cursor and passes any room hit to UIManager. OnPointerUp clears the timer and drag flags and
 * makes the button image catch raycasts again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HUDCrewDragManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    float holdCounter;
    bool startCheckingForHoldTimer = false;
    public GameObject _currentDraggableCrewImage;
    public Sprite crewSprite;
    bool isDragging = false;
    bool showErrorForDraggingCrew = false;
    int errorTimer = 0;

    static HUDCrewDragManager _instance = null;

    /// <summary>
    /// Looks up the component on the object named "Crew Button" on first call and returns the
    /// cached reference afterwards.
    /// </summary>
    public static HUDCrewDragManager Instance()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("Crew Button").GetComponent<HUDCrewDragManager>();

        }

        return _instance;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (MainDriver.Instance()._tutManager._tutorialGO != null) {

                TutorialStateMachine tutStateMachine = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
            if (tutStateMachine != null) {
                // Leaves the hold timer unarmed while the ship view entry in tutorialFinishState
                // is false.
                if((bool)tutStateMachine.tutorialFinishState[Const.SCENE.ShipView.ToString()] == false) {
                    return;
                }
            }
        }
        if (MainDriver.Instance().IsInShipView())
        {
            startCheckingForHoldTimer = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        startCheckingForHoldTimer = false;
        holdCounter = 0;
        isDragging = false;
        GetComponent<Image>().raycastTarget = true;
    }

    void Update()
    {
        if (startCheckingForHoldTimer)
        {
            // Scaling by 5 against a threshold of 3 means about 0.6 s of holding; at 60 fps each
            // frame adds about 0.083, so the threshold passes on roughly the 37th frame.
            holdCounter += Time.deltaTime * 5;
            if (holdCounter > 3){
                holdCounter = 0;
                startCheckingForHoldTimer = false;
                CreateADraggableCrewImage(); 
            }
        }

        if(showErrorForDraggingCrew)
        {
            // The flag is cleared before the popup so one failed hold shows the message once
            // rather than every frame.
            showErrorForDraggingCrew = false;
            Hud.Instance().ShowPopUpMsg("SV_ALLCREW_BUSY", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
        }

        if (isDragging)
        {  
            if (Input.GetMouseButton(0)){
                // Clears the ship view's drag flag on every frame the button is held during a crew
                // drag.
                ShipViewDrag.Instance().isDrag = false;
            }

            if (Input.GetMouseButtonUp(0))
            {
               
                RaycastHit2D hit;
                // A zero direction makes this a point test at the cursor's world position, limited
                // to the Default layer.
                hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 1000, 1 << LayerMask.NameToLayer("Default"));
                if (hit.collider != null && hit.collider.gameObject.GetComponent<RoomStateMachine>() != null)
                {
                    UIManager.Instance().roomActions(hit.collider.gameObject,true);
                }
               
                GetComponent<Image>().raycastTarget = true;
            }

        }
    }

    void CreateADraggableCrewImage()
    {
        if(Hud.Instance()._crewFreeCount > 0)
        {
            foreach (GameObject crewGo in SVPlayerManager.Instance()._crewList)
            {
                if (crewGo.GetComponent<SVPlayerStateMachine>().IsFree())
                {
                    // Only the first free crew member in list order is dragged; the break stops
                    // the search there.
                    crewGo.GetComponent<SVPlayerStateMachine>().DragFromPanel("o11");
                    break;
                }
            }
            // The button image stops catching raycasts during the drag; a mouse release in Update
            // or OnPointerUp turns it back on.
            GetComponent<Image>().raycastTarget = false;
            isDragging = true;
        }
        else
        {
            showErrorForDraggingCrew = true;
        }
    }

}
