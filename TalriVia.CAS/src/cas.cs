/*
 * Wraps a native taglist library, loaded at run time through CAS_DLL_LOADER, in static methods
 * that build taglists of typed tags, read them back as strings or numbers, and walk their nested
 * sections. One loaded library, held in static fields, is shared by every method. StartUp must
 * succeed before any other call, and each successful StartUp is balanced by one ShutDown. Taglists
 * and opened instances travel as CASTAGLIST and CASINSTANCE wrappers around native handles. One
 * recursive walk, over tags first and then sections, drives the text dump, the XML dump and the
 * binary export. The binary import rebuilds one flat taglist from that stream.
 */
namespace TalriVia {

using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

//
// CAS.cs  -  C# Wrapper for CAS20.DLL
//


//
// C# Wrapper API for CAS20.DLL (32-bit Windows native only)
//

public class CAS {

	// save_all_strings_in_utf8 determines how strings are encoded when added to the TAGLIST structure by the
	// AddTag overloads that do not take an explicit encoding argument.
	//
	// If save_all_strings_in_utf8 is set to false (the default setting), strings are saved with the system's
	// default ANSI code page. Set it to true to save all string Tags in UTF-8 encoding instead.
	//
	public static bool save_all_strings_in_utf8 = false;

	/// <summary>
	/// Passed by ref through the whole dump recursion, so the internal flag changed in CASx_DumpTag
	/// carries from one tag to the next; a default value means no exclusions and debug output on.
	/// </summary>
	public struct DUMP_OPTIONS {
		/// <summary>
		/// Tag ids left out of dumps, checked with Array.IndexOf on every tag, including the
		/// section markers of the text dump but not the BEGIN_SECTION elements of the XML dump.
		/// </summary>
		public int[] exclude_tags;
		/// <summary>
		/// When true, text drops the "(id)" suffix, hex echoes and the 16-byte truncation, dates
		/// print as 0, -1 or Unix milliseconds, and XML base64-encodes blocks longer than four
		/// bytes.
		/// </summary>
		public bool no_debug;
		/// <summary>
		/// When true, the first dumped tag's value is written straight into the enclosing element
		/// instead of into an element of its own.
		/// </summary>
		public bool xml_first_tag_is_document;

		/// <summary>
		/// Working copy of xml_first_tag_is_document, set before each XML dump and cleared after
		/// the first named, non-excluded tag; excluded or unknown tags ahead of it leave it set.
		/// </summary>
		internal bool xml_no_element_first_tag;
	}

	// const definitions related to export/import of Binary Taglists
	const uint TAGLIST_EXPORT_SIGNATURE = 0x5B5B4C54;
	/// <summary>
	/// These three values frame the binary export stream: ImportBinaryTaglist rejects a stream
	/// whose first four bytes differ from the signature.
	/// </summary>
	const uint TAGLIST_EXPORT_VERSION = 1;
	/// <summary>
	/// import_binary_taglist stops when this value is read where a tag id is expected, so no real
	/// tag id may equal it once cast to int.
	/// </summary>
	const uint TAGLIST_EXPORT_EOF = 0x4C545D5D;

	/// <summary>
	/// FIRST writes the signature and version, LAST writes the end marker; FIRST on the first call,
	/// NONE in between and LAST on the final call put several taglists in one stream, which import
	/// reads back as one flat taglist.
	/// </summary>
	[Flags]
	public enum EXPORT_OPTIONS : uint {
		NONE = 0x00,
		FIRST = 0x01,
		LAST = 0x02
	}

	// static variables related to the instance of CAS20.DLL
	private static CAS_DLL_LOADER CAS_dll = null;  // If CAS_dll is null then we know it's not in use
	/// <summary>
	/// Module handle from load_cas_lib, kept so ShutDown can free the library and the LESS_USED
	/// calls can reach its secondary entry points.
	/// </summary>
	private static IntPtr CAS_dll_instance;
		/// <summary>
		/// Counts successful StartUp calls; the library is loaded when it goes from 0 to 1 and
		/// freed when ShutDown brings it back to 0.
		/// </summary>
		private static int CAS_dll_usage_count = 0;

	/// <summary>
	/// Returns null both when the library is not started and when the native Open yields a zero
	/// handle.
	/// </summary>
	public static CASINSTANCE Open()
	{
		if (CAS_dll != null)
		{
			IntPtr instance = CAS_dll.Open();

			if (instance != IntPtr.Zero)
				return new CASINSTANCE(instance);
		}

		return null;
	}

	public static int Close(CASINSTANCE Instance)
	{
		int retval = 0;

		// Without a started library nothing is closed and 0 is returned.
		if (CAS_dll != null)
			retval = CAS_dll.Close(Instance.m_Instance);

		return retval;
	}


	public static bool StartUp()
	{
		return StartUp("CAS20.DLL");
	}

		/// <summary>
		/// When already loaded, only the count grows and cas_dll is ignored, so a different path on
		/// a later call has no effect; on load failure the loader is dropped and the count stays 0,
		/// so a retry starts over.
		/// </summary>
		public static bool StartUp(string cas_dll)
		{
			if (CAS_dll_usage_count > 0) {

				++CAS_dll_usage_count;
				return true;   // Success: An instance of CAS is already loaded
			}

			CAS_dll = new CAS_DLL_LOADER();
			CAS_dll_instance = CAS_dll.load_cas_lib(cas_dll);
			  if (CAS_dll_instance != IntPtr.Zero) {
					// The library's own StartUp runs only on the first load, paired with its
					// ShutDown when the count returns to 0.
					CAS_dll.StartUp ();
					++CAS_dll_usage_count;
					return true;  // Success: Returning "true" means the CAS20.DLL was loaded
				}

			CAS_dll = null;
			return false; // Error occured while loading the CAS20.DLL module
		}

		public static void ShutDown()
		{
			if (CAS_dll_usage_count > 0) {

				// Only the call that brings the count to zero shuts down and unloads; calls at
				// count zero do nothing.
				if ((--CAS_dll_usage_count) == 0)
					if (CAS_dll != null) {
						CAS_dll.ShutDown ();
						// Runs after the library's ShutDown so that its cleanup code is still
						// loaded when it executes.
						CAS_dll.free_cas_lib (CAS_dll_instance);  // Unload the .DLL
						CAS_dll = null;
						CAS_dll_instance = IntPtr.Zero;
					}
			}
		}


