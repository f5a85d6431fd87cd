// Stand-in for the activation service (a licence server that can't be had here). It listens on
// 127.0.0.1, reads each activation request and refuses it with HTTP 403 and a short reason. It
// never issues a licence.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServerStandIn
{
    public static class Program
    {
        public const int DefaultPort = 18631;

        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            Start(port);
            Console.WriteLine("Licence-server stand-in on http://127.0.0.1:{0}/ refuses every activation.", port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts serving on a background thread and returns the listener.</summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var thread = new Thread(() => Serve(listener)) { IsBackground = true };
            thread.Start();
            return listener;
        }

        private static void Serve(HttpListener listener)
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
                string request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = reader.ReadToEnd();
                string reason = request.Length == 0
                    ? "Activation refused: the request is empty."
                    : "Activation refused: this server issues no licences.";
                Console.WriteLine("{0} {1} ({2} bytes): refused", context.Request.HttpMethod, context.Request.Url.AbsolutePath, request.Length);
                byte[] body = Encoding.UTF8.GetBytes(reason);
                context.Response.StatusCode = 403;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
