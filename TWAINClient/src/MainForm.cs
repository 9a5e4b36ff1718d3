using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TWAINClient
{
    /// <summary>
    /// The main window, with a preview of the newest cached image. It runs its own message loop on
    /// the thread that ShowMainForm starts, and a close by the user only hides it.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox previewPictureBox;
        // Set once the window exists, so that calls from other threads can wait for it.
        private readonly ManualResetEvent loaded = new ManualResetEvent(false);

        public MainForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.previewPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // previewPictureBox
            // 
            this.previewPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewPictureBox.Name = "previewPictureBox";
            this.previewPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(480, 360);
            this.Controls.Add(this.previewPictureBox);
            this.Name = "MainForm";
            this.Text = "Clio Connect";
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            loaded.Set();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        /// <summary>Brings the window back; called from another thread.</summary>
        public void showForm()
        {
            RunOnFormThread(() =>
            {
                Show();
                WindowState = FormWindowState.Normal;
                Activate();
            });
        }

        /// <summary>
        /// Shows the image at e.FullPath; called from a watcher thread. The image is read from a
        /// copy in memory, so the cached file is not kept locked.
        /// </summary>
        public void updatePreviewImage(FileSystemEventArgs e)
        {
            var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(e.FullPath)));
            RunOnFormThread(() =>
            {
                var previous = previewPictureBox.Image;
                previewPictureBox.Image = image;
                if (previous != null)
                    previous.Dispose();
            });
        }

        private void RunOnFormThread(Action action)
        {
            loaded.WaitOne();
            BeginInvoke(action);
        }
    }
}
