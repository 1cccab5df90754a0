// Stand-in for Android Native's AN_PoupsProxy (native popups bridge): records the rate pages opened.
using System.Collections.Generic;

public static class AN_PoupsProxy
{
    /// <summary>Test hook: the urls passed to OpenAppRatePage, in order.</summary>
    public static readonly List<string> OpenedRatePages = new List<string>();

    public static void OpenAppRatePage(string url)
    {
        OpenedRatePages.Add(url);
    }
}
