using System;

namespace QueryEngine {
    /// <summary>
    /// Base class for a statement that executes a query against a connection.
    /// </summary>
    internal abstract class QueryStatement : IRowSource2, INode {
        /// <summary>
        /// The connection this statement runs against.
        /// </summary>
        protected internal ConnectionBase context;

        /// <summary>
        /// The result set flags requested for this statement.
        /// </summary>
        protected internal int flags;

        /// <summary>
        /// storage allocation for the query itself.
        /// </summary>
        protected internal CacheQuery query;

        protected internal TableReference2 resolvedTable;
        protected internal TypedHashtable<string, DescriptorCollection> columnMapCache;
        protected internal int timeout;
        protected internal bool isPrepared;
        protected internal ExpressionContext resultSetCache;
        private bool skipParameterCheck;
        protected internal IRowSet result;
        // The time at which the last execution started.
        public long startTicks;

        protected internal ResultList<QueryParameter> parameters = new ResultList<QueryParameter>();

        protected internal QueryStatement() {
            this.flags = 0;
        }

        protected internal abstract IRowSet Execute();

        public void SetSuccessor(INode aParent) {
        }

        public INode GetSuccessor() {
            INode ck = null;
            return ck;
        }

        /// <summary>
        /// Executes the query with the given parameters.
        /// </summary>
        /// <param name="parms"> the parameters of the query.
        /// </param>
        /// <returns> the rows returned by the query.
        /// </returns>
        public virtual IRowSet ExecuteWithParameters(ResultList<QueryParameter> parms) {
            parameters = parms;
            long startTime = 0;
            // Timing and parameter tracing only run at verbosity 2 or higher; startTime stays 0
            // otherwise.
            if (this.context.GetVerbosity() >= 2) {
                startTime = Clock.l();
                context.WriteTrace(MessageResources.Format("Executing query: [{0}].", new Object[] { query.C() }), 2);
                if (parameters != null && parameters.h() > 0) {
                    SqlBuilder builder = new SqlBuilder();
                    for (int index = 0; index < parameters.h(); index++) {
                        QueryParameter h = parameters.Ru(index);
                        if (index > 0) builder.eW(", ");
                        // Unnamed parameters are shown by their position, starting from 0.
                        builder.eW(h.B() == null ? index.ToString() : h.B());
                        builder.eW(" = ");
                        builder.eW(h.q() == null ? "null" : h.q());
                    }
                    context.WriteTrace(MessageResources.Format("Parameter: {0}", new Object[] { builder.ToString() }), 2);
                }
            }
            IExecutionContext exec = context.GetNativeConnection();
            exec.SetSuccessor(this);
            try {
                // A statement that already holds a cached result set skips validation and
                // preparation and executes directly.
                if (this.resultSetCache == null) {
                    this.ValidateParameters();
                    this.PrepareParameters();
                    this.Prepare();
                }
                this.StartTimer();
                IRowSet rows = this.Execute();
                // A null result means no execution path handled this query, reported as
                // unsupported.
                if (rows == null) throw ErrorFactory.w("ExecuteException", "The query cannot be executed: {0} is not supported.", new Object[] { this.query.y() });
                result = this.PostProcess(rows);
                if (result is ICountable && this.context.GetVerbosity() >= 2) {
                    IntParser.r(context, query, flags, (long)((ICountable)result).GetCount(), startTime);
                }
                return result;
            } catch (Exception e) {
                String querySig = query == null ? "<NULL>" : query.C();
                context.WriteTrace("Query Failed: [" + querySig + "]. Error: " + ExceptionMapper.n(e), 0);
                // Every failure is traced and then wrapped, so callers only see MetadataException.
                throw new MetadataException("EvdeFenStatement", ExceptionMapper.n(e));
            }
        }

        /// <summary>Returns the connection associated with this statement.</summary>
        /// <returns> the connection associated with this statement.
        /// </returns>
        public ConnectionBase GetContext() {
            ConnectionBase r = context;
            return r;
        }

        /// <summary>
        /// Returns the query of this statement.
        /// </summary>
        /// <returns> Returns the requested Query Object </returns>
        public CacheQuery GetQuery() {
            CacheQuery r = query;
            return r;
        }

        /// <summary>
        /// Returns the timeout value for this statement.
        /// </summary>
        /// <returns> The timeout value which was currently set. </returns>
        public int GetTimeout() {
            int r = this.timeout;
            return r;
        }

        /// <summary>Returns the result set flags which were requested for this statement.</summary>
        /// <returns> The requested result set flags.</returns>
        public int GetFlags() {
            int r = this.flags;
            return r;
        }

        /// <summary>Sets the result set flags of this statement.</summary>
        /// <param name="aSpoolMode">the flags to set.</param>
        public void SetFlags(int aSpoolMode) {
            this.flags = aSpoolMode;
        }

