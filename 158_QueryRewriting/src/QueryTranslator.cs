/*
 * Wraps another dispatcher with a pass that walks a parsed query tree and records the columns,
 * tables, joins and clauses it flags, grading the outcome as Supported, PartiallySupported or
 * Unsupported. Translate first lets the inner dispatcher produce its own result. When the options'
 * D() is 1, it then walks the root node through Analyze and Visit, and per-clause check methods
 * recurse into conditions and subqueries. Objects the inner result already reported are gathered
 * into knownItems and skipped, and the new TranslationScope is merged with the inner result so the
 * worse state wins. TranslationResult holds the state, which never downgrades, along with a flat
 * item list and per-clause lists; the small classes at the end are bit-flag helpers and holders of
 * default option values.
 */
using System;
using System.Collections.Generic;
namespace QueryRewriting{
internal class QueryTranslator : IDispatcher
{

    /// <summary>
    /// Guards Translate(ISqlContext), because knownItems and columnCache are instance state
    /// rewritten on every call.
    /// </summary>
    private readonly object syncRoot = new object();

    /// <summary>
    /// Routine names treated as aggregates by IsAggregate; filled once by the static constructor.
    /// </summary>
    private static String[] aggregateFunctions;

    /// <summary>
    /// Routine names that CheckReference always rejects; filled once by the static constructor.
    /// </summary>
    private static String[] searchFunctions;

    /// <summary>
    /// Set by SetContext only when the context is a DataConnection. While it is null,
    /// GetColumnMapping, FindColumn and HasUnsupportedColumns skip all lookups.
    /// </summary>
    private DataConnection connection;

    /// <summary>
    /// Rebuilt from the inner dispatcher's result on each enabled Translate call; IsKnown treats
    /// anything in it as already handled.
    /// </summary>
    private System.Collections.Generic.HashSet<object> knownItems;

    /// <summary>
    /// Bracketed by r(null) and E() around each Analyze and HasUnsupportedColumns run;
    /// GetColumnMapping and FindColumn load from the connection only when F() returns null.
    /// </summary>
    private readonly NodeStack<LookupTable<string, ColumnMapping>> columnCache;

    /// <summary>
    /// Optional wrapped dispatcher; every forwarding method checks it for null except GetContext.
    /// </summary>
    private readonly IDispatcher inner;

    public QueryTranslator(IDispatcher innerDispatcher) {
        inner = innerDispatcher;
        columnCache = new NodeStack<LookupTable<string, ColumnMapping>>();
    }

    /// <summary>
    /// Forwards the context to the inner dispatcher first, then keeps it as the connection if it is
    /// a DataConnection. Any other context type leaves the stored connection unchanged.
    /// </summary>
    public void SetContext(ConfigReader context) {
        bool skip = inner == null;
        if (!(skip)){
            inner.SetContext(context);
        }
        skip = !((context is DataConnection));
        if (!(skip)){
            connection = (DataConnection)context;
        }
    }

    /// <summary>
    /// Binds the current connection to the options and runs the main overload, so the connection
    /// from the last SetContext call is used.
    /// </summary>
    public virtual EvaluationContext Translate(IOptions options) {
        ISqlContext request = new BoundRequest(connection, options);
        EvaluationContext result = Translate(request);
        return result;
    }

    /// <summary>
    /// The inner dispatcher always runs first, even when this pass is disabled. Its result becomes
    /// the fallback and is also the source of knownItems.
    /// </summary>
    public virtual EvaluationContext Translate(ISqlContext context) {
        lock (syncRoot){
            IOptions options = context.pw();
            EvaluationContext previous = 
            inner != null ? inner.Translate(context) : null;
            // Any value of D() other than 1 disables the analysis. In that case the inner result
            // is returned, or a fresh Supported result when there is no inner dispatcher.
            bool enabled = (options.D()) == 1;
            if (!(enabled)){
                EvaluationContext fallback = previous != null ? previous : new TranslationResult(ResultCode.Supported);
                return fallback;
            }
            // Must come before Analyze, because IsKnown consults this set throughout the walk.
            knownItems = CollectItems(previous);
            QueryDefinition query = options.k();
            TranslationScope scope = 
            query.B() != null ? Analyze(query.B()) : new TranslationScope();
            EvaluationContext result = Merge(scope, previous);
            return result;
        }
    }

    /// <summary>
    /// Falls back to a plain Supported result when there is no inner dispatcher.
    /// </summary>
    public virtual EvaluationContext TranslateFallback(IOptions options) {
        EvaluationContext result;
        bool noInner = inner == null;
        if (!(noInner)){
            result = inner.TranslateFallback(options);
        } else {
            result = new TranslationResult(ResultCode.Supported);
        }
        return result;
    }

