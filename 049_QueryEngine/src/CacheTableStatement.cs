/*
 * Runs a CACHE statement against the provider. ValidateStatement throws when D is set and j.xb
 * does not report the CacheOperation capability. Prepare rewrites query parameters into epo,
 * reprints the query text in the Sqlite dialect only when the rewriter changed something, and
 * computes ept before the base preparation. ExecuteQuery may first build the cache schema for ept,
 * then runs the query text through the provider and logs and rethrows any failure. Prepare has to
 * run before ExecuteQuery, because ExecuteQuery reads both epo and ept.
 */
namespace QueryEngine {
    using System;

    internal class CacheTableStatement : StatementBase {
        protected internal override void ValidateStatement() {
            base.ValidateStatement();
            if (this.D && !j.xb(CacheOperationFlags.CacheOperation)) {
                throw ErrorFactory.q("CacheTableStatement",
                    "The provider does not allow the \"{0}\" operation.",
                    new object[] { "CACHE" });
            }
        }

        protected internal override void Prepare() {
            // The collection is created only when it is absent, so values already in epo are kept
            // and the rewriter always gets a non-null target.
            if (epo == null) {
                epo = new DataValueCollection();
            }

            ParameterRewriter rewriter = new ParameterRewriter(j, epo);
            // F is replaced only when ProcessQuery returns true; otherwise the original query text
            // stays as it is.
            if (rewriter.ProcessQuery(F)) {
                FormulaPrinter printer = FormulaPrinter.B("Sqlite");
                F = SqlText.g(printer.MW(F.B()));
            }

            ept = this.a();
            base.Prepare();
        }

        protected internal override DbConnection2 ExecuteQuery() {
            BaseProvider provider = j.He(false);
            DbConnection2 result;

            // The schema step runs only when F.cT() returns a value, and it issues its own helper
            // statement before the main query.
            if (F.cT() != null) {
                CreateCacheSchema(provider, ept);
            }

            try {
                this.QueryHandle = provider.Pj(new SessionContext(F, epr, null, null));
                result = provider.yj(this.QueryHandle, epo, G);
            } catch (Exception ex) {
                j.Tl("Executed query: " + F.g() + ". ", 0, "EXEC", "Orignl");
                j.Tl("Cache failed: " + StringUtil.vb(ex) + ".", 0, "META", "Cache ");
                throw ErrorFactory3.W(ex);
            }

            return result;
        }

        private void CreateCacheSchema(BaseProvider provider, QueryField table) {
            if (TableHelper.TableExists(provider, table)) {
                // The table name is wrapped in square brackets after QuoteIdentifier doubles any
                // closing bracket, so a]b becomes [a]]b].
                string sql = "CACHE SCHEMA ONLY SELECT * FROM [" +
                    QuoteIdentifier(table.GetColumnName()) + "]";
                DbConnection2 reader = null;
                StatementBase statement = new CommandFactory().VV(j, 1, sql);

                try {
                    reader = statement.oF(null);
                    reader.HH();
                } finally {
                    if (reader != null) {
                        reader.HH();
                    }

                    if (statement != null) {
                        statement.mT();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null name; otherwise every "]" is doubled so it cannot end the
        /// bracketed identifier early.
        /// </summary>
        private static string QuoteIdentifier(string name) {
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}
