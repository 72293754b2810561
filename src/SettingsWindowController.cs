/*
 * Settings window whose handlers forward to GameManager, saving through SaveLoad after the sound
 * and recording toggles. Update rebuilds the visibility of each button group every frame from
 * GameManager's current state, so the window reflects changes made anywhere else. Continue closes
 * it and has GameManager run ContinueAfterMenu after 0.2 seconds.
 */
using UnityEngine;
using Facebook;


public class SettingsWindowController : WindowController {
	public GameObject loginButton;
	public GameObject logoutButton;
	public GameObject enableSoundsButton;
	public GameObject disableSoundsButton;
	
	public GameObject enableRecordingButton;
	public GameObject disableRecordingButton;
	public GameObject notSupportedRecordingButton;
	
	public GameObject restorePurchasesButton;
	public GameObject disabledRestorePurchasesButton;
	
	private Vector3 middleTopButtonPos = new Vector3(0.0f, 4.9f, 0.0f);
	
	void ToggleSounds() {
		Singleton<GameManager>.Instance.ToggleSounds();
		// Saved straight after toggling so the new setting is written at once.
		SaveLoad.Save();
	}
	
	void ToggleRecording() {
		Singleton<GameManager>.Instance.ToggleRecording();
		SaveLoad.Save();
	}
	
	void AdjustControls() {
		Singleton<GameManager>.Instance.StartAdjustControls();
	}

    void ChangeLanguage() {
        Singleton<GameManager>.Instance.EnableLanguageWindow();
    }
	
	void ExitGame() {
		Singleton<GameManager>.Instance.QuitApp();
	}

	void Logout() {
		Singleton<GameManager>.Instance.LogoutPlayer();
	}
	
	void RestorePurchases() {
		Singleton<GameManager>.Instance.iapManager.RestoreTransactions();
	}
	
	void Login() {
		Singleton<GameManager>.Instance.EnableSocialProviderMenu(SocialProviderWindowController.NextWindow.SettingsWindow);
	}
	
	void Update() {
		// Restore is offered only when no vitamins have been received, null or empty; otherwise
		// the disabled copy shows.
		if (Singleton<GameManager>.Instance.vitaminsReceived == null || Singleton<GameManager>.Instance.vitaminsReceived.Length == 0) {
			restorePurchasesButton.SetActive(true);
			disabledRestorePurchasesButton.SetActive(false);
		} else {
			restorePurchasesButton.SetActive(false);
			disabledRestorePurchasesButton.SetActive(true);
		}
		
		// A PlayerId of "Me" is treated as not logged in and shows the login button.
		if (Singleton<GameManager>.Instance.PlayerId == "Me") {
			loginButton.SetActive(true);
			logoutButton.SetActive(false);
		} else {
			loginButton.SetActive(false);
			logoutButton.SetActive(true);
		}
		
		if (Singleton<GameManager>.Instance.IsAudioEnabled()) {
			enableSoundsButton.SetActive(false);
			disableSoundsButton.SetActive(true);
		}
		else {
			enableSoundsButton.SetActive(true);
			disableSoundsButton.SetActive(false);		
		}
		
		// When recording is unsupported only the not-supported button shows; otherwise one of
		// enable or disable shows, matching the current setting.
		if (Everyplay.IsRecordingSupported()) {
			if (Singleton<GameManager>.Instance.IsRecordingEnabled()) {
				enableRecordingButton.SetActive(false);
				disableRecordingButton.SetActive(true);
				notSupportedRecordingButton.SetActive(false);
			}
			else {
				enableRecordingButton.SetActive(true);
				disableRecordingButton.SetActive(false);		
				notSupportedRecordingButton.SetActive(false);		
			}
		} else {
			enableRecordingButton.SetActive(false);
			disableRecordingButton.SetActive(false);		
			notSupportedRecordingButton.SetActive(true);		
		}

        // Space, Return and Escape all take the same path.
        if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
        {
            Continue();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Continue();
        }
	}
	
	public void Continue() {
		DeactivateWindow();
		// Invoke finds ContinueAfterMenu by its string name, so renaming that method is not caught
		// by the compiler.
		Singleton<GameManager>.Instance.Invoke("ContinueAfterMenu", 0.2f);
	}
}
