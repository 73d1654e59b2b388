/*
 * Loads a native library by name and binds its exported functions to stdcall delegate fields, so
 * the rest of the program calls the library through these fields instead of static imports.
 * load_cas_lib binds the main set and returns the module handle. That handle is then passed to
 * get_LESS_USED_api for three further exports, which are bound once and cached, and to
 * free_cas_lib when the library is done with. Four AddTag delegates share one export and differ
 * only in how their last argument is marshalled.
 */
using System;
using System.Runtime.InteropServices;

namespace TalriVia
{
    internal class CAS_DLL_LOADER
    {
        /// <summary>
        /// The string is marshalled as ANSI by default; the call returns zero when the library
        /// cannot be loaded, which load_cas_lib checks.
        /// </summary>
        [DllImport("Kernel32.dll")]
	    static private extern IntPtr LoadLibrary(string dllname);

        [DllImport("Kernel32.dll")]
	    static private extern void FreeLibrary (IntPtr instance );

        /// <summary>
        /// Returns zero when the named export is absent; export names are matched case-sensitively.
        /// </summary>
        [DllImport("Kernel32.dll")]
	    static internal extern IntPtr GetProcAddress(IntPtr instance, string proc_name);

        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_Close (IntPtr instance);
	    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_DataLengthFromHandle (IntPtr TagHandle);
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate IntPtr CAS_DataPtrFromHandle (IntPtr TagHandle);
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate void CAS_Delete (IntPtr Tl);
	    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate bool CAS_DumpTagList (IntPtr Tl,  IntPtr callback_proc,  IntPtr app_ptr );
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate IntPtr CAS_GetSection (IntPtr Tl,  int TagIndex,  int TagId );
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_GetTag (IntPtr Tl,  int TagIndex, int TagId, out int data_length, out IntPtr data_ptr );
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_GetTagDataType (int TagId );
	    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate IntPtr CAS_GetTagHandle (IntPtr Tl, int TagIndex, int Tag);
        /// <summary>
        /// With no CharSet given, the tag name is passed as an ANSI string.
        /// </summary>
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_GetTagId (string TagName );
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public delegate string CAS_GetTagName (int TagId );
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate IntPtr CAS_New();
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate IntPtr CAS_Open();
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate IntPtr CAS_Read (IntPtr instance, IntPtr Tl);
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_RemoveSection(IntPtr hSection, uint flags);
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate bool CAS_ReturnTagHandle(IntPtr TagHandle);
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate IntPtr CAS_Send(IntPtr instance, IntPtr Tl);
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate void CAS_ShutDown();
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate void CAS_StartUp();
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_TagIdFromHandle (IntPtr TagHandle);

