// Stand-in for the Unity engine: not a Unity type. The HTTP transport under WWW and UnityWebRequest:
// a real request with System.Net.Http.HttpClient on a background task (file:// URLs read the local
// file). The result is written by that task and read by the frame loop, which polls isDone; the
// progress values are updated from the task, so code that spins on them (as the engine allows) ends.
// Errors are the strings the engine gives: "Cannot connect to destination host", "Cannot resolve
// destination host", "Request timeout", and for an HTTP status >= 400 "<code> <reason>" (WWW) or
// "HTTP/1.1 <code> <reason>" (UnityWebRequest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Stand-in only: web requests still running. Frames run faster than real time, so a test
    /// or the host that waits for an answer lets real time pass with WaitIdle between frames.</summary>
    public static class StandInWeb
    {
        internal static int s_InFlight;
        internal static readonly object s_Lock = new object();
        public static int inFlight => Volatile.Read(ref s_InFlight);
        /// <summary>Blocks until no request is running or the milliseconds have passed; true if none is running.</summary>
        public static bool WaitIdle(int milliseconds)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            lock (s_Lock)
            {
                while (s_InFlight > 0)
                {
                    var left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(s_Lock, left);
                }
            }
            return true;
        }
    }

    internal sealed class WebFetch
    {
        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true, UseCookies = false })
        { Timeout = Timeout.InfiniteTimeSpan };

        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_Done;
        private volatile float m_Progress, m_UploadProgress;

        public string url;
        public byte[] data = new byte[0];
        public long responseCode;
        public string reason = "";
        public bool networkError;
        public string networkErrorText;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public float uploadProgress => m_UploadProgress;

        public static WebFetch Start(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds = 0)
        {
            var f = new WebFetch { url = url };
            Interlocked.Increment(ref StandInWeb.s_InFlight);
            Task.Run(() => f.Run(method ?? "GET", body, headers, timeoutSeconds));
            return f;
        }

        public void Abort() { if (!m_Done) m_Cancel.Cancel(); }

        private async Task Run(string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds)
        {
            try
            {
                if (timeoutSeconds > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                var uri = new Uri(url, UriKind.Absolute);
                if (uri.IsFile)
                {
                    m_UploadProgress = 1f;
                    if (File.Exists(uri.LocalPath)) { data = File.ReadAllBytes(uri.LocalPath); responseCode = 200; reason = "OK"; }
                    else { networkError = true; networkErrorText = "Cannot connect to destination host"; }
                    return;
                }
                using (var req = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    string contentType = null;
                    if (headers != null)
                        foreach (var h in headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                            req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    if (body != null)
                    {
                        req.Content = new ByteArrayContent(body);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                    }
                    using (var resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token).ConfigureAwait(false))
                    {
                        m_UploadProgress = 1f;
                        responseCode = (int)resp.StatusCode;
                        reason = resp.ReasonPhrase ?? "";
                        foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                        long? length = resp.Content.Headers.ContentLength;
                        using (var stream = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var ms = new MemoryStream())
                        {
                            var buf = new byte[81920];
                            int n;
                            while ((n = await stream.ReadAsync(buf, 0, buf.Length, m_Cancel.Token).ConfigureAwait(false)) > 0)
                            {
                                ms.Write(buf, 0, n);
                                if (length > 0) m_Progress = Math.Min(0.99f, (float)ms.Length / length.Value);
                            }
                            data = ms.ToArray();
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                networkError = true;
                networkErrorText = timeoutSeconds > 0 ? "Request timeout" : "Request aborted";
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData))
            {
                networkError = true; networkErrorText = "Cannot resolve destination host";
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is SocketException)
            {
                networkError = true; networkErrorText = "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                networkError = true; networkErrorText = e.Message;
            }
            finally
            {
                m_UploadProgress = 1f;
                m_Progress = 1f;
                m_Done = true;
                lock (StandInWeb.s_Lock)
                {
                    StandInWeb.s_InFlight--;
                    Monitor.PulseAll(StandInWeb.s_Lock);
                }
            }
        }
    }
}
