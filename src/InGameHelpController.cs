/*
 * Runs a one-shot tutorial coroutine each time the object is enabled. It waits until GameManager,
 * the player and three named tk2d buttons exist, then steps the help text through aim, run and
 * settings hints as the player's throw phase and position advance. An animated hand alternates
 * between the two run buttons with shortening swipes, and line help visuals switch on as the
 * player nears the start line. Opening any menu cuts the steps short and hides the text.
 */
using UnityEngine;
using System.Collections;

public class InGameHelpController : MonoBehaviour {
	private tk2dUIItem throwButton;
	private tk2dUIItem leftStepButton;
	private tk2dUIItem rightStepButton;
	public tk2dTextMesh helpText;
	public GameObject helpHandPrefab;
	public AudioClip swipeSound;
	private bool delayedHelp = true;

	/// <summary>
	/// Must be set before the object is enabled to affect the initial wait.
	/// </summary>
	public void SetDelayedHelp(bool value) { 
		delayedHelp = value;
	}
	
	void OnEnable() {
		StartCoroutine(HelpRoutine(delayedHelp));
	}
	
	IEnumerator HelpRoutine(bool useHelpDelay) {
		float startTime = Time.time;
		// GameObject.Find runs every frame until each object appears, so the names must match
		// exactly.
		while (GameObject.Find("GameManager") == null) {
			yield return true;
		}
		GameManager gm = Singleton<GameManager>.Instance;
		
		while (gm.player == null) {
			yield return true;
		}
		PlayerControl pc = gm.player;
		
		while (GameObject.Find("RunRightFootButton") == null) {
			yield return true;
		}
		rightStepButton = GameObject.Find("RunRightFootButton").GetComponent<tk2dUIItem>();
		while (GameObject.Find("RunLeftFootButton") == null) {
			yield return true;
		}
		leftStepButton = GameObject.Find("RunLeftFootButton").GetComponent<tk2dUIItem>();
		while (GameObject.Find("ThrowButton") == null) {
			yield return true;
		}
		throwButton = GameObject.Find("ThrowButton").GetComponent<tk2dUIItem>();
		
		// Waits at most 1.2 seconds from enabling, polling every 0.1 seconds, and ends early once
		// the phase leaves Starting.
		if (useHelpDelay) {
			while (Time.time - startTime < 1.2f && pc.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Starting) {
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		helpText.gameObject.SetActive(true);
		helpText.text = STools.GetTextValue("Help_1. Aim");
		GameObject directionPointer = gm.player.GetJavelin().directionPointer;
		directionPointer.SetActive(true);
		// The aim hint stays 2 to 3 seconds, ending early if the phase changes or a menu opens.
		float waitTime = 2f + Random.Range(0f, 1f);
		float waitStartTime = Time.time;
		while (Time.time - waitStartTime < waitTime && pc.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Starting && !gm.IsAnyMenuActive()) {
			yield return true;
		}
		helpText.text = STools.GetTextValue("Help_2. Swipe or tap to run");
		waitTime = 2.5f;
		waitStartTime = Time.time;
		GameObject helpHand = Object.Instantiate(helpHandPrefab) as GameObject;
		helpHand.transform.parent = transform;
		helpHand.transform.position = helpText.transform.position + new Vector3(0f, -5f, 0f);
		float lastSwipeTime = 0f;
		float lastSwipeLength = 0f;
		int handButtonNum = 0;
		// Lasts up to 2.5 seconds, ending early once the player is within 17 units of the start
		// line or a menu opens.
		while (Time.time - waitStartTime < waitTime && pc.transform.position.x < gm.throwStartLine.transform.position.x - 17f && !gm.IsAnyMenuActive()) {
			// For the first 0.2 seconds the swipe length stays 0, so the hand jumps between the
			// buttons each frame with no sound. The first timed swipe lasts 0.8 seconds, and later
			// ones shrink from 0.3 toward 0.1 over the wait: at 1.25 seconds it is 0.3 - 0.5 * 0.2
			// = 0.2.
			if (Time.time - lastSwipeTime > lastSwipeLength) {
				if (Time.time - waitStartTime > 0.2f) {
					if (lastSwipeTime == 0f) {
						lastSwipeLength = 0.8f;
					}
					else {
						lastSwipeLength = 0.3f - (Time.time - waitStartTime) / waitTime * 0.2f;
					}
					lastSwipeTime = Time.time;
				}
				if (handButtonNum == 0) {
					iTween.MoveTo(helpHand, leftStepButton.transform.position - new Vector3(0f,0f,0f), lastSwipeLength);
					if (lastSwipeTime > 0f)
						AudioSource.PlayClipAtPoint(swipeSound, helpHand.transform.position);
					handButtonNum = 1;
				}
				else {
					iTween.MoveTo(helpHand, rightStepButton.transform.position - new Vector3(0f,0f,0f), lastSwipeLength);
					if (lastSwipeTime > 0f)
						AudioSource.PlayClipAtPoint(swipeSound, helpHand.transform.position);
					handButtonNum = 0;
				}
			}
			if (pc.GetCurrentThrowPhase() != PlayerControl.ThrowPhase.Starting && Time.time - waitStartTime > 2.5f) {
				break;
			}
			if (pc.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Throwing) {
				directionPointer.SetActive (false);
				if (Time.time - waitStartTime > 2.5f) {
					break;
				}
			}
			yield return true;
		}
		Object.Destroy(helpHand);
		bool lineVisualizationsEnabled = false;
		// Polls every 75 to 105 milliseconds until the player is within 1 unit of the start line
		// or throws. The visuals switch on once, within 20 units of the start line.
		while (pc.transform.position.x < gm.throwStartLine.transform.position.x - 1f && !gm.IsAnyMenuActive()) {
			yield return new WaitForSeconds(0.075f + Random.Range(0f, 0.03f));
			if (pc.transform.position.x > (gm.throwStartLine.transform.position.x - 20f) && !lineVisualizationsEnabled) {
				gm.throwLine.transform.FindChild("HelpVisualization").gameObject.SetActive(true);
				gm.throwStartLine.transform.FindChild("HelpVisualization").gameObject.SetActive(true);
				gm.throwButtonHelpVisualization.SetActive(true);
				lineVisualizationsEnabled = true;
			}
			if (pc.GetCurrentThrowPhase() != PlayerControl.ThrowPhase.Starting) {
				helpText.text = string.Empty;
				directionPointer.SetActive(false);
			}
			if (pc.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Throwing) {
				break;
			}
		}
		directionPointer.SetActive (false);
		yield return true;
		// The settings hint appears only if the player stopped before the throw line; the text is
		// hidden, cleared and shown again a frame apart before the hint is set.
		if (!gm.IsAnyMenuActive()) {
			if (pc.transform.position.x < gm.throwLine.transform.position.x) {
				waitStartTime = Time.time;
				while (Time.time - waitStartTime < 1f && !gm.IsAnyMenuActive())
					yield return true;
				helpText.gameObject.SetActive(false);
				yield return true;
				helpText.text = string.Empty;
				helpText.gameObject.SetActive(true);
				yield return true;
				helpText.text = STools.GetTextValue("Help_Adjust controls from settings");
			}
		}
		else {
			helpText.gameObject.SetActive(false);
		}
		// Keeps running until a menu opens, then hides the text and ends.
		while (!gm.IsAnyMenuActive()) {
			yield return true;
			if (gm.IsAnyMenuActive())
				helpText.gameObject.SetActive(false);
		}
	}
}
