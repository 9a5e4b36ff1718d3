using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

namespace IntraOralUsbSDK
{
    public class Launcher : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private Thread m_Thread1;
        private Thread m_Thread2;
        private System.ComponentModel.Container components;

        public Launcher()
        {
            bool initialized = false;
            try
            {
                InitializeComponent();
                initialized = true;
            }
            finally
            {
                // If InitializeComponent throws, dispose the partly built form before the
                // exception leaves the constructor.
                if (!initialized)
                    base.Dispose(true);
            }
        }

        private void ComponentFini()
        {
            if (components != null)
                components.Dispose();
        }

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(30, 15);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(117, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Mono Thread Test";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnMonoThread);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(30, 54);
            this.button2.MaximumSize = new System.Drawing.Size(117, 23);
            this.button2.MinimumSize = new System.Drawing.Size(117, 23);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(117, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Multi Thread Test";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.OnMultiThread);
            // 
            // Launcher
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(186, 103);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(192, 128);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(192, 128);
            this.Name = "Launcher";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Intra Oral Usb SDK Launcher";
            this.ResumeLayout(false);
        }

        private void OnMonoThread(System.Object sender, System.EventArgs e)
        {
            if (LoadLibrary())
            {
                Form1 dlg = new Form1(tThreadNb.TNb_1);

                // Showing a disposed form throws, so a dialog disposed during construction is
                // skipped.
                if (!dlg.IsDisposed)
                    dlg.ShowDialog();
                dlg.Dispose();

                // ShowDialog blocks until the dialog closes, so the library stays loaded for its
                // whole lifetime.
                FreeLibrary();
            }
            else
                Close();
        }

        private void OnMultiThread(System.Object sender, System.EventArgs e)
        {
            if (LoadLibrary())
            {
                // Create the threads
                m_Thread1 = new Thread(new ThreadStart(Thread1Process));
                // Apartment state has chosen for SDK use.
                m_Thread1.SetApartmentState(System.Threading.ApartmentState.STA);

                // Each thread runs its own Windows Forms message loop, which needs an STA thread.
                m_Thread2 = new Thread(new ThreadStart(Thread2Process));
                // Apartment state has chosen for SDK use.
                m_Thread2.SetApartmentState(System.Threading.ApartmentState.STA);

                // Start Thread 1
                m_Thread1.Start();

                // Start Thread 2
                m_Thread2.Start();

                // The UI thread blocks in Join below, so the launcher's own messages are not
                // processed until both dialogs close.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // Wait until thread 1 finish
                // Useful to insure that the main thread (windows manager)
                // does not exit before both threads are done to release memory
                if (m_Thread1.IsAlive) m_Thread1.Join();

                // Wait until thread 2 finish
                if (m_Thread2.IsAlive) m_Thread2.Join();

                // Free the library only after both joins return, so it is not unloaded while
                // either dialog is still running on its thread.
                FreeLibrary();
            }
            else
                Close();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        public void Thread1Process()
        {
            Form1 dlg = new Form1(tThreadNb.TNb_1);

            if (!dlg.IsDisposed)
            {
                dlg.Text = "vellatix IntraOral USB SDK Thread 1";
                // Run returns when this dialog closes, which ends the thread and lets the join
                // return.
                Application.Run(dlg);
            }
        }

        public void Thread2Process()
        {
            Form1 dlg = new Form1(tThreadNb.TNb_2);

            if (!dlg.IsDisposed)
            {
                dlg.Text = "vellatix IntraOral USB SDK Thread 2";
                System.Drawing.Point loc = dlg.Location;
                loc.X += 200;
                loc.Y += 200;
                dlg.Location = loc;
                Application.Run(dlg);
            }
        }

        unsafe private bool LoadLibrary()
        {
            bool bRet = Module1.LoadLibrary();

            if (!bRet)
            {
                MessageBox.Show(string.Format("Unable to load {0}\nThe application must close.", "IO_XRayUSB_MD_VC80.dll"),
                    "Library error:", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // A failed load can still leave a handle set; release it and clear it so a later
                // FreeLibrary does nothing.
                if (Module1.hLib != null)
                {
                    Module1.FreeLibrary(Module1.hLib);
                    Module1.hLib = null;
                }
            }

            return bRet;
        }

        unsafe private void FreeLibrary()
        {
            if (Module1.hLib != null)
            {
                Module1.FreeLibrary(Module1.hLib);
                // Clearing the handle makes repeated calls harmless.
                Module1.hLib = null;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)             // Managed and native resources
            {
                try
                {
                    ComponentFini();
                }
                finally
                {
                    // In finally, so base cleanup still runs if disposing the components throws.
                    base.Dispose(true);
                }
            }
            else                     //Native resources only
                base.Dispose(false);
        }
    }
}
