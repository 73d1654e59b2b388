/*
 * User control for the SMTP settings page: copy_from_storage fills the fields from Program.umfu,
 * copy_to_storage writes them back, and each edit to the server or From address reports to in_stat
 * whether both are filled in. send_test_message sends a message with the current field values, not
 * the stored ones, so it can be run before anything is saved.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;

namespace TalriVia
{
    /// <summary>
    /// The e-mail (SMTP) settings page: edits the delivery settings held by Program.umfu and tells
    /// in_stat whether the input can be used. The server field takes "host" or "host:port"; without
    /// a port SmtpClient uses its configured default (25).
    /// </summary>
    class SmtpClientUserControl : UserControl
    {
        private GroupBox SmtpGroupBox;
        private Label InfoLabel;
        private Label ServerLabel;
        private TextBox ServerTextBox;
        private CheckBox EnableSslCheckBox;
        private Label UserNameLabel;
        private TextBox UserNameTextBox;
        private Label PasswordLabel;
        private TextBox PasswordTextBox;
        private Label FromAddressLabel;
        private TextBox FromAddressTextBox;
        private Label FromNameLabel;
        private TextBox FromNameTextBox;

        /// <summary>
        /// Told on every edit whether the server and From address are filled in.
        /// </summary>
        public INPUT_STATUS in_stat = null;

        public SmtpClientUserControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SmtpGroupBox = new System.Windows.Forms.GroupBox();
            this.InfoLabel = new System.Windows.Forms.Label();
            this.ServerLabel = new System.Windows.Forms.Label();
            this.ServerTextBox = new System.Windows.Forms.TextBox();
            this.EnableSslCheckBox = new System.Windows.Forms.CheckBox();
            this.UserNameLabel = new System.Windows.Forms.Label();
            this.UserNameTextBox = new System.Windows.Forms.TextBox();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.FromAddressLabel = new System.Windows.Forms.Label();
            this.FromAddressTextBox = new System.Windows.Forms.TextBox();
            this.FromNameLabel = new System.Windows.Forms.Label();
            this.FromNameTextBox = new System.Windows.Forms.TextBox();
            this.SmtpGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // SmtpGroupBox
            // 
            this.SmtpGroupBox.Controls.Add(this.InfoLabel);
            this.SmtpGroupBox.Controls.Add(this.ServerLabel);
            this.SmtpGroupBox.Controls.Add(this.ServerTextBox);
            this.SmtpGroupBox.Controls.Add(this.EnableSslCheckBox);
            this.SmtpGroupBox.Controls.Add(this.UserNameLabel);
            this.SmtpGroupBox.Controls.Add(this.UserNameTextBox);
            this.SmtpGroupBox.Controls.Add(this.PasswordLabel);
            this.SmtpGroupBox.Controls.Add(this.PasswordTextBox);
            this.SmtpGroupBox.Controls.Add(this.FromAddressLabel);
            this.SmtpGroupBox.Controls.Add(this.FromAddressTextBox);
            this.SmtpGroupBox.Controls.Add(this.FromNameLabel);
            this.SmtpGroupBox.Controls.Add(this.FromNameTextBox);
            this.SmtpGroupBox.Location = new System.Drawing.Point(0, 10);
            this.SmtpGroupBox.Name = "SmtpGroupBox";
            this.SmtpGroupBox.Size = new System.Drawing.Size(500, 320);
            this.SmtpGroupBox.TabIndex = 0;
            this.SmtpGroupBox.TabStop = false;
            this.SmtpGroupBox.Text = "E-mail delivery (SMTP)";
            // 
            // InfoLabel
            // 
            this.InfoLabel.Location = new System.Drawing.Point(15, 25);
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.Size = new System.Drawing.Size(470, 40);
            this.InfoLabel.TabIndex = 0;
            this.InfoLabel.Text = "Received faxes are delivered as e-mail messages through this SMTP server. A port may follow the server name (server:port).";
            // 
            // ServerLabel
            // 
            this.ServerLabel.Location = new System.Drawing.Point(15, 78);
            this.ServerLabel.Name = "ServerLabel";
            this.ServerLabel.Size = new System.Drawing.Size(150, 20);
            this.ServerLabel.TabIndex = 1;
            this.ServerLabel.Text = "SMTP server:";
            // 
            // ServerTextBox
            // 
            this.ServerTextBox.Location = new System.Drawing.Point(170, 75);
            this.ServerTextBox.Name = "ServerTextBox";
            this.ServerTextBox.Size = new System.Drawing.Size(310, 24);
            this.ServerTextBox.TabIndex = 2;
            this.ServerTextBox.TextChanged += new System.EventHandler(this.input_changed);
            // 
            // EnableSslCheckBox
            // 
            this.EnableSslCheckBox.Location = new System.Drawing.Point(170, 107);
            this.EnableSslCheckBox.Name = "EnableSslCheckBox";
            this.EnableSslCheckBox.Size = new System.Drawing.Size(310, 22);
            this.EnableSslCheckBox.TabIndex = 3;
            this.EnableSslCheckBox.Text = "Use a secure connection (SSL)";
            this.EnableSslCheckBox.UseVisualStyleBackColor = true;
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Location = new System.Drawing.Point(15, 143);
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new System.Drawing.Size(150, 20);
            this.UserNameLabel.TabIndex = 4;
            this.UserNameLabel.Text = "User name:";
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.Location = new System.Drawing.Point(170, 140);
            this.UserNameTextBox.Name = "UserNameTextBox";
            this.UserNameTextBox.Size = new System.Drawing.Size(310, 24);
            this.UserNameTextBox.TabIndex = 5;
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.Location = new System.Drawing.Point(15, 178);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(150, 20);
            this.PasswordLabel.TabIndex = 6;
            this.PasswordLabel.Text = "Password:";
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new System.Drawing.Point(170, 175);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.Size = new System.Drawing.Size(310, 24);
            this.PasswordTextBox.TabIndex = 7;
            this.PasswordTextBox.UseSystemPasswordChar = true;
            // 
            // FromAddressLabel
            // 
            this.FromAddressLabel.Location = new System.Drawing.Point(15, 233);
            this.FromAddressLabel.Name = "FromAddressLabel";
            this.FromAddressLabel.Size = new System.Drawing.Size(150, 20);
            this.FromAddressLabel.TabIndex = 8;
            this.FromAddressLabel.Text = "From e-mail address:";
            // 
            // FromAddressTextBox
            // 
            this.FromAddressTextBox.Location = new System.Drawing.Point(170, 230);
            this.FromAddressTextBox.Name = "FromAddressTextBox";
            this.FromAddressTextBox.Size = new System.Drawing.Size(310, 24);
            this.FromAddressTextBox.TabIndex = 9;
            this.FromAddressTextBox.TextChanged += new System.EventHandler(this.input_changed);
            // 
            // FromNameLabel
            // 
            this.FromNameLabel.Location = new System.Drawing.Point(15, 268);
            this.FromNameLabel.Name = "FromNameLabel";
            this.FromNameLabel.Size = new System.Drawing.Size(150, 20);
            this.FromNameLabel.TabIndex = 10;
            this.FromNameLabel.Text = "From name:";
            // 
            // FromNameTextBox
            // 
            this.FromNameTextBox.Location = new System.Drawing.Point(170, 265);
            this.FromNameTextBox.Name = "FromNameTextBox";
            this.FromNameTextBox.Size = new System.Drawing.Size(310, 24);
            this.FromNameTextBox.TabIndex = 11;
            // 
            // SmtpClientUserControl
            // 
            // Laid out for Arial 9 at 8x17 like the dialogs that host it, and scaled the same way.
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SmtpGroupBox);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Name = "SmtpClientUserControl";
            this.Size = new System.Drawing.Size(528, 340);
            this.SmtpGroupBox.ResumeLayout(false);
            this.SmtpGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Stored values that are null appear as empty fields.
        /// </summary>
        public void copy_from_storage()
        {
            UM_FAX_UTILS umfu = Program.umfu;
            ServerTextBox.Text = umfu.SmtpServer ?? String.Empty;
            EnableSslCheckBox.Checked = umfu.EnableSsl;
            UserNameTextBox.Text = umfu.UserName ?? String.Empty;
            PasswordTextBox.Text = umfu.UserPassword ?? String.Empty;
            FromAddressTextBox.Text = umfu.FromAddress ?? String.Empty;
            FromNameTextBox.Text = umfu.FromName ?? String.Empty;
            // The text boxes report only a change, so the stored values are reported here.
            input_changed(null, null);
        }

        public void copy_to_storage()
        {
            UM_FAX_UTILS umfu = Program.umfu;
            // Every field except the password is trimmed before it is stored; the password is
            // stored as typed.
            umfu.SmtpServer = ServerTextBox.Text.Trim();
            umfu.EnableSsl = EnableSslCheckBox.Checked;
            umfu.UserName = UserNameTextBox.Text.Trim();
            umfu.UserPassword = PasswordTextBox.Text;
            umfu.FromAddress = FromAddressTextBox.Text.Trim();
            umfu.FromName = FromNameTextBox.Text.Trim();
        }

        private void input_changed(object sender, EventArgs e)
        {
            // A message cannot be sent without a server or a From address.
            if (in_stat != null)
            {
                // A field holding only spaces counts as empty.
                in_stat.change_status(ServerTextBox.Text.Trim().Length > 0 &&
                                      FromAddressTextBox.Text.Trim().Length > 0);
            }
        }

        /// <summary>
        /// Sends a message from the From address to itself through the server in the fields.
        /// Returns true when the server took it; otherwise shows the error and returns false.
        /// </summary>
        public bool send_test_message()
        {
            Cursor old_cursor = Cursor.Current;
            // The send blocks the UI thread, so a wait cursor is shown until it returns or fails.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // SmtpClient takes a host name only: a trailing ":port" is split off here.
                string host = ServerTextBox.Text.Trim();
                int port = 0;
                int colon = host.LastIndexOf(':');
                // Example: "mailhost:587" gives colon 8, port 587 and host "mailhost"; a suffix
                // that is not a number leaves the text whole as the host, and a port of 0 or less
                // falls back to the default after the suffix is removed.
                if (colon > 0 && Int32.TryParse(host.Substring(colon + 1), out port))
                {
                    host = host.Substring(0, colon);
                }
                // A malformed From address throws here and is reported like a failed send.
                MailAddress from = new MailAddress(FromAddressTextBox.Text.Trim(), FromNameTextBox.Text.Trim());
                // The From address is both sender and recipient, so the test needs no other
                // address.
                using (MailMessage msg = new MailMessage(from, from))
                using (SmtpClient sc = (port > 0) ? new SmtpClient(host, port) : new SmtpClient(host))
                {
                    msg.Subject = "Fax connector test message";
                    msg.Body = "This message was sent by the fax connector setup to test the e-mail settings.";
                    sc.EnableSsl = EnableSslCheckBox.Checked;
                    // Without a user name no credentials are set on the client.
                    if (UserNameTextBox.Text.Trim().Length > 0)
                    {
                        sc.Credentials = new NetworkCredential(UserNameTextBox.Text.Trim(), PasswordTextBox.Text);
                    }
                    sc.Send(msg);
                }
                return true;
            }
            catch (Exception e)
            {
                Cursor.Current = old_cursor;
                // The cause of an SmtpException is usually in its inner exceptions.
                string s = e.Message;
                // Example: "Failure sending mail." followed by the message of each inner
                // exception, one per line, down the whole chain.
                for (Exception ie = e.InnerException; ie != null; ie = ie.InnerException)
                {
                    s += "\r\n" + ie.Message;
                }
                Program.show_error(this, "Unable to send the test message:\r\n\r\n" + s);
                return false;
            }
            finally
            {
                Cursor.Current = old_cursor;
            }
        }
    }
}
