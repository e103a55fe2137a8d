// Stands in for Twitter Kit for Unity (namespace TwitterKit.Unity): only Twitter.LogOut, which src
// calls. Nobody is signed in, so signing out is recorded and dropped.
using UnityEngine;

namespace TwitterKit.Unity
{
	public static class Twitter
	{
		public static void LogOut() { Debug.Log("[Twitter stand-in] LogOut"); }
	}
}
