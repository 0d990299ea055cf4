// Stand-in for the analytics services: Firebase.Analytics (FirebaseAnalytics), UnityEngine.Analytics (Analytics) and
// GoogleAnalyticsV4. No data leaves the machine; each event is printed on one line with its name and parameters.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        static void Log(string name, string parameterName, object value) { StandIn.Engine.Print(string.Format("analytics firebase {0} {1}={2}", name, parameterName, value)); }
        public static void LogEvent(string name, string parameterName, string parameterValue) { Log(name, parameterName, parameterValue); }
        public static void LogEvent(string name, string parameterName, int parameterValue) { Log(name, parameterName, parameterValue); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parts = new List<string>();
            if (eventData != null) foreach (var kv in eventData) parts.Add(kv.Key + "=" + kv.Value);
            StandIn.Engine.Print("analytics unity " + customEventName + (parts.Count > 0 ? " " + string.Join(" ", parts) : ""));
            // This always returns Ok, whereas Unity's CustomEvent can return other results, such
            // as when analytics is disabled or the event has too many parameters.
            return AnalyticsResult.Ok;
        }
    }
}

/// <summary>Google Analytics tracker: one per run, made on first use.</summary>
public class GoogleAnalyticsV4
{
    bool m_disposed;

    public static GoogleAnalyticsV4 instance => StandIn.Later.State<GoogleAnalyticsV4>();

    void Print(string line) { if (!m_disposed) StandIn.Engine.Print("analytics google " + line); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Print(string.Format("{0} action={1} label={2} value={3}", eventCategory, eventAction, eventLabel, value));
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Print(string.Format("transaction id={0} affiliation={1} revenue={2} {5} tax={3} shipping={4}", transID, affiliation, revenue, tax, shipping, currencyCode));
    }

    public void StopSession() { Print("session stopped"); }

    public void Dispose() { m_disposed = true; }
}
