// Stand-in for the Flurry plugin's IAnalytics interface (Analytics_Flurry).

namespace Analytics_Flurry
{
    public interface IAnalytics
    {
        void StartSession(string iOSApiKey, string androidApiKey);
    }
}
