/*
 * Checks two helpers that DATABASE_UTIL gives every driver: comparing a table's stored columns
 * with a list of column definitions, and building T-SQL DELETE text. TEST_DB feeds
 * compare_columns_on_open_connection the names in its names field through get_columns, and exposes
 * build_tsql_delete through delete_text. Every other member is overridden with an empty result. A
 * failed compare is read back through last_error_str, which holds either the mismatch message or
 * the message of the exception thrown by get_columns.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Xml;
using TalriVia;
using Xunit;

namespace TalriVia.Tests
{
    public class DatabaseUtilTests
    {
        // Only get_columns does anything; the rest is the abstract surface a driver would fill in.
        class TEST_DB : DATABASE_UTIL
        {
            /// <summary>
            /// Column names that get_columns returns, in order; null makes get_columns throw with
            /// "no table".
            /// </summary>
            public string[] names;
            /// <summary>
            /// Public wrapper so the test can call build_tsql_delete from outside the class.
            /// </summary>
            public string delete_text(string t, int n, string w) { return build_tsql_delete(t, n, w); }
            public override SMALL_PROPS[] get_columns(string table_name)
            {
                if (names == null) throw new InvalidOperationException("no table");
                // Each name becomes a SMALL_PROPS holding only prop_Name, and the matching case
                // shows that compare_columns needs nothing else.
                return Array.ConvertAll(names, n => { SMALL_PROPS p = new SMALL_PROPS(); p[prop_Name] = n; return p; });
            }
            /// <summary>
            /// These overrides return null, false, 0 or Fatal without doing anything, so during
            /// these tests only get_columns and the base class's own helpers do real work.
            /// </summary>
            public override string init_server(string a) => null;
            public override string init_server(string a, string b, string c) => null;
            public override string init_server(string a, string b, string c, int d) => null;
            public override bool connect_to_server(string a, string b) => false;
            public override bool connect_to_server(string a, string b, string c, string d) => false;
            public override bool connect_to_server(string a, string b, string c, string d, int e) => false;
            public override bool open_connection(string a) => false;
            public override bool open_connection_with_retries(string a, int b) => false;
            public override bool close_connection() => false;
            public override SMALL_PROPS[] get_databases() => null;
            public override SMALL_PROPS[] get_tables() => null;
            public override bool create_database(string a, string b, int c) => false;
            public override bool delete_database(string a) => false;
            public override bool change_database(string a) => false;
            public override bool create_table(string a, string[] b) => false;
            public override bool create_table(string a, string[] b, string c) => false;
            public override bool delete_table(string a) => false;
            public override bool add_column(string a, string b) => false;
            public override bool modify_column(string a, string b) => false;
            public override bool delete_column(string a, string b) => false;
            public override bool add_record(string a, string[] b, string[] c, out object d) { d = null; return false; }
            public override int add_record(string a, string[] b, string[] c) => 0;
            public override bool add_record_no_identity_column(string a, string[] b, string[] c) => false;
            public override object[] add_record_many(DATABASE_ADD_MANY a) => null;
            public override bool add_record_many_no_identity_column(DATABASE_ADD_MANY a) => false;
            public override bool modify_record(string a, string b, string[] c, string[] d) => false;
            public override bool modify_record_many(DATABASE_MODIFY_MANY a) => false;
            public override object[] query(string a, int b, string[] c, string d, string[] e) => null;
            public override object[] query(string a, int b, string[] c, string d, string e, string[] f) => null;
            public override object[] query(string a) => null;
            public override object[] query_distinct(string a, int b, string[] c, string d, string[] e) => null;
            public override object[] query_distinct(string a, int b, string[] c, string d, string e, string[] f) => null;
            public override int get_record_count(string a) => 0;
            public override int get_record_count(string a, string b) => 0;
            public override bool delete_record(string a, string b) => false;
            public override bool delete_record(string a, int b, string c) => false;
            public override bool delete_ordered_records(string a, string b, int c, string d) => false;
            public override bool delete_record_many(DATABASE_DELETE_MANY a) => false;
            public override bool save_file_to_column(string a, string b, string c, string d) => false;
            public override bool save_base64_string_to_column(string a, string b, string c, StringReader d) => false;
            public override bool save_base64_string_to_column(string a, string b, string c, XmlTextReader d) => false;
            public override bool read_file_from_column(string a, string b, string c, string d) => false;
            public override bool read_base64_string_from_column(string a, string b, string c, StringWriter d) => false;
            public override bool read_base64_string_from_column(string a, string b, string c, XmlTextWriter d) => false;
            public override bool read_base64_string_from_column(string a, string b, string c, XmlTextWriter d, byte[] e) => false;
            public override bool begin_transaction() => false;
            public override bool end_transaction(bool a) => false;
            public override string get_dbg() => null;
            public override void abort() { }
            public override string get_db_info() => null;
            public override DbCommand create_command() => null;
            public override string augment_exception_ToString(Exception e) => null;
            public override ERROR_TYPE get_error_type(Exception e) => ERROR_TYPE.Fatal;
        }

        [Theory]
        [InlineData(new[] { "id", "name" }, true, null)]
        [InlineData(new[] { "name", "id" }, false, "Columns for table 't' have changed")]
        [InlineData(new[] { "id" }, false, "Columns for table 't' have changed")]
        [InlineData(null, false, "no table")]
        public void compare_columns_matches_leading_names_in_order(string[] stored, bool expected, string error)
        {
            TEST_DB db = new TEST_DB { names = stored };

            // The definitions carry types and constraints, and the first case shows only the
            // leading name of each is compared. Trace: stored {"id","name"} matches "id" then
            // "name" and gives true; {"name","id"} fails at the first name; {"id"} has too few
            // names; null makes get_columns throw, so false is returned and the exception message
            // is kept.
            Assert.Equal(expected, db.compare_columns_on_open_connection("t", new[] { "id INT NOT NULL", "name NVARCHAR(50)" }));
            // Null in the matching case, so a successful compare leaves no error text.
            Assert.Equal(error, db.last_error_str);
        }

        [Theory]
        [InlineData(5, "x = 1", "DELETE TOP(5) FROM t WHERE x = 1")]
        [InlineData(0, null, "DELETE FROM t")]
        public void build_tsql_delete_text(int count, string where, string expected)
        {
            // With 5 and a where text the statement gets TOP(5) and a WHERE clause; with 0 and
            // null it is a bare DELETE FROM on the table.
            Assert.Equal(expected, new TEST_DB().delete_text("t", count, where));
        }
    }
}
