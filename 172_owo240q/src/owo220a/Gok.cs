using System;
namespace owo220a
{
    /* Gok is an action handler for the ODBC function SQLSchemas. */
    internal class Gok : GpY, mI, CB
    {
        public string PB()
        {
            string a = null;
            return a;
        }

        public void cS(VTd a)
        {
            this.D(a); // Check mandatory properties
            try
            {
                this.ListSchemas();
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

        // Handle specific ODBC output row
        public void PA(VWX a)
        {
            // Forwards each schema row as a shallow copy of the inner row's columns and values.
            VWX context = J.Em();
            context.HQ(true);
            context.Hl(a.Ed());
            context.HS((VCG)a.ER().Clone()); // shallow-copy
            this.J.Ef();
        }

        private void ListSchemas()
        {
            this.V.nT("objecttype", "schema");
            // The catalog falls back to the connection's database, then to the database saved from
            // the session.
            string c = J.HY("CatalogName");
            if (IF.Uq(c))
            {
                c = this.V.HH("database");
                if (IF.Uq(c))
                    c = this.V.HH("_persist_sessiondatabase");
            }
            if (!IF.Uq(c))
                this.V.nT("CatalogName", c);
            J.fY(new GjN(), this.V, this); // GjN = action handler for standard row.
        }
    }
} /* End of action handler. */