	public static CASTAGLIST New()
	{
		// CAS_dll is used here without a null check, as in the other taglist calls, so a
		// successful StartUp must come first; a zero native handle becomes null.
		IntPtr tl = CAS_dll.New();
		if (tl == IntPtr.Zero)
			return null;

		return new CASTAGLIST(tl);
	}

	public static void Delete(CASTAGLIST Tl)
	{
		CAS_dll.Delete(Tl.m_Tl);
	}


	public static CASTAGLIST GetSection(CASTAGLIST Tl, int SectionIndex, string TagName)
	{
		return GetSection(Tl, SectionIndex, CAS_dll.GetTagId(TagName));
	}

	public static CASTAGLIST GetSection(CASTAGLIST Tl, int SectionIndex, int Tag)
	{
		// SectionIndex counts from 0, as the dump loops show, and a zero handle past the last
		// section gives null; those loops Delete each section handle after use.
		IntPtr section = CAS_dll.GetSection(Tl.m_Tl, SectionIndex, Tag);
		if (section == IntPtr.Zero)
			return null;

		CASTAGLIST tl = new CASTAGLIST(section);
		return tl;
	}

	public static int RemoveSection(CASTAGLIST SectionTl, bool CompactAfterRemoval)
	{
		// True is passed to the library as 0 and false as 1.
		return CAS_dll.RemoveSection(SectionTl.m_Tl, (uint)(CompactAfterRemoval == true ? 0 : 1));
	}


	public static int AddTag(CASTAGLIST Tl, string TagName)
	{
		return AddTag(Tl, CAS_dll.GetTagId(TagName));
	}

	public static int AddTag(CASTAGLIST Tl, int Tag)
	{
		// Adds a tag with no data, zero length and a zero pointer, the same form import uses for
		// length-0 tags.
		return CAS_dll.AddTag(Tl.m_Tl, Tag, 0, IntPtr.Zero);
	}

  public static int AddTag(CASTAGLIST Tl, string TagName, string the_string) 
	{
    // Encoding follows save_all_strings_in_utf8 as it is at the time of the call.
    return AddTag(Tl, CAS_dll.GetTagId(TagName), the_string, save_all_strings_in_utf8);
	}

	public static int AddTag(CASTAGLIST Tl, int Tag, string the_string) 
	{
	 return AddTag(Tl, Tag, the_string, save_all_strings_in_utf8);
	}

  // You can control how the Tag's string will be encodeded; either "UTF-8"(if you set the third function argument to "true"),
	// or "Windows' default code page" (when you set the the boolean argument to "false")
  public static int AddTag(CASTAGLIST Tl, string TagName, string the_string, bool save_string_in_utf8) 
	{
		return AddTag(Tl, CAS_dll.GetTagId(TagName), the_string, save_string_in_utf8); 
	}

	public static int AddTag(CASTAGLIST Tl, int Tag, string the_string, bool save_string_in_utf8) 
	{
		byte[] buffer;
		
		// A terminating zero is appended before encoding, so the stored length is the encoded byte
		// count plus one: "abc" stores 4 bytes in either encoding.
		if (save_string_in_utf8)
			buffer = Encoding.UTF8.GetBytes(the_string + "\0");
		else
			buffer = Encoding.Default.GetBytes(the_string + "\0");

		return CAS_dll.AddTag_Binary(Tl.m_Tl, Tag, buffer.Length, buffer);
	}

	// AddTag() -- int

	public static int AddTag(CASTAGLIST Tl, string TagName, int the_int)
	{
		return AddTag(Tl, CAS_dll.GetTagId(TagName), the_int);
	}

	public static int AddTag(CASTAGLIST Tl, int Tag, int the_int)
	{
		// Passed by reference with a fixed length of 4, so the library reads the four bytes of the
		// int.
		return CAS_dll.AddTag_Int(Tl.m_Tl, Tag, 4, ref the_int);
	}

	// AddTag() -- byte[]

	public static int AddTag(CASTAGLIST Tl, string TagName, byte[] the_byte_array)
	{
		return AddTag(Tl, CAS_dll.GetTagId(TagName), the_byte_array);
	}

	public static int AddTag(CASTAGLIST Tl, int Tag, byte[] the_byte_array)
	{
		return CAS_dll.AddTag_Binary(Tl.m_Tl, Tag, the_byte_array.Length, the_byte_array);
	}
	
	// AddTag() -- IntPtr 

	public static int AddTag(CASTAGLIST Tl, string TagName, IntPtr the_int_ptr)
	{
		return AddTag(Tl, CAS_dll.GetTagId(TagName), the_int_ptr);
	}

	public static int AddTag(CASTAGLIST Tl, int Tag, IntPtr the_int_ptr)
	{
		// The pointer is stored as 4 bytes, which matches pointer size only in a 32-bit process,
		// as the class header requires.
		return CAS_dll.AddTag_IntPtr(Tl.m_Tl, Tag, 4, ref the_int_ptr);
	}


	// AddTagUniversal() -- this function interprets a universal string as supplied by a script and
	//							adds the correct .NET type corresponding to the CAS data type (determines
	//							and stores accordingly)

	public static int AddTagUniversal(CASTAGLIST Tl, int Tag, string UniversalTagData)
	{
		// The store form is chosen from the tag's registered data type; any other type returns -1
		// without adding anything.
		int TagDataType = CAS_dll.GetTagDataType(Tag);

		switch (TagDataType)
		{
			case (int)CAS_TagDataType.STRING:
        return AddTag(Tl, Tag, UniversalTagData, save_all_strings_in_utf8);

			case (int)CAS_TagDataType.INTEGER:
				int valueToStore;
				// A failed parse leaves 0, so "abc" stores 0 without reporting an error.
				Int32.TryParse(UniversalTagData, out valueToStore);
				return CAS_dll.AddTag_Int(Tl.m_Tl, Tag, 4, ref valueToStore);

			case (int)CAS_TagDataType.DATE_TIME:
				DateTime dateTime_utc;
				// Text without an offset is read as UTC and kept in UTC; a failed parse leaves
				// DateTime.MinValue, which SystemTimeToFileTime rejects, so the stored value
				// becomes 0.
				DateTime.TryParse(UniversalTagData, null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out dateTime_utc);
				return AddTag(Tl, Tag, dateTime_utc);

			case (int)CAS_TagDataType.BASE64_BIN:
				// Invalid base64 throws FormatException here, before anything is added.
				byte[] b = System.Convert.FromBase64String(UniversalTagData);
				return CAS_dll.AddTag_Binary(Tl.m_Tl, Tag, b.Length, b);
		}

		return -1;
	}

