/*
 * Gathers the sender's name, e-mail and company plus a list of folders, registry keys, files and
 * an optional message, then drives an Inspection through a fixed sequence of create, scan,
 * finalize and upload calls and shows the text that comes back. The INSPECTION_DATA in id is
 * seeded by the constructor, can be edited through the Options dialog, and is read once per Start
 * click by run_inspection. Registry keys go into the scan log through write_reg_key, which splits
 * off the root with prep_reg_path and walks the tree with write_reg_values. Cancel and closing
 * during a run only set Inspection.close_requested, which the loops check between items; a close
 * asked for that way is carried out by StartButton_Click once the run returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TalriVia
{
    /// <summary>
    /// Collects the sender's details and the inspection options, then builds the diagnostics zip
    /// with Inspection and uploads it to the support site (PROGRAM_CONFIG.UploadUrl).
    /// </summary>
    internal class InspectionWizard : Form
    {
        private Label IntroLabel;

        private Label NameLabel;

        private TextBox NameTextBox;

        private Label EmailLabel;

        private TextBox EmailTextBox;

        private Label CompanyLabel;

        private TextBox CompanyTextBox;

        private Label OptionsLabel;

        private Button OptionsButton;

        private UploadProgressUserControl ProgressControl;

        private TextBox ResultTextBox;

        private Button StartButton;

        private Button MyCancelButton;

        /// <summary>
        /// The same object is handed to InspectionOptions, and run_inspection reads its dirs,
        /// reg_keys, files and message from it, so whatever it holds when Start is clicked is what
        /// gets collected.
        /// </summary>
        private INSPECTION_DATA id = new INSPECTION_DATA();

        /// <summary>
        /// True only between the two set_running calls in StartButton_Click; while it is set,
        /// Cancel and closing the form ask the run to stop instead of closing.
        /// </summary>
        private bool running = false;

        /// <summary>
        /// Set when the form was closed during a run; StartButton_Click closes the wizard after the
        /// run, because the close itself was refused at that moment.
        /// </summary>
        private bool close_when_done = false;

        private void InitializeComponent()
        {
            this.IntroLabel = new Label();
            this.NameLabel = new Label();
            this.NameTextBox = new TextBox();
            this.EmailLabel = new Label();
            this.EmailTextBox = new TextBox();
            this.CompanyLabel = new Label();
            this.CompanyTextBox = new TextBox();
            this.OptionsLabel = new Label();
            this.OptionsButton = new Button();
            this.ProgressControl = new UploadProgressUserControl();
            this.ResultTextBox = new TextBox();
            this.StartButton = new Button();
            this.MyCancelButton = new Button();
            base.SuspendLayout();
            this.IntroLabel.Location = new Point(12, 12);
            this.IntroLabel.Name = "IntroLabel";
            this.IntroLabel.Size = new Size(456, 56);
            this.IntroLabel.TabIndex = 0;
            this.IntroLabel.Text = "The Inspection Wizard collects the details of this server and of the fax connector into a zip file in the log folder and uploads it to our support department.";
            this.NameLabel.Location = new Point(12, 75);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new Size(110, 20);
            this.NameLabel.TabIndex = 1;
            this.NameLabel.Text = "Your name:";
            this.NameTextBox.Location = new Point(130, 72);
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.Size = new Size(338, 23);
            this.NameTextBox.TabIndex = 2;
            this.EmailLabel.Location = new Point(12, 105);
            this.EmailLabel.Name = "EmailLabel";
            this.EmailLabel.Size = new Size(110, 20);
            this.EmailLabel.TabIndex = 3;
            this.EmailLabel.Text = "E-mail address:";
            this.EmailTextBox.Location = new Point(130, 102);
            this.EmailTextBox.Name = "EmailTextBox";
            this.EmailTextBox.Size = new Size(338, 23);
            this.EmailTextBox.TabIndex = 4;
            this.CompanyLabel.Location = new Point(12, 135);
            this.CompanyLabel.Name = "CompanyLabel";
            this.CompanyLabel.Size = new Size(110, 20);
            this.CompanyLabel.TabIndex = 5;
            this.CompanyLabel.Text = "Company:";
            this.CompanyTextBox.Location = new Point(130, 132);
            this.CompanyTextBox.Name = "CompanyTextBox";
            this.CompanyTextBox.Size = new Size(338, 23);
            this.CompanyTextBox.TabIndex = 6;
            this.OptionsLabel.Location = new Point(12, 170);
            this.OptionsLabel.Name = "OptionsLabel";
            this.OptionsLabel.Size = new Size(350, 34);
            this.OptionsLabel.TabIndex = 7;
            this.OptionsLabel.Text = "Add a message, files, folders or registry keys with Options...";
            this.OptionsButton.Location = new Point(380, 172);
            this.OptionsButton.Name = "OptionsButton";
            this.OptionsButton.Size = new Size(88, 23);
            this.OptionsButton.TabIndex = 8;
            this.OptionsButton.Text = "Options...";
            this.OptionsButton.UseCompatibleTextRendering = true;
            this.OptionsButton.Click += this.OptionsButton_Click;
            this.ProgressControl.Location = new Point(20, 210);
            this.ProgressControl.Name = "ProgressControl";
            this.ProgressControl.TabIndex = 9;
            this.ProgressControl.Visible = false;
            this.ResultTextBox.Location = new Point(12, 266);
            this.ResultTextBox.Multiline = true;
            this.ResultTextBox.Name = "ResultTextBox";
            this.ResultTextBox.ReadOnly = true;
            this.ResultTextBox.ScrollBars = ScrollBars.Vertical;
            this.ResultTextBox.Size = new Size(456, 86);
            this.ResultTextBox.TabIndex = 10;
            this.ResultTextBox.Visible = false;
            this.StartButton.Location = new Point(287, 365);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new Size(88, 23);
            this.StartButton.TabIndex = 11;
            this.StartButton.Text = "Start";
            this.StartButton.UseCompatibleTextRendering = true;
            this.StartButton.Click += this.StartButton_Click;
            this.MyCancelButton.Location = new Point(380, 365);
            this.MyCancelButton.Name = "MyCancelButton";
            this.MyCancelButton.Size = new Size(88, 23);
            this.MyCancelButton.TabIndex = 12;
            this.MyCancelButton.Text = "Cancel";
            this.MyCancelButton.UseCompatibleTextRendering = true;
            this.MyCancelButton.Click += this.MyCancelButton_Click;
            base.AutoScaleDimensions = new SizeF(8f, 17f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(480, 400);
            base.Controls.Add(this.IntroLabel);
            base.Controls.Add(this.NameLabel);
            base.Controls.Add(this.NameTextBox);
            base.Controls.Add(this.EmailLabel);
            base.Controls.Add(this.EmailTextBox);
            base.Controls.Add(this.CompanyLabel);
            base.Controls.Add(this.CompanyTextBox);
            base.Controls.Add(this.OptionsLabel);
            base.Controls.Add(this.OptionsButton);
            base.Controls.Add(this.ProgressControl);
            base.Controls.Add(this.ResultTextBox);
            base.Controls.Add(this.StartButton);
            base.Controls.Add(this.MyCancelButton);
            base.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "InspectionWizard";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Inspection Wizard";
            base.FormClosing += this.InspectionWizard_FormClosing;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Starts with the sender kept from the last run, the install folder (and the log folder
        /// when it lies elsewhere) and the product's registry key.
        /// </summary>
        public InspectionWizard()
        {
            this.InitializeComponent();
            this.NameTextBox.Text = Program.program_cfg.UploadName;
            this.EmailTextBox.Text = Program.program_cfg.UploadEmail;
            this.CompanyTextBox.Text = Program.program_cfg.UploadCompany;
            this.id.dirs.Add(Application.StartupPath);
            string log_path = Path.GetFullPath(Program.umfu.cfg_log_path);
            // The prefix test ignores case, so a log folder whose full path begins with the
            // install folder's path is not added a second time.
            if (!log_path.ToUpper().StartsWith(Application.StartupPath.ToUpper()))
            {
                this.id.dirs.Add(log_path);
            }
            string hklm_root = Program.get_HKLM_reg_root();
            // When no product key root is known, the list of registry keys starts out empty.
            if (hklm_root != null)
            {
                this.id.reg_keys.Add("HKEY_LOCAL_MACHINE\\" + hklm_root);
            }
        }

        /// <summary>
        /// Returns the root key named at the start of reg_path and leaves reg_path as the path below
        /// it ("" for the root itself); returns null, leaving reg_path as given, when it does not
        /// start with one of the five standard root keys.
        /// </summary>
        internal static RegistryKey prep_reg_path(ref string reg_path)
        {
            // Example: "HKEY_CURRENT_USER\Software\X\" gives sep 17 and root_name
            // "HKEY_CURRENT_USER", and reg_path becomes "Software\X" with the trailing backslash
            // trimmed; "hklm\Software" returns null because only the full root names match.
            string path = reg_path.Trim();
            int sep = path.IndexOf('\\');
            string root_name = (sep < 0 ? path : path.Substring(0, sep)).ToUpper();
            RegistryKey root;
            switch (root_name)
            {
                case "HKEY_LOCAL_MACHINE":
                    root = Registry.LocalMachine;
                    break;
                case "HKEY_CURRENT_USER":
                    root = Registry.CurrentUser;
                    break;
                case "HKEY_CLASSES_ROOT":
                    root = Registry.ClassesRoot;
                    break;
                case "HKEY_USERS":
                    root = Registry.Users;
                    break;
                case "HKEY_CURRENT_CONFIG":
                    root = Registry.CurrentConfig;
                    break;
                default:
                    return null;
            }
            // The caller opens the root itself when this leaves an empty path.
            reg_path = sep < 0 ? string.Empty : path.Substring(sep + 1).Trim('\\');
            return root;
        }

        private void OptionsButton_Click(object sender, EventArgs e)
        {
            using (InspectionOptions io = new InspectionOptions(this.id))
            {
                io.ShowDialog(this);
            }
        }

        /// <summary>
        /// Keeps the sender for next time, runs the inspection and shows the outcome.
        /// </summary>
        private void StartButton_Click(object sender, EventArgs e)
        {
            Program.program_cfg.UploadName = this.NameTextBox.Text.Trim();
            Program.program_cfg.UploadEmail = this.EmailTextBox.Text.Trim();
            Program.program_cfg.UploadCompany = this.CompanyTextBox.Text.Trim();
            // A failure to save is only reported; the inspection still runs with the values just
            // entered.
            try
            {
                Program.save_configs(Program.SAVE_CONFIG_FLAGS.Program);
            }
            catch (Exception ex)
            {
                Program.show_error(this, "Unable to save the sender details:\r\n\r\n" + ex.Message);
            }
            Inspection.SENDER_INFO si = new Inspection.SENDER_INFO();
            si.from_name = Program.program_cfg.UploadName;
            si.email_address = Program.program_cfg.UploadEmail;
            si.company_name = Program.program_cfg.UploadCompany;

            this.set_running(true);
            // The old result is hidden while the new run is in progress.
            this.ResultTextBox.Visible = false;
            this.ResultTextBox.Text = this.run_inspection(ref si);
            this.ResultTextBox.Visible = true;
            this.set_running(false);
            // The close requested in InspectionWizard_FormClosing happens only here, after
            // set_running(false), so the form is never closed in the middle of a run.
            if (this.close_when_done)
            {
                base.Close();
            }
        }

        private void set_running(bool run)
        {
            this.running = run;
            // Locks the sender fields, Options and Start during a run, so id and the sender cannot
            // change and a second run cannot start; after the first run the second button reads
            // "Close".
            this.NameTextBox.Enabled = this.EmailTextBox.Enabled = this.CompanyTextBox.Enabled = !run;
            this.OptionsButton.Enabled = this.StartButton.Enabled = !run;
            this.MyCancelButton.Text = run ? "Cancel" : "Close";
        }

        /// <summary>
        /// Runs the steps in the order Inspection requires and returns the text to show: the support
        /// site's answer, or why there is none. Each step is one progress tick; the upload adds
        /// four.
        /// </summary>
        private string run_inspection(ref Inspection.SENDER_INFO si)
        {
            Inspection insp = new Inspection(this.ProgressControl);
            // One tick for the system info, one per folder and per key, three for files, message
            // and finalize, and four for the upload; with 2 folders and 1 key that gives 1+2+1+3+4
            // = 11.
            int steps = 1 + this.id.dirs.Count + this.id.reg_keys.Count + 3 + 4;
            this.ProgressControl.progressBar1.Value = 0;
            if (!insp.create(ref si, steps))
            {
                return "The inspection file could not be created.";
            }
            insp.scan_system_info();
            // Every step below advances the bar by one tick, whether or not it added anything.
            insp.perform_progress_step(0);
            foreach (string dir in this.id.dirs)
            {
                insp.scan_directory(dir);
                insp.perform_progress_step(0);
            }
            if (this.id.reg_keys.Count > 0)
            {
                insp.set_progress_txt("Adding registry keys...");
            }
            foreach (string reg_key in this.id.reg_keys)
            {
                // A cancel skips the remaining keys and the files and message, but finalize still
                // runs, so the zip is written before the canceled text is returned.
                if (Inspection.close_requested) break;
                write_reg_key(insp, reg_key);
                insp.perform_progress_step(0);
            }
            if (!Inspection.close_requested)
            {
                insp.add_upload_files(this.id.files);
                insp.perform_progress_step(0);
                // The message is added only when its plain text is not blank, and the RTF form is
                // what goes into the zip.
                if (this.id.msg_txt.Trim().Length > 0)
                {
                    insp.add_message(this.id.msg_rtf);
                }
                insp.perform_progress_step(0);
            }
            insp.set_progress_txt("Writing " + Path.GetFileName(insp.full_output_file_name) + "...");
            insp.finalize();
            insp.perform_progress_step(0);
            // A canceled run is never uploaded.
            if (Inspection.close_requested)
            {
                insp.set_progress_txt("Canceled");
                return "The inspection was canceled.";
            }
            string result_text;
            insp.upload(Program.program_cfg.UploadUrl, out result_text);
            insp.set_progress_txt("Done");
            return result_text;
        }

        /// <summary>
        /// Writes the key, its values and all keys below it to the scan log in the layout of a
        /// registry export.
        /// </summary>
        private static void write_reg_key(Inspection insp, string reg_key)
        {
            insp.add_line_to_scan_log("\r\nRegistry: \"" + reg_key + "\"");
            string path = reg_key;
            RegistryKey root = prep_reg_path(ref path);
            if (root == null)
            {
                insp.add_line_to_scan_log("  not under a standard root key");
                return;
            }
            RegistryKey key = null;
            try
            {
                // An empty path lists the whole root key; any other path that cannot be opened is
                // logged as not found.
                key = path.Length == 0 ? root : Utils.RegOpenSubKey(root, path);
                if (key == null)
                {
                    insp.add_line_to_scan_log("  key not found");
                    return;
                }
                write_reg_values(insp, key);
            }
            catch (Exception ex)
            {
                // An exception here, including one from deep in a subtree, stops the rest of this
                // key, and only its message reaches the log.
                insp.add_line_to_scan_log("  " + ex.Message);
            }
            // Roots are the shared static Registry keys, so only a key opened here is closed.
            if (key != null && key != root)
            {
                key.Close();
            }
        }

        private static void write_reg_values(Inspection insp, RegistryKey key)
        {
            insp.add_line_to_scan_log("[" + key.Name + "]");
            foreach (string name in key.GetValueNames())
            {
                // The unnamed default value is written as @=, the others as their quoted name.
                string line = name.Length == 0 ? "@=" : "\"" + name + "\"=";
                // Expandable strings are kept as stored, with their %NAME% references unexpanded.
                object val = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                switch (key.GetValueKind(name))
                {
                    case RegistryValueKind.DWord:
                        // Example: 255 gives dword:000000ff, and -1 gives dword:ffffffff because
                        // the int is formatted as its raw hex bits.
                        line += "dword:" + ((int)val).ToString("x8");
                        break;
                    case RegistryValueKind.QWord:
                        line += "qword:" + ((long)val).ToString("x16");
                        break;
                    case RegistryValueKind.Binary:
                        // Example: bytes 0x01 and 0xAB become "01-AB" and then hex:01,ab.
                        line += "hex:" + BitConverter.ToString((byte[])val).Replace('-', ',').ToLower();
                        break;
                    case RegistryValueKind.MultiString:
                        line += "multi:\"" + string.Join("\",\"", (string[])val) + "\"";
                        break;
                    default:
                        // Plain and expandable strings and any other kind are written as their
                        // quoted text; a missing value gives "".
                        line += "\"" + val + "\"";
                        break;
                }
                insp.add_line_to_scan_log(line);
            }
            foreach (string sub_name in key.GetSubKeyNames())
            {
                // Subkeys are written depth first, each after a blank line, and a cancel stops the
                // walk before the next one.
                if (Inspection.close_requested) return;
                using (RegistryKey sub_key = key.OpenSubKey(sub_name))
                {
                    // A subkey that disappears between listing and opening is skipped.
                    if (sub_key != null)
                    {
                        insp.add_line_to_scan_log(string.Empty);
                        write_reg_values(insp, sub_key);
                    }
                }
            }
        }

        /// <summary>
        /// While running, Cancel asks the inspection to stop; otherwise it closes the wizard.
        /// </summary>
        private void MyCancelButton_Click(object sender, EventArgs e)
        {
            if (this.running)
            {
                Inspection.close_requested = true;
            }
            else
            {
                base.Close();
            }
        }

        /// <summary>
        /// Closing during a run cancels it; the wizard closes once the run has stopped.
        /// </summary>
        private void InspectionWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.running)
            {
                Inspection.close_requested = true;
                this.close_when_done = true;
                e.Cancel = true;
            }
        }
    }
}
