using System;

/// <summary>
/// Rules of a minigame run. Filled from the tournament metadata JSON (DuelsManager) or set in the
/// inspector of a MinigameNotifier.
/// </summary>
[Serializable]
public class MinigameData
{
    public MinigameType minigameType;

    /// <summary>
    /// Character played in this run instead of the equipped one; empty keeps the equipped one.
    /// </summary>
    public string characterOverrideID = string.Empty;

    /// <summary>
    /// Enemies are as tough as at this distance of a normal run
    /// (EnemyManager.CalculateMinigameEnemyDifficulty).
    /// </summary>
    public float distanceOfDifficulty;
}