	// AddTag() -- DateTime

	public static int AddTag(CASTAGLIST Tl, string TagName, DateTime time_utc)
	{
		return AddTag(Tl, CAS_dll.GetTagId(TagName), time_utc);
	}

	// Use this function ONLY for the legacy CAS_DATE_TIME data type (and not for 
	// its newer derivatives, such as, the RESPONSE_TIME tag)
	public static int AddTag(CASTAGLIST Tl, int Tag, DateTime time_utc)
	{
		// Only year through second are copied; milliseconds and DateTime.Kind are ignored, so a
		// local time is stored as if it were UTC.
		TIME_STRUCTS ts = new TIME_STRUCTS();

		ts.st.wYear = Convert.ToUInt16(time_utc.Year);
		ts.st.wMonth = Convert.ToUInt16(time_utc.Month);
		ts.st.wDay = Convert.ToUInt16(time_utc.Day);
		ts.st.wHour = Convert.ToUInt16(time_utc.Hour);
		ts.st.wMinute = Convert.ToUInt16(time_utc.Minute);
		ts.st.wSecond = Convert.ToUInt16(time_utc.Second);

		// Default Value (pre-V7) for CAS_DATE_TIME
		int DosDateTime4Bytes = 0;

		UInt16 usDosDate, usDosTime;
		// SYSTEMTIME goes to FILETIME, then to packed DOS date and time, which keeps seconds in
		// 2-second steps, so 12:30:11 reads back as 12:30:10.
		if (Win32DateTime.SystemTimeToFileTime(ref ts.st, ref ts.ft) == 
			Win32DateTime.TRUE && 
			Win32DateTime.FileTimeToDosDateTime(ref ts.ft, out usDosDate, out usDosTime) == 
			Win32DateTime.TRUE) {

			// Win32API.FileTimeToDosDateTime may or may not succeed (ie, on
			// most 32-bit Windows systems, a date from 1601 will fail.)
			DosDateTime4Bytes = usDosDate << 16 | usDosTime;
		}


		// Date sits in the high 16 bits and time in the low 16; cvt_CAS_date_time_to_str reads
		// them back from offsets 2 and 0 of these four bytes.
		int ret = CAS_dll.AddTag_Int(Tl.m_Tl, Tag, 4, ref DosDateTime4Bytes);
		return ret;
	}




	public static CASTAGLIST BeginSection(CASTAGLIST Tl, string TagName, string the_string)
	{
		// Adds a begin marker carrying the int 0, then the section's first tag; the caller adds
		// further tags and closes with EndSection, and the same Tl is returned.
		AddTag(Tl, (int)CAS_DefaultTags.CAS_BEGIN_SECTION, 0);
    AddTag(Tl, TagName, the_string);
    return Tl;
	}

	public static CASTAGLIST BeginSection(CASTAGLIST Tl, int Tag, string the_string)
	{
		AddTag(Tl, (int)CAS_DefaultTags.CAS_BEGIN_SECTION, 0);
    AddTag(Tl, Tag, the_string);
    return Tl;
	}

	public static CASTAGLIST BeginSection(CASTAGLIST Tl, string TagName, int the_int)
	{
		AddTag(Tl, (int)CAS_DefaultTags.CAS_BEGIN_SECTION, 0);
    AddTag(Tl, TagName, the_int);
    return Tl;
	}

	public static CASTAGLIST BeginSection(CASTAGLIST Tl, int Tag, int the_int)
	{
		AddTag(Tl, (int)CAS_DefaultTags.CAS_BEGIN_SECTION, 0);
    AddTag(Tl, Tag, the_int);
    return Tl;
	}

	public static void EndSection(CASTAGLIST Tl)
	{
		// Closing marker, also carrying int 0; each BeginSection needs exactly one of these.
		AddTag(Tl, (int)CAS_DefaultTags.CAS_END_SECTION, 0);
	}

	public static string GetTag(CASTAGLIST Tl, string TagName, int TagIndex)
	{
		return GetTag(Tl, CAS_dll.GetTagId(TagName), TagIndex);
	}

	public static string GetTag(CASTAGLIST Tl, int Tag, int TagIndex)
	{
		Int32 Data_length;
		IntPtr Data_ptr;

		// TagIndex selects the occurrence of Tag; the id the library returns replaces Tag before
		// the type lookup, and a missing tag or unhandled type yields String.Empty.
		if ((Tag = CAS_dll.GetTag(Tl.m_Tl, TagIndex, Tag, out Data_length, out Data_ptr)) != CASTAG.UNKNOWN_TAG)
		{
			switch (CAS_dll.GetTagDataType(Tag))
			{
				case (int)CAS_TagDataType.BASE64_BIN:
					byte[] b = new byte[Data_length];
					Marshal.Copy(Data_ptr, b, 0, Data_length);
					return Convert.ToBase64String(b);

				case (int)CAS_TagDataType.STRING:
					return Marshal.PtrToStringAnsi(Data_ptr);

				case (int)CAS_TagDataType.INTEGER:
					return read_tag_int(Data_ptr, Data_length).ToString();

				case (int)CAS_TagDataType.DATE_TIME:
					return cvt_CAS_date_time_to_str(Data_ptr);					
			}
		}

		return String.Empty;
	}

