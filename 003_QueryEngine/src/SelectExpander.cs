/*
 * Rewrites a query so that star columns become explicit CommandType column references, then
 * regenerates the SQL text. The column lists come from a map of table names to column descriptors.
 * That map is either supplied by a QueryStatement's GetColumnMap or built by BuildColumnMap from a
 * row set's column metadata. NeedsExpansion and its helpers first walk sources, join chains,
 * subqueries and WHERE-side conditions to decide whether anything must change; if nothing does,
 * the original query object comes back. Otherwise ExpandTarget rebuilds select and join queries
 * recursively, while ExpandTable records per-table column lists that later replace unqualified
 * stars.
 */
using System;

namespace QueryEngine
{
    internal sealed class SelectExpander
    {
        /// <summary>
        /// No column map is passed, so ExpandTarget and ExpandTable fall back to
        /// statement.GetColumnMap() wherever a map is needed.
        /// </summary>
        public static CacheQuery ExpandQuery(CacheQuery query, QueryStatement statement)
        {
            CacheQuery result;
            result = ExpandStatement(query, null, statement);
            return result;
        }

        /// <summary>
        /// The map is built from the row set's column metadata only when query.B() is set. Without
        /// B(), the query is returned unchanged and rows is never read.
        /// </summary>
        public static CacheQuery ExpandQueryWithCache(CacheQuery query, IRowSet rows)
        {
            TypedHashtable<string, DescriptorCollection> columnMap = null;
            CacheQuery result;

            if (query.B() != null)
            {
                columnMap = BuildColumnMap(query.B(), rows);
                result = ExpandStatement(query, columnMap, null);
            }
            else
            {
                result = query;
            }

            return result;
        }

        /// <summary>
        /// When B() is null or NeedsExpansion finds nothing to do, the same query object is
        /// returned, so an unchanged query keeps its identity. Otherwise the expanded target is
        /// handed to a new dialect from QueryStatement.CreateProvider through l, and the result of
        /// dialect.s() becomes the text of a new CacheQuery.
        /// </summary>
        public static CacheQuery ExpandStatement(CacheQuery query, TypedHashtable<string, DescriptorCollection> columnMap, QueryStatement statement)
        {
            IQueryTarget target;
            CacheQuery result = null;

            if (!(query.B() == null || !NeedsExpansion(query.B())))
            {
                target = ExpandTarget(query.B(), columnMap, statement);

                IDialect dialect = QueryStatement.CreateProvider();
                dialect.l(target);

                result = CacheQuery.h(dialect.s());
            }
            else
            {
                result = query;
            }

            return result;
        }

        /// <summary>
        /// A target needs expansion when j() holds for it, when its source chain does, or when its
        /// condition QV() leads into a nested query that does. The checks recurse through
        /// subqueries and joins and stop at the first one that is true.
        /// </summary>
        private static bool NeedsExpansion(IQueryTarget target)
        {
            bool needed = false, result;

            if (target.j())
            {
                needed = true;
            }
            else
            {
                needed = SourceNeedsExpansion(target.Qb());

                if (!needed)
                {
                    needed = ConditionNeedsExpansion(target.QV());
                }
            }

            result = needed;
            return result;
        }

        /// <summary>
        /// A null table needs nothing. Otherwise the table's own subquery is checked first. Then
        /// each table reached through the join chain is checked in turn, and the walk stops at the
        /// first table that needs expansion.
        /// </summary>
        private static bool SourceNeedsExpansion(TableReference2 table)
        {
            bool needed = false, result;
            TableReference2 joined;
            if (table != null)
            {
                if (table.HasSubquery())
                {
                    needed = NeedsExpansion(table.GetSubquery());
                }

                if (!needed)
                {
                    while (table.HasJoinClause())
                    {
                        joined = table.GetJoinClause().v();

                        needed = SourceNeedsExpansion(joined);

                        if (needed)
                        {
                            break;
                        }

                        table = joined;
                    }
                }
            }

            result = needed;
            return result;
        }

        /// <summary>
        /// Only two kinds of condition lead into nested queries: an ExpressionNode's context and an
        /// ExistsCondition's subquery. Any other condition, including null, counts as not needing
        /// expansion.
        /// </summary>
        private static bool ConditionNeedsExpansion(Condition condition)
        {
            bool needed = false, result;
            ExpressionNode node;
            ExistsCondition exists;

            if (condition is ExpressionNode)
            {
                node = (ExpressionNode)condition;

                needed = NeedsExpansion(node.GetContext());
            }
            else if (condition is ExistsCondition)
            {
                exists = (ExistsCondition)condition;

                needed = NeedsExpansion(exists.GetSubquery());
            }

            result = needed;

            return result;
        }

