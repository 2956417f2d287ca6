/*
 * Provides the base execution logic for query statements on top of OAe. XV and XS validate the
 * connection E and SELECT INTO use. XY picks the caching mode L and prepares P. XG then picks one
 * path to produce the result: stored-procedure or function-source handling when YF.r(W) holds, a
 * direct OGU run for function queries, a bxx path through OtM, an AutoCache path that copies each
 * referenced table with CacheTable and queries the copy, or the subclass's XK. The nested ne
 * visitor reports whether P touches the user-views schema, and a match turns the AutoCache path
 * off.
 */
using System;

using GARRALIO;
using GARRALIO.Expressions;
using GARRALIO.Expressions.Optimization;
using GARRALIO.Metadata;
using GARRALIO.Statements;

using GARRALIO.Core;

namespace fi240Q {
    internal abstract class Osj : OAe {
        /// <summary>
        /// Runs the statement the normal way; XG falls back to it when no other path applies.
        /// </summary>
        protected internal abstract PY XK();
        /// <summary>
        /// Sets L directly; a nonzero value set before XY is kept there instead of being chosen
        /// from settings.
        /// </summary>
        public void B(int mode) { L = mode; }

        protected internal override void XV() {
            // The checks apply only when bit 2 of XX() is set; E must then exist (error 240) and
            // E.C() must hold (error 201).
            bool ok = (XX() & 2) <= 0;
            if (!ok) {
                ok = !(E == null);
                if (!ok) {
                    throw sx.Q(240);
                }
                ok = E.C();
                if (!ok) {
                    throw sx.Q(201);
                }
            }
        }
        protected internal override void XS() {
            base.XS();
            bool ok = E.RX();
            if (!ok) {
                kV();
            }
            // When byd is set, a P whose g() is FBA.K is allowed only if E.du(LL.D) holds;
            // otherwise a SELECTINTO error is thrown.
            ok = !byd;
            if (!ok) {
                ok = P.g() != FBA.K || E.du(LL.D);
                if (!ok) {
                    throw j("SelectIntoStatement", "SELECTINTO");
                }
            }
        }
        protected internal override void XY() {
            // L stays as given when nonzero. Otherwise it becomes 2 (AutoCache) only when P.tF()
            // is null and the "autocache" setting is on, and 1 in every other case.
            bool ok = !(L == 0);
            if (!ok) {
                ok = P.tF() != null || !S.qc("autocache", false);
                if (!ok) {
                    L = 2;
                } else {
                    L = 1;
                }
            }

            // OWh runs only when P's source and its bX() list both exist.
            ok = ((P.I() == null) || (P.I().bX() == null));
            if (!ok) {
                new OWh().Wl(P);
            }

            // base.XY is skipped when bye.F() holds; OsV calls this method before its own metadata
            // work.
            ok = bye.F();
            if (!ok) {
                base.XY();
            }
        }
        protected internal override PY XG() {
            // The branch below runs only when useCache is true; otherwise control goes straight to
            // the choice between the function-query, bxx, AutoCache and XK paths.
            bool useCache = YF.r(W);
            PY result;
            OLd<OYZ> columns;
            OZW query;
            int index;
            bool ok = !useCache;
            if (!ok) {
                ok = !IsFunctionSource(P.I());
                if (!ok) {
                    // A function source named ExecSp per jF.on runs as a stored procedure; a null
                    // result falls through to the general paths below.
                    ok = P.I() == null || P.I().bf() == null || !jF.on("ExecSp", P.I().bf().u());
                    if (!ok) {
                        result = ExecuteStoredProcedure();
                        if (result != null) {
                            return result;
                        }
                    }
                } else {
                    ok = S.qW(FFe.cf, false);
                    if (!ok) {
                        // With FFe.cf off and a source whose Q() is empty, every selected column
                        // must pass FBG.iT. The result is then a column-less set wrapped in an OtY
                        // statement whose FFe.t setting is Disable.
                        ok = P.I() == null || !((OYN)P.I()).Q().Equals("");
                        if (!ok) {
                            columns = P.I().bX();
                            OLj<OYZ> enumerator = columns.n();
                            try {
                                while (enumerator.MoveNext()) {
                                    OYZ column = enumerator.Current;
                                    ok = FBG.iT(column);
                                    if (!ok) {
                                        throw xG.C("Core", xG.I("The table name is not specified."));
                                    }
                                }
                            } finally {
                                ok = enumerator == null;
                                if (!ok) {
                                    ((System.IDisposable)enumerator).Dispose();
                                }
                            }
                            PY empty = new OtM(S, null).r(new FFt[] { }, new htN<hts>()).j();
                            xC settings = new xC(S, null, new FFt[] { });
                            settings.B(FFe.t, "Disable");
                            OtY statement = new OtY(S, P.B(), empty);
                            statement.F(new OCW(empty.Wi()));
                            statement.h(settings);
                            statement.C(false);
                            statement.u();
                            return statement;
                        }
                        query = P;
                        // Otherwise each selected column is visited with the resolver, and the
                        // first error it records is thrown right after that column, so later
                        // columns are not visited.
                        ONI resolver = new ONI(S.qW(FFe.ch, false));
                        resolver.w(query.B().bt());
                        resolver.e(E.ND());
                        columns = query.B().bX();
                        OGC visitor = I(S, query.B());
                        index = 0;
                        while (index < columns.B()) {
                            visitor.L(columns.Q(index), resolver);
                            ok = resolver.w() == null;
                            if (!ok) {
                                throw resolver.w();
                            }
                            index++;
                        }
                        // Without K, the result is built over E from the resolver's columns; with
                        // K, OtM builds it from P, the resolver and K.
                        ok = !(K == null);
                        if (!ok) {
                            return new OtM(E, null).r(resolver.I().B(), new htN<hts>()).j();
                        }
                        return new OtM(S, null).B(P, resolver.I(), null, K);
                    }
                }
            }

            // A function query is run through a new OGU provider, and bxs keeps the prepared
            // request. IsFunctionQuery checks only P's direct bf().z(), while IsFunctionSource
            // follows nested tables.
            ok = bye.F() || !IsFunctionQuery(P);
            if (!ok) {
                OGU provider = new OGU(E, S.dE());
                bxs = provider.JZ(new Fhs(P, I(), null, null));
                result = provider.MU(bxs, bxr, r());
            } else {
                ok = !bxx;
                if (!ok) {
                    query = y();
                    Ote options = new Ote(S, query.B(), new OGI<hIA>());
                    options.Ub(bxy);
                    result = new OtM(S, options).D(new eG(), query.B(), true).j();
                } else {
                    // The schema name comes from E's UserViewsSchemaName, and UserViews is used
                    // when jF.oI reports true for that name.
                    string schema = E.dJ("UserViewsSchemaName");
                    ok = !jF.oI(schema);
                    if (!ok) {
                        schema = "UserViews";
                    }
                    ne finder = new ne(schema);
                    finder.Wl(P);
                    // AutoCache runs only when useCache is false, P references no table in that
                    // schema, and L is 2; otherwise XK runs.
                    ok = useCache || finder.C() || !(L == 2);
                    if (!ok) {
                        OLd<FBO> tables = FBG.iN(P.B());
                        // Each referenced table is cached first; any failure is rethrown with an
                        // AutoCache message that carries the original exception.
                        try {
                            index = 0;
                            while (index < tables.B()) {
                                CacheTable(tables.Q(index));
                                index++;
                            }
                        }
                        catch (System.Exception ex) {
                            throw xG.r("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", ex, jF.na(ex));
                        }
                        OAs cacheQuery = new OAs();
                        // The copy from P.bU() is rewritten so that each table column is read
                        // through its alias, while P itself stays untouched for the column mapping
                        // below.
                        OZW cacheStatement = (OZW)P.bU();
                        FGG naming = FGG.B(S.dU(), null, null);
                        int tableCount = tables.B();
                        FMP<string, string> aliases = new FMP<string, string>();
                        FMP<string, FFt> aliasColumns = new FMP<string, FFt>();
                        FOx renamer = new FOx();
                        index = 0;
                        while (index < tableCount) {
                            FBO table = tables.Q(index);
                            LK tableColumns = NB.T(S, table.e(), table.j(), table.u());
                            int columnCount = tableColumns.e();
                            int columnIndex = 0;
                            while (columnIndex < columnCount) {
                                FFt column = tableColumns.I(columnIndex);
                                // aliases maps table.h()[column] keys to aliases and is passed to
                                // OAx.I, so each new alias is chosen with the earlier ones in
                                // view; aliasColumns maps each alias back to its source column.
                                string alias = OAx.I(aliases, table, column.D(), naming.T, !naming.Y);
                                string key = jF.ts(table.h() + "[" + column.D() + "]");
                                aliases.T(key, alias);
                                aliasColumns.T(alias, column);
                                renamer.m(table.e(), table.j(), table.u(), column.D());
                                renamer.T(table.e(), table.j(), table.u(), column.D(), alias);
                                columnIndex++;
                            }
                            index++;
                        }
                        renamer.Wl(cacheStatement);
                        FFB binder = new FFB();
                        binder.n(1);
                        binder.Wl(cacheStatement);
                        cacheQuery.T(E);
                        cacheQuery.fS(cacheStatement);
                        cacheQuery.o(1);
                        cacheQuery.Xf();
                        cacheQuery.B(S.dl(false));
                        // The rewritten copy runs through OAs against E, with S.dl(false) and bxr.
                        result = cacheQuery.fV(bxr);
                        FFt[] cachedColumns = result.Wi();
                        FFt[] mapped = new FFt[cachedColumns.Length];
                        query = P;
                        // The select list comes from P, or from its Nh.s rewrite when the source's
                        // A() holds. It is matched to the cached columns by position, so it needs
                        // at least as many entries as the result has columns.
                        ok = P.I() == null || !P.I().A();
                        if (!ok) {
                            query = Nh.s(P, this);
                        }
                        columns = query.B().bX();
                        index = 0;
                        while (index < cachedColumns.Length) {
                            OYZ selected = columns.Q(index);
                            FFt cached = cachedColumns[index];
                            // A column whose name is a known alias is described by its original
                            // source column and table name; any other column keeps the cached one.
                            // The label is L() when k() holds, else C().
                            FFt source = aliasColumns.u(cached.D());
                            string label;
                            if (source == null) {
                                label = selected.k() ? selected.L() : selected.C();
                                mapped[index] = Fht.l(index, null, null, selected.C(), label, cached);
                            } else {
                                label = selected.k() ? selected.L() : selected.C();
                                string sourceName = selected.bR() == null ? source.Q() : selected.bR().D();
                                mapped[index] = Fht.l(index, source.Q(), sourceName, selected.C(), label, source);
                            }
                            index++;
                        }
                        OtL mappedResult = new OtL(S, result, mapped);
                        result = mappedResult;
                    } else {
                        result = XK();
                    }
                }
            }
            return result;
        }
        public override void fO(OZW statement) { base.fO(statement); }

