// Stands in for the game's own server (the base address MainDriver.getSKURL() hands out): a plain
// HTTP server on 127.0.0.1 (System.Net.HttpListener) answering the paths the game calls with the JSON
// shapes its callers read. Users, their uploaded session zips, visits, scores, online flags and battles
// are kept in files under storageDir; the master data (gameinfo.json), the asset list, the latest-version
// answer and the asset packs are served from dataDir (the project's data/ folder).
//
// Paths (any number of leading or doubled slashes; query strings as the game builds them):
//   game-info/latest-version.json  user info: isLogin, isUserSessionExists, manuallyModified, skUDID ...
//   game-info/gameinfo.json        data/gameinfo.json
//   unityAssets/unityAssetsList.json?unity_asset_type=N   data/unityAssets/unityAssetsList.json, entries
//                                  of that type, relative file_path made absolute on this server
//   bundles/<name>                 pack data/bundles/<name>/ in the AssetBundle wire format (see
//                                  stubs/UnityEngine/Networking/AssetBundle.cs): each file is an asset
//                                  named by its file name; .txt/.json/.xml/.tmx/.tsx/.csv/.bytes files
//                                  give their text, a "<sheet>.sprites" file gives the sprite sheet
//                                  "<sheet>" sliced into the names on its lines, any other file is art
//                                  (null); files starting with '.' are left out
//   data/<path>                    any file under data/
//   users/login.json, users/get-static-session.json, users/add-static-session.json (POST, multipart
//   "staticFile"), users/getfriendsvisitlist.json, users/friendvisit.json,
//   users/activeFbFriendSessions.json, users/setAdId.json, users/getskid.json,
//   users/storeIPAddress.json, users/fetchIPAddress.json, users/toggleUserStatus.json,
//   users/checkuserstatus.json, users/globalleaderboard.json, users/savescore.json,
//   users/getUserCountry.json, users/getUserGlobalRank.json, users/delete.json,
//   users/findOpponent.json, support/send.json, analytics/events.json (POST)
//   match/<call>                   the matchmaker (Matchmaker.cs)
// setAdId answers the count kept as "ad_id" on the user's record (set there by hand, as manuallyModified;
// "0" when none is kept), getUserCountry the country of this machine's region setting, findOpponent
// records a battle of the two players it is sent (username, opUsername) under battles/ and answers its
// number.
// Anything else answers 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public static class GameServer
{
	static readonly object s_Lock = new object();
	static HttpListener s_Listener;
	static Task s_Loop;
	static string s_DataDir;
	static string s_StorageDir;

	static readonly string[] s_TextExtensions = { ".txt", ".json", ".xml", ".tmx", ".tsx", ".csv", ".bytes" };

	/// <summary>Address the server answers on, e.g. "http://127.0.0.1:5087/"; null while stopped.</summary>
	public static string BaseUrl { get; private set; }

	public static bool IsRunning => s_Listener != null && s_Listener.IsListening;

	/// <summary>
	/// Starts answering on http://127.0.0.1:port/. dataDir is the project's data/ folder; storageDir
	/// keeps users and sessions (created when missing). A running server is stopped first.
	/// </summary>
	public static void Start(int port, string dataDir, string storageDir)
	{
		Stop();
		s_DataDir = Path.GetFullPath(dataDir);
		s_StorageDir = Path.GetFullPath(storageDir);
		Directory.CreateDirectory(s_StorageDir);
		lock (s_Lock) Matchmaker.Clear();
		BaseUrl = "http://127.0.0.1:" + port + "/";
		s_Listener = new HttpListener();
		s_Listener.Prefixes.Add(BaseUrl);
		s_Listener.Start();
		HttpListener listener = s_Listener;
		s_Loop = Task.Run(() => Loop(listener));
	}

	public static void Stop()
	{
		HttpListener listener = s_Listener;
		s_Listener = null;
		BaseUrl = null;
		if (listener == null) return;
		try { listener.Stop(); listener.Close(); } catch (Exception) { }
		try { s_Loop?.Wait(2000); } catch (Exception) { }
		s_Loop = null;
	}

	static async Task Loop(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync().ConfigureAwait(false); }
			catch (Exception) { return; }
			_ = Task.Run(() => Handle(context));
		}
	}

	// ------------------------------------------------------------------ dispatch

	sealed class Answer
	{
		public int status = 200;
		public string contentType = "application/json";
		public byte[] body = new byte[0];

		public static Answer Json(JsonNode node) => Text(node.ToJsonString(), "application/json");
		public static Answer Text(string text, string type) => new Answer { contentType = type, body = Encoding.UTF8.GetBytes(text) };
		public static Answer Bytes(byte[] bytes, string type) => new Answer { contentType = type, body = bytes };
		public static Answer NotFound() => new Answer { status = 404, contentType = "text/plain", body = Encoding.UTF8.GetBytes("Not Found") };
	}

	static void Handle(HttpListenerContext context)
	{
		Answer answer;
		try
		{
			HttpListenerRequest request = context.Request;
			string path = NormalizePath(request.Url.AbsolutePath);
			Dictionary<string, string> query = ParseQuery(request.Url.Query);
			byte[] body = ReadBody(request);
			string baseUrl = "http://" + request.Url.Authority + "/";
			lock (s_Lock)
			{
				answer = Route(path, query, body, request.ContentType, baseUrl);
			}
		}
		catch (Exception e)
		{
			answer = new Answer { status = 500, contentType = "text/plain", body = Encoding.UTF8.GetBytes(e.Message) };
		}
		try
		{
			HttpListenerResponse response = context.Response;
			response.StatusCode = answer.status;
			response.ContentType = answer.contentType;
			response.ContentLength64 = answer.body.Length;
			response.OutputStream.Write(answer.body, 0, answer.body.Length);
			response.OutputStream.Close();
		}
		catch (Exception) { }
	}

	static Answer Route(string path, Dictionary<string, string> query, byte[] body, string contentType, string baseUrl)
	{
		switch (path)
		{
			case "game-info/latest-version.json": return LatestVersion(Q(query, "username"), Q(query, "userudid"));
			case "game-info/gameinfo.json": return DataFile("gameinfo.json");
			case "unityAssets/unityAssetsList.json": return AssetList(Q(query, "unity_asset_type"), baseUrl);
			case "users/login.json": return Login(Q(query, "username"), Q(query, "deviceType"));
			case "users/get-static-session.json": return GetSession(Q(query, "username"));
			case "users/add-static-session.json": return AddSession(query, body, contentType);
			case "users/getfriendsvisitlist.json": return FriendVisitList(Q(query, "username"));
			case "users/friendvisit.json": return FriendVisit(Q(query, "username"), Q(query, "friendName"));
			case "users/activeFbFriendSessions.json": return ActiveFriendSessions(Q(query, "friends"));
			case "users/setAdId.json": return AdId(Q(query, "username"));
			case "users/getskid.json": return GetSkid(Q(query, "facebookId"));
			case "users/storeIPAddress.json": return SetUserValue(Q(query, "username"), "ip", Q(query, "ip"));
			case "users/fetchIPAddress.json": return FetchIp(Q(query, "username"));
			case "users/toggleUserStatus.json": return SetUserValue(Q(query, "username"), "onlineStatus", Q(query, "status"));
			case "users/checkuserstatus.json": return CheckUserStatus(Q(query, "username"));
			case "users/globalleaderboard.json": return Leaderboard(Q(query, "username"), true);
			case "users/getUserGlobalRank.json": return Leaderboard(Q(query, "username"), false);
			case "users/savescore.json": return SaveScore(Q(query, "username"), Q(query, "points"), Q(query, "level"));
			case "users/getUserCountry.json": return Success(o => o["country"] = Country());
			case "users/delete.json": return DeleteUser(Q(query, "username"));
			case "users/findOpponent.json": return FindOpponent(Q(query, "username"), Q(query, "opUsername"));
			case "support/send.json": return Keep("support", query, body);
			case "analytics/events.json": return Keep("analytics", query, body);
		}
		if (path.StartsWith("bundles/")) return Bundle(path.Substring("bundles/".Length));
		if (path.StartsWith("data/")) return DataFile(path.Substring("data/".Length));
		if (path.StartsWith("match/")) return Answer.Json(Matchmaker.Answer(path.Substring("match/".Length), query));
		return Answer.NotFound();
	}

	// ------------------------------------------------------------------ users and sessions

	static Answer LatestVersion(string user, string udid)
	{
		JsonObject answer = ReadDataJson("game-info/latest-version.json") ?? new JsonObject();
		answer["status"] = "success";
		JsonObject record = string.IsNullOrEmpty(user) ? null : ReadUser(user);
		bool hasSession = record != null && File.Exists(SessionPath(user));
		answer["isLogin"] = record != null ? "true" : "false";
		answer["isUserSessionExists"] = hasSession ? "true" : "false";
		answer["onLine"] = record != null && Str(record, "onlineStatus") == "1" ? "true" : "false";
		if (record != null)
		{
			answer["skUDID"] = Str(record, "skUDID");
			answer["udid"] = Str(record, "udid", udid ?? "");
			answer["score"] = Str(record, "score", "0");
			answer["level"] = Str(record, "level", "1");
			answer["sessionnumber"] = Str(record, "sessionnumber", "0");
			answer["updatecount"] = Str(record, "updatecount", "0");
			answer["manuallyModified"] = Str(record, "manuallyModified", "0");
			answer["lastIapLevel"] = Str(record, "lastIapLevel", "1");
		}
		else
		{
			answer["udid"] = udid ?? "";
		}
		return Answer.Json(answer);
	}

	static Answer Login(string user, string deviceType)
	{
		if (string.IsNullOrEmpty(user)) return Failure("username missing");
		JsonObject record = ReadUser(user);
		if (record == null)
		{
			record = new JsonObject
			{
				["username"] = user,
				["skUDID"] = "SK" + Guid.NewGuid().ToString("N").Substring(0, 16),
				["manuallyModified"] = "0",
				["lastIapLevel"] = "1",
				["level"] = "1",
				["score"] = "0",
				["points"] = "0",
			};
		}
		record["deviceType"] = deviceType ?? "";
		WriteUser(user, record);
		JsonObject answer = new JsonObject
		{
			["status"] = "success",
			["userDet"] = new JsonObject { ["username"] = user, ["skUDID"] = Str(record, "skUDID") },
		};
		return Answer.Json(answer);
	}

	static Answer GetSession(string user)
	{
		string path = string.IsNullOrEmpty(user) ? null : SessionPath(user);
		if (path == null || !File.Exists(path)) return Answer.NotFound();
		JsonObject record = ReadUser(user);
		// The restore the server asked for (manuallyModified) has now been handed out.
		if (record != null && Str(record, "manuallyModified") == "1")
		{
			record["manuallyModified"] = "0";
			WriteUser(user, record);
		}
		return Answer.Bytes(File.ReadAllBytes(path), "application/zip");
	}

	static Answer AddSession(Dictionary<string, string> query, byte[] body, string contentType)
	{
		string user = Q(query, "username");
		if (string.IsNullOrEmpty(user)) return Failure("username missing");
		byte[] zip = MultipartFile(body, contentType, "staticFile") ?? (IsMultipart(contentType) ? null : body);
		if (zip == null || zip.Length == 0) return Failure("staticFile missing");
		JsonObject record = ReadUser(user) ?? new JsonObject { ["username"] = user, ["skUDID"] = "SK" + Guid.NewGuid().ToString("N").Substring(0, 16) };
		string[] kept = { "name", "displayName", "score", "level", "value", "command", "dilithium", "badges", "crew", "xp", "power", "research",
			"probes", "rankPoints", "shipName", "shipname", "activeOfficer", "udid", "idfa", "sessionnumber", "updatecount", "appVersion",
			"deviceDisplayName", "facebookId" };
		foreach (string key in kept)
			if (query.ContainsKey(key)) record[key] = query[key];
		if (query.ContainsKey("shipname") && !query.ContainsKey("shipName")) record["shipName"] = query["shipname"];
		if (query.ContainsKey("rankPoints")) record["points"] = query["rankPoints"];
		Directory.CreateDirectory(UserDir(user));
		File.WriteAllBytes(SessionPath(user), zip);
		WriteUser(user, record);
		return Success(null);
	}

	static Answer FriendVisitList(string user)
	{
		JsonObject record = string.IsNullOrEmpty(user) ? null : ReadUser(user);
		JsonArray list = new JsonArray();
		if (record != null && record["visitors"] is JsonArray visitors)
			foreach (JsonNode visitor in visitors)
				list.Add(new JsonObject { ["username"] = visitor?.ToString() });
		return Success(o => o["list"] = list);
	}

	static Answer FriendVisit(string user, string friend)
	{
		if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(friend)) return Failure("username missing");
		JsonObject record = ReadUser(friend);
		if (record == null) return Failure("no such user");
		JsonArray visitors = record["visitors"] as JsonArray ?? new JsonArray();
		if (!visitors.Any(v => v?.ToString() == user)) visitors.Add(user);
		record["visitors"] = visitors;
		WriteUser(friend, record);
		return Success(null);
	}

	static Answer ActiveFriendSessions(string friends)
	{
		JsonObject active = new JsonObject();
		if (!string.IsNullOrEmpty(friends))
		{
			HashSet<string> wanted = new HashSet<string>(friends.Split(',').Select(f => f.Trim()).Where(f => f.Length > 0));
			foreach (var pair in AllUsers())
			{
				string fbId = Str(pair.Value, "facebookId");
				if (fbId.Length > 0 && wanted.Contains(fbId) && File.Exists(SessionPath(pair.Key)))
					active[fbId] = pair.Key;
			}
		}
		return Success(o => o["activefriends"] = active);
	}

	static Answer GetSkid(string facebookId)
	{
		string found = "";
		if (!string.IsNullOrEmpty(facebookId))
			foreach (var pair in AllUsers())
				if (Str(pair.Value, "facebookId") == facebookId) { found = pair.Key; break; }
		return Success(o => o["skid"] = found);
	}

	static Answer SetUserValue(string user, string key, string value)
	{
		if (string.IsNullOrEmpty(user)) return Failure("username missing");
		JsonObject record = ReadUser(user) ?? new JsonObject { ["username"] = user };
		record[key] = value ?? "";
		WriteUser(user, record);
		return Success(null);
	}

	static Answer AdId(string user)
	{
		JsonObject record = string.IsNullOrEmpty(user) ? null : ReadUser(user);
		string count = record == null ? "0" : Str(record, "ad_id", "0");
		return Success(o => o["ad_id"] = count);
	}

	// The region of the current culture; "US" when the culture names no region (as the Locale stand-in).
	static string Country()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		return string.IsNullOrEmpty(culture.Name) || culture.IsNeutralCulture ? "US" : new RegionInfo(culture.Name).TwoLetterISORegionName;
	}

	// A battle is numbered by the battles kept so far (1 for the first).
	static Answer FindOpponent(string user, string opponent)
	{
		if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(opponent)) return Failure("username missing");
		string dir = Path.Combine(s_StorageDir, "battles");
		Directory.CreateDirectory(dir);
		string id = (Directory.GetFiles(dir, "*.json").Length + 1).ToString();
		JsonObject battle = new JsonObject { ["battleId"] = id, ["username"] = user, ["opUsername"] = opponent };
		File.WriteAllText(Path.Combine(dir, id + ".json"), battle.ToJsonString());
		return Success(o => o["battleId"] = id);
	}

	static Answer FetchIp(string user)
	{
		JsonObject record = string.IsNullOrEmpty(user) ? null : ReadUser(user);
		string ip = record == null ? "" : Str(record, "ip");
		return Success(o => o["ip"] = ip);
	}

	// The caller reads "status" as the user's online status (a number), not as "success".
	static Answer CheckUserStatus(string user)
	{
		JsonObject record = string.IsNullOrEmpty(user) ? null : ReadUser(user);
		string status = record == null ? "0" : Str(record, "onlineStatus", "0");
		return Answer.Json(new JsonObject { ["status"] = status });
	}

	static Answer SaveScore(string user, string points, string level)
	{
		if (string.IsNullOrEmpty(user)) return Failure("username missing");
		JsonObject record = ReadUser(user) ?? new JsonObject { ["username"] = user };
		if (points != null) record["points"] = points;
		if (level != null) record["level"] = level;
		WriteUser(user, record);
		return Success(null);
	}

	// Players ranked by their points (most first); the list holds the top 50 when asked for.
	static Answer Leaderboard(string user, bool withList)
	{
		var ranked = AllUsers()
			.OrderByDescending(p => ParseInt(Str(p.Value, "points", "0")))
			.ThenBy(p => p.Key, StringComparer.Ordinal)
			.ToList();
		int rank = ranked.FindIndex(p => p.Key == user) + 1;
		if (rank == 0) rank = ranked.Count + 1;
		JsonArray list = new JsonArray();
		if (withList)
			foreach (var pair in ranked.Take(50))
				list.Add(new JsonObject
				{
					["username"] = pair.Key,
					["shipname"] = Str(pair.Value, "shipName", Str(pair.Value, "displayName", pair.Key)),
					["level"] = Str(pair.Value, "level", "1"),
					["points"] = Str(pair.Value, "points", "0"),
					["activeOfficer"] = Str(pair.Value, "activeOfficer"),
				});
		return Success(o => { o["usersRank"] = rank.ToString(); o["list"] = list; });
	}

	static Answer DeleteUser(string user)
	{
		if (string.IsNullOrEmpty(user) || !Directory.Exists(UserDir(user))) return Failure("no such user");
		Directory.Delete(UserDir(user), true);
		return Success(null);
	}

	// Support mails and analytics batches are kept as files, one per request.
	static Answer Keep(string folder, Dictionary<string, string> query, byte[] body)
	{
		string dir = Path.Combine(s_StorageDir, folder);
		Directory.CreateDirectory(dir);
		string stamp = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
		JsonObject record = new JsonObject();
		foreach (var pair in query) record[pair.Key] = pair.Value;
		record["body"] = Encoding.UTF8.GetString(body);
		File.WriteAllText(Path.Combine(dir, stamp + ".json"), record.ToJsonString());
		return Success(null);
	}

	// ------------------------------------------------------------------ data, asset list, packs

	static Answer DataFile(string relative)
	{
		string path = SafeCombine(s_DataDir, relative);
		if (path == null || !File.Exists(path)) return Answer.NotFound();
		string ext = Path.GetExtension(path).ToLowerInvariant();
		string type = ext == ".json" ? "application/json" : s_TextExtensions.Contains(ext) ? "text/plain" : "application/octet-stream";
		return Answer.Bytes(File.ReadAllBytes(path), type);
	}

	static Answer AssetList(string assetType, string baseUrl)
	{
		JsonObject list = ReadDataJson("unityAssets/unityAssetsList.json");
		if (list == null) return Answer.NotFound();
		JsonArray entries = list["list"] as JsonArray ?? new JsonArray();
		JsonArray answerEntries = new JsonArray();
		foreach (JsonNode node in entries)
		{
			if (!(node is JsonObject entry)) continue;
			if (!string.IsNullOrEmpty(assetType) && entry["unity_asset_type"] != null && entry["unity_asset_type"].ToString() != assetType) continue;
			JsonObject copy = (JsonObject)entry.DeepClone();
			string filePath = copy["file_path"]?.ToString() ?? "";
			if (!filePath.Contains("://")) copy["file_path"] = baseUrl + filePath.TrimStart('/');
			answerEntries.Add(copy);
		}
		list = (JsonObject)list.DeepClone();
		list["list"] = answerEntries;
		if (list["status"] == null) list["status"] = "success";
		return Answer.Json(list);
	}

	static Answer Bundle(string name)
	{
		name = Uri.UnescapeDataString(name).Trim('/');
		string root = Path.Combine(s_DataDir, "bundles");
		if (name.Length == 0 || name.Contains("/") || name.Contains("\\") || name == ".." || !Directory.Exists(root)) return Answer.NotFound();
		string dir = Directory.GetDirectories(root).FirstOrDefault(d => string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase));
		if (dir == null) return Answer.NotFound();
		JsonObject assets = new JsonObject();
		foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
		{
			string fileName = Path.GetFileName(file);
			if (fileName.StartsWith(".")) continue;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".sprites")
			{
				JsonArray sprites = new JsonArray();
				foreach (string line in File.ReadAllLines(file))
					if (line.Trim().Length > 0) sprites.Add(line.Trim());
				assets[Path.GetFileNameWithoutExtension(file)] = sprites;
			}
			else if (s_TextExtensions.Contains(ext))
				assets[fileName] = File.ReadAllText(file);
			else
				assets[fileName] = null;
		}
		JsonObject bundle = new JsonObject { ["name"] = Path.GetFileName(dir), ["assets"] = assets };
		return Answer.Json(bundle);
	}

	// ------------------------------------------------------------------ storage helpers

	static string UserDir(string user) => Path.Combine(s_StorageDir, "users", SafeName(user));
	static string SessionPath(string user) => Path.Combine(UserDir(user), "session.zip");

	static JsonObject ReadUser(string user)
	{
		string path = Path.Combine(UserDir(user), "user.json");
		if (!File.Exists(path)) return null;
		return JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
	}

	static void WriteUser(string user, JsonObject record)
	{
		Directory.CreateDirectory(UserDir(user));
		record["username"] = user;
		File.WriteAllText(Path.Combine(UserDir(user), "user.json"), record.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
	}

	static IEnumerable<KeyValuePair<string, JsonObject>> AllUsers()
	{
		string root = Path.Combine(s_StorageDir, "users");
		if (!Directory.Exists(root)) yield break;
		foreach (string dir in Directory.GetDirectories(root))
		{
			string path = Path.Combine(dir, "user.json");
			if (!File.Exists(path)) continue;
			JsonObject record = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
			if (record == null) continue;
			yield return new KeyValuePair<string, JsonObject>(Str(record, "username", Path.GetFileName(dir)), record);
		}
	}

	static JsonObject ReadDataJson(string relative)
	{
		string path = SafeCombine(s_DataDir, relative);
		if (path == null || !File.Exists(path)) return null;
		return JsonNode.Parse(File.ReadAllText(path), null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }) as JsonObject;
	}

	static Answer Success(Action<JsonObject> fill)
	{
		JsonObject answer = new JsonObject { ["status"] = "success" };
		fill?.Invoke(answer);
		return Answer.Json(answer);
	}

	static Answer Failure(string message) => Answer.Json(new JsonObject { ["status"] = "failure", ["message"] = message });

	static string Str(JsonObject record, string key, string fallback = "")
	{
		JsonNode node = record[key];
		if (node == null) return fallback;
		string text = node is JsonValue value && value.TryGetValue(out string s) ? s : node.ToJsonString();
		return string.IsNullOrEmpty(text) ? fallback : text;
	}

	static int ParseInt(string text) => int.TryParse(text, out int n) ? n : 0;

	static string SafeName(string name)
	{
		StringBuilder builder = new StringBuilder();
		foreach (char c in name)
			builder.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : '_');
		string safe = builder.ToString().Trim('.');
		return safe.Length == 0 ? "_" : safe;
	}

	static string SafeCombine(string root, string relative)
	{
		string full = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(relative)));
		return full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
	}

	// ------------------------------------------------------------------ request parsing

	static string NormalizePath(string absolutePath)
	{
		string[] parts = absolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		return string.Join("/", parts);
	}

	static Dictionary<string, string> ParseQuery(string query)
	{
		var result = new Dictionary<string, string>(StringComparer.Ordinal);
		if (string.IsNullOrEmpty(query)) return result;
		foreach (string pair in query.TrimStart('?').Split('&'))
		{
			if (pair.Length == 0) continue;
			int eq = pair.IndexOf('=');
			string key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
			string value = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
			result[key] = value;
		}
		return result;
	}

	static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

	static string Q(Dictionary<string, string> query, string key) => query.TryGetValue(key, out string value) ? value : null;

	static byte[] ReadBody(HttpListenerRequest request)
	{
		if (!request.HasEntityBody) return new byte[0];
		using (MemoryStream memory = new MemoryStream())
		{
			request.InputStream.CopyTo(memory);
			return memory.ToArray();
		}
	}

	static bool IsMultipart(string contentType) => contentType != null && contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase);

	// The content of the multipart part named fieldName; null when there is none.
	static byte[] MultipartFile(byte[] body, string contentType, string fieldName)
	{
		if (!IsMultipart(contentType)) return null;
		string boundary = null;
		foreach (string piece in contentType.Split(';'))
		{
			string p = piece.Trim();
			if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase)) boundary = p.Substring("boundary=".Length).Trim('"');
		}
		if (string.IsNullOrEmpty(boundary)) return null;
		byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
		int position = IndexOf(body, delimiter, 0);
		while (position >= 0)
		{
			int partStart = position + delimiter.Length;
			if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-') break;
			int next = IndexOf(body, delimiter, partStart);
			if (next < 0) break;
			int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
			if (headerEnd < 0 || headerEnd > next) { position = next; continue; }
			string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
			int contentStart = headerEnd + 4;
			int contentEnd = next;
			if (contentEnd >= 2 && body[contentEnd - 2] == '\r' && body[contentEnd - 1] == '\n') contentEnd -= 2;
			if (headers.IndexOf("name=\"" + fieldName + "\"", StringComparison.Ordinal) >= 0)
			{
				byte[] content = new byte[Math.Max(0, contentEnd - contentStart)];
				Array.Copy(body, contentStart, content, 0, content.Length);
				return content;
			}
			position = next;
		}
		return null;
	}

	static int IndexOf(byte[] data, byte[] pattern, int start)
	{
		for (int i = start; i <= data.Length - pattern.Length; i++)
		{
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j]) j++;
			if (j == pattern.Length) return i;
		}
		return -1;
	}
}
