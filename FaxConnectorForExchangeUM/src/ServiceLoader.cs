/*
 * Starts a module loader as a plain application or as a Windows service or, when a loader is
 * already running, optionally tells it to unload. Main takes the config path from command-line
 * switches and asks LOADER_CLIENT whether a loader is up. If none is, it loads the XML config
 * through LOADER_SERVER and reads extra Loader settings. start_load runs the server on
 * loader_background_thread and, once the server's startup event fires, runs loader_command_thread,
 * which loads modules, waits for the unload event and then calls start_unload. Static fields carry
 * the state shared between Main, the service callbacks and both threads, and run_notification_dll
 * reports each load or unload transition to an optional plug-in assembly.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace TalriVia
{
    /// <summary>
    /// The numeric values reach the notification assembly as "/state=N", so renumbering changes
    /// what the plug-in receives.
    /// </summary>
    internal enum NOTIFICATION_STATE {
        Loaded=0,
        Unloaded=1,
        LoadFailure=2,
        UnloadFailure=3
     }
    
    /// <summary>
    /// DesignerCategory("Code") makes Visual Studio open this class in the code view rather than
    /// the component designer.
    /// </summary>
    [DesignerCategory("Code")]
    public class SERVICE_LOADER : ServiceBase
    {
		/// <summary>
		/// Filled lazily inside dbg_out under dbg_out_lock_obj.
		/// </summary>
		static string dbg_name = null;
		static string dbg_file_name = null;
		static object dbg_out_lock_obj = new object();
        /// <summary>
        /// Set when OnStart sees a TEST argument, so that OnStop skips start_unload.
        /// </summary>
        static bool tested_only_so_nothing_was_loaded = false;
        /// <summary>
        /// Tells start_unload that the service is already stopping, so it must not ask the service
        /// control manager to stop it again.
        /// </summary>
        static bool OnStop_called = false;
        /// <summary>
        /// Set only after module_unload_all succeeds; a failed unload leaves it false so a later
        /// call can retry.
        /// </summary>
        static bool start_unload_successfully_called = false;
        /// <summary>
        /// Polled by SystemEvents_SessionEnding, which does not return until the command thread has
        /// finished.
        /// </summary>
        static bool have_exit_loader_command_thread = false;
        /// <summary>
        /// Set when the user confirms logoff or shutdown; the command thread then signals the
        /// monitor freeze event before it exits.
        /// </summary>
        static bool shutting_down_via_session_ending = false;
        static Thread background_thread = null;
        static Thread command_thread = null;
        /// <summary>
        /// Set by Main and may be replaced by CFGPATH or SUBPATH service arguments in OnStart
        /// before start_load runs.
        /// </summary>
        static string loader_config_file = null;
        /// <summary>
        /// An empty string means the loader runs as an application, otherwise it holds the service
        /// name. InitializeComponent reads it, so Main sets it before constructing SERVICE_LOADER.
        /// </summary>
        static string loader_name_if_service = null;
        static bool write_to_dbg_file = false;
        internal static LOADER_SERVER ldr_svr = new LOADER_SERVER();
        internal static string notification_dll = "";
        internal static string notification_args = "";
		/// <summary>
		/// Byte count for the background thread's stack; 0 selects the default size.
		/// </summary>
		internal static int background_thread_stack_size = 0;

        // -----------------------
        private System.ComponentModel.Container components;

        public SERVICE_LOADER()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // CanShutdown makes the service control manager call OnShutdown at system shutdown,
            // which forwards to OnStop.
            CanShutdown = CanStop = true;
        }

        // -----------------------
        static void Main(string[] args)
        {
            // Set by a "/U" or "-U" switch; it only matters when a loader is already running.
            bool unload = false;

            dbg_out("Enter Main");
            loader_config_file = Path.ChangeExtension(Application.ExecutablePath, ".xml");

            // Only arguments of at least two characters that begin with '-' or '/' are examined; a
            // later path switch overrides an earlier one.
            foreach (string arg in args) {
                if (arg.Length >= 2) {
                    switch (arg[0]) {
                        case '-':
                        case '/':
                            break;
                        default:
                            continue;
                    }

                    // For "/CFGPATH=D:\conf" s is "CFGPATH=D:\conf", so with an executable named
                    // Loader.exe the config becomes D:\conf\Loader.xml.
                    string s = arg.Substring(1);
                    if (s.Equals("U", StringComparison.InvariantCultureIgnoreCase)) {
                        unload = true;
                    }
                    else if (s.StartsWith("CFGPATH=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Use the folder given as the config folder.
                        loader_config_file = Path.Combine(s.Substring("CFGPATH=".Length), get_program_name_only_with_xml_extension());
                    }
                    else if (s.StartsWith("SUBPATH=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Use a path relative to the startup folder.
                        loader_config_file = Path.Combine(Path.Combine(Application.StartupPath, s.Substring("SUBPATH=".Length)), get_program_name_only_with_xml_extension());
                    }
                }
            }

            dbg_out(loader_config_file);
  
            LOADER_CLIENT ldr_client = new LOADER_CLIENT(loader_config_file); 

            try {
                string name_loaded;
                // null means no loader is running, "" means one runs as an application, and any
                // other value is its service name.
                if ((name_loaded = ldr_client.name_if_loaded_as_service) != null) {
                    // LOADER_SERVER has already been loaded - so just unload if specified
                    dbg_out("Already loaded");
                    if (unload) {    
                        if (name_loaded == "") {
                            dbg_out("Unload as application");
                            ldr_client.signal_server_to_unload();
                        }
                        else {
                            dbg_out("Get service config");
                            // Stopping through the service control manager makes the running
                            // service process get OnStop, which unloads its modules.
                            ServiceController ctrl = new ServiceController(name_loaded);
                            using (ctrl){
                                dbg_out("Stop service '" + name_loaded + "'");
                                ctrl.Stop();
                            }       
                        }
                    }
                }
                else {

                    // not already loaded
                    XmlDocument xd = new XmlDocument();
                    dbg_out("Get xml config");
                    // The document is read for extra settings even when config_ok is false; any
                    // error there is swallowed and the defaults stay.
                    bool config_ok = ldr_svr.load_loader_config(loader_config_file, "", xd);

                    // read extra settings not already loaded above
                    try {
                        XmlNode xn = xd.DocumentElement;
                        if (xn != null) {
                            XmlNode setting_node;
                            XmlNode loader_node = xn.SelectSingleNode("Loader");
                            if (loader_node != null) {
                                if ((setting_node = loader_node.SelectSingleNode("DebugFile")) != null) {
                                    // Only the exact text "1" turns on the debug file, and dbg_out
                                    // calls made earlier in Main went only to Trace.
                                    if (setting_node.InnerText == "1")
                                        write_to_dbg_file = true;
                                }
                                if ((setting_node = loader_node.SelectSingleNode("NotificationDll")) != null) {
                                    if ((SERVICE_LOADER.notification_dll = setting_node.InnerText.Trim()) != "") {
                                        dbg_out("NotificationDll=" + SERVICE_LOADER.notification_dll);
                                    }
                                }
                                if ((setting_node = loader_node.SelectSingleNode("NotificationArgs")) != null) {
                                    if ((SERVICE_LOADER.notification_args = setting_node.InnerText.Trim()) != "") {
                                        dbg_out("NotificationArgs=" + SERVICE_LOADER.notification_args);
                                    }
                                }
								if ((setting_node = loader_node.SelectSingleNode("StackKb")) != null) {
									if(Int32.TryParse(setting_node.InnerText, out SERVICE_LOADER.background_thread_stack_size)) {
										// The configured value is in kilobytes, but the Thread
										// constructor takes bytes. A failed parse leaves
										// background_thread_stack_size at 0 because TryParse writes 0, and
										// 0 means the default stack.
										SERVICE_LOADER.background_thread_stack_size *= 1024;
									}
								}
                            }
                        }
                    }
                    catch {
                        // ignore any errors processing xml file
                    }
                
                    // With no loader running, the failure is written through the client's log and
                    // the plug-in gets LoadFailure.
                    if (!config_ok) {
                        ldr_client.save_fatal_error_to_log(ldr_svr.last_error_str);
                        run_notification_dll(NOTIFICATION_STATE.LoadFailure);
                    }
                    else {
                        loader_name_if_service = ldr_svr.LoadAsApplication ?
                            "" :
                            ldr_svr.ServiceName;

                        if (loader_name_if_service == "") {
                            dbg_out("Load as application");
                            // Pumps pending window messages before the blocking start.
                            Application.DoEvents();
                            start_load(args);
                        }
                        else {
                            dbg_out("Get service config");
                            ServiceController ctrl = new ServiceController(loader_name_if_service);
                            // A service not yet StartPending is started through the service
                            // control manager with the same arguments, and Main then returns. A
                            // StartPending status means this process should run as that service,
                            // so control passes to ServiceBase.Run, which blocks until the service
                            // stops.
                            if (ctrl.Status != ServiceControllerStatus.StartPending) {
                                dbg_out("Start service '" + loader_name_if_service + "'");
                                Application.DoEvents();
                                ctrl.Start(args);
                            }
                            else {
                                ServiceBase[] ServicesToRun = new ServiceBase[] { new SERVICE_LOADER() };
                                Run(ServicesToRun);
                            }
                        }
                    }

                }
            }
            catch (Exception ex) {
                // Any exception from the checks, start or stop above is written to the loader log
                // through the client.
                ldr_client.save_fatal_error_to_log(ex.ToString());
            }

            dbg_out("Leave Main");
        }
        // -----------------------
        private static string get_program_name_only_with_xml_extension() {
            // For an executable named Loader.exe this yields "Loader.xml", without a folder, so
            // the callers combine it with their own path.
            return Path.ChangeExtension(Path.GetFileName(Application.ExecutablePath), ".xml");
        }
        // -----------------------
        public static void dbg_out(string message) {
            // The lock serialises output from Main, the service callbacks and both loader threads,
            // and guards the lazy name fields.
            lock (dbg_out_lock_obj) {
                if (dbg_name == null) {
                    dbg_name = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
                }

                Trace.WriteLine(dbg_name + ": " + message);
                if (write_to_dbg_file) {
                    StreamWriter sw = null;
                    try {
                        if (dbg_file_name == null)
                            dbg_file_name = Path.ChangeExtension(Application.ExecutablePath, ".dbg.txt");
                        // The file is reopened in append mode for every message and closed at
                        // once, and any write error is ignored.
                        sw = new StreamWriter(dbg_file_name, true);
                        sw.WriteLine(DateTime.Now.ToString() + ": " + message);
                    } catch {}
                    if (sw != null)
                        sw.Close();
                }
            }
        }
        
        // -----------------------
        // run notification dll given
        internal static void run_notification_dll(NOTIFICATION_STATE ns){
            // An empty NotificationDll setting turns notifications off.
            if(SERVICE_LOADER.notification_dll.Length != 0) {
                try {
                    string dll_name = SERVICE_LOADER.notification_dll;

                    // A bare file name is looked up beside the executable; if it is not there, the
                    // name is passed to Assembly.LoadFrom unchanged.
                    if (dll_name.IndexOfAny(new char[] { '/', '\\' }) == -1) {
                        string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), dll_name);
                        if (File.Exists(path))
                            dll_name = path;
                    }

                    Assembly dll = Assembly.LoadFrom(dll_name);
                    // The plug-in must define TalriVia.LoaderNotification with a public
                    // Run(string[]) method. A missing type makes o null, and the resulting
                    // exception is logged by the catch below.
                    Object o = dll.CreateInstance("TalriVia.LoaderNotification"); 
                    MethodInfo method = o.GetType().GetMethod("Run");

                    if(method == null) throw new System.Exception("'Run' method not found");

                    // With NotificationArgs "-v 2" and state Unloaded, argv is {"-v 2",
                    // "/state=1"}; the configured text stays one element and is not split.
                    List<String> args = new List<string>();
                    if(SERVICE_LOADER.notification_args.Length > 0)
                        args.Add(SERVICE_LOADER.notification_args);
                    args.Add("/state=" + (int)ns);
                    String[] argv = args.ToArray();

                    dbg_out("Call notification dll Run(): " + String.Join(" ", argv));
                    // An exception thrown by Run arrives wrapped by Invoke and, like every other
                    // failure here, is only logged, so a plug-in can never stop a load or an
                    // unload.
                    method.Invoke(o, new object[] { argv });

                }
                catch (System.Exception ex) {
                    dbg_out("Failure to launch notification dll: " + ex.Message);
                }
            }
        }

#region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = loader_name_if_service;
        }
#endregion
		
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        // -----------------------
        protected override void OnStart(string[] cmdargs){
            // When the service was started without parameters, the semicolon-separated Arguments
            // value from the service's registry Parameters key is used.
            if (cmdargs.Length == 0) {
                cmdargs = ReadArguments();
            }

            // An empty first argument skips argument parsing and loads at once.
            if (cmdargs.Length == 0 || string.IsNullOrEmpty(cmdargs[0])) {
                start_load(cmdargs);
                return;
            }

            // Only the first argument is checked, case-insensitively, for "TEST"; "/test" returns
            // with nothing loaded, and OnStop then skips the unload.
            if (cmdargs[0].ToUpperInvariant().Contains("TEST")) {
                // test run only, so nothing is loaded
				tested_only_so_nothing_was_loaded = true;                
                return;
            }

            try {
                foreach (string arg in cmdargs) {
                    // "/DELAY=5" splits to {"DELAY", "5"} and waits five seconds before loading;
                    // unknown names are ignored.
                    string[] val = arg.TrimStart(new char[] { '/', '-' }).Split(new char[] { '=' });
                    switch (val[0].ToUpperInvariant()) {
                        case "DELAY":
                            // A missing or unparsable value leaves delay at 0, so there is no
                            // wait.
                            int delay = 0;
                            if (val.Length == 2)
                                int.TryParse(val[1], out delay);
                            while(delay > 0){
                                Application.DoEvents();
                                Thread.Sleep(1000);
                                delay--;
                            }
                            break;
                        case "CFGPATH":
                            // "/CFGPATH" with no '=' has no val[1]; the index exception lands in
                            // the catch below and is reported as an invalid argument.
                            loader_config_file = Path.Combine(val[1], get_program_name_only_with_xml_extension());
                            break;
                        case "SUBPATH":
                            loader_config_file = Path.Combine(Path.Combine(Application.StartupPath, val[1]), get_program_name_only_with_xml_extension());
                            break;
                    }
                }

                start_load(cmdargs);
            }
            catch (Exception ex) {
                string err_str = "An argument specified on the service start is invalid: " + ex.Message;

                // The state is set to Unloaded with the message, the plug-in is told, and the
                // rethrow makes the service start fail.
                ldr_svr.set_loader_state(LOADER_SERVER_STATE.Unloaded, err_str);
                run_notification_dll(NOTIFICATION_STATE.LoadFailure);
                throw new ArgumentException(err_str);
            }
        }

        // -----------------------
        protected override void OnStop(){
            // The flag is set before start_unload so that it does not issue a second Stop for this
            // service.
            OnStop_called = true;
            if(!tested_only_so_nothing_was_loaded)
                start_unload();
        }
        
        // -----------------------
        private string[] ReadArguments(){
            string[] args = null;
            // The value "/DELAY=10;/CFGPATH=D:\conf" yields two arguments, and empty entries
            // between semicolons are dropped.
            string paramkey = string.Format(@"System\CurrentControlSet\Services\{0}\Parameters", ServiceName);
            try {
                using (Microsoft.Win32.RegistryKey subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(paramkey, false)) {
                    if (subkey != null) {
                        string arguments = (string)subkey.GetValue("Arguments");
                        if (arguments != null) {
                            args = arguments.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        }
                    }
                }
            }
            catch { }
            // A missing key, a missing value, a non-string value or a registry error all give an
            // empty array.
            if (args == null) {
                Trace.WriteLine("No Arguments found at " + paramkey);
                args = new string[0];
            }
            return args;
        }

        // -----------------------
        protected override void OnShutdown(){
            // Shutdown is handled the same way as a stop.
            this.OnStop();
        }

        // -----------------------
        static void start_load(string[] args){
            dbg_out("Enter start_load");
            try {        
                // The stack size comes from the StackKb setting read in Main.
                background_thread = new Thread(new ThreadStart(loader_background_thread), background_thread_stack_size);
                background_thread.Start();

                // wait for startup event to be reset/signalled
                // loaded only on loader thread because remoting (i.e. being used by module_load calls) is thread local
                ldr_svr.m_startup_event.WaitOne();
                
                // The command thread starts only after the startup event, so modules load once the
                // server thread has set itself up; it gets 131072 bytes (128 KB) of stack.
                // start_load returns without waiting for the modules.
                command_thread = new Thread(new ThreadStart(loader_command_thread), 131072);
                command_thread.Start();
            }
            catch (Exception ex) {
                // will get here only if failure with CreateThread background thread or DI open of win32 event object
                ldr_svr.set_loader_state(LOADER_SERVER_STATE.Unloaded, ex.ToString());
                run_notification_dll(NOTIFICATION_STATE.LoadFailure);
            }
            dbg_out("Exit start_load");
        }
        // -----------------------
        static bool start_unload() {
            // called from command thread normally, but called from background thread if a failure occurs in there
            dbg_out("Enter start_unload");
            // Returns true when the modules were unloaded now or by an earlier call, and false on
            // failure.
            bool b=false;

            try {
                if (start_unload_successfully_called) {  // just one unload at a time
                    b = true; // already unloaded properly
                }
                else {
					// The plug-in hears Unloaded before the unload is tried and then UnloadFailure
					// as well if it fails.
					run_notification_dll(NOTIFICATION_STATE.Unloaded);
                    LOADER_SERVER.signal_ldr_app_action_events();  // just incase the loader app hasn't been unlocked yet

                    dbg_out("Call module_unload_all()");
                    if (!ldr_svr.module_unload_all())
                    {
                        LOADER_SERVER.signal_ldr_app_action_events();  // just incase the loader app hasn't been unlocked yet
                        dbg_out("Unable to unload all");
						run_notification_dll(NOTIFICATION_STATE.UnloadFailure);
                    }
                    else
                    {
                        start_unload_successfully_called = true;
                        dbg_out("Unload all succeeded");

                        // The shutdown event lets the server thread's loader_server call finish;
                        // the Join has no timeout, so unloading waits for that thread to end.
                        ldr_svr.m_server_shutdown_event.Set();
                        background_thread.Join();       	

                        LOADER_SERVER.signal_ldr_app_action_events();  // just incase the loader app hasn't been unlocked yet

                        // if not called via OnStop and was loaded as a service, then need to stop service 
                        if (!ldr_svr.LoadAsApplication && !OnStop_called) {
                            try {
                                ServiceController ctrl = new ServiceController(ldr_svr.ServiceName);
                                ctrl.Stop();
                            }
                            catch {}
                        }
                        b = true;
                    }
                }
            }
            catch (System.Exception ex) {	
                // Any exception marks the loader Unloaded, and b stays false.
                ldr_svr.set_loader_state(LOADER_SERVER_STATE.Unloaded, ex.ToString());
				run_notification_dll(NOTIFICATION_STATE.UnloadFailure);
            }
            dbg_out("Exit start_unload");
            return b;
        }
        // -----------------------
        static void loader_background_thread() {
            try {
                // Runs the server on this thread until it returns.
                ldr_svr.loader_server(loader_config_file, loader_name_if_service);
                dbg_out("Exit loader thread");
            }
            catch (System.Exception ex) {
                dbg_out(ex.ToString());
                // On failure the unload event is set, if it exists, so the command thread's wait
                // returns, and the shutdown event is set, before the state is recorded.
                if (ldr_svr.m_do_unload_event != 0)
                    W32Event.SetEvent(ldr_svr.m_do_unload_event);
                ldr_svr.m_server_shutdown_event.Set();
                ldr_svr.set_loader_state(LOADER_SERVER_STATE.Unloaded, ex.ToString());
                run_notification_dll(NOTIFICATION_STATE.LoadFailure);
            }
        }
        // -----------------------
        static void loader_command_thread(){
            try {
                bool startup_event_signalled = false;
                bool startup_error = false;
                // Modules load in array order, and a non-zero result from module_load means
                // success. With ids {3, 7, 9}, if 3 loads and 7 fails, 9 is never tried, the state
                // is still Loaded, the plug-in gets LoadFailure, and the thread waits as usual.
                int[] module_ids = ldr_svr.module_id_array;
                foreach (int mod_id in module_ids) {
                    if (ldr_svr.module_load(mod_id) != 0) {
                        // The application action events are signalled once, on the first module
                        // that loads.
                        if (!startup_event_signalled) {
                            startup_event_signalled = true;
                            LOADER_SERVER.signal_ldr_app_action_events();        
                        }
                    }
                    else {
                        startup_error = true;
                        XML_TEXT_TAGLIST xtt = new XML_TEXT_TAGLIST((Encoding)null);
                        ldr_svr.get_module_info(xtt, mod_id);
                        dbg_out("Failed load, " + xtt.GetText());
                        break;
                    }
                }

                // if all modules loaded (or attempted to be loaded), then enter in wait state 
                if (startup_event_signalled) {
                    dbg_out("Loaded and waiting");
                    ldr_svr.set_loader_state(LOADER_SERVER_STATE.Loaded, null);
                    LOADER_SERVER.signal_ldr_app_action_events();        
                    run_notification_dll(startup_error ? NOTIFICATION_STATE.LoadFailure : NOTIFICATION_STATE.Loaded);

                    if (ldr_svr.LoadAsApplication) {
                        // The logoff and shutdown prompt is hooked only when running as an
                        // application.
                        Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(SystemEvents_SessionEnding);
                    }

                    // UInt32.MaxValue is the Win32 INFINITE timeout, so this blocks until the
                    // unload event is set by an unload request, the session-ending handler or a
                    // server-thread failure.
                    W32Event.WaitForSingleObject(ldr_svr.m_do_unload_event, UInt32.MaxValue);
                }

                // all module loaded - or else wait was cancelled or timed out or cancelled means startup error
                start_unload();
            }
            catch (System.Exception ex) {
                // start_unload is still tried after an unexpected error, and the Unloaded state is
                // recorded after it.
                ldr_svr.m_server_shutdown_event.Set(); // to unlock background thread incase its waiting
                start_unload();
                ldr_svr.set_loader_state(LOADER_SERVER_STATE.Unloaded, ex.ToString());
            }

            dbg_out("Exit command thread");
            if (shutting_down_via_session_ending) {
                LOADER_SERVER.signal_ldr_monitor_freeze_event(); // incase other process locking files stopped Loader App is hiding in system tray
                Thread.Sleep(1000);
            }
            // Set last, so that the session-ending handler waits until everything above has
            // finished.
            have_exit_loader_command_thread = true;
        }
        // -----------------------
        static void SystemEvents_SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e) {
            string program_name = Path.GetFileNameWithoutExtension(Application.ExecutablePath); 
            // Any reason other than Logoff is worded as a computer shutdown.
            string action_text = e.Reason == Microsoft.Win32.SessionEndReasons.Logoff ? "log off" : "shutdown this computer";
            // The default button is No, so the unload happens only when the user confirms, and No
            // cancels the session end.
            if (MessageBox.Show(null,
                "If you " + action_text + " now " + program_name + " will be unloaded.\r\n\r\n" +
                "Continue to " + action_text + "?", 
                 program_name,  MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No) {
                     e.Cancel = true;
            }
            else {
                shutting_down_via_session_ending = true;
                // After the unload is triggered, the handler polls every 250 ms while pumping
                // messages, so the session end waits until the command thread has exited.
                W32Event.SetEvent(ldr_svr.m_do_unload_event);
                while (!have_exit_loader_command_thread) {
                    Thread.Sleep(250);
                    Application.DoEvents();
                }
            }
        }
    }
}
