/*
 * Loads column metadata for one table identified by its object id. The constructor hands a catalog
 * query for that id to the Tpd base. G then walks the result rows, turns each into column info
 * through TpM.C, and stores it in the caller's map under a key built from the id and the column
 * number. Each row carries a column's type, length, type modifier, nullability and primary-key
 * membership; descriptions and identity are not fetched in this path.
 */
using System;
using System.Data.Common;

namespace frp230P
{
    internal sealed class TpH : Tpd
    {
        /// <summary>
        /// The id is kept because G uses it both as the relation id of every column and as the
        /// first part of each map key.
        /// </summary>
        protected internal TpH(string relationOid, TSN connection) : base(BuildQuery(relationOid), connection)
        {
            this.relationOid = relationOid;
        }

        /// <summary>
        /// Produces eleven result columns in the order G reads them, from the database name at
        /// index 0 to the primary-key constraint name at index 10.
        /// </summary>
        private static string BuildQuery(string relationOid)
        {
            TTK query = new TTK("SELECT ");
            query.tA("current_database(),\n");
            query.tA("n.nspname,\n");
            query.tA("c.relname,\n");
            query.tA("a.attname,\n");
            query.tA("a.attnum,\n");
            query.tA("t.typname,\n");
            query.tA("CASE WHEN t.typtype IN('e') THEN 63 ELSE t.typlen END,\n");
            query.tA("a.atttypmod,");
            query.tA("case a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\n");
            query.tA("CASE WHEN con.contype IS NULL THEN 'NO' ELSE 'YES' END, \n");
            query.tA("CASE WHEN con.contype IS NULL THEN '' ELSE con.conname END\n");
            query.tA("FROM pg_catalog.pg_namespace n\n");
            // OidLiteral keeps only the digits of the id before it is pasted into the SQL, so
            // "16384" stays as is and "12;x" becomes "12".
            query.tA("JOIN pg_catalog.pg_class c ON c.relnamespace=n.oid AND c.oid=").tA(TpM.OidLiteral(relationOid)).tA("\n");
            query.tA("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\n");
            query.tA("JOIN pg_catalog.pg_type t ON a.atttypid=t.oid\n");
            query.tA("LEFT JOIN pg_catalog.pg_constraint con ON a.attrelid=con.conrelid AND con.contype IN ('p')\n");
            query.tA("AND a.attrelid=con.conrelid\n");
            // Both the key-column list and the column number are wrapped in spaces before the
            // substring test, so only whole numbers match: key {1,12} becomes " 1 12 ", which
            // contains " 12 " but not " 2 ".
            query.tA("AND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0\n");
            query.tA("WHERE a.attnum>0\n");
            string result = query.ToString();
            return result;
        }

        public void G(string name, Idc<string, xZv> columns)
        {
            HK(-1);
            while (Hj())
            {
                string catalog = System.Convert.ToString(e(0));
                string schema = System.Convert.ToString(e(1));
                string table = System.Convert.ToString(e(2));
                string column = System.Convert.ToString(e(3));
                string ordinal = System.Convert.ToString(e(4));
                string typeName = System.Convert.ToString(e(5));
                string typeLength = System.Convert.ToString(e(6));
                string typeMod = System.Convert.ToString(e(7));
                string nullable = System.Convert.ToString(e(8));
                string primaryKey = System.Convert.ToString(e(9));
                string keyName = System.Convert.ToString(e(10));
                // -1 is passed as the fallback value; the sizing helpers in TpM read a modifier of
                // -1 as no declared limit.
                int mod = Tpd.T(typeMod, -1);
                int length = Tpd.T(typeLength, -1);
                bool identity = false;
                string description = null;
                // attnum counts from 1, so subtracting 1 gives a zero-based ordinal; description
                // is null and identity false because this query selects neither.
                xZv info = TpM.C(m(), catalog, schema, table, column, Tpd.T(ordinal, -1) - 1, description, typeName, length, mod, relationOid, Tpd.k(primaryKey, false), keyName, Tpd.k(nullable, false), identity);
                string keyFormat = ("[{0}][{1}]");
                // For relation 16384 and column 3 the key is "[16384][3]", so columns from several
                // relations can share one map without colliding.
                string key = NW.xu(keyFormat, new string[] { relationOid, ordinal });
                columns.Kq(key, info);
            }
        }

        private string relationOid;
    }
}
