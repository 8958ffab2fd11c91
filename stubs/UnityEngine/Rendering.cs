// Stand-in for Unity's rendering, lights, particles, audio, settings, GUI and gizmos: they store what they are given.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum TextureFormat
    {
        RGB24
    }

    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }

    public enum ShadowResolution
    {
        Low,
        Medium,
        High
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class Shader : Object
    {
        internal Shader()
        {
        }
    }

    public class Texture : Object
    {
        [SerializeField]
        int widthValue;
        [SerializeField]
        int heightValue;
        [SerializeField]
        FilterMode filterModeValue = FilterMode.Bilinear;

        protected Texture()
        {
        }

        internal Texture(int width, int height)
        {
            widthValue = width;
            heightValue = height;
        }

        public int width
        {
            get { return widthValue; }
        }

        public int height
        {
            get { return heightValue; }
        }

        public FilterMode filterMode
        {
            get { return filterModeValue; }
            set { filterModeValue = value; }
        }
    }

    public class Texture2D : Texture
    {
        // Made on the first SetPixel; until then every pixel is clear.
        Color[] pixels;

        Texture2D()
        {
        }

        public Texture2D(int width, int height) : base(width, height)
        {
        }

        /// <summary>
        /// The format and mip-chain arguments are ignored in this stub; Unity creates the texture
        /// in that format, with mipmaps when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            if (pixels == null)
            {
                pixels = new Color[width * height];
            }
            pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels == null || width == 0 || height == 0)
            {
                return Color.clear;
            }
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        /// <summary>
        /// Does nothing in this stub, so a SetPixel change can be read back at once through
        /// GetPixel; Unity uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply()
        {
        }
    }

    // A blank sprite: only its name says what it would show.
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        const string ColorName = "_Color";
        const string MainTexName = "_MainTex";

        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        // The shader's own properties, as the game's shaders have them.
        readonly HashSet<string> properties = new HashSet<string> { ColorName, "_XRayColor", MainTexName };

        Material()
        {
        }

        /// <summary>
        /// The shader is ignored in this stub; Unity builds the material from it.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, Color> c in source.colors)
            {
                colors[c.Key] = c.Value;
            }
            foreach (KeyValuePair<string, Texture> t in source.textures)
            {
                textures[t.Key] = t.Value;
            }
            foreach (KeyValuePair<string, Vector2> o in source.offsets)
            {
                offsets[o.Key] = o.Value;
            }
            properties.UnionWith(source.properties);
        }

        public Color color
        {
            get { return GetColor(ColorName); }
            set { SetColor(ColorName, value); }
        }

        public Texture mainTexture
        {
            get { return textures.TryGetValue(MainTexName, out Texture t) ? t : null; }
            set { SetTexture(MainTexName, value); }
        }

        /// <summary>
        /// Unity answers from the material's shader; this stub checks a fixed set of names plus any
        /// name set through this class.
        /// </summary>
        public bool HasProperty(string name)
        {
            return properties.Contains(name);
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
            properties.Add(name);
        }

        // _Color starts white; a colour never set reads clear.
        public Color GetColor(string name)
        {
            if (colors.TryGetValue(name, out Color value))
            {
                return value;
            }
            return name == ColorName ? Color.white : Color.clear;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
            properties.Add(name);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            offsets[name] = value;
            properties.Add(name);
        }

        public Vector2 GetTextureOffset(string name)
        {
            return offsets.TryGetValue(name, out Vector2 value) ? value : Vector2.zero;
        }
    }

    public class Mesh : Object
    {
        Vector3[] verticesValue = new Vector3[0];
        readonly List<int[]> subMeshes = new List<int[]>();

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])verticesValue.Clone(); }
            set { verticesValue = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        // Every submesh's triangles, in order.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] t in subMeshes)
                {
                    all.AddRange(t);
                }
                return all.ToArray();
            }
            set
            {
                subMeshes.Clear();
                subMeshes.Add(value == null ? new int[0] : (int[])value.Clone());
            }
        }

        // Unity keeps the bounds fitted to the vertices.
        public Bounds bounds
        {
            get
            {
                if (verticesValue.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Bounds b = new Bounds(verticesValue[0], Vector3.zero);
                foreach (Vector3 v in verticesValue)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            verticesValue = inVertices == null ? new Vector3[0] : inVertices.ToArray();
        }

        /// <summary>
        /// Unity rejects a submesh index at or beyond subMeshCount; this stub instead adds empty
        /// submeshes until the index exists, so SetTriangles(list, 2) on a mesh with one submesh
        /// leaves submesh 1 empty.
        /// </summary>
        public void SetTriangles(List<int> triangles, int submesh)
        {
            while (subMeshes.Count <= submesh)
            {
                subMeshes.Add(new int[0]);
            }
            subMeshes[submesh] = triangles == null ? new int[0] : triangles.ToArray();
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name + " Instance";
            copy.verticesValue = (Vector3[])verticesValue.Clone();
            foreach (int[] t in subMeshes)
            {
                copy.subMeshes.Add((int[])t.Clone());
            }
            return copy;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        Material sharedMaterialValue;
        // The copy this renderer made of its material, which it may change alone.
        Material ownMaterial;

        public Material sharedMaterial
        {
            get { return sharedMaterialValue; }
            set { sharedMaterialValue = value; }
        }

        // This renderer's own material: the shared one is copied on first use, as in Unity.
        public Material material
        {
            get
            {
                if (sharedMaterialValue == null)
                {
                    sharedMaterialValue = new Material((Shader)null);
                    sharedMaterialValue.name = "Default-Material";
                }
                if (!ReferenceEquals(sharedMaterialValue, ownMaterial))
                {
                    ownMaterial = new Material(sharedMaterialValue);
                    ownMaterial.name = sharedMaterialValue.name + " (Instance)";
                    sharedMaterialValue = ownMaterial;
                }
                return ownMaterial;
            }
            set { sharedMaterialValue = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField]
        Mesh sharedMeshValue;
        // The copy this filter made of its mesh.
        Mesh ownMesh;

        public Mesh sharedMesh
        {
            get { return sharedMeshValue; }
            set { sharedMeshValue = value; }
        }

        // This filter's own mesh: the shared one is copied on first use, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (sharedMeshValue == null)
                {
                    ownMesh = new Mesh();
                    sharedMeshValue = ownMesh;
                }
                else if (!ReferenceEquals(sharedMeshValue, ownMesh))
                {
                    ownMesh = sharedMeshValue.Copy();
                    sharedMeshValue = ownMesh;
                }
                return ownMesh;
            }
            set { sharedMeshValue = value; }
        }
    }

    public class Light : Behaviour
    {
        [SerializeField]
        float intensityValue = 1f;

        public float intensity
        {
            get { return intensityValue; }
            set { intensityValue = value; }
        }
    }

    public class TextMesh : Component
    {
        [SerializeField]
        string textValue = "";

        public string text
        {
            get { return textValue; }
            set { textValue = value; }
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        uint randomSeedValue;
        [SerializeField]
        float emissionRate = 10f;
        bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public uint randomSeed
        {
            get { return randomSeedValue; }
            set { randomSeedValue = value; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        /// <summary>
        /// Only sets the flag in this stub; Unity also starts emitting particles.
        /// </summary>
        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        // A view of its system's emission, so changes made through a copy reach the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(system.emissionRate); }
                set { system.emissionRate = value.constant; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Empty in this stub, so nothing is heard; Unity plays the source's clip.
        /// </summary>
        public void Play()
        {
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static bool fog;
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit;
        public static ShadowQuality shadows = ShadowQuality.All;
        public static ShadowResolution shadowResolution = ShadowResolution.Medium;
        public static int antiAliasing;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        // The labels OnGUI gave this frame (EngineHost.GuiLabels); nothing is drawn.
        internal static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(text);
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        /// <summary>
        /// Both draw calls are empty in this stub; Unity draws the sphere in the Scene view while
        /// gizmos are drawn.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
