/*
 * Renames routine-reference columns that have no explicit name in a query block to c1, c2, and so
 * on. An ErrorCollectingVisitor runs first, then the columns are copied into a new list in the
 * same order. That list replaces the block's sources only when something was renamed.
 */
namespace QueryEngine
{
    using System;

    /// <summary>
    /// <c>UnnamedColumnRenamer</c> は、関数参照の列に "c" と連番からなる名前を付け直す訪問者です。
    /// </summary>
    internal sealed class UnnamedColumnRenamer : ChainedVisitor
    {
        public UnnamedColumnRenamer(ChainedVisitor a, System.Collections.Generic.IList<System.Exception> b) : base(a, b)
        {
        }

        public override void Visit(IQueryNode node, Context context)
        {
            if (!(node is ColumnSource))
            {
                return;
            }
            // Both sides of a wrapped query are renamed independently through Visit, so each
            // block's numbering starts again at c1.
            if (node is WrappedQuery)
            {
                this.Visit(((WrappedQuery)node).GetInnerQuery(), context);
                this.Visit(((WrappedQuery)node).GetRightQuery(), context);
                return;
            }
            var visitor = new ErrorCollectingVisitor(this, Errors, context);
            node.Accept(visitor);
            var block = (QueryBlock)node;
            var columns = new ColumnList<ColumnBase>();
            int i = 0;
            // Columns keep their original order. Only routine references without an explicit name are
            // renamed.
            using (ItemSequence<ColumnBase> items = block.GetTableSources().n())
            {
                while (items.MoveNext())
                {
                    var column = items.Current;
                    if (column.HasExplicitName())
                    {
                        columns.Add(column);
                    }
                    else if (column is RoutineReference)
                    {
                        // The counter is increased before use, so numbering starts at 1. For
                        // example, with columns x AS a, f(), g(), f becomes c1 and g becomes c2,
                        // while x AS a is kept.
                        i++;
                        columns.Add(new RoutineReference(column.h(), "c" + i, ((RoutineReference)column).GetArguments(), ((RoutineReference)column).GetOptions()));
                    }
                    else
                    {
                        columns.Add(column);
                    }
                }
            }
            // When no column was renamed, the block's original list is left in place and the copy
            // is dropped.
            if (0 < i)
            {
                block.SetTableSources(columns);
            }
        }
    }
}