	// When this function handles a CAS_DATE_TIME containing Zero value (or -1), it 
	// returns an empty string.
	private static string cvt_CAS_date_time_to_str(IntPtr date_time_ptr)
	{
		// The whole 32-bit value serves the 0 and -1 checks, and its little-endian halves feed the
		// conversion, date at offset 2 and time at offset 0.
		int TimeBits = Marshal.ReadInt32(date_time_ptr);
		UInt16 usDosDate = (UInt16)Marshal.ReadInt16(date_time_ptr, 2);
		UInt16 usDosTime = (UInt16)Marshal.ReadInt16(date_time_ptr, 0);

		TIME_STRUCTS ts = new TIME_STRUCTS();

		if (TimeBits != 0 && TimeBits != -1 &&
			Win32DateTime.DosDateTimeToFileTime(usDosDate, usDosTime, ref ts.ft) == Win32DateTime.TRUE &&
			Win32DateTime.FileTimeToSystemTime(ref ts.ft, ref ts.st) == Win32DateTime.TRUE) {

				DateTime date_time = new DateTime(ts.st.wYear, ts.st.wMonth, 
					ts.st.wDay, ts.st.wHour, ts.st.wMinute, ts.st.wSecond);

				// The "u" format gives text such as "2020-01-02 12:30:10Z"; the Z comes from the
				// format and no time-zone conversion happens.
				return date_time.ToString("u");
		}

    return String.Empty;
	}


	// GetByteBlockTag()
	public static byte[] GetByteBlockTag(CASTAGLIST Tl, string TagName, int TagIndex)
	{
		return GetByteBlockTag(Tl, CAS_dll.GetTagId(TagName), TagIndex);
	}

	/// <summary>
	/// Returns a copy of the raw data of any type, null when absent; a zero-length tag gives an
	/// empty array.
	/// </summary>
	public static byte[] GetByteBlockTag(CASTAGLIST Tl, int Tag, int TagIndex)
	{
		Int32 Data_length;
		IntPtr Data_ptr;

		if (CAS_dll.GetTag(Tl.m_Tl, TagIndex, Tag, out Data_length, out Data_ptr) != CASTAG.UNKNOWN_TAG)
		{
			byte[] b = new byte[Data_length];
			Marshal.Copy(Data_ptr, b, 0, Data_length);
			return b;
		}

		return null;
	}



	// GetTagNumber()

	public static int GetTagNumber(CASTAGLIST Tl, string TagName, int TagIndex, int DefaultValueForTagNotFound)
	{
		return GetTagNumber(Tl, CAS_dll.GetTagId(TagName), TagIndex, DefaultValueForTagNotFound);
	}

	/// <summary>
	/// The default covers only a missing tag; a present tag whose length is not 1, 2 or 4 yields 0.
	/// </summary>
	public static int GetTagNumber(CASTAGLIST Tl, int Tag, int TagIndex, int DefaultValueForTagNotFound)
	{
		Int32 Data_length;
		IntPtr Data_ptr;
		if (CAS_dll.GetTag(Tl.m_Tl, TagIndex, Tag, out Data_length, out Data_ptr) != CASTAG.UNKNOWN_TAG)
		{
			return read_tag_int(Data_ptr, Data_length);
		}

		return DefaultValueForTagNotFound;
	}

	/// <summary>
	/// 4 and 2 bytes are read signed, 1 byte unsigned: a 2-byte 0xFFFF gives -1, a 1-byte 0xFF
	/// gives 255, and any other length, such as 3 or 0, gives 0.
	/// </summary>
	private static int read_tag_int(IntPtr Data_ptr, int Data_length)
	{
		switch(Data_length)
		{
			case 4:
				return Marshal.ReadInt32(Data_ptr);

			case 2:
				return Marshal.ReadInt16(Data_ptr);

			case 1:
				return Marshal.ReadByte(Data_ptr);

			default:
				break;
		}

		return 0;
	}

	// GetAnyTag()

	public static int GetAnyTag(CASTAGLIST Tl, int TagIndex)
	{
		Int32 Data_length;
		IntPtr Data_ptr;
		// With ANY_TAG the index counts every tag of the list regardless of id, so this returns
		// the id of the TagIndex-th tag, or UNKNOWN_TAG past the end.
		return CAS_dll.GetTag(Tl.m_Tl, TagIndex, CASTAG.ANY_TAG, out Data_length, out Data_ptr);
	}

	public static int GetAnyTag(CASTAGLIST Tl, int TagIndex, out string Value)
	{
		Int32 Data_length;
		int Tag;
		IntPtr Data_ptr;
		// Value is rendered as in GetTag; past the end or for an unhandled type it is empty, while
		// the return still carries the id the library reported.
		if ((Tag = CAS_dll.GetTag(Tl.m_Tl, TagIndex, CASTAG.ANY_TAG, out Data_length, out Data_ptr)) != CASTAG.UNKNOWN_TAG)
		{
			switch (CAS_dll.GetTagDataType(Tag))
			{
				case (int)CAS_TagDataType.BASE64_BIN:
					byte[] b = new byte[Data_length];
					Marshal.Copy(Data_ptr, b, 0, Data_length);
					Value = Convert.ToBase64String(b);
					return Tag;

				case (int)CAS_TagDataType.STRING:
					Value = Marshal.PtrToStringAnsi(Data_ptr);
					return Tag;

				case (int)CAS_TagDataType.INTEGER:
					Value = read_tag_int(Data_ptr, Data_length).ToString();
					return Tag;

				case (int)CAS_TagDataType.DATE_TIME:
					Value = cvt_CAS_date_time_to_str(Data_ptr);					
					return Tag;
			}
		}

		Value = String.Empty;
		return Tag;
	}

	// Tag Inspection Routines

	public static bool ContainsTag(CASTAGLIST Tl, string TagName)
	{
		return ContainsTag(Tl, CAS_dll.GetTagId(TagName));
	}

	public static bool ContainsTag(CASTAGLIST Tl, int Tag)
	{
		Int32 Data_length;
		IntPtr Data_ptr;
		// Only index 0 is checked, which is enough to tell whether any occurrence exists.
		return (CAS_dll.GetTag(Tl.m_Tl, 0, Tag, out Data_length, out Data_ptr) == CASTAG.UNKNOWN_TAG ? false : true);
	}

	public static int GetTagId(string TagName)
	{
		return CAS_dll.GetTagId(TagName);
	}

