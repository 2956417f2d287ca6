/*
 * Routes query execution and metadata calls for a connection, either through its own planning path
 * or straight to a wrapped inner execution source. Execute picks the route: a configuration flag
 * can bypass planning, and requests that are not selects or whose node is delegated go to the
 * inner source. DeleteStatement2 requests with a non-empty source list are instead rewritten into
 * a select followed by per-row UPDATE commands. Select requests get a QueryPlan2 evaluated through
 * GetResolver and opened in an ExecutionCursor, while plan nodes are built locally or by an inner
 * BuildContext. Static, lock-guarded trace helpers print to the console and keep a stack of
 * entered contexts in traceLog, so PushTrace and PopTrace calls must pair up.
 */
namespace QueryEngine
{
    using System;
    using System.Data;

    /// <summary>
    /// Implements IExecutionSource by wrapping another one (inner) and reuses BuildContext for plan
    /// node creation; most members either forward to inner or add tracing and planning around it.
    /// </summary>
    internal class ExecutionModel : BuildContext, IExecutionSource
    {
        public static bool flagN = false;
        /// <summary>
        /// Master switch for console tracing; PushTrace, TraceMessage, TraceParameters, PopTrace
        /// and GetTracePrefix produce no output while it is false.
        /// </summary>
        public static bool tracingEnabled = false;
        /// <summary>
        /// PopTrace dumps the schema and rows of a reader only when the context id it pops equals
        /// this value.
        /// </summary>
        public static int currentContextId = 0;
        /// <summary>
        /// Initialized once from tracingEnabled when the type is set up, so later changes to
        /// tracingEnabled do not change it; it separately gates the TracePushLevel calls in
        /// CreateStream and Execute.
        /// </summary>
        public static bool tracingSchema = ExecutionModel.tracingEnabled;
        /// <summary>
        /// Stack of entered trace contexts, each entry an object array of {label, context id}; it
        /// is also the lock object for every trace helper that takes a lock.
        /// </summary>
        public static ItemList<object[]> traceLog = new ItemList<object[]>();
        public static bool flagX = false;
        public static bool flagL = false;
        /// <summary>
        /// Wrapped execution source that receives delegated work; the constructor checks that it is
        /// not null and not this instance.
        /// </summary>
        private IExecutionSource inner;
        /// <summary>
        /// Configuration source; the same object is also cast to IResultSource for logging and
        /// function handler registration, so it must implement both interfaces.
        /// </summary>
        private ISessionContext config;
        /// <summary>
        /// Cached at construction: true when inner is also a BuildContext, which lets
        /// ShouldDelegate hand node creation to it.
        /// </summary>
        private bool innerIsModel;
        /// <summary>
        /// Caller's options; InitializePageSize writes the computed limit into them and EndQuery
        /// reads IsTracked from them.
        /// </summary>
        private QueryOptions options;
        /// <summary>
        /// Counts PushTrace calls across all instances and supplies each new trace context id,
        /// starting at 1.
        /// </summary>
        private static int enterCount = 0;
        /// <summary>
        /// Id of the context PopTrace last removed; a later pop that finds the same id on top is
        /// ignored.
        /// </summary>
        private static int lastExitedContext = 0;
        /// <summary>
        /// Per-instance session shared with every node built by CreateLocalNode and used again by
        /// Execute and EndQuery.
        /// </summary>
        private ISession2 session = new ISession2();
        /// <summary>
        /// Per-instance number taken from the static counter by post-increment, so the first
        /// instance gets 0; it only appears in trace prefixes.
        /// </summary>
        private int instanceId = ExecutionModel.instanceCounter++;
        private static int instanceCounter;

