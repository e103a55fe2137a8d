// Stand-in for the Unity engine: TextAsset (the bytes of a text file, read as UTF-8), Font, TextAnchor,
// TextMesh and GUIText. The components keep their state; nothing is drawn.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); name = ""; }
        /// <summary>A text asset holding the given bytes (as read from a file).</summary>
        public TextAsset(string name, byte[] bytes) { data = bytes ?? new byte[0]; this.name = name; }

        /// <summary>The bytes read as UTF-8 (a byte-order mark is dropped).</summary>
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; }
        public bool dynamic => true;
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }



    public class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public Font font { get; set; }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public Font font { get; set; }
        public Vector2 pixelOffset { get; set; }
    }
}
