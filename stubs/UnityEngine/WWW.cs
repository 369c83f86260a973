// Stand-in for Unity's WWW: a real HTTP GET, done when the WWW is made (so frames don't outrun it), waited on by yielding it. Setting: WEB_HOST (e.g.
// "http://127.0.0.1:8765") replaces the scheme, host and port of every URL (the game's web hosts point at the stand-in
// server on this machine); unset, nothing leaves the machine: the request fails at once ("Cannot resolve destination host").
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : YieldInstruction
    {
        const string HostVariable = "WEB_HOST";
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };

        byte[] body = new byte[0];
        string failure;

        public WWW(string url)
        {
            var host = Environment.GetEnvironmentVariable(HostVariable);
            if (string.IsNullOrEmpty(host)) { Finish(null, "Cannot resolve destination host"); return; }
            var web = new Uri(host);
            var target = new UriBuilder(new Uri(url)) { Scheme = web.Scheme, Host = web.Host, Port = web.Port }.Uri;
            Fetch(target).GetAwaiter().GetResult();
        }

        async Task Fetch(Uri target)
        {
            try
            {
                using var response = await client.GetAsync(target);
                var bytes = await response.Content.ReadAsByteArrayAsync();
                Finish(bytes, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (TaskCanceledException) { Finish(null, "Request timeout"); }
            catch (Exception) { Finish(null, "Cannot connect to destination host"); }
        }

        void Finish(byte[] bytes, string error)
        {
            body = bytes ?? new byte[0];
            failure = error;
        }

        /// <summary>null on success; the reason on failure or an HTTP error status ("404 Not Found").</summary>
        public string error => failure;
        public string text => Encoding.UTF8.GetString(body);

        /// <summary>Form-url-encoding, spaces as '+'.</summary>
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
