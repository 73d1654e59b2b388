using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace TalriVia.Tests
{
    /// <summary>
    /// The install wizard (issue 9), opened the way Main opens it on a first start. The pages after
    /// the licence page are reached with show_page, the way a valid key moves on; no key is used.
    /// The connector settings go to a copy of FaxConnectorForExchangeUM.xml in a temp dir.
    /// </summary>
    [Collection(TestSetup.Collection)]
    public class WizardTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "h001wiz_" + Guid.NewGuid().ToString("N"));
        readonly FaxServiceWizard w;

        public WizardTests()
        {
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(TestSetup.bin_dir, "FaxConnectorForExchangeUM.xml"),
                      Path.Combine(dir, "FaxConnectorForExchangeUM.xml"));
            TestSetup.start();
            Program.umfu = new UM_FAX_UTILS(dir);
            w = new FaxServiceWizard();
            w.Show();
        }

        public void Dispose()
        {
            w.Dispose();
            Directory.Delete(dir, true);
            File.Delete(TestSetup.driver_settings_file);
        }

        T find<T>(string name) where T : Control
        {
            return (T)w.Controls.Find(name, true)[0];
        }

        void next()
        {
            find<Button>("MyNextButton").PerformClick();
        }

        [Fact]
        public void licence_page_refuses_key_and_stays()
        {
            find<TextBox>("LicenseTextBox").Text = "ABCD-EFGH-1234-5678";
            next();
            Assert.True(find<Panel>("LicensePanel").Visible);
            Assert.Equal(Program.validate_key_err(Program.ValidateKey.BadSyntax), find<Label>("LicenseErrorLabel").Text);
            Assert.Null(Program.drivers_cfg.license_key);
        }

        [Fact]
        public void port_page_refuses_port_in_use_and_keeps_free_port()
        {
            DRIVERS_CONFIG dc = Program.drivers_cfg;
            // The SIP address setting points the check at this machine.
            dc.SetRegistryStr(dc.GetDriverNode(FaxHardwareTypes.IP_FAX), "local_ip_address", IPAddress.Loopback.ToString());
            IPFAX_CONFIG ipf = IPFAX_CONFIG.new_IPFAX_CONFIG(dc);
            w.show_page(FaxServiceWizard.WIZARD_PAGE.IPFaxPort);
            NumericUpDown port = find<NumericUpDown>("SipPortNumericUpDown");
            Assert.Equal(5060, (int)port.Value);
            int free_port;
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Mono's sockets share a port by default (SO_REUSEADDR); a SIP server's does not.
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                int used_port = ((IPEndPoint)s.LocalEndPoint).Port;
                port.Value = used_port;
                next();
                Assert.True(find<Panel>("IPFaxPortPanel").Visible);
                Assert.Contains(used_port.ToString(), find<Label>("SipPortErrorLabel").Text);
                Assert.Equal(5060, ipf.sip_port_number);
                free_port = used_port;
            }
            port.Value = free_port;
            next();
            Assert.True(find<Panel>("EmailPanel").Visible);
            Assert.Equal(free_port, ipf.sip_port_number);
        }

        /// <summary>
        /// Install through the pages: with the driver taking the write, the driver settings get the
        /// IP fax ports save_configs builds (none: the stand-in licenses no port, so the two existing
        /// ones are dropped), the e-mail settings reach the connector file and WizardStatus becomes
        /// Complete even though the service cannot start here. A refused write stops before
        /// step_4_finalize.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void install_saves_settings_and_completes_wizard(bool driver_takes_write)
        {
            DRIVERS_CONFIG dc = Program.drivers_cfg;
            XmlNode ipfax = dc.GetDriverNode(FaxHardwareTypes.IP_FAX), ican = dc.GetDriverNode(FaxHardwareTypes.IcanFax);
            dc.AddFaxPort(FaxHardwareTypes.IP_FAX, ipfax, ican, "IPF_PORT_0001");
            dc.AddFaxPort(FaxHardwareTypes.IP_FAX, ipfax, ican, "IPF_PORT_0002");
            string smtp_before = Program.umfu.SmtpServer;

            w.show_page(FaxServiceWizard.WIZARD_PAGE.Email);
            find<TextBox>("ServerTextBox").Text = " ";
            Assert.False(find<Button>("MyNextButton").Enabled);
            find<TextBox>("ServerTextBox").Text = "mail.wizard.test";
            next();
            Assert.True(find<Panel>("InstallPanel").Visible);

            // The installed service's name, as the installer leaves it.
            RegistryKey root = Registry.LocalMachine.CreateSubKey(Program.get_HKLM_reg_root());
            root.SetValue("ServiceName", "FaxConnectorForExchangeUM");
            uint inst = Program.cas_instance;
            try
            {
                if (!driver_takes_write)
                {
                    Program.cas_instance = 63; // not an open driver instance: the write is refused
                }
                next();
            }
            finally
            {
                Program.cas_instance = inst;
                root.DeleteValue("ServiceName", false);
                root.Close();
            }

            Assert.Equal(driver_takes_write, new PROGRAM_CONFIG(TestSetup.program_xml).wizard_is_complete);
            Assert.Equal(driver_takes_write ? "mail.wizard.test" : smtp_before, new UM_FAX_UTILS(dir).SmtpServer);
            Assert.Equal(driver_takes_write ? "Finish" : "Install", find<Button>("MyNextButton").Text);
            DRIVERS_CONFIG saved = new DRIVERS_CONFIG();
            saved.LoadXml(CASFAX.ProcessXML(Program.cas_instance, saved.READ_CONFIG_SETTINGS_cmd_xml));
            Assert.Equal(driver_takes_write, saved.GetDriverNode(FaxHardwareTypes.IP_FAX) != null);
            if (driver_takes_write)
            {
                Assert.Equal(0, saved.GetPortCount(saved.GetDriverNode(FaxHardwareTypes.IP_FAX)));
                Assert.Equal(0, saved.GetPortCount(saved.GetDriverNode(FaxHardwareTypes.IcanFax)));
                Assert.Equal("", saved.GetRegistryValue(saved.GetDriverNode(FaxHardwareTypes.IcanFax), "order"));
                Assert.Equal("5060", saved.GetRegistryValue(saved.GetDriverNode(FaxHardwareTypes.IP_FAX), "sip_port_number"));
            }
        }
    }
}