        /// <summary>Returns the parameters passed to this statement.</summary>
        /// <returns> A list containing the values of the parameters.</returns>
        public ResultList<QueryParameter> GetParameters() {
            ResultList<QueryParameter> r = parameters;
            return r;
        }

        /// <summary>
        /// Sets the parameters of this statement.
        /// </summary>
        public void SetParameters(ResultList<QueryParameter> aList) {
            // Date/time parameters are passed on to the provider as local time strings.
            if (aList != null) {
                Cursor<QueryParameter> items = aList.B();
                try {
                    while (items.MoveNext()) {
                        QueryParameter cpar = items.Current;
                        // Only parameters of types 5 and 6 holding a DateTime are converted; UTC
                        // values are shifted to local time first so all become local time text.
                        if ((cpar.E() == 6 || cpar.E() == 5) && cpar.q() is DateTime) {
                            try {
                                var x = (DateTime)cpar.q();
                                var text = "";
                                if (x.Kind == DateTimeKind.Utc) {
                                    text = x.ToLocalTime().ToString();
                                }
                                else {
                                    text = x.ToString();
                                }

                                // The text replaces the DateTime value in place, in the caller's
                                // list as well.
                                cpar.s(text);
                            }
                            catch (Exception) {
                                throw new MetadataException("Error", "Failed parsing date value for parameter " + cpar.B());
                            }
                        }
                    }
                } finally {
                    if (items != null) ((IDisposable)items).Dispose();
                }
            }

            parameters = aList;
        }

        /// <summary>
        /// Releases the resources held by this statement.
        /// </summary>
        public void Reset() {
            if (this.result != null) {
                this.result.Reset();
                this.result = null;
            }
            if (this.resultSetCache != null) {
                IRowSet command = this.resultSetCache.GetHandle();
                if (command != null) {
                    try { command.Reset(); }
                    catch (Exception) { }
                }
            }
            // Cleared even if resetting its handle failed, so the next execution prepares again.
            this.resultSetCache = null;
        }

        /// <summary>
        /// Initializes this statement for query processing.
        /// </summary>
        /// <param name="aSource"> the connection to run against.
        /// </param>
        /// <param name="aQuery"> the query of this statement.
        /// </param>
        /// <param name="aParamsCode"> the timeout value.
        /// </param>
        public void Initialize(ConnectionBase aSource, CacheQuery aQuery, int aParamsCode) {
            this.context = aSource;
            this.query = aQuery;
            this.timeout = aParamsCode;

            // Resolved at once so the table is known before Prepare; Prepare resolves it again
            // only if the query was rewritten.
            this.resolvedTable = this.ResolveCurrentTable();
        }

        /// <summary>
        /// Determines the table that the query refers to.
        /// </summary>
        /// <returns> the table reference for the query. </returns>
        static public TableReference2 ResolveTable(ConnectionBase aSource, CacheQuery aQuery, int aRelation) {
            // A query with no target resolves to an empty table reference, never null.
            if (aQuery.T() == null)
                return new TableReference2("");
            if (aSource.AllowPassthroughQuery()) {
                if (aQuery.T() != null) {
                    return aQuery.T().FirstSource();
                } else {
                    return new TableReference2("");
                }
            } else {
                // aRelation is the statement's timeout value as passed by ResolveCurrentTable; 1
                // or a set Tp makes the result the first source's root table.
                if (aRelation == 1 || aQuery.Tp() != null) {
                    TableReference2 sec = aQuery.T().FirstSource();
                    // May return null when the query has no first source.
                    if (sec != null) sec = sec.GetRootTable();
                    return sec;
                }
                else if (aQuery.TO() != null) {
                    return aQuery.T().FirstSource();
                } else {
                    return new TableReference2("");
                }
            }
        }

        protected internal static IDialect CreateProvider() {
            try {
                // Falls back to the Sqlite dialect when no dialect is configured.
                return IDialect.y(ConnectorRegistry.Settings.s(SettingKey.QueryDialect, "Sqlite"));
            } catch (Exception e) {
                throw new MetadataException("", ExceptionMapper.n(e));
            }
        }

        protected internal static EtO GetSupportedDrivers() {
            string[] permitted = ConnectorRegistry.Settings.n(SettingKey.SupportedDrivers, new string[0]);
            EtO set = EtO.q(permitted);
            return set;
        }

        /// <summary>
        /// Records the time at which the execution starts.
        /// </summary>
        protected internal virtual void StartTimer() {
            startTicks = Clock.l();
        }

