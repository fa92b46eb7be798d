/*
 * Button hook that asks GameManager to update the offline coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayOfflineCoinsButton : MonoBehaviour 
{
    public void DisplayOfflineCoins()
    {
        GameManager.Instance.UpdateOfflineCoins();
    }
}
