/*
 * Runs queries over schema metadata through one of two sources: a metadata model wrapped in a
 * cache, or a direct connection adapter, with useMetadataModel deciding which one GetSource
 * returns. In model mode, PrepareExecution rewrites the query with MetadataQueryRewriter and
 * switches to the direct source for a bare SELECT *. In direct mode, it may first strip SchemaName
 * or CatalogName conditions. CreatePlan then builds a ConnectedCacheRequest over the lazily
 * created ConnectionContext and runs through the chosen source. ConnectionContext adapts the
 * owning Connection to IConnectionHost, and the two nested scalar functions are added to its
 * function resolver.
 */
using System;

namespace QueryRewriting {
    internal class SchemaMetadataCommand : DualQuery {
        /// <summary>
        /// One source per mode, each created on first use by GetSource and kept for the life of the
        /// command.
        /// </summary>
        private IQuerySource passThroughSource;
        private IQuerySource metadataSource;
        /// <summary>
        /// Starts as the constructor argument, true for the parameterless constructor.
        /// PrepareExecution may turn it off, and from then on GetSource returns the pass-through
        /// source.
        /// </summary>
        private bool useMetadataModel;
        private SchemaMetadataCommand.ConnectionContext connectionContext;

        public SchemaMetadataCommand(bool useMetadata): base() {
            useMetadataModel = useMetadata;
        }

        public SchemaMetadataCommand(): this(true) {
        }

        /// <summary>
        /// Runs ValidateQuery, OnBeforeExecute and PrepareExecution in that order with isPreparing
        /// set, then stores a new ConnectedCacheRequest in preparedStatement. isPreparing is reset
        /// in finally even if a step throws. The method returns null; the request exists only in
        /// the field.
        /// </summary>
        public override CacheRequest GetPreparedStatement() {
            isPreparing = true;
            try {
                ValidateQuery();
                OnBeforeExecute();
                PrepareExecution();
                preparedStatement = new ConnectedCacheRequest(GetContext(), new ConnectionSource(query, 1));
                return null;
            } finally {
                isPreparing = false;
            }
        }

        public override bool SupportsParameterArray() {
            return false;
        }

        /// <summary>
        /// Builds a rule set from DisabledOptimizerRules and applies it to the command with the
        /// session. PrepareExecution calls it after the projection rewrite.
        /// </summary>
        public override void ApplyOptions(ICommandText command) {
            ArrayFactory rules = ArrayFactory.Create(DisabledOptimizerRules);
            ICommandText.ApplyRules(command, session, rules);
        }

        public override void PrepareExecution() {
            if (useMetadataModel) {
                // Table takes the current object name before the query is rewritten.
                Table = GetObjectNameValue();
                // A bare SELECT * over one table is rewritten once and then served by the
                // pass-through source, skipping the projection step and the rule set. Any other
                // query shape gets both the projection rewrite and ApplyOptions.
                if (IsSelectAll(query.GetRootNode())) {
                    SetQueryAndBind(MetadataQueryRewriter.Rewrite(query, this));
                    useMetadataModel = false;
                } else {
                    SetQueryAndBind(MetadataQueryRewriter.Rewrite(query, this));
                    RewriteWithProjection();
                    ApplyOptions(query);
                }
            } else {
                // With FilterMetadataColumns on, conditions are removed for exactly one hidden
                // dimension. Hiding schemas alone strips SchemaName, hiding catalogs alone strips
                // CatalogName, and hiding both or neither strips nothing.
                if (dataSource.GetBoolOptionOr(OptionKey.FilterMetadataColumns, false)) {
                    bool hideSchemas = dataSource.GetBoolOptionOr(OptionKey.HideSchemas, false);
                    bool hideCatalogs = dataSource.GetBoolOptionOr(OptionKey.HideCatalogs, false);
                    string[] columns = null;
                    if (hideSchemas && !hideCatalogs) {
                        columns = new string[] { "SchemaName" };
                    } else if (!hideSchemas && hideCatalogs) {
                        columns = new string[] { "CatalogName" };
                    }

                    if (columns != null && columns.Length > 0) {
                        // The filter rewrites the query in place, and its return value is not used
                        // here.
                        ColumnFilterRewriter rewriter = new ColumnFilterRewriter(columns);
                        rewriter.VisitStatement(query);
                    }
                }
                // The base preparation runs only on this pass-through branch.
                base.PrepareExecution();
            }
        }

