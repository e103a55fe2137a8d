using UnityEngine;

/// <summary>
/// The HUD's "Social" screen object (Hud.socialActivityScreen); Hud shows and hides it through
/// its gameObject.
/// </summary>
public class SocialActivityScreen : MonoBehaviour
{
}
