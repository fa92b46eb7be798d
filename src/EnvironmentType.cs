/// <summary>
/// Look of an environment kit (Kit.type); keys the fog colours in DesignManager.tintColours.
/// Graveyard is the miniboss arena.
/// </summary>
public enum EnvironmentType
{
    Forest,
    Swamp,
    Graveyard
}
