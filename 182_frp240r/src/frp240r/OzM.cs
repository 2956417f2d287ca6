/*
 * Lists the schemas of the current database. BuildQuery selects the database name and each
 * pg_namespace name, narrowed by filters taken from the connection. f turns each row into a TOK
 * holding those two values, in the order the rows come back.
 */
namespace frp240r
{
    internal sealed class OzM : OzV
    {
        protected internal OzM(OGV connection) : base(BuildQuery(connection), connection)
        {
        }

        private static string BuildQuery(OGV connection)
        {
            OKc query = new OKc("SELECT ");
            query.NH("current_database() AS catalog_name,\n");
            query.NH("n.nspname AS schema_name\n");
            query.NH("FROM pg_catalog.pg_namespace n\n");
            query.NH("WHERE ");
            query = u(query, "n.nspname", connection.eS());
            string[] oids = connection.eU();
            // The namespace OID filter is added only when the connection's eU list has entries.
            if (oids != null && oids.Length > 0)
            {
                f(query, "n.oid");
            }
            string[] includedSchemas = connection.eo();
            if (includedSchemas != null)
            {
                B(query.NH(" AND "), "n.", includedSchemas, true);
            }
            string[] excludedSchemas = connection.eS();
            if (excludedSchemas != null)
            {
                B(query.NH(" AND "), "n.", excludedSchemas, false);
            }
            string sql = query.ToString();
            return (sql);
        }

        public TOK[] f()
        {
            FJ(-1);
            JMJ<TOK> schemas = new JMJ<TOK>();
            while (Jv())
            {
                // Indexes 0 and 1 follow the two columns of the SELECT.
                string catalog = (string)(d(0));
                string schema = (string)(d(1));
                TOK item = new TOK(catalog, schema, null);
                schemas.Add(item);
            };
            TOK[] result = schemas.W();
            return (result);
        }

    }
}
