/*
 * Samples documents from one collection to build a schema. It resolves the table, then pages
 * through GET /docs with continuation tokens until no token is left or csj documents have been
 * fetched. Each page runs through RunRequest, and each row goes to c, which widens csm when a row
 * has more columns and then passes the values on. F is called last, with the resolved name when
 * dZ.Ik matches it to the requested one, and with the requested name otherwise.
 */
using System;

namespace ehp200V
{
	internal class SlY : Sda, Bx
    {
        private int fetchedCount = 0;
        private int columnCount = 0;

        public void rn(gMn engine)
        {
            B(engine);
            string tableName;
            string requestedName;
            string resolvedName;
            string schemaName;
            requestedName = engine.Wu("tableName");
            resolvedName = v(requestedName);
            nvh table = TM.q(base.s, null, engine.Wu("schemaname"), resolvedName, false, false);
            T = table.VA("OTHER:PARTITIONPATH");
            Q = table.VA("OTHER:DBRID");
            tableName = table.I();
            // The schema setting wins; otherwise the engine's schemaname is used, and if that is
            // empty too, the table's own o().
            schemaName = dZ.rK(s.dd("schema")) ? g.Wu("schemaname") : s.dd("schema");
            if (dZ.rK(schemaName))
                schemaName = table.o();
            y = table.VA("id");
            string token = U("GET", y.ToLower(), "docs");
            Sla page = new Sla();
            do
            {
                // Every page after the first sends the token returned with the previous page.
                if (!dZ.rK(page.G()))
                    S.yT("x-ms-continuation", page.G());
                Oj(engine);
                S.yT("x-ms-max-item-count", dZ.rX(base.csj));
                S.yT("token", token);
                S.yT("x-ms-date", csn);
                S.yT("repeatelementxpath", "/json/Documents");
                S.yT("requesttype", "GET");
                S.yT("PushRawJsonValues", "true");
                S.yT("UseLowercaseKeys", "false");
                S.yT("url", cso + "/dbs/" + Q + "/colls/" + y + "/docs");
                csf.D(SKU.Json);
                nKT<gfd> rows = RunRequest(engine, page = new Sla(), S, s, csf);
                fetchedCount += rows.VW();
                gYa<gfd> iterator = rows.o();
                try
                {
                    while (iterator.MoveNext())
                    {
                        gfd row = iterator.get_Current();
                        c(row);
                    }
                }
                finally
                {
                    if (iterator != null)
                        ((IDisposable)iterator).Dispose();
                }
            } while (!dZ.rK(page.G()) && fetchedCount < base.csj);
            F(dZ.Ik(tableName, requestedName) ? tableName : requestedName, schemaName, false);
        }

        private nKT<gfd> RunRequest(gMn engine, Bx handler, gfd request, bx connection, SKx settings)
        {
            try
            {
                xB source = new SlC(engine, handler, request, settings);
                nSQ statement = new nSQ(connection, source);
                statement.yT();
                nKT<dB> errors = statement.h();
                // Only the first collected error is thrown. Other exceptions are wrapped as CQ
                // with code 500, while a CQ passes through unchanged.
                if (errors.VW() > 0)
                    throw errors.AP(0);
                else
                    return statement.yK();
            }
            catch (Exception ex)
            {
                if (ex is CQ)
                    throw (CQ)ex;
                else
                    throw new CQ("500", dZ.AE(ex));
            }
        }

        public void c(gfd row)
        {
            // csm is replaced only by a wider column set, so a later row with fewer columns keeps
            // the widest map seen so far.
            if (csm == null || columnCount < ((gYv)row.MH()).L())
            {
                csm = (gYv)row.MH();
                columnCount = this.csm.L();
            }
            c((gYl)row.MM(), null, csi);
        }

        public string rl()
        {
            String rval = default(String);
            return rval;
        }
    }
}
