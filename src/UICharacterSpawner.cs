/*
 * Shows the selected character in the UI by replacing any earlier model with a new copy of its art
 * under characterParent, on layer 11, playing its idle animation with the torch hidden.
 */
using UnityEngine;

public class UICharacterSpawner : MonoBehaviour
{
    public static UICharacterSpawner Instance;

    [Header("Transform Hookups")]
    [SerializeField]
    Transform characterParent;

    public GameObject currentCharacter;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void PopulateCharacter()
    {
        // Destroy takes effect at the end of the frame, so the old model still exists while the
        // new one is created.
        if(currentCharacter)
            Destroy(currentCharacter);

        GameObject myObject = Instantiate(DataManager.characterData[SaveData.GetCurrentCharacterString()].artObj.gameObject, characterParent, false);

        IcyUtils.ChangeLayersRecursively(myObject, 11);

        ToggleCharacterState(true);

        var art = myObject.GetComponent<CharacterArt>();

        art.PlayAnim(art.animator, "Idle");
        //turn off held torch
        art.torchMesh.gameObject.SetActive(false);

        currentCharacter = myObject;
    }

    public void ToggleCharacterState(bool _newState)
    {
        characterParent.gameObject.SetActive(_newState);
    }
}
