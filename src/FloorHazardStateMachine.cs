/*
 * Drives one floor hazard tile between WALKABLE and DAMAGE and tracks the player and enemy
 * standing on it. StartMotionSequence loads the timings from FloorHazardManager, and
 * StartCouroutineToResetTime then runs one timed cycle that ends in DAMAGE. The active state reads
 * that state to deal damage and calls back here for the revive wait and the hit animation. The
 * manager's isAttackStarted pauses the cycle, and its damageAnimFlow value lets only one hit
 * animation run at a time across hazards.
 */
using UnityEngine;
using System.Collections;
using Framework.StateMachine;

public class FloorHazardStateMachine : MachineBehaviour
{
    public GameObject currentTile;
    public PlayerStateMachine currentPsm;
    public EnemyStateMachine currentEsm;
    public FloorHazardData data;
    public HazardState state;
    public ActionState actionState;
    public Const.DIRECTIONS lastdirection;
    public int index;
    public int row;
    public int col;
    public int groupSequence;
    public int toggleStateDuration;
    public string categoryCode;
    public string code;
    /// <summary>
    /// True while DelayForactive is polling, so repeated hits on a downed player start only one
    /// wait.
    /// </summary>
    public bool isCheckingForRevive;

    private Animator anim;
    private int pauseTime;
    private PathFinder enemyPath;

    public override void AddStates()
    {
        this.AddState<FloorHazardIdelState>();
        this.AddState<FloorHazardActiveState>();
        this.SetInitialState<FloorHazardIdelState>();
        anim = this.GetComponent<Animator>();
    }

    /// <summary>
    /// Must run before StartCouroutineToResetTime, since that cycle waits on toggleStateDuration
    /// and pauseTime set here.
    /// </summary>
    public void StartMotionSequence()
    {
        toggleStateDuration = FloorHazardManager.Instance().GetUpdatedTimeDelayBasedOnLevel(data);
        state = HazardState.WALKABLE;
        pauseTime = FloorHazardManager.Instance().pauseTime;
    }

    public void SetSEquenceDelay(string delay)
    {
        // A delay string that fails to parse sets groupSequence to 0.
        int.TryParse(delay, out groupSequence);
    }

    public void HandleOnReviveOfficer()
    {
        if (!isCheckingForRevive)
        {
            base.StartCoroutine(DelayForactive());
        }
    }

    IEnumerator DelayForactive()
    {
        isCheckingForRevive = true;
        AMManager.Instance().enableDirectionalArrowObj(false);
        AMManager.Instance().SetDirectionalButtonInteractivity(false);
        // Arrows stay off and are polled once per frame until the player has health again and is
        // out of the revive state.
        while (!CheckIfPlayerCanMove())
        {
            yield return new WaitForEndOfFrame();
        }
        // After the revive, the cycle restarts at once from WALKABLE, and both occupants are
        // forgotten.
        StartCouroutineToResetTime(0f);
        AMManager.Instance().enableDirectionalArrowObj(true);
        AMManager.Instance().SetDirectionalButtonInteractivity(true);
        isCheckingForRevive = false;
        currentPsm = null;
        currentEsm = null;
        
        
    }

    /// <summary>
    /// A tile with no player counts as movable; a player with no health or in PlayerStateRevive
    /// does not.
    /// </summary>
    public bool CheckIfPlayerCanMove()
    {
        bool canMove = true;
        if (currentPsm == null)
        {
            canMove = true;
        }
        else if (!currentPsm.CheckIfhealthRemaining() || currentPsm.IsCurrentState<PlayerStateRevive>())
        {
            canMove = false;
        }
        return canMove;
    }

    public void playAnimation()
    {
        // Any state other than DAMAGE leaves isOn false, so the animator shows the off pose.
        bool isOn = false;
        switch (state)
        {
            case HazardState.DAMAGE:
                isOn = true;
                break;
            case HazardState.WALKABLE:
                isOn = false;
                break;
            default:
                break;
        }

        if (anim)
        {
            anim.SetBool("IsOn", isOn);
        }
    }

    public void StartCouroutineToResetTime(float initialDelay)
    {
        state = HazardState.WALKABLE;
        base.StartCoroutine(ChangeStateOfFloor(initialDelay));
    }

    /// <summary>
    /// Timeline example: with toggleStateDuration 3, pauseTime 2 and groupSequence 1, the tile is
    /// walkable for 3 seconds. If an attack is running then, it waits for the attack to end, then 3
    /// more seconds, checks again, and only then turns to DAMAGE.
    /// </summary>
    IEnumerator ChangeStateOfFloor(float initialDelay)
    {
        yield return new WaitForSeconds(initialDelay);
        playAnimation();
        int extraDelayOrPause = 0;
        yield return new WaitForSeconds(toggleStateDuration);
        if (FloorHazardManager.Instance().isAttackStarted)
        {
            extraDelayOrPause = pauseTime + groupSequence;
            yield return new WaitUntil(() => !(FloorHazardManager.Instance().isAttackStarted));
        }
        yield return new WaitForSeconds(extraDelayOrPause);
        if (FloorHazardManager.Instance().isAttackStarted)
        {
            yield return new WaitUntil(() => !(FloorHazardManager.Instance().isAttackStarted));
        }
        state = HazardState.DAMAGE;
        playAnimation();
    }

    public void PlayerAnimationFlowOnDamage()
    {

        // damageAnimFlow is 1 while a hit animation runs and 0 afterwards, so a hit during that
        // span about 1.6 seconds long shows no new animation.
        if (FloorHazardManager.Instance().damageAnimFlow <=0f)
        {
            base.StartCoroutine(FlowOnDamage(currentPsm));
        }
    }

    private IEnumerator FlowOnDamage(PlayerStateMachine psm)
    {
        AnimateBasedOnType();
        FloorHazardManager.Instance().damageAnimFlow = 1;
        yield return new WaitForSeconds(0.3f);
        psm.playAnimation(36, string.Empty);
        yield return new WaitForSeconds(1f);
        if (CheckIfPlayerCanMove())
        {
            // The follow-up animation plays only if the player survived the hit.
            psm.playAnimation(29, string.Empty);
        }
        yield return new WaitForSeconds(0.3f);
        FloorHazardManager.Instance().damageAnimFlow = 0f;
    }

    private void AnimateBasedOnType()
    {
        switch (data.type)
        {
            case HazardType.ELECTROPLASMA:
                currentPsm.playAnimation(27, "electriceffect");
                break;

            // Every hazard type other than ELECTROPLASMA also tints the player's body and head
            // outlines red.
            default:
                currentPsm.playAnimation(27, string.Empty);
                currentPsm.bodyOutline.GetComponent<SpriteRenderer>().color = Color.red;
                currentPsm.headOutline.GetComponent<SpriteRenderer>().color = Color.red;
                break;
        }
    }

    public void SetPath(PathFinder path)
    {
        enemyPath = path;
    }
	
}
