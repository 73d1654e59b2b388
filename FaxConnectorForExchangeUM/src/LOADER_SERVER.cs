using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace TalriVia
{
    /// <summary>
    /// The loader's state, as written to the state log &lt;config&gt;.log.xml.
    /// </summary>
    public enum LOADER_SERVER_STATE {
        Unloaded,
        Loaded
    }

    /// <summary>
    /// Loads the modules named in the loader config, on the thread that runs loader_server, and
    /// records the loader's and the modules' state in &lt;config&gt;.log.xml (read by LOADER_CLIENT).
    /// The config (root element of any name):
    ///   &lt;Loader&gt;
    ///     &lt;LoadAsApplication&gt;1&lt;/LoadAsApplication&gt;   1 = run as an application, else as service ServiceName
    ///     &lt;ServiceName&gt;name&lt;/ServiceName&gt;
    ///     &lt;Module&gt;&lt;FileName&gt;x.dll&lt;/FileName&gt;&lt;TypeName&gt;ns.Class&lt;/TypeName&gt;&lt;/Module&gt;   one or more, in load order
    ///     (DebugFile, NotificationDll, NotificationArgs, StackKb: read by SERVICE_LOADER.Main)
    ///   &lt;/Loader&gt;
    /// A module is loaded like the notification plug-in: Assembly.LoadFrom (a bare file name is looked
    /// for beside the executable first), CreateInstance(TypeName), then its public Load(string
    /// loader_config_file) is called, whose result is the module's Output. module_unload_all calls its
    /// public Unload().
    /// </summary>
    public class LOADER_SERVER
    {
        // Named events that other processes (the loader app, the loader monitor) wait on.
        const string ldr_app_action_event_name = "TalriVia.LoaderAppAction";
        const string ldr_monitor_freeze_event_name = "TalriVia.LoaderMonitorFreeze";

        class MODULE {
            public string file_name;
            public string type_name;
            public string description = "";
            public string version = "";
            public NOTIFICATION_STATE state = NOTIFICATION_STATE.Unloaded;    // Loaded, LoadFailure or Unloaded
            public string output = "";
            public object instance = null;
        }

        // a call handed to the server thread
        class REQUEST {
            public Func<object> work;
            public object result = null;
            public Exception error = null;
            public ManualResetEvent done = new ManualResetEvent(false);
        }

        public ManualResetEvent m_startup_event = new ManualResetEvent(false);
        public ManualResetEvent m_server_shutdown_event = new ManualResetEvent(false);
        // set by LOADER_CLIENT.signal_server_to_unload in another process; 0 = not created
        public int m_do_unload_event = 0;

        private readonly object m_lock = new object();
        private string m_cfg_file = null;
        private string m_run_name = "";
        private bool m_load_as_application = false;
        private string m_service_name = "";
        private List<MODULE> m_modules = new List<MODULE>();
        private LOADER_SERVER_STATE m_state = LOADER_SERVER_STATE.Unloaded;
        private string m_error = null;
        private string m_last_error_str = "";
        private readonly Queue<REQUEST> m_requests = new Queue<REQUEST>();
        private readonly AutoResetEvent m_request_event = new AutoResetEvent(false);
        private Thread m_server_thread = null;
        private bool m_serving = false;

        public LOADER_SERVER() { }

        public string last_error_str { get { return m_last_error_str; } }
        public bool LoadAsApplication { get { return m_load_as_application; } }
        public string ServiceName { get { return m_service_name; } }

        /// <summary>
        /// Module ids in load order (1..n).
        /// </summary>
        public int[] module_id_array
        {
            get
            {
                lock (m_lock) {
                    int[] ids = new int[m_modules.Count];
                    for (int i = 0; i < ids.Length; i++)
                        ids[i] = i + 1;
                    return ids;
                }
            }
        }

        /// <summary>
        /// Loads cfg_file into xd and reads the Loader settings. service_name_or_empty is the name the
        /// loader runs under ("" = as the config says). False with last_error_str on a bad file; xd
        /// keeps what could be read.
        /// </summary>
        public bool load_loader_config(string cfg_file, string service_name_or_empty, XmlDocument xd)
        {
            m_cfg_file = cfg_file;
            try {
                xd.Load(cfg_file);
                XmlNode ldr = xd.DocumentElement.SelectSingleNode("Loader");
                if (ldr == null)
                    throw new Exception("Missing <Loader> node");
                bool as_app = node_text(ldr, "LoadAsApplication") == "1";
                string svc = node_text(ldr, "ServiceName");
                if (!as_app && svc == "")
                    throw new Exception("<ServiceName> is empty and <LoadAsApplication> is not 1");
                List<MODULE> modules = new List<MODULE>();
                foreach (XmlNode xn in ldr.SelectNodes("Module")) {
                    MODULE m = new MODULE();
                    m.file_name = node_text(xn, "FileName");
                    m.type_name = node_text(xn, "TypeName");
                    if (m.file_name == "" || m.type_name == "")
                        throw new Exception("A <Module> lacks <FileName> or <TypeName>");
                    modules.Add(m);
                }
                if (modules.Count == 0)
                    throw new Exception("No <Module> in <Loader>");
                lock (m_lock) {
                    m_load_as_application = as_app;
                    m_service_name = svc;
                    m_modules = modules;
                    m_run_name = (service_name_or_empty != "") ? service_name_or_empty : (as_app ? "" : svc);
                }
                m_last_error_str = "";
                return true;
            }
            catch (Exception ex) {
                m_last_error_str = "Unable to load the loader config '" + cfg_file + "': " + ex.Message;
                return false;
            }
        }

        private static string node_text(XmlNode node, string name)
        {
            XmlNode xn = node.SelectSingleNode(name);
            return (xn == null) ? "" : xn.InnerText.Trim();
        }

        /// <summary>
        /// Runs on the loader's background thread: reads the config, creates the unload event, sets
        /// m_startup_event, then serves module_load and module_unload_all calls on this thread until
        /// m_server_shutdown_event is set.
        /// </summary>
        public void loader_server(string cfg_file, string service_name_or_empty)
        {
            try {
                if (!load_loader_config(cfg_file, service_name_or_empty, new XmlDocument()))
                    throw new Exception(m_last_error_str);
                int h = W32Event.CreateEvent(IntPtr.Zero, true, false, LOADER_CLIENT.get_unload_event_name(cfg_file));
                if (h == 0)
                    throw new Exception("Unable to create the unload event, error " + Marshal.GetLastWin32Error());
                m_do_unload_event = h;
                lock (m_lock) {
                    m_server_thread = Thread.CurrentThread;
                    m_serving = true;
                    m_state = LOADER_SERVER_STATE.Unloaded;
                    m_error = null;
                }
                write_log();
            }
            catch {
                // start_load waits for this event: it must not wait for a server that never starts
                m_startup_event.Set();
                throw;
            }
            m_startup_event.Set();

            try {
                WaitHandle[] waits = new WaitHandle[] { m_server_shutdown_event, m_request_event };
                while (WaitHandle.WaitAny(waits) != 0)
                    run_requests();
            }
            finally {
                lock (m_lock)
                    m_serving = false;
                run_requests();   // calls queued before the shutdown
                int h = m_do_unload_event;
                m_do_unload_event = 0;
                W32Event.CloseHandle(h);
            }
        }

        private void run_requests()
        {
            for (;;) {
                REQUEST r;
                lock (m_lock) {
                    if (m_requests.Count == 0)
                        return;
                    r = m_requests.Dequeue();
                }
                try {
                    r.result = r.work();
                }
                catch (Exception ex) {
                    r.error = ex;
                }
                r.done.Set();
            }
        }

        // Runs work on the server thread and waits for it; runs it here when this is the server thread
        // or no server thread serves.
        private object call_on_server_thread(Func<object> work)
        {
            REQUEST r = null;
            lock (m_lock) {
                if (m_serving && Thread.CurrentThread != m_server_thread) {
                    r = new REQUEST();
                    r.work = work;
                    m_requests.Enqueue(r);
                }
            }
            if (r == null)
                return work();
            m_request_event.Set();
            r.done.WaitOne();
            if (r.error != null)
                throw new Exception(r.error.Message, r.error);
            return r.result;
        }

        private MODULE get_module(int module_id)
        {
            lock (m_lock)
                return (module_id >= 1 && module_id <= m_modules.Count) ? m_modules[module_id - 1] : null;
        }

        /// <summary>
        /// Loads the module on the server thread. Returns module_id, or 0 on failure (the module's
        /// State is then LoadFailure and its Output says why).
        /// </summary>
        public int module_load(int module_id)
        {
            MODULE m = get_module(module_id);
            if (m == null)
                return 0;
            return (bool)call_on_server_thread(delegate { return load_module(m); }) ? module_id : 0;
        }

        private object load_module(MODULE m)
        {
            try {
                if (Thread.CurrentThread != m_server_thread)
                    throw new Exception("The loader server is not running");
                string path = m.file_name;
                if (path.IndexOfAny(new char[] { '/', '\\' }) == -1) {
                    string p = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), path);
                    if (File.Exists(p))
                        path = p;
                }
                if (!File.Exists(path))
                    throw new FileNotFoundException("Module file '" + path + "' not found");
                FileVersionInfo fv = FileVersionInfo.GetVersionInfo(Path.GetFullPath(path));
                m.description = fv.FileDescription ?? "";
                m.version = fv.FileVersion ?? "";
                Assembly dll = Assembly.LoadFrom(path);
                object o = dll.CreateInstance(m.type_name);
                if (o == null)
                    throw new Exception("Type '" + m.type_name + "' not found in '" + path + "'");
                MethodInfo load = o.GetType().GetMethod("Load");
                if (load == null || o.GetType().GetMethod("Unload") == null)
                    throw new Exception("'Load' or 'Unload' method not found in '" + m.type_name + "'");
                object output = load.Invoke(o, new object[] { m_cfg_file });
                m.instance = o;
                m.output = (output == null) ? "" : output.ToString();
                m.state = NOTIFICATION_STATE.Loaded;
            }
            catch (Exception ex) {
                if (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                m.output = ex.Message;
                m.state = NOTIFICATION_STATE.LoadFailure;
            }
            write_log();
            return m.state == NOTIFICATION_STATE.Loaded;
        }

        /// <summary>
        /// Unloads the loaded modules, last loaded first, on the server thread. True when none is left
        /// loaded; the loader's state is then Unloaded. A module whose Unload fails stays Loaded with
        /// the error as Output.
        /// </summary>
        public bool module_unload_all()
        {
            return (bool)call_on_server_thread(unload_all);
        }

        private object unload_all()
        {
            bool ok = true;
            List<MODULE> modules;
            lock (m_lock)
                modules = m_modules;
            for (int i = modules.Count - 1; i >= 0; i--) {
                MODULE m = modules[i];
                if (m.state != NOTIFICATION_STATE.Loaded)
                    continue;
                try {
                    m.instance.GetType().GetMethod("Unload").Invoke(m.instance, null);
                    m.instance = null;
                    m.state = NOTIFICATION_STATE.Unloaded;
                }
                catch (Exception ex) {
                    if (ex is TargetInvocationException && ex.InnerException != null)
                        ex = ex.InnerException;
                    m.output = ex.Message;
                    ok = false;
                }
            }
            if (ok) {
                lock (m_lock)
                    m_state = LOADER_SERVER_STATE.Unloaded;
            }
            write_log();
            return ok;
        }

        /// <summary>
        /// Writes the module's FileName, Description, Version, State and Output tags.
        /// </summary>
        public void get_module_info(XML_TEXT_TAGLIST xtt, int module_id)
        {
            MODULE m = get_module(module_id);
            if (m == null)
                return;
            xtt.AddTag("FileName", m.file_name);
            xtt.AddTag("Description", m.description);
            xtt.AddTag("Version", m.version);
            xtt.AddTag("State", m.state.ToString());
            xtt.AddTag("Output", m.output);
        }

        /// <summary>
        /// Records the loader's state and last error (null = none) in the state log.
        /// </summary>
        public void set_loader_state(LOADER_SERVER_STATE state, string error_text)
        {
            lock (m_lock) {
                m_state = state;
                m_error = error_text;
            }
            write_log();
        }

        private void write_log()
        {
            lock (m_lock) {
                if (m_cfg_file == null)
                    return;
                try {
                    LOADER_CLIENT.save_log(m_cfg_file, m_run_name, m_state.ToString(), m_error, delegate(XML_TEXT_TAGLIST xtt) {
                        for (int id = 1; id <= m_modules.Count; id++) {
                            xtt.BeginSection("Module");
                            get_module_info(xtt, id);
                            xtt.EndSection();
                        }
                    });
                }
                catch (Exception ex) {
                    SERVICE_LOADER.dbg_out("Unable to write the state log: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sets the event the loader app waits on for the loader's actions (when it exists).
        /// </summary>
        public static void signal_ldr_app_action_events()
        {
            set_named_event(ldr_app_action_event_name);
        }

        /// <summary>
        /// Sets the event the loader monitor waits on before the session ends (when it exists).
        /// </summary>
        public static void signal_ldr_monitor_freeze_event()
        {
            set_named_event(ldr_monitor_freeze_event_name);
        }

        private static void set_named_event(string name)
        {
            int h = W32Event.OpenEvent(W32Event.EVENT_MODIFY_STATE, false, name);
            if (h != 0) {
                W32Event.SetEvent(h);
                W32Event.CloseHandle(h);
            }
        }
    }
}
