using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Camera control machine with normal, zoom and drag states, starting in AMNormal. bIsMoving is
/// cleared when a drag ends.
/// </summary>
public class AMControlSM : MachineBehaviour
{
    public bool bIsMoving;
    public override void AddStates()
    {
        AddState<AMNormal>();
        AddState<AMZoom>();
        AddState<AMViewDrag>();
        SetInitialState<AMNormal>();
    }
}


/// <summary>
/// Resting state. Execute does nothing, so leaving this state depends on ChangeState calls made
/// elsewhere.
/// </summary>
public class AMNormal : State
{
    AMControlSM _instance;
    bool bIsTouch;
    bool bCanZoom;

    public override void Execute()
    {
        
    }
    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<AMControlSM>();
        bIsTouch = false;
        bCanZoom = false;
    }
    public override void Exit()
    {
        base.Exit();
    }
}
/// <summary>
/// Drags Camera.main while canDragMap is set. Enter sets the flag, and the end of the touch clears
/// it and returns to AMNormal.
/// </summary>
public class AMViewDrag : State
{
    AMControlSM _instance;
    public bool canDragMap;
    bool dragging = false;
    Vector3 mouseOrigin;
    public Vector3 cameraOriginalPotition;
    
    float minX = 1.5f;
    float minY = -10f;
    float maxX = 18f;
    float maxY = -1.5f;
    float speed = 1f;

    public override void Execute()
    {
        
        // Requires at least one active touch, since Input.GetTouch(0) throws when touchCount is 0.
        if (canDragMap)
        {
            
            //Touch based dragging
            checkLimits();
            // Limits are applied before this frame's move, so the camera can pass them by one
            // frame's movement.
            Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
            Camera.main.transform.Translate(-touchDeltaPosition.x * speed * Time.deltaTime, -touchDeltaPosition.y * speed * Time.deltaTime, 0);
        }
        // Leaves the drag only when the mouse-button-up and touch 0's Ended phase land in the same
        // frame.
        if (Input.GetMouseButtonUp (0))
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                canDragMap = false;
                _instance.bIsMoving = false;
                _instance.ChangeState<AMNormal>();
            }
        }
        
    }

    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<AMControlSM>();
        canDragMap = true;
    }
    public override void Exit()
    {
        base.Exit();
    }
    /// <summary>
    /// Replaces this state's default box, whose values differ from ViewDrag's defaults.
    /// </summary>
    public void SetDragData(float minx, float miny, float maxx, float maxy)
    {
        minX = minx;
        minY = miny;
        maxX = maxx;
        maxY = maxy;
    }
    void checkLimits()
    {
        Vector3 camPos = Camera.main.transform.position;
        if (Camera.main.transform.position.x < minX)
        {
            Camera.main.transform.position = new Vector3(minX, Camera.main.transform.position.y, Camera.main.transform.position.z);
        }
        if (Camera.main.transform.position.y < minY)
        {
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, minY, Camera.main.transform.position.z);
        }
        if (Camera.main.transform.position.y > maxY)
        {
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, maxY, Camera.main.transform.position.z);
        }
        if (Camera.main.transform.position.x > maxX)
        {
            Camera.main.transform.position = new Vector3(maxX, Camera.main.transform.position.y, Camera.main.transform.position.z);
        }
    }
}
/// <summary>
/// Pinch zoom between 1 and MAX_ORTHO_SIZE_FOR_PINCH. It shows the fleet ships panel when zoomed
/// out near the top of that range.
/// </summary>
public class AMZoom : State
{
    AMControlSM _instance;
    public static float MAX_ORTHO_SIZE = 6;
    public static float MIN_ORHTO_SIZE = 2.5f;
    public static float MAX_ORTHO_SIZE_FOR_PINCH = 6f;
    float m_fZoomSmoothness;
    public bool canZoomOnMap;
    public static bool g_isZoomchanged;
    bool bCanZoom;
    public static bool g_bIsDoubleTouch = false;
    public override void Execute()
    {
        if (bCanZoom)
        {
            ZoomPinch();
            // On release, this frame's pinch has already been applied before returning to
            // AMNormal.
            if (Input.GetMouseButtonUp(0))
            {
                Touch touch = Input.GetTouch(0);
                _instance.ChangeState<AMNormal>();
            }
        }
    }
    public override void Enter()
    {
        base.Enter();
        bCanZoom = true;
        _instance = GetMachine<AMControlSM>();
    }

    public override void Exit()
    {
        base.Exit();
    }


    //Perform Pinch Gesture
    void ZoomPinch()
    {
        float MIN_ORTHO = 1f;
        float MAX_ORTHO = MAX_ORTHO_SIZE;
        float MAX_ORTHO_PINCH = MAX_ORTHO_SIZE_FOR_PINCH;
        if (Input.touchCount == 2)
        {
            if (!g_bIsDoubleTouch)
            {
                g_bIsDoubleTouch = true;
            }

            // The rate is half the current size, so at size 6 the factor is 3.
            float _prevZoomSpeed = Camera.main.orthographicSize / 2;

            Touch touchZero = Input.GetTouch(0);                                 // Touch position 0
            Touch touchOne = Input.GetTouch(1);                                  // Touch position 1

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;    // Get the change in position of First touch
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition; // Get the change in position of second touch

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude; // Gets the total distance that second touch moved from its previous positions
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;  // Gets the total distance that second touch moved from begining

            // This is positive when the fingers close, which grows the size and zooms out.
            float vZoom = prevMagnitude - currentMagnitude;
            if (Camera.main.orthographic)
            {
                Vector2 zoomPoint = new Vector2((touchZero.position.x + touchOne.position.x) / 2, (touchZero.position.y + touchOne.position.y) / 2);
                float prevOrthoSize = Camera.main.orthographicSize;
                Camera.main.orthographicSize += (((float)vZoom) * _prevZoomSpeed) * Time.deltaTime;

                // Size is clamped to 1..MAX_ORTHO_SIZE_FOR_PINCH.
                if (Camera.main.orthographicSize > MAX_ORTHO_PINCH)
                {
                    Camera.main.orthographicSize = MAX_ORTHO_PINCH;
                }
                else if (Camera.main.orthographicSize < MIN_ORTHO)
                {
                    Camera.main.orthographicSize = MIN_ORTHO;
                }
                // With the default of 6, the panel shows above size 4 and hides at or below it.
                // The Find path must exist under the canvas.
                if (Camera.main.orthographicSize > MAX_ORTHO_PINCH - 2)
                {
                    GameObject go = ShipView.Instance()._uiManager._canvasObj.transform.Find("Hud/HudTopPanel/FleetShipsPanel").gameObject;
                    go.SetActive(true);
                }
                else
                {
                    GameObject go = ShipView.Instance()._uiManager._canvasObj.transform.Find("Hud/HudTopPanel/FleetShipsPanel").gameObject;
                    go.SetActive(false);
                }
                // This class only ever sets the flag true and never clears it.
                if (prevOrthoSize != Camera.main.orthographicSize) g_isZoomchanged = true;
            }
        }
    }
}
