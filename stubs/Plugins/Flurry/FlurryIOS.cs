// Stand-in for the Flurry plugin's FlurryIOS native bridge (Analytics_Flurry): records the setting only.
namespace Analytics_Flurry
{
    public static class FlurryIOS
    {
        /// <summary>Test hook: the last value passed to SetCrashReportingEnabled (null if never called).</summary>
        public static bool? CrashReportingEnabled;

        public static void SetCrashReportingEnabled(bool enabled)
        {
            CrashReportingEnabled = enabled;
        }
    }
}
