using System;
using System.Collections;
using System.Globalization;

namespace TalriVia
{
    /// <summary>
    /// A name to value bag (e.g. DATABASE_UTIL's column properties, a fax log record's info). A
    /// name that is not there reads as null or 0.
    /// </summary>
    public class SMALL_PROPS : Hashtable
    {
        public string get_str(string name)
        {
            object value = this[name];

            return (value == null) ? null : value.ToString();
        }

        public int get_int(string name)
        {
            object value = this[name];

            return (value == null) ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
