// Stand-in for the cross-promo asset host (CrossPromoBundleLoader's cloud storage), written for this project: a static
// file server on 127.0.0.1. GET /a/b answers the file <root>/a/b; a folder is answered as a zip of its files (the
// engine stand-in's downloaded AssetBundle format); anything else is 404. The files are the folder beside this one in
// the output (prod/2017.4b/Android/crosspromo: the bundle, version 2; prod/2017.4b/*.mp4: the promo videos, blank).
// MapForGame sends the game's cloud host (the scene's cloudStorageURL) here.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandIn
{
    public sealed class CrossPromoHost : IDisposable
    {
        /// <summary>The host in the scene's CrossPromoBundleLoader.cloudStorageURL.</summary>
        public const string GameHost = "promo-host";

        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string root;

        /// <summary>"127.0.0.1:PORT".</summary>
        public string Address { get; }

        private CrossPromoHost(string _root)
        {
            root = Path.GetFullPath(_root);
            listener.Start();
            Address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        /// <summary>Serves _root (default: the CrossPromoHost folder of the output) on a free port.</summary>
        public static CrossPromoHost Start(string _root = null)
        {
            return new CrossPromoHost(_root ?? Path.Combine(AppContext.BaseDirectory, "CrossPromoHost"));
        }

        /// <summary>Points the game's cloud host at this server (Settings.HostMap).</summary>
        public CrossPromoHost MapForGame()
        {
            Settings.HostMap[GameHost] = Address;
            return this;
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(client));
            }
        }

        private void Answer(TcpClient _client)
        {
            using (_client)
            using (NetworkStream stream = _client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string path = request.Length > 1 ? Uri.UnescapeDataString(request[1].Split('?')[0]).TrimStart('/') : "";
                string full = Path.GetFullPath(Path.Combine(root, path));
                byte[] body = null;
                if (full.StartsWith(root, StringComparison.Ordinal))
                {
                    if (File.Exists(full)) body = File.ReadAllBytes(full);
                    else if (Directory.Exists(full)) body = Zip(full);
                }
                string head = (body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + (body?.Length ?? 0)
                    + "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                if (body != null) stream.Write(body, 0, body.Length);
            }
        }

        private static byte[] Zip(string _dir)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (string f in Directory.GetFiles(_dir, "*", SearchOption.AllDirectories))
                {
                    using (Stream s = zip.CreateEntry(Path.GetRelativePath(_dir, f).Replace('\\', '/')).Open())
                    {
                        byte[] data = File.ReadAllBytes(f);
                        s.Write(data, 0, data.Length);
                    }
                }
            }
            return ms.ToArray();
        }
    }
}
