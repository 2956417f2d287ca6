/*
 * Rewrites queries by producing cached replacement statements, choosing a concrete mocker from the
 * session's mock kind, and by walking expression trees to decide which parts can move into a
 * wrapping SELECT. QueryContext holds the state of one statement run: it is built from the
 * channel's parameters, subqueries and settings. It serves parameter lookup, buffer selection,
 * predicate-group bookkeeping and a cost-driven parallel degree estimate. Callers must call
 * TouchClock or RecordCost between GetDegree calls to feed that estimate.
 * QueryModificationException carries a pushdown error code with a payload, and NodeReplacer swaps
 * one table reference inside a rewritten tree.
 */
namespace QueryRewriting
{
    /// <summary>
    /// Base for statement mockers: subclasses supply CreateMock, and GetMock builds the result at
    /// most once per instance and then hands back the same object on every later call.
    /// </summary>
    internal abstract class StatementMocker
    {
        private readonly DatabaseSession session;
        /// <summary>
        /// Null until CreateMock returns a non-null result; if CreateMock returns null, the next
        /// GetMock call invokes it again.
        /// </summary>
        private SourceItem mock;
        public StatementMocker(DatabaseSession session)
        {
            this.session = session;
        }
        protected abstract SourceItem CreateMock(DatabaseSession session, ISessionChannel channel);
        public SourceItem GetMock(ISessionChannel channel)
        {
            SourceItem result;
            if (!(mock != null))
                mock = BuildMock(channel);
            result = mock;
            return result;
        }
        /// <summary>
        /// Only a non-null result is traced; the channel must also be an ISqlContext, because the
        /// cast throws otherwise.
        /// </summary>
        private SourceItem BuildMock(ISessionChannel channel)
        {
            SourceItem result = CreateMock(session, channel);
            if (result != null)
            {
                var sink = ExecutionModel.GetStatementState((ISqlContext)channel);
                sink.WriteTraceMessage(TraceMessage.CreateBold("Mocking statement created by " + this + " : " + result), TraceSeverity.Debug);
            }
            return result;
        }
        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool CanCache()
        {
            var canCache = false;
            return canCache;
        }
        /// <summary>
        /// Callers treat a null result as a function the target cannot handle, as CollectColumns
        /// does by throwing NotSupported.
        /// </summary>
        protected static ConnectionFunction ResolveFunction(RoutineReference function, DatabaseSession session)
        {
            var resolver = GetResolver(session);
            var resolved = resolver.FindFunction(function, false);
            return resolved;
        }
        /// <summary>
        /// Builds a fresh resolver on each call from the session's target and config reader;
        /// nothing is cached here.
        /// </summary>
        protected static TypeResolver GetResolver(DatabaseSession session)
        {
            var target = session.GetTarget();
            var config = session.GetConfigReader();
            var resolver = config.GetTypeResolver(target);
            var result = resolver;
            return result;
        }
        /// <summary>
        /// Same as BuildWrappedQuery with an empty column list, so the wrapper selects only the
        /// computed column for the aliased inner query.
        /// </summary>
        internal static SelectStatement2 WrapQuery(SelectStatement2 query, string alias, SchemaNode condition) { return BuildWrappedQuery(query, alias, condition, new ColumnCollection<NamedReference>()); }
        /// <summary>
        /// Wraps the query as an aliased source of a new SELECT with the same context. A computed
        /// column over a clone of that source goes in at position 0, ahead of the caller's columns.
        /// The passed collection is modified in place and becomes the wrapper's column list, and
        /// the condition becomes the wrapper's filter.
        /// </summary>
        internal static SelectStatement2 BuildWrappedQuery(SelectStatement2 query, string alias, SchemaNode condition, ColumnCollection<NamedReference> columns)
        {
            var source = MappingSpec.FromSource((SourceItem)query).WithAlias(alias).Build();
            var column = new ComputedColumn((MappingSpec)source.Clone());
            columns.Insert(0, column);
            var wrapper = new SelectStatement2(query.GetContext());
            wrapper.ApplyColumns(columns);
            wrapper.SetIdentifier(source);
            wrapper.SetCondition(condition);
            var result = wrapper;
            return result;
        }
        /// <summary>
        /// Walks an expression and adds each pushable NamedReference to columns, stopping at the
        /// first such node on a path. It returns whether this node itself is pushable, while child
        /// results are ignored and only their additions to columns matter. It throws NotSupported
        /// for a function the resolver does not know.
        /// </summary>
        internal static bool CollectColumns(SchemaNode node, ValueList<object> groupItems, ColumnCollection<NamedReference> columns, DatabaseSession session, bool checkGroups)
        {
            bool pushable;

            // Row matches and plain column references are never pushable and are not collected.
            if (node is RowMatch || node is ColumnReference)
            {
                pushable = false;
            }
            else
            {
                pushable = true;
                // With checkGroups set, a node that has any dependency on a group item is not
                // pushable; a null groupItems skips this test.
                if (checkGroups && groupItems != null)
                {
                    var items = groupItems.Iterate();
                    try
                    {
                        for (; items.MoveNext(); )
                        {
                            var item = items.Current;
                            if (DatabaseSession.GetDependency(node, item) != DatabaseSession.DependencyKind.None)
                            {
                                pushable = false;
                                break;
                            }
                        }
                    } 
                    finally
                    {
                        ((System.IDisposable)items)?.Dispose();
                    }
                }

                // A function must resolve and must report CanPushDown; an unresolved one stops the
                // whole walk with an exception rather than just marking the node unpushable.
                if (node is RoutineReference function)
                {
                    var resolved = ResolveFunction(function, session);
                    if (resolved == null)
                        throw CacheErrorFactory.Create(ErrorCode.NotSupported, "The function '{0}' is not supported.", ((RoutineReference)node).GetName());
                    if (!resolved.CanPushDown())
                    {
                        pushable = false;
                    }
                }

                // A pushable named node is collected whole, so its children are not visited.
                if (pushable && node is NamedReference)
                {
                    columns.Add((NamedReference)node);
                    return true;
                }
                else
                {
                    // Children get checkGroups = !pushable: below a node that already failed, each
                    // child is tested against the group items again, while below a pushable node
                    // the children skip that test. Node kinds not listed here have no children
                    // visited.
                    if (node is RoutineReference)
                    {
                        var arguments = ((RoutineReference)node).GetArguments().Enumerate();
                        try
                        {
                            for (; arguments.MoveNext();)
                            {
                                var argument = arguments.Current;
                                CollectColumns(argument, groupItems, columns, session, !pushable);
                            }
                        }
                        finally
                        {
                            ((System.IDisposable)arguments)?.Dispose();
                        }
                    }
                    else
                    {
                        if (node is LogicalExpression)
                        {
                            var logical = (LogicalExpression)node;
                            CollectColumns(logical.GetLeft(), groupItems, columns, session, !pushable);
                            CollectColumns(logical.GetRight(), groupItems, columns, session, !pushable);
                        }
                        else
                        {
                            if (node is ComparisonExpression)
                            {
                                var comparison = (ComparisonExpression)node;
                                CollectColumns(comparison.GetLeft(), groupItems, columns, session, !pushable);
                                CollectColumns(comparison.GetRight(), groupItems, columns, session, !pushable);
                            }
                            else
                            {
                                if (node is NotNode)
                                {
                                    CollectColumns(((NotNode)node).GetOperand(), groupItems, columns, session, !pushable);
                                }
                                else
                                {
                                    if (node is ArrayExpression)
                                    {
                                        foreach (var element in ((ArrayExpression)node).GetItems())
                                        {
                                            CollectColumns(element, groupItems, columns, session, !pushable);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Returns the node's own verdict, not that of its children, even when some
                    // children were collected.
                    return pushable;
                }
            }
            return pushable;
        }
        /// <summary>
        /// Maps the session's mock kind to a concrete mocker; any kind not listed falls to
        /// DefaultStatementMocker.
        /// </summary>
        public static StatementMocker CreateFor(DatabaseSession session)
        {
            switch (session.GetMockKind())
            {
                case QueryItem.EmptySelect:
                    return new EmptySelectMocker(session);
                case QueryItem.Aggregate:
                    return new AggregateMocker(session);
                case QueryItem.Join:
                    return new JoinMocker(session);
                case QueryItem.Union:
                    return new UnionMocker(session);
                case QueryItem.Subquery:
                    return new SubqueryMocker(session);
                case QueryItem.OrderBy:
                    return new OrderByMocker(session);
                case QueryItem.GroupBy:
                    return new GroupByMocker(session);
                case QueryItem.Distinct:
                    return new DistinctMocker(session);
                case QueryItem.Projection:
                    return new ProjectionRewriter(session);
                case QueryItem.Filter:
                    return new FilterRewriter(session);
                case QueryItem.AliasReplacement:
                    return new AliasReplacementRule(session);
                case QueryItem.Limit:
                    return new LimitMocker(session);
                default:
                    return new DefaultStatementMocker(session);
            }
        }
        /// <summary>
        /// Appends a process-wide counter that starts at 1000 and is never reset, so
        /// NextUniqueName("t") gives "t1000", then "t1001", and so on for every caller.
        /// </summary>
        public static string NextUniqueName(string prefix)
        {
            var name = prefix + uniqueCounter++;
            return name;
        }
        private static int uniqueCounter = 1000;
    }
    /// <summary>
    /// Per-statement execution context; most fields are read once from the channel and settings in
    /// the constructor and stay fixed for the life of the context.
    /// </summary>
    internal class QueryContext:IExecutionContext
    {
        private readonly ISessionChannel channel;
        private readonly CommandParameters parameters;
        private readonly DatabaseSession session;
        private readonly int options;
        private readonly SubQueryHolder dataSource;
        private readonly MappingSpec rowSource;
        private readonly bool enabled;
        private bool running;
        private readonly IRecordComparer evaluator;
        private readonly ConfigSource settings;
        private readonly IValueEncoder primaryCache;
        private readonly IValueEncoder secondaryCache;
        private readonly bool caseSensitive;
        /// <summary>
        /// Created lazily by RegisterDependency; keys are stored lower-cased, with null stored as
        /// an empty string.
        /// </summary>
        private LookupTable<string, PredicateGroup> predicateGroups;
        /// <summary>
        /// Does nothing when no context is given.
        /// </summary>
        public static void LogEvent(int level, LogEntry entry, CommandContext context)
        {
            if (context != null)
                context.Log(level, LogCategory.SqlMessage.WithExtra("EM"), entry);
        }
        private readonly LookupTable<string, object> attributes = new LookupTable<string, object>();
        /// <summary>
        /// Negative means no cost sample yet; RecordCost replaces it outright on the first sample.
        /// </summary>
        private double averageCost = -1;
        private ValueParser2 primaryParser;
        private ValueParser2 secondaryParser;
        private ParameterOptimizer optimizer;
        /// <summary>
        /// Zero means MeasureElapsed has not yet run.
        /// </summary>
        private long lastTick;
        public QueryContext(ISessionChannel channel, int options, DatabaseSession session)
        {
            this.channel = channel;
            this.session = session;
            this.parameters = channel.GetParameterList();
            this.options = options;
            this.dataSource = channel.GetSubQueries();
            this.rowSource = channel.GetCurrentNode();
            this.evaluator = new ColumnRef.RecordComparer(this);
            this.settings = (ConfigSource)channel.GetSettingsObject();
            // The context counts as enabled only when the UseQueryContext flag is set; it defaults
            // to false.
            this.enabled = this.settings.GetFlag(ConnectionFlag.UseQueryContext, false);
            // Case-sensitive only when QueryEngineMode equals "CaseSensitive" ignoring case; any
            // other value, including a missing one, gives case-insensitive behaviour.
            this.caseSensitive = IdentifierUtils.EqualsIgnoreCase(this.settings.GetString("QueryEngineMode"), "CaseSensitive");
            this.primaryCache = new EncodingHelper(this.settings.GetPrimaryParser());
            this.secondaryCache = new EncodingHelper(this.settings.GetSecondaryParser());
        }
        /// <summary>
        /// Returns the ticks since the previous call, or 1000 on the first call, and the finally
        /// block moves the baseline to now. With lastTick 5000 and now 5600 the result is 600 and
        /// lastTick becomes 5600.
        /// </summary>
        private long MeasureElapsed()
        {
            var now = ArrayUtil.CurrentTicks();
            try
            {
                return this.lastTick == 0 ? 1000 : now - this.lastTick;
            }
            finally
            {
                this.lastTick = now;
            }
        }
        /// <summary>
        /// A non-positive degree falls back to requested. When the degree equals requested and
        /// jitter is set, a random 1..ProcessorCount is added: with requested 4 on 8 processors the
        /// result lies in 5..12. The result is never below 1.
        /// </summary>
        private int AdjustDegree(int degree, int requested, bool jitter)
        {
            if (degree <= 0)
                degree = requested;
            if (degree == requested && jitter)
            {
                var processors = System.Environment.ProcessorCount;
                degree += new System.Random((int)ArrayUtil.CurrentTicks()).Next(processors) + 1;
            }

            var result = System.Math.Max(degree, 1);
            return result;
        }
        public ConfigSource GetSettings() { return this.settings; }
        /// <summary>
        /// Returns null unless buffering goes to disk, which happens when the planner options
        /// enable hashing or the RowSetBuffer setting is "Disk". In the latter case default planner
        /// options fill in for missing ones.
        /// </summary>
        public IIdentitySet CreateBufferedRowSet()
        {
            var plannerOptions = session != null ? GetBufferPolicy() : null;
            var toDisk = plannerOptions != null && plannerOptions.IsHashEnabled();
            if (!toDisk && settings != null && StringUtil.EqualsIgnoreCase(settings.GetString("RowSetBuffer"), "Disk"))
            {
                toDisk = true;
                if (plannerOptions == null)
                    plannerOptions = PlannerOptions.Default;
            }

            if (!toDisk)
            {
                return null;
            }
            else
            {
                if (settings != null)
                {
                    DataTypeConverter.TraceIfEnabled(settings, TraceOptions.FlagThirtyTwoK, "buffering rowset data to disk");
                }
                
                IValueCodec codec = new ObjectSerializer();
                // A random key is created only when the planner options allow sorting; otherwise
                // the serialization settings get a null key.
                var key = plannerOptions.IsSortAllowed() ? DataTypeConverter.CreateRandomKey(32) : null;
                ISerializationContext context = new SerializationSettings(plannerOptions.GetOutputFormat(), key);
                var rowSet = new DiskRowSet(codec, context, plannerOptions.GetCacheSize());
                return rowSet;
            }
        }
        /// <summary>
        /// Chooses a keyed row buffer. Disk is used only when disk buffering is on and limit is
        /// non-positive or more than twice the cache size. Otherwise a positive limit gets a
        /// bounded top-N buffer, and no limit gets a sorted map or an index store depending on the
        /// planner policy.
        /// </summary>
        public IKeyedCollection<IValueList, IRowList2> CreateBuffer(int limit, CancellationFlag cancellation)
        {
            var plannerOptions = session != null ? GetBufferPolicy() : null;
            var toDisk = plannerOptions != null && plannerOptions.IsHashEnabled();

            var useAdapter = false;
            if (!toDisk && settings != null && StringUtil.EqualsIgnoreCase(settings.GetString("RowSetBuffer"), "Disk"))
            {
                toDisk = true;
                // The adapter wraps the disk store only when disk mode came from the RowSetBuffer
                // setting rather than from the planner options.
                useAdapter = true;
                if (plannerOptions == null)
                    plannerOptions = PlannerOptions.Default;
            }

            if (toDisk)
            {
                var cacheSize = plannerOptions.GetCacheSize();
                // With cache size 500, a limit of 100 stays in memory as a top-N buffer, while a
                // limit of 1500 or a limit of 0 goes to disk.
                if (!(limit > 0 && !(limit > cacheSize * 2)))
                {
                    if (settings != null)
                    {
                        DataTypeConverter.TraceIfEnabled(settings, TraceOptions.FlagThirtyTwoK, "buffering rowset data to disk");
                    }

                    var diskStore = new DiskRowStore(this, plannerOptions.GetOutputFormat(), cacheSize, plannerOptions.IsSortAllowed(), cancellation);
                    ISchemaContext store = !useAdapter ? (ISchemaContext)diskStore : new SortContextAdapter(diskStore);
                    return new ExternalSorter(new RowCodec(), store, limit);
                }
            }

            if (limit > 0)
            {
                return new BoundedTopNBuffer<IValueList, IRowList2>(this, limit);
            }
            else
            {
                // Without a session the default planner options decide between the sorted map and
                // the index store.
                var policy = session != null ? GetBufferPolicy() : PlannerOptions.Default;
                if (policy != null && policy.IsNestedAllowed())
                    return new KeyedSortedMap<IValueList, IRowList2>(this);
                else
                    return new IndexStore<IValueList, IRowList2>(this);
            }
        }

        /// <summary>
        /// Clones the settings' parser on first use for each side and keeps that clone, so later
        /// calls on this context share one instance per side.
        /// </summary>
        public ValueParser2 GetCollection(bool primary)
        {
            if (primary)
            {
                if (this.primaryParser == null)
                    this.primaryParser = settings.GetPrimaryParser().Clone();
                return this.primaryParser;
            }
            else
            {
                if (secondaryParser == null)
                    secondaryParser = settings.GetSecondaryParser().Clone();
                return secondaryParser;
            }
        }

        public IValueEncoder GetCache(bool primary) { return primary ? primaryCache : secondaryCache; }

        public bool IsEnabled() { return enabled; }

        public bool IsRunning() {  return running; }

        public void SetRunning(bool value) { running = value; }

        public LookupTable<string, object> GetAttributes() { return attributes; }

        /// <summary>
        /// Groups column criteria under a lower-cased key, with null treated as an empty key. The
        /// group is created on first use. Registering a column again replaces its criteria but
        /// keeps its original position in the group's order.
        /// </summary>
        public void RegisterDependency(string key, ColumnReference column, KeyListCriteria criteria)
        {
            if (!(predicateGroups != null))
                predicateGroups = new LookupTable<string, PredicateGroup>();
            key = key == null ? "" : key.ToLower();
            PredicateGroup group;
            if (this.predicateGroups.ContainsKey(key))
                group = predicateGroups.Get(key);
            else
            {
                group = new PredicateGroup();
                predicateGroups.Set(key, group);
            }
            group.Register(column, criteria);
        }

        /// <summary>
        /// Returns false for an unknown key. Otherwise it returns true if the group can be
        /// satisfied starting from its first column; when it cannot, it clears every entry's result
        /// and returns false.
        /// </summary>
        public bool TryConsume(string key)
        {
            if (predicateGroups == null)
                return false;
            key = key == null ? "" : key.ToLower();
            if (!this.predicateGroups.ContainsKey(key))
                return false;
            var group = predicateGroups.Get(key);
            if (group != null)
            {
                if (group.IsSatisfiedFrom(0))
                    return true;
                group.Commit();
            }
            return false;
        }

        /// <summary>
        /// True when the key's group exists and at least one of its entries reports
        /// ShouldBypassCache.
        /// </summary>
        public bool IsSatisfied(string key)
        {
            if (predicateGroups == null)
                return false;
            key = key == null ? "" : key.ToLower();
            return this.predicateGroups.ContainsKey(key) && predicateGroups.Get(key).IsSatisfiedAll();
        }

        /// <summary>
        /// Clears the results of every entry in the key's group; an unknown key or no groups at all
        /// is a no-op.
        /// </summary>
        public void Release(string key)
        {
            if (predicateGroups == null)
                return;
            key = key == null ? "" : key.ToLower();
            if (!this.predicateGroups.ContainsKey(key))
                return;
            this.predicateGroups.Get(key).Commit();
        }

        public IRecordComparer GetEvaluator() { return evaluator; }

        public bool IsCaseInsensitive() { return !caseSensitive; }

        public DatabaseSession GetContext() { return session; }

        public CommandParameters GetParameters() { return parameters; }

        /// <summary>
        /// Options of 0 or with flag two pass through unchanged. With flag eight, the method
        /// returns 0 unless the statement's source has no relation, is not read-only or distinct,
        /// has no GROUP BY or HAVING, and has no aggregate function column.
        /// </summary>
        public int GetOptions()
        {
            if (this.options == 0 || FlagTests.HasFlagTwo(this.options))
                return this.options;
            if (FlagTests.HasFlagEight(this.options))
            {
                var source = channel.GetCommand().GetStatement().GetSource();
                if (!(source.GetRelation() == null && !source.IsReadOnly() && !source.IsDistinct() && source.GetGroupBy().GetCount() <= 0 && !(source.GetHaving().GetCount() > 0)))
                    return 0;
                var columns = source.GetDefinitionColumns().Enumerate();
                try
                {
                    for (; columns.MoveNext();)
                    {
                        var column = columns.Current;
                        if (column is RoutineReference && QueryTranslator2.IsAggregateName(column.GetName()))
                            return 0;
                    }
                }
                finally
                {
                    ((System.IDisposable)columns)?.Dispose();
                }
            }
            return this.options;
        }

        public SubQueryHolder GetDataSource() { return this.dataSource; }

        public MappingSpec GetRowSource() { return this.rowSource; }

        public MemberResolver GetStatistics() { return this.session.GetMemberResolver(); }

        public PlannerOptions GetBufferPolicy() { return this.session.GetPlannerOptions(); }

        public ISessionChannel GetStatement() { return this.channel; }

        public DbParameter2 FindParameter(string name)
        {
            var list = GetParameters();
            if (list == null || list.Count == 0)
            {
                if (FlagTests.HasFlagTwo(this.options))
                    return new DbParameter2(name, 16, (object)"0");
                throw ExceptionFactory.Create(new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidArgument, "Parameters not assigned"));
            }
            if (name[0] == '@' || (name[0] == '?' && name.Length > 1))
                name = StringSlice.From(name, 1);
            var entries = list.Enumerate();
            try
            {
                for (; entries.MoveNext();)
                {
                    var parameter = entries.Current;
                    var parameterName = parameter.GetName();
                    if (parameterName[0] == '@' || (parameterName[0] == '?' && parameterName.Length > 1))
                        parameterName = StringSlice.From(parameterName, 1);
                    if (IdentifierUtils.EqualsIgnoreCase(name, parameterName))
                        return parameter;
                }
            }
            finally
            {
                ((System.IDisposable)entries)?.Dispose();
            }
            throw ExceptionFactory.Create(new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidArgument, "Parameter '" + name + "' not found"));
        }

        /// <summary>
        /// Two rows are equivalent only when both have tables with the same name ignoring case,
        /// neither is constant, and the session reports that their keys match for that table.
        /// </summary>
        public bool AreEquivalent(ITableRow left, ITableRow right)
        {
            if (left.GetTable() != null && right.GetTable() != null && IdentifierUtils.EqualsIgnoreCase(left.GetTable().GetName(), right.GetTable().GetName()))
                return !left.IsConstant() && !right.IsConstant() && session.KeysMatch(left.GetTable(), left.GetKey(), right.GetKey());
            return false;
        }

        /// <summary>
        /// Feeds the current cost as input and the degree as the single sample to the optimizer and
        /// rounds the first estimate up. It relies on GetDegree having created the optimizer.
        /// </summary>
        private int PredictDegree(double cost, double degree)
        {
            var model = this.optimizer;
            var input = cost;
            var sample = new double[1]; 
            sample[0] = degree;
            var estimate = model.Iterate(input, sample);
            var result = (int)System.Math.Ceiling(estimate[0]);
            return result;
        }

        /// <summary>
        /// Returns requested unchanged when the planner options do not allow pushdown. The first
        /// allowed call seeds the optimizer with the row (requested, upper) and returns requested,
        /// raised to at least 1. Later calls predict from averageCost, which is still -1 if
        /// RecordCost has not run, and then apply jitter.
        /// </summary>
        public int GetDegree(int requested)
        {
            if (!GetBufferPolicy().IsPushdownAllowed())
            {
                return requested;
            }
            else
            {
                if (!(this.optimizer != null))
                {
                    this.optimizer = new ParameterOptimizer(1, 2);
                    var initial = requested;
                    int upper;
                    // On 8 processors, requested 4 gives upper 8, while requested 32 gives 32 +
                    // max(1, 8) = 40.
                    if (requested < System.Environment.ProcessorCount * 2)
                        upper = 2 * requested;
                    else
                        upper = requested + System.Math.Max(1, requested / 4);

                    double[][] samples = new double[1][];
                    double[] row = new double[2];
                    row[0] = initial;
                    row[1] = upper;
                    samples[0] = row;
                    this.optimizer.SetSampleRows(samples);
                    return AdjustDegree(initial, requested, false);
                }

                var predicted = PredictDegree(averageCost, requested);
                var result = AdjustDegree(predicted, requested, true);
                return result;
            }
        }

        /// <summary>
        /// Resets the timing baseline so that the next RecordCost measures from this point.
        /// </summary>
        public void TouchClock() { MeasureElapsed(); }

        /// <summary>
        /// Cost is elapsed ticks per row, with rows clamped to at least 1, blended 0.8 new to 0.2
        /// old. With average 10 and 600 ticks over 20 rows the cost is 30, and the average becomes
        /// 0.8*30 + 0.2*10 = 26.
        /// </summary>
        public void RecordCost(int rows)
        {
            var elapsed = MeasureElapsed();
            var cost = (double)elapsed / System.Math.Max(1, rows);
            averageCost = averageCost < 0 ? cost : 0.8 * cost + 0.2 * averageCost;
        }
        /// <summary>
        /// Keeps criteria per column, plus a list holding the columns in first-registration order;
        /// that order drives IsSatisfiedFrom.
        /// </summary>
        private sealed class PredicateGroup
        {
            public void Register(ColumnReference column, KeyListCriteria keyCriteria)
            {
                if (!this.criteria.ContainsKey(column))
                    columns.Add(column);
                this.criteria.Set(column, keyCriteria);
            }

            /// <summary>
            /// Tries the entry at index with TryReset(false), and if that fails recurses to the
            /// next column. When a later column succeeds, this entry gets TryReset(true) before the
            /// method returns true. With columns A and B, where A fails and B succeeds, A is reset
            /// with true and the result is true; past the end of the list it returns false.
            /// </summary>
            public bool IsSatisfiedFrom(int index)
            {
                if (index >= columns.GetCount())
                    return false;
                var column = columns.GetAt(index);
                var entry = criteria.Get(column);
                if (entry.TryReset(false))
                    return true;
                if (IsSatisfiedFrom(index + 1))
                {
                    entry.TryReset(true);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// True as soon as any entry asks to bypass the cache, and false for an empty group.
            /// </summary>
            public bool IsSatisfiedAll()
            {
                using (var iterator = columns.Iterate())
                {
                    for (; iterator.MoveNext();)
                    {
                        var column = iterator.Current;
                        var entry = criteria.Get(column);
                        if (entry.ShouldBypassCache())
                            return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Clears the stored result of every entry in the group.
            /// </summary>
            public void Commit()
            {
                using (var iterator = columns.Iterate())
                {
                    for (; iterator.MoveNext();)
                    {
                        var column = iterator.Current;
                        var entry = criteria.Get(column);
                        entry.ClearResult();
                    }
                }
            }

            private LookupTable<ColumnReference, KeyListCriteria> criteria = new LookupTable<ColumnReference, KeyListCriteria>();
            private ValueList<ColumnReference> columns = new ValueList<ColumnReference>();
        }
    }
    internal partial class QueryModificationException:System.Exception
    {
        public QueryModificationException(QueryModificationException.PushdownErrorCode code, object payload)
        {
            this.code = code;
            this.payload = payload;
        }
        public QueryModificationException.PushdownErrorCode GetCode() { return code; }

        public object GetPayload() { return this.payload; }

        /// <summary>
        /// Reports only the code; the payload is left out of the text.
        /// </summary>
        public override string ToString()
        {
            var text = "Internal query modification error: " + code;
            return text;
        }

        private QueryModificationException.PushdownErrorCode code;
        private object payload;
    }
    /// <summary>
    /// Replaces the one table reference equal to target under ==, leaving every other node to the
    /// base rewriter's normal handling.
    /// </summary>
    internal class NodeReplacer:BaseRewriter
    {
        public NodeReplacer(TableRef target, TableRef replacement)
        {
            this.target = target;
            this.replacement = replacement;
        }

        protected override TableRef Rewrite(TableRef node)
        {
            if (node == target)
                return replacement;
            return base.Rewrite(node);
        }

        private readonly TableRef target;
        private readonly TableRef replacement;
    }
}
