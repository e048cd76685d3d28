// Stand-in for the Unity engine's analytics service: an event is printed with its data.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static bool limitUserTracking;

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics event: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
