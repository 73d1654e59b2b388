using System;
using System.Runtime.InteropServices;

namespace TalriVia
{
    /// <summary>
    /// Result of the message DLL. Both names mean the requested message string was found; any
    /// other value means it was not (the message is missing, or it has no detailed text and the
    /// brief fallback was not asked for).
    /// </summary>
    public enum MESSAGE_DLL_RETURN : uint
    {
        CAPI_GET_REZ_SUCCESS = 0,
        ORES_FOUND_REQUESTED_RESOURCE_MESSAGE_STR = 0
    }

    /// <summary>
    /// Request flags of the message DLL's get_msg. The brief text is always given when the message
    /// is found; the detailed text only with ORES_GET_DETAILED_STR_MASK.
    /// </summary>
    [Flags]
    public enum MESSAGE_DLL_MODE : uint
    {
        ORES_IGNORE_INSERTS_MASK = 0x1,
        ORES_GET_DETAILED_STR_MASK = 0x2,
        ORES_GET_BRIEF_STR_IF_DETAILED_STR_NOT_FOUND_MASK = 0x4
    }
}

namespace fb
{
    using TalriVia;

    /// <summary>
    /// Filled by get_msg with UTF-16 strings that the DLL allocates; free_msg releases them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class MESSAGE_DLL_MSG
    {
        public IntPtr brief_str;
        public IntPtr detailed_str;
    }

    /// <summary>
    /// Filled by get_enum_names_for_msg_number with the UTF-16 names of a message's class and of
    /// the message; free_enum_names_for_msg_number releases them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class MESSAGE_DLL_ENUM_NAMES
    {
        public IntPtr class_name_str;
        public IntPtr msg_name_str;
    }

    /// <summary>
    /// The native message DLL (under Mono mapped to stubs/native/fbmsg.c by TalriVia.Shared.dll.config).
    /// </summary>
    internal static class MESSAGE_DLL_IMPORTS
    {
        const string dll_name = "fbmsg.dll";

        [DllImport(dll_name)]
        public static extern MESSAGE_DLL_RETURN get_msg(uint msg_number, [In, Out] MESSAGE_DLL_MSG msg, MESSAGE_DLL_MODE mode);

        [DllImport(dll_name)]
        public static extern void free_msg([In, Out] MESSAGE_DLL_MSG msg);

        [DllImport(dll_name)]
        public static extern MESSAGE_DLL_RETURN get_enum_names_for_msg_number(uint msg_number, [In, Out] MESSAGE_DLL_ENUM_NAMES enums);

        [DllImport(dll_name)]
        public static extern void free_enum_names_for_msg_number([In, Out] MESSAGE_DLL_ENUM_NAMES enums);
    }
}
