using UnityEngine;

/// <summary>
/// On each side button beside its Animator: the opening clip's end event, which the engine sends to
/// the button's own scripts, handed to the panel above that opens the buttons one after another.
/// </summary>
public class SideButtonAnimationEvent : MonoBehaviour
{
    public void OnButtonAnimationCompleted()
    {
        GetComponentInParent<HUDSideButtonPanel>().OnButtonAnimationCompleted();
    }
}
