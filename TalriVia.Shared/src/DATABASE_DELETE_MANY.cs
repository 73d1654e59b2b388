/*
 * Abstract base for batched deletes: derived delete implementations append to the protected
 * buffer, and get_str returns the text so far.
 */
using System.Text;

namespace TalriVia
{
	public abstract class DATABASE_DELETE_MANY
		{
		protected StringBuilder m_sb;

		public abstract void delete(string table_name, string where_str);

		public DATABASE_DELETE_MANY ()
			{
			m_sb = new StringBuilder(2048);
			}

		public string get_str()
			{
			return m_sb.ToString();
			}
		}
	}
