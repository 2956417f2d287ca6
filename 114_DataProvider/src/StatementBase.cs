/*
 * Base statement pipeline. Initialize stores the session, request and mode and computes CacheKey.
 * Execute logs the query, registers with the driver and, only when ActiveReader is null, calls
 * ValidateQuery, PreExecute and PrepareCache. It then calls StartTiming, the subclass's
 * CreateResult and ProcessResult, and every failure is rethrown as DataAccessException.
 * PrepareCache applies the date format and query rewriting, and recomputes CacheKey when a rewrite
 * reports a change. The class also keeps a per-statement bag of custom parameters with
 * case-insensitive keys.
 */
namespace DataProvider
{
    using System;
    using System.Data;

    internal abstract class StatementBase : StatementBase2, IMetaDataListener
    {
        protected internal MongoConnection Session;
        protected internal ILogger Trace;
        /// <summary>
        /// Starts empty, and Execute replaces it with whatever it is given, including null.
        /// </summary>
        protected internal QueryParameters Arguments = new QueryParameters();
        protected internal int Offset;
        protected internal CommandText Request;
        protected internal int ExecutionMode;
        protected internal bool IsOpen;
        protected internal IRecordCursor Result;
        protected internal TableRef CacheKey;
        protected internal TypedHashtable<string, ScriptText> ColumnMap;
        protected internal CommandRequest ActiveReader;
        private bool dateFormatApplied;
        private ReaderBase binder;
        private TypedHashtable<string, object> customParameters;
        /// <summary>
        /// Set by StartTiming just before CreateResult. CacheStatement passes it to BulkInserter.l.
        /// </summary>
        public long StartTicks;

