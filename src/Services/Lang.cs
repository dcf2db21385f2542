/*
 * Keeps the launcher's current language and turns text keys into strings in it. Code is chosen
 * once, when the class is first used: the stored registry choice, else the Windows display
 * language, else Portuguese. Set replaces it and stores it again. T and F read the column of Texts
 * at the language's position in Available, so each Texts row must keep the order of Available.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace GardaTo.Launcher.Services
{
    /// <summary>
    ///     The launcher's texts in Portuguese, English and Spanish. The choice is kept in HKCU\Software\GardaTo
    ///     (Language); without one, the Windows display language is taken when it is one of the three, else Portuguese.
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// Holds the hive in the path, which Registry.GetValue and SetValue accept directly; both
        /// the start-up read and Set use it.
        /// </summary>
        private const string RegistryKey = @"HKEY_CURRENT_USER\Software\GardaTo";

        /// <summary>
        /// Static fields start in the order they are written, so Available must stay above Code,
        /// whose starting value calls Known and reads this array.
        /// </summary>
        public static readonly (string Code, string Name)[] Available = { ("pt", "Português"), ("en", "English"), ("es", "Español") };

        /// <summary>
        /// GetValue gives null for a missing key or value, and "as string" turns a value of another
        /// type into null. Known drops codes outside the three, so a stored "fr" with an English
        /// Windows ends at "en".
        /// </summary>
        public static string Code { get; private set; } =
            Known(Registry.GetValue(RegistryKey, "Language", null) as string) ?? Known(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? "pt";

        public static bool IsSpanish => Code == "es";

        /// <summary>
        /// Null or an unlisted code matches no entry and gives null, which lets the ?? chain in
        /// Code move on.
        /// </summary>
        private static string Known(string code) => Available.Any(l => l.Code == code) ? code : null;

        /// <summary>Switches the language and keeps the choice for the next start.</summary>
        public static void Set(string code)
        {
            // Code changes before the registry write, so T returns the new language at once.
            Code = code;
            Registry.SetValue(RegistryKey, "Language", code);
        }

        /// <summary>The text in the current language; a missing one falls back to Portuguese, then to the key.</summary>
        public static string T(string key)
        {
            // An unknown key comes back unchanged, so "no_such_key" gives "no_such_key".
            if (!Texts.TryGetValue(key, out var row)) return key;
            int i = Array.FindIndex(Available, l => l.Code == Code);
            // A row shorter than Available, or an empty entry, falls back to row[0], the
            // Portuguese text. With "es" the index is 2, so "set_save" gives "Guardar".
            return i < row.Length && !string.IsNullOrEmpty(row[i]) ? row[i] : row[0];
        }

        /// <summary>
        /// string.Format throws when the text has more placeholders than args; "set_monitor" with
        /// 1920 and 1080 in Spanish gives "Tu monitor: 1920 x 1080".
        /// </summary>
        public static string F(string key, params object[] args) => string.Format(T(key), args);

        // Português, English, Español: in the order of Available.
        private static readonly Dictionary<string, string[]> Texts = new Dictionary<string, string[]>
        {
            ["today"] = new[] { "Hoje", "Today", "Hoy" },
            ["settings"] = new[] { "Configurações", "Settings", "Configuración" },
            ["set_title"] = new[] { "Configurações do jogo", "Game settings", "Configuración del juego" },
            ["set_language"] = new[] { "Idioma", "Language", "Idioma" },
            ["set_account"] = new[] { "ID da conta", "Account ID", "ID de la cuenta" },
            ["set_resolution"] = new[] { "Resolução", "Resolution", "Resolución" },
            ["set_video"] = new[] { "Vídeo", "Video", "Vídeo" },
            ["set_window"] = new[] { "Modo janela", "Windowed mode", "Modo ventana" },
            ["set_audio"] = new[] { "Áudio", "Audio", "Audio" },
            ["set_sound"] = new[] { "Efeitos sonoros", "Sound effects", "Efectos de sonido" },
            ["set_music"] = new[] { "Música", "Music", "Música" },
            ["set_volume"] = new[] { "Volume", "Volume", "Volumen" },
            ["set_check"] = new[] { "Verificar", "Check", "Verificar" },
            ["set_check_title"] = new[] { "Verificação completa", "Full check", "Verificación completa" },
            ["set_check_desc"] = new[]
            {
                "Confere todos os arquivos do jogo e baixa de novo os danificados.",
                "Checks every game file and downloads the damaged ones again.",
                "Comprueba todos los archivos del juego y vuelve a descargar los dañados."
            },
            ["set_cancel"] = new[] { "Cancelar", "Cancel", "Cancelar" },
            ["set_save"] = new[] { "Salvar", "Save", "Guardar" },
            ["set_monitor"] = new[] { "Seu monitor: {0} x {1}", "Your monitor: {0} x {1}", "Tu monitor: {0} x {1}" },
            ["set_save_failed"] = new[]
            {
                "Não foi possível salvar as configurações: {0}",
                "The settings could not be saved: {0}",
                "No se pudo guardar la configuración: {0}"
            },
            ["set_native"] = new[] { "nativa", "native", "nativa" }
        };
    }
}