        /// <summary>
        /// After base validation, checks the query's table names against both connection-properties
        /// spellings, case-insensitively. It reports a trace event when the flag is set on a
        /// pass-through command.
        /// </summary>
        public override void ValidateQuery() {
            base.ValidateQuery();

            ExpressionList<SelectQuery> tables = NameNormalizer.CollectTables(query.GetNode());
            bool isConnectionProps = false;
            SelectQuery table;

            for (ListEnumerator<SelectQuery> enumerator = tables.CreateEnumerator(); enumerator.MoveNext(); ) {
                table = enumerator.Current;
                isConnectionProps = StringUtil2.EqualsIgnoreCase("sys_connection_properties", table.GetName()) || StringUtil2.EqualsIgnoreCase("sys_connection_props", table.GetName());
            }
            if (isPassThrough && isConnectionProps) {
                dataSource.ReportEvent(TraceFlags.SysConnectionProps, "SELECT SYS_CONNECTIONPROPS");
            }
        }

        /// <summary>
        /// For SELECT nodes, the fetch size depends on the root table name, compared
        /// case-insensitively. sys_sqlinfo, sys_information and sys_connection_hierarchy keep the
        /// initial 0 through the empty branch, either connection-properties name gives 1,
        /// sys_options gives 4, and any other table gives 6. Non-SELECT nodes use the base value.
        /// </summary>
        public override int GetDefaultFetchSize() {
            int fetchSize;
            if (query.GetNode() is SelectNode) {
                fetchSize = 0;

                if (StringUtil2.EqualsIgnoreCase("sys_sqlinfo", ((QueryNode)query.GetRootNode()).GetTableName()) || StringUtil2.EqualsIgnoreCase("sys_information", ((QueryNode)query.GetRootNode()).GetTableName()) || StringUtil2.EqualsIgnoreCase("sys_connection_hierarchy", ((QueryNode)query.GetRootNode()).GetTableName())) {
                } else if (StringUtil2.EqualsIgnoreCase("sys_connection_properties", ((QueryNode)query.GetRootNode()).GetTableName()) || StringUtil2.EqualsIgnoreCase("sys_connection_props", ((QueryNode)query.GetRootNode()).GetTableName())) {
                    fetchSize = 1;
                } else if (StringUtil2.EqualsIgnoreCase("sys_options", ((QueryNode)query.GetRootNode()).GetTableName())) {
                    fetchSize = 4;
                } else {
                    fetchSize = 6;
                }
            } else {
                fetchSize = base.GetDefaultFetchSize();
            }
            return fetchSize;
        }

        /// <summary>
        /// Fetches column info for one table from the current source and stores it under the
        /// lower-cased table name. A null or empty table name gives an empty dictionary, but the
        /// fetch still runs first.
        /// </summary>
        protected internal override PropertyDictionary<string, ColumnList2> CreateDualCache(string catalog, string schema, string table, ResultList<TableSource> sources) {
            ColumnInfo2[] columns = GetSource().GetProcedures(catalog, schema, table, null);
            PropertyDictionary<string, ColumnList2> cache = new PropertyDictionary<string, ColumnList2>();

            if (!StringUtil2.IsNullOrEmpty(table)) {
                cache.Set(table.ToLower(), new ColumnList2(columns));
            }
            return cache;
        }

        /// <summary>
        /// Each call replaces preparedStatement with a new request that carries the command
        /// timeout. It runs through whichever source useMetadataModel selects at that moment, so
        /// PrepareExecution must have settled the mode first.
        /// </summary>
        public override IItemCollection CreatePlan() {
            ConnectionSource source = new ConnectionSource(query, timeout, null, null);
            preparedStatement = new ConnectedCacheRequest(GetContext(), source);
            return GetSource().GetItemOptions(preparedStatement, boundParameters, executionFlags);
        }

