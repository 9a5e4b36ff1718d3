using System;
using System.Windows.Forms;
using TWAINClient.Source;

namespace TWAINClient
{
    /// <summary>
    /// Edits the settings that the client reads from the TWAINClient section of its settings file.
    /// </summary>
    public class SettingsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label keepCachedDurationLabel;
        private System.Windows.Forms.NumericUpDown keepCachedDuration;
        private System.Windows.Forms.CheckBox previewEnabled;
        private System.Windows.Forms.Label softwareModeLabel;
        private System.Windows.Forms.ComboBox softwareMode;
        private System.Windows.Forms.Label customModeWindowTitleLabel;
        private System.Windows.Forms.TextBox customModeWindowTitle;
        private System.Windows.Forms.Label acquireNextKeysLabel;
        private System.Windows.Forms.TextBox acquireNextKeys;
        private System.Windows.Forms.Button saveButton;

        public SettingsForm()
        {
            InitializeComponent();
            short days;
            short.TryParse(Read("KeepCachedDuration"), out days);
            keepCachedDuration.Value = Math.Max((short)0, days);
            previewEnabled.Checked = Read("PreviewEnabled") == "true";
            softwareMode.SelectedItem = Read("SoftwareMode");
            customModeWindowTitle.Text = Read("CustomModeWindowTitle");
            acquireNextKeys.Text = Read("AcquireNextKeys");
        }

        private static string Read(string key)
        {
            return CustomApplicationContext.MyIni.Read(key, IniFile.IniTWAINClientSection);
        }

        private static void Write(string key, string value)
        {
            CustomApplicationContext.MyIni.Write(key, value, IniFile.IniTWAINClientSection);
        }

        private void InitializeComponent()
        {
            this.keepCachedDurationLabel = new System.Windows.Forms.Label();
            this.keepCachedDuration = new System.Windows.Forms.NumericUpDown();
            this.previewEnabled = new System.Windows.Forms.CheckBox();
            this.softwareModeLabel = new System.Windows.Forms.Label();
            this.softwareMode = new System.Windows.Forms.ComboBox();
            this.customModeWindowTitleLabel = new System.Windows.Forms.Label();
            this.customModeWindowTitle = new System.Windows.Forms.TextBox();
            this.acquireNextKeysLabel = new System.Windows.Forms.Label();
            this.acquireNextKeys = new System.Windows.Forms.TextBox();
            this.saveButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.keepCachedDuration)).BeginInit();
            this.SuspendLayout();
            // 
            // keepCachedDurationLabel
            // 
            this.keepCachedDurationLabel.Location = new System.Drawing.Point(12, 15);
            this.keepCachedDurationLabel.Name = "keepCachedDurationLabel";
            this.keepCachedDurationLabel.Size = new System.Drawing.Size(150, 20);
            this.keepCachedDurationLabel.Text = "Keep cached images (days)";
            // 
            // keepCachedDuration
            // 
            this.keepCachedDuration.Location = new System.Drawing.Point(170, 12);
            this.keepCachedDuration.Maximum = new decimal(new int[] { 32767, 0, 0, 0 });
            this.keepCachedDuration.Name = "keepCachedDuration";
            this.keepCachedDuration.Size = new System.Drawing.Size(80, 20);
            // 
            // previewEnabled
            // 
            this.previewEnabled.Location = new System.Drawing.Point(12, 42);
            this.previewEnabled.Name = "previewEnabled";
            this.previewEnabled.Size = new System.Drawing.Size(238, 20);
            this.previewEnabled.Text = "Preview new images";
            // 
            // softwareModeLabel
            // 
            this.softwareModeLabel.Location = new System.Drawing.Point(12, 75);
            this.softwareModeLabel.Name = "softwareModeLabel";
            this.softwareModeLabel.Size = new System.Drawing.Size(150, 20);
            this.softwareModeLabel.Text = "Software mode";
            // 
            // softwareMode
            // 
            this.softwareMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.softwareMode.Items.AddRange(new object[] {
            "",
            "PattersonImaging",
            "Eaglesoft12",
            "Eaglesoft15",
            "Eaglesoft17",
            "Eaglesoft18",
            "Eaglesoft19",
            "Eaglesoft20",
            "CSImaging",
            "Custom",
            "SidexisXG",
            "SchickCDR",
            "Dexis9"});
            this.softwareMode.Location = new System.Drawing.Point(170, 72);
            this.softwareMode.Name = "softwareMode";
            this.softwareMode.Size = new System.Drawing.Size(120, 21);
            // 
            // customModeWindowTitleLabel
            // 
            this.customModeWindowTitleLabel.Location = new System.Drawing.Point(12, 105);
            this.customModeWindowTitleLabel.Name = "customModeWindowTitleLabel";
            this.customModeWindowTitleLabel.Size = new System.Drawing.Size(150, 20);
            this.customModeWindowTitleLabel.Text = "Custom mode window title";
            // 
            // customModeWindowTitle
            // 
            this.customModeWindowTitle.Location = new System.Drawing.Point(170, 102);
            this.customModeWindowTitle.Name = "customModeWindowTitle";
            this.customModeWindowTitle.Size = new System.Drawing.Size(120, 20);
            // 
            // acquireNextKeysLabel
            // 
            this.acquireNextKeysLabel.Location = new System.Drawing.Point(12, 135);
            this.acquireNextKeysLabel.Name = "acquireNextKeysLabel";
            this.acquireNextKeysLabel.Size = new System.Drawing.Size(150, 20);
            this.acquireNextKeysLabel.Text = "Acquire next keys";
            // 
            // acquireNextKeys
            // 
            this.acquireNextKeys.Location = new System.Drawing.Point(170, 132);
            this.acquireNextKeys.Name = "acquireNextKeys";
            this.acquireNextKeys.Size = new System.Drawing.Size(120, 20);
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(215, 165);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.Text = "Save";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.saveButton;
            this.ClientSize = new System.Drawing.Size(302, 200);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.acquireNextKeys);
            this.Controls.Add(this.acquireNextKeysLabel);
            this.Controls.Add(this.customModeWindowTitle);
            this.Controls.Add(this.customModeWindowTitleLabel);
            this.Controls.Add(this.softwareMode);
            this.Controls.Add(this.softwareModeLabel);
            this.Controls.Add(this.previewEnabled);
            this.Controls.Add(this.keepCachedDuration);
            this.Controls.Add(this.keepCachedDurationLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.Text = "Client Settings";
            ((System.ComponentModel.ISupportInitialize)(this.keepCachedDuration)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            Write("KeepCachedDuration", keepCachedDuration.Value.ToString());
            Write("PreviewEnabled", previewEnabled.Checked ? "true" : "false");
            Write("SoftwareMode", Convert.ToString(softwareMode.SelectedItem));
            Write("CustomModeWindowTitle", customModeWindowTitle.Text);
            Write("AcquireNextKeys", acquireNextKeys.Text);
            Close();
        }
    }
}
