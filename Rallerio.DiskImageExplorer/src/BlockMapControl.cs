/*
 * Shows a BlockMap as a grid of coloured dots, one per block, above a hex and character dump of
 * the selected block. Init subscribes to the map's Changed event and renders at once; every later
 * Changed rebuilds both views. Dot colours come from the BackColor of the legend panels, so the
 * legend and the grid always match. Clicking a dot refreshes the dump, and hovering over one shows
 * a tooltip with the block number and its descriptions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Globalization;
using System.ComponentModel;

namespace Rallerio.DiskImageExplorer
{
	public class BlockMapControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Bytes shown per dump row; the offset prefix of each row steps by this amount.
		/// </summary>
		const int BytesPerRow = 16;
		private BlockMap data;
		private System.ComponentModel.IContainer components;
		private DotGridControl dotGridControl1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Panel panelUnknownColor;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel panelFileColor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel panelDirectoryColor;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panelPathTableColor;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panelVolumeDescriptorColor;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panelSystemAreaColor;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private TextGridControl textGridControl1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ToolTip toolTip1;

		public BlockMapControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Renders immediately, so a map that was loaded before Init is displayed without waiting
		/// for the next Changed.
		/// </summary>
		public void Init(BlockMap data)
		{
			this.data = data;
			data.Changed += data_Changed;
			data_Changed(data, EventArgs.Empty);
		}

		private void UpdateDotGrid()
		{
			BlockInfo[] blocks = data.Blocks;
			Color[] dots = new Color[blocks.Length];
			for (int i = 0; i < blocks.Length; i++)
			{
				dots[i] = GetDotColor(blocks[i]);
			}
			// The selection is cleared before the new dots are assigned, so an old index cannot
			// point past a shorter map. When the selection actually changes, SelectionChanged
			// fires and the dump is rebuilt then as well.
			dotGridControl1.SelectedIndex = -1;
			dotGridControl1.Dots = dots;
		}

		private void UpdateTextGrid()
		{
			byte[] block = new byte[0];
			if (dotGridControl1.SelectedIndex >= 0)
				block = data.GetBlock(dotGridControl1.SelectedIndex);
			// 73 characters per row: 6 for "XXXX: ", 16 bytes at 3 characters each (48), 1 extra
			// space after byte 8, 2 separator spaces, and 16 characters of text.
			int numColumns = 73;
			// Rounds up, so a 2048-byte block gives 128 rows. With no selection the block is empty
			// and only the offsets appear.
			int numRows = (data.BlockSize + BytesPerRow - 1) / BytesPerRow;
			textGridControl1.Rows = numRows;
			textGridControl1.Columns = numColumns;
			var sb = new StringBuilder();
			for (int r = 0; r < numRows; r++)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}: ", r * BytesPerRow));
				for (int c = 0; c < BytesPerRow; c++)
				{
					if (c == 8)
						sb.Append(" ");
					// Bytes past the end of a short block are padded with blanks, which keeps the
					// text column aligned.
					if (r * BytesPerRow + c < block.Length)
					{
						sb.Append(string.Format(CultureInfo.InvariantCulture, " {0:X02}", block[r * BytesPerRow + c]));
					}
					else
						sb.Append("   ");
				}
				sb.Append("  ");
				for (int c = 0; c < BytesPerRow; c++)
				{
					if (r * BytesPerRow + c >= block.Length)
						break;
					sb.Append(FilterPrintable((char)block[r * BytesPerRow + c]));
				}
				textGridControl1.SetText(r, sb.ToString());
				sb.Length = 0;
			}
		}

		/// <summary>
		/// Each byte is cast straight to a char, so char.IsControl maps 0x00–0x1F and 0x7F–0x9F to
		/// '.'.
		/// </summary>
		private static char FilterPrintable(char c)
		{
			if (char.IsControl(c))
				return '.';
			return c;
		}

		/// <summary>
		/// The first block of each path table, directory or file run gets the full legend colour
		/// and the blocks after it get a lighter shade. Any other type falls through to the Unknown
		/// colour.
		/// </summary>
		private Color GetDotColor(BlockInfo block)
		{
			switch (block.Type)
			{
				case BlockType.SystemArea:
					return panelSystemAreaColor.BackColor;
				case BlockType.VolumeDescriptor:
					return panelVolumeDescriptorColor.BackColor;
				case BlockType.PathTable:
					if (block.FirstBlockInSequence)
						return panelPathTableColor.BackColor;
					else
						return Lighten(panelPathTableColor.BackColor);
				case BlockType.DirectoryExtent:
					if (block.FirstBlockInSequence)
						return panelDirectoryColor.BackColor;
					else
						return Lighten(panelDirectoryColor.BackColor);
				case BlockType.FileExtent:
					if (block.FirstBlockInSequence)
						return panelFileColor.BackColor;
					else
						return Lighten(panelFileColor.BackColor);
			}
			return panelUnknownColor.BackColor;
		}

		/// <summary>
		/// Keeps the hue but sets alpha to 128, so the dot appears paler against the white
		/// background that DotGridControl paints.
		/// </summary>
		private static Color Lighten(Color color)
		{
			return Color.FromArgb(128, color);
		}

		private void data_Changed(object sender, EventArgs e)
		{
			UpdateDotGrid();
			UpdateTextGrid();
		}

		private void dotGridControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateTextGrid();
		}

		/// <summary>
		/// A TrackedIndex of -1 means the pointer is not over a dot, so the tooltip is hidden.
		/// </summary>
		private void dotGridControl1_TrackedIndexChanged(object sender, EventArgs e)
		{
			if (dotGridControl1.TrackedIndex >= 0)
			{
				if (data != null)
				{
					string tip = string.Format(CultureInfo.InvariantCulture, "Block {0}", dotGridControl1.TrackedIndex);
					string description = data.Blocks[dotGridControl1.TrackedIndex].Description;
					if (description != null)
						tip += Environment.NewLine + description;

					Point position = PointToClient(Cursor.Position);
					// The tooltip is placed one dot height below the pointer so it does not cover
					// the dot being described.
					position.Y += dotGridControl1.DotSize.Height;

					toolTip1.Show(tip, this, position);
				}

			}
			else
			{
				toolTip1.Hide(this);
			}

		}

		/// <summary>
		/// Unsubscribing from Changed stops the BlockMap from calling back into a disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && data != null)
			{
				data.Changed -= data_Changed;
				data = null;
			}

			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the control: the legend panel is docked under the dot grid in the upper split
		/// pane, and the hex dump fills the lower pane. It also connects the grid's TrackingChanged
		/// and SelectionChanged events to the handlers above.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.panelUnknownColor = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.panelFileColor = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.panelDirectoryColor = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.panelPathTableColor = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.panelVolumeDescriptorColor = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.panelSystemAreaColor = new System.Windows.Forms.Panel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.dotGridControl1 = new Rallerio.DiskImageExplorer.DotGridControl();
			this.textGridControl1 = new Rallerio.DiskImageExplorer.TextGridControl();
			this.panel1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label6);
			this.panel1.Controls.Add(this.panelUnknownColor);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.panelFileColor);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.panelDirectoryColor);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.panelPathTableColor);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.panelVolumeDescriptorColor);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.panelSystemAreaColor);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 201);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(552, 75);
			this.panel1.TabIndex = 1;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(172, 44);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(53, 13);
			this.label6.TabIndex = 11;
			this.label6.Text = "Unknown";
			// 
			// panelUnknownColor
			// 
			this.panelUnknownColor.BackColor = System.Drawing.Color.OrangeRed;
			this.panelUnknownColor.Location = new System.Drawing.Point(141, 44);
			this.panelUnknownColor.Name = "panelUnknownColor";
			this.panelUnknownColor.Size = new System.Drawing.Size(25, 13);
			this.panelUnknownColor.TabIndex = 10;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(172, 25);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(23, 13);
			this.label5.TabIndex = 9;
			this.label5.Text = "File";
			// 
			// panelFileColor
			// 
			this.panelFileColor.BackColor = System.Drawing.Color.SkyBlue;
			this.panelFileColor.Location = new System.Drawing.Point(141, 25);
			this.panelFileColor.Name = "panelFileColor";
			this.panelFileColor.Size = new System.Drawing.Size(25, 13);
			this.panelFileColor.TabIndex = 8;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(172, 6);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(49, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "Directory";
			// 
			// panelDirectoryColor
			// 
			this.panelDirectoryColor.BackColor = System.Drawing.Color.ForestGreen;
			this.panelDirectoryColor.Location = new System.Drawing.Point(141, 6);
			this.panelDirectoryColor.Name = "panelDirectoryColor";
			this.panelDirectoryColor.Size = new System.Drawing.Size(25, 13);
			this.panelDirectoryColor.TabIndex = 6;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(34, 44);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(55, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Path table";
			// 
			// panelPathTableColor
			// 
			this.panelPathTableColor.BackColor = System.Drawing.Color.Gold;
			this.panelPathTableColor.Location = new System.Drawing.Point(3, 44);
			this.panelPathTableColor.Name = "panelPathTableColor";
			this.panelPathTableColor.Size = new System.Drawing.Size(25, 13);
			this.panelPathTableColor.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(34, 25);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(91, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Volume descriptor";
			// 
			// panelVolumeDescriptorColor
			// 
			this.panelVolumeDescriptorColor.BackColor = System.Drawing.Color.SaddleBrown;
			this.panelVolumeDescriptorColor.Location = new System.Drawing.Point(3, 25);
			this.panelVolumeDescriptorColor.Name = "panelVolumeDescriptorColor";
			this.panelVolumeDescriptorColor.Size = new System.Drawing.Size(25, 13);
			this.panelVolumeDescriptorColor.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(34, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "System area";
			// 
			// panelSystemAreaColor
			// 
			this.panelSystemAreaColor.BackColor = System.Drawing.Color.Silver;
			this.panelSystemAreaColor.Location = new System.Drawing.Point(3, 6);
			this.panelSystemAreaColor.Name = "panelSystemAreaColor";
			this.panelSystemAreaColor.Size = new System.Drawing.Size(25, 13);
			this.panelSystemAreaColor.TabIndex = 0;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.panel2);
			this.splitContainer1.Panel1.Controls.Add(this.panel1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.panel3);
			this.splitContainer1.Size = new System.Drawing.Size(552, 552);
			this.splitContainer1.SplitterDistance = 276;
			this.splitContainer1.TabIndex = 2;
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.dotGridControl1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(552, 201);
			this.panel2.TabIndex = 2;
			// 
			// panel3
			// 
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel3.Controls.Add(this.textGridControl1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(552, 272);
			this.panel3.TabIndex = 1;
			// 
			// dotGridControl1
			// 
			this.dotGridControl1.AutoScroll = true;
			this.dotGridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dotGridControl1.Dots = new System.Drawing.Color[0];
			this.dotGridControl1.Location = new System.Drawing.Point(0, 0);
			this.dotGridControl1.Name = "dotGridControl1";
			this.dotGridControl1.SelectedIndex = -1;
			this.dotGridControl1.Size = new System.Drawing.Size(550, 199);
			this.dotGridControl1.TabIndex = 0;
			this.dotGridControl1.Text = "dotGridControl1";
			this.dotGridControl1.TrackingChanged += new System.EventHandler(this.dotGridControl1_TrackedIndexChanged);
			this.dotGridControl1.SelectionChanged += new System.EventHandler(this.dotGridControl1_SelectedIndexChanged);
			// 
			// textGridControl1
			// 
			this.textGridControl1.AutoScroll = true;
			this.textGridControl1.AutoScrollMinSize = new System.Drawing.Size(0, 7);
			this.textGridControl1.BackColor = System.Drawing.Color.White;
			this.textGridControl1.Columns = 0;
			this.textGridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textGridControl1.Font = new System.Drawing.Font("Courier New", 9F);
			this.textGridControl1.Location = new System.Drawing.Point(0, 0);
			this.textGridControl1.Name = "textGridControl1";
			this.textGridControl1.Rows = 0;
			this.textGridControl1.Size = new System.Drawing.Size(550, 270);
			this.textGridControl1.TabIndex = 0;
			this.textGridControl1.Text = "textGridControl1";
			// 
			// BlockMapControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "BlockMapControl";
			this.Size = new System.Drawing.Size(552, 552);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
