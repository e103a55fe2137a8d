using UnityEngine;
using System.Collections.Generic;
using GGEZ;

/// <summary>
/// Pinch zoom for the ship camera. It also fades the hull foreground as the camera zooms in, so the
/// room backgrounds behind it show through.
/// </summary>
public class Zoom : MonoBehaviour
{
    public static int MIN_ORTHO = 1;
    public static int MAX_ORTHO = 26;
    /// <summary>
    /// The fade band is the top 2 units of ortho size. For example, MAX_ORTHO 26 gives a threshold
    /// of 24.
    /// </summary>
    public static float MIN_ORTH_TO_HIDE_FOREGROUND = MAX_ORTHO - 2;
    private float m_fZoomSmoothness;
    public static float ZOOM_SPEED = 12;
    public bool canZoomOnMap;
    public GameObject _canvas;
    private int shipSplitBGCount;
    private SpriteRenderer shipForegroundSprite;                //! to store foreground sprite
    private SpriteRenderer[] shipBackgroundSprite;                //! to store background sprites
    private float initialOrthoSize;                                     //! ortho size to max zoom
    private Camera mainCamera;
    private bool isPinchZoomWorking;
    private float prevDistance;
    private float currentDistance;
    public static float savedOrthoSize;
    public static bool g_bIsDoubleTouch = false;

    /// <summary>
    /// Must run before Start, because Start fills shipBackgroundSprite up to shipSplitBGCount.
    /// </summary>
    public void SetZoomData(int MaxOrtho, int MinOrtho, float MaxOrhoPinch, int shipBGCount = 1)
    {
        MAX_ORTHO = MaxOrtho;
        MIN_ORTHO = MinOrtho;
        MIN_ORTH_TO_HIDE_FOREGROUND = MAX_ORTHO - 2;
        shipSplitBGCount = shipBGCount;

        if (shipBackgroundSprite != null)
        {
            shipBackgroundSprite = null;
        }

        // The array length must equal shipSplitBGCount, since every loop over the backgrounds runs
        // to that count.
        shipBackgroundSprite = new SpriteRenderer[shipBGCount];
    }

    private void Start()
    {
        isPinchZoomWorking = false;
        canZoomOnMap = true;
        m_fZoomSmoothness = 12;
        _canvas = GameObject.Find("Canvas");
        mainCamera = Camera.main;

        // Ship is checked before FriendShip.
        if (Ship.Instance() != null)
        {
            shipForegroundSprite = ShipView.Instance().shellFGRoot.transform.Find("Foreground").GetComponent<SpriteRenderer>();
            for (int i = 0; i < shipSplitBGCount; i++)
            {
                // Child paths are built from the flagship code plus "_xml/Default" and the index:
                // Default0, Default1 and so on.
                shipBackgroundSprite[i] = Ship.Instance().transform.Find(SessionShipSavedData.Instance().currentFlagShipCode + "_xml/Default" + i).GetComponent<SpriteRenderer>();
            }
        }
        else if (FriendShip.Instance() != null)
        {
            shipForegroundSprite = FriendShipView.Instance().shellFGRoot.transform.Find("Foreground").GetComponent<SpriteRenderer>();
            for (int i = 0; i < shipSplitBGCount; i++)
            {
                string path = SessionShipSavedData.Instance().currentFlagShipCode + "_xml/Default" + i;
                SpriteRenderer shipBGSprite = FriendShip.Instance().transform.Find(path).GetComponent<SpriteRenderer>();
                shipBackgroundSprite[i] = shipBGSprite;
            }
        }
        // The fade reference is MAX_ORTHO as it stands at Start. A later SetZoomData call does not
        // move it.
        initialOrthoSize = MAX_ORTHO;
    }

    private void Update()
    {
        if (mainCamera.orthographicSize > MIN_ORTH_TO_HIDE_FOREGROUND)
        {
            // Worked example with initial size 26 and threshold 24: at 26 alpha is 1, at 25 it is
            // 0.5, and near 24 it approaches 0. Min caps alpha at 1 when the size is above the
            // initial size.
            shipForegroundSprite.color = new Color(1, 1, 1, Mathf.Min((1 - ((initialOrthoSize - mainCamera.orthographicSize) / (initialOrthoSize - MIN_ORTH_TO_HIDE_FOREGROUND))), 1));

            // Backgrounds show fully once the hull is even partly transparent, and are hidden
            // while it is opaque.
            if (shipForegroundSprite.color.a < 1)
            {
                for (int i = 0; i < shipSplitBGCount; i++)
                {
                    shipBackgroundSprite[i].color = new Color(1, 1, 1, 1);
                }
            }
            else
            {
                for (int i = 0; i < shipSplitBGCount; i++)
                {
                    shipBackgroundSprite[i].color = new Color(1, 1, 1, (1 - 1));
                }
            }
        }
        else
        {
            // At or below the threshold the hull is hidden and the rooms show fully.
            shipForegroundSprite.color = new Color(1, 1, 1, 0);

            for (int i = 0; i < shipSplitBGCount; i++)
            {
                shipBackgroundSprite[i].color = new Color(1, 1, 1, 1);
            }
        }

        //Zoom using pinch
        if (canZoomOnMap && !ShipView.Instance().zoomShipOnLaunch && STGameManager.Instance().CanAllowTouch())
        {
            // In ship view, pinching is blocked while room taps are disabled, a tile is being
            // moved, or the room options panel is active.
            if(MainDriver.Instance().IsInShipView())
            {    
                if (!ShipView.Instance()._uiManager.canTapOnRoom() || ShipView.Instance().tileToMove != null || (Hud.Instance().go_RoomOptionsPanel != null && Hud.Instance().go_RoomOptionsPanel.activeInHierarchy))
                {
                    return;
                }
            }
            ZoomPinch();
        }
    }

