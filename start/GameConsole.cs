// The console's commands, which stand in for the touch screen and the keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class GameConsole {

	/// <summary>Runs one command line; false when the program should end.</summary>
	public static bool Run(string line) {
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		string name = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
		switch (words[0]) {
			case "frames": Frames(int.Parse(words[1])); break;
			case "wait": Frames((int)Math.Round(Number(words[1]) * 60)); break;
			case "tap": Down(name); Frames(1); Up(name); Frames(1); break;
			case "down": Down(name); Frames(1); break;
			case "up": Up(name); Frames(1); break;
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); Frames(2); break;
			case "touch": Drag(Number(words[1]), Number(words[2]), Number(words[1]), Number(words[2]), 0); break;
			case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]), 6); break;
			case "texts": Console.Write(Texts()); break;
			case "quit": return false;
			default: Console.WriteLine("Unknown command: " + words[0]); break;
		}
		return !Engine.QuitRequested;
	}

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	public static void Frames(int count) {
		for (int i = 0; i < count && !Engine.QuitRequested; i++) {
			Engine.Frame();
		}
	}

	/// <summary>The active button whose object is name, or whose path ends with it; the newest one wins.</summary>
	public static tk2dUIItem Item(string name) {
		return Engine.Active<tk2dUIItem>().LastOrDefault(i => i.gameObject.name == name || Engine.PathOf(i.gameObject).EndsWith("/" + name));
	}

	static void Down(string name) {
		tk2dUIItem item = Item(name);
		if (item == null) {
			Console.WriteLine("No active button " + name);
			return;
		}
		Vector3 p = Camera.main.WorldToScreenPoint(item.transform.position);
		item.Press(new tk2dUITouch(TouchPhase.Began, 0, p, Vector2.zero, 0f));
	}

	static void Up(string name) {
		Item(name)?.Release();
	}

	/// <summary>A finger down at the first point, moving over the given frames, up at the last.</summary>
	static void Drag(float x1, float y1, float x2, float y2, int moves) {
		var frames = new List<Touch[]>();
		var from = new Vector2(x1, y1);
		frames.Add(new[] { new Touch(0, TouchPhase.Began, from, Vector2.zero) });
		Vector2 last = from;
		for (int i = 1; i <= moves; i++) {
			var p = new Vector2(x1 + (x2 - x1) * i / moves, y1 + (y2 - y1) * i / moves);
			frames.Add(new[] { new Touch(0, TouchPhase.Moved, p, p - last) });
			last = p;
		}
		var to = new Vector2(x2, y2);
		frames.Add(new[] { new Touch(0, TouchPhase.Ended, to, to - last) });
		Input.QueueTouches(frames);
		Frames(frames.Count);
	}

	/// <summary>Each active text mesh that shows a text: its path and text, a line each.</summary>
	public static string Texts() {
		var lines = Engine.Active<tk2dTextMesh>().Where(t => t.text != "").Select(t => Engine.PathOf(t.gameObject) + ": " + t.text)
			.Concat(Engine.Active<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => Engine.PathOf(t.gameObject) + ": " + t.text));
		return string.Concat(lines.Select(l => l.Replace("\n", "\\n") + "\n"));
	}
}
