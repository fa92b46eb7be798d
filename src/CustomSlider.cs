/*
 * Turns horizontal mouse or touch drags into whole-step rotations of the player. Update measures
 * the drag, picks one of two sensitivity tiers by how far the pointer has travelled from the press
 * point, and divides the movement by the derived pixel step. Each time the rounded step count
 * changes, it calls Player.RotateConstant and moves the reference point. The static OnTouchDown
 * and OnTouchRelease report presses made outside UI, and releases.
 */
using UnityEngine;

public class CustomSlider : MonoBehaviour 
{
	private Vector3 oldPos;
	private Vector3 touchDownPos;
	/// <summary>
	/// Last rounded step count sent to the player, so the same count is not sent twice in a row.
	/// </summary>
	private int oldDiff;
	private float actualSensitivity;

	public static System.Action OnTouchDown;
	public static System.Action OnTouchRelease;

	[Header("Controller Sensitivity")]
	[Range(1f, 5f)] public float controllerSensitivity = 2.25f;
	[Range(1f, 5f)] public float secondTeirSensitivity = 3.0f;

	/// <summary>
	/// Starts at 0, which lies outside the 1 to 5 tier range, so the first CalculateSensitivty call
	/// always computes.
	/// </summary>
	float previousSensitivity;
	/// <summary>
	/// Screens narrower than the reference give a value above 1: a 720-pixel-wide screen gives 1080
	/// / 720 = 1.5.
	/// </summary>
	public float lowEndMultiplier = 1.0f;

	//Resolution used for current sensitivity
	float referenceScreen = 1080.0f;

	void Awake()
	{
		CalulateLowEndSensitivity();
	}

	private void OnEnable()
	{
		CalculateSensitivty(controllerSensitivity);
	}

	void Update() 
	{
		if (Input.GetMouseButtonDown(0))
		{
			touchDownPos = Input.mousePosition;
			oldPos = Input.mousePosition;

			//Regular category input checks
			if (Extensions.IsPointerOverUI() == false)
				OnTouchDown.Invoke();
		}	

		if (Input.GetMouseButton(0))
		{
			float diff = Input.mousePosition.x - oldPos.x;

			// Within 200 pixels of the press point the first tier is used; beyond that the second
			// tier applies.
			if (Mathf.Abs(Input.mousePosition.x - touchDownPos.x) < 200)
			{
				CalculateSensitivty(controllerSensitivity);
			}
			else
			{
				CalculateSensitivty(secondTeirSensitivity);
			}

			// For example, tier 2.25 on a 1080-wide screen with a remote multiplier of 1 gives a
			// step of 2.85 pixels, so a 6-pixel move rounds to 2 steps.
			int roundDifference = Mathf.RoundToInt(diff/actualSensitivity);
			if (roundDifference != oldDiff)
			{
				UpdateMouseValue(roundDifference);
				oldDiff = roundDifference;
				oldPos = Input.mousePosition;
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			OnTouchRelease.Invoke();
		}
	}

	void CalculateSensitivty(float _tierSensitivity)
	{
		//Avoid recalculation 
		if(previousSensitivity == _tierSensitivity)
		{
			return;
		}

		// A higher tier gives a smaller step and so faster rotation: 5 gives 0.1 pixels and 1
		// gives 4.1; with a low-end multiplier of 1.5, the 2.85 step becomes 1.9.
		actualSensitivity = 5.1f - _tierSensitivity; 
		actualSensitivity /= lowEndMultiplier;

		//External multiplier will override low end multiplier
		actualSensitivity /= DesignManager.remoteSensitivityMultiplier;

		//Memo
		previousSensitivity = _tierSensitivity;
	}

	void UpdateMouseValue(int _diff)
	{
		Player.Instance.RotateConstant(_diff);		
	}

	void CalulateLowEndSensitivity()
	{
		lowEndMultiplier = referenceScreen / Screen.width;
	}
}
