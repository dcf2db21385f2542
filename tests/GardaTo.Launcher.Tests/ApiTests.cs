/*
 * Checks the launcher's site reader against a local HTTP server that answers one request. ReadFrom
 * takes a free port, starts an HttpListener on it, points GARDATO_SITE at it and calls
 * Api.GetLauncherDataAsync. It then checks the path asked for and the manifest address built from
 * the site. The two facts check a full document and a 404 answer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GardaTo.Launcher.Services;
using Xunit;

// Lang and the site setting are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GardaTo.Launcher.Tests
{
    public class ApiTests
    {
        // Serves one answer on 127.0.0.1 at a free port, points the site setting at it and reads the launcher data.
        private static async Task<LauncherData> ReadFrom(int status, string body)
        {
            // Port 0 lets the system pick a free port; the probe is stopped so that HttpListener
            // can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(site + "/");
                listener.Start();
                // GetContextAsync takes exactly one request. The continuation answers it and
                // returns the request path, so the caller can check which path was asked.
                var served = listener.GetContextAsync().ContinueWith(t =>
                {
                    // The status must be set before the body is written, because the headers go
                    // out with the first write.
                    t.Result.Response.StatusCode = status;
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    t.Result.Response.Close();
                    return t.Result.Request.Url.AbsolutePath;
                });
                // The listener is already running when this is set. The finally clears it even
                // when an assert fails, so later tests see no site override.
                Environment.SetEnvironmentVariable("GARDATO_SITE", site);
                try
                {
                    // Awaiting served after the call confirms that the single request went to
                    // /api/launcher.
                    var d = await Api.GetLauncherDataAsync();
                    Assert.Equal("/api/launcher", await served);
                    Assert.Equal(site + "/updates/pc/manifest.json", d.ManifestUrl);
                    return d;
                }
                finally { Environment.SetEnvironmentVariable("GARDATO_SITE", null); }
            }
        }

        [Fact]
        public async Task ReadsTheSiteDocument()
        {
            // With Spanish chosen, the promotion is expected to show title_es rather than title.
            Lang.Set("es");
            // The second promotion has no title and the second event has an unreadable time; the
            // Single asserts expect both to be left out.
            var d = await ReadFrom(200, @"{
                ""server"": { ""name"": ""Garda"", ""online"": true, ""players"": 42 },
                ""notice"": ""Hello"", ""maintenance"": true,
                ""links"": { ""discord"": ""https://discord.example/x"" },
                ""news"": [ { ""title"": ""Patch"", ""date"": ""2026-09-21"" } ],
                ""promotions"": [ { ""title"": ""Bônus"", ""title_es"": ""Bono"", ""detail"": ""Dobro"" }, { ""detail"": ""untitled"" } ],
                ""events"": [ { ""name"": ""Siege"", ""next"": ""2026-09-21T18:00:00Z"" }, { ""name"": ""Bad"", ""next"": ""soon"" } ]
            }");

            Assert.Equal(("Garda", true, 42L, "Hello", true), (d.ServerName, d.Online, d.Players, d.Notice, d.Maintenance));
            Assert.Equal("https://discord.example/x", d.Link("discord"));
            // This link is missing from the document, so a default site link is expected.
            Assert.Equal("https://gardato.example/rankings", d.Link("rankings"));
            Assert.Equal("21/09", Assert.Single(d.News).Date);
            var promo = Assert.Single(d.Promotions);
            Assert.Equal(("Bono", "Dobro"), (promo.Title, promo.Detail));
            Assert.Equal("Siege", Assert.Single(d.Events).Name);
        }

        [Fact]
        public async Task SiteAnswering404LeavesTheDefaults()
        {
            // A 404 with an empty body must leave every field at its default instead of failing.
            var d = await ReadFrom(404, "");

            Assert.Equal(("GardaTo", false, 0L, "", "Engine.exe"), (d.ServerName, d.Online, d.Players, d.Notice, d.Exe));
            Assert.Empty(d.News);
            Assert.Null(d.ClientVersion);
        }
    }
}
