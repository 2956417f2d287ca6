/*
 * Lists the account's databases as schema rows. It sends a GET on /dbs, collects the rows handed
 * to rz, and then emits one row per database, with its id as the schema name and its _rid as
 * OTHER:SCHEMARID, which SlB reads later.
 */
using System;

namespace ehp200V
{
	internal class SlQ : Sda, Bx, aM
    {
        private gYp<gfd> databases = new gYp<gfd>();

        public void rn(gMn engine)
        {
            B(engine);
            // The resource link is empty because the database list sits at the account root.
            string token = U("GET", "", "dbs");
            S.yT("token", token);
            S.yT("x-ms-date", csn);
            S.yT("repeatelementxpath", "/json/Databases");
            S.yT("requesttype", "GET");
            S.yT("url", cso + "/dbs");
            g.dW(new Sla(), S, this);
            foreach (gfd database in databases)
            {
                g.PC("BaseCatalogName", s.dy());
                g.PC("BaseSchemaName", database.HX("id"));
                g.PC("OTHER:SCHEMARID", database.HX("_rid"));
                g.My();
            }
        }

        public void rz(gfd row)
        {
            databases.Add(row);
        }

        public string rl()
        {
            String rval = default(String);
            return rval;
        }
    }
}
