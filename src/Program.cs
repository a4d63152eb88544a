using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DepartureBoard
{
    internal static class Program
    {
        /// <summary>
        /// Started as Windows starts a screensaver: "/s" shows the board, "/p N" asks for a preview
        /// (none is drawn), and "/c", "/c:N" or no argument opens the settings dialog.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0].ToLowerInvariant() : "/c";
            if (arg.StartsWith("/p")) return;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Settings settings = Settings.Load();
            if (arg.StartsWith("/s"))
            {
                Cursor.Hide();
                foreach (BoardForm board in Boards(settings)) board.Show();
                // Runs until a board calls Application.Exit on the first key, click or move.
                Application.Run();
            }
            else
                new SettingsForm(settings).ShowDialog();
        }

        /// <summary>One window a display; only the primary shows a board unless AllDisplays is on.</summary>
        internal static List<BoardForm> Boards(Settings settings)
        {
            List<BoardForm> boards = new List<BoardForm>();
            foreach (Screen screen in Screen.AllScreens)
                boards.Add(new BoardForm(settings, screen.Bounds, settings.AllDisplays || screen.Primary));
            return boards;
        }
    }
}
