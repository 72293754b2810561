/*
 * Plays an automated tutorial each time the object is enabled. One coroutine steps through
 * numbered help texts, moves a hand sprite back and forth between the step buttons, waits for a
 * good javelin angle, and then drives the player itself with simulated alternating step presses
 * and a held throw press. SetSkipPressed cuts the current timed wait phase short.
 */
using UnityEngine;
using System.Collections;

public class HelpController : MonoBehaviour {

	tk2dUIItem throwButton;
	tk2dUIItem leftStepButton;
	tk2dUIItem rightStepButton;
	public tk2dTextMesh helpText;
	
	public GameObject helpHandPrefab;
	
	/// <summary>
	/// Set by SetSkipPressed and cleared before each phase, so a skip ends only the phase in which
	/// it is pressed.
	/// </summary>
	bool skipPressed = false;
	
	public void SetSkipPressed () {
		skipPressed = true;
	}
	
	void OnEnable () {
		StartCoroutine(HelpRoutine());
	}
	
	IEnumerator HelpRoutine () {
		
		// Waits a moment before looking up the buttons by name; GameObject.Find only finds active
		// objects.
		yield return new WaitForSeconds(0.1f);
		
		GameManager gm = GameManager.Instance;
		PlayerControl playerControl = gm.player;
		
		rightStepButton = GameObject.Find ("RunRightFootButton").GetComponent<tk2dUIItem>();
		leftStepButton = GameObject.Find ("RunLeftFootButton").GetComponent<tk2dUIItem>();
		throwButton = GameObject.Find ("ThrowButton").GetComponent<tk2dUIItem>();
		
		helpText.text = "1. Wait for a good javelin angle";
		gm.player.GetJavelin().directionPointer.SetActive(true);
		
		float waitTime = 3.0f + UnityEngine.Random.Range(0f,1f);
		float waitStartTime = Time.time;
		skipPressed = false;
		while (Time.time - waitStartTime < waitTime && !skipPressed) {
			yield return true;
		}
		
		skipPressed = false;
		
		helpText.text = "2. Swipe between step buttons fast";
		bool textChanged = false;
		
		waitTime = 3.5f;
		waitStartTime = Time.time;
		skipPressed = false;
		
		GameObject helpHand = Instantiate(helpHandPrefab) as GameObject;
		helpHand.transform.parent = transform;
		helpHand.transform.position = helpText.transform.position + new Vector3(0,-5f,0);
		
		float lastSwipeTime = 0;
		float lastSwipeLength = 0;
		int handButtonNum = 0;
		while (Time.time - waitStartTime < waitTime && !skipPressed) {
			// Starts a new hand move once the previous one has had its time. The first move after
			// 0.2 seconds takes 0.8 seconds, and later ones shrink from 0.3 toward 0.1 as the
			// phase runs. Example: 1.75 seconds into a 3.5 second phase gives 0.3 - 0.5*0.2 = 0.2
			// seconds.
			if (Time.time - lastSwipeTime > lastSwipeLength) {
				if (Time.time - waitStartTime > 0.2f) {
					if (lastSwipeTime == 0) {
						lastSwipeLength = 0.8f;
					} else {
						lastSwipeLength = 0.3f - (Time.time - waitStartTime) / waitTime * 0.2f;
					}
					
					lastSwipeTime = Time.time;
				}
				
				if (handButtonNum == 0) {
					iTween.MoveTo(helpHand, leftStepButton.transform.position, lastSwipeLength);
					handButtonNum = 1;
				} else {
					iTween.MoveTo(helpHand, rightStepButton.transform.position, lastSwipeLength);
					handButtonNum = 0;
				}
			}
			
			yield return true;
		}
		
		skipPressed = false;
		
		Destroy(helpHand);
		
		//wait until around 45 degrees
		while(Mathf.Abs(playerControl.javelin.transform.eulerAngles.z - 45) > 10f && Time.time - waitStartTime < waitTime + 1.5f) {
			yield return true;
		}
		
		
		
		gm.player.GetJavelin().directionPointer.SetActive(false);

		bool lineVisualizationsEnabled = false;
		int buttonNum = 0;
		// Runs the player by pressing the player's right and left step buttons in turn, each press
		// held 75–105 ms after a pause of the same range, until the player is within one unit of
		// the throw start line.
		while (playerControl.transform.position.x < gm.throwStartLine.transform.position.x - 1.0f) {
			//changeFootForwardDelay
			yield return new WaitForSeconds(0.075f + UnityEngine.Random.Range(0f,0.03f));
			//start changeFootForwardRoutine()
			tk2dUIItem buttonToPress = playerControl.rightStepButton;
			if (buttonNum == 0) {
				buttonNum = 1;
			} else {
				buttonToPress = playerControl.leftStepButton;
				buttonNum = 0;
			}
			yield return StartCoroutine(SimulateButtonPress(buttonToPress, 0.075f + UnityEngine.Random.Range(0f,0.03f)));
			// end changeFootForwardRoutine()
			if (playerControl.transform.position.x > gm.throwStartLine.transform.position.x - 13) {
				if (!lineVisualizationsEnabled) {
					gm.throwLine.transform.FindChild("HelpVisualization").gameObject.SetActive(true);
					gm.throwStartLine.transform.FindChild("HelpVisualization").gameObject.SetActive(true);
					lineVisualizationsEnabled = true;
				}
			}
			
			if (playerControl.transform.position.x > gm.throwStartLine.transform.position.x - 9 && !textChanged) {
				helpText.text = "3. Press throw button at the first line";
			}
		}
		
		yield return new WaitForSeconds(0.03f);
		// Holds the throw button for one second before the last instruction appears.
		yield return StartCoroutine(SimulateButtonPress(throwButton,1f));
		helpText.text = "4. Release throw button before the red line";
		
		yield return new WaitForSeconds(2f);
		
		gm.throwLine.transform.FindChild("HelpVisualization").gameObject.SetActive(false);
		gm.throwStartLine.transform.FindChild("HelpVisualization").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Gives the button a Began touch at its own screen position, with finger id -1, then releases
	/// it after pressTime unless simulateRelease is false.
	/// </summary>
	IEnumerator SimulateButtonPress (tk2dUIItem button, float pressTime, bool simulateRelease = true) {
		button.Press(new tk2dUITouch(TouchPhase.Began, -1, (Vector2)Camera.main.WorldToScreenPoint(button.transform.position), Vector2.zero, 0f));
		yield return new WaitForSeconds(pressTime);
		if (simulateRelease) {
			button.Release();
		}
	}
}
