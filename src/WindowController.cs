/*
 * Base class for windows that slide between inactivatedTargetPosition and activatedTargetPosition
 * with iTween. ActivateWindow and DeactivateWindow set currentOperation and start MoveWindow. When
 * the tween ends, OnMoveWindowComplete deactivates the GameObject if it was sliding out, then
 * resets the operation to none. Subclasses also call MoveWindow directly for their own slides.
 */
using UnityEngine;
using System.Collections;

public class WindowController : MonoBehaviour {

	public enum WindowOperation {
		none,
		activating,
		deactivating
	}

	public Vector3 inactivatedTargetPosition;
	public Vector3 activatedTargetPosition;
	public float moveAnimationTime = 0.5f;

	public WindowOperation currentOperation = WindowOperation.none;

	public IEnumerator MoveWindow(Vector3 fromPoint, Vector3 toPoint, bool windowRemainsActive, float animationTime, bool localCoordinates = true) {

		// Stopping any running tween lets a new move replace one still in progress.
		iTween.Stop(gameObject);

		currentOperation = windowRemainsActive ? WindowOperation.activating : WindowOperation.deactivating;

		yield return true;
		yield return true;

		if (localCoordinates) {
			gameObject.transform.localPosition = fromPoint;
		} else {
			gameObject.transform.position = fromPoint;
		}

		Hashtable moveParams = new Hashtable();
		moveParams.Add("name", "MoveWindow_" + gameObject.name);
		moveParams.Add("position", toPoint);
		moveParams.Add("time", animationTime);
		moveParams.Add("islocal", localCoordinates);
		// iTween calls this method by name on the same GameObject when the tween finishes.
		moveParams.Add("oncomplete", "OnMoveWindowComplete");
		// The tween keeps moving even when Time.timeScale is 0.
		moveParams.Add("ignoretimescale", true);	
		iTween.MoveTo(gameObject, moveParams);
	}

	void OnMoveWindowComplete() {
		if (currentOperation == WindowOperation.deactivating) {
			gameObject.SetActive(false);
		}

		currentOperation = WindowOperation.none;
	}
	
	public void ActivateWindow() {

		// A window that is inactive, or active but not already activating, restarts from the
		// hidden position. This also reverses a slide-out that is in progress.
		if (!gameObject.activeInHierarchy  || (currentOperation != WindowOperation.activating)) {

			// Make sure the widget is in inactive state!
			transform.localPosition = inactivatedTargetPosition;
			// The object must be active before StartCoroutine, because coroutines cannot start on
			// an inactive GameObject.
			gameObject.SetActive(true);
			currentOperation = WindowOperation.activating;

			StartCoroutine(MoveWindow(inactivatedTargetPosition, activatedTargetPosition, true, moveAnimationTime, true));
		}
	}

	public void DeactivateWindow() {
		// Repeated calls while already deactivating, or while inactive, do nothing.
		if (gameObject.activeInHierarchy && (currentOperation != WindowOperation.deactivating)) {
		
			currentOperation = WindowOperation.deactivating;
		
			StartCoroutine(MoveWindow(transform.localPosition, inactivatedTargetPosition, false, moveAnimationTime, true));

		} 
	}
}
