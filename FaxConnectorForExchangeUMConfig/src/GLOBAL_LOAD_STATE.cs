using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TalriVia
{
    /// <summary>
    /// An error; null stands for success.
    /// </summary>
    internal class FB_ERROR
    {
        internal readonly string error_message;

        internal FB_ERROR(string error_message)
        {
            this.error_message = error_message;
        }
    }

    /// <summary>
    /// Global.xml in the program folder: every child of its root whose name ends in "XmlFile"
    /// (UMFaxXmlFile, which UM_FAX_UTILS also reads) names a loader config; a relative name is
    /// taken from Global.xml's folder.
    /// </summary>
    internal class GLOBAL_XML_CFG
    {
        internal List<string> all_cfg_file_names = new List<string>();

        internal FB_ERROR read_global_cfg(string global_xml_filename)
        {
            all_cfg_file_names.Clear();
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(global_xml_filename);
                foreach (XmlNode n in xd.DocumentElement.ChildNodes)
                {
                    if (n.NodeType == XmlNodeType.Element && n.Name.EndsWith("XmlFile") && n.InnerText.Trim() != "")
                    {
                        all_cfg_file_names.Add(Path.Combine(Path.GetDirectoryName(global_xml_filename), n.InnerText.Trim()));
                    }
                }
            }
            catch (Exception e)
            {
                return new FB_ERROR(e.Message);
            }
            return (all_cfg_file_names.Count == 0) ? new FB_ERROR("No loader config is listed in " + global_xml_filename) : null;
        }
    }

    /// <summary>
    /// The load state of all loader configs Global.xml lists, read from each config's state log
    /// &lt;config&gt;.log.xml that the loader (LOADER_SERVER) writes: ProcessId, State, Error and one
    /// Module (FileName, Description, Version, State, Output) per module.
    /// </summary>
    internal class GLOBAL_LOAD_STATE
    {
        internal enum LOAD_STATE
        {
            /// <summary>
            /// No load is under way: every listed loader is either not running (no state log,
            /// its process gone) or has finished loading.
            /// </summary>
            BEGINNING,
            /// <summary>
            /// A listed loader runs and has not reported Loaded yet.
            /// </summary>
            LOADING,
            /// <summary>
            /// Global.xml was provided by the user for other loaders: none of the configs it
            /// lists is the connector config this tool edits (Program.umfu.cfg_xml_filename, from
            /// UMFaxXmlFile), so no loader loads the connector.
            /// </summary>
            USER_PROVIDED_GLOBAL
        }

        internal LOAD_STATE load_state = LOAD_STATE.BEGINNING;
        private readonly string global_xml_dir;

        internal GLOBAL_LOAD_STATE(string global_xml_dir)
        {
            this.global_xml_dir = global_xml_dir;
        }

        internal FB_ERROR set_state()
        {
            XmlNode err_node;
            return set_state(out err_node);
        }

        /// <summary>
        /// Sets load_state. Returns an error when Global.xml or a state log cannot be read, a
        /// loader reports an Error or a module whose State is LoadFailure (err_node, the first
        /// such module), or Global.xml does not list the connector config (USER_PROVIDED_GLOBAL).
        /// A loader's last report counts even after its process has ended.
        /// </summary>
        internal FB_ERROR set_state(out XmlNode err_node)
        {
            err_node = null;
            load_state = LOAD_STATE.BEGINNING;
            GLOBAL_XML_CFG global_cfg = new GLOBAL_XML_CFG();
            FB_ERROR e = global_cfg.read_global_cfg(Path.Combine(global_xml_dir, "Global.xml"));
            if (e != null)
            {
                return e;
            }
            if (!global_cfg.all_cfg_file_names.Exists(delegate(string f) { return String.Equals(Path.GetFullPath(f), Path.GetFullPath(Program.umfu.cfg_xml_filename), StringComparison.OrdinalIgnoreCase); }))
            {
                load_state = LOAD_STATE.USER_PROVIDED_GLOBAL;
                return new FB_ERROR("Global.xml does not list " + Program.umfu.cfg_xml_filename + ", so no loader loads it");
            }

            foreach (string cfg_file in global_cfg.all_cfg_file_names)
            {
                string log_file = LOADER_CLIENT.get_log_file_name(cfg_file);
                if (!File.Exists(log_file))
                {
                    continue;
                }
                XmlElement root;
                try
                {
                    XmlDocument xd = new XmlDocument();
                    xd.Load(log_file);
                    root = xd.DocumentElement;
                }
                catch (Exception ex)
                {
                    return new FB_ERROR(log_file + ": " + ex.Message);
                }

                err_node = root.SelectSingleNode("Module[State='LoadFailure']");
                if (err_node != null)
                {
                    return new FB_ERROR(XmlDoc.GetElementText(err_node, "FileName") + ": LoadFailure");
                }
                string error = XmlDoc.GetElementText(root, "Error");
                if (!String.IsNullOrEmpty(error))
                {
                    return new FB_ERROR(error);
                }

                int pid;
                if (!Int32.TryParse(XmlDoc.GetElementText(root, "ProcessId"), out pid) || !LOADER_CLIENT.is_process_alive(pid))
                {
                    continue;
                }
                if (XmlDoc.GetElementText(root, "State") != "Loaded")
                {
                    load_state = LOAD_STATE.LOADING;
                }
            }
            return null;
        }
    }
}
