// Stand-in for Android Native's AndroidNativeUtility: LoadLocaleInfo answers at once with the country code FR.
using System;

public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility>
{
    public static event Action<AN_Locale> LocaleInfoLoaded = delegate { };

    public void LoadLocaleInfo()
    {
        LocaleInfoLoaded(new AN_Locale
        {
            CountryCode = "FR"
        });
    }

    public static void TestReset()
    {
        LocaleInfoLoaded = delegate { };
    }
}
