/*
 * Visits a parsed query and removes DISTINCT and GROUP BY from derived tables whose selected or
 * grouped columns cover all the looked-up key columns. VisitNode does this for one DerivedTable.
 * VisitQuery, VisitExpression and VisitReference walk into sources, parent names, conditions and
 * subqueries, giving each subquery its own QueryCleaner that shares the same lookup provider.
 * Failures from the provider or from nested visits are swallowed, so the affected part is left as
 * it was.
 */
using System;

namespace DataProvider
{
    internal sealed class QueryCleaner : IVisitor
    {
        /// <summary>
        /// May be null; in that case no key columns are loaded and VisitNode changes nothing.
        /// </summary>
        private ILookupProvider lookupProvider;

        public QueryCleaner(ILookupProvider provider)
        {
            lookupProvider = provider;
        }

        /// <summary>
        /// Handles the source statement first, then the parent name chain recursively, then the
        /// predicate of any condition.
        /// </summary>
        public void VisitQuery(QualifiedName name)
        {
            if (name.HasSource())
            {
                SelectStatement source = name.GetSource();

                try
                {
                    source.Accept(new QueryCleaner(lookupProvider));
                }
                catch (Exception)
                {
                }
            }

            if (name.HasParent())
            {
                QualifiedName parent = name.GetParent();
                VisitQuery(parent);
            }

            if (name.HasCondition())
            {
                Projection condition = name.GetCondition();
                VisitExpression(condition.GetPredicate());
            }
        }

