/*
 * Turns expression trees reached from procedure-alias sources into SQL command text, and binds
 * their column references to column metadata along the way. GetRoots walks every source element up
 * to its top node, sorts those roots by weight, fills the leaves, allNodes and nodeGroups lists,
 * and caches the roots together with every column reference found beneath them. Process binds
 * those references table by table, expanding "*" into one reference per column. Build then groups
 * the references per table, writes SELECT ... FROM text and appends each statement the resolver
 * produces, giving one command per statement. SetMap must run before the first GetRoots, and
 * Resize before any call that uses the resolver; Update separately rewrites a pivoted statement
 * into nested grouped statements.
 */
using System;

using System.Collections.Generic;

namespace QueryEngine {
    /// <summary>
    /// Holds one query's node lists, column references and per-table state between calls. Lists
    /// such as roots are computed once and then reused, and several maps are filled by one method
    /// and read by another, so the order of public calls matters.
    /// </summary>
    internal class SqlQueryBuilder : IDocumentModel
    {
        #region Fields
        /// <summary>
        /// Written only by SetDirty and returned as is by IsLoaded.
        /// </summary>
        private bool dirty = false;
        /// <summary>
        /// Set in GetRoots to the number of roots that are neither enabled, visible nor leaf, then
        /// raised in BindAll by the extra references each "*" expansion inserts.
        /// CollectColumnReferences compares root positions against it in lazy mode.
        /// </summary>
        private int nodeCount = 0;
        /// <summary>
        /// Filled by GetRoots with the root that has children, followed by the flattened leaves of
        /// its subtree. Only element 0 is used for binding and for collecting references, because
        /// it is the head of that whole subtree.
        /// </summary>
        private ItemList<IExpression> leaves = new ItemList<IExpression>();
        /// <summary>
        /// Same shape as leaves, but built from the root chosen under caseInsensitive; it stays the
        /// initial empty list when no such root is found.
        /// </summary>
        private ItemList<IExpression> allNodes = new ItemList<IExpression>();
        /// <summary>
        /// One list per focused node, each with the node first and its flattened leaves after it,
        /// added in ascending weight order by GetRoots.
        /// </summary>
        private ItemList<ItemList<IExpression>> nodeGroups = new ItemList<ItemList<IExpression>>();
        /// <summary>
        /// Set by SetMap; only read while GetRoots classifies top nodes, so changing it after roots
        /// are cached has no effect.
        /// </summary>
        private bool caseInsensitive = false;
        /// <summary>
        /// Table lists stored per thread index by SetKeys; Resize hands the entry for index 0 to
        /// the new resolver.
        /// </summary>
        private SyncHashtable<int, ItemList<TableInfo>> tablesByThread = new SyncHashtable<int, ItemList<TableInfo>>();
        /// <summary>
        /// Maps a column reference to the name that resolution gave its select item.
        /// MapRenamedColumns fills it, and BindColumns prefers it over the tag when it builds the
        /// lookup key.
        /// </summary>
        private SyncHashtable<ColumnReference2, string> renamedColumns = new SyncHashtable<ColumnReference2, string>();
        /// <summary>
        /// One visitor per pivoted ColumnSet, registered by Merge; BindAll binds the wrappers of
        /// every visitor against every table.
        /// </summary>
        private SyncHashtable<ColumnSet, ExpressionVisitor> pivotVisitors = new SyncHashtable<ColumnSet, ExpressionVisitor>();
        private int count = 0;
        private int depth = 0;
        /// <summary>
        /// Alias per table, stored by Rename. Contains removes an entry on first success, and Build
        /// reads the entry for the table being built.
        /// </summary>
        private SyncHashtable<TableInfo, string> tableAliases = new SyncHashtable<TableInfo, string>();
        /// <summary>
        /// Supplied by SetMap; GetRoots enumerates its values, so it must be set before roots are
        /// first requested.
        /// </summary>
        private ComparableSortedMap<string, IPageSource2> procedureAliases;
        /// <summary>
        /// Null until the first GetRoots, which then caches the sorted list; later calls return the
        /// same list, including changes BindAll makes to it.
        /// </summary>
        private ItemList<IExpression> roots;
        private IQueryContext context;
        /// <summary>
        /// Created once in Resize; HasKey, CreateNode, SetRoot and CreateResult all call into it,
        /// so Resize must come first.
        /// </summary>
        private ColumnResolver2 resolver;
        /// <summary>
        /// Replaced on each CollectColumnReferences run; FindNodes and MapRenamedColumns iterate
        /// it.
        /// </summary>
        private ItemList<ColumnReference2> columnReferences;
        /// <summary>
        /// Set by Apply; any "*" column whose name matches an entry is left out of the expansion.
        /// </summary>
        private NodeList<Expression> overrideParams;
        #endregion
        /// <summary>
        /// Only the context is captured here; the roots, resolver and alias map are supplied by
        /// later calls.
        /// </summary>
        public SqlQueryBuilder(IQueryContext aService) {
            context = aService;
        }
        #region Member Methods


        /// <summary>
        /// Gathers every column reference under each root, then under the head of leaves and of
        /// allNodes, sets the builder context on the top-level ones and stores the combined list in
        /// columnReferences. In lazy mode it also marks some references expanded. References in
        /// roots at positions below nodeCount only record their lowercased name; a later reference
        /// whose expression the context cache maps to InstanceHolder.Empty is marked expanded
        /// unless its name was already recorded. Example: nodeCount 1, root 0 and root 1 both
        /// reference the same name, so the root-1 reference stays unexpanded.
        /// </summary>
        private void CollectColumnReferences(bool aLazy) {
            ItemList<ColumnReference2> listSelected = new ItemList<ColumnReference2>();
            // The name set exists only in lazy mode; every use of it sits inside the aLazy branch,
            // so it is null otherwise.
            HashSet<string> columns = aLazy ? new HashSet<string>() : null;
            int index = 0;
            using (ColumnEnumerator<IExpression> it = roots.CreateEnumerator()) {
                while (it.MoveNext()) {
                    IExpression agent = it.Current;
                    ItemList<ColumnReference2> projection = GetColumnReferences(agent);
                    listSelected.AddAll(projection);
                    if (aLazy) {
                        using (ColumnEnumerator<ColumnReference2> items = projection.CreateEnumerator()) {
                            while (items.MoveNext()) {
                                ColumnReference2 item = items.Current;
                                Expr expression = item.GetContent();
                                // References whose content is not an Expression can be neither
                                // recorded nor expanded.
                                if (!(expression is Expression)) {
                                    continue;
                                }
                                // The key's A() value and the tag are concatenated and then
                                // lowercased, so names that differ only in case count as one.
                                string fullName = item.GetKey().A() + item.GetTag();
                                fullName = fullName.ToLower();
                                if (index < nodeCount) {
                                    columns.Add(fullName);
                                    continue;
                                }
                                // The comparison is by reference against the InstanceHolder.Empty
                                // instance, not by value equality.
                                if (object.ReferenceEquals(context.GetCache().B(expression), InstanceHolder.Empty)) {
                                    if (!columns.Contains(fullName)) {
                                        item.SetExpanded(true);
                                    }
                                }
                            }
                        }
                    }
                    // The index advances once per root, whether or not lazy processing ran, so it
                    // always equals the root's position.
                    index++;
                }
            }
            // Only element 0 of each list is searched, because GetColumnReferences recurses
            // through children and element 0 is the head of the whole subtree.
            ItemList<ColumnReference2> other = new ItemList<ColumnReference2>();
            if (leaves.CountItems() > 0)
                other.AddAll(GetColumnReferences(leaves.GetAt(0)));
            if (allNodes.CountItems() > 0)
                other.AddAll(GetColumnReferences(allNodes.GetAt(0)));
            using (ColumnEnumerator<ColumnReference2> it = other.CreateEnumerator()) {
                while (it.MoveNext())
                    listSelected.Add(it.Current);
            }
            using (ColumnEnumerator<ColumnReference2> it = listSelected.CreateEnumerator()) {
                while (it.MoveNext()) {
                    ColumnReference2 column = it.Current;
                    // Only top-level references that are not SubQueryBase instances get the
                    // context; nested references are left as they are.
                    if (column.IsRoot() && !(column is SubQueryBase))
                        column.SetContext(context);
                }
            }
            // The assignment happens after all appends, so readers see the complete list.
            columnReferences = listSelected;
        }


