/// <summary>
/// States of an enemy; Enemy.ChangeState runs the leave and enter hooks between them.
/// </summary>
public enum EnemyState
{
    Idle,
    Spawning,
    Roaming,
    Chasing,
    Stunned,
    Recovery,
    Dying
}
