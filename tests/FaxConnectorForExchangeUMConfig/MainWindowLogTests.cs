/*
 * Checks that UM_FAX_LOG_FILE reads a tab-separated log in steps, with a UM_FAX_LOG_CONTINUE
 * carrying the read position from one call to the next. Each test gets its own temp folder, which
 * Dispose removes. line builds one record as time, level, type and key=value fields joined by
 * tabs, ended by a newline, and the main window tests reuse it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LoaderNET;
using Xunit;

namespace TalriVia.Tests
{
    /// <summary>
    /// UM_FAX_LOG_FILE: the main window's log list reads only what was added since its last read,
    /// and starts over with a LOG_WAS_WIPED record when the log was emptied or replaced.
    /// </summary>
    public class MainWindowLogTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the GUID gives every test its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "h001main_log_" + Guid.NewGuid().ToString("N"));
        readonly string log;

        public MainWindowLogTests()
        {
            Directory.CreateDirectory(dir);
            log = Path.Combine(dir, "FaxLog.log");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        internal static string line(string time, string level, string type, params string[] info)
        {
            // With no info fields no trailing tab is added. For example,
            // line("t","Brief","MSG","Message=b1") gives t, Brief, MSG and Message=b1 separated by
            // tabs, then a newline.
            return time + "\t" + level + "\t" + type + (info.Length > 0 ? "\t" + String.Join("\t", info) : "") + "\n";
        }

        void append(string text)
        {
            // UTF-8 without a BOM, so no byte-order mark is written at the start of a new file.
            File.AppendAllText(log, text, new UTF8Encoding(false));
        }

        [Fact]
        public void read_log_records_returns_only_records_added_since_the_last_call()
        {
            UM_FAX_LOG_FILE lf = new UM_FAX_LOG_FILE(dir, "FaxLog");
            UM_FAX_LOG_CONTINUE lc = new UM_FAX_LOG_CONTINUE();
            Assert.Empty(lf.read_log_records(lc));   // no file yet

            // The batch mixes four kinds of line: a good record with an escaped tab in a field, a
            // line that is not a record, a record of an unknown type with an escaped newline, and
            // a last line with no newline yet.
            append(line("2026-12-14 10:00:01", "Brief", "FAX_JOB_STATUS", "Message=Fax received", "StatusNum=-2", "CallerId=555\\t0100", "PageCount=2"));
            append("not a record\n");
            append(line("2026-12-14 10:00:02", "Debug", "SOMETHING_ELSE", "Message=two\\nlines"));
            append("2026-12-14 10:00:03\tBrief\tFAX_JOB_PR");   // the writer is mid-line
            List<UM_FAX_LOG_RECORD> first = lf.read_log_records(lc).ToList();

            // Only the two complete records come back. The junk line is skipped, and the partial
            // line waits for its newline.
            Assert.Equal(2, first.Count);
            Assert.Equal(new DateTime(2026, 12, 14, 10, 0, 1), first[0].time);
            Assert.Equal(UM_FAX_LOG_TYPE.FAX_JOB_STATUS, first[0].type);
            Assert.Equal(Utils.LogLevels.Brief, first[0].level);
            Assert.Equal(-2, first[0].info.get_int("StatusNum"));
            Assert.Equal("555\t0100", first[0].info["CallerId"]);
            // An unrecognised type name maps to enum value 0; the record is not dropped.
            Assert.Equal((UM_FAX_LOG_TYPE)0, first[1].type);
            Assert.Equal(Utils.LogLevels.Debug, first[1].level);
            Assert.Equal("two\nlines", first[1].info["Message"]);
            // A record's node holds the record itself as its Value.
            Assert.Same(first[1], first[1].node.Value);

            Assert.Empty(lf.read_log_records(lc));
            // The rest of the partial line arrives first, so the reader must join it to the
            // earlier tail to form one FAX_JOB_PROGRESS record.
            append("OGRESS\tName=Ann\n" + line("2026-12-14 10:00:04", "Brief", "FAX_PERMANENT_ROUTING_RUNNING"));
            List<UM_FAX_LOG_RECORD> next = lf.read_log_records(lc).ToList();
            Assert.Equal(new[] { UM_FAX_LOG_TYPE.FAX_JOB_PROGRESS, UM_FAX_LOG_TYPE.FAX_PERMANENT_ROUTING_RUNNING }, next.Select(r => r.type).ToArray());
            Assert.Equal("Ann", next[0].info["Name"]);
        }

        [Theory]
        [InlineData("emptied")]
        [InlineData("replaced")]
        [InlineData("deleted")]
        public void a_wiped_log_gives_LOG_WAS_WIPED_and_is_read_from_its_start(string how)
        {
            UM_FAX_LOG_FILE lf = new UM_FAX_LOG_FILE(dir, "FaxLog");
            UM_FAX_LOG_CONTINUE lc = new UM_FAX_LOG_CONTINUE();
            append(line("2026-12-14 10:00:01", "Brief", "FAX_JOB_STATUS", "Message=old"));
            append(line("2026-12-14 10:00:02", "Brief", "FAX_JOB_STATUS", "Message=old"));
            Assert.Equal(2, lf.read_log_records(lc).Count);

            // After the first read the file is deleted, then left as an empty file, rewritten with
            // new content, or left missing.
            File.Delete(log);
            string[] expected = { };
            if (how == "emptied")
            {
                // Appending an empty string creates an empty file.
                append("");
            }
            else if (how == "replaced")
            {
                // longer than before, so only its first line tells it from the old file
                for (int i = 0; i < 3; i++)
                {
                    append(line("2026-12-14 11:00:0" + i, "Brief", "FAX_JOB_STATUS", "Message=new" + i));
                }
                expected = new[] { "new0", "new1", "new2" };
            }
            List<UM_FAX_LOG_RECORD> list = lf.read_log_records(lc).ToList();

            // The first record is LOG_WAS_WIPED in every case, followed by whatever the new file
            // holds.
            Assert.Equal(UM_FAX_LOG_TYPE.LOG_WAS_WIPED, list[0].type);
            Assert.Equal(expected, list.Skip(1).Select(r => r.info.get_str("Message")));
            // After the wipe the position tracks the new file, so an immediate read finds nothing
            // and a later append is read on its own.
            Assert.Empty(lf.read_log_records(lc));
            append(line("2026-12-14 12:00:00", "Brief", "FAX_JOB_STATUS", "Message=after"));
            Assert.Equal(new[] { "after" }, lf.read_log_records(lc).Select(r => r.info.get_str("Message")));
        }
    }
}
