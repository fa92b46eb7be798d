using UnityEngine;

/// <summary>
/// Sits on every pooled effect. Once its particles have stopped, the object goes back to its
/// PFXManager pool (under the manager, so it survives the object that played it), or is destroyed
/// when it came from no pool.
/// </summary>
public class DestroyAfterPFX : MonoBehaviour
{
    [Header("Particles")]
    public ParticleSystem particlesToPlay;

    private void Update()
    {
        if (particlesToPlay != null && !particlesToPlay.isStopped)
        {
            return;
        }

        // Instances are named after their prefab by PFXManager.PlayPFX; "(Clone)" is dropped for
        // any made elsewhere.
        string poolName = gameObject.name.Replace("(Clone)", string.Empty).Trim();

        RecycleStack pool;
        if (PFXManager.recycledPFX.TryGetValue(poolName, out pool))
        {
            if (PFXManager.Instance)
            {
                transform.SetParent(PFXManager.Instance.transform);
            }

            pool.Recycle(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