        /// <summary>
        /// Creates one source per mode on demand and caches it. Changing the flag later does not
        /// discard the other cached source.
        /// </summary>
        private IQuerySource GetSource() {
            IQuerySource source;
            if (useMetadataModel) {
                if (metadataSource == null) {
                    metadataSource = CreateSource(true);
                }
                source = metadataSource;
            } else {
                if (passThroughSource == null) {
                    passThroughSource = CreateSource(false);
                }
                source = passThroughSource;
            }
            return source;
        }

        /// <summary>
        /// The model source puts a QueryExecutionModel over a connection adapter, wraps it in
        /// CachingQuerySource and calls Close on it at once, ignoring any exception. Either kind of
        /// source is registered as the context's metadata override, so GetMetadataOverride returns
        /// the most recently created one.
        /// </summary>
        private IQuerySource CreateSource(bool withModel) {
            SchemaMetadataCommand.ConnectionContext context = GetContext();
            IQuerySource source;

            if (withModel) {
                source = new QueryExecutionModel((IConnectionHost)context, (IQuerySource)new ConnectionAdapter(dataSource));
                source = new CachingQuerySource(context, source);
                try {
                    source.Close();
                } catch (Exception) {
                }
            } else {
                source = new ConnectionAdapter(dataSource);
            }
            context.SetInnerMetadata(source);
            return source;
        }

        /// <summary>
        /// One context per command, created on first request and shared by GetPreparedStatement,
        /// CreatePlan and CreateSource.
        /// </summary>
        private SchemaMetadataCommand.ConnectionContext GetContext() {
            if (connectionContext == null) {
                connectionContext = new SchemaMetadataCommand.ConnectionContext(dataSource);
            }
            return connectionContext;
        }

        /// <summary>
        /// True only for a query with no WHERE, no DISTINCT, no grouping, ordering or limit, a FROM
        /// that is its own root query, and a select list of exactly one wildcard. For example,
        /// SELECT * FROM t is true, while SELECT * FROM t ORDER BY a and SELECT a, b FROM t are
        /// false.
        /// </summary>
        private static bool IsSelectAll(ColumnSetNode node) {
            bool isComplex = true;
            if (node.GetWhere() == null && !node.IsDistinct()) {
                if (node.GetGroupBy() == null || node.GetGroupBy().GetCount() == 0) {
                    if (node.GetOrderBy() == null || node.GetOrderBy().GetCount() == 0) {
                        if (node.GetFrom() != null && node.GetFrom().GetRootQuery() == node.GetFrom() && node.GetLimit() == null) {
                            isComplex = node.GetColumns().GetCount() != 1 || !(node.GetColumns().Get(0) is WildcardExpression);
                        }
                    }
                }
            }
            return !isComplex;
        }

        /// <summary>
        /// Rule names that ApplyOptions turns into the rule set applied to rewritten metadata
        /// queries.
        /// </summary>
        public static string[] DisabledOptimizerRules = new string[] {
                "ImplicitNaturalJoin",
                "TableExprWithQuery",
                "ConstantColumn",
                "Distinct",
                "SemiAntiJoinEXISTS",
                "CriteriaWithNot",
                "DistinctFrom",
                "Criteria",
                "MinimizeCriteria",
                "ResolveTableAlias",
                "FixUniqueAlias",
                "CriteriaInJoin",
                "OperationExpression",
                "AppendNestedQueryTableName",
                "FormulaAlias",
                "NestedJoin",
                "PredictTrue",
                "EquiInnerJoin",
                "StrExprOrderBy",
                "RemoveDistinctIfColumnUnique",
                "ConcatFlatten",
                "ReplaceAliasInGroupBy",
                "ReplaceAliasInOrderBy",
                "ReplaceAliasInHaving",
                "EmptyGroupBy",
                "WrapSubExpr",
                "DummyTable"
        };

        /// <summary>
        /// Implements IConnectionHost by passing calls through to the owning Connection. Most
        /// members are one-line forwards; local logic lives in GetMetadataOverride, ReadRawSetting,
        /// ReadSetting and the typed getters built on it, GetSessionOptions and GetTableReference.
        /// </summary>
        private sealed class ConnectionContext : ConnectionBase, IConnectionHost {
            private Connection connection;
            private FunctionResolver functionResolver;
            private IQuerySource metadataOverride;
            private ContextBase sessionOptions;
            /// <summary>
            /// Identifier returned by GetConnectionId until SetConnectionId replaces it.
            /// </summary>
            private string connectionId = "Q-Id";

