/*
 * Checks GameSettings against the real config.ini in the test's base folder, and checks BestFit
 * against the actual primary screen.
 */
using System;
using System.IO;
using System.Linq;
using GardaTo.Launcher.Services;
using Xunit;

namespace GardaTo.Launcher.Tests
{
    public class GameSettingsTests
    {
        /// <summary>
        /// This must match the path GameSettings uses: both join BaseDirectory with config.ini.
        /// </summary>
        private static readonly string Ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");

        [Fact]
        public void NoFileGivesTheDefaults_AndSaveThenLoadKeepsTheValues()
        {
            // File.Delete raises no error when the file is absent; removing it makes Load take the
            // defaults.
            File.Delete(Ini);
            var s = GameSettings.Load();
            Assert.Equal(("", GameSettings.BestFit(), false, true, true, true, 5), (s.Id, s.Resolution, s.WindowMode, s.Color32, s.Sound, s.Music, s.Volume));

            // Each field is moved off its default, so a field that Save skips or Load misreads
            // shows up.
            s.Id = "player1"; s.Resolution = 4; s.WindowMode = true; s.Color32 = false; s.Sound = false; s.Music = false; s.Volume = 7;
            s.Save();
            var t = GameSettings.Load();
            // The file is removed before the asserts, so a failing check leaves no file behind.
            File.Delete(Ini);
            Assert.Equal(("player1", 4, true, false, false, false, 7), (t.Id, t.Resolution, t.WindowMode, t.Color32, t.Sound, t.Music, t.Volume));
        }

        [Fact]
        public void BestFitIsTheLargestModeThatFitsTheScreen()
        {
            var (w, h) = GameSettings.ScreenSize();
            var best = GameSettings.Available().Single(m => m.Code == GameSettings.BestFit());
            Assert.True(best.Width <= w && best.Height <= h);
            // No fitting mode may have a larger area than the chosen one.
            Assert.DoesNotContain(GameSettings.Available(), m => m.Width <= w && m.Height <= h && m.Width * m.Height > best.Width * best.Height);
        }
    }
}
