using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace MelneZo.Server
{
    /// <summary>
    /// Serves the files of the "static" folder on a port and answers 404 for the rest; its Server
    /// header carries its name.
    /// </summary>
    public class HttpServer
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _name;

        public HttpServer(int port, string name)
        {
            _name = name;
            _listener.Prefixes.Add($"http://*:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; } // Stop ends the wait with an exception.
                    Serve(context);
                }
            });
        }

        void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            response.Headers["Server"] = _name;
            var path = Path.Combine("static", context.Request.Url.AbsolutePath.TrimStart('/'));
            if (File.Exists(path))
            {
                var body = File.ReadAllBytes(path);
                response.ContentType = MimeMapping.GetMimeMapping(path);
                response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                response.StatusCode = 404;
            }
            response.Close();
        }

        public void Stop()
        {
            _listener.Close();
        }
    }
}
