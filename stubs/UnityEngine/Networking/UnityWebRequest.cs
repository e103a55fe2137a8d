// Stand-in for the Unity engine: UnityEngine.Networking web requests (UnityWebRequest, its async
// operation, download handlers, UnityWebRequestAssetBundle). SendWebRequest starts a real HTTP request
// (see WebFetch) on a background task; the returned UnityWebRequestAsyncOperation is done when the
// answer is in, so `yield return req.SendWebRequest()` waits for it. An asset-bundle request turns the
// body into an AssetBundle (wire format at the top of AssetBundle.cs) when GetContent is first asked;
// a failed request or a body in another format gives null. The version/crc arguments are accepted and
// not checked; nothing is cached on disk.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_Request;
        public UnityWebRequest webRequest => m_Request;
        public override bool isDone => m_Request != null && m_Request.isDone;
        public override float progress => m_Request == null ? 0f : m_Request.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private WebFetch m_Fetch;
        private byte[] m_Body;
        private bool m_Disposed;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(Uri uri) : this(uri?.AbsoluteUri, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public Uri uri { get => url == null ? null : new Uri(url); set => url = value?.AbsoluteUri; }
        public string method { get; set; }
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        /// <summary>
        /// chunkedTransfer, useHttpContinue and redirectLimit are only stored in this stub and
        /// never reach WebFetch.Start, whereas Unity applies them to the request it sends; timeout
        /// is the only one of these settings passed on.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone => m_Fetch != null && m_Fetch.isDone;
        public bool isModifiable => m_Fetch == null;
        public bool isNetworkError => isDone && m_Fetch.networkError;
        public bool isHttpError => isDone && !m_Fetch.networkError && m_Fetch.responseCode >= 400;
        /// <summary>
        /// Here result depends only on the network flag and a status of 400 or more, so it is never
        /// DataProcessingError, which Unity gives when the download handler fails to process the
        /// body.
        /// </summary>
        public Result result => !isDone ? Result.InProgress : isNetworkError ? Result.ConnectionError : isHttpError ? Result.ProtocolError : Result.Success;
        public long responseCode => m_Fetch == null ? -1 : m_Fetch.responseCode;
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (m_Fetch.networkError) return m_Fetch.networkErrorText;
                if (m_Fetch.responseCode >= 400) return "HTTP/1.1 " + m_Fetch.responseCode + " " + m_Fetch.reason;
                return null;
            }
        }
        public float downloadProgress => m_Fetch == null ? -1f : m_Fetch.progress;
        public float uploadProgress => m_Fetch == null ? -1f : m_Fetch.uploadProgress;
        /// <summary>
        /// downloadedBytes stays 0 until the request is done and then jumps to the whole body
        /// length, unlike Unity, which counts the bytes as they arrive; uploadedBytes likewise
        /// stays 0 until done.
        /// </summary>
        public ulong downloadedBytes => isDone ? (ulong)m_Fetch.data.Length : 0UL;
        public ulong uploadedBytes => isDone && m_Body != null ? (ulong)m_Body.Length : 0UL;

        internal byte[] responseBody => isDone ? m_Fetch.data : null;

        public void SetRequestHeader(string name, string value)
        {
            if (m_Fetch != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            m_Headers[name] = value;
        }
        public string GetRequestHeader(string name) => m_Headers.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => isDone && m_Fetch.responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => isDone ? new Dictionary<string, string>(m_Fetch.responseHeaders) : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Disposed) throw new InvalidOperationException("The UnityWebRequest has been disposed");
            if (m_Fetch != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_Body = uploadHandler?.data;
            if (m_Body != null && uploadHandler.contentType != null && !m_Headers.ContainsKey("Content-Type")) m_Headers["Content-Type"] = uploadHandler.contentType;
            m_Fetch = WebFetch.Start(url, method, m_Body, m_Headers, timeout);
            if (downloadHandler != null) downloadHandler.m_Request = this;
            return new UnityWebRequestAsyncOperation { m_Request = this };
        }
        [Obsolete("Use SendWebRequest")] public AsyncOperation Send() => SendWebRequest();

        public void Abort() => m_Fetch?.Abort();

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            m_Fetch?.Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Post(string uri, string postData)
        {
            var up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var req = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData?.data) { contentType = "application/x-www-form-urlencoded" });
            if (formData != null) foreach (var h in formData.headers) req.SetRequestHeader(h.Key, h.Value);
            return req;
        }
        public static string EscapeURL(string s) => WWW.EscapeURL(s);
        public static string UnEscapeURL(string s) => WWW.UnEscapeURL(s);
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        /// <summary>
        /// progress is fixed at 1 in this stub, even before the request is sent, unlike Unity,
        /// where it tracks how much of the body has gone out.
        /// </summary>
        public float progress => 1f;
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal UnityWebRequest m_Request;
        public bool isDone => m_Request != null && m_Request.isDone;
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => m_Request?.responseBody;
        protected virtual string GetText() { var d = GetData(); return d == null ? null : WWW.DecodeText(d); }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www?.downloadHandler?.text;
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle m_Bundle;
        private bool m_Made;
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Made && isDone)
                {
                    m_Made = true;
                    if (m_Request.error == null) m_Bundle = AssetBundle.FromBytes(m_Request.responseBody, m_Request.url);
                }
                return m_Bundle;
            }
        }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported for asset bundles");
        protected override string GetText() => throw new NotSupportedException("String access is not supported for asset bundles");

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null) return null;
            if (!(www.downloadHandler is DownloadHandlerAssetBundle h))
                throw new InvalidOperationException("The UnityWebRequest does not have a DownloadHandlerAssetBundle");
            return h.assetBundle;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);
        public static UnityWebRequest GetAssetBundle(string uri, uint crc)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
    }
}
