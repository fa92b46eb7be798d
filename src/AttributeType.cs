/// <summary>
/// The four upgradeable player attributes. UI_Upgrades casts its tab index (0 to 3) straight to
/// this enum, so the values follow its tabs: strength, length, life, critical.
/// </summary>
public enum AttributeType
{
    Damage = 0,
    BatteryLength = 1,
    BatteryLife = 2,
    CriticalHit = 3
}
