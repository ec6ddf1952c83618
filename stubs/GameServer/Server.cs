// Stands in for the game's server (BaseInfoManager.LoadFromRemote/SaveToRemote): an HTTP
// server on 127.0.0.1. POST /savebi takes a multipart form and stores its file part as
// bi.bytes; GET /info/NAME serves the stored file NAME, 404 when there is none.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer {
    public sealed class Server {
        HttpListener listener;

        public string Folder { get; }
        public int Port { get; private set; }
        public string Url => "http://127.0.0.1:" + Port + "/";

        // folder: where the files are kept; null makes a new temporary folder.
        public Server(string folder = null) {
            Folder = folder ?? Directory.CreateTempSubdirectory("gameserver").FullName;
            Directory.CreateDirectory(Folder);
        }

        // port 0 takes a free port.
        public void Start(int port = 0) {
            if (port == 0) {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            _ = Serve(listener);
        }

        public void Stop() {
            listener?.Close();
            listener = null;
        }

        async Task Serve(HttpListener l) {
            while (true) {
                HttpListenerContext ctx;
                try {
                    ctx = await l.GetContextAsync();
                } catch (Exception) {
                    return; // stopped
                }
                try {
                    Handle(ctx.Request, ctx.Response);
                } catch (Exception e) {
                    Console.Error.WriteLine(e);
                    ctx.Response.StatusCode = 500;
                }
                ctx.Response.Close();
            }
        }

        void Handle(HttpListenerRequest req, HttpListenerResponse res) {
            string path = req.Url.AbsolutePath;
            Console.Error.WriteLine(req.HttpMethod + " " + path);
            if (req.HttpMethod == "POST" && path == "/savebi") {
                byte[] body;
                using (MemoryStream ms = new MemoryStream()) {
                    req.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                byte[] data = FilePart(body, req.ContentType);
                if (data == null) {
                    res.StatusCode = 400;
                    return;
                }
                File.WriteAllBytes(Path.Combine(Folder, "bi.bytes"), data);
                return;
            }
            if (req.HttpMethod == "GET" && path.StartsWith("/info/")) {
                string file = Path.Combine(Folder, Path.GetFileName(path.Substring(6)));
                if (File.Exists(file)) {
                    byte[] data = File.ReadAllBytes(file);
                    res.ContentType = "application/octet-stream";
                    res.OutputStream.Write(data, 0, data.Length);
                    return;
                }
            }
            res.StatusCode = 404;
        }

        // The bytes of the first part of a multipart/form-data body that carries a filename.
        public static byte[] FilePart(byte[] body, string contentType) {
            int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) return null;
            string boundary = contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0) {
                int start = pos + delimiter.Length;
                int next = IndexOf(body, delimiter, start);
                if (next < 0) return null;
                int h = IndexOf(body, headerEnd, start);
                if (h >= 0 && h < next) {
                    string headers = Encoding.UTF8.GetString(body, start, h - start);
                    if (headers.Contains("filename", StringComparison.OrdinalIgnoreCase)) {
                        int dataStart = h + headerEnd.Length;
                        int dataEnd = next - 2; // the CRLF before the delimiter
                        byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
                        Array.Copy(body, dataStart, data, 0, data.Length);
                        return data;
                    }
                }
                pos = next;
            }
            return null;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from) {
            for (int i = from; i <= hay.Length - needle.Length; i++) {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
