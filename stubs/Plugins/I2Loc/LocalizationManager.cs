// Stand-in for I2 Localization's LocalizationManager (I2.Loc): the current language, English left-to-right by default.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        // Settable by tests and the Player.
        public static string CurrentLanguageCode { get; set; } = "en";
        public static bool IsRight2Left { get; set; } = false;
    }
}
