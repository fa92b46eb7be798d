/// <summary>
/// Difficulty of an obstacle kit. Saved as a number (SaveData.GetCurrentKitDifficulty, 0 to 4) and
/// cast back, so the order stays: CheckpointManager jumps straight to the third value (2, "hard")
/// and caps at 4; ObsKitSpawner wraps 5 back to 0.
/// </summary>
public enum ObsKitDifficulty
{
    VeryEasy = 0,
    Easy = 1,
    Hard = 2,
    VeryHard = 3,
    Extreme = 4
}
