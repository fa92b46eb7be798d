/*
 * Hands a serialized popup description to the shared popup controller to show or queue, swapping
 * in an Android message label first when one is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class PopupWindowNotifierWithPopulate : MonoBehaviour
{
    [SerializeField]
    public PopupMessageBase.PopupInfo popupInfo;

    public void ShowPopup()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (popupInfo.messageOverrideAndroid != PopupMessageBase.MessageLabelIDs.NONE)
            {
                // The override is written into the serialized field itself, so later calls keep
                // it.
                popupInfo.messageLabelsID = popupInfo.messageOverrideAndroid;
            }
        }

        PanelManager.Instance.popupController.PopupOrQueue(popupInfo);
    }
}
