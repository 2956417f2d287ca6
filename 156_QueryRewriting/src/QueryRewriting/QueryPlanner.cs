/*
 * Sorts the clauses of a query rewrite into stages keyed by ContextKey and tracks the earliest
 * stage still to run. It answers whether ORDER BY, LIMIT and OFFSET can be pushed, and picks the
 * strategy that executes the plan. Prepare must run after construction and before the query
 * methods. It loads the clause map, plan mode and bindings from a key-store source, classifies the
 * initial clauses against the query tree, then derives the pending-order flag, current stage,
 * finalized flag and time-slice registrations in that order. CompareNodes finds a target by object
 * identity inside an expression tree, and ClassifyClause turns that result into a stage. BuildPlan
 * tries a fixed sequence of strategies and executes the first that yields an executor.
 */
namespace QueryRewriting
{
    partial class QueryPlanner
    {
        private QueryNode queryTree;
        private ICommandText commandText;
        /// <summary>
        /// True only when the source supplied its own clause map; prepared and unprepared planners
        /// take different paths in Reclassify, HasPendingLimit, HasPostFilter, CanPushOrderBy and
        /// BuildPlan.
        /// </summary>
        private bool prepared;
        /// <summary>
        /// Key-store tokens loaded by Prepare; read by RegisterTimeSlices, CanPushClause and
        /// GetParameter, all of which accept a null value here.
        /// </summary>
        private PropertyDictionary<object, object> bindings;
        private TableMetaDataResolver resolver;
        private IQueryOptions options;
        private ConnectionBase connection;
        /// <summary>
        /// Set by AnalyzeOrderBy when at least one leading ORDER BY item matched no existing
        /// OrderBy clause; CanPushOrderBy consults it only when the caller allows pending items.
        /// </summary>
        private bool orderByPending;
        private readonly IQueryTracer environment;
        /// <summary>
        /// Holds both directions of each registered start/end alias pair, keyed by MakeKey, and is
        /// created on the first registration.
        /// </summary>
        private PropertyDictionary<string, string> aliasPairs;
        /// <summary>
        /// MakeKey values with the "&amp;&amp;&amp;" prefix, one per query that received a time
        /// slicer; IsUnblocked and AreAliasEquivalent test membership here.
        /// </summary>
        private System.Collections.Generic.HashSet<string> slicedAliases;
        /// <summary>
        /// Set by CheckAggregates when the Formula stage is current and AggregateRewriter accepts
        /// this planner.
        /// </summary>
        private bool finalized;

        /// <summary>
        /// Earliest stage still pending, compared by ContextKey enum order; UpdateCurrentStage only
        /// lowers it and CheckAggregates may move it to Aggregate.
        /// </summary>
        private ContextKey currentStage = ContextKey.None;
        /// <summary>
        /// Clauses grouped by stage; Prepare replaces this map, so the initializer only matters for
        /// calls made before Prepare.
        /// </summary>
        private PropertyDictionary<ContextKey, ResultList<object>> clauses = new PropertyDictionary<ContextKey, ResultList<object>>();
        /// <summary>
        /// Plan mode read from the source; Default blocks ORDER BY pushing and, when unprepared,
        /// forces the formula-error marker.
        /// </summary>
        private ResultKind planMode = ResultKind.Default;


        /// <summary>
        /// Captures the parsed tree from the command and builds the metadata resolver from the same
        /// connection and tracer; no clauses exist until Prepare runs.
        /// </summary>
        public QueryPlanner(ICommandText command, ConnectionBase connection, IQueryOptions options, IQueryTracer environment)
        {
            queryTree = command.c();
            commandText = command;
            resolver = new TableMetaDataResolver(connection, environment);
            this.options = options;
            this.connection = connection;
            this.environment = environment;
        }



