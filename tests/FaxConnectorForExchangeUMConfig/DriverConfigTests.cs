/*
 * Tests the driver configuration and the connector's own settings node. The DRIVERS_CONFIG tests
 * start the program through TestSetup.start and work on the process-wide Program.drivers_cfg, so
 * the class sits in the TestSetup collection, which xUnit does not run in parallel with itself.
 * The UM_FAX_UTILS tests use only files in a per-instance temp folder, created in the constructor
 * and deleted with its contents in Dispose.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace TalriVia.Tests
{
    /// <summary>
    /// The driver settings (DRIVERS_CONFIG) through the CASFax stand-in, and UM_FAX_UTILS's own
    /// settings node.
    /// </summary>
    [Collection(TestSetup.Collection)]
    public class DriverConfigTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "h001drv_" + Guid.NewGuid().ToString("N"));

        public DriverConfigTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Reads the comma-separated port order kept on the IcanFax driver node.
        /// </summary>
        static string order()
        {
            DRIVERS_CONFIG dc = Program.drivers_cfg;
            return dc.GetRegistryValue(dc.GetDriverNode(FaxHardwareTypes.IcanFax), "order");
        }

        [Fact]
        public void ports_and_order_survive_save_and_reload_within_the_licence()
        {
            TestSetup.start("Complete");
            DRIVERS_CONFIG dc = Program.drivers_cfg;
            XmlNode ipfax = dc.GetDriverNode(FaxHardwareTypes.IP_FAX);
            XmlNode ican = dc.GetDriverNode(FaxHardwareTypes.IcanFax);
            // IPF_PORT_0001 is added twice; the expected order shows the duplicate is not listed
            // again.
            foreach (string port in new string[] { "IPF_PORT_0001", "IPF_PORT_0002", "IPF_PORT_0001", "IPF_PORT_0003" })
            {
                dc.AddFaxPort(FaxHardwareTypes.IP_FAX, ipfax, ican, port);
            }
            Assert.Equal("IPF_PORT_0001,IPF_PORT_0002,IPF_PORT_0003", order());
            // With no SIP user name set, IPF_PORT_0002 gets phone_number 0002, and its IcanFax
            // entry names IP_FAX as its driver.
            Assert.Equal("0002", dc.GetRegistryValue(dc.GetPortNode(ipfax, "IPF_PORT_0002"), "phone_number"));
            Assert.Equal("IP_FAX", dc.GetRegistryValue(dc.GetPortNode(ican, "IPF_PORT_0002"), "fax_driver_name"));
            Assert.True(dc.RemoveFaxPort(ipfax, ican, "IPF_PORT_0002"));
            Assert.Equal("IPF_PORT_0001,IPF_PORT_0003", order());
            IPFAX_CONFIG.new_IPFAX_CONFIG(dc).sip_port_number = 5070;

            // The stand-in refuses every licence key, so no port is licensed: saving removes
            // IPF_PORT_0001 and stops at the first number it cannot remove (0002), keeping 0003.
            Program.save_configs(Program.SAVE_CONFIG_FLAGS.Drivers);
            // The saved XML is captured before the restart so that the reloaded config can be
            // compared with it exactly.
            string written = Program.drivers_cfg.OuterXml;
            TestSetup.start("Complete", false);

            Assert.Equal(written, Program.drivers_cfg.OuterXml);
            Assert.Equal("IPF_PORT_0003", order());
            Assert.Null(Program.drivers_cfg.GetPortNode(Program.drivers_cfg.GetDriverNode(FaxHardwareTypes.IP_FAX), "IPF_PORT_0001"));
            Assert.Equal(5070, IPFAX_CONFIG.new_IPFAX_CONFIG(Program.drivers_cfg).sip_port_number);
            // No WRITE_CONFIG_SETTINGS element remains under the root after saving and reloading.
            Assert.Empty(Program.drivers_cfg.SelectNodes("/*/WRITE_CONFIG_SETTINGS"));
        }

        [Fact]
        public void sip_user_name_is_the_phone_number_of_new_ports()
        {
            TestSetup.start("Complete");
            DRIVERS_CONFIG dc = Program.drivers_cfg;
            XmlNode ipfax = dc.GetDriverNode(FaxHardwareTypes.IP_FAX);
            // Setting sip_proxy_user_name on the driver before adding a port makes that name the
            // port's phone_number.
            dc.SetRegistryStr(ipfax, "sip_proxy_user_name", "alice");
            dc.AddFaxPort(FaxHardwareTypes.IP_FAX, ipfax, dc.GetDriverNode(FaxHardwareTypes.IcanFax), "IPF_PORT_0001");
            Assert.Equal("alice", dc.GetRegistryValue(dc.GetPortNode(ipfax, "IPF_PORT_0001"), "phone_number"));
        }

        [Fact]
        public void a_command_the_driver_refuses_throws_its_status()
        {
            TestSetup.start("Complete");
            // An unknown command makes ProcessCMD throw ApplicationException.
            Assert.Throws<ApplicationException>(() => CASFAX.ProcessCMD(CASFAX.get_TAGLIST("NO_SUCH_COMMAND")));
        }

        UM_FAX_UTILS write_cfg(string node_xml)
        {
            // UM_FAX_UTILS reads FaxConnectorForExchangeUM.xml from the folder it is given; the
            // node is wrapped in a root element named C.
            File.WriteAllText(Path.Combine(dir, "FaxConnectorForExchangeUM.xml"), "<C>" + node_xml + "</C>");
            return new UM_FAX_UTILS(dir);
        }

        /// <summary>
        /// A %Name% prefix that names an Environment.SpecialFolder is replaced by that folder's
        /// path. An unknown name or an empty LogPath falls back to Logs under the config folder.
        /// LogName and the friendly driver name take fixed defaults when absent.
        /// </summary>
        [Theory]
        [InlineData("%CommonApplicationData%\\Vendor\\Logs", "CommonApplicationData")]
        [InlineData("%NoSuchFolderName%\\Logs", null)]
        [InlineData("", null)]
        public void log_path_resolves_special_folders(string log_path, string folder)
        {
            UM_FAX_UTILS u = write_cfg("<FaxConnectorForExchangeUM><LogPath>" + log_path + "</LogPath></FaxConnectorForExchangeUM>");
            string expected = folder == null ? Path.Combine(dir, "Logs")
                : Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), folder)), "Vendor\\Logs");
            Assert.Equal(expected, u.cfg_log_path);
            Assert.Equal("FaxConnectorForExchangeUM", u.cfg_log_name);
            Assert.Equal("Fax Connector For Exchange 2010 UM", u.cfg_fax_driver_friendly_name);
        }

        [Fact]
        public void node_is_read_from_the_file_Global_xml_names_and_written_back()
        {
            // Global.xml redirects UM_FAX_UTILS to another file, and the reload shows that save()
            // writes back to that same file.
            File.WriteAllText(Path.Combine(dir, "Global.xml"), "<Global><UMFaxXmlFile>other.xml</UMFaxXmlFile></Global>");
            File.WriteAllText(Path.Combine(dir, "other.xml"),
                "<C><FaxConnectorForExchangeUM><LogName>L</LogName><UserName>bob</UserName></FaxConnectorForExchangeUM></C>");
            UM_FAX_UTILS u = new UM_FAX_UTILS(dir);
            Assert.Equal("L", u.cfg_log_name);
            u.SmtpServer = "smtp.test";
            u.EnableSsl = true;
            u.UserName = "";
            u.save();
            u = new UM_FAX_UTILS(dir);
            Assert.Equal("smtp.test", u.SmtpServer);
            Assert.True(u.EnableSsl);
            // An empty UserName is saved and read back as empty, while FromAddress, never set,
            // reads as null.
            Assert.Equal("", u.UserName);
            Assert.Null(u.FromAddress);
        }

        [Fact]
        public void config_without_the_node_is_refused()
        {
            // The constructor itself throws when the file lacks the node.
            Exception e = Assert.ThrowsAny<Exception>(() => write_cfg("<Other/>"));
            Assert.Contains("Missing <FaxConnectorForExchangeUM> node", e.Message);
        }
    }
}
