/*
 * Lists the tables and views of the current database, optionally joined with external tables
 * through UNION ALL. BuildSql chooses the relation kinds from the two flags and labels each
 * relation's type and updatability in SQL. It applies schema, table and connection filters the
 * same way as the other catalog queries. ReadTables reads the six columns of each row into a Udf
 * and stores the updatability as a property.
 */
namespace frp200W
{
    internal sealed class TablesQuery : JlM
    {
        protected internal TablesQuery(string schema, string table, JxR connection, bool includeTables, bool includeViews) : base(BuildSql(connection, schema, table, includeTables, includeViews), connection)
        {
        }

        private static string BuildSql(JxR connection, string schema, string table, bool includeTables, bool includeViews)
        {
            // Both flags together give views, tables and foreign tables, and views alone give only
            // views. Any other combination, including both flags false, gives tables and foreign
            // tables.
            string kinds = includeTables && includeViews != false ? "('v', 'r', 'f')" : includeViews ? "('v')" : "('r', 'f')";
            PHR sql = new PHR("SELECT current_database() AS table_catalog, ");
            sql.vR("nc.nspname AS table_schema, ");
            sql.vR("c.relname AS table_name, ");
            // The order of the tests matters. relkind 'r' is tested before the temporary schema
            // check, so only non-'r' relations in a pg_temp_ schema are labelled LOCAL TEMPORARY.
            // The '!' escapes the underscores so they match literally.
            sql.vR("(CASE WHEN (c.relkind = 'r') THEN 'BASE TABLE' ");
            sql.vR("WHEN (nc.nspname ~~ like_escape('pg!_temp!_%'::text, '!'::text)) THEN 'LOCAL TEMPORARY' ");
            sql.vR("WHEN (c.relkind = 'v') THEN 'VIEW' ");
            sql.vR("WHEN (c.relkind = 'f') THEN 'FOREIGN TABLE' ");
            sql.vR("ELSE NULL::text END) AS table_type, ");
            // Every relation except a view is reported as updatable. A view is updatable only when
            // information_schema.views says YES, and the LEFT JOIN leaves it at NO when no
            // matching view row exists.
            sql.vR("(CASE WHEN v.is_updatable='YES' OR c.relkind NOT IN ('v') THEN 'YES' ");
            sql.vR(" ELSE 'NO' END) AS is_updatable, ");
            sql.vR("obj_description(c.oid, 'pg_class')\n");
            sql.vR("FROM ((pg_namespace nc JOIN pg_class c ON nc.oid = c.relnamespace) ");
            sql.vR("LEFT JOIN information_schema.views v ON (v.table_schema = nc.nspname AND v.table_name = c.relName AND c.relkind='v'))\n");
            sql.vR("WHERE c.relkind IN ").vR(kinds);
            sql.vR(" AND ");
            sql = JlM.w(sql, "nc.nspname");
            if (!bV.yb(schema))
            {
                JlM.V(sql.vR(" AND "), "nc.nspname", schema, "");
            }
            string[] schemaFilter = connection.bn();
            if (schemaFilter != null && schemaFilter.Length > 0)
            {
                JlM.t(sql, "", schemaFilter);
            }
            if (!bV.yb(table))
            {
                JlM.V(sql.vR(" AND "), "c.relname", table, "");
            }
            else
            {
                // The connection's oid list applies only when no table name is given.
                string[] oidFilter = connection.bX();
                if (oidFilter != null && oidFilter.Length > 0)
                {
                    JlM.g(sql, "c.oid", oidFilter);
                }
            }
            // The UNION ALL branch must keep the same six columns in the same order. Only the
            // schema and table arguments filter it; the connection's lists do not.
            if (includeTables && JPV.i)
            {
                sql.vR("\nUNION ALL (\n");
                sql.vR("SELECT current_database() AS table_catalog, ");
                sql.vR("et.schemaname AS table_schema, et.tablename AS table_name, ");
                sql.vR("'EXTERNAL TABLE' AS table_type, 'YES' AS is_updatable, '' AS description\n");
                sql.vR("FROM SVV_EXTERNAL_TABLES AS et WHERE 1=1\n");
                if (!bV.yb(schema))
                {
                    JlM.V(sql.vR(" AND "), "schemaname", schema, "et.");
                }
                if (!bV.yb(table))
                {
                    JlM.V(sql.vR(" AND "), "tablename", table, "et.");
                }
                sql.vR(")");
            }
            return sql.ToString();
        }

        public Udf[] ReadTables()
        {
            this.yE(-1);
            Uxx<Udf> tables = new Uxx<Udf>();
            while (this.JP())
            {
                string catalog = (string) K(0);
                string schema = (string) K(1);
                string table = (string) K(2);
                string tableType = (string) K(3);
                string isUpdatable = (string) K(4);
                string description = (string) K(5);
                Uxx<string> properties = new Uxx<string>();
                // The key is spelled IsUpdateable, and its value is the YES or NO computed in SQL.
                properties.Add("IsUpdateable");
                properties.Add(isUpdatable);
                // Any type other than VIEW, such as BASE TABLE, FOREIGN TABLE, LOCAL TEMPORARY or
                // EXTERNAL TABLE, is reported as TABLE, and a null description becomes an empty
                // string.
                bool isView = bV.KL(tableType, "VIEW");
                Udf item = new Udf(catalog, schema, table, isView ? "VIEW" : "TABLE", "", description == null ? "" : description, false, properties);
                tables.Add(item);
            }
            return tables.x();
        }
    }
}
