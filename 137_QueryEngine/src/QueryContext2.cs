/*
 * Implements parts of a query executor. QueryContext2 wraps a result cursor: it sends position and
 * end-of-data calls to that cursor, and keeps its own request, resolved parameters, per-table
 * LIMIT table and name bindings, falling back along the chain of wrapped ExecutableCommand sources
 * for lookups and bindings. The sub-query operands (SubQueryBase, CorrelatedSubQuery,
 * ScalarSubQuery) build a command for a nested GroupingNode, open a stream through a BuildContext,
 * check and convert the reader, and cache the value between rows only when nothing from the outer
 * row feeds them. CorrelationMatcher puts the current outer values into the rewritten sub-query
 * statement, so it can run without a correlating visitor. WindowClause hands ordering and
 * partitioning to a row set that its first Swap call creates, while the remaining classes supply
 * ordered maps, result rows, a de-duplicating row set and a case-insensitive string comparer.
 */
using QueryEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace QueryEngine
{
    /// <summary>
    /// Cursor wrapper that answers schema, name and position questions from the wrapped cursor, but
    /// holds its own request, parameters, flag, scope, key and bindings.
    /// </summary>
    internal sealed class QueryContext2 : ExecutableCommand, IResultCursor, IContextSource
    {
        /// <summary>
        /// Wrapped cursor, also the next link searched when a lookup or binding is not found
        /// locally.
        /// </summary>
        private IResultCursor source;
        private DbRequest request;
        private ExecutionContext parameters;
        /// <summary>
        /// Per-table attachment table; this may be the same object as an ancestor's table, found by
        /// FindLookup, so Attach can write into state that is shared up the chain.
        /// </summary>
        private SyncHashtable<object, SyncHashtable<string, object>> lookup;
        private TableInfo key;
        private bool flagged = false;
        /// <summary>
        /// Created on the first Bind; while it is null, every GetBinding call goes straight to the
        /// source chain.
        /// </summary>
        private SyncHashtable<string, CacheEntry> bindings;
        private ExpressionVisitor scope = null;
        /// <summary>
        /// When no parameters are passed, they are resolved once here from the innermost command in
        /// the chain, and they never change afterwards because SetRows ignores its argument.
        /// </summary>
        public QueryContext2(IResultCursor cursor, DbRequest request, ExecutionContext parameters, ExpressionVisitor scope)
        {
            this.source = cursor;
            this.request = request;
            this.scope = scope;
            if (parameters == null)
                parameters = ResolveParameters(cursor, request);
            this.parameters = parameters;
            this.lookup = FindLookup(cursor);
        }
        /// <summary>
        /// Walks the source chain while each link is an ExecutableCommand and returns the first
        /// non-null lookup table. For example, with chain A→B→C, where A has none and B has one,
        /// B's table is returned. The walk stops with null at the first link that is not a command.
        /// </summary>
        private static SyncHashtable<object, SyncHashtable<string, object>> FindLookup(IResultCursor cursor)
        {
            while (cursor is ExecutableCommand)
            {
                SyncHashtable<object, SyncHashtable<string, object>> found = ((ExecutableCommand)cursor).GetLookup();
                if (found != null)
                {
                    return found;
                }
                cursor = ((ExecutableCommand)cursor).GetSource();
            }
            return null;
        }
        /// <summary>
        /// Descends to the deepest ExecutableCommand whose own source is not a command and takes
        /// its rows as the base parameters. If the request's statement has a non-null Q(), a new
        /// context is built with one entry per value from Q(). Each entry keeps its own non-null
        /// value, or takes the value and type of the first base item whose name matches.
        /// </summary>
        private static ExecutionContext ResolveParameters(IResultCursor cursor, DbRequest request)
        {
            while (cursor is ExecutableCommand && ((ExecutableCommand)cursor).GetSource() is ExecutableCommand)
            {
                cursor = ((ExecutableCommand)cursor).GetSource();
            }
            ExecutionContext parameters = cursor.GetRows();
            DbObject statement = request.C().U();
            if (statement.Q() != null)
            {
                ExecutionContext resolved = new ExecutionContext();
                using (IExpressionEnumerator<BoolConstant> values = statement.Q().fr())
                {
                    while (values.MoveNext())
                    {
                        BoolConstant parameterValue = values.Current;
                        object value = parameterValue.d();
                        int type = parameterValue.W();
                        // Only values that are null are filled from the base parameters; a
                        // non-null value is kept even if a base item has the same name.
                        if (value == null)
                        {
                            using (IExpressionEnumerator<IParameterItem> items = parameters.fr())
                            {
                                while (items.MoveNext())
                                {
                                    IParameterItem item = items.Current;
                                    string itemName = item.Q();
                                    // A leading "@" is dropped from both names before comparing,
                                    // so "@id" and "id" match each other.
                                    if (itemName.StartsWith("@"))
                                    {
                                        itemName = itemName.Substring(1);
                                    }
                                    string valueName = parameterValue.S();
                                    if (valueName.StartsWith("@"))
                                    {
                                        valueName = valueName.Substring(1);
                                    }
                                    if (IdentifierUtil.NamesEqual(itemName, valueName))
                                    {
                                        value = item.j();
                                        type = item.A();
                                        // The first matching item wins; later items with the same
                                        // name are not looked at.
                                        break;
                                    }
                                }
                            }
                        }
                        // The new entry always keeps the statement's spelling of the name, with
                        // any "@". If nothing matched, it keeps the original null value and the
                        // statement's type.
                        IParameterItem parameter = new IParameterItem(parameterValue.S(), type, value);
                        resolved.Add(parameter);
                    }
                }
                parameters = resolved;
            }
            return parameters;
        }
        public SyncHashtable<object, SyncHashtable<string, object>> GetLookup()
        {
            return lookup;
        }
        /// <summary>
        /// Stores limit under the "LIMIT" key for table. A null table or limit is ignored, and a
        /// second call for the same table replaces the earlier limit.
        /// </summary>
        public void Attach(TableInfo table, Expr limit)
        {
            if (table == null || limit == null)
            {
                return;
            }
            // Created here only when no table was inherited; otherwise the inherited table is
            // written into.
            if (lookup == null)
                lookup = new SyncHashtable<object, SyncHashtable<string, object>>();
            SyncHashtable<string, object> entries;
            if (lookup.ContainsKey(table))
                entries = lookup.Get(table);
            else
            {
                entries = new SyncHashtable<string, object>();
                lookup.Put(table, entries);
            }
            entries.Put("LIMIT", limit);
        }
        /// <summary>
        /// Returns the LIMIT stored for table in this context's table, which may be an ancestor's,
        /// or null when none is stored.
        /// </summary>
        public Expr GetAttachment(TableInfo table)
        {
            if (lookup != null && lookup.ContainsKey(table))
            {
                SyncHashtable<string, object> entries = lookup.Get(table);
                if (entries.ContainsKey("LIMIT"))
                    return (Expr)entries.Get("LIMIT");
            }
            return null;
        }
        public IResultCursor GetSource()
        {
            return source;
        }
        public IResultSource GetSchema()
        {
            return source.GetSchema();
        }
        public string GetName()
        {
            return source.GetName();
        }
        public DbRequest GetTable()
        {
            return request;
        }
        public void SetTable(DbRequest value)
        {
            request = value;
        }
        public ExecutionContext GetRows()
        {
            return parameters;
        }
        /// <summary>
        /// Ignores its argument, so GetRows keeps returning the parameters fixed at construction.
        /// </summary>
        public void SetRows(ExecutionContext value)
        {
        }
        public void Reset()
        {
        }
        public void SetFlagged(bool value)
        {
            flagged = value;
        }
        public bool IsFlagged()
        {
            return flagged;
        }
        /// <summary>
        /// Position and end-of-data state live in the wrapped cursor only, so moving this context
        /// moves the source as well.
        /// </summary>
        public int GetPosition()
        {
            return source.GetPosition();
        }
        public void SetPosition(int position)
        {
            source.SetPosition(position);
        }
        public bool IsAtEnd()
        {
            return source.IsAtEnd();
        }
        public void SetAtEnd(bool value)
        {
            source.SetAtEnd(value);
        }
        public IResultCursor GetContext()
        {
            return source;
        }
        public void SetScope(ExpressionVisitor value)
        {
            this.scope = value;
        }
        public ExpressionVisitor GetScope()
        {
            return scope;
        }
        /// <summary>
        /// Counts as open once a scope has been supplied, either through the constructor or through
        /// SetScope, and closed when the scope is null.
        /// </summary>
        public bool IsOpen()
        {
            return this.scope != null;
        }
        public void SetKey(TableInfo value)
        {
            this.key = value;
        }
        public TableInfo GetKey()
        {
            return this.key;
        }
        /// <summary>
        /// Names are lowercased, so Bind("Total") and then Bind("TOTAL") keep only the second
        /// entry.
        /// </summary>
        public void Bind(string name, CacheEntry entry)
        {
            if (bindings == null)
                bindings = new SyncHashtable<string, CacheEntry>();
            bindings.Put(name.ToLower(), entry);
        }
        /// <summary>
        /// Continues the search through the source only when the source is an ExecutableCommand;
        /// for a plain cursor it returns null.
        /// </summary>
        private CacheEntry FindInheritedBinding(string name)
        {
            CacheEntry entry = source is ExecutableCommand ? ((ExecutableCommand)source).GetBinding(name) : null;
            return entry;
        }
        /// <summary>
        /// A local binding shadows the chain. For example, after Bind("Total", e),
        /// GetBinding("TOTAL") lowercases to "total" and returns e; any name not bound here is
        /// asked of the source.
        /// </summary>
        public CacheEntry GetBinding(string name)
        {
            if (bindings == null)
            {
                return FindInheritedBinding(name);
            }
            else
            {
                name = name.ToLower();
                return bindings.ContainsKey(name) ? bindings.Get(name) : FindInheritedBinding(name);
            }
        }
    }
    /// <summary>
    /// Holds per-query settings: started, distinct, offset, label, order terms, enabled state and a
    /// maximum limit, along with defaults that only subclasses change through the protected
    /// setters.
    /// </summary>
    internal abstract class QueryOptions
    {
        private bool started = false;
        /// <summary>
        /// The base version returns null; DefaultQueryOptions overrides it to return a fresh
        /// instance with constructor defaults, not a copy of the current settings.
        /// </summary>
        public virtual QueryOptions Clone()
        {
            QueryOptions clone = null;
            return clone;
        }
        protected virtual void SetStarted(bool value)
        {
            this.started = value;
        }
        private bool distinct = false;
        private int offset = 0;
        private string label = null;
        /// <summary>
        /// Same as the four-argument form with a null label, so calling it also clears any earlier
        /// label.
        /// </summary>
        protected virtual void Configure(bool distinct, int offset, ItemList<JoinKind> orderTerms)
        {
            Configure(distinct, offset, orderTerms, null);
        }
        /// <summary>
        /// Offsets of zero or less become 0; for example, -5 is stored as 0. A null orderTerms
        /// keeps the current list, while a non-null one replaces it entirely.
        /// </summary>
        protected virtual void Configure(bool distinct, int offset, ItemList<JoinKind> orderTerms, string label)
        {
            this.distinct = distinct;
            this.offset = offset > 0 ? offset : 0;
            if (orderTerms != null)
                this.orderTerms = orderTerms;
            this.label = label;
        }
        private ItemList<JoinKind> orderTerms = new ItemList<JoinKind>();
        private bool enabled = true;
        protected virtual void SetEnabled(bool value)
        {
            enabled = value;
        }
        private bool readOnly = false;
        /// <summary>
        /// Single shared instance; changes made to it through subclass setters are seen by every
        /// user of Default.
        /// </summary>
        public static QueryOptions Default = new DefaultQueryOptions();
        public bool IsStarted()
        {
            return started;
        }
        public bool IsDistinct()
        {
            return distinct;
        }
        public int GetOffset()
        {
            return offset;
        }
        public string GetLabel()
        {
            return label;
        }
        public ItemList<JoinKind> GetOrderTerms()
        {
            return orderTerms;
        }
        /// <summary>
        /// Ceiling on result size; 150000 is both the default and the exclusive upper bound
        /// accepted by SetMaxLimit.
        /// </summary>
        private int maxLimit = 150000;
        /// <summary>
        /// Accepts only values from 1 through 149999. For example, 0, -1, 150000 or 200000 are
        /// ignored and leave the current maximum in place.
        /// </summary>
        public void SetMaxLimit(int value)
        {
            if (value > 0 && value < 150000)
            {
                maxLimit = value;
            }
        }
        public int GetMaxLimit()
        {
            return maxLimit;
        }
        private int pageSize = 10;
        private bool cached = false;
        private bool tracked = false;
        /// <summary>
        /// Order terms start with JoinKind.W followed by JoinKind.M, and stay that way unless
        /// Configure is given a non-null list.
        /// </summary>
        public QueryOptions()
        {
            orderTerms.Add(JoinKind.W);
            orderTerms.Add(JoinKind.M);
        }
        public bool IsEnabled()
        {
            return enabled;
        }
        public bool IsReadOnly()
        {
            return readOnly;
        }
        public int GetPageSize()
        {
            return pageSize;
        }
        public bool IsCached()
        {
            return cached;
        }
        public bool IsTracked()
        {
            return tracked;
        }
    }
    internal sealed class DefaultQueryOptions : QueryOptions
    {
        public override QueryOptions Clone()
        {
            QueryOptions clone = new DefaultQueryOptions();
            return clone;
        }
    }
    /// <summary>
    /// Operand tied to one shared TableInfo built from OperandBase.ConstantMarker rather than to a
    /// real table.
    /// </summary>
    internal class TableRef : ColumnOperand
    {
        private static TableInfo constantTable = new TableInfo(OperandBase.ConstantMarker);
        /// <summary>
        /// Uses name as both the operand name and its alias.
        /// </summary>
        internal TableRef(BoolConstant value, IExpression parent, string name) : this((Expr)value, parent, name, name)
        {
        }
        protected TableRef(Expr expression, IExpression parent, string name, string alias) : base(expression, expression, name, constantTable, alias, OperandBase.ConstantMarker, parent)
        {
        }
        protected TableRef(TableRef other) : base(other)
        {
        }
        /// <summary>
        /// Copies go through the protected copy constructor, so a copy keeps the same base state.
        /// </summary>
        protected override OperandBase CreateCopy()
        {
            OperandBase copy = new TableRef(this);
            return copy;
        }
    }
    /// <summary>
    /// Base operand for a nested query. Evaluation builds a command from the GroupingNode, opens a
    /// stream, checks the reader with HasResult, converts it with BuildResult and caches the value
    /// in cachedValue.
    /// </summary>
    internal abstract class SubQueryBase : TableRef
    {
        private string name;
        /// <summary>
        /// Last evaluated value. It is set only after a successful read, so a failed evaluation
        /// leaves it empty and the next call runs the query again.
        /// </summary>
        private IValueNode cachedValue;
        private BuildContext buildContext;
        private IQueryContext queryContext;
        private bool cacheable;
        private bool hasChildren;
        private GroupingNode query;
        protected abstract OperandBase CreateClone(GroupingNode query, string name, IExpression parent, bool hasChildren, BuildContext buildContext, IQueryContext queryContext);
        /// <summary>
        /// Climbs from the given context's parent through GetInnerSource to the nearest
        /// BuildContext and runs sub-queries there. If none is found, or the walk throws, the given
        /// buildContext is used.
        /// </summary>
        internal SubQueryBase(GroupingNode query, string name, IExpression parent, bool hasChildren, bool cacheable, BuildContext buildContext, IQueryContext queryContext) : base((Expr)query, parent, name, name)
        {
            this.query = query;
            IExecutionSource source = buildContext.GetParent();
            try
            {
                while (source != null && !(source is BuildContext))
                {
                    source = source.GetInnerSource();
                }
            }
            catch (Exception)
            {
                source = null;
            }
            this.buildContext = source == null ? buildContext : (BuildContext)source;
            this.queryContext = queryContext;
            this.name = name;
            this.cacheable = cacheable;
            this.hasChildren = hasChildren;
        }
        /// <summary>
        /// Describes the sub-query as one result column, using GetText() for two text fields and
        /// the operand name for two others, with the fixed numbers passed as shown.
        /// </summary>
        protected IColumnInfo CreateCursor(int ordinal, int dataType)
        {
            IColumnInfo column = new ColumnDefinition3(ordinal, "", "", GetText(), GetText(), name, name, dataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return column;
        }
        /// <summary>
        /// This default ignores dataType and always builds the column with type 16; subclasses can
        /// override it.
        /// </summary>
        protected virtual IColumnInfo OpenCursorOrDefault(int ordinal, int dataType)
        {
            IColumnInfo column = CreateCursor(ordinal, 16);
            return column;
        }
        /// <summary>
        /// Opens a session on the enclosing BuildContext for the query context's request, wrapping
        /// the statement in a CommandParameter and passing the visitor through.
        /// </summary>
        protected virtual ExecutableCommand ExecuteQuery(ColumnSet statement, ExpressionVisitor visitor)
        {
            ExecutableCommand command = buildContext.CreateSession(queryContext.GetRequest(), new CommandParameter(statement), null, visitor);
            return command;
        }
        protected IQueryContext GetContext()
        {
            return queryContext;
        }
        /// <summary>
        /// Always builds the command from query.M() with no visitor at this level; subclasses
        /// decide whether to use one in their ExecuteQuery.
        /// </summary>
        private ExecutableCommand BuildCommand()
        {
            try
            {
                return ExecuteQuery(query.M(), null);
            }
            catch (Exception)
            {
                throw;
            }
        }
        protected abstract bool HasResult(DataReader reader);
        protected abstract IValueNode BuildResult(DataReader reader);
        private bool ValidateResult(DataReader reader)
        {
            try
            {
                return HasResult(reader);
            }
            catch (Exception)
            {
                throw;
            }
        }
        private IValueNode ReadResult(DataReader reader)
        {
            try
            {
                return BuildResult(reader);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the cached value when there is one. Otherwise it builds and opens the command,
        /// rejects an invalid reader with the statement's SQL text in the message, and caches the
        /// converted result. The finally block closes the reader on success and on failure.
        /// </summary>
        protected IValueNode EvaluateSubQuery()
        {
            if (cachedValue != null)
                return cachedValue;
            DataReader reader = null;
            try
            {
                ExecutableCommand command = BuildCommand();
                DbObject statement = command.GetTable().C().U();
                // Tracing only writes the statement text when ExecutionModel.tracingEnabled is on;
                // it does not change evaluation.
                if (ExecutionModel.tracingEnabled)
                {
                    ExecutionModel.W("*** Executing correlated or scalar sub-query *** ->\n\t" + statement);
                }
                reader = buildContext.CreateStream(command, 0, false);
                if (!ValidateResult(reader))
                {
                    SqlDialect dialect = SqlDialect.U();
                    string sql = dialect.mt(statement);
                    throw new Exception("Sub-query result is wrong or not supported: " + sql);
                }
                cachedValue = ReadResult(reader);
                return cachedValue;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
        /// <summary>
        /// Reports -99 until the sub-query has been evaluated, and the cached value's size
        /// afterwards.
        /// </summary>
        public override int GetSize()
        {
            return cachedValue != null ? cachedValue.GetSize() : -99;
        }
        /// <summary>
        /// True when this operand was built with children, or when its parent reports children.
        /// </summary>
        public override bool HasChildren()
        {
            return (this.GetParent() != null && this.GetParent().HasChildren()) || hasChildren;
        }
        public override void Swap(ExpressionNode2 oldNode, ExpressionNode2 newNode)
        {
        }
        public override ItemList<ExpressionNode2> GetSiblings()
        {
            return null;
        }
        /// <summary>
        /// A sub-query counts as a root of its own: Swap does nothing and GetSiblings returns null.
        /// </summary>
        public override bool IsRoot()
        {
            return true;
        }
        /// <summary>
        /// Returns 0 only for another SubQueryBase whose content is the same reference. Any other
        /// case, including an exception, gives -1, so this never reports "greater".
        /// </summary>
        public override int CompareValue(IValueNode other, IQueryContext context)
        {
            try
            {
                return other is SubQueryBase && GetContent() == ((SubQueryBase)other).GetContent() ? 0 : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        public override void SetContext(IQueryContext context)
        {
        }
        /// <summary>
        /// A non-cacheable sub-query drops its cached value first, so it runs again for every row;
        /// a cacheable one runs once and reuses the value.
        /// </summary>
        public override IValueNode Resolve(IRow row)
        {
            if (!cacheable)
            {
                cachedValue = null;
            }
            return EvaluateSubQuery();
        }
        public override IValueNode Evaluate(IRow row)
        {
            return Resolve(row);
        }
        /// <summary>
        /// Builds a fresh operand through the subclass factory from the constructor inputs, so the
        /// copy starts without a cached value.
        /// </summary>
        protected override OperandBase CreateCopy()
        {
            return CreateClone(query, name, GetParent(), hasChildren, buildContext, queryContext);
        }
        /// <summary>
        /// Any exception from OpenCursorOrDefault is swallowed. Both that case and a null result
        /// fall back to CreateCursor with type 16, so a column is always returned.
        /// </summary>
        public override IColumnInfo GetRange(int ordinal, int dataType)
        {
            IColumnInfo column = null;
            try
            {
                column = OpenCursorOrDefault(ordinal, dataType);
            }
            catch (Exception)
            {
            }
            return column == null ? CreateCursor(ordinal, 16) : column;
        }
    }
    /// <summary>
    /// Sub-query linked to outer-row values through OperandWrapper objects held in its visitor. Its
    /// result says only whether the nested query returned rows.
    /// </summary>
    internal class CorrelatedSubQuery : SubQueryBase
    {
        /// <summary>
        /// Used only when there are no wrappers, so GetSiblings still has a non-empty list to
        /// return.
        /// </summary>
        private ItemList<ExpressionNode2> placeholders;
        private ExpressionVisitor visitor;
        /// <summary>
        /// Counts as cacheable only when it has no wrappers, since then nothing depends on the
        /// outer row. Each wrapper is replaced by this node in the wrapper's parent, and then gets
        /// this node as a child, which moves the wrapper below the sub-query in the tree.
        /// </summary>
        public CorrelatedSubQuery(ItemList<OperandWrapper> wrappers, GroupingNode query, string name, IExpression parent, bool hasChildren, BuildContext buildContext, IQueryContext queryContext) : base(query, name, parent, hasChildren, wrappers == null || wrappers.CountItems() == 0, buildContext, queryContext)
        {
            this.visitor = new ExpressionVisitor(wrappers);
            using (ColumnEnumerator<OperandWrapper> items = wrappers.CreateEnumerator())
            {
                while (items.MoveNext())
                {
                    OperandWrapper wrapper = items.Current;
                    IExpression wrapperParent = wrapper.GetParent();
                    if (wrapperParent != null)
                        wrapperParent.Swap(wrapper, this);
                    wrapper.AddChild(this);
                }
            }
            if (wrappers.CountItems() == 0)
            {
                placeholders = new ItemList<ExpressionNode2>();
                // Placeholder sibling built around a "dummy" aggregate and table; Swap can later
                // replace it.
                placeholders.Add(new QueryNode(new AggregateTerm("dummy", new NodeList<Expr>()), this, new TableInfo("dummy")));
            }
        }
        /// <summary>
        /// New list holding the same wrapper objects, used when cloning so the clone's visitor sees
        /// the same outer operands.
        /// </summary>
        protected ItemList<OperandWrapper> CopyRows()
        {
            ItemList<OperandWrapper> copy = new ItemList<OperandWrapper>();
            using (ColumnEnumerator<OperandWrapper> items = visitor.GetWrappers().CreateEnumerator())
            {
                while (items.MoveNext())
                {
                    copy.Add(items.Current);
                }
            }
            return copy;
        }
        /// <summary>
        /// Acts only when the replacement is a ColumnReference2. It forwards the swap to every
        /// wrapper and replaces the first placeholder that is oldNode, if any.
        /// </summary>
        public override void Swap(ExpressionNode2 oldNode, ExpressionNode2 newNode)
        {
            if (!(newNode is ColumnReference2))
                return;
            ItemList<OperandWrapper> wrappers = visitor.GetWrappers();
            for (int index = 0; index < wrappers.CountItems(); index++)
            {
                OperandWrapper wrapper = wrappers.GetAt(index);
                wrapper.Swap(oldNode, newNode);
            }
            if (placeholders != null)
            {
                for (int index = 0; index < placeholders.CountItems(); index++)
                {
                    if (oldNode == placeholders.GetAt(index))
                    {
                        placeholders.SetAt(index, newNode);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns a fresh list of the wrappers when there are any; otherwise it returns the
        /// placeholder list itself, not a copy.
        /// </summary>
        public override ItemList<ExpressionNode2> GetSiblings()
        {
            if (visitor.GetWrappers().CountItems() > 0)
            {
                ItemList<ExpressionNode2> siblings = new ItemList<ExpressionNode2>();
                using (ColumnEnumerator<OperandWrapper> items = visitor.GetWrappers().CreateEnumerator())
                {
                    while (items.MoveNext())
                    {
                        siblings.Add(items.Current);
                    }
                }
                return siblings;
            }
            else
            {
                return placeholders;
            }
        }
        protected override OperandBase CreateClone(GroupingNode query, string name, IExpression parent, bool hasChildren, BuildContext buildContext, IQueryContext queryContext)
        {
            OperandBase clone = new CorrelatedSubQuery(CopyRows(), query, name, parent, hasChildren, buildContext, queryContext);
            return clone;
        }
        public override bool IsLeaf()
        {
            return true;
        }
        /// <summary>
        /// Resolves every wrapper against the new context after the base call, which does nothing.
        /// </summary>
        public override void SetContext(IQueryContext context)
        {
            base.SetContext(context);
            visitor.ResolveAll(context);
        }
        /// <summary>
        /// Loads the current outer row into every wrapper before evaluating, so a non-cacheable
        /// sub-query reruns with that row's values.
        /// </summary>
        public override IValueNode Resolve(IRow row)
        {
            visitor.AssignFilterAll(row);
            IValueNode result = base.Resolve(row);
            return result;
        }
        /// <summary>
        /// With no wrappers, the statement runs as is with no visitor. Otherwise the matcher
        /// rewrites the result of statement.fq(). If every wrapper was matched, the rewritten
        /// statement runs with no visitor; if not, the original statement runs with this
        /// sub-query's visitor passed to the session.
        /// </summary>
        protected override ExecutableCommand ExecuteQuery(ColumnSet statement, ExpressionVisitor outerVisitor)
        {
            ExecutableCommand command;
            if (visitor == null || visitor.GetWrappers() == null || visitor.GetWrappers().CountItems() == 0)
                command = base.ExecuteQuery(statement, null);
            else
            {
                CorrelationMatcher matcher = new CorrelationMatcher(visitor);
                ColumnSet copy = (ColumnSet)statement.fq();
                matcher.VisitNode(new CommandParameter(copy));
                if (matcher.AllMatched())
                {
                    command = base.ExecuteQuery(copy, null);
                }
                else
                {
                    command = base.ExecuteQuery(statement, visitor);
                }
            }
            return command;
        }
        /// <summary>
        /// Any non-null reader is accepted; an empty result is valid here.
        /// </summary>
        protected override bool HasResult(DataReader reader)
        {
            return reader != null;
        }
        /// <summary>
        /// Maps "has rows" to MatchState.U and "no rows" to MatchState.E.
        /// </summary>
        protected override IValueNode BuildResult(DataReader reader)
        {
            IValueNode result = reader.HasRows() ? MatchState.U : MatchState.E;
            return result;
        }
    }
    /// <summary>
    /// Sub-query variant whose IsLeaf answer is set by the caller rather than fixed at true.
    /// </summary>
    internal sealed class ScalarSubQuery : CorrelatedSubQuery
    {
        private bool leaf;
        public ScalarSubQuery(bool leaf, ItemList<OperandWrapper> wrappers, GroupingNode query, string name, IExpression parent, bool hasChildren, BuildContext buildContext, IQueryContext queryContext) : base(wrappers, query, name, parent, hasChildren, buildContext, queryContext)
        {
            this.leaf = leaf;
        }
        /// <summary>
        /// Clones keep the same leaf flag and a new list of the same wrappers.
        /// </summary>
        protected override OperandBase CreateClone(GroupingNode query, string name, IExpression parent, bool hasChildren, BuildContext buildContext, IQueryContext queryContext)
        {
            OperandBase clone = new ScalarSubQuery(leaf, CopyRows(), query, name, parent, hasChildren, buildContext, queryContext);
            return clone;
        }
        protected override IValueNode BuildResult(DataReader reader)
        {
            IValueNode result = reader.HasRows() ? new IntegerConstant(reader.GetValue(0), reader.GetColumns()[0].mm(), GetContext().IsCancelled()) : RowFlags.x;
            if (reader.HasRows())
            {
                throw new Exception("Sub-query result cannot be a set of rows: " + SqlDialect.U().mj(GetContent()));
            }
            return result;
        }
        public override bool IsLeaf()
        {
            return leaf;
        }
    }
    /// <summary>
    /// Query-tree rewriter that replaces each column reference matching a correlated outer column
    /// with a constant of that column's current value. It records which wrappers were used.
    /// </summary>
    internal sealed class CorrelationMatcher : QueryTreeRewriter
    {
        private ItemList<OperandWrapper> wrappers;
        /// <summary>
        /// One slot per wrapper, in wrapper order; a slot is set to 1 once that wrapper has
        /// replaced at least one column.
        /// </summary>
        private int[] matched;
        public CorrelationMatcher(ExpressionVisitor visitor)
        {
            wrappers = visitor.GetWrappers();
            matched = new int[wrappers.CountItems()];
        }
        /// <summary>
        /// For an Expression with a non-null fv(), it tries the wrappers in order. The first
        /// wrapper whose wrapped Expression has equal fv().C() and n() names, compared by
        /// IdentifierUtil.NamesEqual, supplies a constant built from the size and value of
        /// wrapper.Resolve(null). Expressions that match no wrapper go to the base rewriter.
        /// </summary>
        protected override Expr Rewrite(Expr expression)
        {
            if (expression is Expression)
            {
                Expression column = (Expression)expression;
                if (column.fv() != null)
                {
                    for (int index = 0; index < wrappers.CountItems(); index++)
                    {
                        OperandWrapper wrapper = wrappers.GetAt(index);
                        Expr wrapped = wrapper.GetWrapped().GetContent();
                        if (wrapped is Expression)
                        {
                            Expression outerColumn = (Expression)wrapped;
                            // Wrapped expressions without fv() can never match, so they are
                            // skipped.
                            if (outerColumn.fv() == null)
                            {
                                continue;
                            }
                            string tableName = outerColumn.fv().C();
                            string columnName = outerColumn.n();
                            if (!IdentifierUtil.NamesEqual(tableName, column.fv().C()) || !IdentifierUtil.NamesEqual(columnName, column.n()))
                            {
                                continue;
                            }
                            IValueNode value = wrapper.Resolve(null);
                            BoolConstant constant = new BoolConstant(new MarkerStyle(value.GetSize(), value.GetValue(), null));
                            matched[index] = 1;
                            return constant;
                        }
                    }
                }
            }
            return base.Rewrite(expression);
        }
        /// <summary>
        /// True only when every wrapper matched at least once. For example, with two wrappers where
        /// only the first matched, the slots are [1,0] and the result is false. With zero wrappers
        /// it is true.
        /// </summary>
        public bool AllMatched()
        {
            for (int index = 0; index < matched.Length; index++)
            {
                if (matched[index] == 0)
                    return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Window or ordering node that holds its order and partition expressions as children but sends
    /// evaluation, ranges, siblings and paths to a row set. The row set is created on the first
    /// Swap call, so that call must come before SetContext, Evaluate, IsRoot, GetSiblings, GetPath
    /// or frame creation.
    /// </summary>
    internal sealed class WindowClause : ExpressionNode
    {
        private IJoinRowSet rowSet;
        private NodeList<OrderItem> orderItems;
        private bool partitioned;
        private SyncHashtable<IExpression, OrderItem> orderMap;
        /// <summary>
        /// The node name depends on two facts: with no parent, it is "ORDER BY" without a partition
        /// and "GROUP" with one; with a parent, it is "OVER(ORDER BY)" or "OVER(PARTITION BY)".
        /// </summary>
        public WindowClause(NodeList<Expr> partitionBy, NodeList<OrderItem> orderBy, IExpression parent) : base(parent == null ? (partitionBy == null ? "ORDER BY" : "GROUP") : (partitionBy == null ? "OVER(ORDER BY)" : "OVER(PARTITION BY)"), parent)
        {
            // Counts as partitioned only when partitionBy is non-null and its fv() is positive.
            partitioned = partitionBy != null && partitionBy.fv() > 0;
            // orderItems stays null unless orderBy has a positive fv(), and that null is what
            // makes IsVisible false.
            if (orderBy != null && orderBy.fv() > 0)
            {
                orderItems = new NodeList<OrderItem>();
                using (IExpressionEnumerator<OrderItem> items = orderBy.fr())
                {
                    while (items.MoveNext())
                    {
                        orderItems.Add(items.Current);
                    }
                }
            }
            // Order items are added as child objects before partition expressions, so order terms
            // come first in the child list.
            if (this.IsVisible())
            {
                using (IExpressionEnumerator<OrderItem> items = orderItems.fr())
                {
                    while (items.MoveNext())
                    {
                        this.AddObject(items.Current);
                    }
                }
            }
            if (partitioned)
            {
                using (IExpressionEnumerator<Expr> items = partitionBy.fr())
                {
                    while (items.MoveNext())
                    {
                        this.AddObject(items.Current);
                    }
                }
            }
        }
        public NodeList<OrderItem> GetOrderItems()
        {
            return orderItems;
        }
        public override ItemList<ExpressionNode2> GetSiblings()
        {
            return rowSet.GetSiblings();
        }
        protected override IColumnInfo CreateFrame(int ordinal, int dataType)
        {
            IColumnInfo column = rowSet.GetRange(ordinal, dataType);
            return column;
        }
        protected override IValueNode ComputeResult(IRow row)
        {
            IValueNode result = rowSet.Resolve(row);
            return result;
        }
        /// <summary>
        /// Creates the row set on first use, hands the swap to it, and moves any order item in
        /// orderMap from oldNode to newNode so later RemoveNode calls find it under the new node.
        /// </summary>
        public override void Swap(ExpressionNode2 oldNode, ExpressionNode2 newNode)
        {
            if (rowSet == null)
            {
                rowSet = IJoinRowSet.n(partitioned, this.GetName(), this, null, null);
            }
            rowSet.Swap(oldNode, newNode);
            if (oldNode != null && orderMap != null && orderMap.ContainsKey(oldNode))
            {
                OrderItem item = orderMap.Get(oldNode);
                orderMap.Remove(oldNode);
                orderMap.Put(newNode, item);
            }
        }
        /// <summary>
        /// Builds one direction and one null-ordering value per order item, in list order. A
        /// direction is -1 for SortDirection.M and 1 otherwise. The null-ordering value is 1 if I()
        /// is true and -1 if it is false, then multiplied by the direction. For example, M with I()
        /// true gives direction -1 and null-ordering -1; another direction with I() false gives 1
        /// and -1.
        /// </summary>
        public override void SetContext(IQueryContext context)
        {
            if (this.IsVisible())
            {
                int[] directions = new int[orderItems.fv()];
                int[] nullOrders = new int[orderItems.fv()];
                int index = 0;
                using (IExpressionEnumerator<OrderItem> items = orderItems.fr())
                {
                    while (items.MoveNext())
                    {
                        OrderItem item = items.Current;
                        directions[index] = item.x().Equals(SortDirection.M) ? -1 : 1;
                        nullOrders[index] = item.I() ? 1 : -1;
                        nullOrders[index] *= directions[index];
                        index++;
                    }
                }
                // Sort settings are pushed only when there are order items; the row set gets the
                // context either way.
                rowSet.H(directions, nullOrders);
            }
            rowSet.SetContext(context);
        }
        public override IValueNode Evaluate(IRow row)
        {
            IValueNode result = rowSet.S(row);
            return result;
        }
        public override bool IsRoot()
        {
            bool result = rowSet.IsRoot();
            return result;
        }
        /// <summary>
        /// Enabled when this node is partitioned or its parent is enabled.
        /// </summary>
        public override bool IsEnabled()
        {
            bool result = (this.GetParent() != null && this.GetParent().IsEnabled()) || partitioned;
            return result;
        }
        public override bool IsVisible()
        {
            return orderItems != null;
        }
        /// <summary>
        /// Checked when either the parent or the row set, if it exists yet, reports checked;
        /// IsFocused below uses the same rule.
        /// </summary>
        public override bool IsChecked()
        {
            bool result = (this.GetParent() != null && this.GetParent().IsChecked()) || (rowSet != null && rowSet.IsChecked());
            return result;
        }
        public override bool IsFocused()
        {
            bool result = (this.GetParent() != null && this.GetParent().IsFocused()) || (rowSet != null && rowSet.IsFocused());
            return result;
        }
        /// <summary>
        /// Before the first Swap there is no row set, so handlers passed here are dropped rather
        /// than stored.
        /// </summary>
        public override void SetHandlers(IVisitor3 handlers)
        {
            if (rowSet != null)
            {
                rowSet.fc(handlers);
            }
        }
        public override string GetTitle()
        {
            string title = null;
            return title;
        }
        public override string GetText()
        {
            string text = null;
            return text;
        }
        /// <summary>
        /// Level and weight are both int.MaxValue, and title and text are null.
        /// </summary>
        public override int GetLevel()
        {
            int level = int.MaxValue;
            return level;
        }
        public override int GetWeight()
        {
            int weight = int.MaxValue;
            return weight;
        }
        /// <summary>
        /// Finds the first row-set entry that is node or one of its ancestors and moves it to
        /// position 0. The climb stops at the first node without a parent, and that topmost node is
        /// never compared. For example, with chain node→P→R, where R has no parent, only node and P
        /// are checked. If nothing matches, the order stays as it is.
        /// </summary>
        internal void RemoveNodeFromChain(ExpressionNode2 node)
        {
            if (rowSet == null)
                return;
            for (int index = 0; index < rowSet.CountItems(); index++)
            {
                IValueNode current = rowSet.GetAt(index);
                for (IExpression ancestor = node; ancestor.GetParent() != null; ancestor = ancestor.GetParent())
                {
                    if (current == ancestor)
                    {
                        IValueNode moved = rowSet.GetAt(index);
                        rowSet.RemoveAt(index);
                        rowSet.InsertAt(0, moved);
                        return;
                    }
                }
            }
        }
        public override IExpression[] GetPath()
        {
            IExpression[] path = rowSet.GetPath();
            return path;
        }
        /// <summary>
        /// Acts only when order items exist and the node is in orderMap. It removes the node from
        /// the row set and its order item from the list, and when the last item goes it sets
        /// orderItems to null, which makes IsVisible false.
        /// </summary>
        public void RemoveNode(ExpressionNode2 node)
        {
            if (!this.IsVisible() || orderMap == null)
                return;
            if (!orderMap.ContainsKey(node))
                return;
            OrderItem item = orderMap.Get(node);
            rowSet.Remove(node);
            orderItems.Remove(item);
            if (orderItems.fv() == 0)
                orderItems = null;
            RemoveListener(item);
        }
        /// <summary>
        /// Keeps the caller's map by reference, so later changes made by either side are shared.
        /// </summary>
        public void SetOrderMap(SyncHashtable<IExpression, OrderItem> map)
        {
            this.orderMap = map;
        }
    }
    /// <summary>
    /// Sorted map whose key order comes from each key's own Compare under a query context; GetKeys
    /// and GetValues return the live key and value collections.
    /// </summary>
    internal class OrderedMap<TKey, TValue> : ComparableSortedMap<TKey, TValue>, IMultiMap<TKey, TValue> where TKey : IGroupKey
    {
        public sealed class KeyComparer : IComparer<TKey>
        {
            private IQueryContext context;
            public KeyComparer(IQueryContext context)
            {
                this.context = context;
            }
            /// <summary>
            /// Two null keys compare equal, and a null x sorts before any non-null y with
            /// int.MinValue + 1. A non-null x is always compared by x.Compare(y, context), even
            /// when y is null.
            /// </summary>
            public int Compare(TKey x, TKey y)
            {
                int result = x == null ? (y == null ? 0 : int.MinValue + 1) : x.Compare(y, context);
                return result;
            }
        }
        public OrderedMap(IQueryContext context) : base(new KeyComparer(context))
        {
        }
        public ICollection<TKey> GetKeys()
        {
            return Keys;
        }
        public ICollection<TValue> GetValues()
        {
            return Values;
        }
    }
    /// <summary>
    /// Ordered map that accepts null keys by storing them under one shared pseudonull key with hash
    /// code 0.
    /// </summary>
    internal class ExpressionValueMap : OrderedMap<IExpressionKey, IExpressionValue>, IVisitor3, IMultiMap<IExpressionKey, IExpressionValue>
    {
        static ExpressionKey pseudoNullKey = new PseudoNullKey();
        private sealed class PseudoNullKey : ExpressionKey
        {
            public PseudoNullKey() : base("pseudonull", null)
            {
            }
            public override int GetHashCode()
            {
                int hash = 0;
                return hash;
            }
        }
        public ExpressionValueMap(IQueryContext context) : base(context)
        {
        }
        /// <summary>
        /// Keeps the first value put for a key; a later Put with an existing key, including null,
        /// is ignored.
        /// </summary>
        public void Put(IExpressionKey key, IExpressionValue value)
        {
            if (key == null)
                key = pseudoNullKey;
            if (!ContainsKey(key))
                Add(key, value);
        }
        /// <summary>
        /// Returns null both for an absent key and for a key that is present with a null value.
        /// </summary>
        public IExpressionValue Get(IExpressionKey key)
        {
            if (key == null)
                key = pseudoNullKey;
            IExpressionValue value = !ContainsKey(key) ? null : GetValue22(key);
            return value;
        }
        /// <summary>
        /// A null list clears the whole map; otherwise only the listed keys are removed.
        /// </summary>
        public void RemoveKeys(ItemList<IExpressionKey> keys)
        {
            if (keys == null)
            {
                Clear();
            }
            else
            {
                using (ColumnEnumerator<IExpressionKey> items = keys.CreateEnumerator())
                {
                    while (items.MoveNext())
                    {
                        Remove(items.Current);
                    }
                }
            }
        }
        public bool IsEmpty()
        {
            bool empty = this.Count == 0;
            return empty;
        }
    }
    /// <summary>
    /// Row of values that carries its grouping key and a sorted flag, both kept when the row is
    /// copied through CloneList.
    /// </summary>
    internal class ResultRow : ExpressionList, IExpressionValue, IRow
    {
        public ResultRow(int capacity, bool sorted, IExpressionKey key) : base(capacity)
        {
            this.sorted = sorted;
            this.key = key;
        }
        private ResultRow(ResultRow other) : base(other)
        {
            this.sorted = other.sorted;
            this.key = other.key;
        }
        private bool sorted;
        public bool IsSorted()
        {
            return sorted;
        }
        /// <summary>
        /// Only clears the sorted flag; the values are not reordered.
        /// </summary>
        public void Normalize()
        {
            sorted = false;
        }
        private IExpressionKey key;
        public IExpressionKey GetIterator()
        {
            return key;
        }
        protected override ExpressionList CloneList()
        {
            ExpressionList copy = new ResultRow(this);
            return copy;
        }
    }
    /// <summary>
    /// Set of rows used to spot duplicates. BuildFilteredRow stores the masked form of each row, so
    /// two rows count as duplicates when their kept columns are equal under the set's equality.
    /// </summary>
    internal sealed class ProjectionSet : HashSet<IRow>
    {
        private IQueryContext queryContext;
        public ProjectionSet(IQueryContext queryContext)
        {
            this.queryContext = queryContext;
        }
        /// <summary>
        /// Copies the reader's current values into a new row builder, with a type per column. A
        /// mask entry of 0 drops that column, and columns past the end of the mask are kept. For
        /// example, 3 columns with mask [1,0] keep columns 0 and 2. Without a mask, builder.U is
        /// first called with the full column count.
        /// </summary>
        private IRow BuildRow(DataReader reader, int[] columnMask)
        {
            IColumnInfo[] columns = reader.GetColumns();
            RowBuilder builder = new RowBuilder(queryContext);
            if (columnMask == null)
            {
                builder.U(columns.Length);
            }
            for (int index = 0; index < columns.Length; index++)
            {
                if (columnMask != null && index < columnMask.Length && columnMask[index] == 0)
                {
                    continue;
                }
                IValueNode value = new IntegerConstant(reader.GetValue(index), columns[index].mm(), queryContext.IsCancelled());
                builder.AddNode(value);
            }
            return builder;
        }
        internal IRow BuildFullRow(DataReader reader)
        {
            IRow row = BuildRow(reader, null);
            return row;
        }
        /// <summary>
        /// Adds the masked row and returns null if the set size did not grow, meaning it was a
        /// duplicate. Otherwise it returns the row itself when there is no mask, or a full unmasked
        /// row rebuilt from the reader when there is one.
        /// </summary>
        internal IRow BuildFilteredRow(DataReader reader, int[] columnMask)
        {
            IRow row = BuildRow(reader, columnMask);
            int count = Count;
            Add(row);
            return count == Count ? null : columnMask == null ? row : BuildRow(reader, null);
        }
    }
    /// <summary>
    /// Compares with String.Compare using ignoreCase and current-culture rules, so "abc" and "ABC"
    /// compare equal.
    /// </summary>
    internal class CaseInsensitiveComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return String.Compare(x, y, true);
        }
    }
}
