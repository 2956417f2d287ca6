/*
 * Rewrites a select whose column list is wider than a configured slice size into narrower
 * subqueries, joined back together on the primary-key columns of the source tables.
 * BuildSlicedStatement splits the columns into slices and collects keys through
 * CollectAllPrimaryKeys. BuildJoinColumns then gives each slice its key references, adding any
 * missing key column to the slice. The slices are nested from last to first under an outer SELECT
 * * that carries the context filter or the original one. The method returns null when the
 * statement has another shape or fits in one slice.
 */
using System;
namespace QueryRewriting
{
    internal sealed class QueryRewriter3 : RewriterBase
    {
        private RewriteOptions options;
        /// <summary>
        /// Always false; CreateRewriteNode passes it to the base in place of the caller's flag.
        /// </summary>
        private bool preserveNodes;
        public QueryRewriter3(ExecutionContext context, QueryOptions queryOptions, RewriteOptions rewriteOptions) : base(context, queryOptions)
        {
            this.options = rewriteOptions;
            this.preserveNodes = false;
        }
        /// <summary>
        /// Names a slice by a prefix plus the index of its first column. For example, seven columns
        /// with slice size 3 give suffixes 0, 3 and 6.
        /// </summary>
        private string GetSliceName(int index)
        {
            return SqlHelper.d("VST_") + index;
        }
        /// <summary>
        /// Appends key columns in traversal order. First come those of the table itself when
        /// NameHelper.Q accepts it, then, recursively, those reached through c().V() and n(). This
        /// order fixes each key's position in every join-column list built later.
        /// </summary>
        private void CollectPrimaryKeys(SqlTable table, ItemList<ColumnReference2> keys, RewriteOptions rewriteOptions)
        {
            if (NameHelper.Q(table))
            {
                Column[] columns = rewriteOptions.z().Pl(table.d(), table.H(), table.V());
                bool found = false;
                for (int index = 0; index < columns.Length; index++)
                {
                    Column column = columns[index];
                    if (column.SA())
                    {
                        keys.Add(new ColumnReference(table, column.c()));
                        found = true;
                    }
                }
                if (!found)
                {
                    // A table that passes the check must have at least one column for which SA()
                    // holds, or no join condition could be formed.
                    throw new Exception("Primary key not found in '" + table.V() + "' in order to calculate a self-join query.");
                }
            }
            if (table.SF())
            {
                CollectPrimaryKeys(table.c().V(), keys, rewriteOptions);
            }
            if (table.SV())
            {
                CollectPrimaryKeys(table.n(), keys, rewriteOptions);
            }
        }
        private ItemList<ColumnReference2> CollectAllPrimaryKeys(ItemList<SqlTable> tables, ItemList<ColumnReference2> keys, RewriteOptions rewriteOptions)
        {
            foreach (SqlTable table in tables.H())
            {
                CollectPrimaryKeys(table, keys, rewriteOptions);
            }
            return keys;
        }
        /// <summary>
        /// Returns one join column per key, in key order, each pointing at the slice's alias. Keys
        /// from the same source table share one aliased slice table, created on first use. A key
        /// the slice lacks gets a new aliased column, added both to the slice and to addedColumns.
        /// </summary>
        private ItemList<ColumnReference2> BuildJoinColumns(ItemList<ColumnReference2> keys, string sliceName, ItemList<ColumnReference2> sliceColumns, ItemList<ColumnReference2> addedColumns)
        {
            KeyedMap<SqlTable, SqlTable> sliceTables = new KeyedMap<SqlTable, SqlTable>();
            ItemList<ColumnReference2> joinColumns = new ItemList<ColumnReference2>();
            foreach (ColumnReference2 key in keys.H())
            {
                SqlTable keyTable = key.GetTable();
                SqlTable sliceTable = sliceTables.c(keyTable);
                if (sliceTable == null)
                {
                    sliceTable = SqlTable.W(sliceName).k();
                    sliceTables.c(keyTable, sliceTable);
                }
                ColumnReference2 match = null;
                // A slice column matches a key when it is a plain ColumnReference with the same
                // name, and either both tables are null or both are set and agree on A().
                foreach (ColumnReference2 column in sliceColumns.H())
                {
                    if (!(column is ColumnReference))
                    {
                        continue;
                    }
                    if (!NameHelper.O(column.GetName(), key.GetName()))
                    {
                        continue;
                    }
                    SqlTable columnTable = column.GetTable();
                    SqlTable otherTable = key.GetTable();
                    if (columnTable == null || otherTable == null || !NameHelper.O(columnTable.A(), otherTable.A()))
                    {
                        if (columnTable == null && otherTable == null)
                        {
                            match = column;
                            break;
                        }
                    }
                    else
                    {
                        match = column;
                        break;
                    }
                }
                if (match == null)
                {
                    match = new ColumnReference(keyTable, key.GetName(), SqlHelper.d("VSPK"));
                    sliceColumns.Add(match);
                    addedColumns.Add(match);
                }
                // The join refers to the matched column by its alias rather than by its name.
                ColumnReference joinColumn = new ColumnReference(sliceTable, match.GetAlias());
                joinColumns.Add(joinColumn);
            }
            return joinColumns;
        }
        protected override JobHandle BuildSlicedStatement(ExecutionContext context)
        {
            // Only a wrapper holding exactly one Builder query is sliced; any other statement
            // yields null.
            TableStatement statement = context.qq().m().H();
            if (statement is ExpressionWrapper)
            {
                CacheList<JobHandle> queries = ((ExpressionWrapper)statement).c();
                if (queries != null && queries.Yq() == 1 && queries.ai(0) is Builder)
                {
                    Builder selectQuery = (Builder)queries.ai(0);
                    ItemList<ColumnReference2> columns = selectQuery.GetColumns();
                    // Slice width; a slice is closed once it holds this many columns.
                    int sliceSize = ((ExpressionWrapper)statement).d();
                    // When criteria are ignored, no context filter is fetched and each cloned
                    // slice query has F(null) applied.
                    bool ignoreCriteria = options.b().qm();
                    Expression criteria = ignoreCriteria ? null : context.vf(selectQuery.GetTable());
                    Expression originalCriteria = selectQuery.x();
                    KeyedMap<string, string> tableNames = new KeyedMap<string, string>();
                    CacheList<ItemList<ColumnReference2>> slices = new CacheList<ItemList<ColumnReference2>>();
                    CacheList<string> sliceNames = new CacheList<string>();
                    ItemList<ColumnReference2> slice = new ItemList<ColumnReference2>();
                    slices.Add(slice);
                    string sliceName = GetSliceName(0);
                    sliceNames.Add(sliceName);
                    // Fills the slices in column order. With seven columns and size 3 they hold
                    // columns 0-2, 3-5 and 6. The last-column check comes before the full-slice
                    // check, so exactly three columns with size 3 stay in one slice. A size of
                    // zero or less never splits. Both cases log a warning and return null.
                    for (int index = 0; index < columns.V(); index++)
                    {
                        ColumnReference2 column = columns.d(index);
                        string key = sliceName;
                        string tableName = null;
                        SqlTable table = column.GetTable();
                        if (table == null)
                        {
                            table = selectQuery.GetTable();
                        }
                        tableName = table.A();
                        key += tableName;
                        tableNames.c(key, tableName);
                        slice.Add(column);
                        if (index + 1 == columns.V())
                        {
                            if (slices.Yq() == 1)
                            {
                                ITracer tracer = TraceFactory.c((ContextHost)context);
                                tracer.WriteMessage("Slicing is not required", TraceLevel.Warning);
                                return null;
                            }
                            break;
                        }
                        if (slice.V() == sliceSize)
                        {
                            slice = new ItemList<ColumnReference2>();
                            slices.Add(slice);
                            sliceName = GetSliceName(index + 1);
                            sliceNames.Add(sliceName);
                        }
                    }
                    ItemList<ColumnReference2> keys = CollectAllPrimaryKeys(selectQuery.d(), new ItemList<ColumnReference2>(), options);
                    SqlTable joinedTable = null;
                    ItemList<ColumnReference2> previousJoinColumns = null;
                    // The outer query selects every column of the joined slices.
                    Builder outerQuery = new Builder(selectQuery.GetDialect());
                    ItemList<ColumnReference2> outerColumns = new ItemList<ColumnReference2>();
                    outerColumns.Add(new AllColumnsRef());
                    outerQuery.SetColumns(outerColumns);
                    SelectBuilder result = new SelectBuilder(outerQuery, false, SelectBuilder.SelectMode.Default);
                    // Builds from the last slice to the first. The last slice becomes the base
                    // table, and each earlier slice is inner-joined to the table built so far: its
                    // key columns must equal those of the slice after it.
                    for (int index = slices.Yq() - 1; index >= 0; index--)
                    {
                        ItemList<ColumnReference2> sliceColumns = slices.ai(index);
                        string currentName = sliceNames.ai(index);
                        Builder sliceQuery = (Builder)selectQuery.Clone();
                        if (ignoreCriteria)
                        {
                            sliceQuery.F(null);
                        }
                        sliceQuery = new SelectBuilder(sliceQuery, false, SelectBuilder.SelectMode.Default);
                        sliceQuery.SetColumns(sliceColumns);
                        if (criteria != null)
                        {
                            // With a context filter, each slice is also wrapped by SqlHelper.d
                            // together with that filter.
                            sliceQuery = SqlHelper.d(sliceQuery, "NESTED_QUERY", criteria);
                        }
                        if (index == slices.Yq() - 1)
                        {
                            previousJoinColumns = BuildJoinColumns(keys, currentName, sliceColumns, result.c());
                            joinedTable = SqlTable.p(sliceQuery).d(currentName).d();
                        }
                        else
                        {
                            ItemList<ColumnReference2> joinColumns = BuildJoinColumns(keys, currentName, sliceColumns, result.c());
                            Condition joinCondition = null;
                            // Pairs join columns by position, which relies on both lists following
                            // key order. For keys k1, k2 and k3 the condition is k3 AND (k2 AND
                            // k1). With a single key the loop stops after the first equality.
                            for (int position = 0; position < previousJoinColumns.V(); position++)
                            {
                                ColumnReference2 previousColumn = previousJoinColumns.d(position);
                                ColumnReference2 currentColumn = joinColumns.d(position);
                                Binary equality = new Binary((Expression)currentColumn, ComparisonOperator.Equal, (Expression)previousColumn);
                                if (position == 0)
                                {
                                    joinCondition = equality;
                                    if (previousJoinColumns.V() == 1)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    joinCondition = new Pair(equality, ConditionKind.And, joinCondition);
                                }
                            }
                            SqlJoin join = new SqlJoin(JoinKind.Inner, joinedTable, joinCondition);
                            joinedTable = SqlTable.k(null, null, "NESTED_QUERY").W(currentName).A(join).V(null).F(sliceQuery).b(null).x(null).z(null).k();
                            // The next, earlier slice joins against this slice's key columns.
                            previousJoinColumns = joinColumns;
                        }
                    }
                    result.SetTable(joinedTable);
                    // The outer filter is the context criteria when present, otherwise the
                    // select's own x(). Cloning keeps the outer query from sharing the expression
                    // object with the slices or the source select.
                    if (criteria != null)
                    {
                        result.F((Expression)criteria.Clone());
                    }
                    else
                    {
                        if (originalCriteria != null)
                        {
                            result.F((Expression)originalCriteria.Clone());
                        }
                    }
                    return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Ignores the preserve argument and always passes preserveNodes, which the constructor
        /// sets to false.
        /// </summary>
        protected override QueryResult CreateRewriteNode(QueryNode2 node, ExecutionContext context, bool preserve)
        {
            return base.CreateRewriteNode(node, context, preserveNodes);
        }
        protected override void FlattenSubqueries(ExecutionContext context, RuntimeSettings settings)
        {
            // The merge step runs unless DisableMergeOptimization is set to true; a missing
            // setting reads as false.
            bool disabled = ((ConfigurationProvider)context.qP()).PZ("DisableMergeOptimization", false);
            if (!disabled)
            {
                // It is also skipped when settings.qm() is true or the context has no current
                // command.
                if (!settings.qm() && context.qq() != null && context.qq().m() != null)
                {
                    JobHandle query = context.qq().m().y();
                    if (query is SelectBuilder)
                    {
                        // For a SelectBuilder, calls its O method with each join's V(), in join
                        // order.
                        foreach (SqlJoin join in query.fD().H())
                        {
                            ((SelectBuilder)query).O(join.V());
                        }
                    }
                }
            }
        }
    }
}
