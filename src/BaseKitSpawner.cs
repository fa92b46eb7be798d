using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared part of the kit spawners: pooled kits per prefab, the active kits in spawn order (oldest
/// first) and the parent they live under. Update drives CheckForNewKit during a run.
/// </summary>
public abstract class BaseKitSpawner : MonoBehaviour
{
    #region Variables
    [Header("Kit Parent")]
    public Transform kitParent;

    /// <summary>
    /// One pool per kit prefab, keyed by the prefab's name.
    /// </summary>
    protected Dictionary<string, RecycleStack> recycleStacks = new Dictionary<string, RecycleStack>();

    /// <summary>
    /// Kits in the level, oldest first.
    /// </summary>
    protected List<GameObject> activeKits = new List<GameObject>();
    #endregion

    #region Unity Fns
    /// <summary>
    /// Kits only stream while running; during the boss fight and in menus they stay as they are.
    /// </summary>
    protected virtual void Update()
    {
        if (!GameManager.IsCurrentGameState(GameState.InGame))
        {
            return;
        }

        CheckForNewKit();
    }
    #endregion

    #region Kit Functions
    /// <summary>
    /// Lays the kits a run starts with.
    /// </summary>
    public abstract void SpawnInitialKits();

    /// <summary>
    /// Recycles kits left behind and spawns new ones ahead.
    /// </summary>
    protected abstract void CheckForNewKit();

    /// <summary>
    /// Takes an instance of _kitToSpawn from its pool (or makes one), names it after the prefab,
    /// parents it to kitParent and adds it to the active kits. Placing it is up to the spawner.
    /// </summary>
    protected virtual GameObject SpawnKit(GameObject _kitToSpawn, bool _overridePosition = false)
    {
        if (!recycleStacks.ContainsKey(_kitToSpawn.name))
        {
            recycleStacks.Add(_kitToSpawn.name, new RecycleStack());
        }

        GameObject kit = recycleStacks[_kitToSpawn.name].RetrieveOrCreate(_kitToSpawn, true);
        kit.transform.SetParent(kitParent, false);
        kit.name = _kitToSpawn.name;

        activeKits.Add(kit);
        return kit;
    }

    /// <summary>
    /// Puts the active kit at _index back into its pool.
    /// </summary>
    protected virtual void PopKit(int _index = 0)
    {
        GameObject kit = activeKits[_index];
        activeKits.RemoveAt(_index);

        if (kit == null)
        {
            return;
        }

        if (!recycleStacks.ContainsKey(kit.name))
        {
            recycleStacks.Add(kit.name, new RecycleStack());
        }

        recycleStacks[kit.name].Recycle(kit);
    }

    /// <summary>
    /// Pops every active kit, oldest first.
    /// </summary>
    public void ClearAllKits()
    {
        while (activeKits.Count > 0)
        {
            PopKit(0);
        }
    }
    #endregion
}
