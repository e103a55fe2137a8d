using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// One-shot zoom step. Each Execute shrinks the size once, then returns to idle.
/// </summary>
public class ZoomStateIn : State
{
    public float zoomSpeed = 0.5f;
    public float zoomSize = 2f;
    public override void Execute()
    {
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
        if (zoomStateMachine.isZoomed_in)
        {
            // With the defaults the step is 0.5 * 2 = 1 unit. Only the camera value is clamped to
            // MAX_ZOOM_IN..MAX_ZOOM_OUT; orthographic_size itself is not.
            zoomStateMachine.orthographic_size -= zoomSpeed * zoomSize;
            Camera.main.orthographicSize = Mathf.Clamp(zoomStateMachine.orthographic_size, zoomStateMachine.MAX_ZOOM_IN, zoomStateMachine.MAX_ZOOM_OUT);
        }
        zoomStateMachine.ChangeState<ZoomStateIdle>();
    }
    public override void Enter()
    {
        base.Enter();
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
        zoomStateMachine.isZoomed_in = true;
        zoomStateMachine.isZoomed_Out = false;

    }
    public override void Exit()
    {
        base.Exit();
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
        // Resyncs the stored size with the camera so the next step starts from the clamped value.
        zoomStateMachine.orthographic_size = Camera.main.orthographicSize;

    }
}