        /// <summary>
        /// This is a hook which invokes any extra processing to operate after a pure query execution.
        /// </summary>
        protected internal virtual IRowSet PostProcess(IRowSet aResultSet) {
            IRowSet r = aResultSet;
            return r;
        }

        /// <summary>
        /// Checks the parameters and refreshes the query, resolving the table again when the query changed.
        /// </summary>
        protected internal virtual void Prepare() {
            this.RecordParameters();
            // RecordParameters runs first so the parameters are checked against the query before
            // it is possibly rewritten.
            if (this.RefreshQuery()) this.resolvedTable = this.ResolveCurrentTable();
        }

        /// <summary>
        /// Hook run before the statement is prepared.
        /// </summary>
        protected internal virtual void PrepareParameters() {
        }

        /// <summary>
        /// Hook run before the parameters are prepared.
        /// </summary>
        protected internal virtual void ValidateParameters() {
        }

        public virtual bool RefreshQuery() {
            // Rewrites the query as dialect text when pre-evaluation of indirect queries is on and
            // passthrough is not allowed; this takes priority over PreEvaluate.
            if (ConnectorRegistry.Settings.q(SettingKey.PreEvaluateIndirect, false) && !context.AllowPassthroughQuery() && query.T() != null) {
                string querySectionName = CreateProvider().Wy(query.T());
                this.SetQuery(CacheQuery.h(querySectionName));
                return true;
            }

            if (query.T() != null && this.PreEvaluate()) return true;
            return false;
        }

        /// <summary>
        /// Checks that the parameters match the tokens of the query.
        /// </summary>
        public void RecordParameters() {
            // Skipped when bit 2 of the flags is set.
            if (!skipParameterCheck && !ModeBits.IsBit2Set(this.flags)) {
                IntParser.M(this.query, parameters, ConnectorRegistry.Settings.n(SettingKey.ParameterTokens, new string[0]));
            }
        }

        /// <summary>
        /// Determines the table of the current query.
        /// </summary>
        /// <returns> the table reference for the query.
        /// </returns>
        protected internal TableReference2 ResolveCurrentTable() {
            TableReference2 l = ResolveTable(context, query, this.timeout);
            return l;
        }

        /// <summary>
        /// Get the column map that is pertinent to this query.
        /// </summary>
        protected internal virtual TypedHashtable<string, DescriptorCollection> GetColumnMap() {
            // Built once and reused; it is not rebuilt when the query changes after the first
            // call.
            if (columnMapCache == null && resolvedTable != null) {
                ExpressionList<AliasRef> warehouses = null;
                ExpressionList<TableReference2> sections = null;

                if (query.B() != null) {
                    warehouses = query.B().GetJoins();
                    if (query.B() is SelectQuery) {
                        sections = ((SelectQuery)query.B()).GetSources();
                    }
                }
                // The first source, joins and sources are only read when the query target is set.
                columnMapCache = context.BuildTableMap(query.B() == null ? null : query.B().FirstSource(), sections, warehouses);
            }
            return columnMapCache;
        }

        /// <summary>
        /// Replaces the current query with the provided query.
        /// </summary>
        /// <param name="aQuery">the query to replace into this statement.</param>
        protected internal void SetQuery(CacheQuery aQuery) {
            query = aQuery;
            // Every replaced query has its parameters checked again.
            this.RecordParameters();
        }

        /// <summary>
        /// Ensures that a column can be updated.
        /// </summary>
        /// <param name="aSource">the connection whose settings are used</param>
        /// <param name="anEncoding">the column to examine</param>
        /// <param name="aSchemaManager">the metadata to look the column up in</param>
        protected internal static void CheckReadOnly(ConnectionBase aSource, NamedExpression anEncoding, DescriptorCollection aSchemaManager) {
            bool includeReadOnly = aSource.GetBoolSetting("allowreadonlycolumnsinupdate", false);
            // Only primary columns found in the metadata are refused; other columns pass.
            bool readOnly = aSchemaManager.ContainsKey(anEncoding.Name()) && aSchemaManager.IsPrimaryByName(anEncoding.Name());
            bool fail = readOnly && !includeReadOnly;
            if (fail) {
                throw ErrorFactory.w("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new Object[] { anEncoding.Name() });
            }
        }

        /// <summary>
        /// Attempts to pre-evaluate this statement.
        /// </summary>
        /// <returns>true if the statement was pre-evaluated, false otherwise.</returns>
        protected internal bool PreEvaluate() {
            PreEvaluatingRewriter locator = new PreEvaluatingRewriter(this.GetContext());
            try {
                return locator.Evaluate(query);
            } catch (Exception e) {
                // Errors from pre-evaluation are wrapped, so RefreshQuery and Prepare fail with
                // MetadataException.
                throw new MetadataException("preEvaluate", MetadataHelper.QN(e));
            }
        }
    }
}
