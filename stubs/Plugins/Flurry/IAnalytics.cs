// Stand-in for the Flurry plugin's IAnalytics interface (Analytics_Flurry).
using System.Collections.Generic;

namespace Analytics_Flurry
{
    public interface IAnalytics
    {
        void StartSession(string iOSApiKey, string androidApiKey);
        void LogAppVersion(string version);
        void LogEvent(string eventName, Dictionary<string, string> parameters);
    }
}
