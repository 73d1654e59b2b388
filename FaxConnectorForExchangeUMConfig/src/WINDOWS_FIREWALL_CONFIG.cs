/*
 * Drives the firewall's COM objects by late binding. Every property read, property write and
 * method call goes through InvokeMember on the object's runtime type, so no interop assembly is
 * referenced. open() must succeed first, because it stores the manager and its current profile,
 * and add_allowed_program and remove_allowed_program read that profile. close() releases both
 * objects and clears the fields. Every public operation catches its own exceptions, records a
 * message in last_error_str and returns false, so callers check the bool rather than catch.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TalriVia
{
    /// <summary>
    /// Edits the Windows Firewall "allowed programs" list through its COM API (HNetCfg.FwMgr,
    /// current profile). Failures are reported by a false return and last_error_str. Where COM
    /// is not available (e.g. Mono on Linux) open() fails that way.
    /// </summary>
    class WINDOWS_FIREWALL_CONFIG
    {
        private object fw_mgr = null;
        private object fw_profile = null;
        private string m_last_error_str = null;

        public string last_error_str
        {
            get { return m_last_error_str; }
        }

        private static object get_prop(object o, string name)
        {
            return o.GetType().InvokeMember(name, BindingFlags.GetProperty, null, o, null);
        }

        private static void set_prop(object o, string name, object value)
        {
            o.GetType().InvokeMember(name, BindingFlags.SetProperty, null, o, new object[] { value });
        }

        private static object call(object o, string name, object arg)
        {
            return o.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, o, new object[] { arg });
        }

        public bool open()
        {
            try
            {
                // Passing false makes an unregistered ProgID return null instead of throwing, and
                // that case gets its own message just below.
                Type t = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                if (t == null)
                {
                    m_last_error_str = "The Windows Firewall manager (HNetCfg.FwMgr) is not available.";
                    return false;
                }
                fw_mgr = Activator.CreateInstance(t);
                // Only the profile is kept; the add and remove methods work on its
                // AuthorizedApplications collection.
                fw_profile = get_prop(get_prop(fw_mgr, "LocalPolicy"), "CurrentProfile");
                return true;
            }
            catch (Exception e)
            {
                m_last_error_str = "Unable to open the Windows Firewall settings: " + e.Message;
            }
            return false;
        }

        public bool add_allowed_program(string exe_path, string friendly_name)
        {
            try
            {
                // Passing true here makes a missing ProgID throw, so that case ends in the catch
                // below like any other failure.
                object app = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication", true));
                set_prop(app, "ProcessImageFileName", exe_path);
                set_prop(app, "Name", friendly_name);
                set_prop(app, "Enabled", true);
                // If open() was not called or did not succeed, fw_profile is null and get_prop
                // throws on it, which also lands in the catch.
                call(get_prop(fw_profile, "AuthorizedApplications"), "Add", app);
                return true;
            }
            catch (Exception e)
            {
                m_last_error_str = "Unable to add '" + friendly_name + "' to the firewall's allowed programs: " + e.Message;
            }
            return false;
        }

        public bool remove_allowed_program(string exe_path, string friendly_name)
        {
            try
            {
                // Entries are removed by executable path; friendly_name only feeds the error
                // message.
                call(get_prop(fw_profile, "AuthorizedApplications"), "Remove", exe_path);
                return true;
            }
            catch (Exception e)
            {
                m_last_error_str = "Unable to remove '" + friendly_name + "' from the firewall's allowed programs: " + e.Message;
            }
            return false;
        }

        public void close()
        {
            // IsComObject guards ReleaseComObject, which accepts only COM wrappers. Nulling the
            // fields afterwards makes a second close() do nothing.
            if (fw_profile != null && Marshal.IsComObject(fw_profile))
            {
                Marshal.ReleaseComObject(fw_profile);
            }
            if (fw_mgr != null && Marshal.IsComObject(fw_mgr))
            {
                Marshal.ReleaseComObject(fw_mgr);
            }
            fw_profile = fw_mgr = null;
        }
    }
}
