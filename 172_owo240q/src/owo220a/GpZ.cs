/*
 * Lists procedures. It resolves catalog and schema from the request, then the connection settings,
 * then the session values. It writes them into V with objecttype "procedure" and the requested
 * ProcedureName, and runs a GjN handler. cS passes Ad errors through unchanged and wraps any other
 * exception.
 */
using System;
namespace owo220a
{
    /* GpZ is an action handler that lists procedures. */
    internal class GpZ : GpY, mI, CB
    {
        public string PB()
        {
            string a = null;
            return a;
        }

        public void cS(VTd a)
        {
            base.D(a); // Check mandatory properties
            try
            {
                ListProcedures(a);
            }
            catch (Ad e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new Ad("CoreException", IF.nW(e), e);
            }
        }

        /// <summary>
        /// Unlike the other listing handlers, PA takes no outer row and copies nothing from the
        /// inner row. It only calls J.Ef for each row it receives.
        /// </summary>
        public void PA(VWX a)
        {
            J.Ef();
        }

        private void ListProcedures(VTd a)
        {
            string database = a.HY("CatalogName");
            if (IF.Uq(database))
            {
                database = this.V.HH("database");
                if (IF.Uq(database))
                    database = this.V.HH("_persist_sessiondatabase");
            }
            string schema = a.HY("SchemaName");
            if (IF.Uq(schema))
            {
                schema = this.V.HH("schema");
                if (IF.Uq(schema))
                    schema = this.V.HH("_persist_sessionschema");
            }
            this.V.nT("objecttype", "procedure");
            if (!IF.Uq(schema))
                this.V.nT("SchemaName", schema);
            if (!IF.Uq(database))
                this.V.nT("CatalogName", database);
            this.V.nT("ProcedureName", a.HY("ProcedureName"));
            a.fY(new GjN(), this.V, this); // GjN = action handler for standard row.
        }
    }
} /* End of action handler. */