        /// <summary>
        /// Copies one table through a single-source select that is built with OLF and run by ONK
        /// over E.
        /// </summary>
        private void CacheTable(FBO table) {
            OLF builder;
            builder = OLF.L();
            OZe source;
            source = new OZe(null);
            source.XW(table);
            builder.D(source);
            ONK cacheStatement;
            cacheStatement = new ONK(false);
            cacheStatement.T(E);
            cacheStatement.fS(OZW.y(builder.s()));
            cacheStatement.o(1);
            cacheStatement.Xf();
            // When E.L returns no entries for the table, W.a is set; the tolerance defaults to
            // 600, and blank G and p on W are filled from S.dl().
            FhP[] cached = E.L(table.e(), table.j(), table.u());
            bool ok;
            ok = cached.Length != 0 || cacheStatement.W == null;
            if (!ok) {
                cacheStatement.W.a = true;
            }
            cacheStatement.cah = S.qM("CacheTolerance", 600);
            ok = cacheStatement.W == null || !jF.oI(cacheStatement.W.G);
            if (!ok) {
                cacheStatement.W.G = S.dl().C();
            }
            ok = cacheStatement.W == null || !jF.oI(cacheStatement.W.p);
            if (!ok) {
                cacheStatement.W.p = S.dl().e();
            }
            cacheStatement.fV(new FhU());
        }

