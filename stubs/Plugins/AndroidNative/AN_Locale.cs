// Stand-in for Android Native's AN_Locale: the device's country code.
public class AN_Locale
{
    public string CountryCode;
}
