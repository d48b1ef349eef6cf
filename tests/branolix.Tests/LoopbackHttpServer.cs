/*
 * Serves test-defined pages over HTTP on the loopback address. The constructor finds a free port
 * by opening a TcpListener on port 0 and reading the port it was given. It then starts an
 * HttpListener on that address and runs Serve on a background thread. Tests add pages with Set or
 * through Pages, while Serve answers each request from that dictionary and counts it in Requests.
 * Dispose closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace branolix.Tests
{
    /// <summary>
    /// A local HTTP server on 127.0.0.1 for the code that downloads: each path answers with the
    /// body, status and Last-Modified the test sets; unknown paths answer 404.
    /// </summary>
    public sealed class LoopbackHttpServer : IDisposable
    {
        public class Page
        {
            public string Body = "";
            public string ContentType = "text/plain";
            public int Status = 200;
            public DateTime? LastModified;
        }

        private readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentDictionary<string, Page> Pages = new ConcurrentDictionary<string, Page>();
        /// <summary>
        /// Incremented with Interlocked on the serving thread, so a test can read how many requests
        /// arrived.
        /// </summary>
        public int Requests;

        public LoopbackHttpServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(BaseUri.AbsoluteUri);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public Uri BaseUri { get; }

        public Uri Set(string path, string body, string contentType = "text/plain", DateTime? lastModified = null, int status = 200)
        {
            // Pages is keyed without a leading slash, and the returned URI resolves path against
            // BaseUri, so "aq" gives the server's address followed by aq.
            Pages[path] = new Page { Body = body, ContentType = contentType, LastModified = lastModified, Status = status };
            return new Uri(BaseUri, path);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Close in Dispose makes GetContext throw, and the thread then returns.
                try { context = listener.GetContext(); }
                catch { return; }
                Interlocked.Increment(ref Requests);
                Page page;
                // The query string is not part of AbsolutePath, so a request for "aq?query=Paris"
                // finds the page stored as "aq".
                if (!Pages.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out page))
                    page = new Page { Status = 404, Body = "not found" };
                var bytes = Encoding.UTF8.GetBytes(page.Body);
                context.Response.StatusCode = page.Status;
                context.Response.ContentType = page.ContentType;
                // The time is converted to UTC first, and "R" then writes it in the RFC 1123 form
                // that the header uses.
                if (page.LastModified.HasValue)
                    context.Response.Headers["Last-Modified"] = page.LastModified.Value.ToUniversalTime().ToString("R");
                context.Response.ContentLength64 = bytes.Length;
                if (context.Request.HttpMethod != "HEAD")
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
