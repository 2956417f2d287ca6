/*
 * Runs a query against a provider that is either supplied through P or opened in YQ. It plugs into
 * the SWl pipeline by overriding the validation, setup, execution, result and close steps. When
 * the statement's P() clause is an etF, the query is rewritten and the function columns named in e
 * are replaced by their column arguments. The limit and flag from cacheOptions and the schema are
 * then applied, and evh runs the raw rows back through SWC-built evaluators. Otherwise the
 * statement goes straight to the provider, and column metadata per table is fetched once and kept
 * for the life of the instance.
 */
using EvdeFen.Raldebex.SDK.CSV;
using EvdeFen.Raldebex.SDK.Core;
using System;

namespace rvp220H {
    internal class SWe : SWl{
        /// <summary>
        /// Read from the connection in YQ; its fet and U values are the limit and flag given to
        /// ApplyCacheOptions.
        /// </summary>
        private Cav cacheOptions;

        /// <summary>
        /// Opened by YQ only when no external provider was set; YM calls aj on it and clears it,
        /// while an external provider is never closed here.
        /// </summary>
        private ShY cacheProvider;

        private ShY externalProvider;

        private etC rewritten;

        /// <summary>
        /// Maps lower-cased table names to column info; it is filled by the first Xv() call and
        /// reused afterwards, even when it came back empty.
        /// </summary>
        private Cdl<string, eld> cachedColumns;

        internal static readonly SWX I = new SWa();

        /// <summary>
        /// Function names that select the post-processing path; StripFunctionColumns and SWC both
        /// match call names against every entry with ShP.yW.
        /// </summary>
        public static readonly string[] e = new string[]{"JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR"};

        public SWe() {
        }

        /// <summary>
        /// Setting a provider before the first execution stops YQ from opening its own, and
        /// Provider() then prefers this one.
        /// </summary>
        public void P(ShY provider) {
            this.externalProvider = provider;
        }

        /// <summary>
        /// Releases the provider this class opened before base.YM releases the prepared statement
        /// M.
        /// </summary>
        public override void YM(){
            if (this.cacheProvider != null) {
                this.cacheProvider.aj();
            }
            this.cacheProvider = null;
            base.YM();
        }

        /// <summary>
        /// Tables come from etZ.W over the statement's D() part, and a missing catalog or schema
        /// falls back to the connection's jl() or jd() before LO is asked for the columns. Tables
        /// for which LO returns null or an empty array are left out, so the map can be empty.
        /// </summary>
        protected internal override Cdl<string, eld> Xv(){
            Cdl<string, eld> columns;
            if (this.cachedColumns == null) {
                columns = new Cdl<string, eld>();
                eYZ<etK> tables = etZ.W(base.k.D());
                eQS<etK> enumerator = tables.l();
                // If LO throws, the finally block still disposes the enumerator, nothing is stored
                // in cachedColumns, and the next call tries again.
                try {
                    while (enumerator.MoveNext()) {
                        etK table = enumerator.get_Current();
                        string catalog = table.u();
                        string schema = table.n();
                        string name = table.D();
                        if (catalog == null) {
                            catalog = this.efe.jl();
                        }
                        if (schema == null) {
                            schema = this.efe.jd();
                        }
                        CSe[] columnInfo = this.Provider().LO(catalog, schema, name);
                        if (columnInfo != null && columnInfo.Length > 0) {
                            columns.pZ(table.D().ToLower(), new eld(columnInfo));
                        }
                    }
                }
                finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                this.cachedColumns = columns;
            }
            Cdl<string, eld> result = this.cachedColumns;
            return result;
        }

