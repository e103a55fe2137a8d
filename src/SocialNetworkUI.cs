using UnityEngine;

/// <summary>
/// Base of a social network window (FacebookUI): the login button action that each network
/// supplies, and the connected panel shown while signed in.
/// </summary>
public class SocialNetworkUI : MonoBehaviour
{
	/// <summary>
	/// Shown while the player is signed in to the network.
	/// </summary>
	public GameObject connectedPanel;

	public virtual void LoginButtonAction()
	{
	}

	protected void UpdateSocialWindowOnLoginSuccess()
	{
		if (connectedPanel != null)
			connectedPanel.SetActive(true);
	}

	protected void UpdateSocialWindowOnLogoutSuccess()
	{
		if (connectedPanel != null)
			connectedPanel.SetActive(false);
	}
}
