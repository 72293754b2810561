/*
 * Freezes game time and saves a double-size screenshot on every left click, overwriting the
 * previous file.
 */
using UnityEngine;

public class SplashScreenSceneController : MonoBehaviour {
	void Start(){
		Time.timeScale = 0;
	}

	void Update(){
		if (Input.GetMouseButtonDown (0)) {
			Application.CaptureScreenshot(Application.persistentDataPath + "/screenshot.png", 2);
		}
	}
}
