using System;
using System.Collections.Generic;

namespace GardaTo.Launcher.Services
{
    /// <summary>News item from GET /api/launcher → news[].</summary>
    public sealed class NewsItem
    {
        public string Title { get; set; }
        public string Category { get; set; }
        public string Date { get; set; }
        public string Url { get; set; }
    }

    /// <summary>One event with its next occurrence.</summary>
    public sealed class EventItem
    {
        public string Name { get; set; }
        public DateTime Next { get; set; }
        /// <summary>"Today 13:00" when it's today, otherwise "21/09 18:00".</summary>
        public string When => Next.Date == DateTime.Today ? Lang.T("today") + " " + Next.ToString("HH:mm") : Next.ToString("dd/MM HH:mm");
    }

    /// <summary>Promotional strip, from GET /api/launcher → promotions[].</summary>
    public sealed class PromoItem
    {
        public string Tag { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Url { get; set; }
        /// <summary>Segoe MDL2 glyph (private-use chars) matching the tag.</summary>
        public string Icon => Tag == "bonus" ? "\uE945" : (Tag == "pix" ? "\uE8C7" : "\uE8EC");
    }

    /// <summary>Everything the launcher reads from the site in a single call: operational status + the "current" versions.</summary>
    public sealed class LauncherData
    {
        public bool Online;
        public long Players;
        public List<NewsItem> News = new List<NewsItem>();
        public List<PromoItem> Promotions = new List<PromoItem>();
        public List<EventItem> Events = new List<EventItem>();
        public string ServerName = "GardaTo";
        public string Notice = "";
        public Dictionary<string, string> Links = new Dictionary<string, string>();
        public string Link(string key)
        {
            string v;
            return Links.TryGetValue(key, out v) && !string.IsNullOrWhiteSpace(v) ? v : Api.DefaultLink(key);
        }
        public bool Maintenance;

        public string LauncherVersion, LauncherUrl, LauncherSha256;
        public string ClientVersion, ManifestUrl;
        public string Exe = "Engine.exe";     // the game executable the launcher starts
    }
}
