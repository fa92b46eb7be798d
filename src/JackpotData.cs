using System;

/// <summary>
/// One row of the jackpot table. UI_Jackpot rolls 0 to 99 and takes the first row whose
/// chanceOfJackpot is above the roll, so the thresholds act cumulatively and must ascend.
/// </summary>
[Serializable]
public class JackpotData
{
    public int chanceOfJackpot;
    public float jackpotMultiplier = 1f;
}
