/*
 * Defines rewrite passes over a parsed SQL query tree, plus the shared helpers and name scopes
 * they use. Each ResultRewriter subclass pairs a CanHandle test, usually ResultRewriter.IsQuery,
 * with an Execute method that builds a visitor or rewriter and runs it over the node. Several of
 * them catch exceptions into the shared Errors list instead of letting them escape. The
 * ExpressionVisitor subclasses share one shape: they recurse into both sides of a JoinNode, walk a
 * single SELECT with an ErrorCollectingWalker, and then change its table list, columns or filters
 * through the node's setters. QueryExpressionUtils builds new SelectQuery values with the
 * StartQualified builder instead of editing them, splits and rewrites predicate trees, and looks
 * table names up through a chain of QueryScope objects.
 */
using EvdeFen.Sql;

namespace QueryRewriting
{
    
    /// <summary>
    /// Runs function rewriting over every leaf SELECT of a statement, going down through join
    /// nodes. Any exception is added to Errors, so Execute returns normally after a failure.
    /// </summary>
    internal sealed class RewriteTreeTask : ResultRewriter
    {
        /// <summary>
        /// Stored as given and handed to every FunctionRewriter this task creates, so all leaves
        /// share one resolver list.
        /// </summary>
        private readonly ResultList<IResolver2> resolvers;
        
        /// <summary>
        /// Optional. When it is null, no query builder is made and the rewriters get null in its
        /// place.
        /// </summary>
        private IConnectionHost host;
        
        public RewriteTreeTask(
                ProviderKind kind, 
                IConnectionHost host, 
                IDataSource dataSource, 
                ResultList<System.Exception> errors, 
                ResultList<IResolver2> resolvers) : 
                base(kind, dataSource, errors)
        {
            this.resolvers = resolvers;
            this.host = host;
        }
        
        public override void Execute(QueryNode node, QueryScope scope)
        {
            try
            {
                // One builder is made per Execute call, for the whole node, and every leaf
                // rewriter reuses it, including both sides of each join.
                IQueryBuilder builder = ((this.host == null) ? null : this.host.CreateQueryBuilder(node));
                // The node is cast to ColumnSetNode before the walk. The returned node is not used
                // here, so any effect must come from what the rewriters do to the nodes they
                // visit.
                RewriteTreeTask.RewriteStatement(((ColumnSetNode)(node)), this.resolvers, builder);
            }
            catch (System.Exception ex)
            {
                // A failing cast, a builder error or a rewriter error all end up here, and no
                // further leaves are visited after the first one.
                this.Errors.Add(ex);
            }
        }
        
        protected internal override bool CanHandle(QueryNode node)
        {
            // Accepts everything IsQuery accepts and also any ColumnSetNode, which includes join
            // nodes.
            bool result = ResultRewriter.IsQuery(node)
                        || (node is ColumnSetNode);
            return result;
        }
        
