/*
 * Fetches column metadata for one table, chosen by its pg_class oid. The constructor turns the oid
 * into a literal inside a catalog query and passes that SQL to the base class. ReadColumns then
 * walks the result rows and reads the ten selected values by position. It builds one column object
 * per row and stores it in the supplied map under a key made from the oid and the column name. Its
 * return value tells whether the requested column name was among the rows.
 */
namespace frp200W
{
    internal sealed class ColumnsByOidQuery : JlM
    {
        /// <summary>
        /// Kept so that ReadColumns can place the oid in each column object and in each map key.
        /// </summary>
        private string tableOid;

        protected internal ColumnsByOidQuery(string tableOid, JxR connection) : base(BuildSql(tableOid), connection)
        {
            this.tableOid = tableOid;
        }

        private static string BuildSql(string tableOid)
        {
            PHR sql = new PHR("SELECT ");
            sql.vR("current_database(),\n");
            sql.vR("n.nspname,\n");
            sql.vR("c.relname,\n");
            sql.vR("a.attname,\n");
            sql.vR("a.attnum,\n");
            sql.vR("t.typname,\n");
            // Enum types are reported with length 63 in place of their typlen.
            sql.vR("CASE WHEN t.typtype IN('e') THEN 63 ELSE t.typlen END,\n");
            sql.vR("a.atttypmod,");
            // A column counts as not nullable when it carries NOT NULL itself or when its domain
            // type does.
            sql.vR("case a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\n");
            sql.vR("CASE WHEN con.contype IS NULL THEN 'NO' ELSE 'YES' END\n");
            sql.vR("FROM pg_catalog.pg_namespace n\n");
            sql.vR("JOIN pg_catalog.pg_class c ON c.relnamespace=n.oid AND c.oid=").vR(OidLiteral(tableOid)).vR("\n");
            sql.vR("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\n");
            sql.vR("JOIN pg_catalog.pg_type t ON a.atttypid=t.oid\n");
            sql.vR("LEFT JOIN pg_catalog.pg_constraint con ON a.attrelid=con.conrelid AND con.contype IN ('p')\n");
            sql.vR("AND a.attrelid=con.conrelid\n");
            // Marks primary key columns. The conkey array is joined with spaces and padded with
            // one space on each side, and attnum is padded the same way, so only whole numbers
            // match. For conkey {1,12}, the string " 1 12 " contains " 12 " but not " 2 ", so
            // column 2 is not taken for column 12.
            sql.vR("AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0\n");
            // attnum greater than zero leaves out the system columns.
            sql.vR("WHERE a.attnum>0\n");
            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// A string made only of the digits 0 to 9 is returned unchanged, so it compares as an oid
        /// number. Anything else, including null or empty, becomes a quoted string literal with
        /// backslashes and single quotes doubled; for example a'b becomes 'a''b'.
        /// </summary>
        private static string OidLiteral(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                bool digitsOnly = true;
                foreach (char ch in value)
                {
                    if (ch < '0' || ch > '9')
                    {
                        digitsOnly = false;
                        break;
                    }
                }
                if (digitsOnly)
                {
                    return value;
                }
            }
            return "'" + (value ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        public bool ReadColumns(string columnName, PUT<string, UdJ> columns)
        {
            this.yE(-1);
            bool found = false;
            while (this.JP())
            {
                string catalog = System.Convert.ToString(K(0));
                string schema = System.Convert.ToString(K(1));
                string table = System.Convert.ToString(K(2));
                string name = System.Convert.ToString(K(3));
                string ordinal = System.Convert.ToString(K(4));
                string typeName = System.Convert.ToString(K(5));
                string length = System.Convert.ToString(K(6));
                string typeModifier = System.Convert.ToString(K(7));
                string isNullable = System.Convert.ToString(K(8));
                string isKey = System.Convert.ToString(K(9));
                int modifier = JlM.g(typeModifier, -1);
                int size = JlM.g(length, -1);
                string description = null;
                UdJ column = JlI.O(catalog, schema, table, name, JlM.g(ordinal, -1), description, typeName, size, modifier, tableOid, JlM.D(isKey, false), JlM.D(isNullable, false), false);
                // The key has the form [oid][name], for example [16384][id]; a second row with the
                // same oid and name goes to the same key.
                string key = bV.vx("[{0}][{1}]", new string[] { tableOid, name });
                columns.Y(key, column);
                // Once one row has matched, later rows are not compared; string.Equals here is
                // ordinal and case sensitive.
                if (!found)
                {
                    found = name.Equals(columnName);
                }
            }
            return found;
        }
    }
}
