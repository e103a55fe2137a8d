using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Mirror of ZoomStateIn. It adds one step of zoomSpeed * zoomSize, then returns to idle.
/// </summary>
public class ZoomStateOut : State
{
    public float zoomSpeed = 0.5f;
    public float zoomSize = 2f;
    public override void Execute()
    {
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();

        // Once the camera reaches MAX_ZOOM_OUT the step is skipped, so orthographic_size stops
        // growing.
        if (zoomStateMachine.isZoomed_Out && Camera.main.orthographicSize < zoomStateMachine.MAX_ZOOM_OUT)
        {
            zoomStateMachine.orthographic_size += zoomSpeed * zoomSize;
            Camera.main.orthographicSize = Mathf.Clamp(zoomStateMachine.orthographic_size, zoomStateMachine.MAX_ZOOM_IN, zoomStateMachine.MAX_ZOOM_OUT);
        }
        zoomStateMachine.ChangeState<ZoomStateIdle>();
    }
    public override void Enter()
    {
        base.Enter();
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
        zoomStateMachine.isZoomed_in = false;
        zoomStateMachine.isZoomed_Out = true;

    }
    public override void Exit()
    {
        base.Exit();
        ZoomStateMachine zoomStateMachine = GetMachine<ZoomStateMachine>();
        // Same resync as in ZoomStateIn, so the stored size never runs ahead of the clamped
        // camera.
        zoomStateMachine.orthographic_size = Camera.main.orthographicSize;

    }
}
