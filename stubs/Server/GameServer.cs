// Stand-in for the game's server (the kid.example API and the static.example media host): a
// plain HTTP server on 127.0.0.1 at a free port. It answers every endpoint that APIRequest calls
// under /api/ (GameServer.Api.cs) and serves media by path: /media/* from the tiny blank files in
// Server/media beside this assembly, and what it stored itself (uploaded avatars and recordings,
// share images). The course (levels, units, lessons, parts, exercises, packages, banners,
// notifications, activation codes, seeded accounts) is read from Server/course.json; users,
// tokens, OTPs, profiles, points and orders live in memory. The OTP that the real server would
// text is printed on the console. Not part of the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed partial class GameServer
    {
        readonly HttpListener listener;
        readonly string folder;
        readonly object gate = new object();

        /// <summary>Every request asked, as its path and the values it sent, for the host and tests.</summary>
        public readonly List<string> Asked = new List<string>();

        /// <summary>Where the server listens, e.g. http://127.0.0.1:41234 (no trailing slash).</summary>
        public string BaseUrl { get; }

        /// <summary>The course data read from course.json. A test may change it (for example empty
        /// the level list) and the next answers follow.</summary>
        public JObject Course { get; }

        GameServer(HttpListener listener, string baseUrl, string folder)
        {
            this.listener = listener;
            BaseUrl = baseUrl;
            this.folder = folder;
            Course = JObject.Parse(File.ReadAllText(Path.Combine(folder, "course.json")));
            Seed();
        }

        /// <summary>Starts a server on 127.0.0.1 at a free port, with the course data beside this
        /// assembly.</summary>
        public static GameServer Start()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "Server");
            for (int attempt = 0; ; attempt++)
            {
                int port = FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { listener.Start(); }
                catch (HttpListenerException) when (attempt < 20) { listener.Close(); continue; }
                var server = new GameServer(listener, "http://127.0.0.1:" + port, folder);
                Task.Run(server.Serve);
                Console.WriteLine("[server] listening on " + server.BaseUrl);
                return server;
            }
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                var request = new Request(context.Request);
                string path = context.Request.Url.AbsolutePath;
                lock (Asked) Asked.Add(path + " " + request);
                if (path.StartsWith("/api/", StringComparison.Ordinal))
                {
                    JToken reply;
                    lock (gate) reply = Answer(path.Substring(5), request);
                    if (reply == null) { Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found")); return; }
                    Send(response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
                }
                else
                {
                    byte[] media = Media(Uri.UnescapeDataString(path));
                    if (media == null) { Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found")); return; }
                    Send(response, 200, MimeOf(path), media);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[server] " + context.Request.Url.AbsolutePath + ": " + ex);
                try { Send(response, 500, "text/plain", Encoding.UTF8.GetBytes("Internal Server Error")); } catch (Exception) { }
            }
        }

        static void Send(HttpListenerResponse response, int status, string type, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>A stored upload or share image, else a file of Server/media.</summary>
        byte[] Media(string path)
        {
            lock (gate)
                if (stored.TryGetValue(path, out byte[] data)) return data;
            if (!path.StartsWith("/media/", StringComparison.Ordinal)) return null;
            string root = Path.GetFullPath(Path.Combine(folder, "media"));
            string file = Path.GetFullPath(Path.Combine(root, path.Substring("/media/".Length)));
            if (!file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file)) return null;
            return File.ReadAllBytes(file);
        }

        static string MimeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".mp3": return "audio/mpeg";
                case ".mp4": return "video/mp4";
                case ".json": return "application/json";
                default: return "application/octet-stream";
            }
        }

        /// <summary>What the app sent: its headers and its form fields (urlencoded or multipart).</summary>
        sealed class Request
        {
            readonly HttpListenerRequest raw;
            readonly Dictionary<string, string> fields = new Dictionary<string, string>();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

            public Request(HttpListenerRequest raw)
            {
                this.raw = raw;
                byte[] body;
                using (var ms = new MemoryStream()) { raw.InputStream.CopyTo(ms); body = ms.ToArray(); }
                string type = raw.ContentType ?? "";
                if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) ParseMultipart(type, body);
                else if (body.Length > 0) ParseUrlEncoded(Encoding.UTF8.GetString(body));
            }

            /// <summary>A request header, or null when it was not sent. Header bytes are read as
            /// UTF-8, the way the app sends them.</summary>
            public string Header(string name)
            {
                string value = raw.Headers[name];
                if (value == null || value.All(c => c < 0x80) || value.Any(c => c > 0xFF)) return value;
                return Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
            }

            public override string ToString()
            {
                return string.Join(" ", raw.Headers.AllKeys.Select(k => k + "=" + Header(k)).Concat(fields.Select(f => f.Key + "=" + f.Value)));
            }

            public string Field(string name)
            {
                return fields.TryGetValue(name, out string v) ? v : null;
            }

            void ParseUrlEncoded(string text)
            {
                foreach (string pair in text.Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    fields[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }

            void ParseMultipart(string type, byte[] body)
            {
                string boundary = type.Split(';').Select(p => p.Trim())
                    .Where(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.Substring(9).Trim('"')).FirstOrDefault();
                if (boundary == null) return;
                byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
                int pos = IndexOf(body, marker, 0);
                while (pos >= 0)
                {
                    int start = pos + marker.Length;
                    if (start + 2 <= body.Length && body[start] == '-' && body[start + 1] == '-') break;
                    start += 2;
                    int next = IndexOf(body, marker, start);
                    if (next < 0) break;
                    int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                    if (headEnd < 0 || headEnd > next) break;
                    string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                    int dataStart = headEnd + 4, dataEnd = next - 2;
                    byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    string name = Attribute(head, "name");
                    if (name != null)
                    {
                        if (Attribute(head, "filename") != null) Files[name] = data;
                        else fields[name] = Encoding.UTF8.GetString(data);
                    }
                    pos = next;
                }
            }

            static string Attribute(string head, string key)
            {
                foreach (string part in head.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string p = part.Trim();
                    if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase)) return p.Substring(key.Length + 1).Trim('"');
                }
                return null;
            }

            static int IndexOf(byte[] data, byte[] pattern, int from)
            {
                for (int i = from; i <= data.Length - pattern.Length; i++)
                {
                    int j = 0;
                    while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                    if (j == pattern.Length) return i;
                }
                return -1;
            }
        }
    }
}
