/*
 * Exercises the Properties dialog, its SMTP client control, the licence dialog and the advanced
 * hardware editor against a per-test copy of the connector config. The constructor writes a small
 * config holding a mail server and a from address, prepares Program through TestSetup.start, and
 * points Program.umfu at the temp folder, so dialogs read and save there; Dispose deletes the
 * folder. closing_boxes gathers the text of any message box an action shows into boxes.
 * smtp_session plays a minimal SMTP server on a second thread, so a test message can be checked by
 * the commands it sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace TalriVia.Tests
{
    /// <summary>
    /// The Properties dialog (issue 8), created the way the main window does after the licence
    /// check. The connector settings go to a copy of FaxConnectorForExchangeUM.xml in a temp dir.
    /// </summary>
    [Collection(TestSetup.Collection)]
    public class PropertiesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "h001props_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Texts of the message boxes that closing_boxes closed, in the order they appeared.
        /// </summary>
        readonly List<string> boxes = new List<string>();

        public PropertiesTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "FaxConnectorForExchangeUM.xml"),
                "<Config><FaxConnectorForExchangeUM><SmtpServer>mail.example.com</SmtpServer>" +
                "<FromAddress>fax@example.com</FromAddress></FaxConnectorForExchangeUM></Config>");
            TestSetup.start("Complete");
            Program.umfu = new UM_FAX_UTILS(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static T find<T>(Control c, string name) where T : Control
        {
            return (T)c.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Runs action while a timer closes each message box it opens and keeps the box's text.
        /// </summary>
        void closing_boxes(Action action)
        {
            // The UI timer keeps ticking inside a message box's modal loop, which is what lets it
            // close the box.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 100;
            t.Tick += delegate
            {
                // Only forms whose type is named MessageBoxForm are collected and closed; other
                // dialogs stay open.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                {
                    FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // When the form has no msgbox_text field, its title is kept instead.
                    boxes.Add(fi == null ? f.Text : (string)fi.GetValue(f));
                    f.Close();
                }
            };
            t.Start();
            // Disposing the timer stops it, so it never closes boxes during a later test.
            try { action(); } finally { t.Dispose(); }
        }

        [Fact]
        public void settings_are_stored_saved_and_shown_again()
        {
            using (FaxProperties fp = new FaxProperties())
            {
                Assert.Equal("mail.example.com", find<TextBox>(fp, "ServerTextBox").Text);
                // Host and port share one field, the same form the SMTP tests below use.
                find<TextBox>(fp, "ServerTextBox").Text = "127.0.0.1:2525";
                find<CheckBox>(fp, "EnableSslCheckBox").Checked = true;
                find<TextBox>(fp, "UserNameTextBox").Text = "fax";
                find<TextBox>(fp, "PasswordTextBox").Text = "pw";
                find<TextBox>(fp, "FromNameTextBox").Text = "Fax Service";
                // copy_to_storage moves the control's fields into the shared settings. umfu.save
                // then writes them to disk, and a fresh UM_FAX_UTILS reads them back.
                find<SmtpClientUserControl>(fp, "client_uc").copy_to_storage();
            }
            Program.umfu.save();
            UM_FAX_UTILS reloaded = new UM_FAX_UTILS(dir);
            Assert.Equal("127.0.0.1:2525", reloaded.SmtpServer);
            Assert.True(reloaded.EnableSsl);
            Assert.Equal("fax", reloaded.UserName);
            Assert.Equal("pw", reloaded.UserPassword);
            // The from address was not edited, so the value from the constructor's config survives
            // the save.
            Assert.Equal("fax@example.com", reloaded.FromAddress);
            Assert.Equal("Fax Service", reloaded.FromName);
        }

        /// <summary>
        /// A server of only spaces, or an empty from address, disables both the OK button and the
        /// test link.
        /// </summary>
        [Theory]
        [InlineData("smtp.example.com", "fax@example.com", true)]
        [InlineData(" ", "fax@example.com", false)]
        [InlineData("smtp.example.com", "", false)]
        public void save_and_test_link_follow_the_input(string server, string from, bool enabled)
        {
            using (FaxProperties fp = new FaxProperties())
            {
                find<TextBox>(fp, "ServerTextBox").Text = server;
                find<TextBox>(fp, "FromAddressTextBox").Text = from;
                Assert.Equal(enabled, find<Button>(fp, "MyOKButton").Enabled);
                Assert.Equal(enabled, find<LinkLabel>(fp, "TestMessageLinkLabel").Enabled);
            }
        }

        /// <summary>
        /// Speaks enough SMTP for one message and returns the commands it was sent.
        /// </summary>
        static List<string> smtp_session(TcpListener l)
        {
            List<string> cmds = new List<string>();
            using (TcpClient c = l.AcceptTcpClient())
            using (StreamReader r = new StreamReader(c.GetStream()))
            using (StreamWriter w = new StreamWriter(c.GetStream()))
            {
                w.AutoFlush = true;
                // The 220 greeting opens the session. Every command then gets 250, except DATA and
                // QUIT.
                w.Write("220 test\r\n");
                string s;
                while ((s = r.ReadLine()) != null)
                {
                    cmds.Add(s);
                    if (s == "DATA")
                    {
                        w.Write("354 go\r\n");
                        // Message lines are read and dropped until the lone dot that ends the DATA
                        // block; then the message is acknowledged.
                        while ((s = r.ReadLine()) != null && s != ".") { }
                        w.Write("250 queued\r\n");
                    }
                    else if (s == "QUIT")
                    {
                        w.Write("221 bye\r\n");
                        // QUIT is answered with 221 and ends the loop, so the method returns the
                        // commands it saw.
                        break;
                    }
                    else
                    {
                        w.Write("250 ok\r\n");
                    }
                }
            }
            return cmds;
        }

        [Fact]
        public void test_message_goes_from_the_from_address_to_itself()
        {
            // Port 0 picks a free port. The listener stays open so the session thread can accept
            // the client.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            List<string> cmds = null;
            // The session runs on its own thread because send_test_message blocks the test thread
            // until the SMTP exchange ends.
            Thread th = new Thread(() => cmds = smtp_session(l));
            th.Start();
            bool sent;
            using (FaxProperties fp = new FaxProperties())
            {
                find<TextBox>(fp, "ServerTextBox").Text = "127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
                // Only the server is set. The sender comes from the config, and the RCPT check
                // shows the message goes to that same address.
                sent = find<SmtpClientUserControl>(fp, "client_uc").send_test_message();
            }
            // The join has a timeout, so a stuck session cannot hang the test run; cmds is set
            // only when the session returns.
            th.Join(10000);
            l.Stop();
            Assert.True(sent);
            Assert.Contains("MAIL FROM:<fax@example.com>", cmds);
            Assert.Contains("RCPT TO:<fax@example.com>", cmds);
            Assert.Contains("DATA", cmds);
        }

        [Fact]
        public void space_on_the_test_link_outside_ip_fax_mode_sends_nothing()
        {
            // Outside IP fax mode the dialog has no client control. The mode is restored in
            // finally because other tests share it.
            Program.setup_mode = SETUP_MODE.Unknown;
            try
            {
                using (FaxProperties fp = new FaxProperties())
                {
                    Assert.Empty(fp.Controls.Find("client_uc", true));
                    // The handler is given a Space press on the test link. With no client control
                    // it must return without sending, and the link stays enabled.
                    typeof(FaxProperties).GetMethod("TestMessageLinkLabel_PreviewKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(fp, new object[] { null, new PreviewKeyDownEventArgs(Keys.Space) });
                    Assert.True(find<LinkLabel>(fp, "TestMessageLinkLabel").Enabled);
                }
            }
            finally
            {
                Program.setup_mode = SETUP_MODE.IPFax;
            }
        }

        [Fact]
        public void test_message_to_a_closed_port_shows_the_error()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            // The listener is stopped before use, so connecting to that port is refused.
            l.Stop();
            bool sent = true;
            using (FaxProperties fp = new FaxProperties())
            {
                find<TextBox>(fp, "ServerTextBox").Text = "127.0.0.1:" + port;
                // A failed send returns false and shows one message box, which closing_boxes
                // records and closes.
                closing_boxes(() => sent = find<SmtpClientUserControl>(fp, "client_uc").send_test_message());
            }
            Assert.False(sent);
            Assert.Single(boxes);
            Assert.StartsWith("Unable to send the test message", boxes[0]);
        }

        [Fact]
        public void license_dialog_refuses_a_key_the_driver_rejects()
        {
            using (LicenseDialog ld = new LicenseDialog())
            {
                ld.Show();
                find<TextBox>(ld, "LicenseKeyTextBox").Text = "ABCDE-12345-FGHIJ-67890";
                closing_boxes(() => find<Button>(ld, "MyOKButton").PerformClick());
                Assert.NotEqual(DialogResult.OK, ld.DialogResult);
                Assert.Null(ld.license_key);
                // A refused key leaves the dialog open, with no OK result and no license_key.
                Assert.True(ld.Visible);
            }
            // The only box shown must carry the text Program gives for BadSyntax.
            Assert.Equal(new[] { Program.validate_key_err(Program.ValidateKey.BadSyntax) }, boxes);
        }

        [Fact]
        public void advanced_editor_returns_the_edited_copy()
        {
            XmlDocument input = new XmlDocument();
            // The input holds one value at the root and an IP_FAX key containing sip_port_number.
            input.LoadXml("<TAGLIST><VALUE name='product key' type='REG_SZ'>k</VALUE><KEY name='IP_FAX'>" +
                          "<VALUE name='sip_port_number' type='REG_SZ'>5060</VALUE></KEY></TAGLIST>");
            FaxHardwareAdvanced ah = new FaxHardwareAdvanced(null);
            ah.registry_root_name = "FaxConnector";
            ah.registry_config_input = input;
            ah.Show();
            TreeView tv = find<TreeView>(ah, "KeyTreeView");
            // The tree's root node is named from registry_root_name, and its first child is the
            // IP_FAX key, selected here so its values fill the grid.
            Assert.Equal("FaxConnector", tv.Nodes[0].Text);
            tv.SelectedNode = tv.Nodes[0].Nodes[0];
            DataGridView grid = find<DataGridView>(ah, "ValueGridView");
            Assert.Equal("sip_port_number", grid.Rows[0].Cells[0].Value);
            // Column 2 holds the value; editing it changes the editor's working document.
            grid.Rows[0].Cells[2].Value = "5070";
            XmlDocument result = ah.casFaxSetup.RegistryConfig;
            ah.Close();
            Assert.Equal("5070", result.SelectSingleNode("//VALUE[@name='sip_port_number']").InnerText);
            // The input still holds 5060, so the editor returned an edited copy and left its input
            // unchanged.
            Assert.Equal("5060", input.SelectSingleNode("//VALUE[@name='sip_port_number']").InnerText);
        }

        [Fact]
        public void save_writes_advanced_and_email_settings()
        {
            using (FaxProperties fp = new FaxProperties())
            {
                XmlDocument adv = new XmlDocument();
                // The advanced settings start as a copy of the current driver config, with
                // sip_port_number changed to 5070.
                adv.LoadXml(Program.drivers_cfg.OuterXml);
                adv.SelectSingleNode("//KEY[@name='IP_FAX']/VALUE[@name='sip_port_number']").InnerText = "5070";
                fp.advanced_settings_xml = adv;
                find<TextBox>(fp, "ServerTextBox").Text = "smtp.example.org";
                // Calling the private save_config_callback with false writes both the driver
                // settings and the mail server.
                typeof(FaxProperties).GetMethod("save_config_callback", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(fp, new object[] { false });
            }
            // Reloading the configs from disk shows the values were written, not just held in
            // memory.
            Program.load_configs(false);
            Assert.Equal("5070", Program.drivers_cfg.GetRegistryValue(
                Program.drivers_cfg.GetDriverNode(FaxHardwareTypes.IP_FAX), "sip_port_number"));
            Assert.Equal("smtp.example.org", new UM_FAX_UTILS(dir).SmtpServer);
        }
    }
}
