// Stand-in for the Unity engine (WWW, WWWForm) — not the real thing; see README.md.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields, URL-encoded as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
    }

    /// <summary>
    /// A real HTTP request, started at once and awaited by yielding it: a form-encoded POST. The
    /// proxy is the http_proxy setting read when the request starts.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

        volatile bool done;
        byte[] bytes;

        /// <summary>Null on success; the failure or the "404 Not Found" status otherwise.</summary>
        public string error { get; private set; }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
        public override bool keepWaiting { get { return !done; } }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // Every request here is a POST, and a null postData makes ByteArrayContent throw,
            // whereas Unity's WWW sends a GET when postData is null.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
            request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            // A Content-Type in headers is a content header, so adding it to request headers fails
            // and it is dropped; unlike Unity's WWW, the form type above is always sent.
            foreach (KeyValuePair<string, string> h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            HttpClient client = Client();
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request))
                    {
                        bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
                }
                finally
                {
                    request.Dispose();
                    done = true;
                }
            });
        }

        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "";
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(proxy, out client))
                {
                    HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != "" };
                    if (proxy != "") handler.Proxy = new WebProxy(proxy);
                    clients[proxy] = client = new HttpClient(handler);
                }
                return client;
            }
        }
    }
}
