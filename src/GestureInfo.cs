/*
 * Tracks one finger's gesture from a series of touch snapshots. GestureInfo keeps the first,
 * previous and latest MyTouch along with start and end times, and derives pixel and millimetre
 * displacement and duration from them. MyTouch copies a Unity Touch into mutable fields and stamps
 * it with the real time of capture, so its time can be refreshed later.
 */
using UnityEngine;

public class GestureInfo {

	private float startTime;
	private float? endTime = null;

	private bool firstTouchSet = false;
	private MyTouch firstTouch;
	private MyTouch previousTouch;
	private MyTouch lastTouch;


	public bool isMoveGesture = false;
	public int moveCount = 0;

	public GestureInfo() {
	}

	public void AddTouch(Touch touch) {
		AddTouch(new MyTouch(touch));
	}

	/// <summary>
	/// The first call sets both FirstTouch and PreviousTouch to the same touch, so the latest delta
	/// starts at zero. Each later call moves the old LastTouch into PreviousTouch.
	/// </summary>
	public void AddTouch(MyTouch touch) {

		if (!firstTouchSet) {
			firstTouch = touch;
			previousTouch = touch;
			startTime = Time.realtimeSinceStartup;
			firstTouchSet = true;
		} else {
			previousTouch = lastTouch;
		}

		// endTime is set only by an Ended touch, which freezes the value of GetTotalDeltaTime.
		if (touch.phase == TouchPhase.Ended) {
			endTime = Time.realtimeSinceStartup;
		} 

		lastTouch = touch;

	}

	public MyTouch FirstTouch { get { return firstTouch; } }
	public MyTouch PreviousTouch { get { return previousTouch; } }
	public MyTouch LastTouch { get { return lastTouch; } }

	/// <summary>
	/// AddTouch must have been called at least once, or the stored touches are null.
	/// </summary>
	public Vector2 GetLatestDeltaPosition() {
		return lastTouch.position - previousTouch.position;
	}

	public Vector2 GetTotalDeltaPosition() {
		return lastTouch.position - firstTouch.position;
	}

	/// <summary>
	/// Example: a 100 px displacement at 219 dpi gives 100 × (25.4 / 219), about 11.6 mm.
	/// </summary>
	public Vector2 GetTotalDeltaPositionMM() {
		return GetTotalDeltaPosition() * TouchScreenGestureReader.PixelsToMillimeters;
	}

	public float GetTotalDeltaTime() {
		if (endTime != null) {
			return endTime.Value - startTime;
		}
		// Before an Ended touch arrives, the duration keeps growing with the current time.
		return (Time.realtimeSinceStartup - startTime);
	}
}

public class MyTouch {

	public Vector2 deltaPosition;
	public float deltaTime;
	public int fingerId;
	public TouchPhase phase;
	public Vector2 position;
	public Vector2 rawPosition;
	public int tapCount;
	public float realtime;

	public MyTouch() {
		realtime = Time.realtimeSinceStartup;
	}

	public MyTouch(Touch touch) {
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
		fingerId = touch.fingerId;
		phase = touch.phase;
		position = touch.position;
		rawPosition = touch.rawPosition;
		tapCount = touch.tapCount;
		realtime = Time.realtimeSinceStartup;
	}
}
