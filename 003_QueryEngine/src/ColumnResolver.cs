/*
 * Tracks the node trees of a query's result, resolves their column references against table
 * metadata, and feeds the row items to a ResultSetFilter. GetPrimaryRows builds its lists once, on
 * first call. It splits the group items' roots into sorted primary rows, plus at most one flagged
 * (secondary) tree and one auxiliary (tertiary) tree, and counts the visible primary rows.
 * Configure then resolves every reference for each table, splices each expanded '*' into the
 * primary list, and UpdateResultRows republishes the collected items. SetGroups and AddRows must
 * run before the first GetPrimaryRows call, and SetRange must run before the per-table methods
 * that delegate to the QueryFilterBuilder it creates.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    internal class ColumnResolver : IExecutionState
    {

        /// <summary>
        /// GetPrimaryRows walks these groups' items up to their roots, so this must be set before
        /// its first call.
        /// </summary>
        private SortedMap<string, IResultGroup> groups;
        /// <summary>
        /// Null until GetPrimaryRows first builds it; that null check is what makes the build
        /// happen only once.
        /// </summary>
        private ResultList<INodeBase> primaryRows;
        /// <summary>
        /// Holds the flagged root followed by its flattened descendants, or stays empty when no
        /// root is flagged.
        /// </summary>
        private ResultList<INodeBase> secondaryRows = new ResultList<INodeBase>();
        /// <summary>
        /// Same layout as secondaryRows but for the auxiliary root, filled only when SetGroups
        /// enabled auxiliary roots.
        /// </summary>
        private ResultList<INodeBase> tertiaryRows = new ResultList<INodeBase>();
        /// <summary>
        /// Created by AddRows; it receives the collected row items in UpdateResultRows and is
        /// handed out by GetCursor.
        /// </summary>
        private ResultSetFilter resultFilter;
        /// <summary>
        /// Created once by SetRange; every per-table method at the end of the class delegates to
        /// it.
        /// </summary>
        private QueryFilterBuilder filterBuilder;
        private bool distinct = false;
        /// <summary>
        /// Number of visible primary rows, set in GetPrimaryRows and raised by Configure for each
        /// extra column a '*' expands to.
        /// </summary>
        private int resultCount = 0;
        private bool includeAuxiliary = false;

        /// <summary>
        /// SetColumns stores table lists here by index and GetResultsAt reads them; SetRange passes
        /// the whole map to the filter builder.
        /// </summary>
        private TypedHashtable<int, ResultList<TableReference2>> columnsByIndex = new TypedHashtable<int, ResultList<TableReference2>>();
        private int offset = 0;
        private int limit = 0;

        /// <summary>
        /// Gathers the IRowItem nodes of every primary row tree, then those under the secondary and
        /// tertiary roots, and hands the combined list to resultFilter, so resultFilter must
        /// already exist.
        /// </summary>
        private void UpdateResultRows()
        {
            ResultList<IRowItem> items = new ResultList<IRowItem>();

            foreach (INodeBase node in primaryRows)
            {
                items.AddRange(CollectItems(node));
            }

            ResultList<IRowItem> extraItems = new ResultList<IRowItem>();

            foreach (INodeBase node in secondaryRows)
            {
                extraItems.AddRange(CollectItems(node));
                // Only the first entry is visited: it is the root inserted at index 0, and
                // CollectItems already recurses through its whole subtree, so visiting the
                // flattened descendants too would add their items twice.
                break;
            }

            foreach (INodeBase node in tertiaryRows)
            {
                extraItems.AddRange(CollectItems(node));
                break;
            }

            // Secondary and tertiary items go after all primary items in the list passed on.
            foreach (IRowItem item in extraItems)
            {
                items.Add(item);
            }

            resultFilter.SetRows(items);
        }

        /// <summary>
        /// Replaces each node that has children with its flattened descendants but keeps editable
        /// nodes and leaves as they are; for example [A editable with children, B with leaf
        /// children C and D] becomes [A, C, D].
        /// </summary>
        private ResultList<INodeBase> Flatten(ResultList<IContainerNode> nodes)
        {
            ResultList<INodeBase> result = new ResultList<INodeBase>();

            foreach (IContainerNode node in nodes) {

                // Editable nodes are kept whole, so their children are never descended into.
                if (node is INodeEditable) {
                    result.Add(node);
                    continue;
                }
                
                ResultList<IContainerNode> children = node.GetChildren();

                if (children == null || children.Count == 0) {
                    result.Add(node);
                    continue;
                }

                result.AddRange(Flatten(children));
            }

            return result;
        }

        /// <summary>
        /// Resolves column references in the subtree under node for one table, children first. A
        /// plain reference gets its ColumnInfo set at baseIndex plus the column ordinal. A '*'
        /// reference is returned as a list of copies, one per column, which the caller splices in
        /// or binds to the parent. Anything else returns null.
        /// </summary>
        private ResultList<IRowItem> ResolveColumns(bool qualify, bool matchTable, TypedHashtable<string, ColumnInfo> columnMap, ColumnInfo[] columns, INodeBase node, TableReference2 table, int baseIndex, ResultList<INodeBase> rows)
        {

            ResultList<IContainerNode> children = node.GetChildren();
            ResultList<IRowItem> expanded = null;

            if (children != null)
            {

                foreach (IContainerNode child in children)
                {

                    // A child that was a '*' comes back as its expanded copies, and each copy is
                    // bound to this node in its place.
                    expanded = ResolveColumns(qualify, matchTable, columnMap, columns, child, table, baseIndex, rows);

                    if (expanded != null)
                    {
                        foreach (IRowItem item in expanded)
                        {
                            node.Bind(child, item);
                        }
                        // Reset so that a node which is not a '*' returns null rather than its
                        // last child's expansion.
                        expanded = null;
                    }
                }
            }

            if (node is IRowItem)
            {

                IRowItem rowItem = (IRowItem)node;
                // References aliased to another table are left for that table's pass, since
                // Configure visits every node once per table.
                if (!StringUtil.EqualsIgnoreCase(rowItem.GetPosition().GetAlias(), table.GetAlias()))
                {
                    return null;
                }

                bool recognized;

                if (StringUtil.EqualsIgnoreCase(rowItem.GetName(), "*"))
                {

                    expanded = new ResultList<IRowItem>();
                    recognized = true;

                    foreach (ColumnInfo column in columns)
                    {

                        // With matchTable set, columns of other tables are skipped, so a '*'
                        // expands only to this table's columns.
                        if (matchTable && !StringUtil.EqualsIgnoreCase(column.GetTableName(), table.GetAlias()))
                        {
                            continue;
                        }

                        // Each copy keeps the original's flags and function; the original '*' node
                        // itself gets no column set.
                        IRowItem copy = rowItem.WithFunction(rowItem.GetFlags(), rowItem.GetFunction());
                        expanded.Add(copy);

                        // For example, baseIndex 10 and ordinal 2 give index 12.
                        int index = baseIndex + column.GetOrdinal();
                        copy.SetItem(index, this.CreateColumn(qualify, column, table.GetAlias()));

                    }

                }
                else
                {
                    // Keys are lower-cased: name Price with alias T becomes 'price::t' when
                    // matchTable is set and 'price' otherwise, so columnMap must be keyed in lower
                    // case.
                    string key = matchTable ? rowItem.GetName() + "::" + rowItem.GetPosition().GetAlias() : rowItem.GetName();
                    key = key.ToLower();

                    recognized = columnMap.ContainsKey(key);
                    if (recognized)
                    {
                        ColumnInfo column = columnMap.Get(key);
                        int index = baseIndex + column.GetOrdinal();
                        rowItem.SetItem(index, this.CreateColumn(qualify, column, table.GetAlias()));
                    }

                }

                // An unknown name throws unless the item is a pseudo-column; for a '*' node
                // recognized is always true.
                if (!(recognized || rowItem.IsPseudoColumn()))
                {
                    throw new Exception("Column '" + node.GetDisplayName() + "' is not recognized");
                }
            }

            return expanded;

        }

        /// <summary>
        /// Returns the column unchanged when qualify is false. Otherwise it returns a copy that
        /// also carries the alias, and when the InternalTableName property is non-empty the copy's
        /// options have it cleared to an empty string.
        /// </summary>
        private ColumnInfo CreateColumn(bool qualify, ColumnInfo column, string alias)
        {

            if (!qualify)
            {
                return column;
            }

            string internalName = column.GetProperty("InternalTableName");

            ColumnOptions options = null;
            if (internalName != null && internalName.Length > 0)
            {
                options = column.CopyOptions();
                options.Set("InternalTableName", "");
            }

            column = new ColumnInfo(column, options);

            return new ColumnInfo(column.GetOrdinal(), column.GetName(), column.GetDataType(), alias, column);

        }

        public void SetDistinct(bool value)
        {
            distinct = value;
        }

        public bool HasResults()
        {
            return distinct;
        }

        /// <summary>
        /// auxiliary decides whether GetPrimaryRows moves auxiliary roots into the tertiary rows or
        /// keeps them among the primary roots.
        /// </summary>
        public void SetGroups(SortedMap<string, IResultGroup> value, bool auxiliary)
        {
            this.groups = value;
            includeAuxiliary = auxiliary;
        }

        /// <summary>
        /// Resolves the column references of all rows for each table in turn, then republishes the
        /// row items.
        /// </summary>
        public void Configure(bool qualify, bool matchTable, ResultList<TableReference2> tables, TypedHashtable<string, ColumnInfo> columnMap, ColumnInfo[] columns, int baseIndex)
        {

            ResultList<INodeBase> rows = new ResultList<INodeBase>();
            // Calling GetPrimaryRows here builds primaryRows if it is still null, since the loop
            // below reads the field directly.
            rows.AddRange(GetPrimaryRows());

            ResultList<IRowItem> expanded = null;

            foreach (TableReference2 table in tables)
            {

                // rows is a snapshot of primaryRows, so the loop can splice expansions into
                // primaryRows while iterating the copy.
                rows.Clear();
                rows.AddRange(primaryRows);

                // position tracks where the current snapshot node now sits in primaryRows.
                int position = 0;

                foreach (INodeBase node in rows)
                {

                    expanded = ResolveColumns(qualify, matchTable, columnMap, columns, node, table, baseIndex, rows);

                    // An empty expansion leaves the node in place.
                    if (expanded != null && expanded.Count > 0)
                    {

                        primaryRows.RemoveAt(position);

                        int insertAt = position;
                        foreach (IRowItem item in expanded)
                        {
                            primaryRows.Insert(insertAt++, item);
                        }

                        // For example, primaryRows [a, *, b] with a '*' over three columns becomes
                        // [a, c1, c2, c3, b]; position moves from 1 by 2 and then by 1 to 4, where
                        // b now sits, and resultCount grows by 2.
                        int added = expanded.Count - 1;
                        position += added;
                        resultCount += added;
                    }

                    position++;
                }

                // Only the root at index 0 is resolved, since the recursion reaches its whole
                // subtree; expansions there are bound to their parents and not spliced into any
                // list.
                foreach (INodeBase node in secondaryRows)
                {
                    ResolveColumns(qualify, matchTable, columnMap, columns, node, table, baseIndex, rows);
                    break;
                }

                foreach (INodeBase node in tertiaryRows)
                {
                    ResolveColumns(qualify, matchTable, columnMap, columns, node, table, baseIndex, rows);
                    break;
                }

            }

            UpdateResultRows();
        }

        /// <summary>
        /// Must run before the primary rows are built, because UpdateResultRows writes the rows
        /// into the filter created here.
        /// </summary>
        public void AddRows(ResultList<QueryParameter> rows, ExpressionClassifier classifier)
        {
            resultFilter = new ResultSetFilter(rows, classifier);

        }

        public IResultBatch GetCursor()
        {
            // Makes sure the rows are built and pushed into the filter before the filter is
            // returned.
            GetPrimaryRows();
            return resultFilter;
        }

        private ResultList<IRowItem> CollectItems(INodeBase node)
        {

            ResultList<IRowItem> items = new ResultList<IRowItem>();

            ResultList<IContainerNode> children = node.GetChildren();
            if (children != null)
            {

                foreach (IContainerNode child in children)
                {
                    items.AddRange(CollectItems(child));
                }

            }

            if (node is IRowItem)
            {
                items.Add((IRowItem)node);
            }

            return items;
        }

        /// <summary>
        /// Shared placeholder value; the dictionary in GetPrimaryRows is used only as a set of
        /// roots.
        /// </summary>
        private static object PresentValue = new Object();

        /// <summary>
        /// Builds primaryRows on the first call and returns the cached list afterwards. Each group
        /// item is followed up to its root. Flagged roots go to the secondary rows, auxiliary ones
        /// (when enabled) to the tertiary rows, and the rest are kept once each, sorted by group
        /// index.
        /// </summary>
        public ResultList<INodeBase> GetPrimaryRows()
        {

            if (primaryRows != null)
            {
                return primaryRows;
            }

            INodeBase secondaryRoot = null, tertiaryRoot = null;
            Dictionary<INodeBase, object> roots = new Dictionary<INodeBase, object>();

            foreach (IResultGroup group in this.groups.Values)
            {

                foreach (IContainerNode item in group.GetItems())
                {

                    INodeBase root = item;
                    while (root.GetParent() != null)
                    {
                        root = root.GetParent();
                    }

                    if (root.IsFlagged())
                    {
                        // If several roots are flagged, the last one seen wins; the same holds for
                        // tertiaryRoot.
                        secondaryRoot = root;
                    }
                    else if (includeAuxiliary && root.IsAuxiliary())
                    {
                        tertiaryRoot = root;
                    }
                    else
                    {

                        // Several items under one root add that root only once.
                        if (roots.ContainsKey(root))
                        {
                            continue;
                        }

                        roots.Add(root, PresentValue);

                    }

                }

            }


            if (secondaryRoot != null)
            {
                this.secondaryRows = Flatten(secondaryRoot.GetChildren());
                // The root goes first so that UpdateResultRows and Configure, which visit only the
                // first entry, reach the whole tree through it.
                this.secondaryRows.Insert(0, secondaryRoot);
            }

            if (tertiaryRoot != null)
            {
                tertiaryRows = Flatten(tertiaryRoot.GetChildren());
                tertiaryRows.Insert(0, tertiaryRoot);
            }


            ResultList<INodeBase> ordered = new ResultList<INodeBase>();
            foreach (INodeBase root in roots.Keys)
            {
                ordered.Add(root);
            }

            INodeBase[] sorted = ordered.ToArray();
            // Array.Sort is not stable, so roots with equal group indexes may come out in any
            // order.
            Array.Sort(sorted, new ColumnOrderComparer());

            resultCount = 0;

            foreach (INodeBase node in sorted)
            {
                // Hidden, auxiliary and fixed roots stay in the list but are not counted;
                // ComparisonFilter and LogicalFilter nodes report themselves as fixed.
                if (node.IsHidden() || node.IsAuxiliary() || node.IsFixed())
                {
                    continue;
                }
                ++resultCount;
            }

            ordered.Clear();
            ordered.AddRange(sorted);
            // Must be set before UpdateResultRows, which iterates this field.
            this.primaryRows = ordered;
            UpdateResultRows();
            return ordered;

        }

        /// <summary>
        /// Orders nodes by ascending group index; for example, indexes 3 and 1 give 2, so the node
        /// with index 1 sorts first.
        /// </summary>
        public sealed class ColumnOrderComparer : IComparer<INodeBase>
        {

            public int Compare(INodeBase left, INodeBase right)
            {
                int difference = left.GetGroupIndex() - right.GetGroupIndex();
                return difference;
            }

        }

        public int GetResultCount()
        {
            return resultCount;
        }

        public int GetOffset()
        {
            return offset;
        }

        public void SetOffset(int value)
        {
            this.offset = value;
        }

        public int GetLimit()
        {
            return limit;
        }

        public void SetLimit(int value)
        {
            limit = value;
        }

        public ResultList<INodeBase> GetSecondaryRows()
        {
            return this.secondaryRows;
        }

        public ResultList<INodeBase> GetTertiaryRows()
        {
            return tertiaryRows;
        }

        public ResultList<TableReference2> GetResultsAt(int index)
        {
            return columnsByIndex.Get(index);
        }

        /// <summary>
        /// Creates the map again if it was set to null, then stores or replaces the list at index.
        /// </summary>
        public void SetColumns(int index, ResultList<TableReference2> tables)
        {
            if (columnsByIndex == null)
            {
                columnsByIndex = new TypedHashtable<int, ResultList<TableReference2>>();
            }
            columnsByIndex.Set(index, tables);
        }

        /// <summary>
        /// Only the first call creates the filter builder, and later calls are ignored even if they
        /// pass other values. The arguments, not the offset and limit fields, go to the builder,
        /// and resultFilter must already exist.
        /// </summary>
        public void SetRange(int offset, int length)
        {

            if (filterBuilder == null)
            {
                filterBuilder = new QueryFilterBuilder(columnsByIndex, GetPrimaryRows(), offset, length, resultFilter.GetStatus());
            }

        }

        /// <summary>
        /// This method and the three after it only delegate to the filter builder, so SetRange must
        /// have been called first.
        /// </summary>
        public bool IsSorted(TableReference2 table)
        {
            return filterBuilder.IsAlwaysFalse(table);
        }

        public string GetBindingName(TableReference2 table)
        {
            return filterBuilder.BuildWhereClause(table);
        }

        public ResultList<QueryParameter> GetRowsFor(TableReference2 table)
        {
            return filterBuilder.GetColumnValues(table);
        }

        public SortedMap<IRowItem, FlagState> GetBinding(TableReference2 table, int index)
        {
            return filterBuilder.GetConditionSet(table, index);
        }

    }
}
