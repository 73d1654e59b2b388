/*
 * Runs the configuration program's start logic in several ways and checks the result. A second
 * copy launched as a child process must exit while this process holds the named mutex. The
 * command-line parser must set one flag per recognised option, and PROGRAM_CONFIG must read and
 * write its wizard status. After TestSetup.start, the static Program state must show the wizard
 * status, the default driver settings, the licence result and the uninstall cleanup. Each test
 * gets its own temporary directory from the constructor, and Dispose removes it again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;
using TalriVia.FaxConnectorForExchangeUMConfigResources;
using Xunit;

namespace TalriVia.Tests
{
    /// <summary>
    /// Program.Main's start paths: single instance, command line, wizard status, licence check
    /// and /uninstall.
    /// </summary>
    [Collection(TestSetup.Collection)]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form gives 32 hex digits without hyphens, so every test instance (xUnit
        /// builds one per test) gets a directory that no other test or earlier run shares.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "h001start_" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive, because the uninstall test leaves a Logs subdirectory with files in it.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void second_start_exits_while_the_first_holds_the_mutex()
        {
            // Created with no initial ownership: only the existence of the name matters, and the
            // test expects the started copy to find it taken and exit with code 0.
            IntPtr first = KERNEL32_IMPORTS.CreateMutex(IntPtr.Zero, false, "FBFAX_26BDBA77D43541929EC2B8EC4CB18799");
            try
            {
                // UseShellExecute is false so the executable runs as a direct child whose exit
                // code can be read; the quotes keep a path with spaces as one argument.
                using (Process p = Process.Start(new ProcessStartInfo("mono",
                    "\"" + Path.Combine(TestSetup.bin_dir, "FaxConnectorForExchangeUMConfig.exe") + "\"") { UseShellExecute = false }))
                {
                    // Waits up to 60 seconds; a copy still running is killed so it cannot outlive
                    // the test, and the assertion below then fails.
                    bool exited = p.WaitForExit(60000);
                    if (!exited)
                    {
                        p.Kill();
                    }
                    Assert.True(exited, "the second copy did not exit");
                    Assert.Equal(0, p.ExitCode);
                }
            }
            finally
            {
                // Closed in finally so the mutex name is freed even when an assertion throws;
                // otherwise later starts in the same run would also find it taken.
                KERNEL32_IMPORTS.CloseHandle(first);
            }
        }

        [Theory]
        [InlineData("/uninstall", true, false, false, false)]
        [InlineData("-UNINSTALL", true, false, false, false)]
        [InlineData("/install", false, true, false, false)]
        [InlineData("/InstallKey", false, true, false, false)]
        [InlineData("/raprops", false, false, true, false)]
        [InlineData("-radiags", false, false, false, true)]
        [InlineData("uninstall", false, false, false, false)]
        [InlineData("/uninstallx", false, false, false, false)]
        public void command_line_options(string arg, bool uninstall, bool install, bool props, bool diags)
        {
            // "/other" goes first, so each case shows the option is still found after an unknown
            // one. The expected flags show that "/" and "-" both work, case is ignored,
            // "/InstallKey" also sets do_install, and a missing prefix or extra trailing letters
            // match nothing.
            CMD_LINE cl = new CMD_LINE(new string[] { "/other", arg });
            Assert.Equal(new bool[] { uninstall, install, props, diags },
                         new bool[] { cl.do_uninstall, cl.do_install, cl.do_cfg_props, cl.do_cfg_diags });
        }

        [Fact]
        public void empty_command_line_argument_throws()
        {
            // Pins that an empty argument makes the constructor throw instead of being skipped.
            Assert.Throws<IndexOutOfRangeException>(() => new CMD_LINE(new string[] { "" }));
        }

        [Theory]
        [InlineData("<WizardStatus>Complete</WizardStatus>", true)]
        [InlineData("<WizardStatus>complete</WizardStatus>", true)]
        [InlineData("<WizardStatus>Completed</WizardStatus>", false)]
        [InlineData("<WizardStatus />", false)]
        [InlineData("", false)]
        public void wizard_status_is_complete_only_for_Complete(string element, bool expected)
        {
            string fn = Path.Combine(dir, "p.xml");
            // UploadUrl is always present so that only the WizardStatus element differs;
            // "Complete" counts in any letter case, while "Completed", an empty element or no
            // element do not.
            File.WriteAllText(fn, "<P><UploadUrl>u</UploadUrl>" + element + "</P>");
            Assert.Equal(expected, new PROGRAM_CONFIG(fn).wizard_is_complete);
        }

        [Fact]
        public void setting_wizard_status_prepends_it_and_saves()
        {
            string fn = Path.Combine(dir, "p.xml");
            File.WriteAllText(fn, "<P><UploadUrl>u</UploadUrl></P>");
            PROGRAM_CONFIG pc = new PROGRAM_CONFIG(fn);
            pc.wizard_is_complete = true;
            pc.Save(fn);
            pc = new PROGRAM_CONFIG(fn);
            // After saving and reloading, WizardStatus sits before UploadUrl, so setting it
            // inserts a new element as the first child.
            Assert.Equal("WizardStatus", pc.DocumentElement.FirstChild.Name);
            Assert.True(pc.wizard_is_complete);
            pc.wizard_is_complete = false;
            // Setting false keeps the element and empties its text instead of removing it.
            Assert.Equal("", pc.DocumentElement.FirstChild.InnerText);
        }

        [Fact]
        public void first_start_needs_the_wizard_and_gets_the_default_driver_settings()
        {
            TestSetup.start("");
            Assert.False(Program.program_cfg.wizard_is_complete);
            Assert.NotNull(Program.drivers_cfg.GetDriverNode(FaxHardwareTypes.IcanFax));
            // A start with an empty status leaves the wizard incomplete and still creates driver
            // settings with the asked-for hardware node and SIP port 5060.
            Assert.Equal(5060, IPFAX_CONFIG.new_IPFAX_CONFIG(Program.drivers_cfg).sip_port_number);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("CustomerId=1,IPFaxPorts=4")]
        public void licence_check_refuses_every_key(string key)
        {
            TestSetup.start("Complete");
            // With null, the key written by start stays in place; otherwise the given text
            // replaces it. Both are expected to give BadSyntax and no licensed ports.
            if (key != null)
            {
                Program.drivers_cfg.license_key = key;
            }
            Assert.True(Program.program_cfg.wizard_is_complete);
            Assert.Equal(Program.ValidateKey.BadSyntax, Program.validate_key(Program.drivers_cfg.license_key));
            Assert.Equal(0, Program.drivers_cfg.licensed_ip_fax_port_count);
        }

        [Fact]
        public void uninstall_removes_driver_keys_loader_log_and_log_files()
        {
            TestSetup.start("Complete");
            string logs = Path.Combine(dir, "Logs");
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "a.log"), "x");
            File.WriteAllText(Path.Combine(dir, "FaxConnectorForExchangeUM.log.xml"), "<Loader/>");
            File.WriteAllText(Path.Combine(dir, "FaxConnectorForExchangeUM.xml"),
                "<C><FaxConnectorForExchangeUM><LogPath>" + logs + "</LogPath></FaxConnectorForExchangeUM></C>");
            // Points the utilities at the temporary directory, so uninstall_fsp reads the config
            // file and loader log written above.
            Program.umfu = new UM_FAX_UTILS(dir);
            string root = Program.get_HKLM_reg_root();
            // "Keep" is a control key that must survive; IcanFax gets a nested port key so that
            // removal of a whole tree is checked.
            foreach (string k in new string[] { "IcanFax\\IPF_PORT_0001", "IP_FAX", "WLoader", "Keep" })
            {
                Registry.LocalMachine.CreateSubKey(root + "\\" + k).SetValue("v", "1");
            }

            Program.uninstall_fsp();

            foreach (string k in new string[] { "IcanFax", "IP_FAX", "WLoader" })
            {
                Assert.Null(Registry.LocalMachine.OpenSubKey(root + "\\" + k));
            }
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(root + "\\Keep"));
            // The test removes Keep itself so the registry is left as it was found.
            Registry.LocalMachine.DeleteSubKeyTree(root + "\\Keep");
            // Log files are found through the LogPath in the config file; the loader log is
            // removed while the config file stays.
            Assert.Empty(Directory.GetFiles(logs));
            Assert.False(File.Exists(Path.Combine(dir, "FaxConnectorForExchangeUM.log.xml")));
            Assert.True(File.Exists(Path.Combine(dir, "FaxConnectorForExchangeUM.xml")));
        }
    }
}
