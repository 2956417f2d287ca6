/*
 * Runs a statement either straight through a factory or as a meta query over the tables' column
 * schema, then passes the result to a cache object taken from the connection. eh overrides the
 * hooks that eV.Hv calls: yc to validate, yJ to set up a factory, yt to execute and Hk to
 * post-process. The factory set through E takes precedence over the one yJ creates, and yr
 * releases only the one yJ created. The meta-query path builds the column map in yP, strips listed
 * function calls with ExpandFunctionColumns, applies the limit and schema to a copy, and lets en
 * map the function calls when building the final result.
 */
using System;
using System.Windows.Forms;

namespace rxo220u {
    internal class eh : eV {

        /// <summary>
        /// Read from bew.Bs() in yJ. ExecuteMetaQuery takes the limit arguments from its bzs and n
        /// fields, so yJ must run before yt.
        /// </summary>
        private cJO                 cacheSettings;
        /// <summary>
        /// Created by yJ only when no factory exists, and released with sB in yr.
        /// </summary>
        private dd                  ownFactory;
        /// <summary>
        /// Set through E and preferred by Factory(). yr never releases it.
        /// </summary>
        private dd                  sharedFactory;
        private JMV                 metaQuery;
        /// <summary>
        /// Filled on the first call to yP and reused afterwards. yr does not reset it.
        /// </summary>
        private clp<string, OY>     schemaColumns;

		public eh() {
        }

        /// <summary>
        /// A factory set here before execution stops yJ from creating ownFactory.
        /// </summary>
        public void E(dd factory) {
            sharedFactory = factory;
        }

        public override void yr() {
            // Only the factory this statement created is released; base.yr then releases the
            // prepared object a.
            if (this.ownFactory != null) {
                this.ownFactory.sB();
            }
            this.ownFactory = null;
            base.yr();
        }

        protected internal override clp<string, OY> yP() {
            // The map is built once, so later calls return the same map.
            if (schemaColumns == null) {
                clp<string, OY> columns = new clp<string, OY>();
                // Tables are taken from the parsed part N.O() of the current command.
                Jhp<JMk> tables = Jtp.l(N.O());

                Jhl<JMk> iterator = tables.m();
                try {
                    while (iterator.MoveNext()) {
                        JMk table = iterator.Current;
                        string catalog = table.f();
                        string schema = table.A();
                        string name = table.G();
                        // A missing catalog or schema falls back to the connection values from
                        // bew.IT() and bew.Ks(). For example, a table with a null schema is looked
                        // up under bew.Ks().
                        if (catalog == null) {
                            catalog = bew.IT();
                        }
                        if (schema == null) {
                            schema = bew.Ks();
                        }
                        JOl[] columnInfo = Factory().X(catalog, schema, name);
                        // Tables with no column info are left out, so the map can be empty;
                        // ExecuteMetaQuery rejects an empty map.
                        if (columnInfo != null && columnInfo.Length > 0) {
                            columns.HJ(table.G().ToLower(), new OY(columnInfo));
                        }
                    }
                } finally {
                    if (iterator != null) {
                        iterator.Dispose();
                    }
                }
                
                // The field is assigned only after the whole loop succeeds. An exception leaves it
                // null, so the next call builds the map again.
                schemaColumns = columns;
            } 
            
            return schemaColumns;
        }

        protected internal override void yc() {
            base.yc();
            // bfb defaults to true in eV, so this check runs unless bfb was cleared; it throws
            // when bew.js(On.w) is false.
            if (this.bfb && !bew.js(On.w)) {
                throw GJ.b("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", "CACHE QUERY");
            } else if (N == null) {
                throw GJ.b("ExecutionException", "Invalid query [{0}].", "<NULL>");
            } else if (N.Y() == (Jtt)1 && N.O() == null) {
                throw GJ.b("ExecutionException", "Invalid query [{0}].", N.m());
            }
        }

        protected internal override void yJ() {
            cacheSettings = bew.Bs();
            // A second yJ call reuses the existing ownFactory, and sc runs only once, right after
            // creation.
            if (sharedFactory == null && ownFactory == null) {
                ownFactory = bew.DP(true);
                ownFactory.sc();
            }
        }

