/*
 * Sorts the parts of a query node into buckets keyed by ExecutionLevel, then uses the lowest level
 * present to choose how a query is rewritten and opened. Refresh must run first. It loads the
 * bucket map, raw values, cache mode and cached pairs from a mapping source, and classifies each
 * value with Classify, which uses CompareNodes to find where an item sits in the node's clauses.
 * It then lowers the shared priority field. The status queries read the buckets and, mostly
 * through GetStatus, that priority. ResolveTarget tries a fixed chain of resolver factories and,
 * when none fits, falls back to a ResolverStrategy chosen from the priority.
 */
#pragma warning disable 01785
#pragma warning disable 02218
namespace QueryEngine {
    using System;
    using System.Windows.Forms;

    internal partial class Resolver {
        // Fields
        private IQueryNode node;
        /// <summary>
        /// True only when the last Refresh got a non-null map from its source; ShouldSkip,
        /// CanFinalize and ResolveTarget take different paths on it.
        /// </summary>
        private bool hasSource;
        /// <summary>
        /// Pairs from the mapping source, read by GetCached; null until Refresh runs or when the
        /// source supplies none.
        /// </summary>
        private SynchronizedTable<object, object> cachedValues;
        private Assumption resolverCache;
        private ExecSettings settings;
        private IConnectionSettings connectionSettings;
        /// <summary>
        /// Lowest level seen so far. UpdatePriority only ever lowers it and Refresh never resets
        /// it, so over several Refresh calls it keeps the minimum.
        /// </summary>
        private ExecutionLevel priority = ExecutionLevel.Item11;
        /// <summary>
        /// Maps each level to its list of classified items; Refresh replaces it with what GetMap
        /// returns, or with a new table when that is null.
        /// </summary>
        private SynchronizedTable<ExecutionLevel, TypedList<object>> buckets = new SynchronizedTable<ExecutionLevel, TypedList<object>>();
        /// <summary>
        /// Cache decision taken from the source; Item1 makes CanFinalize fail unless the Item5
        /// status is already Item2.
        /// </summary>
        private CacheDecision mode = CacheDecision.Item1;

        // Methods
        public Resolver(IQueryNode queryNode, IConnectionSettings connection, ExecSettings execSettings) {
            node = queryNode;
            // Built once from the connection and handed out unchanged by GetResolverCache.
            resolverCache = new Assumption(connection);
            settings = execSettings;
            connectionSettings = connection;
        }

        internal void Refresh(IMappingSource source, bool forceDefault) {
            buckets = source.GetMap();
            TypedList<object> values = source.GetValues();
            mode = source.GetKind();
            cachedValues = source.GetPairs();
            hasSource = !(buckets == null);
            if (!hasSource) {
                buckets = new SynchronizedTable<ExecutionLevel, TypedList<object>>();
                // Without a map, an empty Item7 bucket is seeded unless the mode is Item1, or
                // Item2 with no values; those cases force the default bucket instead. Example:
                // mode Item2 with null values sets forceDefault, while mode Item3 with null values
                // seeds Item7.
                if (((mode != CacheDecision.Item1) && ((mode != CacheDecision.Item2) || (values != null)))) {
                    buckets.Swap(ExecutionLevel.Item7, new TypedList<object>());
                } else {
                    forceDefault = true;
                }
            }
            // The default Item1 bucket holds only the SyncRootA sentinel; it is skipped when Item1
            // already exists, so an Item1 list from the source map is kept.
            if ((forceDefault && !buckets.ContainsKey(ExecutionLevel.Item1))) {
                TypedList<object> defaults = new TypedList<object>();
                defaults.Add(QueryValidator.SyncRootA);
                buckets.Swap(ExecutionLevel.Item1, defaults);
            }
            // Values are classified after the defaults are in place; a null list adds nothing.
            this.AddItems(values);
            // Only with a source map are the Item10 and Item4 buckets, including items just added,
            // run through Classify again; items that now rank lower are also added to the lower
            // bucket.
            if (hasSource) {
                this.Reclassify(ExecutionLevel.Item10);
                this.Reclassify(ExecutionLevel.Item4);
            }
            // Runs last so the priority sees every bucket created by the steps above.
            this.UpdatePriority();
        }

