using System;
using System.Windows.Forms;

namespace IntraOralUsbSDK
{
    /// <summary>
    /// The SDK dialog of one thread; it shows the number of its thread.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label threadLabel;
        private readonly tThreadNb m_ThreadNb;

        public Form1(tThreadNb threadNb)
        {
            m_ThreadNb = threadNb;
            InitializeComponent();
            threadLabel.Text = "Thread " + (int)m_ThreadNb;
        }

        private void InitializeComponent()
        {
            this.threadLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // threadLabel
            // 
            this.threadLabel.Location = new System.Drawing.Point(12, 15);
            this.threadLabel.Name = "threadLabel";
            this.threadLabel.Size = new System.Drawing.Size(200, 23);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(284, 120);
            this.Controls.Add(this.threadLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Location = new System.Drawing.Point(100, 100);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "IntraOral USB SDK";
            this.ResumeLayout(false);
        }
    }
}