    //Perform Pinch Gesture
    void ZoomPinch()
    {
        if (Input.touchCount == 2)
        {
            if (!isPinchZoomWorking)
            {
                isPinchZoomWorking = true;
            }

            if (!g_bIsDoubleTouch)
            {
                g_bIsDoubleTouch = true;
            }

            // The rate scales with the current size so steps feel proportional. At size 24 with
            // ZOOM_SPEED 12 the factor is 2.
            float _prevZoomSpeed = mainCamera.orthographicSize / ZOOM_SPEED;        // Zoom speed
            Touch touchZero = Input.GetTouch(0);                                 // Touch position 0
            Touch touchOne = Input.GetTouch(1);                                  // Touch position 1

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;    // Get the change in position of First touch
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition; // Get the change in position of second touch

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude; // Gets the total distance that second touch moved from its previous positions
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;  // Gets the total distance that second touch moved from begining

            // This is positive when the fingers close, which grows the ortho size and zooms out.
            // It is negative when they spread.
            float vZoom = prevMagnitude - currentMagnitude;

            currentDistance = Vector2.Distance(touchZero.position, touchOne.position);

            if (mainCamera.orthographic)
            {
                // In ship view, the first pinch frame turns off the pixel-perfect projection and
                // restores savedOrthoSize before the delta is added.
                if (MainDriver.Instance().IsInShipView() && mainCamera.GetComponent<GGEZ.PPCProjectionMatrixCamera>().enabled)
                {
                    mainCamera.GetComponent<GGEZ.PPCProjectionMatrixCamera>().enabled = false;
                    mainCamera.orthographicSize = savedOrthoSize;
                }
                mainCamera.orthographicSize += (((float)vZoom) * _prevZoomSpeed) * Time.deltaTime;

                // Size is clamped to MIN_ORTHO..MAX_ORTHO. inZoomInState is cleared at the top
                // limit, set true in between, and left unchanged at the bottom limit.
                if (mainCamera.orthographicSize > MAX_ORTHO)
                {
                    AsteroidMovmentScript.inZoomInState = false;
                    mainCamera.orthographicSize = MAX_ORTHO;
                }
                else if (mainCamera.orthographicSize < MIN_ORTHO)
                {
                    mainCamera.orthographicSize = MIN_ORTHO;
                }
                else
                {
                    AsteroidMovmentScript.inZoomInState = true;
                }
            }
        }
        else
        {
            // This runs once, on the first frame after the touch count stops being 2.
            if (isPinchZoomWorking)
            {
                isPinchZoomWorking = false;
                if (MainDriver.Instance().IsInShipView())
                    SnapPixelPerfectCameraToNearestZoom();

                // Integer division: MAX_ORTHO 26 gives 13, and 25 gives 12. Room animators run
                // only at or below that size.
                int pixelPerfectZoomCheck = MAX_ORTHO / 2;
                bool b_IsPixelPerfectZoom = true;
                if (mainCamera.orthographicSize > pixelPerfectZoomCheck)
                    b_IsPixelPerfectZoom = false;
                else
                    b_IsPixelPerfectZoom = true;

                // A null list, null entries, inactive objects and objects without an Animator are
                // all skipped.
                List<GameObject> anims = Ship.Instance() != null ? Ship.Instance()._roomsAnimationsList : null;
                for (int i = 0; anims != null && i < anims.Count; ++i)
                {
                    if (anims[i] != null && anims[i].activeInHierarchy && anims[i].GetComponent<Animator>() != null)
                    {
                        anims[i].GetComponent<Animator>().enabled = b_IsPixelPerfectZoom;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rounds the size to a whole unit. At or above the threshold the hull is made opaque. Below
    /// it, the rooms are revealed and pixel-perfect projection is switched on, but only if it was
    /// off.
    /// </summary>
    void SnapPixelPerfectCameraToNearestZoom()
    {
        mainCamera.orthographicSize = Mathf.RoundToInt(mainCamera.orthographicSize);
        if (mainCamera.orthographicSize >= MIN_ORTH_TO_HIDE_FOREGROUND)
        {
            shipForegroundSprite.color = new Color(1, 1, 1, 1);
            for (int i = 0; i < shipSplitBGCount; i++)
            {
                shipBackgroundSprite[i].color = new Color(1, 1, 1, 0);
            }
        }
        else
        {
            if (mainCamera.GetComponent<PPCProjectionMatrixCamera>().enabled == false)
            {
                shipForegroundSprite.color = new Color(1, 1, 1, 0);
                for (int i = 0; i < shipSplitBGCount; i++)
                {
                    shipBackgroundSprite[i].color = new Color(1, 1, 1, 1);
                }
                // Kept so the next pinch, which turns the projection off, starts from this size.
                savedOrthoSize = mainCamera.orthographicSize;
                mainCamera.GetComponent<PPCProjectionMatrixCamera>().enabled = true;
            }
        }
    }

    /// <summary>
    /// The static flag outlives this component, so it is reset here for the next instance.
    /// </summary>
    private void OnDestroy()
    {
        g_bIsDoubleTouch = false;
    }
}
