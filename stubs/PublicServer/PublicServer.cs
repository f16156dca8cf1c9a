// Stand-in for the vendor's server, which is not reachable here: it serves the files of one folder
// over HTTP on this machine, such as the list of public configurations (configurations.json) and
// the public databases that the list names. Point BITSettings.PublicConfigurationsUrl at it.
// It stands in for the Model Checker's cloud report service and its sign-in too, with
// SettingsModelChecker.ReportServiceUrl pointing at it: models/{model id}/reports.json (a model's
// report summaries), reports/{report id}.json (one report) and auth/token.json (the sign-in's token).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PublicServer
{
    public class FileServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;

        /// <summary>
        /// The address the folder is served at, ending with '/'.
        /// </summary>
        public string BaseUrl { get; }

        public FileServer(string root, int port = 0)
        {
            _root = Path.GetFullPath(root);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
                string path = Path.GetFullPath(Path.Combine(_root, relative));
                if (path.StartsWith(_root) && File.Exists(path))
                {
                    byte[] body = File.ReadAllBytes(path);
                    context.Response.StatusCode = 200;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }

                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("PublicServer <folder> [port]");
                return;
            }

            using (var server = new FileServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8080))
            {
                Console.WriteLine($"Serving {args[0]} at {server.BaseUrl}; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
