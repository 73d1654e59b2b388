using System;
using System.IO;
using System.Text;
using System.Xml;

namespace TalriVia
{
    /// <summary>
    /// Writes a list of tags as XML elements: BeginSection opens an element, AddTag writes an element
    /// with text, EndSection closes the last open section. Made with an XmlTextWriter, the tags go to
    /// that writer (the setup tool's inspection upload); made with an Encoding, they go to an own buffer whose
    /// text GetText returns (a null encoding means UTF-8).
    /// </summary>
    public class XML_TEXT_TAGLIST
    {
        private readonly XmlTextWriter m_writer;
        private readonly MemoryStream m_buffer = null;
        private readonly Encoding m_encoding = null;

        public XML_TEXT_TAGLIST(XmlTextWriter w)
        {
            m_writer = w;
        }

        public XML_TEXT_TAGLIST(Encoding enc)
        {
            m_encoding = (enc == null) ? new UTF8Encoding(false) : enc;
            m_buffer = new MemoryStream();
            m_writer = new XmlTextWriter(m_buffer, m_encoding);
        }

        public void BeginSection(string name)
        {
            m_writer.WriteStartElement(name);
        }

        public void AddTag(string name, string value)
        {
            m_writer.WriteElementString(name, value == null ? "" : value);
        }

        public void EndSection()
        {
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// The tags written so far into the own buffer; "" for a list made on an XmlTextWriter.
        /// </summary>
        public string GetText()
        {
            if (m_buffer == null)
                return "";
            m_writer.Flush();
            return m_encoding.GetString(m_buffer.ToArray()).TrimStart('\uFEFF');
        }
    }
}