        /// <summary>
        /// Uses QueryOptions.Default as the options object, which InitializePageSize then updates
        /// through SetMaxLimit.
        /// </summary>
        public ExecutionModel(IResultSource source, IExecutionSource dataSource) : this(source, dataSource, QueryOptions.Default)
        {
        }
        /// <summary>
        /// Stores the source as configuration and dataSource as inner, registers function handlers,
        /// then computes the page limit; options must be assigned before InitializePageSize because
        /// it writes into them.
        /// </summary>
        public ExecutionModel(IResultSource source, IExecutionSource dataSource, QueryOptions queryOptions)
        {
            this.config = (ISessionContext) source;
            this.inner = dataSource;
            // A model cannot wrap itself, since every forwarding call would then re-enter the same
            // instance.
            Check.g(this.inner != null, "You should pass data source instance to ExecModel c-tor");
            Check.g(this.inner != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
            this.innerIsModel = this.inner is BuildContext;
            this.RegisterFunctions();
            this.options = queryOptions;
            this.InitializePageSize();
            return;
        }
        
        public ISessionContext GetConfig()
        {
            ISessionContext context;
            context = this.config;
            return context;
        }
        
        /// <summary>
        /// Validates the request with a transaction scope: the inner source when it implements
        /// ITransactionScope, otherwise a new command builder from the configuration. With tracing
        /// on it prints the evaluation mode and the difference between two ByteCopy.R readings,
        /// labeled as milliseconds.
        /// </summary>
        public ITransactionState GetResolver(DbRequest request)
        {
            ITransactionState state;
            long started;
            EvaluationMode mode;
            string elapsed;
            ITransactionScope scope;
            ITransactionState result;
            scope = (this.inner is ITransactionScope) ? ((ITransactionScope) this.inner) : (this.GetConfig().CreateCommandBuilder());
            started = ByteCopy.R();
            state = scope.ValidateRequest(request);
            if (ExecutionModel.tracingEnabled)
            {
                mode = state.GetState();
                elapsed = string.Format(" (evaluated in {0} msec)", ByteCopy.R() - started);
                Console.Out.WriteLine("Evaluation result -> " + mode + elapsed);
            }
            result = state;
            return result;
        }
        
        public QueryOptions GetRegistry()
        {
            QueryOptions queryOptions;
            queryOptions = this.options;
            return queryOptions;
        }
        
        /// <summary>
        /// Returns the executor held by the configuration rather than inner; ExecuteUpdate and
        /// CreateStream run their commands through it.
        /// </summary>
        public IExecutionSource GetParent()
        {
            IExecutionSource parent;
            parent = this.GetConfig().GetExecutor();
            return parent;
        }
        /// <summary>
        /// Wraps the statement in a new DbRequest (second argument 1) inside a QueryContext2 bound
        /// to the cursor, parameters and visitor; every call in this class passes a null visitor.
        /// </summary>
        public ExecutableCommand CreateSession(IResultCursor cursor, CommandParameter statement, ExecutionContext parameters, ExpressionVisitor visitor)
        {
            ExecutableCommand command;
            command = new QueryContext2(cursor, new DbRequest(statement, 1), parameters, visitor);
            return command;
        }
        /// <summary>
        /// Delegates to the inner BuildContext when ShouldDelegate allows, otherwise builds a local
        /// node; the cast holds because ShouldDelegate is only true when innerIsModel is set.
        /// </summary>
        public virtual IDocumentNode2 CreateContext(DbObject node, TableInfo table, JoinKind joinKind)
        {
            IDocumentNode2 documentNode;
            documentNode = (this.ShouldDelegate(node)) ? (((BuildContext) this.inner).CreateContext(node, table, joinKind)) : (this.CreateLocalNode(node, table, joinKind));
            return documentNode;
        }
        /// <summary>
        /// Writes an 'Executing query' line at level 3, tagged with the _userconnection option,
        /// when the configuration has a logger; does nothing without one.
        /// </summary>
        public void Register(IResultCursor cursor)
        {
            ISessionContext context;
            ILogSink2 logger;
            string queryText;
            string connectionName;
            string message;
            context = this.GetConfig();
            logger = ((IResultSource) context).GetLogger();
            if (logger != null)
            {
                queryText = cursor.GetTable().C().M();
                // Falls back to the string form of the object reached through U() when the first
                // text is null.
                if (queryText == null)
                {
                    queryText = cursor.GetTable().C().U().ToString();
                }
                connectionName = context.GetOptionString("_userconnection");
                message = MessageFormatter.F("Executing query: [{0}]", new object[] { queryText });
                logger.WriteFullList(3, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[] { connectionName, message, "EXEC", "Normlz" }, "EXEC", "Normlz");
            }
            return;
        }
        /// <summary>
        /// Derives the row limit written to options from the PageSizeMode option, compared by
        /// IdentifierUtil.NamesEqual. 'Fixed' reads the integer PageSize option and multiplies by
        /// 5; 'ConnectionString' parses the PageSize string and multiplies by 5, so '20' gives 100;
        /// any other mode, including the 'Other' default, uses SQLEngineCacheSize unchanged. Only
        /// the first two modes require a positive result.
        /// </summary>
        private void InitializePageSize()
        {
            string mode;
            int pageSize;
            int size;
            int cacheSize;
            bool required;
            string value;
            ILogSink2 logger;
            // -1 marks an unset value; it is also the default passed in the Fixed mode, so a
            // missing PageSize there gives -5 and the exception below.
            cacheSize = -1;
            required = true;
            mode = this.config.GetOptionTextOrDefault(ConnectionOption.PageSizeMode, "Other");
            if (!IdentifierUtil.NamesEqual(mode, "Fixed"))
            {
                if (!IdentifierUtil.NamesEqual(mode, "ConnectionString"))
                {
                    // The cache size mode is optional: a missing or unparsable value leaves -1,
                    // which reaches SetMaxLimit without error.
                    cacheSize = -1;
                    required = false;
                    value = this.config.GetOptionString("SQLEngineCacheSize");
                    if (value != null)
                    {
                        try
                        {
                            cacheSize = int.Parse(value);
                        }
                        catch (Exception exception)
                        {
                            // A bad value is only logged at level 2, and cacheSize stays -1.
                            logger = ((IResultSource) this.config).GetLogger();
                            if (logger != null)
                            {
                                QueryContext3.LogError(2, "Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + value + "[" + exception.Message + "]", logger);
                            }
                        }
                    }
                    size = cacheSize;
                }
                else
                {
                    // Stays -1 when PageSize is missing or not an integer, so after logging the
                    // size becomes -5 and the exception below is thrown.
                    pageSize = -1;
                    value = this.config.GetOptionString("PageSize");
                    if (value != null)
                    {
                        try
                        {
                            pageSize = int.Parse(value);
                        }
                        catch (Exception exception)
                        {
                            logger = ((IResultSource) this.config).GetLogger();
                            if (logger != null)
                            {
                                QueryContext3.LogError(2, "Wrong connection property 'PageSize' value: " + value + "[" + exception.Message + "]", logger);
                            }
                        }
                    }
                    else
                    {
                        logger = ((IResultSource) this.config).GetLogger();
                        if (logger != null)
                        {
                            QueryContext3.LogError(2, "Connection property 'PageSize' is not initialized", logger);
                        }
                    }
                    size = 5 * pageSize;
                }
            }
            else
            {
                // Here the option is read as an integer directly, with no parse step or logging of
                // its own.
                pageSize = this.config.GetOptionInt(ConnectionOption.PageSize, cacheSize);
                size = 5 * pageSize;
            }
            // Zero or negative sizes are rejected only in the Fixed and ConnectionString modes;
            // the optional mode passes -1 through.
            if (size <= 0 && required)
            {
                throw new Exception("Page size is either wrong or not assigned.");
            }
            else
            {
                this.options.SetMaxLimit(size);
            }
            return;
        }
        /// <summary>
        /// Aliased sources become a RecursiveUnionQuery and everything else a PushdownReader over
        /// the table; both receive inner, this model and the shared session.
        /// </summary>
        private IDocumentNode2 CreateLocalNode(DbObject node, TableInfo table, JoinKind joinKind)
        {
            IDocumentNode2 documentNode;
            if (node is IAliasedSource)
            {
                documentNode = new RecursiveUnionQuery(this.inner, this, (IAliasedSource) node, joinKind, this.session);
            }
            else
            {
                documentNode = new PushdownReader(this.inner, this, table, joinKind, this.session);
            }
            return documentNode;
        }
        /// <summary>
        /// Assigns the next enterCount as the id of a new trace context, prints an Enter banner and
        /// pushes {label, id} on traceLog under its lock. Ids are never reused, so a context pushed
        /// after #3 gets #4 even after #3 has been popped.
        /// </summary>
        public static void PushTrace(string label)
        {
            bool lockTaken;
            if (ExecutionModel.tracingEnabled)
            {
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(ExecutionModel.traceLog, ref lockTaken);
                    ExecutionModel.enterCount = ExecutionModel.enterCount + 1;
                    Console.Out.WriteLine(string.Format("<< Enter (IN) #{0} [{1}] >>", ExecutionModel.enterCount, label));
                    ExecutionModel.traceLog.Add(new object[] { label, ExecutionModel.enterCount });
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(ExecutionModel.traceLog);
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Builds 'Execmodel(&lt;instanceId&gt; instance) ' followed by '[First entry]' when no
        /// context is open or ' loop in [Context #n]' naming the top context, then an arrow and a
        /// newline; returns an empty string when tracing is off.
        /// </summary>
        private string GetTracePrefix()
        {
            bool lockTaken;
            string text;
            if (ExecutionModel.tracingEnabled)
            {
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(ExecutionModel.traceLog, ref lockTaken);
                    string[] parts = new string[5];
                    parts[0] = "Execmodel(";
                    parts[1] = this.instanceId.ToString();
                    parts[2] = " instance) ";
                    parts[3] = (ExecutionModel.traceLog.CountItems() == 0) ? ("[First entry]") : (" loop in [Context #" + ((int) ExecutionModel.traceLog.GetAt(ExecutionModel.traceLog.CountItems() - 1)[1]).ToString() + "]");
                    parts[4] = " -> \n\t";
                    text = string.Concat(parts);
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(ExecutionModel.traceLog);
                    }
                }
            }
            else
            {
                text = "";
            }
            return text;
        }
        /// <summary>
        /// Prints the message prefixed with the top context id, or with nothing when no context is
        /// open.
        /// </summary>
        public static void TraceMessage(string message)
        {
            bool lockTaken;
            string prefix;
            if (ExecutionModel.tracingEnabled)
            {
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(ExecutionModel.traceLog, ref lockTaken);
                    prefix = (ExecutionModel.traceLog.CountItems() == 0) ? ("") : ("[Current context #" + ((int) ExecutionModel.traceLog.GetAt(ExecutionModel.traceLog.CountItems() - 1)[1]).ToString() + "] ");
                    Console.Out.WriteLine(prefix + message);
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(ExecutionModel.traceLog);
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Prints the header followed by ' name = value ,' for each non-null parameter, all on one
        /// line; nothing is printed when tracing is off, parameters is null or fv() returns 0.
        /// </summary>
        public static void TraceParameters(ExecutionContext parameters, string header)
        {
            bool lockTaken;
            string text;
            IParameterItem parameter;
            IExpressionEnumerator<IParameterItem> enumerator;
            if (!ExecutionModel.tracingEnabled || parameters == null || parameters.fv() == 0)
            {
                return;
            }
            lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(ExecutionModel.traceLog, ref lockTaken);
                text = header;
                enumerator = parameters.fr();
                // The enumerator is disposed even if formatting a parameter throws, and the lock
                // is released by the outer finally.
                try
                {
                    while (enumerator.MoveNext())
                    {
                        parameter = enumerator.Current;
                        if (parameter != null)
                        {
                            text = string.Format("{0} {1} = {2} ,", text, parameter.Q(), parameter.O());
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable) enumerator).Dispose();
                    }
                }
                Console.Out.WriteLine(text + "\n");
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(ExecutionModel.traceLog);
                }
            }
            return;
        }
        /// <summary>
        /// Closes the top trace context and, when its id equals currentContextId, dumps the
        /// reader's schema and rows. The lastExitedContext check makes a second pop that finds the
        /// same id on top a no-op, so nested callers that both pop do not remove an extra entry.
        /// With an error it prints the exception and skips the dump.
        /// </summary>
        public static void PopTrace(Exception error, DataReader reader)
        {
            object[] entry;
            bool lockTaken;
            IColumnInfo[] columns;
            if (!ExecutionModel.tracingEnabled)
            {
                return;
            }
            lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(ExecutionModel.traceLog, ref lockTaken);
                if (ExecutionModel.traceLog.CountItems() == 0)
                {
                    // A pop without a matching push has nothing to close.
                    return;
                }
                entry = ExecutionModel.traceLog.GetAt(ExecutionModel.traceLog.CountItems() - 1);
                if (ExecutionModel.lastExitedContext == (int) entry[1])
                {
                    return;
                }
                ExecutionModel.lastExitedContext = (int) entry[1];
                ExecutionModel.traceLog.RemoveAt(ExecutionModel.traceLog.CountItems() - 1);
                // On error the reader is never touched, so callers may pass null for it in that
                // case.
                if (error != null)
                {
                    Console.Out.WriteLine(string.Format("<< Exception while Exit (OUT) and getting result of context #{0} [{1}] ({2})>> \n\t", entry[1], entry[0], error));
                    return;
                }
                Console.Out.WriteLine(string.Format("<< Exit (OUT) and getting result of context#{0} [{1}] >> \n\t", entry[1], entry[0]));
                // Only this case falls through to the dump; the returns inside try still release
                // the lock through finally.
                if (!(entry != null && (int) entry[1] == ExecutionModel.currentContextId))
                {
                    return;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(ExecutionModel.traceLog);
                }
            }
            // The dump runs outside the lock and needs a non-null reader.
            columns = reader.GetColumns();
            ExecutionModel.TraceSchema(columns);
            ExecutionModel.TraceData(reader);
            return;
        }
        /// <summary>
        /// Prints every column on one line after a '#00000 ' header, each as two value pairs from
        /// the column info joined by a dot.
        /// </summary>
        public static void TraceSchema(IColumnInfo[] columns)
        {
            string line;
            int index;
            Console.Out.WriteLine("@@@@@@ Intermediate schema");
            // {0:d5} pads to five digits, so 0 prints as 00000, in the same form as the row
            // numbers of TraceData.
            line = string.Format("#{0:d5} ", 0);
            for (index = 0; index < columns.Length; index++)
            {
                line = string.Format("{0}| {1}.{2} ", line, columns[index].mc() + "(" + columns[index].mq() + ")", columns[index].mf() + "(" + columns[index].mu() + ")");
            }
            Console.Out.WriteLine(line);
            Console.Out.WriteLine("\n\t");
            return;
        }
        /// <summary>
        /// Prints each row as a '#nnnnn ' number and '|'-separated values, writing &lt;NULL&gt; for
        /// nulls, looping while HasRows returns true.
        /// </summary>
        public static void TraceData(DataReader reader)
        {
            int rowNumber;
            string line;
            IColumnInfo[] columns;
            columns = reader.GetColumns();
            Console.Out.WriteLine("@@@@@@ Intermediate data");
            try
            {
                rowNumber = 0;
                while (reader.HasRows())
                {
                    line = string.Format("#{0:d5} ", ++rowNumber);
                    for (int index = 0; index < columns.Length; index++)
                    {
                        object value = reader.GetValue(index);
                        line = string.Format("{0}|{1}", line, (value == null) ? ("<NULL>") : (value));
                    }
                    Console.Out.WriteLine(line);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("[Tracing info] Getting result set while tracing has been interrupted by exception: " + exception.Message)
               ;
            }
            finally
            {
                Console.Out.WriteLine("@@@@@@ \n\t");
            }
            return;
        }
        /// <summary>
        /// Opens an ExecutionCursor over this model inside a PushTrace/PopTrace pair, so the trace
        /// context is popped whether Open succeeds or throws. The caught exception goes to
        /// PopTrace, which then prints it instead of dumping data, and is rethrown unchanged. label
        /// is null when tracing is off, and PushTrace ignores it then.
        /// </summary>
        private DataReader ExecuteTraced(ExecutableCommand command, int maxRows, QueryPlan2 plan, string label)
        {
            ExecutionCursor cursor;
            Exception error;
            cursor = new ExecutionCursor(this);
            error = null;
            try
            {
                ExecutionModel.PushTrace(label);
                cursor.Open(command, maxRows, plan);
            }
            catch (Exception exception)
            {
                error = exception;
                throw;
            }
            finally
            {
                ExecutionModel.PopTrace(error, cursor);
            }
            return cursor;
        }
        private DataReader ExecuteUpdate(IResultCursor cursor, DeleteStatement2 statement, ExecutionContext parameters, int maxRows)
        {
            TableInfo target;
            NodeList<TableInfo> sources;
            NodeList<Expression> assignments;
            NodeList<Expression> projection;
            IExpressionEnumerator<Expression> enumerator;
            Expression assignment;
            Expr assignedValue;
            JoinStatement select;
            ExecutableCommand selectCommand;
            DataReader rows;
            SqlBuilder updateText;
            SqlDialect dialect;
            ExecutionContext updateParameters;
            IColumnInfo[] columns;
            int index;
            string parameterName;
            IParameterItem parameter;
            int updated;
            IExecutionSource executor;
            SqlBuilder commandText;
            object value;
            ExecutableCommand updateCommand;
            DataReader result;
            target = statement.fu();
            sources = statement.x();
            assignments = statement.fJ();
            projection = new NodeList<Expression>();
            enumerator = assignments.fr();
            try
            {
                while (enumerator.MoveNext())
                {
                    assignment = enumerator.Current;
                    assignedValue = assignment.fG();
                    // Expression values are projected as they are and BoolConstant values through
                    // ColumnExpr; any other assigned value throws before anything runs.
                    if (assignedValue is Expression)
                    {
                        projection.Add((Expression) assignment.fG());
                    }
                    else if (assignedValue is BoolConstant)
                    {
                        projection.Add(new ColumnExpr((BoolConstant) assignedValue));
                    }
                    else
                    {
                        throw new Exception("Expression cannot be assigned in UPDATE statement");
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
            // Added after the assigned values, so the columns it contributes sit at positions from
            // the assignment count on, which is where the WHERE clause reads from.
            projection.Add(new ProjectionClause(target));
            select = new JoinStatement(statement.C());
            select.KX(projection);
            select.Kr(statement.fw());
            select.cy(sources);
            select.U(statement.Q());
            selectCommand = this.CreateSession(cursor, new CommandParameter(select), parameters, null);
            // The select is given 0 as maxRows, while each per-row UPDATE below gets the caller's
            // maxRows.
            rows = this.GetParent().Execute(selectCommand, parameters, 0);
            updateText = new SqlBuilder("UPDATE ");
            dialect = SqlDialect.U();
            updateText.Py(dialect.mI(target)).Py(" SET ");
            updateParameters = new ExecutionContext();
            columns = rows.GetColumns();
            // One parameter per result column, named '1', '2', ... by position and typed from the
            // column info; only the first assignment-count columns are written into SET.
            for (index = 0; index < columns.Length; index++)
            {
                parameterName = (index + 1).ToString();
                parameter = new IParameterItem(parameterName, columns[index].mm(), null);
                updateParameters.Add(parameter);
                if (index < assignments.fv())
                {
                    if (index > 0)
                    {
                        updateText.Py(", ");
                    }
                    updateText.Py("[").Py(assignments.A(index).e()).Py("]");
                    updateText.Py("=@").Py(parameterName);
                }
            }
            updated = 0;
            executor = this.GetParent();
            // Each pass reuses the same parameter objects, overwriting their values with the
            // current row before building and running that row's command.
            while (rows.HasRows())
            {
                commandText = new SqlBuilder().Py(updateText).Py(" WHERE ");
                for (index = 0; index < columns.Length; index++)
                {
                    parameter = updateParameters.A(index);
                    value = rows.GetValue(index);
                    parameter.B(value);
                    if (index >= assignments.fv())
                    {
                        // No AND before the first WHERE column, which sits exactly at the
                        // assignment count.
                        if (index > assignments.fv())
                        {
                            commandText.Py(" AND ");
                        }
                        commandText.Py("[").Py(columns[index].mf()).Py("]");
                        // Null values use IS NULL because '=' never matches NULL in SQL; the
                        // parameter still receives the null but the text does not reference it.
                        if (value == null)
                        {
                            commandText.Py(" IS NULL");
                        }
                        else
                        {
                            commandText.Py("=@").Py(parameter.Q());
                        }
                    }
                }
                // Each row's command is built from fresh text, logged through Register and
                // executed with updateParameters rather than the caller's parameters.
                updateCommand = this.CreateSession(cursor, CommandParameter.A(commandText.ToString()), parameters, null);
                this.Register(updateCommand);
                result = executor.Execute(updateCommand, updateParameters, maxRows);
                updated += result.RowCount();
            }
            return new UpdateResult(updated);
        }
        /// <summary>
        /// Recursive calls build a QueryPlan2, evaluate it when needed and open it through
        /// ExecuteTraced. Non-recursive calls accept only requests ProviderSupport accepts,
        /// throwing with the dialect's rendering of the statement otherwise, and run the command
        /// through GetParent with the command's own rows as parameters.
        /// </summary>
        public DataReader CreateStream(ExecutableCommand command, int maxRows, bool recursive)
        {
            DbRequest request;
            QueryPlan2 plan;
            bool evaluate;
            ITransactionState state;
            IExecutionSource executor;
            DataReader reader;
            if (recursive)
            {
                request = command.GetTable();
                plan = new QueryPlan2(request.C().U(), this.GetConfig(), this.options);
                evaluate = true;
                // Evaluation is skipped only for a ScopedNode that reports it is not correlated;
                // every other node is evaluated.
                if (request.C().S() is ScopedNode)
                {
                    evaluate = ((ScopedNode) request.C().S()).IsCorrelated();
                }
                if (evaluate)
                {
                    state = this.GetResolver(request);
                    // Always passes true here, whereas Execute passes true only when the mode is
                    // not Partial.
                    plan.d(state, true);
                    if (ExecutionModel.tracingSchema)
                    {
                        ExecutionModel.TracePushLevel(state.GetFlaggedItems(), plan.C());
                    }
                }
                // The label records whether re-evaluation was bypassed; it is null when tracing is
                // off.
                reader = this.ExecuteTraced(command, maxRows, plan, ExecutionModel.tracingEnabled ? (this.GetTracePrefix() + "Direct recursion" + ((evaluate) ? ("") : (" (re-evaluation bypassed)"))) : (null));
            }
            else if (!ExecutionModel.ProviderSupport.IsSupported(command.GetTable()))
            {
                throw new Exception("Provider doesn't support query: " + SqlDialect.U().mt(command.GetTable().C().U()))
               ;
            }
            else
            {
                if (ExecutionModel.tracingEnabled)
                {
                    ExecutionModel.TraceMessage("*** Executing via IDataAccess chain top entry *** -> \n\t" + command.GetTable().C().U().ToString())
                   ;
                }
                this.Register(command);
                executor = this.GetParent();
                // Nothing is printed when the command's rows are null or empty, as TraceParameters
                // checks.
                ExecutionModel.TraceParameters(command.GetRows(), "Pushed parameters: ");
                reader = executor.Execute(command, command.GetRows(), maxRows);
            }
            return reader;
        }
        public virtual void CloseInner()
        {
            this.inner.CloseInner();
            return;
        }
        public virtual void CommitInner()
        {
            this.inner.CommitInner();
            return;
        }
        public virtual IExecutionSource GetInnerSource()
        {
            IExecutionSource source;
            source = this.inner;
            return source;
        }
        /// <summary>
        /// Chooses one of three routes. A bypass flag, taken from the DataConnection auto-commit
        /// setting or from a configuration option otherwise, sends everything to inner. Requests
        /// ProviderSupport rejects, or whose node ShouldDelegate claims, also go to inner, except
        /// DeleteStatement2 requests with a non-empty source list, which ExecuteUpdate rewrites.
        /// All other requests are planned and opened here.
        /// </summary>
        public DataReader Execute(IResultCursor cursor, ExecutionContext parameters, int maxRows)
        {
            DbRequest request;
            bool bypassModel;
            DbObject statementNode;
            DeleteStatement2 statement;
            NodeList<TableInfo> sources;
            string traceText;
            ColumnSet query;
            Exception error;
            QueryPlan2 plan;
            bool isOpen;
            ExecutableCommand command;
            ITransactionState state;
            EvaluationMode mode;
            DataReader bypassed;
            Exception bypassError;
            DataReader planned;
            DataReader result;
            request = cursor.GetTable();
            if (this.config is DataConnection)
            {
                bypassModel = ((DataConnection) this.config).GetAutoCommitSetting();
            }
            else
            {
                bypassModel = StringUtil.Ax(this.config.GetOptionString(""), false);
            }
            if (bypassModel)
            {
                result = this.inner.Execute(cursor, parameters, maxRows);
            }
            else if (!ExecutionModel.ProviderSupport.IsSupported(request) || this.ShouldDelegate(request.C().U()))
            {
                if (this.inner == null)
                {
                    throw new Exception("Provider doesn't support query: " + request.C().M())
                   ;
                }
                statementNode = request.C().U();
                statement = statementNode as DeleteStatement2;
                sources = (statement == null) ? (null) : (statement.x());
                // A null statement, a null list and an empty list all go straight to inner.
                if (sources == null || sources.fv() <= 0)
                {
                    result = this.inner.Execute(cursor, parameters, maxRows);
                }
                else
                {
                    result = this.ExecuteUpdate(cursor, statement, parameters, maxRows);
                }
            }
            else
            {
                traceText = null;
                if (ExecutionModel.tracingEnabled)
                {
                    traceText = this.GetTracePrefix() + request.C().U().ToString();
                    Console.Out.WriteLine(traceText);
                }
                query = request.C().S();
                // Without a query object, the exception kept in D is thrown if present, otherwise
                // a generic 'Wrong query object' one.
                if (query == null)
                {
                    error = request.C().D;
                    if (error == null)
                    {
                        error = new Exception("Wrong query object");
                    }
                    throw error;
                }
                this.GetTransactionState().M();
                plan = new QueryPlan2(query, this.GetConfig(), this.options);
                // An already open ExecutableCommand, or a model without inner, skips evaluation
                // and opens the plan directly through ExecuteTraced.
                isOpen = cursor is ExecutableCommand && ((ExecutableCommand) cursor).IsOpen();
                command = null;
                if (!(isOpen || this.inner == null))
                {
                    state = this.GetResolver(request);
                    mode = state.GetState();
                    // Bypass mode hands the request to inner inside its own trace context;
                    // bypassed stays null if inner throws, which PopTrace accepts because it
                    // returns on error before reading it.
                    if (mode == EvaluationMode.Bypass)
                    {
                        bypassed = null;
                        bypassError = null;
                        try
                        {
                            ExecutionModel.PushTrace(string.Concat("Execmodel bypassed ->\n\t", query));
                            bypassed = this.inner.Execute(cursor, parameters, maxRows);
                        }
                        catch (Exception exception)
                        {
                            bypassError = exception;
                            throw;
                        }
                        finally
                        {
                            ExecutionModel.PopTrace(bypassError, bypassed);
                        }
                        return bypassed;
                    }
                    // The second argument is false only for Partial mode.
                    plan.d(state, mode != EvaluationMode.Partial);
                    if (ExecutionModel.tracingSchema)
                    {
                        ExecutionModel.TracePushLevel(state.GetFlaggedItems(), plan.C());
                    }
                    // A cursor that is not an ExecutableCommand is wrapped through CreateSession
                    // with the caller's parameters.
                    command = (cursor is ExecutableCommand) ? ((ExecutableCommand) cursor) : (this.CreateSession(cursor, cursor.GetTable().C(), parameters, null));
                    planned = plan.M(command, maxRows, this, this.config);
                    // A non-null result from plan.M ends the call; null falls through to opening
                    // the plan in ExecuteTraced.
                    if (planned != null)
                    {
                        return planned;
                    }
                }
                else
                {
                    command = (cursor is ExecutableCommand) ? ((ExecutableCommand) cursor) : (this.CreateSession(cursor, cursor.GetTable().C(), parameters, null));
                }
                result = this.ExecuteTraced(command, maxRows, plan, ExecutionModel.tracingEnabled ? ("Decompose and execute evaluated query ->\n\t" + query) : (null));
            }
            return result;
        }
        /// <summary>
        /// Prints the level when tracing is on, then one 'not supported: ' line per item naming a
        /// comparison operator, an expression, a table, partial WHERE or GROUP BY for the two
        /// QueryValidator sentinels, or the item's string form. The item lines print whenever the
        /// list is non-null, even with tracing off.
        /// </summary>
        public static void TracePushLevel(ItemList<object> items, IExecutionLevel level)
        {
            object item;
            string text;
            ColumnEnumerator<object> enumerator;
            if (ExecutionModel.tracingEnabled)
            {
                Console.Out.WriteLine("Pushing level -> " + level)
               ;
            }
            if (items == null)
            {
                return;
            }
            enumerator = items.CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    item = enumerator.Current;
                    text = "not supported: ";
                    if (item is ComparisonNode)
                    {
                        text = string.Concat(text, " operator ", ((ComparisonNode) item).O());
                    }
                    else if (item is Expression)
                    {
                        text = text + ((Expression) item).e();
                    }
                    else if (item is TableInfo)
                    {
                        text = text + ((TableInfo) item).A();
                    }
                    else if (item == QueryValidator.NullSentinel)
                    {
                        text = text + " WHERE (partial only)";
                    }
                    else if (item == QueryValidator.ReservedSentinel)
                    {
                        text = text + " GROUP BY (partial)";
                    }
                    else
                    {
                        text = string.Concat(text, item);
                    }
                    Console.Out.WriteLine(text);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
            return;
        }
        /// <summary>
        /// True only when inner is a BuildContext and the node is not an IAliasedSource; aliased
        /// sources are always built locally, and a non-model inner never receives delegated nodes.
        /// </summary>
        private bool ShouldDelegate(DbObject node)
        {
            bool delegated;
            delegated = this.innerIsModel && !(node is IAliasedSource);
            return delegated;
        }
        /// <summary>
        /// Adds 17 function handlers to the configuration in a fixed order; a null configuration
        /// skips registration.
        /// </summary>
        private void RegisterFunctions()
        {
            if (this.config == null)
            {
                return;
            }
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupA());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupB());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupC());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupD());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupE());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupF());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupG());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupH());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupI());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupJ());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupK());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupL());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupM());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupN());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupO());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupP());
            ((IResultSource) this.config).AddFunctionHandler(new CallbackSetupQ());
            return;
        }
        /// <summary>
        /// Prefers the inner source's cursor and builds a ConnectionContext2 over the configuration
        /// when inner is null or returns null.
        /// </summary>
        public IResultCursor CreateContext(DbRequest request)
        {
            IResultCursor cursor;
            cursor = (this.inner == null) ? (null) : (this.inner.CreateContext(request));
            return (cursor != null) ? (cursor) : (new ConnectionContext2(this.GetConfig(), request))
           ;
        }
        /// <summary>
        /// Always returns null.
        /// </summary>
        public IRemoteHandle GetRemoteHandle(IResultCursor cursor)
        {
            IRemoteHandle handle;
            handle = null;
            return handle;
        }
        /// <summary>
        /// Most public metadata and transaction members below call a matching ...Internal method;
        /// the defaults forward to inner, and all of them except GetForeignKeysInternal and
        /// GetIndexesInternal are virtual.
        /// </summary>
        public DataTypeEntry[] GetTableInfos()
        {
            DataTypeEntry[] entries;
            entries = this.GetTableInfosInternal();
            return entries;
        }
        public IIndexInfo[] GetIndexInfos(string table)
        {
            IIndexInfo[] infos;
            infos = this.GetIndexInfosInternal(table);
            return infos;
        }
        public void ReleaseInner()
        {
            this.ReleaseInnerInternal();
            return;
        }
        public bool GetAutoCommit()
        {
            bool autoCommit;
            autoCommit = this.GetAutoCommitInternal();
            return autoCommit;
        }
        public void SetAutoCommit(bool autoCommit)
        {
            this.SetAutoCommitInternal(autoCommit);
            return;
        }
        public void BeginTransaction()
        {
            this.BeginTransactionInternal();
            return;
        }
        public void CommitTransaction()
        {
            this.CommitTransactionInternal();
            return;
        }
        public void RollbackTransaction()
        {
            this.RollbackTransactionInternal();
            return;
        }
        public int GetIsolationLevel()
        {
            int level;
            level = this.GetIsolationLevelInternal();
            return level;
        }
        public void SetIsolationLevel(int level)
        {
            this.SetIsolationLevelInternal(level);
            return;
        }
        /// <summary>
        /// Does nothing and does not forward to inner.
        /// </summary>
        public void Initialize()
        {
            return;
        }
        public ITableEntry[] GetTables(string catalog, string schema, string table, string[] types)
        {
            ITableEntry[] tables;
            tables = this.GetTablesInternal(catalog, schema, table, types);
            return tables;
        }
        /// <summary>
        /// When ISchemaCache.Y accepts the table name, columns come from ISchemaCache.V() and the
        /// catalog, schema and column filters are not used; otherwise GetColumnsInternal runs.
        /// </summary>
        public IColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            IColumnInfo[] columns;
            if (!ISchemaCache.Y(table))
            {
                columns = this.GetColumnsInternal(catalog, schema, table, column);
            }
            else
            {
                columns = ISchemaCache.V().GetColumns();
            }
            return columns;
        }
        public ColumnRef[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            ColumnRef[] keys;
            keys = this.GetPrimaryKeysInternal(catalog, schema, table);
            return keys;
        }
        public IForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind)
        {
            IForeignKeyInfo[] keys;
            keys = this.GetForeignKeysInternal(catalog, schema, table, kind);
            return keys;
        }
        public IIndexEntry[] GetIndexes(string catalog, string schema, string table)
        {
            IIndexEntry[] indexes;
            indexes = this.GetIndexesInternal(catalog, schema, table);
            return indexes;
        }
        public IProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            IProcedureInfo[] procedures;
            procedures = this.GetProceduresInternal(catalog, schema, procedure);
            return procedures;
        }
        public IProcedureParameter[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            IProcedureParameter[] procedureParameters;
            procedureParameters = this.GetProcedureParametersInternal(catalog, schema, procedure);
            return procedureParameters;
        }
        /// <summary>
        /// Forwards to inner only when options report IsTracked; otherwise calls e() on this
        /// model's own session.
        /// </summary>
        public void EndQuery(IResultCursor cursor)
        {
            if (this.inner != null && this.options.IsTracked())
            {
                this.inner.EndQuery(cursor);
            }
            else
            {
                this.GetTransactionState().e();
            }
            return;
        }
        protected ISession2 GetTransactionState()
        {
            ISession2 current;
            current = this.session;
            return current;
        }
        /// <summary>
        /// Each Check.g guard in these defaults names the method a subclass without inner should
        /// override.
        /// </summary>
        protected virtual bool GetAutoCommitInternal()
        {
            Check.g(this.inner != null, "You should override the method: onGetAutoCommit");
            bool autoCommit;
            autoCommit = this.inner.GetAutoCommit();
            return autoCommit;
        }
        protected virtual void SetAutoCommitInternal(bool autoCommit)
        {
            Check.g(this.inner != null, "You should override the method: onSetAutoCommit");
            this.inner.SetAutoCommit(autoCommit);
            return;
        }
        protected virtual void BeginTransactionInternal()
        {
            Check.g(this.inner != null, "You should override the method: onBeginTransaction");
            this.inner.BeginTransaction();
            return;
        }
        protected virtual void CommitTransactionInternal()
        {
            Check.g(this.inner != null, "You should override the method: onCommitTransaction");
            this.inner.CommitTransaction();
            return;
        }
        protected virtual void RollbackTransactionInternal()
        {
            Check.g(this.inner != null, "You should override the method: onRollbackTransaction");
            this.inner.RollbackTransaction();
            return;
        }
        protected virtual int GetIsolationLevelInternal()
        {
            Check.g(this.inner != null, "You should override the method: onGetIsolationLevel");
            int level;
            level = this.inner.GetIsolationLevel();
            return level;
        }
        protected virtual void SetIsolationLevelInternal(int level)
        {
            Check.g(this.inner != null, "You should override the method: onSetIsolationLevel");
            this.inner.SetIsolationLevel(level);
            return;
        }
        protected virtual ITableEntry[] GetTablesInternal(string catalog, string schema, string table, string[] types)
        {
            ITableEntry[] tables;
            Check.g(this.inner != null, "You should override the method: onGetTables");
            tables = this.inner.GetTables(catalog, schema, table, types);
            return tables;
        }
        protected virtual IColumnInfo[] GetColumnsInternal(string catalog, string schema, string table, string column)
        {
            IColumnInfo[] columns;
            Check.g(this.inner != null, "You should override the method: onGetColumns");
            columns = this.inner.GetColumns(catalog, schema, table, column);
            return columns;
        }
        protected virtual ColumnRef[] GetPrimaryKeysInternal(string catalog, string schema, string table)
        {
            ColumnRef[] keys;
            Check.g(this.inner != null, "You should override the method: getPrimaryKeys");
            keys = this.inner.GetPrimaryKeys(catalog, schema, table);
            return keys;
        }
        protected IForeignKeyInfo[] GetForeignKeysInternal(string catalog, string schema, string table, int kind)
        {
            IForeignKeyInfo[] keys;
            Check.g(this.inner != null, "You should override the method: getForeignKeys");
            keys = this.inner.GetForeignKeys(catalog, schema, table, kind);
            return keys;
        }
        protected IIndexEntry[] GetIndexesInternal(string catalog, string schema, string table)
        {
            IIndexEntry[] indexes;
            Check.g(this.inner != null, "You should override the method: onGetIndexes");
            indexes = this.inner.GetIndexes(catalog, schema, table);
            return indexes;
        }
        protected virtual IProcedureInfo[] GetProceduresInternal(string catalog, string schema, string procedure)
        {
            IProcedureInfo[] procedures;
            Check.g(this.inner != null, "You should override the method: onGetProcedures");
            procedures = this.inner.GetProcedures(catalog, schema, procedure);
            return procedures;
        }
        protected virtual IProcedureParameter[] GetProcedureParametersInternal(string catalog, string schema, string procedure)
        {
            IProcedureParameter[] procedureParameters;
            Check.g(this.inner != null, "You should override the method: onGetProcedureParameters");
            procedureParameters = this.inner.GetProcedureParameters(catalog, schema, procedure);
            return procedureParameters;
        }
        /// <summary>
        /// Unlike the guarded defaults above, this and the next two methods call inner without a
        /// check.
        /// </summary>
        public virtual DataTypeEntry[] GetTableInfosInternal()
        {
            DataTypeEntry[] entries;
            entries = this.inner.GetTableInfos();
            return entries;
        }
        public virtual IIndexInfo[] GetIndexInfosInternal(string table)
        {
            IIndexInfo[] infos;
            infos = this.inner.GetIndexInfos(table);
            return infos;
        }
        public virtual void ReleaseInnerInternal()
        {
            this.inner.ReleaseInner();
            return;
        }

        /// <summary>
        /// Decides which requests this model plans itself and which it passes on.
        /// </summary>
        private sealed class ProviderSupport
        {
            /// <summary>
            /// True only when the operation value read from the request compares equal to
            /// OperationType.Select; any other operation returns false.
            /// </summary>
            public static bool IsSupported(DbRequest request)
            {
                bool supported;
                supported = request.C().p().CompareTo(OperationType.Select) == 0;
                return supported;
            }
        }
    }
}
