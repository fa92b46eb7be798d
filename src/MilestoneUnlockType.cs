/// <summary>
/// What a distance milestone unlocks, read from the unlock id ("char..." or "torch...").
/// </summary>
public enum MilestoneUnlockType
{
    Character,
    Torch
}
