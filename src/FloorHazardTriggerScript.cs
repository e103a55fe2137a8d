using UnityEngine;

/**
 * Trigger attached to a particular floor hazard.
 * 
 * Purpose: Handles the behavior when a player steps on the hazard floor tile.
 *          Notifies the hazard's FloorHazardStateMachine that there is a player
 *          on the floor tile.
 */

public class FloorHazardTriggerScript: MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector; every trigger callback and Start dereference it without a
    /// null check.
    /// </summary>
    public FloorHazardStateMachine fHStateMachine;

    void Start() {
        fHStateMachine.StartCouroutineToResetTime(fHStateMachine.groupSequence);
    }

    /* Handle when an object enters the trigger
	 * Change the FloorHazardStateMachine to active state if the object is the Player
	 */
    private void OnTriggerEnter2D(Collider2D other) {

        bool shouldChangeState = false;

        switch (other.tag)
        {
            case "Player":
                // Stores the stepping player so the active state can act on that crew member.
                fHStateMachine.currentPsm = other.GetComponent<PlayerStateMachine>();
                shouldChangeState = true;
                break;

            case "Enemy":
                break;

            default:
                shouldChangeState = false;
                break;
        }

        if (shouldChangeState)
        {
            // Copied before the state change so the active state sees the direction the player
            // entered from.
            fHStateMachine.lastdirection = FloorHazardManager.Instance().lastDirection;
            fHStateMachine.ChangeState<FloorHazardActiveState>();
                    
        }
    }

    /* Handle when an object exits the trigger
	 * Change the FloorHazardStateMachine to idle state if the object is the Player
	 */
    private void OnTriggerExit2D(Collider2D other) {

        bool shouldChangeState = false;

        switch (other.tag)
        {
            case "Player":
                // While a revive check is pending the player reference is kept, so the check can
                // still reach the player after they leave the tile.
                if (!fHStateMachine.isCheckingForRevive) {
                    fHStateMachine.currentPsm = null;
                }
                shouldChangeState = true;
                break;

            case "Enemy":
                break;

            default:
                break;
        }
        if (shouldChangeState)
        {
            fHStateMachine.ChangeState<FloorHazardIdelState>();
        }
    }

    /// <summary>
    /// Fills in the player if the reference was cleared or missed on enter, so a player standing on
    /// the tile is always known.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision) {
        switch (collision.tag)
        {
            case "Player":
                if (fHStateMachine.currentPsm == null) {
                    fHStateMachine.currentPsm = collision.GetComponent<PlayerStateMachine>();
                }
                
                break;
            case "Enemy":
                break;

            default:
                break;
        }
    }
}
