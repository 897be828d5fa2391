// Stand-in of the Unity engine (UnityEngine): renderers, materials, shaders, textures, meshes, text meshes, GUI and gizmos. Keeps the values set, draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Material, mesh, renderer and text-mesh values are kept in memory so game code can read them
    /// back. Reading Renderer.material or MeshFilter.mesh gives that component its own copy of the
    /// shared material or mesh the first time. Renderer bounds come from the mesh vertices or an
    /// estimated text box, and visibility tests the box centre against Camera.allCameras.
    /// </summary>
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        internal Shader() { }

        // Unity answers null for an unknown shader; the stand-in knows every name.
        public static Shader Find(string name)
        {
            Shader s;
            if (name == null) return null;
            if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        // Replaced, never changed in place, so that a copy made by Object.Instantiate keeps its own values.
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        int queue = -1;

        static Dictionary<string, T> With<T>(Dictionary<string, T> d, string key, T value)
        {
            var copy = new Dictionary<string, T>(d);
            copy[key] = value;
            return copy;
        }

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            queue = source.queue;
            colors = source.colors; textures = source.textures; offsets = source.offsets; scales = source.scales;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        // -1 means "the shader's queue"; Unity answers the shader's queue then (Geometry = 2000).
        public int renderQueue { get { return queue < 0 ? 2000 : queue; } set { queue = value; } }

        // An unset colour answers white, the default of the usual tint properties.
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetColor(string propertyName, Color color) { colors = With(colors, propertyName, color); }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetTexture(string propertyName, Texture texture) { textures = With(textures, propertyName, texture); }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets = With(offsets, propertyName, offset); }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
        public void SetTextureScale(string propertyName, Vector2 scale) { scales = With(scales, propertyName, scale); }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        int instancedFor;   // the instance id that owns the instanced materials (a copy made by Instantiate does not)

        bool instanced { get { return instancedFor == GetInstanceID(); } set { instancedFor = value ? GetInstanceID() : 0; } }

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
        }

        // As in Unity, reading material gives this renderer its own copies of the shared materials, once.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { sharedMaterials = value; instanced = true; }
        }

        void Instance()
        {
            if (instanced) return;
            if (shared.Length == 0) shared = new Material[] { null };
            for (int i = 0; i < shared.Length; i++)
            {
                var m = shared[i] != null ? new Material(shared[i]) : new Material(Shader.Find("Diffuse"));
                if (shared[i] != null) m.name = shared[i].name + " (Instance)";
                shared[i] = m;
            }
            instanced = true;
        }

        // World-space box of the mesh (MeshFilter) or of the text (TextMesh); an empty box at the position otherwise.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                var tm = GetComponent<TextMesh>();
                if (tm != null) return tm.WorldBounds();
                var mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                if (mesh == null || mesh.vertexCount == 0) return new Bounds(t.position, Vector3.zero);
                // Each vertex is moved into world space before the box is taken, so a rotated mesh
                // gets a tight box; Unity instead turns the mesh's local box into a world box,
                // which can be larger.
                return BoxOf(t, mesh.VerticesNoCopy);
            }
        }

        // A renderer with no mesh, text or particles draws nothing, so no camera sees it.
        bool DrawsSomething()
        {
            var tm = GetComponent<TextMesh>();
            var mf = GetComponent<MeshFilter>();
            var pe = GetComponent<ParticleEmitter>();
            return (tm != null && !string.IsNullOrEmpty(tm.text)) || (mf != null && mf.sharedMesh != null && mf.sharedMesh.vertexCount > 0)
                || (pe != null && pe.particleCount > 0);
        }

        internal static Bounds BoxOf(Transform t, IList<Vector3> localPoints)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (var lp in localPoints)
            {
                Vector3 p = t.TransformPoint(lp);
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // Seen by some enabled camera: the box centre lies inside a camera's view.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy || !DrawsSomething()) return false;
                Vector3 c = bounds.center;
                foreach (var cam in Camera.allCameras)
                {
                    Vector3 v = cam.WorldToViewportPoint(c);
                    // Only the centre point is tested, and no scene-view camera or shadow pass
                    // counts; in Unity a renderer whose centre is off screen but whose edge still
                    // shows counts as visible.
                    if (v.z >= cam.near && v.z <= cam.far && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0], uvs2 = new Vector2[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];

        public Mesh() { name = ""; }

        internal Mesh Copy()
        {
            return new Mesh { name = name, verts = verts, norms = norms, uvs = uvs, uvs2 = uvs2, cols = cols, tris = tris };
        }

        internal Vector3[] VerticesNoCopy { get { return verts; } }

        // As in Unity, the arrays are handed out and taken in as copies.
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = Copy(value); } }
        public Vector2[] uv2 { get { return (Vector2[])uvs2.Clone(); } set { uvs2 = Copy(value); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Copy(value); } }
        /// <summary>
        /// Any indices are kept as given here; Unity refuses a triangle list whose length is not a
        /// multiple of three, or whose indices reach past the vertex count, and reports an error
        /// instead.
        /// </summary>
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = Copy(value); } }
        public int vertexCount { get { return verts.Length; } }

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; uvs2 = new Vector2[0];
            cols = new Color[0]; tris = new int[0];
        }

        /// <summary>
        /// This does nothing here, while Unity's Optimize may reorder the vertices and triangles
        /// for faster drawing, so their order can change there but never here.
        /// </summary>
        public void Optimize() { }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        int instancedFor;   // the instance id that owns the instanced mesh (a copy made by Instantiate does not)

        bool instanced { get { return instancedFor == GetInstanceID(); } set { instancedFor = value ? GetInstanceID() : 0; } }

        public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh, once.
        public Mesh mesh
        {
            get
            {
                if (!instanced || shared == null)
                {
                    shared = shared != null ? shared.Copy() : new Mesh();
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }

        // Estimated extent of the text (no font is rasterised): a line is characterSize tall, a character half as wide.
        internal Bounds WorldBounds()
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = System.Math.Max(longest, l.Length);
            float w = longest * characterSize * 0.5f;
            float h = (text ?? "").Length == 0 ? 0f : characterSize * (1f + (lines.Length - 1) * lineSpacing);
            int a = (int)anchor;
            float left = -(a % 3) * 0.5f * w, top = (a / 3) * 0.5f * h;
            var corners = new[] { new Vector3(left, top, offsetZ), new Vector3(left + w, top - h, offsetZ) };
            return Renderer.BoxOf(transform, corners);
        }
    }

    public class GUIElement : Behaviour { }
    public class GUITexture : GUIElement { }
    public class GUILayer : Behaviour { }

    public static class GUI
    {
        public static bool enabled { get; set; } = true;
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
