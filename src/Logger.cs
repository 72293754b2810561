/*
 * Static logging helpers that prefix each message with the local time.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class Logger : MonoBehaviour
{
	public static bool traceEnabled = false;

	/// <summary>
	/// Fields are not zero-padded, so 9:05:03.007 prints as 9:5:3.7.
	/// </summary>
	public static string LogTimeString(DateTime time)
	{
		return time.Hour + ":" + time.Minute + ":" + time.Second + "." + time.Millisecond;
	}

	/// <summary>
	/// Calls to the methods marked with debuglogging are left out of builds that do not define that
	/// symbol; Trace also needs traceEnabled.
	/// </summary>
	[Conditional("debuglogging")]
	public static void Trace(string message)
	{
		if (traceEnabled)
		{
			UnityEngine.Debug.Log(LogTimeString(DateTime.Now) + ":" + message);
		}
	}

	[Conditional("debuglogging")]
	public static void Debug(string message)
	{
		UnityEngine.Debug.Log(LogTimeString(DateTime.Now) + ":" + message);
	}

	[Conditional("debuglogging")]
	public static void d(string message)
	{
	}

	[Conditional("debuglogging")]
	public static void Warn(string message)
	{
		UnityEngine.Debug.LogWarning(LogTimeString(DateTime.Now) + ":" + message);
	}

	[Conditional("debuglogging")]
	public static void w(string message)
	{
	}

	/// <summary>
	/// Has no Conditional attribute, so errors are logged in every build.
	/// </summary>
	public static void e(string message)
	{
		UnityEngine.Debug.LogError(LogTimeString(DateTime.Now) + ":" + message);
	}
}
