using System;
using System.Runtime.InteropServices;

namespace TalriVia.FaxConnectorForExchangeUMConfigResources
{
    /// <summary>
    /// kernel32 imports for the single-instance mutex. CreateMutex keeps the last error, which
    /// Main reads straight after the call (183 = the name already exists).
    /// </summary>
    static class KERNEL32_IMPORTS
    {
        [DllImport("kernel32", SetLastError = true)]
        internal static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);
        [DllImport("kernel32", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);
    }
}
