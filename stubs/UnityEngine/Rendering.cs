// Stand-in for the Unity engine: textures, meshes, materials, shaders and renderers.
// They hold their values and draw nothing; bounds are computed from the mesh and transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // A PNG's size is read from its header.
        public bool LoadImage(byte[] data)
        {
            // Unity decodes PNG and JPG data into pixels. This stub keeps no pixels and only reads
            // a PNG's width and height as big-endian numbers at bytes 16 to 23, so bytes 00 00 01
            // 00 at 16 to 19 give a width of 256. Other non-null data, JPEG included, leaves the
            // size as it was and still answers true.
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return data != null;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's MeshFilter.mesh hands out a copy of the shared mesh made for this filter. Here
        /// it is the shared mesh itself, created empty only when none is set, so edits reach every
        /// holder of that mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        Material[] m_shared = new Material[0];
        bool m_own; // materials already copied for this renderer

        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get { return (Material[])m_shared.Clone(); } set { m_shared = value != null ? (Material[])value.Clone() : new Material[0]; m_own = false; } }
        public Material sharedMaterial
        {
            get { return m_shared.Length > 0 ? m_shared[0] : null; }
            set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_own = false; }
        }
        // As the engine does, the first use copies the shared materials for this renderer alone.
        public Material[] materials
        {
            get
            {
                if (!m_own)
                {
                    for (int i = 0; i < m_shared.Length; i++)
                        if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
                    m_own = true;
                }
                return (Material[])m_shared.Clone();
            }
            set { sharedMaterials = value; m_own = true; }
        }
        public Material material
        {
            get
            {
                if (m_shared.Length == 0 || m_shared[0] == null) sharedMaterial = new Material(Shader.Find("Diffuse"));
                return materials[0];
            }
            set { sharedMaterial = value; m_own = true; }
        }
        public bool useLightProbes { get; set; }
        internal override Component CloneComponent()
        {
            var r = (Renderer)base.CloneComponent();
            r.m_shared = (Material[])m_shared.Clone();
            return r;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        // No skinning here: the baked mesh is the shared mesh as it is.
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null || sharedMesh == null) return;
            mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
            mesh.triangles = (int[])sharedMesh.triangles.Clone();
            mesh.bounds = sharedMesh.bounds;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Unity returns a copy of a mesh array on each read. Here vertices, triangles and uv give
        /// the stored arrays, so writing into one that was read changes the mesh. No setter checks
        /// triangle indices against the vertex count, as Unity does.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var t = new List<int>(); var u = new List<Vector2>();
            // subMeshIndex is ignored and all triangles go into one list. With mergeSubMeshes
            // false only subMeshCount is set, to the number of entries, where Unity keeps each
            // entry's triangles as a submesh of their own.
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int start = v.Count;
                foreach (Vector3 p in ci.mesh.vertices) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (int i in ci.mesh.triangles) t.Add(start + i);
                u.AddRange(ci.mesh.uv);
            }
            vertices = v.ToArray(); triangles = t.ToArray(); uv = u.ToArray();
            subMeshCount = mergeSubMeshes ? 1 : Math.Max(1, combine.Length);
            RecalculateBounds();
        }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    internal static class RenderUtil
    {
        // The world box around a local box under a transform.
        internal static Bounds WorldBounds(Bounds local, Transform t)
        {
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? -e.x : e.x, (i & 2) != 0 ? -e.y : e.y, (i & 4) != 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class Shader : Object
    {
        public int renderQueue { get; set; } = 2000;
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        // The same object for the same name, as the engine does.
        public static Shader Find(string name)
        {
            // Unity answers null for a shader name it does not know; this stub makes and keeps a
            // shader for any name.
            lock (s_shaders) { if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name }; return s; }
        }
        internal static string NameOf(int id) { lock (s_ids) foreach (var kv in s_ids) if (kv.Value == id) return kv.Key; return "#" + id; }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; m_queue = source.m_queue;
            m_props = new Dictionary<string, object>(source.m_props);
        }
        public Shader shader { get; set; }
        int m_queue = -1;
        public int renderQueue { get { return m_queue >= 0 ? m_queue : shader != null ? shader.renderQueue : 2000; } set { m_queue = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string name, T def) { return m_props.TryGetValue(name, out object v) && v is T t ? t : def; }
        public bool HasProperty(string name) { return m_props.ContainsKey(name); }
        public void SetColor(string name, Color c) { m_props[name] = c; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetTexture(string name, Texture t) { m_props[name] = t; }
        public void SetTexture(int id, Texture t) { SetTexture(Shader.NameOf(id), t); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetFloat(string name, float f) { m_props[name] = f; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetVector(string name, Vector4 v) { m_props[name] = v; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTextureOffset(string name, Vector2 o) { m_props[name + "#offset"] = o; }
        public void SetTextureScale(string name, Vector2 s) { m_props[name + "#scale"] = s; }
    }
}

namespace UnityEngine
{

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
        // Unity 4's old switch: the light's object is active.
        public bool active { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    // Emits nothing; Play/Stop/Simulate keep its clock, which follows Time while playing.
    public class ParticleSystem : Component
    {
        float m_time, m_stamp;
        bool m_playing, m_paused;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float time
        {
            get { return m_playing && !m_paused ? m_time + (Time.time - m_stamp) : m_time; }
            set { m_time = value; m_stamp = Time.time; }
        }
        ParticleSystem[] Tree(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Tree(withChildren))
            {
                if (!p.m_playing || p.m_paused) { p.m_time = p.m_paused ? p.m_time : 0f; p.m_stamp = Time.time; }
                p.m_playing = true; p.m_paused = false;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) { p.m_time = p.time; p.m_playing = p.m_paused = false; } }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Tree(withChildren)) { p.m_time = (restart ? 0f : p.time) + t; p.m_stamp = Time.time; p.m_paused = true; p.m_playing = true; }
        }
    }
}
