/// <summary>
/// Kind of enemy, serialised on the enemy prefab and sent with the Game Over analytics event.
/// ExplodingGhoul sets Exploding itself; every other enemy keeps Normal.
/// </summary>
public enum EnemyType
{
    Normal,
    Exploding
}
