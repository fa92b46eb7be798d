using UnityEngine;

public class LocalisedURLOpener : MonoBehaviour {
	public string defaultUrlToOpen;
	string urlToOpen;
	
	[SerializeField] public int csvLineNo = 1;
	
	
	// Use this for initialization
	void Start () {
		RefreshURL();
	}
	
	public void RefreshURL()
	{
		bool useExtraSupportFont;
		float? overrideFontSize;
		
		// An empty cell for the current language, or a line outside the table, falls back to
		// defaultUrlToOpen.
		if (LocManager.instance.Get(csvLineNo, out urlToOpen, out useExtraSupportFont, out overrideFontSize))
		{
            if (string.IsNullOrEmpty(urlToOpen))
                urlToOpen = defaultUrlToOpen;
        }
		else
			urlToOpen = defaultUrlToOpen;
	}
	
	public void OpenURL()
	{
		// Opens whatever RefreshURL last set.
		Application.OpenURL(urlToOpen);
	}
}
