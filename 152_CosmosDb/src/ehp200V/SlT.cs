/*
 * Lists stored procedures for the configured schema, or for every schema from s.dn when no schema
 * setting is given. For each schema, LoadProcedures fetches its collections through SlB, then
 * requests each collection's /sprocs list. rz tags every returned row with the collection RID,
 * collection name and schema, which are held in fields while that request runs. rn then emits one
 * procedure row per collected item.
 */
using System;

namespace ehp200V
{
	internal class SlT : Sda, Bx, aM
    {
        private string collectionName;
        private string currentSchema;
        private gYp<gfd> procedures = new gYp<gfd>();

        public void rn(gMn engine)
        {
            B(engine);
            string schemaName = s.dd("schema");
            nBW[] schemas;
            if (!dZ.rK(schemaName))
            {
                LoadProcedures(engine, schemaName);
            }
            else
            {
                try
                {
                    schemas = s.dn("");
                    foreach (nBW schema in schemas)
                    {
                        schemaName = schema.I();
                        LoadProcedures(engine, schemaName);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while listing or loading the schemas becomes a CQ with code 500
                    // that keeps only the original message.
                    throw new CQ("500", ex.Message);
                }
            }
            foreach (gfd procedure in procedures)
            {
                // Prefixing the collection name keeps procedures with the same id in different
                // collections apart.
                engine.PC("ProcedureName", procedure.HX("collName") + "_" + procedure.HX("id"));
                engine.PC("Description", procedure.HX("body"));
                // The schema recorded on the row is the one the procedure came from.
                engine.PC("BaseSchemaName", procedure.HX("schemaName"));
                engine.PC("BaseCatalogName", s.dy());
                engine.PC("OTHER:SPRID", procedure.HX("_rid"));
                // Slf reads OTHER:SPRID and OTHER:SPCOL back when it describes the procedure's
                // parameters.
                engine.PC("OTHER:SPCOL", procedure.HX("collid"));
                engine.My();
            }
        }

        private void LoadProcedures(gMn engine, string schema)
        {
            gfd request = engine.MP();
            request.yT("schemaname", schema);
            gfd[] collections = engine.Pz(new SlB(), request);
            Oj(engine);
            string databaseRid = N(schema);
            currentSchema = schema;
            foreach (gfd collection in collections)
            {
                Oj(engine);
                // y and collectionName must be set before g.dW, because rz copies them onto every
                // row of this collection; the URL uses the same y.
                y = collection.HX("id");
                collectionName = collection.HX("tablename");
                S.yT("token", U("GET", y.ToLower(), "sprocs"));
                S.yT("x-ms-date", csn);
                S.yT("repeatelementxpath", "/json/StoredProcedures");
                S.yT("requesttype", "GET");
                S.yT("url", cso + "/dbs/" + databaseRid + "/colls/" + y + "/sprocs");
                g.dW(new Sla(), S, this);
            }
        }

        public void rz(gfd row)
        {
            row.yT("collid", y);
            row.yT("collName", collectionName);
            row.yT("schemaName", currentSchema);
            procedures.Add(row);
        }

        public string rl()
        {
            String rval = default(String);
            return rval;
        }
    }
}
