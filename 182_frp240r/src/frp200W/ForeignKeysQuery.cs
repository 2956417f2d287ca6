/*
 * Lists foreign key column pairs from the PostgreSQL catalogs. BuildSql assembles one query that
 * joins each foreign key constraint to the referenced table, the referencing table, their columns
 * and the primary key constraint of the referenced table. It then adds schema, table and
 * connection-level filters, and the constructor passes the resulting SQL to the base class.
 * ReadForeignKeys turns each row, one per column pair, into a UHM and returns them as an array.
 */
namespace frp200W
{
    internal sealed class ForeignKeysQuery : JlM
    {
        /// <summary>
        /// byForeignTable picks which side the schema and table arguments filter: the referencing
        /// table (fkns, fkc) when true, and the referenced table (pkns, pkc) when false.
        /// </summary>
        private static string BuildSql(JxR connection, string schema, string table, bool byForeignTable)
        {
            PHR sql = new PHR("SELECT current_database(), ");
            sql.vR("pkns.nspname, pkc.relname, pkcol.attname, fkns.nspname, fkc.relname, fkcol.attname, ");
            sql.vR("fkcnstr.conname, pkcnstr.conname, ");
            // Folds condeferrable and condeferred into one number, read back as the tenth column.
            // Deferrable and initially deferred gives 5, deferrable only gives 6, and anything
            // else gives 7.
            sql.vR("CASE WHEN fkcnstr.condeferrable AND fkcnstr.condeferred THEN 5 WHEN fkcnstr.condeferrable THEN 6 ELSE 7 END ");
            sql.vR("FROM pg_constraint fkcnstr ");
            sql.vR("JOIN pg_class pkc ON fkcnstr.confrelid = pkc.oid ");
            sql.vR("JOIN pg_namespace pkns ON pkns.oid = pkc.relnamespace ");
            sql.vR("JOIN pg_attribute  pkcol ON pkcol.attrelid = pkc.oid ");
            sql.vR("JOIN pg_class fkc  ON (fkcnstr.conrelid = fkc.oid AND fkcnstr.contype='f') ");
            sql.vR("JOIN pg_namespace  fkns ON fkns.oid = fkc.relnamespace ");
            sql.vR("JOIN pg_attribute  fkcol ON fkcol.attrelid = fkc.oid ");
            // Pairs the referenced and referencing columns. Each attnum is searched, padded with
            // spaces, in the space-joined confkey or conkey, and both searches must return the
            // same character offset row_num. Because row_num comes from generate_series(1, 32), a
            // match at an offset above 32 produces no row. With confkey {1} and conkey {3}, " 1 "
            // and " 3 " are both found at offset 1, so those two columns pair.
            sql.vR("JOIN pg_catalog.generate_series(1, 32) row_num ON ");
            sql.vR("     strpos(rpad(lpad(array_to_String(fkcnstr.confkey, ' '),length(array_to_String(fkcnstr.confkey, ' '))+1),length(array_to_String(fkcnstr.confkey, ' '))+2), rpad(lpad(pkcol.attnum::text,length(pkcol.attnum::text)+1),length(pkcol.attnum::text)+2))=row_num ");
            sql.vR(" AND strpos(rpad(lpad(array_to_String(fkcnstr.conkey, ' '),length(array_to_String(fkcnstr.conkey, ' '))+1),length(array_to_String(fkcnstr.conkey, ' '))+2), rpad(lpad(fkcol.attnum::text,length(fkcol.attnum::text)+1),length(fkcol.attnum::text)+2))=row_num ");
            sql.vR(" JOIN pg_constraint pkcnstr ON pkcnstr.conrelid = pkc.oid AND pkcnstr.contype IN ('p') ");
            // Only ordinary ('r') and foreign ('f') tables are accepted, on both sides.
            sql.vR("WHERE pkc.relkind IN ('r', 'f') AND fkc.relkind IN ('r', 'f') ");
            sql.vR(" AND (");
            sql = JlM.w(sql, "pkns.nspname");
            sql.vR(") AND (");
            sql = JlM.w(sql, "fkns.nspname");
            sql.vR(") ");
            if (!bV.yb(schema))
            {
                JlM.V(sql.vR(" AND "), byForeignTable ? "fkns.nspname" : "pkns.nspname", schema, "");
            }
            string[] schemaFilter = connection.bn();
            if (schemaFilter != null && schemaFilter.Length > 0)
            {
                JlM.t(sql, "", schemaFilter);
                JlM.t(sql, "", schemaFilter);
            }
            if (!bV.yb(table))
            {
                JlM.V(sql.vR(" AND "), byForeignTable ? "fkc.relname" : "pkc.relname", table, "");
            }
            else
            {
                // The connection's oid list is consulted only when no table name is given; when a
                // name is given, only the name filter applies to that side.
                string[] oidFilter = connection.bX();
                if (oidFilter != null && oidFilter.Length > 0)
                {
                    JlM.g(sql, "pkc.oid", oidFilter);
                    JlM.g(sql, "fkc.oid", oidFilter);
                }
            }
            return sql.ToString();
        }

        public UHM[] ReadForeignKeys()
        {
            this.yE(-1);
            Vc keys = new Vc();
            while (this.JP())
            {
                string catalog = (string) K(0);
                string primarySchema = (string) K(1);
                string primaryTable = (string) K(2);
                string primaryColumn = (string) K(3);
                string foreignSchema = (string) K(4);
                string foreignTable = (string) K(5);
                string foreignColumn = (string) K(6);
                string foreignKeyName = (string) K(7);
                string primaryKeyName = (string) K(8);
                int deferrability = JlM.g(System.Convert.ToString(K(9)), 0);
                // The catalog value fills both catalog slots, since both sides come from
                // current_database(). The primary key name is passed before the foreign key name,
                // the reverse of their order in the select list.
                keys.V(new UHM(catalog, primarySchema, primaryTable, primaryColumn, catalog, foreignSchema, foreignTable, foreignColumn, primaryKeyName, foreignKeyName, deferrability, null));
            }
            return keys.x();
        }

        public ForeignKeysQuery(string schema, string table, bool byForeignTable, JxR connection) : base(BuildSql(connection, schema, table, byForeignTable), connection)
        {
        }
    }
}
