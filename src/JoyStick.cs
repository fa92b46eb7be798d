/*
 * Draws a floating thumbstick where finger 0 goes down and turns the drag into an axis of
 * magnitude at most 1, broadcast through OnAxisChange. Start hooks the InputHandler callbacks and
 * then hides the object, so it must be active at load for the hooks to exist. EnableThumbstick
 * places the base, UpdateJoystick moves the knob and sends the axis, and DisableThumbstick hides
 * it and sends zero.
 */
using UnityEngine;

public class JoyStick : MonoBehaviour
{
	public delegate void AxisChange (Vector2 axis);

	public static JoyStick instance;

	[SerializeField]
	private RectTransform foregroundJoystick;

	[SerializeField]
	[Range(0, 5f)] private float maxRangeFromCentre;

	[SerializeField]
	[Range(0f, 1f)] private float maxScreenPos;

	private RectTransform m_trans;

	private Vector2 screenRes;

	private Vector2 movementRect;

	private Vector2 thumbstickAnchor;

	private Vector2 foreGroundThumbstickAnchor;

	private Vector2 realAxis = new Vector2 ();

	public static AxisChange OnAxisChange;

	private Vector2 touchStart;

	private void Awake ()
	{
		JoyStick.instance = this;
	}

	private void Start ()
	{
		this.m_trans = base.GetComponent<RectTransform> ();
		// Screen size is read once here, so anchors assume the resolution at start.
		this.screenRes.x = Screen.width;
		this.screenRes.y = Screen.height;
		InputHandler.onTouchMove += this.UpdateJoystick;
		InputHandler.onTouchUp += DisableThumbstick;
		InputHandler.onTouchDown += EnableThumbstick;
		base.gameObject.SetActive (false);
		Vector2 rect = this.foregroundJoystick.parent.GetComponent<RectTransform> ().rect.size;
		// Half the knob's parent size is the drag, in pixels, that maps to a knob offset of 1.
		this.movementRect = rect * 0.5f;
	}

	public void ForceFoystickValue (Vector2 dir)
	{
		// UpdateJoystick measures from this stored origin rather than its startPos argument, so
		// the shift holds for later moves until the next touch down resets it.
		this.touchStart -= IcyUtils.ScaleVec (dir, this.screenRes) * 0.5f;
	}

	private void UpdateJoystick (Vector2 startPos, Vector2 currentPos)
	{
		this.thumbstickAnchor.x = this.touchStart.x / this.screenRes.x;
		this.thumbstickAnchor.y = this.touchStart.y / this.screenRes.y;
		// Touches that began in the top maxScreenPos fraction of the screen hide the stick and
		// send no axis.
		if (this.thumbstickAnchor.y > 1f - this.maxScreenPos) {
			base.gameObject.SetActive (false);
			return;
		}
		this.foreGroundThumbstickAnchor.x = (currentPos.x - this.touchStart.x) / this.movementRect.x;
		this.foreGroundThumbstickAnchor.y = (currentPos.y - this.touchStart.y) / this.movementRect.y;
		// Example: with a 200-pixel parent (movementRect 100) and maxRangeFromCentre 1, a
		// 150-pixel drag right gives 1.5. That is clamped to 1 and yields axis (1, 0). The +0.5
		// below turns the offset into an anchor about the parent's centre.
		this.foreGroundThumbstickAnchor = Vector2.ClampMagnitude (this.foreGroundThumbstickAnchor, maxRangeFromCentre);
		this.realAxis = this.foreGroundThumbstickAnchor / maxRangeFromCentre;
		this.foreGroundThumbstickAnchor.x = this.foreGroundThumbstickAnchor.x + 0.5f;
		this.foreGroundThumbstickAnchor.y = this.foreGroundThumbstickAnchor.y + 0.5f;
		this.m_trans.anchorMin = this.thumbstickAnchor;
		this.m_trans.anchorMax = this.thumbstickAnchor;
		this.foregroundJoystick.anchorMin = this.foreGroundThumbstickAnchor;
		this.foregroundJoystick.anchorMax = this.foreGroundThumbstickAnchor;
		if (JoyStick.OnAxisChange != null) {
			JoyStick.OnAxisChange (this.realAxis);
		}
	}

	private void DisableThumbstick ()
	{
		base.gameObject.SetActive (false);
		this.realAxis.x = 0f;
		this.realAxis.y = 0f;
		if (JoyStick.OnAxisChange != null) {
			JoyStick.OnAxisChange (this.realAxis);
		}
	}

	private void EnableThumbstick ()
	{
		base.gameObject.SetActive (true);
		this.touchStart = InputHandler.GetTouchPos ();
		this.thumbstickAnchor.x = this.touchStart.x / this.screenRes.x;
		this.thumbstickAnchor.y = this.touchStart.y / this.screenRes.y;
		this.foreGroundThumbstickAnchor.x = 0.5f;
		this.foreGroundThumbstickAnchor.y = 0.5f;
		this.realAxis = this.foreGroundThumbstickAnchor / maxRangeFromCentre;
		this.m_trans.anchorMin = this.thumbstickAnchor;
		this.m_trans.anchorMax = this.thumbstickAnchor;
		this.foregroundJoystick.anchorMin = new Vector2 (0.5f, 0.5f);
		this.foregroundJoystick.anchorMax = new Vector2 (0.5f, 0.5f);
	}
}
