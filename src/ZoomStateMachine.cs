using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Three zoom states, starting in Idle. MAX_ZOOM_IN is the smallest ortho size and MAX_ZOOM_OUT the
/// largest.
/// </summary>
public class ZoomStateMachine : MachineBehaviour
{
    public bool isZoomed_in = false;
    public bool isZoomed_Out = false;
    public float orthographic_size;
    public float current_orthoSize;
    public float MAX_ZOOM_IN = 2.5f;
    public float MAX_ZOOM_OUT = 10f;
   public override void AddStates()
    {
        AddState<ZoomStateIdle>();
        AddState<ZoomStateOut>();
        AddState<ZoomStateIn>();
        SetInitialState<ZoomStateIdle>();
    }
    void Start()
    {
        base.Start();
       isZoomed_in = false;
       isZoomed_Out = false;
       // The starting size of 5.9 lies inside the default 2.5 to 10 range.
       orthographic_size = 5.9f;
       Camera.main.orthographicSize = orthographic_size;
    }
}
