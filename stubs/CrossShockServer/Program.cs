// Stand-in for the CrossShock SDK's ad server (crossshock.com): a tiny loopback HTTP/1.1 server for csCrossShock.
//
// Usage: CrossShockServer ADS_FILE ICON_DIR [--port 9696]
//   Listens on 127.0.0.1:PORT (default 9696). The client reaches it through HTTP_PROXY=http://127.0.0.1:9696,
//   so request targets come in absolute form (http://crossshock.com:9696/Client/...) or origin form (/Client/...).
//
// ADS_FILE: plain text, one ad a line:  Name|AppKey|IconName|Introduce|Reward|Url
//   (Reward an integer; no '&' or '|' inside the fields (Url: no '|', the client keeps only up to it); blank lines and lines starting
//   with '#' are skipped). ICON_DIR: folder whose files are served as GET /Icon/NAME (image/png).
//
// Routes (POST, application/x-www-form-urlencoded; every request has UserKey and AppKey):
//   /Client/GetList.aspx                 -> "N|Name&AppKey&IconName&Introduce&Reward|..." or "0|"
//   /Client/GameStart.aspx               -> same list
//   /Client/Click.aspx      DestAppKey   -> "1|<url of that ad>" (click recorded for UserKey) or "0|"
//   /Client/RewardCheck.aspx RewardClear -> "1|<reward total>" if UserKey has unrewarded clicks
//                                           (RewardClear=1 marks them given), else "0|"
//   /Client/GameFeed.aspx   GameFeed     -> "N|<GameFeed>": the feed is kept for UserKey, N its feeds so far;
//                                           "0|" without UserKey or GameFeed
//   /Client/RankingFeed.aspx RankingFeed -> "1|<rank>" among the values received so far (1 = highest)
using System;
using System.IO;

namespace CrossShockServer
{
    public static class Program
    {
        public const string Usage =
            "usage: CrossShockServer ADS_FILE ICON_DIR [--port 9696]\n" +
            "  ADS_FILE: one ad a line: Name|AppKey|IconName|Introduce|Reward|Url ('#' lines and blank lines skipped)\n" +
            "  ICON_DIR: folder served as GET /Icon/NAME";

        public static int Main(string[] args)
        {
            string ads = null, icons = null;
            int port = 9696;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port)) { i++; }
                else if (args[i] == "--port") { Console.Error.WriteLine(Usage); return 2; }
                else if (ads == null) { ads = args[i]; }
                else if (icons == null) { icons = args[i]; }
                else { Console.Error.WriteLine(Usage); return 2; }
            }
            if (ads == null || icons == null || !File.Exists(ads) || !Directory.Exists(icons))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Server server;
            try { server = Server.Start(ads, icons, port); }
            catch (Exception e) when (e is FormatException || e is System.Net.Sockets.SocketException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            using (server)
            {
                Console.WriteLine("CrossShockServer listening on 127.0.0.1:" + server.Port + " (" + server.AdCount + " ads)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
