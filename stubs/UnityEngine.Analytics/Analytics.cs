// Stand-in for Unity Analytics (Analytics.CustomEvent, AnalyticsEvent) (service), written for this project:
// nothing is sent; each event is printed as one line "Analytics: <event> k=v ..." through Debug.Log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, InvalidData }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string _customEventName)
        {
            return CustomEvent(_customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string _customEventName, IDictionary<string, object> _eventData)
        {
            if (string.IsNullOrEmpty(_customEventName)) return AnalyticsResult.InvalidData;
            string payload = _eventData == null ? "" : string.Concat(_eventData.Select(p => " " + p.Key + "=" + p.Value));
            Debug.Log("Analytics: " + _customEventName + payload);
            return AnalyticsResult.Ok;
        }
    }

    /// <summary>Unity's standard events: the event name plus its fixed parameters, then the caller's data.</summary>
    public static class AnalyticsEvent
    {
        public static AnalyticsResult FirstInteraction(string _actionId = null, IDictionary<string, object> _eventData = null)
        {
            return Send("first_interaction", _eventData, "action_id", _actionId);
        }

        public static AnalyticsResult TutorialStart(string _tutorialId = null, IDictionary<string, object> _eventData = null)
        {
            return Send("tutorial_start", _eventData, "tutorial_id", _tutorialId);
        }

        public static AnalyticsResult TutorialComplete(string _tutorialId = null, IDictionary<string, object> _eventData = null)
        {
            return Send("tutorial_complete", _eventData, "tutorial_id", _tutorialId);
        }

        /// <summary>_pairs: name, value, name, value...; null values are left out.</summary>
        private static AnalyticsResult Send(string _eventName, IDictionary<string, object> _eventData, params object[] _pairs)
        {
            var data = new Dictionary<string, object>();
            for (int i = 0; i + 1 < _pairs.Length; i += 2)
            {
                if (_pairs[i + 1] != null) data[(string)_pairs[i]] = _pairs[i + 1];
            }
            if (_eventData != null)
            {
                foreach (var pair in _eventData) data[pair.Key] = pair.Value;
            }
            return Analytics.CustomEvent(_eventName, data);
        }
    }
}
