namespace Rallerio.DiskImageCreator
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (progress != null)
                {
                    progress.Dispose();
                    progress = null;
                }
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.buttonCreateImage = new System.Windows.Forms.Button();
            this.textBoxRootFolder = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonBrowseRootFolder = new System.Windows.Forms.Button();
            this.textBoxVolumeLabel = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxDateTime = new System.Windows.Forms.TextBox();
            this.radioButtonOverrideDateTime = new System.Windows.Forms.RadioButton();
            this.radioButtonUseLastModifiedDateTime = new System.Windows.Forms.RadioButton();
            this.buttonExit = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commandLineOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkBoxAutoTruncate = new System.Windows.Forms.CheckBox();
            this.rallerioOnTheWebToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.groupBox1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCreateImage
            // 
            this.buttonCreateImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCreateImage.Location = new System.Drawing.Point(222, 247);
            this.buttonCreateImage.Name = "buttonCreateImage";
            this.buttonCreateImage.Size = new System.Drawing.Size(99, 23);
            this.buttonCreateImage.TabIndex = 6;
            this.buttonCreateImage.Text = "Create Image...";
            this.buttonCreateImage.UseVisualStyleBackColor = true;
            this.buttonCreateImage.Click += new System.EventHandler(this.buttonCreateImage_Click);
            // 
            // textBoxRootFolder
            // 
            this.textBoxRootFolder.Location = new System.Drawing.Point(12, 50);
            this.textBoxRootFolder.Name = "textBoxRootFolder";
            this.textBoxRootFolder.Size = new System.Drawing.Size(320, 20);
            this.textBoxRootFolder.TabIndex = 1;
            this.textBoxRootFolder.TextChanged += new System.EventHandler(this.textBoxRootFolder_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(207, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Folder to use as the root of the disk image:";
            // 
            // buttonBrowseRootFolder
            // 
            this.buttonBrowseRootFolder.Location = new System.Drawing.Point(338, 48);
            this.buttonBrowseRootFolder.Name = "buttonBrowseRootFolder";
            this.buttonBrowseRootFolder.Size = new System.Drawing.Size(64, 23);
            this.buttonBrowseRootFolder.TabIndex = 2;
            this.buttonBrowseRootFolder.Text = "Browse...";
            this.buttonBrowseRootFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseRootFolder.Click += new System.EventHandler(this.buttonBrowseRootFolder_Click);
            // 
            // textBoxVolumeLabel
            // 
            this.textBoxVolumeLabel.Location = new System.Drawing.Point(85, 175);
            this.textBoxVolumeLabel.Name = "textBoxVolumeLabel";
            this.textBoxVolumeLabel.Size = new System.Drawing.Size(166, 20);
            this.textBoxVolumeLabel.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 178);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Volume label:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxDateTime);
            this.groupBox1.Controls.Add(this.radioButtonOverrideDateTime);
            this.groupBox1.Controls.Add(this.radioButtonUseLastModifiedDateTime);
            this.groupBox1.Location = new System.Drawing.Point(12, 89);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(320, 70);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Date and time of files and directories";
            // 
            // textBoxDateTime
            // 
            this.textBoxDateTime.Location = new System.Drawing.Point(68, 39);
            this.textBoxDateTime.Name = "textBoxDateTime";
            this.textBoxDateTime.Size = new System.Drawing.Size(171, 20);
            this.textBoxDateTime.TabIndex = 2;
            this.textBoxDateTime.TextChanged += new System.EventHandler(this.textBoxDateTime_TextChanged);
            // 
            // radioButtonOverrideDateTime
            // 
            this.radioButtonOverrideDateTime.AutoSize = true;
            this.radioButtonOverrideDateTime.Location = new System.Drawing.Point(6, 42);
            this.radioButtonOverrideDateTime.Name = "radioButtonOverrideDateTime";
            this.radioButtonOverrideDateTime.Size = new System.Drawing.Size(56, 17);
            this.radioButtonOverrideDateTime.TabIndex = 1;
            this.radioButtonOverrideDateTime.Text = "Set to:";
            this.radioButtonOverrideDateTime.UseVisualStyleBackColor = true;
            this.radioButtonOverrideDateTime.CheckedChanged += new System.EventHandler(this.radioButtonDateTime_CheckedChanged);
            // 
            // radioButtonUseLastModifiedDateTime
            // 
            this.radioButtonUseLastModifiedDateTime.AutoSize = true;
            this.radioButtonUseLastModifiedDateTime.Checked = true;
            this.radioButtonUseLastModifiedDateTime.Location = new System.Drawing.Point(6, 19);
            this.radioButtonUseLastModifiedDateTime.Name = "radioButtonUseLastModifiedDateTime";
            this.radioButtonUseLastModifiedDateTime.Size = new System.Drawing.Size(233, 17);
            this.radioButtonUseLastModifiedDateTime.TabIndex = 0;
            this.radioButtonUseLastModifiedDateTime.TabStop = true;
            this.radioButtonUseLastModifiedDateTime.Text = "Use actual date and time of last modification";
            this.radioButtonUseLastModifiedDateTime.UseVisualStyleBackColor = true;
            this.radioButtonUseLastModifiedDateTime.CheckedChanged += new System.EventHandler(this.radioButtonDateTime_CheckedChanged);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(327, 247);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(75, 23);
            this.buttonExit.TabIndex = 7;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = "Select a folder to use as the root of the disk image:";
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "iso";
            this.saveFileDialog1.Filter = "ISO image files|*.iso";
            this.saveFileDialog1.Title = "Select a File Name for the Disk Image";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(414, 24);
            this.menuStrip1.TabIndex = 8;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.commandLineOptionsToolStripMenuItem,
            this.toolStripSeparator1,
            this.rallerioOnTheWebToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // commandLineOptionsToolStripMenuItem
            // 
            this.commandLineOptionsToolStripMenuItem.Name = "commandLineOptionsToolStripMenuItem";
            this.commandLineOptionsToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.commandLineOptionsToolStripMenuItem.Text = "&Command line options";
            this.commandLineOptionsToolStripMenuItem.Click += new System.EventHandler(this.commandLineOptionsToolStripMenuItem_Click);
            // 
            // checkBoxAutoTruncate
            // 
            this.checkBoxAutoTruncate.AutoSize = true;
            this.checkBoxAutoTruncate.Checked = true;
            this.checkBoxAutoTruncate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoTruncate.Location = new System.Drawing.Point(12, 211);
            this.checkBoxAutoTruncate.Name = "checkBoxAutoTruncate";
            this.checkBoxAutoTruncate.Size = new System.Drawing.Size(205, 17);
            this.checkBoxAutoTruncate.TabIndex = 9;
            this.checkBoxAutoTruncate.Text = "Truncate directory names if necessary";
            this.checkBoxAutoTruncate.UseVisualStyleBackColor = true;
            // 
            // rallerioOnTheWebToolStripMenuItem
            // 
            this.rallerioOnTheWebToolStripMenuItem.Name = "rallerioOnTheWebToolStripMenuItem";
            this.rallerioOnTheWebToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.rallerioOnTheWebToolStripMenuItem.Text = "&Rallerio Web site";
            this.rallerioOnTheWebToolStripMenuItem.Click += new System.EventHandler(this.rallerioOnTheWebToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(193, 6);
            // 
            // MainForm
            // 
            this.AcceptButton = this.buttonCreateImage;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.buttonExit;
            this.ClientSize = new System.Drawing.Size(414, 282);
            this.Controls.Add(this.checkBoxAutoTruncate);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxVolumeLabel);
            this.Controls.Add(this.buttonBrowseRootFolder);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxRootFolder);
            this.Controls.Add(this.buttonCreateImage);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "Rallerio Disk Image Creator";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonCreateImage;
        private System.Windows.Forms.TextBox textBoxRootFolder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonBrowseRootFolder;
        private System.Windows.Forms.TextBox textBoxVolumeLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonOverrideDateTime;
        private System.Windows.Forms.RadioButton radioButtonUseLastModifiedDateTime;
        private System.Windows.Forms.TextBox textBoxDateTime;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commandLineOptionsToolStripMenuItem;
        private System.Windows.Forms.CheckBox checkBoxAutoTruncate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem rallerioOnTheWebToolStripMenuItem;
    }
}
