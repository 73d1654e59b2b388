using System;
using System.IO;
using Microsoft.Win32;

namespace TalriVia
{
    /// <summary>
    /// General helpers for the registry, special folders and log levels.
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// Log record levels; a record shows when its level is not above the selected one.
        /// </summary>
        internal enum LogLevels
        {
            Brief = 0,
            Debug = 1
        }

        /// <summary>
        /// Opens root\path for reading; null when the key is missing.
        /// </summary>
        public static RegistryKey RegOpenSubKey(RegistryKey root, string path)
        {
            return root.OpenSubKey(path);
        }

        /// <summary>
        /// Resolves a leading %Name% to the Environment.SpecialFolder of that name (for example
        /// %CommonApplicationData%\Vendor\Logs) or else to the environment variable; other
        /// variables in the rest are expanded too. Throws when the name is neither, leaving
        /// resolved unset.
        /// </summary>
        public static void get_SpecialFolder_path(string path, out string resolved)
        {
            string result = path;
            int end;
            if (path.StartsWith("%") && (end = path.IndexOf('%', 1)) > 1)
            {
                string name = path.Substring(1, end - 1);
                string folder;
                Environment.SpecialFolder sf;
                if (Enum.TryParse(name, true, out sf))
                {
                    folder = Environment.GetFolderPath(sf);
                }
                else
                {
                    folder = Environment.GetEnvironmentVariable(name);
                }
                if (String.IsNullOrEmpty(folder))
                {
                    throw new ArgumentException("Unknown folder name '" + name + "' in '" + path + "'");
                }
                result = Path.Combine(folder, path.Substring(end + 1).TrimStart('\\', '/'));
            }
            resolved = Environment.ExpandEnvironmentVariables(result);
        }
    }
}
