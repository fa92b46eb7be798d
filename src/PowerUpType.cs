/// <summary>
/// The power-up running on the player. Serialised on the Powerup prefab by number, so the order
/// stays. None means no power-up is active (PowerupManager.currentActivePowerup).
/// </summary>
public enum PowerUpType
{
    None,
    SuperCharge,
    CoinFrenzy,
    SuperScore
}
