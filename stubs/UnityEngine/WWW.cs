// Stand-in for the Unity engine: WWW over HttpClient (and file://) and WWWForm.
// A request runs on a background task; the frame loop waits for pending requests at the start of each frame and
// marks them done there, so a request takes one frame and the game sees it finish at a fixed point.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            UseCookies = false,
        }) { Timeout = TimeSpan.FromSeconds(100) };

        internal static readonly List<WWW> s_Pending = new List<WWW>();

        readonly string m_Url;
        readonly Task m_Task;
        bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        readonly List<(AudioClip clip, AudioType type)> m_Clips = new List<(AudioClip, AudioType)>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url ?? string.Empty;
            var hdrs = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            lock (s_Pending) s_Pending.Add(this);
            m_Task = Task.Run(() => Fetch(postData, hdrs));
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                string url = m_Url;
                if (url.StartsWith("jar:")) url = url.Substring(4);
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring(7));
                    if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
                    else m_Error = "Couldn't open file " + path;
                    return;
                }
                using (var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
                {
                    string contentType = "application/x-www-form-urlencoded";
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (HttpResponseMessage resp = await s_Http.SendAsync(req).ConfigureAwait(false))
                    {
                        m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!resp.IsSuccessStatusCode)
                            m_Error = (int)resp.StatusCode + " " + (resp.ReasonPhrase ?? resp.StatusCode.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                m_Error = inner is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : inner.Message;
            }
        }

        // Called by the frame loop: waits (up to Headless.NetworkTimeout) for every request in flight.
        internal static void PublishFinished()
        {
            WWW[] pending;
            lock (s_Pending) pending = s_Pending.ToArray();
            foreach (WWW w in pending)
            {
                if (!w.m_Task.Wait(TimeSpan.FromSeconds(Headless.NetworkTimeout)))
                    w.m_Error = "Request timeout";
                w.m_Done = true;
                foreach (var c in w.m_Clips) c.clip.Load(w.m_Error == null ? w.m_Bytes : new byte[0], c.type);
                lock (s_Pending) s_Pending.Remove(w);
            }
        }

        public override bool keepWaiting => !m_Done;
        public bool isDone => m_Done;
        /// <summary>
        /// Fixed at 0 until the frame that ends the request and 1 after it, and bytesDownloaded
        /// stays 0 until then as well; Unity's WWW reports both as data arrives.
        /// </summary>
        public float progress => m_Done ? 1f : 0f;
        public string url => m_Url;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public int bytesDownloaded => bytes.Length;
        public int size => bytes.Length;
        public string text => m_Done ? Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF') : string.Empty;

        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD, stream, AudioType.UNKNOWN);
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            if (audioType == AudioType.UNKNOWN) audioType = AudioClip.TypeOf(m_Url);
            string name = Path.GetFileNameWithoutExtension(m_Url.Split('?')[0]);
            if (m_Done) return AudioClip.FromBytes(bytes, audioType, name);
            // Asked before the request ends: the clip is Loading until the frame that ends the request fills it.
            AudioClip clip = AudioClip.Loading(name);
            m_Clips.Add((clip, audioType));
            return clip;
        }

        public AssetBundle assetBundle => m_Done && m_Error == null ? AssetBundle.LoadFromMemory(m_Bytes) : null;

        /// <summary>
        /// Empty in this stub, so a request in flight keeps running and stays in s_Pending until
        /// the frame loop publishes it; Unity's Dispose aborts the request and frees it.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        /// <summary>
        /// The encoding argument is ignored and WebUtility.UrlEncode always escapes as UTF-8,
        /// unlike Unity, which escapes with the encoding it is given.
        /// </summary>
        public static string EscapeURL(string s, Encoding e) => s == null ? null : WebUtility.UrlEncode(s);
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> m_Fields = new List<(string, byte[], string, string)>();
        bool m_HasFiles;
        readonly string m_Boundary = "----UnityHeadlessBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        /// <summary>
        /// The part's Content-Type always names utf-8 whatever encoding is passed, while Unity
        /// names the given encoding there.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) => m_Fields.Add((fieldName, e.GetBytes(value ?? string.Empty), null, "text/plain; charset=\"utf-8\""));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_HasFiles = true;
            m_Fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = m_HasFiles ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded",
        };

        public byte[] data
        {
            get
            {
                if (!m_HasFiles)
                    return Encoding.ASCII.GetBytes(string.Join("&", m_Fields.Select(f =>
                        WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in m_Fields)
                {
                    W("--" + m_Boundary + "\r\n");
                    if (f.fileName == null)
                        W("Content-Disposition: form-data; name=\"" + f.name + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    else
                        W("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
