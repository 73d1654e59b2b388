/*
 * Abstract base for batched updates: derived modify implementations append to the buffer, and
 * get_str returns it for DATABASE_UTIL.modify_record_many.
 */
using System.Text;

namespace TalriVia
{
	public abstract class DATABASE_MODIFY_MANY
		{
		protected StringBuilder m_sb;

		public abstract void modify(string table_name, string where_str, string[] columns, string[] values);

		public DATABASE_MODIFY_MANY ()
			{
			m_sb = new StringBuilder(2048);
			}

		public string get_str()
			{
			return m_sb.ToString();
			}
		}
	}