            /// <summary>
            /// The resolver is initialised before the two custom functions are appended. An
            /// exception while appending is swallowed, so either function can be missing without
            /// the constructor failing.
            /// </summary>
            public ConnectionContext(Connection owner) {
                connection = owner;
                functionResolver = new FunctionResolver(this, connection.CreateDispatcher());
                functionResolver.Initialize();
                try {
                    functionResolver.Append(new DataTypeFunction());
                    functionResolver.Append(new ScaleFunction());
                } catch (Exception) {
                }
            }

            /// <summary>
            /// Returns the source set through SetInnerMetadata once there is one, and the
            /// connection's handle before that.
            /// </summary>
            public IQuerySource GetMetadataOverride() {
                IQuerySource source;
                if (metadataOverride != null) {
                    source = metadataOverride;
                } else {
                    source = connection.GetConnectionHandle();
                }
                return source;
            }

            public IQuerySource GetMetadataSource() {
                IQuerySource source = connection.CreateViewProvider();
                return source;
            }

            public CommandFactory GetStatementFactory() {
                CommandFactory factory = connection.GetTransport();
                return factory;
            }

            public IDatabaseSession GetTransactionMode(bool create) {
                IDatabaseSession databaseSession = connection.CreateCacheDatabase(create);
                return databaseSession;
            }

            public INodeFactory GetSchemaCache() {
                INodeFactory factory = connection.CreateStatus();
                return factory;
            }

            public string GetServerVersion() {
                string value = connection.GetDefaultCatalog();
                return value;
            }

            public string GetServerName() {
                string value = connection.GetDefaultSchema();
                return value;
            }

            public ResultList<string> GetSchemaNames() {
                ResultList<string> names = connection.GetSettingKeys();
                return names;
            }

            /// <summary>
            /// An empty name yields "false" without asking the connection.
            /// </summary>
            public string ReadRawSetting(string name) {
                string value;
                if (StringUtil2.EqualsIgnoreCase("", name)) {
                    value = "false";
                } else {
                    value = connection.GetSettingString(name);
                }
                return value;
            }

            /// <summary>
            /// Returns defaultValue when reading the setting throws LogException. Otherwise the raw
            /// string is converted with defaultValue as ToBool's fallback.
            /// </summary>
            public bool GetBooleanSetting(string name, bool defaultValue) {
                try {
                    return StringUtil2.ToBool(ReadRawSetting(name), defaultValue);
                } catch (LogException) {
                    return defaultValue;
                }
            }

            public int GetIntSetting(string name, int defaultValue) {
                int value = connection.GetSettingInt(name, defaultValue);
                return value;
            }

            public object GetSettingValue(OptionKey key) {
                object value = ReadSetting(key);
                return value;
            }

            /// <summary>
            /// A string is returned as it is, a string array is joined with commas, and any other
            /// type, including null, gives defaultValue.
            /// </summary>
            public string GetStringSetting(OptionKey key, string defaultValue) {
                object value = ReadSetting(key);
                string result;
                if (value is string) {
                    result = (string)value;
                } else if (value is string[]) {
                    result = StringUtil2.Join(",", (string[])value, true);
                } else {
                    result = defaultValue;
                }
                return result;
            }

            public string[] GetStringArraySetting(OptionKey key, string[] defaultValue) {
                object value = ReadSetting(key);
                string[] result;
                if (value is string[]) {
                    result = (string[])value;
                } else {
                    result = defaultValue;
                }
                return result;
            }

            /// <summary>
            /// Like the other typed getters, a value of another type, or null, gives defaultValue
            /// rather than being converted.
            /// </summary>
            public bool GetBoolSetting(OptionKey key, bool defaultValue) {
                object value = ReadSetting(key);
                bool result;
                if (value is bool) {
                    result = (bool)value;
                } else {
                    result = defaultValue;
                }
                return result;
            }

