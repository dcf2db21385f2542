/*
 * Settings dialog that loads GameSettings once, shows it in the controls, and on Save writes the
 * controls back and applies the chosen language. Picking a language previews it at once by
 * switching Lang and redrawing every text; Cancel switches back to the language captured at
 * construction. The _loading flag keeps selection events raised during setup from acting as user
 * changes. Both Save and Run full check save first and close with DialogResult true; only the
 * second sets RequestedFullCheck, which the caller reads after the dialog closes. If saving
 * throws, a message is shown and the window stays open.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GardaTo.Launcher.Services;

namespace GardaTo.Launcher
{
    /// <summary>Settings, on top of the launcher. **Save** writes the game settings and closes; **Cancel** reverts to
    ///     the language it opened with. **Run full check** flags the window so the caller runs the full check right
    ///     after it closes.</summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Set only after a successful save, so a caller that sees true also has the settings
        /// written.
        /// </summary>
        public bool RequestedFullCheck { get; private set; }

        private readonly GameSettings _s = GameSettings.Load();
        /// <summary>
        /// Captured before any preview can change the language, so Cancel has the original to
        /// restore.
        /// </summary>
        private readonly string _startLang = Services.Lang.Code;
        /// <summary>
        /// Setting LanguageBox.SelectedItem in the constructor raises SelectionChanged; this flag
        /// makes Language_Changed ignore that event until setup ends.
        /// </summary>
        private bool _loading = true;

        public SettingsWindow()
        {
            InitializeComponent();

            var langs = Services.Lang.Available.Select(l => new LanguageOption { Code = l.Code, Name = l.Name }).ToList();
            LanguageBox.ItemsSource = langs;
            // First throws if the current language code is not in Lang.Available.
            LanguageBox.SelectedItem = langs.First(l => l.Code == Services.Lang.Code);

            IdBox.Text = _s.Id;
            WindowModeBox.IsChecked = _s.WindowMode;
            Color32.IsChecked = _s.Color32;
            // Color16 is only the inverse shown to the user; Save reads Color32 alone.
            Color16.IsChecked = !_s.Color32;
            SoundBox.IsChecked = _s.Sound;
            MusicBox.IsChecked = _s.Music;
            VolumeSlider.Value = _s.Volume;
            // The text is set directly because the slider's ValueChanged handler runs only when
            // the value actually changes.
            VolumeText.Text = _s.Volume.ToString();

            // The resolution is passed in so the rebuilt list can keep the current selection;
            // Language_Changed passes the on-screen choice instead.
            ApplyTexts(_s.Resolution);
            _loading = false;
        }

        // All visible text follows the chosen language; values that don't need translating are set in the XAML.
        private void ApplyTexts(int resolution)
        {
            Title = Services.Lang.T("settings");
            TitleText.Text = Services.Lang.T("set_title");
            LanguageLabel.Text = Services.Lang.T("set_language");
            AccountLabel.Text = Services.Lang.T("set_account");
            ResolutionLabel.Text = Services.Lang.T("set_resolution");
            VideoLabel.Text = Services.Lang.T("set_video");
            WindowModeBox.Content = Services.Lang.T("set_window");
            AudioLabel.Text = Services.Lang.T("set_audio");
            SoundBox.Content = Services.Lang.T("set_sound");
            MusicBox.Content = Services.Lang.T("set_music");
            VolumeLabel.Text = Services.Lang.T("set_volume");
            CheckButton.Content = Services.Lang.T("set_check");
            CheckTitle.Text = Services.Lang.T("set_check_title");
            CheckDesc.Text = Services.Lang.T("set_check_desc");
            CancelButton.Content = Services.Lang.T("set_cancel");
            SaveButton.Content = Services.Lang.T("set_save");

            var (sw, sh) = GameSettings.ScreenSize();
            var modes = GameSettings.Available().Select(r => new ResolutionOption
            {
                Code = r.Code,
                Label = r.Width + " x " + r.Height
                      + (r.Width == sw && r.Height == sh ? "  (" + Services.Lang.T("set_native") + ")" : r.Note != "" ? "  (" + r.Note + ")" : "")
            }).ToList();
            ResolutionBox.ItemsSource = modes;
            // If the requested code is not among the available modes, BestFit's code is selected.
            // First throws if that one is missing too.
            ResolutionBox.SelectedItem = modes.FirstOrDefault(o => o.Code == resolution) ?? modes.First(o => o.Code == GameSettings.BestFit());
            ResolutionHint.Text = Services.Lang.F("set_monitor", sw, sh);
        }

        private void Language_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (_loading || !(LanguageBox.SelectedItem is LanguageOption l) || l.Code == Services.Lang.Code) return;
            // Read before ApplyTexts replaces the resolution list. Otherwise the user's unsaved
            // choice would be lost and the saved value selected again.
            int selected = (ResolutionBox.SelectedItem as ResolutionOption)?.Code ?? _s.Resolution;
            // Takes effect at once as a preview; Cancel_Click switches back to _startLang.
            Services.Lang.Set(l.Code);
            ApplyTexts(selected);
        }

        // Writes the controls into the settings file (and the language), without closing the window.
        private void Save()
        {
            _s.Id = IdBox.Text.Trim();
            // With nothing selected, BestFit's mode is stored.
            _s.Resolution = (ResolutionBox.SelectedItem as ResolutionOption)?.Code ?? GameSettings.BestFit();
            _s.WindowMode = WindowModeBox.IsChecked == true;
            _s.Color32 = Color32.IsChecked == true;
            _s.Sound = SoundBox.IsChecked == true;
            _s.Music = MusicBox.IsChecked == true;
            _s.Volume = (int)VolumeSlider.Value;
            _s.Save();                                              // throws on failure → message in the click handlers
            // Runs only if _s.Save() did not throw. After a failed save, the previewed language
            // stays until the user saves again or cancels.
            if (LanguageBox.SelectedItem is LanguageOption chosen) Services.Lang.Set(chosen.Code);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window. A throw from Save skips it, so the window
            // stays open with the user's edits.
            try { Save(); DialogResult = true; }
            catch (Exception ex) { MessageBox.Show(this, Services.Lang.F("set_save_failed", ex.Message), "GardaTo", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        private void FullCheck_Click(object sender, RoutedEventArgs e)
        {
            try { Save(); RequestedFullCheck = true; DialogResult = true; }
            catch (Exception ex) { MessageBox.Show(this, Services.Lang.F("set_save_failed", ex.Message), "GardaTo", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (Services.Lang.Code != _startLang) Services.Lang.Set(_startLang);   // revert the preview
            DialogResult = false;
        }

        private void Volume_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // VolumeText can still be null if the slider raises ValueChanged while the XAML is
            // loading. The cast truncates, so 42.7 shows as 42.
            if (VolumeText != null) VolumeText.Text = ((int)e.NewValue).ToString();
        }

        private void Header_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, so other buttons are ignored.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left) DragMove();
        }

        /// <summary>
        /// Code is the value stored in GameSettings.Resolution; Label is the text built in
        /// ApplyTexts.
        /// </summary>
        private sealed class ResolutionOption { public int Code { get; set; } public string Label { get; set; } }
        private sealed class LanguageOption { public string Code { get; set; } public string Name { get; set; } }
    }
}
