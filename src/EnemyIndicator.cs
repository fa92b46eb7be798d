/*
 * Keeps a UI marker over the current enemy every frame. The enemy's world position is projected
 * through the follow camera, normalised to 0–1 screen space and used as both anchors of the rect.
 * The marker is then scaled up as the enemy nears the player. currentEnemy must be set before the
 * first Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyIndicator : MonoBehaviour 
{
	[HideInInspector] public Enemy currentEnemy;

	float minScale = 0.25f;
	float maxScale = 1.15f;

	float minDistance = 6f;
	float distanceRangeMax = 5f;

	void Start () 
	{
	}
	

	void Update () 
	{
		SetPosition();
	}

	public void SetPosition()
	{
		// Position on screen
		Vector2 screenPos = CameraRig.Instance.followCam.WorldToScreenPoint(currentEnemy.transform.position);
		RectTransform rect = GetComponent<RectTransform>();

		// Dividing by the screen size turns pixels into anchor coordinates, where 0.5, 0.5 is the
		// centre.
		Vector2 adjustedScreenPos = screenPos;
		adjustedScreenPos.x = adjustedScreenPos.x / GameManager.SCREEN_WIDTH;
		adjustedScreenPos.y = adjustedScreenPos.y / GameManager.SCREEN_HEIGHT;

		// Hack to never go offscreen
		adjustedScreenPos.x = Mathf.Clamp(adjustedScreenPos.x, 0.08f, 0.92f);
		adjustedScreenPos.y = Mathf.Clamp(adjustedScreenPos.y, 0.08f, 0.92f);

		rect.anchorMin = adjustedScreenPos;
		rect.anchorMax = adjustedScreenPos;

		//Scaling
		var distance = Vector3.Distance( currentEnemy.transform.position, Player.Instance.GetNodePositon() );
		distance-= minDistance;
		distance = Mathf.Clamp( distance, 0, distanceRangeMax );

		//Scale after position is assigned to set scale
		float newScale = Mathf.Lerp( minScale, maxScale, 1.0f - (distance / distanceRangeMax) );
		newScale = Mathf.Clamp( newScale, minScale, maxScale );
		Vector3 newRectScale = rect.localScale;
		newRectScale.x = newScale;
		newRectScale.y = newScale;
		rect.localScale = newRectScale;
	}
}
