/*
 * Renames result columns whose names clash within a single query block. RenameClashes handles only
 * a QueryBlock and returns any other ColumnSource untouched, without descending into it.
 * RenameDuplicateColumns edits the block's table-source list in place, and the list is then set
 * back on the block. Exceptions from either step are collected in the shared errors list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class RenameClashRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public RenameClashRule(Context context, IList<Exception> errors) : base(VisitKind.RenameClash, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                // The returned ColumnSource is not used; the renaming happens on the block's own
                // list.
                RenameClashes(((ColumnSource) (node)));
            }
            catch (Exception ex)
            {
                this.errors.Add(ex);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }

        private static ColumnSource RenameClashes(ColumnSource query)
        {
            QueryBlock block;
            ColumnList<ColumnBase> tableSources;
            Expression whereCondition;
            Expression havingCondition;
            ColumnList<OrderItem> selectItems;
            ColumnList<ExpressionBase> joinList;
            ColumnList<QueryField> fieldList;
            ColumnList<ColumnRef> rootColumns;
            bool distinct;
            ExpressionBase firstValue;
            ExpressionBase secondValue;
            ColumnSource result;
            if ((query is QueryBlock))
            {
                block = ((QueryBlock) (query));
                tableSources = block.GetTableSources();
                whereCondition = block.GetWhereCondition();
                havingCondition = block.GetHavingCondition();
                selectItems = block.GetSelectItems();
                joinList = block.GetJoinList();
                fieldList = block.GetFieldList();
                rootColumns = ((IQueryNode) (block)).f();
                distinct = block.IsDistinct();
                firstValue = block.v();
                secondValue = block.a();
                RenameDuplicateColumns(tableSources, block.GetPrimaryField());
                // This is the list just read and edited, so the same list is stored back on the
                // block.
                block.SetTableSources(tableSources);
                result = block;
            }
            else
            {
                result = query;
            }

            return result;
        }

        /// <summary>
        /// Walks the list from last to first, so a column renamed at a higher index is compared
        /// under its new name when lower indexes are checked. Example with three columns all named
        /// id and no tables: index 2 finds two clashes and becomes id2. Index 1 then finds only
        /// index 0 and becomes id1. Index 0 finds none and stays id.
        /// </summary>
        private static void RenameDuplicateColumns(ColumnList<ColumnBase> columns, QueryField primaryField)
        {
            if ((columns == null))
            {
                return;
            }

            for (int index = (columns.C() - 1); index >= 0; index--)
            {
                ColumnBase column = columns.t(index);
                // Only a ResultColumn that is not a ColumnProjection, or a RoutineReference, can
                // be renamed, but any column in the list can count as a clash against it.
                if ((((column is ResultColumn) && !(column is ColumnProjection))
                    || (column is RoutineReference)))
                {
                    string name = column.n();
                    int clashes = 0;
                    // A null name counts no clashes, so the column keeps its name.
                    if ((name != null))
                    {
                        for (int other = 0; other < columns.C(); other++)
                        {
                            ColumnBase candidate = columns.t(other);
                            if (((other != index)
                                && (candidate.n() != null)
                                && name.Equals(candidate.n())))
                            {
                                bool sameTable;
                                // Two equal names clash only if StringUtil2.k returns true for
                                // their table aliases. When just one column has a table, the
                                // primary field's alias stands in for the other side; when neither
                                // has one, they always clash.
                                if (((candidate.GetTable() != null) && (column.GetTable() != null)))
                                {
                                    sameTable = StringUtil2.k(candidate.GetTable().GetAlias(), column.GetTable().GetAlias());
                                }
                                else if ((candidate.GetTable() != null))
                                {
                                    sameTable = StringUtil2.k(candidate.GetTable().GetAlias(), primaryField.GetAlias());
                                }
                                else if ((column.GetTable() != null))
                                {
                                    sameTable = StringUtil2.k(column.GetTable().GetAlias(), primaryField.GetAlias());
                                }
                                else
                                {
                                    sameTable = true;
                                }

                                if (sameTable)
                                {
                                    clashes = (clashes + 1);
                                }
                            }
                        }
                    }

                    if ((clashes > 0))
                    {
                        // The suffix is the clash count, not a running index; for example, total
                        // with one clashing peer becomes total1.
                        string newName = (name + clashes);
                        if ((column is ResultColumn))
                        {
                            // The new column keeps the table, h() value and expression, and J
                            // writes it back at the same index.
                            column = ((new ResultColumn(column.GetTable(), column.h(), newName, column.GetExpression())));
                        }
                        else if ((column is RoutineReference))
                        {
                            column = ((new RoutineReference(column.h(), newName, ((RoutineReference) (column)).GetArguments(), ((RoutineReference) (column)).GetOptions())));
                        }

                        columns.J(index, column);
                    }
                }
            }
        }
    }
}
