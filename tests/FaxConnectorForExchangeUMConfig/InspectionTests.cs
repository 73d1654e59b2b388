/*
 * Drives the inspection wizard, its options dialog and the Inspection class end to end, using a
 * per-process temp folder, a local upload server and a temporary HKLM key. The static constructor
 * runs once and prepares the folder, the event log location, the connector config and Program's
 * shared statics. Each test then calls new_url, which sets up a fresh loopback URL, an optional
 * upload server, UM_FAX_UTILS and a program config, and deletes earlier zips; it must run before a
 * wizard is built. modal runs a click while a timer answers and closes any modal forms that
 * appear, and zips and read_zip read back what a run wrote. Classes that name the same xUnit
 * collection never run in parallel, so they can share Program's statics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using TalriVia;
using Xunit;

namespace TalriVia.Tests
{
    // The Inspection Wizard as Main opens it after the licence check (Tools > Inspection Wizard).
    [Collection(TestSetup.Collection)]
    public class InspectionTests
    {
        /// <summary>
        /// The folder name carries the process id, so parallel test processes never share files.
        /// Nothing in this class deletes the folder, so new_url clears the site folder and old zips
        /// itself.
        /// </summary>
        static readonly string dir = Path.Combine(Path.GetTempPath(), "insp_" + Process.GetCurrentProcess().Id);

        static InspectionTests()
        {
            // The scan folder holds exactly one file, so the full run expects the scan to be
            // listed with "(1 files)".
            Directory.CreateDirectory(Path.Combine(dir, "scan"));
            File.WriteAllText(Path.Combine(dir, "scan", "a.txt"), "scanned");
            // On Mono, a "local:" value points EventLog at a folder, so the warning written in the
            // full run lands under dir instead of a system log.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(dir, "eventlog"));
            // This config names Logs under dir as the log path. zips looks for inspection archives
            // in that path, which UM_FAX_UTILS(dir) in new_url reports.
            File.WriteAllText(Path.Combine(dir, "FaxConnectorForExchangeUM.xml"),
                "<Cfg><FaxConnectorForExchangeUM><LogPath>" + Path.Combine(dir, "Logs") + "</LogPath></FaxConnectorForExchangeUM></Cfg>");
            // Strings are loaded through the private loader only when the dictionary is still
            // empty, because another class in the collection may already have filled it.
            if (Program.strings.Count == 0)
                typeof(Program).GetMethod("load_resource_strings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Program.setup_mode = SETUP_MODE.IPFax;
            // Program finds messages.xml beside the exe; a test's exe is the SDK's testhost.
            typeof(Program).GetField("HKLM_reg_root", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "SOFTWARE\\TalriVia\\FaxConnector");
        }

        // Program as Main leaves it after the licence check; the upload goes to a free local port.
        static string new_url(bool site_up, out SupportSite.UploadServer site)
        {
            // Port 0 makes the OS pick a free loopback port. The listener is stopped at once, so
            // the upload server can bind that port, or nothing listens there when site_up is
            // false.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/upload";
            l.Stop();
            // Clearing the site folder means the byte comparison and the cancel test's
            // empty-folder check see only this test's uploads.
            if (Directory.Exists(Path.Combine(dir, "site"))) Directory.Delete(Path.Combine(dir, "site"), true);
            // When site_up is false the out value is null and nothing listens on the URL, which is
            // how the down-site test gets its failed upload.
            site = site_up ? new SupportSite.UploadServer(url, Path.Combine(dir, "site")) : null;
            if (site != null) site.Start();
            Program.umfu = new UM_FAX_UTILS(dir);
            // The config is copied from the build output with overwrite. This lets the test change
            // UploadUrl and UploadName, and lets the wizard save the e-mail, without changing the
            // shipped file.
            File.Copy(Path.Combine(TestSetup.bin_dir, "FaxConnectorForExchangeUMConfig.xml"), Path.Combine(dir, "prog.xml"), true);
            Program.program_cfg = new PROGRAM_CONFIG(Path.Combine(dir, "prog.xml"));
            XmlDoc.SetElementText(Program.program_cfg.DocumentElement, "UploadUrl", url);
            Program.program_cfg.UploadName = "Ann Lee";
            // Old archives are removed so that zips().Single() in each test finds only its own
            // run's zip.
            foreach (string f in zips()) File.Delete(f);
            return url;
        }

        static string[] zips()
        {
            // The folder is created first because Directory.GetFiles throws when the directory
            // does not exist yet.
            Directory.CreateDirectory(Program.umfu.cfg_log_path);
            return Directory.GetFiles(Program.umfu.cfg_log_path, "FaxInspection[*].zip");
        }

        static T find<T>(Control c, string name) where T : Control
        {
            // Find with true also searches nested controls. Indexing [0] throws when no control
            // has that name, which fails the test at that step.
            return (T)c.Controls.Find(name, true)[0];
        }

        // Runs act; each modal form it opens goes to handle (a MessageBox as its text) and is closed.
        static void modal(Action act, Action<Form, string> handle)
        {
            // A Windows Forms timer ticks through the UI message loop, and that loop keeps running
            // while act is blocked inside ShowDialog. This is what lets the handler reach the
            // modal forms.
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += (s, e) =>
            {
                // The open forms are copied to a list first, because closing a form changes
                // Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible).ToList())
                {
                    // Only form types with a private msgbox_text field hand over their text, as
                    // message boxes do; all other forms pass null to handle.
                    FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    handle(f, fi == null ? null : (string)fi.GetValue(f));
                    // A handler may already have closed the form with its own OK button, so only
                    // forms still visible are closed here.
                    if (f.Visible) f.Close();
                }
            };
            t.Start();
            // The timer is stopped in finally, so it never answers forms opened later by another
            // test.
            try { act(); } finally { t.Stop(); }
        }

        static Dictionary<string, string> read_zip(string path)
        {
            // Each entry's full text is read into memory, keyed by its path inside the archive.
            // That is how the tests look up SystemScan.log, Message.rtf and the added file.
            using (ZipArchive z = new ZipArchive(File.OpenRead(path)))
                return z.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
        }

        [Fact]
        public void Run_builds_the_zip_and_the_site_stores_it()
        {
            SupportSite.UploadServer site;
            new_url(true, out site);
            // The event source is created only if missing and then reused. The warning text is
            // what ApplicationEvent.log in the zip must contain.
            if (!EventLog.SourceExists("InspectionTests")) EventLog.CreateEventSource("InspectionTests", "Application");
            EventLog.WriteEntry("InspectionTests", "event entry one", EventLogEntryType.Warning);
            // A temporary key holding a DWORD of 5060 is added to the inspection so the registry
            // dump can be checked; finally deletes the key.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey("SOFTWARE\\InspectionTests"))
                k.SetValue("Port", 5060);
            string file = Path.Combine(dir, "chosen.txt");
            File.WriteAllText(file, "chosen file");
            // DirAddButton below picks up this folder without a dialog, which is why the log must
            // list the scan folder with its single file.
            Environment.SetEnvironmentVariable("TALRIVIA_BROWSE_FOLDER", Path.Combine(dir, "scan"));
            try
            {
                using (InspectionWizard w = new InspectionWizard())
                {
                    w.Show();
                    // The name box is prefilled from UploadName, which new_url set.
                    Assert.Equal("Ann Lee", find<TextBox>(w, "NameTextBox").Text);
                    find<TextBox>(w, "EmailTextBox").Text = "bo@example.com";
                    // The options dialog is modal, so it is filled in from the timer handler. Tab
                    // 2 adds the scan folder and the chosen file, tab 3 adds the test key, the
                    // message text is set, and MyOKButton closes the dialog with these choices.
                    modal(() => find<Button>(w, "OptionsButton").PerformClick(), (f, m) =>
                    {
                        find<TabControl>(f, "tabControl1").SelectedIndex = 2;
                        find<Button>(f, "DirAddButton").PerformClick();
                        find<ListView>(f, "FileList").Items.Add(file);
                        find<TabControl>(f, "tabControl1").SelectedIndex = 3;
                        find<TextBox>(f, "KeyTextBox").Text = "HKEY_LOCAL_MACHINE\\SOFTWARE\\InspectionTests";
                        find<Button>(f, "RegAddButton").PerformClick();
                        find<RichTextBox>(f, "MessageTextBox").Text = "Faxes stay queued";
                        find<Button>(f, "MyOKButton").PerformClick();
                    });
                    List<string> errors = new List<string>();
                    // Every message box shown during the run is recorded, so a clean run must
                    // leave the list empty.
                    modal(() => find<Button>(w, "StartButton").PerformClick(), (f, m) => errors.Add(m));
                    Assert.Empty(errors);
                    string result = find<TextBox>(w, "ResultTextBox").Text;
                    Assert.StartsWith("Support website response:", result);
                    Assert.Contains("Received FaxInspection[", result);
                }
                // Reading the config file again proves the wizard saved the e-mail typed above,
                // not just held it in memory.
                Assert.Equal("bo@example.com", new PROGRAM_CONFIG(Program.program_cfg.xml_filename).UploadEmail);
                string zip = zips().Single();
                // The server's stored copy must match the local zip byte for byte.
                Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(Path.Combine(dir, "site", Path.GetFileName(zip))));
                Dictionary<string, string> entries = read_zip(zip);
                string log = entries["SystemScan.log"];
                foreach (string s in new[] { "Customer", "Version", "Loader", "Operating System", "User", "Hardware" })
                    Assert.Contains("###### " + s + " ######", log);
                Assert.Contains("Sender Email Address = bo@example.com", log);
                Assert.Contains("Directory: \"" + Path.Combine(dir, "scan") + "\" (1 files)", log);
                Assert.Contains("\"a.txt\"", log);
                // Upper-casing and dropping carriage returns makes the check ignore key case and
                // line endings. 000013C4 is the hex form of the 5060 written above.
                Assert.Contains("[HKEY_LOCAL_MACHINE\\SOFTWARE\\INSPECTIONTESTS]\n\"PORT\"=DWORD:000013C4", log.ToUpper().Replace("\r", ""));
                Assert.Contains("event entry one", entries["ApplicationEvent.log"]);
                Assert.Contains("Faxes stay queued", entries["Message.rtf"]);
                // A rooted path is stored in the archive without its leading slash, so the entry
                // name is the file path with '/' trimmed.
                Assert.Equal("chosen file", entries[file.TrimStart('/')]);
            }
            finally
            {
                site.Stop();
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\InspectionTests");
                Environment.SetEnvironmentVariable("TALRIVIA_BROWSE_FOLDER", null);
            }
        }

        [Fact]
        public void Cancel_stops_the_run_before_the_upload()
        {
            SupportSite.UploadServer site;
            new_url(true, out site);
            try
            {
                using (InspectionWizard w = new InspectionWizard())
                {
                    w.Show();
                    Label progress = find<Label>(w, "ProgressLabel");
                    // The first time the progress label reports scanning, cancel is clicked inside
                    // that update. The run then stops after the zip is started, but before the
                    // scan log is written or anything is uploaded.
                    progress.TextChanged += (s, e) =>
                    {
                        if (progress.Text.StartsWith("Scanning")) find<Button>(w, "MyCancelButton").PerformClick();
                    };
                    // PerformClick returns only when the run has ended, here because it was
                    // cancelled.
                    find<Button>(w, "StartButton").PerformClick();
                    Assert.Equal("The inspection was canceled.", find<TextBox>(w, "ResultTextBox").Text);
                    Assert.True(w.Visible);
                }
                // A cancelled run still leaves one zip in the log folder, but without
                // SystemScan.log.
                string zip = zips().Single();
                Assert.DoesNotContain("SystemScan.log", read_zip(zip).Keys);
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "site")));
            }
            finally
            {
                site.Stop();
            }
        }

        [Fact]
        public void A_site_that_is_down_gives_unable_to_upload()
        {
            SupportSite.UploadServer site;
            // No server is started, so nothing listens on url.
            string url = new_url(false, out site);
            Inspection insp = new Inspection(new UploadProgressUserControl());
            Inspection.SENDER_INFO si = new Inspection.SENDER_INFO();
            // Creating and finalizing the archive works without a site; only the upload step
            // fails.
            Assert.True(insp.create(ref si, 5));
            insp.finalize();
            string text;
            // upload reports failure through its return value and puts the reason in text.
            Assert.False(insp.upload(url, out text));
            Assert.StartsWith("Unable to upload file", text);
        }

        /// <summary>
        /// These cases show the lookup order. A StatusNum inside SupportUploadResponse wins over
        /// the 9 beside it. Without that element, the StatusNum inside X (2) is taken over the 9
        /// under the root. A non-numeric StatusNum still counts as found, with -1 and empty text.
        /// With no StatusNum at all the result is false, -1 and "Unknown error". Status text comes
        /// back trimmed.
        /// </summary>
        [Theory]
        [InlineData("<R><X><SupportUploadResponse><StatusNum>0</StatusNum><Status> ok </Status></SupportUploadResponse><StatusNum>9</StatusNum></X></R>", true, 0, "ok")]
        [InlineData("<R><X><StatusNum>2</StatusNum><Status>two</Status></X><StatusNum>9</StatusNum></R>", true, 2, "two")]
        [InlineData("<R><StatusNum>busy</StatusNum></R>", true, -1, "")]
        [InlineData("<R><Status>no number</Status></R>", false, -1, "Unknown error")]
        public void Get_status_looks_in_three_places(string xml, bool found, int num, string text)
        {
            XmlDocument d = new XmlDocument();
            d.LoadXml(xml);
            // get_status is private, so it is called through reflection. Invoke writes the ref and
            // out results back into this array, which is how args[2] and args[3] are read.
            object[] args = { d.DocumentElement, "SupportUploadResponse", 0, null };
            object ok = typeof(Inspection).GetMethod("get_status", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new Inspection(null), args);
            Assert.Equal(found, ok);
            Assert.Equal(num, args[2]);
            Assert.Equal(text, args[3]);
        }

        /// <summary>
        /// The path is trimmed, any trailing backslash is dropped, and the first part is matched
        /// case-insensitively against the five root names. The matched root is returned and the
        /// rest stays in path. A near-match such as HKEY_LOCAL_MACHINEX gives null and leaves path
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("HKEY_LOCAL_MACHINE\\SOFTWARE\\TalriVia\\", "HKEY_LOCAL_MACHINE", "SOFTWARE\\TalriVia")]
        [InlineData(" hkey_current_user\\Software ", "HKEY_CURRENT_USER", "Software")]
        [InlineData("HKEY_USERS", "HKEY_USERS", "")]
        [InlineData("HKEY_CLASSES_ROOT\\.txt", "HKEY_CLASSES_ROOT", ".txt")]
        [InlineData("HKEY_CURRENT_CONFIG\\System", "HKEY_CURRENT_CONFIG", "System")]
        [InlineData("HKEY_LOCAL_MACHINEX\\SOFTWARE", null, "HKEY_LOCAL_MACHINEX\\SOFTWARE")]
        public void Prep_reg_path_splits_off_the_root_key(string path, string root, string rest)
        {
            RegistryKey key = InspectionWizard.prep_reg_path(ref path);
            // The key name is upper-cased because the expected roots are written that way.
            Assert.Equal(root, key == null ? null : key.Name.ToUpper());
            Assert.Equal(rest, path);
        }

        /// <summary>
        /// The list starts with one key. A blank entry is refused with a prompt, and an entry
        /// without a root key is refused. The same key in other case is accepted silently but not
        /// added twice. A new key is added, making two.
        /// </summary>
        [Theory]
        [InlineData("  ", "Enter a new key", 1)]
        [InlineData("SOFTWARE\\TalriVia", "must begin with one of the standard root keys", 1)]
        [InlineData("hkey_local_machine\\software\\talrivia\\faxconnector", null, 1)]
        [InlineData("HKEY_CURRENT_USER\\Software\\TalriVia", null, 2)]
        public void Options_registry_key_rules(string key, string message, int count)
        {
            INSPECTION_DATA id = new INSPECTION_DATA();
            id.reg_keys.Add("HKEY_LOCAL_MACHINE\\SOFTWARE\\TalriVia\\FaxConnector");
            List<string> shown = new List<string>();
            using (InspectionOptions io = new InspectionOptions(id))
            {
                io.Show();
                find<TabControl>(io, "tabControl1").SelectedIndex = 3;
                find<TextBox>(io, "KeyTextBox").Text = key;
                modal(() => find<Button>(io, "RegAddButton").PerformClick(), (f, m) => shown.Add(m));
                Assert.Equal(count, find<ListView>(io, "RegList").Items.Count);
                // Refused input stays in the text box; accepted input, even a duplicate, clears
                // it.
                Assert.Equal(message == null ? "" : key, find<TextBox>(io, "KeyTextBox").Text);
                // OK copies the dialog's list back into id.reg_keys, which the last assertion
                // counts.
                find<Button>(io, "MyOKButton").PerformClick();
            }
            // Each refusal must show exactly one message box, carrying the expected text.
            if (message == null) Assert.Empty(shown);
            else Assert.Contains(message, Assert.Single(shown));
            Assert.Equal(count, id.reg_keys.Count);
        }
    }
}
