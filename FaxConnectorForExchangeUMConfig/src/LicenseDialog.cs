/*
 * Dialog that accepts a licence key only after Program.validate_key approves it and then exposes
 * it through license_key; it also offers a static helper that widens a key text box to fit its
 * text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalriVia
{
    /// <summary>
    /// Asks for a licence key. OK closes the dialog only for a key that Program.validate_key calls
    /// Valid; any other key is refused with Program.validate_key_err's text.
    /// </summary>
    class LicenseDialog : Form
    {
        private Label KeyLabel;
        private TextBox LicenseKeyTextBox;
        private Button MyOKButton;
        private Button MyCancelButton;

        private string accepted_key = null;

        /// <summary>
        /// The accepted key; null until OK has accepted one.
        /// </summary>
        public string license_key { get { return accepted_key; } }

        public LicenseDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.KeyLabel = new System.Windows.Forms.Label();
            this.LicenseKeyTextBox = new System.Windows.Forms.TextBox();
            this.MyOKButton = new System.Windows.Forms.Button();
            this.MyCancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // KeyLabel
            // 
            this.KeyLabel.AutoSize = true;
            this.KeyLabel.Location = new System.Drawing.Point(12, 15);
            this.KeyLabel.Name = "KeyLabel";
            this.KeyLabel.TabIndex = 0;
            this.KeyLabel.Text = "Enter the new license key:";
            // 
            // LicenseKeyTextBox
            // 
            this.LicenseKeyTextBox.Font = new System.Drawing.Font("Courier New", 9F);
            this.LicenseKeyTextBox.Location = new System.Drawing.Point(15, 40);
            this.LicenseKeyTextBox.Name = "LicenseKeyTextBox";
            this.LicenseKeyTextBox.Size = new System.Drawing.Size(370, 24);
            this.LicenseKeyTextBox.TabIndex = 1;
            // 
            // MyOKButton
            // 
            this.MyOKButton.Location = new System.Drawing.Point(209, 80);
            this.MyOKButton.Name = "MyOKButton";
            this.MyOKButton.Size = new System.Drawing.Size(85, 25);
            this.MyOKButton.TabIndex = 2;
            this.MyOKButton.Text = "OK";
            this.MyOKButton.UseCompatibleTextRendering = true;
            this.MyOKButton.UseVisualStyleBackColor = true;
            this.MyOKButton.Click += new System.EventHandler(this.MyOKButton_Click);
            // 
            // MyCancelButton
            // 
            this.MyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.MyCancelButton.Location = new System.Drawing.Point(300, 80);
            this.MyCancelButton.Name = "MyCancelButton";
            this.MyCancelButton.Size = new System.Drawing.Size(85, 25);
            this.MyCancelButton.TabIndex = 3;
            this.MyCancelButton.Text = "Cancel";
            this.MyCancelButton.UseCompatibleTextRendering = true;
            this.MyCancelButton.UseVisualStyleBackColor = true;
            // 
            // LicenseDialog
            // 
            this.AcceptButton = this.MyOKButton;
            this.CancelButton = this.MyCancelButton;
            this.ClientSize = new System.Drawing.Size(400, 118);
            this.Controls.Add(this.KeyLabel);
            this.Controls.Add(this.LicenseKeyTextBox);
            this.Controls.Add(this.MyOKButton);
            this.Controls.Add(this.MyCancelButton);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "License Key";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void MyOKButton_Click(object sender, EventArgs e)
        {
            string key = LicenseKeyTextBox.Text.Trim();
            // The key is trimmed before it is checked, and the trimmed form is the one kept.
            Program.ValidateKey vk = Program.validate_key(key);
            if (vk == Program.ValidateKey.Valid)
            {
                accepted_key = key;
                // Setting DialogResult closes the modal dialog with OK.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                return;
            }
            // The dialog stays open so the key can be corrected.
            Program.show_error(this, Program.validate_key_err(vk));
            LicenseKeyTextBox.Focus();
            LicenseKeyTextBox.SelectAll();
        }

        /// <summary>
        /// Widens a key text box so the key it holds shows in full; it never gets narrower.
        /// </summary>
        public static void set_license_key_tb_width(TextBox tb)
        {
            // Example: with text 300 pixels wide and a 3D border 2 pixels wide, the width is 300 +
            // 4 + 8 = 312, and the box changes only if it is narrower than that.
            Size sz = TextRenderer.MeasureText(tb.Text, tb.Font);
            // Room for the border and the caret on both sides.
            int width = sz.Width + 2 * SystemInformation.Border3DSize.Width + 8;
            if (width > tb.Width)
            {
                tb.Width = width;
            }
        }
    }
}
