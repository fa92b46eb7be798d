using System;
using UnityEngine;

/// <summary>
/// The game's remote tuning values, read from UnityEngine.RemoteSettings. Every getter takes the
/// value the game uses when the remote service has nothing for the key.
/// </summary>
public static class RemoteSettingsHandler
{
    #region Keys
    public const string AdCooldown = "AdCooldown";
    public const string EventsKillswitch = "EventsKillswitch";
    public const string EventsVersion = "EventsVersion";
    public const string FPPDuration = "FPPDuration";
    public const string FPPLevel = "FPPLevel";
    public const string RentCooldown = "RentCooldown";
    public const string EnableIAP = "EnableIAP";
    #endregion

    /// <summary>
    /// Raised each time the remote settings arrive or change, so listeners can read their values
    /// again.
    /// </summary>
    public static Action UpdateRemoteVariables;

    static RemoteSettingsHandler()
    {
        RemoteSettings.Updated += RemoteSettingsUpdated;
    }

    private static void RemoteSettingsUpdated()
    {
        UpdateRemoteVariables?.Invoke();
    }

    #region Getters
    public static bool GetBool(string _key, bool _default = false)
    {
        return RemoteSettings.GetBool(_key, _default);
    }

    public static float GetFloat(string _key, float _default)
    {
        return RemoteSettings.GetFloat(_key, _default);
    }

    public static int GetInt(string _key, int _default)
    {
        return RemoteSettings.GetInt(_key, _default);
    }
    #endregion
}
