// Stand-in for UnityEngine's WWW: file:// read at once, http(s) through HttpClient (honours HTTP_PROXY) on a Task.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A coroutine that yields a WWW waits until isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly System.Collections.Generic.Dictionary<string, HttpClient> clients = new System.Collections.Generic.Dictionary<string, HttpClient>();

        /// <summary>HTTP_PROXY is read at each http request, so a process (a test) that sets it late
        /// is heard too: one client a proxy value.</summary>
        static HttpClient Client(string url)
        {
            string proxy = !url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? ""
                : Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
            lock (clients)
            {
                if (!clients.TryGetValue(proxy, out HttpClient c))
                {
                    var handler = new HttpClientHandler();
                    if (proxy != "") handler.Proxy = new System.Net.WebProxy(proxy);
                    clients[proxy] = c = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
                }
                return c;
            }
        }

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] body;
        string err;
        Texture2D tex;
        Task task;

        public bool isDone => done;

        /// <summary>null on success; the failure or "CODE REASON" for a non-2xx answer.</summary>
        public string error => done ? err : null;
        public byte[] bytes => done ? (body ?? new byte[0]) : new byte[0];
        public string text
        {
            get
            {
                byte[] b = bytes;
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8.GetString(b);
            }
        }

        /// <summary>The bytes decoded as an image (an 8x8 texture when they are not one).</summary>
        public Texture2D texture
        {
            get
            {
                if (!done) return null;
                if (tex == null)
                {
                    tex = new Texture2D(2, 2);
                    if (!tex.LoadImage(bytes)) { tex = new Texture2D(8, 8); }
                }
                return tex;
            }
        }

        /// <summary>A coroutine polling a running request waits for it up to 5 s of real time, so
        /// answers from a local server arrive on a predictable frame; after that it polls again.</summary>
        public override bool keepWaiting
        {
            get
            {
                if (!done && task != null)
                {
                    try { task.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
                }
                return !done;
            }
        }

        public WWW(string url) { Start(url, null); }

        public WWW(string url, WWWForm form) { Start(url, form); }

        void Start(string url, WWWForm form)
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring("file://".Length);
                try { path = Uri.UnescapeDataString(path); body = File.ReadAllBytes(path); }
                catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; }
                done = true;
                return;
            }
            if (url == null || !(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                err = "Unsupported URL: " + url;
                done = true;
                return;
            }
            byte[] post = form != null ? form.data : null;
            task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r;
                    if (post != null)
                    {
                        var content = new ByteArrayContent(post);
                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                        r = await Client(url).PostAsync(url, content, cancel.Token).ConfigureAwait(false);
                    }
                    else r = await Client(url).GetAsync(url, cancel.Token).ConfigureAwait(false);
                    using (r)
                    {
                        body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!r.IsSuccessStatusCode) err = ((int)r.StatusCode) + " " + r.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    err = e is TaskCanceledException && !cancel.IsCancellationRequested ? "Request timeout" : e.Message;
                }
                finally { done = true; }
            });
        }

        /// <summary>Stops a request that is still running.</summary>
        public void Dispose()
        {
            try { cancel.Cancel(); } catch (ObjectDisposedException) { }
        }
    }
}
