// Stand-in for the CrossShock ad server's request handling: TcpListener HTTP/1.1 on 127.0.0.1 (see Program.cs for the formats).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CrossShockServer
{
    public sealed class Ad { public string Name, AppKey, IconName, Introduce, Url; public int Reward; }

    public sealed class Server : IDisposable
    {
        readonly TcpListener listener;
        readonly string iconDir;
        readonly object gate = new object();
        readonly Dictionary<string, List<Ad>> unrewarded = new Dictionary<string, List<Ad>>();
        readonly Dictionary<string, List<string>> feeds = new Dictionary<string, List<string>>();
        readonly List<int> rankings = new List<int>();
        public readonly List<Ad> Ads = new List<Ad>();
        public readonly List<string> Log = new List<string>();   // one line per request (also printed)
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
        public int AdCount { get { return Ads.Count; } }

        /// <summary>Reads the ads, listens on 127.0.0.1:port (0 = any free port), serves on a background thread.</summary>
        public static Server Start(string adsFile, string iconDir, int port)
        {
            return new Server(adsFile, iconDir, port);
        }

        Server(string adsFile, string iconDir, int port)
        {
            int n = 0;
            foreach (string raw in File.ReadAllLines(adsFile))
            {
                n++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) { continue; }
                string[] f = line.Split('|', 6);
                int reward;
                if (f.Length < 6 || !int.TryParse(f[4].Trim(), out reward))
                    throw new FormatException(adsFile + ":" + n + ": expected Name|AppKey|IconName|Introduce|Reward|Url");
                Ads.Add(new Ad { Name = f[0], AppKey = f[1], IconName = f[2], Introduce = f[3], Reward = reward, Url = f[5].Trim() });
            }
            this.iconDir = Path.GetFullPath(iconDir);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "CrossShockServer" }.Start();
        }

        public void Dispose() { try { listener.Stop(); } catch (Exception) { } }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => { using (c) { try { Handle(c.GetStream()); } catch (Exception) { } } });
            }
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n') { if (b != '\r') sb.Append((char)b); }
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            byte[] buf = new byte[count];
            int got = 0, r;
            while (got < count && (r = s.Read(buf, got, count - got)) > 0) got += r;
            return buf;
        }

        void Handle(NetworkStream s)
        {
            string requestLine = ReadLine(s);
            if (string.IsNullOrEmpty(requestLine)) return;
            string[] parts = requestLine.Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string h;
            while (!string.IsNullOrEmpty(h = ReadLine(s)))
            {
                int colon = h.IndexOf(':');
                if (colon > 0) headers[h.Substring(0, colon).Trim()] = h.Substring(colon + 1).Trim();
            }
            if (parts.Length < 2) { Respond(s, 400, "text/plain", Encoding.UTF8.GetBytes("bad request")); return; }
            string method = parts[0].ToUpperInvariant(), target = parts[1];
            string v;
            if (headers.TryGetValue("Expect", out v) && v.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            byte[] body = new byte[0];
            if (headers.TryGetValue("Transfer-Encoding", out v) && v.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var ms = new MemoryStream();
                int size;
                while ((size = Convert.ToInt32(ReadLine(s).Split(';')[0].Trim(), 16)) > 0) { ms.Write(ReadExactly(s, size)); ReadLine(s); }
                while (!string.IsNullOrEmpty(ReadLine(s))) { }
                body = ms.ToArray();
            }
            else if (headers.TryGetValue("Content-Length", out v)) body = ReadExactly(s, int.Parse(v));

            string path = target;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                path = new Uri(target).AbsolutePath;
            int q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);

            if (method == "GET" && path.StartsWith("/Icon/", StringComparison.OrdinalIgnoreCase))
            {
                string name = Uri.UnescapeDataString(path.Substring(6));
                string file = Path.GetFullPath(Path.Combine(iconDir, name));
                bool inside = name.Length > 0 && file.StartsWith(iconDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
                if (inside && File.Exists(file)) { Note(method + " " + path + " -> 200 (" + new FileInfo(file).Length + " bytes)"); Respond(s, 200, "image/png", File.ReadAllBytes(file)); }
                else { Note(method + " " + path + " -> 404"); Respond(s, 404, "text/plain", Encoding.UTF8.GetBytes("not found")); }
                return;
            }
            string answer = null;
            var form = ParseForm(Encoding.UTF8.GetString(body));
            if (method == "POST" && path.StartsWith("/Client/", StringComparison.OrdinalIgnoreCase))
                answer = Answer(path.Substring(8).ToLowerInvariant(), form);
            string fields = string.Join(" ", ListFields(form));
            if (answer == null) { Note(method + " " + path + " " + fields + " -> 404"); Respond(s, 404, "text/plain", Encoding.UTF8.GetBytes("not found")); return; }
            Note(method + " " + path + " " + fields + " -> " + answer);
            Respond(s, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(answer));
        }

        string Answer(string page, Dictionary<string, string> form)
        {
            string user = Field(form, "UserKey");
            lock (gate)
            {
                switch (page)
                {
                    case "gamestart.aspx": return List();
                    case "getlist.aspx": return List();
                    case "click.aspx":
                        Ad ad = Ads.Find(a => a.AppKey == Field(form, "DestAppKey"));
                        if (ad == null) return "0|";
                        if (!unrewarded.ContainsKey(user)) unrewarded[user] = new List<Ad>();
                        unrewarded[user].Add(ad);
                        return "1|" + ad.Url;
                    case "rewardcheck.aspx":
                        List<Ad> clicked;
                        if (!unrewarded.TryGetValue(user, out clicked) || clicked.Count == 0) return "0|";
                        int total = 0;
                        foreach (Ad a in clicked) total += a.Reward;
                        if (Field(form, "RewardClear") == "1") clicked.Clear();
                        return "1|" + total;
                    case "gamefeed.aspx":
                        string feed = Field(form, "GameFeed");
                        if (user == "" || feed == "") return "0|";
                        if (!feeds.ContainsKey(user)) feeds[user] = new List<string>();
                        feeds[user].Add(feed);
                        return feeds[user].Count + "|" + feed;
                    case "rankingfeed.aspx":
                        int value;
                        int.TryParse(Field(form, "RankingFeed"), out value);
                        rankings.Add(value);
                        int rank = 1;
                        foreach (int r in rankings) if (r > value) rank++;
                        return "1|" + rank;
                }
            }
            return null;
        }

        string List()
        {
            if (Ads.Count == 0) return "0|";
            var sb = new StringBuilder(Ads.Count.ToString());
            foreach (Ad a in Ads) sb.Append('|').Append(a.Name).Append('&').Append(a.AppKey).Append('&').Append(a.IconName).Append('&').Append(a.Introduce).Append('&').Append(a.Reward);
            return sb.ToString();
        }

        static string Field(Dictionary<string, string> form, string key) { string v; return form.TryGetValue(key, out v) ? v : ""; }

        static IEnumerable<string> ListFields(Dictionary<string, string> form) { foreach (var kv in form) yield return kv.Key + "=" + kv.Value; }

        static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        void Note(string line)
        {
            lock (gate) Log.Add(line);
            Console.WriteLine(line);
        }

        static void Respond(Stream s, int status, string type, byte[] body)
        {
            string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request";
            string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            s.Write(Encoding.ASCII.GetBytes(head));
            s.Write(body);
            s.Flush();
        }
    }
}
