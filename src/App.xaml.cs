using System.Windows;

namespace GardaTo.Launcher
{
    /// <summary>The start: the sources hold no main window, so it opens the settings dialog and ends when that closes.</summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            new SettingsWindow().ShowDialog();
            Shutdown();
        }
    }
}
