#if !UNITY_IPHONE // headless: the native functions are those of its stand-in (stubs/Plugins/IOSNative/MusicLibraryNative.cs)
#define UNITY_IPHONE
#define NATIVE_STAND_IN
#endif
using UnityEngine;
using System.Runtime.InteropServices;
#if NATIVE_STAND_IN
using static MusicLibraryNative;
#endif

// Music Methods
public class musicManager {

	#if UNITY_IPHONE && !NATIVE_STAND_IN
	// methods imported from the .m file
	[DllImport("__Internal")]
	public static extern void _showMusicLibrary();
	[DllImport("__Internal")]
	public static extern void _playPause();
	[DllImport("__Internal")]
	public static extern void _loadAudioClip();
	[DllImport("__Internal")]
	public static extern bool _isLoadingDone();
	[DllImport("__Internal")]
	public static extern void _prepareITunesLoading();
	[DllImport("__Internal")]
	public static extern bool _isTrackChosen();
	[DllImport("__Internal")]
	public static extern void _convertToPCM();
	[DllImport("__Internal")]
	public static extern bool _localTrackSearch(string title, string artist, string album);
	[DllImport("__Internal")]
	public static extern void _loadSearchedTrack();
	#endif
	
	public static void showMusicLibrary() {
		#if UNITY_IPHONE
		_showMusicLibrary();
		#endif
    }
	
	public static void playPause() {
		#if UNITY_IPHONE
		_playPause();
		#endif
	}

	public static void loadAudioClip() {
		#if UNITY_IPHONE
		_loadAudioClip();
		#endif
	}

	public static bool isLoadingDone() {
		bool done = false;
		#if UNITY_IPHONE
		done = _isLoadingDone();
		#endif
		return done;
	}

	public static void prepareITunesLoading() {
		#if UNITY_IPHONE
		_prepareITunesLoading();
		#endif
	}

	public static bool isTrackChosen() {
		bool chosen = false;
		#if UNITY_IPHONE
		chosen = _isTrackChosen();
		#endif
		return chosen;
	}

	public static void convertToPCM() {
		#if UNITY_IPHONE
		_convertToPCM();
		#endif
	}

	public static bool localTrackSearch(string title, string artist, string album) {
		bool result = false;
		#if UNITY_IPHONE
		result = _localTrackSearch(title, artist, album);
		#endif
		return result;
	}

	public static void loadSearchedTrack() {
		#if UNITY_IPHONE
		_loadSearchedTrack();
		#endif
	}
}
