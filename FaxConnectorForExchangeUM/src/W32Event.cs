using System;
using System.Runtime.InteropServices;

namespace TalriVia
{
    /// <summary>
    /// kernel32 event functions. A handle is an int, 0 = none. Named events are seen by every
    /// process on the machine.
    /// </summary>
    internal static class W32Event
    {
        internal const uint EVENT_MODIFY_STATE = 0x0002;

        [DllImport("kernel32", SetLastError = true)]
        internal static extern int CreateEvent(IntPtr event_attributes, bool manual_reset, bool initial_state, string name);

        [DllImport("kernel32", SetLastError = true)]
        internal static extern int OpenEvent(uint desired_access, bool inherit_handle, string name);

        [DllImport("kernel32", SetLastError = true)]
        internal static extern bool SetEvent(int handle);

        [DllImport("kernel32", SetLastError = true)]
        internal static extern uint WaitForSingleObject(int handle, uint milliseconds);

        [DllImport("kernel32", SetLastError = true)]
        internal static extern bool CloseHandle(int handle);
    }
}