    /// <summary>
    /// Requires a non-null inner dispatcher; unlike TranslateFallback there is no local default
    /// here.
    /// </summary>
    public virtual ConfigReader GetContext() {
        ConfigReader context = inner.GetContext();
        return context;
    }

    private EvaluationContext Merge(TranslationScope scope, EvaluationContext previous) {
        // A missing inner result, or one graded Supported, adds nothing, so the scope is returned
        // as is.
        bool hasPrevious = previous != null && !(((previous.GetState()) == ResultCode.Supported));
        if (!(hasPrevious)){
            EvaluationContext unchanged = scope;
            return unchanged;
        }
        // Copies the inner result's flat items, clause lists, properties and state into the scope.
        // Because SetState never lowers severity, the merged state is the worse of the two. For
        // example, a scope at PartiallySupported merged with an inner Unsupported ends
        // Unsupported.
        ValueList<object> items = previous.GetItems();
        if (items != null){
            using (Enumerator2<object> itemEnumerator = items.M()){
                while (itemEnumerator.MoveNext()) {
                    object item = itemEnumerator.Current;
                    scope.AddItem(item);
                }
            }
        }
        LookupTable<QueryItem, ValueList<object>> clauses = previous.GetClauses();
        if (clauses != null){
            IStreamSource keys = clauses.Jn();
            while (keys.cb()) {
                QueryItem key = (QueryItem)keys.cI();
                ValueList<object> clauseItems = clauses.t(key);
                // Called even when a key's list is null, so every clause key from the inner result
                // appears in the merged scope.
                scope.EnsureClause(key);
                if (clauseItems != null){
                    using (Enumerator2<object> itemEnumerator = clauseItems.M()){
                        while (itemEnumerator.MoveNext()) {
                            object item = itemEnumerator.Current;
                            scope.AddClauseItem(item, key);
                        }
                    }
                }
            }
        }
        // The inner result's properties replace the scope's properties outright; they are not
        // combined.
        scope.SetProperties(previous.GetProperties());
        scope.SetState(previous.GetState());
        EvaluationContext result = scope;
        return result;
    }

    /// <summary>
    /// Runs a full Visit in a fresh scope and returns it; the caller decides whether to merge it.
    /// The E() call sits in finally so the r(null) bracket is closed even when Visit throws.
    /// </summary>
    private TranslationScope Analyze(SourceItem node) {
        TranslationScope scope = new TranslationScope();
        scope.SetCurrentNode(node);
        columnCache.r(null);
        try{
            Visit(node, scope);
        }
        finally{
            columnCache.E();
        }
        TranslationScope result = scope;
        return result;
    }

