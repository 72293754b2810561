/*
 * Holds GameManager's enums and settings helpers together with the throw-record data types.
 * Settings actions send analytics design events tagged with gameStartCount. The window helpers
 * build their controller once from a prefab under centerCameraAnchor and then swap which window is
 * shown. The recording setting is shared by ToggleRecording, IsRecordingEnabled and the
 * MonitorAutomaticRecording coroutine, which can switch it to Off. ReceiveVitamins stores a
 * timestamp together with vrut and vcs, which AreVitaminsReallyReceived later checks against
 * PlayerControl.Calc.
 */
using System.Collections.Generic;
using UnityEngine;
public partial class GameManager : Singleton<GameManager>{
	public enum CompetitionMode{
		None,
		Alone,
		VSOne
	}
	
	public enum CompetitionModeTransition{
		None,
		Started,
		Won,
		Lost
	}
	
	public enum JavelinType{
		BasicJavelin,
		AdvancedJavelin,
		ProJavelin,
		SuperJavelin
	}
	
	public enum RecordingSetting{
		Off
		,
		On
		,
		Automatic
	}
	
	/// <summary>
	/// Automatic and On both go to Off and Off goes to On, so toggling never yields Automatic; the
	/// event name carries the new setting.
	/// </summary>
	public void ToggleRecording(){
		if(recordingSetting == RecordingSetting.Automatic || recordingSetting == RecordingSetting.On)
			recordingSetting = RecordingSetting.Off;
		else
			recordingSetting = RecordingSetting.On;
		GA.API.Design.NewEvent("Settings:Recording:"+recordingSetting, gameStartCount);
	}
	/// <summary>
	/// Automatic counts as enabled, the same as On.
	/// </summary>
	public bool IsRecordingEnabled(){
		return recordingSetting == RecordingSetting.Automatic || recordingSetting == RecordingSetting.On;
		
	}
	
	public bool IsAudioEnabled()
	{
		return this.audioEnabled;
	}
	/// <summary>
	/// Logs the click before leaving the app for a store publisher search; the other store helper
	/// below works the same way.
	/// </summary>
	public void OpenSelsarenGames()
	{
		GA.API.Design.NewEvent("SelsarenGames", gameStartCount);
		Application.OpenURL("market://search?q=pub:Selsaren");
	}
	
	public void OpenValrerexGames()
	{
		GA.API.Design.NewEvent("ValrerexGames", gameStartCount);
		Application.OpenURL("market://search?q=pub:Valrerex");
	}
	/// <summary>
	/// Takes the first run of digits in the OS string, so "iOS 8.1" gives 8. No digits, or a run
	/// too large for an int, logs an error and falls back to the default.
	/// </summary>
	public int GetIosVersion()
	{
		string system = SystemInfo.operatingSystem;
		string version = System.Text.RegularExpressions.Regex.Match(system, @"\d+").ToString();
		if(!string.IsNullOrEmpty(version))
		{
			int iosVersion;
			if(int.TryParse(version, out iosVersion))
				return iosVersion;
			else
				Debug.LogError("GameManager::GetIosVersion - could not parse integer from '"+version+"'");
		}
		else
		{
			Debug.LogError("GameManager::GetIosVersion - could not find first number from OS string");
		}
		return 7;	//current minimum version
	}
	
	/// <summary>
	/// The window is built once on first use, kept inactive and parented under centerCameraAnchor,
	/// and later calls reuse it. Opening it closes an active game menu and hides ads.
	/// </summary>
	public void EnableSettingsWindow()
	{
		if(settingsWindow==null)
		{
			settingsWindow = Instantiate(settingsWindowPrefab) as SettingsWindowController;
			settingsWindow.gameObject.SetActive(false);
			settingsWindow.transform.parent = this.centerCameraAnchor;
		}
		settingsWindow.ActivateWindow();
		if( IsWindowActive(gameMenuWindow) )
			this.gameMenuWindow.DeactivateWindow();
		Singleton<AdManager>.Instance.HideAds();
	}
	
	/// <summary>
	/// Uses the same lazy creation as the settings window; opening it replaces an active settings
	/// window.
	/// </summary>
	public void EnableLanguageWindow()
	{
		GA.API.Design.NewEvent("Settings:LanguageWindow", gameStartCount);
		if(languageWindow==null)
		{
			languageWindow = Instantiate(languageWindowPrefab) as LanguageWindowController;
			languageWindow.gameObject.SetActive(false);
			languageWindow.transform.parent = this.centerCameraAnchor;
		}
		languageWindow.ActivateWindow();
		if( IsWindowActive(settingsWindow) )
			settingsWindow.DeactivateWindow();
	}
	
