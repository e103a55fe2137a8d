/*
 * Handles a press-and-hold on the probe HUD button in system view. After the hold threshold,
 * Update caches the main camera and spawns a green, top-sorted probe ghost at the cursor, then
 * moves it with the cursor every frame. On pointer up, each hovered object tagged "Planet" opens
 * the probe popup through PSectorManager, and the ghost is destroyed. Pointer events outside
 * system view are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HudProbeDragManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region public variables
    public GameObject draggedObject;
    #endregion public variables

    #region private variables
    float holdCounter;
    bool startCheckingForHoldTimer = false;
    bool isDragging = false;
    /// <summary>
    /// Set only by getCamera; Update calls it before CreatePlayerGhost, which needs it to place the
    /// ghost.
    /// </summary>
    Camera mainCamera;
    Vector2 touchOffset;
    Vector3 _originPos;
    #endregion variables

    #region singleton
    static HudProbeDragManager _instance = null;
    public static HudProbeDragManager Instance()
    {
        if (_instance == null)
        {
            // Finds the component on the object named "Probe Button" on first call and caches it.
            _instance = GameObject.Find("Probe Button").GetComponent<HudProbeDragManager>();
        }

        return _instance;
    }
    #endregion singleton

    #region IPointer
    public void OnPointerDown(PointerEventData eventData)
    {
        if (MainDriver.Instance().IsInSystem())
        {
            startCheckingForHoldTimer = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (MainDriver.Instance().IsInSystem())
        {
            for (int i = 0; i < eventData.hovered.Count; i++)
            {
                // Every hovered planet gets its own popup call, so overlapping planets each
                // trigger one.
                if (eventData.hovered[i].gameObject.tag == "Planet")
                {
                    PSectorManager.Instance().probePopup(eventData.hovered[i].gameObject.GetComponent<PSectorStateMachine>());
                }
            }
            // Reset happens only in system view; a release elsewhere leaves the timer and drag
            // flags as they were.
            startCheckingForHoldTimer = false;
            holdCounter = 0;
            isDragging = false;

            Destroy(draggedObject);
        }       
    }
    #endregion IPointer

    #region public functions
    public void getCamera()
    {
        mainCamera = Camera.main;
    }

    public GameObject CreatePlayerGhost()
    {
        GameObject draggableObjectGo = (GameObject)Instantiate(Resources.Load("Prefabs/Common/ProbeDragAnim"), mainCamera.ScreenToWorldPoint(Input.mousePosition), Quaternion.identity);

        var animator = draggableObjectGo.GetComponent<Animator>();
        animator.Play("Drag Animation");
        return draggableObjectGo;
    }
    #endregion public functions

    #region private methods
    void Update()
    {
        if (startCheckingForHoldTimer)
        {
            // Same timing as the crew button: a threshold of 3 at five times real time is about
            // 0.6 s of holding.
            holdCounter += Time.deltaTime * 5;
            if (holdCounter > 3)
            {
                getCamera();
                holdCounter = 0;
                startCheckingForHoldTimer = false;

                GameObject templine = CreatePlayerGhost();
                // Scales the ghost tenfold in x and y and flattens it in z.
                templine.transform.localScale = new Vector3(10f, 10f, 0);
                draggedObject = templine;
                //changing it to ui layer to make it appear upper level than anything
                templine.layer = LayerMask.NameToLayer("UI");
                _originPos = draggedObject.transform.position;
                // The ghost was spawned at this same cursor point, so the offset starts at zero.
                touchOffset = (Vector2)draggedObject.transform.position - (Vector2)mainCamera.ScreenToWorldPoint(Input.mousePosition);
                isDragging = true;

                //set layer for child objects so that it can be always top layer
                SpriteRenderer[] rends = draggedObject.transform.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer r in rends)
                {
                    r.sortingLayerName = "Foreground";
                    // 32767 is the highest sortingOrder Unity allows, which puts these renderers
                    // above everything else on the Foreground layer.
                    r.sortingOrder = 32767;
                    r.color = Color.green;
                }
            }
        }

        if (isDragging)
        {
            // for android. drag your ghost object when your finger moving.

            // transform mousePosition to objects scene position.
            Vector3 _temp = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            // assign new position transformed by mouse position.
            draggedObject.transform.position = (Vector2)_temp + touchOffset;

            if (Input.GetMouseButtonUp(0))
            {

                int UILAYERMASK = LayerMask.GetMask("UI");
                int DefaultLAYERMASK = LayerMask.GetMask("Default");

                RaycastHit2D hits2d;
                hits2d = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 1000, UILAYERMASK | DefaultLAYERMASK);
            }
        }
    }
    #endregion private methods
}
