/*
 * Builds a torch preview for the store. It instantiates the prefab under the art parent while
 * keeping local transform values, flips it to face the opposite way, colours its beam from torch
 * data and moves its whole hierarchy to layer 12. The two overloads differ only in where the
 * colour data comes from.
 */
using UnityEngine;
using UnityEngine.UI;

public class TorchStoreItem : MonoBehaviour
{
    [Header("Torch Art Transform")]
    [SerializeField] private Transform artParent;

    [Header("Torch Prefab")]
    [SerializeField] private GameObject torchObject;

    public int storeIndex = 0;

    public void InitTorch(int _index)
    {
        storeIndex = _index;
        GameObject artObject = Instantiate(torchObject);
        artObject.transform.SetParent(artParent,false);
        artObject.transform.forward = -artObject.transform.forward;
        // The index selects a name from DataManager.torchStrings, and that name is the key for the
        // torchData lookup.
        artObject.GetComponent<Torch>().SetTorchBeamColour(DataManager.torchData[DataManager.torchStrings[_index]]);
        IcyUtils.ChangeLayersRecursively(artObject,12);
    }

    public void InitTorch(TorchLoadScriptable _torchData)
    {
        GameObject artObject = Instantiate(torchObject);
        artObject.transform.SetParent(artParent,false);
        artObject.transform.forward = -artObject.transform.forward;
        artObject.GetComponent<Torch>().SetTorchBeamColour(_torchData);
        IcyUtils.ChangeLayersRecursively(artObject,12);

    }
}