        /// <summary>
        /// Depth-first flattening. Aggregates are kept whole without looking inside them, nodes
        /// with a null or empty child list are kept, and every other node is replaced by the
        /// flattened result of its children. The input nodes themselves are never added unless they
        /// qualify, which is why callers insert the head node at 0. Example: A with children B (an
        /// aggregate) and C, where C has child D, yields [B, D].
        /// </summary>
        private ItemList<IExpression> FlattenLeaves(ItemList<ExpressionNode2> collection) {
            ItemList<IExpression> target = new ItemList<IExpression>();
            using (ColumnEnumerator<ExpressionNode2> it = collection.CreateEnumerator()) {
                while (it.MoveNext()) {
                    IExpression elem = it.Current;
                    if (elem is IAggregateExpression) {
                        target.Add(elem);
                        continue;
                    }
                    ItemList<ExpressionNode2> elems = elem.GetSiblings();
                    if (elems == null || elems.CountItems() == 0) {
                        target.Add(elem);
                    }
                    else {
                        target.AddAll(FlattenLeaves(elems));
                    }
                }
            }
            return target;
        }


        /// <summary>
        /// Climbs to the topmost ancestor and tests its type, so a node at any depth under a
        /// ScalarSubQuery counts, and a node with no parent tests itself.
        /// </summary>
        private bool IsInScalarSubQuery(IExpression aNode) {
            while (aNode.GetParent() != null)
                aNode = aNode.GetParent();
            return aNode is ScalarSubQuery;
        }


