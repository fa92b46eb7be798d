/*
 * Sets an Image's override sprite from the Resources path stored in its localisation row. It
 * reloads whenever LocManager refreshes or the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalisedImageSwitch : MonoBehaviour {
	[SerializeField] private int csvLineNo = 1;
	
	[SerializeField] private Image imageToSwitch;
	
	bool loadedImage;
	
	// Use this for initialization
	private void Start ()
	{
		UpdateImage();
	}
	
	public void UpdateImage()
	{
        // The sprite from the previous language is unloaded before the new one is loaded.
        if (loadedImage)
        {
            Resources.UnloadAsset(imageToSwitch.overrideSprite);
        }

		
		string currentImageResource;
		bool useExtraSupportFont;
		float? overrideFontSize;

                
        // Tried to load an image with an invalid ID
        if (!LocManager.instance.Get(csvLineNo, out currentImageResource, out useExtraSupportFont, out overrideFontSize))
		{
            // An invalid line number clears the override, so the Image's own sprite shows.
            imageToSwitch.overrideSprite = null;
			return;
		}
		
		loadedImage = true;
        imageToSwitch.overrideSprite = Resources.Load<Sprite>(currentImageResource);
    }
}
