// Stand-in for the Unity engine: WWW and UnityWebRequest over HttpClient. Requests run in the
// background, so isDone turns true later; `jar:file://DIR!/PATH` reads the packed file DIR/PATH.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Requests here give up after 30 seconds, while Unity's UnityWebRequest has no timeout unless
    /// its timeout property is set.
    /// </summary>
    internal static class Web
    {
        static HttpClient client;
        static string clientProxy, clientTrust;

        /// <summary>The client honours http_proxy and SSL_CERT_FILE as they are when the request is made.</summary>
        static HttpClient Client
        {
            get
            {
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                string trust = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
                if (client == null || proxy != clientProxy || trust != clientTrust)
                {
                    var handler = new HttpClientHandler();
                    if (!string.IsNullOrEmpty(proxy)) { handler.Proxy = new WebProxy(proxy); handler.UseProxy = true; }
                    else handler.UseProxy = false;
                    if (!string.IsNullOrEmpty(trust)) handler.ServerCertificateCustomValidationCallback = Trusting(trust);
                    client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
                    clientProxy = proxy;
                    clientTrust = trust;
                }
                return client;
            }
        }

        /// <summary>As a phone with these certificates installed: a server's certificate must still name
        /// its host and chain to one of them, or to the system's.</summary>
        static Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool> Trusting(string file)
        {
            var roots = new X509Certificate2Collection();
            roots.ImportFromPemFile(file);
            return (request, certificate, systemChain, errors) =>
            {
                if (errors != SslPolicyErrors.RemoteCertificateChainErrors) return errors == SslPolicyErrors.None;
                using (var chain = new X509Chain())
                {
                    chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    chain.ChainPolicy.CustomTrustStore.AddRange(roots);
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    return chain.Build(certificate);
                }
            };
        }

        internal class Result { public string error; public byte[] body = new byte[0]; public long code; }

        /// <summary>Hands the result to done; frames wait until it has been handed over.</summary>
        internal static void Send(string method, string url, byte[] body, IDictionary<string, string> headers, Action<Result> done)
        {
            if (url.StartsWith("jar:file://") || url.StartsWith("file://"))
            {
                string path = url.StartsWith("jar:") ? url.Substring("jar:file://".Length).Replace("!/", "/") : url.Substring("file://".Length);
                var r = new Result();
                try { r.body = File.ReadAllBytes(path); } catch (Exception e) { r.error = e.Message; }
                done(r);
                return;
            }
            var task = SendHttp(Client, method, url, body, headers).ContinueWith(t => done(t.Result), TaskContinuationOptions.ExecuteSynchronously);
            lock (PlayerLoop.pending) PlayerLoop.pending.Add(task);
        }

        static async Task<Result> SendHttp(HttpClient http, string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            var r = new Result();
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                string contentType = null;
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    if (contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                var response = await http.SendAsync(request).ConfigureAwait(false);
                r.code = (long)response.StatusCode;
                r.body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) r.error = r.code + " " + response.ReasonPhrase;
            }
            catch (Exception e) { r.error = e.InnerException != null ? e.InnerException.Message : e.Message; }
            return r;
        }
    }

    public class WWW
    {
        volatile Web.Result result;
        public string url { get; private set; }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Web.Send(postData == null ? "GET" : "POST", url, postData, headers, r => result = r);
        }

        public bool isDone { get { return result != null; } }
        public string error { get { return result == null ? null : result.error; } }
        public byte[] bytes { get { return result == null ? new byte[0] : result.body; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
        public string contentType;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly string method;
        public string url { get; private set; }
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public bool isError { get; private set; }
        public string error { get; private set; }

        UnityWebRequest(string url, string method, byte[] body, string contentType, bool download)
        {
            this.url = url;
            this.method = method;
            if (body != null) uploadHandler = new UploadHandlerRaw(body) { contentType = contentType };
            if (download) downloadHandler = new DownloadHandlerBuffer();
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null, null, true); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE", null, null, false); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData)), "application/x-www-form-urlencoded", true);
        }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, "PUT", bodyData, null, true); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public AsyncOperation Send()
        {
            var op = new AsyncOperation();
            if (uploadHandler != null && uploadHandler.contentType != null && !headers.ContainsKey("Content-Type"))
                headers["Content-Type"] = uploadHandler.contentType;
            Web.Send(method, url, uploadHandler == null ? null : uploadHandler.data, headers, r =>
            {
                error = r.error;
                isError = r.code == 0 && r.error != null;
                if (downloadHandler != null) downloadHandler.data = r.body;
                op.done = true;
            });
            return op;
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where it frees the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
