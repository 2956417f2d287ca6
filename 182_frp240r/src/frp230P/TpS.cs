/*
 * Lists the schemas of the current database as catalog/schema pairs. The query is built once from
 * the connection's settings, and r reads each row into an Iyo item.
 */
using System.Data.Common;

namespace frp230P
{
    internal sealed class TpS : Tpd
    {
        protected internal TpS(TSN connection) : base(BuildQuery(connection), connection)
        {
        }

        private static string BuildQuery(TSN connection)
        {
            TTK query = new TTK("SELECT ");
            query.tA("current_database() AS catalog_name,\n");
            query.tA("n.nspname AS schema_name\n");
            query.tA("FROM pg_catalog.pg_namespace n\n");
            query.tA("WHERE ");
            // The Tpd.r condition always opens the WHERE clause, so the include and exclude
            // conditions below are appended after " AND ".
            query = Tpd.r(query, "n.nspname");
            string[] oids = connection.Sn();
            // The oid condition is added only when the connection reports at least one oid; a null
            // or empty array adds nothing.
            if (oids != null && oids.Length > 0)
            {
                Tpd.o(query, "n.oid");
            }

            string[] included = connection.Sz();
            if (included != null)
            {
                // Both lists go through Tpd.X with the "n." prefix, the include list with true and
                // the exclude list with false; a null list adds no condition.
                Tpd.X(query.tA(" AND "), "n.", included, true);
            }

            string[] excluded = connection.Iw();
            if (excluded != null)
            {
                Tpd.X(query.tA(" AND "), "n.", excluded, false);
            }

            string result = query.ToString();
            return result;
        }

        public Iyo[] r()
        {
            HK(-1);
            xdq<Iyo> schemas = new xdq<Iyo>();
            while (Hj())
            {
                string catalog = (string)e(0);
                string schema = (string)e(1);
                // The third field is always null here.
                Iyo item = new Iyo(catalog, schema, null);
                schemas.Add(item);
            }

            Iyo[] result = schemas.X();
            return result;
        }
    }
}
