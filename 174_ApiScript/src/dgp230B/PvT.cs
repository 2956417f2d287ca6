/*
 * Replaces list entries that are PLb calls the query context cannot handle with the columns those
 * calls use, optionally dropping repeated column references. The constructor reads the statement's
 * table and its PLX and PTR columns once. wB keeps resolvable items and sends the rest through
 * Expand, which recurses into arguments and operands and maps found columns through PZW.f against
 * the table columns. When an expanded item has sj() set, the sI/sr and sA parts of bar are
 * re-resolved against a scope holding only that item.
 */
namespace dgp230B
{
    internal sealed class PvT : uQ
    {
        private readonly QI queryContext;

        private readonly PcF table;

        private readonly Pcu statement;

        /// <summary>
        /// Filled by LoadTableColumns with only the PLX and PTR entries of the statement source's
        /// Al() list, in their original order. Expand hands it to PZW.f.
        /// </summary>
        private PTk<PTG> tableColumns;

        private readonly bool removeDuplicates;

        /// <summary>
        /// One instance is reused for every check in wB, so SetTarget must be called before each
        /// PNy.b pass.
        /// </summary>
        private readonly ColumnMatcher<PTG> duplicateMatcher = new ColumnMatcher<PTG>();

        public PvT(QI context, Pcu source, bool dedupe)
        {
            this.queryContext = context;
            statement = source;
            table = statement.X().AY();
            removeDuplicates = dedupe;
            // Must run after statement is assigned, since it reads statement.X().Al().
            this.LoadTableColumns();
        }


        public PvT(QI context, Pcu source) : this(context, source, true)
        {
        }

        private void LoadTableColumns()
        {
            tableColumns = new PTk<PTG>();
            PTG column;
            foreach (PTG current in statement.X().Al().o())
            {
                column = current;
                if (column is PLX)
                {
                    tableColumns.Add(column);
                    continue;
                }
                if (!(column is PTR))
                {
                    continue;
                }
                tableColumns.Add(column);
            }
        }

