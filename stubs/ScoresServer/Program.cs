// Stand-in for the game's scores server (a game server), on 127.0.0.1 only. It answers the scores
// protocol: update and insert of the players' scores and the global top scores, fetch with every
// filter the client sends (within one filter the constraints all hold; the filters add up), tsc and
// td in each answer, checksums checked with the shared key (SCORES_KEY, default "local"). The day's
// league list RANK_<day>_1 is made from that day's PB_ rows. Rows are kept in a JSON file (--data),
// read at start and written on each update; a row written into the file by hand is input too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class Row {
	public string gid { get; set; }
	public bool top { get; set; }
	public string sct { get; set; }
	public string pid { get; set; }
	public string s { get; set; }
	public string d { get; set; }
	public string pt { get; set; }
	public long saved { get; set; }

	public double Score { get { return ScoresServer.Number(s); } }
}

public class ScoresServer {
	public const int TopCount = 10;
	readonly string dataPath, key;
	readonly List<Row> rows;
	readonly HttpListener listener = new HttpListener();

	public ScoresServer(string dataPath, string key) {
		this.dataPath = dataPath;
		this.key = key;
		rows = File.Exists(dataPath) ? JsonSerializer.Deserialize<List<Row>>(File.ReadAllText(dataPath)) : new List<Row>();
	}

