// Stand-in for the outside HTTP services the program calls: a small HttpListener server on
// 127.0.0.1, a program (`dotnet OutsideServices.dll [port]`) that prints its URL as its first line
// and serves until it is stopped; tests and tries start it. The program's tools send to the URL in
// the OUTSIDE_SERVICES_URL environment variable instead of the service's own address when it is set.
// Routes: a method of this partial class marked [Route("/path")] taking a ServiceRequest and
// returning a ServiceResponse; each service adds its routes in a file of its own.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace OutsideServices
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>
    /// A request: the query and form fields by name, the uploaded files by field name.
    /// </summary>
    public class ServiceRequest
    {
        public string Path { get; set; }
        public NameValueCollection Query { get; } = new NameValueCollection();
        public NameValueCollection Form { get; } = new NameValueCollection();
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();
        public byte[] Body { get; set; }
    }

    public class ServiceResponse
    {
        public int StatusCode { get; set; } = 200;
        public string ContentType { get; set; } = "application/json";
        public byte[] Body { get; set; }

        public static ServiceResponse Json(object value) => new ServiceResponse { Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
    }

    public partial class OutsideServicesServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, MethodInfo> _routes;

        /// <summary>
        /// Listens on the port of 127.0.0.1 (0: a free one); Url is its address.
        /// </summary>
        public OutsideServicesServer(int port = 0)
        {
            _routes = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SelectMany(m => m.GetCustomAttributes<RouteAttribute>().Select(r => new { r.Path, Method = m }))
                .ToDictionary(r => r.Path, r => r.Method);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public string Url { get; }

        /// <summary>
        /// Serves on the port given (none: a free one) until stopped; the first line printed is the URL.
        /// </summary>
        public static void Main(string[] args)
        {
            using var server = new OutsideServicesServer(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine(server.Url);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            ServiceResponse response;
            try
            {
                var request = ReadRequest(context.Request);
                response = _routes.TryGetValue(request.Path, out var route)
                    ? (ServiceResponse)route.Invoke(this, new object[] { request })
                    : new ServiceResponse { StatusCode = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("no route " + request.Path) };
            }
            catch (Exception ex)
            {
                response = new ServiceResponse { StatusCode = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(ex.ToString()) };
            }
            context.Response.StatusCode = response.StatusCode;
            context.Response.ContentType = response.ContentType;
            context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            context.Response.Close();
        }

        private static ServiceRequest ReadRequest(HttpListenerRequest http)
        {
            var request = new ServiceRequest { Path = http.Url.AbsolutePath };
            using (var body = new MemoryStream())
            {
                http.InputStream.CopyTo(body);
                request.Body = body.ToArray();
            }
            AddFields(request.Query, http.Url.Query.TrimStart('?'));
            string type = http.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded"))
            {
                AddFields(request.Form, Encoding.UTF8.GetString(request.Body));
            }
            else if (type.StartsWith("multipart/form-data"))
            {
                ReadMultipart(request, type.Substring(type.IndexOf("boundary=") + 9).Trim('"'));
            }
            return request;
        }

        private static void AddFields(NameValueCollection fields, string text)
        {
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                fields.Add(Uri.UnescapeDataString(parts[0].Replace('+', ' ')), parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "");
            }
        }

        /// <summary>
        /// Parts with a file name go to Files, the others to Form.
        /// </summary>
        private static void ReadMultipart(ServiceRequest request, string boundary)
        {
            // Latin-1 keeps one char a byte, so the file bytes come back unchanged.
            var latin1 = Encoding.GetEncoding(28591);
            foreach (var part in latin1.GetString(request.Body).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0)
                {
                    continue;
                }
                string headers = part.Substring(0, split);
                string content = part.Substring(split + 4);
                content = content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content;
                string name = Header(headers, "name");
                if (Header(headers, "filename") != null)
                {
                    request.Files[name] = latin1.GetBytes(content);
                }
                else
                {
                    request.Form.Add(name, Encoding.UTF8.GetString(latin1.GetBytes(content)));
                }
            }
        }

        private static string Header(string headers, string key)
        {
            var match = System.Text.RegularExpressions.Regex.Match(headers, $"[; ]{key}=\"?([^\";\r\n]*)\"?");
            return match.Success ? match.Groups[1].Value : null;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
