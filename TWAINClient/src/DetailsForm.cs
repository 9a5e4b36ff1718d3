using System;
using System.Reflection;
using System.Windows.Forms;

namespace TWAINClient
{
    /// <summary>
    /// The Help/About window: the program's name and version.
    /// </summary>
    public class DetailsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Button okButton;

        public DetailsForm()
        {
            InitializeComponent();
            AssemblyName program = Assembly.GetExecutingAssembly().GetName();
            nameLabel.Text = program.Name + " " + program.Version;
        }

        private void InitializeComponent()
        {
            this.nameLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new System.Drawing.Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(220, 23);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(157, 50);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // DetailsForm
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(244, 85);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.nameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DetailsForm";
            this.Text = "Help/About";
            this.ResumeLayout(false);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
