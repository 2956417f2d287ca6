/*
 * Answers a table-listing request in one of two ways, chosen by the "@x-http-method" value. For
 * "get", it resolves catalog and schema with the same request, connection and session fallbacks as
 * the other handlers. It then runs GjN once per requested table type and forwards each row through
 * PA. Any other method sets queryMode, turns the request's query into SQL text with GLL and XLC,
 * and runs it through GjL. Warnings gathered while building that SQL are logged at level 2.
 */
using System;
namespace owo220a
{
    /* GoX is an action handler for the ODBC function SQLTables. */
    internal class GoX : GpY, mI, CB
    {
        /// <summary>
        /// PA reads this to decide whether to forward inner rows. Run sets it before RunQuery, so
        /// rows coming back from GjL are not copied out. Nothing here resets it.
        /// </summary>
        private bool queryMode = false;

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
                this.Run();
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

        private void Run()
        {
            string httpMethod = J.HY("@x-http-method");
            if (IF.Uj(httpMethod, "get"))
            {
                this.ListTablesAndViews(J); // Looks for tables and views.
            }
            else
            { // Query returns its own result set.
                this.queryMode = true;
                this.RunQuery(J, httpMethod);
            }
        }

        private void ListTablesAndViews(VTd a)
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
            // With no TableType values, both tables and views are listed. Otherwise each value is
            // handled in order. A type given twice is listed twice, and values matching neither
            // TABLE nor VIEW produce nothing.
            int numTypes = this.V.HA("TableType");
            if (numTypes == 0)
            {
                this.ListTables(database, schema, a);
                this.ListViews(database, schema, a);
            }
            else
            {
                for (int i = 0; i < numTypes; i++)
                {
                    string type = this.V.nP("TableType", i);
                    if (IF.Uj(type, "TABLE"))
                        this.ListTables(database, schema, a);
                    else if (IF.Uj(type, "VIEW"))
                        this.ListViews(database, schema, a);
                }
            }
        }

        private void ListTables(string c, string s, VTd r)
        {
            this.V.nT("objecttype", "table");
            if (!IF.Uq(s))
                this.V.nT("SchemaName", s);
            if (!IF.Uq(c))
                this.V.nT("CatalogName", c);
            // TableName is read from V and written back under the same name, not taken from the
            // request as in GoV.
            this.V.nT("TableName", this.V.HH("TableName"));
            r.fY(new GjN(), this.V, this); // GjN = action handler for standard row.
        }

        private void ListViews(string c, string s, VTd r)
        {
            this.V.nT("objecttype", "view");
            if (!IF.Uq(s))
                this.V.nT("SchemaName", s);
            if (!IF.Uq(c))
                this.V.nT("CatalogName", c);
            this.V.nT("TableName", this.V.HH("TableName"));
            r.fY(new GjN(), this.V, this); // GjN = action handler for standard row.
        }

        private void RunQuery(VTd r, string m)
        {
            XjI query = (XjI) r.Hn("query");
            string result = this.BuildQueryText(m, query);
            this.V.nT("sqltext", IF.Ug(result, false));
            r.fY(new GjL(), this.V, this);
        }

        // Handle specific ODBC output row
        public void PA(VWX a)
        {
            // In query mode, rows from GjL are dropped here and no outer row is created.
            if (!this.queryMode)
            {
                VWX context = J.Em();
                context.HQ(true);
                context.Hl(a.Ed());
                context.HS((VCG)a.ER().Clone()); // shallow-copy
                J.Ef();
            }
        }

        private string BuildQueryText(string str, XjI query)
        {
            XLm stmt = null;
            // POST, DELETE and MERGE each pick a different statement from the query. Any other
            // method leaves stmt null, and null is still passed to jI.
            if (IF.Uj(str, "POST"))
            {
                stmt = query.s();
            }
            else if (IF.Uj(str, "DELETE"))
            {
                stmt = query.y();
            }
            else if (IF.Uj(str, "MERGE"))
            {
                stmt = query.at();
            }
            string ret = null;
            try
            {
                // steamer is passed to XLC.v and afterwards its I() list is read, so the logged
                // strings are the ones it holds after jI.
                GLL steamer = new GLL();
                XLC parser = XLC.v(steamer);
                parser.jv(GLU.cyf);
                ret = parser.jI(stmt);
                XEA<string> warnings = steamer.I();
                for (int i = 0; i < warnings.WQ(); i++)
                {
                    // The log is fetched again for each warning. If it is null, that warning is
                    // dropped; otherwise it is written at level 2 with a "[Warning] " prefix.
                    WQ log = cyq.fc();
                    if (log != null)
                    {
                        log.YW(2, "[Warning] ", warnings.nu(i));
                    }
                }
            }
            catch (Exception e)
            {
                throw new Ad("CoreException", IF.nW(e), e);
            }
            return ret;
        }
    }
} /* End of action handler. */
