/*
 * Declares Kernel32 conversions between SYSTEM_TIME, FILE_TIME and DOS date/time values, each
 * returning false on failure.
 */
using System.Runtime.InteropServices;

namespace TalriVia
{
	internal class Win32DateTime
	{
		public const bool TRUE = true;
		[DllImport("Kernel32.dll")] 
		public static extern bool SystemTimeToFileTime( ref SYSTEM_TIME st, ref FILE_TIME ft);

		[DllImport("Kernel32.dll")] 
		public static extern bool FileTimeToSystemTime( ref FILE_TIME ft, ref SYSTEM_TIME st);

		/// <summary>
		/// The DOS date and DOS time are each a packed 16-bit value, passed here as ushort.
		/// </summary>
		[DllImport("Kernel32.dll")] 
		public static extern bool DosDateTimeToFileTime(  ushort date, ushort time, ref FILE_TIME ft );

		[DllImport("Kernel32.dll")] 
		public static extern bool FileTimeToDosDateTime( ref FILE_TIME ft, out ushort date, out ushort time );
	}
}
