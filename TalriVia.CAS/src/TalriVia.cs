namespace TalriVia
{
	using System.Runtime.InteropServices; 
	using TalriVia;

	public enum CAS_CONTENT_PART : uint
	{	
		/// <summary>
		/// Numbering starts at 1, so the later parts take 2 to 6 and 0 names no part.
		/// </summary>
		COVER_GRAPHIC = 1,	
		COVER_MESSAGE,	
		ATTACHMENT,		
		COVER_HEADER,	
		DEFAULT_COVER_GRAPHIC,
		DEFAULT_COVER_HEADER  
	}

	/// <summary>
	///		Different Data Types supported by Advanswer 2.0 Field API Queries
	///	</summary>
	public struct CAS_DATA_TYPE
	{	
		public const int UNKNOWN		= 0;
		public const int STRING			= 1;
		public const int INT			= 2;
		public const int HANDLE			= 3;
		public const int PTR			= 4;
		public const int SCHEDULE_DATA	= 5;
		public const int DATE_TIME		= 5;
		public const int TAGID			= 6;
		public const int FUNCTION_CALL	= 0x1000;
		public const int FUNCTION_RESP	= 0x1001;
		public const int INI_KEY		= 0x2000;
		public const int DWORD			= 0x2001;
		public const int BIG_ENDIAN		= 0x2002;
		public const int UNEXPANDED_STRING= 0x2003;
		public const int REG_LINK		= 0x2004;
		public const int MULTI_STRING	= 0x2005;
		public const int RESOURCE_LIST	= 0x2006;
		public const int BYTE_BLOCK		= 0x7FFF;	

    }

	public enum CAS_FILE_TYPE
	{									
		/// <summary>
		/// Values after UNKNOWN are implicit, running from ASCII = 1 to EMP = 21. Inserting or
		/// reordering a member shifts every later number exchanged with the server.
		/// </summary>
		UNKNOWN = 0,						
		ASCII,								
		PCX	,								
		DCX	,								
		TIFF,								
		TIFF1D,								
		TIFF2D,								
		T6	,								
		RAW_RTF,							
		TNEF,								
		X209,								
		PS,									
		HTML,								
		PCL,								
		RAW_ASCII,							
		PDF,								
		PDF_1D,								
		PDF_2D,								
		PDF_T6,								
		EML	,								
		JBIG  ,								
		EMP	,								
                         

	}

	public enum CAS_HOW_CONFIGURED
	{
		/// <summary>
		/// These are single bits, so a port's configuration can combine several of them with OR.
		/// </summary>
		INBOUND  = 0x01,
		OUTBOUND = 0x02,
		DISABLED = 0x04
	}

	public enum CAS_MESSAGE_STATUS : uint
	{
		/// <summary>
		/// Implicit values run from 0 to 9 in declaration order, so new states belong only at the
		/// end.
		/// </summary>
		PENDING = 0,
		DIALING,
		CONNECTING,
		SENDING_OR_RECEIVING,
		DISCONNECTING,
		COMPLETED,
		ABORTING,
		GENERATED,
		PREPROCESSING,
		SPOOLED,
	}

	public enum CAS_MESSAGE_TYPE : uint
	{
		AUTO_DIAL_SEND = 0,   
		CURRENT_CONNECTION_SEND,
		POLLED_SEND,          
		/// <summary>
		/// The explicit 4 leaves 3 unused, so CURRENT_CONNECTION_RECEIVE is 5. The send kinds are 0
		/// to 2 and the receive kinds start at 4.
		/// </summary>
		AUTO_ANSWER_RECEIVE = 4, 
		CURRENT_CONNECTION_RECEIVE
	}
		public enum CAS_PAGE_STYLE : uint
	{
		LETTER    = 1,
		A4        = 2,
		LEGAL     = 3,
		/// <summary>
		/// 0xFFFFFFFF is the largest uint and compiles only because the enum is based on uint.
		/// </summary>
		UNLIMITTED= 0xFFFFFFFF
	}
	public enum CAS_PORT_STATUS : uint
	{
		/// <summary>
		/// Each status is its own bit, so a port can report several at once.
		/// </summary>
		DOWNLINE_BUSY		=0x0001,
		DATAMODEM_BUSY		=0x0002,
		DEFECTIVE			=0x0004,
		RELOADING_FIRMWARE	=0x0008,
		RESETTING			=0x0010,
	}
	/// <summary>
	///		Identifiers for Predefined Queues in Advanswer 2.0
	/// </summary>
	public struct CAS_Q_ID
	{	
		/// <summary>
		/// Const strings are copied into calling assemblies at compile time, so changing one needs
		/// those callers rebuilt.
		/// </summary>
		public const string SEND= "Q_ID_SEND";
		public const string SENDING= "Q_ID_SENDING";
		public const string SENT= "Q_ID_SENT";
		public const string RECEIVING= "Q_ID_RECEIVING";
		public const string RECEIVED= "Q_ID_RECEIVED";
		public const string ACTIVE= "Q_ID_ACTIVE";
	}
	/// <summary>
	///		Different Transfer type supported by Advanswer 2.0
	/// </summary>
	public enum CAS_TRANSFER_TYPE : uint
	{
		FAX = 0,
		FILE_TRANSFER
	}
	/// <summary>
	///		Different User Previleges supported by Advanswer 2.0
	/// </summary>
	public enum CAS_USER_PRIVILEGES : uint
	{
		USER              =1,
		ROUTER            =16,
		REPORT_GENERATOR  =32,
		/// <summary>
		/// Privilege values read as bit masks: 65 is 64|1 and so carries the USER bit, 65535 sets
		/// all low 16 bits, and 0xFFFFFFFF sets every bit of the uint.
		/// </summary>
		SYSTEM_USER       =65,
		ADMINISTRATOR     =65535,
		SUPERVISOR        =0xFFFFFFFF
	}
	/// <summary>
	///		Different user types that can be defined in Advanswer 2.0
	/// </summary>	
	public enum CAS_USER_TYPES : uint
	{	
		/// <summary>
		/// User types are powers of two and can be combined as flags.
		/// </summary>
		SYSTEM_USER    = 1,		
		DEFAULT_USER   = 2 ,		
		GATEWAY        = 4,		
		EMAIL_GATEWAY  = 8,		
		COM_GATEWAY    = 0x10,		
		ATT_GATEWAY    = 0x20,		
		EFAX_GATEWAY   = 0x40		
	}  

	/// <summary>
	///		FILE_TIME structure used to retrieve the Date and Time information from
	///		Advanswer.
	///	</summary>
	[StructLayout(LayoutKind.Sequential)]
		internal struct FILE_TIME
	{
		// Contains a 64-bit value representing the number of
		// 100-nanosecond intervals since January 1, 1601.
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}

	/// <summary>
	///		SYSTEM_TIME structure used to retrieve the Date and Time information from
	///		Advanswer.
	///	</summary>
	[StructLayout(LayoutKind.Sequential)]	
		internal struct SYSTEM_TIME
	{
		// Specifies year of date. The value must be greater than 1601.
		public ushort wYear;
		// Specifies month of year ( January - JAN = 1 etc.).
		public ushort wMonth;
		// Specifies day of week (Sunday - SUN = 0 , etc), ignored on input.
		public ushort wDayOfWeek;
		// Specifies day of month.
		public ushort wDay;
		// Specifies hour of day.
		public ushort wHour;
		// Specifies minute of hour.
		public ushort wMinute;
		// Specifies second of minute.
		public ushort wSecond;
		// Specifies millisecond of second.
		public ushort wMilliseconds;
	}

	/// <summary>
	///		TIME_STRUCTS structure used to combine the FILE_TIME and SYSTEM_TIME
	///		structures.
	///	</summary>	
	[StructLayout(LayoutKind.Sequential)]	
		internal struct TIME_STRUCTS
	{
		//FILE_TIME structure
		public FILE_TIME ft;
		//SYSTEM_TIME structure
		public SYSTEM_TIME st;
	}  
}
