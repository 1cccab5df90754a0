// Stand-in for IOS Native's IOSNativeUtility: the App Store rating page (nothing opens headless).
public class IOSNativeUtility
{
    public static void RedirectToAppStoreRatingPage(string appleId)
    {
    }
}