	public static void Main(string[] args) {
		int port = 5080;
		string data = "scores.json";
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			if (args[i] == "--data") data = args[i + 1];
		}
		var server = new ScoresServer(data, Environment.GetEnvironmentVariable("SCORES_KEY") ?? "local");
		Console.WriteLine("Scores server on http://127.0.0.1:" + port + "/, data " + Path.GetFullPath(data));
		server.Listen(port).Join();
	}

	/// <summary>Answers requests on 127.0.0.1:port in a background thread until Stop.</summary>
	public Thread Listen(int port) {
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		var thread = new Thread(() => {
			while (listener.IsListening) {
				HttpListenerContext context;
				try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				string action = context.Request.QueryString["action"];
				int status;
				string answer;
				lock (rows) {
					(status, answer) = Handle(context.Request.QueryString["gid"], action, Form(body));
				}
				Console.WriteLine(action + " -> " + status);
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}) { IsBackground = true };
		thread.Start();
		return thread;
	}

	public void Stop() { listener.Stop(); listener.Close(); }

	static Dictionary<string, string> Form(string body) {
		return body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
			.ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
	}

	public static double Number(string s) {
		return double.TryParse((s ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0;
	}

	static string Sha1(string text) {
		byte[] ascii = Encoding.ASCII.GetBytes(text);
		return string.Concat(SHA1.HashData(ascii).Select(b => b.ToString("x2")));
	}

	/// <summary>One request: its game id, action and form fields; the answer's status and body.</summary>
	public (int, string) Handle(string gid, string action, Dictionary<string, string> form) {
		if (action == "fetch") {
			if (!form.TryGetValue("filters", out string filters) || !form.TryGetValue("fcs", out string fcs) || Sha1(key + ":" + filters) != fcs) {
				return (200, "{\"request_ignored\":\"checksum\"}");
			}
			return (200, Fetch(gid, JsonNode.Parse(filters).AsArray()));
		}
		if (action == "update" || action == "insert") {
			if (!form.TryGetValue("scores", out string scores) || !form.TryGetValue("scs", out string scs) || Sha1(key + ":" + scores) != scs) {
				return (403, "{\"error\":\"checksum\"}");
			}
			foreach (JsonNode score in JsonNode.Parse(scores).AsArray()) {
				Write(gid, score, action == "insert");
			}
			File.WriteAllText(dataPath, JsonSerializer.Serialize(rows, new JsonSerializerOptions { WriteIndented = true }));
			return (200, "{\"ok\":true}");
		}
		return (400, "{\"error\":\"unknown action\"}");
	}

	static string Field(JsonNode node, string name) { return node?[name]?.GetValue<string>(); }

	void Write(string gid, JsonNode score, bool insert) {
		string sct = Field(score, "sct"), pid = Field(score, "pid");
		if (sct == null || pid == null) {
			return;
		}
		string pt = Field(score, "pt")?.Replace('T', ' '), d = Field(score, "d");
		long saved = rows.Count == 0 ? 1 : rows.Max(r => r.saved) + 1;
		if (Field(score, "s") != null) {
			Row row = insert ? null : rows.FirstOrDefault(r => r.gid == gid && !r.top && r.sct == sct && r.pid == pid);
			if (row == null) {
				rows.Add(row = new Row { gid = gid, sct = sct, pid = pid });
			}
			row.s = Field(score, "s"); row.d = d; row.pt = pt; row.saved = saved;
		}
		if (Field(score, "ts") != null) {
			Row row = rows.FirstOrDefault(r => r.gid == gid && r.top && r.sct == sct && r.pid == pid);
			if (row == null) {
				rows.Add(row = new Row { gid = gid, top = true, sct = sct, pid = pid, s = "0" });
			}
			if (Number(Field(score, "ts")) >= row.Score) {
				row.s = Field(score, "ts"); row.d = d; row.pt = pt; row.saved = saved;
			}
		}
	}

	/// <summary>The day's league: every player with a PB_ row that day, in league 1.</summary>
	IEnumerable<Row> Leagues(string gid) {
		return rows.Where(r => r.gid == gid && !r.top && r.sct.StartsWith("PB_"))
			.Select(r => new Row { gid = gid, sct = "RANK_" + r.sct.Substring(3) + "_1", pid = r.pid, s = r.s, d = r.d, pt = r.pt, saved = r.saved });
	}

	static int Capacity(string sct) { return sct.StartsWith("CDT_") ? 100 : TopCount; }

	static bool Like(string value, string pattern) {
		string[] parts = pattern.Split('%');
		if (!value.StartsWith(parts[0]) || !value.EndsWith(parts[parts.Length - 1]) || parts.Length == 1 && value != pattern) {
			return false;
		}
		int at = parts[0].Length;
		for (int i = 1; i < parts.Length - 1; i++) {
			int found = value.IndexOf(parts[i], at, StringComparison.Ordinal);
			if (found < 0) return false;
			at = found + parts[i].Length;
		}
		return at <= value.Length - parts[parts.Length - 1].Length;
	}

	static string[] List(JsonNode filter, string name) {
		string value = Field(filter, name);
		return value == null ? null : value.Split(',', StringSplitOptions.RemoveEmptyEntries);
	}

	public IEnumerable<Row> Filter(string gid, JsonNode filter) {
		bool top = Field(filter, "top") == "true";
		string[] scts = List(filter, "scts"), likes = List(filter, "sct_likes"), pids = List(filter, "pids"), epids = List(filter, "epids");
		string mins = Field(filter, "mins"), maxs = Field(filter, "maxs"), orderBy = Field(filter, "order_by"), limit = Field(filter, "limit");
		IEnumerable<Row> source = top ? rows.Where(r => r.gid == gid && r.top) : rows.Where(r => r.gid == gid && !r.top).Concat(Leagues(gid));
		IEnumerable<Row> found = source.Where(r =>
			(scts == null || scts.Contains(r.sct)) && (likes == null || likes.Any(l => Like(r.sct, l)))
			&& (pids == null || pids.Contains(r.pid)) && (epids == null || !epids.Contains(r.pid))
			&& (mins == null || r.Score >= Number(mins)) && (maxs == null || r.Score <= Number(maxs)));
		bool ascending = Field(filter, "ordering") == "1";
		if (orderBy == "2") {
			found = ascending ? found.OrderBy(r => r.saved) : found.OrderByDescending(r => r.saved);
		} else if (orderBy == "1" || !top) {
			found = ascending ? found.OrderBy(r => r.Score) : found.OrderByDescending(r => r.Score);
		} else {
			found = found.GroupBy(r => r.sct).SelectMany(g => g.OrderByDescending(r => r.Score).Take(Capacity(g.Key)));
		}
		return limit == null ? found : found.Take(int.Parse(limit));
	}

	string Fetch(string gid, JsonArray filters) {
		var found = new List<Row>();
		foreach (JsonNode filter in filters) {
			foreach (Row row in Filter(gid, filter)) {
				if (!found.Any(r => r.top == row.top && r.sct == row.sct && r.pid == row.pid)) {
					found.Add(row);
				}
			}
		}
		var scores = new JsonObject();
		foreach (var list in found.GroupBy(r => r.sct)) {
			var entries = new JsonArray();
			foreach (Row r in list) {
				var entry = new JsonObject { ["pid"] = r.pid, ["s"] = r.s };
				if (r.pt != null) entry["pt"] = r.pt;
				if (r.d != null) entry["d"] = r.d;
				entries.Add(entry);
			}
			scores[list.Key] = entries;
		}
		var answer = new JsonObject { ["scores"] = scores, ["tsc"] = TopCount, ["td"] = new JsonObject { ["alltime"] = new JsonObject { ["score_count"] = TopCount } } };
		return answer.ToJsonString().Replace("request_ignored", "request\\u005fignored");
	}
}
