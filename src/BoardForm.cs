using System;
using System.Drawing;
using System.Drawing.Text;
using System.Media;
using System.Windows.Forms;

namespace DepartureBoard
{
    /// <summary>
    /// The screensaver's window on one display: a split-flap board of simulated departures, or,
    /// on a display that shows no board, only the background colour. Any key, click or real
    /// mouse movement ends the program.
    /// </summary>
    internal class BoardForm : Form
    {
        // The order a flap turns through; a cell steps forwards, wrapping round, until it shows
        // its target. The rows hold no punctuation but the colon of a time.
        internal const string FlapChars = " ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789:";
        // Milliseconds between flap steps for Slow, Normal and Fast.
        static readonly int[] StepMilliseconds = { 90, 50, 25 };
        // Heights in cell widths: a flap, from one row to the next, the title and header lines.
        const float FlapHeight = 1.4f, RowPitch = 1.55f, TitleLine = 1.7f, HeaderLine = 1.1f;
        // The space between columns, in cell widths; the row texts run their columns together.
        const float ColumnGap = 0.6f;

        internal readonly Timetable Timetable;
        internal readonly char[][] Cells;      // what each flap shows now, row by row
        string[] targets;                      // what each row turns towards
        readonly Settings settings;
        readonly Color charColour, flapColour, backColour;
        readonly TrialCaption caption;
        readonly Timer clock = new Timer { Interval = 1000 };
        readonly Timer flaps = new Timer();
        readonly SoundPlayer click;
        string clockText = "";
        Point? mouseStart;

        // Layout in pixels, set by Arrange.
        float cellWidth, boardWidth, left, top;
        float[] cellX;                         // the left edge of each character of a row
        Font cellFont, headerFont;

        public BoardForm(Settings settings, Rectangle bounds, bool showBoard)
        {
            this.settings = settings;
            charColour = settings.Dimmed(settings.CharColor);
            flapColour = settings.Dimmed(settings.FlapColor);
            backColour = settings.Dimmed(settings.BackgroundColor);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            BackColor = backColour;
            TopMost = true;
            ShowInTaskbar = false;
            DoubleBuffered = true;

            if (showBoard)
            {
                Timetable = new Timetable(settings.Style, new Random()) { Activity = settings.Activity };
                int width = 0;
                foreach (int w in Timetable.ColumnWidths) width += w;
                Cells = new char[settings.Rows][];
                for (int r = 0; r < Cells.Length; r++) Cells[r] = new string(' ', width).ToCharArray();
            }
            if (settings.Sound)
                click = new SoundPlayer(typeof(BoardForm).Assembly.GetManifestResourceStream("DepartureBoard.flap.wav"));

            caption = new TrialCaption(this);
            Arrange();
            Resize += (s, e) => { caption.Resize(); Arrange(); Invalidate(); };
            flaps.Interval = StepMilliseconds[(int)settings.Speed];
            flaps.Tick += (s, e) =>
            {
                if (!Step()) flaps.Stop();
                else if (click != null) click.Play();
            };
            clock.Tick += (s, e) => Advance(DateTime.Now);
            Advance(DateTime.Now);
            clock.Start();
        }

        /// <summary>Moves the timetable on to now and sets the rows' new targets turning.</summary>
        internal void Advance(DateTime now)
        {
            caption.Tick();
            if (Timetable == null) return;
            Timetable.Update(now, settings.Rows);
            targets = Timetable.RowTexts(now, settings.Rows, settings.Use24Hour);
            flaps.Start();
            string time = Timetable.Time(now, settings.Use24Hour).Trim();
            if (settings.ShowClock && time != clockText)
            {
                clockText = time;
                Invalidate(Rectangle.Ceiling(TitleBounds));
            }
        }

        /// <summary>Turns each cell that differs from its target on by one flap; false once all rest.</summary>
        internal bool Step()
        {
            bool turned = false;
            for (int r = 0; r < Cells.Length; r++)
                for (int i = 0; i < Cells[r].Length; i++)
                {
                    if (Cells[r][i] == targets[r][i]) continue;
                    Cells[r][i] = NextFlap(Cells[r][i], targets[r][i]);
                    // Only the cells that turned are repainted.
                    Invalidate(Rectangle.Inflate(Rectangle.Round(CellBounds(r, i)), 1, 1));
                    turned = true;
                }
            return turned;
        }

