/*
 * Reads the program's switches from the command line. Each argument that starts with '-' or '/' is
 * matched, ignoring case, against a fixed set of option names and sets a flag. Unknown switches
 * are ignored. Program reuses the same name constants to build the arguments for an elevated
 * relaunch.
 */
using System;
using System.Windows.Forms;

namespace TalriVia
{ 
    /// <summary>
    /// parsed command line options
    /// </summary>
    internal struct CMD_LINE
    {
        /// <summary>
        /// Set by /uninstall. Program checks this flag before any other.
        /// </summary>
        public bool do_uninstall;
        public bool do_cfg_props;
        public bool do_cfg_diags;
        /// <summary>
        /// Set by either /install or /installkey. Program also sets it when Shift is held at
        /// startup.
        /// </summary>
        public bool do_install;
        public const string UNINSTALL_str = "uninstall";
        public const string RUNASPROPS_str = "raprops";
        public const string RUNASDIAGS_str = "radiags";
        public const string INSTALL_str = "install";
        public const string INSTALLKEY_str = "installkey";

        public CMD_LINE(string[] args)
        {
            // All flags start cleared, because a struct constructor must assign every field before
            // it returns.
            do_uninstall = do_cfg_props = do_install = do_cfg_diags = false;
            foreach (string arg in args)
            {
                if (arg[0] == '-' || arg[0] == '/')
                {
                    string parm = arg.Substring(1);
                    // The third argument, true, makes the comparison ignore case, so "/UNINSTALL"
                    // and "-uninstall" both match.
                    if (String.Compare(parm, UNINSTALL_str, true) == 0)
                    {
                        do_uninstall = true;
                    }
                    else if (String.Compare(parm, RUNASPROPS_str, true) == 0)
                    {
                        do_cfg_props = true;
                    }
                    else if (String.Compare(parm, RUNASDIAGS_str, true) == 0)
                    {
                        do_cfg_diags = true;
                    }
                    else if (String.Compare(parm, INSTALL_str, true) == 0)
                    {
                        do_install = true;
                    }
                    else if (String.Compare(parm, INSTALLKEY_str, true) == 0)
                    {
                        do_install = true;
                    }
                }
            }
        }
    }
}
