// Stand-in for Unity: UnityWebRequest, WWW and WWWForm doing real HTTP with HttpClient, completing across frames.
// With the UNITY_BACKEND setting every http(s) request goes to that address with its path kept; file:// reads the file.
// As on a device, a reply is never seen sooner than Latency seconds after its request was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// SendWebRequest starts Send as a task and notes the unscaled send time; the first read of
    /// isDone after the task is done and Latency has passed copies code, error and body into the
    /// request and its download handler, and WaitAny blocks until a task in flight completes.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done;
        public bool isDone => done();
    }

    public sealed class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    public sealed class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;
        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
        public bool isDone => request.isDone;
        public override bool keepWaiting => !isDone;
        public string error => request.error;
        public string text => request.downloadHandler.text;
    }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests time out after 15 seconds and then report a network error; Unity's
        /// UnityWebRequest has no timeout unless one is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        static readonly List<Task> pending = new List<Task>();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public const float Latency = 0.1f;
        Task<(long code, byte[] body, string error)> task;
        float sentAt;
        bool finished;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method = "GET") { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string url, WWWForm form) =>
            new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data) { contentType = "application/x-www-form-urlencoded" });

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        /// <summary>No native buffers here; the reply stays readable, as the scripts read it before disposing.</summary>
        public void Dispose() { }

        public bool isDone
        {
            get
            {
                if (!finished && task != null && task.IsCompleted && Time.unscaledTime >= sentAt + Latency)
                {
                    finished = true;
                    (responseCode, var body, error) = task.Result;
                    isNetworkError = responseCode == 0;
                    isHttpError = responseCode >= 400;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode;
                    downloadHandler?.Receive(body ?? new byte[0]);
                }
                return finished;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Send();
            sentAt = Time.unscaledTime;
            lock (pending) pending.Add(task);
            return new UnityWebRequestAsyncOperation { webRequest = this, done = () => isDone };
        }

        /// <summary>Waits in real time until a request in flight completes or the time is up (none in flight: returns at once).</summary>
        public static void WaitAny(TimeSpan most)
        {
            Task[] now;
            lock (pending) { pending.RemoveAll(t => t.IsCompleted); now = pending.ToArray(); }
            if (now.Length > 0) Task.WaitAny(now, most);
        }

        async Task<(long, byte[], string)> Send()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                    return File.Exists(uri.LocalPath) ? (200L, await File.ReadAllBytesAsync(uri.LocalPath), null) : (0L, null, "Cannot resolve destination host");
                if (Engine.Backend != null) uri = new Uri(Engine.Backend + uri.PathAndQuery);
                var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = await client.SendAsync(message);
                return ((long)response.StatusCode, await response.Content.ReadAsByteArrayAsync(), null);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException || e is ArgumentException)
            {
                return (0L, null, e is UriFormatException || e is ArgumentException ? "Malformed URL" : "Cannot connect to destination host");
            }
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; } = "application/octet-stream";
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public bool isDone { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] body) { data = body; isDone = true; }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored; the decoded pixels are always kept readable here.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] body)
        {
            var t = new Texture2D(2, 2);
            texture = t.LoadImage(body) ? t : null;
            base.Receive(body);
        }
    }

    public abstract class CertificateHandler
    {
        /// <summary>
        /// Nothing here ever calls ValidateCertificate, as UnityWebRequest has no
        /// certificateHandler in this stub; certificates are checked by HttpClient alone.
        /// </summary>
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
    }
}
