// Stand-in for the Unity engine's web requests (UnityEngine.Networking, WWW, WWWForm), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        /// <summary>
        /// This does nothing here, while Unity's Dispose frees the handler's native buffer.
        /// </summary>
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public byte[] data => received;
        public string text => received == null ? "" : Encoding.UTF8.GetString(received);
        /// <summary>
        /// This does nothing here, while Unity's Dispose frees the handler's native buffer.
        /// </summary>
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;
        /// <summary>The downloaded image, or null when the data is not an image.</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded == null && received != null) { var t = new Texture2D(2, 2); if (t.LoadImage(received)) decoded = t; }
                return decoded;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>Sent with one HttpClient off the loop's thread; the outcome is handed to the loop's thread, so what
    /// the game reads changes only there. Like the device this stands in for, it reaches 127.0.0.1 (and localhost)
    /// only: any other host fails as an unresolvable one.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        bool disposed;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// These progress values only jump from 0 to 1 when the outcome arrives, while Unity
        /// reports fractions between 0 and 1 while the body is being sent and received.
        /// </summary>
        public float uploadProgress => result == Result.InProgress ? 0 : 1;
        public float downloadProgress => result == Result.InProgress ? 0 : 1;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            if (timeout > 0) cancel.CancelAfter(timeout * 1000);
            // A second call on the same request starts another fetch here, while Unity throws
            // InvalidOperationException once a request has been sent.
            Task.Run(async () =>
            {
                var outcome = await Fetch();
                PlayerLoopStandIn.Post(() =>
                {
                    (responseCode, result, error) = (outcome.code, outcome.result, outcome.error);
                    if (downloadHandler != null) downloadHandler.received = outcome.body;
                    op.Complete();
                });
            });
            return op;
        }

        async Task<(long code, byte[] body, Result result, string error)> Fetch()
        {
            try
            {
                var uri = new Uri(url);
                if (!uri.IsLoopback) return (0, null, Result.ConnectionError, "Cannot resolve destination host");
                using var request = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler?.data != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                long code = (long)response.StatusCode;
                return code >= 400 ? (code, body, Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase) : (code, body, Result.Success, null);
            }
            catch (OperationCanceledException) { return (0, null, Result.ConnectionError, disposed ? "Request aborted" : "Request timeout"); }
            catch (Exception e) when (e is HttpRequestException || e is UriFormatException || e is IOException)
            {
                return (0, null, Result.ConnectionError, "Cannot connect to destination host");
            }
        }

        /// <summary>Aborts the request if it is still running.</summary>
        public void Dispose()
        {
            // This only cancels the fetch, while Unity's Dispose also disposes the upload and
            // download handlers by default.
            disposed = true;
            cancel.Cancel();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}

namespace UnityEngine
{
    /// <summary>The old web API: a request that starts when made; a coroutine waits for it with yield return.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            request = new UnityWebRequest(url, form == null ? "GET" : "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (form != null)
            {
                request.uploadHandler = new UploadHandlerRaw(form.data);
                foreach (var h in form.headers) request.SetRequestHeader(h.Key, h.Value);
            }
            request.SendWebRequest();
        }

        public bool isDone => request.result != UnityWebRequest.Result.InProgress;
        public override bool keepWaiting => !isDone;
        public float progress => request.downloadProgress;
        public string error => request.error;
        public string text => isDone ? request.downloadHandler.text : "";
        /// <summary>A new texture of the downloaded image; an 8x8 one (Unity's question mark) when it is not an image.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                return isDone && t.LoadImage(request.downloadHandler.data) ? t : new Texture2D(8, 8);
            }
        }
        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(request.downloadHandler.data);
        public void Dispose() => request.Dispose();

        /// <summary>Unity's URL escaping: space as '+', reserved and non-ASCII bytes of the UTF-8 text as %xx (lower case).</summary>
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
                if (b == ' ') sb.Append('+');
                else if (b < 32 || b > 126 || "@&;:<>=?\"'/\\!#%+$,{}|^[]`".IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            return sb.ToString();
        }
    }

    /// <summary>Form fields, sent as application/x-www-form-urlencoded, or as multipart/form-data once it holds binary data.</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mimeType)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "StandInBoundary" + Guid.NewGuid().ToString("N");
        bool containsFiles;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = containsFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded",
        };

        public byte[] data
        {
            get
            {
                if (!containsFiles)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.value)))));
                var body = new MemoryStream();
                void Write(string s) => body.Write(Encoding.UTF8.GetBytes(s));
                foreach (var f in fields)
                {
                    Write("--" + boundary + "\r\n");
                    Write("Content-Type: " + (f.mimeType ?? "text/plain; charset=\"utf-8\"") + "\r\n");
                    Write("Content-disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n\r\n");
                    body.Write(f.value);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
