using UnityEngine;

public class SpriteScrollingUV : MonoBehaviour {
	public SpriteRenderer target;	//Renderer whose material we're offsetting
	public bool autoScroll;	//Scroll the image automatically?
	public Vector2 scrollValue;	//Last value applied to material
	public Vector2 scrollRate;	//Amount to offset across U, V over the course of a second
    private Material mat;
    private Rect newUVRect;

	void Awake()
	{
		mat = target.material;
	}

	void FixedUpdate () 
	{
		//Accumulate
		if(autoScroll)
		{
			// Uses the fixed timestep, so scrollRate (0.5, 0) moves U by 0.5 per second of game
			// time.
			scrollValue += scrollRate * Time.fixedDeltaTime;
		}

		// Applied every step even with autoScroll off, so a scrollValue set from outside still
		// shows.
		mat.SetTextureOffset("_MainTex", scrollValue);
	}
}
