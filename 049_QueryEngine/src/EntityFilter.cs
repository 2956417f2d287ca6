/*
 * Rewrites unqualified result-column references in a select list so that a reference naming an
 * explicitly aliased column becomes an expression over that aliased column. The constructor keeps
 * the select list and collects only its aliased columns. Rewrite, called through the
 * SqlTreeRewriter base, uses those columns only in the SelectList phase and only under the
 * savedStates condition.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
    internal sealed class EntityFilter : SqlTreeRewriter
    {
        /// <summary>
        /// Null when no column has an explicit alias, which turns Rewrite into a pass-through.
        /// </summary>
        private ColumnList<ColumnBase> aliasedColumns;
        private readonly ColumnList<ColumnBase> columns;

        public EntityFilter(ColumnList<ColumnBase> selectList)
        {
            columns = selectList;
            ItemSequence<ColumnBase> enumerator = columns.n();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnBase column = enumerator.Current;
                    if (column.HasExplicitAlias())
                    {
                        if (aliasedColumns == null)
                        {
                            aliasedColumns = new ColumnList<ColumnBase>();
                        }

                        aliasedColumns.Add(column);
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
        }

        protected override ColumnBase Rewrite(ColumnBase column)
        {
            if (aliasedColumns == null)
            {
                return column;
            }

            // Acts only when savedStates.g() holds or savedStates.a().y is ResolveMode.None; in
            // any other state the column is kept unchanged.
            if (!(savedStates.g() || savedStates.a().y == ResolveMode.None))
            {
                return column;
            }

            if (currentPhase != ResolveMode.SelectList)
            {
                return column;
            }

            // Other column kinds go to the base rewriter, and a result column that already names a
            // table is left alone.
            if (!(column is ResultColumn))
            {
                return base.Rewrite(column);
            }

            if (column.GetTable() != null)
            {
                return column;
            }

            ColumnBase match = null;
            ItemSequence<ColumnBase> enumerator = aliasedColumns.n();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnBase candidate = enumerator.Current;
                    // The first aliased column whose n() matches the reference's h() under
                    // StringUtil.Qn wins; later candidates are not checked.
                    if (StringUtil.Qn(candidate.n(), column.h()))
                    {
                        match = candidate;
                        break;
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

            if (match != null)
            {
                column = (ColumnBase)new ExpressionBuilder().WithOperand(match).Build();
            }

            return column;
        }
    }
}
