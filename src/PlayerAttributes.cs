/*
 * Serializable upgrade counters for damage, battery life, battery length and critical, all
 * starting at zero.
 */
using UnityEngine;

[System.Serializable]
public class PlayerAttributes
{
    public int damageCounter;
    public int batteryLifeCounter;
    public int batteryLengthCounter;
    public int criticalCounter;

    public PlayerAttributes()
    {
        damageCounter = 0;
        batteryLifeCounter = 0;
        batteryLengthCounter = 0;
        criticalCounter = 0;
    }
}