            /// <summary>
            /// Only a boxed int counts, so a long or a numeric string stored under the key returns
            /// defaultValue.
            /// </summary>
            public int GetIntOrDefault(OptionKey key, int defaultValue) {
                object value = ReadSetting(key);
                int result;
                if (value is int) {
                    result = (int)value;
                } else {
                    result = defaultValue;
                }
                return result;
            }

            public string GetConnectionId() {
                return connectionId;
            }

            public void SetConnectionId(string id) {
                connectionId = id;
            }

            public bool HasOption(string name) {
                return connection.IsBulkOperationEnabled(name);
            }

            public string GetDatabaseName() {
                return connection.GetRedactedConnectionString();
            }

            public FormatOptions GetEmptyCache() {
                return null;
            }

            public ValueConverter2 GetTypeMapper() {
                return connection.CreateCommand();
            }

            public ValueConverter2 GetValueConverter() {
                return connection.CreateBulkCommand();
            }

            public ValueConverter2 GetWriter() {
                return connection.CreateDefaultCommand();
            }

            public void SetOption(string name, string value) {
                connection.ApplyModifySetting(name, value);
            }

            public CatalogInfo[] GetIndexes() {
                return connection.GetVisibleViews();
            }

            public SessionInfo[] GetForeignKeys(string name) {
                return connection.GetTables(name);
            }

            public TableInfo[] GetProcedures(string catalog, string schema, string table) {
                return connection.GetColumnsWithKeys(catalog, schema, table);
            }

            public TableInfo[] GetFunctions(string catalog, string schema, string table) {
                return connection.GetColumnsWithTypes(catalog, schema, table);
            }

            public ColumnInfo2[] GetColumns(string catalog, string schema, string table) {
                return connection.GetProcedures(catalog, schema, table);
            }

            public ProcedureInfo[] GetViews(string catalog, string schema, string table) {
                return connection.GetForeignKeys(catalog, schema, table);
            }

            public ProcedureParameterInfo[] GetTables(string catalog, string schema, string table) {
                return connection.GetUniqueKeys(catalog, schema, table);
            }

            /// <summary>
            /// ResultCache always reads as "Disable" here, whatever the connection holds. Every
            /// other key comes from connection.GetOption.
            /// </summary>
            public object ReadSetting(OptionKey key) {
                object value;
                if (key == OptionKey.ResultCache) {
                    value = "Disable";
                } else {
                    value = connection.GetOption(key);
                }
                return value;
            }

            /// <summary>
            /// Built once as a QueryContext over this host with ResultCache set to Disable, then
            /// reused on later calls.
            /// </summary>
            public ContextBase GetSessionOptions() {
                ContextBase options;
                if (sessionOptions != null) {
                    options = sessionOptions;
                } else {
                    QueryContext context = new QueryContext(this, null, null);
                    context.SetOption(OptionKey.ResultCache, "Disable");
                    sessionOptions = context;
                    options = sessionOptions;
                }
                return options;
            }

            /// <summary>
            /// Returns a new rule set from ArrayFactory.DefaultRules on every call.
            /// </summary>
            public ArrayFactory GetDefaultOptions() {
                ArrayFactory rules = ArrayFactory.Create(ArrayFactory.DefaultRules);
                return rules;
            }

            public ISourceProvider GetTransactionScope() {
                ISourceProvider provider = connection.GetDefaultSchema2();
                return provider;
            }

            public void SetContext(IExpression expression) {
                connection.Execute(expression);
            }

            /// <summary>
            /// A null node gets the resolver itself; any other node gets a view of the resolver
            /// scoped to that node.
            /// </summary>
            public IQueryBuilder GetTableReference(QueryNode node) {
                IQueryBuilder builder;
                if (node == null) {
                    builder = functionResolver;
                } else {
                    builder = functionResolver.WithScope(node);
                }
                return builder;
            }

            public IQueryContext GetCommandFactory() {
                IQueryContext context = connection.CreateOutputWriter();
                return context;
            }

            public ResultState GetCollationProvider() {
                ResultState state = connection.GetViewCache();
                return state;
            }

