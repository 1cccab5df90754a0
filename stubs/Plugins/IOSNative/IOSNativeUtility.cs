// Stand-in for IOS Native's IOSNativeUtility: records App Store rating-page redirects.
using System.Collections.Generic;

public class IOSNativeUtility
{
    /// <summary>Test hook: the app ids passed to RedirectToAppStoreRatingPage, in order.</summary>
    public static readonly List<string> RatingPageRedirects = new List<string>();

    public static void RedirectToAppStoreRatingPage(string appleId)
    {
        RatingPageRedirects.Add(appleId);
    }
}
