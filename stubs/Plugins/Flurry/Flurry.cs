// Stand-in for the Flurry plugin's Flurry analytics singleton (Analytics_Flurry): records the calls only.
using System.Collections.Generic;

namespace Analytics_Flurry
{
    public sealed class Flurry : MonoSingleton<Flurry>, IAnalytics
    {
        /// <summary>Test hook: every call as text, e.g. "StartSession(k1,k2)", "LogAppVersion(0.3)", "LogEvent(name)".</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Test hook: the logged events with their parameters.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public void StartSession(string iOSApiKey, string androidApiKey)
        {
            Calls.Add("StartSession(" + iOSApiKey + "," + androidApiKey + ")");
        }

        public void LogAppVersion(string version)
        {
            Calls.Add("LogAppVersion(" + version + ")");
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Calls.Add("LogEvent(" + eventName + ")");
            Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
        }

        public static void TestReset()
        {
            Calls.Clear();
            Events.Clear();
        }
    }
}
