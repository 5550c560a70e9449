/*
 * Starts an HttpListener on a free loopback port and answers each request on a background thread
 * with the bytes the given function returns. The function may also set the status and content type
 * on the response before the body is written.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Depiction.Tests
{
    /// <summary>An HTTP server on this machine for the tests: each request gets the answer the test gives.</summary>
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LoopbackServer(Func<HttpListenerRequest, HttpListenerResponse, byte[]> answer)
        {
            // Binding to port 0 makes the system choose a free port. The probe is stopped at once
            // so that HttpListener can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = string.Format("http://127.0.0.1:{0}/service", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            // HttpListener prefixes have to end with "/".
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // Runs until GetContext throws once Dispose stops the listener. Any exception,
                    // including one from the answer function, ends the loop, and the empty catch
                    // ends the thread quietly.
                    while (true)
                    {
                        var context = listener.GetContext();
                        byte[] body = answer(context.Request, context.Response);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public string Address { get; private set; }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
