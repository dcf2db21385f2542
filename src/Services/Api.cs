/*
 * Connects the launcher to the game site and turns its api/launcher answer into a LauncherData.
 * Every request goes through one shared HttpClient, created on first use, and through
 * GetStringAsync, which adds a cache-busting query and turns a 404 into null. The site address is
 * read from the GARDATO_SITE environment variable when it is set; otherwise the built-in address
 * is used. DefaultLink builds fallback links from that address, and LauncherData.Link uses them
 * when the response brings no usable link.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace GardaTo.Launcher.Services
{
    /// <summary>
    ///     Public endpoints of the game site. TLS 1.2 is switched on for older Windows machines.
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Taken from the running assembly; the User-Agent header sends its first three parts, such
        /// as 1.4.2.
        /// </summary>
        public static readonly Version CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        /// <summary>
        /// A property rather than a field, so the environment variable is read again on every
        /// access.
        /// </summary>
        public static string BaseUrl => Environment.GetEnvironmentVariable("GARDATO_SITE") ?? "https://gardato.example";
        public const string WhatsappUrl = "https://chat.whatsapp.com/ExampleInviteCode";
        public const string DiscordUrl = "https://discord.gg/ExampleInvite";

        /// <summary>
        /// Fallback for LauncherData.Link. For example, "register" gives BaseUrl + "/registrar",
        /// and a key with no case of its own, such as "site" or "donate", gives BaseUrl itself.
        /// </summary>
        public static string DefaultLink(string key)
        {
            switch (key)
            {
                case "whatsapp": return WhatsappUrl;
                case "discord": return DiscordUrl;
                case "register": return BaseUrl + "/registrar";
                case "download": return BaseUrl + "/downloads";
                case "rankings": return BaseUrl + "/rankings";
                default: return BaseUrl;
            }
        }

        private static HttpClient _http;
        public static HttpClient Http
        {
            get
            {
                if (_http == null)
                {
                    // The protocol and connection settings are applied just before the client is
                    // built, so they are in place for its first connection. The |= adds TLS 1.2
                    // and keeps any protocols already enabled.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                    ServicePointManager.DefaultConnectionLimit = 8;
                    _http = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate })
                    {
                        Timeout = TimeSpan.FromMinutes(30)   // the full client pack can be slow on a weak connection
                    };
                    _http.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("ObnoZo", CurrentVersion.ToString(3)));
                    _http.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true }; // avoid CDN caching the JSON
                }
                return _http;
            }
        }

        /// <summary>
        ///     GET of a URL with a cache-busting query; null when the server answers 404.
        /// </summary>
        public static async Task<string> GetStringAsync(string url)
        {
            // Picks the separator from the URL: ".../api/launcher" becomes
            // ".../api/launcher?_=<ticks>", and a URL that already has "?a=1" gets "&_=<ticks>".
            // The tick count changes between calls, so each request URL differs.
            string bust = url.Contains("?") ? "&" : "?";
            using (var resp = await Http.GetAsync(url + bust + "_=" + DateTime.UtcNow.Ticks).ConfigureAwait(false))
            {
                // A 404 is checked before EnsureSuccessStatusCode, so it returns null. Every other
                // non-success status throws HttpRequestException.
                if (resp.StatusCode == HttpStatusCode.NotFound) return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        private static string FormatDate(string ymd)
        {
            DateTime d;
            // Parses with the current culture. A readable date becomes day/month only, and text
            // that doesn't parse, including the empty string, is returned unchanged.
            return DateTime.TryParse(ymd, out d) ? d.ToString("dd/MM") : ymd;
        }

        /// <summary>
        ///     Reads everything in a single call: GET api/launcher — one round trip that brings the
        ///     operational status (server online / players / maintenance) plus the "current" versions of the
        ///     launcher and the client.
        /// </summary>
        public static async Task<LauncherData> GetLauncherDataAsync()
        {
            // When the endpoint answers 404, the null result is replaced with "{}". The document
            // then parses as an empty object, and each field below takes the default passed to
            // Str, Bool or Long.
            var j = JsonNode.Parse(await GetStringAsync(BaseUrl + "/api/launcher").ConfigureAwait(false) ?? "{}");

            var d = new LauncherData
            {
                ServerName = j["server"]["name"].Str("GardaTo"),
                Online = j["server"]["online"].Bool(false),
                Players = j["server"]["players"].Long(0),
                Notice = j["notice"].Str(""),
                Maintenance = j["maintenance"].Bool(false),
                LauncherVersion = j["launcher"]["version"].Str(null),
                LauncherUrl = j["launcher"]["url"].Str(null),
                LauncherSha256 = j["launcher"]["sha256"].Str(null),
                ClientVersion = j["client"]["version"].Str(null),
                ManifestUrl = j["client"]["manifest"].Str(BaseUrl + "/updates/pc/manifest.json"),
                Exe = j["client"]["exe"].Str("Engine.exe")
            };
            string[] linkKeys = { "site", "register", "download", "donate", "rankings", "discord", "whatsapp" };
            // All seven keys are written, even when the value is null. LauncherData.Link treats
            // null or blank values as missing and falls back to DefaultLink.
            foreach (string k in linkKeys) d.Links[k] = j["links"][k].Str(null);
            foreach (var n in j["news"].Items())
                d.News.Add(new NewsItem
                {
                    Title = n["title"].Str(""),
                    Category = n["category"].Str(""),
                    Date = FormatDate(n["date"].Str("")),
                    Url = n["url"].Str("")
                });
            foreach (var p in j["promotions"].Items())
            {
                // Spanish variant from `promotions[].title_es` / `detail_es` when present
                string title = Lang.IsSpanish && !string.IsNullOrWhiteSpace(p["title_es"].Str("")) ? p["title_es"].Str("") : p["title"].Str("");
                string detail = Lang.IsSpanish && !string.IsNullOrWhiteSpace(p["detail_es"].Str("")) ? p["detail_es"].Str("") : p["detail"].Str("");
                // A promotion with no usable title in either language is dropped.
                if (string.IsNullOrWhiteSpace(title)) continue;
                d.Promotions.Add(new PromoItem { Tag = p["tag"].Str(""), Title = title, Detail = detail, Url = p["url"].Str("") });
            }
            foreach (var ev in j["events"].Items())
            {
                DateTimeOffset next;
                // An event whose "next" value doesn't parse is skipped. A parsed offset is
                // converted to local time, so EventItem.When compares it against DateTime.Today on
                // this machine.
                if (DateTimeOffset.TryParse(ev["next"].Str(""), out next))
                    d.Events.Add(new EventItem { Name = ev["name"].Str(""), Next = next.LocalDateTime });
            }

            return d;
        }
    }
}
