using UnityEngine;

/// <summary>
/// Ambient environment particles (mist, embers, ...) that play during a run and follow the player.
/// </summary>
public class EnvPFXManager : MonoBehaviour
{
    public static EnvPFXManager Instance;

    [Header("Environment Particles")]
    public ParticleSystem[] envParticles;

    [Header("Placement")]
    [SerializeField] private Vector3 offsetFromPlayer = new Vector3(0f, 0f, 10f);

    private bool particlesActive;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void LateUpdate()
    {
        if (!particlesActive || Player.Instance == null)
        {
            return;
        }

        transform.position = Player.Instance.GetNodeTransform().position + offsetFromPlayer;
    }

    /// <summary>
    /// Starts every ambient system at the start of a run.
    /// </summary>
    public void InitEnvParticles()
    {
        particlesActive = true;

        for (int i = 0; i < envParticles.Length; i++)
        {
            if (envParticles[i] == null) continue;

            envParticles[i].gameObject.SetActive(true);
            envParticles[i].Play();
        }
    }

    /// <summary>
    /// Stops every ambient system when the run is cleaned up.
    /// </summary>
    public void StopEnvParticles()
    {
        particlesActive = false;

        for (int i = 0; i < envParticles.Length; i++)
        {
            if (envParticles[i] == null) continue;

            envParticles[i].Stop();
        }
    }
}