    /// <summary>
    /// Checks each part of one node in a fixed order: select columns, table sources, joins, WHERE,
    /// GROUP BY, ORDER BY, HAVING. Each failure raises the scope's state and files the offending
    /// object under its clause key. Items found in knownItems are skipped without being checked.
    /// </summary>
    private void Visit(SourceItem node, TranslationScope scope) {
        bool isBinary = node is BinaryOperatorNode;
        if (isBinary){
            // The two operands of a binary node get their own scopes through Analyze and are
            // merged in, and then this node's own clauses are checked as well.
            BinaryOperatorNode binary = (BinaryOperatorNode)node;
            scope.MergeFrom(Analyze(binary.A()));
            scope.MergeFrom(Analyze(binary.G()));
        }
        using (ListEnumerator<NamedReference> columns = node.Rg().N()){
            while (columns.MoveNext()) {
                NamedReference column = columns.Current;
                // CheckSelectColumn accepts a NamedExpression without looking at it. The second
                // pass, which runs when M() is true, sends the same columns through
                // CheckReference, so NamedExpression columns are type-checked only there.
                if (!IsKnown(column) && !CheckSelectColumn(column, scope)){
                    scope.SetState(ResultCode.PartiallySupported);
                    scope.AddClauseItem(column, QueryItem.Column);
                }
            }
        }
        if (node.M()){
            using (ListEnumerator<NamedReference> columns = node.Rg().N()){
                while (columns.MoveNext()) {
                    NamedReference column = columns.Current;
                    if (!IsKnown(column) && !CheckReference(column, scope)){
                        scope.SetState(ResultCode.PartiallySupported);
                        scope.AddClauseItem(column, QueryItem.Column);
                    }
                }
            }
        }
        // A SelectStatement2 may list several table sources under t(); any other node has the
        // single source Rn().
        if (node is SelectStatement2){
            using (ListEnumerator<MappingSpec> tables = ((SelectStatement2)node).t().N()){
                while (tables.MoveNext()) {
                    MappingSpec table = tables.Current;
                    if (!IsKnown(table) && !CheckTable(table, scope)){
                        scope.SetState(ResultCode.PartiallySupported);
                        scope.AddClauseItem(table, QueryItem.Table);
                    }
                }
            }
        } else {
            MappingSpec table = node.Rn();
            bool supported = IsKnown(table) || CheckTable(table, scope);
            if (!(supported)){
                scope.SetState(ResultCode.PartiallySupported);
                scope.AddClauseItem(table, QueryItem.Table);
            }
        }
        ColumnCollection<Binding> joins = node.wT();
        if (joins != null){
            using (ListEnumerator<Binding> joinEnumerator = joins.N()){
                while (joinEnumerator.MoveNext()) {
                    Binding join = joinEnumerator.Current;
                    if (!IsKnown(join) && !CheckJoin(join, scope)){
                        // Join failures are the only failures here that raise the state to
                        // Unsupported. CheckCondition may already have set PartiallySupported, and
                        // SetState lets Unsupported override that.
                        scope.SetState(ResultCode.Unsupported);
                        scope.AddClauseItem(join, QueryItem.Join);
                    }
                }
            }
        }
        TableRef where = node.Ry();
        if (where != null){
            // The WHERE node itself is not stored. The marker NullMarker.T is filed under Where so
            // the clause is still flagged, and CheckCondition has already added any specific
            // comparisons.
            if (!CheckCondition(where, QueryItem.Where, scope)){
                scope.SetState(ResultCode.PartiallySupported);
                scope.AddClauseItem(NullMarker.T, QueryItem.Where);
            }
        }
        ColumnCollection<SchemaNode> groupBy = node.wV();
        if (groupBy != null){
            using (ListEnumerator<SchemaNode> groupEnumerator = groupBy.N()){
                while (groupEnumerator.MoveNext()) {
                    SchemaNode groupItem = groupEnumerator.Current;
                    if (!IsKnown(groupItem) && !CheckGroupItem(groupItem, scope)){
                        scope.SetState(ResultCode.PartiallySupported);
                        scope.AddClauseItem(groupItem, QueryItem.GroupBy);
                    }
                }
            }
        }
        ColumnCollection<OrderItem> orderBy = node.RH();
        if (orderBy != null){
            using (ListEnumerator<OrderItem> orderEnumerator = orderBy.N()){
                while (orderEnumerator.MoveNext()) {
                    OrderItem orderItem = orderEnumerator.Current;
                    if (!IsKnown(orderItem) && !CheckOrderItem(orderItem, scope)){
                        scope.SetState(ResultCode.PartiallySupported);
                        scope.AddClauseItem(orderItem, QueryItem.OrderBy);
                    }
                }
            }
        }
        bool hasHaving = node is SelectStatement2 && ((SelectStatement2)node).q() != null;
        if (hasHaving){
            // A failing HAVING only creates an empty Having clause entry; the offending nodes are
            // filed by CheckCondition.
            if (!CheckHaving(((SelectStatement2)node).q(), scope)){
                scope.SetState(ResultCode.PartiallySupported);
                scope.EnsureClause(QueryItem.Having);
            }
        }
    }

    /// <summary>
    /// Returns false for a reference that should not pass. Search-function calls always fail. An
    /// aggregate fails when a computed-column argument's table mapping contains restricted type
    /// code 16 or 23 among its F(0) to F(j()-1) values, or when a nested reference argument fails.
    /// An exists predicate under a ColumnReference defers to its subquery, and a NamedExpression
    /// fails only when its column is found with a restricted size code. Everything else passes.
    /// </summary>
    private bool CheckReference(NamedReference reference, TranslationScope scope) {
        if (reference is RoutineReference){
            RoutineReference routine = (RoutineReference)reference;
            if (IsAggregate(routine)){
                ColumnCollection<SchemaNode> arguments = routine.GetArguments();
                using (ListEnumerator<SchemaNode> argumentEnumerator = arguments.N()){
                    while (argumentEnumerator.MoveNext()) {
                        SchemaNode argument = argumentEnumerator.Current;
                        if (argument is ComputedColumn){
                            MappingSpec table = ((ComputedColumn)argument).Rw();
                            if (table == null){
                                // A computed column without its own table falls back to the table
                                // of the node currently being analyzed.
                                table = scope.GetState().Rn();
                            }
                            ColumnMapping mapping = GetColumnMapping(table, scope.GetState());
                            if (mapping != null){
                                for (int index = 0; index < mapping.j(); index++){
                                    if (IsRestrictedType(mapping.F(index))){
                                        return false;
                                    }
                                }
                            }
                        } else if (argument is NamedReference){
                            // The nested reference's result is returned immediately, so arguments
                            // after it are not examined.
                            bool nested = CheckReference((NamedReference)argument, scope);
                            return nested;
                        }
                    }
                }
            } else if (IsSearchFunction(routine)){
                return false;
            }
        } else if (reference is ExistsPredicate){
            SchemaNode parent = reference.GetParentNode();
            if (parent is ColumnReference){
                ColumnReference column = (ColumnReference)parent;
                bool supported = CheckSubquery(column.i(), reference, scope);
                return supported;
            }
        } else if (reference is NamedExpression){
            ColumnDescriptor descriptor = FindColumn(reference, scope.GetState());
            // A column that cannot be resolved, for example because no connection is set, counts
            // as supported.
            bool supported = descriptor == null || !(IsRestrictedType(descriptor.GetColumnSize()));
            return supported;
        }
        return true;
    }

