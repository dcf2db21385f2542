/*
 * Checks language switching, text lookup and formatting, and the EventItem.When text, which the
 * test expects in the current language.
 */
using System;
using GardaTo.Launcher.Services;
using Microsoft.Win32;
using Xunit;

namespace GardaTo.Launcher.Tests
{
    public class LangTests
    {
        [Fact]
        public void SetSwitchesTheTextsAndKeepsTheChoice()
        {
            Lang.Set("en");
            Assert.Equal("Save", Lang.T("set_save"));
            Lang.Set("es");
            Assert.Equal("Guardar", Lang.T("set_save"));
            Assert.Equal("Tu monitor: 1920 x 1080", Lang.F("set_monitor", 1920, 1080));
            // The registry is read directly, to show that Set stored the choice.
            Assert.Equal("es", Registry.GetValue(@"HKEY_CURRENT_USER\Software\GardaTo", "Language", null));
            Assert.Equal("no_such_key", Lang.T("no_such_key"));
        }

        [Fact]
        public void EventWhenSaysTodayOrTheDate()
        {
            Lang.Set("pt");
            // An event today is expected as "Hoje" plus the time; another day as day/month plus
            // the time.
            Assert.Equal("Hoje 18:00", new EventItem { Next = DateTime.Today.AddHours(18) }.When);
            Assert.Equal("21/09 18:00", new EventItem { Next = new DateTime(2020, 9, 21, 18, 0, 0) }.When);
        }
    }
}
