// Stand-in for the news site (http://news.ycombinator.com, which no machine here reaches): an HTTP
// server on 127.0.0.1 that the app reaches as its proxy. Every page is generated from site-data.txt
// in the markup the app's parser reads; 30 entries a page with a More link while more remain; each
// story's own address serves a page with its title; gzip when asked; 404 for anything else.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NewsSite
{
    public sealed class Site : IDisposable
    {
        private const string Host = "news.ycombinator.com";
        private const int PageSize = 30;
        private readonly TcpListener _listener;
        private readonly DateTime _started = DateTime.UtcNow;
        private readonly List<string[]> _stories = new List<string[]>();
        private readonly List<string[]> _comments = new List<string[]>();

        /// <summary>Serves the data file on 127.0.0.1 at port (0: a free one, then see Port).</summary>
        public Site(int port, string dataFile)
        {
            foreach (var fields in File.ReadAllLines(dataFile).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split('\t')))
                (fields[0] == "story" ? _stories : _comments).Add(fields.Skip(1).ToArray());
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(Accept);
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Dispose() { _listener.Stop(); }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                var _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var request = (reader.ReadLine() ?? "").Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    headers[line.Split(':')[0].Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
                if (request.Length < 2) return;
                string host;
                var target = request[1].StartsWith("http://")
                    ? new Uri(request[1])
                    : new Uri("http://" + (headers.TryGetValue("Host", out host) ? host : Host) + request[1]);
                var body = Page(target);
                var bytes = Encoding.UTF8.GetBytes(body ?? "<html><body>Unknown.</body></html>");
                string encoding;
                var gzip = headers.TryGetValue("Accept-Encoding", out encoding) && encoding.Contains("gzip");
                if (gzip)
                {
                    var zipped = new MemoryStream();
                    using (var zip = new GZipStream(zipped, CompressionLevel.Fastest)) zip.Write(bytes, 0, bytes.Length);
                    bytes = zipped.ToArray();
                }
                var head = "HTTP/1.1 " + (body == null ? "404 Not Found" : "200 OK") + "\r\nContent-Type: text/html; charset=utf-8\r\n"
                    + (gzip ? "Content-Encoding: gzip\r\n" : "") + "Content-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>The page at an address, or null for 404.</summary>
        private string Page(Uri target)
        {
            if (target.Host != Host && !IPAddress.TryParse(target.Host, out _) && target.Host != "localhost")
            {
                var story = _stories.FirstOrDefault(s => s[4] != "-" && new Uri(s[4]).Host == target.Host && new Uri(s[4]).AbsolutePath == target.AbsolutePath);
                return story == null ? null : Html(story[5], "<h1>" + story[5] + "</h1><p>The story at " + story[4] + ".</p>");
            }
            var query = target.Query.TrimStart('?').Split('&').Where(p => p.Contains('=')).ToDictionary(p => p.Split('=')[0], p => p.Split('=')[1]);
            int page;
            if (!query.ContainsKey("p") || !int.TryParse(query["p"], out page) || page < 1) page = 1;
            switch (target.AbsolutePath)
            {
                case "/":
                case "/news":
                    return Stories("news", _stories.OrderByDescending(s => int.Parse(s[1])), page);
                case "/newest":
                    return Stories("newest", _stories.OrderBy(s => int.Parse(s[2])), page);
                case "/ask":
                    return Stories("ask", _stories.Where(s => s[4] == "-").OrderByDescending(s => int.Parse(s[1])), page);
                case "/newcomments":
                    var comments = _comments.OrderBy(c => int.Parse(c[3])).ToList();
                    return Html("New Comments", "<table>" + string.Concat(comments.Skip((page - 1) * PageSize).Take(PageSize).Select(Comment)) + "</table>"
                        + More("newcomments", page, comments.Count));
                case "/item":
                    var item = _stories.FirstOrDefault(s => query.ContainsKey("id") && s[0] == query["id"]);
                    return item == null ? null : Html(item[5], "<table>" + StoryRows(item, 1) + "</table><table>"
                        + string.Concat(_comments.Where(c => c[1] == item[0]).Select(Comment)) + "</table>");
                // Any other path gets 404 here, including the user links these pages carry, while
                // the real site serves a page for each user.
                default:
                    return null;
            }
        }

        private string Stories(string path, IEnumerable<string[]> ordered, int page)
        {
            var all = ordered.ToList();
            var rows = all.Skip((page - 1) * PageSize).Take(PageSize).Select((s, i) => StoryRows(s, (page - 1) * PageSize + i + 1));
            return Html("Stories", "<table>" + string.Concat(rows) + "</table>" + More(path, page, all.Count));
        }

        /// <summary>A story: vote link, title link, then the subtext row with points, user, age and comments.</summary>
        private string StoryRows(string[] s, int nr)
        {
            var count = _comments.Count(c => c[1] == s[0]);
            var url = s[4] == "-" ? "item?id=" + s[0] : s[4];
            return "<tr><td class=\"title\">" + nr + ".</td><td><a id=\"up_" + s[0] + "\" href=\"vote?for=" + s[0] + "&amp;dir=up\"><img src=\"grayarrow.gif\"></a></td>"
                + "<td class=\"title\"><a href=\"" + url + "\">" + s[5] + "</a></td></tr>"
                + "<tr><td colspan=\"2\"></td><td class=\"subtext\"><span id=\"score_" + s[0] + "\">" + s[1] + " points</span> by <a href=\"user?id=" + s[3] + "\">" + s[3] + "</a> "
                + Age(s[2]) + "  | <a href=\"item?id=" + s[0] + "\">" + (count == 0 ? "discuss" : count + (count == 1 ? " comment" : " comments")) + "</a></td></tr>";
        }

        private string Comment(string[] c)
        {
            var story = _stories.First(s => s[0] == c[1]);
            return "<tr><td><span class=\"comhead\"><a href=\"user?id=" + c[4] + "\">" + c[4] + "</a> " + Age(c[3])
                + " | <a href=\"item?id=" + c[0] + "\">link</a> | <a href=\"item?id=" + c[2] + "\">parent</a> | on: <a href=\"item?id=" + c[1] + "\">" + story[5] + "</a></span>"
                + "<br><span class=\"comment\"><font color=\"#000000\">" + c[5] + "</font></span></td></tr>";
        }

        private static string More(string path, int page, int total)
        {
            return page * PageSize < total ? "<a href=\"" + path + "?p=" + (page + 1) + "\">More</a>" : "";
        }

        private string Age(string minutesOld)
        {
            var minutes = int.Parse(minutesOld) + (int)(DateTime.UtcNow - _started).TotalMinutes;
            if (minutes < 60) return minutes + (minutes == 1 ? " minute ago" : " minutes ago");
            if (minutes < 1440) return minutes / 60 + (minutes / 60 == 1 ? " hour ago" : " hours ago");
            return minutes / 1440 + (minutes / 1440 == 1 ? " day ago" : " days ago");
        }

        private static string Html(string title, string body)
        {
            return "<html><head><title>" + title + "</title></head><body><a href=\"news\">Hacker News</a> | <a href=\"newest\">new</a> | <a href=\"newcomments\">comments</a> | <a href=\"ask\">ask</a>"
                + body + "</body></html>";
        }

        public static void Main(string[] args)
        {
            var site = new Site(args.Length > 0 ? int.Parse(args[0]) : 8080, Path.Combine(AppContext.BaseDirectory, "site-data.txt"));
            Console.WriteLine("news site stand-in on http://127.0.0.1:" + site.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
