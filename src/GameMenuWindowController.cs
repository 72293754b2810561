/*
 * Game menu window whose handlers each forward one button to GameManager, and whose keyboard
 * shortcuts close the window and resume play.
 */
using UnityEngine;

public class GameMenuWindowController : WindowController {
	
	private void Settings(){
		Singleton<GameManager>.Instance.EnableSettingsWindow();
	}
	
	private void SelsarenGames(){
		Singleton<GameManager>.Instance.OpenSelsarenGames();
	}
	
	private void ValrerexGames(){
		Singleton<GameManager>.Instance.OpenValrerexGames();
	}

	private void AdjustControls(){
		Singleton<GameManager>.Instance.StartAdjustControls();
	}
	
	private void GameInfo(){
		Singleton<GameManager>.Instance.EnableGameInfoWindow();
	}
	
	private void ExitGame(){
		Singleton<GameManager>.Instance.QuitApp();
	}
	
	private void Logout(){
		Singleton<GameManager>.Instance.LogoutPlayer();
	}
	
	/// <summary>
	/// Space, Return and Escape all resume the game.
	/// </summary>
	private void Update(){
		if(Input.GetKeyDown(KeyCode.Space) ||Input.GetKeyDown(KeyCode.Return))
			Continue();
		if(Input.GetKeyDown(KeyCode.Escape))
			Continue();
	}
	public void Continue(){
		this.DeactivateWindow();
		// ContinueAfterMenu is called by name after 0.2 s, so renaming that GameManager method
		// would stop the resume.
		Singleton<GameManager>.Instance.Invoke("ContinueAfterMenu",.2f);
	}
}
