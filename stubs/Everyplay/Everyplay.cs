// Stand-in for the Everyplay SDK (video recording service): recording is supported and ready once
// the game subscribes; Start/Stop toggle the recording; playing the last one is logged.
using UnityEngine;

public class Everyplay : MonoBehaviour
{
	public delegate void ReadyForRecordingDelegate(bool enabled);
	public delegate void UploadDidCompleteDelegate(int videoId);

	static bool recording;

	public static event ReadyForRecordingDelegate ReadyForRecording
	{
		add { value(true); }
		remove { }
	}
	public static event UploadDidCompleteDelegate UploadDidComplete { add { } remove { } }

	public static bool IsRecordingSupported() { return true; }
	public static bool IsRecording() { return recording; }
	public static void StartRecording() { recording = true; Debug.Log("Everyplay.StartRecording"); }
	public static void StopRecording() { recording = false; Debug.Log("Everyplay.StopRecording"); }
	public static void SetMetadata(string key, object val) { Debug.Log("Everyplay.SetMetadata " + key + " " + val); }
	public static void PlayLastRecording() { Debug.Log("Everyplay.PlayLastRecording"); }
}
