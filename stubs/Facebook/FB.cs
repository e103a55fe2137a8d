// Stands in for the Facebook SDK for Unity (namespace Facebook.Unity): FB and the result interfaces
// src uses. Signing in gives the device one account (made at its first sign-in and kept in its
// persistent folder, facebook-account.json; LogOut signs the device out, the account stays) and
// lists it where every start on this machine reads it (EngineSettings.FacebookDir: <id>.json and a
// blank picture <id>.png). The Graph calls src makes are answered from those accounts: /me, /me/friends
// (every other account on this machine, with its picture), /<id>/picture; AppRequest to accounts of
// this machine and ShareLink succeed while signed in. Answers come on a later frame, as the SDK's do.
// Every call is recorded in FB.Calls (for tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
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
		public string PostId { get { return Field("post_id"); } }
		public string RequestID { get { return Field("request"); } }
		public IDictionary<string, object> ResultDictionary
		{
			get { return (RawResult == null ? null : Json.Deserialize(RawResult) as Dictionary<string, object>) ?? new Dictionary<string, object>(); }
		}

		string Field(string key) { object v; return ResultDictionary.TryGetValue(key, out v) && v != null ? v.ToString() : null; }

		internal static Result CancelledResult() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }
		internal static Result NotLoggedIn() { return new Result { Error = "Not logged in (Facebook stand-in)" }; }
		internal static Result Failed(string error) { return new Result { Error = error }; }
		internal static Result Answer(object json) { return new Result { RawResult = Json.Serialize(json) }; }
	}

	public static class FB
	{
		/// <summary>Every SDK call made, in order (stand-in only).</summary>
		public static readonly List<string> Calls = new List<string>();

		// The device (persistent folder) the SDK was initialized on in this run.
		static string initializedFor;

		public static bool IsInitialized { get { return initializedFor == EngineSettings.PersistentDataPath; } }
		public static bool IsLoggedIn { get { Dictionary<string, object> a = DeviceAccount(); return IsInitialized && a != null && true.Equals(a["signedIn"]); } }

		private static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("[Facebook stand-in] " + call);
		}

		// The answer, on a later frame.
		private static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
		{
			if (callback != null) StandInDispatch.Post(() => callback((T)(IResult)result));
		}

		static string DeviceFile { get { return Path.Combine(EngineSettings.PersistentDataPath, "facebook-account.json"); } }

		static Dictionary<string, object> Read(string file)
		{
			return File.Exists(file) ? Json.Deserialize(File.ReadAllText(file)) as Dictionary<string, object> : null;
		}

		static Dictionary<string, object> DeviceAccount() { return Read(DeviceFile); }

		static Dictionary<string, object> Account(string id)
		{
			return id.All(char.IsDigit) ? Read(Path.Combine(EngineSettings.FacebookDir, id + ".json")) : null;
		}

		static IEnumerable<Dictionary<string, object>> Accounts()
		{
			if (!Directory.Exists(EngineSettings.FacebookDir)) return new Dictionary<string, object>[0];
			return Directory.GetFiles(EngineSettings.FacebookDir, "*.json").OrderBy(f => f).Select(Read).Where(a => a != null);
		}

		static string PictureUrl(string id) { return new Uri(Path.Combine(EngineSettings.FacebookDir, id + ".png")).AbsoluteUri; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Record("Init");
			initializedFor = EngineSettings.PersistentDataPath;
			if (onInitComplete != null) StandInDispatch.Post(() => onInitComplete());
		}

		public static void ActivateApp() { Record("ActivateApp"); }

		/// <summary>
		/// Signs the device in: its account, made at the first sign-in (named after the device's
		/// folder) and listed among this machine's accounts.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Record("LogInWithReadPermissions");
			Dictionary<string, object> account = DeviceAccount();
			if (account == null)
			{
				string id = "10" + new System.Random().NextInt64(1000000000000L, 10000000000000L);
				account = new Dictionary<string, object> { { "id", id }, { "name", Path.GetFileName(EngineSettings.PersistentDataPath.TrimEnd('/', '\\')) } };
				Directory.CreateDirectory(EngineSettings.FacebookDir);
				File.WriteAllText(Path.Combine(EngineSettings.FacebookDir, id + ".json"), Json.Serialize(account));
				File.WriteAllBytes(Path.Combine(EngineSettings.FacebookDir, id + ".png"), BlankPicture(180));
			}
			account["signedIn"] = true;
			File.WriteAllText(DeviceFile, Json.Serialize(account));
			Answer(callback, Result.Answer(new Dictionary<string, object> { { "user_id", account["id"] }, { "access_token", "stand-in-" + account["id"] },
				{ "granted_permissions", string.Join(",", permissions ?? new string[0]) } }));
		}

		public static void LogOut()
		{
			Record("LogOut");
			Dictionary<string, object> account = DeviceAccount();
			if (account == null) return;
			account["signedIn"] = false;
			File.WriteAllText(DeviceFile, Json.Serialize(account));
		}

		/// <summary>The Graph paths src asks for: /me, /me/friends, /{id}/picture.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Record("API " + method + " " + query);
			if (!IsLoggedIn) { Answer(callback, Result.NotLoggedIn()); return; }
			string me = DeviceAccount()["id"].ToString();
			string[] path = query.Split('?')[0].Trim('/').Split('/');
			if (path[0] == "me") path[0] = me;
			Dictionary<string, object> account = Account(path[0]);
			if (account == null || method != HttpMethod.GET || path.Length > 2)
				Answer(callback, Result.Failed("Unsupported request: " + method + " " + query));
			else if (path.Length == 1)
				Answer(callback, Result.Answer(new Dictionary<string, object> { { "id", account["id"] }, { "name", account["name"] } }));
			else if (path[1] == "picture")
				Answer(callback, Result.Answer(new Dictionary<string, object> { { "data", Picture(path[0]) } }));
			else if (path[1] == "friends" && path[0] == me)
			{
				List<object> friends = Accounts().Where(a => a["id"].ToString() != me).Select(a => (object)new Dictionary<string, object>
					{ { "id", a["id"] }, { "name", a["name"] }, { "picture", new Dictionary<string, object> { { "data", Picture(a["id"].ToString()) } } } }).ToList();
				Answer(callback, Result.Answer(new Dictionary<string, object> { { "data", friends },
					{ "summary", new Dictionary<string, object> { { "total_count", friends.Count } } } }));
			}
			else Answer(callback, Result.Failed("Unsupported request: " + method + " " + query));
		}

		// A blank square profile picture: a PNG of size x size grey pixels.
		static byte[] BlankPicture(int size)
		{
			byte[] rows = new byte[size * (size + 1)];
			for (int i = 0; i < rows.Length; i++) rows[i] = (byte)(i % (size + 1) == 0 ? 0 : 0xC0);   // filter byte, then the row
			MemoryStream packed = new MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true)) z.Write(rows, 0, rows.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = { 0, 0, 0, 0, 0, 0, 0, 0, 8, 0, 0, 0, 0 };   // width, height, 8-bit grey
			header[2] = header[6] = (byte)(size >> 8); header[3] = header[7] = (byte)size;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(MemoryStream png, string type, byte[] data)
		{
			byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] length = BitConverter.GetBytes((uint)data.Length), check = BitConverter.GetBytes(~crc);
			if (BitConverter.IsLittleEndian) { Array.Reverse(length); Array.Reverse(check); }   // big-endian
			png.Write(length, 0, 4);
			png.Write(body, 0, body.Length);
			png.Write(check, 0, 4);
		}

		static Dictionary<string, object> Picture(string id)
		{
			return new Dictionary<string, object> { { "url", PictureUrl(id) }, { "width", 180 }, { "height", 180 }, { "is_silhouette", true } };
		}

		/// <summary>A request to accounts of this machine, while signed in.</summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<string> recipients = (to ?? new string[0]).ToList();
			Record("AppRequest " + string.Join(",", recipients));
			if (!IsLoggedIn) Answer(callback, Result.NotLoggedIn());
			else if (recipients.Count == 0 || recipients.Any(id => Account(id) == null))
				Answer(callback, Result.Failed("No such recipient: " + string.Join(",", recipients)));
			else
				Answer(callback, Result.Answer(new Dictionary<string, object> { { "request", Guid.NewGuid().ToString("N") }, { "to", recipients.Cast<object>().ToList() } }));
		}

		/// <summary>Shared while signed in (the share dialog gives no post id).</summary>
		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Record("ShareLink " + contentURL);
			Answer(callback, IsLoggedIn ? Result.Answer(new Dictionary<string, object> { { "posted", true } }) : Result.NotLoggedIn());
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Record("AppInvite " + appLinkUrl);
				Answer(callback, Result.CancelledResult());
			}
		}
	}
}
