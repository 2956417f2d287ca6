/*
 * Abstract base that picks, for each statement, one of several ways to produce a result. cI fixes
 * the mode in D before execution, unless u already set it, and cx reads it. cx builds a synthetic
 * or empty result when SU.W matches, writes through AUw when k is set, or returns wJ output for a
 * select with an empty F(). It rewrites the query against a cache when D is 2, and otherwise falls
 * back to gJ, which subclasses supply. s and o hand out the statement, passed through Ih.b when
 * its select part's j() is true, and the cache path relies on WarmCache running before its query.
 */
using System;

namespace dto200R
{
    internal abstract class Ame : kc
    {
        /// <summary>
        /// Fallback execution that cx returns directly when no special path applies; Amw implements
        /// it.
        /// </summary>
        protected internal abstract Tp gJ();

        #region 类方法

        /// <summary>
        /// Only a nonzero value survives cI, because cI chooses a mode only while D is still 0.
        /// </summary>
        public void u(int mode)
        {
            D = mode;
        }

        /// <summary>
        /// Checks run only when bit 2 of cf() is set: a null axy throws QI.j(240), and an axy whose
        /// j() is false throws QI.j(201). With the bit clear this does nothing.
        /// </summary>
        protected internal override void ck()
        {
            if ((this.cf() & 2) > 0)
            {
                if (axy == null)
                {
                    throw QI.j(240);
                }

                if (!axy.j())
                {
                    throw QI.j(201);
                }
            }
        }

        protected internal override void cS()
        {
            this.E();
        }

        /// <summary>
        /// Resolves D when it is 0: with ayb.oT() null and the "autocache" lookup on R true, D
        /// becomes 2; any other case gives 1. A D already set by u is left alone.
        /// </summary>
        protected internal override void cI()
        {
            if (0 == D)
            {
                if (ayb.oT() == null && R.AR("autocache", false))
                {
                    D = 2;
                }
                else
                {
                    D = 1;
                }
            }

            // The select columns are handed to AkB.C only when both the select part and its column
            // list exist.
            if (ayb.s() != null && ayb.s().TS() != null)
            {
                AkB.C(ayb.s().TS());
            }

            if (!ayf.M())
            {
                base.cI();
            }
        }

