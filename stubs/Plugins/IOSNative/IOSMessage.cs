// Stand-in for IOS Native's IOSMessage dialog: records the messages shown.
using System.Collections.Generic;

public class IOSMessage
{
    /// <summary>Test hook: every message shown, in order.</summary>
    public static readonly List<IOSMessage> Shown = new List<IOSMessage>();

    public string title { get; private set; }

    public static IOSMessage Create(string title, string message)
    {
        var m = new IOSMessage { title = title };
        Shown.Add(m);
        UnityEngine.Debug.Log("[IOSMessage] " + title + ": " + message);
        return m;
    }
}
