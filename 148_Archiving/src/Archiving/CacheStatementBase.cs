/*
 * Shared state and lifecycle for cache statements run over a connection. SetConnection must come
 * first, because it supplies connectionBase, the tracer and the options. Execute opens a trace
 * span and, at verbosity 2 or more, logs the query and parameters with secrets masked. While no
 * request exists, it runs Validate, PrepareCommand and Prepare, and then BeginExecution, Build and
 * CompleteExecution. Prepare binds parameters, rewrites the statement and applies the MaxRows
 * limit. MarkCommitted can create the request ahead of time, which makes Execute skip those
 * preparation steps. Failures are logged with the query and message masked, then rethrown wrapped.
 */
namespace Archiving
{
    internal abstract class CacheStatementBase
    {
        /// <summary>
        /// A null return is treated by Execute as an unsupported statement kind and raised as an
        /// error.
        /// </summary>
        public abstract CacheReader Build();

        /// <summary>
        /// connection and connectionBase are always set together by SetConnection to the same
        /// object.
        /// </summary>
        protected internal EvdeFenConnection connection;
        protected internal ConnectionBase2 connectionBase;
        /// <summary>
        /// Null means nothing is prepared yet; Execute runs the Validate and Prepare chain only
        /// while this is null, and Cleanup clears it.
        /// </summary>
        protected internal QueryRequest request;
        protected internal QueryResult result;
        protected internal ConnectionLogger logger;
        /// <summary>
        /// Must be 0 for ProcessValues to apply the MaxRows limit, and BindCurrentParameters passes
        /// it to ArgumentChecks.e.
        /// </summary>
        protected internal int behavior;
        /// <summary>
        /// Replaced wholesale by Execute's argument, so a list set by SetParameters only lasts
        /// until the next Execute.
        /// </summary>
        protected internal CommandParameterList parameters = new CommandParameterList();
        protected internal SqlStatement statement;
        protected internal int commandType;
        protected internal int timeout;
        protected internal bool statusFlag;
        protected internal ObjectName targetName;
        protected internal KeyedStore<string, ColumnCollection> referenceMap;
        /// <summary>
        /// Set true by the constructor; when false, Validate skips the operation flag checks.
        /// </summary>
        protected internal bool checkOperations;
        /// <summary>
        /// GetAffectedRows returns this value unchanged unless a subclass overrides it.
        /// </summary>
        protected internal int affectedRows = 6;
        protected internal bool optionOne = true;
        protected internal bool optionTwo = true;
        protected internal bool optionThree = true;
        /// <summary>
        /// True only while MarkCommitted runs, and while it is true BindCurrentParameters does
        /// nothing.
        /// </summary>
        protected internal bool preparing;
        protected internal ConnectionOptions options;
        protected internal IVisitContext visitContext;
        /// <summary>
        /// Template built once by GetColumnResolver; callers always get a copy, never this
        /// instance.
        /// </summary>
        private ColumnResolver columnResolver;
        private KeyedStore<string, object> state;
        private string tag;
        private KeyedStore<string, string> requestProperties;
        /// <summary>
        /// Volatile so that a write from CancelExecution on another thread is seen by IsCancelled;
        /// Execute resets it at the start of each run.
        /// </summary>
        internal volatile bool cancelled;
        /// <summary>
        /// Created lazily by EnsureRedactor and reused for all later masking.
        /// </summary>
        private SecretRedactor redactor;
        /// <summary>
        /// Set by BeginExecution on every run, whether or not telemetry is enabled.
        /// </summary>
        public long startTime;

        protected internal CacheStatementBase()
        {
            this.behavior = 0;
            this.checkOperations = true;
            this.timeout = 0;
        }

