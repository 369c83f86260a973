// Stand-in for the game's web services (www.islandplay.example PHP scripts and the S3-hosted message of the day).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace WebServices
{
    public sealed class WebServer : IDisposable
    {
        public const string HostVariable = "WEB_HOST";

        public class Coupon { public int type { get; set; } public bool used { get; set; } }
        public class Score { public string name { get; set; } public int score { get; set; } }
        public class Motd { public string msg { get; set; } public string version { get; set; } }
        public class Data
        {
            public Dictionary<string, Coupon> coupons { get; set; } = new Dictionary<string, Coupon>();
            public List<Score> zkills { get; set; } = new List<Score>();
            public List<Score> pkills { get; set; } = new List<Score>();
            public Motd motd { get; set; } = new Motd();
        }

        private readonly HttpListener listener;
        private readonly Data data;
        private readonly object gate = new object();

        public string BaseUrl { get; }
        public int Port { get; }

        private WebServer(HttpListener listener, int port, Data data)
        {
            this.listener = listener;
            this.data = data;
            Port = port;
            BaseUrl = "http://127.0.0.1:" + port;
        }

        // Starts serving on 127.0.0.1 (port 0: a free port) from dataFile (default: WebServices/webdata.json next to
        // the Stubs assembly) and points the WWW stand-in at it by setting WEB_HOST.
        public static WebServer Start(int port = 0, string dataFile = null)
        {
            Data data = Load(dataFile ?? DefaultDataFile());
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { listener.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { listener.Close(); continue; }
                var server = new WebServer(listener, p, data);
                new Thread(server.Loop) { IsBackground = true, Name = "WebServer " + p }.Start();
                Environment.SetEnvironmentVariable(HostVariable, server.BaseUrl);
                return server;
            }
        }

        public void Stop()
        {
            if (Environment.GetEnvironmentVariable(HostVariable) == BaseUrl)
                Environment.SetEnvironmentVariable(HostVariable, null);
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() { Stop(); }

        private static string DefaultDataFile()
        {
            string dir = Path.GetDirectoryName(typeof(WebServer).Assembly.Location);
            if (string.IsNullOrEmpty(dir)) dir = AppContext.BaseDirectory;
            string file = Path.Combine(dir, "WebServices", "webdata.json");
            return File.Exists(file) ? file : Path.Combine(dir, "webdata.json");
        }

        private static Data Load(string file)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            Data d = JsonSerializer.Deserialize<Data>(File.ReadAllText(file), options) ?? new Data();
            d.coupons = new Dictionary<string, Coupon>(d.coupons ?? new Dictionary<string, Coupon>(), StringComparer.OrdinalIgnoreCase);
            d.zkills ??= new List<Score>();
            d.pkills ??= new List<Score>();
            d.motd ??= new Motd();
            return d;
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int p = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return p;
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string type = "text/plain";
                string body = Answer(context.Request, ref type);
                if (body == null) { response.StatusCode = 404; type = "text/plain"; body = "Not found"; }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                response.ContentType = type + "; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException) { }
            finally { try { response.Close(); } catch (Exception) { } }
        }

        // The body for a request, or null for 404.
        private string Answer(HttpListenerRequest request, ref string type)
        {
            switch (request.Url.AbsolutePath.ToLowerInvariant())
            {
                case "/apps-motd/motd.json":
                case "/getnews.php":
                    type = "application/json";
                    return JsonSerializer.Serialize(new { msg = data.motd.msg ?? "", version = data.motd.version ?? "" });
                case "/checkcoupon.php":
                    return CheckCoupon((request.QueryString["ccode"] ?? "").Trim()) + "xxx";
                case "/getzkills.php":
                    return Scores(data.zkills);
                case "/getpkills.php":
                    return Scores(data.pkills);
                default:
                    return null;
            }
        }

        // "1T" valid and now used, "0T" used already, "20" unknown (T: the coupon type).
        private string CheckCoupon(string code)
        {
            lock (gate)
            {
                Coupon c;
                if (code.Length == 0 || !data.coupons.TryGetValue(code, out c) || c == null) return "20";
                string result = (c.used ? "0" : "1") + c.type;
                c.used = true;
                return result;
            }
        }

        private static string Scores(List<Score> scores)
        {
            return string.Concat(scores.Where(s => s != null).OrderByDescending(s => s.score)
                .Select(s => (s.name ?? "").Replace(";", "").Replace("~", "") + ";" + s.score + "~"));
        }
    }
}