        protected internal override lO yt() {
            // The type of N.E() chooses the path: a JMR goes through the meta query, anything else
            // executes directly.
            if (N.E() is JMR) {
                return ExecuteMetaQuery();
            } else {
                return ExecuteDirect();
            }
        }

        protected internal override lO Hk(lO result) {
            // The result of base.Hk may be a wrapper, and that wrapper is what is handed on and
            // returned.
            result = base.Hk(result);
            JcQ cache = bew.IM();
            cache.h(this.BE(), this.N, result);
            return result;
		}

        private lO ExecuteDirect() {
            // Storing the prepared object in base.a makes later Hv calls skip yc, yF and yJ,
            // because Hv runs them only while a is null.
            base.a = this.Factory().sZ(new JGh(this.N, this.r, null, null));
            return this.Factory().sD(base.a, this.s, H);
        }

        /// <summary>
        /// Executes the query through a meta query built on the source schema.
        /// </summary>
        /// <returns></returns>
        private lO ExecuteMetaQuery() {
            // Called only to fill schemaColumns.
            yP();
            if (schemaColumns == null || schemaColumns.w() == 0) {
                throw GJ.b("ExecutionException", "Unable to get schema.");
            }

            /* build a query for the query (meta-queries) */
            metaQuery = It.h(N, schemaColumns, null);
            // HM runs metaQuery through the connection's translator before it is copied below.
            this.HM(metaQuery);
            
            // The expansion works on a copy, so metaQuery keeps its function columns for the
            // parser and the mapping below.
            JMV sourceQuery  = ExpandFunctionColumns(metaQuery);

            // A clone is taken so that the limit and schema do not change sourceQuery, whose
            // column list goes into the mapping.
            JMV limitedQuery  = (JMV)sourceQuery.oQ();
            // For example, with bzs 100 and n true, ApplyLimit returns a copy limited to 100.
            limitedQuery = ApplyLimit(limitedQuery, cacheSettings.bzs, cacheSettings.n);

            limitedQuery = ApplySchema(limitedQuery, bew.Ks());

            // Passes 1 in the slot where ExecuteDirect passes the timeout r.
            base.a = Factory().sZ(new JGh(limitedQuery, 1, null, null));

            lO source   = Factory().sD(base.a, this.s, H); /* source schema */

            JOl[] columns   = null;
            try {
                // Any exception while collecting JOl objects is caught and ignored, which leaves
                // columns null for et.
                JQp parser = new JQp((Xl)bew, metaQuery.O());
                object[] found = parser.S().A(typeof(JOl));
                if (found != null) {
                    columns = new JOl[found.Length];
                    for (int index = 0; index < found.Length; index++) {
                        columns[index] = (JOl)found[index];
                    }
                }
            } catch (Exception) {
            }

            en builder   = new en();
            // et receives the meta query's columns, the expanded source columns, the collected JOl
            // objects and source.DP().
            et mapping   = new et(metaQuery.O().oX(), sourceQuery.O().oX(), columns, source.DP());
            return new Jdf(bew, source).l(builder, mapping, metaQuery.O(), true).h();
        }

        private dd Factory() {
            return sharedFactory == null ? this.ownFactory : sharedFactory;
        }

        /// <summary>
        /// Replaces calls to the functions listed in R by their column arguments.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private static JMV ExpandFunctionColumns(JMV query) {
            // Builds the new column list in the original order.
            Jhp<JhX> columns = new Jhp<JhX>();