        public virtual CacheReader Execute(CommandParameterList a)
        {
            MetadataStatement span = ServiceRegistry.m.G(ProductInfo.x + ".statement");
            try
            {
                // These run outside the inner try, so a null statement fails here without the
                // Query Failed log, though the span is still disposed.
                span.ix("db.operation.name", this.statement.GetKind().ToString());
                span.ix("db.query.text", this.statement.GetSourceText());
                this.logger = this.connectionBase.GetTracer();
                this.parameters = a;
                this.cancelled = false;
                long queryStart = Clock.j();
                if (this.options.GetVerbosity() >= 2)
                {
                    this.EnsureRedactor();
                    // When a tracer exists the text comes from ConnectionFactory3.O and replaces
                    // the attribute set above; only the logged copy goes through the redactor.
                    string queryText = (this.logger != null) ? ConnectionFactory3.O(this.statement) : this.statement.GetSourceText();
                    span.ix("db.query.text", queryText);
                    ConnectionFactory3.G(this.connectionBase, this.redactor.Redact(queryText, "parameter"), this.behavior);
                    if (this.parameters != null && this.parameters.L() > 0)
                    {
                        HtmlWriter text = new HtmlWriter();
                        for (int index = 0; index < this.parameters.L(); index++)
                        {
                            CommandParameter parameter = this.parameters.w(index);
                            if (parameter == null)
                            {
                                continue;
                            }

                            if (index != 0)
                            {
                                text.pF(", ");
                            }

                            // An unnamed parameter is labelled with StringUtil.lk(index) in the
                            // log.
                            string name = (parameter.e() == null) ? StringUtil.lk(index) : parameter.e();
                            text.pF(name);
                            text.pF(" = ");
                            object value = parameter.A();
                            string ruleName = name;
                            StatementKind kind = this.statement.GetKind();
                            // For Execute and Call statements, the masking rule name comes from
                            // the procedure parameter at the same index; the cast assumes this
                            // object is a StoredProcedureStatement.
                            if (kind == StatementKind.Execute || kind == StatementKind.Call)
                            {
                                if (StringUtil.TF(name))
                                {
                                    StoredProcedureStatement procedure = (StoredProcedureStatement)this;
                                    ruleName = procedure.GetProcedureParameters().O(index);
                                }
                            }
                            else if (kind == StatementKind.Truncate && index < this.statement.AsTruncate().NQ().L())
                            {
                                ruleName = this.statement.AsTruncate().NQ().w(index).D();
                            }

                            // A leading "@" is handled with StringHelper.e(ruleName, 1), so rule
                            // lookup sees the name without its marker.
                            if (ruleName.StartsWith("@"))
                            {
                                ruleName = StringHelper.e(ruleName, 1);
                            }

                            // A parameter covered by a "parameter" redactor rule is logged as
                            // "******" instead of its value.
                            if (this.redactor.HasRule("parameter", ruleName))
                            {
                                value = "******";
                            }

                            if (value == null)
                            {
                                text.pF("null");
                            }
                            else if (value is DateTimeValue)
                            {
                                DateTimeValue date = (DateTimeValue)value;
                                // A DateTimeValue whose wt() is 1 is written as yyyy-MM-dd; any
                                // other uses the StringUtil.s pattern.
                                text.pF(date.Rk((date.wt() == 1) ? "yyyy-MM-dd" : StringUtil.s));
                            }
                            else
                            {
                                text.pF(value);
                            }
                        }

                        // All parameters go out in one log line, such as "Parameter: a = 1, b =
                        // ******".
                        this.connectionBase.WriteLog(2, LogEntry.ExecParsed, MessageTemplates.Format("Parameter: {0}", new object[] { text.ToString() }), new object[0]);
                    }
                }

                try
                {
                    span.A();

                    this.EnsureReady();
                    // A request created earlier, for example by MarkCommitted, skips validation
                    // and preparation entirely.
                    if (this.request == null)
                    {
                        this.Validate();
                        this.PrepareCommand();
                        this.Prepare();
                    }

                    this.BeginExecution();
                    CacheReader reader = this.Build();
                    if (reader == null)
                    {
                        throw ErrorFactory3.I(ErrorCode.General, "The query cannot be executed: {0} is not supported.", new object[] { ConnectionFactory3.eC(this.statement.GetKind()) });
                    }

                    try
                    {
                        // If completion fails, the reader is closed through gF with its own errors
                        // ignored, and the original exception is rethrown.
                        reader = this.CompleteExecution(reader);
                    }
                    catch (System.Exception)
                    {
                        if (reader != null)
                        {
                            try
                            {
                                reader.gF();
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        throw;
                    }

                    // Completion is logged only at verbosity 2 or more and only when the reader,
                    // or the reader inside an iOP, is not a positioned cursor.
                    if (!IsPositionedCursor(reader) && this.options.GetVerbosity() >= 2)
                    {
                        ConnectionFactory3.p(this.connectionBase, this.statement, this.behavior, -1L, queryStart, this.redactor);
                    }

                    return reader;
                }
                catch (System.Exception ex)
                {
                    // The query and message are masked with the same "parameter" rules before
                    // logging at level 1, and the StringUtil.Rz(6) lines follow at level 5.
                    span.SF(ex);
                    this.EnsureRedactor();
                    string query = (this.statement == null) ? "<NULL>" : this.redactor.Redact(this.statement.GetSourceText(), "parameter");
                    string message = ExceptionFormatter.A(ex);
                    string redactedMessage = this.redactor.Redact(message, "parameter");
                    this.connectionBase.WriteLog(1, LogEntry.SqlMessage, "Query Failed: [{0}]. Error: {1}", new object[] { query, redactedMessage });
                    string[] lines = StringUtil.Rz(6);
                    foreach (string line in lines)
                    {
                        this.connectionBase.WriteLog(5, LogEntry.SqlMessage, line, new object[0]);
                    }

                    this.connection.GetTracer().dh(2, LogEntry.ExecGeneral, ex);
                    // LogException passes through unchanged; every other exception, including the
                    // unsupported-kind error above, is wrapped with its formatted message.
                    if (ex is LogException)
                    {
                        throw;
                    }

                    throw ErrorFactory3.f(ErrorCode.General, ex, message, new object[0]);
                }
            }
            finally
            {
                if (span != null)
                {
                    ((System.IDisposable)span).Dispose();
                }
            }
        }

        /// <summary>
        /// When StringUtil.NR reports the AllowPreparedStatement setting as enabled, this runs
        /// Validate, PrepareCommand and Prepare, then creates the request through the store chain
        /// with the timeout and parameters, and stores the result from RF. preparing is set for the
        /// whole call, so parameters are not bound during Prepare. Otherwise it just returns the
        /// current request, which may be null.
        /// </summary>
        public virtual QueryRequest MarkCommitted()
        {
            this.preparing = true;
            QueryRequest h;
            try
            {
                ConnectionCore a = this.GetStoreChain();
                bool o = !StringUtil.NR(this.connectionBase.GetStringSetting("AllowPreparedStatement"), false);
                if (!o)
                {
                    this.Validate();
                    this.PrepareCommand();
                    this.Prepare();
                    PlanOwner g = new PlanOwner(this.statement, this.commandType, (string)null, (string)null);
                    this.request = a.Ra(g);
                    this.request.SB(this.timeout);
                    this.request.SE(this.GetParameters());
                    this.result = a.RF(this.request);
                }

                h = this.request;
            }
            finally
            {
                this.preparing = false;
            }

            return h;
        }

        public QueryResult GetResult()
        {
            QueryResult a = this.result;
            return a;
        }

        public EvdeFenConnection GetConnection()
        {
            EvdeFenConnection a = this.connection;
            return a;
        }

        /// <summary>
        /// Must be called before Execute, since options, the tracer and all settings lookups come
        /// from this connection.
        /// </summary>
        public void SetConnection(EvdeFenConnection a)
        {
            this.connection = a;
            this.connectionBase = a;
            this.options = a.CreateCommandBuilder();
        }

        public SqlStatement GetStatement()
        {
            SqlStatement a = this.statement;
            return a;
        }

        /// <summary>
        /// Replaces only the statement; unlike SetStatement it does not rebind parameters.
        /// </summary>
        public virtual void ResetState(SqlStatement a)
        {
            this.statement = a;
        }

        public int GetCommandType()
        {
            int a = this.commandType;
            return a;
        }

        public void SetCommandType(int a)
        {
            this.commandType = a;
        }

        /// <summary>
        /// Pushed to an existing request at once; otherwise it is applied when MarkCommitted or
        /// CreateRequest builds one.
        /// </summary>
        public void SetTimeout(int a)
        {
            this.timeout = a;
            bool g = (this.request == null);
            if (!g)
            {
                this.request.SB(a);
            }
        }

        public int GetBehavior()
        {
            int a = this.behavior;
            return a;
        }

        public void SetBehavior(int a)
        {
            this.behavior = a;
        }

        public CommandParameterList GetParameters()
        {
            CommandParameterList a = this.parameters;
            return a;
        }

        /// <summary>
        /// A null list is accepted and stored as null. A parameter whose b() is 5 or 6 and whose
        /// value is a System.DateTime gets that value replaced, through M, by a string. A UTC value
        /// is first converted to local time, and ToString uses the current culture. Any failure is
        /// rethrown with the parameter's name. The caller's parameter objects are changed in place.
        /// </summary>
        public void SetParameters(CommandParameterList a)
        {
            bool t = (a != null);
            if (t)
            {
                BufferEnumerator<CommandParameter> v = a.M();
                try
                {
                    while (v.MoveNext())
                    {
                        CommandParameter g = v.Current;
                        t = ((((g.b() == 6) || (g.b() == 5)) && (g.A() is System.DateTime)));
                        if (t)
                        {
                            try
                            {
                                System.DateTime h = (System.DateTime)g.A();
                                string o = "";
                                t = (h.Kind == System.DateTimeKind.Utc);
                                if (t)
                                {
                                    o = h.ToLocalTime().ToString();
                                }
                                else
                                {
                                    o = h.ToString();
                                }

                                g.M((object)o);
                            }
                            catch (System.Exception p)
                            {
                                ErrorCode aj = ErrorCode.General;
                                System.Exception am = p;
                                string an = "Error parsing date value in parameter [{0]}]";
                                object[] ac = new object[1];
                                ac[0] = g.e();
                                throw ErrorFactory3.f(aj, am, an, ac);
                            }
                        }
                    }
                }
                finally
                {
                    if (v != null)
                    {
                        ((System.IDisposable)v).Dispose();
                    }
                }
            }

            this.parameters = a;
        }

        public void SetOptionOne(bool a)
        {
            this.optionOne = a;
        }

        public void SetOptionTwo(bool a)
        {
            this.optionTwo = a;
        }

        public void SetOptionThree(bool a)
        {
            this.optionThree = a;
        }

        /// <summary>
        /// The flag is set before cancelling so that IsCancelled is already true while the store
        /// chain handles the request, which may be null.
        /// </summary>
        public virtual void CancelExecution()
        {
            this.cancelled = true;
            this.GetStoreChain().Rv(this.request);
        }

        /// <summary>
        /// Calls kT on the request before dropping it; subclasses release their own resources first
        /// and then call this.
        /// </summary>
        public virtual void Cleanup()
        {
            bool a = (this.request == null);
            if (!a)
            {
                this.request.kT();
                this.request = null;
            }

            a = (this.state == null);
            if (!a)
            {
                this.state = null;
            }
        }

        public virtual void Initialize()
        {
            this.targetName = this.ResolveTarget();
        }

        public virtual int GetAffectedRows()
        {
            int a = this.affectedRows;
            return a;
        }

        public virtual bool UsesNormalizationRules()
        {
            bool a = true;
            return a;
        }

        /// <summary>
        /// Null until a request exists.
        /// </summary>
        public PlanOwner GetPlanOwner()
        {
            PlanOwner a = ((this.request != null) ? this.request.kk() : null);
            return a;
        }

        public void SetTag(string a)
        {
            this.tag = a;
        }

        public string GetTag()
        {
            string a = this.tag;
            return a;
        }

        public bool IsCancelled()
        {
            bool a = this.cancelled;
            return a;
        }

        /// <summary>
        /// Calls CreateStoreChain on every call; nothing is cached here.
        /// </summary>
        public ConnectionCore GetStoreChain()
        {
            ConnectionCore a = this.connectionBase.CreateStoreChain();
            return a;
        }

        /// <summary>
        /// Stored for CreateRequest and also copied onto an existing request right away; a null map
        /// is stored but copies nothing.
        /// </summary>
        public void SetRequestProperties(KeyedStore<string, string> a)
        {
            this.requestProperties = a;
            bool g = (this.request == null) || (a == null);
            if (!g)
            {
                ParamEnumerator h = a.G();
                while (h.aT())
                {
                    string o = (string)h.aR();
                    string p = a.e(o);
                    this.request.iJ(o, p);
                }
            }
        }

        public IVisitContext GetVisitContext()
        {
            bool g = (this.visitContext == null);
            if (g)
            {
                this.visitContext = new sa(this.connection);
            }

            IVisitContext h = this.visitContext;
            return h;
        }

        public SecretRedactor GetRedactor()
        {
            bool g = (this.redactor == null);
            if (g)
            {
                this.EnsureRedactor();
            }

            SecretRedactor h = this.redactor;
            return h;
        }

        /// <summary>
        /// With no parsed node, or a statement matching none of the cases below, the result is the
        /// empty name from ObjectName.U("").QT(). Passthrough mode uses the node's NN(). Otherwise
        /// command type 1 or a truncate uses NN() passed through f() when it is non-null, and an
        /// insert uses NN() unchanged. For example, a non-passthrough UPDATE with command type 2
        /// gets the empty name.
        /// </summary>
        public static ObjectName ResolveTargetName(ConnectionBase2 a, SqlStatement g, int h)
        {
            bool t = (g.GetNode() == null);
            ObjectName p;
            if (t)
            {
                p = ObjectName.U("").QT();
            }
            else
            {
                t = a.CreateCommandBuilder().IsPassthrough();
                if (t)
                {
                    t = (g.GetNode() != null);
                    if (t)
                    {
                        p = g.GetNode().NN();
                    }
                    else
                    {
                        p = ObjectName.U("").QT();
                    }
                }
                else
                {
                    t = ((h != 1) && (g.AsTruncate() == null));
                    if (!t)
                    {
                        ObjectName o = g.GetNode().NN();
                        t = o == null;
                        if (!t)
                        {
                            o = o.f();
                        }

                        p = o;
                    }
                    else
                    {
                        t = (g.AsInsert() != null);
                        if (t)
                        {
                            p = g.GetNode().NN();
                        }
                        else
                        {
                            p = ObjectName.U("").QT();
                        }
                    }
                }
            }

            return p;
        }

        /// <summary>
        /// A QueryDialect setting that is a StatementContext goes to DriverProvider.U and anything
        /// else is cast to string for DriverProvider.D. A missing setting means "Sqlite". Any
        /// error, including a failed string cast, is rethrown through
        /// ExceptionFactory.WrapWithOption.
        /// </summary>
        protected internal static DriverProvider GetDeletedRows()
        {
            try
            {
                object a = (ConnectorSetup.DefaultSettings.r(ContextKey.QueryDialect));
                bool o = (null == a);
                DriverProvider h;
                if (!o)
                {
                    o = (a is StatementContext);
                    if (o)
                    {
                        h = (DriverProvider.U((StatementContext)a));
                    }
                    else
                    {
                        h = (DriverProvider.D((string)a));
                    }
                }
                else
                {
                    h = (DriverProvider.D("Sqlite"));
                }

                return h;
            }
            catch (System.Exception g)
            {
                throw ExceptionFactory.WrapWithOption(g, ErrorCode.General);
            }
        }

        /// <summary>
        /// With telemetry enabled and product settings present, a Select is reported to V with 1, 1
        /// and an Insert, Update or Delete with 2, 1; other kinds report nothing.
        /// </summary>
        protected internal virtual void BeginExecution()
        {
            this.startTime = Clock.j();
            bool h = this.options.IsTelemetryDisabled();
            if (!h)
            {
                ProductSettings g = DriverSettings.GetProductSettings();
                h = (g == null);
                if (!h)
                {
                    h = (this.statement == null);
                    if (!h)
                    {
                        StatementKind o = this.statement.GetKind();
                        h = !(StatementKind.Select == o);
                        if (!h)
                        {
                            g.V((DbConnection2)(this.connectionBase), 1, 1);
                        }
                        else
                        {
                            h = !((StatementKind.Insert == o) || (StatementKind.Update == o) || (StatementKind.Delete == o));
                            if (!h)
                            {
                                g.V((DbConnection2)(this.connectionBase), 2, 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With telemetry active, a positive gv() count from the reader is reported to V with 4,
        /// and errors reading it count as 0. The reader is then wrapped by the interfaces it
        /// implements. Both checks run first because a reader with both interfaces would also pass
        /// each single check. With telemetry off, no settings or a null reader, it is returned
        /// unchanged.
        /// </summary>
        protected internal virtual CacheReader CompleteExecution(CacheReader a)
        {
            bool t = (this.options.IsTelemetryDisabled());
            CacheReader proxied;
            if (!t)
            {
                ProductSettings g = DriverSettings.GetProductSettings();
                t = g == null;
                if (!t)
                {
                    int h = 0;
                    t = (a == null);
                    if (!t)
                    {
                        try
                        {
                            h = a.gv();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    t = h <= 0;
                    if (!t)
                    {
                        g.V((DbConnection2)this.connectionBase, 4, h);
                    }

                    t = !(a is IBufferedSource) || !(a is IBufferedMarker);
                    if (!t)
                    {
                        proxied = new iOM(this.connectionBase, a, g);
                        return proxied;
                    }
                    t = !(a is IBufferedSource);
                    if (!t)
                    {
                        proxied = new iOx(this.connectionBase, a, g);
                        return proxied;
                    }
                    t = !(a is IBufferedMarker);
                    if (!t)
                    {
                        proxied = new iOs(this.connectionBase, a, g);
                        return proxied;
                    }
                    t = (a == null);
                    if (!t)
                    {
                        proxied = new iOP(this.connectionBase, a, g);
                        return proxied;
                    }
                }
            }

            proxied = a;
            return proxied;
        }

        /// <summary>
        /// The target name is recomputed only when ProcessValues reports that the statement
        /// changed.
        /// </summary>
        public virtual void Prepare()
        {
            this.BindCurrentParameters();
            bool a = !this.ProcessValues();
            if (!a)
            {
                this.targetName = this.ResolveTarget();
            }
        }

        protected internal virtual void PrepareCommand()
        {
        }

        /// <summary>
        /// On a connection with HasCachedFlag and with checkOperations on, the ReadOnlyMask
        /// operation flag is required, otherwise a PASSTHROUGH unsupported error is thrown.
        /// </summary>
        public virtual void Validate()
        {
            bool a = !(this.connection.HasCachedFlag());
            if (!a)
            {
                a = !(this.checkOperations) || this.connection.HasOperationFlag(EvdeFenConnection.ReadOnlyMask);
                if (!a)
                {
                    throw CreateUnsupportedError("Statement", "PASSTHROUGH");
                }
            }
        }

        protected internal virtual void EnsureReady()
        {
        }

        /// <summary>
        /// Returns true when any step changed the statement. Rewriting is skipped in passthrough
        /// mode or without a parsed node. The function rewriter comes from the FunctionRewriter
        /// setting, or a new default one. iJC runs only when EnableQueryRewrite is on.
        /// RegenerateSql rebuilds the SQL text through the dialect provider and swaps the statement
        /// through SetStatement, which rebinds parameters.
        /// </summary>
        public virtual bool ProcessValues()
        {
            bool a = false;
            bool ac = false;
            bool ae = (this.options.IsPassthrough() || (this.statement.GetNode() == null));
            if (!ae)
            {
                FunctionRewriterBase g = FunctionRewriterBase.t((FunctionRewriterBase)this.connectionBase.GetRawSetting(ContextKey.FunctionRewriter));
                ae = (g != null);
                if (!ae)
                {
                    g = new FunctionRewriterBase();
                }

                g.K(this.connectionBase);
                a |= g.lW(this.statement);
                ae = !this.connectionBase.GetBoolSettingOr(ContextKey.EnableQueryRewrite, false);
                if (!ae)
                {
                    iJC h = new iJC(this.connectionBase);
                    a |= h.lW(this.statement);
                }

                ae = !this.connectionBase.GetBoolSettingOr(ContextKey.RegenerateSql, false);
                if (!ae)
                {
                    string o = CacheStatementBase.GetDeletedRows().pJ(this.statement.GetNode());
                    this.SetStatement(new SqlStatement(o, (SqlStatement2)this.statement.GetNode().NB(), this.statement.GetKind()));
                    a = true;
                }

                // Checked again because regeneration may have replaced the statement.
                ae = (this.statement.GetNode() == null);
                if (!ae)
                {
                    a |= this.RewriteQuery();
                }
            }

            int p = StringUtil.Nc(this.connectionBase.GetStringSetting("MaxRows"), -1);
            // The MaxRows limit applies only to a plain non-command Select with behavior 0 outside
            // passthrough and a non-negative setting; a result of -1 from StringUtil.Nc skips it.
            ae = ((this.behavior == 0) && !this.statement.IsCommand() && !this.options.IsPassthrough() && (this.statement.GetKind() == StatementKind.Select) && (p >= 0));
            if (!ae)
            {
                ac = (a);
                return ac;
            }

            QueryBlock t = this.statement.AsQueryBlock();
            // An existing start position above 0 is left as it is.
            ae = (t.StartPosition() <= 0);
            if (!ae)
            {
                ac = (a);
                return ac;
            }

            iMa v = new iMa();
            v.lW(this.statement);
            ae = v.A();
            if (!ae)
            {
                ac = (a);
                return ac;
            }

            QueryBlock w = this.statement.AsQueryBlock();
            // The limit is written as a numeric literal; MaxRows "100" becomes a Number expression
            // with text "100".
            w.SetStartExpression(new ParameterExpression(ValueKind.Number, "" + p));
            a = true;
            ac = (a);
            return ac;
        }

        public virtual void ApplyNormalization(SqlStatement a)
        {
            // Uses the connection's NormalizationRules setting when UsesNormalizationRules is
            // true, which it always is in this class, and NormalizationRules.cbs otherwise.
            string[] g = (this.UsesNormalizationRules()) ? (string[])this.connectionBase.GetRawSetting(ContextKey.NormalizationRules) : NormalizationRules.cbs;
            NormalizationRules h = NormalizationRules.j(g);
            SqlStatement.NormalizeStatement(a, (DbConnection2)this.connectionBase, h);
        }

        protected internal void Normalize(SqlStatement a, NormalizationRules g)
        {
            SqlStatement.NormalizeStatement(a, (DbConnection2)this.connectionBase, g);
        }

        public void BindCurrentParameters()
        {
            // After the two negations, binding happens only when neither preparing nor
            // ArgumentChecks.e(behavior) is true.
            bool a = (this.preparing || ArgumentChecks.e(this.behavior));
            a = !a;
            bool g = !a;
            if (!g)
            {
                this.BindParameterValues(this.statement, this.parameters, this.connectionBase.GetConnectionInfo());
            }
        }

        public ObjectName ResolveTarget()
        {
            ObjectName a = CacheStatementBase.ResolveTargetName(this.connectionBase, this.statement, this.commandType);
            return a;
        }

        public virtual KeyedStore<string, ColumnCollection> GetReferenceMap()
        {
            // Fetched once and only when a target name exists; otherwise it stays null.
            bool g = (this.referenceMap != null || this.targetName == null);
            if (!g)
            {
                this.referenceMap = this.connectionBase.GetReferenceMap(this.statement.GetNode());
            }

            KeyedStore<string, ColumnCollection> h = this.referenceMap;
            return h;
        }

        /// <summary>
        /// Rebinds at once so a replacement statement carries the current parameter values.
        /// </summary>
        protected internal void SetStatement(SqlStatement a)
        {
            this.statement = a;
            this.BindCurrentParameters();
        }

        protected internal bool RewriteQuery()
        {
            iJJ a = new iJJ(this.GetConnection());
            try
            {
                return a.lW(this.statement);
            }
            catch (System.Exception g)
            {
                throw ExceptionFactory.WrapWithOption(g, ErrorCode.General);
            }
        }

        /// <summary>
        /// Skipped for a real database or an empty list; the list defaults to catalog and schema.
        /// When both skip settings are on, nothing runs. Otherwise each part is checked only if it
        /// is listed and not skipped; a list of just "schema" turns catalog checking off.
        /// </summary>
        protected internal void ValidateIdentifiers()
        {
            ConnectionBase2 v = this.connectionBase;
            ContextKey w = ContextKey.ValidatedIdentifiers;
            string[] a = v.GetStringArrayOr(w, new string[] { "catalog", "schema" });
            bool t = this.options.IsRealDb() || (a.Length <= 0);
            if (!t)
            {
                bool g = (this.connectionBase.GetBoolSettingOr(ContextKey.SkipCatalogValidation, false));
                bool h = (this.connectionBase.GetBoolSettingOr(ContextKey.SkipSchemaValidation, false));
                t = ((this.statement == null) || (this.statement.GetNode() == null));
                if (!t)
                {
                    t = (!(g) || !(h));
                    if (t)
                    {
                        IdentifierValidator o = new IdentifierValidator(this.connectionBase);
                        t = (!(g) && (StringUtil.NQ(a, "catalog")));
                        if (!t)
                        {
                            o.SetValidateCatalog(false);
                        }

                        t = (!(h) && (StringUtil.NQ(a, "schema")));
                        if (!t)
                        {
                            o.SetValidateSchema(false);
                        }

                        ColumnResolver p = new ColumnResolver((DbConnection2)this.connectionBase, null);
                        p.Visit(this.statement.GetNode(), o);
                    }
                }
            }
        }

        /// <summary>
        /// Only parameter expressions whose U() is true are bound. A match by name gets an
        /// AggregateCall built from the parameter's b(), A() and the settings. A name with no match
        /// throws unless AllowUserVariables is on, in which case it is left unbound.
        /// </summary>
        protected internal void BindParameterValues(SqlStatement a, CommandParameterList g, Settings h)
        {
            bool v = ((a == null) || (a.GetNode() == null));
            if (!v)
            {
                BufferList<ParameterExpression> o = a.GetNode().U();
                v = (o == null);
                if (!v)
                {
                    BufferEnumerator<ParameterExpression> p = o.M();
                    try
                    {
                        while (p.MoveNext())
                        {
                            ParameterExpression q = p.Current;
                            v = q.U();
                            if (!v)
                            {
                                continue;
                            }

                            CommandParameter t = this.FindParameter(g, q.w());
                            v = t == null;
                            if (!v)
                            {
                                q.y(new AggregateCall(t.b(), t.A(), h));
                            }
                            else
                            {
                                v = this.connectionBase.GetBoolSetting("AllowUserVariables", false);
                                if (!v)
                                {
                                    ErrorCode w = ErrorCode.General;
                                    string ac = "Unable to bind the parameter: {0}.";
                                    object[] ae = new object[1];
                                    ae[0] = q.w();
                                    throw ErrorFactory3.I(w, ac, ae);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (p != null)
                        {
                            ((System.IDisposable)p).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null request from Ra gets no timeout, properties or log tag and is returned as null.
        /// </summary>
        protected internal virtual QueryRequest CreateRequest(ConnectionCore a, PlanOwner g)
        {
            QueryRequest h = a.Ra(g);
            bool o = h == null;
            if (!o)
            {
                h.SB(this.timeout);
                o = (this.requestProperties == null);
                if (!o)
                {
                    ParamEnumerator p = this.requestProperties.G();
                    while (p.aT())
                    {
                        string t = (string)p.aR();
                        string v = this.requestProperties.e(t);
                        h.iJ(t, v);
                    }
                }
            }

            if (h != null)
                this.connection.SetLogFileTag(h.ki());
            QueryRequest ac = h;
            return ac;
        }

        /// <summary>
        /// Runs a separate ixs statement through the full Execute path and always closes its
        /// reader, even when execution fails after the reader exists.
        /// </summary>
        protected internal void ResetSchemaCache()
        {
            CacheReader a = null;
            try
            {
                ixs g = new ixs();
                g.SetConnection(this.connection);
                g.ResetState(SqlStatement.Parse("RESET SCHEMA CACHE"));
                g.SetCommandType(1);
                a = g.Execute(new CommandParameterList());
            }
            finally
            {
                bool h = a == null;
                if (!h)
                {
                    a.gF();
                }
            }
        }

        /// <summary>
        /// The template is built from the first connection passed and is reused for later calls
        /// even if a differs. NormalizeNames is set from the connection setting once, and each call
        /// gets a copy pointed at g.
        /// </summary>
        protected internal ColumnResolver GetColumnResolver(ConnectionBase2 a, SqlStatement2 g)
        {
            bool t = (this.columnResolver == null);
            if (t)
            {
                this.columnResolver = new ColumnResolver((DbConnection2)a, null);
                bool h = this.connection.GetBoolSettingOr(ContextKey.NormalizeColumnNames, false);
                t = !h;
                if (!t)
                {
                    this.columnResolver.SetFlags(ColumnResolver.ResolveOptions.NormalizeNames);
                }
            }

            ColumnResolver o = this.columnResolver.CreateCopy();
            o.ResetSource(g);
            ColumnResolver p = o;
            return p;
        }

        protected internal virtual ColumnDefinition[] GetColumns(IVisitContext a)
        {
            // Requires targetName, set by Initialize or Prepare; a null target fails here.
            ColumnDefinition[] g = a.Wp(this.targetName.V(), this.targetName.n(), this.targetName.H());
            return g;
        }

        /// <summary>
        /// The error is returned, not thrown. A readonly connection always gets the SELECT-only
        /// message, otherwise the message names the operation in g.
        /// </summary>
        protected internal System.Exception CreateUnsupportedError(string a, string g)
        {
            System.Exception h;
            bool o = !this.connection.GetBoolSetting("readonly", false);
            if (!o)
            {
                h = ErrorFactory3.I(ErrorCode.General, "The read-only data source supports only SELECT queries.", new object[0]);
            }
            else
            {
                ErrorCode t = ErrorCode.General;
                string v = "The provider does not allow the \"{0}\" operation.";
                object[] p = new object[1];
                p[0] = g;
                h = ErrorFactory3.I(t, v, p);
            }

            return h;
        }

        private static bool IsPositionedCursor(CacheReader a)
        {
            CacheReader g;
            // Only one iOP layer is unwrapped through Td; other wrappers are checked as they are.
            bool h = !(a is iOP);
            if (!h)
            {
                g = ((iOP)a).Td();
            }
            else
            {
                g = a;
            }

            h = ((g is IPositionCursor) && ((IPositionCursor)g).Rz());
            return h;
        }

        private CommandParameter FindParameter(CommandParameterList a, string g)
        {
            for (int h = 0; h < a.L(); h++)
            {
                CommandParameter o = a.w(h);
                if (o == null || o.e() == null)
                {
                    continue;
                }

                int p = g.StartsWith("@") ? 1 : 0;
                string t = o.e();
                int v = t.StartsWith("@") ? 1 : 0;
                if (StringUtil.dg(g, p, t, v))
                {
                    return o;
                }
            }

            return null;
        }

        private void EnsureRedactor()
        {
            bool h = this.redactor != null;
            if (h)
            {
            }
            else
            {
                this.redactor = new SecretRedactor();
                // Starts from the fixed verifier names; for a stored procedure, each parameter
                // whose L() is true adds its M() as a key. Errors reading procedure parameters are
                // ignored.
                this.redactor.AddKeys(StringUtil.So(SecretRedactor.VerifierNames));
                h = (this is StoredProcedureStatement);
                if (h)
                {
                    try
                    {
                        ParameterInfo2[] o = ((StoredProcedureStatement)this).GetProcedureParameters().L();
                        foreach (ParameterInfo2 a in o)
                        {
                            h = a.L();
                            if (h)
                            {
                                this.redactor.AddKey(a.M());
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Visited over the statement's names by ColumnResolver. A name with nl() true must match
        /// the connection's catalog, and must match either the connection's schema or the user
        /// views schema. Either check can be turned off, and a null catalog or schema part always
        /// passes.
        /// </summary>
        internal sealed class IdentifierValidator : ResultBuilder
        {
            private ConnectionBase2 connection;

            private bool validateCatalog;

            private bool validateSchema;

            /// <summary>
            /// Never set, so comparisons always go through StringUtil.Nu rather than Equals.
            /// </summary>
            private bool caseSensitive;

            private string catalog;

            private string schema;

            private string userViewsSchema;

            public IdentifierValidator(ConnectionBase2 a)
            {
                this.connection = a;
                this.validateCatalog = true;
                this.validateSchema = true;
            }

            public void SetValidateCatalog(bool a)
            {
                this.validateCatalog = a;
            }

            public void SetValidateSchema(bool a)
            {
                this.validateSchema = a;
            }

            public void gv(ResourceMapper a, ObjectName g)
            {
                bool h = !(g.nl());
                if (!h)
                {
                    h = !(this.validateCatalog);
                    if (!h)
                    {
                        h = (g.V() == null) || (NamesMatch(GetCatalog(), g.V()));
                        if (!h)
                        {
                            ErrorCode t = ErrorCode.General;
                            string v = "The catalog name '{0}' is invalid.";
                            object[] p = new object[1];
                            p[0] = (object)g.V();
                            throw ErrorFactory3.I(t, v, p);
                        }
                    }

                    h = !(this.validateSchema);
                    if (!h)
                    {
                        h = (g.n() == null) || (NamesMatch(this.GetSchema(), g.n())) || (NamesMatch(GetUserViewsSchema(), g.n()));
                        if (!h)
                        {
                            ErrorCode ac = ErrorCode.General;
                            string ae = "The schema name '{0}' is invalid.";
                            object[] ag = new object[1];
                            ag[0] = (object)g.n();
                            throw ErrorFactory3.I(ac, ae, ag);
                        }
                    }
                }
            }

            /// <summary>
            /// Two nulls match; a single null never does.
            /// </summary>
            private bool NamesMatch(string a, string g)
            {
                bool o;
                bool h = (a != null) && (g != null);
                if (!h)
                {
                    o = (a == null) && (g == null);
                }
                else
                {
                    h = !(this.caseSensitive);
                    if (!h)
                    {
                        o = ((a != null) && (a.Equals(g)));
                    }
                    else
                    {
                        o = (StringUtil.Nu(a, g));
                    }
                }

                return o;
            }

            private string GetCatalog()
            {
                // Cached on first use, but a null from the connection is fetched again on each
                // call.
                bool g = (this.catalog == null);
                if (g)
                {
                    this.catalog = this.connection.GetCatalog();
                }

                string h = this.catalog;
                return h;
            }

            private string GetSchema()
            {
                bool g = (this.schema == null);
                if (g)
                {
                    this.schema = this.connection.GetSchema();
                }

                string h = this.schema;
                return h;
            }

            private string GetUserViewsSchema()
            {
                bool g = (userViewsSchema == null);
                if (g)
                {
                    // Falls back to "UserViews" when StringUtil.lS reports the setting as such.
                    this.userViewsSchema = this.connection.GetStringSetting("UserViewsSchemaName");
                    g = (StringUtil.lS(this.userViewsSchema));
                    if (g)
                    {
                        userViewsSchema = "UserViews";
                    }
                }

                string h = this.userViewsSchema;
                return h;
            }
        }
    }
}
