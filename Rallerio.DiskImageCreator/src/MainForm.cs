/*
 * Window that collects image settings, checks them as the user types, and runs image creation on a
 * background thread while a modal progress dialog is open. Create Image opens a save dialog, and
 * WriteDiskImage then copies the control values into parameters, starts the worker and blocks in
 * ShowDialog. When the worker finishes, it clears workerThread under criticalSection and marshals
 * NotifyWorkerThreadFinished to the UI thread. That closes the dialog so WriteDiskImage can read
 * workerException. Cancelling the dialog aborts the worker. Validity is kept only as text box
 * colours: validators paint bad input MistyRose, and UpdateOkButtonState enables the create button
 * from those colours.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Rallerio.DiskImageLibrary;

namespace Rallerio.DiskImageCreator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Matches NotifyWorkerThreadFinished so the worker can pass it to Control.Invoke and have
        /// it run on the UI thread.
        /// </summary>
        private delegate void NotificationDelegate();

        /// <summary>
        /// Non-null only while a worker runs; it is set and cleared under criticalSection.
        /// </summary>
        private Thread workerThread;
        /// <summary>
        /// Written by the worker and read by the UI thread only after the progress dialog closes.
        /// It is reset before each start, so null after a run means success.
        /// </summary>
        private Exception workerException;

        /// <summary>
        /// Filled on the UI thread before the worker starts; the worker reads only this object and
        /// never the controls.
        /// </summary>
        private ImageWritingParameters parameters;

        /// <summary>
        /// One dialog serves every run; it is disposed in the form's Dispose.
        /// </summary>
        private ProgressDialog progress = new ProgressDialog();
        private Object criticalSection = new Object();

        public MainForm()
        {
            // The order below matters: the date box needs its text and enabled state before it is
            // validated, and both validators must colour their boxes before UpdateOkButtonState
            // reads the colours.
            InitializeComponent();
            progress.Canceled += new EventHandler(progress_Canceled);

            // ToString uses the current culture, the same format the validator and parser use, so
            // the default text passes validation.
            textBoxDateTime.Text = DateTime.Now.ToString();
            UpdateDateTimeEntryState();
            ValidateRootFolder();
            ValidateDateTime();
            UpdateOkButtonState();
        }

        private void StartWorkerThread()
        {
            // The null check and the assignment share the lock, so two calls cannot both see no
            // running worker.
            lock (criticalSection)
            {
                if (workerThread != null)
                {
                    throw new InvalidOperationException("Worker thread is already running.");
                }
                workerException = null;
                workerThread = new Thread(ExecuteWorkerThread);
                // The form is passed as the thread argument because ExecuteWorkerThread is static.
                workerThread.Start(this);
            }
        }

        private static void ExecuteWorkerThread(Object thisReference)
        {
            MainForm parent = (MainForm)thisReference;
            try
            {
                parent.DoWorkerThreadWork();
            }
            catch (Exception e)
            {
                parent.workerException = e;
            }
            finally
            {
                // The field is cleared before the blocking Invoke, so AbortWorkerThread's wait
                // loop on the UI thread can end and the UI thread is then free to run the
                // notification.
                lock (parent.criticalSection)
                {
                    parent.workerThread = null;
                }

                // Notify the main thread that the worker thread has finished. This runs in the
                // finally block because an aborted thread leaves the catch by rethrowing.
                parent.Invoke(new NotificationDelegate(parent.NotifyWorkerThreadFinished));
            }
        }

        /// <summary>
        /// Runs on the UI thread; closing the dialog makes ShowDialog in WriteDiskImage return.
        /// </summary>
        private void NotifyWorkerThreadFinished()
        {
            progress.Close();
        }

        /// <summary>
        /// Called on the UI thread; after requesting the abort it yields with Sleep(0) until the
        /// worker's finally block has cleared workerThread.
        /// </summary>
        private void AbortWorkerThread()
        {
            lock (criticalSection)
            {
                if (workerThread != null)
                {
                    workerThread.Abort();
                }
            }
            while (workerThread != null)
            {
                Thread.Sleep(0);
            }
        }

        private void DoWorkerThreadWork()
        {
            ImageWritingService.WriteImage(parameters);
        }

        /// <summary>
        /// ShowDialog blocks this method but keeps pumping messages, which is what lets the
        /// worker's Invoke complete.
        /// </summary>
        private void WriteDiskImage(string fileName)
        {
            SetParameters(fileName);
            StartWorkerThread();
            progress.ShowDialog(this);
            if (workerException != null)
            {
                // A cancelled run leaves the abort captured as workerException by the worker's
                // catch.
                if (workerException is ThreadAbortException)
                {
                    // Image creation was cancelled by the user.
                    // No message is displayed.
                }
                else if (workerException.InnerException != null && workerException.InnerException is ThreadAbortException)
                {
                    // Ignore.
                }
                else
                {
                    MessageBox.Show(this, "The disk image could not be created." + Environment.NewLine + workerException.Message,
                        "Rallerio Disk Image Creator", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                // Image creation succeeded.
                MessageBox.Show(this, "The disk image has been created.",
                    "Rallerio Disk Image Creator", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        /// <summary>
        /// Parse throws FormatException on bad text. The create button is normally disabled in that
        /// case, because ValidateDateTime applies TryParse with the same format and styles.
        /// AssumeLocal treats text without a zone as local time.
        /// </summary>
        private void SetParameters(string fileName)
        {
            parameters = new ImageWritingParameters();
            parameters.Path = fileName;
            parameters.RootPath = textBoxRootFolder.Text;
            parameters.VolumeIdentifier = textBoxVolumeLabel.Text;
            if (radioButtonOverrideDateTime.Checked)
            {
                parameters.UseOriginalDateTime = false;
                parameters.DateTime = DateTime.Parse(textBoxDateTime.Text, CultureInfo.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite
                     | DateTimeStyles.AssumeLocal);
            }
            else
            {
                parameters.UseOriginalDateTime = true;
            }
            parameters.ShortenLongPaths = checkBoxAutoTruncate.Checked;
        }

        /// <summary>
        /// Disabling the box recolours it to Control, which clears MistyRose, so switching to the
        /// original times re-enables Create even if the typed date is invalid.
        /// </summary>
        private void UpdateDateTimeEntryState()
        {
            textBoxDateTime.Enabled = radioButtonOverrideDateTime.Checked;
            ValidateDateTime();
        }

        /// <summary>
        /// Colours are the only record of validity, so any new validator must paint MistyRose for
        /// this check to see it.
        /// </summary>
        private void UpdateOkButtonState()
        {
            bool ok = true;
            ok &= textBoxRootFolder.BackColor != Color.MistyRose;
            ok &= textBoxDateTime.BackColor != Color.MistyRose;
            buttonCreateImage.Enabled = ok;
        }

        private void ShowCommandLineOptions()
        {
            // The sample date is formatted with the current culture, matching how the command line
            // parses -d.
            MessageBox.Show(this, "Mandatory command line switches:" +
                Environment.NewLine +
                "-i Path to use as the root of the disk image." +
                Environment.NewLine +
                "-o File name of the image file to be created." +
                Environment.NewLine +
                Environment.NewLine +
                "Optional switches:" +
                Environment.NewLine +
                "-v Volume label." +
                Environment.NewLine +
                "-s [shorten long paths automatically]." +
                Environment.NewLine +
                "-d Date and time of files and directories; last modified date/time will be used as default." +
                Environment.NewLine +
                Environment.NewLine +
                "The date/time should be formatted like this: " +
                DateTime.Now.ToString(CultureInfo.CurrentCulture.DateTimeFormat),
                "Rallerio Disk Image Creator",
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        #region Event handlers

        private void buttonBrowseRootFolder_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textBoxRootFolder.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Both radio buttons share this handler, so one toggle can call it once for each button.
        /// </summary>
        private void radioButtonDateTime_CheckedChanged(object sender, EventArgs e)
        {
            UpdateDateTimeEntryState();
            UpdateOkButtonState();
        }

        private void textBoxRootFolder_TextChanged(object sender, EventArgs e)
        {
            ValidateRootFolder();
            UpdateOkButtonState();
        }

        private void ValidateRootFolder()
        {
            // Directory.Exists returns false rather than throwing for empty or malformed text, so
            // any such input is simply marked invalid.
            if (Directory.Exists(textBoxRootFolder.Text))
            {
                textBoxRootFolder.BackColor = SystemColors.Window;
            }
            else
            {
                textBoxRootFolder.BackColor = Color.MistyRose;
            }
        }

        private void textBoxDateTime_TextChanged(object sender, EventArgs e)
        {
            ValidateDateTime();
            UpdateOkButtonState();
        }

        /// <summary>
        /// Three outcomes: Window for parsable text, MistyRose for unparsable text, and Control
        /// when the box is disabled, whatever its text.
        /// </summary>
        private void ValidateDateTime()
        {
            if (textBoxDateTime.Enabled)
            {
                DateTime value;
                if (DateTime.TryParse(textBoxDateTime.Text, CultureInfo.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite
                    | DateTimeStyles.AssumeLocal,
                    out value))
                {
                    textBoxDateTime.BackColor = SystemColors.Window;
                }
                else
                {
                    textBoxDateTime.BackColor = Color.MistyRose;
                }
            }
            else
            {
                textBoxDateTime.BackColor = SystemColors.Control;
            }
        }


        private void buttonCreateImage_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                WriteDiskImage(saveFileDialog1.FileName);
            }
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void commandLineOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowCommandLineOptions();
        }

        /// <summary>
        /// Raised on the UI thread; it blocks there until the worker has exited.
        /// </summary>
        private void progress_Canceled(object sender, EventArgs e)
        {
            AbortWorkerThread();
        }

        private void rallerioOnTheWebToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the project web page through the shell.
            System.Diagnostics.Process.Start("http://project-site.example/");
        }

        #endregion
   }
}
