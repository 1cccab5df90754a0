// Stand-in for the Unity engine: rendering objects as state holders.
// Materials, renderers, meshes, camera, particles, render settings. Nothing is drawn; the camera does the
// projection maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, where Find returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Material properties are kept by name; _Color backs color.
    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }

        T Get<T>(string n, T def) => m_Props.TryGetValue(n, out object v) && v is T t ? t : def;
        public void SetColor(string n, Color c) => m_Props[n] = c;
        public Color GetColor(string n) => Get(n, n == "_Color" || n == "_TintColor" ? Color.white : Color.clear);
        public void SetFloat(string n, float v) => m_Props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetTexture(string n, Texture t) => m_Props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 v) => m_Props[n + "_ST_Offset"] = v;
        public void SetTextureScale(string n, Vector2 v) => m_Props[n + "_ST_Scale"] = v;
        public Vector2 GetTextureScale(string n) => Get(n + "_ST_Scale", Vector2.one);

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }

        // As in Unity, reading material(s) makes this renderer's own copies the first time.
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_Instanced = true; } }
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
    }

    public enum MeshTopology { LineStrip = 4 }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Indices and topology are discarded and Optimize does nothing in this stub, unlike Unity,
        /// which stores the indices in the submesh and reorders the mesh data.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { }
        public void Optimize() { }
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;
        public int vertexCount => vertices.Length;
        /// <summary>
        /// Every normal is set to Vector3.back whatever the vertex positions, unlike Unity, which
        /// computes normals from the mesh's triangles.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) / 2, max - min);
        }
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
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);

        public float aspect => pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1;
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public Rect pixelRect => new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight);

        // Viewport (0..1, z = distance along the view) from a world point, and back.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float halfH = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Math.Abs(halfH) < 1e-12f) halfH = 1e-12f;
            float halfW = halfH * aspect;
            return new Vector3(0.5f + v.x / halfW * 0.5f, 0.5f + v.y / halfH * 0.5f, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ViewportToScreenPoint(Vector3 vp) => new Vector3(pixelRect.x + vp.x * pixelWidth, pixelRect.y + vp.y * pixelHeight, vp.z);
    }

    public enum ParticleSystemStopBehavior { StopEmitting = 1 }

    // Particle systems keep their settings and play state; no particles are simulated.
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] MinMaxCurve m_StartSize = 1, m_Rate = 10;
        [NonSerialized] bool m_Playing;

        public Color startColor { get => m_StartColor.color; set => m_StartColor = value; }
        public float startSize { get => m_StartSize.constant; set => m_StartSize = value; }
        public float emissionRate { get => m_Rate.constant; set => m_Rate = value; }
        public bool isPlaying => m_Playing;
        public bool isStopped => !m_Playing;

        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; if (withChildren) Children(p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_Playing = false;
            if (withChildren) Children(p => p.Stop(false, stopBehavior));
        }

        void Children(Action<ParticleSystem> f)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) f(p);
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public float lengthScale = 2;
    }
}
