/*
 * Space, Return or Escape calls EnableHelp. On disable, the help button's SimpleObjectMover is
 * fetched again and switched off.
 */
using UnityEngine;

public class WelcomeWindowController : WindowController {

	public SimpleObjectMover helpButtonMover;

	void OnDisable() {
		// This overwrites whatever was assigned to helpButtonMover in the inspector.
		helpButtonMover = GameManager.Instance.helpButton.gameObject.GetComponent<SimpleObjectMover>();
		helpButtonMover.enabled = false;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape)) {
			Continue();
		}
	}

	void Continue() {
		GameManager.Instance.EnableHelp();
	}

}
