using System.Globalization;

/// <summary>
/// Tells the tournament service where the player is. The answer is the device's own region
/// setting (two-letter ISO code, e.g. "GB"), sent as the "region" player attribute.
/// </summary>
public static class RegionDetect
{
    public static string GetRegion()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