    private bool CheckSelectColumn(NamedReference column, TranslationScope scope) {
        bool supported = column is NamedExpression;
        if (!(supported)){
            supported = CheckReference(column, scope);
        } else {
            supported = true;
        }

        return supported;
    }

    /// <summary>
    /// A null table passes. A derived table must pass its subquery check, and when o() is set, the
    /// condition taken from q().Y() is checked under the Join key.
    /// </summary>
    private bool CheckTable(MappingSpec table, TranslationScope scope) {
        if (table != null){
            if (table.k() != null){
                SourceItem subquery = table.k();
                if (!CheckSubquery(subquery, table, scope)){
                    return false;
                }
            }
            if (table.o() != null){
                Binding join = table.q();
                TableRef condition = join.Y();
                bool supported = CheckCondition(condition, QueryItem.Join, scope);
                return supported;
            }
        }
        return true;
    }

    private bool CheckJoin(Binding join, TranslationScope scope) {
        bool supported;
        if (join != null){
            TableRef condition = join.Y();
            supported = CheckCondition(condition, QueryItem.Join, scope);
        } else {
            supported = true;
        }
        return supported;
    }

    /// <summary>
    /// Returns true when the condition passes. AND/OR nodes evaluate both sides, with no
    /// short-circuit, so every failing leaf is recorded. For a NOT, the whole negation node is
    /// recorded when anything beneath it fails. Unrecognized condition types pass.
    /// </summary>
    private bool CheckCondition(SchemaNode condition, QueryItem key, TranslationScope scope) {
        if (condition is LogicalExpression){
            LogicalExpression logical = (LogicalExpression)condition;
            bool left = CheckCondition(logical.o(), key, scope);
            bool right = CheckCondition(logical.s(), key, scope);
            // Both sides have already run, so a failing left side still lets the right side record
            // its items.
            bool both = left ? right : false;
            return both;
        }
        if (condition is NotNode){
            NotNode negation = (NotNode)condition;
            if (CollectNegated(negation.A(), key, scope)){
                scope.SetState(ResultCode.PartiallySupported);
                scope.AddClauseItem(negation, key);
                return false;
            }
            return true;
        }
        if (condition is ColumnOperand){
            ColumnOperand operand = (ColumnOperand)condition;
            if (!CheckSubquery(operand.x(), operand, scope)){
                scope.SetState(ResultCode.PartiallySupported);
                scope.AddClauseItem(operand, key);
                return false;
            }
            return true;
        }
        if (condition is JoinSource){
            JoinSource source = (JoinSource)condition;
            if (IsUnsupportedJoin(source, scope)){
                scope.SetState(ResultCode.PartiallySupported);
                scope.AddClauseItem(source.q(), key);
                return false;
            }
            return true;
        }
        if (condition is ComparisonExpression){
            ComparisonExpression comparison = (ComparisonExpression)condition;
            bool left = CheckOperand(comparison.D(), scope);
            bool right = CheckOperand(comparison.L(), scope);
            if (left && right){
                return true;
            }
            scope.SetState(ResultCode.PartiallySupported);
            // Outside WHERE the failed comparison is always recorded. Inside WHERE only Like, In
            // and IsNull comparisons are stored; any other operator stores the marker NullMarker.T
            // instead.
            if (key != QueryItem.Where){
                scope.AddClauseItem(comparison, key);
            } else {
                ComparisonOp op = comparison.W();
                switch (op) {
                case ComparisonOp.Like:
                case ComparisonOp.In:
                case ComparisonOp.IsNull:
                    scope.AddClauseItem(comparison, key);
                    break;
                default:
                    scope.AddClauseItem(NullMarker.T, key);
                    break;
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Operands that are neither references nor column subqueries, such as literals, always pass.
    /// </summary>
    private bool CheckOperand(SchemaNode operand, TranslationScope scope) {
        bool supported;
        if (operand is NamedReference){
            supported = CheckReference((NamedReference)operand, scope);
        } else if (operand is ColumnReference){
            ColumnReference column = (ColumnReference)operand;
            supported = CheckSubquery(column.i(), column, scope);
        } else {
            supported = true;
        }
        return supported;
    }

    /// <summary>
    /// Mirrors CheckCondition with the meaning inverted: it returns true when something under a NOT
    /// fails. It files items but never sets the state, which the calling NotNode branch does. An
    /// unrecognized node type returns true, so NOT over an unknown expression is always flagged.
    /// </summary>
    private bool CollectNegated(SchemaNode condition, QueryItem key, TranslationScope scope) {
        if (condition is LogicalExpression){
            LogicalExpression logical = (LogicalExpression)condition;
            bool left = CollectNegated(logical.o(), key, scope);
            bool right = CollectNegated(logical.s(), key, scope);
            // Both sides are evaluated before combining, so each failing branch gets recorded.
            bool either = left ? true : right;
            return either;
        }
        if (condition is NotNode){
            bool nested = CollectNegated(((NotNode)condition).A(), key, scope);
            return nested;
        }
        if (condition is ColumnOperand){
            ColumnOperand operand = (ColumnOperand)condition;
            if (!CheckSubquery(operand.x(), operand, scope)){
                scope.AddClauseItem(operand, key);
                return true;
            }
            return false;
        }
        if (condition is JoinSource){
            JoinSource source = (JoinSource)condition;
            if (IsUnsupportedJoin(source, scope)){
                scope.AddClauseItem(source.q(), key);
                return true;
            }
            return false;
        }
        if (condition is ComparisonExpression){
            ComparisonExpression comparison = (ComparisonExpression)condition;
            bool left = CheckOperand(comparison.D(), scope);
            bool right = CheckOperand(comparison.L(), scope);
            if (left && right){
                return false;
            }
            scope.AddClauseItem(comparison, key);
            return true;
        }
        return true;
    }

    /// <summary>
    /// A join source is unsupported if its target reference fails, if any select column of its node
    /// fails, or if its subquery fails. Because of the short-circuit OR, the subquery is analyzed
    /// and merged only when the first two checks pass.
    /// </summary>
    private bool IsUnsupportedJoin(JoinSource source, TranslationScope scope) {
        SourceItem node = source.q();
        SchemaNode target = source.D();
        bool unsupported = (target is NamedReference && !(CheckReference((NamedReference)target, scope))) || HasUnsupportedColumns(node);
        bool result = unsupported || !(CheckSubquery(node, node, scope));

        return result;
    }

    /// <summary>
    /// Checks the node's select columns in a throwaway scope, so nothing found here is recorded in
    /// the caller's scope; only the boolean is used. Stops at the first failing column, and returns
    /// false when there is no connection or no node.
    /// </summary>
    private bool HasUnsupportedColumns(SourceItem node) {
        bool canCheck = connection != null && node != null;
        if (canCheck){
            TranslationScope scope = new TranslationScope();
            scope.SetCurrentNode(node);
            columnCache.r(null);
            try{
                using (ListEnumerator<NamedReference> columns = node.Rg().N()){
                    while (columns.MoveNext()) {
                        NamedReference column = columns.Current;
                        bool supported = CheckReference(column, scope);
                        if (!(supported)){
                            return true;
                        }
                    }
                }
            }
            finally{
                columnCache.E();
            }
        }
        return false;
    }

    private bool CheckHaving(TableRef condition, TranslationScope scope) {
        if (condition != null){
            if (!CheckCondition(condition, QueryItem.Having, scope)){
                return false;
            }
        }
        return true;
    }

    private bool CheckOrderItem(OrderItem item, TranslationScope scope) {
        if (item != null){
            SchemaNode expression = item.C();
            if (expression is NamedReference){
                if (!CheckReference((NamedReference)expression, scope)){
                    return false;
                }
            }
        }
        return true;
    }

    private bool CheckGroupItem(SchemaNode item, TranslationScope scope) {
        if (item != null){
            if (item is NamedReference){
                if (!CheckReference((NamedReference)item, scope)){
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Looks up a table's mapping by the lower-cased value of the table's F(). The column table is
    /// loaded through the connection's lO only when F() returns null. A null table means the node's
    /// own Rn() table.
    /// </summary>
    private ColumnMapping GetColumnMapping(MappingSpec table, SourceItem node) {
        if (connection == null){
            return null;
        }
        LookupTable<string, ColumnMapping> columns = columnCache.F();
        if (columns == null){
            columns = connection.lO(node);
            columnCache.E();
            columnCache.r(columns);
        }
        if (table == null){
            table = node.Rn();
        }
        if (columns.ContainsKey(table.F().ToLower())){
            ColumnMapping mapping = columns.t(table.F().ToLower());
            return mapping;
        }
        return null;
    }

    /// <summary>
    /// Resolves a reference to a column descriptor in its owner table, or in the node's Rn() table
    /// when there is no owner. Returns null when there is no connection or the table has no
    /// mapping.
    /// </summary>
    private ColumnDescriptor FindColumn(NamedReference reference, SourceItem node) {
        if (connection == null){
            return null;
        }
        LookupTable<string, ColumnMapping> columns = columnCache.F();
        if (columns == null){
            columns = connection.lO(node);
            columnCache.E();
            columnCache.r(columns);
        }
        ColumnDescriptor descriptor = null;
        MappingSpec table = reference.GetOwner();
        if (table == null){
            table = node.Rn();
        }
        if (columns.ContainsKey(table.F().ToLower())){
            ColumnMapping mapping = columns.t(table.F().ToLower());
            descriptor = mapping.B(reference.GetName());
        }
        return descriptor;
    }

    /// <summary>
    /// Matches the reference name against aggregateFunctions using StringUtil.nk; a null reference
    /// is never an aggregate.
    /// </summary>
    private bool IsAggregate(NamedReference reference) {
        if (reference != null){
            string name = reference.GetName();
            String[] names = aggregateFunctions;
            for (int index = 0; index < names.Length; index++) {
                if (StringUtil.nk(name, names[index])){
                    return true;
                }
            }
        }
        return false;
    }

    private bool IsSearchFunction(NamedReference reference) {
        if (reference != null){
            string name = reference.GetName();
            String[] names = searchFunctions;
            for (int index = 0; index < names.Length; index++) {
                if (StringUtil.nk(name, names[index])){
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only the type codes 16 and 23 count as restricted.
    /// </summary>
    private bool IsRestrictedType(int dataType) {
        bool restricted = dataType == 16 || dataType == 23;
        return restricted;
    }

    /// <summary>
    /// A subquery whose node or owner was already reported by the inner result passes without
    /// analysis. Otherwise it is analyzed in its own scope, everything it found is merged into the
    /// caller's scope, and it passes only if that scope stayed Supported.
    /// </summary>
    private bool CheckSubquery(SourceItem node, object owner, TranslationScope scope) {
        bool unknown = !(IsKnown(node)) && !(IsKnown(owner));
        if (!(unknown)){
            bool known = true;
            return known;
        }
        TranslationScope nested = Analyze(node);
        scope.MergeFrom(nested);
        bool supported = nested.GetSource();
        return supported;
    }

    private bool IsKnown(object item) {
        // Null items and a missing set both count as unknown, so before knownItems is built
        // nothing is skipped.
        bool known = item != null && knownItems != null && knownItems.Contains(item);
        return known;
    }

    /// <summary>
    /// Gathers the non-null objects from both the flat item list and every clause list of a result.
    /// A null context yields an empty set.
    /// </summary>
    private System.Collections.Generic.HashSet<object> CollectItems(EvaluationContext context) {
        System.Collections.Generic.HashSet<object> result = new System.Collections.Generic.HashSet<object>();
        if (context == null){
            return result;
        }
        ValueList<object> items = context.GetItems();
        if (items != null){
            using (Enumerator2<object> itemEnumerator = items.M()){
                while (itemEnumerator.MoveNext()) {
                    object item = itemEnumerator.Current;
                    if (item != null){
                        result.Add(item);
                    }
                }
            }
        }
        LookupTable<QueryItem, ValueList<object>> clauses = context.GetClauses();
        if (clauses != null){
            IStreamSource keys = clauses.Jn();
            while (keys.cb()) {
                QueryItem key = (QueryItem)keys.cI();
                ValueList<object> clauseItems = clauses.t(key);
                if (clauseItems != null){
                    using (Enumerator2<object> itemEnumerator = clauseItems.M()){
                        while (itemEnumerator.MoveNext()) {
                            object item = itemEnumerator.Current;
                            if (item != null){
                                result.Add(item);
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Holds the routine names matched by IsAggregate and IsSearchFunction.
    /// </summary>
    static QueryTranslator() {
        string[] names = new string[]{"COUNT", 
        "COUNT_BIG", 
        "COUNT_DISTINCT", 
        "CASE"};
        aggregateFunctions = names;
        names = new string[]{"CHARINDEX", 
        "CONTAINS", 
        "ENDSWITH", 
        "INDEXOF", 
        "POSITION", 
        "STARTSWITH"};
        searchFunctions = names;
    }

    /// <summary>
    /// Working result for one Analyze run, tied to the node being visited. Note that GetState here
    /// hides the base method and returns the current node, and GetSource returns a bool. Code that
    /// needs the ResultCode therefore calls base.GetState() or casts to TranslationResult first.
    /// </summary>
    private sealed class TranslationScope : TranslationResult
    {

        private SourceItem currentNode;

        /// <summary>
        /// Every scope starts Supported and only becomes worse through SetState.
        /// </summary>
        public TranslationScope() : base(ResultCode.Supported) {
        }

        public SourceItem GetState() {
            SourceItem node = currentNode;
            return node;
        }

        public void SetCurrentNode(SourceItem node) {
            currentNode = node;
        }

        public bool GetSource() {
            bool supported = (base.GetState()) == ResultCode.Supported;
            return supported;
        }

        /// <summary>
        /// Creates the clause table on first use and registers an empty list for the key. An
        /// existing list is left untouched.
        /// </summary>
        public void EnsureClause(QueryItem key) {
            LookupTable<QueryItem, ValueList<object>> clauses = GetClauses();
            if (clauses == null){
                clauses = new LookupTable<QueryItem, ValueList<object>>();
                SetClauses(clauses);
            }
            if (!clauses.ContainsKey(key)){
                clauses.j(key, new ValueList<object>());
            }
        }

        /// <summary>
        /// The key is registered even for a null item, so a clause can be flagged with no items. An
        /// item that is new to this clause is also added to the flat item list, which drops
        /// duplicates.
        /// </summary>
        public void AddClauseItem(object item, QueryItem key) {
            EnsureClause(key);
            if (item == null){
                return;
            }
            ValueList<object> items = GetClauses().t(key);
            if (!items.Contains(item)){
                items.Add(item);
                AddItem(item);
            }
        }

        public void AddItem(object item) {
            ValueList<object> items = GetItems();
            if (items == null){
                items = new ValueList<object>();
                SetItems(items);
            }
            if (!items.Contains(item)){
                items.Add(item);
            }
        }

        /// <summary>
        /// Adopts the other scope's state only when it is not Supported, and SetState keeps the
        /// worse of the two. It then copies the flat items and clause lists, going through
        /// EnsureClause and AddClauseItem so that duplicates are skipped and empty clause keys
        /// carry over.
        /// </summary>
        public void MergeFrom(QueryTranslator.TranslationScope other) {
            bool supported = (((TranslationResult)other).GetState()) == ResultCode.Supported;
            if (!(supported)){
                SetState(((TranslationResult)other).GetState());
            }
            ValueList<object> items = other.GetItems();
            if (items != null){
                using (Enumerator2<object> itemEnumerator = items.M()){
                    while (itemEnumerator.MoveNext()) {
                        object item = itemEnumerator.Current;
                        AddItem(item);
                    }
                }
            }
            LookupTable<QueryItem, ValueList<object>> clauses = other.GetClauses();
            if (clauses == null){
                return;
            }
            IStreamSource keys = clauses.Jn();
            while (keys.cb()) {
                QueryItem key = (QueryItem)keys.cI();
                ValueList<object> clauseItems = clauses.t(key);
                EnsureClause(key);
                if (clauseItems != null){
                    using (Enumerator2<object> itemEnumerator = clauseItems.M()){
                        while (itemEnumerator.MoveNext()) {
                            object item = itemEnumerator.Current;
                            AddClauseItem(item, key);
                        }
                    }
                }
            }
        }
    }
}
/// <summary>
/// Plain result holder: a severity state, a flat item list, items grouped by clause key, and a
/// property table. Every collection stays null until it is set.
/// </summary>
internal class TranslationResult : EvaluationContext
{
    private LookupTable<object, object> properties;

    private LookupTable<QueryItem, ValueList<object>> clauses;

    private ValueList<object> items;

    private ResultCode state;

    public TranslationResult(ResultCode initialState) {
        state = initialState;
    }

    /// <summary>
    /// Severity only rises. PartiallySupported is ignored once the state is Unsupported, and
    /// Supported is ignored once it is PartiallySupported or Unsupported. Any other code,
    /// Unsupported included, is always stored. For example, Partial then Supported leaves Partial,
    /// while Partial then Unsupported gives Unsupported.
    /// </summary>
    public void SetState(ResultCode newState) {
        if (newState == ResultCode.PartiallySupported){
            if (state == ResultCode.Unsupported){
                return;
            }
        } else if (newState == ResultCode.Supported){
            if (state == ResultCode.Unsupported || state == ResultCode.PartiallySupported){
                return;
            }
        }
        state = newState;
    }

    public void SetItems(ValueList<object> value) {
        items = value;
    }

    public void SetClauses(LookupTable<QueryItem, ValueList<object>> value) {
        clauses = value;
    }

    public void SetProperties(LookupTable<object, object> value) {
        properties = value;
    }

    public ResultCode GetState() {
        ResultCode current = state;
        return current;
    }

    /// <summary>
    /// Always returns null; this result keeps no options.
    /// </summary>
    public IOptions GetSource() {
        IOptions source = null;
        return source;
    }

    public ValueList<object> GetItems() {
        ValueList<object> current = items;
        return current;
    }

    public LookupTable<QueryItem, ValueList<object>> GetClauses() {
        LookupTable<QueryItem, ValueList<object>> current = clauses;
        return current;
    }

    public LookupTable<object, object> GetProperties() {
        LookupTable<object, object> current = properties;
        return current;
    }
}
/// <summary>
/// Static bit tests on an integer flag word. For example, flags 10 (binary 1010) gives true for
/// HasFlagTwo and HasFlagEight and false for HasFlagFour and HasFlagSixteen.
/// </summary>
internal class FlagTests{
    public static bool HasFlagTwo(int flags) {
        bool set = (flags & 2) > 0;
        return set;
    }


    public static bool HasFlagEight(int flags) {
        bool set = (flags & 8) > 0;
        return set;
    }


    public static bool HasFlagFour(int flags) {
        bool set = (flags & 4) > 0;
        return set;
    }


    public static bool HasFlagSixteen(int flags) {
        bool set = (flags & 16) > 0;
        return set;
    }

}
/// <summary>
/// Type with no members.
/// </summary>
internal class EmptyOptions{
}
/// <summary>
/// Base whose virtual lookups return null until a subclass overrides them.
/// </summary>
internal class NamedNode{
    public virtual object[] GetParameters() {
        object[] parameters = null;
        return parameters;
    }

    public virtual NamedNode GetNamedChild(String name) {
        NamedNode child = null;
        return child;
    }
}
/// <summary>
/// Option holder with public fields: Enabled is on by default and every other flag is off.
/// </summary>
internal sealed class SqlDialectOptions{
    public bool Enabled = true;

    public bool Hidden = false;

    public bool Negated = false;

    public bool Trimmed = false;

    public bool Distinct = false;
    public bool Ordered = false;

    public bool Strict = false;

    public SqlDialectOptions(){
    }

}
/// <summary>
/// Like SqlDialectOptions, but with Visible instead of Hidden, on by default, and without Ordered
/// or Strict.
/// </summary>
internal sealed class SqlDialectBasicOptions{
    public bool Enabled = true;

    public bool Visible = true;

    public bool Negated = false;

    public bool Trimmed = false;

    public bool Distinct = false;
    public SqlDialectBasicOptions(){
    }

}
/// <summary>
/// Carries the full flag set of SqlDialectOptions, but with Visible on by default in place of
/// Hidden.
/// </summary>
internal sealed class SqlDialectExtendedOptions{
    public bool Enabled = true;

    public bool Visible = true;

    public bool Negated = false;

    public bool Trimmed = false;

    public bool Distinct = false;

    public bool Ordered = false;
    public bool Strict = false;

    public SqlDialectExtendedOptions(){
    }

}
/// <summary>
/// Same fields and defaults as SqlDialectBasicOptions.
/// </summary>
internal sealed class SqlDialectLimitedOptions{
    public bool Enabled = true;

    public bool Visible = true;

    public bool Negated = false;

    public bool Trimmed = false;

    public bool Distinct = false;
    public SqlDialectLimitedOptions(){
    }

}
/// <summary>
/// Primary and Secondary default to on; Nullable and Unique default to off.
/// </summary>
internal sealed class SqlFunctionOptions{
    public bool Primary = true;

    public bool Secondary = true;

    public bool Nullable = false;
    public bool Unique = false;

    public SqlFunctionOptions(){
    }

}
/// <summary>
/// SqlFunctionOptions plus an Indexed flag, off by default.
/// </summary>
internal sealed class SqlFunctionExtendedOptions{
    public bool Primary = true;

    public bool Secondary = true;

    public bool Nullable = false;

    public bool Unique = false;
    public bool Indexed = false;

    public SqlFunctionExtendedOptions(){
    }
}
}