        protected internal override void Yj(){
            base.Yj();
            // With w set, which the SWl constructor does, the connection must report eSX.C through
            // Yx or the statement is refused.
            if (this.w && !this.efe.Yx(eSX.C)) {
                throw MessageFormatter.u("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"CACHE QUERY"});
            }
            if (base.k == null) {
                throw MessageFormatter.u("ExecutionException", "Invalid query [{0}].", new object[]{"<NULL>"});
            }
            // A statement of kind (eub)1 must have a D() part.
            if (base.k.W() == (eub)1 && base.k.D() == null) {
                throw MessageFormatter.u("ExecutionException", "Invalid query [{0}].", new object[]{base.k.b()});
            }
        }

        protected internal override void YQ(){
            // This replaces the base YQ entirely, so the base parameter binding through hS and the
            // Ys rewrites do not run for this class.
            this.cacheOptions = this.efe.od();
            // YQ runs on every Xv until a statement is prepared, but this check keeps a single
            // opened provider per instance.
            if (this.externalProvider == null && this.cacheProvider == null) {
                this.cacheProvider = this.efe.wp(true);
                this.cacheProvider.aR();
            }
        }

        protected internal override SdX YZ()
        {
            SdX result;
            // Only statements whose P() clause is an etF take the function path.
            if (base.k.P() is etF) {
                result = this.ExecuteWithFunctions();
            }
            else {
                result = this.ExecuteDirect();
            }
            return result;
        }

        protected internal override SdX XL(SdX result)
        {
            // The base may wrap the result for tracking; statistics are then recorded against that
            // wrapped result together with the target table from hm.
            result = base.XL(result);
            ebC statistics = this.efe.hd();
            statistics.J(this.hm(), base.k, result);
            SdX wrapped = result;
            return wrapped;
        }

        private SdX ExecuteDirect()
        {
            // Assigning M means later Xv calls see a prepared statement and skip Yj, YR and YQ.
            this.M = this.Provider().ch(new CeX(base.k, this.E, null, null));
            SdX result = this.Provider().LE(this.M, base.G, this.efh);
            return result;
        }

        private SdX ExecuteWithFunctions()
        {
            // Fills cachedColumns; with no tables holding columns the rewrite has nothing to
            // resolve against, so execution stops with an error.
            this.Xv();
            if (this.cachedColumns == null || this.cachedColumns.r() == 0) {
                throw MessageFormatter.u("ExecutionException", "Unable to get schema.", new object[]{});
            }
            // The rewritten statement is kept in a field because the metadata lookup and the
            // column mapping below both read its select list.
            this.rewritten = SoP.F(base.k, this.cachedColumns, null);
            this.XU(this.rewritten);
            // The provider only ever receives the stripped copy, while the rewritten statement
            // keeps the function calls for evaluation afterwards.
            etC stripped = SWe.StripFunctionColumns(this.rewritten);
            etC cacheQuery = (etC)stripped.BL();
            cacheQuery = SWe.ApplyCacheOptions(cacheQuery, this.cacheOptions.fet, this.cacheOptions.U);
            cacheQuery = SWe.ApplySchema(cacheQuery, this.efe.jd());
            // The cache query is always prepared with mode 1, unlike ExecuteDirect, which passes
            // E.
            this.M = this.Provider().ch(new CeX(cacheQuery, 1, null, null));
            SdX rawResult = this.Provider().LE(this.M, base.G, this.efh);
            CSe[] columns = null;
            // Column metadata is best effort: any failure leaves columns null, and SWP is given
            // null.
            try {
                eKl info = new eKl(this.efe, this.rewritten.D());
                columns = (CSe[])info.u().y(typeof(CSe));
            }
            catch (Exception) {
            }
            SWC builder = new SWC();
            // SWP receives both select lists, the metadata and the raw result's cZ(); evh then
            // applies the SWC builder to the raw rows over the rewritten select list.
            SWP mapper = new SWP(this.rewritten.D().Bf(), stripped.D().Bf(), columns, rawResult.cZ());
            SdX result = new evh(this.efe, rawResult).P(builder, (SrK)mapper, this.rewritten.D(), true).P();
            return result;
        }

        private ShY Provider()
        {
            // An external provider takes priority; with none set and before YQ has run, this
            // returns null.
            ShY provider = ((this.externalProvider == null) ? this.cacheProvider : this.externalProvider);
            return provider;
        }

        /// <summary>
        /// Example: a list of a, JSON_SUM(b) becomes a, b when b is an eQI. Arguments that are not
        /// eQI are dropped, while other functions and plain columns stay. No duplicate check is
        /// made, so a column used both plainly and as an argument appears twice.
        /// </summary>
        private static etC StripFunctionColumns(etC statement)
        {
            eYZ<eQI> columns = new eYZ<eQI>();
            eQS<eQI> enumerator = statement.D().Bf().l();
            try {
                while (enumerator.MoveNext()) {
                    eQI column = enumerator.get_Current();
                    if (column is eQW) {
                        eQW function = (eQW)column;
                        string functionName = function.F();
                        eYZ<eQC> arguments = function.I();
                        bool keep = true;
                        for (int index = 0; index < SWe.e.Length; ++index) {
                            if (ShP.yW(SWe.e[index], functionName)) {
                                eQS<eQC> argumentEnumerator = arguments.l();
                                try {
                                    while (argumentEnumerator.MoveNext()) {
                                        eQC argument = argumentEnumerator.get_Current();
                                        if (argument is eQI) {
                                            columns.Add((eQI)argument);
                                        }
                                    }
                                }
                                finally {
                                    if (argumentEnumerator != null) {
                                        ((IDisposable)argumentEnumerator).Dispose();
                                    }
                                }
                                keep = false;
                            }
                        }
                        if (keep) {
                            columns.Add(column);
                        }
                    }
                    else {
                        columns.Add(column);
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // The new list goes onto a BL() copy so that the caller's statement keeps its function
            // columns.
            etC copy = (etC)statement.BL();
            copy.D().Gw(columns);
            etC result = copy;
            return result;
        }

        private static etC ApplyCacheOptions(etC statement, int limit, bool flag)
        {
            // Example: limit 0 with flag true returns the same statement untouched. Limit 50 or
            // flag false makes a copy and lets SWb apply the limit and the negated flag.
            if (limit > 0 || !flag) {
                statement = (etC)statement.BL();
                SWb modifier = new SWb();
                modifier.o(limit);
                modifier.H(!flag);
                modifier.hB(statement);
            }
            etC result = statement;
            return result;
        }

        private static etC ApplySchema(etC statement, string schema)
        {
            // Only a schema that ShP.wL does not reject leads to a copy rewritten by Clg;
            // otherwise the statement is returned as given.
            if (!ShP.wL(schema)) {
                statement = (etC)statement.BL();
                Clg rewriter = new Clg();
                rewriter.b(7);
                rewriter.n(null);
                rewriter.x(schema);
                rewriter.hB(statement);
            }
            return statement;
        }

    }

}
