// Stand-in for UnityEngine.Analytics (Unity Analytics): CustomEvent prints the event and its data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {

        /// <summary>Prints "[Analytics] NAME" and, when given, " {key=value, ...}" in the data's order.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var sb = new StringBuilder("[Analytics] ").Append(customEventName);
            if (eventData != null && eventData.Count > 0)
            {
                sb.Append(" {");
                bool first = true;
                foreach (var kv in eventData)
                {
                    if (!first) sb.Append(", ");
                    first = false;
                    sb.Append(kv.Key).Append('=').Append(Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
                }
                sb.Append('}');
            }
            EngineHost.Print(sb.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
