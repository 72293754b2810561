/*
 * Turns Unity touch input into per-finger gestures and reports them to registered callbacks. Each
 * frame, Update wraps every Touch in a MyTouch and routes it by phase. Began creates a GestureInfo
 * keyed by finger id and fires press handlers. Moved and Stationary refresh that gesture, and
 * Moved may also fire move handlers. Ended fires tap, move and release handlers and then drops the
 * gesture. Distances are compared in pixels against tapMoveLimit, which Start derives from a
 * millimetre setting through the static DPI and PixelsToMillimeters values.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchScreenGestureReader : MonoBehaviour {

	public bool emulateTouchFromMouse = true;

	/// <summary>
	/// This is read only in Start, so changing it afterwards leaves tapMoveLimit unchanged.
	/// </summary>
	public float tapMoveLimitInMM = 3;
	private float tapMoveLimit;

	/// <summary>
	/// Computed lazily, with zero meaning not yet computed.
	/// </summary>
	private static float pixelsToMillimeters;

	private static float dpi = 0;

	/// <summary>
	/// Holds one gesture per finger id, and only for fingers currently being tracked.
	/// </summary>
	private Dictionary<int, GestureInfo> activeGestures = new Dictionary<int, GestureInfo>();

	private float lastGestureCleanUpTime;

	private List<PressHandler> pressHandlers = new List<PressHandler>();
	private List<MoveHandler> moveHandlers = new List<MoveHandler>();
	private List<TapHandler> tapHandlers = new List<TapHandler>();
	private List<ReleaseHandler> releaseHandlers = new List<ReleaseHandler>();


	public float singleTapTimeLimit = 0.2f;
	public float doubleTapTimeLimit = 0.25f;


	public float inactiveGestureKeepTime = 3f;
	public float gestureCleanupInterval = 0.5f;

	/// <summary>
	/// Handlers run in registration order, and none can be removed once registered.
	/// </summary>
	public delegate void PressHandler(int fingerId, GestureInfo gestureInfo);
	public delegate void MoveHandler(int fingerId, GestureInfo gestureInfo);
	public delegate void ReleaseHandler(int fingerId, GestureInfo gestureInfo);
	public delegate void TapHandler(int fingerId, int tapCount, GestureInfo gestureInfo);

	public void RegisterPressHandler(PressHandler handler) {
		pressHandlers.Add(handler);
	}

	public void RegisterReleaseHandler(ReleaseHandler handler) {
		releaseHandlers.Add(handler);
	}

	public void RegisterMoveHandler(MoveHandler handler) {
		moveHandlers.Add(handler);
	}

	public void RegisterTapHandler(TapHandler handler) {
		tapHandlers.Add(handler);
	}



	public static float DPI {
		get {
			// Screen.dpi reports 0 when the platform cannot tell. The fixed fallback stops
			// PixelsToMillimeters from dividing by zero.
			if (dpi == 0) {
				dpi = Screen.dpi;
				if (dpi == 0) {
					dpi = 219f;
				}
			}
			return dpi;
		}
	}



	public static float PixelsToMillimeters {
		get {
			if (pixelsToMillimeters == 0) {
				// Millimetres per pixel: multiplying a pixel distance by it gives millimetres. At
				// 219 dpi: 25.4 / 219 ≈ 0.116 mm per pixel.
				pixelsToMillimeters = 25.4f / DPI;
			}
			return pixelsToMillimeters;
		}
	}

	void Start() {
	    // Divides millimetres by mm-per-pixel. With the 3 mm default at 219 dpi this gives
	    // about 26 pixels, which is compared against pixel distances below.
	    tapMoveLimit = tapMoveLimitInMM / PixelsToMillimeters;
	}

	void Update() {

		foreach (Touch touch in Input.touches) {
			MyTouch myTouch = new MyTouch(touch);
			switch (myTouch.phase) {
				case TouchPhase.Began:
					// A second Began for a finger id already being tracked is ignored, so the
					// existing gesture is kept.
					if (!activeGestures.ContainsKey(myTouch.fingerId)) {

						GestureInfo gestureInfo = new GestureInfo();
						// The gesture holds its first touch before press handlers see it, so
						// FirstTouch and LastTouch are already set.
						gestureInfo.AddTouch(myTouch);
						activeGestures.Add(myTouch.fingerId, gestureInfo);

						HandleTouchPressed(myTouch, gestureInfo);
					}
					break;
				case TouchPhase.Moved:
					HandleMove(myTouch);

					break;
				case TouchPhase.Stationary:
					HandleStationary(myTouch);

					break;
				case TouchPhase.Ended:
					HandleTouchEnded(myTouch);

					break;
				// A canceled touch is dropped at once, so the finger id can begin a new gesture.
				case TouchPhase.Canceled:
					HandleTouchCanceled(myTouch);
					break;
			}
		}


		if ((Time.realtimeSinceStartup - lastGestureCleanUpTime) > gestureCleanupInterval) {
			CleanupGestures();
		}

	}

	void OnEnable() {
		// Gestures of fingers held while disabled are forgotten. Their later Moved and Ended
		// reports are ignored because each handler checks ContainsKey.
		activeGestures.Clear();
	}

	/// <summary>
	/// Drops gestures whose finger has reported nothing for inactiveGestureKeepTime. This covers
	/// fingers that never deliver Ended.
	/// </summary>
	void CleanupGestures() {
		float removeTimeLimit = Time.realtimeSinceStartup - inactiveGestureKeepTime;

		List<int> toBeRemoved = null;
		foreach(KeyValuePair<int, GestureInfo> kvp in activeGestures) {
			// Example: keep time 3 s and current time 10 s give a limit of 7 s, so a gesture last
			// refreshed at 6.5 s is removed.
			if (kvp.Value.LastTouch.realtime < removeTimeLimit) {
				if (toBeRemoved == null) {
					toBeRemoved = new List<int>();
				}

				toBeRemoved.Add(kvp.Key);
			}
		}

		// Removal happens after the loop because changing a Dictionary while enumerating it
		// throws.
		if (toBeRemoved != null) {

			foreach (int removeFingerId in toBeRemoved) {
				activeGestures.Remove(removeFingerId);
			}
		}
	}

	#region Gesture Handling

	void HandleTouchPressed(MyTouch touch, GestureInfo gesture) {
		foreach (PressHandler pressHandler in pressHandlers) {
			pressHandler(touch.fingerId, gesture);
		}
	}

	void HandleMove(MyTouch touch) {
		if (!activeGestures.ContainsKey(touch.fingerId)) {
			return;
		}

		GestureInfo gestureInfo = activeGestures[touch.fingerId];
		// This refreshes the realtime of the currently stored touch before the movement test.
		HandleStationary(touch);
		// Once a gesture is a move, every later Moved report counts. Otherwise either this frame's
		// delta or the distance from the last accepted touch must exceed the limit. Rejected
		// reports are not stored, so slow drift adds up: with a 26 px limit and three 10 px steps,
		// the third step is 30 px from the stored touch and becomes a move.
		if (gestureInfo.isMoveGesture
			|| touch.deltaPosition.magnitude > tapMoveLimit
			|| (gestureInfo.LastTouch.position - touch.position).magnitude > tapMoveLimit) {

			gestureInfo.isMoveGesture = true;
			gestureInfo.AddTouch(touch);
			gestureInfo.moveCount++;

			foreach (MoveHandler moveHandler in moveHandlers) {
				moveHandler(touch.fingerId, gestureInfo);
			}
		}
	}

	/// <summary>
	/// A finger that is still down keeps its gesture: the last stored touch takes this report's time.
	/// </summary>
	void HandleStationary(MyTouch touch) {
		if (activeGestures.ContainsKey(touch.fingerId)) {
			activeGestures[touch.fingerId].LastTouch.realtime = touch.realtime;
		}
	}

	void HandleTouchEnded(MyTouch touch) {
		if (!activeGestures.ContainsKey(touch.fingerId)) {
			return;
		}

		GestureInfo gestureInfo = activeGestures[touch.fingerId];
		// Adding the Ended touch fixes endTime and makes the total delta run from the first touch
		// to the release point.
		gestureInfo.AddTouch(touch);

		Vector2 positionDelta = gestureInfo.GetTotalDeltaPosition();
		float positionDeltaMagnitude = positionDelta.magnitude;

		// Taps rely on Unity's tapCount rather than on distance, so a single release can fire both
		// tap and move handlers.
		if (touch.tapCount > 0) {
			foreach (TapHandler tapHandler in tapHandlers) {
				tapHandler(touch.fingerId, touch.tapCount, gestureInfo);
			}
		} 
		// Move handlers fire again on release whenever the total displacement exceeds the limit,
		// even if they already fired during Moved.
		if (positionDeltaMagnitude > tapMoveLimit) {
			foreach (MoveHandler moveHandler in moveHandlers) {
				moveHandler(touch.fingerId, gestureInfo);
			}
		}

		foreach (ReleaseHandler releaseHandler in releaseHandlers) {
			releaseHandler(touch.fingerId, gestureInfo);
		}

		// The gesture is removed last, so release handlers can still find it in ActiveGestures.
		activeGestures.Remove(touch.fingerId);
	}

	void HandleTouchCanceled(MyTouch touch) {
		if (!activeGestures.ContainsKey(touch.fingerId)) {
			return;
		}

		activeGestures.Remove(touch.fingerId);
	}


	#endregion

	public float GetTapMoveLimit() {
		return tapMoveLimit;
	}

	public Dictionary<int, GestureInfo> ActiveGestures {
		get {
			// Returns the live dictionary itself, so callers that edit it change the reader's
			// tracking.
			return activeGestures;
		}
	}
}
