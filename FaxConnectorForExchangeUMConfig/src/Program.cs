/*
 * Entry point of the configuration tool. A named mutex allows only one copy at a time; a second
 * copy only brings the others to the foreground. Otherwise it loads resource strings, opens the
 * CAS SDK instance and loads the configuration. It then chooses between uninstall, the setup
 * wizard and the main configuration form. When administrator rights are missing, it records the
 * arguments to pass on and, after releasing the mutex and the SDK instance, relaunches itself with
 * the runas verb through a hidden form. The static fields are the state shared with the forms and
 * helper classes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Reflection;
using System.Net.Security;
using System.Net;
using System.Security.Principal;
using System.Xml;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using TalriVia.FaxConnectorForExchangeUMConfigResources;

namespace TalriVia
{
    static class Program
    {
        /// <summary>
        /// The Win32 error code that CreateMutex leaves when a mutex with the same name already
        /// exists.
        /// </summary>
        internal const int ERROR_ALREADY_EXISTS = 183;
        [DllImport("kernel32")]
        internal static extern IntPtr LoadLibrary(
          string dllname // name of DLL module
        );
        [DllImport("kernel32")]
        internal static extern void FreeLibrary(
          IntPtr instance // handle to DLL module - from LoadLibrary
        );
        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Non-null means the program should relaunch itself elevated with these arguments once
        /// cleanup is done.
        /// </summary>
        internal static string exit_runas_args = null;
        internal static uint cas_instance = 0;
        internal static DRIVERS_CONFIG drivers_cfg = null;
        internal static PROGRAM_CONFIG program_cfg = null;
        internal static UM_FAX_UTILS umfu = null;
        [STAThread]
        static int Main(string[] args)
        {
            // Becomes 1 if any exception reaches the outer handler. Otherwise it stays 0.
            int result = 0;
            IntPtr mutex_handle = IntPtr.Zero;
            try
            {
                mutex_handle = KERNEL32_IMPORTS.CreateMutex(
                                    new IntPtr(0), //LPSECURITY_ATTRIBUTES lpMutexAttributes
                                    false, // BOOL bInitialOwner
                                    "FBFAX_26BDBA77D43541929EC2B8EC4CB18799" // LPCTSTR lpName
                                    );
                // Read right after CreateMutex so that no later call can change the last error
                // first.
                int last_win32_error = Marshal.GetLastWin32Error();
                if (last_win32_error == Program.ERROR_ALREADY_EXISTS)
                {
                    try
                    {
                        string exe_name = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
                        foreach (Process process in Process.GetProcessesByName(exe_name))
                        {
                            // Skips this process. Every other process with the same executable
                            // name is brought to the foreground.
                            if (process.Id != Process.GetCurrentProcess().Id)
                            {
                                SetForegroundWindow(process.MainWindowHandle);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Install our certificate validation callback method
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(validate_certificate);
                    // Must come before any use of Program.strings, which the forms and
                    // UNINSTALL_CLASS read.
                    load_resource_strings();
                    CMD_LINE cmd_line = new CMD_LINE(args);
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    umfu = new UM_FAX_UTILS(Application.StartupPath);
                    // Fixed to IPFax here. load_configs, save_configs and uninstall all branch on
                    // this value.
                    setup_mode = SETUP_MODE.IPFax;
                    cas_instance = CASFAX.Open(
                                    0U, // mode = interactive
                                    String.Empty, // dbg_file
                                    0U); // dbg_size
                    // Uninstall is checked first and excludes the install and configure paths.
                    if (cmd_line.do_uninstall == true)
                    {
                        // uninstall...
                        if (is_elevation_required() == true)
                        {
                            exit_runas_args = "/" + CMD_LINE.UNINSTALL_str;
                        }
                        else
                        {
                            load_configs(false);
                            uninstall_fsp();
                        }
                    }
                    else
                    {
                        // don't uninstall
                        load_configs(true);
                        // Holding Shift while the program starts has the same effect as /install.
                        if (Control.ModifierKeys == Keys.Shift)
                        {
                            cmd_line.do_install = true;
                        }
                        if (
                            cmd_line.do_install == true
                            )
                        {
                            // Marks the wizard as not done. The file is saved only when already
                            // elevated; otherwise the elevated run started with /install repeats
                            // this step and saves.
                            program_cfg.wizard_is_complete = false;
                            if (
                                is_elevation_required() == false
                                )
                            {
                                save_configs(SAVE_CONFIG_FLAGS.Program);
                            }
                        }
                        // An unfinished wizard takes priority over the main form. A finished
                        // wizard with a licence key that gives no CustomerId asks for reinstall
                        // instead.
                        if (
                            program_cfg.wizard_is_complete == false
                            )
                        {
                            if (
                                is_elevation_required() == true
                                )
                            {
                                exit_runas_args = "/" + CMD_LINE.INSTALL_str;
                            }
                            else
                            {
                                Application.Run(new FaxServiceWizard());
                            }
                        }
                        else if (setup_mode == SETUP_MODE.IPFax && validate_key(drivers_cfg.license_key) != ValidateKey.Valid)
                        {
                            show_error("Re-installation required");
                        }
                        else
                        {
                            Application.Run(new FaxConnectorForExchangeUMConfig(ref cmd_line));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                show_error(e.ToString());
                result = 1;
            }
            // Both the mutex and the SDK instance are released before the relaunch below. If the
            // mutex were still held, the elevated copy would find it and only bring this process
            // forward.
            if (mutex_handle != IntPtr.Zero)
            {
                KERNEL32_IMPORTS.CloseHandle(mutex_handle);
            }
            if (cas_instance != 0)
            {
                CASFAX.Close(cas_instance);
            }
            if (exit_runas_args != null)
            {
                try
                {
                    Application.Run(new RUNAS_FORM(Application.ExecutablePath,
                                                    exit_runas_args));
                }
                catch
                {
                }
            }
            return result;
        }
        /// <summary>
        /// Accepts a server certificate only when .NET reports no SSL policy errors. This applies
        /// to every HTTPS connection the process makes.
        /// </summary>
        private static bool validate_certificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        internal static void show_error(string error)
        {
            show_error(null, error);
        }

        internal static void show_error(IWin32Window parent, string error)
        {
            MessageBox.Show(parent,
                            error,
                            "Setup",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
        }

        /// <summary>
        /// A borderless 1x1 window placed off screen and left out of the taskbar. It exists only to
        /// give the elevated relaunch a foreground window while a message loop runs.
        /// </summary>
        class RUNAS_FORM : Form
        {
            string exe_to_run;
            string cmd_line_args;
            public RUNAS_FORM(string exe_to_run, string cmd_line_args)
            {
                this.exe_to_run = exe_to_run;
                this.cmd_line_args = cmd_line_args;

                FormBorderStyle = FormBorderStyle.None;
                MinimumSize = ClientSize = new Size(1, 1);

                StartPosition = FormStartPosition.Manual;
                Location = new Point(-10, -10);

                ShowInTaskbar = false;

                Shown += new EventHandler(HIDDEN_FORM_Shown);
            }

            /// <summary>
            /// Starts the executable with the runas verb and the saved arguments, then closes,
            /// which ends Application.Run in Main. If the start fails or elevation is refused, the
            /// error is ignored and the form still closes.
            /// </summary>
            private void HIDDEN_FORM_Shown(object sender, EventArgs e)
            {
                // This method runs AFTER the initial container processing, such as Tooltip initialization
                Program.SetForegroundWindow(this.Handle);
                SendKeys.Send("1");
                try
                {
                    ProcessStartInfo pi = new ProcessStartInfo();
                    pi.FileName = exe_to_run;
                    pi.Verb = "runas";
                    pi.Arguments = cmd_line_args;
                    using (Process.Start(pi))
                    {
                    }
                }
                catch
                {
                }
                Close();
            }
        }

        internal static Dictionary<FaxConnectorForExchangeUM_Strings, string> strings = new Dictionary<FaxConnectorForExchangeUM_Strings, string>();
        private static string HKLM_reg_root = null;
        private static string HKCU_reg_root = null;
        internal static SETUP_MODE setup_mode = SETUP_MODE.Unknown;

        /// <summary>
        /// Fills Program.strings with one entry per FaxConnectorForExchangeUM_Strings value,
        /// looking each up by its enum name. Calling it twice would throw on the duplicate keys.
        /// </summary>
        private static void load_resource_strings()
        {
            Type class_type = typeof(FaxConnectorForExchangeUM_Strings);
            ResourceManager rm = new ResourceManager(class_type.Name,
                                                     class_type.Assembly);
            foreach (FaxConnectorForExchangeUM_Strings fs in Enum.GetValues(class_type))
            {
                FB_RESOURCE_MSG msg = FB_MSG.read_and_deserialize_msg(rm, fs.ToString());
                strings.Add(fs, msg.brief_str);
            }
        }

        /// <summary>
        /// True only on systems where umfu reports Vista or later and the current user is not in
        /// the Administrator role. Earlier systems never ask for elevation.
        /// </summary>
        internal static bool is_elevation_required()
        {
            if (umfu.cfg_Vista_or_above == true)
            {
                WindowsPrincipal WP = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                if (WP.IsInRole(WindowsBuiltInRole.Administrator) == false)
                {
                    return true;
                }
            }
            return false;
        }
        internal static void uninstall_fsp()
        {
            using (ActionDialog ad = new ActionDialog(new UNINSTALL_CLASS(), // ActionDialog.GetNextAction ga
                                                        0)) // int action_index
            {
                ad.ShowDialog();
            }
        }
        #region xml configuration file load & save
        /// <summary>
        /// The program settings file has the executable's path with an .xml extension. Driver
        /// settings come from the SDK only when an instance was opened; otherwise drivers_cfg stays
        /// an empty document. With ok_to_set_defaults set, missing IcanFax and IP_FAX driver
        /// entries are filled in from the defaults.
        /// </summary>
        internal static void load_configs(bool ok_to_set_defaults)
        {
            program_cfg = new PROGRAM_CONFIG(Path.ChangeExtension(Application.ExecutablePath, ".xml"));
            drivers_cfg = new DRIVERS_CONFIG();
            if (cas_instance != 0)
            {
                drivers_cfg.LoadXml(
                    CASFAX.ProcessXML(cas_instance,
                                      drivers_cfg.READ_CONFIG_SETTINGS_cmd_xml));
            }

            if (ok_to_set_defaults == true && setup_mode == SETUP_MODE.IPFax)
            {
                add_default_driver_config(FaxHardwareTypes.IcanFax);
                add_default_driver_config(FaxHardwareTypes.IP_FAX);
            }
        }

        /// <summary>
        /// Runs only when the drivers document has no node for this driver. The children of
        /// DefaultRegistry/&lt;driver name&gt; in the program settings are copied to the root of
        /// the drivers document. The DefaultRegistry element itself is not copied.
        /// </summary>
        private static void add_default_driver_config(FaxHardwareTypes fht)
        {
            XmlNode drv_node = drivers_cfg.GetDriverNode(fht);
            if (drv_node == null)
            {
                drv_node = XmlDoc.GetElement(program_cfg.DocumentElement, "DefaultRegistry/" + drivers_cfg.GetDriverName(fht));

                // move the default driver values to the current config doc
                if (drv_node != null)
                {
                    foreach (XmlNode cn in drv_node.SelectNodes("*"))
                    {
                        XmlNode imported = drivers_cfg.ImportNode(cn, true);
                        drivers_cfg.DocumentElement.AppendChild(imported);
                    }
                }
            }
        }

        [Flags]
        internal enum SAVE_CONFIG_FLAGS : uint
        {
            /// <summary>
            /// All has every bit set, so both the Drivers and Program tests in save_configs pass.
            /// </summary>
            All = 0xFFFFFFFF,
            Drivers = 0x00000001,
            Program = 0x00000002
        }

        /// <summary>
        /// The flags choose what to save. Drivers brings the IP fax ports into line with the
        /// licensed count, sends the whole drivers document to the SDK and calls umfu.save. Program
        /// writes the program settings file back to where it was loaded from.
        /// </summary>
        internal static void save_configs(SAVE_CONFIG_FLAGS scf)
        {
            if ((scf & SAVE_CONFIG_FLAGS.Drivers) != 0)
            {
                // save the Drivers xml config

                if (setup_mode == SETUP_MODE.IPFax)
                {
                    int lic_port_count = drivers_cfg.licensed_ip_fax_port_count;
                    if (setup_mode == SETUP_MODE.IPFax)
                    {
                        XmlNode fax_root = drivers_cfg.CreateRegistryKey(drivers_cfg.DocumentElement, FaxHardwareTypes.IcanFax.ToString());
                        XmlNode ipfax_drv = drivers_cfg.GetDriverNode(FaxHardwareTypes.IP_FAX);

                        if (ipfax_drv != null)
                        {
                            // Ports are added from the count already present, but only if the
                            // IcanFax key holds the same number of ports. Otherwise adding starts
                            // again from port 1. Example: both hold 2 and the licence allows 4, so
                            // IPF_PORT_0003 and IPF_PORT_0004 are added.
                            int port_count = drivers_cfg.GetPortCount(ipfax_drv);
                            if (drivers_cfg.GetPortCount(fax_root) != port_count)
                            {
                                port_count = 0;
                            }
                            for (; port_count < lic_port_count; ++port_count)
                            {
                                drivers_cfg.AddFaxPort(FaxHardwareTypes.IP_FAX, ipfax_drv, fax_root, ipf_name(port_count + 1));
                            }
                            // Removal starts just above the licensed count and goes on until
                            // RemoveFaxPort returns false. With 4 licensed, IPF_PORT_0005,
                            // IPF_PORT_0006 and so on are removed until one is not found.
                            port_count = lic_port_count;
                            while (drivers_cfg.RemoveFaxPort(ipfax_drv, fax_root, ipf_name(++port_count)))
                            {
                            }
                        }
                    }
                    // write the driver config via the CAS-IPFAX driver.
                    XmlDocument config_doc = new XmlDocument();
                    XmlDocument write_cmd_doc = new XmlDocument();

                    config_doc.LoadXml(drivers_cfg.OuterXml);
                    write_cmd_doc.LoadXml(drivers_cfg.WRITE_CONFIG_SETTINGS_cmd_xml);

                    // Builds the write request: the first child of the write command is inserted
                    // before the copied configuration nodes. ProcessCMD then throws if the SDK
                    // reports a non-zero status.
                    config_doc.DocumentElement.InsertBefore(config_doc.ImportNode(write_cmd_doc.DocumentElement.FirstChild, true)
                                                , config_doc.DocumentElement.FirstChild);
                    CASFAX.ProcessCMD(config_doc.OuterXml);
                }
                umfu.save();
            }
            if ((scf & SAVE_CONFIG_FLAGS.Program) != 0)
            {
                // save the Program xml config 
                program_cfg.Save(program_cfg.xml_filename);
            }
        }
        #endregion xml configuration file load & save

        /// <summary>
        /// Pads to at least four digits: 1 gives "IPF_PORT_0001" and 12345 gives "IPF_PORT_12345".
        /// </summary>
        private static string ipf_name(int port_number)
        {
            return string.Format("IPF_PORT_{0:0000}", port_number);
        }

        #region registry utilities
        /// <summary>
        /// Resolved on first use. If resolving fails, the root stays null and the next call tries
        /// again.
        /// </summary>
        internal static string get_HKLM_reg_root()
        {
            if (HKLM_reg_root == null)
            {
                set_reg_roots();
            }
            return HKLM_reg_root;
        }

        internal static string get_HKCU_reg_root()
        {
            if (HKCU_reg_root == null)
            {
                set_reg_roots();
            }
            return HKCU_reg_root;
        }

        /// <summary>
        /// Reads both registry roots from a resource XML file, falling back to messages.xml when
        /// GENERIC_MSG_CLASS.xml is missing. Any failure shows an error and leaves the roots unset.
        /// </summary>
        private static void set_reg_roots()
        {
            try
            {
                XmlDocument xml_doc = new XmlDocument();
                string fn = Path.Combine(Application.StartupPath,
                                         "Resources\\GENERIC_MSG_CLASS.xml");
                if (File.Exists(fn) == false)
                {
                    fn = Path.Combine(Application.StartupPath,
                                         "Resources\\messages.xml");
                }
                xml_doc.Load(fn);

                HKLM_reg_root = get_fixed_reg_path(xml_doc, "*/class_x00000000/x0000000F", Registry.LocalMachine.Name);
                HKCU_reg_root = get_fixed_reg_path(xml_doc, "*/class_x00000000/x00000011", Registry.CurrentUser.Name);
            }
            catch (Exception e)
            {
                show_error("Unable to locate registry paths:\r\n\r\n" + e.Message);
            }
        }

        /// <summary>
        /// Removes the hive name and then any leading or trailing backslashes.
        /// "HKEY_LOCAL_MACHINE\A\B" with hive HKEY_LOCAL_MACHINE gives "A\B".
        /// </summary>
        private static string get_fixed_reg_path(XmlDocument xml_doc, string xpath, string reg_key_name)
        {
            string result = xml_doc.SelectSingleNode(xpath).InnerText;
            result = result.Replace(reg_key_name, "");
            result = result.Trim(new char[] { '\\' });
            return result;
        }

        public static string get_service_name()
        {
            return get_reg_str(Registry.LocalMachine, get_HKLM_reg_root(), "ServiceName", "");
        }

        /// <summary>
        /// Any failure to open the key or read the value gives default_value. The key is always
        /// closed. A value that is found is converted with ToString and trimmed.
        /// </summary>
        private static string get_reg_str(RegistryKey root_key, string key_path, string value_name, string default_value)
        {
            string result = default_value;
            RegistryKey sub_key = null;
            try
            {
                sub_key = Utils.RegOpenSubKey(root_key, key_path);
                if (sub_key != null)
                {
                    object o = sub_key.GetValue(value_name);
                    if (o != null)
                    {
                        result = o.ToString();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (sub_key != null)
                {
                    sub_key.Close();
                }
            }
            if (result == null)
            {
                return null;
            }
            return result.Trim();
        }
        #endregion registry utilities

        internal enum ValidateKey : uint
        {
            Valid = 0,
            BadSyntax,
            BadProduct,
            NeedServer
        }
        /// <summary>
        /// Counts a key as Valid only when the native parser accepts it and it has a CustomerId
        /// field. In every other case the result is BadSyntax; BadProduct and NeedServer are never
        /// returned here.
        /// </summary>
        internal static ValidateKey validate_key(string key)
        {
            string cust_id = CASFAX.get_license_param(key,
                                                      "CustomerId");
            if (cust_id != null)
            {
                return Program.ValidateKey.Valid;
            }
            return Program.ValidateKey.BadSyntax;
        }

        /// <summary>
        /// Valid, and any value not listed, maps to null, meaning there is no message.
        /// </summary>
        internal static string validate_key_err(Program.ValidateKey vk)
        {
            switch (vk)
            {
                case Program.ValidateKey.BadSyntax:
                    return "Invalid key";
                case Program.ValidateKey.BadProduct:
                    return Program.strings[FaxConnectorForExchangeUM_Strings.invalid_product_key_for_program];
                case Program.ValidateKey.NeedServer:
                    return Program.strings[FaxConnectorForExchangeUM_Strings.invalid_product_key_need_server];
            }
            return null;
        }

        /// <summary>
        /// When the native call succeeds and u0 is non-zero, dt is built from u0. Bits 16 to 23
        /// give the year counted from 2000, bits 8 to 15 the month and bits 0 to 7 the day. The top
        /// byte is ignored. A month or day value out of range makes the DateTime constructor throw.
        /// </summary>
        internal static bool convert_tiff(StringBuilder key, ref DateTime dt, ref UInt32 u0)
        {
            bool result = CASFAX.convert_tiff(key, ref u0, 0);
            if (result == true)
            {
                if (u0 > 0)
                {
                    dt = new DateTime((int)((u0 & 0x00FF0000) >> 16) + 2000, //int year,
                                    (int)((u0 & 0x0000FF00) >> 8), //int month,
                                    (int)(u0 & 0x000000FF)); // int day
                }
            }
            return result;
        }

        /// <summary>
        /// A missing resource name gives null. A resource that is not a Bitmap throws on the cast.
        /// </summary>
        internal static Bitmap get_resource_bitmap(FaxConnectorForExchangeUM_Bitmaps bm)
        {
            Type class_type = typeof(FaxConnectorForExchangeUM_Bitmaps);
            ResourceManager rm = new ResourceManager(class_type.Name,
                                                     class_type.Assembly);
            return (Bitmap)rm.GetObject(bm.ToString());
        }

        /// <summary>
        /// Opens the location with its associated handler through the shell. Any failure shows an
        /// error that includes the location.
        /// </summary>
        internal static void launch_url(string url)
        {
            try
            {
                ProcessStartInfo pi = new ProcessStartInfo(url);
                pi.UseShellExecute = true;
                using (Process p = Process.Start(pi))
                {
                }
            }
            catch
            {
                show_error("Unable to open location:\r\n\r\n" + url);
            }
        }

        internal static void launch_help()
        {
            launch_url(Path.Combine(Application.StartupPath, "Help\\help.htm"));
        }
    }
}
