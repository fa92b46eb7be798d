/*
 * Offers two UI actions: one flags a store snap in saved data, and the other shows the update
 * popup once when the remote Halloween setting is on.
 */
using UnityEngine;

public class UpdatePopup : MonoBehaviour {

    public void StoreSnap()
    {
        SaveData.SetStoreSnapRequired(true);
    }

    public void ShowPopUp()
    {
        if (RemoteSettingsHandler.GetBool("Halloween", false) && !SaveData.GetUpdateSeen())
        {
            PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.Update, null, null, null));
            SaveData.SetUpdateSeen();
        }
    }
}
