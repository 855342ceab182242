// Stand-in for the HTTPS backend service that 002_AlraDorAPI calls (status and version routes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class BackendServer
    {
        /// <summary>The setting ALRADOR_API_URL ("host:port"), else 127.0.0.1:8443.</summary>
        public static string Address => Environment.GetEnvironmentVariable("ALRADOR_API_URL") ?? "127.0.0.1:8443";

        public static string Version { get; set; } = "1.0.0";
        /// <summary>What the status route reports (a service that is down answers false).</summary>
        public static bool Functional { get; set; } = true;
        public static string Password { get; set; } =
            Environment.GetEnvironmentVariable("ALRADOR_BACKEND_PASSWORD") ?? "admin";

        static TcpListener listener;
        static X509Certificate2 certificate;
        static readonly object versionLock = new object();

        /// <summary>Listens on "host:port" (no scheme). Does nothing if already running.</summary>
        public static void Start(string hostAndPort)
        {
            if (listener != null)
            {
                return;
            }
            int colon = hostAndPort.LastIndexOf(':');
            IPAddress address = IPAddress.Parse(hostAndPort.Substring(0, colon));
            int port = int.Parse(hostAndPort.Substring(colon + 1));
            string certPath = Environment.GetEnvironmentVariable("ALRADOR_BACKEND_CERT") ?? "/etc/alrador/backend.pfx";
            certificate = new X509Certificate2(certPath, "");
            listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            var thread = new Thread(AcceptLoop) { IsBackground = true, Name = "BackendServer" };
            thread.Start(listener);
        }

        static void AcceptLoop(object state)
        {
            var own = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = own.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream()))
                {
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    string head = ReadHead(ssl);
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] request = lines[0].Split(' ');
                    int length = 0;
                    foreach (string line in lines)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        {
                            length = int.Parse(line.Substring(15).Trim());
                        }
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = ssl.Read(body, read, length - read);
                        if (n <= 0)
                        {
                            break;
                        }
                        read += n;
                    }
                    int status = Handle(request[0], request[1], Encoding.UTF8.GetString(body), out string json);
                    byte[] payload = Encoding.UTF8.GetBytes(json);
                    string reply = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Error")}\r\n" +
                        "Content-Type: application/json; charset=utf-8\r\n" +
                        $"Content-Length: {payload.Length}\r\nConnection: close\r\n\r\n";
                    byte[] replyHead = Encoding.ASCII.GetBytes(reply);
                    ssl.Write(replyHead, 0, replyHead.Length);
                    ssl.Write(payload, 0, payload.Length);
                    ssl.Flush();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("BackendServer: " + e.Message);
            }
        }

        static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                {
                    break;
                }
            }
            return head.ToString(0, Math.Max(0, head.Length - 4));
        }

        static int Handle(string method, string target, string body, out string json)
        {
            int q = target.IndexOf('?');
            string path = (q < 0 ? target : target.Substring(0, q)).ToLowerInvariant();
            var query = new Dictionary<string, string>();
            if (q >= 0)
            {
                foreach (string pair in target.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                    {
                        query[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                    }
                }
            }

            lock (versionLock)
            {
                if (method == "GET" && path == "/status/checkstatus")
                {
                    json = JsonConvert.SerializeObject(new { functional = Functional, message = Functional ? "Service is running." : "Service is down." });
                    return 200;
                }
                if (method == "GET" && path == "/normetix/getversion")
                {
                    json = JsonConvert.SerializeObject(new { serverVersion = Version });
                    return 200;
                }
                if (method == "GET" && path == "/normetix/checkversion" && query.TryGetValue("clientVersion", out string client))
                {
                    json = JsonConvert.SerializeObject(new { isUpToDate = client == Version, serverVersion = Version, clientVersion = client });
                    return 200;
                }
                if (method == "POST" && path == "/normetix/setversion" && query.TryGetValue("newVersion", out string newVersion))
                {
                    string given = null;
                    try
                    {
                        given = (string)JObject.Parse(body)["password"];
                    }
                    catch (Exception)
                    {
                    }
                    string oldVersion = Version;
                    bool allowed = given == Password;
                    if (allowed)
                    {
                        Version = newVersion;
                    }
                    json = JsonConvert.SerializeObject(new { successful = allowed, newVersion = Version, oldVersion });
                    return 200;
                }
            }
            json = JsonConvert.SerializeObject(new { error = "Not found" });
            return 404;
        }
    }
}
