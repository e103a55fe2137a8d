using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Resting state of ZoomStateMachine. Entering it clears both zoom flags, so ZoomStateIn and
/// ZoomStateOut must set them again in their own Enter.
/// </summary>
public class ZoomStateIdle : State
{
	public override void Execute ()
	{
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);                                 // Touch position 0
            Touch touchOne = Input.GetTouch(1);                                  // Touch position 1

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;    // Get the change in position of First touch
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition; // Get the change in position of second touch

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude; // Gets the total distance that second touch moved from its previous positions
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;  // Gets the total distance that second touch moved from begining

            // This is positive when the fingers move together and negative when they spread.
            float vZoom = prevMagnitude - currentMagnitude;
        }
    }
    public override void Enter()
    {
        base.Enter();
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
        zoomStateMachine.isZoomed_in = false;
        zoomStateMachine.isZoomed_Out = false;
    }
    public override void Exit()
    {
        base.Exit();
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
    }
}