        /// <summary>
        /// Returns a copy of table with its subquery and join chain expanded. It also records, in
        /// expandedColumns and expandedNames, the column list that each table or subquery
        /// contributes to an unqualified star. expandedNames keeps insertion order, and
        /// ExpandTarget emits those columns in that order.
        /// </summary>
        private static TableReference2 ExpandTable(TableReference2 table, TypedHashtable<string, DescriptorCollection> columnMap, QueryStatement statement, TypedHashtable<string, ExpressionList<NamedExpression>> expandedColumns, ResultList<string> expandedNames)
        {
            TableReference2 result = table, joinedTable;
            IQueryTarget subquery;
            string subqueryName;
            ExpressionList<NamedExpression> subqueryColumns;
            NamedExpression column;
            TableReference2 aliasTable;
            string tableName;
            DescriptorCollection descriptors;
            ExpressionList<NamedExpression> tableColumns;
            int index;
            string columnTable;
            CommandType aliasColumn;
            AliasRef join;
            TypedHashtable<string, ExpressionList<NamedExpression>> joinColumns;
            ResultList<string> joinNames;
            TableReference2 expandedJoin;
            string joinName;
            ExpressionList<NamedExpression> joinNameColumns;
            TableReference2 expanded;

            if (table.HasSubquery())
            {
                subquery = table.GetSubquery();

                // The subquery is expanded first, so its own stars are resolved before its output
                // columns are read.
                subquery = ExpandTarget(subquery, columnMap, statement);

                subqueryName = MetadataHelper.Hw(subquery.I());

                subqueryColumns = new ExpressionList<NamedExpression>();
                {
                    ListEnumerator<NamedExpression> columns = subquery.Qg().T(); try { while (columns.MoveNext())
                {
                    column = columns.Current;
                    // A column reference coming from the subquery is re-pointed at this table's
                    // alias, keeping the column's alias as its name. Other expressions are kept as
                    // they are.
                    if (column is CommandType)
                    {
                        aliasTable = new TableReference2(result.GetAlias());

                        subqueryColumns.Add(new CommandType(aliasTable, column.Alias()));
                    }
                    else
                    {
                        subqueryColumns.Add(column);
                    }
                }} finally { if (columns != null) columns.Dispose(); }}

                expandedNames.Add(subqueryName);
                expandedColumns.Set(subqueryName, subqueryColumns);
                // Only the subquery changes. Catalog, schema, name, alias, join, parent and
                // details are copied, and the join is replaced further down from this copy.
                result = new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), table.GetJoinClause(), table.GetParent(), subquery, table.GetDetails());
            }
            else
            {
                tableName = MetadataHelper.Hw(table.GetTableName());

                // Same fallback as in ExpandTarget. A caller's map takes priority, and the
                // statement's map is used only when none was given.
                if (null == columnMap)
                {
                    if (statement != null)
                    {
                        columnMap = statement.GetColumnMap();
                    }
                }

                if (!(columnMap == null || !columnMap.ContainsKey(tableName)))
                {
                    descriptors = columnMap.Get(tableName);

                    tableColumns = new ExpressionList<NamedExpression>();

                    for (index = 0; index < descriptors.CountItems(); index++)
                    {
                        // Each column's table label comes from its InternalTableName metadata.
                        // When MetadataHelper.Hs holds for that value, the caption is used
                        // instead. A table with a different alias then overrides both with the
                        // alias, so the new references name the table as the FROM clause does.
                        columnTable = descriptors.GetColumnNameByIndex(index, "InternalTableName");

                        if (MetadataHelper.Hs(columnTable))
                        {
                            columnTable = descriptors.GetCaptionAt(index);
                        }

                        if (table.HasDifferentAlias())
                        {
                            columnTable = table.GetAlias();
                        }

                        aliasColumn = new CommandType(new TableReference2(columnTable), descriptors.GetDescriptionAt(index));
                        tableColumns.Add(aliasColumn);
                    }

                    // Plain tables are recorded under their alias, even though the map lookup used
                    // the Hw form of the table name.
                    expandedNames.Add(table.GetAlias());
                    expandedColumns.Set(table.GetAlias(), tableColumns);
                }
            }

