using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace TalriVia
{
    /// <summary>
    /// The client side of the loader (FaxConnectorForExchangeUM.exe): reads the loader's state log
    /// &lt;config&gt;.log.xml, which the running loader (LOADER_SERVER) writes, and asks a running loader to
    /// unload through its named unload event. The log:
    ///   &lt;Loader&gt;&lt;ProcessId/&gt;&lt;ServiceName/&gt;&lt;State/&gt;[&lt;Error/&gt;]
    ///     &lt;Module&gt;&lt;FileName/&gt;&lt;Description/&gt;&lt;Version/&gt;&lt;State/&gt;&lt;Output/&gt;&lt;/Module&gt;...&lt;/Loader&gt;
    /// A loader runs when State is Loaded and ProcessId names a live process.
    /// </summary>
    public class LOADER_CLIENT
    {
        const uint EVENT_MODIFY_STATE = 0x0002;

        [DllImport("kernel32", SetLastError = true)]
        private static extern int OpenEvent(uint desired_access, bool inherit_handle, string name);

        [DllImport("kernel32")]
        private static extern bool SetEvent(int handle);

        [DllImport("kernel32")]
        private static extern bool CloseHandle(int handle);

        private readonly string m_loader_config_file;

        public LOADER_CLIENT(string loader_config_file)
        {
            m_loader_config_file = loader_config_file;
        }

        public static string get_log_file_name(string loader_config_file)
        {
            return Path.ChangeExtension(loader_config_file, ".log.xml");
        }

        /// <summary>
        /// Name of the event a loader of this config waits on until it is told to unload; the same
        /// config file (in any case) gives the same name in every process.
        /// </summary>
        public static string get_unload_event_name(string loader_config_file)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(loader_config_file).ToLowerInvariant()));
            return "TalriVia.LoaderUnload." + BitConverter.ToString(hash).Replace("-", "");
        }

        /// <summary>
        /// null = no loader runs for this config, "" = one runs as an application, otherwise the name of
        /// the service it runs as.
        /// </summary>
        public string name_if_loaded_as_service
        {
            get
            {
                XmlDocument log = read_log(m_loader_config_file);
                if (!is_running(log))
                    return null;
                XmlNode xn = log.DocumentElement.SelectSingleNode("ServiceName");
                return (xn == null) ? "" : xn.InnerText;
            }
        }

        /// <summary>
        /// Sets the unload event of the loader running for this config (from any process). False when
        /// no such event exists.
        /// </summary>
        public bool signal_server_to_unload()
        {
            int h = OpenEvent(EVENT_MODIFY_STATE, false, get_unload_event_name(m_loader_config_file));
            if (h == 0)
                return false;
            bool b = SetEvent(h);
            CloseHandle(h);
            return b;
        }

        /// <summary>
        /// Records a fatal error as the log's Error. The log of a running loader keeps the rest of its
        /// content; otherwise the log is written anew for this process, Unloaded and without modules.
        /// </summary>
        public void save_fatal_error_to_log(string error_text)
        {
            XmlDocument log = read_log(m_loader_config_file);
            if (!is_running(log)) {
                save_log(m_loader_config_file, "", "Unloaded", error_text, null);
                return;
            }
            XmlElement root = log.DocumentElement;
            XmlNode err = root.SelectSingleNode("Error");
            if (err == null) {
                err = log.CreateElement("Error");
                root.InsertAfter(err, root.SelectSingleNode("State"));
            }
            err.InnerText = error_text;
            save_log_doc(m_loader_config_file, log);
        }

        /// <summary>
        /// For the config tool: is_running as above, err = the first Module whose State is LoadFailure
        /// (null when none). Returns the logged State, null when there is no readable log.
        /// </summary>
        public static string get_load_state(string loader_config_file, out bool is_running, out XmlNode err)
        {
            XmlDocument log = read_log(loader_config_file);
            is_running = LOADER_CLIENT.is_running(log);
            err = null;
            if (log == null)
                return null;
            err = log.DocumentElement.SelectSingleNode("Module[State='LoadFailure']");
            XmlNode state = log.DocumentElement.SelectSingleNode("State");
            return (state == null) ? "" : state.InnerText;
        }

        /// <summary>
        /// Writes the whole log for this process. write_modules (may be null) writes one Module section
        /// per module, in load order.
        /// </summary>
        public static void save_log(string loader_config_file, string service_name, string state, string error_text, Action<XML_TEXT_TAGLIST> write_modules)
        {
            string tmp = get_log_file_name(loader_config_file) + ".tmp";
            using (XmlTextWriter w = new XmlTextWriter(tmp, new UTF8Encoding(false))) {
                w.Formatting = Formatting.Indented;
                w.WriteStartDocument();
                XML_TEXT_TAGLIST xtt = new XML_TEXT_TAGLIST(w);
                xtt.BeginSection("Loader");
                xtt.AddTag("ProcessId", Process.GetCurrentProcess().Id.ToString());
                xtt.AddTag("ServiceName", service_name);
                xtt.AddTag("State", state);
                if (!String.IsNullOrEmpty(error_text))
                    xtt.AddTag("Error", error_text);
                if (write_modules != null)
                    write_modules(xtt);
                xtt.EndSection();
                w.WriteEndDocument();
            }
            replace_log(tmp, get_log_file_name(loader_config_file));
        }

        private static void save_log_doc(string loader_config_file, XmlDocument log)
        {
            string tmp = get_log_file_name(loader_config_file) + ".tmp";
            log.Save(tmp);
            replace_log(tmp, get_log_file_name(loader_config_file));
        }

        // Readers in other processes see either the old or the new log, never a half-written one.
        private static void replace_log(string tmp, string log_file)
        {
            if (File.Exists(log_file))
                File.Replace(tmp, log_file, null);
            else
                File.Move(tmp, log_file);
        }

        // null when the log is missing or unreadable
        private static XmlDocument read_log(string loader_config_file)
        {
            try {
                XmlDocument log = new XmlDocument();
                log.Load(get_log_file_name(loader_config_file));
                return (log.DocumentElement == null) ? null : log;
            }
            catch {
                return null;
            }
        }

        private static bool is_running(XmlDocument log)
        {
            if (log == null)
                return false;
            XmlNode state = log.DocumentElement.SelectSingleNode("State");
            XmlNode pid = log.DocumentElement.SelectSingleNode("ProcessId");
            int id;
            if (state == null || state.InnerText != "Loaded" || pid == null || !Int32.TryParse(pid.InnerText, out id))
                return false;
            return is_process_alive(id);
        }

        /// <summary>
        /// Whether the process that wrote a state log (its ProcessId) still runs.
        /// </summary>
        public static bool is_process_alive(int pid)
        {
            try {
                using (Process p = Process.GetProcessById(pid))
                    return !p.HasExited;
            }
            catch {
                return false;
            }
        }
    }
}
