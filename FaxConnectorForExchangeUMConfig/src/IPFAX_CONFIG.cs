/*
 * Reads and writes the IP fax driver's settings. These are registry-style values held under that
 * driver's node in the DRIVERS_CONFIG document. The instance is created through new_IPFAX_CONFIG,
 * which gives null when the document has no IP_FAX driver node, so callers must check for null.
 * The class also has a static check that tries to bind a UDP port to see whether it is free.
 */
using System;
using System.Net;
using System.Xml;
using Microsoft.Win32;
using System.Net.Sockets;

namespace TalriVia
{
    class IPFAX_CONFIG
    {
        /// <summary>
        /// Binds the drivers document to the IP_FAX node found when the struct is built. Every get
        /// and set afterwards goes to that one node.
        /// </summary>
        private struct IPFAX_REG
        {
            public DRIVERS_CONFIG drivers_cfg;
            public XmlNode ipfax_node;
            public IPFAX_REG(DRIVERS_CONFIG drivers_cfg)
            {
                this.drivers_cfg = drivers_cfg;
                this.ipfax_node = drivers_cfg.GetDriverNode(FaxHardwareTypes.IP_FAX);
            }
            public void set(string reg_val_name, string value)
            {
                drivers_cfg.SetRegistryStr(ipfax_node, reg_val_name, value);
            }
            /// <summary>
            /// A value that is missing is returned as an empty string, so callers only need to test
            /// for empty.
            /// </summary>
            public string get(string reg_val_name)
            {
                string result = drivers_cfg.GetRegistryValue(ipfax_node, reg_val_name);
                if (result == null)
                {
                    return String.Empty;
                }
                return result;
            }
        }
        private IPFAX_REG reg;
        private IPFAX_CONFIG(DRIVERS_CONFIG drivers_cfg)
        {
            this.reg = new IPFAX_REG(drivers_cfg);
        }
        /// <summary>
        /// The constructor is private, so this factory is the only way in. It gives null when there
        /// is no IP_FAX driver node.
        /// </summary>
        public static IPFAX_CONFIG new_IPFAX_CONFIG(DRIVERS_CONFIG drivers_cfg)
        {
            IPFAX_CONFIG result = new IPFAX_CONFIG(drivers_cfg);
            if (result.reg.ipfax_node == null)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// A missing or non-numeric value reads as 5060, the standard SIP port. The setter stores
        /// the number as decimal text.
        /// </summary>
        public int sip_port_number
        {
            get
            {
                string s = reg.get("sip_port_number");
                if (String.IsNullOrEmpty(s) == false)
                {
                    int pn;
                    if (Int32.TryParse(s, out pn) == true)
                    {
                        return pn;
                    }
                }
                return 5060;
            }
            set
            {
                reg.set("sip_port_number", value.ToString());
            }
        }
        /// <summary>
        /// The getter has no matching setter. A stored local_ip_address value is returned as it is.
        /// Otherwise the first IPv4 address of this host is used. If the host has no IPv4 address,
        /// the host name itself is returned.
        /// </summary>
        public string sip_local_ip_address
        {
            get
            {
                string result = reg.get("local_ip_address");
                if (String.IsNullOrEmpty(result) == true)
                {
                    result = Dns.GetHostName();
                    IPAddress[] addr_list = Dns.GetHostEntry(result).AddressList;
                    foreach (IPAddress ip in addr_list)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            result = ip.ToString();
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The port counts as free only if a UDP socket can bind to that address and port. Any
        /// exception counts as "used", including one from an address that cannot be parsed or a
        /// port that is out of range.
        /// </summary>
        public static bool is_udp_port_used(string ip_addr_str, int port_number)
        {
            try
            {
                using (Socket sok = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // return no exception means not used..
                    sok.Bind(new IPEndPoint(IPAddress.Parse(ip_addr_str),
                                            port_number));
                    sok.Close();
                }
                return false;
            }
            catch
            {
            }
            return true;
        }
    }
}
