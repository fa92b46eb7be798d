/*
 * Reads Unity touches each frame and republishes them as static callbacks. Only the finger with
 * fingerId 0 drives the down, up, move, persist and double-tap callbacks and the static touch
 * queries. Separately, handlers registered through OnTouchNDown fire when the touch at the last
 * index begins and the touch count equals their key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputHandler : MonoBehaviour
{
	public static InputHandler instance = null;

	private static Dictionary<int, System.Action> onTouchNDown = new Dictionary<int, System.Action> ();

	private static Vector2 touchStart = new Vector2 ();

	private Touch testTouch;

	private static Touch touchZero;

	private static bool found = false;

	private float currentTouchStart;

	private float lastTouchStart;

	public float doubleTapTime;

	public static Action onTouchDown;

	public static Action onTouchUp;

	public static Action onTouchPersist;

	public static Action onDoubleTap;

	public static Action<Vector2, Vector2> onTouchMove;

	public static Action<Vector2> onTouchMoveDelta;

	private void Awake ()
	{
		InputHandler.instance = this;
	}

	private void Update ()
	{
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch (Input.touchCount - 1);
			if (touch.phase == TouchPhase.Began && onTouchNDown.ContainsKey (Input.touchCount)) {
				onTouchNDown [Input.touchCount] ();
			}
		}

		found = false;
		for (int i = 0; i < Input.touchCount; i++) {
			testTouch = Input.GetTouch (i);
			// touchZero keeps its last value when finger 0 is absent, so GetTouchInfo and
			// GetTouchPos return stale data while IsTouching is false.
			if (testTouch.fingerId == 0) {
				touchZero = testTouch;
				found = true;
				break;
			}
		}
		if (!found) {
			return;
		}


		if (touchZero.phase == TouchPhase.Began) {
			if (onTouchDown != null) {
				onTouchDown ();
			}
			this.lastTouchStart = this.currentTouchStart;
			this.currentTouchStart = Time.time;
			// Two Began events of finger 0 closer than doubleTapTime count as a double tap.
			// onTouchDown has already fired for the second one.
			if (this.currentTouchStart - this.lastTouchStart < this.doubleTapTime) {
				if (onDoubleTap != null) {
					onDoubleTap ();
				}
			}
			touchStart = touchZero.position;
		} else if (touchZero.phase == TouchPhase.Ended || touchZero.phase == TouchPhase.Canceled) {
			if (onTouchUp != null) {
				onTouchUp ();
			}
		} else {
			// Stationary touches reach here too and get only onTouchPersist. Moved ones also get
			// onTouchMove with the Began position.
			if (touchZero.phase == TouchPhase.Moved) {
				if (onTouchMove != null) {
					onTouchMove (touchStart, touchZero.position);
				}
				if (onTouchMoveDelta != null) {
					onTouchMoveDelta (touchZero.deltaPosition);
				}
			}
			if (onTouchPersist != null) {
				onTouchPersist ();
			}
		}
	}

	public static bool IsTouching ()
	{
		return found;
	}

	public static Touch GetTouchInfo ()
	{
		return touchZero;
	}

	public static Vector2 GetTouchPos ()
	{
		return touchZero.position;
	}

	public static void OnTouchNDown (int n, Action func)
	{
		if (!onTouchNDown.ContainsKey (n)) {
			onTouchNDown.Add (n, func);
		} else {
			// Registering again for the same count chains handlers rather than replacing them.
			onTouchNDown [n] = (Action)Delegate.Combine (onTouchNDown [n], func);
		}
	}
}
