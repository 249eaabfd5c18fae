/*
 * Animated busy indicator that scrolls a gold-grey-gold gradient across the control. The
 * constructor precomputes 50 solid brushes, and a 100 ms timer, running only while a window handle
 * exists, increments ticks and repaints. OnPaint maps each pixel column to a brush using an offset
 * that grows by 3 pixels per tick.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Rallerio.DiskImageCreator
{
    public class MarqueeControl : UserControl
    {
        private Brush[] brushes;
        private int ticks;
        private Timer timer = new Timer();

        public MarqueeControl()
        {
            // Opaque with AllPaintingInWmPaint skips background erasing because OnPaint covers
            // every pixel; double buffering avoids flicker.
            SetStyle(ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Color color1 = Color.Gold;
            Color color2 = Color.DarkGray;
            int numBrushes = 50;
            brushes = new Brush[numBrushes];
            for (int i = 0; i < numBrushes; i++)
            {
                // Example: i = 0 and i = 49 give intensity 1 (pure Gold), while the middle brushes
                // approach 0 (DarkGray), so the two ends match and the scrolling pattern wraps
                // without a seam.
                double fraction = (double)i / (numBrushes - 1);
                double intensity = 2 * Math.Abs(fraction - 0.5);
                brushes[i] = new SolidBrush(Color.FromArgb(
                    (int)(intensity * color1.R + (1 - intensity) * color2.R),
                    (int)(intensity * color1.G + (1 - intensity) * color2.G),
                    (int)(intensity * color1.B + (1 - intensity) * color2.B))
                    );
            }
            timer.Interval = 100;
            timer.Tick += new EventHandler(timer_Tick);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (brushes != null)
                {
                    for (int i = 0; i < brushes.Length; i++)
                    {
                        brushes[i].Dispose();
                    }
                    brushes = null;
                }
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
            base.Dispose(disposing);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            ticks++;
            Invalidate();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ticks = 0;
            timer.Start();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Dispose releases the timer before the base class destroys the handle.
            if (timer != null)
            {
                timer.Stop();
            }
            base.OnHandleDestroyed(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int width = Width;
            int height = Height;
            for (int i = 0; i < width; i++)
            {
                // C# % keeps the dividend's sign, hence the correction. Example: width 100, ticks
                // 10, i 5 gives -25, then 75, so k = 37. A width of 0 skips the loop, so there is
                // no modulo by zero.
                int j = (i - 3 * ticks) % width;
                if (j < 0) j += width;
                int k = (int)(((double)j / width) * brushes.Length);
                // Each rectangle runs to the right edge, and the next column overdraws it, leaving
                // one visible column per brush.
                e.Graphics.FillRectangle(brushes[k], i, 0, width, height);
            }
        }
    }
}
