/*
 * Draws a fixed grid of monospaced characters on a white background and scrolls it when the grid
 * is larger than the control. Setting Rows or Columns resizes the scroll area from a measured
 * character width and line height, and replaces the character buffer with a blank one. SetText
 * then fills one row, and OnPaint draws every row shifted by the current scroll position.
 */
namespace Rallerio.DiskImageExplorer
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    class TextGridControl : ScrollableControl
    {

        #region private fields

        /// <summary>
        /// Starts as one empty row so the field is never null before Rows and Columns are set; with
        /// rows at zero OnPaint draws nothing.
        /// </summary>
        char[][] text = new char[][]{new char[0]};

        int rows;
        int columns;

        #endregion

        #region constructors

        public TextGridControl()
        {
            base.Font = new Font(FontFamily.GenericMonospace, 9);
        }

        #endregion

        /// <summary>
        /// Assignments are ignored, so the monospace font from the constructor stays and widths
        /// measured from 'X' hold for every character.
        /// </summary>
        public override Font Font
        {
            set {}
        }

        public int Rows
        {
            get { return rows; }
            set 
            { 
                rows = value;
                UpdateLayout();
            }
        }

        public int Columns
        {
            get { return columns; }
            set 
            { 
                columns = value;
                UpdateLayout();
            }
        }

        /// <summary>
        /// Row must lie in 0 to Rows-1; text longer than Columns is cut off and shorter text is
        /// padded with spaces, e.g. Columns 4 and "ab" store "ab  ".
        /// </summary>
        public void SetText(int row, string value)
        {
            for (int i = 0; i < columns; i++)
            {
                if (i < value.Length)
                {
                    text[row][i] = value[i];
                }
                else
                {
                    text[row][i] = ' ';
                }
            }
            Invalidate();
        }

        private void UpdateLayout()
        {
            // Measuring on the screen, not on this control, keeps the control's window from being
            // created before it has its size, which leaves Mono's scroll bars out of range.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                int width = (int) Math.Ceiling(g.MeasureString(new string('X', columns), Font).Width);
                // Half a spare line is added: 10 rows at 14 pixels per line give ceil(10.5 * 14) =
                // 147 pixels.
                int height = (int) Math.Ceiling((rows + 0.5) * Font.GetHeight(g));
                AutoScrollMinSize = new Size(width, height);
            }


            // A fresh buffer replaces the old one, so every change to Rows or Columns blanks all
            // text set earlier.
            text = new char[rows][];
            for (int r = 0; r < rows; r++)
            {
                text[r] = new char[columns];
            }
            Invalidate();
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.White, ClientRectangle);

            // AutoScrollPosition is negative when scrolled, so translating by it moves the grid up
            // and left.
            Point p = AutoScrollPosition;
            e.Graphics.TranslateTransform(p.X, p.Y);

            StringFormat stringFormat = new StringFormat();
            stringFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoFontFallback;

            float lineHeight = Font.GetHeight(e.Graphics);

            for (int r = 0; r < rows; r++)
            {
                e.Graphics.DrawString(
                    new string(text[r]),
                    Font,
                    Brushes.Black,
                    new Point(0, (int) (lineHeight * r)),
                    stringFormat);
            }
            stringFormat.Dispose();
        }
    }
}
