/// <summary>
/// A chest waits (Idle) or burns in the torch beam (Stunned) until it explodes into coins.
/// </summary>
public enum ChestState
{
    Idle,
    Stunned
}
