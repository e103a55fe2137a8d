using UnityEngine;

/// <summary>
/// Sign-in to the platform's game service (Google Play Games / Game Center) for the settings
/// screen, over UnityEngine.Social. A successful sign-in reports the reached achievements. The
/// engine's Social interface has no sign-out, so SignOut only ends the game's own use of the
/// service until the player signs in again.
/// </summary>
public class TrexelsSocialManager
{
	private static TrexelsSocialManager sharedInstance;

	/// <summary>
	/// Whether the player is signed in through this manager.
	/// </summary>
	public bool isSignedIn;

	public static TrexelsSocialManager SharedInstance()
	{
		if (sharedInstance == null)
		{
			sharedInstance = new TrexelsSocialManager();
		}
		return sharedInstance;
	}

	/// <summary>
	/// The sign-in button: asks the platform to authenticate the local user; the answer comes
	/// later through the callback.
	/// </summary>
	public void AuthenticateButton()
	{
		Social.localUser.Authenticate(OnAuthenticated);
	}

	private void OnAuthenticated(bool success)
	{
		isSignedIn = success;
		Debug.Log("<<TrexelsSocialManager>> authenticate: " + success);
		if (success)
		{
			AchievementManager.Instance().syncAchievementStatusWithSocial();
		}
	}

	public void SignOut()
	{
		isSignedIn = false;
		Debug.Log("<<TrexelsSocialManager>> signed out");
	}
}
