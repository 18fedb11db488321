/*
 * Gives the tests a real HTTP endpoint that echoes each request back as text, so a test can check
 * exactly what a client sent. The first read of Url runs Start, which picks a free loopback port,
 * starts an HttpListener on it and loops in the background, answering one request at a time.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LanlaLor.Tests
{
    // The tests' loopback server. Each answer is "N METHOD path", the headers and the body of the request,
    // N counting the requests. "?status=404" answers with that status, "?cookie=k=v; path=/" sends that Set-Cookie.
    public static class EchoServer
    {
        public static readonly string Url = Start();
        /// <summary>
        /// Raised with Interlocked in Answer, so the first request is numbered 1.
        /// </summary>
        private static int requests;

        private static string Start()
        {
            // Port 0 lets the system choose a free port; it is released before the HttpListener
            // takes it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    // Each request is answered before the next one is awaited.
                    Answer(await listener.GetContextAsync());
                }
            });
            return url;
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var text = new StringBuilder(Interlocked.Increment(ref requests) + " " + request.HttpMethod + " " + request.Url.AbsolutePath + "\n");
            foreach (string key in request.Headers)
            {
                text.Append(key + ": " + request.Headers[key] + "\n");
            }
            // The blank line separates the headers from the body, so a test can match the body at
            // the end of the answer.
            text.Append("\n" + new StreamReader(request.InputStream).ReadToEnd());

            if (request.QueryString["status"] != null)
            {
                context.Response.StatusCode = int.Parse(request.QueryString["status"]);
            }
            if (request.QueryString["cookie"] != null)
            {
                context.Response.Headers.Add("Set-Cookie", request.QueryString["cookie"]);
            }
            byte[] body = Encoding.UTF8.GetBytes(text.ToString());
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }
}
