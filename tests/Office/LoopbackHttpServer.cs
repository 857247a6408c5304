using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FenroDor.Tests.Office
{
    /// <summary>
    /// A server on this machine that records each request and answers it with the reply the test
    /// set up for it.
    /// </summary>
    internal sealed class LoopbackHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public LoopbackHttpServer(Action<HttpListenerRequest, HttpListenerResponse> reply)
        {
            // HttpListener needs an explicit port in its prefix, so a TcpListener on port 0 is
            // used only to learn a free port and is stopped before the listener binds it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            // HttpListener accepts a prefix only when it ends with '/'.
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Requests is locked because this thread adds to it while test code reads it.
                    // The entry is added before the reply is sent, so it is already there when the
                    // client's call returns.
                    lock (Requests)
                    {
                        Requests.Add(new RecordedRequest
                        {
                            Method = context.Request.HttpMethod,
                            PathAndQuery = context.Request.Url.PathAndQuery,
                            Cookie = context.Request.Headers["Cookie"]
                        });
                    }
                    reply(context.Request, context.Response);
                    context.Response.Close();
                }
            });
            // A background thread does not keep the test process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        public string Url { get; private set; }

        public List<RecordedRequest> Requests { get; } = new List<RecordedRequest>();

        public static void Write(HttpListenerResponse response, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentType = "application/json";
            // The length is set before writing, so the body goes out with a fixed Content-Length.
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }

    internal sealed class RecordedRequest
    {
        public string Method { get; set; }
        public string PathAndQuery { get; set; }
        public string Cookie { get; set; }
    }
}
