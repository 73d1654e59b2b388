// Stand-in for a module of the fax connector (the connector's own modules are not in this
// repository). The loader (LOADER_SERVER) creates it from the <Module> entry of its config,
// calls Load(config file) on its loader thread and Unload() when it unloads.
using System;
using System.Xml;

namespace TalriVia
{
    public class LoaderModule
    {
        string driver_name = null;

        /// <summary>
        /// Reads the connector's settings from the loader config; the returned text is the module's
        /// Output in the loader's state log. Throws when the config has no FaxConnectorForExchangeUM node.
        /// </summary>
        public string Load(string loader_config_file)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(loader_config_file);
            XmlNode node = xd.DocumentElement.SelectSingleNode("FaxConnectorForExchangeUM");
            if (node == null)
                throw new Exception("Missing <FaxConnectorForExchangeUM> node in '" + loader_config_file + "'");
            XmlNode xn = node.SelectSingleNode("DriverName");
            driver_name = (xn == null) ? "" : xn.InnerText;
            return "Loaded for driver '" + driver_name + "'";
        }

        public void Unload()
        {
            driver_name = null;
        }
    }
}
