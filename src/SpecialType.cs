/// <summary>
/// What an obstacle kit's special spawner holds: a coin chest or one of the power-ups (the
/// power-up values share their names with PowerUpType).
/// </summary>
public enum SpecialType
{
    Chest,
    SuperCharge,
    CoinFrenzy,
    SuperScore
}
