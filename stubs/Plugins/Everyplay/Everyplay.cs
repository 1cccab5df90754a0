// Stand-in for the Everyplay SDK's Everyplay class: recording unsupported, requests answer "offline"; calls are recorded.
using System;
using System.Collections.Generic;

public static class Everyplay
{
    public static event Action<bool> ReadyForRecording = delegate { };

    /// <summary>Test hooks: every call as text, the requests made.</summary>
    public static readonly List<string> Calls = new List<string>();
    public static readonly List<string> Requests = new List<string>();

    public static bool IsRecordingSupported()
    {
        return false;
    }

    public static bool IsRecording()
    {
        return false;
    }

    public static void StartRecording()
    {
        Calls.Add("StartRecording");
    }

    public static void StopRecording()
    {
        Calls.Add("StopRecording");
    }

    public static void SetMetadata(string key, object value)
    {
        Calls.Add("SetMetadata(" + key + ")");
    }

    public static void ShowSharingModal()
    {
        Calls.Add("ShowSharingModal");
    }

    public static void Show()
    {
        Calls.Add("Show");
    }

    /// <summary>There is no Everyplay service: every request answers onError("offline") at once.</summary>
    public static void MakeRequest(string method, string url, Dictionary<string, object> data, Action<string> onSuccess, Action<string> onError)
    {
        Requests.Add(method + " " + url);
        if (onError != null)
        {
            onError("offline");
        }
    }

    public static void TestReset()
    {
        Calls.Clear();
        Requests.Clear();
        ReadyForRecording = delegate { };
    }
}