        /// <summary>
        /// Linear scan using IdentifierUtil.NamesEqual; returns false whenever Apply has not
        /// supplied a list.
        /// </summary>
        private bool IsOverriddenParameter(string aName)
        {
            if (overrideParams != null) {
                using (IExpressionEnumerator<Expression> it = overrideParams.fr()) {
                    while (it.MoveNext()) {
                        if (IdentifierUtil.NamesEqual(aName, it.Current.n())) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Binds the references in the subtree of aNode to aTable, children first. When a child is
        /// a "*" reference that expanded, aNode.Swap is called with that child and each returned
        /// reference. For aNode itself the return value is null when it is not a column reference,
        /// when its table does not match aTable, or when it is an ordinary column. It is a possibly
        /// empty list only for a "*" reference. An ordinary reference that finds no metadata and is
        /// not empty throws.
        /// </summary>
        private ItemList<ColumnReference2> BindColumns(
                    bool aAllProperties, bool aMultipleTables,
                    SyncHashtable<string, ItemList<IColumnInfo>> aColumnInfoMap,
                    IColumnInfo[] aColumnPass2,
                    IExpression aNode, TableInfo aTable, int adjustment) {
            ItemList<ExpressionNode2> children = aNode.GetSiblings();
            ItemList<ColumnReference2> result = null;
            if (children != null) {
                using (ColumnEnumerator<ExpressionNode2> it = children.CreateEnumerator()) {
                    while (it.MoveNext()) {
                        ExpressionNode2 child = it.Current;
                        result = BindColumns(aAllProperties, aMultipleTables, aColumnInfoMap, aColumnPass2, child, aTable, adjustment);
                        if (result != null) {
                            using (ColumnEnumerator<ColumnReference2> items = result.CreateEnumerator()) {
                                while (items.MoveNext())
                                    aNode.Swap(child, items.Current);
                            }
                            // Resetting here keeps a child's expansion list from leaking out as
                            // this node's own result.
                            result = null;
                        }
                    }
                }
            }
            ColumnReference2 column = aNode as ColumnReference2;
            if (column != null) {
                bool inSubQuery = IsInScalarSubQuery(aNode);
                // Inside a scalar subquery, both sides compare the A() values of the key and the
                // table; elsewhere they compare the C() values.
                string columnTable = inSubQuery ? column.GetKey().A() : column.GetKey().C();
                string tableName = inSubQuery ? aTable.A() : aTable.C();
                if (!IdentifierUtil.NamesEqual(columnTable, tableName))
                {
                    // A mismatch returns null without error, so BindAll simply tries the next
                    // table.
                    return null;
                }
                bool isBound = false;
                if (IdentifierUtil.NamesEqual(column.GetTag(), "*"))
                {
                    result = new ItemList<ColumnReference2>();
                    isBound = true;
                    // Expansion takes aColumnPass2 in array order. With several tables, only
                    // columns whose mq() matches this table's C() are used, and names overridden
                    // through Apply are skipped. Each kept column gets a new reference from
                    // GetParent2 with ordinal adjustment + mJ(). Example: adjustment 10 and mJ() 2
                    // give ordinal 12. If every column is skipped the list is empty, which BindAll
                    // treats as no expansion.
                    foreach (IColumnInfo col in aColumnPass2)
                    {
                        if (aMultipleTables && !IdentifierUtil.NamesEqual(col.mq(), aTable.C()))
                        {
                            continue;
                        }
                        if (IsOverriddenParameter(col.mu())) {
                            continue;
                        }
                        ColumnReference2 target = column.GetParent2();
                        result.Add(target);
                        int ordinal = adjustment + col.mJ();
                        target.SetValue(ordinal, ToPropertyColumn(aAllProperties, col, aTable.C()));
                    }
                }
                else {
                    IColumnInfo info = null;
                    // Locked references are matched first by title against mu(); the key lookup
                    // below runs only when this finds nothing.
                    if (column.IsLocked()) {
                        foreach (IColumnInfo col in aColumnPass2)
                        {
                            if (IdentifierUtil.NamesEqual(col.mu(), column.GetTitle()))
                            {
                                info = col;
                                break;
                            }
                        }
                    }
                    if (info == null)
                    {
                        // The key is the renamed or tagged name, with "::" and the key's C() value
                        // added when several tables are involved, then lowercased. Example: tag
                        // "Price", alias "o" and several tables give "price::o". Keys in
                        // aColumnInfoMap must use the same form to match.
                        string name = renamedColumns.ContainsKey(column) ? renamedColumns.Get(column) : column.GetTag();
                        string key = aMultipleTables ? (name + "::" + column.GetKey().C()) : name;
                        key = key.ToLower();
                        if (aColumnInfoMap.ContainsKey(key))
                        {
                            ItemList<IColumnInfo> list = aColumnInfoMap.Get(key);
                            // More than one candidate for a key is reported through
                            // SelectPlanBuilder.ThrowAmbiguousColumn, naming the first candidate's
                            // mu().
                            if (list.CountItems() > 1)
                            {
                                SelectPlanBuilder.ThrowAmbiguousColumn(list.GetAt(0).mu(), null);
                            }
                            info = list.GetAt(0);
                        }
                    }
                    if (info != null)
                    {
                        isBound = true;

                        // The ordinal is offset by adjustment the same way as in the "*" branch,
                        // so both branches number columns alike.
                        int ordinal = adjustment + info.mJ();
                        column.SetValue(ordinal, ToPropertyColumn(aAllProperties, info, aTable.C()));
                    }
                }
                // Empty references may stay unbound. Any other unbound reference fails with a
                // message built from GetText and GetName, joined by "." unless the text is blank.
                if (!isBound && !column.IsEmpty())
                {
                    string fullName = aNode.GetText();
                    fullName = IdentifierUtil.IsBlank(fullName) ? aNode.GetName() : fullName + "." + aNode.GetName();
                    throw new Exception("Column or function '" + fullName + "' is not recognized");
                }
            }
            return result;
        }


        /// <summary>
        /// Returns aInfo unchanged unless aAllProperties is set and the table name lacks the fixed
        /// prefix tested below. Otherwise it copies every value into a ColumnDefinition3 that
        /// carries aTableName. The extra name/value list is built only when the "InternalTableName"
        /// property is non-empty. It then holds, for each string from mD(), that string followed by
        /// its cD value, and ends with "InternalTableName" paired with an empty string; otherwise
        /// it stays null.
        /// </summary>
        private IColumnInfo ToPropertyColumn(bool aAllProperties, IColumnInfo aInfo, string aTableName)
        {
            if (!aAllProperties) {
                return aInfo;
            }
            if (aTableName != null && aTableName.StartsWith("mq1234567890")) {
                return aInfo;
            }
            string internalName = aInfo.cD("InternalTableName");
            ItemList<string> names = null;
            if (internalName != null && internalName.Length > 0) {
                names = new ItemList<string>();
                string[] strings = aInfo.mD();
                foreach (string s in strings) {
                    names.Add(s);
                    names.Add(aInfo.cD(s));
                }
                names.Add("InternalTableName");
                names.Add("");
            }
            return new ColumnDefinition3(
                aInfo.mJ(),
                aInfo.mw(),
                aInfo.mK(),
                aInfo.mc(), aTableName,
                aInfo.mf(), aInfo.mu(),
                aInfo.mm(), aInfo.mX(),
                aInfo.mr(), aInfo.mv(),
                aInfo.mG(), aInfo.mN(),
                aInfo.mZ(), aInfo.Xa(),
                aInfo.XE(), aInfo.Xl(),
                aInfo.Xy(), aInfo.Xi(),
                aInfo.Xs(), aInfo.Xh(),
                names);
        }


        /// <summary>
        /// Maps each table taking part in the query to the distinct references that belong to it,
        /// and appends those tables to aTables in the same order. A table whose IV() is false gets
        /// FindNodes for its own alias. Otherwise all distinct references are handed out to the
        /// operands from SelectPlanBuilder.ExpandOperands. A reference goes to the first operand
        /// whose alias LikeMatcher.M matches against its text and is removed from the pool, and
        /// references that match no operand are dropped.
        /// </summary>
        private SyncHashtable<TableInfo, ItemList<ColumnReference2>> GroupProjectionsByTable(TableInfo aTable, ItemList<TableInfo> aTables)
        {
            SyncHashtable<TableInfo, ItemList<ColumnReference2>> result = new SyncHashtable<TableInfo, ItemList<ColumnReference2>>();
            if (!aTable.IV()) {
                ItemList<ColumnReference2> projection = this.FindNodes(aTable.C());
                result.Put(aTable, projection);
                aTables.Add(aTable);
                return result;
            }
            ItemList<ColumnReference2> allProjections = this.FindNodes(null);
            ItemList<TableInfo> operands = SelectPlanBuilder.ExpandOperands(aTable);
            using (ColumnEnumerator<TableInfo> it = operands.CreateEnumerator()) {
                while (it.MoveNext()) {
                    TableInfo operand = it.Current;
                    string alias = operand.C();
                    ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
                    result.Put(operand, columns);
                    aTables.Add(operand);
                    int index = 0;
                    // The index advances only when nothing is removed, because RemoveAt shifts the
                    // next element into the current slot.
                    while (index < allProjections.CountItems()) {
                        ColumnReference2 column = allProjections.GetAt(index);
                        if (LikeMatcher.M(alias, column.GetText())) {
                            allProjections.RemoveAt(index);
                            columns.Add(column);
                        }
                        else {
                            index++;
                        }
                    }
                }
            }
            return result;
        }

        #endregion
        #region Methods.Extra
        public void SetDirty(bool aDirty) { 
            dirty = aDirty;
        }
        /// <summary>
        /// Returns the flag last passed to SetDirty.
        /// </summary>
        public bool IsLoaded() {
            return dirty;
        }
        #endregion

        /// <summary>
        /// The case-insensitivity flag only affects the next computation of roots; once roots are
        /// cached, a new value changes nothing.
        /// </summary>
        public void SetMap(ComparableSortedMap<string, IPageSource2> aProcAliasByRealName, bool aCaseInsensitive) {
            procedureAliases = aProcAliasByRealName;
            caseInsensitive = aCaseInsensitive;
        }


        /// <summary>
        /// For each root, tables are tried in order. The first table that returns a non-empty "*"
        /// expansion replaces the root at position i with the new references. i then skips past
        /// them, and nodeCount grows by the number of references minus one. Example: a root at i 2
        /// expanding to 3 references fills positions 2 to 4, i becomes 4 and the loop step moves to
        /// 5, and nodeCount rises by 2. Afterwards the leaves head, the allNodes head and the pivot
        /// wrappers are bound against every table, and the references are collected again without
        /// lazy marking.
        /// </summary>
        private void BindAll(ItemList<IExpression> aRoots, bool aAllProperties, bool aMultipleTables, ItemList<TableInfo> aTables, SyncHashtable<string, ItemList<IColumnInfo>> aColumnInfoMap, IColumnInfo[] aColumnPass2, int adjustment)
        {
            for (int i = 0; i < aRoots.CountItems(); ++i)
            {
                IExpression node = aRoots.GetAt(i);
                using (ColumnEnumerator<TableInfo> it = aTables.CreateEnumerator())
                {
                    while (it.MoveNext())
                    {
                        ItemList<ColumnReference2> columns = BindColumns(aAllProperties, aMultipleTables, aColumnInfoMap, aColumnPass2, node, it.Current, adjustment);
                        if (columns != null && columns.CountItems() > 0)
                        {
                            aRoots.RemoveAt(i);
                            int index = i;
                            using (ColumnEnumerator<ColumnReference2> items = columns.CreateEnumerator())
                            {
                                while (items.MoveNext())
                                    aRoots.InsertAt(index++, items.Current);
                            }
                            int added = -1 + columns.CountItems();
                            i += added;
                            this.nodeCount += added;
                            // Once a root has expanded, no further tables are tried for it, so the
                            // earliest matching table wins.
                            break;
                        }
                    }
                }
            }
            using (ColumnEnumerator<TableInfo> it = aTables.CreateEnumerator())
            {
                while (it.MoveNext())
                {
                    TableInfo table = it.Current;
                    if (leaves.CountItems() > 0)
                        BindColumns(aAllProperties, aMultipleTables, aColumnInfoMap, aColumnPass2, leaves.GetAt(0), table, adjustment);
                    if (allNodes.CountItems() > 0)
                        BindColumns(aAllProperties, aMultipleTables, aColumnInfoMap, aColumnPass2, allNodes.GetAt(0), table, adjustment);
                    // Return values are ignored here; only the binding side effects on the
                    // wrappers matter.
                    foreach (ExpressionVisitor visitor in pivotVisitors.Values)
                    {
                        using (ColumnEnumerator<OperandWrapper> wrappers = visitor.GetWrappers().CreateEnumerator())
                        {
                            while (wrappers.MoveNext())
                                BindColumns(aAllProperties, aMultipleTables, aColumnInfoMap, aColumnPass2, wrappers.Current, table, adjustment);
                        }
                    }
                }
            }
            // Collecting again picks up the references inserted by the expansion, which FindNodes
            // and MapRenamedColumns then see.
            CollectColumnReferences(false);
        }


        /// <summary>
        /// Calls Reset on every node in the three lists; the lists themselves and the cached roots
        /// are kept, so GetRoots returns the same list afterwards.
        /// </summary>
        public void Clear()
        {
            if (roots != null)
            {
                using (ColumnEnumerator<IExpression> it = roots.CreateEnumerator())
                {
                    while (it.MoveNext())
                        it.Current.Reset();
                }
            }
            if (leaves != null)
            {
                using (ColumnEnumerator<IExpression> it = leaves.CreateEnumerator())
                {
                    while (it.MoveNext())
                        it.Current.Reset();
                }
            }
            if (allNodes != null)
            {
                using (ColumnEnumerator<IExpression> it = allNodes.CreateEnumerator())
                {
                    while (it.MoveNext())
                        it.Current.Reset();
                }
            }
        }
        

        /// <summary>
        /// Nothing is visited when the context has no scope visitor.
        /// </summary>
        private void NotifyScope(ItemList<IExpression> aNodes)
        {
            ExpressionVisitor scope = context.GetScope();
            if (scope != null)
            {
                scope.VisitAll(aNodes);
            }
        }


        /// <summary>
        /// GetRoots computes the roots on first use, so binding works on the cached list and
        /// changes it in place.
        /// </summary>
        public void Process(bool aAllProperties, bool aMultipleTables, ItemList<TableInfo> aTables, SyncHashtable<string, ItemList<IColumnInfo>> aColumnInfoMap, IColumnInfo[] aColumnPass2, int adjustment)
        {
            BindAll(GetRoots(), aAllProperties, aMultipleTables, aTables, aColumnInfoMap, aColumnPass2, adjustment);
        }


        public IQueryContext GetContext()
        {
            return context;
        }

        public int GetNodeCount()
        {
            return nodeCount;
        }
        public int GetCount()
        {
            return count;
        }
        public void SetCount(int Offset)
        {
            count = Offset;
        }
        public int GetDepth()
        {
            return depth;
        }
        public void SetDepth(int PageSize)
        {
            depth = PageSize;
        }
        public ItemList<IExpression> GetLeaves()
        {
            return leaves;
        }
        public ItemList<IExpression> GetAllNodes()
        {
            return allNodes;
        }
        public ItemList<ItemList<IExpression>> GetNodeGroups()
        {
            return nodeGroups;
        }
        /// <summary>
        /// Returns whatever the map holds for that thread index, as stored by SetKeys.
        /// </summary>
        public ItemList<TableInfo> GetPages(int aThreadIndex)
        {
            ItemList<TableInfo> main = tablesByThread.Get(aThreadIndex);
            return main;
        }
        /// <summary>
        /// A later call with the same index replaces the stored list.
        /// </summary>
        public void SetKeys(int aThreadIndex, ItemList<TableInfo> aTables)
        {
            if (tablesByThread == null)
                tablesByThread = new SyncHashtable<int, ItemList<TableInfo>>();
            tablesByThread.Put(aThreadIndex, aTables);
        }


        /// <summary>
        /// The resolver is built only once; later calls are ignored even with different sizes. It
        /// starts from the current roots and from the table list stored for thread index 0, so
        /// SetKeys(0, ...) has to come first for those tables to be used.
        /// </summary>
        public void Resize(int aKeyBytes, int aValueBytes)
        {
            if (resolver == null)
            {
                resolver = new ColumnResolver2(aKeyBytes, aValueBytes, context);
                resolver.Q(GetRoots(), tablesByThread.Get(0), null);
            }
        }


        /// <summary>
        /// Delegates to the resolver, so Resize must have run.
        /// </summary>
        public bool HasKey(TableInfo aTable)
        {
            return resolver.C(aTable);
        }


        /// <summary>
        /// A null name is ignored and leaves any earlier alias in place.
        /// </summary>
        public void Rename(TableInfo aTable, string aClassName)
        {
            if (aClassName != null)
                tableAliases.Put(aTable, aClassName);
        }


        /// <summary>
        /// Consumes the entry: a second call for the same table returns false unless Rename stores
        /// it again.
        /// </summary>
        public bool Contains(TableInfo aTable)
        {
            if (!tableAliases.ContainsKey(aTable))
                return false;
            tableAliases.Remove(aTable);
            return true;
        }


        /// <summary>
        /// Delegates to the resolver, which Resize must have created.
        /// </summary>
        public JoinPlan CreateNode(TableInfo aTable, int aIndex)
        {
            return resolver.C(aTable, aIndex, null);
        }


        /// <summary>
        /// When the table is a native query and the registry's W() is set, the single select item's
        /// string value becomes one NATIVE command, reported as not complete. The select clause
        /// must exist with fv() equal to 1, and that item's fr() must be of kind String. Otherwise
        /// references are grouped per table, the SELECT ... FROM text is written, and the
        /// resolver's statements are appended to it, using the alias Rename recorded for this
        /// table.
        /// </summary>
        public IBlockSet Build(bool aDistinct, TableInfo aTable, ISessionContext aParams)
        {
            if (SelectPlanBuilder.IsNativeQuery(aTable) && this.GetContext().GetRegistry().W()) {
                ReferenceOptions selectStatement = aTable.B();
                NodeList<Expr> selectClause = selectStatement.M();
                // Any select clause that is missing or whose fv() is not 1 stops the native path
                // with an error.
                if (selectClause == null || selectClause.fv() != 1)
                    throw new Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
                SqlBuilder builder = new SqlBuilder();
                MarkerStyle expression = selectClause.A(0).fr();
                if (expression == null || expression.U() != DataKind.String)
                    throw new Exception("Cannot extract the native query");
                builder.Py(expression.Q("Unknown native query"));
                string aSQL = builder.ToString();
                ParameterValue aTableInfo = new ParameterValue(new SqlText(aSQL), null);
                CommandParameter[] commands = new CommandParameter[] { new CommandParameter(aSQL, aTableInfo, OperationType.NATIVE) };
                return new CommandResult(commands, false);
            }
            ItemList<TableInfo> tables = new ItemList<TableInfo>();
            SyncHashtable<TableInfo, ItemList<ColumnReference2>> dataMap = GroupProjectionsByTable(aTable, tables);
            SqlBuilder sql = this.BuildSelect(aTable, tables, dataMap, aDistinct, aParams);
            return CreateResult(sql, tables, this.tableAliases.Get(aTable), aParams);
        }


        /// <summary>
        /// Each statement from the resolver's R() is appended after a space to a fresh copy of the
        /// SELECT text. Example: prefix "SELECT a FROM t" with statements "X" and "Y" gives the two
        /// commands "SELECT a FROM t X" and "SELECT a FROM t Y". Completeness comes from the
        /// resolver result's V().
        /// </summary>
        private CommandResult CreateResult(SqlBuilder aSQL, ItemList<TableInfo> aTables, string aAlias, ISessionContext aParams)
        {
            var select = this.resolver.d(this.GetRoots(), aTables, aAlias);
            string[] statements = select.R();
            CommandParameter[] commands = new CommandParameter[statements.Length];
            int index = 0;
            foreach (string statement in statements) {
                SqlBuilder builder = new SqlBuilder(aSQL.ToString());
                builder.Py(" ").Py(statement);
                CommandParameter command = CommandParameter.A(builder.ToString());
                // Because MapRenamedColumns clears the map first, only the renames found for the
                // last command remain afterwards.
                MapRenamedColumns(aParams, command);
                commands[index] = command;
                ++index;
            }
            return new CommandResult(commands, select.V());
        }


        /// <summary>
        /// Records renames that command preparation introduces. The select list is read before and
        /// after CommandParameter.W runs. Where the names at the same index differ, every column
        /// reference with that tag and the same table alias gets the resolved name, which
        /// BindColumns uses on later binding. The loop runs over the original list, so the resolved
        /// list must have an entry at each of those indexes.
        /// </summary>
        private void MapRenamedColumns(ISessionContext aParams, CommandParameter aCommand)
        {
            this.renamedColumns.Clear();
            NodeList<Expression> original = (NodeList<Expression>)aCommand.S().fJ().fq();
            CommandParameter.W(aCommand, (IResultSource)aParams, (IConnectionSource)new MetadataGateway(aParams.GetSelf()), aParams.GetFunctionList());
            NodeList<Expression> resolved = (NodeList<Expression>)aCommand.S().fJ().fq();
            for (int index = 0; index < original.fv(); ++index) {
                Expression expression = original.A(index);
                Expression resolvedExpression = resolved.A(index);
                if (!IdentifierUtil.NamesEqual(expression.n(), resolvedExpression.n())) {
                    using (ColumnEnumerator<ColumnReference2> it = this.columnReferences.CreateEnumerator()) {
                        while (it.MoveNext()) {
                            ColumnReference2 proj = it.Current;
                            if (!IdentifierUtil.NamesEqual(proj.GetTag(), expression.n()))
                                continue;
                            // Items without an fv() value cannot be matched by table and are
                            // skipped.
                            if (expression.fv() == null)
                                continue;
                            // A reference without a key is compared using an empty alias.
                            string s = proj.GetKey() == null ? "" : proj.GetKey().C();
                            if (!IdentifierUtil.NamesEqual(s, expression.fv().C()))
                                continue;
                            renamedColumns.Put(proj, resolvedExpression.n());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes "SELECT ", an optional "DISTINCT ", one select part per table, any pivot term,
        /// and then the FROM source. A table's part is a wildcard when it has no references or any
        /// reference titled "*". In that case the projection, or a chosen key column, is written,
        /// plus any empty or locked references. Otherwise each reference writes itself through
        /// Transform. ", " goes between parts once anything has been written.
        /// </summary>
        private SqlBuilder BuildSelect(TableInfo aTable, ItemList<TableInfo> aTables, SyncHashtable<TableInfo, ItemList<ColumnReference2>> dataMap, bool aDistinct, ISessionContext aParams)
        {
            SqlBuilder sql = new SqlBuilder();
            sql.Py("SELECT ");
            if (aDistinct)
                sql.Py("DISTINCT ");
            // True only when every table has an empty reference list; that is the only case where
            // key columns may replace the plain projection.
            bool noProjections = true;
            using (ColumnEnumerator<TableInfo> it = aTables.CreateEnumerator())
            {
                while (it.MoveNext())
                {
                    if (dataMap.Get(it.Current).CountItems() > 0)
                    {
                        noProjections = false;
                        break;
                    }
                }
            }
            bool separated = false;
            using (ColumnEnumerator<TableInfo> it = aTables.CreateEnumerator())
            {
                while (it.MoveNext())
                {
                    TableInfo table = it.Current;
                    ItemList<ColumnReference2> columns = dataMap.Get(table);
                    bool wildcard = columns.CountItems() == 0;
                    bool special = false;
                    using (ColumnEnumerator<ColumnReference2> items = columns.CreateEnumerator())
                    {
                        while (items.MoveNext())
                        {
                            ColumnReference2 column = items.Current;
                            wildcard = wildcard || IdentifierUtil.NamesEqual(column.GetTitle(), "*");
                            special = special || column.IsEmpty() || column.IsLocked();
                        }
                    }
                    // With no projections anywhere, only the first table writes anything, because
                    // noProjections is cleared after it. Example: two tables with empty lists give
                    // one projection for the first table and nothing for the second.
                    if (wildcard)
                    {
                        SqlDialect dialect = SqlDialect.U();
                        NodeList<Expression> selectList = new NodeList<Expression>();
                        if (columns.CountItems() > 0 || noProjections)
                            selectList.Add(new ProjectionClause(dataMap.GetCount() > 0 ? table : null));
                        // Key columns are chosen in three steps: columns whose Xy() is true;
                        // failing that, the first column whose "IsPseudoColumn" property is not
                        // "true"; failing that, the first column. They replace the projection.
                        if (noProjections && columns.CountItems() == 0 && !this.HasKey(aTable))
                        {
                            IColumnInfo[] tableColumns = aParams.GetTableColumns(table.I(), table.V(), table.A());
                            if (tableColumns.Length > 0)
                            {
                                NodeList<Expression> keyColumns = new NodeList<Expression>();
                                foreach (IColumnInfo info in tableColumns)
                                {
                                    if (info.Xy())
                                        keyColumns.Add(new ColumnExpression(table, info.mf()));
                                }
                                if (keyColumns.fv() == 0)
                                {
                                    foreach (IColumnInfo info in tableColumns)
                                    {
                                        if (!IdentifierUtil.NamesEqual(info.cD("IsPseudoColumn"), "true"))
                                        {
                                            keyColumns.Add(new ColumnExpression(table, info.mf()));
                                            break;
                                        }
                                    }
                                }
                                if (keyColumns.fv() == 0)
                                    keyColumns.Add(new ColumnExpression(table, tableColumns[0].mf()));
                                selectList.Clear();
                                selectList.Q(keyColumns);
                            }
                        }
                        if (selectList.fv() > 0)
                        {
                            if (separated)
                                sql.Py(", ");

                            sql.Py(dialect.mm(selectList));
                            separated = true;
                        }
                        noProjections = false;
                    }
                    // A wildcard table still writes its empty or locked references, because those
                    // cannot be covered by the projection.
                    if (!wildcard || special)
                    {
                        using (ColumnEnumerator<ColumnReference2> items = columns.CreateEnumerator())
                        {
                            while (items.MoveNext())
                            {
                                ColumnReference2 column = items.Current;
                                if (!wildcard || column.IsEmpty() || column.IsLocked())
                                {
                                    sql = column.Transform(separated ? sql.Py(", ") : sql);
                                    separated = true;
                                }
                            }
                        }
                    }
                    // A pivot writes one extra term after ", ", named by the fixed marker for
                    // pivot or unpivot. Its arguments are R(), then I() for unpivot only, then
                    // every Expression in S() requalified to this table; the table alias is
                    // attached when it is not blank.
                    if (table.II() != null)
                    {
                        QueryHints pivot = table.II();
                        NodeList<Expr> args = new NodeList<Expr>();
                        args.Add(pivot.R());
                        if (pivot.M() == PivotKind.Unpivot)
                            args.Add(pivot.I());
                        foreach (Expr expression in pivot.S())
                        {
                            if (expression is Expression)
                                args.Add(this.QualifyColumn((Expression)expression, table));
                        }
                        string function = pivot.M() == PivotKind.Pivot ? "_@@@PIVOT@@@_" : "_@@@UNPIVOT@@@_";
                        string alias = table.C();
                        AggregateTerm term = IdentifierUtil.IsBlank(alias) ? new AggregateTerm(function, args) : new AggregateTerm(function, alias, args);
                        NodeList<Expression> list = new NodeList<Expression>();
                        list.Add(term);
                        sql.Py(", ").Py(SqlDialect.U().mm(list));
                    }
                }
            }
            // The FROM source depends on the table: if IV() is true the dialect renders H(); else
            // if IA() is true it renders B(); otherwise the bracketed table name is written.
            sql.Py(" FROM ");
            if (aTable.IV())
                sql.Py(SqlDialect.U().mI(aTable.H()));
            else if (aTable.IA())
                sql.Py(SqlDialect.U().mc(aTable.B()));
            else
                sql = this.AppendTableName(sql, aTable);
            return sql;
        }
        /// <summary>
        /// Hands the roots and a one-table list to the resolver, so Resize must have run.
        /// </summary>
        public void SetRoot(TableInfo aTable)
        {
            ItemList<TableInfo> tables = new ItemList<TableInfo>();
            tables.Add(aTable);
            this.resolver.Q(this.GetRoots(), tables);
        }
        /// <summary>
        /// Computed once and then cached. Each source element is climbed to its top node, and nodes
        /// that are focused under a non-focused parent are noted on the way. A top node with
        /// children becomes the main root, and one that is visible and not enabled becomes the case
        /// root when caseInsensitive is set; in both cases the last one found wins. Every other top
        /// node becomes a root, and a focused one is also noted. Roots and focused nodes are sorted
        /// by weight, and the order of equal weights is not fixed.
        /// </summary>
        public ItemList<IExpression> GetRoots()
        {
            if (roots != null)
            {
                return roots;
            }
            IExpression mainRoot = null;
            IExpression caseRoot = null;
            HashSet<IExpression> focused = null;
            HashSet<IExpression> others = new HashSet<IExpression>();
            foreach (IPageSource2 source in procedureAliases.Values)
            {
                using (ColumnEnumerator<ColumnReference2> it = source.GetElements().CreateEnumerator())
                {
                    while (it.MoveNext())
                    {
                        IExpression node = it.Current;
                        while (node.GetParent() != null)
                        {
                            if (node.IsFocused() && !node.GetParent().IsFocused())
                            {
                                if (focused == null)
                                {
                                    focused = new HashSet<IExpression>();
                                }
                                focused.Add(node);
                            }
                            node = node.GetParent();
                        }
                        // The main root and the case root are kept out of roots; they reach
                        // binding only through the heads of leaves and allNodes.
                        if (node.HasChildren())
                        {
                            mainRoot = node;
                        }
                        else if (caseInsensitive && node.IsVisible() && !node.IsEnabled())
                        {
                            caseRoot = node;
                        }
                        else
                        {
                            if (node.IsFocused())
                            {
                                if (focused == null)
                                {
                                    focused = new HashSet<IExpression>();
                                }
                                focused.Add(node);
                            }
                            if (!others.Contains(node))
                            {
                                others.Add(node);
                            }
                        }
                    }
                }
            }

            if (mainRoot != null)
            {
                // leaves and allNodes are replaced only when a matching top node was found;
                // otherwise they keep their earlier contents.
                leaves = FlattenLeaves(mainRoot.GetSiblings());
                leaves.Insert(0, mainRoot);
            }
            if (caseRoot != null)
            {
                allNodes = FlattenLeaves(caseRoot.GetSiblings());
                allNodes.Insert(0, caseRoot);
            }

            if (focused != null)
            {
                ItemList<IExpression> focusedList = new ItemList<IExpression>();

                foreach (IExpression node in focused)
                {
                    focusedList.Add(node);
                }
                IExpression[] sortedFocused = focusedList.ToArrayOf(typeof(IExpression));
                Array.Sort<IExpression>(sortedFocused, new DepthComparer());
                foreach (IExpression node in sortedFocused)
                {
                    ItemList<IExpression> group = FlattenLeaves(node.GetSiblings());
                    group.Insert(0, node);
                    // nodeGroups is appended to, not replaced.
                    nodeGroups.Add(group);
                }
            }


            ItemList<IExpression> result = new ItemList<IExpression>();

            foreach (IExpression node in others)
            {
                result.Add(node);
            }
            IExpression[] sorted = result.ToArrayOf(typeof(IExpression));
            Array.Sort<IExpression>(sorted, new DepthComparer());
            // Only roots that are neither enabled, visible nor leaf are counted; the count is not
            // tied to positions in the sorted list.
            nodeCount = 0;
            foreach (IExpression node in sorted)
            {
                if (node.IsEnabled() || node.IsVisible() || node.IsLeaf())
                {
                    continue;
                }
                nodeCount++;
            }

            result.Clear();
            result.AddAll(sorted);
            roots = result;
            // Lazy collection runs after nodeCount is set, because it compares root positions
            // against that count.
            CollectColumnReferences(true);
            NotifyScope(result);
            return result;
        }
        /// <summary>
        /// Post-order collection: the references of all children come before the node itself.
        /// Example: a reference R with a child reference C gives [C, R].
        /// </summary>
        private ItemList<ColumnReference2> GetColumnReferences(IExpression aNode)
        {
            ItemList<ColumnReference2> target = new ItemList<ColumnReference2>();
            ItemList<ExpressionNode2> children = aNode.GetSiblings();
            if (children != null)
            {
                using (ColumnEnumerator<ExpressionNode2> it = children.CreateEnumerator())
                {
                    while (it.MoveNext())
                        target.AddAll(GetColumnReferences(it.Current));
                }
            }
            if (!(aNode is ColumnReference2))
                return target;
            target.Add((ColumnReference2)aNode);
            return target;
        }


        /// <summary>
        /// Writes the non-null I(), V() and A() parts, each bracketed and separated by "." only
        /// between written parts, then " AS " and the alias when it is not blank, then the
        /// dialect's text for the table's routine, if any. Example: I() null, V() "s" and A() "t"
        /// with alias "x" write bracketed s, ".", bracketed t, " AS " and bracketed x.
        /// </summary>
        private SqlBuilder AppendTableName(SqlBuilder aSQL, TableInfo aTable)
        {
            bool flag = false;
            if (aTable.I() != null)
            {
                aSQL = ColumnOperand.AppendBracketed(aSQL, aTable.I());
                flag = true;
            }
            if (aTable.V() != null)
            {
                if (flag)
                    aSQL.Py(".");
                aSQL = ColumnOperand.AppendBracketed(aSQL, aTable.V());
                flag = true;
            }
            if (aTable.A() != null)
            {
                if (flag)
                    aSQL.Py(".");
                aSQL = ColumnOperand.AppendBracketed(aSQL, aTable.A());
            }
            string alias = aTable.C();
            if (!IdentifierUtil.IsBlank(alias))
            {
                aSQL.Py(" AS ");
                aSQL = ColumnOperand.AppendBracketed(aSQL, alias);
            }
            RoutineDef routine = aTable.Iw();
            if (routine != null)
            {
                SqlDialect dialect = SqlDialect.U();
                aSQL.Py(dialect.mK(routine));
            }
            return aSQL;
        }


        /// <summary>
        /// A ProjectionClause becomes a new projection bound to aTable, and any other
        /// ColumnExpression is rebuilt with aTable and the same e(), n(), fG() and ma() values.
        /// Other expressions come back unchanged.
        /// </summary>
        private Expr QualifyColumn(Expression aColumn, TableInfo aTable)
        {
            if (aColumn is ColumnExpression)
            {
                if (aColumn is ProjectionClause)
                {
                    aColumn = new ProjectionClause(aTable);
                }
                else
                {
                    aColumn = new ColumnExpression(aTable, aColumn.e(), aColumn.n(), aColumn.fG(), aColumn.ma());
                }
            }
            return aColumn;
        }


        /// <summary>
        /// Returns the distinct column references for one alias, or for all aliases when aAlias is
        /// null, computing roots first if needed. An empty reference that is a leaf without
        /// children is skipped, and one with any of the listed flags stops the query with an error.
        /// Duplicates are detected by the uppercased tag, extended with "-&gt;" and the table alias
        /// when aAlias is null and with "-&gt;" and the uppercased title when locked. Example: tag
        /// "id" with alias "o" and title "x" gives "ID-&gt;O-&gt;X". The first reference with a
        /// given key wins.
        /// </summary>
        public ItemList<ColumnReference2> FindNodes(string aAlias)
        {
            this.GetRoots();
            object marker = new object();
            SyncHashtable<string, object> seen = new SyncHashtable<string, object>();
            ItemList<ColumnReference2> result = new ItemList<ColumnReference2>();
            using (ColumnEnumerator<ColumnReference2> it = columnReferences.CreateEnumerator())
            {
                while (it.MoveNext())
                {
                    ColumnReference2 column = it.Current;
                    Check.g(column.GetKey() != null);
                    // TableRef references are filtered by alias even when aAlias is null.
                    if ((aAlias != null || column is TableRef) && !IdentifierUtil.NamesEqual(column.GetKey().C(), aAlias))
                    {
                        continue;
                    }
                    if (column.IsEmpty())
                    {
                        if (column.IsLeaf() && !column.HasChildren())
                        {
                            continue;
                        }
                        if (column.IsExpanded() || column.IsHidden() || column.IsVisible() || column.IsEnabled() || column.HasChildren())
                        {
                            throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + column.GetName());
                        }
                    }
                    string name = column.GetTag();
                    if (name != null)
                    {
                        string tableName = column.GetKey().C();
                        if (aAlias == null && tableName != null)
                        {
                            name = name + "->" + tableName;
                        }
                        name = name.ToUpper();
                    }
                    if (column.IsLocked())
                    {
                        string title = column.GetTitle();
                        if (title != null)
                        {
                            title = title.ToUpper();
                            if (name != null)
                            {
                                name = name + "->" + title;
                            }
                            else
                            {
                                name = title;
                            }
                        }
                    }
                    if (!seen.ContainsKey(name))
                    {
                        seen.Put(name, marker);
                        result.Add(column);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Rewrites a statement that reads a pivoted table; returns null unless the table has pivot
        /// hints and the statement is a JoinStatement. Extra columns come from the directive names
        /// that match no pivot column. The select list keeps the statement's own columns minus
        /// projections, "*" and the pivot columns, and the extra columns are prepended. For a
        /// pivot, the source becomes an outer grouped query over an inner grouped query on a copy
        /// of the table without hints, and the last select item's first argument is pointed at the
        /// outer aggregate's alias.
        /// </summary>
        public ColumnSet Update(ColumnSet aStatement, TableInfo aTable, string[] aPivotDirectiveColumnNames)
        {
            if (aTable.II() != null && aStatement != null && aStatement is JoinStatement)
            {
                QueryHints pivot = aTable.II();
                string aTableName = IdentifierUtil.IsBlank(aTable.C()) ? "" : aTable.C();
                // A pivot value that is not an AggregateTerm named by a keyword is rejected before
                // anything is changed.
                if (pivot.M() == PivotKind.Pivot && !(pivot.R() is AggregateTerm && SelectPlanBuilder.IsKeyword(pivot.R().e())))
                    throw new Exception("Wrong pivot column specified.");
                NodeList<Expression> extraColumns = new NodeList<Expression>();
                if (aPivotDirectiveColumnNames != null)
                {
                    // Directive names are matched against the S() columns for unpivot, or against
                    // the columns inside the aggregate for pivot; for pivot the I() column's own
                    // name is skipped.
                    NodeList<Expression> pivotColumns = pivot.M() == PivotKind.Unpivot ? this.ToColumnList(pivot.S()) : this.CollectAggregateColumns(pivot.R(), null);
                    foreach (string aAlias in aPivotDirectiveColumnNames)
                    {
                        if (pivot.M() == PivotKind.Pivot && IdentifierUtil.NamesEqual(aAlias, pivot.I().e()))
                            continue;
                        bool flag = false;
                        using (IExpressionEnumerator<Expression> enumerator = pivotColumns.fr())
                        {
                            while (enumerator.MoveNext())
                            {
                                if (IdentifierUtil.NamesEqual(aAlias, enumerator.Current.e()))
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                        if (!flag)
                        {
                            TableInfo table = new TableInfo(aTableName);
                            extraColumns.Add(new ColumnExpression(table, aAlias, aAlias));
                        }
                    }
                }
                NodeList<Expression> inColumns = pivot.M() == PivotKind.Pivot ? this.ToColumnList(pivot.S()) : null;
                NodeList<Expression> aCompatible = new NodeList<Expression>();
                using (IExpressionEnumerator<Expression> enumerator1 = aStatement.fJ().fr())
                {
                    while (enumerator1.MoveNext())
                    {
                        Expression column = enumerator1.Current;
                        if (column is ProjectionClause || IdentifierUtil.NamesEqual(column.e(), "*"))
                            continue;
                        if (inColumns != null)
                        {
                            bool flag = false;
                            using (IExpressionEnumerator<Expression> enumerator2 = inColumns.fr())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    if (this.SameName(column, enumerator2.Current))
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                            }
                            using (IExpressionEnumerator<Expression> enumerator2 = extraColumns.fr())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    if (this.SameName(column, enumerator2.Current))
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                            }
                            if (!flag)
                                aCompatible.Add(column);
                        }
                        else if (this.SameName(column, pivot.I()) || this.SameName(column, pivot.R()))
                            continue;
                        else
                            aCompatible.Add(column);
                    }
                }
                // Inserting from the end at position 0 keeps the extras in their original order at
                // the front. Example: extras [x, y] insert y and then x, giving [x, y, ...].
                for (int index = extraColumns.fv() - 1; index >= 0; --index)
                    aCompatible.I(0, extraColumns.A(index));
                aStatement.KX(aCompatible);
                // The copy carries every table part but passes null hints, so the rewritten source
                // is not treated as pivoted again.
                TableInfo source = new TableInfo(aTable.I(), aTable.V(), aTable.A(), aTableName, aTable.R(), aTable.H(), aTable.L(), aTable.B(), aTable.Iw(), (QueryHints)null);
                if (pivot.M() == PivotKind.Pivot) {
                    NodeList<Expression> columnList = new NodeList<Expression>();
                    NodeList<Expr> groupBy = new NodeList<Expr>();
                    // All select items except the last go into the inner list, in their original
                    // order because each is inserted at 0 while walking backwards; groupBy
                    // receives them reversed. Example: [a, b, agg] gives inner columns [a, b] and
                    // groupBy [b, a], after which I() is added to both.
                    for (int index = aCompatible.fv() - 2; index >= 0; --index)
                    {
                        Expression column = aCompatible.A(index);
                        columnList.I(0, column);
                        groupBy.Add(column);
                    }
                    groupBy.Add(pivot.I());
                    columnList.Add(pivot.I());
                    columnList.Add(pivot.R());
                    JoinStatement inner = new JoinStatement(aStatement.C());
                    inner.KX(columnList);
                    inner.KP(source);
                    inner.g(groupBy, false);
                    source = new TableInfo((ColumnSet)inner, aTableName);
                    NodeList<Expression> outerColumns = new NodeList<Expression>();
                    NodeList<Expr> outerGroupBy = new NodeList<Expr>();
                    // The outer query groups by the same leading items, taken through fq(), and
                    // adds the marker aggregate over SUM(I(), value column). The count alias is
                    // chosen when the pivot aggregate is the count function.
                    for (int index = 0; index < aCompatible.fv() - 1; ++index) {
                        Expression expression = (Expression)aCompatible.A(index).fq();
                        outerColumns.Add(expression);
                        outerGroupBy.Add(expression);
                    }
                    string aNextName = "_@@@PIVOT_AGGREGATION@@@_";
                    bool isCount = IdentifierUtil.NamesEqual(pivot.R().e(), CountFunctionName.t);
                    string aName = isCount ? "_@@@PIVOT_COUNT_AGGREGATION@@@_" : "_@@@PIVOT_AGGREGATION@@@_";
                    NodeList<Expr> sumArgs = new NodeList<Expr>();
                    string valueName = pivot.R().n();
                    sumArgs.Add(pivot.I());
                    sumArgs.Add(new ColumnExpression(valueName));
                    AggregateTerm sum = new AggregateTerm(SumFunctionName.f, sumArgs);
                    NodeList<Expr> aggregateArgs = new NodeList<Expr>();
                    aggregateArgs.Add(sum);
                    AggregateTerm aggregate = new AggregateTerm(aNextName, aName, aggregateArgs);
                    outerColumns.Add(aggregate);
                    JoinStatement outer = new JoinStatement(aStatement.C());
                    outer.KX(outerColumns);
                    outer.KP(source);
                    outer.g(outerGroupBy, false);
                    outer = new ScopedNode(outer, false, true);
                    source = new TableInfo((ColumnSet)outer, aTableName);
                    // The last select item is cast to AggregateTerm, so for a pivot it must be the
                    // aggregate; its first argument becomes the column named by the outer alias.
                    NodeList<Expr> lastArgs = ((AggregateTerm)aCompatible.A(aCompatible.fv() - 1)).V();
                    lastArgs.V(0, new ColumnExpression(aName));
                }
                aStatement.KP(source);
                return new ScopedNode((JoinStatement)aStatement, false, true);
            }
            else
                return null;
        }


        /// <summary>
        /// Keeps only the Expression items, in array order.
        /// </summary>
        private NodeList<Expression> ToColumnList(Expr[] aExpressions)
        {
            NodeList<Expression> columns = new NodeList<Expression>();
            foreach (Expr expression in aExpressions)
            {
                if (expression is Expression)
                    columns.Add((Expression)expression);
            }
            return columns;
        }


        /// <summary>
        /// Validates that aColumn is an aggregate named by a keyword, then collects its
        /// ColumnExpression arguments in order, recursing into nested aggregates and appending to
        /// the same list; other arguments are ignored. Example: an aggregate over column a and a
        /// nested aggregate over column b yields [a, b].
        /// </summary>
        private NodeList<Expression> CollectAggregateColumns(Expression aColumn, NodeList<Expression> aPivotExpressions)
        {
            string str = aColumn.e();
            if (!(aColumn is AggregateTerm) || !SelectPlanBuilder.IsKeyword(str))
                throw new Exception("Incorrect column " + str + ". Aggregate function expected.");
            if (aPivotExpressions == null)
                aPivotExpressions = new NodeList<Expression>();
            using (IExpressionEnumerator<Expr> enumerator = ((AggregateTerm)aColumn).V().fr())
            {
                while (enumerator.MoveNext())
                {
                    Expr expression = enumerator.Current;
                    if (expression is ColumnExpression)
                        aPivotExpressions.Add((ColumnExpression)expression);
                    else if (expression is AggregateTerm)
                        aPivotExpressions = this.CollectAggregateColumns((AggregateTerm)expression, aPivotExpressions);
                }
            }
            return aPivotExpressions;
        }


        /// <summary>
        /// Compares only the e() values, using IdentifierUtil.NamesEqual.
        /// </summary>
        private bool SameName(Expression aFirst, Expression aSecond)
        {
            return IdentifierUtil.NamesEqual(aFirst.e(), aSecond.e());
        }


        /// <summary>
        /// The list is stored as given and read by IsOverriddenParameter during the next "*"
        /// expansion.
        /// </summary>
        public void Apply(NodeList<Expression> aParamValues)
        {
            this.overrideParams = aParamValues;
        }


        /// <summary>
        /// The visitor's wrappers are bound by BindAll against every table.
        /// </summary>
        public void Merge(ColumnSet aPivotedFrom, ExpressionVisitor aPivotConfiguration)
        {
            this.pivotVisitors.Put(aPivotedFrom, aPivotConfiguration);
        }


        public ExpressionVisitor Find(ColumnSet aPivotedFrom)
        {
            ExpressionVisitor main = this.pivotVisitors.Get(aPivotedFrom);
            return main;
        }

        /// <summary>
        /// Orders nodes by ascending GetWeight. Example: weights 3 and 5 give -2, so the weight-3
        /// node comes first.
        /// </summary>
        public sealed class DepthComparer : IComparer<IExpression>
        {
            public int Compare(IExpression a, IExpression b)
            {
                int num = a.GetWeight() - b.GetWeight();
                return num;
            }
        }
        /// <summary>
        /// Holds the prepared commands and the completeness flag; GetBlocks returns the stored
        /// array itself.
        /// </summary>
        private sealed class CommandResult : IBlockSet
        {
            private CommandParameter[] commands;
            private bool complete;
            public CommandResult(CommandParameter[] aSQLTemp, bool aOrdinalVector)
            {
                this.commands = aSQLTemp;
                this.complete = aOrdinalVector;
            }
            public CommandParameter[] GetBlocks()
            {
                CommandParameter[] array = this.commands;
                return array;
            }
            public bool IsComplete()
            {
                bool flag = this.complete;
                return flag;
            }
        }
    }
}