            if (table.HasJoinClause())
            {
                join = table.GetJoinClause();

                joinedTable = join.v();

                // The joined table gets a fresh map and name list, so its entries can be merged
                // into the caller's collections afterwards under the first-wins rule below.
                joinColumns = new TypedHashtable<string, ExpressionList<NamedExpression>>();
                joinNames = new ResultList<string>();
                expandedJoin = ExpandTable(joinedTable, columnMap, statement, joinColumns, joinNames);

                join = new AliasRef(join.l(), expandedJoin, join.G(), join.B(), join.h());

                // Built from result rather than table, so an expanded subquery set above survives
                // next to the rebuilt join.
                result = new TableReference2(result.GetCatalog(), result.GetSchema(), result.GetTableName(), result.GetAlias(), join, result.GetParent(), result.GetSubquery(), result.GetDetails());

                if (joinColumns.GetCount() > 0)
                {
                    {
                        Cursor<string> names = joinNames.B(); try { while (names.MoveNext())
                    {
                        joinName = names.Current;
                        joinNameColumns = joinColumns.Get(joinName);

                        // A name that is already present keeps its first column list. New names
                        // are appended in the order the join chain produced them.
                        if (!expandedColumns.ContainsKey(joinName))
                        {
                            expandedColumns.Set(joinName, joinNameColumns);

                            expandedNames.Add(joinName);
                        }
                    }} finally { if (names != null) names.Dispose(); }}
                }
            }

