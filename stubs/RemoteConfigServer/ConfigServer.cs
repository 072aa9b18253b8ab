// Stand-in for the remote config server that RemoteConfigService calls: answers GET /RemoteConfig
// on loopback with the JSON file beside it (read anew on each request), 404 for anything else.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace RemoteConfigServer
{
    public sealed class ConfigServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _file;

        public ConfigServer(int port, string file)
        {
            _file = file;
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public string BaseUrl { get; }
        public int Requests { get; private set; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                var found = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/RemoteConfig";
                var body = Encoding.UTF8.GetBytes(found ? File.ReadAllText(_file) : "not found");
                if (found) Requests++;
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.ContentType = found ? "application/json" : "text/plain";
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();

        static void Main(string[] args)
        {
            var port = 5080;
            var file = Path.Combine(AppContext.BaseDirectory, "RemoteConfig.json");
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--file") file = Path.GetFullPath(args[i + 1]);
            }

            using var server = new ConfigServer(port, file);
            server.Start();
            Console.WriteLine($"Serving {file} at {server.BaseUrl}/RemoteConfig (Ctrl+C stops it)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