        /// <summary>
        /// Two branches return early (wJ and gJ); every other branch assigns result and returns it
        /// at the end.
        /// </summary>
        protected internal override Tp cx()
        {
            // This flag is reused below: the cache path is taken only when it is false.
            bool queryMatches = SU.W(this.Q);
            Tp result;

            if (queryMatches && !R.ml((ASv)122, false))
            {
                // A select whose F() is empty gets no query: every column must pass Afw.G, or an
                // exception saying the table name is missing is thrown before anything is built.
                if (ayb.s() != null && ayb.s().F().Equals(""))
                {
                    AOn<AgU> columns = ayb.s().TS();
                    Agl<AgU> enumerator = columns.V();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            AgU column = enumerator.Current;
                            if (!Afw.G(column))
                            {
                                throw xl.W("Core", xl.L("The table name is not specified.", new object[0]), new object[0]);
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }

                    // The empty result has zero columns and zero rows. AUJ projects ayb.i() over
                    // it with option 111 set to "Disable", and is prepared by L(false) and b()
                    // before being returned.
                    Tp emptyResult = new AUD(this.R, null).C(new AST[0], new mkp<mkw>()).L();
                    vw options = new vw(this.R, null, null, new AST[0]);
                    options.d((ASv)111, "Disable");
                    AUJ projection = new AUJ(this.R, ayb.i(), emptyResult);
                    projection.P(new nx(emptyResult.Yc()));
                    projection.C(options);
                    projection.L(false);
                    projection.b();
                    result = projection;
                }
                else
                {
                    // Each select column of the possibly rewritten statement is visited by AcA
                    // into a collector seeded with Tx(), and the collected rows become the result.
                    AfA statement = this.s();
                    AUQ collector = new AUQ();
                    collector.Oz(statement.i().Tx());
                    AOn<AgU> columns = statement.i().TS();
                    AcA visitor = new AcA(this.R, statement.i());
                    for (int index = 0; index < columns.G(); index++)
                    {
                        visitor.C(columns.F(index), collector);
                    }

                    result = new AUD(this.R, null).P(collector.b(), null, ayc);
                }
            }
            else
            {
                if (k)
                {
                    AfA statement = this.s();
                    AUw writer = new AUw(this.R, statement.i(), new Acm<mQe>());
                    writer.gA(this.e);
                    result = new AUD(R, writer).o(new hA(), statement.i(), true).L();
                }
                else
                {
                    // This matches the case where Amw.ch returns false, so a table-less select is
                    // answered by wJ without running a query.
                    if (!ayf.M() && !R.ml((ASv)120, false) && ayb.s() != null && ayb.s().F().Equals(""))
                    {
                        return new wJ(R, null).N(ayb);
                    }
                    else
                    {
                        // Cache path: needs D equal to 2 and a statement that did not match SU.W.
                        if (!queryMatches && 2 == D)
                        {
                            AOn<AfI> tables = Afw.N(this.ayb.i());
                            // The table load must run before cacheQuery executes, so the tables
                            // are loaded first.
                            this.WarmCache(tables);
                            kO cacheQuery = new kO();
                            AfA cacheStatement = AfA.o(this.ayb.N());
                            Ape identifierRules = Ape.C(this.R.Uk(), null, null);
                            int tableCount = tables.G();
                            mmc<string, string> aliases = new mmc<string, string>();
                            mmc<string, AST> aliasedColumns = new mmc<string, AST>();
                            AkY columnMap = new AkY();
                            // For each column of each table, kk.u makes an alias under the
                            // identifier rules. The alias is stored under a key built from
                            // "table[column]" via Bn.yT and mapped back to its column, and
                            // columnMap records the column and its alias. For example, table "T"
                            // with column "Id" gives the key from "T[Id]".
                            for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
                            {
                                AfI table = tables.F(tableIndex);
                                Sn tableColumns = IT.V(this.R, table.M(), table.q(), table.H());
                                int columnCount = tableColumns.P();
                                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                                {
                                    AST column = tableColumns.i(columnIndex);
                                    string alias = kk.u(aliases, table, column.a(), identifierRules.E, !identifierRules.O);
                                    string key = Bn.yT(string.Concat(table.b(), "[", column.a(), "]"));
                                    aliases.W(key, alias);
                                    aliasedColumns.W(alias, column);
                                    columnMap.P(table.M(), table.q(), table.H(), column.a());
                                    columnMap.V(table.M(), table.q(), table.H(), column.a(), alias);
                                }
                            }

                            // columnMap and then AkU in mode 1 rewrite cacheStatement before it is
                            // handed to cacheQuery.
                            columnMap.C(cacheStatement);
                            AkU rewriter = new AkU();
                            rewriter.i(1);
                            rewriter.C(cacheStatement);
                            cacheQuery.r(axy);
                            cacheQuery.Ye(cacheStatement);
                            cacheQuery.E(1);
                            cacheQuery.cT();
                            cacheQuery.o(this.R.Ug(false));
                            Tp cacheResult = cacheQuery.YD(axx);
                            AST[] cacheColumns = cacheResult.Yc();
                            AST[] resultColumns = new AST[cacheColumns.Length];
                            AfA source = this.ayb;
                            // The same Ih.b rewrite as in o is applied, so select columns line up
                            // with what was executed.
                            if (ayb.s() != null && ayb.s().j())
                            {
                                source = Ih.b(ayb, this);
                            }

                            AOn<AgU> selectColumns = source.i().TS();
                            // Columns are paired by position: cache column i is described by
                            // select column i, so the select list needs at least as many entries
                            // as the cache result.
                            for (int index = 0; index < cacheColumns.Length; index++)
                            {
                                AgU selectColumn = selectColumns.F(index);
                                AST cacheColumn = cacheColumns[index];
                                // Without an original column, the label and cache column metadata
                                // are kept with no table. With one, the table comes from TJ().r()
                                // when the select column names it, else from the original X(). In
                                // both cases the label is y() when fm() is true, else F().
                                AST original = aliasedColumns.E(cacheColumn.a());
                                string label;
                                if (original == null)
                                {
                                    label = selectColumn.fm() ? selectColumn.y() : selectColumn.F();
                                    resultColumns[index] = ASz.K(index, null, null, selectColumn.F(), label, cacheColumn);
                                }
                                else
                                {
                                    label = selectColumn.fm() ? selectColumn.y() : selectColumn.F();
                                    string tableName = selectColumn.TJ() == null ? original.X() : selectColumn.TJ().r();
                                    resultColumns[index] = ASz.K(index, original.X(), tableName, selectColumn.F(), label, original);
                                }
                            }

                            // AUn serves the cache rows under the relabelled column descriptions.
                            AUn cachedResult = new AUn(this.R, cacheResult, resultColumns);
                            result = cachedResult;
                        }
                        else
                        {
                            return this.gJ();
                        }
                    }
                }
            }

            return result;
        }

        public override void Yp(AfA g)
        {
            base.Yp(g);
        }

        /// <summary>
        /// Builds a select from a from-clause listing all tables and runs it through AUv. The
        /// "CacheTolerance" lookup defaults to 600, blank bpk and F on Q are filled from R.UQ(),
        /// and execution uses an empty Avc with its result discarded.
        /// </summary>
        private void WarmCache(AOn<AfI> tables)
        {
            AOD builder = AOD.s();
            AfB from = new AfB(null);
            from.o(tables);
            builder.j(from);
            AUv cacheLoader = new AUv(false);
            cacheLoader.r(this.axy);
            cacheLoader.Ye(AfA.o(builder.X()));
            cacheLoader.E(1);
            cacheLoader.cT();
            cacheLoader.G = this.R.AJ("CacheTolerance", 600);
            if (cacheLoader.Q != null && Bn.yM(cacheLoader.Q.bpk))
            {
                cacheLoader.Q.bpk = this.R.UQ().K();
            }

            if (cacheLoader.Q != null && Bn.yM(cacheLoader.Q.F))
            {
                cacheLoader.Q.F = this.R.UQ().o();
            }

            cacheLoader.YD(new Avc());
        }

        /// <summary>
        /// Same as o(null).
        /// </summary>
        protected internal AfA s()
        {
            AfA statement = this.o(null);
            return statement;
        }

        /// <summary>
        /// cD runs before the statement is read. The Ih.b rewrite is returned without replacing
        /// ayb.
        /// </summary>
        protected internal AfA o(string name)
        {
            this.cD();
            AfA statement = this.ayb;
            if (ayb.s() != null && ayb.s().j())
            {
                statement = Ih.b(ayb, this);
            }

            AfA result = statement;
            return result;
        }

        #endregion

        #region 类字段

        /// <summary>
        /// Mode: 0 means not chosen yet, and cI picks 1 or 2. Only 2 enables the cache path in cx.
        /// </summary>
        protected internal int D = 0;

        #endregion
    }
}
