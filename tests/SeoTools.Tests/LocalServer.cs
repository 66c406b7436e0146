using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SeoTools.Tests
{
    /// <summary>
    /// A web server on 127.0.0.1 for the tests: each path answers with the status, headers and
    /// body given for it; every request is counted.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        static readonly HashSet<int> UsedPorts = new HashSet<int>();
        readonly Dictionary<string, Action<HttpListenerResponse>> _routes = new Dictionary<string, Action<HttpListenerResponse>>();

        public LocalServer()
        {
            // A port once used is not taken again: the add-in caches pages by their URL.
            do
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            } while (!UsedPorts.Add(Port));
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}/";
        public int Requests;

        public string Url(string path) => BaseUrl + path.TrimStart('/');

        public LocalServer Page(string path, string body, string contentType = "text/html; charset=utf-8", int status = 200, string location = null, int delay = 0)
        {
            _routes["/" + path.TrimStart('/')] = response =>
            {
                Thread.Sleep(delay);
                response.StatusCode = status;
                response.ContentType = contentType;
                if (location != null)
                    response.RedirectLocation = location;
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            };
            return this;
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                Interlocked.Increment(ref Requests);
                if (_routes.TryGetValue(context.Request.Url.AbsolutePath, out var route))
                    route(context.Response);
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
