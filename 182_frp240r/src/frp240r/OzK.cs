/*
 * Reads the column metadata of one relation, given by its OID, from the PostgreSQL system
 * catalogs. The constructor builds the SQL from that OID and the value of connection.eT(), and
 * hands it to the OzV base together with the connection. E then walks the result rows and turns
 * each one into a TTz through OzH.R. It passes each TTz to the handler under a key made from the
 * table OID and the column number. The order of the SELECT columns and the indexes read in E must
 * stay aligned.
 */
using System;

namespace frp240r
{
    internal sealed class OzK : OzV
    {
        /// <summary>
        /// Kept so that E can put the relation OID at the front of every handler key.
        /// </summary>
        private string tableOid;

        protected internal OzK(string oid, OGV connection) : base(BuildQuery(oid, connection.eT()), connection)
        {
            tableOid = oid;
        }

        private static string BuildQuery(string oid, int serverVersion)
        {
            OKc query = new OKc("SELECT ");
            query.NH("current_database(),\n");
            query.NH("n.nspname,\n");
            query.NH("c.relname,\n");
            query.NH("a.attname,\n");
            query.NH("a.attnum,\n");
            query.NH("t.typname,\n");
            // Enum types (typtype 'e') report a length of 63 instead of their typlen.
            query.NH("CASE WHEN t.typtype IN('e') THEN 63 ELSE t.typlen END,\n");
            query.NH("a.atttypmod,");
            // A column counts as not nullable when it is declared NOT NULL or when its type is a
            // domain declared NOT NULL; 'YES' means nullable.
            query.NH("case a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\n");
            query.NH("CASE WHEN con.contype IS NULL THEN 'NO' ELSE 'YES' END,\n"); //primarryKey
            query.NH("CASE WHEN con.contype IS NULL THEN '' ELSE con.conname END,\n");
            // attidentity exists only from PostgreSQL 10 and attgenerated only from 12. Lower eT()
            // values get the constant '0', so the number and positions of the columns stay the
            // same.
            query.NH((serverVersion >= 10) ? "CASE WHEN a.attidentity = '' THEN '0' ELSE '1' END" : "'0'").NH(",\n");
            query.NH((serverVersion >= 12) ? "CASE WHEN a.attgenerated = '' THEN '0' ELSE '1' END" : "'0'").NH(",\n");
            // Column 13 is '1' when the column default depends, through pg_depend, on a sequence
            // (relkind 'S'), or when the default expression starts with "identity"(.
            query.NH("CASE WHEN sqs.sqname IS NULL THEN CASE WHEN pg_get_expr(def.adbin, def.adrelid) like '\"identity\"(%' THEN '1' ELSE '0' END ELSE '1' END").NH("\n");
            query.NH("FROM pg_catalog.pg_namespace n\n");
            query.NH("JOIN pg_catalog.pg_class c ON c.relnamespace=n.oid AND c.oid=").NH(oid).NH("\n");
            query.NH("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\n");
            query.NH("JOIN pg_catalog.pg_type t ON a.atttypid=t.oid\n");
            query.NH("LEFT JOIN pg_catalog.pg_constraint con ON a.attrelid=con.conrelid AND con.contype IN ('p')\n");
            query.NH("AND a.attrelid=con.conrelid\n");
            // The space-joined key list and the attnum are each padded with one space on both
            // sides before strpos, so only whole numbers match. For conkey {1,12} and attnum 2, '
            // 2 ' is not found in ' 1 12 ', while a plain search for '2' would hit 12.
            query.NH("AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0\n");
            query.NH("LEFT JOIN pg_catalog.pg_attrdef def ON (a.attrelid=def.adrelid AND a.attnum = def.adnum)\n");
            query.NH("LEFT JOIN \n(SELECT sq.relname AS sqname, dps.objid as depobj  FROM pg_depend dps JOIN pg_catalog.pg_class sq on (dps.refobjid = sq.oid and sq.relkind = 'S')) AS sqs ON sqs.depobj=def.oid\n");
            // A positive attnum keeps only user columns, because system columns have negative
            // numbers.
            query.NH("WHERE a.attnum>0\n");
            string sql = query.ToString();
            return (sql);
        }

        public void E(string tableName, TNV<string, TTz> handler)
        {
            FJ(-1);
            while (Jv())
            {
                string catalog = Convert.ToString(d(0));
                string schema = Convert.ToString(d(1));
                string relation = Convert.ToString(d(2));
                string column = Convert.ToString(d(3));
                string ordinal = Convert.ToString(d(4));
                string typeName = Convert.ToString(d(5));
                string length = Convert.ToString(d(6));
                string typeMod = Convert.ToString(d(7));
                string nullable = Convert.ToString(d(8));
                string isKey = Convert.ToString(d(9));
                string keyName = Convert.ToString(d(10));
                string identity = Convert.ToString(FF(11));
                string generated = Convert.ToString(FF(12));
                string serial = Convert.ToString(FF(13));
                int typeModValue = I(typeMod, -1);
                int lengthValue = I(length, -1);
                // Identity columns count both as auto-increment and as computed; serial defaults
                // count only as auto-increment, and generated columns only as computed.
                bool isAutoIncrement = a(identity, false) || a(serial, false);
                bool isComputed = a(identity, false) || a(generated, false);
                string defaultValue = null;
                // The catalog attnum is one-based, so one is subtracted before the value goes to
                // OzH.R.
                TTz columnInfo = OzH.R(V(), catalog, schema, relation, column, I(ordinal, -1) - 1, defaultValue, typeName, lengthValue, typeModValue, a(isKey, false), keyName, a(nullable, false), isAutoIncrement, isComputed, null);
                // The key pairs the relation OID with the attnum text, so each column of each
                // table gets its own entry.
                string key = cJ.WX("[{0}][{1}]", new string[] { tableOid, ordinal });
                handler.u(key, columnInfo);
            };
        }

    }
}
