/*
 * Performs a setup without a GUI as four steps meant to run in order: stop the service (IP fax
 * mode only), add the firewall exception and save driver configs, start the service, then mark the
 * wizard complete and save program settings.
 */
using System;

namespace TalriVia
{
    class NonGuiInstall
    {

        private static string time_str { get { return DateTime.Now.ToString(); } }

        public void step_1_stop_service()
        {
            if (Program.setup_mode == SETUP_MODE.IPFax)
                Program.umfu.stop_service(Program.get_service_name(), 30);
        }

        public void step_2_save_config()
        {
            if (Program.setup_mode == SETUP_MODE.IPFax)
                Program.umfu.firewall_add_fax_driver_exception();

            //
            // Save settings
            //
            Program.save_configs(Program.SAVE_CONFIG_FLAGS.Drivers);
        }

        /// <summary>
        /// Hands back start_service's Exception result instead of throwing, so the caller decides
        /// how to react.
        /// </summary>
        public Exception step_3_start_service()
        {
            return Program.umfu.start_service(Program.get_service_name(), 30);
        }

        public void step_4_finalize()
        {
            //
            // Save program settings
            //
            Program.program_cfg.wizard_is_complete = true;
            // The completion flag is set first so this save stores it.
            Program.save_configs(Program.SAVE_CONFIG_FLAGS.Program);
        }


    }
}
