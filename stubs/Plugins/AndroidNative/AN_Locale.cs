// Stand-in for Android Native's AN_Locale: the device's country and language codes.
public class AN_Locale
{
    public string CountryCode;
    public string DisplayCountry;
    public string LanguageCode;
    public string DisplayLanguage;
}
