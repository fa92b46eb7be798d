/// <summary>
/// Rarity shown in the store; serialised in the character and torch data by number.
/// </summary>
public enum CharacterRarity
{
    Common,
    Rare,
    Legendary,
    VIP,
    Halloween
}
