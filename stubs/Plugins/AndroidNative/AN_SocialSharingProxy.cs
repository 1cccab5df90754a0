// Stand-in for Android Native's AN_SocialSharingProxy.GetFileIntent: records the file-picker request only.
using System.Collections.Generic;

/// <summary>
/// The native side would show a file picker, copy the chosen file to the path and answer
/// GlobalScript.FileCopy("ok|name"). Here only the request is recorded; a test plays the native side.
/// </summary>
public static class AN_SocialSharingProxy
{
    public struct FileIntent
    {
        public string mime;
        public string path;
    }

    /// <summary>Test hook: every file request, in order.</summary>
    public static readonly List<FileIntent> FileIntents = new List<FileIntent>();

    public static void GetFileIntent(string mime, string path)
    {
        FileIntents.Add(new FileIntent { mime = mime, path = path });
    }
}