        /// <summary>The flap after the shown one on the way to the target.</summary>
        internal static char NextFlap(char shown, char target)
        {
            int i = FlapChars.IndexOf(shown);
            // A character that no flap holds has no way round to it, so it is shown at once.
            if (i < 0 || FlapChars.IndexOf(target) < 0) return target;
            return FlapChars[(i + 1) % FlapChars.Length];
        }

        /// <summary>
        /// Sizes the cells so the board takes SizePercent of the width, centred, or less where its
        /// rows would not fit the height.
        /// </summary>
        void Arrange()
        {
            if (Timetable == null) return;
            int[] widths = Timetable.ColumnWidths;
            int chars = Cells[0].Length;
            float units = chars + ColumnGap * (widths.Length - 1);
            float lines = TitleLine + HeaderLine + RowPitch * settings.Rows;
            cellWidth = Math.Min(Width * settings.SizePercent / 100f / units, Height * 0.94f / lines);
            boardWidth = cellWidth * units;
            left = (Width - boardWidth) / 2;
            top = (Height - cellWidth * lines) / 2;
            cellX = new float[chars];
            for (int col = 0, c = 0; col < widths.Length; col++)
                for (int k = 0; k < widths[col]; k++, c++)
                    cellX[c] = left + (c + col * ColumnGap) * cellWidth;

            if (cellFont != null) { cellFont.Dispose(); headerFont.Dispose(); }
            cellFont = new Font(settings.FontName, cellWidth * 0.95f, GraphicsUnit.Pixel);
            headerFont = new Font(settings.FontName, cellWidth * 0.6f, GraphicsUnit.Pixel);
        }

        RectangleF TitleBounds
        {
            get { return new RectangleF(left, top, boardWidth, TitleLine * cellWidth); }
        }

        RectangleF CellBounds(int row, int i)
        {
            float y = top + (TitleLine + HeaderLine + row * RowPitch) * cellWidth;
            return new RectangleF(cellX[i], y, cellWidth * 0.9f, cellWidth * FlapHeight);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            if (Timetable != null)
            {
                using (SolidBrush text = new SolidBrush(charColour))
                using (SolidBrush flap = new SolidBrush(flapColour))
                using (Pen split = new Pen(backColour, Math.Max(1f, cellWidth * 0.05f)))
                using (StringFormat centred = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (StringFormat near = new StringFormat { LineAlignment = StringAlignment.Center })
                using (StringFormat far = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
                {
                    g.DrawString(settings.Title, cellFont, text, TitleBounds, near);
                    if (settings.ShowClock) g.DrawString(clockText, cellFont, text, TitleBounds, far);

                    int[] widths = Timetable.ColumnWidths;
                    string[] labels = Timetable.Labels;
                    for (int col = 0, c = 0; col < widths.Length; c += widths[col++])
                        g.DrawString(labels[col], headerFont, text, cellX[c], top + TitleLine * cellWidth);

                    for (int r = 0; r < Cells.Length; r++)
                        for (int i = 0; i < Cells[r].Length; i++)
                        {
                            RectangleF cell = CellBounds(r, i);
                            if (!cell.IntersectsWith(e.ClipRectangle)) continue;
                            g.FillRectangle(flap, cell);
                            g.DrawString(Cells[r][i].ToString(), cellFont, text, cell, centred);
                            // The split between a flap's upper and lower leaves.
                            float middle = cell.Top + cell.Height / 2;
                            g.DrawLine(split, cell.Left, middle, cell.Right, middle);
                        }
                }
            }
            // Last, so nothing on the board covers the caption.
            caption.Draw(g, e.ClipRectangle, charColour);
        }

        protected override void OnKeyDown(KeyEventArgs e) { Application.Exit(); }
        protected override void OnMouseDown(MouseEventArgs e) { Application.Exit(); }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The first move only marks where the pointer rests, since a window gets one as it
            // appears; a nudge of a few pixels is not a user.
            if (mouseStart == null) mouseStart = e.Location;
            else if (Math.Abs(e.X - mouseStart.Value.X) + Math.Abs(e.Y - mouseStart.Value.Y) > 8) Application.Exit();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            clock.Dispose();
            flaps.Dispose();
            if (click != null) click.Dispose();
            caption.Dispose();
            if (cellFont != null) { cellFont.Dispose(); headerFont.Dispose(); }
            base.OnFormClosed(e);
        }
    }
}
