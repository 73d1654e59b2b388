/*
 * Defines the contract that each database back end implements: connection setup, schema changes,
 * record operations, batches via the *_MANY builders, column file and base64 transfer, and
 * transactions. Failures are reported through last_error_str and last_error_type, which the shared
 * helpers here set as well. The concrete helpers are a column-layout check built on get_columns,
 * single-quote escaping for literal values, and a T-SQL DELETE builder with optional TOP and WHERE
 * clauses.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Timers;
using System.IO;
using System.Xml;

namespace TalriVia
{
	public abstract class DATABASE_UTIL
		{
		/// <summary>
		/// Names the back end; db_type holds the value for a given instance.
		/// </summary>
		public enum DATABASE_TYPE
			{
			MSSQL,
			OLEDB,
			SQLCE,
			ODBC,
			MYSQL,
			SQLCE4
			}

		/// <summary>
		/// Classification kept in last_error_type and produced from an exception by get_error_type.
		/// </summary>
		public enum ERROR_TYPE
			{
			Success,
			Fatal,
			Failover,
			Retry
			}

		/// <summary>
		/// Keys into SMALL_PROPS entries such as those returned by get_columns;
		/// compare_columns_on_open_connection reads prop_Name.
		/// </summary>
		public const string prop_Name		= "Name";
		public const string prop_Type			= "Type";
		public const string prop_Remarks	= "Remarks";
		public const string prop_Size		= "Size";
		public const string prop_Default	= "Default";

		public string		last_error_str;
		/// <summary>
		/// Starts as Fatal, so a caller who checks it before any call has set it sees a failure
		/// rather than Success.
		/// </summary>
		public ERROR_TYPE	last_error_type = ERROR_TYPE.Fatal;

		public string		last_cmd_text;
		public DATABASE_TYPE	db_type;

		public bool include_milliseconds;
		public bool datetime_is_local;
		public bool datetime_is_native;

		public int open_connection_count;

		public int rows_affected;

		/// <summary>
		/// Separator used to take the first word of a column name or column definition.
		/// </summary>
		private char[] space_delimiter = { ' ' };

		public abstract string		init_server				( string server_name );
		public abstract string		init_server				( string server_name, string user_name, string user_password );
		public abstract string		init_server				( string server_name, string user_name, string user_password, int connect_timeout_seconds );
		public abstract bool			connect_to_server		( string server_name, string database_name );
		public abstract bool			connect_to_server		( string server_name, string user_name, string user_password, string database_name );
		public abstract bool			connect_to_server		( string server_name, string user_name, string user_password, string database_name, int connect_timeout_seconds );

		public abstract bool			open_connection			( string database_name );
		public abstract bool open_connection_with_retries(string database_name, int retry_count);
		public abstract bool close_connection();

		public abstract SMALL_PROPS[] get_databases();
		public abstract SMALL_PROPS[] get_tables();

		public abstract bool create_database ( string database_name, string database_file_name, int initial_size_mb );
		public abstract bool delete_database ( string database_name );
		public abstract bool change_database ( string database_name );
		public abstract bool create_table ( string table_name, string[] columns );
		public abstract bool create_table ( string table_name, string[] columns, string suffix );
		public abstract bool delete_table ( string table_name );
		public abstract SMALL_PROPS[] get_columns ( string table_name );
		public abstract bool add_column ( string table_name, string column );
		public abstract bool modify_column ( string table_name, string column );
		public abstract bool delete_column ( string table_name, string column );

		public abstract bool add_record(string table_name, string[] columns, string[] values, out object identity);
		public abstract int add_record(string table_name, string[] columns, string[] values);
		public abstract bool add_record_no_identity_column(string table_name, string[] columns, string[] values);

		public abstract object[] add_record_many(DATABASE_ADD_MANY add_many);
		public abstract bool add_record_many_no_identity_column(DATABASE_ADD_MANY add_many);

		public abstract bool modify_record(string table_name, string where_str, string[] columns, string[] values);
		public abstract bool modify_record_many(DATABASE_MODIFY_MANY modify_many);

		public abstract object[] query(string table_name, int count, string[] columns, string where, string[] order_by);
		public abstract object[] query(string table_name, int count, string[] columns, string with, string where, string[] order_by);
		public abstract object[] query ( string query_str );
		public abstract object[] query_distinct(string table_name, int count, string[] columns, string where, string[] order_by);
		public abstract object[] query_distinct(string table_name, int count, string[] columns, string with, string where, string[] order_by);

		public abstract int get_record_count(string table_name);
		public abstract int get_record_count(string table_name, string where_str);

		public abstract bool delete_record(string table_name, string where_str);
		public abstract bool delete_record(string table_name, int count, string where_str);

		public abstract bool delete_ordered_records(string table_name, string column, int count, string where_str);
		public abstract bool delete_record_many(DATABASE_DELETE_MANY delete_many);

		public abstract bool save_file_to_column(string table_name, string where_str, string column_name, string file_name);
		public abstract bool save_base64_string_to_column(string table_name, string where_str, string column_name, StringReader sr);
		public abstract bool save_base64_string_to_column(string table_name, string where_str, string column_name, XmlTextReader tr);
		public abstract bool read_file_from_column(string table_name, string where_str, string column_name, string file_name);
		public abstract bool read_base64_string_from_column(string table_name, string where_str, string column_name, StringWriter sw);
		public abstract bool read_base64_string_from_column(string table_name, string where_str, string column_name, XmlTextWriter tw);
		public abstract bool read_base64_string_from_column(string table_name, string where_str, string column_name, XmlTextWriter tw, byte[] ignore_first_bytes);

		public abstract bool begin_transaction ();
		public abstract bool end_transaction ( bool commit );

		public abstract string get_dbg();
		public abstract void abort();

		public abstract string get_db_info();
		public abstract DbCommand create_command();

		public abstract string augment_exception_ToString(Exception e);

		public abstract ERROR_TYPE get_error_type(Exception e);

		/// <summary>
		/// Returns true only when the table's columns match cols_in_init_form in count and
		/// position, comparing just the first space-separated word of each. For example, a column
		/// named "id" matches the definition "id int NOT NULL". A null result from get_columns
		/// returns false and leaves the error fields untouched.
		/// </summary>
		public bool compare_columns_on_open_connection(string table_name, string[] cols_in_init_form)
			{
			SMALL_PROPS[] existing_cols;

			try
				{
				existing_cols = get_columns(table_name);
				if (existing_cols != null)
					{
					// When the counts differ, no per-column check runs and the method falls
					// straight to the "have changed" error.
					if (existing_cols.Length == cols_in_init_form.Length)
						{
						int max = existing_cols.Length;

						// Walks from the last index down to 0. A break leaves max at the
						// mismatching index, while a full pass ends at -1; for example, three
						// matching columns take max through 2, 1 and 0 and exit at -1.
						while (--max >= 0)
							{
							SMALL_PROPS col = existing_cols[max];

							string name;

							name = col.get_str(prop_Name);

							// The != comparison is ordinal, so names that differ only in letter
							// case count as a mismatch.
							if (name.Split(space_delimiter)[0] != cols_in_init_form[max].Split(space_delimiter)[0])
								break;
							}

						if (max < 0)
							return true;
						}

					last_error_str = "Columns for table '" + table_name + "' have changed";
					last_error_type = ERROR_TYPE.Fatal;
					}
				}
			catch(Exception e)
				{
				last_error_str	= e.Message;
				last_error_type	= ERROR_TYPE.Fatal;
				}

			return false;
			}

		/// <summary>
		/// Wraps data in single quotes and doubles each embedded quote, so it's becomes 'it''s'. A
		/// null data throws.
		/// </summary>
		public string format_data(string data)
			{
			return "'" + data.Replace("'", "''") + "'";
			}

		/// <summary>
		/// Same escaping as format_data, for callers that have no instance.
		/// </summary>
		public static string static_format_data(string data)
			{
			return "'" + data.Replace("'", "''") + "'";
			}

		/// <summary>
		/// Builds the text "DELETE [TOP(n)] FROM table [WHERE ...]". A count of 0 or less omits
		/// TOP, so every matching row is targeted, and a null where_str omits WHERE. For example,
		/// ("log", 10, "age &gt; 5") gives "DELETE TOP(10) FROM log WHERE age &gt; 5". table_name
		/// and where_str are inserted exactly as given.
		/// </summary>
		protected string build_tsql_delete(string table_name, int count, string where_str)
			{
			StringBuilder	sb = new StringBuilder("DELETE");

			if (count > 0)
				{
				sb.Append (" TOP(");
				sb.Append (count);
				sb.Append (")");
				}

			sb.Append (" FROM ");
			sb.Append (table_name);

			if (where_str != null)
				{
				sb.Append (" WHERE ");
				sb.Append (where_str);
				}

			return sb.ToString();
			}
		}
	}
