// Stand-in for the Unity engine: UnityWebRequest and WWW, sent for real through HttpClient. The setting
// GAME_BACKEND (for example http://127.0.0.1:5080) sends every request for the backend's host there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] payload; }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public byte[] data { get { return bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        public const string BackendHost = "api.game-backend.example";
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        volatile bool finished;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return finished; } }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public Dictionary<string, string> GetResponseHeaders() { return responseHeaders; }

        /// <summary>Points the backend's host at GAME_BACKEND when that setting is given.</summary>
        internal static string Route(string address)
        {
            string backend = Environment.GetEnvironmentVariable("GAME_BACKEND");
            var uri = new Uri(address);
            if (string.IsNullOrEmpty(backend) || uri.Host != BackendHost) return address;
            return backend.TrimEnd('/') + uri.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { doneCheck = () => finished };
            Task.Run(Run);
            return op;
        }

        async Task Run()
        {
            try
            {
                // Route can send a request for the backend's host to GAME_BACKEND instead, while
                // Unity always sends to url as given.
                var request = new HttpRequestMessage(new HttpMethod(method), Route(url));
                byte[] body = uploadHandler == null ? null : uploadHandler.payload;
                if (body != null) request.Content = new ByteArrayContent(body);
                foreach (var h in requestHeaders)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan))
                using (HttpResponseMessage response = await client.SendAsync(request, cts.Token))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync();
                    var headers = new Dictionary<string, string>();
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                    if (downloadHandler != null) downloadHandler.bytes = data;
                    responseHeaders = headers;
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                error = "Request timeout";
            }
            catch (Exception e)
            {
                // error holds the .NET exception's message here, not the wording Unity uses for a
                // failed connection.
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            // Unity reports a request done from the frame loop, no earlier than the next frame.
            EngineLoop.NextFrame(() => finished = true);
        }

    }
}

namespace UnityEngine
{
    /// <summary>A GET of a URL (pictures): text, bytes and a texture of the answer.</summary>
    public class WWW : CustomYieldInstruction
    {
        readonly Networking.UnityWebRequest request;

        public WWW(string url)
        {
            this.url = url;
            request = new Networking.UnityWebRequest(url, "GET") { downloadHandler = new Networking.DownloadHandlerBuffer() };
            request.SendWebRequest();
        }

        public string url { get; private set; }
        public bool isDone { get { return request.isDone; } }
        public override bool keepWaiting { get { return !request.isDone; } }
        public string error { get { return request.isDone ? request.error : null; } }
        public byte[] bytes { get { return request.downloadHandler.data; } }
        public string text { get { return request.downloadHandler.text; } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

    }
}
