using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DepartureBoard.Tests
{
    /// <summary>Each test starts and ends with no settings saved.</summary>
    public class SettingsTests : IDisposable
    {
        public SettingsTests() { Dispose(); }
        public void Dispose() { Registry.CurrentUser.DeleteSubKeyTree(Settings.KeyPath, false); }

        static void Write(string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Settings.KeyPath))
                k.SetValue(name, value, kind);
        }

        [Fact]
        public void DialogSavesOnOkAndNothingOnCancel()
        {
            using (SettingsForm form = new SettingsForm(Settings.Load()))
            {
                form.Show();
                form.TitleBox.Text = "NOT SAVED";
                ((IButtonControl)form.CancelButton).PerformClick();
            }
            Assert.Equal("DEPARTURES", Settings.Load().Title);

            using (SettingsForm form = new SettingsForm(Settings.Load()))
            {
                form.Show();
                form.StyleBox.SelectedIndex = (int)BoardStyle.Railway;
                form.TitleBox.Text = "PLATFORMS";
                form.RowsBox.Value = 12;
                form.ActivityBox.SelectedIndex = (int)Activity.Calm;
                form.SpeedBox.SelectedIndex = (int)FlapSpeed.Fast;
                form.SizeBox.Value = 60;
                form.BrightnessBox.Value = 50;
                form.CharColorButton.BackColor = Color.FromArgb(255, 200, 0);
                form.FlapColorButton.BackColor = Color.FromArgb(10, 20, 30);
                form.BackgroundColorButton.BackColor = Color.FromArgb(0, 0, 64);
                form.FontBox.Text = "DejaVu Sans";
                form.Use24HourSwitch.Checked = false;
                form.ShowClockSwitch.Checked = false;
                form.SoundSwitch.Checked = true;
                form.AllDisplaysSwitch.Checked = false;
                form.OkButton.PerformClick();
            }

            Settings s = Settings.Load();
            Assert.Equal(BoardStyle.Railway, s.Style);
            Assert.Equal("PLATFORMS", s.Title);
            Assert.Equal(12, s.Rows);
            Assert.Equal(Activity.Calm, s.Activity);
            Assert.Equal(FlapSpeed.Fast, s.Speed);
            Assert.Equal(60, s.SizePercent);
            Assert.Equal(50, s.BrightnessPercent);
            Assert.Equal(Color.FromArgb(255, 200, 0).ToArgb(), s.CharColor.ToArgb());
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), s.FlapColor.ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 64).ToArgb(), s.BackgroundColor.ToArgb());
            Assert.Equal("DejaVu Sans", s.FontName);
            Assert.False(s.Use24Hour);
            Assert.False(s.ShowClock);
            Assert.True(s.Sound);
            Assert.False(s.AllDisplays);
        }

        [Fact]
        public void LoadClampsNumbersAndEnumsIntoRange()
        {
            Write("Rows", 99, RegistryValueKind.DWord);
            Write("SizePercent", 5, RegistryValueKind.DWord);
            Write("BrightnessPercent", 101, RegistryValueKind.DWord);
            Write("Style", 7, RegistryValueKind.DWord);
            Write("Activity", -1, RegistryValueKind.DWord);
            Settings s = Settings.Load();
            Assert.Equal(14, s.Rows);
            Assert.Equal(40, s.SizePercent);
            Assert.Equal(100, s.BrightnessPercent);
            Assert.Equal(BoardStyle.Airport, s.Style);
            Assert.Equal(Activity.Calm, s.Activity);
        }

        [Fact]
        public void LoadFallsBackToDefaultsAndKeepsColoursOpaque()
        {
            Write("Rows", "12", RegistryValueKind.String);
            Write("Sound", 1L, RegistryValueKind.QWord);
            Write("CharColor", "not a colour", RegistryValueKind.String);
            Write("FlapColor", "Transparent", RegistryValueKind.String);
            Settings s = Settings.Load();
            Assert.Equal(8, s.Rows);
            Assert.False(s.Sound);
            Assert.Equal(new Settings().CharColor, s.CharColor);
            Assert.Equal(Color.FromArgb(255, 255, 255, 255).ToArgb(), s.FlapColor.ToArgb());
        }
    }
}