            expanded = result;
            return expanded;
        }

        /// <summary>
        /// Rebuilds a SelectQuery or JoinQuery that needs expansion and returns any other target as
        /// is. For a select, every source is expanded first, which fills subqueryColumns and
        /// subqueryNames. Then each select item is replaced in order. The result is a new
        /// SelectQuery with the expanded columns and sources, and every other part copied from the
        /// original.
        /// </summary>
        private static IQueryTarget ExpandTarget(IQueryTarget target, TypedHashtable<string, DescriptorCollection> columnMap, QueryStatement statement)
        {
            SelectQuery select;
            ExpressionList<NamedExpression> columns, expandedColumns;
            Condition having, where;
            ExpressionList<IOrderItem> sortOrders;
            ExpressionList<SqlExpression> expressions;
            ExpressionList<TableReference2> sources, expandedSources;
            ExpressionList<ColumnDefinition2> definitions;
            bool distinct;
            SqlExpression selectExpression, targetExpression;
            TypedHashtable<string, ExpressionList<NamedExpression>> subqueryColumns;
            ResultList<string> subqueryNames;
            TableReference2 source, expandedSource;
            int columnIndex;
            NamedExpression column, subqueryColumn;
            string tableName;
            DescriptorCollection descriptors;
            int descriptorIndex;
            CommandType expandedColumn;
            string subqueryName, nameKey;
            ExpressionList<NamedExpression> nameColumns;
            ExpressionNode node;
            ExistsCondition exists;
            JoinQuery join, expandedJoin;
            IQueryTarget baseQuery, joinQuery;
            IQueryTarget result;

            if (target is SelectQuery && NeedsExpansion(target))
            {
                select = (SelectQuery)target;

                columns = select.GetColumns();

                having = select.GetHavingClause();

                where = select.GetWhereClause();

                sortOrders = select.GetSortOrders();

                expressions = select.GetExpressions();

                sources = select.GetSources();

                definitions = select.M();

                distinct = select.IsDistinct();

                selectExpression = select.w();

                targetExpression = ((IQueryTarget)select).q();

                expandedColumns = new ExpressionList<NamedExpression>();
                expandedSources = new ExpressionList<TableReference2>();

                subqueryColumns = new TypedHashtable<string, ExpressionList<NamedExpression>>();
                subqueryNames = new ResultList<string>();

                if (columnMap == null)
                {
                    if (statement != null)
                    {
                        columnMap = statement.GetColumnMap();
                    }
                }

                // With no map, or an empty one, stars have nothing to expand into, so the target
                // is returned unchanged and its nested subqueries are not expanded either.
                if (!(columnMap != null && columnMap.GetCount() > 0))
                {
                    result = target;
                }
                else
                {
                    {
                        ListEnumerator<TableReference2> sourceItems = sources.T(); try { while (sourceItems.MoveNext())
                {
                    source = sourceItems.Current;

                    expandedSource = ExpandTable(source, columnMap, statement, subqueryColumns, subqueryNames);

                    expandedSources.Add(expandedSource);
                }} finally { if (sourceItems != null) sourceItems.Dispose(); }}

                    for (columnIndex = 0; columnIndex < columns.r(); columnIndex++)
                    {
                        column = columns.E(columnIndex);

                        if (column is StarColumn)
                        {
                            // A qualified star is looked up by its lower-cased name first, then by
                            // the name target.G returns for it. If neither is in the map, continue
                            // leaves the star out of the expanded column list altogether.
                            if (column.TableNameText() != null)
                            {
                                tableName = column.TableNameText();

                                if (!columnMap.ContainsKey(tableName.ToLower()))
                                {
                                    tableName = target.G(tableName);
                                }

                                if (!(columnMap.ContainsKey(tableName.ToLower())))
                                {
                                    continue;
                                }

                                descriptors = columnMap.Get(tableName.ToLower());

                                for (descriptorIndex = 0; descriptorIndex < descriptors.CountItems(); descriptorIndex++)
                                {
                                    // Descriptors whose IsPseudoColumn value passes
                                    // MetadataHelper.B with a default of false are skipped. Each
                                    // remaining descriptor becomes a column reference on the
                                    // star's own table reference.
                                    if (!MetadataHelper.B(descriptors.GetColumnNameByIndex(descriptorIndex, "IsPseudoColumn"), false))
                                    {
                                        expandedColumn = new CommandType(column.TableName(), descriptors.GetDescriptionAt(descriptorIndex));
                                        expandedColumns.Add(expandedColumn);
                                    }
                                }
                            }
                            else if (subqueryColumns.GetCount() > 0)
                            {
                                {
                                    // An unqualified star takes every list that ExpandTable
                                    // recorded, in subqueryNames order. Those lists hold plain
                                    // tables as well as subqueries, because ExpandTable stores
                                    // both in the same map. With no recorded lists, the star is
                                    // dropped.
                                    Cursor<string> names = subqueryNames.B(); try { while (names.MoveNext())
                                {
                                    subqueryName = names.Current;

                                    nameKey = subqueryName;

                                    nameColumns = subqueryColumns.Get(nameKey);

                                    {
                                        ListEnumerator<NamedExpression> nameItems = nameColumns.T(); try { while (nameItems.MoveNext())
                                    {
                                        subqueryColumn = nameItems.Current;
                                        expandedColumns.Add(subqueryColumn);
                                    }} finally { if (nameItems != null) nameItems.Dispose(); }}
                                }} finally { if (names != null) names.Dispose(); }}
                            }
                        }
                        else
                        {
                            // Non-star items keep their original position among the expanded
                            // columns.
                            expandedColumns.Add(column);
                        }
                    }

                    // Only the nested query inside the WHERE condition is expanded. HAVING, sort
                    // orders and grouping expressions pass through unchanged.
                    if (where is ExpressionNode)
                    {
                        node = (ExpressionNode)where;

                        where = new ExpressionNode(ExpandTarget(node.GetContext(), columnMap, statement));
                    }
                    else if (where is ExistsCondition)
                    {
                        exists = (ExistsCondition)where;

                        where = new ExistsCondition(exists.M(), ExpandTarget(exists.GetSubquery(), columnMap, statement), exists.Right(), exists.w());
                    }

                    // target.n() and target.l() are carried over from the original target rather
                    // than taken from the select's own parts.
                    result = new SelectQuery(expandedColumns, having, where, sortOrders, expressions, select.IsAggregate(), expandedSources, definitions, distinct, selectExpression, targetExpression, target.n(), target.l());
                }
            }
            else if (target is JoinQuery && NeedsExpansion(target))
            {
                // Both sides of a join query are expanded independently with the same map and
                // statement, and join.l() is passed on unchanged.
                join = (JoinQuery)target;

                baseQuery = ExpandTarget(join.GetBaseQuery(), columnMap, statement);

                joinQuery = ExpandTarget(join.GetJoinQuery(), columnMap, statement);

                expandedJoin = new JoinQuery(baseQuery, join.l());

                expandedJoin.SetJoinQuery(joinQuery);

                result = expandedJoin;
            }
            else
            {
                result = target;
            }

            return result;
        }

        /// <summary>
        /// Matches each star in the select list to the run of row-set columns it produced, walking
        /// the select items and the row-set columns side by side with a start cursor. A null
        /// target, or one for which j() does not hold, gives an empty map.
        /// </summary>
        private static TypedHashtable<string, DescriptorCollection> BuildColumnMap(IQueryTarget target, IRowSet rows)
        {
            TypedHashtable<string, DescriptorCollection> map = new TypedHashtable<string, DescriptorCollection>();

            int start;
            ColumnInfo[] rowColumns;
            ResultList<NamedExpression> columns;
            NamedExpression column;
            StarColumn star;
            TableReference2 table;
            DescriptorCollection descriptors;
            string tableName;
            int index;
            bool internalMatch;
            ColumnInfo info;
            string columnTable, internalTable;
            string key;
            TypedHashtable<string, DescriptorCollection> result;

            if (target == null)
            {
                return map;
            }

            if (!target.j())
            {
                return map;
            }

            start = 0;

            rowColumns = rows.GetColumns();

            columns = new ResultList<NamedExpression>();
            {
                ListEnumerator<NamedExpression> items = target.Qg().T(); try { while (items.MoveNext())
            {
                column = items.Current;

                if (column is StarColumn)
                {
                    star = (StarColumn)column;
                    table = star.TableName();

                    // An unqualified star is split into one star per table: the primary source
                    // and, when target.C() holds, each joined table. All of them are cloned, so
                    // the original references are not shared. Each table's columns can then be
                    // matched as a separate run.
                    if (table == null)
                    {
                        columns.Add(new StarColumn((TableReference2)target.Qb().Clone()));

                        if (target.C())
                        {
                            ListEnumerator<AliasRef> joins = target.RR().T(); try { while (joins.MoveNext())
                            {
                                AliasRef join = joins.Current;
                                columns.Add(new StarColumn((TableReference2)join.v().Clone()));
                            }} finally { if (joins != null) joins.Dispose(); }
                        }
                    }
                    else
                    {
                        columns.Add(column);
                    }
                }
                else
                {
                    columns.Add(column);
                }
            }} finally { if (items != null) items.Dispose(); }}

            {
                // Example, with table names matching under HX and C() true: SELECT *, x FROM a
                // JOIN b, with row columns a.id, a.n, b.id, b.v and x from table a. The list
                // becomes star(a), star(b), x. star(a) takes indexes 0 and 1 and stops at b.id, so
                // start is 2. star(b) takes 2 and 3 and stops at x, so start is 4. x moves start
                // to 5. The map then holds a with id, n and b with id, v.
                Cursor<NamedExpression> entries = columns.B(); try { while (entries.MoveNext())
            {
                column = entries.Current;

                if (column is StarColumn)
                {
                    descriptors = new DescriptorCollection();

                    tableName = null;
                    index = start;
                    internalMatch = false;

                    for (; index < rowColumns.Length; index++)
                    {
                        info = rowColumns[index];

                        columnTable = info.k();
                        internalTable = info.T("InternalTableName");

                        // A row column with no table name at all advances start and is still
                        // added, so the next index again counts as the first column of the run.
                        if (columnTable == null && internalTable == null)
                        {
                            start++;
                        }
                        else if (index == start)
                        {
                            // At the first column of a run, a star that names a table must match
                            // it, by HX on the table name or by NamesEqual on the internal name.
                            // Otherwise the loop stops at once, the descriptors stay empty and
                            // start stays where it was.
                            if (column.TableName() != null)
                            {
                                internalMatch = NamesEqual(column.TableName().GetTableName(), internalTable);

                                if (!(MetadataHelper.HX(column.TableName().GetTableName(), columnTable) || internalMatch))
                                {
                                    break;
                                }
                            }

                            tableName = internalMatch ? internalTable : columnTable;
                        }
                        else
                        {
                            // Once a run has matched on the internal name, later columns are
                            // compared by their internal name too. The run ends at a column from
                            // another table, or at a column name it has already collected.
                            if (internalMatch)
                            {
                                columnTable = internalTable;
                            }

                            if (!NamesEqual(tableName, columnTable))
                            {
                                break;
                            }

                            descriptors.ClearIndex();

                            if (descriptors.ContainsKey(info.x()))
                            {
                                break;
                            }
                        }

                        descriptors.AddItem(info);
                    }

                    // When target.Qp finds the table, the display name of that table replaces the
                    // matched name. The name is then lower-cased to form the key, and only the
                    // first run stored under a key is kept.
                    table = target.Qp(tableName);

                    if (table != null)
                    {
                        tableName = table.GetDisplayName();
                    }

                    if (!MetadataHelper.Hs(tableName))
                    {
                        key = tableName.ToLower();

                        if (!map.ContainsKey(key))
                        {
                            map.Set(key, descriptors);
                        }
                    }

                    // The next star starts where this run stopped. Each non-star item consumes
                    // exactly one row column.
                    start = index;
                }
                else
                {
                    start++;
                }
            }} finally { if (entries != null) entries.Dispose(); }}

            result = map;

            return result;
        }

        /// <summary>
        /// A null first name equals only a null second name. Otherwise StringUtil2.n decides,
        /// including the case where only the second name is null.
        /// </summary>
        private static bool NamesEqual(string first, string second)
        {
            bool result;

            if (first == null)
            {
                result = second == first;
            }
            else
            {
                result = StringUtil2.n(first, second);
            }

            return result;
        }
    }
}
