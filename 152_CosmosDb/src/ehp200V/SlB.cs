/*
 * Lists the collections of one schema as table rows. It runs only when TM.rI accepts "TABLE" for
 * the engine and the schema is not "UserViews". The schema's RID comes from its OTHER:SCHEMARID
 * property. A GET on /dbs/{rid}/colls is then set up on S and run through g.dW, with this object
 * passed in. Rows handed to rz build up in collections, and rn emits one table row per collection
 * with its _rid, id and partition key paths.
 */
using System;

namespace ehp200V
{
	internal class SlB : Sda, Bx, aM
    {
        /// <summary>
        /// Filled only by rz and read by rn after g.dW returns.
        /// </summary>
        private nKT<gfd> collections = new nKT<gfd>();

        public void rn(gMn engine)
        {
            if (TM.rI(engine, "TABLE"))
            {
                B(engine);
                string schemaName = g.Wu("schemaname");
                nBW schema = TM.N(engine, s.dy(), schemaName);
                if (!dZ.Ik(schemaName, "UserViews"))
                {
                    string databaseRid;
                    if (schema != null)
                        databaseRid = schema.VA("OTHER:SCHEMARID");
                    else
                    {
                        // A missing schema fails here with code 500, before any URL is built from
                        // its RID.
                        throw SlI.U("500", "Schema '{0}' does not exist.", schemaName);
                    }
                    Oj(engine);
                    // The token is signed over the lowercased database RID with resource type
                    // "colls", while the URL keeps the RID as stored.
                    S.yT("token", U("GET", databaseRid.ToLower(), "colls"));
                    S.yT("x-ms-date", csn);
                    S.yT("repeatelementxpath", "/json/DocumentCollections");
                    S.yT("requesttype", "GET");
                    S.yT("url", cso + "/dbs/" + databaseRid + "/colls");
                    g.dW(new Sla(), S, this);
                    gYa<gfd> iterator = collections.o();
                    try
                    {
                        while (iterator.MoveNext())
                        {
                            gfd collection = iterator.get_Current();
                            g.PC("Id", collection.HX("_rid"));
                            g.PC("TableName", collection.HX("id"));
                            g.PC("BaseCatalogName", s.dy());
                            g.PC("BaseSchemaName", schemaName);
                            g.PC("TableType", "TABLE");
                            g.PC("OTHER:DBRID", databaseRid);
                            // SlY and SlM read this property back when they decide how to treat
                            // partitioning.
                            g.PC("OTHER:PARTITIONPATH", collection.HX("partitionKey.paths"));
                            g.My();
                        }
                    }
                    finally
                    {
                        if (iterator != null)
                            ((IDisposable)iterator).Dispose();
                    }
                }
            }
        }

        public void rz(gfd row)
        {
            collections.Add(row);
        }

        public string rl()
        {
            // default(String) is null, so rl always returns null.
            String rval = default(String);
            return rval;
        }
    }
}