	public static int GetTagType(int Tag)
	{
		return CAS_dll.GetTagDataType(Tag);
	}

	public static string GetTagName(int Tag)
	{
		return CAS_dll.GetTagName(Tag);
	}

	public static CASTAGLIST Send(CASINSTANCE instance, CASTAGLIST Tl)
	{
		// Unlike Read, the native result is wrapped without a zero check.
		return new CASTAGLIST(CAS_dll.Send(instance.m_Instance, Tl.m_Tl));
	}

	public static CASTAGLIST Read(CASINSTANCE instance)
	{
		IntPtr tl = CAS_dll.Read(instance.m_Instance, IntPtr.Zero);
		if (tl == IntPtr.Zero)
			return null;

		return new CASTAGLIST(tl);
	}

	// Handles

	public static IntPtr GetTagHandle(CASTAGLIST Tl, int TagIndex, int Tag)
	{
		return CAS_dll.GetTagHandle(Tl.m_Tl, TagIndex, Tag);
	}

	public static bool ReturnTagHandle(IntPtr TagHandle)
	{
		return CAS_dll.ReturnTagHandle(TagHandle);
	}

	public static int TagIdFromHandle(IntPtr TagHandle)
	{
		return CAS_dll.TagIdFromHandle(TagHandle);
	}

	public static int DataLengthFromHandle(IntPtr TagHandle)
	{
		return CAS_dll.DataLengthFromHandle(TagHandle);
	}

	public static string GetTagFromHandle(IntPtr TagHandle)
	{
		int Tag = CAS_dll.TagIdFromHandle(TagHandle);
		// Id and data type are looked up from the handle; the longer overloads skip those calls
		// when the caller already knows them.
		return GetTagFromHandle(TagHandle, Tag, CAS_dll.GetTagDataType(Tag));
	}

	public static string GetTagFromHandle(IntPtr TagHandle, int Tag)
	{
		return GetTagFromHandle(TagHandle, Tag, CAS_dll.GetTagDataType(Tag));
	}

	public static string GetTagFromHandle(IntPtr TagHandle, int Tag, int TagDataType)
	{
		// The data pointer is fetched once; the integer branch also asks for the length, since
		// read_tag_int depends on it.
		IntPtr Data_ptr = CAS_dll.DataPtrFromHandle(TagHandle);

		switch (TagDataType)
		{
			case (int)CAS_TagDataType.STRING:
				return Marshal.PtrToStringAnsi(Data_ptr);

			case (int)CAS_TagDataType.INTEGER:
				return read_tag_int(Data_ptr, CAS_dll.DataLengthFromHandle(TagHandle)).ToString();

			case (int)CAS_TagDataType.DATE_TIME:
				return cvt_CAS_date_time_to_str(Data_ptr);

			case (int)CAS_TagDataType.BASE64_BIN:
				return Convert.ToBase64String(GetByteBlockFromHandle(TagHandle));
		}
		
		return String.Empty;
	}

	public static int GetTagNumberFromHandle(IntPtr TagHandle)
	{
		return read_tag_int(CAS_dll.DataPtrFromHandle(TagHandle), CAS_dll.DataLengthFromHandle(TagHandle));
	}

	public static byte[] GetByteBlockFromHandle(IntPtr TagHandle)
	{
		Int32 Data_length = CAS_dll.DataLengthFromHandle(TagHandle);
		byte[] b = new byte[Data_length];
		Marshal.Copy(CAS_dll.DataPtrFromHandle(TagHandle), b, 0, Data_length);
		return b;
	}

	// Debug Functions

	public static bool DumpTagList(CASTAGLIST Tl)
	{
		return CAS_dll.DumpTagList(Tl.m_Tl, (IntPtr)1, IntPtr.Zero);
	}

	public static string DumpTagListToString(CASTAGLIST Tl)
	{
		CAS.DUMP_OPTIONS options = new CAS.DUMP_OPTIONS();
		return DumpTagListToString(Tl, ref options);
	}

	public static string DumpTagListToString(CASTAGLIST Tl, ref CAS.DUMP_OPTIONS options)
	{
		StringBuilder sb = new StringBuilder(1024);
		// Passing a null XML writer selects the text branch of the walk.
		CASx_DumpTagList(sb, null, Tl.m_Tl, 0, ref options);
		return sb.ToString();
	}

	public static string DumpTagListToXMLString(CASTAGLIST Tl)
	{
		CAS.DUMP_OPTIONS options = new CAS.DUMP_OPTIONS();
		return DumpTagListToXMLString(Tl, "TAGLIST", ref options);
	}

	public static string DumpTagListToXMLString(CASTAGLIST Tl, string DocumentElementName)
	{
		CAS.DUMP_OPTIONS options = new CAS.DUMP_OPTIONS();
		return DumpTagListToXMLString(Tl, DocumentElementName, ref options);
	}

	public static string DumpTagListToXMLString(CASTAGLIST Tl, string DocumentElementName, ref CAS.DUMP_OPTIONS options)
	{
		// Writer and decoder both use Encoding.Default, and GetBuffer with ms.Length skips the
		// unused capacity of the buffer.
		MemoryStream ms = new MemoryStream(1024);
		XmlTextWriter xtw = new XmlTextWriter(ms, Encoding.Default);
		DumpTagListToXML(Tl, DocumentElementName, xtw, ref options);

		return Encoding.Default.GetString(ms.GetBuffer(), 0, (int)ms.Length);
	}

	/// <summary>
	/// A null DocumentElementName writes the tags directly into the current element of target_xml;
	/// the writer is flushed but not closed.
	/// </summary>
	public static void DumpTagListToXML(CASTAGLIST Tl, string DocumentElementName, XmlTextWriter target_xml, ref CAS.DUMP_OPTIONS options)
	{
		if (DocumentElementName != null)
			target_xml.WriteStartElement(DocumentElementName);

		// Set on every call, so a reused options value starts again with the first-tag rule.
		options.xml_no_element_first_tag = options.xml_first_tag_is_document;
		CASx_DumpTagList(null, target_xml, Tl.m_Tl, 0, ref options);

		if (DocumentElementName != null)
			target_xml.WriteEndElement();

		target_xml.Flush();
	}