            Jhl<JhX> iterator = query.O().oX().m();
            try {
                while (iterator.MoveNext()) {
                    JhX column = iterator.Current; 
                    if (column is JnB) {
                        JnB   function = (JnB)column;
                        string      name = function.G();
                        Jhp<JhV>    arguments = function.n();
                        bool        keep = true;
                        for (int index = 0 ; index < R.Length ; index++) {
                            // A function whose name matches an entry of R is replaced by those of
                            // its arguments that are JhX. Other arguments are dropped, and the
                            // call itself is kept only if no entry matched.
                            if (pO.QN(R[index], name)) {

                                Jhl<JhV> argumentIterator = arguments.m();
                                try {
                                    while (argumentIterator.MoveNext()) {
                                       JhV argument = argumentIterator.Current; 
                                       if (argument is JhX) {
                                            columns.Add((JhX)argument);
                                       }
                                    }
                                } finally {
                                    if (argumentIterator != null) {
                                        argumentIterator.Dispose();
                                    }
                                }

                                keep = false;
                            }
                        }

                        if (keep) {
                            columns.Add(column);
                        }
                    } else {
                        columns.Add(column);
                    }
                }
            } finally {
                if (iterator != null) {
                    iterator.Dispose();
                }
            }

            // The replacement list is set on a copy, leaving the passed query unchanged.
            JMV copy = (JMV)query.oQ();
            copy.O().Ng(columns);

            return (copy);
        }

        /// <summary>
        /// Applies the limit clauses to a copy of the query.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private static JMV ApplyLimit(JMV query, int limit, bool enabled) {
            // A copy is limited when limit is positive or when enabled is false. For example,
            // limit 0 with enabled true returns the same instance untouched.
            if (limit > 0 || !enabled) {
                query = (JMV)query.oQ();
                eR limiter = new eR();
                limiter.w(limit);
                limiter.O(!enabled);
                limiter.Dy(query);
            }
            return query;
        }

        private static JMV ApplySchema(JMV query, string schema) {
            // When pO.YF(schema) is false, a copy is given a Jfk set up with 7, null and the
            // schema.
            if (!(pO.YF(schema))) {
                query = (JMV)query.oQ();
                Jfk qualifier = new Jfk();
                qualifier.d(7);
                qualifier.l(null);
                qualifier.n(schema);
                qualifier.Dy(query);
            }
            return query;
        }

        #region temp (Move)
        internal static readonly eI C = new ee();

        /// <summary>
        /// Both ExpandFunctionColumns and en.Ig read this list, so an entry added here affects
        /// both.
        /// </summary>
        public static readonly string[] R = new string[] { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR"};
        #endregion
    }

    internal sealed class en : MS {


        /// <summary>
        /// Jhu nodes produce no value.
        /// </summary>
        protected internal override Mn Ig(Jhu node) {
            Mn                      result = null;
            return result;
        }

        /// <summary>
        /// For a name in R, each argument is converted with IQ. JSON_EXTRACT, JSON_COUNT, JSON_SUM,
        /// JSON_MIN and JSON_MAX become a ZJ carrying the call's own name; the other R names become
        /// an eM carrying the spelling from R.
        /// </summary>
        protected internal override Mn Ig(JnB function) {
            string              name       = function.G();
            Jhp<JhV>            arguments  = function.n();
            for (int index = 0 ; index < eh.R.Length ; index++) {
                if (pO.QN(eh.R[index], name)) {
                    JQl<Mn>     values = new JQl<Mn>(arguments.w());
                    for (int argumentIndex = 0 ; argumentIndex < arguments.w() ; argumentIndex++) {
                        values.Add(this.IQ(arguments.w(argumentIndex)));
                    }
                    if (pO.QN("JSON_EXTRACT", name) || pO.QN("JSON_COUNT", name) || pO.QN("JSON_SUM", name) || pO.QN("JSON_MIN", name) || pO.QN("JSON_MAX", name)) {
                        return new ZJ(function, name, values);
                    } else {
                        return new eM(function, eh.R[index], values);
                    }
                }
            }
            // Functions not in R get an HX placeholder instead of null.
            return new HX();
        }

        internal sealed class HX : eM {
            public HX() : base(null, null, null) {
            }

            /// <summary>
            /// Always returns a tR built from "Dummy" and three zeros.
            /// </summary>
            public override tI Hs(Of b) {
                tI                      c = new tR("Dummy", 0, 0, 0);
                return c;
            }
        }
    }
}
