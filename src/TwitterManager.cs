using System;
using UnityEngine;
using TwitterKit.Unity;

/// <summary>
/// Twitter sign-in for the settings screen, over Twitter Kit. isLogin says whether a Twitter
/// session exists; onLoginSuccess tells listeners how a sign-in ended (true: signed in).
/// Settings clears isLogin itself when it signs out.
/// </summary>
public class TwitterManager
{
	private static TwitterManager instance;

	private bool isInitialized;

	public bool isLogin;

	public event Action<bool> onLoginSuccess;

	public static TwitterManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new TwitterManager();
			}
			return instance;
		}
	}

	private void InitIfNeeded()
	{
		if (!isInitialized)
		{
			Twitter.Init();
			isInitialized = true;
		}
	}

	/// <summary>
	/// Brings isLogin in line with the session Twitter Kit keeps (a sign-in from an earlier
	/// launch, or a session that ended outside the game).
	/// </summary>
	public void CheckAndUpdateFix()
	{
		InitIfNeeded();
		isLogin = Twitter.Session != null;
	}

	/// <summary>
	/// Starts the Twitter sign-in; onLoginSuccess reports the outcome.
	/// </summary>
	public void StartLogin()
	{
		InitIfNeeded();
		if (Twitter.Session != null)
		{
			LoginComplete(true);
			return;
		}
		Twitter.LogIn(session => LoginComplete(session != null), error =>
		{
			Debug.Log("<<TwitterManager>> login failed: " + (error != null ? error.message : string.Empty));
			LoginComplete(false);
		});
	}

	private void LoginComplete(bool signedIn)
	{
		isLogin = signedIn;
		if (onLoginSuccess != null)
			onLoginSuccess(signedIn);
	}
}