        /// <summary>
        /// The step order matters: clauses must be classified before MoveAliases and AnalyzeOrderBy
        /// read them, UpdateCurrentStage must run before CheckAggregates reads the stage, and
        /// RegisterTimeSlices needs the bindings loaded at the top.
        /// </summary>
        internal void Prepare(IKeyStoreSource source, bool addFormulaError)
        {
            this.clauses = source.GetChains();
            ResultList<object> initialClauses = source.GetCertificates();
            planMode = source.GetKeyInfo();
            bindings = source.GetTokens();
            // A null clause map from the source is what marks the planner as unprepared.
            prepared = this.clauses != null;
            bool condition = prepared;
            if (!condition)
            {
                this.clauses = new PropertyDictionary<ContextKey, ResultList<object>>();
                // Unprepared with Default mode, or Partial mode without initial clauses, forces
                // the formula-error marker. Otherwise an empty Offset list is seeded, and because
                // UpdateCurrentStage looks at keys and not list sizes, that empty entry still
                // takes part in choosing the current stage.
                condition = planMode != ResultKind.Default && (planMode != ResultKind.Partial || initialClauses != null);
                if (!condition)
                {
                    addFormulaError = true;
                }
                else
                {
                    this.clauses.W(ContextKey.Offset, new ResultList<object>());
                }
            }
            // The marker clause is added only when no Formula entry exists; an existing Formula
            // entry, even one without the marker, suppresses it.
            condition = !addFormulaError || this.clauses.ContainsKey(ContextKey.Formula);
            if (!condition)
            {

                ResultList<object> formulaClauses = new ResultList<object>();
                formulaClauses.Add(SqlQueryValidator.FormulaErrorKey);
                this.clauses.W(ContextKey.Formula, formulaClauses);
            }
            // With no source query, the command is reissued through ICommandText.F with a one-name
            // table array and the tree is re-read, so later steps that walk Tv() get a query.
            condition = queryTree.Tv() != null;
            if (!condition)
            {
                ICommandText.F(commandText, connection, ArrayFactory.F(new string[] { "DummyTable" }));
                queryTree = commandText.c();
            }
            AddInitialClauses(initialClauses);
            // Only a source-supplied map is reclassified; clauses found there under Select or
            // Where may be copied into an earlier stage.
            condition = !prepared;
            if (!condition)
            {
                Reclassify(ContextKey.Select);
                Reclassify(ContextKey.Where);
            }
            MoveAliases(queryTree.Th());
            AnalyzeOrderBy();
            UpdateCurrentStage();
            CheckAggregates();
            RegisterTimeSlices();
        }

        /// <summary>
        /// Each initial clause goes to the stage that ClassifyClause picks; a null list adds
        /// nothing.
        /// </summary>
        private void AddInitialClauses(ResultList<object> initialClauses)
        {


            bool condition = initialClauses == null;
            if (!condition)
            {
                foreach (object clause in initialClauses)
                {
                    ContextKey stage = ClassifyClause(clause);
                    AddClause(clause, stage);
                }

            }
        }

        /// <summary>
        /// Splits the Select list: every ColumnAlias is appended to Alias and the Select entry is
        /// replaced by the rest in their original order. With no Select entry, nothing changes.
        /// </summary>
        private void MoveAliases(ExpressionList<Expression2> columns)
        {
            ResultList<object> selectClauses = this.clauses.Y(ContextKey.Select);
            bool condition = selectClauses == null;
            if (!condition)
            {
                ResultList<object> remaining = new ResultList<object>();
                foreach (object clause in selectClauses)
                {

                    condition = !(clause is ColumnAlias);
                    if (!condition)
                    {
                        AddClause(clause, ContextKey.Alias);
                    }
                    else
                    {
                        remaining.Add(clause);
                    }
                }
                this.clauses.W(ContextKey.Select, remaining);
            }
        }

        /// <summary>
        /// Acts only when Formula is the current stage. If AggregateRewriter accepts the planner,
        /// it is marked finalized and the current stage becomes Aggregate, overriding what
        /// UpdateCurrentStage chose.
        /// </summary>
        private void CheckAggregates()
        {

            bool condition = GetCurrentStage() != ContextKey.Formula;
            if (!condition)
            {
                condition = !AggregateRewriter.CanRewriteAggregate(this);
                if (!condition)
                {
                    finalized = true;
                    currentStage = ContextKey.Aggregate;
                }
            }
        }

        /// <summary>
        /// Acts only for a SelectNode that has ORDER BY items and already holds OrderBy clauses.
        /// Items are scanned in order; each one in the matching phase counts as pending until a
        /// clause is the item, is its expression, or contains that expression by CompareNodes. The
        /// first hit ends the phase, appends that item unless it was itself the clause, and appends
        /// every later item unconditionally. Example: items A, B, C with only B's expression
        /// recorded gives A pending, B added, C added, so orderByPending is true.
        /// </summary>
        private void AnalyzeOrderBy()
        {
            bool condition = queryTree is SelectNode;
            if (!condition)
            {
                return;
            }
            ExpressionList<OrderItem> orderItems = ((SelectNode)queryTree).Lg();
            condition = orderItems == null || orderItems.l() == 0;
            if (condition)
            {
                return;
            }
            ResultList<object> orderClauses = this.GetClauses(ContextKey.OrderBy);
            condition = orderClauses == null || orderClauses.ra() == 0;
            if (condition)
            {
                return;
            }
            int pendingCount = 0;
            bool matching = true;
            foreach (OrderItem orderItem in orderItems)
            {
                condition = matching;
                if (!condition)
                {
                    AddClause(orderItem, ContextKey.OrderBy);
                }
                else
                {
                    pendingCount++;
                    Expression expression = orderItem.X();
                    foreach (object clause in orderClauses)
                    {
                        // All three tests compare object identity through the tree, not SQL text,
                        // so an equal but separately built expression does not match.
                        condition = ((object)orderItem != clause) && ((object)expression != clause) && CompareNodes(expression, clause) == MatchKind.None;
                        if (!condition)
                        {
                            matching = false;
                            condition = (object)orderItem == clause;
                            if (!condition)
                            {
                                AddClause(orderItem, ContextKey.OrderBy);
                            }
                            pendingCount--;
                            break;
                        }
                    }
                }
            }
            orderByPending = pendingCount > 0;
        }



