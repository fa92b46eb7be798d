using System;
using UnityEngine;

/// <summary>
/// The obstacle kit prefabs of one difficulty, listed in ObsKitSpawner's inspector lists. Each
/// difficulty may appear only once per list.
/// </summary>
[Serializable]
public class ObsKitData
{
    public ObsKitDifficulty kitDifficulty;
    public GameObject[] kits;
}