	/// <summary>
	/// Writes all plain tags first and then each section recursively, so every section appears
	/// after the tags of its parent list; exactly one of output_str and output_xml is non-null and
	/// selects the format.
	/// </summary>
	private static void CASx_DumpTagList(StringBuilder output_str, XmlTextWriter output_xml, IntPtr tl, uint indent_level, ref CAS.DUMP_OPTIONS options)
	{
		Int32 Data_length;
		IntPtr Data_ptr;
		int n=0;
		int Tag;

		// n counts tags of every id because of ANY_TAG, and the loop ends at the first
		// UNKNOWN_TAG.
		while ((Tag = CAS_dll.GetTag(tl, n, CASTAG.ANY_TAG, out Data_length, out Data_ptr)) != CASTAG.UNKNOWN_TAG)
		{
			CASx_DumpTag(output_str, output_xml, Tag, Data_length, Data_ptr, indent_level, ref options);
			n++;
		}

		if (output_str != null)
		{
			n=0;
			IntPtr section;
			while ((section = CAS_dll.GetSection(tl, n, CASTAG.ANY_TAG)) != IntPtr.Zero)
			{
				// Markers go through CASx_DumpTag with no data, so they print as bare names at the
				// parent's indent and exclude_tags can hide them.
				CASx_DumpTag(output_str, null, (int)CAS_DefaultTags.CAS_BEGIN_SECTION, 0, IntPtr.Zero, indent_level, ref options);
				CASx_DumpTagList(output_str, null, section, indent_level + 1, ref options);
				CASx_DumpTag(output_str, null, (int)CAS_DefaultTags.CAS_END_SECTION, 0, IntPtr.Zero, indent_level, ref options);
				// Each section handle from GetSection is released once its subtree has been
				// written.
				CAS_dll.Delete(section);

				n++;
			}
		}
		else // output_xml
		{
			n=0;
			IntPtr section;
			while ((section = CAS_dll.GetSection(tl, n, CASTAG.ANY_TAG)) != IntPtr.Zero)
			{
				// XML nests section contents in a BEGIN_SECTION element instead of writing marker
				// tags.
				output_xml.WriteStartElement("BEGIN_SECTION");
				CASx_DumpTagList(null, output_xml, section, indent_level + 1, ref options);
				output_xml.WriteEndElement();
				CAS_dll.Delete(section);

				n++;
			}
		}	
	}


	private static void CASx_DumpTag(StringBuilder output_str, XmlTextWriter output_xml, int tag_id, int Data_length, IntPtr Data_ptr, uint indent_level, ref CAS.DUMP_OPTIONS options)
	{
		if (options.exclude_tags != null)
		{
			if (Array.IndexOf(options.exclude_tags, tag_id) >= 0)  // Excluded tag
				return;
		}

		// An empty name marks an id the library does not know; it gets a placeholder line or
		// element and no value.
		string tag_name = CAS_dll.GetTagName(tag_id);

		// Indent
		uint i;
		if (output_str != null)
			for (i=0; i<indent_level; i++)
				output_str.Append("...");

		if (tag_name.Length == 0)
		{
			if (output_str != null)
				output_str.AppendLine("?? Unknown Tag ?? (" + tag_id + ")");
			else
				output_xml.WriteElementString("UnknownTag_" + tag_id, String.Empty);

			return;
		}

		StringBuilder sb = new StringBuilder();

		if (output_str != null)
		{
			output_str.Append(tag_name);

			if (options.no_debug == false)
			{
				output_str.Append('(');
				output_str.Append(tag_id);
				output_str.Append(')');
			}
		}
		else
			if (options.xml_no_element_first_tag == false)
				output_xml.WriteStartElement(tag_name);
			
		// A zero data pointer, as for section markers, writes only the name.
		if (Data_ptr != IntPtr.Zero)
		{
			if (output_str != null)
				output_str.Append(" = ");

			switch(CAS_dll.GetTagDataType(tag_id))
			{
				case (int)CAS_TagDataType.STRING:
					sb.Append(Marshal.PtrToStringAnsi(Data_ptr));
					break;

				case (int)CAS_TagDataType.DATE_TIME:
				{
					TIME_STRUCTS ts = new TIME_STRUCTS();
					Int32 timeBits = Marshal.ReadInt32(Data_ptr);
					UInt16 usDosDate = (UInt16)Marshal.ReadInt16(Data_ptr, 2);
					UInt16 usDosTime = (UInt16)Marshal.ReadInt16(Data_ptr, 0);

					if (options.no_debug == false)
					{
						// Debug dates print unpadded as M/D/YYYY  H:M:S, such as 1/2/2020
						// 12:30:10; 0, -1 or unconvertible values print decimal plus hex, such as
						// -1(FFFFFFFFh).
						if (timeBits != 0 && timeBits != -1 &&
							Win32DateTime.DosDateTimeToFileTime(usDosDate, usDosTime, ref ts.ft) == Win32DateTime.TRUE &&
							Win32DateTime.FileTimeToSystemTime(ref ts.ft, ref ts.st) == Win32DateTime.TRUE)
							sb.AppendFormat("{0:D}/{1:D}/{2:D}  {3:D}:{4:D}:{5:D}", ts.st.wMonth, ts.st.wDay, ts.st.wYear, ts.st.wHour, ts.st.wMinute, ts.st.wSecond);
						else
						{
							sb.Append(timeBits.ToString());
							sb.Append("(");
							sb.Append(timeBits.ToString("X4"));
							sb.Append("h)");
						}
					}
					else
					{
						// Without debug, 0 and -1 print as they are, and other values print as
						// milliseconds since the Unix epoch, from the FILETIME ticks divided by
						// 10000.
						if (timeBits == 0)
							sb.Append("0");
						else if (timeBits == -1)
							sb.Append("-1");
						else
						{
							Win32DateTime.DosDateTimeToFileTime(usDosDate, usDosTime, ref ts.ft);
							Int64 file_time = (((Int64)(ts.ft.dwHighDateTime)) << 32 | ts.ft.dwLowDateTime); 

							// convert file time to UNIX time: (j - 116444736000000000) / 10000
							file_time -= (116444736000000000);
							file_time /= 10000;
							sb.Append(file_time);
						}
					}
					break;
				}

				default:
				{
					// Data longer than four bytes is shown as a byte block; up to four bytes it is
					// read as an integer.
					if (Data_length > 4)
					{
						if (output_xml != null && options.no_debug == true)
						{
							// When creating an Xml output stream with no_debug specified,
							// the data is base64 encoded, so that it can be transfered in a
							// pure textual well formed exchange.

							byte[] b = new byte[Data_length];
							Marshal.Copy(Data_ptr, b, 0, Data_length);
							sb.Append(Convert.ToBase64String(b));
						}
						else
						{
							// Hex bytes are separated by spaces; debug output stops after 16 bytes
							// and appends "...", while no_debug writes them all.
							int index = 0;
							for (i=0; i<Data_length; i++)
							{
								byte temp;
								if (options.no_debug == false && i >= 16)
								{
									sb.Append("...");
									break;
								}
								else if (index > 0)
									sb.Append(' ');

								temp = Marshal.ReadByte(Data_ptr, (int)i);
								sb.Append(temp.ToString("X2"));
								index++;
							}
						}
					}
					else
					{
						// A value of 16 prints "16(0010h)" in debug mode and "16" with no_debug.
						int value = read_tag_int(Data_ptr, Data_length);
						sb.Append(value.ToString());

						if (options.no_debug == false)
						{
							sb.Append('(');
							sb.Append(value.ToString("X4"));
							sb.Append("h)");
						}
					}

					break;
				}
			}
		}

		if (output_str != null)
		{
			output_str.Append(sb.ToString());

			output_str.AppendLine();
		}
		else
		{
			// An empty value gives an empty element; with the first-tag flag set, no element is
			// closed and the flag clears, so later tags get their own elements.
			if (sb.Length > 0)
				output_xml.WriteString(sb.ToString());

			if (options.xml_no_element_first_tag == false)
				output_xml.WriteEndElement();
			else
				options.xml_no_element_first_tag = false;
		}
	}

