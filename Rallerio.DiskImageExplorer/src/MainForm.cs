/*
 * Ties two models to one image file at a time: a BlockMap drawn by blockMapControl1 and a
 * VolumeDescriptors model listed in the left panel. Opening goes through OpenImage, which loads
 * both from a single DiskImageReader. The Changed handler refills the descriptor names and empties
 * the details view. Picking a name fills the details from GetDetails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Rallerio.DiskImageLibrary;

namespace Rallerio.DiskImageExplorer
{
	/// <summary>
	/// The Explorer's window: the volume descriptors of the open image, with the fields of the one
	/// chosen, beside its block map. Both models load from one DiskImageReader.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Owned by the form: OpenImage replaces and disposes it, and Dispose frees the last one.
		/// </summary>
		private BlockMap blockMap = new BlockMap();
		/// <summary>
		/// One instance lives as long as the form, so the Changed subscription made in the
		/// constructor still holds after each new image.
		/// </summary>
		private VolumeDescriptors volumeDescriptors = new VolumeDescriptors();
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ListBox listBoxDescriptors;
		private System.Windows.Forms.ListView listViewDetails;
		private System.Windows.Forms.ColumnHeader columnHeaderField;
		private System.Windows.Forms.ColumnHeader columnHeaderValue;
		private BlockMapControl blockMapControl1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;

		public MainForm()
		{
			InitializeComponent();
			volumeDescriptors.Changed += volumeDescriptors_Changed;
			blockMapControl1.Init(blockMap);
		}

		/// <summary>
		/// A file that cannot be read as a disk image is reported, and the image already open stays
		/// shown: the new one loads into a new BlockMap, which replaces the old only once both
		/// models have loaded.
		/// </summary>
		public void OpenImage(string path)
		{
			BlockMap newBlockMap = new BlockMap();
			try
			{
				using (DiskImageReader reader = new DiskImageReader(path))
				{
					// Both loads run inside the using block while the reader's file is open; the
					// file is closed before the swap below.
					newBlockMap.Load(reader);
					volumeDescriptors.Load(reader);
				}
				// The old map is freed only after both loads succeed, and the new one is handed to
				// the control so it draws it.
				blockMap.Dispose();
				blockMap = newBlockMap;
				blockMapControl1.Init(blockMap);
				Text = "Rallerio Disk Image Explorer - " + path;
			}
			catch (Exception e)
			{
				newBlockMap.Dispose();
				// The unused new map is freed first; any other exception is then rethrown
				// unchanged.
				if (!(e is InvalidDiskImageException || e is IOException || e is UnauthorizedAccessException))
					throw;
				MessageBox.Show(this, "The file could not be opened as a disk image." + Environment.NewLine + e.Message,
					"Rallerio Disk Image Explorer", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void volumeDescriptors_Changed(object sender, EventArgs e)
		{
			listBoxDescriptors.Items.Clear();
			foreach (string name in volumeDescriptors.Names)
				listBoxDescriptors.Items.Add(name);
			listViewDetails.Items.Clear();
		}

		private void listBoxDescriptors_SelectedIndexChanged(object sender, EventArgs e)
		{
			listViewDetails.Items.Clear();
			// With nothing selected, the details view stays empty.
			if (listBoxDescriptors.SelectedItem == null)
				return;
			foreach (KeyValuePair<string, string> detail in volumeDescriptors.GetDetails((string)listBoxDescriptors.SelectedItem))
				listViewDetails.Items.Add(new ListViewItem(new string[] { detail.Key, detail.Value }));
		}

		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
				OpenImage(openFileDialog1.FileName);
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			// Nulling blockMap keeps a second Dispose call from disposing it again.
			if (disposing && blockMap != null)
			{
				blockMap.Dispose();
				blockMap = null;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.listBoxDescriptors = new System.Windows.Forms.ListBox();
			this.listViewDetails = new System.Windows.Forms.ListView();
			this.columnHeaderField = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
			this.blockMapControl1 = new Rallerio.DiskImageExplorer.BlockMapControl();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.menuStrip1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(984, 24);
			this.menuStrip1.TabIndex = 0;
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.openToolStripMenuItem,
			this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Text = "&Open...";
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Text = "E&xit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 24);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.listViewDetails);
			this.splitContainer1.Panel1.Controls.Add(this.listBoxDescriptors);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.blockMapControl1);
			this.splitContainer1.Size = new System.Drawing.Size(984, 588);
			this.splitContainer1.SplitterDistance = 420;
			this.splitContainer1.TabIndex = 1;
			// 
			// listBoxDescriptors
			// 
			this.listBoxDescriptors.Dock = System.Windows.Forms.DockStyle.Top;
			this.listBoxDescriptors.Name = "listBoxDescriptors";
			this.listBoxDescriptors.Size = new System.Drawing.Size(420, 95);
			this.listBoxDescriptors.TabIndex = 0;
			this.listBoxDescriptors.SelectedIndexChanged += new System.EventHandler(this.listBoxDescriptors_SelectedIndexChanged);
			// 
			// listViewDetails
			// 
			this.listViewDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeaderField,
			this.columnHeaderValue});
			this.listViewDetails.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewDetails.FullRowSelect = true;
			this.listViewDetails.Name = "listViewDetails";
			this.listViewDetails.TabIndex = 1;
			this.listViewDetails.View = System.Windows.Forms.View.Details;
			// 
			// columnHeaderField
			// 
			this.columnHeaderField.Text = "Field";
			this.columnHeaderField.Width = 200;
			// 
			// columnHeaderValue
			// 
			this.columnHeaderValue.Text = "Value";
			this.columnHeaderValue.Width = 200;
			// 
			// blockMapControl1
			// 
			this.blockMapControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.blockMapControl1.Name = "blockMapControl1";
			this.blockMapControl1.TabIndex = 0;
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "ISO image files|*.iso|All files|*.*";
			this.openFileDialog1.Title = "Open a Disk Image";
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(984, 612);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.Text = "Rallerio Disk Image Explorer";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
