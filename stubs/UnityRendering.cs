// Stand-in for Unity's rendering types (UnityEngine, UnityEngine.Rendering): meshes with their data,
// materials with named properties, textures that keep their pixels, renderers, lights and cameras.
// Nothing is drawn; the values are kept so that they can be read back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum RenderQueue { Geometry = 2000, Transparent = 3000 }
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
    public enum LightShadows { None, Hard, Soft }
    public enum TextureFormat { RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Mesh : Object
    {
        /// <summary>
        /// These arrays are stored and returned as they are, while Unity's mesh properties copy on
        /// get and set, so editing a returned array here changes the mesh.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public IndexFormat indexFormat { get; set; }

        internal override Object Copy()
        {
            var m = (Mesh)base.Copy();
            m.vertices = (Vector3[])vertices.Clone();
            m.normals = (Vector3[])normals.Clone();
            m.uv = (Vector2[])uv.Clone();
            m.colors = (Color[])colors.Clone();
            m.colors32 = (Color32[])colors32.Clone();
            m.triangles = (int[])triangles.Clone();
            return m;
        }

        /// <summary>Each vertex normal is the normalised sum of the face normals around it.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                int a = triangles[t], b = triangles[t + 1], c = triangles[t + 2];
                Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }

        /// <summary>
        /// Both do nothing here; Unity computes tangents and refits the bounds.
        /// </summary>
        public void RecalculateTangents() { }
        public void RecalculateBounds() { }

        internal static readonly Mesh Cube = BuildCube();
        internal static readonly Mesh Sphere = BuildSphere(12, 24);

        private static Mesh BuildCube()
        {
            var verts = new List<Vector3>();
            var tris = new List<int>();
            Vector3[] axes = { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) };
            foreach (Vector3 axis in axes)
                foreach (float sign in new[] { 1f, -1f })
                {
                    Vector3 n = axis * sign;
                    Vector3 u = new Vector3(axis.y, axis.z, axis.x), v = Vector3.Cross(n, u);
                    int start = verts.Count;
                    foreach (var (su, sv) in new[] { (-1f, -1f), (1f, -1f), (1f, 1f), (-1f, 1f) })
                        verts.Add((n + u * su + v * sv) * 0.5f);
                    tris.AddRange(new[] { start, start + 2, start + 1, start, start + 3, start + 2 });
                }
            var mesh = new Mesh { name = "Cube", vertices = verts.ToArray(), triangles = tris.ToArray() };
            mesh.RecalculateNormals();
            return mesh;
        }

        private static Mesh BuildSphere(int rings, int segments)
        {
            var verts = new List<Vector3>();
            for (int r = 0; r <= rings; r++)
                for (int s = 0; s <= segments; s++)
                {
                    float lat = Mathf.PI * r / rings, lon = 2f * Mathf.PI * s / segments;
                    verts.Add(new Vector3(Mathf.Sin(lat) * Mathf.Cos(lon), Mathf.Cos(lat), Mathf.Sin(lat) * Mathf.Sin(lon)) * 0.5f);
                }
            var tris = new List<int>();
            for (int r = 0; r < rings; r++)
                for (int s = 0; s < segments; s++)
                {
                    int a = r * (segments + 1) + s, b = a + segments + 1;
                    tris.AddRange(new[] { a, a + 1, b, a + 1, b + 1, b });
                }
            return new Mesh { name = "Sphere", vertices = verts.ToArray(), triangles = tris.ToArray(), normals = verts.Select(v => v.normalized).ToArray() };
        }
    }

    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// format and mipChain are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public TextureWrapMode wrapMode { get; set; }

        public void SetPixels(Color[] colors) => _pixels = (Color[])colors.Clone();
        /// <summary>
        /// Coordinates index the array directly; Unity clamps or repeats out-of-range coordinates
        /// by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[y * width + x];
        public void Apply() { }
    }

    /// <summary>Named texture and colour properties; a copy takes them, the shader and the render queue.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> _props;
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader, params string[] properties)
        {
            this.shader = shader;
            _props = properties.ToDictionary(p => p, p => (object)null);
            renderQueue = (int)RenderQueue.Geometry;
        }

        /// <summary>
        /// Enabled keywords are not copied, unlike Unity's copy constructor.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            _props = new Dictionary<string, object>(source._props);
        }

        internal static readonly Material Default = new Material(new Shader("Standard"), "_MainTex", "_Color") { name = "Default-Material" };

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public bool HasProperty(string property) => _props.ContainsKey(property);
        /// <summary>
        /// An unlisted property is added, after which HasProperty reports it; in Unity HasProperty
        /// depends only on the shader.
        /// </summary>
        public void SetTexture(string property, Texture value) => _props[property] = value;
        public Texture GetTexture(string property) => _props.TryGetValue(property, out object v) ? v as Texture : null;
        public void SetColor(string property, Color value) => _props[property] = value;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void SetFloat(string property, float value) => Values[property] = value;
        public float GetFloat(string property) => Values.TryGetValue(property, out object v) ? (float)v : 0f;
    }

    public class Renderer : Component
    {
        private MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public Material sharedMaterial { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Values.Clear();
            foreach (var kv in _block.Values) properties.Values[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            foreach (var kv in properties.Values) _block.Values[kv.Key] = kv.Value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float range { get; set; } = 10f;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public LightRenderMode renderMode { get; set; }
        public LightShadows shadows { get; set; }
    }

    /// <summary>
    /// main takes the first camera of an active object, with no tag or enabled check; Unity returns
    /// the first enabled camera tagged MainCamera.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>The first camera of the active scene.</summary>
        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault();
    }
}
