// Stands in for Twitter Kit for Unity (namespace TwitterKit.Unity): Init, LogIn, Session, LogOut and
// the TwitterSession / ApiError types, which src calls. Nobody is signed in: Session is null and
// LogIn answers with the failure callback; signing out is recorded and dropped.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
	public class TwitterSession
	{
		public long id;
		public string userName;
	}

	public class ApiError
	{
		public int code;
		public string message;
	}

	public static class Twitter
	{
		public static TwitterSession Session { get { return null; } }
		public static void Init() { Debug.Log("[Twitter stand-in] Init"); }
		public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
		{
			Debug.Log("[Twitter stand-in] LogIn: not signed in");
			if (failureCallback != null) failureCallback(new ApiError { code = 0, message = "No Twitter account on this machine" });
		}
		public static void LogOut() { Debug.Log("[Twitter stand-in] LogOut"); }
	}
}
