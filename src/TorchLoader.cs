/*
 * Describes one purchasable torch: display, rarity and store data, plus the colour and optional
 * overrides read by CharacterArt.SetTorchColours and Torch.SetTorchBeamColour. A list asset keeps
 * the torches in a reorderable order.
 */
using System;
using UnityEngine;
using Malee;

public class TorchLoadScriptable : ScriptableObject
{
    [Header("Torch Info")]
    public string torchDisplayName;
    public CharacterRarity torchRarity;
    public LocIDs locID;

    [Header("Store Data")]
    public PurchaseType purchaseType;
    public int cost;
    public string store_id;
    
    [Header("Torch Colour")]
    public Color torchColour;

    /// <summary>
    /// Null override materials or mesh leave the current ones in place. A null end effect makes
    /// CharacterArt remove any existing one.
    /// </summary>
    [Header("Torch Override Materials")]
    public Material beamOverrideMat;
    public Material glowOverrideMat;
    public GameObject torchEndPFX;
    public Mesh meshOverride;

    /// <summary>
    /// Runtime only; it is not saved with the asset.
    /// </summary>
    [System.NonSerialized]
    public CharacterLockState lockState;
}

[Serializable]
public class TorchList : ReorderableArray<TorchLoadScriptable>
{ }

public class TorchLoadOrderScriptable : ScriptableObject
{
    [Reorderable]
    public TorchList torchList;
}
