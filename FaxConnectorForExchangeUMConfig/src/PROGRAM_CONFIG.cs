/*
 * Holds the program's own XML settings file. It is loaded from disk when the object is built and
 * keeps the file name so it can be saved back to the same place. Typed properties read and write
 * child elements of the root element: the wizard status and a set of upload fields. Loading
 * happens in the constructor, so a missing or badly formed file throws there.
 */
using System;
using System.Xml;

namespace TalriVia
{
    class PROGRAM_CONFIG : XmlDocument
    {
        public string xml_filename;

        public PROGRAM_CONFIG(string xml_filename)
        {
            // Stores the file name first and then loads it. Program.save_configs later saves to
            // xml_filename.
            Load(this.xml_filename = xml_filename);
        }

        /// <summary>
        /// True only when a WizardStatus element exists and its text equals "Complete", ignoring
        /// case. Setting false writes empty text and leaves the element in place, which then reads
        /// as false.
        /// </summary>
        public bool wizard_is_complete
        {
            get
            {
                XmlNode node = DocumentElement.SelectSingleNode("WizardStatus");
                return
                    node != null
                    && String.Compare(node.InnerText, "Complete", true) == 0;
            }
            set
            {
                prepend_node(DocumentElement,
                             "WizardStatus",
                             value == true ? "Complete" : String.Empty);
            }
        }

        /// <summary>
        /// An existing element is updated in place. A missing one is created as the first child of
        /// the node, so repeated sets never make duplicates.
        /// </summary>
        private void prepend_node(XmlNode node, string sub_node_name, string sub_node_value)
        {
            XmlNode wz = node.SelectSingleNode(sub_node_name);
            if (wz != null)
            {
                wz.InnerText = sub_node_value;
            }
            else
            {
                wz = node.PrependChild(CreateElement(sub_node_name));
                wz.AppendChild(CreateTextNode(sub_node_value));
            }
        }

        public string UploadUrl
        {
            get
            {
                return XmlDoc.GetElementText(DocumentElement, "UploadUrl");
            }
        }

        public string UploadName
        {
            get
            {
                return XmlDoc.GetElementText(DocumentElement, "UploadName");
            }
            set
            {
                XmlDoc.SetElementText(DocumentElement, "UploadName", value);
            }
        }
        public string UploadEmail
        {
            get
            {
                return XmlDoc.GetElementText(DocumentElement, "UploadEmail");
            }
            set
            {
                XmlDoc.SetElementText(DocumentElement, "UploadEmail", value);
            }
        }
        public string UploadCompany
        {
            get
            {
                return XmlDoc.GetElementText(DocumentElement, "UploadCompany");
            }
            set
            {
                XmlDoc.SetElementText(DocumentElement, "UploadCompany", value);
            }
        }
    }
}
