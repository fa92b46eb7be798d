using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's analytics events. Each event is written to the log as one line: its name and its
/// payload as key=value pairs.
/// </summary>
public static class AnalyticsManager
{
    public static void PayloadCustomEvent(string _eventName, Dictionary<string, object> _payload)
    {
        StringBuilder line = new StringBuilder("Analytics: ");
        line.Append(_eventName);
        line.Append(" {");

        if (_payload != null)
        {
            bool first = true;
            foreach (KeyValuePair<string, object> entry in _payload)
            {
                if (!first)
                {
                    line.Append(", ");
                }
                line.Append(entry.Key);
                line.Append('=');
                line.Append(entry.Value);
                first = false;
            }
        }

        line.Append('}');
        Debug.Log(line.ToString());
    }
}
