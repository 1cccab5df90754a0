// Stand-in for the game's native iOS music-library code (the __Internal functions musicManager imports).
using System.Collections.Generic;

/// <summary>
/// The native side would show the device's music library, answer whether a song was chosen and whether its PCM
/// copy (persistentDataPath/cache.wav) is written, and send the song's tags to ImportFrom's extract* receivers.
/// Here calls are recorded and a test plays the native side: it sets TrackChosen/LoadingDone and delivers the rest.
/// </summary>
public static class MusicLibraryNative
{
    public static readonly List<string> Calls = new List<string>();
    public static bool TrackChosen, LoadingDone;

    public static void TestReset()
    {
        Calls.Clear();
        TrackChosen = LoadingDone = false;
    }

    public static void _showMusicLibrary() { Calls.Add("showMusicLibrary"); }
    public static void _playPause() { Calls.Add("playPause"); }
    public static void _loadAudioClip() { Calls.Add("loadAudioClip"); }
    public static bool _isLoadingDone() { return LoadingDone; }
    public static void _prepareITunesLoading() { Calls.Add("prepareITunesLoading"); }
    public static bool _isTrackChosen() { return TrackChosen; }
    public static void _convertToPCM() { Calls.Add("convertToPCM"); }
    public static bool _localTrackSearch(string title, string artist, string album) { Calls.Add("localTrackSearch"); return false; }
    public static void _loadSearchedTrack() { Calls.Add("loadSearchedTrack"); }
}
