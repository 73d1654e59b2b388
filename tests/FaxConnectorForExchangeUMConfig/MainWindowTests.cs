/*
 * Tests the main window's log list and LDR_UTIL's view of the loader state log. The constructor
 * prepares Program through TestSetup.start, then derives the state log path from the connector
 * config file name and the activity log path from the log path and name. It also writes a
 * Global.xml naming the connector config, in the folder where LDR_UTIL looks; Dispose deletes all
 * three files. get and tick reach private fields and the timer handler by reflection, so the list
 * refreshes exactly when a test asks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalriVia;
using Xunit;

namespace TalriVia.Tests
{
    /// <summary>
    /// The main window (created as Main does after the licence check): its log list, and
    /// LDR_UTIL reading the loader state log beside the connector config that Global.xml names.
    /// </summary>
    [Collection(TestSetup.Collection)]
    public class MainWindowTests : IDisposable
    {
        readonly string state_log;
        readonly string activity_log;
        // LDR_UTIL reads Global.xml from Application.StartupPath, in a test the testhost's folder.
        readonly string global_xml = Path.Combine(Application.StartupPath, "Global.xml");

        public MainWindowTests()
        {
            TestSetup.start("Complete");
            // LOADER_CLIENT gives the name of the state log that belongs to this connector config
            // file.
            state_log = LOADER_CLIENT.get_log_file_name(Program.umfu.cfg_xml_filename);
            activity_log = Path.Combine(Program.umfu.cfg_log_path, Program.umfu.cfg_log_name + ".log");
            File.WriteAllText(global_xml, "<Global><UMFaxXmlFile>" + Program.umfu.cfg_xml_filename + "</UMFaxXmlFile></Global>");
        }

        public void Dispose()
        {
            File.Delete(global_xml);
            File.Delete(state_log);
            File.Delete(activity_log);
        }

        static T get<T>(object o, string name)
        {
            // A wrong field name gives a null FieldInfo and throws, which fails the test.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static string[] rows(FaxConnectorForExchangeUMConfig w)
        {
            // Column 1 of each row holds the text the tests compare, for example b1 or the joined
            // job status.
            return get<ListView>(w, "LogListView").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
        }

        static void tick(FaxConnectorForExchangeUMConfig w)
        {
            // The private timer handler is called directly, so new records are read only at the
            // points the test chooses.
            w.GetType().GetMethod("LogUpdateTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, new object[] { null, null });
        }

        [Fact]
        public void log_list_adds_new_records_and_follows_level_and_direction()
        {
            Directory.CreateDirectory(Program.umfu.cfg_log_path);
            // The log holds a brief message, a debug message and a failed job status.
            File.WriteAllText(activity_log,
                MainWindowLogTests.line("2026-12-14 10:00:01", "Brief", "MSG", "Message=b1") +
                MainWindowLogTests.line("2026-12-14 10:00:02", "Debug", "MSG", "Message=d1") +
                MainWindowLogTests.line("2026-12-14 10:00:03", "Brief", "FAX_JOB_STATUS", "Message=Failed", "StatusNum=7", "Status=Busy", "CallerId=555", "PageCount=1"));
            CMD_LINE cl = new CMD_LINE(new string[0]);
            using (FaxConnectorForExchangeUMConfig w = new FaxConnectorForExchangeUMConfig(ref cl))
            {
                // The job status row joins the message, status, caller id and page count with
                // commas, all taken from the fields written above.
                string err = "Failed, Busy, 555, 1 pages";
                // Expected rows are given in file order and reversed when new records are shown on
                // top, so the checks hold for either starting direction.
                Func<string[], string[]> shown = a => get<bool>(w, "log_show_new_on_top") ? a.Reverse().ToArray() : a;
                // At the brief level the debug record d1 is left out.
                tick(w);
                Assert.Equal(shown(new[] { "b1", err }), rows(w));
                ListViewItem red = get<ListView>(w, "LogListView").Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == err);
                // A failed job status is drawn in red with image index 2.
                Assert.Equal(System.Drawing.Color.Red, red.ForeColor);
                Assert.Equal(2, red.ImageIndex);

                // Switching to Debug rebuilds the list from the records already read, putting d1
                // in its file position.
                get<ToolStripMenuItem>(w, "DebugMenuItem").PerformClick();
                Assert.Equal(shown(new[] { "b1", "d1", err }), rows(w));
                bool top = get<bool>(w, "log_show_new_on_top");
                // Flipping the direction toggles the flag. shown reads the flag again, so the same
                // expected order must still match.
                get<ToolStripButton>(w, "ListDirectionButton").PerformClick();
                Assert.NotEqual(top, get<bool>(w, "log_show_new_on_top"));
                Assert.Equal(shown(new[] { "b1", "d1", err }), rows(w));
                get<ToolStripMenuItem>(w, "BriefMenuItem").PerformClick();
                Assert.Equal(shown(new[] { "b1", err }), rows(w));

                // A record appended later shows up at the next tick, after the existing rows in
                // file order.
                File.AppendAllText(activity_log, MainWindowLogTests.line("2026-12-14 10:00:04", "Brief", "MSG", "Message=b2"));
                tick(w);
                Assert.Equal(shown(new[] { "b1", err, "b2" }), rows(w));
            }
        }

        /// <summary>
        /// A loader state log as LOADER_SERVER writes it; live = the ProcessId names a live process.
        /// </summary>
        void write_state(string how)
        {
            bool live = how != "error" && how != "failed dead";
            // The loading and error cases report the loader as Unloaded; all other cases report it
            // as Loaded.
            string state = how == "loading" || how == "error" ? "Unloaded" : "Loaded";
            // Live cases use this test process's own id; the error and failed dead cases use the
            // fixed other id.
            string xml = "<Loader><ProcessId>" + (live ? Process.GetCurrentProcess().Id : 99999999) + "</ProcessId>" +
                "<ServiceName>FaxConnectorForExchangeUM</ServiceName><State>" + state + "</State>" +
                (how == "error" ? "<Error>Missing &lt;Loader&gt; node</Error>" : "") +
                "<Module><FileName>a.dll</FileName><Description>A</Description><Version>1.0</Version><State>Loaded</State><Output>ok</Output></Module>";
            if (how == "user global")
            {
                // Global.xml is rewritten so it no longer names the connector config.
                File.WriteAllText(global_xml, "<Global><OtherXmlFile>Other.xml</OtherXmlFile></Global>");
            }
            if (how.StartsWith("failed"))
            {
                // Failed cases add a second module in LoadFailure state, with its output.
                xml += "<Module><FileName>b.dll</FileName><Description>Fax line</Description><Version>2.1</Version><State>LoadFailure</State><Output>No fax device</Output></Module>";
            }
            File.WriteAllText(state_log, xml + "</Loader>");
        }

        [Theory]
        [InlineData("loaded", false, "")]
        [InlineData("failed", true, "[FileName]|b.dll||[Description]|Fax line||[Version]|2.1||[State]|LoadFailure||[Output]|No fax device||")]
        [InlineData("failed dead", true, "[FileName]|b.dll||[Description]|Fax line||[Version]|2.1||[State]|LoadFailure||[Output]|No fax device||")]
        [InlineData("error", true, "Missing <Loader> node|")]
        [InlineData("user global", true, "Global.xml does not list ")]
        public void ldr_util_reports_the_loader_error(string how, bool with_error, string text)
        {
            write_state(how);
            Assert.Equal(with_error, LDR_UTIL.is_with_error());
            // In the expected text, | stands for a line break. A failed module is reported as
            // bracketed field names followed by their values, whether or not the process is alive.
            Assert.StartsWith(text.Replace("|", Environment.NewLine), LDR_UTIL.get_log_error());
        }

        /// <summary>
        /// Waiting ends at once when the state log is missing, shows Loaded, has a failed module,
        /// or Global.xml does not list the config. Only the Unloaded state with no error makes it
        /// wait the full second.
        /// </summary>
        [Theory]
        [InlineData("none", false)]
        [InlineData("loaded", false)]
        [InlineData("user global", false)]
        [InlineData("failed", false)]
        [InlineData("loading", true)]
        public void wait_for_load_ends_on_beginning_user_provided_global_or_error(string how, bool waits)
        {
            if (how != "none")
            {
                write_state(how);
            }
            Stopwatch sw = Stopwatch.StartNew();
            LDR_UTIL.wait_for_load(1);
            // The 0.2 s margin over the one-second timeout separates a full wait from a quick
            // return.
            Assert.Equal(waits, sw.Elapsed.TotalSeconds > 1.2);
        }
    }
}
