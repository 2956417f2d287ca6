using System;
using EvdeFenRaldebexNS.cfi;
using EvdeFenRaldebexNS;

namespace QueryEngine
{
    /// <summary>
    /// This implements the statement handler to execute queries, transactions and DML operations into an embedded SQLite engine.
    /// </summary>
    internal class SchemaQueryCommand : QueryCommandBase
    {
        internal static readonly ICommandFactory DefaultResolver = new GWz();
        /// <summary>
        /// The same list drives both ExpandTableFunctions and AggregateFunctionBuilder, so adding
        /// or removing a name here changes both.
        /// </summary>
        public static readonly String[] FunctionNames = new String[]{ "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR" };

        /// <summary>
        /// The collection constructed for the in-memory table.
        /// </summary>
        private ulA runtimeInfo;
        /// <summary>
        /// The table-valued function executor to use.
        /// </summary>
        private IExecutionSource cacheExecutor;
        /// <summary>
        /// The table-valued function executor required to satisfy the query.
        /// </summary>
        private IExecutionSource commandBuilder;
        private CommandParameter rewrittenQuery;
        private SyncHashtable<string, ColumnMetadataCollection> tableSchemas;
        /// <summary>
        /// Default constructor for a SchemaQueryCommand object.
        /// </summary>
        public SchemaQueryCommand()
        {
        }

        /// <summary>
        /// Replaces the current dynamic table function manager with another, so that statement operations and query execution use this object for completion purposes.
        /// </summary>
        /// <param name="builder">The dynamic table function manager to use.</param>
        public void SetCommandBuilder(IExecutionSource builder)
        {
            commandBuilder = builder;
        }
        public override void Release()
        {
            if (cacheExecutor != null)
            {
                // The cache connection is closed only here. An externally supplied command builder
                // is left open.
                cacheExecutor.oh();
            }
            cacheExecutor = null;
            base.Release();
        }

