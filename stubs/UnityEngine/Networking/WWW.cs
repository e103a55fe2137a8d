// Stand-in for the Unity engine: WWW and WWWForm (UnityEngine). new WWW(url[, form | bytes[, headers]])
// starts a real HTTP request (see WebFetch) at once; `yield return www` waits until it is done (WWW is a
// CustomYieldInstruction). text/bytes are the body, error is null or the engine's error string
// ("404 Not Found", "Cannot connect to destination host" ...). texture is a blank placeholder Texture2D
// of the image's size (nothing is decoded). EscapeURL/UnEscapeURL code as the engine does (space -> '+', %XX upper case).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebFetch m_Fetch;
        private bool m_Disposed;
        private Texture2D m_Texture;

        public WWW(string url) { this.url = url; m_Fetch = WebFetch.Start(url, "GET", null, null); }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            m_Fetch = form == null ? WebFetch.Start(url, "GET", null, null) : WebFetch.Start(url, "POST", form.data, form.headers);
        }
        public WWW(string url, byte[] postData) { this.url = url; m_Fetch = WebFetch.Start(url, postData == null ? "GET" : "POST", postData, null); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        { this.url = url; m_Fetch = WebFetch.Start(url, postData == null ? "GET" : "POST", postData, headers); }

        public string url { get; private set; }
        public bool isDone => m_Fetch.isDone;
        public float progress => m_Fetch.progress;
        public float uploadProgress => m_Fetch.uploadProgress;
        /// <summary>
        /// bytesDownloaded stays 0 until the whole body is in, unlike Unity, where it rises as data
        /// arrives.
        /// </summary>
        public int bytesDownloaded => isDone ? m_Fetch.data.Length : 0;
        public override bool keepWaiting => !isDone;

        public string error
        {
            get
            {
                if (!isDone) return null;
                if (m_Fetch.networkError) return m_Fetch.networkErrorText;
                if (m_Fetch.responseCode >= 400) return m_Fetch.responseCode + " " + m_Fetch.reason;
                return null;
            }
        }

        public byte[] bytes => isDone ? m_Fetch.data : new byte[0];
        public string text => isDone ? DecodeText(m_Fetch.data) : "";
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                if (!isDone) return new Dictionary<string, string>();
                var h = new Dictionary<string, string>(m_Fetch.responseHeaders, StringComparer.OrdinalIgnoreCase);
                if (m_Fetch.responseCode > 0) h["STATUS"] = "HTTP/1.1 " + m_Fetch.responseCode + " " + m_Fetch.reason;
                return h;
            }
        }

        // Nothing is decoded: a finished request gives a blank texture named after the URL, of the size
        // that a PNG or JPEG body gives (Texture2D.LoadImage), else the engine's small "?" image.
        public Texture2D texture
        {
            get
            {
                if (!isDone) return null;
                if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(bytes); m_Texture.name = url; }
                return m_Texture;
            }
        }
        public Texture2D textureNonReadable => texture;
        /// <summary>
        /// LoadImageIntoTexture has an empty body in this stub and leaves the given texture
        /// unchanged, unlike Unity, which replaces the texture's contents with the downloaded
        /// image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex) { }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            m_Fetch.Abort();
        }

        internal static string DecodeText(byte[] data)
        {
            if (data == null || data.Length == 0) return "";
            // A UTF-8 byte order mark is skipped, as the engine does.
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) return Encoding.UTF8.GetString(data, 3, data.Length - 3);
            return Encoding.UTF8.GetString(data);
        }

        private const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            var sb = new StringBuilder();
            foreach (byte b in (e ?? Encoding.UTF8).GetBytes(s))
            {
                if (b == (byte)' ') sb.Append('+');
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("X2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
            var bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length && IsHex(s[i + 1]) && IsHex(s[i + 2]))
                { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
                else bytes.AddRange((e ?? Encoding.UTF8).GetBytes(c.ToString()));
            }
            return (e ?? Encoding.UTF8).GetString(bytes.ToArray());
        }
        private static bool IsHex(char c) => Uri.IsHexDigit(c);
    }

    public class WWWForm
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly string m_Boundary = "standin" + Guid.NewGuid().ToString("N").Substring(0, 24);
        private bool m_ContainsFiles;

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName); m_Values.Add((e ?? Encoding.UTF8).GetBytes(value ?? ""));
            m_FileNames.Add(null); m_Types.Add("text/plain; charset=\"utf-8\"");
        }
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_ContainsFiles = true;
            m_Names.Add(fieldName); m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        // multipart/form-data when a file was added, otherwise application/x-www-form-urlencoded.
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            { "Content-Type", m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" }
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (!m_ContainsFiles)
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) W("&");
                        W(WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i])));
                    }
                    return ms.ToArray();
                }
                for (int i = 0; i < m_Names.Count; i++)
                {
                    W("--" + m_Boundary + "\r\n");
                    W("Content-Type: " + m_Types[i] + "\r\n");
                    W("Content-disposition: form-data; name=\"" + m_Names[i] + "\"" + (m_FileNames[i] != null ? "; filename=\"" + m_FileNames[i] + "\"" : "") + "\r\n\r\n");
                    ms.Write(m_Values[i], 0, m_Values[i].Length);
                    W("\r\n");
                }
                W("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
