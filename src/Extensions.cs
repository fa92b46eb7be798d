using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Input and formatting helpers, and the string parsing extensions the CSV readers use.
/// </summary>
public static class Extensions
{
    #region Input
    /// <summary>
    /// True when the finger (or the mouse) is over a UI element, so a press there is not taken as
    /// a game input. False when the scene has no EventSystem.
    /// </summary>
    public static bool IsPointerOverUI()
    {
        EventSystem eventSystem = EventSystem.current;

        if (eventSystem == null)
        {
            return false;
        }

        if (Input.touchCount > 0)
        {
            return eventSystem.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }

        return eventSystem.IsPointerOverGameObject();
    }
    #endregion

    #region Formatting
    /// <summary>
    /// Seconds as hh:mm:ss, e.g. 600 gives "00:10:00".
    /// </summary>
    public static string FormatSecondToTimer(float _seconds)
    {
        return _seconds.FormatSecondsToTime();
    }
    #endregion

    #region String Parsing
    /// <summary>
    /// The enum value named by the string (exact name, as written by ToString).
    /// </summary>
    public static T ParseEnum<T>(this string _value)
    {
        return _value.Trim().ToEnum<T>();
    }

    /// <summary>
    /// The whole number in the string; surrounding spaces are ignored.
    /// </summary>
    public static int ParseInt(this string _value)
    {
        return int.Parse(_value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }
    #endregion
}
