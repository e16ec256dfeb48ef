// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): keeps the custom events sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        /// <summary>The events sent so far, in order: name and a copy of the data.</summary>
        public static IReadOnlyList<KeyValuePair<string, IDictionary<string, object>>> Events => events;

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName,
                new Dictionary<string, object>(eventData ?? new Dictionary<string, object>())));
    }
}
