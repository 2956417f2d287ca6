/*
 * Rewrites a select whose columns carry OVER clauses into a plain select joined to one derived
 * table per window column, or returns null when the query shape is not handled. Rv first collects
 * the window columns, rejects GROUP BY, then for each window column builds a cloned select over
 * its PARTITION BY expressions and swaps the window column for a reference into that derived
 * table. The derived tables are chained onto the original FROM list through nested era joins, and
 * the rewritten clone gets the new columns and FROM.
 */
namespace rvp220H
{
    internal sealed class Crt : Crg
    {
        public Crt(SYn context, SWX settings) : base(context, settings)
        {
        }

        protected override etb Rv(SYn context)
        {
            // Only etF queries are rewritten; any other query yields null.
            etb query = context.wc().o().P();
            if (!(query is etF))
            {
                return null;
            }

            etF select = (etF)query;
            eYZ<eQI> columns = select.Bf();
            eKe<eQW> windowColumns = null;
            eQS<eQI> columnEnumerator = columns.l();
            try
            {
                while (columnEnumerator.MoveNext())
                {
                    eQI column = columnEnumerator.Current;
                    if (column is eQW)
                    {
                        eQW windowColumn = (eQW)column;
                        ete over = windowColumn.A();
                        // eQW columns without an OVER clause are skipped, so windowColumns stays
                        // null until one with an OVER clause is found.
                        if (over == null)
                        {
                            continue;
                        }

                        if (windowColumns == null)
                        {
                            windowColumns = new eKe<eQW>();
                        }

                        // One window column whose function fails CrI.y aborts the whole rewrite
                        // with null.
                        if (!CrI.y(windowColumn.F()))
                        {
                            return null;
                        }

                        windowColumns.Add(windowColumn);
                    }
                }
            }
            finally
            {
                // Disposal also runs on the early null return inside the loop.
                if (columnEnumerator != null)
                {
                    ((System.IDisposable)columnEnumerator).Dispose();
                }
            }

            if (windowColumns == null)
            {
                return null;
            }

            eYZ<eQC> groupBy = select.Bj();
            // GROUP BY is raised as an exception rather than signalled by null.
            if (groupBy != null && groupBy.J() > 0)
            {
                throw new System.Exception("Cannot use GROUP BY in a query containing OVER clause.");
            }

            // The index search below assumes rewrittenColumns keeps the same positions as columns,
            // which still belongs to the original select.
            etF rewritten = (etF)select.BL();
            eYZ<eQI> rewrittenColumns = rewritten.Bf();
            eKe<etK> partitionTables = new eKe<etK>();
            eKe<eQj> joinConditions = new eKe<eQj>();
            ICM<eQW> windowEnumerator = windowColumns.l();
            try
            {
                while (windowEnumerator.MoveNext())
                {
                    eQW windowColumn = windowEnumerator.Current;
                    ete over = windowColumn.A();
                    eYZ<eQC> partitionBy = over.S();
                    eYZ<etl> orderBy = over.r();
                    // Only bare PARTITION BY windows are handled: an ORDER BY or a frame in any
                    // OVER clause aborts with null, even after earlier window columns were
                    // processed.
                    if (orderBy != null && orderBy.J() > 0)
                    {
                        return null;
                    }

                    eQZ frame = over.b();
                    if (frame != null)
                    {
                        return null;
                    }

                    string alias = windowColumn.l();
                    // Name and alias are CQS.C of the function plus "_partition", so two window
                    // columns with the same function get the same name.
                    string tableName = CQS.C(windowColumn.F()) + "_partition";
                    eQW aggregate = new eQW(windowColumn.F(), alias, windowColumn.I());
                    eYZ<eQI> partitionColumns = new eYZ<eQI>();
                    partitionColumns.Add(aggregate);
                    // Each derived table starts from a fresh clone of the original select, given
                    // partitionColumns, to which the loop below appends each partition expression,
                    // plus PARTITION BY passed to T.
                    etF partitionQuery = (etF)select.BL();
                    partitionQuery.Gw(partitionColumns);
                    partitionQuery.T(partitionBy, false);
                    partitionQuery.Gd(new eYZ<etl>());
                    etK partitionTable = new etK((etb)partitionQuery, tableName, tableName);

                    for (int index = 0; index < columns.J(); index++)
                    {
                        // Matching is by reference identity, so only the first position holding
                        // this exact column object is replaced by a reference into the derived
                        // table under the same alias.
                        if ((object)columns.Gd(index) == (object)windowColumn)
                        {
                            eQI reference = new erl(partitionTable, alias);
                            rewrittenColumns.RemoveAt(index);
                            rewrittenColumns.kM(index, reference);
                            break;
                        }
                    }

                    eKe<eQn> conditions = new eKe<eQn>();
                    eQS<eQC> partitionEnumerator = partitionBy.l();
                    try
                    {
                        while (partitionEnumerator.MoveNext())
                        {
                            eQC expression = partitionEnumerator.Current;
                            if (!(expression is eQI))
                            {
                                return null;
                            }

                            // Each partition expression is cloned twice: one copy becomes a
                            // derived-table column, the other the left side of a condition against
                            // the derived table's column named left.l().
                            eQI left = (eQI)expression.BL();
                            eQI partitionColumn = (eQI)expression.BL();
                            partitionColumns.Add(partitionColumn);
                            conditions.Add(new eQn((eQC)left, (egY)1, (eQC)new erl(partitionTable, left.l())));
                        }
                    }
                    finally
                    {
                        if (partitionEnumerator != null)
                        {
                            ((System.IDisposable)partitionEnumerator).Dispose();
                        }
                    }

                    eQj joinCondition = null;
                    // Conditions fold left with AND, e.g. c0, c1, c2 gives (c0 AND c1) AND c2;
                    // with no PARTITION BY the condition stays null.
                    if (conditions.Gs() > 0)
                    {
                        joinCondition = conditions.GL(0);
                        for (int index = 1; index < conditions.Gs(); index++)
                        {
                            joinCondition = new eQM((eQC)joinCondition, ern.And, (eQC)conditions.GL(index));
                        }
                    }

                    partitionTables.Add(partitionTable);
                    joinConditions.Add(joinCondition);
                }
            }
            finally
            {
                if (windowEnumerator != null)
                {
                    ((System.IDisposable)windowEnumerator).Dispose();
                }
            }

            era join = null;
            // Derived tables nest from the last backwards: for P0 and P1 the loop makes era(3,
            // J(P1, null), c1), then era(3, J(P0, that), c0), so P0 is outermost.
            for (int index = partitionTables.Gs() - 1; index >= 0; index--)
            {
                etK joined = CQC.J(partitionTables.GL(index), join);
                eQj condition = joinConditions.GL(index);
                join = new era((eYS)3, joined, condition);
            }

            eYZ<etK> tables = rewritten.A();
            bool singleTable = tables.J() == 1;
            // Original FROM tables are reattached the same way, last down to index 1, each reusing
            // the join kind r() and condition F() from its predecessor's y(); a missing one aborts
            // with null.
            for (int index = tables.J() - 1; index >= 1; index--)
            {
                etK joined = CQC.J(tables.Gd(index), join);
                era previous = tables.Gd(index - 1).y();
                if (previous == null)
                {
                    return null;
                }

                join = new era(previous.r(), joined, previous.F());
            }

            etK from = CQC.J(tables.Gd(0), join);
            rewritten.Gw(rewrittenColumns);
            rewritten.GM(from);
            // Only a single-table FROM is handed to u.
            if (singleTable)
            {
                this.u(from);
            }

            return rewritten;
        }
    }
}
