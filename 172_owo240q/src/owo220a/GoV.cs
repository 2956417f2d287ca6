/*
 * Lists views. It resolves a catalog and a schema, writes them to V with objecttype "view", and
 * runs a GjN handler whose rows come back through PA. Each name falls back from the request value
 * to the connection's "database" or "schema" setting, then to the session value. PA copies each
 * inner row's columns and a clone of its values into a new outer row.
 */
using System;
namespace owo220a
{
    /* GoV is an action handler that lists views. */
    internal class GoV : GpY, mI, CB
    {
        public string PB()
        {
            string v = null;
            return v;
        }

        /// <summary>
        /// Ad errors pass through unchanged. Any other exception is wrapped in an Ad that keeps the
        /// original as its inner exception.
        /// </summary>
        public void cS(VTd context)
        {
            base.D(context); // Check mandatory properties
            try
            {
                this.ListViews();
            }
            catch (Ad re)
            {
                throw re;
            }
            catch (Exception e)
            {
                throw new Ad("CoreException", IF.nW(e), e);
            }
        }

        // Handle specific ODBC output row
        public void PA(VWX context)
        {
            VWX c = J.Em();
            c.HQ(true);
            c.Hl(context.Ed());
            c.HS((VCG)context.ER().Clone()); // shallow-copy
            J.Ef();
        }

        private void ListViews()
        {
            string database = J.HY("CatalogName");
            if (IF.Uq(database))
            {
                database = this.V.HH("database");
                if (IF.Uq(database))
                    database = this.V.HH("_persist_sessiondatabase");
            }
            string schema = J.HY("SchemaName");
            if (IF.Uq(schema))
            {
                schema = this.V.HH("schema");
                if (IF.Uq(schema))
                    schema = this.V.HH("_persist_sessionschema");
            }
            this.V.nT("objecttype", "view");
            if (!IF.Uq(schema))
                this.V.nT("SchemaName", schema);
            if (!IF.Uq(database))
                this.V.nT("CatalogName", database);
            // Unlike catalog and schema, TableName is written with no check and no fallback.
            this.V.nT("TableName", J.HY("TableName"));
            J.fY(new GjN(), this.V, this); // GjN = action handler for standard row.
        }
    }
} /* End of action handler. */
