/*
 * Talks to the SoundCloud web API. Coroutine commands fill public result fields that callers poll,
 * a blocking search returns parsed JSON directly, and tracks are saved to a file or streamed into
 * an AudioSource. Start loads saved state into the static fields that pick the auth fragment.
 * streamTrack and StopAll share currentDownload: StopAll cancels all coroutines and disposes it.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;
using System.Net;
using System;
using System.Text;

class SoundCloudCommunication : MonoBehaviour
{
  private static string oAuthToken = "client_id=YOUR_SOUNDCLOUD_CLIENT_ID";
  // Headless setting: a base address (e.g. "http://127.0.0.1:5080") that the catalogue and store addresses are
  // moved onto, their host kept as the first part of the path; null keeps them as written.
  public static string serverOverride;
  /// <summary>
  /// The part after the first "//" is kept, so the scheme is dropped; a url without "//" loses only
  /// its first character, because IndexOf gives -1 and -1 + 2 is 1.
  /// </summary>
  public static string At(string url) { return serverOverride == null ? url : serverOverride + "/" + url.Substring(url.IndexOf("//") + 2); }
  private static string authSuffix = string.Empty;
  private static bool hasCustomAuth;
  private static bool alreadySearched = true;
  /// <summary>
  /// While the cache is empty it rereads "SCtoken" from PlayerPrefs, then yields "oauth_token="
  /// followed by the token, or an empty string if no token is saved.
  /// </summary>
  private static string CustomAuthSuffix {
    get {
      if (string.IsNullOrEmpty (authSuffix)) {
        authSuffix = PlayerPrefs.GetString ("SCtoken", string.Empty);
      }
      return (!string.IsNullOrEmpty (authSuffix)) ? "oauth_token=" + authSuffix : string.Empty;
    }
  }
  private static string AuthSuffix {
    // A saved token wins; otherwise the oAuthToken fragment is used only while alreadySearched is
    // false.
    get { return hasCustomAuth ? CustomAuthSuffix : alreadySearched ? string.Empty : oAuthToken; }
  }

  private WWW currentDownload;

  private Dictionary<string, string> SoundCloudCmd = new Dictionary<string, string>
  {
    { "Token"         , "https://api.soundcloud.com/oauth2/token" },
    { "MyTracks"      , "https://api.soundcloud.com/me/tracks.json" },
    { "Me"            , "https://api.soundcloud.com/me.json" },
    { "MyConnections" , "https://api.soundcloud.com/me/connections.json" },
    { "User"          , "https://api.soundcloud.com/users/" },
    { "Playlist"      , "https://api.soundcloud.com/playlists/" },
    { "Group"         , "https://api.soundcloud.com/groups/" },
    { "Comments"      , "https://api.soundcloud.com/comments/" },
    { "Track"         , "https://api.soundcloud.com/tracks/" },
    { "Resolve"       , "https://api.soundcloud.com/resolve.json" }
  };

  public static bool CanUse {
    get { return true; }
  }

  public void Start() {
    // alreadySearched starts true, so without this flag AuthSuffix stays empty; hasCustomAuth is
    // fixed here from the stored token.
    if (SaveUtilities.FirstSoundCloudQuery) {
      alreadySearched = false;
    }
    hasCustomAuth = !string.IsNullOrEmpty (CustomAuthSuffix);
  }

  public void StopAll () {
    StopAllCoroutines ();
    if (currentDownload != null) {
      currentDownload.Dispose ();
    }
  }

  public IEnumerator pushCommand(string cmd , int arg)
  {
    // An unknown command ends the coroutine without touching finishedCmd or json.
    if (SoundCloudCmd.ContainsKey(cmd))
    {
      finishedCmd = false;
      // For example, "Track" with 42 requests the tracks address followed by "42.json?" and the
      // oAuthToken fragment.
      WWW www = new WWW (At(SoundCloudCmd[cmd])+arg+ ".json?" + oAuthToken);
      yield return www;
      // Callers poll finishedCmd, then read json; finishedCmd is cleared when a new command starts.
      json = JSON.Parse(www.text);
      www.Dispose();
      finishedCmd = true;
    }  
  }

  //Simple synchronous query
  public JSONNode searchTracks(string queryString, int limit = 50) {
    // Blocks the caller until the reply arrives; any network or parse failure returns null.
    try {
      using WebClient outConnection = new WebClient();
      return JSON.Parse (outConnection.DownloadString (At("http://api.soundcloud.com/tracks.json?q=") + WWW.EscapeURL(queryString) + "&limit=" + limit + "&" + oAuthToken));
    } catch {
      return null;
    }
  }

  public bool finishedCmd;
  public JSONNode json;

  public bool streamedFinished;
  public bool streamedFailed;

  public IEnumerator streamTrack(JSONNode trackData,string nameFile)
  {
    streamedFinished = false;
    streamedFailed = false;
    if (trackData!=null) {
      // Reading both keys first means a missing or non-string value throws here and marks the
      // stream failed before any download.
      try {
        ((string)trackData["streamable"]).CompareTo ("true");
        trackData ["stream_url"].ToString ();
      } catch {
        streamedFailed = true;
      }
      if (!streamedFailed) {
        if (((string)trackData ["streamable"]).CompareTo ("true") == 0) {
          currentDownload = new WWW ((string)trackData ["stream_url"] + "?" + oAuthToken);
          yield return currentDownload;

          // Exactly one flag ends up set, unless StopAll interrupts or the file write throws.
          if (currentDownload.error != null) {
            currentDownload.Dispose ();
            streamedFailed = true;
          } else if (currentDownload.isDone) {
            File.WriteAllBytes (nameFile, currentDownload.bytes);
            currentDownload.Dispose ();
            streamedFinished = true;
          } else {
            currentDownload.Dispose ();
            streamedFailed = true;
          }
        } else {
          streamedFailed = true;
        }
      }
    } else {
      streamedFailed = true;
    }
  }

	public static bool streamInAudioSource(JSONNode trackData, AudioSource audioSource) {
    if (trackData != null) {
      // Any exception returns false; true only means that a streaming MPEG clip was assigned.
      try {
        ((string)trackData ["streamable"]).CompareTo ("true");
        trackData ["stream_url"].ToString ();
        if (((string)trackData ["streamable"]).CompareTo ("true") == 0) {
          WWW streamedTrack = new WWW ((string)trackData ["stream_url"] + "?" + oAuthToken);
          audioSource.clip = streamedTrack.GetAudioClip (true, true, AudioType.MPEG);
          return true;
        }
      } catch {}
    } 
    return false;
	}
}
