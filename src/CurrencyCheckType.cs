/// <summary>
/// Why the affordable-upgrade check runs: a plain refresh, or right after coins were added or
/// removed (CurrencyManager.AddCurrency / RemoveCurrency).
/// </summary>
public enum CurrencyCheckType
{
    Normal,
    Add,
    Remove
}
