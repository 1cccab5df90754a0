// The members of TrackDownload that SoundCloudSelect calls, until TrackDownload.cs itself (the community library)
// comes into the build: delete this file then.
using UnityEngine;

class TrackDownload : MonoBehaviour
{
    // Set while the library waits for a catalogue track to relink a downloaded level's music.
    public bool scpending = false;

    public void scMatchDone(string scId)
    {
    }
}