        /// <summary>
        /// Appends to the stage's list, creating and storing the list first if the stage has no
        /// entry; duplicates are not filtered.
        /// </summary>
        public void AddClause(object clause, ContextKey stage)
        {
            ResultList<object> stageClauses = this.GetClauses(stage);
            bool condition = stageClauses == null;
            if (condition)
            {
                stageClauses = new ResultList<object>();
                this.clauses.W(stage, stageClauses);
            }
            stageClauses.Add(clause);
        }

        /// <summary>
        /// Finds the lowest ContextKey among None and every stage key present, including keys whose
        /// list is empty. It moves currentStage down to that value if currentStage is higher, and
        /// never raises it.
        /// </summary>
        private void UpdateCurrentStage()
        {
            ContextKey earliest = ContextKey.None;
            bool condition;
            foreach (ContextKey stage in this.clauses.l())
            {
                condition = earliest.CompareTo(stage) <= 0;
                if (!condition)
                {
                    earliest = stage;
                }
            }
            condition = currentStage.CompareTo(earliest) <= 0;
            if (!condition)
            {
                currentStage = earliest;
            }
        }

        /// <summary>
        /// Uses only bindings whose key is a SelectQuery and whose value is a TimeSpanSlicer with
        /// both a start and an end time set; every other entry is skipped.
        /// </summary>
        private void RegisterTimeSlices()
        {
            bool condition = bindings == null;
            if (condition)
            {
                return;
            }
            foreach (object key in bindings.W())
            {
                condition = key is SelectQuery;
                if (!condition)
                {
                    continue;
                }
                object value = bindings.Y(key);
                condition = value is TimeSpanSlicer;
                if (!condition)
                {
                    continue;
                }
                TimeSpanSlicer slicer = (TimeSpanSlicer)value;
                condition = StringUtil.IsNullOrEmpty(slicer.GetStartTime()) || StringUtil.IsNullOrEmpty(slicer.GetEndTime());
                if (condition)
                {
                    continue;
                }
                SelectQuery query = (SelectQuery)key;
                // Registration pairs the start and end aliases and switches the slicer into slice
                // mode for this query. It then stores the slicer in g under the empty-prefix key
                // that FindGroup reads, and flags the query in slicedAliases; both collections are
                // created on first use.
                RegisterAliasPair(query, slicer.GetStartTime(), slicer.GetEndTime());
                slicer.SetSliceMode(query);
                condition = g == null;
                if (condition)
                {
                    g = new PropertyDictionary<string, TimeSpanSlicer>();
                }
                g.W(MakeKey(query, ""), slicer);
                condition = slicedAliases == null;
                if (condition)
                {
                    slicedAliases = new System.Collections.Generic.HashSet<string>();
                }
                slicedAliases.Add(MakeKey(query, "&&&"));
            }
        }

