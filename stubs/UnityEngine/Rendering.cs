// Stand-in for the Unity engine: rendering objects as state holders.
// Materials, renderers, meshes, camera, particles, render settings. Nothing is drawn; the camera does the
// projection maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { lock (s_Ids) { if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
        internal static string NameOf(int id) { lock (s_Ids) { foreach (var kv in s_Ids) if (kv.Value == id) return kv.Key; } return "#" + id; }
        public bool isSupported => true;
        public int renderQueue => 2000;
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
    }

    // Material properties are kept by name; _Color and _MainTex back color and mainTexture.
    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value; }

        T Get<T>(string n, T def) => m_Props.TryGetValue(n, out object v) && v is T t ? t : def;
        public bool HasProperty(string n) => true;
        public bool HasProperty(int id) => true;
        public void SetColor(string n, Color c) => m_Props[n] = c;
        public void SetColor(int id, Color c) => SetColor(Shader.NameOf(id), c);
        public Color GetColor(string n) => Get(n, n == "_Color" || n == "_TintColor" ? Color.white : Color.clear);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetFloat(string n, float v) => m_Props[n] = v;
        public void SetFloat(int id, float v) => SetFloat(Shader.NameOf(id), v);
        public float GetFloat(string n) => Get(n, 0f);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string n, int v) => m_Props[n] = (float)v;
        public void SetInt(int id, int v) => SetInt(Shader.NameOf(id), v);
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetVector(string n, Vector4 v) => m_Props[n] = v;
        public void SetVector(int id, Vector4 v) => SetVector(Shader.NameOf(id), v);
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public void SetTexture(string n, Texture t) => m_Props[n] = t;
        public void SetTexture(int id, Texture t) => SetTexture(Shader.NameOf(id), t);
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public Texture GetTexture(int id) => GetTexture(Shader.NameOf(id));
        public void SetTextureOffset(string n, Vector2 v) => m_Props[n + "_ST_Offset"] = v;
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST_Offset", Vector2.zero);
        public void SetTextureScale(string n, Vector2 v) => m_Props[n + "_ST_Scale"] = v;
        public Vector2 GetTextureScale(string n) => Get(n + "_ST_Scale", Vector2.one);
        public void EnableKeyword(string k) => m_Keywords.Add(k);
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => m_Keywords.Contains(k);
        public void SetOverrideTag(string tag, string val) { }
        public void SetPass(int pass) { }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public ShadowCastingMode shadowCastingMode;
        public bool receiveShadows = true;
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }

        // As in Unity, reading material(s) makes this renderer's own copies the first time.
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_Instanced = true; } }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } set { sharedMaterials = value; m_Instanced = true; } }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size = Vector2.one;
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        [NonSerialized] int[] m_Indices = new int[0];
        [NonSerialized] MeshTopology m_Topology;
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { m_Indices = (int[])indices.Clone(); m_Topology = topology; if (topology == MeshTopology.Triangles) triangles = (int[])indices.Clone(); }
        public int[] GetIndices(int submesh) => (int[])m_Indices.Clone();
        public MeshTopology GetTopology(int submesh) => m_Topology;
        public void Optimize() { }
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Color[] colors = new Color[0];
        public Color32[] colors32 = new Color32[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public int vertexCount => vertices.Length;
        public int subMeshCount { get; set; } = 1;
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void Clear(bool keepVertexLayout) => Clear();
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) / 2, max - min);
        }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); else uv2 = v.ToArray(); }
        public void SetColors(List<Color> c) => colors = c.ToArray();
        public void SetTriangles(int[] t, int submesh) => triangles = (int[])t.Clone();
        public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
        public int[] GetTriangles(int submesh) => (int[])triangles.Clone();
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool m_Instanced;
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced && sharedMesh != null) { sharedMesh = (Mesh)Object.Instantiate(sharedMesh); m_Instanced = true; }
                if (sharedMesh == null) { sharedMesh = new Mesh(); m_Instanced = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; m_Instanced = true; }
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static Material skybox { get; set; }
    }

    public struct Ray
    {
        Vector3 m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f, farClipPlane = 1000;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        public bool allowHDR, allowMSAA = true;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Headless.s_Objects)
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => Array.ConvertAll(Object.FindObjectsOfType<Camera>(), c => c);
        public static int allCamerasCount => allCameras.Length;

        public float aspect => pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1;
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public Rect pixelRect => new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight);
        public void Render() { }
        public void ResetAspect() { }

        // Viewport (0..1, z = distance along the view) from a world point, and back.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float halfH = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Math.Abs(halfH) < 1e-12f) halfH = 1e-12f;
            float halfW = halfH * aspect;
            return new Vector3(0.5f + v.x / halfW * 0.5f, 0.5f + v.y / halfH * 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 vp)
        {
            float halfH = orthographic ? orthographicSize : vp.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            var v = new Vector3((vp.x - 0.5f) * 2 * halfW, (vp.y - 0.5f) * 2 * halfH, vp.z);
            return transform.position + transform.rotation * v;
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 ViewportToScreenPoint(Vector3 vp) => new Vector3(pixelRect.x + vp.x * pixelWidth, pixelRect.y + vp.y * pixelHeight, vp.z);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3((p.x - pixelRect.x) / Math.Max(1, pixelWidth), (p.y - pixelRect.y) / Math.Max(1, pixelHeight), p.z);
        public Ray ViewportPointToRay(Vector3 vp)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(vp.x, vp.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(vp.x, vp.y, nearClipPlane + 1));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    // Particle systems keep their settings and play state; no particles are simulated.
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax, curveMultiplier;
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; curveMultiplier = 1; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem s) { m_System = s; }
            public float duration { get => m_System.duration; set => m_System.m_Duration = value; }
            public bool loop { get => m_System.loop; set => m_System.loop = value; }
            public bool playOnAwake { get => m_System.playOnAwake; set => m_System.playOnAwake = value; }
            public MinMaxGradient startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }
            public MinMaxCurve startSize { get => m_System.m_StartSize; set => m_System.m_StartSize = value; }
            public MinMaxCurve startSpeed { get => m_System.m_StartSpeed; set => m_System.m_StartSpeed = value; }
            public MinMaxCurve startLifetime { get => m_System.m_StartLifetime; set => m_System.m_StartLifetime = value; }
            public MinMaxCurve startDelay { get; set; }
            public MinMaxCurve gravityModifier { get => m_System.m_Gravity; set => m_System.m_Gravity = value; }
            public float simulationSpeed { get => m_System.playbackSpeed; set => m_System.playbackSpeed = value; }
            public int maxParticles { get => m_System.maxParticles; set => m_System.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => m_System.simulationSpace; set => m_System.simulationSpace = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem s) { m_System = s; }
            public bool enabled { get => m_System.enableEmission; set => m_System.enableEmission = value; }
            public MinMaxCurve rateOverTime { get => m_System.m_Rate; set => m_System.m_Rate = value; }
            public float rateOverTimeMultiplier { get => m_System.m_Rate.constant; set => m_System.m_Rate = value; }
        }

        [SerializeField] float m_Duration = 5;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] MinMaxCurve m_StartSize = 1, m_StartSpeed = 5, m_StartLifetime = 5, m_Gravity = 0, m_Rate = 10;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] int m_Emitted;
        public bool loop = true;
        public bool playOnAwake = true;
        public float playbackSpeed = 1;
        public int maxParticles = 1000;
        public bool enableEmission = true;
        public ParticleSystemSimulationSpace simulationSpace;
        public float time;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public float duration => m_Duration;
        public Color startColor { get => m_StartColor.color; set => m_StartColor = value; }
        public float startSize { get => m_StartSize.constant; set => m_StartSize = value; }
        public float startSpeed { get => m_StartSpeed.constant; set => m_StartSpeed = value; }
        public float startLifetime { get => m_StartLifetime.constant; set => m_StartLifetime = value; }
        public float emissionRate { get => m_Rate.constant; set => m_Rate = value; }
        public float gravityModifier { get => m_Gravity.constant; set => m_Gravity = value; }
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing;
        public bool isEmitting => m_Playing && !m_Paused && enableEmission;
        public int particleCount => m_Emitted;

        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) Children(p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_Playing = false; m_Paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_Emitted = 0;
            if (withChildren) Children(p => p.Stop(false, stopBehavior));
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (m_Playing) m_Paused = true; if (withChildren) Children(p => p.Pause(false)); }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { m_Emitted = 0; if (withChildren) Children(p => p.Clear(false)); }
        public void Emit(int count) => m_Emitted = Math.Min(maxParticles, m_Emitted + count);
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart = true) { }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => m_Playing || m_Emitted > 0;

        void Children(Action<ParticleSystem> f)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) f(p);
        }
    }

    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public float lengthScale = 2, velocityScale, cameraVelocityScale, maxParticleSize = 0.5f;
        public Mesh mesh;
    }
}