	/// <summary>
	/// Swaps the game menu button for the restart button; DisableRestartButton only hides restart
	/// and leaves the game menu button as it is.
	/// </summary>
	public void EnableRestartButton()
	{
		gameMenuButton.gameObject.SetActive(false);
		restartButton.gameObject.SetActive(true);
	}
	public void DisableRestartButton()
	{
		restartButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Android only: asks the native main class which landscape side is current and pins the screen
	/// to that side until UnlockScreenRotation restores auto-rotation.
	/// </summary>
	public void LockScreenRotation()
	{
		using( AndroidJavaClass jc = new AndroidJavaClass("com.selsaren.javelin2.JavelinMain"))
		{
			bool orientationRight = jc.CallStatic<bool>("IsOrientationLandscapeRight");
			if(orientationRight)
				Screen.orientation = ScreenOrientation.LandscapeRight;
			else
				Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
	}
	
	public void UnlockScreenRotation()
	{
		Screen.orientation = ScreenOrientation.AutoRotation;
	}
	
	/// <summary>
	/// Always returns false.
	/// </summary>
	public bool IsDebugLogging(){
		return false;
	}
	
	/// <summary>
	/// Watches frame rate during automatic recording and turns recording off once the score reaches
	/// -40. A sample below targetFPS-10 costs 10 points, otherwise the score climbs by 1 up to 10.
	/// From 0, four slow samples in a row (-10, -20, -30, -40) stop it; from the cap of 10 it takes
	/// five.
	/// </summary>
	private System.Collections.IEnumerator MonitorAutomaticRecording(){
		int currentPerformanceScore = 0;
		float targetFPS = Application.targetFrameRate;
		yield return new WaitForSeconds(0.5f);				//wait a bit before starting to collect data
		// The loop ends at the next check once the setting leaves Automatic or recording stops.
		while( recordingSetting == RecordingSetting.Automatic && Everyplay.IsRecording()){
			if( Time.timeScale != 1)			//ignore when in other modes
			{
				yield return true;	//and skip
				continue;
			}
			if( IsAnyMenuActive() )				//ignore when in a menu
			{
				yield return true;	//and skip
				continue;
			}
			if(fpsCounter.readFPS < targetFPS -10)
				currentPerformanceScore-= 10;
			else if (currentPerformanceScore < 10)
				currentPerformanceScore++;
			// Automatic is checked again because the setting may have changed during the previous
			// wait.
			if(currentPerformanceScore <= -40 && recordingSetting == RecordingSetting.Automatic){
				recordingSetting = RecordingSetting.Off;
				StopEveryplayRecording();
			}
			// Waits one fps counter interval between samples.
			yield return new WaitForSeconds(fpsCounter.updateInterval);
		}
		yield break;
	}
	
	/// <summary>
	/// Grants the one-time vitamins bonus. A stored timestamp means the bonus was already given, so
	/// the method only logs and clears the waiting flag.
	/// </summary>
	public void ReceiveVitamins()
	{
		if(!string.IsNullOrEmpty(vitaminsReceived))
		{
			Debug.LogError("GameManager::ReceiveVitamins - tried to receive vitamins while vitamins have been already received at "+vitaminsReceived);
			vitaminsWaiting = false;
			return;
		}
		// With no timestamp yet, Calc over the empty string and vrut must still equal vcs. A
		// mismatch sets xiitor, sends a cheat event and saves without granting anything.
		if(PlayerControl.Calc(vitaminsReceived, vrut)!=vcs)
		{
			xiitor = true;
			GA.API.Design.NewEvent("Cheat:GM:VitaminsReceived", gameStartCount);
			vitaminsWaiting = false;
			SaveLoad.Save ();
		}
		else 
		{
			// Grants 1000 super skill, then stores the date text followed by H:M:S without zero
			// padding, e.g. 9:5:3.
			AddSuperSkillBonus(System.DateTime.Now,1000);	
			vitaminsReceived = FormatAsDate(System.DateTime.Now) + " "+System.DateTime.Now.Hour+":"+System.DateTime.Now.Minute+":"+System.DateTime.Now.Second;
			vrut = Time.time;
			// vcs must be computed after both vitaminsReceived and vrut are set, or
			// AreVitaminsReallyReceived would fail afterwards.
			vcs = PlayerControl.Calc(vitaminsReceived,vrut);
			vitaminsWaiting = false;
			// State is saved before player values refresh and the game resumes from the menu.
			SaveLoad.Save ();
			SetPlayerValues();
			ContinueAfterMenu();
			StartCoroutine(AnimateSuperSkill());
		}
	}
	
	/// <summary>
	/// True only when a timestamp exists and its Calc with vrut still matches vcs.
	/// </summary>
	public bool AreVitaminsReallyReceived()
	{
		if(!string.IsNullOrEmpty(vitaminsReceived) && PlayerControl.Calc(vitaminsReceived, vrut)==vcs)
			return true;
		return false;
	}
	
	public enum SOMEStatus{
		none,
		initializing,
		loggingIn,
		fetchingInfo,
		sendingInfo,
		connectFailed,
		connected,
		fetchingUpdatedInfo,
		sendingUpdatedInfo
	}
	
	public enum ShoeType
	{
		None,
		BasicShoes,
		AdvancedShoes,
		ProShoes,
		SuperShoes
	}
	
	public enum SocialProvider
	{
		None,
		Facebook,
		GooglePlayGames,
		GameCenter
	}
	
	/// <summary>
	/// Numbering starts at 1, so default(ThrowerType) is 0 and matches no member.
	/// </summary>
	public enum ThrowerType
	{
		BasicThrower = 1,
		StrongThrower = 2,
		FastThrower =3
	}
}
/// <summary>
/// Full data captured for one throw; CompetitionThrowRecord keeps a reduced copy of it.
/// </summary>
public class ThrowRecord{
	public GameManager.ThrowerType throwerType;
	public float throwerSuperSkill;
	public float javelinAngle = 0;
	public float aimError=0;
	public Vector2 throwPosition = Vector2.zero;
	public float throwRunSpeed = 0;
	public float weighedAvgRunSpeed = 0;
	public Dictionary<float, Vector2> runSuccessTaps = new Dictionary<float, Vector2>();
	public Vector2 throwJavelinPosition = Vector2.zero;
	public Vector2 throwJavelinVelocity = Vector2.zero;
	public float throwResultDistance = 0;
	public bool wasRageOn = false;
	public bool wasZenOn = false;
}
/// <summary>
/// Compact form of a throw: vectors are reduced to the speed magnitude and the x of the throw
/// position.
/// </summary>
public class CompetitionThrowRecord{
	public float[] tapTimes;	//need to have average as float when linq is not available
	public float jAngle;
	public float jSpeed;
	public float result;
	public float aimError;
	public float throwPosition;
	public bool wasRageOn;
	public bool wasZenOn;
	/// <summary>
	/// Leaves every field at its default, so tapTimes stays null until it is assigned.
	/// </summary>
	public CompetitionThrowRecord(){
	}
	public CompetitionThrowRecord(ThrowRecord throwRecord)
	{
		// Copies only the keys of runSuccessTaps, in the dictionary's enumeration order.
		tapTimes = STools.AsArray<float>(throwRecord.runSuccessTaps.Keys);
		jAngle = throwRecord.javelinAngle;
		jSpeed = throwRecord.throwJavelinVelocity.magnitude;
		result = throwRecord.throwResultDistance;
		aimError = throwRecord.aimError;
		throwPosition = throwRecord.throwPosition.x;
		wasRageOn = throwRecord.wasRageOn;
		wasZenOn = throwRecord.wasZenOn;
	}
	/// <summary>
	/// Converts tap times to whole hundredths and back. Mathf.RoundToInt rounds halves to even, so
	/// 1.234 reads as 123 and 0.125 as 12. Setting 123 gives 1.23, so precision below a hundredth
	/// is lost.
	/// </summary>
	public int[] TapHundredths
	{
		get{
			// Null and empty both read as null, and are set as an empty array.
			if(tapTimes==null || tapTimes.Length==0)
				return null;
			int[] hundredths = new int[tapTimes.Length];
			for(int i=0; i<tapTimes.Length; i++)
				hundredths[i] = Mathf.RoundToInt( tapTimes[i] * 100f);
			return hundredths;
		}
		set{
			if(value==null || value.Length==0)
			{
				tapTimes = new float[0];
				return;
			}
			tapTimes = new float[value.Length];
			for(int i=0; i<value.Length; i++)
				tapTimes[i] = value[i]/100f;
		}
	}
	
}
public class Goodie{
	private string goodieNameKey;
	private float requiredSuperSkill;
	private bool isGoodieEnabled;
}
