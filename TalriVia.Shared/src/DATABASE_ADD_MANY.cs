/*
 * Abstract base for batched inserts that derived classes fill through add. An instance is what
 * DATABASE_UTIL.add_record_many receives, and get_str returns the text accumulated so far.
 */
using System.Text;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;

namespace TalriVia
{
	public abstract class DATABASE_ADD_MANY
		{
		protected StringBuilder	m_sb;
		protected bool	m_no_identity_column;

		public abstract void add(string table_name, string[] columns, string[] values);

		public DATABASE_ADD_MANY () : this(false)
			{
			}

		/// <summary>
		/// The parameterless constructor passes false, so the flag is off unless a caller asks for
		/// it.
		/// </summary>
		public DATABASE_ADD_MANY(bool no_identity_column)
			{
			m_sb = new StringBuilder(2048);
			m_no_identity_column = no_identity_column;
			}

		public string get_str()
			{
			return m_sb.ToString();
			}
		}
	}
