// Stand-in for the Unity engine (UnityEngine.dll): cameras, renderers, meshes, materials and
// textures. Nothing is drawn: renderers keep their state and their world bounds, and a screenshot
// is a blank image of the screen's size.
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's rendering classes so scenes can run headless: materials, meshes and
    /// renderers only hold their data, a renderer's world bounds come from its MeshFilter's
    /// vertices through the Transform, and Camera maps points with a perspective projection sized
    /// by Screen.
    /// </summary>
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        internal readonly HashSet<string> properties;

        /// <summary>The stand-in's own: a shader of that name that declares these properties.</summary>
        public Shader(string name, params string[] properties)
        {
            this.name = name;
            this.properties = new HashSet<string>(properties);
            known[name] = this;
        }

        public static Shader Find(string name) { Shader s; return known.TryGetValue(name, out s) ? s : null; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Decodes PNG or JPEG bytes and takes the image's size, as Unity does.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the decoded size is kept here, while Unity also replaces the texture's pixels
            // with the image.
            try
            {
                ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empty here, while in Unity Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = string.Empty; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public bool HasProperty(string propertyName)
        {
            // True here for any property set on this material as well, while Unity asks only the
            // shader.
            return (shader != null && shader.properties.Contains(propertyName)) || colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public Bounds bounds
        {
            // Worked out from the vertices on every read, so RecalculateBounds below does nothing,
            // while Unity keeps a stored box.
            get
            {
                if (vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }

        public void RecalculateBounds() { }
        /// <summary>
        /// Empty here: unlike Unity, no normals are computed.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Unity's mesh getter hands out a per-object copy of the shared mesh, while here it is the
        /// same Mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    internal static class WorldBounds
    {
        public static Bounds Of(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            }
            return b;
        }

        public static Bounds OfMesh(GameObject g)
        {
            MeshFilter mf = g.GetComponent<MeshFilter>();
            if (mf == null || mf.sharedMesh == null)
            {
                return new Bounds(g.transform.position, Vector3.zero);
            }
            return Of(g.transform, mf.sharedMesh.bounds);
        }
    }

    public class Renderer : Component
    {
        private Material[] mats = new Material[0];
        private bool[] owned = new bool[0];

        public bool enabled = true;

        public Bounds bounds { get { return WorldBounds.OfMesh(gameObject); } }

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); owned = new bool[mats.Length]; }
        }

        /// <summary>The renderer's own copies, made on first use and named "name (Instance)".</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                {
                    if (!owned[i] && mats[i] != null)
                    {
                        mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
                        owned[i] = true;
                    }
                }
                return (Material[])mats.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get { return mats.Length > 0 ? materials[0] : null; }
            set
            {
                if (mats.Length == 0)
                {
                    sharedMaterial = value;
                    return;
                }
                mats[0] = value;
                owned[0] = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> points = new List<Vector3>();

        public int positionCount
        {
            get { return points.Count; }
            set { while (points.Count < value) { points.Add(Vector3.zero); } if (points.Count > value) { points.RemoveRange(value, points.Count - value); } }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An index past the end grows the line here, while Unity keeps positionCount and
            // reports the index as out of bounds.
            if (index >= positionCount)
            {
                positionCount = index + 1;
            }
            points[index] = position;
        }

    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Light : Behaviour { }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Player.AllObjects())
                {
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null && c.enabled)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        private float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>Screen pixels, origin bottom left, to a ray from the near plane (perspective).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2f - 1f;
            float ny = pos.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = (local.x / (local.z * TanHalf * aspect) + 1f) * 0.5f * Screen.width;
            float y = (local.y / (local.z * TanHalf) + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen size times superSize: nothing is rendered here.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            // The file is written at once here, while Unity writes it at the end of the frame.
            int w = Screen.width * superSize, h = Screen.height * superSize;
            using (FileStream fs = File.Create(filename))
            {
                new ImageWriter().WritePng(new byte[w * h * 3], w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, fs);
            }
        }

        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
    }
}
