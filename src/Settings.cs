/*
 * Holds the screensaver's user options with their defaults, saves them under a per-user registry
 * key and reads them back with range clamping and fallbacks. Load starts from a fresh default
 * instance and overwrites a field only when the stored value has the expected type. Integers are
 * clamped to fixed ranges, and colors are parsed from HTML strings with alpha forced to opaque.
 * Exceptions while reading are swallowed, so a missing or damaged key yields defaults or a partly
 * loaded object. Save writes each field in the formats Load expects.
 */
using System;
using System.Drawing;
using Microsoft.Win32;

namespace DepartureBoard {
    internal class Settings {
        /// <summary>
        /// Load and Save both use this subkey of HKEY_CURRENT_USER, so changing it leaves earlier
        /// saved settings unread.
        /// </summary>
        internal const string KeyPath = @"Software\Minovio Design\Departure Board Screensaver";

        public BoardStyle Style = BoardStyle.Airport;
        public string Title = "DEPARTURES";
        public int Rows = 8;
        public Activity Activity = Activity.Busy;
        public FlapSpeed Speed = FlapSpeed.Normal;
        public bool Use24Hour = true;
        public bool ShowClock = true;
        public bool Sound = false;
        public int SizePercent = 90;
        public int BrightnessPercent = 100;
        public bool AllDisplays = true;
        public Color CharColor = Color.FromArgb(244, 241, 232);
        public Color FlapColor = Color.FromArgb(30, 30, 30);
        public Color BackgroundColor = Color.FromArgb(8, 8, 8);
        public string FontName = "Bahnschrift SemiBold";

        /// <summary>
        /// The fields are enums, numbers, bools, Color structs and immutable strings, so the
        /// shallow copy can be edited without affecting the original.
        /// </summary>
        public Settings Clone() {
            return (Settings)MemberwiseClone();
        }

        /// <summary>
        /// Scales each channel by BrightnessPercent, truncating, and sets alpha to 255; at 50,
        /// (244,241,232) becomes (122,120,116).
        /// </summary>
        public Color Dimmed(Color c) {
            double f = BrightnessPercent / 100.0;
            return Color.FromArgb(255, (int)(c.R * f), (int)(c.G * f), (int)(c.B * f));
        }

        public static Settings Load() {
            Settings s = new Settings();
            try {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(KeyPath)) {
                    // Without a saved key, as before the first Save, the untouched defaults are
                    // returned.
                    if (k == null) return s;
                    s.Style = (BoardStyle)Clamp(GetInt(k, "Style", (int)s.Style), 0, 1);
                    // A value stored under another type gives null from the as-cast, so the
                    // default is kept.
                    s.Title = k.GetValue("Title", s.Title) as string ?? s.Title;
                    // A stored 20 loads as 14 and a stored 2 as 4.
                    s.Rows = Clamp(GetInt(k, "Rows", s.Rows), 4, 14);
                    s.Activity = (Activity)Clamp(GetInt(k, "Activity", (int)s.Activity), 0, 2);
                    s.Speed = (FlapSpeed)Clamp(GetInt(k, "Speed", (int)s.Speed), 0, 2);
                    s.Use24Hour = GetBool(k, "Use24Hour", s.Use24Hour);
                    s.ShowClock = GetBool(k, "ShowClock", s.ShowClock);
                    s.Sound = GetBool(k, "Sound", s.Sound);
                    s.SizePercent = Clamp(GetInt(k, "SizePercent", s.SizePercent), 40, 100);
                    s.BrightnessPercent = Clamp(GetInt(k, "BrightnessPercent", s.BrightnessPercent), 20, 100);
                    s.AllDisplays = GetBool(k, "AllDisplays", s.AllDisplays);
                    s.CharColor = GetColor(k, "CharColor", s.CharColor);
                    s.FlapColor = GetColor(k, "FlapColor", s.FlapColor);
                    s.BackgroundColor = GetColor(k, "BackgroundColor", s.BackgroundColor);
                    s.FontName = k.GetValue("FontName", s.FontName) as string ?? s.FontName;
                }
            } catch (Exception) { }
            // If reading throws partway, the fields assigned before the failure keep their loaded
            // values and the rest stay at defaults.
            return s;
        }

        public void Save() {
            // Unlike Load, failures here are not caught and reach the caller.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(KeyPath)) {
                k.SetValue("Style", (int)Style, RegistryValueKind.DWord);
                k.SetValue("Title", Title ?? "", RegistryValueKind.String);
                k.SetValue("Rows", Rows, RegistryValueKind.DWord);
                k.SetValue("Activity", (int)Activity, RegistryValueKind.DWord);
                k.SetValue("Speed", (int)Speed, RegistryValueKind.DWord);
                SetBool(k, "Use24Hour", Use24Hour);
                SetBool(k, "ShowClock", ShowClock);
                SetBool(k, "Sound", Sound);
                k.SetValue("SizePercent", SizePercent, RegistryValueKind.DWord);
                k.SetValue("BrightnessPercent", BrightnessPercent, RegistryValueKind.DWord);
                SetBool(k, "AllDisplays", AllDisplays);
                // Stored as HTML color strings, which GetColor parses back with FromHtml.
                k.SetValue("CharColor", ColorTranslator.ToHtml(CharColor), RegistryValueKind.String);
                k.SetValue("FlapColor", ColorTranslator.ToHtml(FlapColor), RegistryValueKind.String);
                k.SetValue("BackgroundColor", ColorTranslator.ToHtml(BackgroundColor), RegistryValueKind.String);
                k.SetValue("FontName", FontName ?? "", RegistryValueKind.String);
            }
        }

        private static int Clamp(int v, int min, int max) { return v < min ? min : (v > max ? max : v); }

        private static int GetInt(RegistryKey key, string name, int def) {
            object v = key.GetValue(name);
            // Only a value that comes back as an int counts, so a string such as "8" falls back to
            // def.
            return v is int ? (int)v : def;
        }
        private static bool GetBool(RegistryKey key, string name, bool def) {
            // Any nonzero stored integer reads as true.
            return GetInt(key, name, def ? 1 : 0) != 0;
        }
        private static void SetBool(RegistryKey key, string name, bool value) {
            key.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
        }
        private static Color GetColor(RegistryKey key, string name, Color def) {
            string s = key.GetValue(name) as string;
            if (string.IsNullOrEmpty(s)) return def;
            try {
                Color c = ColorTranslator.FromHtml(s);
                // Any alpha carried by the stored string is discarded.
                return Color.FromArgb(255, c.R, c.G, c.B);
            } catch (Exception) {
                return def;
            }
        }
    }
}
