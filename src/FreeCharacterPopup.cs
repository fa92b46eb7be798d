/*
 * Presents the characters and torches unlocked during the current run, one per enable.
 * InitCharacter destroys the previous preview, takes the last name from
 * GameManager.charactersUnlockedThisRun, decides from its text whether it is a character or a
 * torch, spawns the matching preview and removes that name, so successive enables work down the
 * list from the end. OnDisable destroys the preview, and EquipCharacter hands off to the main
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreeCharacterPopup : MonoBehaviour 
{
	[Header("Character Location")]
	[SerializeField] private Transform characterLocation;
	
	[Header("Torch Location")]
	[SerializeField] private Transform torchLocation;

	/// <summary>
	/// Only the first instance to wake is stored; later instances leave it unchanged.
	/// </summary>
	public static FreeCharacterPopup Instance;

	GameObject currentChar;

	/// <summary>
	/// Holds the last name shown, or stays empty until one has been shown.
	/// </summary>
	public string currentCharacterString = string.Empty;

	MilestoneUnlockType unlockType;
	
	void Awake()
	{
		if( Instance == null )
		{
			Instance = this;
		}
	}

	void OnEnable()
	{
		InitCharacter();
	}

	public void InitCharacter()
	{
	        if (currentChar != null)
	        {
	            Destroy(currentChar.gameObject);
	        }
		
	        // With an empty list, the old preview has already been destroyed and no new one is
	        // spawned.
	        if (GameManager.charactersUnlockedThisRun.Count <= 0)
	        {
	            Debug.Log("Entered Init Character Again when characters remaining is 0");
	            return;
	        }
		

		var index = GameManager.charactersUnlockedThisRun.Count - 1;

		//Choose your character based off this value.
		string charStr = GameManager.charactersUnlockedThisRun[index];

		// A name containing "char" counts as a character, otherwise one containing "torch" counts
		// as a torch; a name matching neither keeps the unlockType from the previous call.
		if(charStr.Contains("char"))
		{
			unlockType = MilestoneUnlockType.Character;	
		}
		else if(charStr.Contains("torch"))
		{
			unlockType = MilestoneUnlockType.Torch;	
		}

		if(unlockType == MilestoneUnlockType.Character)
		{
			SpawnCharacter(charStr);
		}
		else if( unlockType == MilestoneUnlockType.Torch)
		{
			SpawnTorch(charStr);
		}

		currentCharacterString = charStr;
		//Remove this character from the list, other wise we'll just get the same unlocked character each time.
		GameManager.charactersUnlockedThisRun.Remove(charStr);

		
	}
	
	
		void OnDisable()
	{
		Destroy(currentChar);
	}
	
	void SpawnCharacter(string _charactarID)
	{

	    var artObject = Instantiate(DataManager.characterData[_charactarID].artObj.gameObject);
	    artObject.transform.SetParent( characterLocation, false);
	    // Negating forward turns the art to face the opposite way from the prefab.
	    artObject.transform.forward = -artObject.transform.forward;
	    
	    var artScript = artObject.GetComponent<CharacterArt>();
	    artScript.PlayAnim(artScript.animator, "Idle");
	    artScript.torchMesh.gameObject.SetActive( false );
	    artScript.characterHighlight.gameObject.SetActive( false );
	    artScript.ToggleTorchComponents( false );
	    
	    currentChar = artObject;
		
	    // Layer 14 is applied to every child of the preview.
	    IcyUtils.ChangeLayersRecursively(artObject, 14);
	}
	
	void SpawnTorch(string _torchID)
	{
		var itemObject = Instantiate( DesignManager.Instance.torchItemPrefab );
		itemObject.transform.SetParent( torchLocation, false);
		itemObject.transform.forward = Vector3.zero;
		// The name is used directly as the key into torchData.
		itemObject.GetComponent<TorchStoreItem>().InitTorch( DataManager.torchData[_torchID] );
		

		currentChar = itemObject;

		IcyUtils.ChangeLayersRecursively(itemObject, 14);
	}
	
	
	public void EquipCharacter()
	{
		 UIManager.UI_MainMenu.EquipNewCharacter();
	}

}
