/*
 * Wraps two native pointers, each given to a constructor, in reference types; neither class frees
 * its pointer.
 */
using System;
using System.Xml.Serialization;

namespace TalriVia
{
	public class CASINSTANCE
	{
		public IntPtr m_Instance;
		public CASINSTANCE( IntPtr Instance)
		{
			m_Instance = Instance;
		}
	}

	public class CASTAGLIST
	{
		public IntPtr m_Tl;
		public CASTAGLIST( IntPtr Tl)
		{
			m_Tl = Tl;
		}
	}
}
