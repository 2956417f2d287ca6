/*
 * Simplifies query groups using the key columns of a single base table. VisitSource handles a
 * group whose vK() source satisfies Ot() with no OD() link. If the select list names every key
 * column, or every Pw() term matches a select item by name, it calls group.e(false). If the Pw()
 * column terms alone name every key column, it clears Pw(). VisitExpression and VisitResult reach
 * nested groups and start a fresh pruner for each, discarding any exception from it. Key columns
 * are the resolver's IZ columns for which ce() is true.
 */
#region


#endregion

namespace QueryEngine
{
    internal sealed class UnusedColumnPruner : IVisitorOverloads
    {
        private IQueryResolver resolver;

        public UnusedColumnPruner(IQueryResolver queryResolver)
        {
            resolver = queryResolver;
        }

        /// <summary>
        /// Walks one clause. A z() clause has its r() visited by a new pruner, with any exception
        /// ignored. An Ow() clause recurses into i(). An OD() clause recurses into the C() of its
        /// first link. The three checks are independent, so one clause can take more than one path.
        /// </summary>
        public void VisitExpression(IQueryClause clause)
        {
            switch (clause.z())
            {
                case true:
                {
                    var table = clause.r();
                    try
                    {
                        table.vX(new UnusedColumnPruner(resolver));
                    }
                    catch
                    {
                    }

                    break;
                }
            }

            switch (clause.Ow())
            {
                case true:
                {
                    var subquery = clause.i();
                    VisitExpression(subquery);
                    break;
                }
            }

            switch (clause.OD())
            {
                case true:
                {
                    var condition = clause.F();
                    VisitExpression(condition.C());
                    break;
                }
            }
        }

