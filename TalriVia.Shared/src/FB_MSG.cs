/*
 * Turns message numbers into brief and detailed message text, either by parsing XML held in a
 * resource or by asking the native message DLL through MESSAGE_DLL_IMPORTS, and sorts send error
 * numbers into categories. Every DLL lookup goes through get_msg(FB_RESOURCE_MSG,
 * MESSAGE_DLL_MODE), which fills the strings of a caller-supplied FB_RESOURCE_MSG in place; the
 * uint and Enum overloads only choose mode flags and which string to return. The send helpers
 * match an error number against static number tables and a few inline checks, testing the
 * categories in a fixed order.
 */
using System;
using System.Resources;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices; 
using fb;

namespace TalriVia
{	public class FB_MSG 
    {    
        /// <summary>
        /// Parses the XML into an FB_XML_RESOURCE_MSG, then copies the number, brief text and
        /// detailed text into a new FB_RESOURCE_MSG for the caller.
        /// </summary>
        public static FB_RESOURCE_MSG deserialize_msg(string msg_xml)
        {
            FB_XML_RESOURCE_MSG msg = new FB_XML_RESOURCE_MSG();
	
		    XmlTextReader reader = new XmlTextReader(new StringReader(msg_xml)); 
            // With no resolver, the reader does not fetch external entities or DTDs named in the
            // message text.
            reader.XmlResolver = null;
            FB_XML_DESERIALIZER.deserialize_from_xml(msg, reader);
		    
            FB_RESOURCE_MSG fb_res_msg = new FB_RESOURCE_MSG();

            fb_res_msg.msg_number = (uint)msg.msg_number;
            fb_res_msg.brief_str  = msg.brief_str;
            fb_res_msg.detailed_str  = msg.detailed_str;
            
            return fb_res_msg;
        }

        public static FB_RESOURCE_MSG read_and_deserialize_msg(ResourceManager rm,string msg_name)
        {
            // GetObject returns null for an unknown name, which leads to the throw below; a
            // resource that exists but is not a string fails the cast instead.
            string msg_xml = (string)rm.GetObject(msg_name);

            if(msg_xml==null)
                throw new System.Exception();

            return FB_MSG.deserialize_msg(msg_xml);       
        }

        public static string get_class_name_for_msg_enum(Enum msg_enum)
        {
            int last_dot_index;

            string name = msg_enum.GetType().FullName;

            // Keeps only the part after the last dot, e.g. "A.B.MSGS" becomes "MSGS"; a name with
            // no dot is returned whole, and a nested type keeps its "Outer+Inner" form.
            if((last_dot_index = name.LastIndexOf('.')) != -1)
                name = name.Substring(last_dot_index + 1);

            return name;
        }
        
        public static bool get_enum_names_for_msg_number(uint msg_number, ref string class_name_str, ref string msg_name_str)
        {
            // The native call fills this struct with pointers to unmanaged strings, which are
            // copied into managed strings before the struct is freed.
            MESSAGE_DLL_ENUM_NAMES enums = new MESSAGE_DLL_ENUM_NAMES();

            MESSAGE_DLL_IMPORTS.get_enum_names_for_msg_number(msg_number, enums);
            
            // A zero pointer means there is no name, so the out value becomes an empty string
            // rather than null.
            if(enums.class_name_str != IntPtr.Zero)
                class_name_str = Marshal.PtrToStringUni(enums.class_name_str);
            else
                class_name_str = String.Empty;

            if(enums.msg_name_str != IntPtr.Zero)
                msg_name_str = Marshal.PtrToStringUni(enums.msg_name_str);
            else
                msg_name_str = String.Empty;

            // This free must come after both PtrToStringUni copies, since the pointers are no
            // longer valid once it runs.
            MESSAGE_DLL_IMPORTS.free_enum_names_for_msg_number(enums);

            return false;
        }

        public static MESSAGE_DLL_RETURN get_msg(FB_RESOURCE_MSG fb_resource_msg, MESSAGE_DLL_MODE mode)
        {
            MESSAGE_DLL_MSG msg = new MESSAGE_DLL_MSG();

            // The ignore-inserts flag is always added to the caller's mode, so returned text keeps
            // its placeholders unexpanded.
            MESSAGE_DLL_RETURN retval = MESSAGE_DLL_IMPORTS.get_msg(
                                            fb_resource_msg.msg_number, msg, mode | MESSAGE_DLL_MODE.ORES_IGNORE_INSERTS_MASK);

            // A zero pointer leaves the existing string in fb_resource_msg unchanged, so a string
            // that was not requested keeps its earlier value.
            if(msg.brief_str != IntPtr.Zero)
                fb_resource_msg.brief_str = Marshal.PtrToStringUni(msg.brief_str);

            if(msg.detailed_str != IntPtr.Zero)
                fb_resource_msg.detailed_str = Marshal.PtrToStringUni(msg.detailed_str);

            // Frees the native strings only after they have been copied into the managed object.
            MESSAGE_DLL_IMPORTS.free_msg(msg);
            
            return retval;
        }

        public static FB_RESOURCE_MSG get_msg(uint msg_number)
        {
            MESSAGE_DLL_RETURN dummy;
            // Callers of this overload don't get the DLL status, so a missing message can only be
            // seen in the returned strings.
            return get_msg(msg_number, out dummy);
        }

        public static FB_RESOURCE_MSG get_msg(uint msg_number, out MESSAGE_DLL_RETURN msg_dll_return)
        {
            FB_RESOURCE_MSG fb_resource_msg = new FB_RESOURCE_MSG(msg_number);

            // Asks for the detailed string as well; the caller receives the status while the
            // strings arrive through fb_resource_msg.
            msg_dll_return = FB_MSG.get_msg(fb_resource_msg, MESSAGE_DLL_MODE.ORES_GET_DETAILED_STR_MASK | MESSAGE_DLL_MODE.ORES_IGNORE_INSERTS_MASK);

            return fb_resource_msg;
        }
        
        public static FB_RESOURCE_MSG get_msg(Enum msg_enum)
        {
            // Unboxing to DUMMY_UINT_ENUM only works when msg_enum's underlying type matches that
            // enum's underlying type; otherwise the cast throws InvalidCastException.
            DUMMY_UINT_ENUM dummy_uint_enum = (DUMMY_UINT_ENUM)msg_enum;
            return get_msg((uint)dummy_uint_enum);
        }

        public static string get_brief_msg_string(uint msg_number)
        {
            FB_RESOURCE_MSG fb_resource_msg = new FB_RESOURCE_MSG(msg_number);
            
            // Without the detailed flag, only the brief string is requested.
            get_msg(fb_resource_msg, MESSAGE_DLL_MODE.ORES_IGNORE_INSERTS_MASK);

            return fb_resource_msg.brief_str;
        }

        public static string get_brief_msg_string(Enum msg_enum)
        {
            return get_brief_msg_string((uint) ((DUMMY_UINT_ENUM)msg_enum));
        }

        public static string get_brief_msg_string(Enum class_enum, Enum msg_enum)
        {
            return get_brief_msg_string(msg_enum);
        }

        public static string get_formatted_brief_msg_str(uint msg_number, params object [] args)
        {
            FB_RESOURCE_MSG fb_resource_msg = new FB_RESOURCE_MSG(msg_number);
            
            // Formatting runs only when the DLL reports the message was found; otherwise brief_str
            // is returned as get_msg left it.
            if((get_msg(fb_resource_msg, MESSAGE_DLL_MODE.ORES_IGNORE_INSERTS_MASK) == 
                MESSAGE_DLL_RETURN.ORES_FOUND_REQUESTED_RESOURCE_MESSAGE_STR))
            {
                try
                {
                    // A format error, such as a placeholder index beyond the supplied args, is
                    // caught below and leaves the unformatted brief text in place.
                    fb_resource_msg.brief_str = String.Format(fb_resource_msg.brief_str,args);
                }
                catch{}
                
            }
            
            return fb_resource_msg.brief_str;
        }

        public static string get_formatted_brief_msg_str(Enum class_enum, Enum msg_enum, params object [] args)
        {
            return get_formatted_brief_msg_str(msg_enum,args);
        }

        public static string get_formatted_brief_msg_str(Enum msg_enum, params object [] args)
        {
            return get_formatted_brief_msg_str((uint) ((DUMMY_UINT_ENUM)msg_enum),args);
        }

        public static string get_detailed_msg_string(uint msg_number)
        {
            FB_RESOURCE_MSG fb_resource_msg = new FB_RESOURCE_MSG(msg_number);
            
            get_msg(fb_resource_msg, MESSAGE_DLL_MODE.ORES_GET_DETAILED_STR_MASK | MESSAGE_DLL_MODE.ORES_IGNORE_INSERTS_MASK);

            return fb_resource_msg.detailed_str;
        }

        public static string get_detailed_msg_string(Enum msg_enum)
        {
            return get_detailed_msg_string((uint) ((DUMMY_UINT_ENUM)msg_enum));
        }

        public static string get_detailed_msg_string(Enum class_enum, Enum msg_enum)
        {
            return get_detailed_msg_string(msg_enum);
        }

        public static string get_detailed_or_brief_msg_string(uint msg_number)
        {
            FB_RESOURCE_MSG fb_resource_msg = new FB_RESOURCE_MSG(msg_number);
            
            // The fallback flag asks the DLL for brief text when no detailed text exists, but the
            // result is still read from detailed_str.
            get_msg(fb_resource_msg,MESSAGE_DLL_MODE.ORES_GET_DETAILED_STR_MASK | 
                                    MESSAGE_DLL_MODE.ORES_GET_BRIEF_STR_IF_DETAILED_STR_NOT_FOUND_MASK | 
                                    MESSAGE_DLL_MODE.ORES_IGNORE_INSERTS_MASK);

            return fb_resource_msg.detailed_str;
        }

        public static string get_detailed_or_brief_msg_string(Enum msg_enum)
        {
            return get_detailed_or_brief_msg_string((uint) ((DUMMY_UINT_ENUM)msg_enum));
        }

        public static string get_detailed_or_brief_msg_string(Enum class_enum, Enum msg_enum)
        {
            return get_detailed_or_brief_msg_string(msg_enum);
        }

        #region SEND HELPERS
        /// <summary>
        /// Each table is searched linearly by Array.IndexOf in is_send_error_type; a number found
        /// in more than one table gets the category that get_send_error_type tests first.
        /// </summary>
        static uint[] busy_error_numbers = new uint[]{
            30245, 30248, 30265, 28024, 28027, 27969, 29201, 28496, 28502, 28675, 
		    28928, 30007, 30080, 30081, 30082, 30083, 30084, 30085, 30086, 30087, 
		    30088, 30089, 29502, 1112, 1095, 1620, 1607, 21085, 9729, 9730, 9731, 
		    9777, 9476,9480, 9481, 5702, 5695};
		 
        static uint[] no_dial_tone_error_numbers = new uint[]{
            1113, 1621, 1283, 9473, 9474, 9219};

        
        static uint[] no_answer_error_numbers = new uint[]{
            30247, 30244, 30237, 28026, 28023, 27977, 29202, 29203, 1114, 1622, 
		    9753, 9755, 9759, 9758, 9757, 9732, 9733, 9734, 9746, 9762, 5707};

        static uint[] retryable_error_numbers = new uint[]{
            30209, 30211, 30212,30213, 30214,30215, 30216, 30217,30218, 30219,
            30220, 30221, 30222,30226, 30227,30228, 30232, 30236,30237, 30238,
            30239,30240, 30241, 30242,30243,

            27976, 27977, 27978,27979, 27980,27981, 27982, 27983,27985, 27988,
            27989, 27990, 27991,27992, 27994,27995, 27996, 27997,27998, 27999,
            28003, 28004, 28005,28010,

            29218, 29225,

            1090, 1115, 1117,1118, 1119,1120, 1121, 1122,1128, 1129,1130, 1131, 1132,
            1133,1136, 1139,1602, 1625,1626, 1281, 1290,1291, 1300, 1302,1303, 1304, 
            1305,1306, 1307,1308, 1320,1323, 1330,1331, 1332, 1333,1334, 1335, 1336, 
            1337,1338,
        
            9217, 9227,9236, 9237,9238, 9239, 9240, 9241, 9242, 9243, 9244, 
            9245, 9246, 9250, 9256,9257, 9258, 9259, 9260, 9267, 9268, 9269, 
            9270,9271, 9272,9273, 9276,9277, 9278, 9279, 9280, 9281, 9282, 
            9283,9284, 9286,9287, 9288,9289, 9290, 9291, 9292, 9293, 9294, 
            9295,9317, 9318,9319,9320, 9321, 9322, 9323, 9324, 

            9456, 9457, 9458, 9460,

            5701, 5703, 5704, 5706,

            30028, 30029, 30066, 30051,

            18415619};
        
        /// <summary>
        /// The order of the checks decides overlaps: 30237 and 27977 appear in both the no-answer
        /// and the retryable tables, and they come back as NO_ANSWER because that check runs first.
        /// A number found in no category, e.g. 12345, falls through to NON_RETRYABLE, and 0 always
        /// means SUCCESS.
        /// </summary>
        public static FB_SEND_ERROR_TYPE get_send_error_type(uint error_number)
        {
            if(error_number==0)
                return FB_SEND_ERROR_TYPE.SUCCESS;
            
            if(is_send_error_type(FB_SEND_ERROR_TYPE.BUSY,error_number))
                return FB_SEND_ERROR_TYPE.BUSY;

            if(is_send_error_type(FB_SEND_ERROR_TYPE.NO_DIAL_TONE,error_number))
                return FB_SEND_ERROR_TYPE.NO_DIAL_TONE;

            if(is_send_error_type(FB_SEND_ERROR_TYPE.NO_ANSWER,error_number))
                return FB_SEND_ERROR_TYPE.NO_ANSWER;
			
            if(is_send_error_type(FB_SEND_ERROR_TYPE.RETRYABLE,error_number))
                return FB_SEND_ERROR_TYPE.RETRYABLE;
			
            if(is_send_error_type(FB_SEND_ERROR_TYPE.DOCUMENT_CONVERSION,error_number))
                return FB_SEND_ERROR_TYPE.DOCUMENT_CONVERSION;
			
            if(is_send_error_type(FB_SEND_ERROR_TYPE.VOICE_ANSWERED,error_number))
                return FB_SEND_ERROR_TYPE.VOICE_ANSWERED;
			
            if(is_send_error_type(FB_SEND_ERROR_TYPE.ABORTED,error_number))
                return FB_SEND_ERROR_TYPE.ABORTED;
            
            return FB_SEND_ERROR_TYPE.NON_RETRYABLE;
        }

        /// <summary>
        /// Answers whether one number belongs to one category. For NON_RETRYABLE it returns true
        /// for any nonzero number, even one in another table, while get_send_error_type calls it
        /// NON_RETRYABLE only after all other checks fail. A SUCCESS query with a nonzero number
        /// returns false.
        /// </summary>
        public static bool is_send_error_type(FB_SEND_ERROR_TYPE error_type, uint error_number)
        {
            // Zero is handled before any table lookup, so it matches SUCCESS and no other
            // category.
            if(error_number==0)
                return (error_type==FB_SEND_ERROR_TYPE.SUCCESS);

            if(error_type==FB_SEND_ERROR_TYPE.BUSY)
                return Array.IndexOf(busy_error_numbers,error_number) >= 0;
            
            if(error_type==FB_SEND_ERROR_TYPE.NO_DIAL_TONE)
                return Array.IndexOf(no_dial_tone_error_numbers,error_number) >= 0;
            
            if(error_type==FB_SEND_ERROR_TYPE.NO_ANSWER)
                return Array.IndexOf(no_answer_error_numbers,error_number) >= 0;
           
            if(error_type==FB_SEND_ERROR_TYPE.RETRYABLE)
                return Array.IndexOf(retryable_error_numbers,error_number) >= 0;

            if(error_type==FB_SEND_ERROR_TYPE.DOCUMENT_CONVERSION)
                return Array.IndexOf(document_conversion_error_numbers, error_number) >= 0;
            
            // Voice-answered has no table, only these two literal numbers.
            if(error_type==FB_SEND_ERROR_TYPE.VOICE_ANSWERED)
                return error_number==28025 || error_number==30246;
            
            if(error_type==FB_SEND_ERROR_TYPE.ABORTED)
            {
                // Only these three values count as ABORTED; any other number returns false here.
                switch(error_number)
                {
                    case 0x0137:
                    case 0x1006:
                    case 0x7632:
                        return true;
                }
                return false;
            }

            return error_type==FB_SEND_ERROR_TYPE.NON_RETRYABLE;
        }

        /// <summary>
        /// Static field initializers run before the class is first used, so declaring this table
        /// after the methods that read it has no effect on lookups.
        /// </summary>
        static uint[] document_conversion_error_numbers = new uint[]
        {
            4134, 4228, 4229, 4245, 4246, 4247, 4248, 4249, 4250, 4251, 4252, 4253, 4320, 4321, 
		    4322, 4323, 4324, 4325, 4326, 4327, 4328, 4330, 4329, 4331, 4332, 4333,	4334, 4335, 
		    4336, 4337, 
		    19333154, 19333155, 19333157, 19333156
        };
                              
        #endregion
    }


    
}
