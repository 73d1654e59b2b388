using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalriVia
{
    /// <summary>
    /// BIF_* flags of the shell folder picker.
    /// </summary>
    [Flags]
    internal enum BrowseInfoFlags : uint
    {
        BIF_RETURNONLYFSDIRS = 0x0001,
        BIF_DONTGOBELOWDOMAIN = 0x0002,
        BIF_NEWDIALOGSTYLE = 0x0040,
        BIF_NONEWFOLDERBUTTON = 0x0200
    }

    /// <summary>
    /// The BROWSEINFO structure; passed as a class, so the picker gets a pointer to it. Handles and
    /// pointers are held as int, as the callers give them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class BrowseInfo
    {
        public int hWndOwner;
        public int pidlRoot;
        public int pszDisplayName;
        public int lpszTitle;
        public BrowseInfoFlags ulFlags;
        public int lpfn;
        public int lParam;
        public int iImage;
    }

    /// <summary>
    /// The shell folder picker. COM must be initialised on the calling thread around
    /// SHBrowseForFolder; its result is an item id list, 0 when no folder was chosen.
    /// </summary>
    internal static class BROWSE_FOR_FOLDER
    {
        private const int MAX_PATH = 260;

        [DllImport("ole32.dll")]
        internal static extern int CoInitialize(uint reserved);

        [DllImport("ole32.dll")]
        internal static extern void CoUninitialize();

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        internal static extern int SHBrowseForFolder([In] BrowseInfo bi);

        /// <summary>
        /// Frees an item id list that SHBrowseForFolder returned.
        /// </summary>
        [DllImport("ole32.dll")]
        internal static extern void CoTaskMemFree(int pidl);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern bool SHGetPathFromIDList(int pidl, StringBuilder path);

        /// <summary>
        /// Returns the file system path of the item id list, or an empty string when it has none.
        /// </summary>
        internal static string GetPathFromPidl(int pidl)
        {
            StringBuilder sb = new StringBuilder(MAX_PATH);
            if (!SHGetPathFromIDList(pidl, sb))
            {
                return string.Empty;
            }
            return sb.ToString();
        }
    }
}
