/// <summary>
/// Holds a fixed bundle version string and build date as static read-only values.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string Version = "2.1";
    public static readonly string BuildDate = "2018-10-26";
}