        public void VisitNode(ColumnSchemaRow node)
        {
            if (!(node is DerivedTable))
            {
                return;
            }

            DerivedTable table = (DerivedTable)node;

            // A table with neither DISTINCT nor GROUP BY has nothing to remove. Tables with
            // function calls in the select list, or with a name that is not plain, are also left
            // untouched.
            if (!table.IsDistinct() && 0 == table.GetGroupBy().GetCount())
            {
                return;
            }

            if (QueryShapeChecks.ListHasFunctionCall(table.GetColumns()))
            {
                return;
            }

            QualifiedName tableName = node.GetTable();

            if (!tableName.IsPlain())
            {
                return;
            }

            // Starts empty, so a missing provider or a failed lookup yields zero key columns, and
            // every count check below then fails.
            ConnectionSettings5[] rows = new ConnectionSettings5[0];

            if (lookupProvider != null)
            {
                try
                {
                    rows = lookupProvider.GetPrimaryRows(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
                }
                catch (Exception)
                {
                }
            }

            RecordList2<ConnectionSettings5> keyColumns = new RecordList2<ConnectionSettings5>();

            // Only rows with AllowBatch set count as key columns, and the comparer below checks
            // against this filtered list.
            foreach (ConnectionSettings5 row in rows)
            {
                if (row.AllowBatch())
                {
                    keyColumns.Add(row);
                }
            }

            // The comparer accepts a ColumnExpression whose column name matches a key column's
            // GetPassword value; CopyMatching fills matches from the select list using it.
            IValidator<SqlNode> comparer = new ColumnNameComparer<SqlNode>(keyColumns);
            ItemList2<SqlNode> matches = new ItemList2<SqlNode>();
            SqlTypeMapper.CopyMatching<SqlNode>(node.GetColumns(), matches, comparer);

            // DISTINCT is dropped only when as many distinct key columns are selected as there
            // are key columns. A table with no key columns never qualifies. Example: key (a, b)
            // with a and b both selected gives 2 == 2, so DISTINCT goes.
            if (CountDistinctNames(matches) == keyColumns.Length() && keyColumns.Length() > 0)
            {
                table.SetDistinct(false);
            }

            Expression groupItem;

            // Second test: DISTINCT is redundant when every GROUP BY item also appears by label in
            // the select list. An item that is not SqlNode keeps DISTINCT.
            if (table.IsDistinct() && 0 < table.GetGroupBy().GetCount())
            {
                int coveredCount = 0;

                foreach (Expression item in table.GetGroupBy())
                {
                    if (!(item is SqlNode))
                    {
                        break;
                    }

                    bool found = false;
                    SqlNode groupNode = (SqlNode)item;

                    // Labels are matched case-insensitively against the whole select list. A
                    // single missing label also breaks out of the loop and keeps DISTINCT.
                    foreach (SqlNode column in table.GetColumns())
                    {
                        if (StringUtil.EqualsIgnoreCase(groupNode.GetLabel(), column.GetLabel()))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        break;
                    }

                    coveredCount++;
                }

                if (coveredCount == table.GetGroupBy().GetCount())
                {
                    table.SetDistinct(false);
                }
            }

            // Resolves each column GROUP BY item to the select-list ColumnExpression with the same
            // label, skipping wildcards and non-column entries. An item with no such column is
            // kept as it is. GROUP BY items that are not columns are left out, so they never count
            // toward the key.
            ItemList2<SqlNode> groupColumns = new ItemList2<SqlNode>();

            for (int index = 0; index < table.GetGroupBy().GetCount(); index++)
            {
                groupItem = table.GetGroupBy().GetAt(index);

                if (groupItem is ColumnExpression)
                {
                    ColumnExpression groupColumn = (ColumnExpression)groupItem;

                    foreach (SqlNode column in node.GetColumns())
                    {
                        if (column is WildcardSource)
                        {
                            continue;
                        }

                        if (!(column is ColumnExpression))
                        {
                            continue;
                        }

                        if (StringUtil.EqualsIgnoreCase(column.GetLabel(), groupColumn.GetLabel()))
                        {
                            groupColumn = (ColumnExpression)column;
                            break;
                        }
                    }

                    groupColumns.Add(groupColumn);
                }
            }

            matches.Clear();
            SqlTypeMapper.CopyMatching<SqlNode>(groupColumns, matches, comparer);

            // GROUP BY is cleared only when the grouped columns cover every key column and there
            // is no HAVING. Example: key (id) with GROUP BY id, name gives one distinct match, and
            // 1 == 1, so the clause is emptied.
            if (CountDistinctNames(matches) == keyColumns.Length() && keyColumns.Length() > 0 && table.GetHaving() == null)
            {
                table.GetGroupBy().Clear();
            }
        }

        /// <summary>
        /// Does nothing for plain items.
        /// </summary>
        public void VisitItem(SqlNode item)
        {
        }

        /// <summary>
        /// Takes the subquery from a ValuePredicate or an IJoinNode, and cleans it with a fresh
        /// QueryCleaner. The join's subquery wins if a predicate is both; other predicates are
        /// ignored.
        /// </summary>
        public void VisitExpression(Predicate predicate)
        {
            SelectStatement subquery = null;

            if (predicate is ValuePredicate)
            {
                ValuePredicate valuePredicate = (ValuePredicate)predicate;
                subquery = valuePredicate.GetValue();
            }

            if (predicate is IJoinNode)
            {
                IJoinNode joinNode = (IJoinNode)predicate;
                subquery = joinNode.GetSubquery();
            }

            if (subquery != null)
            {
                try
                {
                    subquery.Accept(new QueryCleaner(lookupProvider));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds a nested-query name from the reference's data type, with the reference's name as
        /// alias, and walks it like any other query name.
        /// </summary>
        public void VisitReference(IndexDefinition reference)
        {
            VisitQuery(QualifiedName.BeginNestedQuery(reference.GetDataType()).WithAlias(reference.GetName()).Build());
        }

        /// <summary>
        /// Counts column names case-insensitively, once each: ID, id and name give 2.
        /// </summary>
        private static int CountDistinctNames(ItemList2<SqlNode> nodes)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

            foreach (SqlNode node in nodes)
            {
                if (!names.Exists(name => StringUtil.EqualsIgnoreCase(name, node.GetColumnName())))
                {
                    names.Add(node.GetColumnName());
                }
            }

            return names.Count;
        }

        /// <summary>
        /// Accepts a node (returns 0) only when it is a ColumnExpression whose column name is found
        /// among the key columns with AllowBatch set; everything else gets -1.
        /// </summary>
        internal sealed class ColumnNameComparer<TNode> : IValidator<TNode> where TNode : SqlNode
        {
            private readonly RecordList2<ConnectionSettings5> keyColumns;

            public ColumnNameComparer(RecordList2<ConnectionSettings5> columns)
            {
                keyColumns = columns;
            }

            public int CompareKeys222222(TNode node)
            {
                if (!(node is ColumnExpression))
                {
                    return -1;
                }

                ConnectionSettings5 column = FindColumn(node.GetColumnName());

                if (null == column)
                {
                    return -1;
                }

                if (!column.AllowBatch())
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Runs a linear case-insensitive search on GetPassword and returns the first hit, or
            /// null. The enumerator is disposed in finally, even on an early return.
            /// </summary>
            private ConnectionSettings5 FindColumn(string name)
            {
                ItemEnumerator<ConnectionSettings5> enumerator = keyColumns.CreateEnumerator();

                try
                {
                    while (enumerator.MoveNext())
                    {
                        ConnectionSettings5 column = enumerator.Current;

                        if (StringUtil.EqualsIgnoreCase(name, column.GetPassword()))
                        {
                            return column;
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

                return null;
            }
        }
    }
}