        public void VisitSource(ColumnSpec source)
        {
            switch (source is IReferenceGroup)
            {
                case false:
                    return;
            }

            var group = (IReferenceGroup) source;
            // There is nothing to do unless F() is true or the Pw() list is not empty.
            switch (group.F() || !(0 == group.Pw().H()))
            {
                case false:
                    return;
            }

            // The visit also stops when ReferenceAnalyzer.i reports true for the select list.
            switch (ReferenceAnalyzer.i(group.vv()))
            {
                case false:
                    break;
                default:
                    return;
            }

            var from = source.vK();
            // Only a single base-table source without joins has key metadata to rely on.
            switch (from.Ot() && !from.OD())
            {
                case false:
                    return;
            }

            // Starts as an empty array, so a failing IZ lookup leaves keyColumns with nothing
            // added.
            var columns = new ColumnDefinition[0];
            try
            {
                columns = resolver.IZ(from.t(), from.L(), from.a());
            }
            catch
            {
            }

            var keyColumns = new Off<ColumnDefinition>();
            foreach (var column in columns)
            {
                switch (column.ce())
                {
                    case true:
                        keyColumns.Add(column);
                        break;
                }
            }

            // ColumnMatcher keys a node as 0 only when it is a ColumnExpr whose C() names one of
            // the key columns. matched is the output list passed to TableNameHelper.C together
            // with this matcher.
            IKeyed<INode> matcher = new ColumnMatcher<INode>(keyColumns);
            var matched = new IReferenceList<INode>();
            TableNameHelper.C(source.vv(), matched, matcher);
            // The comparison counts distinct names in matched, so select items that name the same
            // key column twice count once. Example: with key columns a and b and select items a, a
            // and b, the distinct count is 2, which fires when keyColumns.S() is also 2. The check
            // above zero keeps a table without key columns from firing.
            switch (CountDistinctNames(matched) == keyColumns.S() && keyColumns.S() > 0)
            {
                case true:
                    group.e(false);
                    break;
            }

            // DISTINCT is also redundant when every GROUP BY term matches a select-list item by
            // name. A non-node term is not in the select list, so DISTINCT stays.
            switch (group.F() && group.Pw().H() > 0)
            {
                case true:
                {
                    // covered counts terms matched in order. The scan stops at the first term that
                    // is not an INode or has no select item with an equal S(), so covered reaches
                    // group.Pw().H() only when every term matched.
                    var covered = 0;
                    var termEnumerator = group.Pw().S();
                    try
                    {
                        while (termEnumerator.MoveNext())
                        {
                            var term = termEnumerator.Current;
                            if (!(term is INode))
                            {
                                break;
                            }

                            var found = false;
                            var node = (INode) term;
                            var itemEnumerator = group.vv().S();
                            try
                            {
                                while (itemEnumerator.MoveNext())
                                {
                                    var item = itemEnumerator.Current;
                                    if (StringHelper.mK(node.S(), item.S()))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                switch (itemEnumerator != null)
                                {
                                    case true:
                                        itemEnumerator.Dispose();
                                        break;
                                }
                            }

                            if (!found)
                            {
                                break;
                            }

                            covered++;
                        }
                    }
                    finally
                    {
                        switch (termEnumerator != null)
                        {
                            case true:
                                termEnumerator.Dispose();
                                break;
                        }
                    }

                    switch (covered == group.Pw().H())
                    {
                        case true:
                            group.e(false);
                            break;
                    }

                    break;
                }
            }

            // Collects the Pw() column terms for the second key check. Each ColumnExpr term is
            // swapped for the first select-list ColumnExpr with an equal S(), skipping NameAdapter
            // items. ColumnMatcher reads C(), so a term that names a select item is checked under
            // that item's C(). Terms that are not ColumnExpr are left out.
            var groupColumns = new IReferenceList<INode>();
            for (var index = 0; index < group.Pw().H(); index++)
            {
                var term = group.Pw().r(index);
                switch (term is ColumnExpr)
                {
                    case true:
                    {
                        var reference = (ColumnExpr) term;
                        var itemEnumerator = source.vv().S();
                        try
                        {
                            while (itemEnumerator.MoveNext())
                            {
                                var item = itemEnumerator.Current;
                                switch (item is NameAdapter)
                                {
                                    case true:
                                        continue;
                                }

                                switch (item is ColumnExpr)
                                {
                                    case false:
                                        continue;
                                }

                                if (StringHelper.mK(item.S(), ((INode) reference).S()))
                                {
                                    reference = (ColumnExpr) item;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            switch (itemEnumerator != null)
                            {
                                case true:
                                    itemEnumerator.Dispose();
                                    break;
                            }
                        }

                        groupColumns.Add(reference);
                        break;
                    }
                }
            }

            // matched is reused, so it is cleared first. When the column terms alone name every
            // key column, the whole Pw() list is cleared.
            matched.Clear();
            TableNameHelper.C(groupColumns, matched, matcher);
            switch (CountDistinctNames(matched) == keyColumns.S() && keyColumns.S() > 0)
            {
                case true:
                    group.Pw().Clear();
                    break;
            }
        }

        public void VisitCommand(INode node)
        {
        }

        /// <summary>
        /// Counts the names from C() with duplicates removed under StringHelper.mK, using a linear
        /// search of the names kept so far. Example: three nodes whose first and third names mK
        /// reports equal give 2. An empty list gives 0.
        /// </summary>
        private static int CountDistinctNames(IReferenceList<INode> nodes)
        {
            var names = new System.Collections.Generic.List<string>();
            var enumerator = nodes.S();
            try
            {
                while (enumerator.MoveNext())
                {
                    var name = enumerator.Current.C();
                    var seen = false;
                    foreach (var existing in names)
                    {
                        if (StringHelper.mK(existing, name))
                        {
                            seen = true;
                            break;
                        }
                    }

                    if (!seen)
                    {
                        names.Add(name);
                    }
                }
            }
            finally
            {
                switch (enumerator != null)
                {
                    case true:
                        enumerator.Dispose();
                        break;
                }
            }

            return names.Count;
        }

        /// <summary>
        /// Starts a fresh pruner on the group held by a field expression through d(), or by an
        /// ExistsCondition through C(). When a condition is both, the ExistsCondition check runs
        /// second and its C() is used. Any exception from that visit is ignored.
        /// </summary>
        public void VisitResult(OrderSpec condition)
        {
            ColumnDef table = null;
            switch (condition is IFieldExpression)
            {
                case true:
                {
                    var field = (IFieldExpression) condition;
                    table = field.d();
                    break;
                }
            }

            switch (condition is ExistsCondition)
            {
                case true:
                {
                    var exists = (ExistsCondition) condition;
                    table = exists.C();
                    break;
                }
            }

            switch (table == null)
            {
                case true:
                    return;
            }

            try
            {
                table.vX(new UnusedColumnPruner(resolver));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keys a node as 0 when it is a ColumnExpr whose C() matches one of the given columns with
        /// ce() true, and as -1 for anything else.
        /// </summary>
        internal sealed class ColumnMatcher<TItem> : IKeyed<TItem> where TItem : INode
        {
            private readonly Off<ColumnDefinition> columns;

            public ColumnMatcher(Off<ColumnDefinition> keyColumns)
            {
                columns = keyColumns;
            }

            public int GetKey2(TItem item)
            {
                switch (item is ColumnExpr)
                {
                    case false:
                        return -1;
                }

                var column = FindColumn(item.C());
                switch (null == column)
                {
                    case true:
                        return -1;
                }

                switch (column.ce())
                {
                    case true:
                        return 0;
                    default:
                        return -1;
                }
            }

            /// <summary>
            /// Returns the first column whose H() equals name under StringHelper.mK, or null when
            /// none does.
            /// </summary>
            private ColumnDefinition FindColumn(string name)
            {
                var enumerator = columns.d();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var column = enumerator.Current;
                        switch (StringHelper.mK(name, column.H()))
                        {
                            case true:
                                return column;
                        }
                    }
                }
                finally
                {
                    switch (enumerator != null)
                    {
                        case true:
                            enumerator.Dispose();
                            break;
                    }
                }

                return null;
            }
        }
    }
}
