// Stands in for the Facebook SDK for Unity (namespace Facebook.Unity): FB and the result interfaces
// src uses. Nobody is ever signed in: Init succeeds (IsInitialized), LogInWithReadPermissions and
// ShareLink answer "cancelled", Graph API calls answer with an error, AppRequest with an error.
// Every call is recorded in FB.Calls (for tests) and dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public enum OGActionType { SEND, ASKFOR, TURN }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { string PostId { get; } }
	public interface IAppRequestResult : IResult { string RequestID { get; } }
	public interface IAppInviteResult : IResult { }

	internal class Result : IGraphResult, ILoginResult, IShareResult, IAppRequestResult, IAppInviteResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public string PostId { get { return null; } }
		public string RequestID { get { return null; } }
		public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object>(); } }

		internal static Result CancelledResult() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }
		internal static Result NotLoggedIn() { return new Result { Error = "Not logged in (Facebook stand-in)" }; }
	}

	public static class FB
	{
		/// <summary>Every SDK call made, in order (stand-in only).</summary>
		public static readonly List<string> Calls = new List<string>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		private static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("[Facebook stand-in] " + call);
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Record("Init");
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Record("ActivateApp"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Record("LogInWithReadPermissions");
			if (callback != null) callback(Result.CancelledResult());
		}

		public static void LogOut() { Record("LogOut"); }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Record("API " + method + " " + query);
			if (callback != null) callback(Result.NotLoggedIn());
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Record("AppRequest");
			if (callback != null) callback(Result.NotLoggedIn());
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Record("ShareLink " + contentURL);
			if (callback != null) callback(Result.CancelledResult());
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Record("AppInvite " + appLinkUrl);
				if (callback != null) callback(Result.CancelledResult());
			}
		}
	}
}
