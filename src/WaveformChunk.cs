/*
 * Renders one fixed-duration slice of an audio clip as a line-strip mesh, placed at index times
 * worldSize along x. DrawChunk reads the slice's samples, keeps only the first channel, thins them
 * to about 10000 points, and scales them so a full slice spans worldSize units.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveformChunk : MonoBehaviour {
    public AudioClip clip;
    public int index;
    public float worldSize;
    public float chunkDuration;
    public float height;

    public MeshFilter mesh;

    public void ChunkInit() {
        transform.position = new Vector3(index * worldSize, 0, 0);
        DrawChunk();
    }

    public void DrawChunk() {
        int channels = clip.channels;
        float duration = 0;
        // The last chunk can be shorter: with a 25 s clip and 10 s chunks, index 2 gets 5 s.
        if (((chunkDuration * (index + 1)) > clip.length)) {
            duration = clip.length - chunkDuration * index;
        } else {
            duration = chunkDuration;
        }

        // How long is one chunk in samples
        int samplesPerChunk = (int)(clip.frequency * chunkDuration);
        int arraySize = (int)(clip.frequency * duration);
        float[] samples = new float[arraySize];
        if (channels > 1) {
            float[] allSamples = new float[arraySize * channels];
            clip.GetData(allSamples, samplesPerChunk * index);
            // Copy with a bit of a hack for multichannel
            for (int i = 0; i < arraySize; i++) {
                // Channel data is interleaved, so index i*channels is the first channel of frame
                // i.
                samples[i] = allSamples[i * channels];
            }
        } else {
            clip.GetData(samples, samplesPerChunk * index);
        }
        int stepSize = Mathf.CeilToInt(samples.Length / 10000f);
        if (samples.Length < 10000) {
            stepSize = 1;
        }
        // Samples per world unit, based on the full chunk length so a shorter last chunk keeps the
        // same horizontal scale.
        float worldStep = samplesPerChunk / worldSize;
       
        List<Vector3> vertices = new List<Vector3>();
        List<int> indices = new List<int>();

        Mesh m = new Mesh();
        int idx = 0;
        for (int i = 0; i < samples.Length; i += stepSize) {
            vertices.Add(new Vector3(i / worldStep, samples[i] * height, 0));
            indices.Add(idx++);
        }
        m.vertices = vertices.ToArray();
        m.SetIndices (indices.ToArray(), MeshTopology.LineStrip, 0);
        m.Optimize();

        GetComponent<MeshFilter>().mesh = m;
    }
}
