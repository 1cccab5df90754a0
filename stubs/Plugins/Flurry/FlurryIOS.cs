// Stand-in for the Flurry plugin's FlurryIOS native bridge (Analytics_Flurry): does nothing headless.
namespace Analytics_Flurry
{
    public static class FlurryIOS
    {
        public static void SetCrashReportingEnabled(bool enabled)
        {
        }
    }
}