        /// <summary>
        /// PLX, PTR and PNe are resolvable, and compound nodes are resolvable only if every operand
        /// is. A PLb is resolvable only if queryContext.wP accepts it for this table. Any other
        /// type counts as resolvable.
        /// </summary>
        private bool IsResolvable(PTX expression, QI context)
        {
            if (expression is PLX)
            {
                return true;
            }
            if (expression is PTR)
            {
                return true;
            }
            if (expression is PNe)
            {
                return true;
            }
            if (expression is PcI)
            {
                PcI wrapper = (PcI) expression;
                Pcb binary = (Pcb) wrapper.sM();
                return IsResolvable(binary.b(), context) && IsResolvable(binary.U(), context);
            }
            if (expression is PTH)
            {
                PTH pair = (PTH) expression;
                return IsResolvable(pair.k(), context) && IsResolvable(pair.c(), context);
            }
            if (expression is PTN)
            {
                PTN unary = (PTN) expression;
                return IsResolvable(unary.k(), context);
            }
            if (expression is PTL)
            {
                return IsResolvable(((PTL) expression).G(), context) && IsResolvable(((PTL) expression).m(), context);
            }
            if (!(expression is PLb))
            {
                return true;
            }
            PLb call = (PLb) expression;
            if (!context.wP(table, call))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a new list only when at least one item was expanded. Otherwise the original list
        /// is returned, and any duplicates skipped on the way are not removed.
        /// </summary>
        protected override PTk<T> wB<T>(PTk<T> items)
        {
            if (baq != (PMQ) 1)
            {
                return items;
            }
            if (!(bas.h() || bas.D().H == (PMQ) 0))
            {
                return items;
            }
            PTk<T> result = new PTk<T>();
            bool replaced = false;
            PTk<PTG> duplicates = new PTk<PTG>();
            foreach (T current in items.o())
            {
                T item = current;
                bool keep = false;
                // An item is kept unchanged if it is not a PLb, if PNy.W accepts its U(), or if
                // IsResolvable passes it.
                if (!(item is PLb))
                {
                    keep = true;
                }

                if (!keep && item is PLb && PNy.W(((PTG) (object) item).U()))
                {
                    keep = true;
                }

                if (!keep && IsResolvable((PTX) (object) item, this.queryContext))
                {
                    keep = true;
                }

                if (keep)
                {
                    // The item is added only when PNy.b, run with the matcher over the result so
                    // far, leaves duplicates empty. MZ returns 0 only for PLX entries with equal
                    // X() and U() and with matching or both absent sw().
                    if (removeDuplicates)
                    {
                        duplicateMatcher.SetTarget((PTG) (object) item);
                        duplicates.Clear();
                        PNy.b<PTG>((PTk<PTG>) (object) result, duplicates, duplicateMatcher);
                        if (0 == duplicates.m())
                        {
                            result.Add(item);
                        }
                    }
                    else
                    {
                        result.Add(item);
                    }

                    continue;
                }

                // Example: for an unresolvable call f(a, b) with a and b as PLX references, Expand
                // yields a, then b. Each is added unless an equal reference is already in result.
                PTk<PTG> expanded = Expand((PTX) (object) item, tableColumns, this.queryContext);
                foreach (PTG current2 in expanded.o())
                {
                    PTG column = current2;
                    if (removeDuplicates)
                    {
                        duplicateMatcher.SetTarget(column);
                        duplicates.Clear();
                        PNy.b<PTG>((PTk<PTG>) (object) result, duplicates, duplicateMatcher);
                        if (0 == duplicates.m())
                        {
                            result.Add((T) (object) column);
                        }
                    }
                    else
                    {
                        result.Add((T) (object) column);
                    }
                }

                // For an expanded item with sj() set, each non-empty part of holder is resolved by
                // a PFL with (PMQ) 4 and written back to holder. Its sI() goes with sr(), and its
                // sA() goes alone. The resolution runs inside a temporary Pcc whose table has an
                // empty name and whose only column is the item.
                if (item is PTG && ((PTG) (object) item).sj())
                {
                    PcH holder = (PcH) bar;
                    if (holder.sI().m() > 0)
                    {
                        PFL resolver = new PFL(null, null, (PMQ) 4);
                        Pcc scope = new Pcc((Hs) null);
                        scope.TT(new PcF(""));
                        PTk<PTG> scopeColumns = new PTk<PTG>();
                        scopeColumns.Add((PTG) (object) item);
                        scope.TC(scopeColumns);
                        scope.U(holder.sI(), holder.sr());
                        resolver.L(scope, null);
                        ((Pcc) holder).U(scope.sI(), holder.sr());
                    }

                    if (holder.sA().m() > 0)
                    {
                        PFL havingResolver = new PFL(null, null, (PMQ) 4);
                        Pcc scope = new Pcc((Hs) null);
                        scope.TT(new PcF(""));
                        PTk<PTG> scopeColumns = new PTk<PTG>();
                        scopeColumns.Add((PTG) (object) item);
                        scope.TC(scopeColumns);
                        scope.Td(holder.sA());
                        havingResolver.L(scope, null);
                        holder.Td(scope.sA());
                    }
                }

                // This is set even when Expand returned nothing, so an item with no columns, or
                // whose columns are all duplicates, disappears from the output.
                replaced = true;
            }

            if (replaced)
            {
                return result;
            }
            else
            {
                return items;
            }
        }

        /// <summary>
        /// Builds the column list bottom-up, and unknown node types give an empty list. A
        /// resolvable PTG is returned alone. PLb arguments are expanded and added as found, without
        /// PZW.f. PcI is unwrapped to its sM() before the checks below. Operands of Pcb, PTL, PTH
        /// and PTN are expanded left to right, and each result goes through PZW.f.
        /// </summary>
        private PTk<PTG> Expand(PTX expression, PTk<PTG> columns, QI context)
        {
            PTk<PTG> result = new PTk<PTG>();
            if (expression is PTG && IsResolvable(expression, context))
            {
                result.Add((PTG) expression);
                return result;
            }

            if (expression is PLb)
            {
                PLb call = (PLb) expression;
                foreach (PTX current in call.y().o())
                {
                    PTX argument = current;
                    foreach (PTG current2 in Expand(argument, columns, context).o())
                    {
                        PTG column = current2;
                        result.Add(column);
                    }
                }

                return result;
            }

            if (expression is PcI)
            {
                expression = ((PcI) expression).sM();
            }

            if (expression is Pcb)
            {
                Pcb binary = (Pcb) expression;
                // Columns from both operands go through PZW.f with the table columns.
                foreach (PTG current in Expand(binary.b(), columns, context).o())
                {
                    PTG column = current;
                    result.Add(PZW.f(column, columns));
                }

                PTX right = binary.U();
                foreach (PTG current2 in Expand(right, columns, context).o())
                {
                    PTG column = current2;
                    result.Add(PZW.f(column, columns));
                }

                return result;
            }

            if (expression is PLX)
            {
                result.Add(PZW.f((PLX) expression, columns));
                return result;
            }

            if (expression is PTL)
            {
                foreach (PTG current in Expand(((PTL) expression).G(), columns, context).o())
                {
                    PTG column = current;
                    result.Add(PZW.f(column, columns));
                }

                foreach (PTG current2 in Expand(((PTL) expression).m(), columns, context).o())
                {
                    PTG column = current2;
                    result.Add(PZW.f(column, columns));
                }

                return result;
            }

            if (expression is PTH)
            {
                foreach (PTG current in Expand(((PTH) expression).k(), columns, context).o())
                {
                    PTG column = current;
                    result.Add(PZW.f(column, columns));
                }

                foreach (PTG current2 in Expand(((PTH) expression).c(), columns, context).o())
                {
                    PTG column = current2;
                    result.Add(PZW.f(column, columns));
                }

                return result;
            }

            if (expression is PTN)
            {
                foreach (PTG current in Expand(((PTN) expression).k(), columns, context).o())
                {
                    PTG column = current;
                    result.Add(PZW.f(column, columns));
                }

                return result;
            }

            return result;
        }

        /// <summary>
        /// Holds the column set by SetTarget. MZ returns 0 when the given column matches it and -1
        /// otherwise, including when either is null or the given column is not a PLX.
        /// </summary>
        private sealed class ColumnMatcher<TColumn> : PvL<TColumn> where TColumn : PTG
        {
            private PTG target;

            public void SetTarget(PTG column)
            {
                target = column;
            }

            public int MZ(TColumn column)
            {
                if (null == column || null == target)
                {
                    return -1;
                }

                if (!(column is PLX))
                {
                    return -1;
                }

                if (!Ga.uQ(target.X(), column.X()))
                {
                    return -1;
                }

                if (!Ga.uQ(target.U(), column.U()))
                {
                    return -1;
                }

                // Two entries match when neither has sw(), or when both have one with equal o()
                // and D(). A pair where only one has sw() never matches.
                if (target.sw() == null && column.sw() == null)
                {
                    return 0;
                }

                if (target.sw() != null && column.sw() != null && Ga.uQ(target.sw().o(), column.sw().o()) && Ga.uQ(target.sw().D(), column.sw().D()))
                {
                    return 0;
                }

                return -1;
            }
        }
    }
}
