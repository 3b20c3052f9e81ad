// Stand-in of UniWeb's HTTP.Request/Response: sent for real with HttpClient, called back on the engine's thread; GAME_API_URL replaces scheme, host and port.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public int status;
        public string message;
        public string Text { get; internal set; }
    }

    public class Request
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly string method, uri;
        readonly byte[] body;
        public Hashtable headers = new Hashtable();
        public float timeout;
        public Response response;
        public Exception exception;
        bool isDone;

        public Request(string method, string uri) : this(method, uri, null) { }
        public Request(string method, string uri, byte[] bytes) { this.method = method; this.uri = uri; body = bytes; }

        // Starts the request; the callback runs at the start of a later frame. Yield the result to wait for it.
        public IEnumerator Send(Action<Request> callback)
        {
            isDone = false; response = null; exception = null;
            Task.Run(() => Run()).ContinueWith(t =>
            {
                var (r, e) = t.Result;
                Engine.Post(() => { response = r; exception = e; isDone = true; callback?.Invoke(this); });
            });
            return Wait();
        }

        IEnumerator Wait() { while (!isDone) yield return null; }

        static string Target(string uri)
        {
            string baseUrl = Environment.GetEnvironmentVariable("GAME_API_URL");
            if (string.IsNullOrEmpty(baseUrl)) return uri;
            var b = new Uri(baseUrl);
            return new UriBuilder(new Uri(uri)) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri.AbsoluteUri;
        }

        async Task<(Response, Exception)> Run()
        {
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), Target(uri));
                if (body != null) msg.Content = new ByteArrayContent(body);
                foreach (DictionaryEntry h in headers)
                {
                    string name = h.Key.ToString(), value = h.Value?.ToString() ?? "";
                    if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) { if (msg.Content != null) msg.Content.Headers.TryAddWithoutValidation(name, value); }
                    else msg.Headers.TryAddWithoutValidation(name, value);
                }
                using var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan);
                using var reply = await client.SendAsync(msg, cts.Token);
                string text = await reply.Content.ReadAsStringAsync(cts.Token);
                return (new Response { status = (int)reply.StatusCode, message = reply.ReasonPhrase, Text = text }, null);
            }
            catch (OperationCanceledException) { return (null, new TimeoutException("Request timed out: " + uri)); }
            catch (Exception e) { return (null, e); }
        }
    }
}
