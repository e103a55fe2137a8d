// Stands in for the UNet matchmaking service (the NetworkMatch calls of the engine stand-in,
// stubs/UnityEngine/Networking/UNet.cs): the matches that the games on this machine create, kept by
// the game-server stand-in while it runs, at match/<call>?<query> of its address (each game reaches it
// through the GAME_MATCHMAKER_URL setting, which is the game server's address unless set). A match
// holds the host's loopback address and port, which a joining game connects to.
//   match/create?name&size&advertise&password&elo&domain&address&port  -> id, node (the host's), address, port
//   match/list?page&pageSize&filter&noPrivate&domain                   -> matches: id, hostNode, name, size, current, private, elo
//   match/join?id&password                                             -> id, node, address, port of the host
//   match/attributes?id&listed     match/drop?id&node (the host's node ends the match)
// Each answer has success, and extendedInfo when it failed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

static class Matchmaker
{
	sealed class Match
	{
		public long id, hostNode, elo, domain, size;
		public string name, password, address;
		public int port;
		public bool listed;
		public readonly List<long> nodes = new List<long>();
	}

	static readonly List<Match> s_Matches = new List<Match>();
	static long s_NextId = 1, s_NextNode = 1;

	// A new start of the server: no match yet. This and Answer are called under the server's lock.
	public static void Clear() => s_Matches.Clear();

	public static JsonObject Answer(string call, Dictionary<string, string> q)
	{
		Match m = s_Matches.FirstOrDefault(x => x.id == Long(q, "id"));
		switch (call)
		{
			case "create":
				m = new Match
				{
					id = s_NextId++, hostNode = s_NextNode++, name = Str(q, "name"), password = Str(q, "password"), size = Long(q, "size"),
					listed = Str(q, "advertise") == "true", elo = Long(q, "elo"), domain = Long(q, "domain"), address = Str(q, "address"), port = (int)Long(q, "port")
				};
				m.nodes.Add(m.hostNode);
				s_Matches.Add(m);
				return Joined(m, m.hostNode);
			case "list":
				long domain = Long(q, "domain"), page = Math.Max(0, Long(q, "page")), pageSize = Math.Max(1, Long(q, "pageSize"));
				string filter = Str(q, "filter");
				var list = new JsonArray();
				foreach (Match x in s_Matches.Where(x => x.listed && x.domain == domain && x.nodes.Count < x.size
					&& x.name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 && (Str(q, "noPrivate") != "true" || x.password.Length == 0))
					.Skip((int)(page * pageSize)).Take((int)pageSize))
					list.Add(new JsonObject { ["id"] = x.id, ["hostNode"] = x.hostNode, ["name"] = x.name, ["size"] = x.size, ["current"] = x.nodes.Count, ["private"] = x.password.Length > 0, ["elo"] = x.elo });
				return new JsonObject { ["success"] = true, ["matches"] = list };
			case "join":
				string failure = m == null ? "Match not found" : m.nodes.Count >= m.size ? "Match is full" : m.password != Str(q, "password") ? "Incorrect password" : null;
				if (failure != null) return Failed(failure);
				long node = s_NextNode++;
				m.nodes.Add(node);
				return Joined(m, node);
			case "attributes":
				if (m == null) return Failed("Match not found");
				m.listed = Str(q, "listed") == "true";
				return new JsonObject { ["success"] = true };
			case "drop":
				if (m == null || !m.nodes.Remove(Long(q, "node"))) return Failed("Connection not found");
				if (Long(q, "node") == m.hostNode) s_Matches.Remove(m);
				return new JsonObject { ["success"] = true };
		}
		return Failed("Unknown call " + call);
	}

	static JsonObject Joined(Match m, long node) =>
		new JsonObject { ["success"] = true, ["id"] = m.id, ["node"] = node, ["domain"] = m.domain, ["address"] = m.address, ["port"] = m.port };

	static JsonObject Failed(string info) => new JsonObject { ["success"] = false, ["extendedInfo"] = info };

	static string Str(Dictionary<string, string> q, string key) => q.TryGetValue(key, out string v) && v != null ? v : "";

	static long Long(Dictionary<string, string> q, string key) => long.TryParse(Str(q, key), out long n) ? n : 0;
}
