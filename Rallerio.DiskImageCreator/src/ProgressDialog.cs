/*
 * Lays out a fixed 314 by 97 box whose Cancel button does nothing itself except raise Canceled to
 * any subscriber.
 */
using System;
using System.Windows.Forms;

namespace Rallerio.DiskImageCreator
{
    /// <summary>
    /// Shown while the disk image is being written: a marquee, and a Cancel button that raises
    /// Canceled. It has no close box, so only its owner closes it, when the work has ended.
    /// </summary>
    public class ProgressDialog : Form
    {
        private Label label1;
        private MarqueeControl marqueeControl1;
        private Button buttonCancel;

        public ProgressDialog()
        {
            InitializeComponent();
        }

        public event EventHandler Canceled;

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // With no subscriber a Cancel click is ignored; the null check keeps the raise from
            // throwing.
            if (Canceled != null)
            {
                Canceled(this, EventArgs.Empty);
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.marqueeControl1 = new Rallerio.DiskImageCreator.MarqueeControl();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Creating the disk image...";
            // 
            // marqueeControl1
            // 
            this.marqueeControl1.Location = new System.Drawing.Point(12, 34);
            this.marqueeControl1.Name = "marqueeControl1";
            this.marqueeControl1.Size = new System.Drawing.Size(290, 16);
            this.marqueeControl1.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(227, 62);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ProgressDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(314, 97);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.marqueeControl1);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rallerio Disk Image Creator";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
