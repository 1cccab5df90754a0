// Stand-in for Android Native's AndroidRateUsPopUp: records the dialog asked for; a test answers it with Complete.
using System;
using System.Collections.Generic;

public class AndroidRateUsPopUp
{
    /// <summary>Test hook: every rate dialog created, in order.</summary>
    public static readonly List<AndroidRateUsPopUp> Created = new List<AndroidRateUsPopUp>();

    public string title { get; private set; }
    public string url { get; private set; }

    public event Action<AndroidDialogResult> ActionComplete = delegate { };

    public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
    {
        var popup = new AndroidRateUsPopUp { title = title, url = url };
        Created.Add(popup);
        return popup;
    }

    public static AndroidRateUsPopUp Last
    {
        get { return Created.Count > 0 ? Created[Created.Count - 1] : null; }
    }

    /// <summary>Test hook: the user's answer. RATED also opens the rate page, as the native dialog does.</summary>
    public void Complete(AndroidDialogResult result)
    {
        if (result == AndroidDialogResult.RATED)
        {
            AN_PoupsProxy.OpenAppRatePage(url);
        }
        ActionComplete(result);
    }
}