        protected internal OZW y() { OZW statement = h(null); return statement; }
        /// <summary>
        /// Calls XH first, then returns P itself, or its Nh.s rewrite when the source's A() holds.
        /// </summary>
        protected internal OZW h(string name) {
            XH();
            OZW statement = P;
            OZA source = P.I();
            if (source != null && source.A()) {
                statement = Nh.s(P, this);
            }
            return statement;

        }

        /// <summary>
        /// When P's source is a bf().z() table named ExecSp, K is set from its first parameter, and
        /// an empty parameter list throws. OGR.B then runs with E, P and the current K in every
        /// case.
        /// </summary>
        private PY ExecuteStoredProcedure() {
            OZA source;
            bool ok;
            if (P.I() != null) {
                source = P.I();
                ok = source.bf() != null && source.bf().z();
                if (ok) {
                    ok = jF.on("ExecSp", source.bf().u());
                    if (ok) {
                        OLd<OYx> parameters;
                        parameters = source.bf().B().L();
                        ok = parameters != null && parameters.B() > 0;
                        if (ok) {
                            K = OGR.Q(parameters.Q(0));
                        } else {
                            throw xG.C("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.");
                        }
                    }
                }
            }
            PY result;
            result = OGR.B(E, P, K);
            return result;


        }

        /// <summary>
        /// True when the source's table has z(); while table.T() holds, the check recurses into
        /// table.n(). A null source or table gives false.
        /// </summary>
        private static bool IsFunctionSource(OZA source) {
            FBO table;
            bool result;
            if (source != null) {
                table = source.bf();
                if (table != null) {
                    if (table.T()) {
                        result = IsFunctionSource(table.n());
                    } else if (table.z()) {
                        result = true;
                    } else {
                        result = false;
                    }
                } else return false;
            } else return false;

            return result;
        }

        private static bool IsFunctionQuery(OZW statement) {
            OZA source;
            FBO table;
            bool result;
            if (statement.I() != null) {
                source = statement.I();
                table = source.bf();
                if (table != null && table.z()) {
                    result = true;
                } else {
                    result = false;
                }
            } else return false;

            return result;
        }

        /// <summary>
        /// Caching mode: 0 until XY or B(int) sets it. A value of 2 allows the AutoCache path in
        /// XG, and any other value leaves XG on the remaining paths.
        /// </summary>
        protected internal int L = 0;
        protected Osj() { }

#region Query AutoCache
        /// <summary>
        /// Visitor that sets found once any visited table's j() matches the schema per jF.on. The
        /// flag stays set, and each table is still passed to the base WE.
        /// </summary>
        internal sealed class ne : PO {
            private bool found;
            private string schemaName;
                public ne(string schema) {
                    schemaName = schema;
                    found = false;
                }
                public bool C() { bool result = found; return result; }
                protected override FBO WE(FBO table) {
                    FBO result;
                    bool ok = !jF.on(table.j(), schemaName);
                    if (!ok) {
                        found = true;
                    }
                    result = base.WE(table);
                    return result;
                }

        }
#endregion Query AutoCache
    }
}
