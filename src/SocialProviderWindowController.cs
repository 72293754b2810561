/*
 * Login prompt window. After a login call or a cancel, it asks GameManager to open the window
 * chosen by nextWindow and then closes itself.
 */
using UnityEngine;

public class SocialProviderWindowController : WindowController {

	public GameObject facebookLoginButton;
	public GameObject googlePlayGamesLoginButton;
	public GameObject gameCenterLoginButton;
	public NextWindow nextWindow;

	public tk2dTextMesh infoText;

	public enum NextWindow{
		LeaderboardsWindow, SettingsWindow, ResultsWindow, CompetitionWindow
	}

	void OnEnable(){
        // The Game Center button is hidden on every enable.
        gameCenterLoginButton.SetActive(false);
	}

    void Start(){
    	// Info texts longer than 85 characters are shrunk to scale 15 in x and y, with z kept.
    	if (infoText.text.Length > 85) { 
			float s = 15f;
			infoText.scale = new Vector3 (s, s, infoText.scale.z);
		}
    }

    void Update(){
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape)){
            Cancel();
        }
    }

    public void Cancel(){
    	ContinueAfterLogin();
    }

	/// <summary>
	/// Cancel and each login method take this same route, right after the login call returns.
	/// </summary>
	void ContinueAfterLogin(){
		switch(nextWindow){
			case NextWindow.SettingsWindow:
				GameManager.Instance.ContinueAfterMenu();
				break;
			case NextWindow.LeaderboardsWindow:
				GameManager.Instance.EnableLeaderboardsWindow();
				break;
			case NextWindow.ResultsWindow:
                GameManager.Instance.EnableResultWindowAfterLogin();
                break;
            case NextWindow.CompetitionWindow:
                GameManager.Instance.EnableCompetitionWindow();
                break;
		}

		DeactivateWindow();
	}

	void LoginFacebook(){
        GameManager.Instance.LoginFacebook();
		ContinueAfterLogin();
	}

	void LoginGooglePlayGames(){
		GameManager.Instance.LoginGooglePlayGames();
		ContinueAfterLogin();
	}

    void LoginGameCenter(){
        GameManager.Instance.LoginGameCenter();
        ContinueAfterLogin();
    }
}