        /// <summary>
        /// Recursive. A join is split into its left and right operands, each rewritten in turn. Any
        /// other node gets its own FunctionRewriter. Both branches return the same node object that
        /// was passed in, so the return value only reports which node was handled.
        /// </summary>
        private static ColumnSetNode RewriteStatement(
                ColumnSetNode statement, 
                ResultList<IResolver2> resolvers, 
                IQueryBuilder builder)
        {
            ColumnSetNode result;
            // Join nodes are not rewritten themselves; only their two operands are.
            if ((statement is JoinNode))
            {
                JoinNode join = ((JoinNode)(statement));
                ColumnSetNode left = join.GetLeft();
                ColumnSetNode right = join.GetRight();
                // The left operand is handled before the right, so a shared builder sees the left
                // leaves first. Nested joins are followed to any depth.
                RewriteTreeTask.RewriteStatement(left, resolvers, builder);
                RewriteTreeTask.RewriteStatement(right, resolvers, builder);
                result = statement;
            }
            else
            {
                // Each leaf gets a fresh rewriter, but all of them share the one resolver list and
                // one builder.
                FunctionRewriter rewriter = new FunctionRewriter(resolvers, builder);
                // VisitStatement takes the node wrapped in an ICommandText rather than the node
                // itself.
                ICommandText command = new ICommandText(((QueryNode)(statement)));
                rewriter.VisitStatement(command);
                // The leaf is cast to SelectNode. A non-join ColumnSetNode of another type throws
                // InvalidCastException here, which Execute records in Errors.
                SelectNode select = ((SelectNode)(statement));
                result = select;
            }
            return result;
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Turns the comma-separated table list of a single SELECT with several sources into one chain
    /// of joins of a fixed kind, built from right to left. The statement's predicate is kept
    /// unchanged.
    /// </summary>
    internal class PredicateNormalizer : ExpressionVisitor
    {
        /// <summary>
        /// The kind given to every link this visitor appends. It also decides whether a right-hand
        /// part that already carries a join is wrapped in a nested join first.
        /// </summary>
        private JoinKind joinKind;
        
        public PredicateNormalizer(
                ExpressionVisitor next, 
                ResultList<System.Exception> errors, 
                JoinKind joinKind) : 
                base(next, errors)
        {
            this.joinKind = joinKind;
        }
        
        public override void VisitStatement(
                QueryNode node, 
                IDataSource dataSource, 
                QueryScope scope)
        {
            // A node that is not a ColumnSetNode is ignored.
            bool matches = (node is ColumnSetNode);
            if (matches)
            {
                matches = !((node is JoinNode));
                if (matches)
                {
                    SelectNode select = ((SelectNode)(node));
                    // The walker runs before any restructuring and reports problems into the same
                    // Errors list.
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.Errors, dataSource, scope);
                    walker.Walk(select);
                    // Only statements that QueryChecks reports as having several sources are
                    // restructured. Others are left as the walker left them.
                    matches = QueryChecks.HasMultipleSources(select);
                    if (matches)
                    {
                        ExpressionList<SelectQuery> tables = select.GetTables();
                        // The predicate is read before the table list is replaced and set back
                        // afterwards, so the WHERE condition stays the same while the FROM list
                        // changes.
                        PredicateNode predicate = node.GetPredicate();
                        // The last table is the starting right-hand side of the chain.
                        SelectQuery combined = tables.Get((tables.Size() - 1));
                        // Walks backwards down to index 1. For tables A, B, C: combined starts as
                        // C, index 2 joins B with C, and index 1 joins A with that, giving A
                        // joined to (B joined to C).
                        for (int index = (tables.Size() - 1); (index >= 1); index--)
                        {
                            SelectQuery previous = tables.Get((index - 1));
                            // Depends only on joinKind, not on the loop, and is true only for
                            // Inner, LeftOuter and RightOuter.
                            bool nests = (((this.joinKind == JoinKind.Inner)
                                        || (this.joinKind == JoinKind.LeftOuter))
                                        || (this.joinKind == JoinKind.RightOuter));
                            // Wrapping happens only when the accumulated right side already has a
                            // where-link, meaning it is itself a join, and the kind allows
                            // nesting.
                            matches = (combined.HasWhere()
                                        && nests);
                            if (matches)
                            {
                                // Wraps the accumulated chain in a nested join, so it is appended
                                // as one unit and not spliced into previous's chain.
                                combined = SelectQuery.StartNestedJoin(combined).Complete();
                            }
                            // Appends combined at the far end of previous's where-chain, with no
                            // condition and with the natural and lateral flags off.
                            combined = QueryExpressionUtils.AppendCondition(previous, combined, this.joinKind, false, false, null);
                        }
                        // The table list becomes a single entry that holds the whole chain. With
                        // one table the loop does not run and that table is kept as it is.
                        ExpressionList<SelectQuery> single = new ExpressionList<SelectQuery>();
                        single.Add(combined);
                        select.SetTables(single);
                        select.SetPredicate(predicate);
                    }
                }
                else
                {
                    // For a join, both operands are normalized with the same data source and
                    // scope. Nested joins are reached by further recursion.
                    this.VisitStatement(((JoinNode)(node)).GetLeft(), dataSource, scope);
                    this.VisitStatement(((JoinNode)(node)).GetRight(), dataSource, scope);
                }
            }
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Picks a join kind from the provider kind and runs a PredicateNormalizer with it. Any
    /// provider kind without a branch below leaves the node untouched.
    /// </summary>
    internal sealed class NormalizationDispatcher : ResultRewriter
    {
        public NormalizationDispatcher(
                ProviderKind kind, 
                IDataSource dataSource, 
                ResultList<System.Exception> errors) : 
                base(kind, dataSource, errors)
        {
        }
        
        public override void Execute(QueryNode node, QueryScope scope)
        {
            PredicateNormalizer normalizer = null;
            // CommaJoinNesting is the one case whose normalizer has no next visitor.
            bool matches = (ProviderKind.CommaJoinNesting == this.Kind);
            if (matches)
            {
                normalizer = new PredicateNormalizer(null, this.Errors, JoinKind.Comma);
            }
            else
            {
                matches = (ProviderKind.NaturalJoinNesting == this.Kind);
                if (matches)
                {
                    // Natural, FullOuter and Cross each chain a ChainedNormalizer after the
                    // PredicateNormalizer, and both share this task's Errors.
                    normalizer = new PredicateNormalizer(new ChainedNormalizer(null, this.Errors), this.Errors, JoinKind.Natural);
                }
                else
                {
                    matches = (ProviderKind.FullOuterJoinNesting == this.Kind);
                    if (matches)
                    {
                        normalizer = new PredicateNormalizer(new ChainedNormalizer(null, this.Errors), this.Errors, JoinKind.FullOuter);
                    }
                    else
                    {
                        matches = (ProviderKind.CrossJoinNesting == this.Kind);
                        if (matches)
                        {
                            normalizer = new PredicateNormalizer(new ChainedNormalizer(null, this.Errors), this.Errors, JoinKind.Cross);
                        }
                    }
                }
            }
            // No branch matched, so there is nothing to apply.
            matches = (normalizer == null);
            if (matches)
            {
                return;
            }
            // The node is cast to ColumnSetNode; this task's data source and the given scope are
            // passed through to the visitors.
            normalizer.Apply(((ColumnSetNode)(node)), this.DataSource, scope);
        }
        
        protected internal override bool CanHandle(QueryNode node)
        {
            // Handles only what IsQuery accepts. Unlike RewriteTreeTask, a bare ColumnSetNode is
            // not enough.
            bool result = ResultRewriter.IsQuery(node);
            return result;
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Runs an EscapeRewriter over any query node under the Validation provider kind. Exceptions
    /// are kept in Errors instead of leaving Execute.
    /// </summary>
    internal sealed class ValidationTask : ResultRewriter
    {
        public ValidationTask(IDataSource dataSource, ResultList<System.Exception> errors) : 
                base(ProviderKind.Validation, dataSource, errors)
        {
        }
        
        public override void Execute(QueryNode node, QueryScope scope)
        {
            try
            {
                // A new rewriter for each call. It gets neither the data source nor the scope.
                EscapeRewriter rewriter = new EscapeRewriter();
                ICommandText command = new ICommandText(node);
                rewriter.VisitStatement(command);
            }
            catch (System.Exception ex)
            {
                this.Errors.Add(ex);
            }
        }
        
        protected internal override bool CanHandle(QueryNode node)
        {
            bool result = ResultRewriter.IsQuery(node);
            return result;
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Has two paths. Query nodes get a ScopeRewriter whose case sensitivity is read from the host.
    /// Predicate nodes get an EqualityCollapser.
    /// </summary>
    internal sealed class CaseSensitivityTask : ResultRewriter
    {
        /// <summary>
        /// Optional. When it is null, queries are treated as case-insensitive.
        /// </summary>
        private IConnectionHost host;
        
        public CaseSensitivityTask(
                IDataSource dataSource, 
                IConnectionHost host, 
                ResultList<System.Exception> errors) : 
                base(ProviderKind.CaseSensitivity, dataSource, errors)
        {
            this.host = host;
        }
        
        public override void Execute(QueryNode node, QueryScope scope)
        {
            bool caseSensitive;
            // The query test comes first, so a node that passes both tests takes the query path
            // only.
            bool matches = ResultRewriter.IsQuery(node);
            if (matches)
            {
                try
                {
                    // Defaults to false, which also covers a null host.
                    caseSensitive = false;
                    matches = (this.host != null);
                    if (matches)
                    {
                        // Case-sensitive only when the host's "QueryEngineMode" property equals
                        // "CaseSensitive" ignoring case; a value of "casesensitive" also counts.
                        caseSensitive = StringUtil2.EqualsIgnoreCase("CaseSensitive", this.host.GetProperty("QueryEngineMode"));
                    }
                    ScopeRewriter rewriter = new ScopeRewriter(caseSensitive);
                    ICommandText command = new ICommandText(node);
                    // Failures from reading the property or from the rewrite are caught below and
                    // added to Errors.
                    rewriter.VisitStatement(command);
                }
                catch (System.Exception ex)
                {
                    this.Errors.Add(ex);
                }
            }
            else
            {
                // Predicates are reached only when the node is not a query.
                matches = ResultRewriter.IsPredicate(node);
                if (matches)
                {
                    // This branch has no try block, so an exception the collapser throws leaves
                    // Execute instead of being added to Errors here.
                    EqualityCollapser collapser = new EqualityCollapser(null, this.Errors);
                    collapser.Apply(node, this.DataSource, scope);
                }
            }
        }
        
        protected internal override bool CanHandle(QueryNode node)
        {
            // Accepts both queries and predicates, matching the two paths in Execute.
            bool result = ResultRewriter.IsQuery(node)
                        || ResultRewriter.IsPredicate(node);
            return result;
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Runs a QueryRewriteVisitor, built with this task's data source, over any query node.
    /// Exceptions are added to Errors.
    /// </summary>
    internal sealed class QueryRewriteTask : ResultRewriter
    {
        public QueryRewriteTask(IDataSource dataSource, ResultList<System.Exception> errors) : 
                base(ProviderKind.QueryRewrite, dataSource, errors)
        {
        }
        
        public override void Execute(QueryNode node, QueryScope scope)
        {
            try
            {
                // The data source is the only input the visitor gets; the scope argument is not
                // passed on.
                QueryRewriteVisitor rewriter = new QueryRewriteVisitor(this.DataSource);
                ICommandText command = new ICommandText(node);
                rewriter.VisitStatement(command);
            }
            catch (System.Exception ex)
            {
                this.Errors.Add(ex);
            }
        }
        
        protected internal override bool CanHandle(QueryNode node)
        {
            bool result = ResultRewriter.IsQuery(node);
            return result;
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// For each table of a single SELECT, replaces parent chains and join chains with one flat
    /// chain of AppendCondition links. Throws a NotSupported error when a table needs normalization
    /// but has a join chain.
    /// </summary>
    internal sealed class SqlNormalizer : ExpressionVisitor
    {
        public SqlNormalizer(ExpressionVisitor next, ResultList<System.Exception> errors) : 
                base(next, errors)
        {
        }
        
        public override void VisitStatement(
                QueryNode node, 
                IDataSource dataSource, 
                QueryScope scope)
        {
            // A node that is not a ColumnSetNode is ignored.
            bool matches = (node is ColumnSetNode);
            if (matches)
            {
                matches = !((node is JoinNode));
                if (matches)
                {
                    SelectNode select = ((SelectNode)(node));
                    // The walker runs first, so any nested statements it reaches are visited
                    // before this statement's tables are rewritten.
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.Errors, dataSource, scope);
                    walker.Walk(select);
                    // The list is changed in place through Set while it is being looped over. Its
                    // size does not change, so the index stays valid.
                    ExpressionList<SelectQuery> tables = select.GetTables();
                    bool changed = false;
                    for (int index = 0; (index < tables.Size()); index++)
                    {
                        SelectQuery table = tables.Get(index);
                        // A table with a parent is always flattened first. After that, table
                        // refers to the flattened result, so the next check sees the new shape.
                        matches = table.HasParent();
                        if (matches)
                        {
                            SelectQuery flattened = SqlNormalizer.Flatten(table);
                            tables.Set(index, flattened);
                            changed = true;
                            table = flattened;
                        }
                        // Checked for every table, flattened or not.
                        matches = QueryChecks.NeedsNormalization(table);
                        if (matches)
                        {
                            // A table with a join chain is not flattened here; it fails with an
                            // error instead.
                            bool chained = QueryChecks.HasJoinChain(table);
                            matches = !(chained);
                            if (matches)
                            {
                                SelectQuery flattened = SqlNormalizer.Flatten(table);
                                tables.Set(index, flattened);
                                changed = true;
                            }
                            else
                            {
                                // Thrown rather than added to Errors, so it leaves this visitor.
                                // The record has code 0, source NotSupported, a message that holds
                                // the statement's text, and an exception.code property.
                                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithCode(0).WithSource(ErrorCode.NotSupported).WithMessageFormat("Normalization is not supported for the SQL statement \'{0}\'.", new object [] {
                                                    select.ToString()}).WithProperty("exception.code", "Normalization No Support Exception").Complete());
                            }
                        }
                    }
                    // SetTables is called only when some entry was replaced. The list was already
                    // changed in place, so this passes the same list object back.
                    matches = changed;
                    if (matches)
                    {
                        select.SetTables(tables);
                    }
                }
                else
                {
                    // For a join, both sides are normalized. A NotSupported error on the left side
                    // stops the right side from being visited.
                    this.VisitStatement(((JoinNode)(node)).GetLeft(), dataSource, scope);
                    this.VisitStatement(((JoinNode)(node)).GetRight(), dataSource, scope);
                }
            }
        }
        
        /// <summary>
        /// Recursive. The parent chain is flattened first. Then query's own where-links are
        /// appended to the end of the result. With a join chain, every collected join is appended
        /// in turn as a detached root table; otherwise the single where-link is appended, and its
        /// table is flattened first if it has a parent.
        /// </summary>
        private static SelectQuery Flatten(SelectQuery query)
        {
            // Starts as the input, but both branches below replace it with a rebuilt query.
            SelectQuery result = query;
            bool hasParent = query.HasParent();
            if (hasParent)
            {
                SelectQuery parent = query.GetParent();
                // The flattened parent already carries the parent's own appended joins, so query's
                // joins end up after them.
                result = SqlNormalizer.Flatten(parent);
                bool distinctAlias = query.HasDistinctAlias();
                // Only when query has its own alias is the flattened parent rebuilt under that
                // alias. Otherwise the parent's alias stays.
                if (distinctAlias)
                {
                    // A copy of the flattened parent with every part kept except the alias, which
                    // is taken from query.
                    result = SelectQuery.StartQualified(result.GetCatalog(), result.GetSchema(), result.GetName()).WithAlias(query.GetAlias()).WithWhere(result.GetWhere()).WithParent(result.GetParent()).WithNestedSource(result.GetNestedSource()).WithSource(result.GetSource()).WithModifiers(result.GetModifiers()).WithOrdering(result.GetOrdering()).Build();
                }
            }
            else
            {
                // A base copy of query with where and parent cleared, so the links appended below
                // are the only ones it has.
                result = SelectQuery.StartQualified(query.GetCatalog(), query.GetSchema(), query.GetName()).WithAlias(query.GetAlias()).WithWhere(null).WithParent(null).WithNestedSource(query.GetNestedSource()).WithSource(query.GetSource()).WithModifiers(query.GetModifiers()).WithOrdering(query.GetOrdering()).Build();
            }
            // Tested on the original query, not on the rebuilt result.
            bool chained = QueryChecks.HasJoinChain(query);
            if (chained)
            {
                ExpressionList<TableSource> joins = new ExpressionList<TableSource>();
                bool hasWhere = query.HasWhere();
                if (hasWhere)
                {
                    // The direct where-link goes first; CollectJoins then adds the joins reachable
                    // from its table. The order of this list is the order in which links are
                    // appended.
                    joins.Add(query.GetWhere());
                    ColumnBinding.CollectJoins(joins, query.GetWhere().GetQuery());
                }
                // With no where-link the list stays empty and result is returned without appended
                // joins.
                for (int index = 0; (index < joins.Size()); index++)
                {
                    TableSource join = joins.Get(index);
                    SelectQuery target = join.GetQuery();
                    // Climbs to the root of the parent chain. For table T with parent P, and P
                    // with parent R, R is the table that gets appended.
                    while (target.HasParent())
                    {
                        target = target.GetParent();
                    }
                    // The root is copied without where and parent, so only the table itself is
                    // appended and its own links are not carried along.
                    SelectQuery detached = SelectQuery.StartQualified(target.GetCatalog(), target.GetSchema(), target.GetName()).WithAlias(target.GetAlias()).WithWhere(null).WithParent(null).WithNestedSource(target.GetNestedSource()).WithSource(target.GetSource()).WithModifiers(target.GetModifiers()).WithOrdering(target.GetOrdering()).Build();
                    // Each join keeps its own kind, natural and lateral flags, and condition when
                    // it is appended at the far end of the result's chain.
                    result = QueryExpressionUtils.AppendCondition(result, detached, join.GetJoinKind(), join.IsNatural(), join.IsLateral(), join.GetCondition());
                }
            }
            else
            {
                TableSource join = query.GetWhere();
                SelectQuery joined = join.GetQuery();
                // joined may be null. It is then appended as null without being flattened.
                bool nested = ((joined != null)
                            && joined.HasParent());
                if (nested)
                {
                    joined = SqlNormalizer.Flatten(joined);
                }
                result = QueryExpressionUtils.AppendCondition(result, joined, join.GetJoinKind(), join.IsNatural(), join.IsLateral(), join.GetCondition());
            }
            return result;
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Runs a SqlNormalizer over query nodes. There is no try block, so a NotSupported error thrown
    /// by the visitor leaves Execute.
    /// </summary>
    internal sealed class NormalizationTask : ResultRewriter
    {
        public NormalizationTask(IDataSource dataSource, ResultList<System.Exception> errors) : 
                base(ProviderKind.Normalization, dataSource, errors)
        {
        }
        
        public override void Execute(QueryNode node, QueryScope scope)
        {
            SqlNormalizer normalizer = new SqlNormalizer(null, this.Errors);
            // The node is cast to ColumnSetNode. The normalizer has no next visitor and shares
            // this task's Errors.
            normalizer.Apply(((ColumnSetNode)(node)), this.DataSource, scope);
        }
        
        protected internal override bool CanHandle(QueryNode node)
        {
            bool result = ResultRewriter.IsQuery(node);
            return result;
        }
    }
}

namespace QueryRewriting
{
    using EvdeFen.Sql;
    
    /// <summary>
    /// One level of name lookup. It holds a node's named sources and an optional enclosing scope,
    /// and NameInScope searches from a scope outward to the root.
    /// </summary>
    internal sealed class QueryScope
    {
        private readonly QueryNode node;
        
        /// <summary>
        /// Taken from node.GetSources() at creation. It may be null or empty; NameInScope treats
        /// either as having no names.
        /// </summary>
        private readonly ExpressionList<NamedSource> entries;
        
        /// <summary>
        /// Null for a scope made by Create, which ends the outward search.
        /// </summary>
        private readonly QueryScope parent;
        
        /// <summary>
        /// Private, so scopes are made only through Builder.Build, usually through Create or
        /// CreateChild.
        /// </summary>
        private QueryScope(QueryScope.Builder builder)
        {
            this.node = builder.Node;
            this.entries = builder.Entries;
            this.parent = builder.Parent;
        }
        
        public ExpressionList<NamedSource> GetEntries()
        {
            ExpressionList<NamedSource> result = this.entries;
            return result;
        }
        
        public QueryScope GetParent()
        {
            QueryScope result = this.parent;
            return result;
        }
        
        /// <summary>
        /// Makes a root scope with no parent.
        /// </summary>
        public static QueryScope Create(QueryNode node)
        {
            QueryScope scope = new QueryScope.Builder().WithNode(node).WithEntries(node.GetSources()).Build();
            return scope;
        }
        
        /// <summary>
        /// Links the new scope to parent, so names in parent and every scope above it are also
        /// found from the child.
        /// </summary>
        public static QueryScope CreateChild(
                QueryScope parent, 
                QueryNode node)
        {
            QueryScope scope = new QueryScope.Builder().WithNode(node).WithEntries(node.GetSources()).WithParent(parent).Build();
            return scope;
        }
        
        /// <summary>
        /// The fields are public and can be changed. Each With method returns the same builder, and
        /// each Build call makes a new scope from the fields' current values.
        /// </summary>
        public sealed class Builder
        {
            public QueryNode Node;
            
            public ExpressionList<NamedSource> Entries;
            
            public QueryScope Parent;
            
            public QueryScope.Builder WithNode(QueryNode node)
            {
                this.Node = node;
                QueryScope.Builder result = this;
                return result;
            }
            
            public QueryScope.Builder WithEntries(ExpressionList<NamedSource> entries)
            {
                this.Entries = entries;
                QueryScope.Builder result = this;
                return result;
            }
            
            public QueryScope.Builder WithParent(QueryScope parent)
            {
                this.Parent = parent;
                QueryScope.Builder result = this;
                return result;
            }
            
            public QueryScope Build()
            {
                QueryScope scope = new QueryScope(this);
                return scope;
            }
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Static helpers for rebuilding SelectQuery join chains, rewriting expression trees through an
    /// INodeComparer, classifying predicates, and looking names up in scopes.
    /// </summary>
    internal sealed class QueryExpressionUtils
    {
        /// <summary>
        /// Passed to NameNormalizer.CollectTables in ReferencesScopeColumn.
        /// </summary>
        public static readonly NameComparisonOptions NameComparison = new NameComparisonOptions(true);
        
        /// <summary>
        ///   Combines the specified expressions with a logical AND.
        ///   If both expressions are specified, the logical operator will be used to create an instance of <see cref = "LogicalCondition" />.
        ///   If only one of the expressions is specified, then it will be returned as is.
        ///   If neither of the expressions is specified, then null will be returned.
        /// </summary>
        /// <param name = "left"> The left expression. </param>
        /// <param name = "right"> The right expression. </param>
        /// <returns> The specified expressions, combined with the logical operator if both expressions are specified. </returns>
        public static Expression Combine(
                Expression left, 
                Expression right)
        {
            Expression result;
            bool both = (((left != null)
                        && (right != null)));
            if (both)
            {
                result = new LogicalCondition(left, LogicalOperator.And, right);
            }
            else
            {
                both = (left != null);
                if (both)
                {
                    result = left;
                }
                else
                {
                    result = right;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Recursive. It walks down target's where-chain to the query that has no where-link,
        /// attaches the new link there, and rebuilds each level on the way back up. For A linked to
        /// B, appending C gives a new B with a link to C, then a new A whose link points to that
        /// new B. Existing levels keep their own kind and condition; only the deepest link gets the
        /// arguments.
        /// </summary>
        public static SelectQuery AppendCondition(
                SelectQuery target, 
                SelectQuery joined, 
                JoinKind joinKind, 
                bool isNatural, 
                bool isLateral, 
                PredicateNode condition)
        {
            SelectQuery result = target;
            bool hasWhere = (target.GetWhere() != null);
            if (hasWhere)
            {
                TableSource existing = target.GetWhere();
                // Recursion goes into the linked table, not into target itself.
                SelectQuery appended = QueryExpressionUtils.AppendCondition(existing.GetQuery(), joined, joinKind, isNatural, isLateral, condition);
                // The existing link is rebuilt around the new inner query with its kind, condition
                // and flags unchanged.
                TableSource source = new TableSource(existing.GetJoinKind(), appended, existing.GetCondition(), existing.IsLateral(), existing.IsNatural());
                result = SelectQuery.StartQualified(result.GetCatalog(), result.GetSchema(), result.GetName()).WithAlias(result.GetAlias()).WithWhere(source).WithParent(result.GetParent()).WithNestedSource(result.GetNestedSource()).WithSource(result.GetSource()).WithModifiers(result.GetModifiers()).WithOrdering(result.GetOrdering()).Build();
            }
            else
            {
                TableSource source = new TableSource(joinKind, joined, condition, isLateral, isNatural);
                // The new link becomes target's only where-link; all of target's other parts are
                // copied as they are.
                result = SelectQuery.StartQualified(result.GetCatalog(), result.GetSchema(), result.GetName()).WithAlias(result.GetAlias()).WithWhere(source).WithParent(result.GetParent()).WithNestedSource(result.GetNestedSource()).WithSource(result.GetSource()).WithModifiers(result.GetModifiers()).WithOrdering(result.GetOrdering()).Build();
            }
            return result;
        }
        
        /// <summary>
        /// Finds the link along the where-chain that equals original and puts replacement in its
        /// place, rebuilding only the levels above it. A null query or null original, or no match,
        /// returns query itself.
        /// </summary>
        public static SelectQuery ReplaceFilter(
                SelectQuery query, 
                TableSource original, 
                TableSource replacement)
        {
            TableSource existing;
            SelectQuery inner;
            SelectQuery result;
            bool matches = (null == query);
            if (matches)
            {
                result = query;
            }
            else
            {
                matches = (null == original);
                if (matches)
                {
                    result = query;
                }
                else
                {
                    // A match at this level replaces the whole where-link, including everything
                    // linked beneath it.
                    matches = !(original.Equals(query.GetWhere()));
                    if (matches)
                    {
                        bool hasWhere = (query.GetWhere() != null);
                        if (hasWhere)
                        {
                            existing = query.GetWhere();
                            inner = existing.GetQuery();
                            SelectQuery replaced = QueryExpressionUtils.ReplaceFilter(inner, original, replacement);
                            // Reference equality with the inner query means nothing matched
                            // deeper, so query is returned without being rebuilt.
                            matches = (replaced == inner);
                            if (matches)
                            {
                                result = query;
                            }
                            else
                            {
                                result = SelectQuery.StartQualified(query.GetCatalog(), query.GetSchema(), query.GetName()).WithAlias(query.GetAlias()).WithWhere(new TableSource(existing.GetJoinKind(), replaced, existing.GetCondition(), existing.IsLateral(), existing.IsNatural())).WithParent(query.GetParent()).WithNestedSource(query.GetNestedSource()).WithSource(query.GetSource()).WithModifiers(query.GetModifiers()).WithOrdering(query.GetOrdering()).Build();
                            }
                        }
                        else
                        {
                            result = query;
                        }
                    }
                    else
                    {
                        result = SelectQuery.StartQualified(query.GetCatalog(), query.GetSchema(), query.GetName()).WithAlias(query.GetAlias()).WithWhere(replacement).WithParent(query.GetParent()).WithNestedSource(query.GetNestedSource()).WithSource(query.GetSource()).WithModifiers(query.GetModifiers()).WithOrdering(query.GetOrdering()).Build();
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Top-down: if the comparer matches the expression against its parent, the merged result
        /// is returned and the children are not visited. Otherwise it descends by node type and
        /// builds a new node only when a child reference changed. Any type not listed is returned
        /// as is.
        /// </summary>
        public static Expression RewriteExpression(
                Expression expression, 
                Expression parent, 
                INodeComparer comparer)
        {
            Expression result;
            bool matches = comparer.Compare(expression, parent);
            if (matches)
            {
                result = comparer.Merge(expression, parent);
            }
            else
            {
                matches = (expression is LogicalCondition);
                if (matches)
                {
                    LogicalCondition condition = ((LogicalCondition)(expression));
                    Expression left = condition.GetLeft();
                    Expression right = condition.GetRight();
                    // Both children are visited with the condition itself as their parent.
                    left = QueryExpressionUtils.RewriteExpression(left, expression, comparer);
                    right = QueryExpressionUtils.RewriteExpression(right, expression, comparer);
                    matches = (((left == condition.GetLeft())
                                && (right == condition.GetRight())));
                    if (matches)
                    {
                        result = expression;
                    }
                    else
                    {
                        // A new condition is built only when a child changed, keeping the original
                        // operator.
                        result = new LogicalCondition(left, condition.GetKind(), right);
                    }
                }
                else
                {
                    matches = (expression is AbstractTerm);
                    if (matches)
                    {
                        Expression operand = ((AbstractTerm)(expression)).GetOperand();
                        operand = QueryExpressionUtils.RewriteExpression(operand, expression, comparer);
                        matches = (operand == ((AbstractTerm)(expression)).GetOperand());
                        if (matches)
                        {
                            result = expression;
                        }
                        else
                        {
                            // The operator, negation and escape are copied unchanged; only the
                            // operand is replaced.
                            result = new AbstractTerm(operand, ((AbstractTerm)(expression)).GetOperator(), ((AbstractTerm)(expression)).IsNegated(), ((AbstractTerm)(expression)).GetEscape());
                        }
                    }
                    else
                    {
                        // A TerminalCondition has no children to descend into.
                        matches = (expression is TerminalCondition);
                        if (matches)
                        {
                            matches = comparer.Compare(expression, parent);
                            if (matches)
                            {
                                result = comparer.Merge(expression, parent);
                            }
                            else
                            {
                                result = expression;
                            }
                        }
                        else
                        {
                            matches = (expression is WrapperNode);
                            if (matches)
                            {
                                WrapperNode wrapper = ((WrapperNode)(expression));
                                Expression inner = wrapper.GetInner();
                                Expression rewritten = QueryExpressionUtils.RewriteExpression(inner, expression, comparer);
                                matches = (rewritten == inner);
                                if (matches)
                                {
                                    result = expression;
                                }
                                else
                                {
                                    result = new WrapperNode(rewritten);
                                }
                            }
                            else
                            {
                                matches = (expression is BinaryExpression);
                                if (matches)
                                {
                                    BinaryExpression comparison = ((BinaryExpression)(expression));
                                    Expression left = QueryExpressionUtils.RewriteExpression(comparison.GetLeft(), expression, comparer);
                                    Expression right = QueryExpressionUtils.RewriteExpression(comparison.GetRight(), expression, comparer);
                                    matches = ((left == comparison.GetLeft())
                                                && (right == comparison.GetRight()));
                                    if (matches)
                                    {
                                        result = expression;
                                    }
                                    else
                                    {
                                        result = new BinaryExpression(left, comparison.GetOperator(), comparison.GetQuantifier(), right, comparison.GetEscape());
                                    }
                                }
                                else
                                {
                                    matches = (expression is AliasedColumn);
                                    if (matches)
                                    {
                                        // The parent argument is not passed on; RewriteFunction
                                        // uses the function itself as the parent of its arguments.
                                        result = QueryExpressionUtils.RewriteFunction(((AliasedColumn)(expression)), comparer);
                                    }
                                    else
                                    {
                                        matches = (expression is ColumnAliasNode);
                                        if (matches)
                                        {
                                            ColumnAliasNode aliasNode = ((ColumnAliasNode)(expression));
                                            // The operand is cast to BinaryOperator, and the alias
                                            // node is the parent its sides see.
                                            Expression operand = QueryExpressionUtils.RewriteOperator(((BinaryOperator)(aliasNode.GetOperand())), expression, comparer);
                                            matches = (operand == aliasNode.GetOperand());
                                            if (matches)
                                            {
                                                result = expression;
                                            }
                                            else
                                            {
                                                result = new ColumnAliasNode(aliasNode.GetName(), ((BinaryOperator)(operand)), aliasNode.GetOptions());
                                            }
                                        }
                                        else
                                        {
                                            matches = (expression is BinaryOperator);
                                            if (matches)
                                            {
                                                // A top-level BinaryOperator gets the incoming
                                                // parent, although RewriteOperator gives the
                                                // operator itself to its sides.
                                                result = QueryExpressionUtils.RewriteOperator(((BinaryOperator)(expression)), parent, comparer);
                                            }
                                            else
                                            {
                                                result = expression;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Rewrites each argument and each OVER partition and order item, with the function as
        /// parent. The function is rebuilt only when something changed, and AggregateWithContext
        /// keeps its type and context.
        /// </summary>
        private static AliasedColumn RewriteFunction(
                AliasedColumn function, 
                INodeComparer comparer)
        {
            // A fresh argument list is built even when no argument changes; it is used only on
            // rebuild.
            ExpressionList<Expression> arguments = new ExpressionList<Expression>();
            bool changed = false;
            using (ListEnumerator<Expression> argumentItems = function.GetArguments().Enumerate())
            {
                while (argumentItems.MoveNext())
                {
                    Expression argument = argumentItems.Current;
                    // Arguments are rewritten one by one in their original order, so the new list
                    // lines up with the old one.
                    Expression rewritten = QueryExpressionUtils.RewriteExpression(argument, function, comparer);
                    arguments.Add(rewritten);
                    bool differs = (rewritten != argument);
                    if (differs)
                    {
                        changed = true;
                    }
                }
            }
            DerivedSource over = function.GetOver();
            bool hasOver = (over != null);
            if (hasOver)
            {
                bool overChanged = false;
                ExpressionList<OrderItem> orderBy = over.GetOrderBy();
                // Also built even when nothing changes; it is discarded unless overChanged becomes
                // true.
                ExpressionList<OrderItem> newOrderBy = new ExpressionList<OrderItem>();
                bool hasOrderBy = (orderBy != null);
                if (hasOrderBy)
                {
                    using (ListEnumerator<OrderItem> orderItems = orderBy.Enumerate())
                    {
                        while (orderItems.MoveNext())
                        {
                            OrderItem item = orderItems.Current;
                            Expression itemExpression = item.GetExpression();
                            Expression rewritten = QueryExpressionUtils.RewriteExpression(itemExpression, function, comparer);
                            // A new OrderItem is created for every item. Descending order, null
                            // ordering and collation are copied.
                            newOrderBy.Add(new OrderItem(rewritten, item.IsDescending(), item.GetNullOrdering(), item.GetCollation()));
                            bool differs = (rewritten != itemExpression);
                            if (differs)
                            {
                                overChanged = true;
                            }
                        }
                    }
                }
                ExpressionList<Expression> partitionBy = over.GetPartitionBy();
                ExpressionList<Expression> newPartitionBy = new ExpressionList<Expression>();
                bool hasPartitionBy = (partitionBy != null);
                if (hasPartitionBy)
                {
                    using (ListEnumerator<Expression> partitionItems = partitionBy.Enumerate())
                    {
                        while (partitionItems.MoveNext())
                        {
                            Expression partition = partitionItems.Current;
                            Expression rewritten = QueryExpressionUtils.RewriteExpression(partition, function, comparer);
                            newPartitionBy.Add(rewritten);
                            bool differs = (rewritten != partition);
                            if (differs)
                            {
                                overChanged = true;
                            }
                        }
                    }
                }
                bool replaceOver = overChanged;
                if (replaceOver)
                {
                    changed = true;
                    // The rebuilt window keeps the original frame. A missing ORDER BY or PARTITION
                    // BY list becomes an empty array here.
                    over = new DerivedSource(newPartitionBy.ToArray(typeof(Expression)), newOrderBy.ToArray(typeof(OrderItem)), over.GetFrame());
                }
            }
            bool rebuild = changed;
            AliasedColumn result;
            if (rebuild)
            {
                // The subtype is checked so that a rebuilt aggregate keeps its context.
                bool withContext = (function is AggregateWithContext);
                if (withContext)
                {
                    AggregateWithContext aggregate = ((AggregateWithContext)(function));
                    result = new AggregateWithContext(((Expression2)(aggregate)).GetName(), aggregate.GetAlias(), arguments, ((Expression2)(aggregate)).GetQualifier(), over, aggregate.GetContext());
                }
                else
                {
                    result = new AliasedColumn(((Expression2)(function)).GetName(), function.GetAlias(), arguments, function.GetQualifier(), over);
                }
            }
            else
            {
                result = function;
            }
            return result;
        }
        
        /// <summary>
        /// Rewrites both sides with the operator as parent. A new BinaryOperator with the same
        /// operator is built only if a side changed.
        /// </summary>
        private static Expression RewriteOperator(
                BinaryOperator op, 
                Expression parent, 
                INodeComparer comparer)
        {
            Expression left = op.GetLeft();
            Expression right = op.GetRight();
            left = QueryExpressionUtils.RewriteExpression(left, op, comparer);
            right = QueryExpressionUtils.RewriteExpression(right, op, comparer);
            Expression result;
            bool unchanged = ((left == op.GetLeft())
                        && (right == op.GetRight()));
            if (unchanged)
            {
                result = op;
            }
            else
            {
                result = new BinaryOperator(op.GetOperator(), left, right);
            }
            return result;
        }
        
        /// <summary>
        /// Checks adjacent table pairs (0,1), (1,2) and so on, stopping at the first pair that
        /// fails. With tables t0, t1, t2 it tests t0 with t1 and then t1 with t2. With fewer than
        /// two tables it returns true.
        /// </summary>
        public static bool AllPairsMatch(
                PredicateNode predicate, 
                ExpressionList<SelectQuery> tables)
        {
            int index = 0;
            bool matches = true;
            while (((index + 1) < tables.Size()))
            {
                SelectQuery first = tables.Get(index);
                // The index is advanced inside the Get call, so each second table becomes the next
                // pair's first.
                SelectQuery second = tables.Get((index = (index + 1)));
                matches = QueryExpressionUtils.PairMatches(predicate, first, second);
                bool found = matches;
                if ((false == found))
                {
                    break;
                }
            }
            bool result = matches;
            return result;
        }
        
        /// <summary>
        /// Tells whether a predicate relates the two tables. For AND it tries the left side and
        /// then, if needed, the right side. A column comparison succeeds by alias match, or by
        /// nested sources when aliases are missing. OR and any other node give false.
        /// </summary>
        public static bool PairMatches(
                PredicateNode predicate, 
                SelectQuery first, 
                SelectQuery second)
        {
            bool matches = false;
            bool isLogical = (predicate is LogicalCondition);
            if (isLogical)
            {
                LogicalCondition condition = ((LogicalCondition)(predicate));
                // Any logical operator other than AND leaves matches false.
                bool isAnd = (LogicalOperator.And == condition.GetKind());
                if (isAnd)
                {
                    Expression left = condition.GetLeft();
                    Expression right = condition.GetRight();
                    bool checkLeft = ((left is PredicateNode)
                                && QueryExpressionUtils.IsColumnPredicate(((PredicateNode)(left))));
                    if (checkLeft)
                    {
                        matches = QueryExpressionUtils.PairMatches(((PredicateNode)(left)), first, second);
                    }
                    // The right side is tried only when the left did not match, so an AND matches
                    // if either side matches.
                    bool checkRight = ((false == matches)
                                && ((right is PredicateNode)
                                && QueryExpressionUtils.IsColumnPredicate(((PredicateNode)(right)))));
                    if (checkRight)
                    {
                        matches = QueryExpressionUtils.PairMatches(((PredicateNode)(right)), first, second);
                    }
                }
            }
            else
            {
                isLogical = ((predicate is BinaryExpression)
                            && QueryExpressionUtils.IsColumnPredicate(predicate));
                if (isLogical)
                {
                    bool bothAliased = (NameNormalizer.HasAlias(first)
                                && NameNormalizer.HasAlias(second));
                    if (bothAliased)
                    {
                        // With both tables aliased, the two columns' table aliases must match the
                        // two aliases in either order.
                        matches = QueryExpressionUtils.Combine(((BinaryExpression)(predicate)), first.GetAlias(), second.GetAlias());
                    }
                    else
                    {
                        bool firstAliased = NameNormalizer.HasAlias(first);
                        if (firstAliased)
                        {
                            // One alias on the first table is enough when the second table has a
                            // nested source; no column check is made.
                            bool secondNested = second.HasNestedSource();
                            if (secondNested)
                            {
                                matches = true;
                            }
                        }
                        else
                        {
                            bool secondAliased = NameNormalizer.HasAlias(second);
                            if (secondAliased)
                            {
                                bool firstNested = first.HasNestedSource();
                                if (firstNested)
                                {
                                    matches = true;
                                }
                            }
                            else
                            {
                                // With neither table aliased, both must have nested sources.
                                bool bothNested = (first.HasNestedSource()
                                            && second.HasNestedSource());
                                if (bothNested)
                                {
                                    matches = true;
                                }
                            }
                        }
                    }
                }
            }
            return matches;
        }
        
        /// <summary>
        /// True when the comparison's two column tables carry the two aliases in either order: with
        /// aliases a and b, both a.x = b.y and b.y = a.x match. Both sides are cast to Expression2,
        /// and a side with no table never matches.
        /// </summary>
        public static bool Combine(
                BinaryExpression comparison, 
                string leftAlias, 
                string rightAlias)
        {
            bool matches = false;
            Expression2 left = ((Expression2)(comparison.GetLeft()));
            Expression2 right = ((Expression2)(comparison.GetRight()));
            bool direct = (((null != left.GetTable())
                            && StringUtil2.AreEqual(leftAlias, left.GetTable().GetAlias()))
                            && ((null != right.GetTable())
                            && StringUtil2.AreEqual(rightAlias, right.GetTable().GetAlias())));
            if (direct)
            {
                matches = true;
            }
            else
            {
                bool swapped = (((null != left.GetTable())
                            && (null != right.GetTable()))
                            && (StringUtil2.AreEqual(leftAlias, right.GetTable().GetAlias())
                            && StringUtil2.AreEqual(rightAlias, left.GetTable().GetAlias())));
                if (swapped)
                {
                    matches = true;
                }
            }
            return matches;
        }
        
        /// <summary>
        ///   Determines whether or not the specified expression represents a relational expression between columns.
        /// </summary>
        /// <param name = "expression">The expression to examine.</param>
        /// <returns>True if the specified expression represents a column/column relational expression, false otherwise.</returns>
        public static bool IsColumnPredicate(PredicateNode expression)
        {
            // Starts as true, so any node that is neither a comparison nor a logical condition
            // counts as a column predicate.
            bool result = true;
            bool isComparison = (expression is BinaryExpression);
            if (isComparison)
            {
                BinaryExpression comparison = ((BinaryExpression)(expression));
                Expression left = comparison.GetLeft();
                Expression right = comparison.GetRight();
                bool columns = ((left is ColumnReference)
                            && (right is ColumnReference));
                if ((false == columns))
                {
                    result = false;
                }
            }
            else
            {
                isComparison = (expression is LogicalCondition);
                if (isComparison)
                {
                    LogicalCondition condition = ((LogicalCondition)(expression));
                    // An OR counts as true without its sides being checked.
                    bool isOr = (LogicalOperator.Or == condition.GetKind());
                    if (isOr)
                    {
                        result = true;
                    }
                    else
                    {
                        // For AND, both sides are checked, the right only when the left passed.
                        // For a.x = b.y AND a.z = 5 the right fails, so the result is false. Each
                        // side is cast to PredicateNode.
                        result = QueryExpressionUtils.IsColumnPredicate(((PredicateNode)(condition.GetLeft())));
                        bool leftMatches = result;
                        if (leftMatches)
                        {
                            result = QueryExpressionUtils.IsColumnPredicate(((PredicateNode)(condition.GetRight())));
                        }
                    }
                }
            }
            bool found = result;
            return found;
        }
        
        /// <summary>
        ///   Examines the specified expression to separate join restrictions from non-join restrictions.
        /// </summary>
        /// <param name = "expression">A "where" expression.</param>
        /// <param name = "joinConditions">Receives the column-to-column equality conditions.</param>
        /// <param name = "otherConditions">Receives the remaining conditions.</param>
        /// <returns>True if the expression tree holds only conditions combined with AND, false otherwise.</returns>
        public static bool CollectPredicates(
                Expression expression, 
                ExpressionList<BinaryExpression> joinConditions, 
                ExpressionList<PredicateNode> otherConditions)
        {
            // For a.x = b.y AND a.z > 3 the join list gets a.x = b.y, the other list gets a.z > 3,
            // and the result is true. A failure on the left returns false before the right is
            // visited.
            bool result;
            bool matches = (expression is LogicalCondition);
            if (matches)
            {
                LogicalCondition condition = ((LogicalCondition)(expression));
                bool isAnd = (LogicalOperator.And == condition.GetKind());
                if (isAnd)
                {
                    matches = QueryExpressionUtils.CollectPredicates(condition.GetLeft(), joinConditions, otherConditions);
                    if ((false == matches))
                    {
                        return false;
                    }
                    matches = QueryExpressionUtils.CollectPredicates(condition.GetRight(), joinConditions, otherConditions);
                    if ((false == matches))
                    {
                        return false;
                    }
                }
                else
                {
                    // Any logical operator other than AND clears every join condition collected so
                    // far in this walk, including those from earlier branches. The
                    // other-conditions list is not cleared.
                    joinConditions.Clear();
                    return false;
                }
            }
            else
            {
                matches = (expression is BinaryExpression);
                if (matches)
                {
                    BinaryExpression comparison = ((BinaryExpression)(expression));
                    // A join condition is an equality whose two sides are both ColumnReference
                    // nodes, each with a table. Equality against a literal, or with an unqualified
                    // column, goes to the other list.
                    bool isJoin = (((ConditionOperator.Equal == comparison.GetOperator())
                                && (comparison.GetLeft() is ColumnReference))
                                && (((null != ((ColumnReference)(comparison.GetLeft())).GetTable())
                                && (comparison.GetRight() is ColumnReference))
                                && (null != ((ColumnReference)(comparison.GetRight())).GetTable())));
                    if (isJoin)
                    {
                        joinConditions.Add(((BinaryExpression)(expression)));
                    }
                    else
                    {
                        otherConditions.Add(((BinaryExpression)(expression)));
                    }
                }
                else
                {
                    // Expressions that are not predicates are skipped but still give true.
                    bool isPredicate = (expression is PredicateNode);
                    if (isPredicate)
                    {
                        otherConditions.Add(((PredicateNode)(expression)));
                    }
                }
            }
            result = true;
            return result;
        }
        
        /// <summary>
        /// Collects the tables referenced by node and returns true as soon as one table's name is
        /// found anywhere in the scope chain.
        /// </summary>
        public static bool ReferencesScopeColumn(
                QueryNode node, 
                QueryScope scope)
        {
            ExpressionList<SelectQuery> tables = NameNormalizer.CollectTables(node, QueryExpressionUtils.NameComparison);
            for (int index = 0; (index < tables.Size()); index++)
            {
                SelectQuery table = tables.Get(index);
                bool found = QueryExpressionUtils.NameInScope(table.GetName(), scope);
                if (found)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// A null or empty name gives false. Otherwise it searches scope and then each parent,
        /// comparing names ignoring case, and returns true on the first hit.
        /// </summary>
        public static bool NameInScope(
                string name, 
                QueryScope scope)
        {
            bool result;
            bool empty = StringUtil2.IsNullOrEmpty(name);
            if (empty)
            {
                result = false;
            }
            else
            {
                for (QueryScope current = scope; (current != null); current = current.GetParent())
                {
                    ExpressionList<NamedSource> entries = current.GetEntries();
                    // A scope with null or empty entries is passed over, and the search moves on
                    // to its parent.
                    bool hasEntries = (((entries != null)
                                && (entries.Size() > 0)));
                    if (hasEntries)
                    {
                        for (int index = 0; (index < entries.Size()); index++)
                        {
                            bool found = StringUtil2.EqualsIgnoreCase(name, entries.Get(index).GetName());
                            if (found)
                            {
                                return true;
                            }
                        }
                    }
                }
                result = false;
            }
            return result;
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Simplifies a single SELECT. A tableless statement loses its limit, tables, HAVING, GROUP BY
    /// and ORDER BY. Otherwise some function columns are replaced by plain values that keep the
    /// same alias.
    /// </summary>
    internal sealed class AggregateRewriter2 : ExpressionVisitor
    {
        public AggregateRewriter2(ExpressionVisitor next, ResultList<System.Exception> errors) : 
                base(next, errors)
        {
        }
        
        public override void VisitStatement(
                QueryNode node, 
                IDataSource dataSource, 
                QueryScope scope)
        {
            bool matches = (node is ColumnSetNode);
            if (matches)
            {
                matches = !((node is JoinNode));
                if (matches)
                {
                    SelectNode select = ((SelectNode)(node));
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.Errors, dataSource, scope);
                    walker.Walk(select);
                    // A statement also counts as tableless when its name equals
                    // "NO_TABLE_QUERY_TABLE", ignoring case.
                    matches = (QueryChecks.IsTableless(select)
                                || StringUtil2.EqualsIgnoreCase("NO_TABLE_QUERY_TABLE", ((QueryNode)(select)).GetName()));
                    if (matches)
                    {
                        select.SetLimit(null);
                        // Empty lists are set, not nulls, for tables, group by and order by; the
                        // limit and HAVING become null.
                        select.SetTables(new ExpressionList<SelectQuery>());
                        select.SetHaving(null);
                        select.SetGroupBy(new ExpressionList<Expression>(), false);
                        select.SetOrderBy(new ExpressionList<OrderItem>());
                    }
                    else
                    {
                        ExpressionList<Expression2> columns = select.GetColumns();
                        for (int index = 0; (index < columns.Size()); index++)
                        {
                            Expression2 column = columns.Get(index);
                            matches = (column is AliasedColumn);
                            if (matches)
                            {
                                AliasedColumn function = ((AliasedColumn)(column));
                                string name = ((Expression2)(function)).GetName();
                                bool isAggregate = false;
                                // The name is upper-cased before a comparison that already ignores
                                // case.
                                matches = StringUtil2.EqualsIgnoreCase("SUM", StringUtil2.ToUpper(name));
                                if (matches)
                                {
                                    isAggregate = true;
                                }
                                ExpressionList<Expression> arguments = function.GetArguments();
                                matches = (StringUtil2.EqualsIgnoreCase("COUNT", StringUtil2.ToUpper(name))
                                            || StringUtil2.EqualsIgnoreCase("COUNT_BIG", StringUtil2.ToUpper(name)));
                                if (matches)
                                {
                                    // Only the first argument is examined for the DISTINCT form.
                                    Expression first = arguments.Get(0);
                                    matches = (first is AliasedColumn);
                                    if (matches)
                                    {
                                        AliasedColumn inner = ((AliasedColumn)(first));
                                        // Matches only a DISTINCT wrapper whose first argument is
                                        // a VariableExpression.
                                        matches = (StringUtil2.EqualsIgnoreCase("DISTINCT", ((Expression2)(inner)).GetName())
                                                    && (inner.GetArguments().Get(0) is VariableExpression));
                                        if (matches)
                                        {
                                            SqlValue one = new SqlValue(ValueKind.Integer, "1");
                                            // COUNT(DISTINCT v) AS c becomes the integer constant
                                            // 1 AS c. continue skips the remaining checks for this
                                            // column.
                                            columns.Set(index, ((Expression2)(new ColumnAlias(function.GetAlias(), new VariableExpression(one)))));
                                            continue;
                                        }
                                    }
                                    // Any other COUNT or COUNT_BIG is treated as an aggregate and
                                    // left unchanged.
                                    isAggregate = true;
                                }
                                matches = isAggregate;
                                if (matches)
                                {
                                    continue;
                                }
                                // Only names that NameNormalizer.IsScalarFunction accepts go on;
                                // any other function column is kept.
                                matches = NameNormalizer.IsScalarFunction(name);
                                if ((false == matches))
                                {
                                    continue;
                                }
                                // Unlike the COUNT branch, this branch checks that there is a
                                // first argument before reading it.
                                matches = ((arguments.Size() > 0)
                                            && (arguments.Get(0) is VariableExpression));
                                if (matches)
                                {
                                    // A scalar function whose first argument is a
                                    // VariableExpression v is replaced by v under the function's
                                    // alias, so f(v) AS x becomes v AS x.
                                    columns.Set(index, ((Expression2)(new ColumnAlias(function.GetAlias(), ((VariableExpression)(arguments.Get(0)))))));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For a join, both sides are simplified separately with the same data source
                    // and scope.
                    this.VisitStatement(((JoinNode)(node)).GetLeft(), dataSource, scope);
                    this.VisitStatement(((JoinNode)(node)).GetRight(), dataSource, scope);
                }
            }
        }
    }
}

namespace QueryRewriting
{
    
    /// <summary>
    /// Clears a SELECT's filter list when that list holds exactly one ArgumentHolder with no items.
    /// Join nodes are handled by recursing into both sides.
    /// </summary>
    internal sealed class EmptyFilterRemover : ExpressionVisitor
    {
        public EmptyFilterRemover(ExpressionVisitor next, ResultList<System.Exception> errors) : 
                base(next, errors)
        {
        }
        
        public override void VisitStatement(
                QueryNode node, 
                IDataSource dataSource, 
                QueryScope scope)
        {
            bool matches = (node is ColumnSetNode);
            if (matches)
            {
                matches = !((node is JoinNode));
                if (matches)
                {
                    SelectNode select = ((SelectNode)(node));
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.Errors, dataSource, scope);
                    walker.Walk(select);
                    // True means the filters are kept. A single empty ArgumentHolder fails all
                    // four tests and is cleared. A holder with two items, or two filters of any
                    // kind, is kept, and a null list is left alone.
                    matches = ((null == select.GetFilters())
                                || ((1 != select.GetFilters().Size())
                                || (!(select.GetFilters().Get(0) is ArgumentHolder)
                                || (0 != ((ArgumentHolder)(select.GetFilters().Get(0))).GetItems().Length))));
                    if ((false == matches))
                    {
                        ExpressionList<Expression> filters = select.GetFilters();
                        // Clears the list object GetFilters returned; no setter is called
                        // afterwards.
                        filters.Clear();
                    }
                }
                else
                {
                    this.VisitStatement(((JoinNode)(node)).GetLeft(), dataSource, scope);
                    this.VisitStatement(((JoinNode)(node)).GetRight(), dataSource, scope);
                }
            }
        }
    }
}
