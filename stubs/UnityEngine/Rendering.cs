// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): rendering. Inert: nothing is drawn;
// the objects keep what is set on them. Camera converts points with a plain orthographic mapping.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public struct LayerMask
    {
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "UI_Dialog", "GameResult" };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_Names.Length; i++)
            {
                if (s_Names[i].Length > 0 && s_Names[i] == layerName) return i;
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool hdr;
        public bool useOcclusionCulling = true;
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        private Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public int pixelWidth { get { return (int)(m_Rect.width * Screen.width); } }
        public int pixelHeight { get { return (int)(m_Rect.height * Screen.height); } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// Always maps orthographically and ignores camera rotation, even with orthographic false;
        /// Unity projects with perspective then.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float h = orthographicSize * 2f;
            float w = h * aspect;
            Rect pr = pixelRect;
            return new Vector3(pr.x + ((position.x - cam.x) / w + 0.5f) * pr.width, pr.y + ((position.y - cam.y) / h + 0.5f) * pr.height, position.z - cam.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float h = orthographicSize * 2f;
            float w = h * aspect;
            Rect pr = pixelRect;
            float vx = pr.width == 0f ? 0.5f : (position.x - pr.x) / pr.width;
            float vy = pr.height == 0f ? 0.5f : (position.y - pr.y) / pr.height;
            return new Vector3(cam.x + (vx - 0.5f) * w, cam.y + (vy - 0.5f) * h, cam.z + position.z);
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Gives a new Shader for any name; Unity returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Color color { get; set; }
        public int passCount { get { return 1; } }

        /// <summary>
        /// Only _MainTex is kept; the other setters drop their values, which Unity stores on the
        /// material.
        /// </summary>
        public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
        public void SetTexture(int nameID, Texture texture) { }
        public void SetFloat(string propertyName, float value) { }
        public void SetVector(string propertyName, Vector4 vector) { }
        public void SetTextureScale(string propertyName, Vector2 scale) { }
        public bool SetPass(int pass) { return true; }
    }

    public sealed class Sprite : Object
    {
        public Bounds bounds { get; set; }
        public Rect rect { get; set; }
        public Texture2D texture { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }

        public void SetTriangles(int[] triangles, int submesh) { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// Gives the shared material itself; Unity makes a per-renderer copy on first access.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Bounds bounds { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Color m_Color = Color.white;

        public Sprite sprite { get; set; }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        public void SetVertexCount(int count) { }
        public void SetPosition(int index, Vector3 position) { }
        public void SetWidth(float start, float end) { }
    }

    public sealed class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void End() { }
    }

    public sealed class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public sealed class ParticleSystem : Component
    {
        private bool m_Emission = true;

        public bool enableEmission { get { return m_Emission; } set { m_Emission = value; } }
        public void Play() { }
        public void Stop() { }
    }
}
