using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GardaTo.Launcher.Services
{
    /// <summary>
    ///     The game's settings file, config.ini in the launcher's folder beside Engine.exe: Key=Value lines,
    ///     booleans as 1 and 0. A missing file or line gives the default.
    /// </summary>
    public sealed class GameSettings
    {
        public string Id = "";
        public int Resolution = BestFit();
        public bool WindowMode;
        public bool Color32 = true, Sound = true, Music = true;
        public int Volume = 5;

        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");

        public static GameSettings Load()
        {
            var s = new GameSettings();
            if (!File.Exists(FilePath)) return s;
            var v = File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                        .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.Last()[1].Trim());
            int Int(string key, int def) => v.TryGetValue(key, out var x) && int.TryParse(x, out var n) ? n : def;
            bool Flag(string key, bool def) => v.TryGetValue(key, out var x) ? x == "1" : def;

            s.Id = v.TryGetValue("Id", out var id) ? id : s.Id;
            s.Resolution = Int("Resolution", s.Resolution);
            s.WindowMode = Flag("WindowMode", s.WindowMode);
            s.Color32 = Flag("Color32", s.Color32);
            s.Sound = Flag("Sound", s.Sound);
            s.Music = Flag("Music", s.Music);
            s.Volume = Int("Volume", s.Volume);
            return s;
        }

        /// <summary>Writes every field; a failure is thrown to the caller.</summary>
        public void Save() => File.WriteAllLines(FilePath, new[]
        {
            "Id=" + Id,
            "Resolution=" + Resolution,
            "WindowMode=" + (WindowMode ? 1 : 0),
            "Color32=" + (Color32 ? 1 : 0),
            "Sound=" + (Sound ? 1 : 0),
            "Music=" + (Music ? 1 : 0),
            "Volume=" + Volume
        });

        /// <summary>The modes the game offers; Note is shown beside the mode, "" for none.</summary>
        public static (int Code, int Width, int Height, string Note)[] Available() => new[]
        {
            (0, 800, 600, ""), (1, 1024, 768, ""), (2, 1280, 720, "HD"), (3, 1366, 768, ""), (4, 1600, 900, ""), (5, 1920, 1080, "Full HD")
        };

        public static (int Width, int Height) ScreenSize() => (Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);

        /// <summary>The largest mode that fits the screen, else the smallest.</summary>
        public static int BestFit()
        {
            var (w, h) = ScreenSize();
            var modes = Available().OrderBy(m => m.Width * m.Height);
            return modes.Where(m => m.Width <= w && m.Height <= h).DefaultIfEmpty(modes.First()).Last().Code;
        }
    }
}
