/*
 * Scrolls the main texture of its renderer's material each frame. Either axis can swing back and
 * forth on a sine wave instead of scrolling in a straight line.
 */
using UnityEngine;

class ScrollingUVsWater : MonoBehaviour
{
	public Vector2 speed = Vector2.zero;
    public float sinClampPercentage;
    public bool sinX, sinY = false;
    private Material thisMaterial;
    private Vector2 offset;

	void Awake() 
	{
		Renderer r = GetComponent<Renderer>();
		if(r==null)
		{
			Debug.LogError("Could not find renderer for '" + gameObject.name + "', disabling ScrollingUVs");
			enabled = false;
			return;
		}

		thisMaterial = r.material;
        offset = thisMaterial.mainTextureOffset;
    }

    void Update()
    {
        offset += speed * Time.deltaTime;
        // offset keeps growing, while sinX or sinY replace that axis with sin(offset) times
        // sinClampPercentage, keeping it within plus or minus that value.
        Vector2 newOffset = offset;

        if (sinX)
            newOffset.x = Mathf.Sin(offset.x) * sinClampPercentage;

        if (sinY)
            newOffset.y = Mathf.Sin(offset.y) * sinClampPercentage;

        thisMaterial.SetTextureOffset("_MainTex", newOffset);
    }
}
