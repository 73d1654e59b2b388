using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using TalriVia;

namespace LoaderNET
{
    /// <summary>
    /// Record types of the connector's activity log. 0 (no member) is any other record, shown as
    /// its plain message.
    /// </summary>
    internal enum UM_FAX_LOG_TYPE
    {
        FAX_JOB_PROGRESS = 1,
        FAX_JOB_STATUS = 2,
        FAX_PERMANENT_ROUTING_RUNNING = 3,
        /// <summary>
        /// Made by the reader, not written to the file: the log was emptied or replaced.
        /// </summary>
        LOG_WAS_WIPED = 4
    }

    /// <summary>
    /// One activity log record. node is the record's own node in the list read_log_records
    /// returns, so the window can move it, once detached, into its cache.
    /// </summary>
    internal class UM_FAX_LOG_RECORD
    {
        internal DateTime time;
        internal Utils.LogLevels level;
        internal UM_FAX_LOG_TYPE type;
        internal SMALL_PROPS info = new SMALL_PROPS();
        internal LinkedListNode<UM_FAX_LOG_RECORD> node;
    }

    /// <summary>
    /// Where the last read_log_records call stopped: the byte offset after the last whole line
    /// read, and the file's first line, which tells a replaced file from a grown one.
    /// </summary>
    internal class UM_FAX_LOG_CONTINUE
    {
        internal long position = 0;
        internal byte[] first_line = null;
    }

    /// <summary>
    /// Reader of the connector's activity log, the file log_path\log_name.log (UTF-8), which the
    /// connector appends to. One record a line, fields separated by a TAB:
    ///     time  level  type  Name=Value  Name=Value ...
    /// time: yyyy-MM-dd HH:mm:ss (local time); level: Brief or Debug; type: a UM_FAX_LOG_TYPE name
    /// (FAX_JOB_PROGRESS, FAX_JOB_STATUS, FAX_PERMANENT_ROUTING_RUNNING), any other word for a
    /// plain message. Names and values write a backslash as \\, a TAB as \t, a line feed as \n and
    /// a carriage return as \r. Names read: Message, StatusNum (0 = success), Status, Name, Number,
    /// CallerId, PageCount. Example:
    ///     2026-12-14 10:15:02	Brief	FAX_JOB_STATUS	Message=Fax received	StatusNum=0	CallerId=555 0100	PageCount=2
    /// A line is read once it ends with a line feed; a line that does not parse is skipped.
    /// </summary>
    internal class UM_FAX_LOG_FILE
    {
        internal const string time_format = "yyyy-MM-dd HH:mm:ss";
        internal readonly string log_file_name;

        public UM_FAX_LOG_FILE(string log_path, string log_name)
        {
            log_file_name = Path.Combine(log_path, log_name + ".log");
        }

        /// <summary>
        /// Returns the records added since the last call with the same lc, oldest first. A file
        /// now shorter than lc's position, gone, or with another first line was wiped: a
        /// LOG_WAS_WIPED record comes first and the file is read from its start. A file that
        /// cannot be opened now gives no records; the next call tries again.
        /// </summary>
        public LinkedList<UM_FAX_LOG_RECORD> read_log_records(UM_FAX_LOG_CONTINUE lc)
        {
            LinkedList<UM_FAX_LOG_RECORD> list = new LinkedList<UM_FAX_LOG_RECORD>();
            byte[] data = new byte[0];
            byte[] head = new byte[0];
            try
            {
                if (File.Exists(log_file_name))
                {
                    using (FileStream fs = new FileStream(log_file_name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        long length = fs.Length;
                        if (lc.first_line != null && length >= lc.first_line.Length)
                        {
                            head = read_bytes(fs, 0, lc.first_line.Length);
                        }
                        if (lc.position > length || (lc.first_line != null && !same_bytes(head, lc.first_line)))
                        {
                            lc.position = 0;
                        }
                        data = read_bytes(fs, lc.position, (int)(length - lc.position));
                    }
                }
                else
                {
                    lc.position = 0;
                }
            }
            catch (IOException)
            {
                return list;
            }
            catch (UnauthorizedAccessException)
            {
                return list;
            }

            if (lc.position == 0 && lc.first_line != null)
            {
                lc.first_line = null;
                UM_FAX_LOG_RECORD wiped = new UM_FAX_LOG_RECORD();
                wiped.time = DateTime.Now;
                wiped.level = Utils.LogLevels.Brief;
                wiped.type = UM_FAX_LOG_TYPE.LOG_WAS_WIPED;
                wiped.info["Message"] = "The log was emptied or replaced; reading starts over";
                wiped.node = list.AddLast(wiped);
            }

            int start = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] != (byte)'\n')
                {
                    continue;
                }
                if (lc.first_line == null)
                {
                    lc.first_line = new byte[i + 1];
                    Array.Copy(data, lc.first_line, i + 1);
                }
                UM_FAX_LOG_RECORD lr = parse_line(Encoding.UTF8.GetString(data, start, i - start).TrimEnd('\r'));
                if (lr != null)
                {
                    lr.node = list.AddLast(lr);
                }
                start = i + 1;
            }
            lc.position += start;

            return list;
        }

        private static byte[] read_bytes(FileStream fs, long offset, int count)
        {
            byte[] buffer = new byte[count];
            fs.Seek(offset, SeekOrigin.Begin);
            int got = 0, n;
            while (got < count && (n = fs.Read(buffer, got, count - got)) > 0)
            {
                got += n;
            }
            if (got < count)
            {
                Array.Resize(ref buffer, got);
            }
            return buffer;
        }

        private static bool same_bytes(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Null when the line lacks a valid time, level or type field.
        /// </summary>
        private static UM_FAX_LOG_RECORD parse_line(string line)
        {
            string[] fields = line.Split('\t');
            UM_FAX_LOG_RECORD lr = new UM_FAX_LOG_RECORD();
            if (fields.Length < 3 ||
                !DateTime.TryParseExact(fields[0], time_format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out lr.time) ||
                !Enum.IsDefined(typeof(Utils.LogLevels), fields[1]))
            {
                return null;
            }
            lr.level = (Utils.LogLevels)Enum.Parse(typeof(Utils.LogLevels), fields[1]);
            if (Enum.IsDefined(typeof(UM_FAX_LOG_TYPE), fields[2]))
            {
                lr.type = (UM_FAX_LOG_TYPE)Enum.Parse(typeof(UM_FAX_LOG_TYPE), fields[2]);
            }

            for (int i = 3; i < fields.Length; i++)
            {
                int eq = fields[i].IndexOf('=');
                if (eq > 0)
                {
                    lr.info[unescape(fields[i].Substring(0, eq))] = unescape(fields[i].Substring(eq + 1));
                }
            }
            return lr;
        }

        private static string unescape(string s)
        {
            if (s.IndexOf('\\') < 0)
            {
                return s;
            }
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    switch (s[++i])
                    {
                    case 't': c = '\t'; break;
                    case 'n': c = '\n'; break;
                    case 'r': c = '\r'; break;
                    default: c = s[i]; break;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
