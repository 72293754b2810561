using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as the start does (the level that src/Scenes builds, the stand-ins) with a
/// fresh data folder, and drives it with the console's commands.
/// </summary>
public class GameRun {
	public readonly string DataPath;
	/// <summary>The run started last: the program in this process.</summary>
	public static GameRun Current;
	/// <summary>What the program printed (its log lines) since this run started.</summary>
	public readonly StringWriter Log = new StringWriter();

	/// <param name="culture">The device's culture by name; "" is the invariant culture.</param>
	public GameRun(int level = 0, string dataPath = null, string scoresUrl = "http://127.0.0.1:9/scores.php", string culture = "") {
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "javelin-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA", DataPath);
		Environment.SetEnvironmentVariable("SCORES_URL", scoresUrl);
		CultureInfo.CurrentCulture = new CultureInfo(culture);
		Current = this;
		Console.SetOut(Log);
		Levels.Register();
		Engine.Start(level);
		Run("frames 2");
	}

	/// <summary>Starts the program again on the same data folder, in the same culture.</summary>
	public GameRun Restart() { return new GameRun(0, DataPath, culture: CultureInfo.CurrentCulture.Name); }

	public void Run(string commands) {
		foreach (string line in commands.Split(';')) {
			GameConsole.Run(line);
		}
	}

	/// <summary>Taps the step buttons in turn, right foot first, with the given frames between.</summary>
	public void RunUp(int taps, int gap = 8) {
		for (int i = 0; i < taps; i++) {
			Run("tap " + (i % 2 == 0 ? "RunRightFootButton" : "RunLeftFootButton") + ";frames " + gap);
		}
	}

	/// <summary>Waits until the swinging javelin stands at the angle, as a player waits for a good angle.</summary>
	public void WaitForJavelinAngle(float angle) {
		do {
			Run("frames 1");
		} while (Mathf.Abs(Manager.player.javelin.transform.localEulerAngles.z - angle) > 1.2f);
	}

	/// <summary>A whole throw: the first step at a 45 degree javelin, the run, aim and release, the flight.</summary>
	public float Throw(int taps = 20, int aimFrames = 15) {
		WaitForJavelinAngle(45f);
		RunUp(taps);
		Run("down ThrowButton;frames " + aimFrames + ";up ThrowButton;wait 8");
		return Score.Instance.score;
	}

	public GameManager Manager { get { return GameManager.Instance; } }
	public string Texts { get { return GameConsole.Texts(); } }
}
