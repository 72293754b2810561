/*
 * Starts a ScoresServer on a free loopback port with a temporary data file and the key local,
 * which it also puts in SCORES_KEY. Game starts a GameRun pointed at its URL, and Rows reads back
 * what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

/// <summary>The scores server stand-in on a free loopback port, with its data file; the game is pointed at it.</summary>
public sealed class ScoresServerRun : IDisposable {
	public readonly string DataFile = Path.Combine(Path.GetTempPath(), "javelin-scores-" + Guid.NewGuid().ToString("N") + ".json");
	public readonly string Url;
	readonly ScoresServer server;

	public ScoresServerRun(List<Row> rows = null) {
		if (rows != null) {
			File.WriteAllText(DataFile, JsonSerializer.Serialize(rows));
		}
		// Port 0 lets the system choose; the probe closes before the server listens, so the port
		// is only likely still free.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new ScoresServer(DataFile, "local");
		server.Listen(port);
		Url = "http://127.0.0.1:" + port + "/scores.php";
		Environment.SetEnvironmentVariable("SCORES_KEY", "local");
	}

	public List<Row> Rows { get { return JsonSerializer.Deserialize<List<Row>>(File.ReadAllText(DataFile)); } }

	public GameRun Game(string profile = null, string dataPath = null, string culture = "") {
		// A null profile removes FB_PROFILE, so a profile from an earlier run does not carry over.
		Environment.SetEnvironmentVariable("FB_PROFILE", profile);
		return new GameRun(0, dataPath, Url, culture);
	}

	public void Dispose() { server.Stop(); }
}
