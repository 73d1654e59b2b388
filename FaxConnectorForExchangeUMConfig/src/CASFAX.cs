/*
 * Wraps the native CASFax library: it opens and closes an SDK instance, sends XML commands to it
 * and reads its licence-key parser. Each command goes through ProcessXML, which copies the
 * returned BSTR into a managed string and frees it. RunCMD and ProcessCMD build on that, using the
 * instance handle kept in Program.cas_instance, so CASFAX.Open must have returned a non-zero
 * handle before they are called. ProcessCMD turns any non-zero status in the reply into an
 * ApplicationException.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;

namespace TalriVia
{
    class CASFAX
    {
        #region DLL imports
        [DllImport("CASFax.dll")]
        extern static uint sdkOpen([MarshalAs(UnmanagedType.U4)] UInt32 mode,
                                   [MarshalAs(UnmanagedType.LPStr)] string dbg_file,
                                   [MarshalAs(UnmanagedType.U4)] UInt32 dbg_size);
        [DllImport("CASFax.dll")]
        extern static void sdkClose([MarshalAs(UnmanagedType.U4)] UInt32 cas_instance);
        [DllImport("CASFax.dll")]
        extern static IntPtr sdkProcessXML([MarshalAs(UnmanagedType.U4)] UInt32 cas_instance,
                                            [MarshalAs(UnmanagedType.BStr)] string xml_cmd);
        [DllImport("CASFax.dll")]
        extern static bool parse_product_key([MarshalAs(UnmanagedType.LPStr)] string product_key,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder info_txt);
        [DllImport("CASFax.dll")]
        internal extern static bool convert_tiff([MarshalAs(UnmanagedType.LPStr)] StringBuilder s0,
                                             ref UInt32 u0, UInt32 u1);
        #endregion DLL imports
        public static UInt32 Open(uint mode, string dbg_file, uint dbg_size)
        {
            return sdkOpen(mode, dbg_file, dbg_size);
        }

        public static void Close(uint cas_instance)
        {
            sdkClose(cas_instance);
        }

        public static string ProcessXML(uint cas_instance, string input_xml)
        {
            return CvtBSTRToString(sdkProcessXML(cas_instance, input_xml));
        }

        /// <summary>
        /// Copies the native BSTR into a managed string and then frees it, so the caller owns only
        /// the copy. A zero pointer gives an empty string and nothing is freed.
        /// </summary>
        private static string CvtBSTRToString(IntPtr returned_bstr)
        {
            if (returned_bstr == IntPtr.Zero)
            {
                return String.Empty;
            }
            string result = Marshal.PtrToStringBSTR(returned_bstr);
            Marshal.FreeBSTR(returned_bstr);
            return result;
        }
        /// <summary>
        /// A null key is passed to the native parser as an empty string, so the parser never
        /// receives a null pointer.
        /// </summary>
        public static bool parse_license_key(string key, StringBuilder results)
        {
            return parse_product_key(key != null ? key : String.Empty, results);
        }
        /// <summary>
        /// The parser writes a comma-separated list of name=value pairs into a 1024-character
        /// buffer. For "CustomerId=42,Seats=4" and param "Seats" the result is "4". The first pair
        /// whose name matches exactly (case-sensitive) wins. Null comes back when the parse fails
        /// or no name matches.
        /// </summary>
        public static string get_license_param(string key, string param)
        {
            StringBuilder results = new StringBuilder(1024);
            if (parse_license_key(key, results) == true)
            {
                foreach (string s0 in results.ToString().Split(new char[] { ',' }))
                {
                    string[] sa = s0.Split(new char[] { '=' });
                    if (sa[0] == param)
                    {
                        return sa[1];
                    }
                }
            }
            return null;
        }

        #region process cas-fax sdk cmds

        /// <summary>
        /// For function "READ" this gives "&lt;TAGLIST&gt;&lt;READ/&gt;&lt;/TAGLIST&gt;".
        /// </summary>
        public static string get_TAGLIST(string function)
        {
            return "<TAGLIST><" + function + "/></TAGLIST>";
        }

        /// <summary>
        /// The reply must have a STATUS_NUM element under its root element. Any value other than
        /// "0" throws with the text of the sibling STATUS element as the message.
        /// </summary>
        public static void ProcessCMD(string XML)
        {
            XmlDocument result = RunCMD(XML);
            string status_num = result.SelectSingleNode("*/STATUS_NUM").InnerText;
            if (status_num != "0")
            {
                throw new ApplicationException(result.SelectSingleNode("*/STATUS").InnerText);
            }
        }

        public static XmlDocument RunCMD(string XML)
        {
            XmlDocument result = new XmlDocument();
            result.LoadXml(ProcessXML(Program.cas_instance, XML));
            return result;
        }
        #endregion process cas-fax sdk cmds
    }
}
