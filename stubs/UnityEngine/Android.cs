// Stand-in for the engine's Android bridge (JNI). It answers the Java classes that the game names:
// java.util.Locale gives this machine's region; the game's own Java side (ads, screen orientation,
// sharing) logs each call with its arguments and keeps the state it reports back.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		static bool interstitialShown;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		void Report(string method, object[] args)
		{
			Debug.Log("Android " + className + "." + method + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a)) + ")");
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (FieldType)(object)new AndroidJavaObject("android.app.Activity");
			throw new InvalidOperationException("No Java field " + className + "." + fieldName);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			if (className == "java.util.Locale" && methodName == "getCountry")
			{
				string culture = CultureInfo.CurrentUICulture.Name;
				return (ReturnType)(object)(culture.Contains('-') ? new RegionInfo(culture).TwoLetterISORegionName : "");
			}
			throw new InvalidOperationException("No Java method " + className + "." + methodName);
		}

		/// <summary>
		/// Any method name is accepted and only logged, with no Java call; Unity calls the Java
		/// method and raises an AndroidJavaException when it does not exist.
		/// </summary>
		public void Call(string methodName, params object[] args) { Report(methodName, args); }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			if (className == "java.util.Locale" && methodName == "getDefault")
				return (ReturnType)(object)new AndroidJavaObject("java.util.Locale");
			if (className == "com.selsaren.javelin2.JavelinMain" && methodName == "IsInterstitialAdDisplayed")
			{
				Report(methodName, args);
				return (ReturnType)(object)interstitialShown;
			}
			if (className == "com.selsaren.javelin2.JavelinMain" && methodName == "IsOrientationLandscapeRight")
				return (ReturnType)(object)(Screen.orientation != ScreenOrientation.LandscapeLeft);
			throw new InvalidOperationException("No Java method " + className + "." + methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "ShowInterstitialAd") interstitialShown = true;
			Report(methodName, args);
		}

		/// <summary>
		/// Frees nothing, unlike Unity, which releases the Java object reference here.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
