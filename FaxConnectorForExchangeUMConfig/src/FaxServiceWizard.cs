/*
 * Runs a four-page install wizard built in code. Each page is a panel at the same position, and
 * show_page shows exactly one of them. Next checks the current page and moves on, writing each
 * accepted value into shared objects: the licence key into Program.drivers_cfg, the port into
 * ipfax_cfg, and the e-mail settings into umfu's storage. The e-mail page's validity comes from
 * SmtpClientUserControl through the INPUT_STATUS.change_status callback. The install page runs the
 * NonGuiInstall steps one after another on the UI thread, pumping messages between them so the
 * progress stays visible.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalriVia
{
    /// <summary>
    /// The install wizard Main runs while WizardStatus is not Complete. Pages in order: the licence
    /// key, the IP fax (SIP) port, the e-mail delivery settings, then the four NonGuiInstall steps
    /// with their progress and result. Every setting is kept in Program.drivers_cfg and Program.umfu
    /// until the install steps save them.
    /// </summary>
    class FaxServiceWizard : Form, INPUT_STATUS
    {
        /// <summary>
        /// Page order; Next and Back move one page along it.
        /// </summary>
        internal enum WIZARD_PAGE { License, IPFaxPort, Email, Install };

        /// <summary>
        /// Holds two entries per page, the bold title and then the subtitle, read at index
        /// (int)page*2. The order must match WIZARD_PAGE: Email (2) reads indexes 4 and 5.
        /// </summary>
        private static readonly string[] page_titles = new string[] {
            "License Key", "Enter the license key of the fax connector.",
            "IP Fax Port", "Choose the UDP port on which the fax connector receives SIP calls.",
            "E-mail Delivery", "Enter the SMTP server and sender that deliver received faxes.",
            "Install", "Setup is ready to save the settings and to start the fax service." };

        /// <summary>
        /// Indexed by the install step number 0–3. Each name labels its step and is also used,
        /// lower-cased, in the failure message.
        /// </summary>
        private static readonly string[] step_names = new string[] {
            "Stop the fax service",
            "Save the settings and add the firewall exception",
            "Start the fax service",
            "Complete the setup" };

        private FillPanel TopTitlePanel;
        private Label BoldTopLabel;
        private Label NormalTopLabel;
        private Panel LicensePanel;
        private Label LicensePromptLabel;
        private TextBox LicenseTextBox;
        private Label LicenseErrorLabel;
        private PictureBox GetTrialKeyPictureBox;
        private Panel IPFaxPortPanel;
        private Label SipPortPromptLabel;
        private NumericUpDown SipPortNumericUpDown;
        private Label SipPortErrorLabel;
        private PictureBox PhoneNumberPictureBox;
        private Panel EmailPanel;
        private LinkLabel TestMessageLinkLabel;
        private Panel InstallPanel;
        /// <summary>
        /// Both arrays have four entries, one per entry in step_names.
        /// </summary>
        private Label[] StepLabels = new Label[4];
        private Label[] StepStatusLabels = new Label[4];
        private ProgressBar InstallProgressBar;
        private Label ResultLabel;
        private Button MyBackButton;
        private Button MyNextButton;
        private Button MyCancelButton;

        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, after the page panels
        /// exist.
        /// </summary>
        private SmtpClientUserControl client_uc;
        /// <summary>
        /// Null when the driver config has no IP_FAX node; the port page is then skipped.
        /// </summary>
        private IPFAX_CONFIG ipfax_cfg;
        private WIZARD_PAGE page = WIZARD_PAGE.License;
        /// <summary>
        /// The last status client_uc reported. It decides whether Next is enabled on the e-mail
        /// page and whether the test link is.
        /// </summary>
        private bool email_ok = false;
        /// <summary>
        /// Set once step_4_finalize has run; Next then reads Finish and closes the wizard.
        /// </summary>
        private bool install_done = false;

        /// <summary>
        /// Creates all four page panels hidden and in the same place. The progress bar has Maximum
        /// 4 and Step 1, so each finished step advances it one quarter.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.TopTitlePanel = new FillPanel();
            this.TopTitlePanel.Dock = DockStyle.Top;
            this.TopTitlePanel.Size = new Size(574, 64);
            this.BoldTopLabel = new_label(this.TopTitlePanel, "BoldTopLabel", 16, 12, 540, 20);
            this.BoldTopLabel.BackColor = Color.Transparent;
            this.BoldTopLabel.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.NormalTopLabel = new_label(this.TopTitlePanel, "NormalTopLabel", 30, 36, 530, 20);
            this.NormalTopLabel.BackColor = Color.Transparent;

            // licence key page
            this.LicensePanel = new_page_panel("LicensePanel");
            this.LicensePromptLabel = new_label(this.LicensePanel, "LicensePromptLabel", 10, 20, 520, 20);
            this.LicensePromptLabel.Text = "License key:";
            this.LicenseTextBox = new TextBox();
            this.LicenseTextBox.Font = new Font("Courier New", 9F);
            this.LicenseTextBox.Location = new Point(12, 44);
            this.LicenseTextBox.Size = new Size(520, 24);
            this.LicenseTextBox.Name = "LicenseTextBox";
            this.LicensePanel.Controls.Add(this.LicenseTextBox);
            this.LicenseErrorLabel = new_label(this.LicensePanel, "LicenseErrorLabel", 10, 80, 520, 44);
            this.LicenseErrorLabel.ForeColor = Color.Red;
            this.GetTrialKeyPictureBox = new PictureBox();
            this.GetTrialKeyPictureBox.Location = new Point(12, 140);
            this.GetTrialKeyPictureBox.Size = new Size(160, 40);
            this.GetTrialKeyPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.GetTrialKeyPictureBox.Cursor = Cursors.Hand;
            this.GetTrialKeyPictureBox.Image = TalriVia.Properties.Resources.GetTrialKey;
            this.GetTrialKeyPictureBox.MouseEnter += new EventHandler(this.GetTrialKeyPictureBox_MouseEnter);
            this.GetTrialKeyPictureBox.MouseLeave += new EventHandler(this.GetTrialKeyPictureBox_MouseLeave);
            this.GetTrialKeyPictureBox.Click += new EventHandler(this.GetTrialKeyPictureBox_Click);
            this.LicensePanel.Controls.Add(this.GetTrialKeyPictureBox);

            // IP fax port page
            this.IPFaxPortPanel = new_page_panel("IPFaxPortPanel");
            this.SipPortPromptLabel = new_label(this.IPFaxPortPanel, "SipPortPromptLabel", 10, 22, 120, 20);
            this.SipPortPromptLabel.Text = "SIP port (UDP):";
            this.SipPortNumericUpDown = new NumericUpDown();
            this.SipPortNumericUpDown.Name = "SipPortNumericUpDown";
            this.SipPortNumericUpDown.Location = new Point(134, 20);
            this.SipPortNumericUpDown.Size = new Size(90, 24);
            this.SipPortNumericUpDown.Minimum = 1;
            this.SipPortNumericUpDown.Maximum = 65535;
            this.IPFaxPortPanel.Controls.Add(this.SipPortNumericUpDown);
            this.SipPortErrorLabel = new_label(this.IPFaxPortPanel, "SipPortErrorLabel", 10, 60, 370, 60);
            this.SipPortErrorLabel.ForeColor = Color.Red;
            this.PhoneNumberPictureBox = new PictureBox();
            this.PhoneNumberPictureBox.Location = new Point(400, 12);
            this.PhoneNumberPictureBox.Size = new Size(128, 128);
            this.PhoneNumberPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.PhoneNumberPictureBox.Image = TalriVia.Properties.Resources.PhoneNumberPictureBox_Image;
            this.IPFaxPortPanel.Controls.Add(this.PhoneNumberPictureBox);

            // e-mail page
            this.EmailPanel = new_page_panel("EmailPanel");
            this.TestMessageLinkLabel = new LinkLabel();
            this.TestMessageLinkLabel.AutoSize = true;
            this.TestMessageLinkLabel.Font = new Font("Arial", 7.8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TestMessageLinkLabel.Location = new Point(21, 360);
            this.TestMessageLinkLabel.Text = "Send test e-mail message to From e-mail address";
            this.TestMessageLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.TestMessageLinkLabel_LinkClicked);
            this.EmailPanel.Controls.Add(this.TestMessageLinkLabel);

            // install page
            this.InstallPanel = new_page_panel("InstallPanel");
            for (int i = 0; i < 4; ++i)
            {
                this.StepLabels[i] = new_label(this.InstallPanel, "StepLabel" + i, 30, 24 + 30 * i, 340, 20);
                this.StepLabels[i].Text = step_names[i];
                this.StepStatusLabels[i] = new_label(this.InstallPanel, "StepStatusLabel" + i, 380, 24 + 30 * i, 150, 20);
            }
            this.InstallProgressBar = new ProgressBar();
            this.InstallProgressBar.Name = "InstallProgressBar";
            this.InstallProgressBar.Location = new Point(30, 150);
            this.InstallProgressBar.Size = new Size(490, 20);
            this.InstallProgressBar.Maximum = 4;
            this.InstallProgressBar.Step = 1;
            this.InstallPanel.Controls.Add(this.InstallProgressBar);
            this.ResultLabel = new_label(this.InstallPanel, "ResultLabel", 30, 186, 490, 200);

            this.MyBackButton = new_button("MyBackButton", "< Back", 290, new EventHandler(this.MyBackButton_Click));
            this.MyNextButton = new_button("MyNextButton", "Next >", 384, new EventHandler(this.MyNextButton_Click));
            this.MyCancelButton = new_button("MyCancelButton", "Cancel", 478, new EventHandler(this.MyCancelButton_Click));
            this.Controls.Add(this.TopTitlePanel);

            this.AcceptButton = this.MyNextButton;
            this.CancelButton = this.MyCancelButton;
            this.ClientSize = new Size(574, 532);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FaxServiceWizard";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        private Label new_label(Control parent, string name, int x, int y, int width, int height)
        {
            Label l = new Label();
            l.Name = name;
            l.Location = new Point(x, y);
            l.Size = new Size(width, height);
            parent.Controls.Add(l);
            return l;
        }

        /// <summary>
        /// Every page is 550×406 at (12,76), just below the 64-pixel title panel. Each starts
        /// hidden until show_page makes it visible.
        /// </summary>
        private Panel new_page_panel(string name)
        {
            Panel p = new Panel();
            p.Name = name;
            p.Location = new Point(12, 76);
            p.Size = new Size(550, 406);
            p.Visible = false;
            this.Controls.Add(p);
            return p;
        }

        /// <summary>
        /// All buttons sit on one row at y 496, below the page panels, which end at 76+406=482.
        /// </summary>
        private Button new_button(string name, string text, int x, EventHandler click)
        {
            Button b = new Button();
            b.Name = name;
            b.Location = new Point(x, 496);
            b.Size = new Size(85, 25);
            b.Text = text;
            b.UseCompatibleTextRendering = true;
            b.UseVisualStyleBackColor = true;
            b.Click += click;
            this.Controls.Add(b);
            return b;
        }

        public FaxServiceWizard()
        {
            InitializeComponent();
            Text = Program.umfu.cfg_fax_driver_friendly_name + " Setup";
            Icon = TalriVia.Properties.Resources.FaxMachine;

            // A key already in the driver settings (a repeated install) is offered again.
            LicenseTextBox.Text = Program.drivers_cfg.license_key;

            ipfax_cfg = IPFAX_CONFIG.new_IPFAX_CONFIG(Program.drivers_cfg);
            // For example, a stored port of 0 is shown as 1 and 70000 as 65535. The shown value
            // goes into ipfax_cfg only when Next accepts it.
            if (ipfax_cfg != null)
            {
                // The control's range is 1-65535, so a stored value outside it is brought in.
                SipPortNumericUpDown.Value = Math.Max(1, Math.Min(65535, ipfax_cfg.sip_port_number));
            }

            // As in FaxProperties: the settings control reports its input state to this form.
            client_uc = new SmtpClientUserControl();
            client_uc.Name = "client_uc";
            client_uc.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            client_uc.Location = new Point(10, 0);
            client_uc.Margin = new Padding(0);
            client_uc.Size = new Size(528, 350);
            client_uc.TabIndex = 0;
            EmailPanel.Controls.Add(client_uc);
            // in_stat is set before copy_from_storage, so any status the control reports while
            // loading the stored settings reaches change_status.
            client_uc.in_stat = this;
            client_uc.copy_from_storage();

            show_page(WIZARD_PAGE.License);
        }

        /// <summary>
        /// Shows one page and sets the buttons for it. Next is enabled on the e-mail page only while
        /// the settings control reports usable input.
        /// </summary>
        internal void show_page(WIZARD_PAGE p)
        {
            page = p;
            LicensePanel.Visible = (p == WIZARD_PAGE.License);
            IPFaxPortPanel.Visible = (p == WIZARD_PAGE.IPFaxPort);
            EmailPanel.Visible = (p == WIZARD_PAGE.Email);
            InstallPanel.Visible = (p == WIZARD_PAGE.Install);
            BoldTopLabel.Text = page_titles[(int)p * 2];
            NormalTopLabel.Text = page_titles[(int)p * 2 + 1];
            // Back is disabled only on the first page. show_page always puts back "Next >" or
            // "Install", and only run_install sets "Finish".
            MyBackButton.Enabled = (p != WIZARD_PAGE.License);
            MyNextButton.Text = (p == WIZARD_PAGE.Install) ? "Install" : "Next >";
            // For example, with email_ok false Next is disabled only on the e-mail page; every
            // other page leaves it enabled.
            MyNextButton.Enabled = (p != WIZARD_PAGE.Email || email_ok);
            TestMessageLinkLabel.Enabled = email_ok;
        }

        private void MyNextButton_Click(object sender, EventArgs e)
        {
            switch (page)
            {
                case WIZARD_PAGE.License:
                    if (accept_license_key())
                    {
                        // Without an IP_FAX node the port page is skipped and the wizard goes
                        // straight to e-mail.
                        show_page(ipfax_cfg != null ? WIZARD_PAGE.IPFaxPort : WIZARD_PAGE.Email);
                    }
                    break;
                case WIZARD_PAGE.IPFaxPort:
                    if (accept_sip_port())
                    {
                        show_page(WIZARD_PAGE.Email);
                    }
                    break;
                case WIZARD_PAGE.Email:
                    // Kept in umfu's node; save_configs writes it in the install's step 2.
                    client_uc.copy_to_storage();
                    show_page(WIZARD_PAGE.Install);
                    break;
                case WIZARD_PAGE.Install:
                    // After a successful install, Next has become Finish and only closes the
                    // wizard; before that, it runs or retries the install.
                    if (install_done)
                    {
                        Close();
                    }
                    else
                    {
                        run_install();
                    }
                    break;
            }
        }

        private void MyBackButton_Click(object sender, EventArgs e)
        {
            // Mirrors the forward skip: when there is no port page, Back from e-mail returns to
            // the licence page.
            if (page == WIZARD_PAGE.Email && ipfax_cfg == null)
            {
                show_page(WIZARD_PAGE.License);
            }
            else if (page != WIZARD_PAGE.License)
            {
                // Relies on the WIZARD_PAGE order, since page - 1 is the previous enum value.
                show_page(page - 1);
            }
        }

        private void MyCancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The licence check: the key must pass Program.validate_key before any later page opens.
        /// An empty or refused key keeps the licence page with validate_key_err's message, and the
        /// driver settings keep their key.
        /// </summary>
        private bool accept_license_key()
        {
            // The trimmed key is both the one checked and the one stored, so surrounding spaces
            // never reach the settings.
            string key = LicenseTextBox.Text.Trim();
            Program.ValidateKey vk = Program.validate_key(key);
            if (vk != Program.ValidateKey.Valid)
            {
                LicenseErrorLabel.Text = Program.validate_key_err(vk);
                LicenseTextBox.Focus();
                return false;
            }
            LicenseErrorLabel.Text = String.Empty;
            // The driver settings change only when the key is Valid.
            Program.drivers_cfg.license_key = key;
            return true;
        }

        /// <summary>
        /// A port that cannot be bound on the SIP address counts as in use and is refused.
        /// </summary>
        private bool accept_sip_port()
        {
            // The control's range of 1–65535 makes this conversion from decimal lossless.
            int port_number = (int)SipPortNumericUpDown.Value;
            string ip_addr = ipfax_cfg.sip_local_ip_address;
            if (IPFAX_CONFIG.is_udp_port_used(ip_addr, port_number))
            {
                SipPortErrorLabel.Text = String.Format("UDP port {0} is in use on {1}.\r\nPlease choose another port.", port_number, ip_addr);
                SipPortNumericUpDown.Focus();
                return false;
            }
            SipPortErrorLabel.Text = String.Empty;
            // The port is stored only after it passes the in-use check.
            ipfax_cfg.sip_port_number = port_number;
            return true;
        }

        /// <summary>
        /// Runs the four NonGuiInstall steps in order on this thread, showing each step's state.
        /// A step that throws ends the run before step_4_finalize, so WizardStatus stays unset and
        /// Install can be tried again. A start failure (step 3) is returned, not thrown: the
        /// settings are saved by then and the main window reports the service state, so it is
        /// shown and the setup is still finalized.
        /// </summary>
        private void run_install()
        {
            NonGuiInstall ngi = new NonGuiInstall();
            Exception start_error = null;
            int step = 0;
            // All buttons stay disabled while the steps run, so the clicks that DoEvents processes
            // cannot press Back, Cancel or Install again mid-run.
            MyBackButton.Enabled = MyNextButton.Enabled = MyCancelButton.Enabled = false;
            Application.UseWaitCursor = true;
            // The progress, result and step labels are reset so a retry after a failure starts
            // from a clean page.
            InstallProgressBar.Value = 0;
            ResultLabel.Text = String.Empty;
            for (int i = 0; i < 4; ++i)
            {
                StepStatusLabels[i].Text = String.Empty;
            }
            try
            {
                // step always holds the index of the step running, so the catch block marks the
                // step that threw and names it.
                begin_step(step = 0);
                ngi.step_1_stop_service();
                end_step(step, null);
                begin_step(++step);
                ngi.step_2_save_config();
                end_step(step, null);
                begin_step(++step);
                start_error = ngi.step_3_start_service();
                end_step(step, start_error);
                begin_step(++step);
                ngi.step_4_finalize();
                end_step(step, null);
                // install_done is set only after step_4_finalize returns without throwing.
                install_done = true;
                ResultLabel.Text = (start_error == null)
                    ? "Setup is complete."
                    : "Setup is complete, but the fax service did not start:\r\n\r\n" + start_error.Message;
            }
            catch (Exception e)
            {
                // A failed step also advances the bar. For example, a throw in step 2 (index 1)
                // leaves the bar at 2 of 4.
                end_step(step, e);
                // For example, a failure in step 2 reads "Setup could not save the settings and
                // add the firewall exception:" followed by the exception message.
                ResultLabel.Text = "Setup could not " + step_names[step].ToLower() + ":\r\n\r\n" + e.Message;
            }
            finally
            {
                Application.UseWaitCursor = false;
            }
            // After success, Finish is the only enabled button. After a failure, Install, Back and
            // Cancel are enabled again.
            MyNextButton.Text = install_done ? "Finish" : "Install";
            MyNextButton.Enabled = true;
            MyBackButton.Enabled = MyCancelButton.Enabled = !install_done;
        }

        private void begin_step(int step)
        {
            StepStatusLabels[step].Text = "Running...";
            // Lets the page paint before the step blocks this thread.
            Application.DoEvents();
        }

        private void end_step(int step, Exception e)
        {
            StepStatusLabels[step].Text = (e == null) ? "Done" : "Failed";
            // The bar advances whether the step succeeded or failed.
            InstallProgressBar.PerformStep();
            Application.DoEvents();
        }

        /// <summary>
        /// Called by client_uc whenever its input changes. Next is updated here only on the e-mail
        /// page; on other pages, show_page reads email_ok when the e-mail page is next shown.
        /// </summary>
        void INPUT_STATUS.change_status(bool is_ok)
        {
            email_ok = is_ok;
            TestMessageLinkLabel.Enabled = is_ok;
            if (page == WIZARD_PAGE.Email)
            {
                MyNextButton.Enabled = is_ok;
            }
        }

        private void TestMessageLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Disabled first so a second click cannot start another send while messages are
            // pumped.
            TestMessageLinkLabel.Enabled = false;
            // Lets the disabled state paint before the send blocks the UI thread.
            Application.DoEvents();
            // Nothing is shown here when the send returns false.
            if (client_uc.send_test_message())
            {
                MessageBox.Show(this, "The message was submitted successfully.\r\n\r\nPlease verify that the message was delivered.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // Re-enabled from the current email_ok, which may have changed while the send was
            // running.
            TestMessageLinkLabel.Enabled = email_ok;
        }

        private void GetTrialKeyPictureBox_MouseEnter(object sender, EventArgs e)
        {
            GetTrialKeyPictureBox.Image = TalriVia.Properties.Resources.GetTrialKey_hover;
        }

        private void GetTrialKeyPictureBox_MouseLeave(object sender, EventArgs e)
        {
            GetTrialKeyPictureBox.Image = TalriVia.Properties.Resources.GetTrialKey;
        }

        /// <summary>
        /// Opens the product web site, where a trial key is requested; no key is made here.
        /// </summary>
        private void GetTrialKeyPictureBox_Click(object sender, EventArgs e)
        {
            Program.launch_url(Program.strings[FaxConnectorForExchangeUM_Strings.URL_MAIN]);
        }
    }
}
