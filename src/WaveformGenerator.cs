/*
 * Builds an audio waveform from chunk prefabs and moves an orthographic camera across it. Each
 * frame, Update either pushes time into the audio source or reads time back from it. It then
 * places the camera by the scrollbar fraction or by seconds, using offsets that GenerateWaveform
 * computes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaveformGenerator : MonoBehaviour {
    public AudioSource source;
    // Assign any scrollbar if you plan to readjust the time using position
    public Scrollbar scroll;
    public float worldSize;
    public float chunkDuration;
    public float chunkHeight;
    public GameObject chunkPrefab;
    public Camera cam;

    private float totalSize;
    private float cameraOffset;
    private float secondSize;

    // This might be overkill to store
    private AudioClip clip;
    public float displayedDuration;

    public float time;
    
    //this boolean value is used to override the time of the song.
    public bool overrideTime = false;
    public float seekOffset;
    
    public void Update() {
    
        if (overrideTime) { 
        source.time = time;
         } else {
        time = source.time;
        }
        
        // Without a scrollbar the view follows the time.
        if (scroll != null) ViewPositionNormalized(scroll.value ); else ViewPosition(time);
    }


    public void GenerateWaveform() {
        // Seconds visible on screen: chunkDuration scaled by the view height (orthographicSize*2)
        // divided by worldSize.
        displayedDuration = chunkDuration / (worldSize / (cam.orthographicSize * 2));
       
       cameraOffset =  seekOffset*cam.orthographicSize*((float) Screen.width/ (float)Screen.height); 
        cam.transform.localPosition = new Vector3(cam.orthographicSize, cam.transform.localPosition.y,-1);
       
        // worldSize is widened in place by the screen aspect ratio, and every chunk receives the
        // widened value.
        worldSize *= ((float) Screen.width/ (float)Screen.height);
        
        clip = source.clip;
        int ci = 0;
        // One chunk per chunkDuration step: a 25 s clip with 10 s chunks creates chunks 0, 1 and
        // 2.
        for (float i = 0; i < clip.length; i += chunkDuration) {
            GameObject go = Instantiate(chunkPrefab);
            go.transform.SetParent(transform);
            WaveformChunk chunk = go.GetComponent<WaveformChunk>();
            chunk.index = ci++;
            chunk.clip = clip;
            chunk.chunkDuration = chunkDuration;
            chunk.worldSize = worldSize;
            chunk.height = chunkHeight;
            chunk.ChunkInit();
        }
        // secondSize is world units per second; totalSize is the whole clip in those units and
        // drives the normalized scrollbar position.
        totalSize = (clip.length) * (worldSize / chunkDuration);
        secondSize = worldSize / chunkDuration;
    }

    public void ViewPositionNormalized(float t) {
        cam.transform.localPosition = new Vector3(cameraOffset+totalSize * t, cam.transform.localPosition.y,-1);
    }

    public void ViewPosition(float seconds) {
        cam.transform.localPosition = new Vector3(cameraOffset+seconds * secondSize, cam.transform.localPosition.y,-1);
    }
}
