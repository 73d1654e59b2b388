using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using TalriVia;
using Xunit;

namespace TalriVia.Tests
{
    /// <summary>
    /// Setup tool tests share Program's statics: put each setup tool test class in this collection
    /// ([Collection(TestSetup.Collection)]) so they run one at a time.
    /// </summary>
    [CollectionDefinition(TestSetup.Collection, DisableParallelization = true)]
    public class ProgramStaticsCollection : ICollectionFixture<ProgramStaticsCollection.Cleanup>
    {
        public class Cleanup : IDisposable
        {
            public void Dispose()
            {
                File.Delete(TestSetup.program_xml);
            }
        }
    }

    /// <summary>
    /// Sets up Program's statics the way Program.Main does before it branches: the UI strings,
    /// umfu, the setup mode and an open driver instance (the CASFax stand-in), then load_configs.
    /// In a test Application.StartupPath is the SDK's testhost folder, not bin/: umfu and the
    /// registry roots are read from bin/ instead, and the program settings file, which
    /// load_configs reads from Path.ChangeExtension(Application.ExecutablePath, ".xml"), is
    /// written there from the shipped FaxConnectorForExchangeUMConfig.xml and removed when the
    /// collection ends.
    /// </summary>
    internal static class TestSetup
    {
        public const string Collection = "Setup tool Program statics";

        public static string bin_dir { get { return Path.GetDirectoryName(typeof(Program).Assembly.Location); } }
        public static string program_xml { get { return Path.ChangeExtension(Application.ExecutablePath, ".xml"); } }
        /// <summary>Where the CASFax stand-in keeps the driver settings (beside libCASFax.so).</summary>
        public static string driver_settings_file { get { return Path.Combine(bin_dir, "CASFax.settings.xml"); } }

        static TestSetup()
        {
            // Keeps the tests' HKLM keys out of the machine's Mono registry (read on first use).
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
                    Path.Combine(Path.GetTempPath(), "talrivia-test-registry"));
            }
            // Program.set_reg_roots would look for Resources\messages.xml beside the testhost.
            XmlDocument msgs = new XmlDocument();
            msgs.Load(Path.Combine(bin_dir, "Resources", "messages.xml"));
            MethodInfo fix = typeof(Program).GetMethod("get_fixed_reg_path", BindingFlags.NonPublic | BindingFlags.Static);
            typeof(Program).GetField("HKLM_reg_root", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null,
                fix.Invoke(null, new object[] { msgs, "*/class_x00000000/x0000000F", Registry.LocalMachine.Name }));
            typeof(Program).GetField("HKCU_reg_root", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null,
                fix.Invoke(null, new object[] { msgs, "*/class_x00000000/x00000011", Registry.CurrentUser.Name }));
        }

        /// <summary>
        /// Main's steps up to load_configs(true). wizard_status goes into the program
        /// settings file; fresh_driver starts the driver stand-in with no settings.
        /// </summary>
        public static void start(string wizard_status = "", bool fresh_driver = true)
        {
            if (Program.strings.Count == 0)
            {
                typeof(Program).GetMethod("load_resource_strings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            XmlDocument cfg = new XmlDocument();
            cfg.Load(Path.Combine(bin_dir, "FaxConnectorForExchangeUMConfig.xml"));
            cfg.DocumentElement.SelectSingleNode("WizardStatus").InnerText = wizard_status;
            cfg.Save(program_xml);
            if (fresh_driver)
            {
                File.Delete(driver_settings_file);
            }
            Program.umfu = new UM_FAX_UTILS(bin_dir);
            Program.setup_mode = SETUP_MODE.IPFax;
            if (Program.cas_instance == 0)
            {
                Program.cas_instance = CASFAX.Open(0U, String.Empty, 0U);
            }
            Program.load_configs(true);
        }
    }
}
