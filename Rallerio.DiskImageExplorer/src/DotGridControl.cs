/*
 * Draws an array of colours as square dots, laid out row by row and wrapped to the control width,
 * with vertical scrolling when they do not fit. Each dot takes dotSize plus dotMargin pixels, so
 * with the defaults the pitch is 11 pixels. Clicking a dot sets SelectedIndex and raises
 * SelectionChanged; moving the pointer sets TrackedIndex and raises TrackingChanged, with -1 when
 * no dot is under it. Assigning Dots or resizing the control recomputes the scroll extent and
 * repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rallerio.DiskImageExplorer
{
	public class DotGridControl : ScrollableControl
	{
		private Color[] dots = new Color[0];
		private int dotMargin = 2;
		private int dotSize = 9;
		private int selectedIndex = -1;
		private int trackedIndex = -1;

		public DotGridControl()
		{
			DoubleBuffered = true;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// The event handlers are dropped after disposal so subscribers are no longer
			// referenced.
			SelectionChanged = null;
			TrackingChanged = null;
		}

		public Color[] Dots
		{
			get { return dots; }
			set { dots = value; UpdateLayout(); }
		}

		/// <summary>
		/// Not range-checked. The event and repaint happen only when the value changes, so setting
		/// the same index does nothing.
		/// </summary>
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				if (value != selectedIndex)
				{
					selectedIndex = value;
					OnSelectedIndexChanged();
					Invalidate();
				}
			}
		}

		public int TrackedIndex
		{
			get { return trackedIndex; }
		}

		public Size DotSize
		{
			get { return new Size(dotSize, dotSize); }
		}

		public event EventHandler SelectionChanged;

		public event EventHandler TrackingChanged;

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateLayout();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int numRows, numColumns;
			GetDimensions(out numColumns, out numRows);
			e.Graphics.FillRectangle(Brushes.White, ClientRectangle);
			Point scrollPosition = AutoScrollPosition;
			int count = 0;
			for (int r = 0; r < numRows; r++)
			{
				// Rows lying entirely above the visible area are skipped, but count still advances
				// by numColumns to keep the colour index in step. AutoScrollPosition is negative
				// when the control is scrolled.
				if (dotMargin + (dotMargin + dotSize) * (r + 1) + scrollPosition.Y < 0)
				{
					count += numColumns;
					continue;
				}
				for (int c = 0; c < numColumns; c++)
				{
					if (count >= dots.Length)
						break;
					// The blue outline is drawn one pixel outside the dot on each side, hence the
					// -1 offsets and the +1 size.
					if (count == selectedIndex)
						e.Graphics.DrawRectangle(Pens.Blue, dotMargin + (dotMargin + dotSize) * c - 1 + scrollPosition.X, dotMargin + (dotMargin + dotSize) * r - 1 + scrollPosition.Y, dotSize + 1, dotSize + 1);
					using (var brush = new SolidBrush(dots[count++]))
					{
						e.Graphics.FillRectangle(brush, dotMargin + (dotMargin + dotSize) * c + scrollPosition.X, dotMargin + (dotMargin + dotSize) * r + scrollPosition.Y, dotSize, dotSize);
					}
				}
				// Painting stops after the first row that starts below the visible area.
				if (dotMargin + (dotMargin + dotSize) * r + scrollPosition.Y > this.Height)
					break;
			}
		}

		/// <summary>
		/// Example: with Width 550, (550 - 2) / 11 gives 49 columns, and fewer when the scrollbar
		/// is visible. Both counts are at least 1, so there is never a division by zero.
		/// </summary>
		private void GetDimensions(out int columns, out int rows)
		{
			columns = Math.Max(1, (Width - dotMargin) / (dotSize + dotMargin));
			if (VScroll)
				columns = Math.Max(1, (Width - SystemInformation.VerticalScrollBarWidth - dotMargin) / (dotSize + dotMargin));
			rows = Math.Max(1, (dots.Length + columns - 1) / columns);
		}

		private void OnSelectedIndexChanged()
		{
			if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
		}

		private void OnTrackedIndexChanged()
		{
			if (TrackingChanged != null) TrackingChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Columns are first computed as if there were no scrollbar. If the dots would then be
		/// taller than the control, columns are recomputed with room for the scrollbar and
		/// AutoScrollMinSize is set to the full content height; otherwise it is zero, which turns
		/// scrolling off.
		/// </summary>
		private void UpdateLayout()
		{
			int width = Math.Max(1, (Width - dotMargin) / (dotSize + dotMargin));
			int height = Math.Max(1, (dots.Length + width - 1) / width);
			if (dotMargin + (dotMargin + dotSize) * height > Height)
			{
				width = Math.Max(1, (Width - SystemInformation.VerticalScrollBarWidth - dotMargin) / (dotSize + dotMargin));
				height = Math.Max(1, (dots.Length + width - 1) / width);
				AutoScrollMinSize = new Size(0, dotMargin + (dotMargin + dotSize) * height);
			}
			else
			{
				AutoScrollMinSize = new Size(0, 0);
			}
			Invalidate();
		}

		/// <summary>
		/// Divides by the pitch only, so a point in the gap after a dot maps to that dot. Returns
		/// -1 outside the grid or past the last dot in a partial row.
		/// </summary>
		private int GetDotFromPosition(Point position)
		{

			int numRows, numColumns;
			GetDimensions(out numColumns, out numRows);
			Point scrollPosition = AutoScrollPosition;
			int row = (position.Y - scrollPosition.Y) / (dotMargin + dotSize);
			int column = (position.X - scrollPosition.X) / (dotMargin + dotSize);
			if (0 <= row && row < numRows && 0 <= column && column < numColumns && row * numColumns + column < dots.Length)
				return row * numColumns + column;
			return -1;
		}

		private void SetTrackedIndex(int value)
		{
			if (value != trackedIndex)
			{
				trackedIndex = value;
				OnTrackedIndexChanged();
			}
		}

		/// <summary>
		/// A click that lands on no dot leaves the selection unchanged.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			int index = GetDotFromPosition(e.Location);
			if (index >= 0)
				SelectedIndex = index;
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// The enter event carries no location, so the pointer position is read from Cursor and
			// converted to client coordinates.
			SetTrackedIndex(GetDotFromPosition(PointToClient(Cursor.Position)));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			SetTrackedIndex(GetDotFromPosition(e.Location));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			SetTrackedIndex(-1);
		}
	}
}