            public IOutputSink GetMessageSink() {
                IOutputSink sink = connection.GetClientIdentity();
                return sink;
            }

            public object CreateInstance(Type type) {
                object instance = connection.GetService(type);
                return instance;
            }

            public void LogMessage(int level, IChainBuilder builder, string message, params object[] args) {
                connection.LogMessage(level, builder, message, args);
            }

            public void Flush() {
                connection.CloseMetadata();
            }

            public void RenameObject(string catalog, string schema, string name) {
                connection.LogMessage(catalog, schema, name);
            }

            public PropertyDictionary<string, ColumnList2> GetColumnMap(QueryNode node) {
                PropertyDictionary<string, ColumnList2> map = connection.GetResultSets(node);
                return map;
            }

            public ConnectionSettings5 GetPlanner() {
                ConnectionSettings5 settings = connection.CreateMetadataReader();
                return settings;
            }

            public uint GetCacheVersion() {
                return connection.GetFlags();
            }

            public Connection GetParentRegistry() {
                Connection parent = connection.GetSelf();
                return parent;
            }

            public void Reset() {
                connection.ReleaseAll();
            }

            public BulkRowsManager GetStatistics() {
                BulkRowsManager tables = connection.GetTableCache();
                return tables;
            }

            public ResultList<string> GetNames(string filter) {
                ResultList<string> names = connection.GetSettingKeysFiltered(filter);
                return names;
            }

            /// <summary>
            /// Called by CreateSource. After this call, GetMetadataOverride returns the given
            /// source instead of the connection handle.
            /// </summary>
            internal void SetInnerMetadata(IQuerySource source) {
                metadataOverride = source;
            }
        }

        /// <summary>
        /// Scalar function registered as _EF_DATA_TYPE_ that turns an integer type code into a type
        /// name. A null or default argument and any code not listed give "varchar". ToInt is given
        /// 16 as its fallback, which the switch also maps to "varchar".
        /// </summary>
        public sealed class DataTypeFunction: ScalarFunctionBase {
            public DataTypeFunction(): base("_EF_DATA_TYPE_", 16, 1, 1) {
            }

            public override object Invoke(ProviderContext context, object[] args) {
                ValidateArguments(args);
                object typeName;
                if (IsNullOrDefault(args[0])) {
                    typeName = "varchar";
                } else {
                    int dataType = ScalarFunctionBase.Converter.ToInt(args[0], 16);
                    switch (dataType) {
                    case 12:
                        typeName = "bigint";
                        break;
                    case 1:
                        typeName = "binary";
                        break;
                    case 3:
                        typeName = "bool";
                        break;
                    case 14:
                        typeName = "tinyint";
                        break;
                    case 5:
                        typeName = "date";
                        break;
                    case 7:
                        typeName = "decimal";
                        break;
                    case 8:
                        typeName = "real";
                        break;
                    case 11:
                        typeName = "int";
                        break;
                    case 15:
                        typeName = "float";
                        break;
                    case 10:
                        typeName = "smallint";
                        break;
                    case 17:
                        typeName = "time";
                        break;
                    case 6:
                        typeName = "datetime";
                        break;
                    case 16:
                        typeName = "varchar";
                        break;
                    case 9:
                        typeName = "uuid";
                        break;
                    default:
                        typeName = "varchar";
                        break;
                    }
                }
                return typeName;
            }
        }

        /// <summary>
        /// Scalar function registered as _EF_GET_SCALE_ that returns TypeMapper's default scale for
        /// a type code, or 0 for a null or default argument. ToInt is given 0 as its fallback here.
        /// </summary>
        public sealed class ScaleFunction: ScalarFunctionBase {
            public ScaleFunction(): base("_EF_GET_SCALE_", 11, 1, 1) {
            }

            public override object Invoke(ProviderContext context, object[] args) {
                ValidateArguments(args);
                object scale;
                if (IsNullOrDefault(args[0])) {
                    scale = 0;
                } else {
                    int dataType = ScalarFunctionBase.Converter.ToInt(args[0], 0);
                    scale = TypeMapper.GetDefaultScale(dataType);
                }
                return scale;
            }
        }
    }
}
