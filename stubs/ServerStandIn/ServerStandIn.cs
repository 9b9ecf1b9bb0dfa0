// STAND-IN for the PRIBEVIO diagnostic server (the vendor's tech-support web service), which cannot be had here.
// GET <base>/PollForCommand?serialNum=&deviceType= answers the next queued command as JSON (204 when none is queued,
// 404 without a serial number); POST <base>/<command name> stores and prints the posted response.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace ServerStandIn
{
    public class DiagnosticServer
    {
        private readonly HttpListener listener_ = new HttpListener();

        public ConcurrentQueue<string> Commands { get; } = new ConcurrentQueue<string>();
        public BlockingCollection<(string Command, string Body)> Posted { get; } = new BlockingCollection<(string, string)>();
        public string BaseUrl { get; private set; }

        public void Queue(string commandsJson)
        {
            foreach (JsonNode command in JsonNode.Parse(commandsJson).AsArray())
            {
                Commands.Enqueue(command.ToJsonString());
            }
        }

        public string Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/api/diagnostic/";
            listener_.Prefixes.Add(BaseUrl);
            listener_.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            return BaseUrl;
        }

        public void Stop()
        {
            listener_.Close();
        }

        private void Serve()
        {
            while (listener_.IsListening)
            {
                try
                {
                    Answer(listener_.GetContext());
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // stopped, perhaps while answering, or the client went away
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string name = context.Request.Url.Segments[^1];
            if (context.Request.HttpMethod == "GET" && name == "PollForCommand")
            {
                if (string.IsNullOrEmpty(context.Request.QueryString["serialNum"]))
                {
                    context.Response.StatusCode = 404;
                }
                else if (Commands.TryDequeue(out string command))
                {
                    Console.WriteLine($"POLL {context.Request.Url.Query} -> {command}");
                    byte[] body = Encoding.UTF8.GetBytes(command);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body);
                }
                else
                {
                    context.Response.StatusCode = 204;
                }
            }
            else if (context.Request.HttpMethod == "POST")
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                Console.WriteLine($"POST {name}: {(body.Length > 2000 ? body.Substring(0, 2000) + "..." : body)}");
                Posted.Add((name, body));
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }

        /// <summary>
        /// ServerStandIn [--port N] [commands.json]
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new DiagnosticServer();
            int port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 0;
            if (args.Length % 2 == 1)
            {
                server.Queue(File.ReadAllText(args[^1]));
            }
            Console.WriteLine("Diagnostic server stand-in at " + server.Start(port) + $" with {server.Commands.Count} command(s) queued");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
