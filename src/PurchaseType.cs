/// <summary>
/// How a character or torch is obtained. Serialised in the character and torch data by number, so
/// the order stays.
/// </summary>
public enum PurchaseType
{
    /// <summary>
    /// Earned in the game: unlocked at a distance milestone, by watching cost ads, or rented.
    /// </summary>
    Coins = 0,
    /// <summary>
    /// Bought in the store as the product "ghostpop_" + store_id.
    /// </summary>
    IAP = 1,
    /// <summary>
    /// Unlocked while the subscription is active (UI_Store.CheckForSubscriptions).
    /// </summary>
    Subscription = 2
}
