/*
 * Continue, also bound to Escape, calls ReceiveVitamins and then slides the window out.
 */
using UnityEngine;

public class VitaminsReceivedWindowController : WindowController {

	public void Continue() {
		GameManager.Instance.ReceiveVitamins();
		DeactivateWindow();
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Continue();
		}
	}
}
