// Stand-in for Android Native's AndroidNativeUtility: LoadLocaleInfo answers at once with the LocaleCountryCode setting.
using System;

public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility>
{
    public static event Action<AN_Locale> LocaleInfoLoaded = delegate { };

    /// <summary>Setting (tests, Player): the device's country code.</summary>
    public static string LocaleCountryCode = "FR";

    /// <summary>Setting (tests, Player): the device's language code.</summary>
    public static string LocaleLanguageCode = "fr";

    public void LoadLocaleInfo()
    {
        LocaleInfoLoaded(new AN_Locale
        {
            CountryCode = LocaleCountryCode,
            DisplayCountry = LocaleCountryCode,
            LanguageCode = LocaleLanguageCode,
            DisplayLanguage = LocaleLanguageCode
        });
    }

    public static void TestReset()
    {
        LocaleCountryCode = "FR";
        LocaleLanguageCode = "fr";
        LocaleInfoLoaded = delegate { };
    }
}
