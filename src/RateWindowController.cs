using UnityEngine;

/// <summary>
/// Asks the player to rate the game. Rate opens the store page and is not asked again; Later
/// keeps askRating, so a later game start asks again. Both go on to the next throw.
/// </summary>
public class RateWindowController : WindowController {

	void Rate() {
		GameManager.Instance.OpenRating();
		GameManager.Instance.askRating = false;
		SaveLoad.Save();
		Later();
	}

	void Later() {
		DeactivateWindow();
		GameManager.Instance.RestartNow();
	}
}
