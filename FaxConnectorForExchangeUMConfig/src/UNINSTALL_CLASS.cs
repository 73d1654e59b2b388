/*
 * Performs the uninstall steps that ActionDialog drives, one call per action index. Index 0 only
 * returns the "removing components" message. Any later index, in IPFax mode, stops the service,
 * removes the firewall exception, deletes the driver registry subtrees and the log XML, then
 * clears the log folder. Every step swallows its errors, so one failure does not stop the rest.
 */
using System.IO;
using Microsoft.Win32;

namespace TalriVia
{
    /// <summary>
    /// performs the uninstallation actions for the application.
    /// </summary>
    class UNINSTALL_CLASS : ActionDialog.GetNextAction
    {
        /// <summary>
        /// Returns a message only for index 0. Any other index does the removal and returns null.
        /// </summary>
        string ActionDialog.GetNextAction.get_next_message(int action_index)
        {
            try
            {
                UM_FAX_UTILS fu = Program.umfu;

                if (action_index == 0)
                {
                    return Program.strings[FaxConnectorForExchangeUM_Strings.removing_program_components];
                }
                if (Program.setup_mode == SETUP_MODE.IPFax)
                {
                    // The service is stopped before its registry settings and files are removed.
                    fu.stop_service(Program.get_service_name(), 30);

                    fu.firewall_remove_fax_driver_exception();

                    del_hklm_sub_tree(FaxHardwareTypes.IcanFax.ToString()); // delete current IcanFax settings
                    del_hklm_sub_tree("IP_FAX");
                    del_hklm_sub_tree("WLoader");

                    try
                    {
                        // Deletes the file next to the configuration XML whose extension is
                        // ".log.xml" in place of the current one.
                        File.Delete(Path.ChangeExtension(fu.cfg_xml_filename, ".log.xml"));
                    }
                    catch
                    {
                    }
                }
                del_files_in_dir(fu.cfg_log_path, "*.*");
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// A missing directory, or a failure to list it, is ignored.
        /// </summary>
        private void del_files_in_dir(string path, string search)
        {
            try
            {
                if (Directory.Exists(path) == true)
                {
                    foreach (string fn in Directory.GetFiles(path, search))
                    {
                        // A file that cannot be deleted is left; the others still are.
                        try
                        {
                            File.Delete(fn);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The path is relative to the HKLM root from Program. A missing key, or one that cannot be
        /// deleted, is ignored.
        /// </summary>
        private void del_hklm_sub_tree(string path)
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(Program.get_HKLM_reg_root() + "\\" + path);
            }
            catch
            {
            }
        }
    }
}
