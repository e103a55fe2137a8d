// Stand-in for the Unity engine: Renderer, SpriteRenderer, LineRenderer, Sprite, Texture, Texture2D,
// Material and Shader. Nothing is drawn; the components keep their state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        bool sharedSet;
        [NonSerialized] bool instanced;   // a copy (Instantiate) makes its own instance on first read, as in the engine

        // the engine's default material of this kind of renderer (each renderer gets its own copy here)
        internal virtual Material DefaultMaterial() => null;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// Visibility here means only that the renderer is enabled and its object is active. In
        /// Unity, isVisible is true only while some camera sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get
            {
                if (!sharedSet) { shared = DefaultMaterial(); sharedSet = true; }
                return shared;
            }
            set { shared = value; sharedSet = true; instanced = false; }
        }

        /// <summary>As in the engine: the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    Material source = sharedMaterial;
                    shared = source != null ? new Material(source) { name = source.name + " (Instance)" } : new Material(Shader.Find("Sprites/Default"));
                    sharedSet = true;
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; sharedSet = true; instanced = true; }
        }

        public Material[] sharedMaterials { get => sharedMaterial != null ? new[] { sharedMaterial } : new Material[0]; set => sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        public Material[] materials { get => new[] { material }; set => material = value != null && value.Length > 0 ? value[0] : null; }

        /// <summary>
        /// Renderers that do not override this, LineRenderer and ParticleSystemRenderer among them,
        /// give a zero-size box at the Transform position. Unity's bounds enclose what the renderer
        /// draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class SpriteRenderer : Renderer
    {
        Vector2? size_;

        internal override Material DefaultMaterial() => new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get => size_ ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero); set => size_ = value; }

        /// <summary>The sprite's box placed by the Transform (axis-aligned).</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = sprite.bounds;
                Vector3 c = local.center, e = local.extents;
                var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 4; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, 0f)));
                return b;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get => positions.Count;
            set
            {
                if (value < 0) value = 0;
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count) throw new ArgumentOutOfRangeException(nameof(index), "LineRenderer.SetPosition index out of bounds!");
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Count) throw new ArgumentOutOfRangeException(nameof(index), "LineRenderer.GetPosition index out of bounds!");
            return positions[index];
        }

        public void SetPositions(Vector3[] newPositions)
        {
            for (int i = 0; i < newPositions.Length && i < positions.Count; i++) positions[i] = newPositions[i];
        }

        public int GetPositions(Vector3[] target)
        {
            int n = Math.Min(target.Length, positions.Count);
            for (int i = 0; i < n; i++) target[i] = positions[i];
            return n;
        }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        /// <summary>In pixels from the bottom-left of rect, as in the engine.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Always false here. In Unity this is true for a sprite packed into an atlas.
        /// </summary>
        public bool packed => false;

        /// <summary>Local bounds in world units (the pivot sits at the origin).</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }

        /// <summary>pivot is normalized (0..1) within rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            if (texture == null)
            {
                Debug.LogError("Sprite.Create: the texture is null");
                return null;
            }
            if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
            return new Sprite
            {
                name = "",
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f,
            };
        }

        /// <summary>A blank sprite with the given name (its own blank texture of the given size), for assets that are not drawn here.</summary>
        public static Sprite Placeholder(string name, int width = 100, int height = 100)
        {
            var tex = new Texture2D(width, height) { name = name };
            var s = Create(tex, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] encoded;

        public Texture2D(int width, int height) { this.width = width; this.height = height; format = TextureFormat.RGBA32; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }

        public TextureFormat format { get; private set; }

        /// <summary>Takes the size from a PNG or JPEG file's header (nothing is decoded); false if the bytes are neither.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || !ImageSize(data, out int w, out int h))
            {
                // the engine shows a small "?" image for data it cannot read
                width = 8; height = 8;
                return false;
            }
            width = w; height = h; encoded = (byte[])data.Clone();
            return true;
        }

        /// <summary>The bytes last loaded with LoadImage when they were a PNG (nothing else is encoded here).</summary>
        public byte[] EncodeToPNG() => encoded != null && encoded.Length > 8 && encoded[0] == 0x89 && encoded[1] == (byte)'P' ? (byte[])encoded.Clone() : null;

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // PNG: signature, then IHDR with big-endian width and height
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to the first start-of-frame
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            // Any non-null name gives a shader here, and the same instance each time for the same
            // name. Unity's Shader.Find gives null for a shader it cannot find.
            if (name == null) return null;
            lock (known)
            {
                if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        Material propsOwner;   // a copy made by Instantiate shares the table until its first change

        public Material(Shader shader) { this.shader = shader; name = ""; propsOwner = this; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
            propsOwner = this;
        }

        Dictionary<string, object> Writable
        {
            get
            {
                if (!ReferenceEquals(propsOwner, this)) { props = new Dictionary<string, object>(props); propsOwner = this; }
                return props;
            }
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => props.TryGetValue("_MainTex_ST_Scale", out object v) ? (Vector2)v : Vector2.one; set => Writable["_MainTex_ST_Scale"] = value; }

        T Get<T>(string key, T fallback) => props.TryGetValue(key, out object v) && v is T t ? t : fallback;

        /// <summary>
        /// True only for names that have been set on this material or copied from its source. Unity
        /// answers by whether the shader declares the property, whether or not it has been set.
        /// </summary>
        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetColor(string name, Color value) { Writable[name] = value; }
        public Color GetColor(string name) => Get(name, name == "_Color" ? Color.white : Color.clear);
        public void SetFloat(string name, float value) { Writable[name] = value; }
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) { Writable[name] = (float)value; }
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetTexture(string name, Texture value) { Writable[name] = value; }
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureOffset(string name, Vector2 value) { Writable[name + "_ST_Offset"] = value; }
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST_Offset", Vector2.zero);
    }
}
