/*
 * Loads the connector's XML configuration, which a UMFaxXmlFile element in an optional Global.xml
 * can redirect, and exposes SMTP settings as properties that read and write child elements of the
 * <FaxConnectorForExchangeUM> node. The constructor also records OS version, server and WOW64
 * flags once. Setters change only the in-memory document, so nothing reaches disk until save()
 * writes it back to the same file. The firewall and service helpers return the caught Exception,
 * or null on success, instead of throwing. Win32SCManager changes a service's start type through
 * the service control manager API and reports failures through its last-error fields.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics; // Process
using System.Runtime.InteropServices; // DllImport
using System.ServiceProcess; // ServiceController

namespace TalriVia
{
  public class UM_FAX_UTILS
  {
    /// <summary>
    /// One name with three uses: the config node under the document root, the base name of the
    /// default config file, and the default log name.
    /// </summary>
    const string FaxConnectorForExchangeUM_str = "FaxConnectorForExchangeUM";
 
    /// <summary>
    /// These four flags are set only in the constructor; cfg_wow64_process stays false if the WOW64
    /// query throws.
    /// </summary>
    public readonly bool cfg_Vista_or_above;
    public readonly bool cfg_XP_or_above;
    public readonly bool cfg_server_os;
    public readonly bool cfg_wow64_process;

    /// <summary>
    /// Full path of the loaded config file; save() writes back here, and the firewall helpers build
    /// the program path from it by changing the extension to .exe.
    /// </summary>
    public readonly string cfg_xml_filename;
    public readonly string cfg_log_path;
    public readonly string cfg_log_name;
    public readonly string cfg_fax_driver_friendly_name;
    /// <summary>
    /// Every setting property reads and writes children of this node, and save() reaches the
    /// document through its OwnerDocument.
    /// </summary>
    public readonly XmlNode cfg_vfr_node;


    /// <summary>
    /// Exceptions from loading either XML file, and from a missing config node, propagate to the
    /// caller; only the WOW64 check and the log path lookup swallow their errors.
    /// </summary>
    public UM_FAX_UTILS(string source_dir)
    {
      string xml_file_name;
      xml_file_name = Path.Combine(source_dir, "Global.xml");
      bool use_global_xml_file = File.Exists(xml_file_name);
      if (use_global_xml_file)
      {
        // check Global.XML file for UMFaxXmlFile element
        XmlDocument global_doc = new XmlDocument();
        global_doc.Load(xml_file_name);
        // A null or empty result falls back to the default name below, the same as when Global.xml
        // is absent.
        xml_file_name = XmlDoc.GetElementText(global_doc.DocumentElement, "UMFaxXmlFile");
      }
      else
      {
        xml_file_name = null;
      }

      if (String.IsNullOrEmpty(xml_file_name))
      {
        // E.g. with no Global.xml and source_dir C:\App, the file loaded is
        // C:\App\FaxConnectorForExchangeUM.xml.
        xml_file_name = FaxConnectorForExchangeUM_str + ".xml";
      }
      
      XmlDocument cfg_doc = new XmlDocument();
      // The assignment inside the call stores the combined path in the readonly field; a relative
      // name from Global.xml is resolved against source_dir, while an absolute one replaces
      // source_dir, as Path.Combine does.
      cfg_doc.Load(cfg_xml_filename = Path.Combine(source_dir, xml_file_name));
      // A bare name in SelectSingleNode matches only a direct child of the root element, not a
      // deeper descendant.
      cfg_vfr_node = cfg_doc.DocumentElement.SelectSingleNode(FaxConnectorForExchangeUM_str);
      if (cfg_vfr_node == null)
      {
        throw new Exception(String.Format("Missing <{0}> node in '{1}'", FaxConnectorForExchangeUM_str, cfg_xml_filename));
      }

      try
      {
        // If the query throws, cfg_wow64_process keeps its default of false.
        cfg_wow64_process = get_wow64_process();
      }
      catch
      {
      }
      
      cfg_fax_driver_friendly_name = XmlDoc.GetElementText(cfg_vfr_node, "DriverName");
      // A missing or empty DriverName falls back to a fixed name, which is also the display name
      // used for the firewall entries.
      if (String.IsNullOrEmpty(cfg_fax_driver_friendly_name))
      {
        cfg_fax_driver_friendly_name = "Fax Connector For Exchange 2010 UM";
      }

      Version v = Environment.OSVersion.Version;
      cfg_XP_or_above = true;
      // Major version 6 or higher counts as Vista or later; below that, XP needs 5.1 or more. E.g.
      // 5.2 passes, 5.0 fails the minor test, and 4.x fails the major test.
      cfg_Vista_or_above = (v.Major >= 6);
      if (!cfg_Vista_or_above && (v.Major < 5 || v.Minor < 1))
      {
        cfg_XP_or_above = false; // win 2000 or below
      }

      OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
      // The size must be set before the call so the API knows to fill the extended fields that
      // include wProductType.
      osVersionInfo.dwOSVersionInfoSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(OSVERSIONINFOEX));
      GetVersionEx(ref osVersionInfo);
      // Any product type other than workstation counts as server. If GetVersionEx fails,
      // wProductType stays 0, which also sets cfg_server_os to true.
      cfg_server_os = (osVersionInfo.wProductType != VER_NT_WORKSTATION);

      if (cfg_vfr_node != null)
      {
        try
        {
          string log_path = XmlDoc.GetElementText(cfg_vfr_node, "LogPath");
          if (!String.IsNullOrEmpty(log_path))
          {
            // The out parameter writes straight into cfg_log_path; if LogPath is absent or the
            // lookup leaves the field null, the Logs folder under source_dir is used below.
            Utils.get_SpecialFolder_path(log_path, out cfg_log_path);
          }
        }
        catch
        {
        }

        // Only a null result triggers the default name below; an empty string is kept as the log
        // name.
        cfg_log_name = XmlDoc.GetElementText(cfg_vfr_node, "LogName");
      }
        
      if (cfg_log_path == null)
      {
        cfg_log_path = Path.Combine(source_dir, "Logs");
      }
        
      if (cfg_log_name == null)
      {
        cfg_log_name = FaxConnectorForExchangeUM_str;
      }
    }


    /// <summary>
    /// Writes the whole owning document, including every edit made through the setters, back to
    /// cfg_xml_filename.
    /// </summary>
    public void save()
    {
      cfg_vfr_node.OwnerDocument.Save(cfg_xml_filename);
    }

    public string SmtpServer
    {
      // Each getter rereads the element text on every access, so it sees changes made by any
      // setter without a save().
      get { return XmlDoc.GetElementText(cfg_vfr_node, "SmtpServer"); }
      set { xml_set_node_text(cfg_vfr_node, "SmtpServer", value); }
    }

    public bool EnableSsl
    {
      get 
      {
        string v = XmlDoc.GetElementText(cfg_vfr_node, "EnableSsl");
        if (String.IsNullOrEmpty(v))
        {
          return false;
        }

        // True when the text starts with '1' or equals "True" in any letter case; e.g. "1", "10"
        // and "TRUE" read true, while "0" and "yes" read false.
        return (v[0] == '1' || String.Compare(v, Boolean.TrueString, true) == 0);
      }

      // Always written as "1" or "0", which the getter reads back as the same value.
      set { xml_set_node_text(cfg_vfr_node, "EnableSsl", (value ? "1" : "0")); }
    }
    public string UserName
    {
      get { return XmlDoc.GetElementText(cfg_vfr_node, "UserName"); }
      set { xml_set_node_text(cfg_vfr_node, "UserName", value); }
    }
    public string UserPassword
    {
      get { return XmlDoc.GetElementText(cfg_vfr_node, "UserPassword"); }
      set { xml_set_node_text(cfg_vfr_node, "UserPassword", value); }
    }
    public string FromAddress
    {
      get { return XmlDoc.GetElementText(cfg_vfr_node, "FromAddress"); }
      set { xml_set_node_text(cfg_vfr_node, "FromAddress", value); }
    }
    public string FromName
    {
      get { return XmlDoc.GetElementText(cfg_vfr_node, "FromName"); }
      set { xml_set_node_text(cfg_vfr_node, "FromName", value); }
    }

    /// <summary>
    /// Finds the first child element of node named select and sets its text, or creates the element
    /// at the end of node if there is none. In the empty-value replacement case, the node returned
    /// is the removed element, not the one inserted in its place.
    /// </summary>
    private XmlNode xml_set_node_text(XmlNode node, string select, string value)
    {
      // select serves both as an XPath query and as the name of the element to create, so it has
      // to be a plain element name.
      XmlNode new_node = node.SelectSingleNode(select);
      if (new_node != null)
      {
        if (!String.IsNullOrEmpty(value))
        {
          new_node.InnerText = value;
        }
        else
        {
          // setting to an empty string
          XmlNode tn = new_node.FirstChild;
          // Only an element whose first child is text gets replaced; an element that is already
          // empty, or starts with a non-text node, is left as it is.
          if (tn != null && tn.NodeType == XmlNodeType.Text)
          {
            // remove node and re-create as empty (otherwise expands as <UserName />)
            XmlNode previous = new_node.PreviousSibling;
            node.RemoveChild(new_node);
            // Inserting after the old previous sibling keeps the element in its original position;
            // when it was the first child, previous is null and InsertAfter puts the new element
            // at the start.
            node.InsertAfter(node.OwnerDocument.CreateElement(select), previous);
          }
        }
      }
      else
      {
        new_node = node.OwnerDocument.CreateElement(select);
        // With an empty value, the new element has no text child.
        if (!String.IsNullOrEmpty(value))
        {
          new_node.AppendChild(node.OwnerDocument.CreateTextNode(value));
        }
        node.AppendChild(new_node);
      }

      return new_node;
    }

    /// <summary>
    /// Field order, sizes and the 128-character inline string must match the native OSVERSIONINFOEX
    /// layout, or wProductType is read from the wrong offset. GetVersionEx is imported with the
    /// same CharSet, so the entry point it binds expects this size.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct OSVERSIONINFOEX
    {
      public Int32 dwOSVersionInfoSize;
      public Int32 dwMajorVersion;
      public Int32 dwMinorVersion;
      public Int32 dwBuildNumber;
      public Int32 dwPlatformId;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
      public string szCSDVersion;
      public Int16 wServicePackMajor;
      public Int16 wServicePackMinor;
      public Int16 wSuiteMask;
      public Byte wProductType;
      public Byte wReserved;
    }

    /// <summary>
    /// cfg_server_os compares wProductType only against this value.
    /// </summary>
    private const int VER_NT_WORKSTATION = 0x00000001;
    private const int VER_NT_DOMAIN_CONTROLLER = 0x00000002;
    private const int VER_NT_SERVER = 0x00000003;
    private const int VER_SUITE_SMALLBUSINESS = 0x00000001;
    private const int VER_SUITE_ENTERPRISE = 0x00000002;
    private const int VER_SUITE_TERMINAL = 0x00000010;
    private const int VER_SUITE_DATACENTER = 0x00000080;
    private const int VER_SUITE_SINGLEUSERTS = 0x00000100;
    private const int VER_SUITE_PERSONAL = 0x00000200;
    private const int VER_SUITE_BLADE = 0x00000400;


    /// <summary>
    /// The ref bool marshals as a 4-byte Win32 BOOL by default.
    /// </summary>
    [DllImport("kernel32.dll")] private static extern bool IsWow64Process(IntPtr process, ref bool wow64_process);
    [DllImport("kernel32.dll", CharSet = CharSet.Auto)] private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);



    /// <summary>
    /// Only a 32-bit process, with pointer size 4, can run under WOW64, so a 64-bit process returns
    /// false without calling the API. The API's return value is not consulted; only the flag it
    /// writes is returned.
    /// </summary>
    public bool get_wow64_process()
    {
      bool is_wow64_process = false;
      if (UIntPtr.Size == 4)
      {
        // loaded as 32-bit process; check if running under wow64 (x64 platform)
        IsWow64Process(Process.GetCurrentProcess().Handle, ref is_wow64_process);
      }

      return is_wow64_process;
    }

    /// <summary>
    /// Returns null on success, otherwise the exception that describes the failure; the remove
    /// variant below follows the same rule.
    /// </summary>
    public Exception firewall_add_fax_driver_exception()
    {
      return fax_driver_firewall(true);
    }

    public Exception firewall_remove_fax_driver_exception()
    {
      return fax_driver_firewall(false);
    }

    /// <summary>
    /// Before XP nothing is attempted and null is returned. The program registered is the config
    /// path with an .exe extension, e.g. C:\App\FaxConnectorForExchangeUM.xml becomes
    /// C:\App\FaxConnectorForExchangeUM.exe.
    /// </summary>
    private Exception fax_driver_firewall(bool add)
    {
      Exception e = null;

      if (cfg_XP_or_above)
      {
        WINDOWS_FIREWALL_CONFIG fw = null;
        try
        {
          fw = new  WINDOWS_FIREWALL_CONFIG();
          if (fw.open())
          {
            String exe_name = Path.ChangeExtension(cfg_xml_filename, ".exe");

            if (add)
            {
              if (!fw.add_allowed_program(exe_name, cfg_fax_driver_friendly_name))
              {
                // The firewall wrapper's last_error_str becomes the message of the returned
                // exception.
                e = new Exception(fw.last_error_str);
              }
            }
            else
            {
              if (!fw.remove_allowed_program(exe_name, cfg_fax_driver_friendly_name))
              {
                e = new Exception(fw.last_error_str);
              }
            }
          }
          else
          {
            e = new Exception(fw.last_error_str);
            // Clearing fw makes the close step below skip a firewall object that never opened.
            fw = null;
          }
        }
        catch (Exception ex)
        {
          e = ex;
        }
        
        // close() runs after both successful and failed add or remove calls; its own exceptions
        // are discarded, so they never replace e.
        if (fw != null)
        {
          try
          {
            fw.close();
          }
          catch
          {
          }
        }
      }

      return e;
    }

      
    /// <summary>
    /// Returns the status as text, e.g. "Running" or "StopPending"; any exception, for instance
    /// when no service has that name, yields null.
    /// </summary>
    public string get_service_status(string service_name)
    {
      try
      {
        using (ServiceController sc = new ServiceController(service_name))
        {
          // Concatenating with an empty string turns the enum value into its name.
          return sc.Status + "";
        }
      }
      catch
      {
      }

      return null;
    }

    /// <summary>
    /// With a positive budget, a service that is stopping gets up to half the budget to reach
    /// Stopped. It is then started only if it is Stopped, and gets up to the full budget to reach
    /// Running; e.g. 30 gives waits of 15 and 30 seconds. Zero or less skips both waits. A service
    /// in any other state, such as Running, is left alone and null is returned. WaitForStatus
    /// throws on timeout, so a slow service comes back as that exception.
    /// </summary>
    public Exception start_service(string service_name, int wait_for_start_seconds)
    {
      Exception e = null;
      try
      {
        using (ServiceController sc = new ServiceController(service_name))
        {
          // A service starts up really really slowly under the debugger... if the service program
          // crashes at start then the outer service process hangs around for a long time!
          if (sc.Status == ServiceControllerStatus.StopPending && wait_for_start_seconds > 0)
          {
            // Integer division rounds down, so a budget of 1 gives a zero-second wait here.
            sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, wait_for_start_seconds / 2));
            // Refresh makes the Status read below reflect the state after the wait.
            sc.Refresh();
          }

          if (sc.Status == ServiceControllerStatus.Stopped)
          {
            sc.Start();
            if (wait_for_start_seconds > 0)
            {
              sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, wait_for_start_seconds));
            }
          }
        }
      }
      catch (Exception ex)
      {
          e = ex;
      }

      return e;
    }

    /// <summary>
    /// Does nothing for a service that is already stopped. A service still starting gets up to half
    /// the budget to reach Running first; if that times out, the exception is returned and Stop is
    /// never sent. Otherwise Stop is sent unless a stop is already pending, then it waits up to the
    /// full budget for Stopped.
    /// </summary>
    public Exception stop_service(string service_name, int wait_for_stop_seconds)
    {
      Exception e = null;
      try
      {
        using (ServiceController sc = new ServiceController(service_name))
        {
          if (sc.Status != ServiceControllerStatus.Stopped)
          {
            if (sc.Status == ServiceControllerStatus.StartPending && wait_for_stop_seconds > 0)
            {
              sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, wait_for_stop_seconds / 2));
              sc.Refresh();
            }
          
            if (sc.Status != ServiceControllerStatus.StopPending)
            {
              sc.Stop();
            }
          
            if (wait_for_stop_seconds > 0)
            {
              sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, wait_for_stop_seconds));
            }
          }
        }
      }
      catch (Exception ex)
      {
          e = ex;
      }
      return e;
    }
  }



	


  /// <summary>
  /// Wraps the service control manager API to set a service's start type. cfg_service returns
  /// success and leaves the Win32 error code and its message in the two public fields; -1 marks a
  /// managed exception rather than a Win32 code.
  /// </summary>
  class Win32SCManager
  {
    /// <summary>
    /// Passed for service type and error control so ChangeServiceConfig leaves those two settings
    /// unchanged.
    /// </summary>
    private const uint SERVICE_NO_CHANGE = 0xffffffff;
    /// <summary>
    /// Info level that tells ChangeServiceConfig2 that lpInfo points to a delayed-auto-start
    /// structure.
    /// </summary>
    private const uint SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 3;

    public int m_last_error_num;
    public string m_last_error_str;

    /// <summary>
    /// SetLastError = true on each import lets GetLastError below read the code through
    /// Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true)]
    static extern IntPtr OpenSCManager(string machineName, string databaseName, ServiceAccessRights desiredAccess);
      
    [DllImport("advapi32.dll", SetLastError = true)] 
    static extern bool CloseServiceHandle(IntPtr hSCObject);

    [DllImport("advapi32.dll", SetLastError = true)] 
    static extern bool DeleteService(IntPtr hSCObject);
        
    [DllImport("advapi32.dll", SetLastError = true)] 
    static extern IntPtr OpenService(IntPtr hSCManager, string serviceName, ServiceAccessRights desiredAccess);

    [DllImport("advapi32.dll", SetLastError = true)]
    static extern bool ChangeServiceConfig(
        IntPtr hService,
        UInt32 dwServiceType,
        ServiceStartType dwStartType,
        UInt32 dwErrorControl,
        string lpBinaryPathName,
        string lpLoadOrderGroup,
        IntPtr lpdwTagId,
        string lpDependencies,
        string lpServiceStartName,
        string lpPassword,
        string lpDisplayName);

    [DllImport("advapi32.dll", SetLastError = true)] 
    static extern IntPtr CreateService(
        IntPtr hService, 
        string lpServiceName,
        string lpDisplayName,
        ServiceAccessRights desiredAccess, 
        ServiceControlType dwServiceType, 
        ServiceStartType dwStartType, 
        ServiceError dwErrorControl,
        string lpBinaryPathName,
        string lpLoadOrderGroup,
        IntPtr lpdwTagId,
        string lpDependencies,
        string lpServiceStartName,
        string lpPassword);

    [DllImport("advapi32.dll", SetLastError = true), CLSCompliant(false)]
    static extern bool QueryServiceConfig(
        IntPtr hService,
        ref QUERY_SERVICE_CONFIG lpServiceConfig,
        int cbBufSize,
        ref UInt32 pcbBytesNeeded);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct QUERY_SERVICE_CONFIG
    {
        [MarshalAs(UnmanagedType.U4)]
        public ServiceControlType dwServiceType;

        [MarshalAs(UnmanagedType.U4)]
        public ServiceStartType dwStartType;

        [MarshalAs(UnmanagedType.U4)]
        public ServiceError dwErrorControl;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpBinaryPathName;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpLoadOrderGroup;

        [MarshalAs(UnmanagedType.U4)]
        public uint dwTagId;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpDependencies;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpServiceStartName;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpDisplayName;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public byte[] padding;
    }

    [DllImport("advapi32.dll", SetLastError = true), CLSCompliant(false)]
    static extern bool ChangeServiceConfig2(
       IntPtr hService,
       uint dwInfoLevel,
       ref SERVICE_DELAYED_AUTO_START_INFO lpInfo);

    /// <summary>
    /// Its single bool marshals as a 4-byte BOOL, matching the native structure's one field.
    /// </summary>
    private struct SERVICE_DELAYED_AUTO_START_INFO
    {
        public bool fDelayedAutostart;
    }

    private enum ServiceAccessRights : uint
    {
        StandardRightsRequired = 0xF0000,
        Connect = 0x0001,
        CreateService = 0x0002,
        EnumerateService = 0x0004,
        Lock = 0x0008,
        QueryLockStatus = 0x0010,
        ModifyBootConfig = 0x0020,
        /// <summary>
        /// Combines every right listed above with the standard required rights; the same value is
        /// passed to both OpenSCManager and OpenService.
        /// </summary>
        AllAccess = StandardRightsRequired | Connect | CreateService | EnumerateService | Lock |
            QueryLockStatus | ModifyBootConfig
    }

    private enum ServiceControlType : uint
    {
        Win32OwnProcess = 0x00000010,
        Win32ShareProcess = 0x00000020,
        KernelDriver = 0x00000001,
        FileSystemDriver = 0x00000002,
        InteractiveProcess = 0x00000100
    }

    private enum ServiceStartType : uint
    {
        BootStart = 0x00000000,
        SystemStart = 0x00000001,
        AutoStart = 0x00000002,
        DemandStart = 0x00000003,
        Disabled = 0x00000004
    }

    /// <summary>
    /// Demand maps to demand start and both other values map to auto start; AutomaticDelayed also
    /// sets the delayed flag.
    /// </summary>
    [Flags()]
    public enum START_TYPE {
      Automatic        = 0,
      AutomaticDelayed = 1,
      Demand           = 2
    }

    private enum ServiceError : uint
    {
        Ignore = 0x00000000,
        Normal = 0x00000001,
        Severe = 0x00000002,
        Critical = 0x00000003
    } 

    /// <summary>
    /// Opens the manager and the service with full access, then changes only the start type. On the
    /// normal path, each handle it opens is closed before it returns. Returns true only when
    /// m_last_error_num is still 0; e.g. an unknown service name makes OpenService fail, and that
    /// code and its system message are kept.
    /// </summary>
    public bool cfg_service(string service_internal_name, START_TYPE st)
    {
      m_last_error_num = -1;
      m_last_error_str = String.Empty;
      try 
      {
        m_last_error_num = 0;
        IntPtr scMan = OpenSCManager(null, null, ServiceAccessRights.AllAccess);
        if (scMan == IntPtr.Zero)
        {
          m_last_error_num = Win32SCManager.GetLastError();
        }
        else
        {
          IntPtr sc = OpenService(scMan, service_internal_name, ServiceAccessRights.AllAccess);
          if (sc == IntPtr.Zero)
          {
            m_last_error_num = Win32SCManager.GetLastError();
          }
          else
          {
            // The null strings, the zero tag pointer and the no-change constants leave every
            // setting except the start type untouched.
            if (!ChangeServiceConfig(
              sc, 
              SERVICE_NO_CHANGE, // ServiceControlType dwServiceType, 
              (st == START_TYPE.Demand ? ServiceStartType.DemandStart : ServiceStartType.AutoStart), // ServiceStartType dwStartType, 
              SERVICE_NO_CHANGE, // ServiceError dwErrorControl,
              null, // string lpBinaryPathName,
              null, // string lpLoadOrderGroup,
              (IntPtr)0, //IntPtr lpdwTagId,
              null, // string lpDependencies,
              null, // string lpServiceStartName,
              null, // string lpPassword,
              null // string lpDisplayName
              ))
            {
              m_last_error_num = Win32SCManager.GetLastError();
            }
            else if (st == START_TYPE.AutomaticDelayed)
            {
               // Reached only after the start type change succeeded, so the delayed flag is set on
               // a service already switched to auto start.
               SERVICE_DELAYED_AUTO_START_INFO info;
               info.fDelayedAutostart = true;
               if (!ChangeServiceConfig2(sc, SERVICE_CONFIG_DELAYED_AUTO_START_INFO, ref info))
               {
                 m_last_error_num = Win32SCManager.GetLastError();
               }
            }
            // Closed whether the configuration calls succeeded or not.
            CloseServiceHandle(sc);
          }

          CloseServiceHandle(scMan);
        }

        if (m_last_error_num != 0)
        {
          // Win32Exception turns the error code into the system's message text.
          m_last_error_str = new System.ComponentModel.Win32Exception(m_last_error_num).Message;
        }
      } 
      catch (Exception e)
      {
        // -1 marks a managed exception and makes the method return false.
        m_last_error_num = -1;
        m_last_error_str = e.Message;
      }
      
      return (m_last_error_num == 0);
    }
    
    private static int GetLastError()
    {
      // Returns the code saved after the most recent SetLastError import call, so it has to run
      // before any other such call replaces it.
      return Marshal.GetLastWin32Error();
    }
  }
}
