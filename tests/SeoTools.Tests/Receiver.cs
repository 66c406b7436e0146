using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SeoTools.Tests
{
    /// <summary>
    /// A server on 127.0.0.1 that keeps every request it gets (path and body) and answers each
    /// with what Answer gives for its path: the update check's version text, the store's refusals,
    /// and the receivers of usage analytics and crash reports.
    /// </summary>
    public sealed class Receiver : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();

        public Receiver()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }
        public string Url(string path) => $"http://127.0.0.1:{Port}/" + path.TrimStart('/');
        public readonly ConcurrentQueue<(string Path, string Body)> Received = new ConcurrentQueue<(string, string)>();

        /// <summary>Status, body and X-SeoTools-Error header (or null) to answer a path with.</summary>
        public Func<string, (int Status, string Body, string ErrorCode)> Answer = path => (200, "", null);

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var path = context.Request.Url.AbsolutePath;
                Received.Enqueue((path, body));
                var (status, text, errorCode) = Answer(path);
                context.Response.StatusCode = status;
                if (errorCode != null)
                    context.Response.AddHeader("X-SeoTools-Error", errorCode);
                var bytes = Encoding.UTF8.GetBytes(text ?? "");
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
