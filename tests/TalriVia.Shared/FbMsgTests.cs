/*
 * Tests how FB_MSG handles fax send error codes and resource messages. It sorts a code into a send
 * error class, checks a code against one class's list, and parses a message's XML into
 * FB_RESOURCE_MSG. It also looks up brief and detailed text by message number and formats it. When
 * a number has no message, lookups fall back to the defaults of a fresh FB_RESOURCE_MSG for that
 * number.
 */
using System;
using System.Globalization;
using System.Resources;
using TalriVia;
using Xunit;

namespace TalriVia.Tests
{
    public class FbMsgTests
    {
        /// <summary>
        /// 0 is the success code, and a code found in no list, such as 12345, ends up
        /// NON_RETRYABLE.
        /// </summary>
        [Theory]
        [InlineData(0u, FB_SEND_ERROR_TYPE.SUCCESS)]
        [InlineData(30245u, FB_SEND_ERROR_TYPE.BUSY)]
        [InlineData(1113u, FB_SEND_ERROR_TYPE.NO_DIAL_TONE)]
        [InlineData(30247u, FB_SEND_ERROR_TYPE.NO_ANSWER)]
        [InlineData(30237u, FB_SEND_ERROR_TYPE.NO_ANSWER)]   // also retryable: the earlier class wins
        [InlineData(30209u, FB_SEND_ERROR_TYPE.RETRYABLE)]
        [InlineData(19333154u, FB_SEND_ERROR_TYPE.DOCUMENT_CONVERSION)]
        [InlineData(28025u, FB_SEND_ERROR_TYPE.VOICE_ANSWERED)]
        [InlineData(0x7632u, FB_SEND_ERROR_TYPE.ABORTED)]
        [InlineData(12345u, FB_SEND_ERROR_TYPE.NON_RETRYABLE)]
        public void get_send_error_type_classifies(uint code, FB_SEND_ERROR_TYPE expected)
        {
            Assert.Equal(expected, FB_MSG.get_send_error_type(code));
        }

        /// <summary>
        /// is_send_error_type looks only at the given class's list. SUCCESS matches 0 alone, 30237
        /// is on both NO_ANSWER's and RETRYABLE's lists but not BUSY's, and 30245, classified BUSY
        /// above, is also on NON_RETRYABLE's list.
        /// </summary>
        [Theory]
        [InlineData(FB_SEND_ERROR_TYPE.SUCCESS, 0u, true)]
        [InlineData(FB_SEND_ERROR_TYPE.NON_RETRYABLE, 0u, false)]
        [InlineData(FB_SEND_ERROR_TYPE.SUCCESS, 30245u, false)]
        [InlineData(FB_SEND_ERROR_TYPE.NO_ANSWER, 30237u, true)]
        [InlineData(FB_SEND_ERROR_TYPE.RETRYABLE, 30237u, true)]
        [InlineData(FB_SEND_ERROR_TYPE.BUSY, 30237u, false)]
        [InlineData(FB_SEND_ERROR_TYPE.NON_RETRYABLE, 30245u, true)]
        public void is_send_error_type_checks_own_list(FB_SEND_ERROR_TYPE type, uint code, bool expected)
        {
            Assert.Equal(expected, FB_MSG.is_send_error_type(type, code));
        }

        /// <summary>
        /// msg_number -1 is read into a uint as UInt32.MaxValue, the unknown other element is
        /// ignored, and &amp;amp; is decoded to &amp;.
        /// </summary>
        const string msg_xml = "<FB_XML_RESOURCE_MSG>\r\n <msg_number>-1</msg_number><other>x</other>" +
                               "<brief_str>Brief &amp; short</brief_str><detailed_str>Long</detailed_str></FB_XML_RESOURCE_MSG>";

        [Fact]
        public void deserialize_msg_reads_fields()
        {
            FB_RESOURCE_MSG msg = FB_MSG.deserialize_msg(msg_xml);

            Assert.Equal(UInt32.MaxValue, msg.msg_number);
            Assert.Equal("Brief & short", msg.brief_str);
            Assert.Equal("Long", msg.detailed_str);
        }

        /// <summary>
        /// Serves msg_xml only for the name "ONE" and null for any other name, whatever the
        /// culture.
        /// </summary>
        class ONE_STRING_RM : ResourceManager
        {
            public override object GetObject(string name) { return name == "ONE" ? msg_xml : null; }
            public override object GetObject(string name, CultureInfo culture) { return GetObject(name); }
        }

        [Fact]
        public void read_and_deserialize_msg_throws_on_missing_resource()
        {
            ResourceManager rm = new ONE_STRING_RM();

            Assert.Equal("Brief & short", FB_MSG.read_and_deserialize_msg(rm, "ONE").brief_str);
            // A resource that comes back null makes read_and_deserialize_msg throw instead of
            // returning an empty message.
            Assert.ThrowsAny<Exception>(() => FB_MSG.read_and_deserialize_msg(rm, "TWO"));
        }

        // The stand-in serves bin/Resources/messages.xml (copied from FaxConnectorForExchangeUMConfig/Resources).
        [Fact]
        public void get_msg_finds_detailed_text_of_a_send_error()
        {
            MESSAGE_DLL_RETURN ret;
            FB_RESOURCE_MSG msg = FB_MSG.get_msg(30245u, out ret);

            // The brief text comes back with its {0} placeholder still unformatted.
            Assert.Equal(MESSAGE_DLL_RETURN.CAPI_GET_REZ_SUCCESS, ret);
            Assert.Equal("Line busy (send error {0})", msg.brief_str);
            Assert.Equal("The called fax number was busy. The fax is sent again later.", msg.detailed_str);
        }

        [Fact]
        public void get_msg_missing_number_keeps_defaults()
        {
            MESSAGE_DLL_RETURN ret;
            FB_RESOURCE_MSG msg = FB_MSG.get_msg(12345u, out ret);

            // For a number with no message, ret is not success and both texts equal those of a
            // fresh FB_RESOURCE_MSG for the same number.
            Assert.NotEqual(MESSAGE_DLL_RETURN.CAPI_GET_REZ_SUCCESS, ret);
            Assert.Equal(new FB_RESOURCE_MSG(12345u).brief_str, msg.brief_str);
            Assert.Equal(new FB_RESOURCE_MSG(12345u).detailed_str, msg.detailed_str);
        }

        [Fact]
        public void detailed_falls_back_to_brief_only_when_asked()
        {
            // x0000000F has no detailed text.
            Assert.Equal(@"HKEY_LOCAL_MACHINE\SOFTWARE\TalriVia\FaxConnector", FB_MSG.get_detailed_or_brief_msg_string(0x0Fu));
            // get_detailed_msg_string does not fall back: with no detailed text it returns the
            // default detailed string.
            Assert.Equal(new FB_RESOURCE_MSG(0x0Fu).detailed_str, FB_MSG.get_detailed_msg_string(0x0Fu));
        }

        [Theory]
        [InlineData(30245u, "Line busy (send error 30245)")]
        [InlineData(12345u, "Message number 12345 (0x00003039) not found.")]
        public void get_formatted_brief_msg_str_formats_found_message(uint number, string expected)
        {
            // The second argument fills {0} in decimal, giving "send error 30245". An unknown
            // number gives the not-found text with the number in decimal and as eight hex digits,
            // 12345 being 0x00003039.
            Assert.Equal(expected, FB_MSG.get_formatted_brief_msg_str(number, number));
        }
    }
}