	// export/import binary taglist

	public static void ExportBinaryTaglist(CASTAGLIST Tl, BinaryWriter bw)
	{
		ExportBinaryTaglist(Tl, bw, EXPORT_OPTIONS.FIRST | EXPORT_OPTIONS.LAST);
	}

	public static void ExportBinaryTaglist(CASTAGLIST Tl, BinaryWriter bw, EXPORT_OPTIONS options)
	{
		if ((options & EXPORT_OPTIONS.FIRST) != 0)
		{
			bw.Write(TAGLIST_EXPORT_SIGNATURE);
			bw.Write(TAGLIST_EXPORT_VERSION);
		}

		// A null Tl writes only the header and/or end marker.
		if (Tl != null)
			export_binary_taglist(bw, Tl.m_Tl);

		if ((options & EXPORT_OPTIONS.LAST) != 0)
		{
			bw.Write(TAGLIST_EXPORT_EOF);
		}
	}

	/// <summary>
	/// Same order as the dumps: tags, then each section between begin and end markers written with
	/// length 0.
	/// </summary>
	private static void export_binary_taglist(BinaryWriter bw, IntPtr tl)
	{
		Int32 Data_length;
		IntPtr Data_ptr;
		int n = 0;
		int Tag;

		while ((Tag = CAS_dll.GetTag(tl, n, CASTAG.ANY_TAG, out Data_length, out Data_ptr)) != CASTAG.UNKNOWN_TAG)
		{
			export_binary_tag(bw, Tag, Data_length, Data_ptr);
			n++;
		}

		n=0;
		IntPtr section;
		while ((section = CAS_dll.GetSection(tl, n, CASTAG.ANY_TAG)) != IntPtr.Zero)
		{
			export_binary_tag(bw, (int)CAS_DefaultTags.CAS_BEGIN_SECTION, 0, IntPtr.Zero);
			export_binary_taglist(bw, section);
			export_binary_tag(bw, (int)CAS_DefaultTags.CAS_END_SECTION, 0, IntPtr.Zero);
			CAS_dll.Delete(section);

			n++;
		}
	}

	/// <summary>
	/// Each record is an Int32 id, an Int32 length and then the payload, little-endian, so a 4-byte
	/// tag holding 16 takes 12 bytes; lengths 1, 2 and 4 are written as numbers of that size.
	/// </summary>
	private static void export_binary_tag(BinaryWriter bw, int tag_id, int Data_length, IntPtr Data_ptr)
	{
		bw.Write(tag_id);
		bw.Write(Data_length);

		switch(Data_length)
		{
			case 4:
				bw.Write(Marshal.ReadInt32(Data_ptr));
				break;

			case 2:
				bw.Write(Marshal.ReadInt16(Data_ptr));
				break;

			case 1:
				bw.Write(Marshal.ReadByte(Data_ptr));
				break;

			case 0:
				break;

			default:
				byte[] b = new byte[Data_length];
				Marshal.Copy(Data_ptr, b, 0, Data_length);
				bw.Write(b);
				break;
		}
	}

	/// <summary>
	/// The stream has already advanced past the bytes read when null is returned for a bad
	/// signature or version.
	/// </summary>
	public static CASTAGLIST ImportBinaryTaglist(BinaryReader br)
	{
		uint sig = br.ReadUInt32();
		if (sig != TAGLIST_EXPORT_SIGNATURE)
			return null;

		uint version = br.ReadUInt32();
		if (version < 1 || version > 10)  // From version 1 to 10
			return null;

		// Everything up to the end marker goes into this one new taglist.
		CASTAGLIST Tl = New();
		import_binary_taglist(br, Tl.m_Tl);
		return Tl;
	}

	private static void import_binary_taglist(BinaryReader br, IntPtr tl)
	{
		Int32 tag;
		// A stream that ends before the end marker makes ReadInt32 throw EndOfStreamException.
		while ((tag = br.ReadInt32()) != (int)TAGLIST_EXPORT_EOF)
		{
			import_binary_tag(br, tl, tag, br.ReadInt32());
		}
	}

