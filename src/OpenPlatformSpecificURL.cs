using UnityEngine;

public class OpenPlatformSpecificURL : MonoBehaviour 
{
	[SerializeField] private string urlIOS;
	[SerializeField] private string urlAndroid;
	[SerializeField] private string urlAmazon;

	//On Button Press
	public void OpenURL()
	{
		//If Apple, then open custom URL
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL(urlIOS);
		}
		else
		{
			Application.OpenURL(urlAndroid);
		}
	}
}
