/*
 * Defines expression nodes and the shared machinery for sub-query nodes. ExpressionNode can be
 * tagged with a marker that names it, falling back to its label. In SubQueryBase, Next calls
 * Evaluate, which runs ExecuteSubQuery: prepare a context, execute it through the factory,
 * validate the result, then build the value. The built value is cached until ResetResult is
 * called, and it is also dropped on every Next when the node is not cacheable. Subclasses supply
 * the node copy, the validation and the value building, and may change the column description,
 * execution source or level.
 */
using System;
using System.Diagnostics;



namespace ConnectionProperties
{
    internal class ExpressionNode : ElementNodeBase, IMarkedNode, IElementNode, IChildNode, IParent, ValueFlags, IValueNode
    {
        private FilterBuilder owner;


        /// <summary>
        /// The label also serves as the alias.
        /// </summary>
        internal ExpressionNode(ColumnSpec expression, IParent parent, string label) : this(expression, parent, label, label) {
        }

        protected ExpressionNode(IParameterValue expression, IParent parent, string label, string alias) : base(expression, expression, label, defaultOwner, alias, NodeBase.DefaultLabel, parent) {
        }

        protected ExpressionNode(ExpressionNode other) : base((IElementNode)other) {
            owner = other.owner;
        }


        protected override NodeBase Copy() {
            return new ExpressionNode(this);
        }

        protected string GetOwnerName() {
            // Used by sub-queries as the owner and table name of their result columns.
            return owner == null ? GetLabel() : owner.ToText();
        }

        public void MarkNode(FilterBuilder value) {
            owner = value;
        }


        /// <summary>
        /// Built once and passed to the base as the owner of every expression node.
        /// </summary>
        private static FilterBuilder defaultOwner = FilterBuilder.Parse(NodeBase.DefaultLabel).Build();
    }


    internal abstract class SubQueryBase : ExpressionNode
    {
        private FunctionCall call;
        private IContextFactory factory;
        private IBinder binder;
        private IValueNode cachedValue;
        private string name;
        private bool cacheable;
        private bool correlated;
        private CommandContext command;


        protected abstract NodeBase CreateNode(FunctionCall functionCall, string nodeName, IParent parent, bool isCorrelated, IContextFactory contextFactory, IBinder contextBinder);

        protected abstract bool IsValidResult(QueryResult queryResult);

        protected abstract IValueNode CreateResult(QueryResult queryResult);


        internal SubQueryBase(FunctionCall functionCall, string nodeName, IParent parent, bool isCorrelated, bool isCacheable, IContextFactory contextFactory, IBinder contextBinder) : base(functionCall, parent, nodeName, nodeName) {
            call = functionCall;

            ITokenReader reader = contextFactory.GetOrigin();
            try {
                // Clones readers until an IContextFactory appears. Any exception, like a null
                // reader, falls back to the passed factory.
                for (; reader != null && !(reader is IContextFactory); reader = reader.Clone()) { }
            } catch (Exception) { reader = null; }
            factory = reader == null ? contextFactory : (IContextFactory)reader;

            binder = contextBinder;
            name = nodeName;
            cacheable = isCacheable;
            correlated = isCorrelated;
        }


        private ColumnInfo CreateDefaultResult(int index, int type) {

            // The column takes its names from the owner name and the node name; the remaining
            // arguments are fixed.
            ColumnInfo column = new ColumnDefinition(index, "", "", GetOwnerName(), GetOwnerName(), name, name, type, 0, 2000, 0, 0,
                    false, false, false, true, true, false, false, null, null, null);

            return column;
        }


        protected ColumnInfo CreateResultWithRows(int index, ColumnInfo template)
        {

            ColumnInfo column = ColumnDefinition.FromColumn(index, GetOwnerName(), GetOwnerName(), name, name, template);

            return column;
        }


        protected virtual ColumnInfo BuildResult(int index, int type) {
            // Ignores the requested type and always passes 16.
            return CreateDefaultResult(index, 16);
        }

        protected virtual IPathContext ExecuteSource(NativeCommand nativeCommand, RowCollection rows) {
            // Builds the execution context from the binder's handle and the command's metadata,
            // passing the given rows through.
            return factory.CreateContext(binder.GetHandle(), new ResultMetadata((CommandContext)nativeCommand), null, rows);
        }

        protected virtual bool NeedsReevaluation(bool reevaluate)
        {
            return false;
        }

