/*
 * Tests the module loader end to end. LOADER_SERVER runs on a worker thread against a temporary
 * config, and LOADER_CLIENT reads the shared state and the .log.xml log beside that config. In the
 * last test, the loader executable runs as separate processes under mono. Each test writes its own
 * FaxConnectorForExchangeUM.xml into a fresh temp folder; the notifications file in the build
 * folder is shared, so the last test filters it by a unique tag. The required order is
 * load_loader_config, then loader_server, then a wait on m_startup_event before touching modules,
 * and unloading plus m_server_shutdown_event before joining the thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using TalriVia;
using Xunit;

namespace TalriVia.Tests
{
    public class LoaderTests
    {
        /// <summary>
        /// The build output folder, found through the assembly that holds LOADER_SERVER; the loader
        /// executable and the module library are looked up beside it.
        /// </summary>
        static readonly string bin = Path.GetDirectoryName(typeof(LOADER_SERVER).Assembly.Location);
        static readonly string stub = Path.Combine(bin, "TalriVia.LoaderModules.dll");
        /// <summary>
        /// The driver node that modules read; the Output assertions show that DriverName ends up in
        /// the module's load message.
        /// </summary>
        const string node = "<FaxConnectorForExchangeUM><DriverName>Test Driver</DriverName></FaxConnectorForExchangeUM>";

        static string module(string file, string type = "TalriVia.LoaderModule")
        {
            // File and type are pasted in unescaped, so they must not contain XML markup.
            return "<Module><FileName>" + file + "</FileName><TypeName>" + type + "</TypeName></Module>";
        }

        // FaxConnectorForExchangeUM.xml in a new folder, as /CFGPATH= finds it
        static string write_cfg(string xml)
        {
            // A GUID-named folder per call keeps each config and its log apart from other tests
            // and earlier runs.
            string dir = Path.Combine(Path.GetTempPath(), "ldrtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string cfg = Path.Combine(dir, "FaxConnectorForExchangeUM.xml");
            File.WriteAllText(cfg, xml);
            return cfg;
        }

        static Thread start_server(LOADER_SERVER s, string cfg)
        {
            // The config has to load before loader_server starts; on failure the assertion shows
            // last_error_str.
            Assert.True(s.load_loader_config(cfg, "", new XmlDocument()), s.last_error_str);
            Thread t = new Thread(() => s.loader_server(cfg, ""));
            t.Start();
            // Blocks until the server signals startup, so the calls the test makes next never race
            // it.
            s.m_startup_event.WaitOne();
            return t;
        }

        static XmlDocument read_log(string cfg)
        {
            XmlDocument log = new XmlDocument();
            // ChangeExtension swaps the final .xml, so FaxConnectorForExchangeUM.xml gives
            // FaxConnectorForExchangeUM.log.xml in the same folder.
            log.Load(Path.ChangeExtension(cfg, ".log.xml"));
            return log;
        }

        [Fact]
        public void Modules_load_and_unload_on_the_server_thread_and_the_log_follows()
        {
            string cfg = write_cfg("<Cfg><Loader><LoadAsApplication>1</LoadAsApplication>" + module(stub) + "</Loader>" + node + "</Cfg>");
            LOADER_SERVER s = new LOADER_SERVER();
            Thread t = start_server(s, cfg);
            LOADER_CLIENT client = new LOADER_CLIENT(cfg);
            // While the server runs with no module loaded, the client still reads null.
            Assert.Null(client.name_if_loaded_as_service);   // started, nothing loaded yet

            // Module ids start at 1 in config order; module_load returns 1 on success and 0 on
            // failure, as the theory below shows.
            Assert.Equal(new int[] { 1 }, s.module_id_array);
            Assert.Equal(1, s.module_load(1));
            s.set_loader_state(LOADER_SERVER_STATE.Loaded, null);
            // With LoadAsApplication set, a loaded state reads as an empty name rather than null.
            Assert.Equal("", client.name_if_loaded_as_service);
            bool running;
            XmlNode err;
            Assert.Equal("Loaded", LOADER_CLIENT.get_load_state(cfg, out running, out err));
            Assert.True(running);
            Assert.Null(err);
            XmlDocument log = read_log(cfg);
            // The log records the process that hosts the server, which here is the test runner
            // itself.
            Assert.Equal(Process.GetCurrentProcess().Id.ToString(), log.SelectSingleNode("/Loader/ProcessId").InnerText);
            Assert.Equal("Loaded for driver 'Test Driver'", log.SelectSingleNode("/Loader/Module/Output").InnerText);
            Assert.Null(log.SelectSingleNode("/Loader/Error"));

            // another launcher's fatal error keeps the running loader's log
            client.save_fatal_error_to_log("launcher failed");
            // The loaded state is kept: the client still reports it while the error is added to
            // the log.
            Assert.Equal("", client.name_if_loaded_as_service);
            Assert.Equal("launcher failed", read_log(cfg).SelectSingleNode("/Loader/Error").InnerText);

            Assert.True(s.module_unload_all());
            // module_unload_all does not end the server thread; the shutdown event does, and Join
            // bounds the wait at ten seconds.
            s.m_server_shutdown_event.Set();
            Assert.True(t.Join(10000));
            Assert.Equal(0, s.m_do_unload_event);
            // After shutdown the state reads Unloaded and running is false; the module's own State
            // in the log also reads Unloaded.
            Assert.Equal("Unloaded", LOADER_CLIENT.get_load_state(cfg, out running, out err));
            Assert.False(running);
            Assert.Null(client.name_if_loaded_as_service);
            Assert.Equal("Unloaded", read_log(cfg).SelectSingleNode("/Loader/Module/State").InnerText);
        }

        /// <summary>
        /// Each case puts a broken second module after the working first one: a missing file, a
        /// missing type, and a config without the driver node. It checks that module_load(2)
        /// returns 0 and that the failure is recorded with the module's file name and output.
        /// </summary>
        [Theory]
        [InlineData("NoSuch.dll", "TalriVia.LoaderModule", node, "NoSuch.dll' not found")]
        [InlineData("TalriVia.LoaderModules.dll", "TalriVia.NoSuchType", node, "Type 'TalriVia.NoSuchType' not found")]
        [InlineData("TalriVia.LoaderModules.dll", "TalriVia.LoaderModule", "", "Missing <FaxConnectorForExchangeUM> node")]
        public void A_module_that_fails_to_load_is_reported_with_its_info(string file, string type, string cfg_node, string output)
        {
            string path = Path.Combine(bin, file);
            // In the third case cfg_node is empty, so the config has no
            // <FaxConnectorForExchangeUM> element at all.
            string cfg = write_cfg("<Cfg><Loader><LoadAsApplication>1</LoadAsApplication>" + module(stub) + module(path, type) + "</Loader>" + cfg_node + "</Cfg>");
            LOADER_SERVER s = new LOADER_SERVER();
            Thread t = start_server(s, cfg);
            s.module_load(1);
            Assert.Equal(0, s.module_load(2));
            XML_TEXT_TAGLIST xtt = new XML_TEXT_TAGLIST((Encoding)null);
            s.get_module_info(xtt, 2);
            // get_module_info writes the module's tags into xtt, starting with its FileName
            // exactly as given in the config.
            Assert.StartsWith("<FileName>" + path + "</FileName>", xtt.GetText());
            Assert.Contains("<State>LoadFailure</State>", xtt.GetText());

            bool running;
            XmlNode err;
            // err is the failing module's node from the log, carrying its FileName and Output.
            LOADER_CLIENT.get_load_state(cfg, out running, out err);
            Assert.Equal(path, err.SelectSingleNode("FileName").InnerText);
            Assert.Contains(output, err.SelectSingleNode("Output").InnerText);

            Assert.True(s.module_unload_all());
            s.m_server_shutdown_event.Set();
            Assert.True(t.Join(10000));
            LOADER_CLIENT.get_load_state(cfg, out running, out err);
            Assert.Equal("LoadFailure", err.SelectSingleNode("State").InnerText);   // stays in the log
        }

        /// <summary>
        /// Each failing case holds one config error: unreadable XML, no Loader, no Module, an
        /// incomplete Module, or application mode off with no ServiceName. The last case is valid,
        /// and leaving out LoadAsApplication there must give false.
        /// </summary>
        [Theory]
        [InlineData("<Cfg><Loader>", "Unable to load the loader config")]
        [InlineData("<Cfg/>", "Missing <Loader> node")]
        [InlineData("<Cfg><Loader><LoadAsApplication>1</LoadAsApplication></Loader></Cfg>", "No <Module> in <Loader>")]
        [InlineData("<Cfg><Loader><LoadAsApplication>1</LoadAsApplication><Module><FileName>a.dll</FileName></Module></Loader></Cfg>", "lacks <FileName> or <TypeName>")]
        [InlineData("<Cfg><Loader><LoadAsApplication>0</LoadAsApplication><Module><FileName>a.dll</FileName><TypeName>A</TypeName></Module></Loader></Cfg>", "<ServiceName> is empty")]
        [InlineData("<Cfg><Loader><ServiceName>FaxSvc</ServiceName><Module><FileName>a.dll</FileName><TypeName>A</TypeName></Module></Loader></Cfg>", null)]
        public void A_bad_loader_config_fails_and_is_saved_as_a_fatal_error(string xml, string error)
        {
            string cfg = write_cfg(xml);
            LOADER_SERVER s = new LOADER_SERVER();
            Assert.Equal(error == null, s.load_loader_config(cfg, "", new XmlDocument()));
            if (error == null) {
                Assert.False(s.LoadAsApplication);
                Assert.Equal("FaxSvc", s.ServiceName);
                return;
            }
            Assert.Contains(error, s.last_error_str);
            // The message also names the config path, so the logged text identifies the file on
            // its own.
            Assert.Contains(cfg, s.last_error_str);

            // what SERVICE_LOADER.Main does with it
            new LOADER_CLIENT(cfg).save_fatal_error_to_log(s.last_error_str);
            XmlDocument log = read_log(cfg);
            Assert.Equal(s.last_error_str, log.SelectSingleNode("/Loader/Error").InnerText);
            // A fatal error with no loader running sets State Unloaded at the log's root, not
            // under a Module.
            Assert.Equal("Unloaded", log.SelectSingleNode("/Loader/State").InnerText);
        }

        [Fact]
        public void Tag_lists_write_nested_sections_as_xml()
        {
            XML_TEXT_TAGLIST xtt = new XML_TEXT_TAGLIST((Encoding)null);
            xtt.BeginSection("Info");
            xtt.AddTag("Name", "a<b");
            xtt.AddTag("Empty", null);
            xtt.EndSection();
            // Text is escaped, and a null value gives an empty element.
            Assert.Equal("<Info><Name>a&lt;b</Name><Empty /></Info>", xtt.GetText());

            // the setup tool's inspection upload: sections around base64 written to the same writer
            StringWriter sw = new StringWriter();
            XmlTextWriter w = new XmlTextWriter(sw);
            // Built on an existing writer, the tag list shares it, so raw writes such as
            // WriteBase64 between BeginSection and EndSection land inside the open element.
            XML_TEXT_TAGLIST up = new XML_TEXT_TAGLIST(w);
            up.BeginSection("ServerInspection");
            up.AddTag("SenderName", "x");
            up.BeginSection("ContentData");
            w.WriteBase64(new byte[] { 1, 2, 3 }, 0, 3);
            up.EndSection();
            up.EndSection();
            // Flush pushes buffered output into the StringWriter before it is read.
            w.Flush();
            Assert.Equal("<ServerInspection><SenderName>x</SenderName><ContentData>AQID</ContentData></ServerInspection>", sw.ToString());
        }

        static Process run_loader(string args)
        {
            // Runs the loader through mono, which must be on the PATH. The working folder is the
            // build output, where the module library named without a folder in the last test's
            // config is found.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "FaxConnectorForExchangeUM.exe") + "\" " + args);
            psi.UseShellExecute = false;
            psi.WorkingDirectory = bin;
            return Process.Start(psi);
        }

        [Fact]
        public void The_loader_runs_as_an_application_until_U_from_another_process()
        {
            string tag = Guid.NewGuid().ToString("N");
            // The module library also serves as the notification library. The unique tag in
            // NotificationArgs lets this test pick its own lines out of the shared notifications
            // file.
            string cfg = write_cfg("<Cfg><Loader><LoadAsApplication>1</LoadAsApplication>" + module("TalriVia.LoaderModules.dll") +
                "<NotificationDll>TalriVia.LoaderModules.dll</NotificationDll><NotificationArgs>" + tag + "</NotificationArgs></Loader>" + node + "</Cfg>");
            string dir = Path.GetDirectoryName(cfg);
            LOADER_CLIENT client = new LOADER_CLIENT(cfg);
            Process first = run_loader("/CFGPATH=" + dir);
            try {
                // Polls for up to 300 × 100 ms = 30 seconds until the first loader reports itself
                // loaded.
                for (int i = 0; i < 300 && client.name_if_loaded_as_service == null; i++)
                    Thread.Sleep(100);
                Assert.Equal("", client.name_if_loaded_as_service);

                // a second start without /U leaves the first alone
                Assert.True(run_loader("/CFGPATH=" + dir).WaitForExit(30000));
                Assert.False(first.HasExited);

                // Lower-case -cfgpath= and /u are accepted too. This third process makes the first
                // one unload and exit.
                Assert.True(run_loader("-cfgpath=" + dir + " /u").WaitForExit(30000));
                Assert.True(first.WaitForExit(30000));
            }
            finally {
                // If an assertion failed before the first loader exited, it is killed so it does
                // not outlive the test.
                if (!first.HasExited)
                    first.Kill();
            }
            Assert.Null(client.name_if_loaded_as_service);
            // Keeps only the text after each line's first ": ", so a line such as "x: tag
            // /state=0" yields "tag /state=0".
            string[] calls = File.ReadAllLines(Path.Combine(bin, "TalriVia.LoaderModules.notifications.txt"))
                .Where(l => l.Contains(tag)).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
            // Exactly two notifications for this run's tag, /state=0 and then /state=1, in that
            // order.
            Assert.Equal(new string[] { tag + " /state=0", tag + " /state=1" }, calls);
        }
    }
}
