/*
 * Draws a CheckBox as a pill-shaped track with a round thumb, keeping the CheckBox click and
 * Checked behaviour. The float position is the shared state. It snaps to Checked when the handle
 * is created or the control can't animate. Otherwise a 15 ms timer moves it 0.2 per tick toward
 * Checked and stops on arrival. OnPaint reads position both to blend the track, border and thumb
 * colours from off to on and to place the thumb, so colour and motion stay in step. Hover and
 * Enabled changes only trigger a repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DepartureBoard
{
    /// <summary>
    /// A stock CheckBox's check rendered as a sliding pill switch (orange when on,
    /// slider eased between positions). The animation only runs shortly after a change
    /// and stops at rest, so nothing repaints while the control idles.
    /// </summary>
    internal class ToggleSwitch : CheckBox
    {
        static readonly Color OnColor = Color.FromArgb(255, 151, 5);
        static readonly Color OffBorder = Color.FromArgb(110, 110, 110);
        static readonly Color OffThumb = Color.FromArgb(90, 90, 90);
        static readonly Color DisabledColor = Color.FromArgb(194, 194, 194);
        /// <summary>
        /// The focus ring is drawn 2 pixels outside the track, inside this margin.
        /// </summary>
        const int FocusInset = 3;    // room for the focus ring around the track

        readonly Timer animation = new Timer { Interval = 15 };
        float position;              // eased 0..1; 1 is on
        bool hover;

        public ToggleSwitch()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            AutoSize = true;
            Cursor = Cursors.Hand;
            animation.Tick += OnAnimate;
        }

        Size TrackSize
        {
            get
            {
                // For example, a Font.Height of 15 gives 19, which is rounded to 20, so the track
                // is 40×20.
                int h = Font.Height + 4;
                h += h % 2;                  // even, so the thumb inset stays uniform at both ends of the travel
                return new Size(h * 2, h);   // twice as wide as tall
            }
        }

        /// <summary>
        /// Used by AutoSize layout. It leaves a gap of half the track height before the text. With
        /// a 40×20 track and 50×15 text, the result is 106×26 plus Padding.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size track = TrackSize;
            Size text = string.IsNullOrEmpty(Text) ? Size.Empty : TextRenderer.MeasureText(Text, Font);
            int textGap = text.IsEmpty ? 0 : track.Height / 2;
            int w = 2 * FocusInset + track.Width + textGap + text.Width + Padding.Horizontal;
            int h = 2 * FocusInset + Math.Max(track.Height, text.Height) + Padding.Vertical;
            return new Size(w, h);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Starts at rest matching Checked, so the first paint shows no slide.
            position = Checked ? 1 : 0;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            // Without a handle, or while hidden, no tick would be seen, so position jumps straight
            // to the end.
            if (IsHandleCreated && Visible) animation.Start();
            else position = Checked ? 1 : 0;
        }

        void OnAnimate(object sender, EventArgs e)
        {
            float target = Checked ? 1f : 0f;
            const float step = 0.2f;     // the whole travel in five ticks; it reads as a snap, not a delay
            // The last step lands exactly on target, so the equality test below ends the timer.
            // For example: 0.4 → 0.6 → 0.8 → 1.
            position = Math.Abs(target - position) <= step ? target : position + Math.Sign(target - position) * step;
            if (position == target) animation.Stop();
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) animation.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush clear = new SolidBrush(BackColor))
                g.FillRectangle(clear, ClientRectangle);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            Size track = TrackSize;
            float left = FocusInset + Padding.Left;
            // Centres the track vertically. It always sits flush with the left inset.
            float top = (Height - track.Height) / 2f;
            // The half-pixel offset and one-pixel shrink keep the 1-pixel border on pixel centres
            // inside the track.
            RectangleF pill = new RectangleF(left + 0.5f, top + 0.5f, track.Width - 1, track.Height - 1);
            float t = position;

            Color trackColor = Enabled ? OnColor : DisabledColor;
            Color border = Enabled ? OffBorder : DisabledColor;
            // On hover, the off background darkens 6% toward black.
            Color back = hover && Enabled ? Blend(BackColor, Color.Black, 0.06f) : BackColor;

            using (GraphicsPath path = Pill(pill))
            {
                // At t = 0 the fill is the background and the border grey; at t = 1 both are
                // orange, and values between blend.
                using (SolidBrush fill = new SolidBrush(Blend(back, trackColor, t))) g.FillPath(fill, path);
                using (Pen line = new Pen(Blend(border, trackColor, t))) g.DrawPath(line, path);
            }

            // The thumb is 50% of the track height when off and 60% when on. It is fixed at 60%
            // while hovered.
            float dia = track.Height * (hover && Enabled ? 0.6f : 0.5f + 0.1f * t);   // thumb grows as it slides across
            float travel = track.Width - track.Height;
            // The thumb centre moves from half a height in from the left to half a height in from
            // the right. A 40×20 track gives 20 pixels of travel.
            float cx = left + track.Height / 2f + t * travel;
            float cy = top + track.Height / 2f;
            using (SolidBrush thumb = new SolidBrush(Blend(Enabled ? OffThumb : DisabledColor, Color.White, t)))
                g.FillEllipse(thumb, cx - dia / 2f, cy - dia / 2f, dia, dia);

            if (Focused && ShowFocusCues)
            {
                RectangleF ring = pill;
                ring.Inflate(2, 2);
                using (GraphicsPath path = Pill(ring))
                using (Pen focus = new Pen(ForeColor, 1.5f))
                    g.DrawPath(focus, path);
            }

            if (!string.IsNullOrEmpty(Text))
            {
                // Starts the text half a track height after the track, matching the gap in
                // GetPreferredSize.
                int textLeft = (int)(left + track.Width + track.Height / 2);
                Rectangle area = new Rectangle(textLeft, 0, Width - textLeft, Height);
                TextRenderer.DrawText(g, Text, Font, area,
                    Enabled ? ForeColor : SystemColors.GrayText,
                    TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Two half-circles with a diameter equal to the height, left from 90° through 180° and
        /// right from 270° through 180°. CloseFigure joins them with straight top and bottom edges.
        /// </summary>
        static GraphicsPath Pill(RectangleF r)
        {
            float d = r.Height;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(r.X, r.Y, d, d, 90, 180);
            path.AddArc(r.Right - d, r.Y, d, d, 270, 180);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Linear blend per channel, where t = 0 gives a and t = 1 gives b. Alpha is dropped, so
        /// the result is opaque.
        /// </summary>
        static Color Blend(Color a, Color b, float t)
        {
            return Color.FromArgb(
                (int)Math.Round(a.R + (b.R - a.R) * t),
                (int)Math.Round(a.G + (b.G - a.G) * t),
                (int)Math.Round(a.B + (b.B - a.B) * t));
        }
    }
}
