/*
 * Hides this object on enable unless the remote "Halloween" flag is true; the flag defaults to
 * false, which hides it.
 */
using UnityEngine;

public class HalloweenItem : MonoBehaviour 
{
    private void OnEnable()
    {
        if (!RemoteSettingsHandler.GetBool("Halloween", false))
        {
            gameObject.SetActive(false);
        }
    }
}
