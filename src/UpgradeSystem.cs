using Keiwando.BigInteger;
using UnityEngine;

/// <summary>
/// The player's upgrade levels and what they are worth. The levels are a PlayerAttributes saved as
/// JSON under one PlayerPrefs key; each new UpgradeSystem reads them again. A level becomes a
/// multiplier through Player.CalculateIncrementsTotal with that attribute's UpgradeInfo, so every
/// multiplier is 1 at level 0.
/// </summary>
public class UpgradeSystem
{
    #region Variables
    private const string SaveKey = "PlayerAttributes";

    private PlayerAttributes attributes;
    #endregion

    #region Counters
    public int DamageCounter => attributes.damageCounter;
    public int BatteryLengthCounter => attributes.batteryLengthCounter;
    public int BatteryLifeCounter => attributes.batteryLifeCounter;
    public int CriticalCounter => attributes.criticalCounter;
    #endregion

    #region Multipliers
    /// <summary>
    /// Burn rate factor of the torch.
    /// </summary>
    public float DamageMultiplier => CalculateMultiplier(AttributeType.Damage);

    /// <summary>
    /// Factor on the beam's maximum length.
    /// </summary>
    public float BatteryLengthMultiplier => CalculateMultiplier(AttributeType.BatteryLength);

    /// <summary>
    /// Factor on the seconds of light in a full battery.
    /// </summary>
    public float BatteryLifeMultiplier => CalculateMultiplier(AttributeType.BatteryLife);

    /// <summary>
    /// Critical threshold: a roll in [1, 2] at or below it is a critical hit, so 1.25 is about a 25%
    /// chance.
    /// </summary>
    public float CriticalMultiplier => CalculateMultiplier(AttributeType.CriticalHit);
    #endregion

    public UpgradeSystem()
    {
        LoadAttributes();
    }

    #region Methods
    /// <summary>
    /// The coins of one rewarded owl ad: the price of the next level of all four attributes
    /// together, so it grows as the player upgrades. Offline coins, share rewards, tournament prizes
    /// and boss battle waves are paid as shares of it.
    /// </summary>
    public BigInteger CalculateRewardForOwl()
    {
        BigInteger reward = GetCurrentCost(AttributeType.Damage);
        reward += GetCurrentCost(AttributeType.BatteryLength);
        reward += GetCurrentCost(AttributeType.BatteryLife);
        reward += GetCurrentCost(AttributeType.CriticalHit);
        return reward;
    }

    /// <summary>
    /// Price of the next level of _type (GameManager.GetUpgradeCost at the current level).
    /// </summary>
    public BigInteger GetCurrentCost(AttributeType _type)
    {
        return GameManager.Instance.GetUpgradeCost(GetCounter(_type), _type);
    }

    /// <summary>
    /// The bonus over the base value as a fraction (0.25 = +25%), for the upgrade texts.
    /// </summary>
    public float GetMultiplierForUI(AttributeType _type)
    {
        return CalculateMultiplier(_type) - 1f;
    }

    /// <summary>
    /// Raises _type by one level and saves the levels.
    /// </summary>
    public void UpgradeAttribute(AttributeType _type)
    {
        switch (_type)
        {
            case AttributeType.Damage:
                attributes.damageCounter++;
                break;
            case AttributeType.BatteryLength:
                attributes.batteryLengthCounter++;
                break;
            case AttributeType.BatteryLife:
                attributes.batteryLifeCounter++;
                break;
            case AttributeType.CriticalHit:
                attributes.criticalCounter++;
                break;
        }

        SaveAttributes();
    }

    private int GetCounter(AttributeType _type)
    {
        switch (_type)
        {
            case AttributeType.Damage:
                return attributes.damageCounter;
            case AttributeType.BatteryLength:
                return attributes.batteryLengthCounter;
            case AttributeType.BatteryLife:
                return attributes.batteryLifeCounter;
            case AttributeType.CriticalHit:
                return attributes.criticalCounter;
            default:
                return 0;
        }
    }

    /// <summary>
    /// 1 plus the summed increments of every level bought, with the increment and curves set on
    /// the Player.
    /// </summary>
    private float CalculateMultiplier(AttributeType _type)
    {
        Player player = Player.Instance;
        int counter = GetCounter(_type);

        if (player == null || counter <= 0)
        {
            return 1f;
        }

        switch (_type)
        {
            case AttributeType.Damage:
                return 1f + player.CalculateIncrementsTotal(counter, player.damageUpgradeIncrement.upgradeIncrement);
            case AttributeType.BatteryLength:
                return 1f + player.CalculateIncrementsTotal(counter, player.batteryLengthUpgradeIncrement.upgradeIncrement);
            case AttributeType.BatteryLife:
                return 1f + player.CalculateIncrementsTotal(counter, player.batteryLifeUpgradeIncrement.upgradeIncrement);
            case AttributeType.CriticalHit:
                return 1f + player.CalculateIncrementsTotal(counter, player.criticalUpgradeIncrement.upgradeIncrement, true);
            default:
                return 1f;
        }
    }

    private void LoadAttributes()
    {
        attributes = null;

        string json = PlayerPrefs.GetString(SaveKey, string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            attributes = JsonUtility.FromJson<PlayerAttributes>(json);
        }

        if (attributes == null)
        {
            attributes = new PlayerAttributes();
        }
    }

    private void SaveAttributes()
    {
        PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(attributes));
        PlayerPrefs.Save();
    }
    #endregion
}