	private static void import_binary_tag(BinaryReader br, IntPtr tl, Int32 tag, Int32 length)
	{
		// Mirrors export_binary_tag: 1, 2 and 4-byte payloads return as integers with their
		// length, length 0 as data-less tags, as the exported section markers do, and others as
		// raw blocks.
		switch(length)
		{
			case 4:
				int i4 = br.ReadInt32();
				CAS_dll.AddTag_Int(tl, tag, length, ref i4);
				break;

			case 2:
				// The 2-byte value is sign-extended into an int and then passed with length 2.
				int i2 = br.ReadInt16();
				CAS_dll.AddTag_Int(tl, tag, length, ref i2);
				break;

			case 1:
				int i1 = br.ReadByte();
				CAS_dll.AddTag_Int(tl, tag, length, ref i1);
				break;

			case 0:
				CAS_dll.AddTag(tl, tag, 0, IntPtr.Zero);
				break;

			default:
				CAS_dll.AddTag_Binary(tl, tag, length, br.ReadBytes(length));
				break;
		}
	}


	//
	// CASTAGLIST OldBufferToTaglist(byte[] buffer);
	//

	public static CASTAGLIST OldBufferToTaglist(byte[] buffer)
	{
		// The secondary API table is fetched from the loaded module on each call.
		CAS_DLL_LOADER.LESS_USED les = CAS_dll.get_LESS_USED_api(CAS_dll_instance);
		CASTAGLIST tl = null;
		// Pinned so its address stays fixed during the native calls; the finally block frees the
		// pin even if a call throws.
		GCHandle buffer_h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
		try {
			IntPtr buf = buffer_h.AddrOfPinnedObject();
			int taglist_size = les.GetExportTagListSize(buf);
			// A size of zero or less, or a zero handle from the conversion, leaves tl null.
			if (taglist_size > 0) {
				IntPtr taglist = les.ExportTagList(buf, taglist_size);
				  if (taglist != IntPtr.Zero)
					tl = new CASTAGLIST(taglist);
			}
		}
		finally {
			buffer_h.Free();
		}
		return tl;
	}



	//
	// int RegisterTag(string TagName, int TagType);
	//

	public static int RegisterTag(string TagName, int TagType)
	{
		CAS_DLL_LOADER.LESS_USED les = CAS_dll.get_LESS_USED_api(CAS_dll_instance);
		return les.RegisterTag(TagName, TagType);
	}




	// THIS STATIC FUNCTION ALLOWS THE USE OF THE SCRAMBLE ALGORYTMS
	public static string ScrambleToNonUnicode(string password)
	{
		StringBuilder sb = new StringBuilder();
		// Any non-empty input yields 31 characters, and null or empty input yields an empty
		// string.
		if (password != null && password.Length > 0)
		{
			byte bRandomKey = 0x77;
			// Longer input is cut to 31 characters and shorter input is padded with '\0', so a
			// padding position yields the key itself before folding.
			if (password.Length > 31)
				password = password.Substring(0, 31);
			
			while (password.Length < 31)
				password += '\0';

			foreach (char c in password.ToCharArray())
			{
				// Only the low 8 bits of each char are used.
				byte b = (byte)c;
				// The key drops by 17 per character and wraps as a byte: 0x77, 0x66, 0x55 … 0x00,
				// then 0xEF.
				b ^= bRandomKey;
				
				// Results outside printable 32..126 fold with mod 94 plus 32: 'a' (0x61) XOR 0x77
				// is 22, which becomes 54, the character '6'.
				if (b > 126 || b < 32)
				{
					b %= 94;
					b += 32;
				}

				// Seven quote, slash, brace and bar characters move down by 3, so '|' (0x7C)
				// becomes 'y' (0x79).
				switch (b)
				{
					case 0x22: // "
					case 0x27: // '
					case 0x2F: // forward slash
					case 0x5C: // back slash
					case 0x7B: // {
					case 0x7D: // }
					case 0x7C: // |
						b -= 3;
						break;
				}

				sb.Append((char)b);
				bRandomKey -= 17;
			}
		}

		return sb.ToString();
	}


	/// <summary>
	/// Yields the string value of each occurrence of one tag id, in index order; the object is its
	/// own enumerator, so GetEnumerator returns this and shares its position.
	/// </summary>
	public class GET_ALL_SAME_TAG : IEnumerator<string>, IEnumerable<string>
	{
		/// <summary>
		/// Occurrence index for the next MoveNext, starting at 0.
		/// </summary>
		int index;
		string export;
		IntPtr tl;
		int tag;
		int tag_type;

		public GET_ALL_SAME_TAG(CASTAGLIST Tl, int Tag)
		{
			tl = Tl.m_Tl;
			tag = Tag;
			// The data type is looked up once and used for every occurrence.
			tag_type = CAS_dll.GetTagDataType(tag);
		}

		IEnumerator<string> IEnumerable<string>.GetEnumerator() { return this; }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this; }

		public string Current
		{
			get
			{
				// Holds the value from the last successful MoveNext; null before the first.
				return export;
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return export;
			}
		}

		public bool MoveNext()
		{
			Int32 Data_length;
			IntPtr Data_ptr;
			// Ends at the first missing index; index advances only once a tag is found.
			if (CAS_dll.GetTag(tl, index, tag, out Data_length, out Data_ptr) == CASTAG.UNKNOWN_TAG)
				return false;

			++index;

			switch (tag_type)
			{
				case (int)CAS_TagDataType.STRING:
					export = Marshal.PtrToStringAnsi(Data_ptr);
					break;

				case (int)CAS_TagDataType.INTEGER:
					export = read_tag_int(Data_ptr, Data_length).ToString();
					break;

				case (int)CAS_TagDataType.DATE_TIME:
					export = CAS.cvt_CAS_date_time_to_str(Data_ptr);
					break;

				case (int)CAS_TagDataType.BASE64_BIN:
					byte[] b = new byte[Data_length];
					Marshal.Copy(Data_ptr, b, 0, Data_length);
					export = Convert.ToBase64String(b);
					break;

				default:
					// An unhandled data type ends the enumeration at once.
					return false;
			}
			return true;
		}

		public void Dispose()
		{
		}

		public void Reset()
		{
		}

	}
}


}  // TalriVia namespace
