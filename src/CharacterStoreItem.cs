/*
 * Builds one character slot in the store. InitCharacter picks the character by store index, tints
 * the torch beam and glow by rarity, then spawns the character art under artParent, turns it
 * around, plays Idle and hides its torch and highlight. Each call creates a new
 * MaterialPropertyBlock and a new art instance.
 */
using UnityEngine;

public class CharacterStoreItem : MonoBehaviour 
{
	[Header("Character Art Transform")]
	[SerializeField] private Transform artParent;

	[Header("Torch Beam")]
	[SerializeField] private MeshRenderer torchBeam;
	[SerializeField] private SpriteRenderer torchGlow;

	private MaterialPropertyBlock propertyBlock;

	public int storeIndex;

	public void InitCharacter(int _index)
	{
		storeIndex = _index;
		propertyBlock = new MaterialPropertyBlock();

		// storeIndex picks a name from characterStrings, and that name is the key into
		// characterData.
		CharacterLoaderScriptable character = DataManager.characterData[DataManager.characterStrings[storeIndex]];
		// White stays as the colour for any rarity that the switch does not handle.
		var torchColor = Color.white;

		// Set the torch beam colour
		switch (character.characterRarity)
		{
			case CharacterRarity.Common:
				torchColor = DesignManager.Instance.commonTorchColour;
				break;
			case CharacterRarity.Rare:
				torchColor = DesignManager.Instance.rareTorchColour;
				break;
			case CharacterRarity.Legendary:
				torchColor = DesignManager.Instance.epicTorchColour;
				break;
			case CharacterRarity.VIP:
				torchColor = DesignManager.Instance.vipTorchColour;
				break;
			case CharacterRarity.Halloween:
				torchColor = DesignManager.Instance.halloweenColour;
				break;
		}

		// Save the new colour
		torchBeam.GetPropertyBlock(propertyBlock);
		propertyBlock.SetColor("_Tint", torchColor);
		torchBeam.SetPropertyBlock(propertyBlock);
		torchGlow.color = torchColor;
		
		// Spawn the art
		var artObject = Instantiate(character.artObj.gameObject);
		artObject.transform.SetParent( artParent, false);
		// Negating forward turns the art 180 degrees from the prefab's facing.
		artObject.transform.forward = -artObject.transform.forward;
		
		var artScript = artObject.GetComponent<CharacterArt>();
		artScript.PlayAnim(artScript.animator, "Idle");
		artScript.torchMesh.gameObject.SetActive( false );
		artScript.characterHighlight.gameObject.SetActive( false );
		artScript.ToggleTorchComponents( false );
	    // Every child of the spawned art is moved to layer 12 as well.
	    IcyUtils.ChangeLayersRecursively(artObject, 12);
	}
}
