/*
 * Moves a coin out to a target point along a curved height, then pulls it towards the player.
 * Update runs GoToTargetPos until the coin is within 0.1 of the target, then switches for good to
 * TrackToPlayer. SetTargetPos must be called first so initialDistance is set.
 */
using UnityEngine;

public class CoinLogic : MonoBehaviour
{
	[HideInInspector]
	public Vector3 targetPos = Vector3.zero;

	private bool isTracking;

	[Header("Animator")]
	public Animator controller;

	[Header("Burst Curve")]
	public AnimationCurve curve;

	private float initialDistance;

	private void Update ()
	{
		if (!this.isTracking) {
			this.GoToTargetPos ();
		}
		else {
			this.TrackToPlayer ();
		}
	}

	public void TrackToPlayer ()
	{
		base.transform.position = Vector3.MoveTowards (base.transform.position, Player.Instance.GetNodePositon (), Time.deltaTime * 8f );
	}

	private void GoToTargetPos ()
	{
		base.transform.position = Vector3.MoveTowards (base.transform.position, this.targetPos, Time.deltaTime * 5f);
		Vector3 vec = base.transform.position;
		vec.y = 0f;
		float distance = Vector3.Distance(vec,this.targetPos);
		Vector3 newPos = base.transform.position;
		// Curve input grows as the coin closes in: with initialDistance 4, distance 2 gives 1 and
		// distance 1 gives 3. At distance 0 it becomes infinite or NaN, hence the check below.
		newPos.y = this.curve.Evaluate ((this.initialDistance - distance) / distance);
		if (newPos.y.Equals (float.NaN)){
			newPos.y = 0f;
		}
		base.transform.position = newPos;

		if( distance < 0.1f )
		{
			this.isTracking = true;
			Invoke("TrackToPlayer", 0.2f );
		}
	}

	public void SetTargetPos( Vector3 _target )
	{
		this.targetPos = _target;
		this.initialDistance = Vector3.Distance(transform.position, this.targetPos);
	}
}
