using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The scores server stand-in's rules, through the requests the client sends.</summary>
public class ScoresServerTests {
	readonly ScoresServer server = new ScoresServer(Path.Combine(Path.GetTempPath(), "javelin-rules-" + Guid.NewGuid().ToString("N") + ".json"), "local");

	(int, string) Send(string action, string field, string json) {
		return server.Handle("javelin2", action, new Dictionary<string, string> {
			{ field, json }, { action == "fetch" ? "fcs" : "scs", STools.sha1("local:" + json) } });
	}

	void Post(string sct, string pid, string kind, string score) {
		Send("update", "scores", "[{\"sct\":\"" + sct + "\",\"pid\":\"" + pid + "\",\"" + kind + "\":\"" + score + "\",\"d\":\"{}\"}]");
	}

	string[] Fetch(string filters) {
		var (_, body) = Send("fetch", "filters", filters);
		JsonObject scores = JsonNode.Parse(body)["scores"].AsObject();
		return scores.SelectMany(list => list.Value.AsArray().Select(r => list.Key + ":" + r["pid"] + ":" + r["s"])).ToArray();
	}

	public ScoresServerTests() {
		Post("COMP", "a", "s", "70");
		Post("COMP", "b", "s", "80,5");
		Post("COMP", "c", "s", "90");
		Post("WDT_2026d1", "a", "ts", "75");
		Post("WDT_2026d1", "a", "ts", "60");
		Post("PB_2026d1", "a", "s", "75");
		Post("PB_2026d1", "b", "s", "65");
	}

	[Fact]
	public void TopScoresAndPlayersScoresAreSeparateAndATopScoreOnlyRises() {
		Assert.Equal(new[] { "WDT_2026d1:a:75" }, Fetch("[{\"scts\":\"WDT_2026d1\",\"top\":\"true\"}]"));
		Assert.Empty(Fetch("[{\"scts\":\"WDT_2026d1\"}]"));
	}

	[Fact]
	public void FiltersAddUpAndTheirConstraintsAllHold() {
		Assert.Equal(new[] { "COMP:c:90", "COMP:b:80,5" },
			Fetch("[{\"scts\":\"COMP\",\"epids\":\"a\",\"mins\":\"75\",\"maxs\":\"95\"}]"));
		Assert.Equal(new[] { "COMP:a:70", "PB_2026d1:a:75" },
			Fetch("[{\"scts\":\"COMP\",\"pids\":\"a\"},{\"sct_likes\":\"PB_%\",\"pids\":\"a,x\"},{\"scts\":\"COMP\",\"pids\":\"a\"}]"));
	}

	[Fact]
	public void OrderAndLimitFollowTheFilter() {
		Assert.Equal(new[] { "COMP:a:70", "COMP:b:80,5" }, Fetch("[{\"scts\":\"COMP\",\"order_by\":\"1\",\"ordering\":\"1\",\"limit\":\"2\"}]"));
		Assert.Equal(new[] { "COMP:c:90" }, Fetch("[{\"scts\":\"COMP\",\"order_by\":\"2\",\"ordering\":\"2\",\"limit\":\"1\"}]"));
	}

	[Fact]
	public void TheDaysLeagueIsMadeFromItsPersonalBests() {
		Assert.Equal(new[] { "RANK_2026d1_1:a:75" }, Fetch("[{\"pids\":\"a\",\"sct_likes\":\"RANK_2026d1%\"}]"));
		Assert.Equal(new[] { "RANK_2026d1_1:a:75", "RANK_2026d1_1:b:65" }, Fetch("[{\"scts\":\"RANK_2026d1_1\"}]"));
	}

	[Fact]
	public void AWrongChecksumIsRefused() {
		var form = new Dictionary<string, string> { { "filters", "[{\"scts\":\"COMP\"}]" }, { "fcs", "bad" } };
		Assert.Contains("request_ignored", server.Handle("javelin2", "fetch", form).Item2);
		form = new Dictionary<string, string> { { "scores", "[{\"sct\":\"COMP\",\"pid\":\"z\",\"s\":\"99\"}]" }, { "scs", "bad" } };
		Assert.Equal(403, server.Handle("javelin2", "update", form).Item1);
		Assert.Empty(Fetch("[{\"pids\":\"z\"}]"));
	}
}