        /// <summary>
        /// Checks run in a fixed priority and the first hit wins, so a clause found both in the
        /// WHERE predicate and in a select column lands in Where. The order is sentinel markers,
        /// the Tf() tree, the WHERE predicate, clause types, the source chain, select columns,
        /// OrderItem type, then the node's LIMIT, OFFSET, ORDER BY and GROUP BY. Anything unmatched
        /// becomes Filter.
        /// </summary>
        private ContextKey ClassifyClause(object clause)
        {
            MatchKind match;
            bool condition = clause == SqlQueryValidator.FormulaErrorKey;
            if (condition)
            {
                return ContextKey.Formula;
            }
            condition = clause == SqlQueryValidator.SecondaryLock;
            if (condition)
            {
                return ContextKey.Aggregate;
            }
            condition = CompareNodes((Expression)queryTree.Tf(), clause) != MatchKind.None;
            if (condition)
            {
                return ContextKey.Formula;
            }
            condition = queryTree is SelectNode;
            if (condition)
            {
                match = CompareNodes((Expression)((SelectNode)queryTree).N(), clause);
                condition = match == MatchKind.None;
                if (!condition)
                {
                    // A match that lies under an aggregate function in the predicate goes to
                    // Aggregate instead of Where.
                    return match == MatchKind.Direct ? ContextKey.Where : ContextKey.Aggregate;
                }
            }
            condition = clause is ProcedureCall || clause is TerminalCondition || clause is AbstractTerm;
            if (condition)
            {
                return ContextKey.Procedure;
            }
            condition = clause is TableSource;
            if (condition)
            {
                return ContextKey.Join;
            }
            SelectQuery query = queryTree.Tv();
            // Walks the nested sources: each step sets query to source.V() and asks it for the
            // next GetWhere(), stopping when that returns null. A clause inside any source's N()
            // expression is treated as Join.
            for (TableSource source = query.GetWhere(); source != null; source = query.GetWhere())
            {
                query = source.V();
                condition = CompareNodes((Expression)source.N(), clause) == MatchKind.None;
                if (condition)
                {
                    continue;
                }
                return ContextKey.Join;
            }
            condition = clause is BinaryOperator;
            if (condition)
            {
                return ContextKey.Filter;
            }
            condition = clause is Expression;
            if (condition)
            {
                foreach (Expression2 column in queryTree.Th())
                {
                    match = CompareNodes(column, clause);
                    condition = match == MatchKind.None;
                    if (condition)
                    {
                        continue;
                    }
                    // A direct reference inside a column is Select; one under an aggregate
                    // function is Aggregate.
                    return match == MatchKind.Direct ? ContextKey.Select : ContextKey.Aggregate;
                }
            }
            condition = clause is OrderItem;
            if (condition)
            {
                return ContextKey.OrderBy;
            }
            condition = queryTree is SelectNode;
            if (condition)
            {
                // LIMIT and OFFSET are matched by identity with the node's own expressions, not by
                // searching inside them.
                condition = (object)((SelectNode)queryTree).V() == clause;
                if (condition)
                {
                    return ContextKey.Limit;
                }
                condition = (object)((SelectNode)queryTree).U() == clause;
                if (condition)
                {
                    return ContextKey.Offset;
                }
                match = this.CompareOrderItems(((SelectNode)queryTree).Lg(), clause);
                condition = match == MatchKind.None;
                if (!condition)
                {
                    return match == MatchKind.Direct ? ContextKey.OrderBy : ContextKey.Aggregate;
                }
                // Any hit inside a GROUP BY expression, whether direct or under an aggregate, is
                // Aggregate.
                ExpressionList<Expression> groupBy = ((SelectNode)queryTree).Ls();
                condition = groupBy == null;
                if (!condition)
                {
                    ListEnumerator<Expression> enumerator = groupBy.c();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            Expression expression = enumerator.Current;
                            condition = CompareNodes(expression, clause) == MatchKind.None;
                            if (!condition)
                            {
                                return ContextKey.Aggregate;
                            }
                        }
                    }
                    finally
                    {
                        condition = enumerator == null;
                        if (!condition)
                        {
                            enumerator.Dispose();
                        }
                    }
                }
            }
            condition = queryTree is JoinNode;
            if (condition)
            {
                condition = (object)((JoinNode)queryTree).V() == clause;
                if (condition)
                {
                    return ContextKey.Limit;
                }
                condition = (object)((JoinNode)queryTree).U() == clause;
                if (condition)
                {
                    return ContextKey.Offset;
                }
                match = this.CompareOrderItems(((JoinNode)queryTree).Lg(), clause);
                condition = match == MatchKind.None;
                if (!condition)
                {
                    return match == MatchKind.Direct ? ContextKey.OrderBy : ContextKey.Aggregate;
                }
            }
            return ContextKey.Filter;
        }

        /// <summary>
        /// Re-runs ClassifyClause on each clause under the given stage and appends it to the new
        /// stage only when that stage sorts before the given one. The original list is left as it
        /// is, and results that are equal or later are ignored.
        /// </summary>
        private void Reclassify(ContextKey stage)
        {
            ResultList<object> stageClauses = this.clauses.Y(stage);
            bool condition = stageClauses == null;
            if (condition)
            {
                return;
            }
            foreach (object clause in stageClauses)
            {
                ContextKey newStage = ClassifyClause(clause);
                condition = stage.CompareTo(newStage) <= 0;
                if (!condition)
                {
                    AddClause(clause, newStage);
                }
            }
        }

        /// <summary>
        /// Returns the match of the first ORDER BY item whose expression contains the clause, or
        /// None for a null list or when no item matches.
        /// </summary>
        private MatchKind CompareOrderItems(ExpressionList<OrderItem> orderItems, object clause)
        {

            bool condition = orderItems != null;
            if (condition)
            {
                foreach (OrderItem orderItem in orderItems)
                {
                    MatchKind match = CompareNodes(orderItem.X(), clause);
                    condition = match == MatchKind.None;
                    if (!condition)
                    {
                        return match;
                    }
                }
            }
            return MatchKind.None;
        }

        /// <summary>
        /// A null executor means the strategy does not apply, and BuildPlan moves on to its next
        /// candidate.
        /// </summary>
        private MockQueryExecutor TryStrategy(PlanStrategy strategy, IJsonSession session)
        {
            MockQueryExecutor executor = strategy.A(session);
            return executor;
        }

        private void ReleaseExecutor(MockQueryExecutor executor)
        {
        }

        /// <summary>
        /// A current stage later than the given one gives Passed. An equal one gives Pending only
        /// when that stage has clauses and is neither Limit nor Offset. Anything else gives None.
        /// </summary>
        private StageState GetStageState(ContextKey stage)
        {
            bool condition = currentStage.CompareTo(stage) != 0;
            if (!condition)
            {
                ResultList<object> stageClauses = this.GetClauses(stage);
                condition = stageClauses == null;
                if (condition)
                {
                    return StageState.None;
                }
                // Limit and Offset never count as pending, so a current Limit or Offset stage with
                // clauses still reports None.
                bool pending = stageClauses.ra() > 0 && stage != ContextKey.Limit && stage != ContextKey.Offset;
                return pending ? StageState.Pending : StageState.None;
            }
            return currentStage.CompareTo(stage) > 0 ? StageState.Passed : StageState.None;
        }

        /// <summary>
        /// Only Limit and Offset are considered, and any other stage gives false. A current stage
        /// already past the given one gives true. Otherwise the stage must have no clauses, Formula
        /// must be current with a non-empty list, and every formula clause must be a ProcedureCall
        /// or an ArgumentHolder. Each ArgumentHolder must be the N() operand of a BinaryExpression
        /// binding key whose value is a BindingInfo.
        /// </summary>
        private bool CanPushClause(ContextKey stage)
        {

            bool condition = stage == ContextKey.Offset || stage == ContextKey.Limit;
            if (!condition)
            {
                return false;
            }
            condition = currentStage.CompareTo(stage) <= 0;
            if (!condition)
            {
                return true;
            }
            ResultList<object> stageClauses = this.GetClauses(stage);
            condition = stageClauses == null || stageClauses.ra() <= 0;
            if (!condition)
            {
                return false;
            }
            condition = currentStage.CompareTo(ContextKey.Formula) == 0;
            if (!condition)
            {
                return false;
            }
            ResultList<object> formulaClauses = this.GetClauses(ContextKey.Formula);
            condition = formulaClauses != null && formulaClauses.ra() != 0;
            if (!condition)
            {
                return false;
            }
            foreach (object clause in formulaClauses)
            {
                condition = clause is ProcedureCall;
                if (condition)
                {
                    continue;
                }
                condition = clause is ArgumentHolder;
                if (!condition)
                {
                    return false;
                }
                condition = bindings == null;
                if (condition)
                {
                    return false;
                }
                bool found = false;
                foreach (object key in bindings.W())
                {
                    condition = key is BinaryExpression && bindings.Y(key) is BindingInfo && (object)((BinaryExpression)key).N() == clause;
                    if (condition)
                    {
                        found = true;
                        break;
                    }
                }
                condition = found;
                if (condition)
                {
                    continue;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lowercases the whole string, so lookups ignore case: prefix "" with alias "Orders" gives
        /// "##orders", and prefix "&amp;&amp;&amp;" gives "&amp;&amp;&amp;##orders".
        /// </summary>
        private string MakeKey(SelectQuery query, string prefix)
        {
            string key = (prefix + "##" + query.GetAlias()).ToLower();
            return key;
        }

        /// <summary>
        /// Names that StringUtil.NamesEqual treats as equal are not stored. Otherwise each alias
        /// key maps to the other, so a lookup works from either end.
        /// </summary>
        private void RegisterAliasPair(SelectQuery query, string startAlias, string endAlias)
        {
            bool condition = StringUtil.NamesEqual(startAlias, endAlias);
            if (condition)
            {
                return;
            }
            string startKey = MakeKey(query, startAlias);
            string endKey = MakeKey(query, endAlias);
            condition = aliasPairs == null;
            if (condition)
            {
                aliasPairs = new PropertyDictionary<string, string>();
            }
            aliasPairs.W(startKey, endKey);
            aliasPairs.W(endKey, startKey);
        }

        /// <summary>
        /// A query that has a registered time slicer is always unblocked; any other query takes the
        /// value of options.R().
        /// </summary>
        public bool IsUnblocked(SelectQuery query)
        {
            bool condition = slicedAliases == null || !slicedAliases.Contains(MakeKey(query, "&&&"));
            bool result;
            if (!condition)
            {
                result = true;
            }
            else
            {
                result = options.R();
            }
            return result;
        }

        /// <summary>
        /// Returns false before any pair is registered, even for identical names; after that, equal
        /// names are equivalent. Different names count only when the query is flagged as sliced and
        /// the pair map links one key to the other in either direction.
        /// </summary>
        public bool AreAliasEquivalent(SelectQuery query, string firstAlias, string secondAlias)
        {
            bool condition = aliasPairs == null;
            if (condition)
            {
                return false;
            }
            condition = StringUtil.NamesEqual(firstAlias, secondAlias);
            if (condition)
            {
                return true;
            }
            condition = slicedAliases == null;
            if (condition)
            {
                return false;
            }
            condition = !slicedAliases.Contains(MakeKey(query, "&&&"));
            if (condition)
            {
                return false;
            }
            string firstKey = MakeKey(query, firstAlias);
            string secondKey = MakeKey(query, secondAlias);
            return aliasPairs.ContainsKey(firstKey) && StringUtil.NamesEqual(aliasPairs.Y(firstKey), secondKey) || aliasPairs.ContainsKey(secondKey) && StringUtil.NamesEqual(aliasPairs.Y(secondKey), firstKey);
        }

        /// <summary>
        /// Searches the node's tree for the exact target object and returns Direct, Aggregate, or
        /// None. Logical and binary nodes search left before right and return the first hit, and
        /// wrappers are searched through. A ProcedureCall counts only when its N() is the target.
        /// For a function node, a hit in any argument becomes Aggregate if
        /// SelectBinder.IsAggregateFunction accepts its F() value; otherwise the argument's own
        /// result passes through.
        /// </summary>
        public static MatchKind CompareNodes(Expression node, object target)
        {


            bool condition = node == null;
            if (condition)
            {
                return MatchKind.None;
            }
            condition = target == (object)node;
            if (condition)
            {
                // An identity hit on an aggregate function node itself is Aggregate, so a clause
                // that is the whole aggregate call is classified like one inside it.
                bool isAggregate = node is AliasedColumn && SelectBinder.IsAggregateFunction(((Expression2)node).F());
                return isAggregate ? MatchKind.Aggregate : MatchKind.Direct;
            }
            condition = node is LogicalCondition;
            if (condition)
            {
                LogicalCondition logical = node as LogicalCondition;
                MatchKind match = CompareNodes(logical.GetLeft(), target);
                condition = match == MatchKind.None;
                if (!condition)
                {
                    return match;
                }
                return CompareNodes(logical.GetRight(), target);
            }
            condition = node is BinaryExpression;
            if (condition)
            {
                BinaryExpression binary = node as BinaryExpression;
                MatchKind match = CompareNodes(binary.U(), target);
                condition = match == MatchKind.None;
                if (!condition)
                {
                    return match;
                }
                return CompareNodes(binary.N(), target);
            }
            condition = node is WrapperNode;
            if (condition)
            {
                return CompareNodes(((WrapperNode)node).E(), target);
            }
            condition = node is ProcedureCall;
            if (condition)
            {
                condition = (object)((ProcedureCall)node).N() == target;
                if (condition)
                {
                    return MatchKind.Direct;
                }
            }
            condition = node is AliasedColumn;
            if (condition)
            {
                AliasedColumn function = node as AliasedColumn;
                bool isAggregate = SelectBinder.IsAggregateFunction(((Expression2)function).F());
                ListEnumerator<Expression> enumerator = function.U().c();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Expression argument = enumerator.Current;
                        MatchKind match = CompareNodes(argument, target);
                        condition = match == MatchKind.None;
                        if (!condition)
                        {
                            return isAggregate ? MatchKind.Aggregate : match;
                        }
                    }
                }
                finally
                {
                    condition = enumerator == null;
                    if (!condition)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            else
            {
                condition = node is BinaryOperator;
                if (condition)
                {
                    BinaryOperator binaryOperator = node as BinaryOperator;
                    MatchKind match = CompareNodes(binaryOperator.E(), target);
                    condition = match == MatchKind.None;
                    if (!condition)
                    {
                        return match;
                    }
                    MatchKind secondMatch = CompareNodes(binaryOperator.E(), target);
                    condition = secondMatch == MatchKind.None;
                    if (!condition)
                    {
                        return secondMatch;
                    }
                }
            }
            return MatchKind.None;
        }

        public bool IsPrepared()
        {
            bool result = prepared;
            return result;
        }

        /// <summary>
        /// When unprepared, returns true only if there are no Limit clauses, the plan mode is
        /// Partial and offset is zero or negative: offset 0 gives true, offset 5 gives false. When
        /// prepared, the answer comes from CanPushClause(Limit).
        /// </summary>
        public bool HasPendingLimit(int offset)
        {

            bool condition = prepared;
            if (!condition)
            {
                ResultList<object> limitClauses = this.GetClauses(ContextKey.Limit);
                bool noLimitClauses = limitClauses == null || limitClauses.ra() == 0;
                return noLimitClauses && planMode == ResultKind.Partial && !(offset > 0);
            }
            return this.CanPushClause(ContextKey.Limit);
        }

        /// <summary>
        /// False for an unprepared planner; otherwise the answer comes from CanPushClause for the
        /// Offset stage.
        /// </summary>
        public bool HasPostFilter()
        {

            bool condition = prepared;
            if (!condition)
            {
                return false;
            }
            return this.CanPushClause(ContextKey.Offset);
        }

        /// <summary>
        /// Runs gates in order and the first decisive one wins. The connection's
        /// DisablePushingOrderBy setting vetoes, an already-passed OrderBy stage allows, and
        /// Default plan mode vetoes. A Formula stage that is neither pending nor passed also
        /// vetoes. Outstanding OrderBy clauses veto unless the caller allows pending items and some
        /// are pending. Any Aggregate, Where or Join clause vetoes.
        /// </summary>
        public bool CanPushOrderBy(bool allowPending)
        {

            bool condition = connection.Po("DisablePushingOrderBy", false);
            if (condition)
            {
                return false;
            }
            condition = GetStageState(ContextKey.OrderBy) == StageState.Passed;
            if (condition)
            {
                return true;
            }
            condition = planMode == ResultKind.Default;
            if (condition)
            {
                return false;
            }
            condition = GetStageState(ContextKey.Formula) == StageState.None;
            if (condition)
            {
                return false;
            }
            ResultList<object> stageClauses = this.GetClauses(ContextKey.OrderBy);
            if (stageClauses != null && stageClauses.ra() > 0 && (!allowPending || !orderByPending))
            {
                return false;
            }
            stageClauses = this.GetClauses(ContextKey.Aggregate);
            if (stageClauses != null && stageClauses.ra() > 0)
            {
                return false;
            }
            stageClauses = this.GetClauses(ContextKey.Where);
            if (stageClauses != null && stageClauses.ra() > 0)
            {
                return false;
            }
            stageClauses = this.GetClauses(ContextKey.Join);
            if (stageClauses != null && stageClauses.ra() > 0)
            {
                return false;
            }
            // When pending ORDER BY items are allowed and present and Te() is true on the tree,
            // the source query must have a parent, return false from HasWhere(), and have an alias
            // with the given prefix.
            condition = !allowPending || !orderByPending;
            if (!condition)
            {
                condition = !queryTree.Te();
                if (!condition)
                {
                    bool nativeAlias = queryTree.Tv().HasParent() && !queryTree.Tv().HasWhere() && queryTree.Tv().GetAlias().StartsWith("mj1234567890");
                    condition = nativeAlias;
                    if (!condition)
                    {
                        return false;
                    }
                }
            }
            // A prepared planner that reaches this point may push. An unprepared one also needs a
            // SelectNode with ORDER BY items, Te() false, no predicate and no GROUP BY. It must
            // also have a LIMIT or OFFSET expression backed by clauses in the matching stage.
            condition = !prepared;
            if (!condition)
            {
                return true;
            }
            condition = queryTree is SelectNode;
            if (!condition)
            {
                return false;
            }
            SelectNode select = (SelectNode)queryTree;
            condition = !select.Te();
            if (!condition)
            {
                return false;
            }
            PredicateNode predicate = select.N();
            condition = predicate == null;
            if (!condition)
            {
                return false;
            }
            ExpressionList<Expression> groupBy = select.Ls();
            condition = groupBy == null || groupBy.l() <= 0;
            if (!condition)
            {
                return false;
            }
            ExpressionList<OrderItem> orderItems = select.Lg();
            condition = orderItems != null && orderItems.l() != 0;
            if (!condition)
            {
                return false;
            }
            Expression limit = select.V();
            condition = limit == null;
            if (!condition)
            {
                stageClauses = this.GetClauses(ContextKey.Limit);
                if (stageClauses != null && stageClauses.ra() > 0)
                {
                    return true;
                }
            }
            Expression offset = select.U();
            condition = offset == null;
            if (!condition)
            {
                stageClauses = this.GetClauses(ContextKey.Offset);
                if (stageClauses != null && stageClauses.ra() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the Formula stage is current with clauses, or has already been passed.
        /// </summary>
        public bool HasSelectStage()
        {
            bool result = GetStageState(ContextKey.Formula) != StageState.None;
            return result;
        }

        /// <summary>
        /// Null when the stage has no entry; an entry that exists may still hold an empty list.
        /// </summary>
        public ResultList<object> GetClauses(ContextKey stage)
        {
            ResultList<object> result = this.clauses.ContainsKey(stage) ? this.clauses.Y(stage) : null;
            return result;
        }

        public ResultKind GetPlanMode()
        {
            ResultKind result = planMode;
            return result;
        }

        public QueryNode GetQueryTree()
        {
            QueryNode result = queryTree;
            return result;
        }

        public ContextKey GetCurrentStage()
        {

            return currentStage;
        }

        /// <summary>
        /// Tries strategies in a fixed order and executes the first one that yields an executor,
        /// passing maxRows. The order is a record scan with an AliasResolver, then lookup, sorted,
        /// group and cross apply. A prepared planner whose state root is a CountedComposite next
        /// tries GroupSlicer for a SliceComposite and FixedSizeSlicer otherwise. If nothing
        /// applies, the result is null.
        /// </summary>
        public IItemCollection BuildPlan(IStateNode state, int maxRows, IJsonSession session, ConnectionBase targetConnection)
        {
            MockQueryExecutor executor = null;
            try
            {
                ColumnSetNode columns = state.us().q().l();
                IQueryBuilder builder = targetConnection.rM(columns);
                PlanStrategy strategy = new RecordScanStrategy(new AliasResolver(this), state, builder);
                executor = TryStrategy(strategy, session);
                bool condition = executor == null;
                if (!condition)
                {
                    return executor.Execute(maxRows);
                }
                strategy = new LookupStrategy(state, builder);
                executor = TryStrategy(strategy, session);
                condition = executor == null;
                if (!condition)
                {
                    return executor.Execute(maxRows);
                }
                strategy = new SortedStrategy(state, builder);
                executor = TryStrategy(strategy, session);
                condition = executor == null;
                if (!condition)
                {
                    return executor.Execute(maxRows);
                }
                strategy = new GroupStrategy(state, builder);
                executor = TryStrategy(strategy, session);
                condition = executor == null;
                if (!condition)
                {
                    return executor.Execute(maxRows);
                }
                strategy = new CrossApplyRewriter(state, builder);
                executor = TryStrategy(strategy, session);
                condition = executor == null;
                if (!condition)
                {
                    return executor.Execute(maxRows);
                }
                condition = prepared;
                if (condition)
                {
                    QueryNode root = state.us().q().c();
                    condition = root is CountedComposite;
                    if (condition)
                    {
                        PlanStrategy slicer = !(root is SliceComposite) ? new FixedSizeSlicer(state, builder, this) : (PlanStrategy)new GroupSlicer(state, builder, this);

                        strategy = slicer;
                        executor = TryStrategy(strategy, session);
                        condition = executor == null;
                        if (!condition)
                        {
                            return executor.Execute(maxRows);
                        }
                    }
                }
                // The negated test means this last record scan, using a StatementHandler, runs for
                // a prepared planner or one whose current stage is Alias.
                condition = !prepared && currentStage != ContextKey.Alias;
                if (!condition)
                {
                    StatementHandler handler = StatementHandler.CreateForKind(this);
                    strategy = new RecordScanStrategy(handler, state, builder);
                    executor = TryStrategy(strategy, session);
                    condition = executor == null;
                    if (!condition)
                    {
                        return executor.Execute(maxRows);
                    }
                }
                return null;
            }
            finally
            {
                // The last executor tried, which may be null, is passed to ReleaseExecutor on
                // every exit, including a return from inside the try block.
                ReleaseExecutor(executor);
            }
        }

        /// <summary>
        /// Looks the holder up as a key in bindings; returns null when there are no bindings or no
        /// entry for it.
        /// </summary>
        public object GetParameter(IResultHolder holder)
        {

            bool condition = bindings == null || !bindings.ContainsKey(holder);
            if (!condition)
            {
                return bindings.Y(holder);
            }
            return null;
        }

        public PropertyDictionary<object, object> GetBindings()
        {
            PropertyDictionary<object, object> result = bindings;
            return result;
        }

        /// <summary>
        /// Returns the slicer that RegisterTimeSlices stored under the query's empty-prefix key, or
        /// null when none was registered.
        /// </summary>
        public TimeSpanSlicer FindGroup(SelectQuery query)
        {
            string key;
            bool condition = g == null;
            if (!condition)
            {
                key = MakeKey(query, "");
                return g.ContainsKey(key) ? g.Y(key) : null;
            }
            return null;
        }

        /// <summary>
        /// Null when no slicer was ever registered; otherwise a new list built from g.N().
        /// </summary>
        public ResultList<TimeSpanSlicer> GetGroups()
        {
            ResultList<TimeSpanSlicer> result = g == null ? null : new ResultList<TimeSpanSlicer>(g.N());
            return result;
        }

        public TableMetaDataResolver GetResolver()
        {
            TableMetaDataResolver result = resolver;
            return result;
        }

        public IQueryOptions GetOptions()
        {
            IQueryOptions result = options;
            return result;
        }

        /// <summary>
        /// Returns the connection passed to the constructor.
        /// </summary>
        public ConnectionBase GetSettings()
        {
            ConnectionBase result = connection;
            return result;
        }

        public IQueryTracer GetEnvironment()
        {
            IQueryTracer result = environment;
            return result;
        }

        /// <summary>
        /// True only after CheckAggregates found the aggregate rewrite possible during Prepare.
        /// </summary>
        public bool IsFinalized()
        {
            bool result = finalized;
            return result;
        }
    }
}
