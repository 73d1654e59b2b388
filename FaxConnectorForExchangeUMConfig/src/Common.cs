/*
 * Declares two small enumerations in the TalriVia namespace: a flags set of setup modes with
 * Unknown as zero, and the fax hardware types numbered from zero.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using Xceed.Zip;
using Xceed.FileSystem;
using System.Diagnostics.CodeAnalysis;

namespace TalriVia
{
    [Flags]
    internal enum SETUP_MODE : uint
    {
        Unknown = 0x0000,
        IPFax = 0x0001,
    }

    internal enum FaxHardwareTypes : int
    {
        NoHardware = 0,
        IP_FAX = 1,
        DotFaxPlugin = 2,
        IcanFax = 3
    }
}