        protected internal StatementBase() { Offset = 0; }
        protected internal abstract IRecordCursor CreateResult();
        /// <summary>
        /// 设置引用对象
        /// </summary>
        public void Attach(IMetaDataListener p0) { }
        /// <summary>
        /// 获取引用对象
        /// </summary>
        public IMetaDataListener DefaultLink() { IMetaDataListener val = null; return val; }
        /// <summary>
        /// 执行指定的语句
        /// </summary>
        public virtual IRecordCursor Execute(QueryParameters p0)
        {
            // Trace is refreshed from the session on each call, so subclasses see the current
            // configuration.
            Trace = Session.GetConfiguration();
            Arguments = p0;
            long startTime = 0;
            // Logging is on only at verbosity 2 or higher. startTime stays 0 otherwise and is
            // still passed to BulkInserter.l.
            bool writeLog = (Session.GetVerbosity() >= 2);
            if (writeLog)
            {
                startTime = Clock.u();
                Session.Log(String.Format("Executing query: [{0}].", Request.q()), 2);
                // Each entry is N(), or the index when N() is null, then " = " and B(), or "null"
                // when B() is null. For example, two parameters whose N() are null and p, the
                // second with a null B(), log as "0 = …, p = null".
                if (Arguments != null && Arguments.B() > 0)
                {
                    TextBuilder stringBuffer = new TextBuilder();
                    int i = 0;
                    while (i < Arguments.B())
                    {
                        QueryParameter parameter = Arguments.X(i);
                        if (i > 0)
                        {
                            stringBuffer.tx(", ");
                        }
                        stringBuffer.tx(parameter.N() == null ? String.Empty + i : parameter.N());
                        stringBuffer.tx(" = ");
                        stringBuffer.tx(parameter.B() == null ? "null" : parameter.B());
                        i++;
                    }
                    Session.Log(String.Format("Parameter: {0}", stringBuffer), 2);
                }
            }
            Database executor = Session.GetDriver();
            executor.Vb(this);
            try
            {
                // With an ActiveReader set, validation and preparation are skipped, and execution
                // goes straight to timing and CreateResult.
                if (ActiveReader == null)
                {
                    this.ValidateQuery();
                    this.PreExecute();
                    this.PrepareCache();
                }
                this.StartTiming();
                IRecordCursor val = this.CreateResult();
                // A null cursor is treated as unsupported, and the message uses Request.E().
                if (val == null)
                {
                    throw CacheErrors.W("ExecuteException", "The query cannot be executed: {0} is not supported.", Request.E());
                }
                Result = ProcessResult(val);
                // The timing log is skipped for IBufferedState cursors whose am() is true.
                if (!(val is IBufferedState && ((IBufferedState)val).am()))
                {
                    if (Session.GetVerbosity() >= 2)
                    {
                        BulkInserter.l(Session, Request, Offset, -1, startTime);
                    }
                }
                return Result;
            }
            catch (System.Exception exce)
            {
                String query = (Request == null) ? "<NULL>" : Request.q();
                Session.Log("Query Failed: [" + query + "]. Error: " + ErrorMessages2.Y(exce), 0);
                throw new DataAccessException("EvdeFenStatement", ErrorMessages2.Y(exce));
            }
        }
        /// <summary>
        /// 获取远程连接
        /// </summary>
        public MongoConnection GetSession() { MongoConnection val = Session; return val; }
        public CommandText GetRequest() { CommandText val = Request; return val; }
        public int GetExecutionMode() { int val = ExecutionMode; return val; }
        public int GetOffset() { int val = Offset; return val; }
        public void SetOffset(int p0) { Offset = p0; }
        /// <summary>
        /// 获取参数集合
        /// </summary>
        public QueryParameters GetArguments() { QueryParameters val = Arguments; return val; }
        /// <summary>
        /// Parameters with T() of 5 or 6 whose B() is a DateTime get a string through E(). A UTC
        /// value is first converted to local time, then formatted with the default
        /// DateTime.ToString. The list is stored even when it is null.
        /// </summary>
        public void SetArguments(QueryParameters p0)
        {
            if (p0 != null)
            {
                Enumerator2<QueryParameter> var = p0.K();
                try {
                    while (var.MoveNext())
                    {
                        QueryParameter parameter = var.Current;
                        if (((parameter.T() == 6 || parameter.T() == 5)) && (parameter.B() is DateTime))
                        {
                            try
                            {
                                DateTime date = (DateTime)parameter.B();
                                string value = "";
                                if (date.Kind == DateTimeKind.Utc)
                                {
                                    value = date.ToLocalTime().ToString();
                                }
                                else
                                {
                                    value = date.ToString();
                                }
                                parameter.E(value);
                            }
                            catch (Exception)
                            {
                                // Any failure while converting is reported with the parameter's
                                // N() in the message.
                                throw new DataAccessException("Error", CacheErrors.T("Error parsing date value in parameter [{0}]", new object[1] { parameter.N() }));
                            }
                        }
                    }
                } finally {
                    if (var != null) ((System.IDisposable) var).Dispose();
                }
            }
            this.Arguments = p0;
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public virtual void Release()
        {
            if (Result != null)
            {
                Result.Close();
                Result = null;
            }
            if (ActiveReader != null)
            {
                IRecordCursor resultSet = ActiveReader.X();
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception) { }
                }
            }
            ActiveReader = null;
            if (customParameters != null)
            {
                customParameters = null;
            }
        }
        /// <summary>
        /// CacheKey is computed last because BuildCacheKey reads the Session, Request and
        /// ExecutionMode just assigned.
        /// </summary>
        public virtual void Initialize(MongoConnection p0, CommandText p1, int p2)
        {
            Session = p0;
            Request = p1;
            ExecutionMode = p2;
            CacheKey = this.ComputeCacheKey();
        }
        /// <summary>
        /// 与执行相关联的元数据
        /// </summary>
        public void SetParameter(string p0, object p1)
        {
            if (!string.IsNullOrEmpty(p0))
            {
                if (customParameters == null)
                {
                    customParameters = new TypedHashtable<string, object>();
                }
                string nameOfProperty = p0.ToLower();
                if (customParameters.ContainsKey(nameOfProperty))
                {
                    if (p1 == null)
                    {
                        customParameters.RemoveKey(nameOfProperty);
                    }
                    else
                    {
                        customParameters.Replace(nameOfProperty, p1);
                    }
                }
                else
                {
                    customParameters.Replace(nameOfProperty, p1);
                }
            }
        }
        /// <summary>
        /// Returns null for a null or empty key or when no parameter was ever set. Otherwise the
        /// lookup uses the same lower-cased key as SetParameter.
        /// </summary>
        public object GetParameter(string p0)
        {
            object result;
            if (!string.IsNullOrEmpty(p0) && customParameters != null)
            {
                String nameOfProperty = p0.ToLower();
                result = customParameters.Lookup(nameOfProperty);
            }
            else
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Creates the binder once, from the Type stored under setting 12, through Activator. While
        /// that setting is null, it returns null and tries again on the next call.
        /// </summary>
        internal ReaderBase CreateBinder()
        {
            if (binder == null)
            {
                object o = ProviderBootstrap.Settings.E((ConfigKey)12);
                if (o != null)
                {
                    binder = (ReaderBase) System.Activator.CreateInstance((Type) o);
                }
            }
            ReaderBase val = binder;
            return val;
        }
        /// <summary>
        /// Cases are tested in order. No K() gives a new TableRef(NameUtil.dT). Tracing enabled
        /// gives K().GetTable(). Mode 1, or a non-null bE(), gives that table's root, or null when
        /// the table is null. A non-null by() gives the table itself, and anything else falls back
        /// to the NameUtil.dT TableRef.
        /// </summary>
        public static TableRef BuildCacheKey(MongoConnection p0, CommandText p1, int p2)
        {
            TableRef val;
            if (p1.K() == null)
            {
                val = new TableRef(NameUtil.dT);
            }
            else
            {
                if (p0.IsTraceEnabled())
                {
                    if (p1.K() != null)
                    {
                        val = p1.K().GetTable();
                    }
                    else
                    {
                        val = new TableRef(NameUtil.dT);
                    }
                }
                else if (p2 == 1 || (p1.bE() != null))
                {
                    TableRef table = p1.K().GetTable();
                    if (table != null)
                    {
                        table = table.GetRoot();
                    }
                    val = table;
                }
                else if (p1.by() != null)
                {
                    val = p1.K().GetTable();
                }
                else
                {
                    val = new TableRef(NameUtil.dT);
                }
            }
            return val;
        }
        /// <summary>
        /// Registers the new Database with Vb, as Execute does with the session driver.
        /// </summary>
        public Database CreateStatement(NN p0)
        {
            Database val;
            val = Session.X(p0);
            val.Vb(this);
            return val;
        }
        /// <summary>
        /// The dialect name comes from setting 29 and defaults to "Sqlite". Lookup failures are
        /// rethrown as DataAccessException.
        /// </summary>
        protected internal static SqlDialect2 CreateCacheProvider()
        {
            try
            {
                return SqlDialect2.ForName(ProviderBootstrap.Settings.N((ConfigKey)29, "Sqlite"));
            }
            catch (System.Exception exce)
            {
                throw new DataAccessException(NameUtil.qX, ErrorMessages2.Y(exce));
            }
        }
        private static QueryOptions LoadQueryOptions()
        {
            // Setting 42 defaults to an empty array when absent.
            string[] options = ProviderBootstrap.Settings.l((ConfigKey)42, new string[0]);
            QueryOptions val = QueryOptions.l(options);
            return val;
        }
        protected internal virtual void StartTiming()
        {
            this.StartTicks = Clock.u();
        }
        protected internal virtual IRecordCursor ProcessResult(IRecordCursor p0)
        {
            IRecordCursor val;
            val = p0;
            return val;
        }
        /// <summary>
        /// The date format is applied before the rules. CacheKey is recomputed only when ApplyRules
        /// reports a change, since a rewrite may replace Request.
        /// </summary>
        protected internal virtual void PrepareCache()
        {
            this.ApplyDateFormat();
            if (this.ApplyRules())
            {
                CacheKey = this.ComputeCacheKey();
            }
        }
        protected internal virtual void PreExecute() { }
        protected internal virtual void ValidateQuery() { }
        /// <summary>
        /// Without tracing and with K() present, a TimestampFunctionRewriter (cloned from setting
        /// 22, or new) runs over the request. When setting 6 is true, the request is also replaced
        /// by the text of BuildTableReference(K()) and counted as a change. PreEvaluate then runs
        /// on the possibly replaced request, and the result is true if any step reported a change.
        /// </summary>
        public virtual bool ApplyRules()
        {
            bool opt = false;
            if (!(Session.IsTraceEnabled()) && Request.K() != null)
            {
                TimestampFunctionRewriter instance = TimestampFunctionRewriter.CloneRewriter((TimestampFunctionRewriter) ProviderBootstrap.Settings.E((ConfigKey)22));
                if (instance == null)
                {
                    instance = new TimestampFunctionRewriter();
                }
                instance.SetContext(Session);
                opt |= instance.s(Request);
                if (ProviderBootstrap.Settings.o((ConfigKey) 6, false))
                {
                    String query = CreateCacheProvider().BuildTableReference(Request.K());
                    this.SetRequest(CommandText.r(query));
                    opt = true;
                }
            }
            if (Request.K() != null)
            {
                opt |= this.PreEvaluate();
            }
            return opt;
        }
        /// <summary>
        /// A failure to load or apply options is only logged as a warning at level 2, and p0 is
        /// left as it was.
        /// </summary>
        public virtual void ApplyOptions(CommandText p0)
        {
            try {
                QueryOptions options = LoadQueryOptions();
                if (options != null)
                {
                    p0.G(options);
                }
            } catch (System.Exception exce) {
                Session.Log("Warning: " + NameUtil.Ag(exce), 2);
            }
        }
        public void ApplyDateFormat()
        {
            // Skipped when dateFormatApplied is true or HandleFactory.K(Offset) holds. The format
            // comes from setting 65, with the shown pattern as its default.
            if (dateFormatApplied == false && !HandleFactory.K(Offset))
            {
                BulkInserter.H(Request, Arguments, ProviderBootstrap.Settings.N((ConfigKey)65, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
            }
        }
        protected internal TableRef ComputeCacheKey()
        {
            TableRef val;
            val = StatementBase.BuildCacheKey(Session, Request, ExecutionMode);
            return val;
        }
        protected internal virtual TypedHashtable<string, ScriptText> GetColumnMap()
        {
            // Computed once, and only when CacheKey is set. The map comes from
            // Session.E(Request.K()).
            if (ColumnMap == null && CacheKey != null)
            {
                Collection<JoinClause> sortedCatalogList = null;
                Collection<TableRef> tableList = null;
                if (Request.T() != null)
                {
                    sortedCatalogList = Request.T().GetBindings();
                    if (Request.T() is SelectStatement)
                    {
                        tableList = ((SelectStatement) Request.T()).GetSources();
                    }
                }
                ColumnMap = Session.E(Request.K());
            }
            return ColumnMap;
        }
        /// <summary>
        /// Setting a new request always reapplies the date format to it.
        /// </summary>
        protected internal void SetRequest(CommandText p0)
        {
            Request = p0;
            ApplyDateFormat();
        }
        /// <summary>
        /// Throws only when p2.K and p2.tO both hold for the column name and the session setting
        /// allowreadonlycolumnsinupdate is false.
        /// </summary>
        protected internal static void ValidateColumnUpdate(MongoConnection p0, ColumnDefinition p1, ScriptText p2)
        {
            bool allowReadOnlyColumnWhenUpdateAndInsert = p0.GetBoolSetting("allowreadonlycolumnsinupdate", false);
            if (p2.K(p1.GetName()) && p2.tO(p1.GetName()) && !allowReadOnlyColumnWhenUpdateAndInsert)
            {
                throw CacheErrors.W("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", p1.GetName());
            }
        }
        /// <summary>
        /// Returns the FunctionCallRewriter's answer on whether it changed Request. Any failure is
        /// rethrown as DataAccessException under the name preEvaluate.
        /// </summary>
        protected internal bool PreEvaluate()
        {
            FunctionCallRewriter val = new FunctionCallRewriter(this.GetSession());
            try
            {
                return val.s(Request);
            }
            catch (System.Exception exce)
            {
                throw new DataAccessException("preEvaluate", NameUtil.Ag(exce));
            }
        }
    }
}
