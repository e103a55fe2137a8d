/*
 * Moves the camera every LateUpdate toward one target, always keeping its z at a fixed offset. A
 * pending interactable target takes priority. The camera eases toward it and, once within 0.1
 * units, runs a one-time reveal for an alien device or transponder. Otherwise it follows the
 * active player, the active enemy and the ship chosen by UpdateActiveShipObject. While the player
 * is active, SetValesToMoveCamera can pan the camera to a point before following resumes.
 * SetInteractableObj reads the transform cached in Start, so it must not be called before Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//This class is not a singleton but we store an instance so as to not allow multiple instances of this class attaching to main camera.
public class CameraFollowPlayer : MonoBehaviour
{
    public GameObject player;
    public GameObject enemy;
    public GameObject activeShip;
    private PlayerStateMachine psm;
    private EnemyStateMachine esm;
    private Vector3 offset;

    private float speed = 0.15f;
    private Vector3 startPos = Vector3.zero;
    private Vector3 endPos = Vector3.zero;

    public bool switchCamera = true;
    private float offsetZ = -10f;

    private FBShipStateMachine fbpsm;

    private Transform camTransform;

    private static CameraFollowPlayer cameraFollowPlayer = null;

    /// <summary>
    /// Looks up the component on Camera.main on the first call and caches it in the static. If the
    /// main camera has no such component, it returns null and looks again on the next call.
    /// </summary>
    public static CameraFollowPlayer getInstance()
    {
        if (cameraFollowPlayer == null)
        {
            cameraFollowPlayer = Camera.main.GetComponent<CameraFollowPlayer>();
        }
        return cameraFollowPlayer;
    }

    #region InteractableAttackLogic
    private GameObject interactableObjToGo;
    private float startTime;
    private float journeyLength;
    private float moveSpeed;
    private bool allowOnce;
    private bool setOnce;
    private bool turnChanged;

    /// <summary>
    /// Only the exact strings "Player" and "Enemy" change state; any other string is ignored. The
    /// state machine is cached so LateUpdate can test whether that side is active each frame.
    /// </summary>
    public void SetTarget(GameObject target, string type)
    {
        if (type == "Player")
        {
            player = target;
            psm = player.GetComponent<PlayerStateMachine>();
        }

        if (type == "Enemy")
        {
            enemy = target;
            esm = enemy.GetComponent<EnemyStateMachine>();
        }
    }

    /// <summary>
    /// Passing null clears the target, and LateUpdate goes back to following the player, enemy or
    /// ship. A non-null target records the start time and both endpoints for the ease, and arms the
    /// one-time reveal.
    /// </summary>
    public void SetInteractableObj(GameObject interactableObj)
    {
        interactableObjToGo = interactableObj;

        if (interactableObjToGo != null)
        {
            allowOnce = true;

            //Initialization.
            moveSpeed = 0.5f;
            startTime = Time.time;
            startPos = camTransform.position;
            endPos = interactableObjToGo.transform.position;
            // The end point is put at camera depth because LateUpdate resets z every frame. With
            // any other z, the distance would never drop under 0.1 and the reveal would never run.
            endPos.z = offsetZ;

            journeyLength = Vector3.Distance(startPos, endPos);
        }
    }
    #endregion

    private void Start() 
    {
        camTransform = transform;
    }

    public void LateUpdate()
    {
        //Move Camera to a an interactable target.
        if (interactableObjToGo != null)
        {
            if (Vector3.Distance(camTransform.position, endPos) > 0.1f)
            {
                // The fraction grows with elapsed time. With moveSpeed 0.5 and journeyLength 10,
                // after 1 s distCovered is 2 and the fraction is 0.2. Lerp starts from the current
                // position, not startPos, so the move speeds up, and a fraction past 1 is clamped
                // and snaps the camera onto endPos.
                float distCovered = (Time.time - startTime) / moveSpeed;

                float fracJourney = distCovered / journeyLength;

                camTransform.position = Vector3.Lerp(camTransform.position, endPos, fracJourney);
                camTransform.position = new Vector3(camTransform.position.x, camTransform.position.y, offsetZ);
            }
            else
            {
                // do one time logic here.
                if (allowOnce)
                {
                    // Cleared before the reveal, so the reveal runs once per SetInteractableObj
                    // call. The camera then stays parked on the target until the target is
                    // cleared.
                    allowOnce = false;

                    if (interactableObjToGo.GetComponent<AlienDeviceStateMachine>() != null)
                    {
                        //Reveal all the alien device tiles.
                        AlienDeviceManager.Instance().revealAlienDeviceTiles(interactableObjToGo.GetComponent<AlienDeviceStateMachine>().currentTile, 1);
                        AMManager.Instance().enableSpriteRenderers(interactableObjToGo, true);
                        interactableObjToGo.transform.Find("orderNumber").gameObject.SetActive(true);

                    }
                    else if (interactableObjToGo.GetComponent<AlienTransponderStateMachine>() != null)
                    {
                        AlienTransponderManager.Instance().RevealTransponder(interactableObjToGo);
                    }
                }
            }
        }
        else
        {
            //Player
            if (psm != null && psm.IsPlayerActive()) 
            {
                // A pan started by SetValesToMoveCamera runs before player following and ends once
                // within 0.1 units of jEndPos. It only advances while the player is active.
                if (turnChanged)
                {
                    if (Vector3.Distance(camTransform.position, jEndPos) > 0.1f)
                    {
                        float distCovered = (Time.time - jStartTime) / jSpeed;
                        float fracJourney = distCovered / jLength;
                        camTransform.position = Vector3.Lerp(camTransform.position, jEndPos, fracJourney);
                        camTransform.position = new Vector3(camTransform.position.x, camTransform.position.y, offsetZ);
                    }
                    else
                    {
                        turnChanged = false;
                    }
                }
                else
                {
                    // Each frame covers 35% of the remaining gap, for example 10 to 6.5 to 4.225.
                    // Movement stops within 0.5 units so the camera settles.
                    if (Vector3.Distance(camTransform.position, psm.transform.position) > 0.5f)
                    {
                        camTransform.position = Vector3.Lerp(camTransform.position, psm.transform.position, 0.35f);
                        camTransform.position = new Vector3(camTransform.position.x, camTransform.position.y, offsetZ);
                    }
                }
            }

            //Enemy
            if (esm != null && esm.IsEnemyActive())
            {
                // This runs after the player block in the same frame, so if both sides report
                // active, the enemy position wins.
                if (Vector3.Distance(camTransform.position, esm.transform.position) > 0.5f)
                {
                    camTransform.position = Vector3.Lerp(camTransform.position, esm.transform.position, 0.35f);
                    camTransform.position = new Vector3(camTransform.position.x, camTransform.position.y, offsetZ);
                }
            }

            if (activeShip != null)
            {
                if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
                {
                    FBNetworkPlayer netPlayer = FBNetworkManager.Instance.m_NetPlayer;

                    if (netPlayer != null)
                    {
                        // Online, a ship owned by the side opposite the local peer (server with
                        // PLAYER2, client with PLAYER1) stops being followed while invisible.
                        // Clearing activeShip ends following until UpdateActiveShipObject sets it
                        // again. This relies on fbpsm belonging to activeShip, which
                        // UpdateActiveShipObject keeps in step.
                        if (netPlayer.isServer && fbpsm._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER2)
                        {
                            if (fbpsm.isInvisible)
                            {
                                activeShip = null;
                                return;
                            }
                        }
                        else if (!netPlayer.isServer && fbpsm._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER1)
                        {
                            if (fbpsm.isInvisible)
                            {
                                activeShip = null;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Offline, only bot ships drop out of following when invisible.
                    if (fbpsm._type == FBShipStateMachine.PlayerType.BOTS)
                    {
                        if (fbpsm.isInvisible)
                        {
                            activeShip = null;
                            return;
                        }
                    }
                }
                if (Vector3.Distance(camTransform.position, activeShip.transform.position) > 0.5f)
                {
                    camTransform.position = Vector3.Lerp(camTransform.position, activeShip.transform.position, 0.35f);
                    camTransform.position = new Vector3(camTransform.position.x, camTransform.position.y, offsetZ);
                }
            }
        }
    }

    public void UpdateActiveShipObject()
    {
        // Only acts in the PvP scene. If there is no current player object, the previous ship
        // stays.
        if (SceneManager.GetActiveScene().name == Const.SCENE.PvP.ToString())
        {
            if (FBGameplayHandler.Instance()._currentPlayerGo != null)
            {
                activeShip = FBGameplayHandler.Instance()._currentPlayerGo;
                fbpsm = activeShip.GetComponent<FBShipStateMachine>();
            }
        }
    }

    /// <summary>
    /// jStartPos is used only to measure jLength. With jSpeed 0.1 and jLength 5, after 0.1 s the
    /// fraction is 0.2, so this pan runs faster than the move to an interactable.
    /// </summary>
    public void SetValesToMoveCamera(Vector3 _startPos, Vector3 _endPos)
    {
        turnChanged = true;
        jSpeed = 0.1f;
        jStartTime = Time.time;
        jStartPos = _startPos;
        jEndPos = _endPos;
        jEndPos.z = offsetZ;
        jLength = Vector3.Distance(jStartPos, jEndPos);
    }

    /// <summary>
    /// Public, but every call to SetValesToMoveCamera overwrites it with 0.1.
    /// </summary>
    public float jSpeed;
    private float jStartTime;
    private Vector3 jStartPos = Vector3.zero;
    private Vector3 jEndPos = Vector3.zero;
    private float jLength;
}
