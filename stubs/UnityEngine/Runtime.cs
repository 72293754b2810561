// Stand-in for the game engine's runtime services: simulated time, typed input in place of the touch
// screen, the application (levels, data folder, URLs, quit), the screen, logging to standard output,
// resources read from the build output's Resources/ folder, and WWW as a real HTTP POST.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledDelta;
		internal static bool inFixedStep;
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }

		internal static void BeginFrame()
		{
			frameCount++;
			// Advances by the simulated frame time, not the wall clock. In Unity, this value
			// follows real elapsed time whatever the frame length.
			realtimeSinceStartup += Engine.FrameTime;
			scaledDelta = Engine.FrameTime * timeScale;
			time += scaledDelta;
		}
		internal static void Reset() { time = realtimeSinceStartup = scaledDelta = 0; frameCount = 0; timeScale = 1f; }
	}

	public enum KeyCode { None, Escape, Space, Return, KeypadEnter, S, LeftArrow, RightArrow }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Touch(int fingerId, TouchPhase phase, Vector2 position, Vector2 deltaPosition)
		{
			this.fingerId = fingerId; this.phase = phase; this.position = position; this.deltaPosition = deltaPosition;
		}
		public int fingerId { get; }
		public TouchPhase phase { get; }
		public Vector2 position { get; }
		public Vector2 rawPosition { get { return position; } }
		public Vector2 deltaPosition { get; }
		/// <summary>
		/// Always the frame's delta time. In Unity, this is the time since this touch last changed.
		/// </summary>
		public float deltaTime { get { return Time.deltaTime; } }
		/// <summary>
		/// Always 1, so double taps can't be seen. Unity counts the taps.
		/// </summary>
		public int tapCount { get { return 1; } }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Queue<Touch[]> touchFrames = new Queue<Touch[]>();

		/// <summary>A key goes down for the next frame and up in the frame after.</summary>
		public static void PressKey(KeyCode key) { down.Add(key); }
		/// <summary>Queues the touches of the coming frames, one array a frame.</summary>
		public static void QueueTouches(IEnumerable<Touch[]> frames) { foreach (var f in frames) touchFrames.Enqueue(f); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && touches.Any(t => t.phase == TouchPhase.Began); }
		/// <summary>
		/// Gives a raw -1, 0 or 1, and only in the frame a key was pressed. Unity smooths the axis
		/// over time and holds it while a key stays down.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			if (axisName != "Horizontal") return 0f;
			return (down.Contains(KeyCode.RightArrow) ? 1f : 0f) - (down.Contains(KeyCode.LeftArrow) ? 1f : 0f);
		}
		public static Touch[] touches { get; private set; } = new Touch[0];

		internal static void BeginFrame() { touches = touchFrames.Count > 0 ? touchFrames.Dequeue() : new Touch[0]; }
		internal static void EndFrame()
		{
			up.Clear();
			up.UnionWith(down);
			down.Clear();
		}
		internal static void Reset() { down.Clear(); up.Clear(); touchFrames.Clear(); touches = new Touch[0]; }
	}

	public enum SystemLanguage { English, Finnish, French, German, Italian, Norwegian, Polish, Portuguese, Russian, Spanish, Swedish, Unknown }
	public enum ScreenOrientation { AutoRotation, LandscapeLeft, LandscapeRight }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public static int targetFrameRate = 60;
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static void LoadLevel(int index) { Engine.RequestLevel(index); }

		/// <summary>GAME_DATA, or data/ in the working folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The language of this machine's culture.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "fi": return SystemLanguage.Finnish;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "no": case "nb": case "nn": return SystemLanguage.Norwegian;
					case "pl": return SystemLanguage.Polish;
					case "pt": return SystemLanguage.Portuguese;
					case "ru": return SystemLanguage.Russian;
					case "es": return SystemLanguage.Spanish;
					case "sv": return SystemLanguage.Swedish;
					case "en": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// Only logs the URL; no browser is opened, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }

		/// <summary>Nothing is drawn here, so the screenshot is a blank PNG of the screen's size times superSize.</summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int scale = Math.Max(1, superSize);
			var texture = new Texture2D(Screen.width * scale, Screen.height * scale, TextureFormat.RGB24, false);
			File.WriteAllBytes(filename, texture.EncodeToPNG());
			Debug.Log("CaptureScreenshot " + filename);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The width, height and dpi are fixed values here, whatever the machine. Unity reports the
		/// real display.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 219f; } }
		public static ScreenOrientation orientation = ScreenOrientation.AutoRotation;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.* of the build output as a TextAsset; null when there is none.</summary>
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, path + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset { name = path, bytes = File.ReadAllBytes(file) };
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// <summary>Posts its form at once; the answer is there before the coroutine that yields it resumes.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text { get; private set; }
		public string error { get; private set; }

		public WWW(string url, WWWForm form)
		{
			try
			{
				var response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
				text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode).ToString();
			}
			catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException || e is UriFormatException || e is InvalidOperationException)
			{
				text = "";
				error = e.Message;
			}
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

}
