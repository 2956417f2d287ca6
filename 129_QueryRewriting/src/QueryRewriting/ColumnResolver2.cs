/*
 * Rewrites column references in a statement against the items that statement selects. The
 * constructor snapshots the selected items into a column list and a call list, and the rewrite
 * hooks read these snapshots rather than the statement. RewriteList sends each ColumnReference2
 * through RewriteTableSource and each AliasedExpression through RewriteProjection. In the
 * SelectItem phase RewriteProjection reuses RewriteTableSource on the wrapped expression.
 * RewriteTableSource resolves columns with QueryNormalizer.RewriteTerm in the Assignment phase. In
 * the ColumnList phase it first tries to substitute a selected call whose alias matches the column
 * name.
 */
using System;

namespace QueryRewriting
{
    // Resolves column references against the items selected by the statement.
    internal class ColumnResolver2 : QueryRewriter
    {
        /// <summary>
        /// When true, the RewriteTerm resolution steps are skipped, but the call substitution in
        /// the ColumnList phase still happens.
        /// </summary>
        private readonly bool skipResolve;
        /// <summary>
        /// Selected items treated as plain columns (ColumnReference and NamedItem entries), used as
        /// the lookup set for QueryNormalizer.RewriteTerm.
        /// </summary>
        private ItemList<ColumnReference2> columns;
        /// <summary>
        /// Selected calls, searched by alias when a column in a column list names one of them.
        /// </summary>
        private ItemList<Call> calls;
        private CommandText command;

        public ColumnResolver2(CommandText h, bool c)
        {
            skipResolve = c;
            command = h;
            Initialize();
        }

        private void Initialize()
        {
            columns = new ItemList<ColumnReference2>();
            calls = new ItemList<Call>();

            // Loop through the selected items and store columns and calls separately
            foreach (ColumnReference2 aRSC in command.GetStatement().GetColumns())
            {
                if (aRSC is ColumnReference)
                {
                    columns.Add((ColumnReference2)aRSC);
                }
                else if (aRSC is Call)
                {
                    calls.Add((Call)aRSC);
                }
                else if (aRSC is NamedItem)
                {
                    columns.Add((ColumnReference2)aRSC);
                }
            }
        }

        private bool ShouldResolve()
        {
            return !skipResolve;
        }

        protected override ColumnReference2 RewriteTableSource(ColumnReference2 c)
        {
            bool rt;
            Call torvalix;

            // Acts only at the outermost level, when the phase stack is empty or its top entry has
            // kind None. Inside any other nested phase the column is returned untouched.
            if (!(PhaseStack.IsEmpty() || PhaseStack.Peek().Kind == NodeKind.None))
            {
                return c;
            }

            if (c is ColumnReference)
            {
                if (CurrentPhase == NodeKind.Assignment)
                {
                    if (ShouldResolve())
                    {
                        c = QueryNormalizer.RewriteTerm(c, columns);
                    }
                }
                else if (CurrentPhase == NodeKind.ColumnList)
                {
                    rt = false;
                    torvalix = null;

                    if (c is ColumnReference)
                    {
                        // Linear search for the first call whose IsNullable() is true and whose
                        // alias equals the column name, ignoring case. torvalix holds that call
                        // once rt is set.
                        ItemEnumerator<Call> resources_list = calls.GetEnumerator();
                        try
                        {
                            while (resources_list.MoveNext())
                            {
                                torvalix = resources_list.Current;

                                if (torvalix.IsNullable()
                                        && Compare.EqualsIgnoreCase(torvalix.GetAlias(), c.GetName()))
                                {
                                    rt = true;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (resources_list != null)
                            {
                                ((IDisposable)resources_list).Dispose();
                            }
                        }
                    }

                    if (rt)
                    {
                        // The column is replaced by a new node copied from the matched call, so
                        // the call's name, arguments and options take the column's place. A
                        // NamedDerivedTable also keeps its definition.
                        if (torvalix is NamedDerivedTable)
                        {
                            c = new NamedDerivedTable(((ColumnReference2)torvalix).GetName(), torvalix.GetArguments(), torvalix.GetOptions(), ((NamedDerivedTable)torvalix).GetDefinition());
                        }
                        else
                        {
                            c = new Call(((ColumnReference2)torvalix).GetName(), torvalix.GetArguments(), torvalix.GetOptions());
                        }
                    }
                    else if (ShouldResolve())
                    {
                        c = QueryNormalizer.RewriteTerm(c, columns);

                        // A resolved term whose IsNullable() is true is rebuilt by StripAlias.
                        if (c.IsNullable())
                        {
                            c = StripAlias(c);
                        }
                    }
                }
            }

            return c;
        }

        protected override AliasedExpression RewriteProjection(AliasedExpression b)
        {
            ColumnReference2 col;
            ColumnReference2 col2;

            // Only select items wrapping a ColumnReference2 are rewritten. The new
            // AliasedExpression keeps the alias, qualifier and position of the original.
            if (CurrentPhase == NodeKind.SelectItem)
            {
                if (b.GetExpression() is ColumnReference2)
                {
                    col = (ColumnReference2)b.GetExpression();
                    col2 = RewriteTableSource((ColumnReference2)b.GetExpression());
                    if (col != col2)
                    {
                        b = new AliasedExpression(col2, b.GetAlias(), b.GetQualifier(), b.GetPosition());
                    }
                }
            }

            return b;
        }

        // Apply the rewrites to the columns and projections of a list.
        protected override ItemList<T> RewriteList<T>(ItemList<T> result)
        {
            ItemList<T> drop = new ItemList<T>();
            bool apply = false;

            foreach (var c in result)
            {
                ColumnReference2 adapted;

                if (c is ColumnReference2)
                {
                    adapted = RewriteTableSource((ColumnReference2)(object)c);

                    // Reference comparison: apply turns true when any element was replaced, so a
                    // list with no changes comes back as the same instance.
                    if ((object)adapted != (object)c)
                    {
                        apply = true;
                    }

                    drop.Add((T)(object)adapted);
                }
                else if (c is AliasedExpression)
                {
                    var _modified_column = RewriteProjection((AliasedExpression)(object)c);

                    if ((object)_modified_column != (object)c)
                    {
                        // A null projection is left out of the new list, but it still counts as a
                        // change.
                        if (_modified_column != null)
                        {
                            drop.Add((T)(object)_modified_column);
                        }
                        apply = true;
                    }
                    else
                    {
                        drop.Add(c);
                    }
                }
                else
                {
                    // Items of other types are copied over unchanged.
                    drop.Add(c);
                }
            }

            return apply ? drop : result;
        }

        /// <summary>
        /// Returns c itself unless IsNullable() is true. In that case a ColumnReference is rebuilt
        /// from table, name and operand only, and a NamedItem from its child cast to Literal. Other
        /// types pass through.
        /// </summary>
        private static ColumnReference2 StripAlias(ColumnReference2 c)
        {
            ColumnReference2 rt = c;

            if (c.IsNullable())
            {
                if (c is ColumnReference)
                {
                    ColumnReference k = (ColumnReference)c;
                    rt = new ColumnReference(k.GetTable(), k.GetName(), k.GetOperand());
                }
                else if (c is NamedItem)
                {
                    NamedItem dc = (NamedItem)c;
                    rt = new NamedItem((Literal)dc.GetChild());
                }
            }

            return rt;
        }
    }
}
