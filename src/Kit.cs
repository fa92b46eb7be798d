using UnityEngine;

/// <summary>
/// An environment kit: one stretch of ground laid ahead of the player by EnvKitSpawner. A
/// graveyard kit also carries the point the player walks to for the miniboss fight.
/// </summary>
public class Kit : MonoBehaviour
{
    [Header("Environment")]
    public EnvironmentType type;

    [Header("Miniboss")]
    public Transform playerStandingPos;
}
