/*
 * Builds a support-inspection zip archive on disk and can post it, base64-encoded inside an XML
 * envelope, to a web endpoint. create opens the archive for update, starts an in-memory text log
 * with the sender details and sets up the progress bar. The scan and add methods then append text
 * to that log or copy files and streams into the archive. finalize appends the newest Application
 * event log entries and the text log as UTF-8 entries and ends the update; upload then reads the
 * finished file back and reports the server's parsed status. A static close_requested flag,
 * cleared by the constructor and settable by other code, stops scans, skips finalize's log entries
 * and aborts an upload in progress, while Application.DoEvents keeps the progress control painting
 * during this single-threaded work.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Net;
using Xceed.Zip;
using Xceed.FileSystem;
using System.Xml;
using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TalriVia
{
    /// <summary>
    /// Instances are single-use: create must succeed before any scan or add call, because those
    /// write to scan_sw and zip, which create allocates.
    /// </summary>
    class Inspection
    {
        /// <summary>
        /// Identity of the person sending the report; create copies it, and it is then written both
        /// as the Customer section of the text log and as the first tags of the upload XML.
        /// </summary>
        public struct SENDER_INFO
        {
            public string from_name;
            public string email_address;
            public string company_name;
        }
        /// <summary>
        /// Set by create to the application's startup folder; add_file compares it
        /// case-insensitively to shorten entry names for files beneath it.
        /// </summary>
        private string root_path;
        private UploadProgressUserControl up_form;
        /// <summary>
        /// Accumulates the whole text report; only finalize turns it into the SystemScan.log
        /// archive entry, so lines added after finalize never reach the archive.
        /// </summary>
        private MyStringWriter scan_sw;
        /// <summary>
        /// Open for update from create until finalize, which ends the update and drops the
        /// reference.
        /// </summary>
        private ZipArchive zip;
        /// <summary>
        /// Absolute path of the archive on disk; upload reads this file back and sends its bytes.
        /// </summary>
        public string full_output_file_name;
        /// <summary>
        /// Static so any code can cancel the current run; it is checked between files in
        /// scan_directory, before finalize adds its logs, and after each upload chunk.
        /// </summary>
        internal static bool close_requested;
        /// <summary>
        /// Copy buffer of 64 KiB, made on first use and shared by every add_file call.
        /// </summary>
        private byte[] file_copy_buffer = null;
        private SENDER_INFO sender;

        #region System Info

        // Used by GlobalMemoryStatusEx() function to get memory statistics
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MEMORYSTATUSEX
        {
            public int dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }
        /// <summary>
        /// Returns false on failure, in which case scan_system_info simply omits the memory lines.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX memex);

        #endregion // System Info

        /// <summary>
        /// Clears the static cancel flag left by any earlier run; the progress control is only
        /// stored here and is shown in create.
        /// </summary>
        public Inspection(UploadProgressUserControl up_form)
        {
            close_requested = false;
            this.up_form = up_form;
        }
        /// <summary>
        /// Returns false, after showing the exception text, if creating the log folder, the archive
        /// or the progress setup throws.
        /// </summary>
        public bool create(ref SENDER_INFO sender, int progress_bar_max)
        {
            try
            {
                this.sender = sender;
                root_path = Application.StartupPath;

                // The configured log folder is created when missing so the archive can be written
                // there.
                DirectoryInfo di = new DirectoryInfo(Program.umfu.cfg_log_path);
                if (!di.Exists) di.Create();
                // The local timestamp in the name keeps archives from runs made at different
                // seconds apart.
                full_output_file_name = Path.Combine(di.FullName, "FaxInspection[" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "].zip");
                Licenser.LicenseKey = "XCEED_ZIP_LICENSE_KEY";
                zip = new ZipArchive(new DiskFile(full_output_file_name));
                // The archive stays in update mode until finalize calls EndUpdate; every add_file
                // in between adds to this batch.
                zip.BeginUpdate();

                scan_sw = new MyStringWriter();
                scan_sw.write_header("Customer");
                scan_sw.WriteLine("Sender Name = " + sender.from_name);
                scan_sw.WriteLine("Sender Email Address = " + sender.email_address);
                scan_sw.WriteLine("Sender Company = " + sender.company_name);

                scan_sw.WriteLine("This Log Created On = " + DateTime.Now.ToString());

                up_form.Show();
                Application.DoEvents();
                up_form.progressBar1.Minimum = 0;
                // Maximum is the caller's count of progress steps; perform_progress_step stops
                // advancing once Value reaches it.
                up_form.progressBar1.Maximum = progress_bar_max;
                up_form.progressBar1.Step = 1;

                return true;
            }
            catch (Exception x)
            {
                Program.show_error(x.ToString());
            }
            return false;
        }
        /// <summary>
        /// When a cancel was requested, neither log entry is written, but EndUpdate still runs so
        /// the archive is closed in whatever state it reached.
        /// </summary>
        public void finalize()
        {
            if (!close_requested)
            {
                StringBuilder sb = new StringBuilder(4096);
                try
                {
                    // Try to read 500 entries.
                    // Note:  It would be faster if I used an EventLogReader,
                    // since it can seek to the last entry, but it's only present on newer systems.

                    using (EventLog event_log = new EventLog("Application"))
                    {
                        // Entries are read newest first by walking the index down from Count; with
                        // 1200 entries the loop reads indexes 1199 down to 700, 500 in all, and
                        // with 30 entries it reads all 30.
                        int log_entries = event_log.Entries.Count;
                        for (int entries_to_read = log_entries > 500 ? 500 : log_entries;
                            entries_to_read > 0;
                            entries_to_read--)
                        {
                            EventLogEntry entry = event_log.Entries[--log_entries];
                            // The header is written only once, on the first entry, when
                            // entries_to_read still holds the full number to be read.
                            if (sb.Length == 0)
                            {
                                // Put a header saying where these entries came from

                                sb.AppendFormat("The last {0} entries from the Application event log on {1} taken {2}",
                                    entries_to_read,
                                    Environment.MachineName,
                                    DateTime.Now.ToString());
                            }
                            sb.AppendFormat("\r\n\r\n" + new string('_', 80) + "\r\nType: {0,-14} Source: {1} EventId: {2} Date/Time: {3}\r\n",
                                entry.EntryType.ToString(),
                                entry.Source,
                                (entry.InstanceId & 0x3fffffff).ToString(),
                                entry.TimeGenerated.ToString());
                            sb.Append(entry.Message);
                        }
                    }
                }
                catch
                {
                }
                // Any failure reading the log is swallowed; entries gathered before it are still
                // saved, and no entry is added when none were read.
                if (sb.Length > 0)
                {
                    byte[] eventlog_data = Encoding.UTF8.GetBytes(sb.ToString());
                    MemoryStream eventlog_stream = create_utf8_MemoryStream(eventlog_data);
                    add_file("ApplicationEvent.log", eventlog_stream);
                }

                // Write the logfile directly to the stream.
                byte[] log_data = Encoding.UTF8.GetBytes(scan_sw.ToString());
                // The text log is written last, after the event log entry, in the same
                // BOM-prefixed UTF-8 form.
                MemoryStream log_stream = create_utf8_MemoryStream(log_data);
                add_file("SystemScan.log", log_stream);
            }
            // Runs whether or not a cancel was requested; afterwards zip is null and the file on
            // disk is what upload sends.
            zip.EndUpdate();
            zip = null;
        }

        /// <summary>
        /// Copies the preamble and data into a new stream and rewinds it, because add_file reads
        /// from the current position until Read returns zero.
        /// </summary>
        private MemoryStream create_utf8_MemoryStream(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            // Write the Unicode byte-order mark.
            // This helps programs like WordPad open
            // the file correctly.
            byte[] preamble = Encoding.UTF8.GetPreamble();
            ms.Write(preamble, 0, preamble.Length);

            ms.Write(data, 0, data.Length);
            ms.Position = 0;
            return ms;
        }

        #region Utilities

        /// <summary>
        /// Replaces the still-image animated-icon with static text
        /// </summary>
        /// <param name="txt"></param>
        public void set_progress_txt(string txt)
        {
            // Sets the label, then pumps pending messages so the new text repaints during long
            // synchronous work.
            up_form.ProgressLabel.Text = txt;
            Application.DoEvents();
        }
        /// <summary>
        /// Update the progress-bar one tick
        /// </summary>
        /// <param name="tenth_second_delay">How long to wait until the next perform-step (does an Application.DoEvents() just prior to returning)</param>
        public void perform_progress_step(int tenth_second_delay)
        {
            // Value is capped at Maximum, so extra calls only wait; the delay is then spent
            // pumping messages in 100 ms slices.
            if (up_form.progressBar1.Value < up_form.progressBar1.Maximum)
                up_form.progressBar1.PerformStep();
            do_app_events_tenths(tenth_second_delay);
        }

        #endregion // Utilities

        #region Upload
        /// <summary>
        /// Upload a single file to the destination website
        /// </summary>
        /// <param name="target_url">destination</param>
        /// <param name="result_text">text describing the outcome of the upload</param>
        /// <returns>success level from the destination website</returns>
        public bool upload(string target_url, out string result_text)
        {
            // Stays false on every path except a response in which a status could be located; the
            // server's status number itself is not checked.
            bool upload_successful = false;
            try
            {
                set_progress_txt("Uploading file...");

                // The body is an XML document posted as text/xml with keep-alive off; the archive
                // bytes travel inside it as base64.
                HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create(new Uri(target_url));
                webReq.KeepAlive = false;
                webReq.ContentType = "text/xml";
                webReq.Method = "POST";

                // The archive is read from disk, so this relies on finalize having already written
                // it.
                using (FileStream upload_file_stream = new FileStream(full_output_file_name, FileMode.Open))
                {
                    using (Stream reqStream = webReq.GetRequestStream())
                    {
                        XmlTextWriter xml_out_stream = new XmlTextWriter(reqStream, null);

                        XML_TEXT_TAGLIST xml_tags = new XML_TEXT_TAGLIST(xml_out_stream);
                        xml_tags.BeginSection("ServerInspection");
                        xml_tags.AddTag("SenderName", sender.from_name);
                        xml_tags.AddTag("SenderEmailAddress", sender.email_address);
                        xml_tags.AddTag("SenderCompany", sender.company_name);
                        xml_tags.AddTag("ServerInspectionFileName", Path.GetFileName(full_output_file_name));

                        FileVersionInfo fv = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
                        xml_tags.AddTag("ServerInspectorVersion", fv.FileVersion);
                        xml_tags.AddTag("SendingAppName", Path.GetFileName(Application.ExecutablePath));
                        StringBuilder sb = new StringBuilder();
                        sb.Append("UMFax/");
                        // SendingAppType is 'UMFax/' followed by the setup mode's enum name.
                        sb.Append(Program.setup_mode.ToString());
                        xml_tags.AddTag("SendingAppType", sb.ToString());

                        xml_tags.BeginSection("ContentData");

                        // Convert the file to base64 and write to the http-post stream

                        byte[] buf = new byte[32768];
                        int n = (int)upload_file_stream.Length;
                        int r;
                        // Progress advances one step each time the bytes left fall past another
                        // quarter mark; for a 100,000-byte file the marks are 75,000, 50,000,
                        // 25,000 and 0, so the first 32,768-byte chunk (67,232 left) gives one
                        // step and the fourth chunk (0 left) the last.
                        int increment_point = n / 4;
                        int next_increment_point = n - increment_point;

                        while (n > 0)
                        {
                            r = n > buf.Length ? buf.Length : n;
                            if (upload_file_stream.Read(buf, 0, r) == 0) break;
                            xml_out_stream.WriteBase64(buf, 0, r);
                            n -= r;
                            while (n <= next_increment_point)
                            {
                                perform_progress_step(1);
                                next_increment_point -= increment_point;
                            }
                            // Cancel is checked after each chunk; the exception is caught below,
                            // so result_text carries the cancel message and the method returns
                            // false.
                            if (close_requested) throw new Exception("Canceled");
                        }

                        // Both sections are closed and the writer flushed before the request
                        // stream closes, so the whole envelope is sent before GetResponse is
                        // called.
                        xml_tags.EndSection();  // content
                        xml_tags.EndSection();  // server inspection
                        xml_out_stream.Flush();
                        reqStream.Close();
                    }
                    upload_file_stream.Close();
                }

                using (WebResponse upload_response = webReq.GetResponse())
                {
                    XmlTextReader xml_in_stream = new XmlTextReader(upload_response.GetResponseStream());
                    // A null XmlResolver stops the reader from fetching external resources the
                    // response might reference.
                    xml_in_stream.XmlResolver = null;
                    XmlDocument dom = new XmlDocument();
                    // Only the first node read from the response is parsed and searched for the
                    // status.
                    XmlNode document_node = dom.ReadNode(xml_in_stream);

                    int status;
                    string status_text;
                    // A missing status still yields text ('Unknown error'); when a status is
                    // found, its text is reported as given and success is set whatever its number.
                    if (!get_status(document_node, "SupportUploadResponse", out status, out status_text))
                    {
                        result_text = "Unable to parse upload response\r\n\r\n" + status_text;
                    }
                    else
                    {
                        result_text = "Support website response:\r\n\r\n" + status_text;
                        upload_successful = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, file and XML errors, and cancellation, all end here with only the
                // exception message kept.
                result_text = "Unable to upload file\r\n\r\n" + ex.Message;
            }
            return upload_successful;
        }
        #endregion // Upload

        private bool get_status(XmlNode document_node, string response_name, out int status_num, out string status_str)
        {
            try
            {
                // Look for the status information in three places
                // (since we have various xml-saver programs using it)
                for (int srch_loc = 0; srch_loc < 3; srch_loc++)
                {
                    string srch_prefix;
                    switch (srch_loc)
                    {
                        case 0:
                            srch_prefix = "*/" + response_name + "/";
                            break;
                        case 1:
                            srch_prefix = "*/";
                            break;
                        default:
                            srch_prefix = string.Empty;
                            break;
                    }
                    XmlNode in_node = document_node.SelectSingleNode(srch_prefix + "StatusNum");
                    if (in_node != null)
                    {
                        try
                        {
                            // A StatusNum that is not an integer still counts as found, with
                            // status -1.
                            status_num = Convert.ToInt32(in_node.InnerText);
                        }
                        catch (Exception)
                        {
                            status_num = -1;
                        }
                        in_node = document_node.SelectSingleNode(srch_prefix + "Status");
                        status_str = in_node != null ? in_node.InnerText.Trim() : string.Empty;
                        return true;
                    }
                }
            }
            catch
            {
            }
            // Reached when no prefix matched or the XPath search threw.
            status_num = -1;
            status_str = "Unknown error";
            return false;
        }

        #region Scan System Info

        /// <summary>
        /// Writes Version, Loader, Operating System, User and Hardware sections to the text log in
        /// that order; each registry lookup falls back to '?' so a missing key leaves a marker
        /// instead of stopping the scan.
        /// </summary>
        public void scan_system_info()
        {
            set_progress_txt("Adding system information...");

            // Get the product type/subtype
            {
                scan_sw.write_header("Version");
                scan_sw.WriteLine("Product = " + Program.strings[FaxConnectorForExchangeUM_Strings.RemoteSupportProductName]);
                scan_sw.WriteLine("ProductType = " + Program.setup_mode.ToString());

                {
                    StringBuilder sb = new StringBuilder(4096);

                    string license_key = get_HKLM_value(Program.get_HKLM_reg_root(), "product key", "?");
                    scan_sw.WriteLine("Product Key = " + license_key);
                    // The parser writes its description into sb, which is printed only when it
                    // reports success.
                    scan_sw.WriteLine("Parsed Product Key = " + (CASFAX.parse_license_key(license_key, sb) ? sb.ToString() : "?"));
                }
                scan_sw.WriteLine("Install Directory = " + Application.StartupPath);
            }

            // Get the loader service information
            {
                scan_sw.write_header("Loader");
                // The array holds a single service name, so this section gets one set of lines.
                foreach (string service_name in new string[] {
                    Program.get_service_name()
                })
                {
                    scan_sw.WriteLine("Service Name = " + service_name);
                    // Both values come from the service's key under CurrentControlSet\Services:
                    // the account it runs as and its executable path.
                    scan_sw.WriteLine("Service Logon account = " + get_HKLM_value("SYSTEM\\CurrentControlSet\\Services\\" + service_name, "ObjectName", "?"));
                    scan_sw.WriteLine("Service ImagePath = " + get_HKLM_value("SYSTEM\\CurrentControlSet\\Services\\" + service_name, "ImagePath", "?"));
                }
            }

            // Scan the cpu type and summary memory statistics
            scan_sw.write_header("Operating System");
            {
                string cpu_hklm = "HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0";

                const string windows_nt_version_key = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";

                scan_sw.WriteLine("Operating System = " + get_HKLM_value(windows_nt_version_key, "ProductName", "?"));
                scan_sw.WriteLine("Operating System Version = " + Environment.OSVersion.ToString());
                scan_sw.WriteLine(".NET CLRVersion = " + Environment.Version.ToString());
                // The parent of the system directory, for example C:\Windows for C:\Windows\System32;
                // empty on a host that has none (Mono on Linux, where the system directory is empty).
                scan_sw.WriteLine("OS Windows Directory = " + Environment.GetFolderPath(Environment.SpecialFolder.Windows));
                scan_sw.WriteLine("OS System Directory = " + Environment.SystemDirectory);
                scan_sw.WriteLine("WOW64 = " + Program.umfu.cfg_wow64_process);
                scan_sw.WriteLine("MachineName = " + Environment.MachineName);
                // Variables that are not defined are left unexpanded, so a missing value prints as
                // the literal %NAME% text; the same holds for TEMP and NUMBER_OF_PROCESSORS below.
                scan_sw.WriteLine("Session = " + Environment.ExpandEnvironmentVariables("%SESSIONNAME%"));
                scan_sw.WriteLine("IE Version = " + get_HKLM_value("SOFTWARE\\Microsoft\\Internet Explorer", "Version", "?"));

                scan_sw.write_header("User");
                scan_sw.WriteLine("Logon User = " + Environment.UserDomainName + '\\' + Environment.UserName);
                try
                {
                    // The principal policy must be set before Thread.CurrentPrincipal is read so
                    // the cast yields a WindowsPrincipal for the role checks; any failure here
                    // becomes a log line instead of ending the scan.
                    Thread.GetDomain().SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                    WindowsPrincipal wp = (WindowsPrincipal)Thread.CurrentPrincipal;
                    scan_sw.WriteLine("Logon User is in 'Administrators' group = " + (wp.IsInRole(WindowsBuiltInRole.Administrator) ? "Yes" : "No"));
                    scan_sw.WriteLine("Logon User is in 'PowerUsers' group = " + (wp.IsInRole(WindowsBuiltInRole.PowerUser) ? "Yes" : "No"));
                }
                catch (Exception ex)
                {
                    scan_sw.WriteLine("Logon User is in unknown local group: " + ex.Message);
                }
                scan_sw.WriteLine("Users Temp Directory = " + Environment.ExpandEnvironmentVariables("%TEMP%"));

                scan_sw.write_header("Hardware");
                scan_sw.WriteLine("Number of CPU's = " + Environment.ExpandEnvironmentVariables("%NUMBER_OF_PROCESSORS%"));
                scan_sw.WriteLine("CPU Type = " + get_HKLM_value(cpu_hklm, "ProcessorNameString", "?"));
                scan_sw.WriteLine("CPU Identifier = " + get_HKLM_value(cpu_hklm, "Identifier", "?"));
                scan_sw.WriteLine("CPU Speed = " + get_HKLM_value(cpu_hklm, "~MHz", "?"));
                scan_sw.WriteLine("LogicalDrives = " + String.Join(",", Environment.GetLogicalDrives()));

                try
                {
                    MEMORYSTATUSEX memex = new MEMORYSTATUSEX();
                    // dwLength must hold the structure's marshaled size before the call; the call
                    // fills in the rest.
                    memex.dwLength = Marshal.SizeOf(typeof(MEMORYSTATUSEX));
                    // Byte counts are shifted right by 10 to print kibibytes, so 8,589,934,592
                    // bytes prints as 8388608K; MemoryLoad is already a percentage.
                    if (GlobalMemoryStatusEx(ref memex))
                        scan_sw.Write(string.Format(
                                "TotalPhys={0}K\r\nAvailPhys={1}K\r\nMemoryLoad={2}%\r\nTotalPageFile={3}K\r\nAvailPageFile={4}K\r\nTotalVirtual={5}K\r\nAvailVirtual={6}K\r\nAvailExtendedVirtual={7}K\r\n",
                                memex.ullTotalPhys >> 10,
                                memex.ullAvailPhys >> 10,
                                memex.dwMemoryLoad,
                                memex.ullTotalPageFile >> 10,
                                memex.ullAvailPageFile >> 10,
                                memex.ullTotalVirtual >> 10,
                                memex.ullAvailVirtual >> 10,
                                memex.ullAvailExtendedVirtual >> 10
                                ));
                }
                catch
                {
                    // ignore missing function ... just omit the summary memory stats
                }

                // A trailing blank line ends the Hardware section.
                scan_sw.WriteLine();
            }

        }

        /// <summary>
        /// StringWriter over a builder with an initial capacity of 4096 characters, adding section
        /// headers to the text log.
        /// </summary>
        private class MyStringWriter : StringWriter
        {

            public MyStringWriter() : base(new StringBuilder(4096)) { }
            /// <summary>
            /// Adds a blank line before the header only when text already exists, so the log starts
            /// directly with its first header; a blank line follows every header.
            /// </summary>
            public void write_header(string hdr_txt)
            {
                StringBuilder sb = GetStringBuilder();
                {
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.AppendLine("###### " + hdr_txt + " ######");
                    sb.AppendLine();
                }
            }
        }

        /// <summary>
        /// Lines added here go into the same text log and reach the archive only if finalize runs
        /// afterwards.
        /// </summary>
        public void add_line_to_scan_log(string msg)
        {
            scan_sw.WriteLine(msg);
        }

        #endregion // Scan System Info

        #region Registry Access
        /// <summary>
        /// Reads from HKEY_LOCAL_MACHINE; static, so it needs no instance.
        /// </summary>
        internal static string get_HKLM_value(string key_path, string value_name, string default_value)
        {
            return get_reg_value(Registry.LocalMachine, key_path, value_name, default_value);

        }
        /// <summary>
        /// Returns default_value when the key cannot be opened, the value is absent or any step
        /// throws; a found value is converted with ToString. The result is trimmed, except that a
        /// null default comes back as null, and the key is closed on every path where it was
        /// opened.
        /// </summary>
        private static string get_reg_value(RegistryKey root_key, string key_path, string value_name, string default_value)
        {
            RegistryKey key = null;
            string ret_val = default_value;
            try
            {
                key = Utils.RegOpenSubKey(root_key, key_path);
                if (key != null)
                {
                    object val = key.GetValue(value_name);
                    if (val != null) ret_val = val.ToString();
                }
            }
            catch
            {
            }
            if (key != null)
            {
                key.Close();
            }
            if (ret_val == null) return null;
            return ret_val.Trim();
        }
        #endregion // Registry Access

        /// <summary>
        /// scan the named path and add all matching files (recursively) to the support log
        /// </summary>
        /// <param name="path"></param>
        public void scan_directory(string path)
        {
            // Cancel is checked on entry, so recursive calls made after a cancel return at once.
            if (close_requested) return;
            try
            {
                set_progress_txt("Scanning " + path + "...");
                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] fis = di.GetFiles();
                // Each directory gets a line with its quoted path and file count, then one line
                // per file: write time, size, four-part version and name.
                scan_sw.WriteLine("\r\nDirectory: \"" + path + "\" (" + fis.Length + " files)");
                foreach (FileInfo fi in fis)
                {
                    scan_sw.Write("  ");
                    scan_sw.Write(time_str(fi.LastWriteTime));
                    scan_sw.Write(",");
                    scan_sw.Write(num_str(fi.Length, 9, true));
                    scan_sw.Write(", ");
                    // Files without version resources print zeros in the version fields.
                    FileVersionInfo fv = FileVersionInfo.GetVersionInfo(fi.FullName);
                    scan_sw.Write(num_str(fv.FileMajorPart, 4, true) + ".");
                    scan_sw.Write(num_str(fv.FileMinorPart, 4, true) + ".");
                    scan_sw.Write(num_str(fv.FileBuildPart, 4, true) + ".");
                    scan_sw.Write(num_str(fv.FilePrivatePart, 5, true));
                    scan_sw.Write(", \"");
                    scan_sw.Write(fi.Name);
                    scan_sw.Write("\"");
                    // Archive, Compressed and Normal are masked out so only the remaining
                    // attributes print; a file marked ReadOnly and Archive ends with '
                    // (ReadOnly)', and a plain archived file shows nothing.
                    FileAttributes att = fi.Attributes
                            & ~(FileAttributes.Archive | FileAttributes.Compressed | FileAttributes.Normal);
                    if (att != 0)
                    {
                        scan_sw.Write(" (" + att.ToString() + ")");
                    }
                    scan_sw.WriteLine();
                    if (close_requested)
                    {
                        return;
                    }
                }
                // Subdirectories are scanned after all files of this one, depth first.
                foreach (DirectoryInfo sdi in di.GetDirectories()) scan_directory(sdi.FullName);
            }
            catch (Exception ex)
            {
                // Any exception, such as a folder that cannot be listed, is logged with its path;
                // the rest of that directory and its subdirectories is skipped while the caller
                // continues with its siblings.
                scan_sw.WriteLine();
                scan_sw.WriteLine(path + ": " + ex.ToString());
                scan_sw.WriteLine();
            }
        }

        /// <summary>
        /// Add the user's message to the report
        /// </summary>
        /// <param name="rtf_message_text"></param>
        public void add_message(string rtf_message_text)
        {
            // The RTF text is stored as UTF-8 bytes without a byte-order mark, unlike the log
            // entries.
            add_file("Message.rtf", new MemoryStream(Encoding.UTF8.GetBytes(rtf_message_text)));
        }
        /// <summary>
        /// Include the specified list of files, given their configured paths
        /// </summary>
        /// <param name="file_list"></param>
        public void add_upload_files(List<string> file_list)
        {
            set_progress_txt("Adding files...");
            foreach (string file_name in file_list)
            {
                // A null stream tells add_file to open the path from disk and copy its attributes
                // and write time.
                add_file(file_name, null);
            }
        }

        /// <summary>
        /// Add the contents of the named file to the support upload file
        /// </summary>
        /// <param name="file_name"></param>
        public void add_file(string file_name, Stream file_as_stream)
        {
            try
            {
                // The entry name drops the machine-specific prefix: with startup path C:\App,
                // C:\App\logs\a.log becomes \logs\a.log (case ignored); \\srv\share\a.log becomes
                // srv\share\a.log; D:\data\a.log becomes data\a.log; names such as Message.rtf are
                // kept as they are.
                string local_file_name;
                if (file_name.ToUpper().StartsWith(root_path.ToUpper()))
                {
                    local_file_name = file_name.Substring(root_path.Length);
                }
                else if (file_name.StartsWith(@"\\"))
                {
                    local_file_name = file_name.Substring(2);
                }
                else if (file_name.IndexOf(@":\") == 1)
                {
                    local_file_name = file_name.Substring(3);
                }
                else
                {
                    local_file_name = file_name;
                }
                AbstractFile sf = zip.CreateFile(local_file_name, true);
                bool clear_readonly = false;

                if (file_as_stream == null)
                {
                    // Opened with FileShare.ReadWrite so files that another process still has open
                    // for writing can be read.
                    file_as_stream = new FileStream(file_name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    // Set the server-file's properties after the file is closed to avoid ReadOnly problems

                    FileAttributes file_attribs = File.GetAttributes(file_name);
                    // ReadOnly is left off while the entry is written and restored after its
                    // stream closes; other attributes and the write time are copied unchanged.
                    if ((file_attribs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        file_attribs &= ~FileAttributes.ReadOnly;
                        clear_readonly = true;
                    }
                    sf.Attributes = file_attribs;
                    sf.LastWriteDateTime = File.GetLastWriteTime(file_name);
                }

                Stream entry_stream = sf.OpenWrite(true);

                if (file_copy_buffer == null)
                {
                    file_copy_buffer = new byte[64 * 1024];
                }
                int n;
                // Copies until Read returns zero, so a supplied stream is read from its current
                // position to its end.
                while ((n = file_as_stream.Read(file_copy_buffer, 0, file_copy_buffer.Length)) > 0)
                {
                    entry_stream.Write(file_copy_buffer, 0, n);
                }
                entry_stream.Close();
                if (clear_readonly)
                {
                    sf.Attributes |= FileAttributes.ReadOnly;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user, and the caller carries on with the rest of the
                // report.
                Program.show_error(ex.ToString());
            }
            // The stream is closed in every case, whether passed in or opened here, so callers
            // must not reuse it.
            if (file_as_stream != null) file_as_stream.Close();
        }
        /// <summary>
        /// Pads to the given width, right-aligned with spaces when space_padding is true (7 at
        /// width 2 gives ' 7'), otherwise with leading zeros ('07'); wider numbers are not
        /// truncated.
        /// </summary>
        private string num_str(long num, int padding, bool space_padding)
        {
            if (space_padding)
            {
                return String.Format("{0," + padding + ":D}", num);
            }
            else
            {
                return num.ToString("D" + padding);

            }
        }

        /// <summary>
        /// Builds a fixed-width 12-hour stamp: month space-padded, day zero-padded, four-digit
        /// year, hour space-padded, minutes and seconds zero-padded, then A or P. Hour 0 prints as
        /// 12A, hour 12 as 12P, and 13:05:09 as ' 1:05:09P'.
        /// </summary>
        private string time_str(DateTime dt)
        {
            string ampm_txt;
            int hour = dt.Hour;
            if (hour >= 12)
            {
                hour -= 12;
                ampm_txt = "P";
            }
            else
            {
                ampm_txt = "A";
            }
            if (hour == 0)
            {
                hour = 12;
            }
            return num_str(dt.Month, 2, true)
                + "/" + num_str(dt.Day, 2, false)
                + "/" + num_str(dt.Year, 4, true) + " "
                + num_str(hour, 2, true)
                + ":" + num_str(dt.Minute, 2, false)
                + ":" + num_str(dt.Second, 2, false)
                + ampm_txt;
        }


        #region Application Delay Control
        /// <summary>
        /// Keep the display responsive while waiting the given time.
        /// </summary>
        /// <param name="delay_in_tenths_of_second">how long to wait, in tenths of a second</param>
        private void do_app_events_tenths(int delay_in_tenths_of_second)
        {
            // Each tenth is one message pump plus a 100 ms sleep; with 0 the loop is skipped and
            // only the final pump runs.
            for (int i = 0; i < delay_in_tenths_of_second; i++)
            {
                Application.DoEvents();

                // context switch to allow the browser/uploader to refresh the display
                Thread.Sleep(100);
            }
            Application.DoEvents();
        }
        #endregion // Application Delay Control
    }

    /// <summary>
    /// Holds a message in plain and RTF forms plus lists of directories, files and registry keys;
    /// every field starts empty rather than null.
    /// </summary>
    internal class INSPECTION_DATA
    {
        public string msg_txt = string.Empty;
        public string msg_rtf = string.Empty;
        public List<String> dirs = new List<string>();
        public List<String> files = new List<string>();
        public List<String> reg_keys = new List<string>();
    }
}
