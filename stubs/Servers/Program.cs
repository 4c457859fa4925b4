// Stand-in servers for QRCodeScanner's tests and tries: one HttpListener on 127.0.0.1 that answers
// the calls the program makes to ARES, FlexiBee, iDoklad and the vendor web, from small data files.
// Not the real services. Usage: Servers.exe [port] (default 5080).
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace Servers
{
    public static class Program
    {
        public static string DataDir = AppDomain.CurrentDomain.BaseDirectory;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Servers listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var ctx = listener.GetContext();
                try
                {
                    if (!(Ares.Handle(ctx) || Vendor.Handle(ctx) || FlexiBee.Handle(ctx) || Idoklad.Handle(ctx)))
                        Send(ctx, 404, "text/plain", "Not found");
                }
                catch (Exception ex)
                {
                    try { Send(ctx, 500, "text/plain", ex.Message); } catch { }
                }
            }
        }

        public static string ReadBody(HttpListenerContext ctx)
        {
            using (var r = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding ?? Encoding.UTF8))
                return r.ReadToEnd();
        }

        public static void Send(HttpListenerContext ctx, int status, string contentType, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            // As web servers do, the reply is gzipped when the client says it accepts gzip.
            if ((ctx.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
            {
                var packed = new MemoryStream();
                using (var gz = new GZipStream(packed, CompressionMode.Compress)) gz.Write(data, 0, data.Length);
                data = packed.ToArray();
                ctx.Response.AddHeader("Content-Encoding", "gzip");
            }
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType + "; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.OutputStream.Close();
        }
    }
}