        /// <summary>
        /// Returns the schema from the underlying query. This schema will contain the union of the native schemas, with query aliases
        /// taken into account.
        /// </summary>
        /// <returns>The schema of the query.</returns>
        protected internal override SyncHashtable<string, ColumnMetadataCollection> GetColumnDefinitions()
        {
            // The schemas are built once per command and reused on later executions, even if the
            // query changes.
            if (tableSchemas == null)
            {
                SyncHashtable<string, ColumnMetadataCollection> schemas = new SyncHashtable<string, ColumnMetadataCollection>();
                NodeList<TableInfo> tables = IdentifierValidator.x(CurrentQuery.U());
                IExpressionEnumerator<TableInfo> enumerator = tables.fr();
                try
                {
                while (enumerator.MoveNext())
                {
                    TableInfo table = (TableInfo)enumerator.Current;
                    string catalog = table.I();
                    string schema = table.V();
                    string name = table.A();
                    if (catalog == null)
                    {
                        // A table with no catalog or schema is looked up under the connection's
                        // cached catalog and schema.
                        catalog = Connection.GetCachedCatalog();
                    }
                    if (schema == null)
                    {
                        schema = Connection.GetCachedSchema();
                    }
                    IColumnInfo[] columns = GetExecutor().Eq(catalog, schema, name, null);
                    if (columns != null && columns.Length > 0)
                    {
                        // Entries are keyed by the lowercased table name, so two tables whose
                        // names differ only in case share one entry. Tables with no columns are
                        // left out.
                        schemas.Put(table.A().ToLower(), new ColumnMetadataCollection(columns));
                    }
                }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                tableSchemas = schemas;
            }
            SyncHashtable<string, ColumnMetadataCollection> result = tableSchemas;
            return result;
        }

        /// <summary>
        /// Performs pre-initialization execution.
        /// </summary>
        protected internal override void ValidateQuery()
        {
            base.ValidateQuery();
            // CacheEnabled is true by default, so any provider without flag D is refused unless
            // the flag is cleared first.
            if (CacheEnabled && !Connection.HasProviderFlag(ProviderFeature.D))
            {
                throw ErrorFactory2.g("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", "CACHE QUERY");
            }
            if (CurrentQuery == null)
            {
                throw ErrorFactory2.g("ExecutionException", "Invalid query [{0}].", "<NULL>");
            }
            // SELECTs need a parsed tree; other statement types may pass through with U() null.
            if (CurrentQuery.p() == OperationType.SELECT && CurrentQuery.U() == null)
            {
                throw ErrorFactory2.g("ExecutionException", "Invalid query [{0}].", CurrentQuery.M());
            }
        }

        /// <summary>
        /// Performs any additional initialization during operation execution.
        /// </summary>
        protected internal override void PrepareQuery()
        {
            runtimeInfo = Connection.CreateRuntimeInfo();
            // A cache connection is opened only when no builder has been supplied, and it is
            // reused on later executions until Release.
            if (commandBuilder == null && cacheExecutor == null)
            {
                cacheExecutor = Connection.CreateCacheConnection(true);
                cacheExecutor.os();
            }
        }

        /// <summary>
        /// Returns the query result handler. The method is responsible for inserting any data into the table.
        /// </summary>
        /// <returns>The query result handler.</returns>
        protected internal override DataReader ExecuteCore()
        {
            // Only a JoinStatement goes through the cached table-function path; everything else
            // runs directly against the executor.
            if (CurrentQuery.S() is JoinStatement)
            {
                return ExecuteCached();
            }
            return ExecuteDirect();
        }

        protected internal override DataReader WrapResult(DataReader result)
        {
            result = base.WrapResult(result);
            IdentityLog log = Connection.GetSchemaLoader();
            // Receives the wrapped reader, so anything it records sees the tracking wrapper.
            log.Q(GetResultName(), CurrentQuery, result);
            DataReader wrapped = result;
            return wrapped;
        }

        /// <summary>
        /// Executes a regular query.
        /// </summary>
        /// <returns>The query result container.</returns>
        private DataReader ExecuteDirect()
        {
            Statement = GetExecutor().oG(new DbRequest(CurrentQuery, Position, null, null));
            DataReader result = GetExecutor().lu(Statement, Parameters, ExecutionMode);
            return result;
        }

        /// <summary>
        /// Performs core CACHE QUERY excution.
        /// </summary>
        /// <returns>The query result.</returns>
        private DataReader ExecuteCached()
        {
            //Setup the execution environment.
            GetColumnDefinitions();
            //Get the schema and...
            //See if we got one back.
            if (tableSchemas == null || tableSchemas.GetCount() == 0)
            {
                throw ErrorFactory2.g("ExecutionException", "Unable to get schema.");
            }
            //...then construct a native statement for that database.
            rewrittenQuery = QueryTreeRewriter2.RewriteQueryWithFilter(CurrentQuery, tableSchemas, null);
            //Bind any parameters, if necessary.
            BuildSelectColumns(rewrittenQuery);
            //Next, compress all columns from that array.
            CommandParameter baseQuery = ExpandTableFunctions(rewrittenQuery);
            //Add in any specific columns to the projection.
            CommandParameter cacheQuery = (CommandParameter)baseQuery.fq();
            // The cache query is sampled or limited first, and only then given the rowid. Each
            // step clones the query before modifying it, so baseQuery keeps the expanded columns
            // for the mapping below.
            cacheQuery = ApplySampling(cacheQuery, runtimeInfo.ewg, runtimeInfo.K);
            cacheQuery = ApplyRowId(cacheQuery, Connection.GetCachedSchema());
            //Execute the column projected request against the base table.
            Statement = GetExecutor().oG(new DbRequest(cacheQuery, 1, null, null));
            DataReader cacheReader = GetExecutor().lu(Statement, Parameters, ExecutionMode);
            //Create a schema mapping object.
            IColumnInfo[] parameterColumns = null;
            try
            {
                // Parameter metadata is optional here; if reading it fails, the mapping receives
                // null.
                ProcedureParameterReader parameterReader = new ProcedureParameterReader(Connection, rewrittenQuery.U());
                parameterColumns = parameterReader.GetParameters().ToArrayOf(typeof(IColumnInfo));
            }
            catch (System.Exception)
            {
            }
            AggregateFunctionBuilder converter = new AggregateFunctionBuilder();
            // The mapping lines up the original select list, the expanded list and the cache
            // reader's columns; it relies on ExpandTableFunctions keeping column order.
            GWY mapping = new GWY(rewrittenQuery.U().fJ(), baseQuery.U().fJ(), parameterColumns, cacheReader.GetColumns());
            //Finally, produce and execute the query against the cache database.
            DataReader result = new QueryBuilder(Connection, cacheReader).U(converter, mapping, rewrittenQuery.U(), true).R();
            return result;
        }

        /// <summary>
        /// Determines which database we should be executing against.
        /// </summary>
        /// <returns>The specification to execute.</returns>
        private IExecutionSource GetExecutor()
        {
            // A supplied command builder takes precedence over the cache connection.
            IExecutionSource executor = commandBuilder == null ? cacheExecutor : commandBuilder;
            return executor;
        }

        /// <summary>
        /// Transforms a query so that the arguments of table functions are requested directly from the base table,
        /// instead of the function calls themselves.
        /// </summary>
        /// <param name="query">The query representing the base table.</param>
        /// <returns>The transformed query required to retrieve results from the base table.</returns>
        private static CommandParameter ExpandTableFunctions(CommandParameter query)
        {
            NodeList<Expression> columns = new NodeList<Expression>();
            IExpressionEnumerator<Expression> columnEnumerator = query.U().fJ().fr();
            try {
            while (columnEnumerator.MoveNext())
            {
                Expression column = (Expression)columnEnumerator.Current;
                if (column is AggregateTerm)
                {
                    AggregateTerm function = (AggregateTerm)column;
                    string name = function.e();
                    NodeList<Expr> arguments = function.V();
                    bool keepColumn = true;
                    // Each listed function is replaced by its Expression arguments. For
                    // JSON_EXTRACT(doc, path), doc is projected in its place if it is an
                    // Expression. Arguments that are not expressions are dropped.
                    for (int index = 0; index < FunctionNames.Length; index++)
                    {
                        if (StringUtil.Ay(FunctionNames[index], name))
                        {
                            IExpressionEnumerator<Expr> argumentEnumerator = arguments.fr();
                            try {
                            while (argumentEnumerator.MoveNext())
                            {
                                Expr argument = (Expr)argumentEnumerator.Current;
                                if (argument is Expression)
                                {
                                    columns.Add((Expression)argument);
                                }
                            }
                            }
                            finally
                            {
                                if (argumentEnumerator != null)
                                {
                                    ((System.IDisposable)argumentEnumerator).Dispose();
                                }
                            }
                            keepColumn = false;
                        }
                    }
                    if (keepColumn)
                    {
                        columns.Add(column);
                    }
                }
                else
                {
                    columns.Add(column);
                }
            }
            } finally {
                if (columnEnumerator != null) {
                    ((System.IDisposable)columnEnumerator).Dispose();
                }
            }
            // The query is copied before its columns are replaced, so the caller's query is left
            // unchanged.
            CommandParameter copy = (CommandParameter)query.fq();
            copy.U().KX(columns);
            CommandParameter result = copy;
            return result;
        }

        /// <summary>
        /// Adds the sampling value to the query, if found.
        /// </summary>
        /// <param name="query">The query to modify.</param>
        /// <param name="sampleSize">The sampling value to set.</param>
        /// <param name="isSampling">Whether this is a sampling or limiting query.</param>
        /// <returns>The modified query.</returns>
        private static CommandParameter ApplySampling(CommandParameter query, int sampleSize, bool isSampling)
        {
            // Applied when the sample size is positive or the query is a limiting one. A sampling
            // query with a size of 0 or less is left unchanged.
            bool apply = (sampleSize > 0 || !isSampling);
            CommandParameter result;
            if (apply)
            {
                query = (CommandParameter)query.fq();
                Gzs sampler = new Gzs();
                sampler.S(sampleSize);
                sampler.e(!isSampling);
                sampler.Dl(query);
            }
            result = query;
            return result;
        }

        /// <summary>
        /// Adds the rowid column to the query, if the given value is empty.
        /// </summary>
        /// <param name="query">The query to modify.</param>
        /// <param name="value">The rowid column value to set.</param>
        /// <returns>The modified query.</returns>
        private static CommandParameter ApplyRowId(CommandParameter query, string value)
        {
            CommandParameter result;
            // The rowid step runs only when the given value passes the StringUtil.wF check;
            // otherwise the query is returned unchanged.
            if (StringUtil.wF(value))
            {
                query = (CommandParameter)query.fq();
                uGe rowId = new uGe();
                rowId.V(7);
                rowId.A(null);
                rowId.W(value);
                rowId.Dl(query);
            }
            result = query;
            return result;
        }
    }

}
