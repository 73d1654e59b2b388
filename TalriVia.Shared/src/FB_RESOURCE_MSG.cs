using System;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace TalriVia
{
    /// <summary>
    /// A resolved message: its number, short text and detailed text.
    /// </summary>
    public class FB_RESOURCE_MSG
    {
        public uint msg_number;
        public string brief_str;
        public string detailed_str;

        public FB_RESOURCE_MSG()
        {
        }

        /// <summary>
        /// Sets the texts that stay when the message DLL does not find the message (FB_MSG.get_msg
        /// leaves a field as it is when the DLL gives no string for it).
        /// </summary>
        public FB_RESOURCE_MSG(uint msg_number)
        {
            this.msg_number = msg_number;
            brief_str = String.Format("Message number {0} (0x{0:X8}) not found.", msg_number);
            detailed_str = String.Format("No detailed text for message number {0} (0x{0:X8}).", msg_number);
        }
    }

    /// <summary>
    /// The classes of fax send errors (FB_MSG.get_send_error_type).
    /// </summary>
    public enum FB_SEND_ERROR_TYPE
    {
        SUCCESS,
        BUSY,
        NO_DIAL_TONE,
        NO_ANSWER,
        RETRYABLE,
        DOCUMENT_CONVERSION,
        VOICE_ANSWERED,
        ABORTED,
        NON_RETRYABLE
    }
}

namespace fb
{
    /// <summary>
    /// Unboxes a message enum to its uint value; it has no members of its own.
    /// </summary>
    internal enum DUMMY_UINT_ENUM : uint
    {
    }

    /// <summary>
    /// A message as written in XML (see FB_XML_DESERIALIZER for the format).
    /// </summary>
    internal class FB_XML_RESOURCE_MSG
    {
        public int msg_number;
        public string brief_str;
        public string detailed_str;
    }

    /// <summary>
    /// Fills an object's public fields from XML. This is the format of every resource string that
    /// FB_MSG.deserialize_msg reads, e.g. each value of the setup tool's FaxConnectorForExchangeUM_Strings
    /// resources:
    ///
    ///   &lt;FB_XML_RESOURCE_MSG&gt;
    ///     &lt;msg_number&gt;7&lt;/msg_number&gt;
    ///     &lt;brief_str&gt;Short text&lt;/brief_str&gt;
    ///     &lt;detailed_str&gt;Longer text&lt;/detailed_str&gt;
    ///   &lt;/FB_XML_RESOURCE_MSG&gt;
    ///
    /// The root element may have any name. Each child element names a public field of the target
    /// and holds its value as text (numbers in invariant decimal form, msg_number may be negative);
    /// a field without an element keeps its value, an element without a field is skipped.
    /// </summary>
    internal static class FB_XML_DESERIALIZER
    {
        public static void deserialize_from_xml(object target, XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsEmptyElement)
                return;

            reader.ReadStartElement();

            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                FieldInfo field = target.GetType().GetField(reader.LocalName, BindingFlags.Public | BindingFlags.Instance);

                if (field == null)
                {
                    reader.Skip();
                    continue;
                }

                field.SetValue(target, Convert.ChangeType(reader.ReadElementContentAsString(),
                                                          field.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }
}