        /// <summary>
        /// Each item goes to the bucket of its Classify level, in list order.
        /// </summary>
        private void AddItems(TypedList<object> items) {
            if ((items != null)) {
                Cursor2<object> cursor = items.CreateEnumerator();
                try {
                    while (cursor.MoveNext()) {
                        object item = cursor.Current;
                        ExecutionLevel level = this.Classify(item);
                        this.AddItem(item, level);
                    }
                } finally {
                    // The cursor is disposed even when Classify throws.
                    if ((cursor != null)) {
                        ((IDisposable)(cursor)).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the bucket on first use and stores it with Swap; duplicates are not checked, so
        /// an item added twice appears twice.
        /// </summary>
        protected void AddItem(object item, ExecutionLevel level) {
            TypedList<object> bucket = this.GetBucket(level);
            if ((bucket == null)) {
                bucket = new TypedList<object>();
                buckets.Swap(level, bucket);
            }
            bucket.Add(item);
        }

        /// <summary>
        /// Finds the smallest key by underlying enum value, starting from Item11, then keeps the
        /// smaller of that and priority. Example: keys Item3 and Item7 give Item3; a later Refresh
        /// with only Item7 leaves priority at Item3.
        /// </summary>
        private void UpdatePriority() {
            ExecutionLevel lowest = ExecutionLevel.Item11;
            foreach (ExecutionLevel level in buckets.GetKeyCollection()) {
                if ((((IComparable)(lowest)).CompareTo(level) > 0)) {
                    lowest = level;
                }
            }
            if ((((IComparable)(priority)).CompareTo(lowest) > 0)) {
                priority = lowest;
            }
        }

        /// <summary>
        /// The first matching rule wins, so the order sets precedence: an item found in
        /// GetHavingCondition goes to Item1 even if the where condition also holds it. The two
        /// sentinels are checked by reference before anything else.
        /// </summary>
        private ExecutionLevel Classify(object item) {
            if ((item == QueryValidator.SyncRootA)) {
                return ExecutionLevel.Item1;
            }
            if ((item == QueryValidator.SyncRootB)) {
                return ExecutionLevel.Item3;
            }
            if ((Resolver.CompareNodes(node.GetHavingCondition(), item) != Resolver.MatchResult.Item0)) {
                return ExecutionLevel.Item1;
            }
            if ((node is QueryBlock)) {
                // A plain match in the where condition gives Item4; a match inside an aggregate
                // gives Item3.
                Resolver.MatchResult match = Resolver.CompareNodes(((QueryBlock)(node)).GetWhereCondition(), item);
                if ((match != Resolver.MatchResult.Item0)) {
                    return (match == Resolver.MatchResult.Item1) ? ExecutionLevel.Item4 : ExecutionLevel.Item3;
                }
            }
            // These reference kinds go to Item8 before any binding or clause check can claim them.
            if ((((item is SubqueryClause) || (item is ParentRef)) || (item is ChildRef))) {
                return ExecutionLevel.Item8;
            }
            if ((item is Binding)) {
                return ExecutionLevel.Item2;
            }
            QueryField field = node.GetPrimaryField();
            // Each pass reads GetTableRef from the field taken from the previous binding, so the
            // loop follows a chain of bindings until one yields null. A match in any binding's
            // expression gives Item2.
            for (Binding binding = field.GetTableRef(); (binding != null); binding = field.GetTableRef()) {
                field = binding.GetField();
                if ((Resolver.CompareNodes(binding.GetExpression(), item) != Resolver.MatchResult.Item0)) {
                    return ExecutionLevel.Item2;
                }
            }
            // A global-namespace BinaryExpression that matched nothing above gives Item0 and skips
            // the table-source, order, limit and join checks.
            if ((item is global::BinaryExpression)) {
                return ExecutionLevel.Item0;
            }
            if ((item is ExpressionBase)) {
                // A match in a table source gives Item10 when plain and Item3 when inside an
                // aggregate.
                ItemSequence<ColumnBase> sources = node.GetTableSources().CreateEnumerator();
                try {
                    while (sources.MoveNext()) {
                        ExpressionBase source = sources.Current;
                        Resolver.MatchResult match = Resolver.CompareNodes(source, item);
                        if ((match != Resolver.MatchResult.Item0)) {
                            return (match == Resolver.MatchResult.Item1) ? ExecutionLevel.Item10 : ExecutionLevel.Item3;
                        }
                    }
                } finally {
                    if ((sources != null)) {
                        ((IDisposable)(sources)).Dispose();
                    }
                }
            }
            if ((item is OrderItem)) {
                return ExecutionLevel.Item5;
            }
            if ((node is QueryBlock)) {
                // Limit and offset are compared with the item by reference, not searched like the
                // other clauses.
                if ((((QueryBlock)(node)).GetLimit() == item)) {
                    return ExecutionLevel.Item6;
                }
                if ((((QueryBlock)(node)).GetOffset() == item)) {
                    return ExecutionLevel.Item7;
                }
                // Select items are searched through their expressions; a plain match gives Item5
                // and an aggregate match gives Item3.
                Resolver.MatchResult orderMatch = this.MatchOrderItems(((QueryBlock)(node)).GetSelectItems(), item);
                if ((orderMatch != Resolver.MatchResult.Item0)) {
                    return (orderMatch == Resolver.MatchResult.Item1) ? ExecutionLevel.Item5 : ExecutionLevel.Item3;
                }
                // The join list may be null; a match of either kind in any join gives Item3.
                ColumnList<ExpressionBase> joins = ((QueryBlock)(node)).GetJoinList();
                if ((joins != null)) {
                    ItemSequence<ExpressionBase> joinItems = joins.CreateEnumerator();
                    try {
                        while (joinItems.MoveNext()) {
                            ExpressionBase join = joinItems.Current;
                            if ((Resolver.CompareNodes(join, item) != Resolver.MatchResult.Item0)) {
                                return ExecutionLevel.Item3;
                            }
                        }
                    } finally {
                        if ((joinItems != null)) {
                            ((IDisposable)(joinItems)).Dispose();
                        }
                    }
                }
            }
            // The same limit, offset and select checks for a wrapped query, which has no join
            // list.
            if ((node is WrappedQuery)) {
                if ((((WrappedQuery)(node)).GetLimit() == item)) {
                    return ExecutionLevel.Item6;
                }
                if ((((WrappedQuery)(node)).GetOffset() == item)) {
                    return ExecutionLevel.Item7;
                }
                Resolver.MatchResult orderMatch = this.MatchOrderItems(((WrappedQuery)(node)).GetSelectItems(), item);
                if ((orderMatch != Resolver.MatchResult.Item0)) {
                    return (orderMatch == Resolver.MatchResult.Item1) ? ExecutionLevel.Item5 : ExecutionLevel.Item3;
                }
            }
            // Items no rule recognises fall to Item0.
            return ExecutionLevel.Item0;
        }

        /// <summary>
        /// Items whose new level is lower than the given level are also added to that bucket. They
        /// are not removed from the current one, and items classified the same or higher are left
        /// alone. A missing bucket does nothing.
        /// </summary>
        private void Reclassify(ExecutionLevel level) {
            TypedList<object> bucket = buckets.GetItem(level);
            if ((bucket != null)) {
                Cursor2<object> cursor = bucket.CreateEnumerator();
                try {
                    while (cursor.MoveNext()) {
                        object item = cursor.Current;
                        ExecutionLevel newLevel = this.Classify(item);
                        if ((((IComparable)(level)).CompareTo(newLevel) > 0)) {
                            this.AddItem(item, newLevel);
                        }
                    }
                } finally {
                    if ((cursor != null)) {
                        ((IDisposable)(cursor)).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first non-Item0 result over the items in order; a null list gives Item0.
        /// </summary>
        private Resolver.MatchResult MatchOrderItems(ColumnList<OrderItem> items, object target) {
            if ((items != null)) {
                ItemSequence<OrderItem> cursor = items.CreateEnumerator();
                try {
                    while (cursor.MoveNext()) {
                        OrderItem orderItem = cursor.Current;
                        Resolver.MatchResult match = Resolver.CompareNodes(orderItem.GetExpression(), target);
                        if ((match != Resolver.MatchResult.Item0)) {
                            return match;
                        }
                    }
                } finally {
                    if ((cursor != null)) {
                        ((IDisposable)(cursor)).Dispose();
                    }
                }
            }
            return Resolver.MatchResult.Item0;
        }

        /// <summary>
        /// A null result means this factory cannot handle the request, and ResolveTarget then moves
        /// to the next factory.
        /// </summary>
        private ResolvedTarget TryResolve(ResolverFactory factory, ExecModelBase request) {
            ResolvedTarget target = factory.Resolve(request);
            return target;
        }

        private void Release(ResolvedTarget target) {
        }

        /// <summary>
        /// Gives three answers. At the current priority, the result is Item1 only when the bucket
        /// exists, is non-empty, and the level is neither Item6 nor Item7. Below the priority it is
        /// Item2; otherwise it is Item0. Example: priority Item6 with a non-empty Item6 bucket
        /// still gives Item0.
        /// </summary>
        private Resolver.StatusKind GetStatus(ExecutionLevel level) {
            if ((((IComparable)(priority)).CompareTo(level) == 0)) {
                TypedList<object> bucket = this.GetBucket(level);
                if ((bucket == null)) {
                    return Resolver.StatusKind.Item0;
                }
                if (((bucket.CountItems() > 0) && ((level != ExecutionLevel.Item6) && (level != ExecutionLevel.Item7)))) {
                    return Resolver.StatusKind.Item1;
                }
                return Resolver.StatusKind.Item0;
            }
            return (((IComparable)(priority)).CompareTo(level) > 0) ? Resolver.StatusKind.Item2 : Resolver.StatusKind.Item0;
        }

        /// <summary>
        /// Searches the expression tree for the target by reference. It returns Item0 for no match,
        /// Item1 for a plain match, and Item2 when the hit is, or sits inside, a routine that
        /// QueryBinder reports as aggregate. Example: target c gives Item2 in SUM(c) and Item1 in c
        /// + 1. The left side is searched before the right, and the first hit wins.
        /// </summary>
        public static Resolver.MatchResult CompareNodes(ExpressionBase expression, object target) {
            if ((expression == null)) {
                return Resolver.MatchResult.Item0;
            }
            // An aggregate routine that is itself the target counts as an aggregate match.
            if ((target == ((object)expression))) {
                bool isAggregate = ((((object)expression) is RoutineReference) && QueryBinder.IsAggregateFunction(((RoutineReference)(((object)expression))).GetName()));
                return isAggregate ? Resolver.MatchResult.Item2 : Resolver.MatchResult.Item1;
            }
            if ((expression is BinaryExpression)) {
                BinaryExpression binary = ((BinaryExpression)(((object)expression)));
                Resolver.MatchResult match = Resolver.CompareNodes(binary.GetLeft(), target);
                if ((match != Resolver.MatchResult.Item0)) {
                    return match;
                }
                return Resolver.CompareNodes(binary.GetRight(), target);
            }
            if ((expression is LeafExpression)) {
                LeafExpression leaf = ((LeafExpression)(((object)expression)));
                Resolver.MatchResult match = Resolver.CompareNodes(leaf.GetLeft(), target);
                if ((match != Resolver.MatchResult.Item0)) {
                    return match;
                }
                return Resolver.CompareNodes(leaf.GetRight(), target);
            }
            if ((expression is ConditionWrapper)) {
                return Resolver.CompareNodes(((ConditionWrapper)(((object)expression))).GetInner(), target);
            }
            // Arguments are searched in order. An aggregate routine turns any hit into Item2,
            // while a non-aggregate routine passes the nested result through, so ABS(SUM(c)) still
            // gives Item2 for c.
            if ((expression is RoutineReference)) {
                RoutineReference routine = ((RoutineReference)(((object)expression)));
                bool isAggregate = QueryBinder.IsAggregateFunction(routine.GetName());
                ItemSequence<ExpressionBase> arguments = routine.GetArguments().CreateEnumerator();
                try {
                    while (arguments.MoveNext()) {
                        ExpressionBase argument = arguments.Current;
                        Resolver.MatchResult argumentMatch = Resolver.CompareNodes(argument, target);
                        if ((argumentMatch != Resolver.MatchResult.Item0)) {
                            return isAggregate ? Resolver.MatchResult.Item2 : argumentMatch;
                        }
                    }
                } finally {
                    if ((arguments != null)) {
                        ((IDisposable)(arguments)).Dispose();
                    }
                }
            } else {
                // Reached only when the expression is not a RoutineReference; both operands are
                // searched, left first.
                if ((expression is global::BinaryExpression)) {
                    global::BinaryExpression operation = ((global::BinaryExpression)(((object)expression)));
                    Resolver.MatchResult match = Resolver.CompareNodes(operation.GetLeft(), target);
                    if ((match != Resolver.MatchResult.Item0)) {
                        return match;
                    }
                    Resolver.MatchResult secondMatch = Resolver.CompareNodes(operation.GetRight(), target);
                    if ((secondMatch != Resolver.MatchResult.Item0)) {
                        return secondMatch;
                    }
                }
            }
            // Other node kinds, and routines with no matching argument, give Item0.
            return Resolver.MatchResult.Item0;
        }

        public bool HasSource() {
            bool result = hasSource;
            return result;
        }

        /// <summary>
        /// Without a source map, this is true only when the Item6 bucket is absent or empty, the
        /// mode is Item2, and count is at most zero. Example: count 0 gives true and count 1 gives
        /// false. With a map, it is true when the priority is below Item6.
        /// </summary>
        public bool ShouldSkip(int count) {
            if (!hasSource) {
                TypedList<object> bucket = this.GetBucket(ExecutionLevel.Item6);
                bool isEmpty = ((bucket == null) || (bucket.CountItems() == 0));
                bool result = (isEmpty && ((mode == CacheDecision.Item2) && (count <= 0)));
                return result;
            } else {
                return (this.GetStatus(ExecutionLevel.Item6) == Resolver.StatusKind.Item2);
            }
        }

        /// <summary>
        /// True when the current priority is below Item7.
        /// </summary>
        public bool IsSevenPending() {
            bool result = (this.GetStatus(ExecutionLevel.Item7) == Resolver.StatusKind.Item2);
            return result;
        }

        /// <summary>
        /// Checks run in order and the first decisive one wins. It is true at once if the priority
        /// is below Item5. It is false for mode Item1, for an Item1 status of Item0, or for any
        /// non-empty Item5, Item3, Item4 or Item2 bucket. After that, having a source map is
        /// enough.
        /// </summary>
        public bool CanFinalize() {
            if ((this.GetStatus(ExecutionLevel.Item5) == Resolver.StatusKind.Item2)) {
                return true;
            }
            if ((mode == CacheDecision.Item1)) {
                return false;
            }
            if ((this.GetStatus(ExecutionLevel.Item1) == Resolver.StatusKind.Item0)) {
                return false;
            }
            TypedList<object> bucket = this.GetBucket(ExecutionLevel.Item5);
            if (((bucket != null) && (bucket.CountItems() > 0))) {
                return false;
            }
            bucket = this.GetBucket(ExecutionLevel.Item3);
            if (((bucket != null) && (bucket.CountItems() > 0))) {
                return false;
            }
            bucket = this.GetBucket(ExecutionLevel.Item4);
            if (((bucket != null) && (bucket.CountItems() > 0))) {
                return false;
            }
            bucket = this.GetBucket(ExecutionLevel.Item2);
            if (((bucket != null) && (bucket.CountItems() > 0))) {
                return false;
            }
            if (hasSource) {
                return true;
            }
            if ((node is QueryBlock)) {
                QueryBlock block = ((QueryBlock)(node));
                // Without a source map, only a plain block qualifies: no CanOptimize, no where
                // condition, no joins, and a non-empty select list.
                if (((block.CanOptimize() || (block.GetWhereCondition() != null)) || (((block.GetJoinList() != null) && (block.GetJoinList().GetCount() > 0)) || ((block.GetSelectItems() == null) || (block.GetSelectItems().GetCount() == 0))))) {
                    return false;
                }
                // The bucket variable is reassigned inside the condition, so a non-null limit also
                // needs a non-empty Item6 bucket.
                if ((((block.GetLimit() != null) && ((bucket = this.GetBucket(ExecutionLevel.Item6)) != null)) && (bucket.CountItems() > 0))) {
                    return true;
                }
                ExpressionBase offset = block.GetOffset();
                if ((((offset != null) && ((bucket = this.GetBucket(ExecutionLevel.Item7)) != null)) && (bucket.CountItems() > 0))) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the priority equals Item1 with a non-empty Item1 bucket, or when the priority
        /// is below Item1.
        /// </summary>
        public bool IsPriorityOneActive() {
            bool result = !(this.GetStatus(ExecutionLevel.Item1) == Resolver.StatusKind.Item0);
            return result;
        }

        /// <summary>
        /// Returns null for a level with no bucket, so callers check for null before counting.
        /// </summary>
        public TypedList<object> GetBucket(ExecutionLevel level) {
            TypedList<object> bucket = buckets.ContainsKey(level) ? buckets.GetItem(level) : null;
            return bucket;
        }

        public CacheDecision GetMode() {
            CacheDecision result = mode;
            return result;
        }

        public IQueryNode GetContext() {
            IQueryNode result = node;
            return result;
        }

        public ExecutionLevel GetPriority() {
            ExecutionLevel result = priority;
            return result;
        }

        /// <summary>
        /// Factories are tried in a fixed order, all sharing one lookup built from the command's
        /// query source. The first non-null target is opened with the values and row count and
        /// returned. Without a source map, only the first four are tried and null follows.
        /// </summary>
        public DbConnection2 ResolveTarget(ConnectionHandle handle, DataValueCollection values, int rowCount, ExecModelBase request, IConnectionSettings connection) {
            ResolvedTarget target = default(ResolvedTarget);
            try {
                ColumnSource source = handle.GetCommand().GetQuery().GetSource();
                Lookup lookup = connection.CreateLookup(source);
                ResolverFactory factory = new SumCountRewriter(handle, lookup);
                target = this.TryResolve(factory, request);
                if ((target != null)) {
                    return target.Open(values, rowCount);
                }
                factory = new MinMaxRewriter(handle, lookup);
                target = this.TryResolve(factory, request);
                if ((target != null)) {
                    return target.Open(values, rowCount);
                }
                factory = new ImportLookup(handle, lookup);
                target = this.TryResolve(factory, request);
                if ((target != null)) {
                    return target.Open(values, rowCount);
                }
                factory = new ExtensionLookup(handle, lookup);
                target = this.TryResolve(factory, request);
                if ((target != null)) {
                    return target.Open(values, rowCount);
                }
                if (!hasSource) {
                    return null;
                }
                // The deferred lookup, which receives this resolver, is tried only when the
                // query's root node is a RepeatNode.
                if ((handle.GetCommand().GetQuery().GetRootNode() is RepeatNode)) {
                    factory = new DeferredLookup(handle, lookup, this);
                    target = this.TryResolve(factory, request);
                    if ((target != null)) {
                        return target.Open(values, rowCount);
                    }
                }
                // The last fallback picks its rewriting strategy from the current priority; a null
                // target here gives null.
                ResolverStrategy strategy = ResolverStrategy.CreateFor(this);
                factory = new DelegatingRewriter(strategy, handle, lookup);
                target = this.TryResolve(factory, request);
                return (target != null) ? target.Open(values, rowCount) : null;
            } finally {
                this.Release(target);
            }
        }

        /// <summary>
        /// Returns null both when no pairs were loaded and when the key is missing.
        /// </summary>
        public object GetCached(IValueSource key) {
            return ((cachedValues != null) && cachedValues.ContainsKey(key)) ? cachedValues.GetItem(key) : null;
        }

        public Assumption GetResolverCache() {
            Assumption result = resolverCache;
            return result;
        }

        public ExecSettings GetOwner() {
            ExecSettings result = settings;
            return result;
        }

        public IConnectionSettings GetSourceProvider() {
            IConnectionSettings result = connectionSettings;
            return result;
        }
    }

    /// <summary>
    /// Base for the rewriting strategies that CreateFor chooses; each subclass builds a
    /// ColumnSource from the owning Resolver.
    /// </summary>
    internal abstract class ResolverStrategy {
        // Fields
        private Resolver resolver;
        /// <summary>
        /// Built on first use by GetSource and then reused.
        /// </summary>
        private ColumnSource source;
        /// <summary>
        /// Shared by every strategy and never reset; WithSuffix starts numbering at 1000.
        /// </summary>
        private static int suffixCounter = 1000;

        // Methods
        public ResolverStrategy(Resolver owner) {
            resolver = owner;
        }

        protected abstract ColumnSource CreateSource(Resolver owner);

        /// <summary>
        /// The first call builds the source through CreateSource; later calls return the stored one
        /// unless that call returned null.
        /// </summary>
        public ColumnSource GetSource() {
            if ((source == null)) {
                source = this.BuildSource();
            }
            return source;
        }

        private ColumnSource BuildSource() {
            return this.CreateSource(resolver);
        }

        public virtual bool IsEnabled() {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Maps the owner's priority to a strategy subclass; any level without a case, such as
        /// Item0, gets ViewRewriteBase. Because Refresh only lowers the priority, the choice
        /// reflects the lowest level ever seen.
        /// </summary>
        public static ResolverStrategy CreateFor(Resolver owner) {
            switch (owner.GetPriority()) {
            case ExecutionLevel.Item1:
                return new ProjectionRewriter3(owner);
            case ExecutionLevel.Item2:
                return new SelectionRewriter(owner);
            case ExecutionLevel.Item3:
                return new AggregateRewriter3(owner);
            case ExecutionLevel.Item4:
                return new GroupByRewriter(owner);
            case ExecutionLevel.Item5:
                return new SubqueryRewriter(owner);
            case ExecutionLevel.Item7:
                return new OffsetRewriter(owner);
            case ExecutionLevel.Item6:
                return new ConstantProjectionRewriter(owner);
            case ExecutionLevel.Item8:
                return new EmptyRewriter(owner);
            case ExecutionLevel.Item9:
                return new PassThroughRewriter(owner);
            case ExecutionLevel.Item10:
                return new DefaultRewriter(owner);
            case ExecutionLevel.Item11:
                return new NullResultRewriter(owner);
            default:
                return new ViewRewriteBase(owner);
            }
        }

        /// <summary>
        /// Appends the current counter value and then increments it, so "t" becomes "t1000" and the
        /// next call gives "t1001".
        /// </summary>
        public static string WithSuffix(string name) {
            return string.Concat(name, suffixCounter++);
        }
    }
}
