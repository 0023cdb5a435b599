// Stand-in for the Unity engine (headless): UnityWebRequest over .NET's HttpClient on a worker task.
// Env UNITY_WEB_HOST (e.g. 127.0.0.1:8123) sends every request to http://<that> whatever host the
// code names, keeping path and query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Imitates Unity's networking classes by sending requests through one shared HttpClient on a
    /// pool task. The task streams the body into the download handler, then sets result, error and
    /// responseCode and marks the async operation done. A static in-flight counter lets
    /// WaitForRequests hold a frame until the sent requests finish or fail.
    /// </summary>
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }
    public class MultipartFormDataSection : IMultipartFormSection
    {
        readonly string m_name, m_type; readonly byte[] m_data;
        public MultipartFormDataSection(string name, string data)
        { m_name = name; m_data = Encoding.UTF8.GetBytes(data ?? ""); m_type = "text/plain; encoding=utf-8"; }
        public string sectionName => m_name;
        public byte[] sectionData => m_data;
        public string fileName => null;
        public string contentType => m_type;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_data;
        public byte[] data => m_data;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_data = data; }
    }

    /// <summary>Receives the response body on the worker thread.</summary>
    public abstract class DownloadHandler : IDisposable
    {
        internal volatile bool m_done;
        internal virtual void Begin() { }
        internal abstract void Receive(byte[] buffer, int count);
        internal virtual void Complete() { m_done = true; }
        public bool isDone => m_done;
        public virtual byte[] data => null;
        public virtual string text { get { var d = data; return d == null ? null : Decode(d); } }
        internal static string Decode(byte[] d) =>
            d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? Encoding.UTF8.GetString(d, 3, d.Length - 3) : Encoding.UTF8.GetString(d);
        public virtual void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_buf = new MemoryStream();
        internal override void Receive(byte[] buffer, int count) { lock (m_buf) m_buf.Write(buffer, 0, count); }
        public override byte[] data { get { lock (m_buf) return m_buf.ToArray(); } }
    }
    public sealed class DownloadHandlerTexture : DownloadHandlerBuffer
    {
        Texture2D m_tex;
        internal string m_name = "";
        public DownloadHandlerTexture() { }
        /// <summary>The downloaded image (its size read from the PNG/JPEG header), or null.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_tex == null && isDone)
                {
                    var t = new Texture2D(2, 2) { name = m_name };
                    if (t.LoadImage(data)) m_tex = t;
                }
                return m_tex;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }
    /// <summary>Writes the body to a file (path as the code names it).</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_path; readonly bool m_append;
        FileStream m_file;
        public DownloadHandlerFile(string path) : this(path, false) { }
        public DownloadHandlerFile(string path, bool append) { m_path = path; m_append = append; }
        internal override void Begin()
        {
            string dir = Path.GetDirectoryName(m_path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            m_file = new FileStream(m_path, m_append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }
        internal override void Receive(byte[] buffer, int count) => m_file?.Write(buffer, 0, count);
        internal override void Complete()
        {
            m_file?.Dispose(); m_file = null;
            base.Complete();
        }
        public override string text => null;
        public override void Dispose() { m_file?.Dispose(); m_file = null; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";

        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseCookies = false, UseProxy = false })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        UnityWebRequestAsyncOperation m_op;
        CancellationTokenSource m_cts;
        volatile bool m_done;
        long m_received, m_expected = -1;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 means the stand-in's default of 10 s.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public bool isDone => m_done;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public float downloadProgress => m_done ? 1f : m_expected > 0 ? (float)Interlocked.Read(ref m_received) / m_expected : 0f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) =>
            Post(uri, multipartFormSections, GenerateBoundary());
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            string b = Encoding.ASCII.GetString(boundary);
            var body = new MemoryStream();
            void W(string s) { var x = Encoding.UTF8.GetBytes(s); body.Write(x, 0, x.Length); }
            foreach (var s in multipartFormSections ?? new List<IMultipartFormSection>())
            {
                W("--" + b + "\r\n");
                string disp = "Content-Disposition: form-data";
                if (s.sectionName != null) disp += "; name=\"" + s.sectionName + "\"";
                if (s.fileName != null) disp += "; filename=\"" + s.fileName + "\"";
                W(disp + "\r\n");
                if (s.contentType != null) W("Content-Type: " + s.contentType + "\r\n");
                W("\r\n");
                body.Write(s.sectionData, 0, s.sectionData.Length);
                W("\r\n");
            }
            W("--" + b + "--\r\n");
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(body.ToArray()) { contentType = "multipart/form-data; boundary=" + b });
        }
        public static byte[] GenerateBoundary()
        {
            var r = new System.Random();
            return Encoding.ASCII.GetBytes("----StandInBoundary" + r.Next(100000000, 999999999) + r.Next(1000, 9999));
        }
        /// <summary>
        /// This does nothing here, while Unity clears its stored cookies. The shared client is
        /// built with cookies turned off, so it never has any to clear.
        /// </summary>
        public static void ClearCookieCache() { }

        /// <summary>The address the request really goes to (see UNITY_WEB_HOST).</summary>
        internal static string Target(string url)
        {
            string u = (url ?? "").Trim();
            if (!u.Contains("://")) u = "http://" + u;
            string host = Environment.GetEnvironmentVariable("UNITY_WEB_HOST");
            if (string.IsNullOrEmpty(host)) return u;
            int start = u.IndexOf("://") + 3;
            int slash = u.IndexOf('/', start);
            int q = u.IndexOf('?', start);
            int cut = slash < 0 ? q : q < 0 ? slash : Math.Min(slash, q);
            string rest = cut < 0 ? "/" : u.Substring(cut);
            if (rest.StartsWith("?")) rest = "/" + rest;
            return "http://" + host + rest.Replace('\\', '/');
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call here returns the first operation, while Unity throws
            // InvalidOperationException when a request is sent twice.
            if (m_op != null) return m_op;
            m_op = new UnityWebRequestAsyncOperation();
            string target = Target(url);
            if (downloadHandler is DownloadHandlerTexture dt)   // named after the file in the URL (Unity leaves it empty)
                try { dt.m_name = Path.GetFileNameWithoutExtension(new Uri(target).AbsolutePath); } catch (Exception) { }
            // Unity treats a timeout of 0 as no timeout. Here, a request that Unity would keep
            // waiting on fails after 10 s as a ConnectionError reading "Request timeout".
            int secs = timeout > 0 ? timeout : 10;
            m_cts = new CancellationTokenSource(TimeSpan.FromSeconds(secs));
            HttpRequestMessage msg;
            try
            {
                msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), target);
                if (uploadHandler?.data != null)
                {
                    var content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null) content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    msg.Content = content;
                }
            }
            catch (Exception e)
            {
                Fail(Result.ConnectionError, "Cannot resolve destination host (" + e.Message + ")");
                return m_op;
            }
            var token = m_cts.Token;
            m_started = true;
            Interlocked.Increment(ref s_inFlight);
            Task.Run(async () =>
            {
                try
                {
                    using (var resp = await s_http.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        responseCode = (long)resp.StatusCode;
                        m_expected = resp.Content.Headers.ContentLength ?? -1;
                        var dh = downloadHandler;
                        dh?.Begin();
                        using (var s = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            var buf = new byte[81920];
                            int n;
                            while ((n = await s.ReadAsync(buf, 0, buf.Length, token).ConfigureAwait(false)) > 0)
                            {
                                dh?.Receive(buf, n);
                                Interlocked.Add(ref m_received, n);
                            }
                        }
                        bool ok = responseCode < 400;
                        dh?.Complete();
                        if (ok) Finish(Result.Success, null);
                        else Finish(Result.ProtocolError, $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}");
                    }
                }
                catch (OperationCanceledException) { Fail(Result.ConnectionError, m_aborted ? "Request aborted" : "Request timeout"); }
                catch (Exception e) { Fail(Result.ConnectionError, "Cannot connect to destination host" + Reason(e)); }
            });
            return m_op;
        }
        static string Reason(Exception e)
        {
            while (e.InnerException != null) e = e.InnerException;
            return " (" + e.Message + ")";
        }
        void Fail(Result r, string err)
        {
            try { downloadHandler?.Complete(); } catch (Exception) { }
            Finish(r, err);
        }
        void Finish(Result r, string err)
        {
            if (m_done) return;
            error = err;
            result = r;
            m_done = true;
            m_op.SetDone();
            if (m_started) Interlocked.Decrement(ref s_inFlight);
        }

        // Requests take no game time: a frame waits (in real time, up to their timeouts) until the
        // requests in flight are done, so runs are repeatable whatever the machine's load.
        static int s_inFlight;
        internal static void WaitForRequests()
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (Volatile.Read(ref s_inFlight) > 0 && DateTime.UtcNow < until) Thread.Sleep(1);
        }
        bool m_started;
        volatile bool m_aborted;
        public void Abort() { m_aborted = true; try { m_cts?.Cancel(); } catch (ObjectDisposedException) { } }
        public void Dispose()
        {
            if (!m_done) Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
