/*
 * Lists the schemas of the current database. BuildSql opens a WHERE clause and passes it to JlM.w
 * with the schema name column. It adds further conditions only when the connection supplies
 * non-empty oid or schema lists. ReadSchemas then turns each row's catalog and schema name into a
 * UdQ.
 */
namespace frp200W
{
    internal sealed class SchemasQuery : JlM
    {
        protected internal SchemasQuery(JxR connection) : base(BuildSql(connection), connection)
        {
        }

        private static string BuildSql(JxR connection)
        {
            PHR sql = new PHR("SELECT ");
            sql.vR("current_database() AS catalog_name,\n");
            sql.vR("n.nspname AS schema_name\n");
            sql.vR("FROM pg_catalog.pg_namespace n\n");
            sql.vR("WHERE ");
            sql = JlM.w(sql, "n.nspname");
            string[] oidFilter = connection.bX();
            if (oidFilter != null && oidFilter.Length > 0)
            {
                JlM.Y(sql, "n.oid");
            }
            string[] schemaFilter = connection.bn();
            if (schemaFilter != null && schemaFilter.Length > 0)
            {
                JlM.t(sql, "", schemaFilter);
            }
            return sql.ToString();
        }

        public UdQ[] ReadSchemas()
        {
            this.yE(-1);
            Uxx<UdQ> schemas = new Uxx<UdQ>();
            while (this.JP())
            {
                // Index 0 is catalog_name and index 1 is schema_name, in the order they are
                // selected.
                string catalog = (string) K(0);
                string schema = (string) K(1);
                UdQ item = new UdQ(catalog, schema, null);
                schemas.Add(item);
            }
            return schemas.x();
        }
    }
}
