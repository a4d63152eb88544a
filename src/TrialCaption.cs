using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DepartureBoard
{
    /// <summary>
    /// Mandatory trial caption, pinned to successive corners of the display area by
    /// time: one corner every two minutes. Sized in proportion to the smaller
    /// dimension of the area it is drawn into so it stays glanceable on any
    /// resolution or DPI.
    /// </summary>
    internal sealed class TrialCaption : IDisposable
    {
        const string Text = "Departure Board trial  ·  boardmaker.example";

        readonly Control owner;
        Font font;
        Size size;
        int corner;               // 0..3, the corner the caption sits in

        public TrialCaption(Control owner)
        {
            this.owner = owner;
            Resize();
        }

        /// <summary>The owner changed size; size the font to the new area and re-measure the text.</summary>
        public void Resize()
        {
            if (font != null) font.Dispose();
            // The font is 2.2% of the smaller owner dimension, never below 9 pixels; an
            // 1080-pixel-high area gives about 23.8 px.
            float px = Math.Max(9f, Math.Min(owner.Width, owner.Height) * 0.022f);
            font = new Font("Segoe UI", px, FontStyle.Regular, GraphicsUnit.Pixel);
            using (Bitmap probe = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(probe))
                size = Size.Ceiling(g.MeasureString(Text, font));
            // The corner is re-read here so a resize also lands the caption in the corner current
            // now.
            corner = CornerAt(DateTime.Now);
        }

        public Rectangle Bounds
        {
            get
            {
                // The margin from the edges scales with the text height, 0.8 of it.
                int margin = (int)Math.Round(size.Height * 0.8);
                // Corners run 0 bottom right, 1 bottom left, 2 top left, 3 top right.
                bool left = corner == 1 || corner == 2;
                bool top = corner >= 2;
                int x = left ? margin : owner.Width - margin - size.Width;
                int y = top ? margin : owner.Height - margin - size.Height;
                return new Rectangle(x, y, size.Width, size.Height);
            }
        }

        /// <summary>
        /// Move the caption on if its corner has changed, invalidating both the old
        /// and the new position on the owner.
        /// </summary>
        public void Tick()
        {
            int c = CornerAt(DateTime.Now);
            if (c == corner) return;
            // Both the old and new rectangles are invalidated, so the old caption is erased and
            // the new one drawn.
            owner.Invalidate(Bounds);
            corner = c;
            owner.Invalidate(Bounds);
        }

        public void Draw(Graphics g, Rectangle clip, Color colour)
        {
            Rectangle r = Bounds;
            // Skips drawing when the repainted area does not touch the caption.
            if (!r.IntersectsWith(clip)) return;

            // Drawn without the caller's transform; the graphics state is restored afterwards.
            GraphicsState state = g.Save();
            g.ResetTransform();
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            // Alpha 140 of 255 keeps the caption about 55% opaque over the board.
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(140, colour)))
                g.DrawString(Text, font, brush, r.Location);
            g.Restore(state);
        }

        // One corner every two minutes, cycling through all four.
        static int CornerAt(DateTime now)
        {
            // Minutes 0-1 give corner 0, 2-3 corner 1, and the cycle repeats every eight minutes.
            return (now.Minute / 2) % 4;
        }

        public void Dispose()
        {
            if (font != null) font.Dispose();
        }
    }
}