	    /// <summary>
	    /// The four AddTag signatures target the same native entry point: the raw form passes Data
	    /// unchanged, the byte[] form passes a pointer to the array's elements, and the ref forms
	    /// pass the address of a single int or IntPtr. DataLength is supplied by the caller in
	    /// every form and is not taken from the argument.
	    /// </summary>
	    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_AddTag(IntPtr Tl,  int TagId, int DataLength, IntPtr Data);
	    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_AddTag_Binary(IntPtr Tl,  int TagId, int DataLength, byte[] the_byte_array);
	    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_AddTag_Int(IntPtr Tl,  int TagId, int DataLength, ref int the_int);
	    [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate int CAS_AddTag_IntPtr(IntPtr Tl,  int TagId, int DataLength, ref IntPtr the_int_ptr);

        /// <summary>
        /// Every field stays null until load_cas_lib binds it, and each loader object holds its own
        /// bindings, so a loader must be loaded before any field is called.
        /// </summary>
        public CAS_Open Open;
        public CAS_Close Close;
        public CAS_StartUp StartUp;
        public CAS_ShutDown ShutDown;
        public CAS_New New;
        public CAS_Delete Delete;
        public CAS_GetSection GetSection;
        public CAS_AddTag AddTag;                   // exact form
        public CAS_AddTag_Int AddTag_Int;           // Integer version
        public CAS_AddTag_IntPtr AddTag_IntPtr;     //IntPtr version
        public CAS_AddTag_Binary AddTag_Binary;     //Byte array version
        public CAS_GetTagId GetTagId;
        public CAS_GetTag GetTag;
        public CAS_GetTagDataType GetTagDataType;
        public CAS_GetTagName GetTagName;
        public CAS_Send Send;
        public CAS_Read Read;
        
        public CAS_DumpTagList DumpTagList;
        public CAS_GetTagHandle GetTagHandle;
        public CAS_ReturnTagHandle ReturnTagHandle;
        public CAS_TagIdFromHandle TagIdFromHandle;
        public CAS_DataLengthFromHandle DataLengthFromHandle;
        public CAS_DataPtrFromHandle DataPtrFromHandle;
        public CAS_RemoveSection RemoveSection;


    	/// <summary>
    	/// Returns the module handle, or zero when LoadLibrary fails; in that case no field is
    	/// touched and nothing is freed. A nonzero result is the handle that get_LESS_USED_api and
    	/// free_cas_lib expect.
    	/// </summary>
    	public IntPtr load_cas_lib ( string dllname)
        {
            IntPtr instance = LoadLibrary(dllname);
            try
            {
                if (instance != IntPtr.Zero)
                {
                    // Each binding passes the GetProcAddress result straight to
                    // GetDelegateForFunctionPointer, so an export missing from the library makes
                    // this method throw part way through, leaving earlier fields set and later
                    // ones unchanged; the library is then freed before the exception goes on.
                    Open  =  (CAS_Open) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance, "CAS_Open"), typeof(CAS_Open));
                    Close  =  (CAS_Close) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance, "CAS_Close"), typeof(CAS_Close));
                    StartUp  =  (CAS_StartUp) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance, "CAS_StartUp"), typeof(CAS_StartUp));
                    ShutDown  = (CAS_ShutDown) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_ShutDown"), typeof(CAS_ShutDown));
                    // These two lookups use the lowercase spellings CAS_new and CAS_delete, which
                    // must match the library's exports exactly.
                    New  =  (CAS_New) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_new"), typeof(CAS_New));
                    Delete  =  (CAS_Delete) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_delete"), typeof(CAS_Delete));
                    GetSection =  (CAS_GetSection) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_GetSection"), typeof(CAS_GetSection));
					// The address is looked up once and reused, so all four AddTag delegates call
					// the same native function.
					IntPtr proc_ptr = GetProcAddress(instance,"CAS_AddTag");
                    AddTag =  (CAS_AddTag) Marshal.GetDelegateForFunctionPointer(proc_ptr, typeof(CAS_AddTag));
                    AddTag_Int =  (CAS_AddTag_Int) Marshal.GetDelegateForFunctionPointer(proc_ptr, typeof(CAS_AddTag_Int));
                    AddTag_IntPtr =  (CAS_AddTag_IntPtr) Marshal.GetDelegateForFunctionPointer(proc_ptr, typeof(CAS_AddTag_IntPtr));
                    AddTag_Binary =  (CAS_AddTag_Binary) Marshal.GetDelegateForFunctionPointer(proc_ptr, typeof(CAS_AddTag_Binary));
                    GetTagId =  (CAS_GetTagId) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_GetTagId"), typeof(CAS_GetTagId));
                    GetTag =  (CAS_GetTag)  Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_GetTag"), typeof(CAS_GetTag));
                    GetTagDataType =  (CAS_GetTagDataType) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_GetTagDataType"), typeof(CAS_GetTagDataType));
                    GetTagName =  (CAS_GetTagName) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_GetTagName"), typeof(CAS_GetTagName));
                    Send =  (CAS_Send) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_Send"), typeof(CAS_Send));
                    Read =  (CAS_Read) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_Read"), typeof(CAS_Read));
                    DumpTagList =  (CAS_DumpTagList) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_DumpTagList"), typeof(CAS_DumpTagList));
                    GetTagHandle =  (CAS_GetTagHandle) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_GetTagHandle"), typeof(CAS_GetTagHandle));
                    ReturnTagHandle =  (CAS_ReturnTagHandle) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_ReturnTagHandle"), typeof(CAS_ReturnTagHandle));
                    TagIdFromHandle =  (CAS_TagIdFromHandle) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_TagIdFromHandle"), typeof(CAS_TagIdFromHandle));
                    DataLengthFromHandle =  (CAS_DataLengthFromHandle) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_DataLengthFromHandle"), typeof(CAS_DataLengthFromHandle));
                    DataPtrFromHandle =  (CAS_DataPtrFromHandle) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_DataPtrFromHandle"), typeof(CAS_DataPtrFromHandle));
                    RemoveSection =  (CAS_RemoveSection) Marshal.GetDelegateForFunctionPointer(GetProcAddress(instance,"CAS_RemoveSection"), typeof(CAS_RemoveSection));

                }
            }
            catch
            {
                // Reached only once binding has started, which requires a nonzero handle, so
                // FreeLibrary is never given zero here.
                FreeLibrary(instance);
                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }

                // Zero here means the load failed and every field still holds its earlier value.
                return instance;
        }

        /// <summary>
        /// Lazily binds the rarely used exports on first request. Later calls return the cached
        /// object whatever handle they pass, so the handle is used only once until free_cas_lib
        /// drops the cache.
        /// </summary>
        public LESS_USED get_LESS_USED_api( IntPtr dll_instance)
		{
			// The lock keeps two threads from both constructing the object. If the constructor
			// throws on a missing export, the field stays null and the next call tries again.
			lock (this)
			{
				if (_less_used == null)
				{
					_less_used = new LESS_USED(dll_instance);
				}
			}
			return _less_used;
		}
		LESS_USED _less_used;

        /// <summary>
        /// After FreeLibrary every delegate bound from this handle points into unloaded code and
        /// must not be called; the cached LESS_USED is dropped, so a later load binds it anew.
        /// </summary>
        public void free_cas_lib( IntPtr dll_instance)
        {
            // Only the cached LESS_USED is cleared; the main delegate fields keep their old
            // values.
            FreeLibrary(dll_instance);
            _less_used = null;
        }

        /// <summary>
        /// Binds three exports in its constructor from the handle it is given. Unlike load_cas_lib,
        /// a missing export here throws without freeing the library.
        /// </summary>
        public class LESS_USED
        {
            [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
            public delegate IntPtr CAS_ExportTagList(IntPtr Buffer, System.Int32 BufferSize );
            [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
            public delegate int CAS_GetExportTagListSize(IntPtr Buffer );
            [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
            public delegate int CAS_RegisterTag(string TagName, System.Int32 TagType );

            public CAS_GetExportTagListSize GetExportTagListSize;
            public CAS_ExportTagList ExportTagList;
            public CAS_RegisterTag RegisterTag;
            /// <summary>
            /// Uses the outer class's GetProcAddress, so the handle must come from load_cas_lib and
            /// must not yet have been freed.
            /// </summary>
            public LESS_USED( IntPtr dll_instance)
            {
                GetExportTagListSize = (CAS_GetExportTagListSize) Marshal.GetDelegateForFunctionPointer(CAS_DLL_LOADER.GetProcAddress(dll_instance,"CAS_GetExportTagListSize"), typeof(CAS_GetExportTagListSize));
                ExportTagList = (CAS_ExportTagList) Marshal.GetDelegateForFunctionPointer(CAS_DLL_LOADER.GetProcAddress(dll_instance, "CAS_ExportTagList"), typeof(CAS_ExportTagList));
                RegisterTag = (CAS_RegisterTag) Marshal.GetDelegateForFunctionPointer(CAS_DLL_LOADER.GetProcAddress(dll_instance, "CAS_RegisterTag"), typeof(CAS_RegisterTag));
            }
        }
    }
}
