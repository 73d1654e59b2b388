/*
 * Shows recent fax activity read in batches from the fax log and lets the user open the properties
 * dialog, the inspection wizard, help and about boxes. Once the window is shown, LogUpdateTimer
 * polls the log every 3000 ms through lf, using the same lc each time. New records go into
 * log_record_cache, which keeps the newest 2000, and are added to LogListView if they pass the
 * selected log level. Changing the level or the list direction clears the list and rebuilds it
 * from the cache. Auto-scroll stays on until the user turns it off or keyboard navigation moves
 * the list's top row.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Text;
using LoaderNET;

namespace TalriVia
{
	internal partial class FaxConnectorForExchangeUMConfig : Form
	{
        /// <summary>
        /// The first three values are used directly as ImageIndex into LogImageList, and the last
        /// two pick the auto-scroll button image, so the order must match the key order set on
        /// LogImageList (LogMsg, check, excl_red, AutoscrollOn, AutoscrollOff).
        /// </summary>
        private enum LOG_IMAGE { Normal, Success, Error, AutoscrollOn, AutoscrollOff };
        private const string Message_str = "Message";

        /// <summary>
        /// The same lc instance is passed to every read_log_records call made by this form.
        /// </summary>
        UM_FAX_LOG_FILE lf = new UM_FAX_LOG_FILE(Program.umfu.cfg_log_path, Program.umfu.cfg_log_name);
        UM_FAX_LOG_CONTINUE lc = new UM_FAX_LOG_CONTINUE();
        /// <summary>
        /// Holds up to 2000 records in arrival order, including ones hidden by the current level,
        /// so raising the level and redrawing can bring them back.
        /// </summary>
        LinkedList<UM_FAX_LOG_RECORD> log_record_cache = new LinkedList<UM_FAX_LOG_RECORD>();
        bool log_show_new_on_top = Program.umfu.cfg_Vista_or_above;
        bool log_autoscroll;
        Utils.LogLevels log_level_selected = Utils.LogLevels.Brief;
        private CMD_LINE cl;    // Command line options if any were present.

		public FaxConnectorForExchangeUMConfig(ref CMD_LINE cl)
		{
            this.cl = cl;
			InitializeComponent();

            TopTitlePanel.draw_for_main_program = true;
            Text = Program.strings[FaxConnectorForExchangeUM_Strings.MAIN_WINDOW_TITLE];
            MSFaxPlugInServicePromptLabel.Text = Program.strings[FaxConnectorForExchangeUM_Strings.SERVICE];
            
            BoldTopLabel.Text = Program.strings[FaxConnectorForExchangeUM_Strings.TOP_PANEL_BOLD_STRING];
            NormalTopLabel.Text = Program.strings[FaxConnectorForExchangeUM_Strings.TOP_PANEL_NORMAL_STRING];
            BannerPictureBox.Image = Program.get_resource_bitmap(FaxConnectorForExchangeUM_Bitmaps.MAIN_WINDOW_BANNER);
            // The handler ignores its arguments; calling it here places the banner as soon as its
            // image is set.
            TopTitlePanel_Resize(null, null);

			Icon = TalriVia.Properties.Resources.FaxMachine;

            using (Graphics g = CreateGraphics())
            {
                // Sizes the Time column to a sample date formatted with the current culture, plus
                // 18 pixels, so the column fits the local date format.
                LogListView.Columns[0].Width = (int)Math.Ceiling(g.MeasureString(new DateTime(2000, 12, 12, 12, 12, 12).ToString(), LogListView.Font).Width) + 18;
            }

            // These tags are read back in common_log_level_MenuItem_Click to set
            // log_level_selected.
            BriefMenuItem.Tag = Utils.LogLevels.Brief;
            DebugMenuItem.Tag = Utils.LogLevels.Debug;

            LogListView.fax_svc_cfg = this;

            // set_autoscroll sets both the flag and the button image, so it is used here rather
            // than assigning log_autoscroll.
            set_autoscroll(true);
            set_list_direction_image();

            if (Program.umfu.cfg_Vista_or_above)
            {
                DiagnosticsMenuItem.DisplayStyle = PropertiesMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            }
        }

        private void PropertiesButton_Click(object sender, System.EventArgs e)
        {
            // When elevation is needed, the argument is stored in Program.exit_runas_args and the
            // form closes instead of opening the dialog.
            if (Program.is_elevation_required())
            {
                Program.exit_runas_args = "/raprops";
                Close();
                return;
            }

			using (FaxProperties fp = new FaxProperties())
			{
                fp.ShowDialog(this);
			}

            // The status is read again after the dialog closes.
            update_service_status_display();
        }

        private void update_service_status_display()
        {
            if (Program.setup_mode == SETUP_MODE.IPFax)
            {
                // The assignment makes the error link's visibility follow
                // LDR_UTIL.is_with_error(); outside IPFax mode neither status label is changed
                // here.
                if ((ShowErrorLinkLabel.Visible = LDR_UTIL.is_with_error()))
                {
                    MSFaxPlugInServiceLabel.BackColor = Color.Yellow;
                    MSFaxPlugInServiceLabel.Text = Program.strings[FaxConnectorForExchangeUM_Strings.ERROR_ENCOUNTERED];
                }
                else
                {
                    MSFaxPlugInServiceLabel.BackColor = Control.DefaultBackColor;
                    MSFaxPlugInServiceLabel.Text = Program.umfu.get_service_status(Program.get_service_name());
                }
            }
        }

        private void ShowErrorLinkLabel_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show(this, Program.strings[FaxConnectorForExchangeUM_Strings.TXT_LOAD_ERROR1] + "\r\n\r\n " + LDR_UTIL.get_log_error(), Program.strings[FaxConnectorForExchangeUM_Strings.TXT_LOAD_ERROR2], MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void FaxServiceConfig_Shown(object sender, System.EventArgs e)
        {
            // Reading the log once before starting the timer fills the list right away instead of
            // after the first 3-second tick.
            update_service_status_display();
            LogUpdateTimer_Tick(null, null);
            LogUpdateTimer.Start();

            // The form starts TopMost so it comes up in front; clearing it keeps it from staying
            // above other windows, and DoEvents lets pending messages run before a dialog
            // requested on the command line opens.
            TopMost = false;
            Application.DoEvents();

            if (cl.do_cfg_props) PropertiesMenuItem.PerformClick();
            else if (cl.do_cfg_diags) DiagnosticsMenuItem.PerformClick();
            Program.SetForegroundWindow(Handle);
        }

        private void LogUpdateTimer_Tick(object sender, System.EventArgs e)
        {
            get_latest_log_records();
            set_auto_update_log_position();
        }

        /// <summary>
        /// With 5 rows, new-on-top scrolls to index 0 and oldest-on-top to index 4.
        /// </summary>
        private void set_auto_update_log_position()
        {
            int count = LogListView.Items.Count;
            if (count > 0 && log_autoscroll)
            {
                if (log_show_new_on_top)
                {
                    count = 0;
                }
                else
                {
                    count--;
                }

                LogListView.Items[count].EnsureVisible();
            }
        }

        private void get_latest_log_records()
        {
            // The records are moved one at a time into the cache; the oldest cached record is
            // dropped before adding, so the cache never exceeds 2000.
            LinkedList<UM_FAX_LOG_RECORD> list = lf.read_log_records(lc);

            if (list.Count > 0)
            {
                LogListView.BeginUpdate();
                while (list.Count > 0)
                {
                    UM_FAX_LOG_RECORD lr = list.First.Value;
                    list.RemoveFirst();
                    if (log_record_cache.Count >= 2000)
                    {
                        log_record_cache.RemoveFirst();
                    }
                    log_record_cache.AddLast(lr.node);
                    add_log_record_to_list(lr);
                }
                LogListView.EndUpdate();
            }
        }

        private void add_log_record_to_list(UM_FAX_LOG_RECORD lr)
        {
            // Records whose level is greater than the selected one are hidden, so this relies on
            // the ordering of Utils.LogLevels values.
            if (lr.level > log_level_selected)
            {
                return;
            }

            string message = (string)lr.info[Message_str];

            if (message == null)
            {
                message = String.Empty;
            }

            LOG_IMAGE image = LOG_IMAGE.Normal;
            int error = 0;

            switch (lr.type)
            {
            case UM_FAX_LOG_TYPE.FAX_JOB_PROGRESS:
            case UM_FAX_LOG_TYPE.FAX_JOB_STATUS:
                // A StatusNum of 0 shows the success icon; any other value shows the error icon,
                // appends Status and later colours the row red. For example, a progress record
                // "Sent" with StatusNum 0, Name "A", Number "1", PageCount "3" reads "Sent, A 1, 3
                // pages".
                image = ((error = lr.info.get_int("StatusNum")) == 0) ? LOG_IMAGE.Success : LOG_IMAGE.Error;
                if (error != 0)
                {
                    message += ", " + lr.info.get_str("Status");
                }
                if (lr.type == UM_FAX_LOG_TYPE.FAX_JOB_PROGRESS)
                {
                    message += ", " + lr.info.get_str("Name");
                    message += " " + lr.info.get_str("Number");
                }
                else
                {
                    message += ", " + lr.info.get_str("CallerId");
                }
                message += ", " + lr.info.get_str("PageCount") + " pages";
                break;
            case UM_FAX_LOG_TYPE.FAX_PERMANENT_ROUTING_RUNNING:
                message += ", " + lr.info.get_str("Name");
                message += " " + lr.info.get_str("Number");
                break;
            }

            string[] lvi_items = new string[2] { lr.time.ToString(), message };
            ListViewItem lvi = new ListViewItem(lvi_items);
            lvi.ImageIndex = (int)image;
            // Records of type LOG_WAS_WIPED are also shown in red, whatever their status.
            if (error != 0 || lr.type == UM_FAX_LOG_TYPE.LOG_WAS_WIPED)
            {
                lvi.ForeColor = Color.Red;
            }

            lvi.Tag = lr;

            // The list is capped at 2000 rows: when full, the row at the end opposite to where new
            // rows go is removed first.
            int count = LogListView.Items.Count;
            if (log_show_new_on_top)
            {
                if (count >= 2000)
                {
                    LogListView.Items[count - 1].Remove();
                }

                LogListView.Items.Insert(0, lvi);
            }
            else
            {
                if (count >= 2000)
                {
                    LogListView.Items[0].Remove();
                }

                LogListView.Items.Add(lvi);
            }
        }

        private void LogListView_DoubleClick(object sender, EventArgs e)
        {
            // Also called with null arguments for the Return key; only the current selection is
            // used.
            if (LogListView.SelectedItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // The Tag was set to the record in add_log_record_to_list.
                UM_FAX_LOG_RECORD lr = (UM_FAX_LOG_RECORD)LogListView.SelectedItems[0].Tag;
                
                string message = (string)lr.info[Message_str];
                if (!String.IsNullOrEmpty(message))
                {
                    sb.AppendLine(message);
                    sb.AppendLine();
                }

                // The casts assume every key and value in lr.info is a string.
                foreach (DictionaryEntry de in lr.info)
                {
                    if ((string)de.Key != Message_str)
                    {
                        sb.Append((string)de.Key);
                        sb.Append(" = ");
                        sb.AppendLine((string)de.Value);
                    }
                }

                // Any failure during the detailed-message lookup is swallowed, so the details box
                // is still shown.
                uint error = convert_error_int(lr.info.get_int("StatusNum"));
                if (error != 0)
                {
                    try
                    {
                        FB_RESOURCE_MSG rez_msg;
                        MESSAGE_DLL_RETURN dll_ret;
                        rez_msg = FB_MSG.get_msg(error, out dll_ret);
                        if (dll_ret == MESSAGE_DLL_RETURN.CAPI_GET_REZ_SUCCESS && !String.IsNullOrEmpty(rez_msg.detailed_str))
                        {
                            sb.AppendLine();
                            sb.AppendLine("Detailed error:");
                            sb.AppendLine(rez_msg.detailed_str);
                        }
                    }
                    catch
                    {
                    }

                }

                MessageBox.Show(this, sb.ToString(), Program.strings[FaxConnectorForExchangeUM_Strings.DETAILS_VIEW], MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Maps a negative int to the unsigned value with the same 32-bit pattern: -1 becomes 0 and
        /// then UInt32.MaxValue, and -2 becomes 1 and then UInt32.MaxValue - 1.
        /// </summary>
        private static uint convert_error_int(int error)
        {
            if (error >= 0)
            {
                return (uint)error;
            }

            error = -error - 1;

            return (uint)(UInt32.MaxValue - error);
        }

        void LogListView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
            case Keys.Prior:
            case Keys.Next:
            case Keys.End:
            case Keys.Home:
            case Keys.Up:
            case Keys.Down:
                // Calling KeyUp first settles any comparison left from an earlier key, then the
                // current top row is remembered so KeyUp can tell whether the key scrolled the
                // list.
                LogListView_KeyUp(null, null);
                top_lvi_pre_scroll = LogListView.TopItem;
                break;
            case Keys.Return:
                LogListView_DoubleClick(null, null);
                break;
            // Left and Right do nothing here.
            case Keys.Right:
            case Keys.Left:
                break;
            }
        }

        ListViewItem top_lvi_pre_scroll = null;
        void LogListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (top_lvi_pre_scroll != null)
            {
                // If navigation moved the top row, the user is scrolling by hand, so auto-scroll
                // is turned off.
                if (!Object.ReferenceEquals(LogListView.TopItem, top_lvi_pre_scroll))
                {
                    stop_auto_scroll();
                }
                top_lvi_pre_scroll = null;
            }
        }

        private void common_log_level_MenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick toggles the clicked item; unchecking the other one makes the pair act
            // like radio buttons.
            ToolStripMenuItem[] menu_items = new ToolStripMenuItem[] { BriefMenuItem, DebugMenuItem };

            foreach (ToolStripMenuItem mi in menu_items)
            {
                if (!Object.ReferenceEquals(mi, sender))
                {
                    mi.Checked = false;
                }
            }

            log_level_selected = (Utils.LogLevels)(((ToolStripMenuItem)sender).Tag);

            redraw_log_list_from_cache();
        }

        /// <summary>
        /// Clears the list and rebuilds it from the cache with the current level and direction,
        /// then repositions it before repainting.
        /// </summary>
        private void redraw_log_list_from_cache()
        {
            LogListView.BeginUpdate();
            LogListView.Items.Clear();
            foreach (UM_FAX_LOG_RECORD lr in log_record_cache)
            {
                add_log_record_to_list(lr);
            }
            set_auto_update_log_position();
            LogListView.EndUpdate();
        }

        private void AutoscrollButton_Click(object sender, EventArgs e)
        {
            set_autoscroll(!log_autoscroll);
        }

        private void set_autoscroll(bool autoscroll_state)
        {
            // The assignment inside the index sets log_autoscroll and picks the matching image in
            // one step.
            AutoscrollButton.Image = LogImageList.Images[(log_autoscroll = autoscroll_state) ? (int)LOG_IMAGE.AutoscrollOn : (int)LOG_IMAGE.AutoscrollOff];
        }

        internal void stop_auto_scroll()
        {
            set_autoscroll(false);
        }

        private void AboutButton_Click(object sender, System.EventArgs e)
        {
            string current_exe_version = "?";
            try
            {
                current_exe_version = FileVersionInfo.GetVersionInfo(Application.ExecutablePath).FileVersion;
            }
            catch { }

            using (AboutDialog ad = new AboutDialog(Program.strings[FaxConnectorForExchangeUM_Strings.ABOUT_TITLE],
							String.Format(Program.strings[FaxConnectorForExchangeUM_Strings.ABOUT_CONTENT], current_exe_version)))
            {
                ad.ShowDialog(this);
            }
        }

        private void MyCloseButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void ExploreLogMenuItem_Click(object sender, System.EventArgs e)
        {
            // Starting a folder path opens it in the shell; using disposes whatever Process object
            // is returned.
            using (Process.Start(Program.umfu.cfg_log_path)) { }
        }

        private void DiagnosticsMenuItem_Click(object sender, System.EventArgs e)
        {
            if (Program.is_elevation_required())
            {
                Program.exit_runas_args = "/radiags";
                Close();
                return;
            }

            using (InspectionWizard diag = new InspectionWizard())
            {
                diag.ShowDialog(this);
            }

            update_service_status_display();
        }

        /// <summary>
        /// Right-aligns the banner with a margin equal to BoldTopLabel's left offset; with a panel
        /// Right of 726, an image width of 25 and a label Left of 19, the banner Left is 682.
        /// </summary>
        private void TopTitlePanel_Resize(object sender, System.EventArgs e)
        {
            if (BannerPictureBox.Image == null)
            {
                return;
            }
            int width = BannerPictureBox.Image.Width;
            BannerPictureBox.Left = TopTitlePanel.Right - width - BoldTopLabel.Left;
            BannerPictureBox.Width = width;
        }

        private void BannerPictureBox_Click(object sender, System.EventArgs e)
        {
            Program.launch_url(Program.strings[FaxConnectorForExchangeUM_Strings.URL_MAIN]);
        }

        private void ListDirectionButton_Click(object sender, EventArgs e)
        {
            // Existing rows are in the old order, so the list is rebuilt from the cache after the
            // flag flips.
            log_show_new_on_top = !log_show_new_on_top;
            set_list_direction_image();
            redraw_log_list_from_cache();
        }

        private void set_list_direction_image()
        {
            ListDirectionButton.Image = log_show_new_on_top ? TalriVia.Properties.Resources.UpArrow : TalriVia.Properties.Resources.DownArrow;
        }

        private void HelpMenuItem_Click(object sender, System.EventArgs e)
        {
            Program.launch_help();
        }
    }
}
