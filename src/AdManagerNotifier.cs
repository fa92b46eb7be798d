/*
 * Forwards a call from a scene object to the AdManager singleton's ShowHeyzap.
 */
using UnityEngine;

public class AdManagerNotifier : MonoBehaviour
{
	public void ShowHeyZap ()
	{
		AdManager.instance.ShowHeyzap ();
	}
}
