using System;
using System.Xml;

namespace TalriVia
{
    /// <summary>
    /// Small helpers over XmlNode. Names are relative XPaths; a missing element gives null.
    /// </summary>
    static class XmlDoc
    {
        public static XmlNode GetElement(XmlNode node, string xpath)
        {
            return node.SelectSingleNode(xpath);
        }

        /// <summary>
        /// Null when the element is missing, its text (possibly "") otherwise.
        /// </summary>
        public static string GetElementText(XmlNode node, string name)
        {
            XmlNode n = node.SelectSingleNode(name);
            return n == null ? null : n.InnerText;
        }

        /// <summary>
        /// Sets the first matching child's text, appending the child when there is none.
        /// </summary>
        public static void SetElementText(XmlNode node, string name, string value)
        {
            XmlNode n = node.SelectSingleNode(name);
            if (n == null)
            {
                n = AddElement(node, name);
            }
            n.InnerText = value == null ? String.Empty : value;
        }

        public static XmlNode AddElement(XmlNode parent, string name)
        {
            return parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        /// <summary>
        /// A null or empty text leaves the new element empty.
        /// </summary>
        public static XmlNode AddElement(XmlNode parent, string name, string text)
        {
            XmlNode n = AddElement(parent, name);
            if (!String.IsNullOrEmpty(text))
            {
                n.AppendChild(parent.OwnerDocument.CreateTextNode(text));
            }
            return n;
        }

        public static XmlAttribute AddAttribute(XmlNode node, string name, string value)
        {
            XmlAttribute a = node.OwnerDocument.CreateAttribute(name);
            a.Value = value;
            node.Attributes.Append(a);
            return a;
        }
    }
}
