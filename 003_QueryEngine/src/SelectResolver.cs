/*
 * Resolves the columns named by a SELECT query against its source tables, and records each
 * resolved column in a map keyed by table and column. CreateResultSet runs the passes in order:
 * join chaining, the select list, WHERE, GROUP BY with ORDER BY, HAVING, then limit and offset.
 * Each pass builds a node tree through BuildExpression, gathers its leaf row items with
 * ResolveClauses and binds each to a table in ExpandColumn. AssignColumnNumbers then folds this
 * resolver's map into the next resolver's map, checks where * may appear and hands this map's
 * per-table groups, with orderByAggregated, to the execution state.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Overrides the base node's hooks CreateResultSet, ResetState, AssignColumnNumbers and
    /// ResolveProjection; the other members support those hooks.
    /// </summary>
    internal class SelectResolver : NodeBase<ITableStore>
    {
        /// <summary>
        /// I() runs before the executor is stored. Every subquery node that BuildExpression creates
        /// later receives this executor.
        /// </summary>
        internal SelectResolver(ITableStore store, IQueryExecutor executor, ISqlExpression query, NodeBase<ITableStore> previous) : base(store, query, previous)
        {
            I();
            this.executor = executor;
        }

        /// <summary>
        /// Maps a dotted "table.column" key to every row item filed under it, with keys compared
        /// through CaseInsensitiveComparer. It also hands out automatic group indexes, and caches
        /// the per-table grouping once GetKeyCount builds it.
        /// </summary>
        public sealed class ColumnMap : SortedMap<string, ColumnMap.ColumnEntry>
        {
            public ColumnMap() : base(new CaseInsensitiveComparer())
            {
            }

            /// <summary>
            /// A node for which IsFixed, JK or JO holds gets int.MaxValue, the largest index
            /// possible. Otherwise a non-negative requested order is kept. A negative one draws the
            /// next automatic number: nextOrder starts at -1 and rises by 10000 each time, giving
            /// 9999, 19999, 29999 and so on. The gaps leave room for MergeColumns, which numbers a
            /// star's columns upward from the star's own index.
            /// </summary>
            private int GetOrder(int order, IContainerNode node)
            {
                if (node != null && (node.IsFixed() || node.JK() || node.JO()))
                {
                    return int.MaxValue;
                }
                if (order >= 0)
                {
                    return order;
                }
                nextOrder += 10000;
                return nextOrder;
            }

            /// <summary>
            /// Table part first, then the name. For example, table "T" and name "id" give "T.id".
            /// MergeColumns builds its lookup keys in the same dotted form by hand.
            /// </summary>
            private string MakeKey(string name, string table)
            {
                string key = table + "." + name;
                return key;
            }

            /// <summary>
            /// The table part of the key comes from GetAlias and the name part from GetAlias2. The
            /// ColumnEntry is created on first use, so later references to the same key share it.
            /// The entry stores what WithFunction returns in AddNode, not the item passed in.
            /// </summary>
            public void AddEntry(int flags, int order, IRowItem item)
            {
                ColumnEntry entry;
                string key = MakeKey(item.GetAlias2(), item.GetAlias());
                if (ContainsKey(key))
                {
                    entry = Lookup(key);
                }
                else
                {
                    entry = new ColumnEntry();
                    Replace(key, entry);
                }
                entry.AddNode(flags, GetOrder(order, item), item);
            }

            /// <summary>
            /// Expects an item whose GetFunction yields its ColumnEntry, as the nodes built by
            /// AddNode's WithFunction call do. The END.Check rejects an item with no entry. Once
            /// h() of the entry's list is zero, the whole key is dropped from the map.
            /// </summary>
            public void RemoveEntry(IRowItem item)
            {
                ColumnEntry entry = item.GetFunction();
                string key = MakeKey(item.GetAlias2(), item.GetAlias());
                END.Check(entry != null, "Associated node is not assigned");
                entry.GetEntries().Remove(item);
                if (entry.GetEntries().h() == 0)
                {
                    Remove(key);
                }
            }

            /// <summary>
            /// Regroups every stored item by the qualified name of its bound table. Two items under
            /// different keys whose tables share a qualified name land in one ColumnGroup. The
            /// result is cached in groupCache on the first call and returned unchanged afterwards,
            /// so later AddEntry or RemoveEntry calls do not alter it. In this class it is reached
            /// only through GetColumnGroups, after MergeColumns.
            /// </summary>
            public SortedMap<string, IResultGroup> GetKeyCount()
            {
                if (groupCache != null)
                {
                    return groupCache;
                }
                var groups = new SortedMap<string, IResultGroup>(new CaseInsensitiveComparer());
                foreach (ColumnEntry entry in Values)
                {
                    using (Cursor<IRowItem> cursor = entry.GetEntries().B())
                    {
                        while (cursor.MoveNext())
                        {
                            IRowItem item = cursor.Current;
                            // Every item is expected to be bound here. RegisterColumn, the path
                            // ExpandColumn uses to add items, requires GetPosition to be non-null.
                            string tableName = item.GetPosition().GetQualifiedName();
                            if (groups.ContainsKey(tableName))
                            {
                                IResultGroup group = groups.Lookup(tableName);
                                group.Add2(item);
                            }
                            else
                            {
                                ColumnGroup group = new ColumnGroup();
                                group.Add2(item);
                                groups.Replace(tableName, group);
                            }
                        }
                    }
                }
                groupCache = groups;
                return groups;
            }

            /// <summary>
            /// Holds every row item filed under one key. Each stored item refers back to this entry
            /// through WithFunction, which is how RemoveEntry finds it.
            /// </summary>
            public sealed class ColumnEntry
            {
                public ColumnEntry()
                {
                }

                /// <summary>
                /// Requires a non-null item. WithFunction supplies a node carrying the flags and
                /// this entry, and that node gets the chosen group index. When the item has a
                /// parent, the parent's Bind receives the item and the new node, as ResolveClauses
                /// does with a column and the node resolved from it. Only the new node goes into
                /// the list.
                /// </summary>
                public void AddNode(int flags, int order, IRowItem item)
                {
                    END.RequireTrue((item != null));
                    INodeBase parent = item.GetParent();
                    var copy = item.WithFunction(flags, this);
                    copy.SetGroupIndex(order);
                    if (parent != null)
                    {
                        parent.Bind(item, copy);
                    }
                    this.entries.Add(copy);
                }

                /// <summary>
                /// Counts only items that are not IsFixed, so one plain item plus any number of
                /// fixed ones gives false. For entries [plain, fixed, plain] the count is 2 and the
                /// result is true. MergeColumns raises the duplicate-column error on true.
                /// </summary>
                public bool HasMultipleUnits()
                {
                    int count = 0;
                    using (Cursor<IRowItem> cursor = this.entries.B())
                    {
                        while (cursor.MoveNext())
                        {
                            IRowItem item = cursor.Current;
                            if (!item.IsFixed())
                            {
                                count++;
                            }
                        }
                    }
                    return count > 1;
                }

                /// <summary>
                /// Hands out the entry's own list rather than a new one, so RemoveEntry's Remove
                /// call changes this entry directly.
                /// </summary>
                public ResultList<IRowItem> GetEntries()
                {
                    var result = this.entries;
                    return result;
                }

                private ResultList<IRowItem> entries = new ResultList<IRowItem>();
            }

            private int nextOrder = -1;
            private SortedMap<string, IResultGroup> groupCache = null;
        }

        /// <summary>
        /// The list type GetKeyCount builds per table, exposed through IResultGroup. The count
        /// field starts at -1 and changes only through SetCount; nothing here ties it to the number
        /// of items.
        /// </summary>
        public sealed class ColumnGroup : ResultList<IRowItem>, IResultGroup
        {
            public ColumnGroup()
            {
                count = -1;
            }

            public int GetCount()
            {
                int result = count;
                return result;
            }

            public void SetCount(int value)
            {
                count = value;
            }

            /// <summary>
            /// Returns the group itself, so callers iterate over, and can change, the same list.
            /// </summary>
            public ResultList<IRowItem> GetItems()
            {
                ResultList<IRowItem> items = this;
                return items;
            }

            public void Add2(IRowItem item)
            {
                this.Add(item);
            }

            private int count;
        }

        /// <summary>
        /// Folds this resolver's map (source) into the next resolver's map (target). With no next
        /// resolver, target is null and nothing changes. Each * in target is expanded into source
        /// columns, and each other target column takes data from the source entry with the matching
        /// key. Every fixed source item is then added to target.
        /// </summary>
        private void MergeColumns(ColumnMap target, ColumnMap source, int start)
        {
            if (target == null)
            {
                return;
            }
            // Target's items are copied into a separate list first, because the loop below removes
            // from and adds to target. A SortedDictionary enumerator fails if its map changes
            // while it is being walked.
            var columns = new ResultList<IRowItem>();
            using (SortedDictionary<string, ColumnMap.ColumnEntry>.ValueCollection.Enumerator entries = target.Values.GetEnumerator())
            {
                while (entries.MoveNext())
                {
                    ColumnMap.ColumnEntry entry = entries.Current;
                    using (Cursor<IRowItem> cursor = entry.GetEntries().B())
                    {
                        while (cursor.MoveNext())
                        {
                            IRowItem item = cursor.Current;
                            columns.Add(item);
                        }
                    }
                }
            }
            using (Cursor<IRowItem> cursor = columns.B())
            {
                while (cursor.MoveNext())
                {
                    IRowItem column = cursor.Current;
                    string name = column.GetName();
                    string tableName = column.GetPosition().GetTableName();
                    // Each source entry, in source key order, contributes its first item that is
                    // not IsFixed, numbered order, order+1 and so on from the star's group index.
                    // For example, a star at 9999 over entries a, b and c yields 9999, 10000 and
                    // 10001. An entry with more than one non-fixed item raises the
                    // duplicate-column error before anything is added.
                    if (name.Equals("*"))
                    {
                        int order = column.GetGroupIndex();
                        using (SortedDictionary<string, ColumnMap.ColumnEntry>.ValueCollection.Enumerator entries = source.Values.GetEnumerator())
                        {
                            while (entries.MoveNext())
                            {
                                ColumnMap.ColumnEntry entry = entries.Current;
                                if (entry.HasMultipleUnits())
                                {
                                    ThrowDuplicateColumn(column.GetName(), column.GetPosition());
                                }
                                // The star's own item is taken out of target before its
                                // replacement columns are added.
                                target.RemoveEntry(column);
                                using (Cursor<IRowItem> inner = entry.GetEntries().B())
                                {
                                    while (inner.MoveNext())
                                    {
                                        IRowItem sourceItem = inner.Current;
                                        if (sourceItem.IsFixed())
                                        {
                                            continue;
                                        }
                                        target.AddEntry(sourceItem.GetFlags(), order++, sourceItem);
                                        break;
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    // Non-star columns are looked up in source by a key in the same dotted form
                    // MakeKey produces, built here from GetTableName and GetName.
                    string key = tableName + "." + name;
                    if (source.ContainsKey(key))
                    {
                        ColumnMap.ColumnEntry entry = source.Lookup(key);
                        if (entry.HasMultipleUnits())
                        {
                            ThrowDuplicateColumn(column.GetName(), column.GetPosition());
                        }
                        // After the HasMultipleUnits check, at most one non-fixed item remains
                        // under the key, so CopyFrom runs once at most.
                        using (Cursor<IRowItem> inner = entry.GetEntries().B())
                        {
                            while (inner.MoveNext())
                            {
                                IRowItem sourceItem = inner.Current;
                                if (sourceItem.IsFixed())
                                {
                                    continue;
                                }
                                column.CopyFrom(sourceItem);
                            }
                        }
                    }
                }
            }
            // The loops above skip fixed source items, so they are added here. Order -1 still ends
            // up as int.MaxValue, because GetOrder checks IsFixed before looking at the order.
            using (SortedDictionary<string, ColumnMap.ColumnEntry>.ValueCollection.Enumerator entries = source.Values.GetEnumerator())
            {
                while (entries.MoveNext())
                {
                    ColumnMap.ColumnEntry entry = entries.Current;
                    using (Cursor<IRowItem> cursor = entry.GetEntries().B())
                    {
                        while (cursor.MoveNext())
                        {
                            IRowItem sourceItem = cursor.Current;
                            if (sourceItem.IsFixed())
                            {
                                target.AddEntry(sourceItem.GetFlags(), -1, sourceItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only bound columns may enter the map. The flags come from k(), and order -1 asks
        /// GetOrder for an automatic number.
        /// </summary>
        private void RegisterColumn(IRowItem column)
        {
            END.RequireTrue(column.GetPosition() != null);
            columnMap.AddEntry(k(), -1, column);
        }

        /// <summary>
        /// Binds an unbound column to one of the given tables, then registers it; a column that
        /// already has a table is registered as it is. When tables.h() is zero, the unknown-column
        /// error is raised. When it is above one and the column is not a pseudo column, a * is
        /// expanded per table and any other name is rejected as specified multiple times. Otherwise
        /// the column is bound to tables.Ru(0).
        /// </summary>
        protected void ExpandColumn(IRowItem column, ResultList<TableReference2> tables)
        {
            END.RequireTrue(column != null);
            // Precondition: the column has a source or a non-empty name.
            END.RequireTrue(column.HasSource() || !StringUtil.IsNullOrEmpty(column.GetName()));
            TableReference2 table = column.GetPosition();
            if (table == null)
            {
                string name = column.GetName();
                ResultList<TableReference2> candidates = tables;
                if (candidates.h() == 0)
                {
                    ThrowUnknownColumn(column, null);
                }
                if (candidates.h() > 1 && !column.IsPseudoColumn())
                {
                    // For a * over two tables A and B, two copies are registered, one bound to A
                    // and one to B, and the original star is not registered.
                    if (StringUtil2.n(name, "*"))
                    {
                        using (Cursor<TableReference2> cursor = candidates.B())
                        {
                            while (cursor.MoveNext())
                            {
                                TableReference2 candidate = cursor.Current;
                                // Each copy keeps the column's flags and GetFunction value but
                                // gets its own binding.
                                IRowItem copy = column.WithFunction(column.GetFlags(), column.GetFunction());
                                copy.SetBinding(candidate);
                                RegisterColumn(copy);
                            }
                        }
                        return;
                    }
                    ThrowDuplicateColumn(name, null);
                }
                table = candidates.Ru(0);
                column.SetBinding(table);
            }
            RegisterColumn(column);
        }

        /// <summary>
        /// Function calls split three ways. The five names AVG, COUNT, MIN, MAX and SUM become EuR
        /// nodes, DISTINCT becomes a DistinctNode, and any other name is looked up through the
        /// store's FindFunction. A non-function named expression with an inner expression is built
        /// from that inner expression under its own alias. A CommandType becomes a TableColumn, and
        /// anything else is rejected.
        /// </summary>
        private IContainerNode BuildNamedNode(NamedExpression expression, INodeBase parent, bool isHaving)
        {
            if (expression is FunctionCall2 function)
            {
                IContainerNode node = null;
                string name = function.Name();
                if (name != null)
                {
                    // Upper-casing matters only for the name passed on to FindFunction, CastColumn
                    // and IRowKey, since the comparisons below ignore case.
                    name = name.ToUpper();
                }
                bool detached = false;
                if (StringUtil.EqualsIgnoreCase(name, "AVG") || StringUtil.EqualsIgnoreCase(name, "COUNT") || StringUtil.EqualsIgnoreCase(name, "MIN") || StringUtil.EqualsIgnoreCase(name, "MAX") || StringUtil.EqualsIgnoreCase(name, "SUM"))
                {
                    node = new EuR(function, parent);
                }
                else if (StringUtil.EqualsIgnoreCase(name, "DISTINCT"))
                {
                    node = new DistinctNode(function, parent);
                }
                else
                {
                    ITableStore store = f();
                    var invoker = store.FindFunction(name);
                    END.RequireTrue(invoker != null);
                    // A function for which IsNullable holds becomes a single ERj node. Its
                    // arguments are built only so CollectTables can see which tables they read,
                    // and at most one alias may result. For example, f(A.x, A.y) passes, while
                    // f(A.x, B.y) throws.
                    if (invoker != null && invoker.IsNullable())
                    {
                        var tables = new TypedHashtable<string, TableReference2>();
                        using (var arguments = function.GetArguments().T())
                        {
                            while (arguments.MoveNext())
                            {
                                SqlExpression argument = arguments.Current;
                                var argumentNode = BuildExpression(argument, function.Alias(), null, null, isHaving);
                                CollectTables(argumentNode, tables);
                            }
                        }
                        if (tables.GetCount() > 1)
                        {
                            throw new Exception("Statement clause with server-side function is not supported: " + IDialect.r().WH(function));
                        }
                        TableReference2 table = null;
                        // Takes whichever table the hashtable holds, or leaves null when no
                        // argument is bound to a table.
                        foreach (TableReference2 candidate in tables.GetValueCollection())
                        {
                            table = candidate;
                            break;
                        }
                        IContainerNode serverNode = new ERj(function, parent, table);
                        return serverNode;
                    }
                    // Under a parent for which Ju, IsFixed, JK or JO holds, the call becomes a
                    // CastColumn tied to the invoker. Elsewhere it becomes an IRowKey marked
                    // detached.
                    if ((parent != null) && (parent.Ju() || parent.IsFixed() || parent.JK() || parent.JO()))
                    {
                        node = new CastColumn(function, name, parent, invoker);
                    }
                    else
                    {
                        node = new IRowKey(name, parent);
                        detached = true;
                    }
                }
                // Arguments are attached in order through Bind(null, ...). For a detached node
                // they are built with no parent, yet still bound to that node.
                using (var arguments = function.GetArguments().T())
                {
                    while (arguments.MoveNext())
                    {
                        SqlExpression argument = arguments.Current;
                        var argumentNode = BuildExpression(argument, function.Alias(), (detached) ? null : node, null, isHaving);
                        node.Bind(null, argumentNode);
                    }
                }
                return node;
            }
            SqlExpression inner = expression.Inner();
            if (inner != null)
            {
                var result = BuildExpression(inner, expression.Alias(), parent, null, isHaving);
                return result;
            }
            if (expression is CommandType)
            {
                var column = new TableColumn(expression, parent, expression.TableName());
                return column;
            }
            throw new Exception("Not supported clause: " + expression.Name());
        }

        /// <summary>
        /// Walks the tree depth first, children before the node itself. Each bound row item's table
        /// is stored under its upper-cased alias, so "a" and "A" share one key. Unbound items,
        /// tables without an alias, and aliases for which StringUtil2.n holds against
        /// ResultColumn.ConstMarker are skipped.
        /// </summary>
        private void CollectTables(INodeBase node, TypedHashtable<string, TableReference2> tables)
        {
            if (node.GetChildren() != null)
            {
                using (Cursor<IContainerNode> cursor = node.GetChildren().B())
                {
                    while (cursor.MoveNext())
                    {
                        INodeBase child = cursor.Current;
                        CollectTables(child, tables);
                    }
                }
            }
            if (node is IRowItem)
            {
                TableReference2 table = ((IRowItem)node).GetPosition();
                if (table != null)
                {
                    string alias = table.GetAlias();
                    if (alias != null && !StringUtil2.n(alias, ResultColumn.ConstMarker))
                    {
                        tables.Set(alias.ToUpper(), table);
                    }
                }
            }
        }

        /// <summary>
        /// Each operand is built with the new filter node as its parent. Logical and comparison
        /// conditions fill their two sides through r and s, while a not condition Binds its single
        /// operand and is the only case here that passes source down. Any other condition type is
        /// rejected.
        /// </summary>
        private IContainerNode BuildCondition(Condition condition, INodeBase parent, AliasRef source, bool isHaving)
        {
            if (condition is LogicalCondition)
            {
                var node = new LogicalFilter((LogicalCondition)condition, parent, source, isHaving);
                node.r(BuildExpression(((LogicalCondition)condition).Left(), null, node, null, isHaving));
                node.s(BuildExpression(((LogicalCondition)condition).Right(), null, node, null, isHaving));
                return node;
            }
            if (condition is ComparisonCondition)
            {
                var node = new ComparisonFilter((ComparisonCondition)condition, parent, source, isHaving);
                SqlExpression left = ((ComparisonCondition)condition).Left();
                SqlExpression right = ((ComparisonCondition)condition).Right();
                // A side that is missing gets the Integer constant "true", so an operand with no
                // right side is compared against true. When both sides are missing,
                // BuildExpression later substitutes NULL for each.
                if (left == null && right != null)
                {
                    left = new ColumnDefinition2(ParameterDirection2.Integer, "true");
                }
                if (right == null && left != null)
                {
                    right = new ColumnDefinition2(ParameterDirection2.Integer, "true");
                }
                IContainerNode leftNode = BuildExpression(left, null, node, null, isHaving);
                IContainerNode rightNode = BuildExpression(right, null, node, null, isHaving);
                node.r(leftNode);
                node.s(rightNode);
                return node;
            }
            if (condition is NotCondition)
            {
                var node = new NotNode((NotCondition)condition, parent, source, isHaving);
                node.Bind(null, BuildExpression(((NotCondition)condition).GetOperand(), null, node, source, isHaving));
                return node;
            }
            throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
        }

        /// <summary>
        /// Dispatches on runtime type in a fixed order: named expressions, conditions, constants,
        /// subqueries, expression lists. A null expression is built as the constant NULL. The alias
        /// reaches constants, subqueries and lists, while source reaches only conditions and lists.
        /// </summary>
        private IContainerNode BuildExpression(SqlExpression expression, string alias, INodeBase parent, AliasRef source, bool isHaving)
        {
            if (expression == null)
            {
                expression = new ColumnDefinition2(ParameterDirection2.Empty, "NULL");
            }
            if (expression is NamedExpression)
            {
                return BuildNamedNode((NamedExpression)expression, parent, isHaving);
            }
            if (expression is Condition)
            {
                return BuildCondition((Condition)expression, parent, source, isHaving);
            }
            if (expression is ColumnDefinition2)
            {
                return new ConstantColumn((ColumnDefinition2)expression, parent, alias);
            }
            if (expression is ExpressionWrapper2)
            {
                if (((ExpressionWrapper2)expression).GetQuery() is SelectQuery)
                {
                    // The subquery becomes an InListQuery when its parent is a ComparisonFilter
                    // for which IsLiteral holds, and a ScalarQuery otherwise. Both receive the
                    // executor and the value of f().
                    bool inList = (parent is ComparisonFilter && ((ComparisonFilter)parent).IsLiteral());
                    IContainerNode node;
                    if (inList)
                    {
                        node = new InListQuery((ExpressionWrapper2)expression, alias, parent, executor, f());
                    }
                    else
                    {
                        node = new ScalarQuery((ExpressionWrapper2)expression, alias, parent, executor, f());
                    }
                    return node;
                }
            }
            // An ExpressionWrapper2 whose query is not a SelectQuery also falls through to the
            // checks from here on.
            if (expression is ExpressionList2)
            {
                return BuildInList((ExpressionList2)expression, alias, parent, source, isHaving);
            }
            throw new Exception("Expression is not supported: " + expression.ToString());
        }

        /// <summary>
        /// Builds one IRowKey named "IN", with one child per list item in list order, each built
        /// with that node as its parent.
        /// </summary>
        private IContainerNode BuildInList(ExpressionList2 list, string alias, INodeBase parent, AliasRef source, bool isHaving)
        {
            SqlExpression[] items = list.GetItems();
            var node = new IRowKey("IN", parent);
            foreach (SqlExpression item in items)
            {
                node.Bind(null, BuildExpression(item, alias, node, source, isHaving));
            }
            return node;
        }

        /// <summary>
        /// Collects the leaf row items of a tree, children first, and substitutes select-list
        /// expressions for items that refer to them. An item for which JO holds is first read as an
        /// ordinal. Failing that, items with JO, JK or IsFlagged are matched by alias through
        /// FindAliasIndex, which matches nothing when columns is null.
        /// </summary>
        protected ResultList<IRowItem> ResolveClauses(INodeBase node, ExpressionList<NamedExpression> columns, AliasRef source, bool isHaving)
        {
            ResultList<IRowItem> items = new ResultList<IRowItem>();
            if (node == null)
            {
                return items;
            }
            if (node.GetChildren() != null)
            {
                // The recursion can rebind this node's children through the parent Bind call
                // below, so the loop walks the array returned by M, taken before any child
                // changes.
                IContainerNode[] children = node.GetChildren().M(typeof(IContainerNode));
                foreach (var child in children)
                {
                    items.s(ResolveClauses(child, columns, source, isHaving));
                }
            }
            if (node is IRowItem)
            {
                IRowItem column = (IRowItem)node;
                int index = -1;
                if (column.JO())
                {
                    // Ordinals are one-based, with no range check, so ORDER BY 1 looks up list
                    // index 0. An ordinal past the end of the list makes columns.E fail.
                    index = ParseOrdinal(column.GetAlias2()) - 1;
                }
                // Text that is not all digits makes ParseOrdinal return -1, so the index is -2 and
                // alias matching is tried next.
                if ((index < 0) && (column.JO() || column.JK() || column.IsFlagged()))
                {
                    index = FindAliasIndex(column, columns);
                }
                if (index >= 0)
                {
                    // The select-list expression is rebuilt fresh under the item's parent and
                    // bound in place of the item. Its own leaves are then collected with columns
                    // set to null, so names inside the substituted expression are not matched
                    // against aliases again.
                    var expression = columns.E(index);
                    var parent = node.GetParent();
                    var resolved = BuildExpression(expression, expression.Alias(), parent, source, isHaving);
                    if (parent != null)
                    {
                        parent.Bind(column, resolved);
                    }
                    var result = ResolveClauses(resolved, null, source, isHaving);
                    return result;
                }
                // An item that was not substituted is returned as a leaf for ExpandColumn to bind.
                items.Add(column);
            }
            return items;
        }

        /// <summary>
        /// ResolvePartitions, ResolveGrouping, ResolveHaving, ResolveLimits and ResolveSources each
        /// forward to a protected virtual method. A subclass that overrides one of those changes
        /// the step that CreateResultSet or ResolveProjection runs.
        /// </summary>
        private TableReference2 ResolvePartitions(ISqlExpression query, TableReference2 table)
        {
            var result = this.ApplyPartitionChain(query, table);
            return result;
        }

        private void ResolveGrouping(ISqlExpression query, ResultList<TableReference2> tables)
        {
            this.ExpandGroupingRules(query, tables);
        }

        private void ResolveHaving(ISqlExpression query, ResultList<TableReference2> tables)
        {
            this.ExpandHavingClause(query, tables);
        }

        private void ResolveLimits(ISqlExpression query, IExecutionState state)
        {
            this.ApplyLimitAndOffset(query, state);
        }

        private void ResolveJoins(ResultList<TableReference2> tables)
        {
            // ChainNodes is not called when tables.h() is zero, so its requirement is checked only
            // otherwise.
            if (tables.h() > 0)
            {
                this.ChainNodes(tables);
            }
        }

        private void ResolveSources(ISqlExpression query, ResultList<TableReference2> tables)
        {
            this.ExpandSourceList(query.GetColumns(), tables);
        }

        /// <summary>
        /// Returns the zero-based position of the first select-list expression whose alias matches
        /// the item's GetAlias2 under StringUtil.EqualsIgnoreCase. It returns -1 when columns is
        /// null or nothing matches. For a list [a AS x, b AS y] and the name Y, it returns 1.
        /// </summary>
        private int FindAliasIndex(IRowItem column, ExpressionList<NamedExpression> columns)
        {
            if (columns == null)
            {
                return -1;
            }
            string alias = column.GetAlias2();
            int index = -1;
            using (var cursor = columns.T())
            {
                while (cursor.MoveNext())
                {
                    var expression = cursor.Current;
                    index++;
                    if (StringUtil.EqualsIgnoreCase(alias, expression.Alias()))
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Resolves ORDER BY and GROUP BY items. When both clauses have items and ORDER BY has no
        /// aggregate, each plain ORDER BY column must appear in GROUP BY, and GROUP BY is reordered
        /// around those columns. The method returns at once when both lists are null or have r() of
        /// zero.
        /// </summary>
        private void ResolveGroupAndOrder(ExpressionList<SqlExpression> groupBy, ExpressionList<IOrderItem> orderBy, ResultList<TableReference2> tables, ExpressionList<NamedExpression> columns)
        {
            if ((groupBy == null || groupBy.r() == 0) && (orderBy == null || orderBy.r() == 0))
            {
                return;
            }
            ResultList<IRowItem> orderItems = null;
            // Reset on every call. It decides below whether the GROUP BY node receives orderBy,
            // and AssignColumnNumbers later passes it to the state.
            this.orderByAggregated = false;
            if (orderBy != null && orderBy.r() > 0)
            {
                var orderNode = new GroupNode(groupBy, orderBy);
                using (var cursor = orderBy.T())
                {
                    while (cursor.MoveNext())
                    {
                        var order = cursor.Current;
                        var node = BuildExpression(order.j(), null, orderNode, null, false);
                        orderNode.Bind(null, node);
                    }
                }
                // The first pass substitutes aliases and ordinals and binds the leaves to tables.
                // The second pass, with no select list, collects the leaves again from the rebuilt
                // tree, so the aggregate test and the comparison below see the substituted nodes.
                orderItems = this.ResolveClauses(orderNode, columns, null, false);
                using (Cursor<IRowItem> items = orderItems.B())
                {
                    while (items.MoveNext())
                    {
                        IRowItem item = items.Current;
                        ExpandColumn(item, tables);
                    }
                }
                orderItems = this.ResolveClauses(orderNode, null, null, false);
                using (Cursor<IRowItem> items = orderItems.B())
                {
                    while (items.MoveNext())
                    {
                        IRowItem item = items.Current;
                        // One aggregate item, tested through Ju, is enough to mark the whole ORDER
                        // BY as aggregated.
                        if (IsAggregate(item))
                        {
                            this.orderByAggregated = true;
                            break;
                        }
                    }
                }
            }
            ResultList<IRowItem> groupItems = null;
            GroupNode groupNode = null;
            if (groupBy != null && groupBy.r() > 0)
            {
                // GroupNode receives orderBy only when ORDER BY has no aggregate.
                groupNode = new GroupNode(groupBy, (this.orderByAggregated) ? null : orderBy);
                using (var cursor = groupBy.T())
                {
                    while (cursor.MoveNext())
                    {
                        var expression = cursor.Current;
                        var node = BuildExpression(expression, null, groupNode, null, false);
                        groupNode.Bind(null, node);
                    }
                }
                // The same two-pass scheme as for ORDER BY: substitute and bind first, then
                // collect the leaves from the rebuilt tree.
                groupItems = this.ResolveClauses(groupNode, columns, null, false);
                using (Cursor<IRowItem> items = groupItems.B())
                {
                    while (items.MoveNext())
                    {
                        IRowItem item = items.Current;
                        ExpandColumn(item, tables);
                    }
                }
                groupItems = this.ResolveClauses(groupNode, null, null, false);
            }
            // The containment check runs only when both clauses produced items and ORDER BY is not
            // aggregated.
            if (this.orderByAggregated || orderItems == null || groupItems == null)
            {
                return;
            }
            using (Cursor<IRowItem> items = orderItems.B())
            {
                while (items.MoveNext())
                {
                    IRowItem orderItem = items.Current;
                    // Items for which HasSource holds are exempt from the GROUP BY containment
                    // check.
                    if (orderItem.HasSource())
                    {
                        continue;
                    }
                    bool found = false;
                    using (Cursor<IRowItem> groups = groupItems.B())
                    {
                        while (groups.MoveNext())
                        {
                            IRowItem groupItem = groups.Current;
                            if (orderItem.Equals(groupItem))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        throw new Exception("Column " + orderItem.GetAlias() + "." + orderItem.GetAlias2() + " is invalid in the ORDER BY clause because it is not contained in the GROUP BY clause");
                    }
                }
            }
            // Matches go to MoveToFront starting from the last ORDER BY item, so the first ORDER
            // BY item is moved last. For ORDER BY b, a over GROUP BY a, b, c, a is moved first and
            // then b.
            for (int i = orderItems.h() - 1; i >= 0; i--)
            {
                IRowItem orderItem = orderItems.Ru(i);
                for (var j = 0; j < groupItems.h(); j++)
                {
                    IRowItem groupItem = groupItems.Ru(j);
                    if (orderItem.Equals(groupItem))
                    {
                        groupNode.MoveToFront(groupItem);
                        break;
                    }
                }
                // Each ORDER BY item leaves the column map whether or not it matched. RemoveEntry
                // requires the item's GetFunction to yield its ColumnEntry.
                columnMap.RemoveEntry(orderItem);
            }
        }

        /// <summary>
        /// Only all-digit text is read: "3" gives 3, while "x3" or null gives -1. Digits too large
        /// for int make TryParse fail and set the value to 0, so ResolveClauses computes index -1
        /// and falls back to alias matching.
        /// </summary>
        private int ParseOrdinal(string text)
        {
            if (text == null || !System.Text.RegularExpressions.Regex.IsMatch(text, @"^\d+$"))
            {
                return -1;
            }
            int ordinal = -1;
            int.TryParse(text, out ordinal);
            return ordinal;
        }

        private bool IsAggregate(IRowItem column)
        {
            bool result = column.Ju();
            return result;
        }

        /// <summary>
        /// Builds a condition as a tree with no parent and binds every leaf column to the current
        /// tables; a null condition is skipped. Alias substitution happens only when columns is
        /// non-null, which among the calls here is the HAVING call.
        /// </summary>
        private void ResolveCondition(Condition condition, ResultList<TableReference2> tables, AliasRef source, bool isHaving, ExpressionList<NamedExpression> columns)
        {
            if (condition == null)
            {
                return;
            }
            INodeBase node = BuildExpression(condition, null, null, source, isHaving);
            ResultList<IRowItem> items = this.ResolveClauses(node, columns, source, isHaving);
            using (Cursor<IRowItem> cursor = items.B())
            {
                while (cursor.MoveNext())
                {
                    IRowItem item = cursor.Current;
                    ExpandColumn(item, tables);
                }
            }
        }

        /// <summary>
        /// Rejects a * in an item for which IsFixed or JK holds. A * is also rejected in an item
        /// for which Ju holds when its topmost ancestor has Ju but not WF. The name is compared
        /// with "*" ignoring case, and only items reached through the groups are checked. That
        /// ancestor is cast to INodeEditable, so such a root must implement it.
        /// </summary>
        private void ValidateColumnGroups(SortedMap<string, IResultGroup> groups)
        {
            foreach (IResultGroup group in groups.Values)
            {
                using (Cursor<IRowItem> items = group.GetItems().B())
                {
                    while (items.MoveNext())
                    {
                        IRowItem column = items.Current;
                        if (StringUtil.EqualsIgnoreCase(column.GetName(), "*"))
                        {
                            if (column.IsFixed() || column.JK())
                            {
                                ThrowStarNotAllowed(column);
                            }
                            if (column.Ju())
                            {
                                INodeBase root = column;
                                while (root.GetParent() != null)
                                {
                                    root = root.GetParent();
                                }
                                if (root.Ju() && !((INodeEditable)root).WF())
                                {
                                    ThrowStarNotAllowed(column);
                                }
                            }
                        }
                    }
                }
            }
        }

        private SortedMap<string, IResultGroup> GetColumnGroups()
        {
            var groups = this.columnMap.GetKeyCount();
            return groups;
        }

        /// <summary>
        /// Order matters. ResolveJoins first appends every joined table and resolves the ON
        /// conditions, so the select list, WHERE, GROUP BY/ORDER BY and HAVING that follow can bind
        /// columns to any of those tables.
        /// </summary>
        protected override ResultList<TableReference2> CreateResultSet(IExecutionState state, ISqlExpression query)
        {
            var tables = base.CreateResultSet(state, query);
            this.ResolveJoins(tables);
            this.ResolveSources(query, tables);
            this.ResolveCondition(query.GetWhereClause(), tables, null, false, null);
            this.ResolveGrouping(query, tables);
            this.ResolveHaving(query, tables);
            this.ResolveLimits(query, state);
            return tables;
        }

        /// <summary>
        /// A new ColumnMap after the base reset also discards the old map's groupCache and
        /// automatic numbering.
        /// </summary>
        protected override void ResetState(ResultList<IChainable<ITableStore>> chain)
        {
            base.ResetState(chain);
            this.columnMap = new ColumnMap();
        }

        /// <summary>
        /// MergeColumns writes into the next resolver's map, reached by casting Next() to
        /// SelectResolver, so the next node must be one whenever it is non-null. The groups
        /// validated and handed to the state come from this resolver's own map.
        /// </summary>
        protected override void AssignColumnNumbers(int start, IExecutionState state)
        {
            this.MergeColumns((this.Next() == null) ? null : ((SelectResolver)this.Next()).columnMap, this.columnMap, start);
            this.ValidateColumnGroups(this.GetColumnGroups());
            // This second GetColumnGroups call returns the cached map, so the state receives
            // exactly the groups that were validated.
            state.SetGroups(this.GetColumnGroups(), this.orderByAggregated);
        }

        /// <summary>
        /// Takes the base projection and, through ResolvePartitions, may replace it with a join
        /// chain built from the FROM list.
        /// </summary>
        protected override TableReference2 ResolveProjection(ISqlExpression query)
        {
            var table = base.ResolveProjection(query);
            var result = ResolvePartitions(query, table);
            return result;
        }

        /// <summary>
        /// For each select-list expression, builds its tree, collects its leaves with columns set
        /// to null so no alias is matched, and binds each leaf to the tables.
        /// </summary>
        protected virtual void ExpandSourceList(ExpressionList<NamedExpression> columns, ResultList<TableReference2> tables)
        {
            using (var expressions = columns.T())
            {
                while (expressions.MoveNext())
                {
                    NamedExpression expression = expressions.Current;
                    IContainerNode node = this.BuildExpression(expression, expression.Alias(), null, null, false);
                    var items = this.ResolveClauses(node, null, null, false);
                    using (Cursor<IRowItem> cursor = items.B())
                    {
                        while (cursor.MoveNext())
                        {
                            IRowItem item = cursor.Current;
                            this.ExpandColumn(item, tables);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Casts to SelectQuery, as do ExpandHavingClause, ApplyLimitAndOffset and
        /// ApplyPartitionChain, so these hooks require the query to be one.
        /// </summary>
        protected virtual void ExpandGroupingRules(ISqlExpression query, ResultList<TableReference2> tables)
        {
            SelectQuery select = (SelectQuery)query;
            this.ResolveGroupAndOrder(select.GetExpressions(), select.GetSortOrders(), tables, query.GetColumns());
        }

        protected virtual void ExpandHavingClause(ISqlExpression query, ResultList<TableReference2> tables)
        {
            SelectQuery select = (SelectQuery)query;
            this.ResolveCondition(select.GetHavingClause(), tables, null, true, query.GetColumns());
        }

        protected virtual void ApplyLimitAndOffset(ISqlExpression query, IExecutionState state)
        {
            SelectQuery select = (SelectQuery)query;
            state.SetLimit(select.E());
            state.SetOffset(select.h());
        }

        /// <summary>
        /// Requires tables.h() to be 1 on entry, then follows GetJoinClause links. Each step
        /// appends the table from join.v() and resolves join.G() against the tables appended so
        /// far, with the link passed as source. With links A→B (condition c1) and B→C (c2), c1 is
        /// resolved against A and B, and c2 against A, B and C.
        /// </summary>
        protected virtual void ChainNodes(ResultList<TableReference2> tables)
        {
            END.RequireTrue(tables.h() == 1);
            TableReference2 table = tables.Ru(0);
            AliasRef join = table.GetJoinClause();
            while (join != null)
            {
                table = join.v();
                tables.Add(table);
                ResolveCondition(join.G(), tables, join, false, null);
                join = table.GetJoinClause();
            }
        }

        /// <summary>
        /// When the projected table has no join clause and sources.r() is above 1, the sources are
        /// rebuilt from last to first into a chain of AliasRef links. The WHERE condition goes only
        /// on the link to the last source, and earlier links get null. For sources A, B, C the
        /// chain is A→B (no condition) and B→C (WHERE). Otherwise the input table is returned
        /// unchanged.
        /// </summary>
        protected virtual TableReference2 ApplyPartitionChain(ISqlExpression query, TableReference2 table)
        {
            SelectQuery select = (SelectQuery)query;
            ExpressionList<TableReference2> sources = select.GetSources();
            if (table.GetJoinClause() == null && sources.r() > 1)
            {
                TableReference2 current = sources.E(sources.r() - 1);
                Condition condition = query.GetWhereClause();
                int index = sources.r() - 2;
                while (index >= 0)
                {
                    var join = new AliasRef(CursorOptions.Discard, current, condition);
                    TableReference2 source = sources.E(index);
                    // The recreated source keeps its catalog, schema, table name, alias and
                    // subquery, and gains the link to the source after it.
                    source = new TableReference2(source.GetCatalog(), source.GetSchema(), source.GetTableName(), source.GetAlias(), join, null, source.GetSubquery(), null);
                    current = source;
                    condition = null;
                    index--;
                }
                table = current;
            }
            return table;
        }

        /// <summary>
        /// Names the clause by the display name of the column's topmost ancestor.
        /// </summary>
        private static void ThrowStarNotAllowed(IRowItem column)
        {
            INodeBase parent = (column == null) ? null : column.GetParent();
            if (parent != null)
            {
                while (parent.GetParent() != null)
                {
                    parent = parent.GetParent();
                }
            }
            throw new Exception("* cannot be put into clause " + parent.GetDisplayName());
        }

        /// <summary>
        /// A null column is shown as "..". With a parent, the message also names the display name
        /// of the topmost ancestor.
        /// </summary>
        private static void ThrowUnknownColumn(IRowItem column, Exception inner)
        {
            string name = (column == null) ? ".." : column.GetName();
            INodeBase parent = (column == null) ? null : column.GetParent();
            if (parent != null)
            {
                while (parent.GetParent() != null)
                {
                    parent = parent.GetParent();
                }
                throw new Exception("Unknown column name '" + name + "'in " + parent.GetDisplayName(), inner);
            }
            throw new Exception("Unknown column name '" + name + "'", inner);
        }

        /// <summary>
        /// The table's qualified name is appended only when both the table and that name are
        /// non-null.
        /// </summary>
        public static void ThrowDuplicateColumn(string name, TableReference2 table)
        {
            throw new Exception("Column '" + name + "' was specified multiple times" + ((table == null || table.GetQualifiedName() == null) ? "" : " for '" + table.GetQualifiedName() + "'"));
        }

        private IQueryExecutor executor;
        /// <summary>
        /// Replaced by ResetState. Another SelectResolver's AssignColumnNumbers also writes into it
        /// when this resolver is that one's Next().
        /// </summary>
        private ColumnMap columnMap = new ColumnMap();
        /// <summary>
        /// Set by ResolveGroupAndOrder and passed to the state in AssignColumnNumbers.
        /// </summary>
        private bool orderByAggregated = false;
    }
}
