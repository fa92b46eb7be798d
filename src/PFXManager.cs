using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays pooled particle effects. Its transform is the usual parent of effects that must outlive
/// the object that played them.
/// </summary>
public class PFXManager : MonoBehaviour
{
    public static PFXManager Instance;

    /// <summary>
    /// One pool per effect prefab, keyed by the prefab's name.
    /// </summary>
    public static Dictionary<string, RecycleStack> recycledPFX = new Dictionary<string, RecycleStack>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Returns null when there is no prefab or parent. Pools are keyed by prefab name, so two
    /// prefabs sharing a name share one stack, and the pooled object should carry DestroyAfterPFX
    /// (without it the object's own ParticleSystem plays and is never handed back).
    /// </summary>
    public static ParticleSystem PlayPFX(GameObject _system, Vector3 _position, Transform _parent)
    {
        if (_system == null || _parent == null)
        {
            return null;
        }

        if (!recycledPFX.ContainsKey(_system.name))
        {
            recycledPFX.Add(_system.name, new RecycleStack());
        }

        GameObject newPFX = recycledPFX[_system.name].RetrieveOrCreate(_system, true);
        // The instance keeps the prefab's name so DestroyAfterPFX finds this pool again.
        newPFX.name = _system.name;
        newPFX.transform.SetParent(_parent);
        newPFX.transform.position = _position;

        DestroyAfterPFX destroyAfter = newPFX.GetComponent<DestroyAfterPFX>();
        ParticleSystem result = destroyAfter != null ? destroyAfter.particlesToPlay : newPFX.GetComponent<ParticleSystem>();

        // An effect without particles (blank art) has nothing to play: it goes straight back to
        // its pool.
        if (result == null)
        {
            recycledPFX[_system.name].Recycle(newPFX);
            return null;
        }

        // A reused instance may still be playing; restart only a stopped system so a running burst
        // is not cut off.
        if (result.isStopped)
        {
            result.Play();
        }

        return result;
    }
}
