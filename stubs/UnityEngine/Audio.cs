// Stand-in for the Unity engine: AudioClip, AudioSource and friends.
// Clips hold samples (WAV read directly, MP3 through NLayer); a playing source's time advances with the frame
// loop. Nothing is heard.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
    public enum AudioDataLoadState { Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        [NonSerialized] float[] m_Data = new float[0];   // interleaved
        [NonSerialized] int m_Samples, m_Channels = 1, m_Frequency = 44100;
        [NonSerialized] AudioDataLoadState m_State = AudioDataLoadState.Loaded;

        public float length => m_Frequency > 0 ? m_Samples / (float)m_Frequency : 0f;
        public int samples => m_Samples;
        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public AudioDataLoadState loadState => m_State;

        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++)
                data[i] = m_Data.Length == 0 ? 0 : m_Data[(start + i) % m_Data.Length];
            return true;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (channels < 1 || frequency < 1 || lengthSamples < 0) throw new ArgumentException("Invalid AudioClip parameters");
            var c = new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency, m_Data = new float[lengthSamples * channels] };
            // The reader callback is called once, at creation, with the whole sample array, and
            // the stream flag is ignored. In Unity, a streamed clip calls the reader again, in
            // chunks, while it plays.
            if (pcmreadercallback != null) { pcmsetpositioncallback?.Invoke(0); pcmreadercallback(c.m_Data); }
            return c;
        }

        internal static AudioClip FromFile(string path, string name) => FromBytes(File.ReadAllBytes(path), TypeOf(path), name);

        internal static AudioType TypeOf(string path)
        {
            string ext = Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
            int q = ext.IndexOf('?'); if (q >= 0) ext = ext.Substring(0, q);
            return ext == ".wav" ? AudioType.WAV : ext == ".mp3" ? AudioType.MPEG : ext == ".ogg" ? AudioType.OGGVORBIS : AudioType.UNKNOWN;
        }

        // Decodes WAV (PCM 8/16/24/32, float) or MP3; anything else gives a failed, empty clip.
        internal static AudioClip FromBytes(byte[] bytes, AudioType type, string name)
        {
            var clip = new AudioClip { name = name ?? string.Empty };
            clip.Load(bytes, type);
            return clip;
        }

        // A clip whose data is still downloading (WWW.GetAudioClip before the request ends); Load fills it.
        internal static AudioClip Loading(string name) => new AudioClip { name = name ?? string.Empty, m_State = AudioDataLoadState.Loading };

        internal void Load(byte[] bytes, AudioType type)
        {
            m_State = AudioDataLoadState.Loaded;
            try
            {
                // Only WAV (found by its RIFF header) and MP3 are decoded here, so an Ogg Vorbis
                // clip ends up Failed; Unity decodes Ogg Vorbis.
                bool isWav = bytes.Length > 12 && bytes[0] == 'R' && bytes[1] == 'I' && bytes[2] == 'F' && bytes[3] == 'F';
                if (isWav) ReadWav(bytes);
                else if (type == AudioType.MPEG || type == AudioType.UNKNOWN || type == AudioType.ACC) ReadMp3(bytes);
                else m_State = AudioDataLoadState.Failed;
            }
            catch (Exception e)
            {
                Debug.LogWarning("AudioClip " + name + ": cannot decode (" + e.Message + ")");
                m_State = AudioDataLoadState.Failed;
                m_Data = new float[0];
                m_Samples = 0;
            }
        }

        void ReadWav(byte[] b)
        {
            int pos = 12, fmt = 1, bits = 16;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    fmt = BitConverter.ToUInt16(b, body);
                    m_Channels = BitConverter.ToUInt16(b, body + 2);
                    m_Frequency = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToUInt16(b, body + 14);
                    if (fmt == 0xFFFE && size >= 26) fmt = BitConverter.ToUInt16(b, body + 24);
                }
                else if (id == "data")
                {
                    size = Math.Min(size, b.Length - body);
                    int bytesPer = bits / 8;
                    int count = size / bytesPer;
                    var data = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        int o = body + i * bytesPer;
                        if (fmt == 3 && bits == 32) data[i] = BitConverter.ToSingle(b, o);
                        else if (bits == 8) data[i] = (b[o] - 128) / 128f;
                        else if (bits == 16) data[i] = BitConverter.ToInt16(b, o) / 32768f;
                        else if (bits == 24) data[i] = ((b[o] << 8 | b[o + 1] << 16 | b[o + 2] << 24) >> 8) / 8388608f;
                        else if (bits == 32) data[i] = BitConverter.ToInt32(b, o) / 2147483648f;
                    }
                    m_Data = data;
                    m_Samples = count / Math.Max(1, m_Channels);
                    return;
                }
                pos = body + size + (size & 1);
            }
            throw new InvalidDataException("no data chunk");
        }

        void ReadMp3(byte[] b)
        {
            using (var mpeg = new NLayer.MpegFile(new MemoryStream(b)))
            {
                m_Channels = mpeg.Channels;
                m_Frequency = mpeg.SampleRate;
                var all = new List<float>();
                var buf = new float[16384];
                int n;
                while ((n = mpeg.ReadSamples(buf, 0, buf.Length)) > 0)
                    for (int i = 0; i < n; i++) all.Add(buf[i]);
                m_Data = all.ToArray();
                m_Samples = m_Data.Length / Math.Max(1, m_Channels);
                if (m_Samples == 0) throw new InvalidDataException("no MP3 frames");
            }
        }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        internal static readonly HashSet<AudioSource> s_Playing = new HashSet<AudioSource>();

        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] float m_Time;
        [NonSerialized] bool m_Playing, m_Paused;

        public bool isPlaying => m_Playing && !m_Paused;
        public float time
        {
            get => m_Time;
            set => m_Time = clip != null ? Mathf.Clamp(value, 0, clip.length) : value;
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            // A playing source restarts; a stopped one starts from 'time' (0 after Stop); a paused one goes on.
            if (m_Playing && !m_Paused) m_Time = 0;
            m_Playing = true; m_Paused = false;
            s_Playing.Add(this);
        }
        /// <summary>
        /// In this stub the body is empty: nothing plays and neither time nor isPlaying changes.
        /// Unity plays the clip once, layered over whatever the source is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0; s_Playing.Remove(this); }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { if (m_Playing) m_Paused = false; }

        internal override void EngineEnable() { if (playOnAwake && clip != null && !m_Playing) Play(); }
        internal override void EngineDisable() { if (m_Playing) Stop(); }

        internal static void AdvanceAll(float dt)
        {
            if (AudioListener.pause) return;
            foreach (AudioSource s in new List<AudioSource>(s_Playing))
            {
                if (!s || !s.isActiveAndEnabled || s.clip == null) { s.m_Playing = false; s_Playing.Remove(s); continue; }
                if (s.m_Paused || s.clip.loadState == AudioDataLoadState.Loading) continue;   // a streamed clip starts when its data comes
                float step = dt * s.pitch;
                s.m_Time += step;
                float len = s.clip.length;
                if (s.m_Time >= len)
                {
                    if (s.loop && len > 0) s.m_Time %= len;
                    else s.Stop();
                }
            }
        }
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static bool pause { get; set; }
    }
}
