/*
 * Asks the shared popup controller to show or queue the configured popup.
 */
using UnityEngine;

public class PopupWindowNotifier : MonoBehaviour
{
	public PopupWindowContainer.PopupIDs popupId;

	public void ShowPopup ()
	{
		PanelManager.Instance.popupController.PopupOrQueue(popupId);
	}
}
