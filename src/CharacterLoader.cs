/*
 * Describes one purchasable character, with display, rarity, store data and its CharacterArt
 * prefab. A list asset keeps these entries in a reorderable order.
 */
using System;
using UnityEngine;
using Malee;

public class CharacterLoaderScriptable : ScriptableObject
{
    [Header("Character Info")]
	public string characterName;
    public CharacterRarity characterRarity;
    public LocIDs locID;

    [Header("Store Data")]
    public PurchaseType purchaseType;
    public int cost;
    public string store_id;

    [Header("Character Prefab")]
    public CharacterArt artObj;

    /// <summary>
    /// Runtime only; it is not saved with the asset.
    /// </summary>
    [System.NonSerialized]
    public CharacterLockState lockState;

}

[Serializable]
public class CharList : ReorderableArray<CharacterLoaderScriptable>
{ }

public class CharacterLoadOrderScriptable : ScriptableObject
{
    [Reorderable]
    public CharList charList;
}