        protected virtual QueryResult ExecuteSubQuery(bool reevaluate, int level)
        {
            IPathContext context = PrepareSource();
            command = context.GetConnection().GetStatement().GetContext();
            IErrorSink sink = ApplyArguments.GetErrorSink((CommandHandle)binder.GetHandle());
            // Logs the command at Debug level before running it.
            sink.Log("Preparing to execute correlated or scalar sub-query:\n\t" + command, LogLevel.Debug);

            QueryResult queryResult = factory.Execute(context, level, false);
            // A result rejected by IsValidResult throws, with the formatted command in the
            // message.
            if (!CheckResult(queryResult)) {
                SqlStatementWriter writer = SqlStatementWriter.Create();
                string text = writer.Format(command);
                throw new Exception("Sub-query result is wrong or not supported: " + text);
            }

            return queryResult;
        }

        protected IBinder GetContext()
        {
            return binder;
        }


        protected IValueNode Evaluate(bool reevaluate) {
            // NeedsReevaluation returns false by default, so a cached value is reused until
            // ResetResult or a non-cacheable Next clears it.
            if (cachedValue != null && !NeedsReevaluation(reevaluate)) { return cachedValue; }

            //try to re-execute if parameters updated
            cachedValue = null;
            QueryResult queryResult = null;
            try {
                queryResult = ExecuteSubQuery(reevaluate, binder.GetLevel());
                cachedValue = BuildValue(queryResult);
                return cachedValue;
            } finally {
                // The query result is closed after building unless IsEvaluated reports true; it
                // returns false by default.
                if (queryResult != null && !IsEvaluated()) { queryResult.Close(); }
            }
        }



        public virtual bool IsEvaluated() {
            return false;
        }


        public override int GetFlags()
        {
            // Returns -99 while no value is cached.
            return cachedValue != null ? cachedValue.GetFlags() : -99;
        }

        public override bool IsCorrelatedOrScalar()
        {
            // True if this node is correlated or any ancestor reports being correlated or scalar.
            return base.GetParent() != null && base.GetParent().IsCorrelatedOrScalar() || correlated;
        }

        public override void Relink(IChildNode oldNode, IChildNode newNode)
        {
            //nothing to do
        }

        public override ElementList<IChildNode> GetChildren()
        {
            return null;
        }


        public override bool IsAlwaysTrue()
        {
            return true;
        }


        public override int CompareTo(IValueNode other, IBinder contextBinder)
        {
            // get by reference comparison only
            try {
                // Gives 0 only for another sub-query that shares the same last child object, and
                // -1 otherwise or if the check throws. It never gives a positive value.
                return other is SubQueryBase && GetLastChild() == ((SubQueryBase)other).GetLastChild() ? 0 : -1;
            } catch (Exception) {
                return -1;
            }
        }


        public override void ResetResult()
        {
            cachedValue = null; // see Evaluate(bool)
        }


        public override void Bind(IBinder contextBinder)
        {
        }


        public override IValueNode Next(IRowValue row)
        {
            // A non-cacheable node runs the sub-query again for every row.
            if (!cacheable) { cachedValue = null; }
            return Evaluate(false);
        }


        public override IValueNode NextRow(IRowValue row)
        {
            return Next(row);
        }


        protected override NodeBase Copy() {
            // The copy gets the same call, factory and binder but no cached value.
            return CreateNode(call, name, GetParent(), correlated, factory, binder);
        }

        public override ColumnInfo GetOrCreateResult(int index, int type) {

            ColumnInfo built = null;
            try {
                // Any exception from BuildResult is swallowed. Both a failure and a null result
                // fall back to the default column.
                built = BuildResult(index, type);
            } catch (Exception) {}

            ColumnInfo column = built == null ? CreateDefaultResult(index, 16) : built;
            return column;
        }


        private IPathContext PrepareSource() {
            try {
                // Executes the call's command with no rows attached; ExecuteSource overrides
                // decide how correlation rows are used.
                return ExecuteSource(call.GetCommand(), null);
            } catch (Exception) {
                throw;
            }
        }

        private bool CheckResult(QueryResult queryResult)
        {
            try {
                return IsValidResult(queryResult);
            } catch (Exception) {
                throw;
            }
        }

        private IValueNode BuildValue(QueryResult queryResult)
        {
            try {
                return CreateResult(queryResult);
            } catch (Exception) {
                throw;
            }
        }
    }

}
