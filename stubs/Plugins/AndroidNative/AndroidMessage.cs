// Stand-in for Android Native's AndroidMessage dialog: records the messages shown.
using System.Collections.Generic;

public class AndroidMessage
{
    /// <summary>Test hook: every message shown, in order.</summary>
    public static readonly List<AndroidMessage> Shown = new List<AndroidMessage>();

    public string title { get; private set; }
    public string message { get; private set; }

    public static AndroidMessage Create(string title, string message)
    {
        var m = new AndroidMessage { title = title, message = message };
        Shown.Add(m);
        UnityEngine.Debug.Log("[AndroidMessage] " + title + ": " + message);
        return m;
    }
}
