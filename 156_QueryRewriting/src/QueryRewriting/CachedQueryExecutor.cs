/*
 * Runs a query against a cache data source and post-processes SELECT results by evaluating formula
 * columns over the rows the cache returns. PrepareExecution refreshes the provider info and
 * creates a cache source when neither a statement factory nor a cache source exists, and GetSource
 * prefers the factory. For a SELECT, CreatePlan builds a lowercase table-name to column map and
 * rewrites the query against it. It then replaces formula function columns with their column
 * arguments and runs that narrower query. A FormulaEvaluator and FormulaColumnMapper rebuild the
 * formula columns from the fetched rows. Other statements are sent to the source unchanged, and
 * WrapPlan registers each plan with the data source's view cache.
 */
namespace QueryRewriting
{
    using System;

    internal class CachedQueryExecutor : QueryExecutor2
    {
        /// <summary>
        /// Set on every PrepareExecution call, and ExecuteWithFormulas reads its
        /// MaxColumnNameLength and KeepLongNames, so PrepareExecution must run before CreatePlan.
        /// </summary>
        private CacheProviderInfo providerInfo;
        /// <summary>
        /// Created lazily by PrepareExecution and dropped by ReleaseNode, so the next preparation
        /// after a release creates a new one.
        /// </summary>
        private IQuerySource cacheSource;
        /// <summary>
        /// When set, GetSource returns this instead of cacheSource, and PrepareExecution then skips
        /// creating a cache source.
        /// </summary>
        private IQuerySource statementFactory;
        /// <summary>
        /// Holds the rewritten query with its formula columns still in place, because column
        /// metadata, the column mapper and the final filter all read its root.
        /// </summary>
        private ICommandText rewrittenQuery;
        /// <summary>
        /// Null until the first GetSchemaCache call. After that it holds the map that call built,
        /// even if the map is empty.
        /// </summary>
        private PropertyDictionary<string, ColumnList2> tableSchemas;
        /// <summary>
        /// When true, ExecuteWithFormulas tries to read column metadata for the rewritten query.
        /// Nothing shown assigns it after initialization.
        /// </summary>
        private bool loadColumnMetadata = true;

        internal static readonly IQueryBuilder defaultFactory = new DefaultQueryBuilder();
        /// <summary>
        /// Compared without case against each aliased column's function name in
        /// ExpandFormulaFunctions. A match removes that column from the query sent to the cache and
        /// puts its column arguments in its place. The names are distinct, so at most one entry
        /// matches a given column.
        /// </summary>
        public static readonly string[] FormulaFunctionNames = new string[]{"JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR"} ;
        public CachedQueryExecutor()
        {
        }

        public void SetStatementFactory(IQuerySource factory)
        {
            statementFactory = factory;
        }

        /// <summary>
        /// Calls Begin on the current cache source, if there is one, before dropping it. The base
        /// class then releases the prepared statement, so the next execution prepares again and
        /// creates a fresh cache source.
        /// </summary>
        public override void ReleaseNode()
        {
            bool hasSource = cacheSource != null;
            if (hasSource)
            {
                cacheSource.Begin();
            }

            cacheSource = null;
            base.ReleaseNode();
        }

        /// <summary>
        /// Builds the map once per executor instance. A table with no catalog or schema takes the
        /// data source's cache catalog or cache schema before its columns are requested. Tables
        /// that yield no columns are left out, so the map can be empty, and ExecuteWithFormulas
        /// treats an empty map as an error.
        /// </summary>
        public override PropertyDictionary<string, ColumnList2> GetSchemaCache()
        {
            bool missing = tableSchemas == null;
            if (missing)
            {
                PropertyDictionary<string, ColumnList2> schemas = new PropertyDictionary<string, ColumnList2>();
                // Collects every table referenced under the query root, so a join contributes one
                // entry per table.
                ExpressionList<SelectQuery> tables = NameNormalizer.CollectTables(query.GetRoot());
                ListEnumerator<SelectQuery> enumerator = tables.Iterate();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        SelectQuery table = enumerator.Current;
                        string catalog = table.GetCatalog();
                        string schema = table.GetSchema();
                        string name = table.GetName();
                        {
                            bool noCatalog = catalog == null;
                            if (noCatalog)
                            {
                                catalog = dataSource.GetCacheCatalog();
                            }
                        }

                        {
                            bool noSchema = schema == null;
                            if (noSchema)
                            {
                                schema = dataSource.GetCacheSchema();
                            }
                        }

                        // Goes through GetSource, which depends on PrepareExecution having set a
                        // statement factory or created a cache source.
                        ColumnInfo2[] columns = this.GetSource().GetProcedures(catalog, schema, name, null);
                        {
                            bool hasColumns = columns != null && columns.Length > 0;
                            if (hasColumns)
                            {
                                // The key is only the table name, lowercased, with no catalog or
                                // schema: a table named Orders is stored under "orders".
                                schemas.Put(table.GetName().ToLower(), new ColumnList2(columns));
                            }
                        }
                    }
                }
                finally
                {
                    {
                        bool hasEnumerator = enumerator != null;
                        if (hasEnumerator)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }

                // Assigned only after the loop finishes without an exception, so a failed load
                // leaves the field null and the next call builds the map again.
                tableSchemas = schemas;
            }

            PropertyDictionary<string, ColumnList2> result = tableSchemas;
            return result;
        }

        /// <summary>
        /// Runs the base checks first. When pass-through is on, it also checks the cache trace flag
        /// under the "CACHE QUERY" label. A null query is reported as "&lt;NULL&gt;", and a SELECT
        /// without a root node is reported with its query text.
        /// </summary>
        public override void ValidateQuery()
        {
            base.ValidateQuery();
            {
                bool passThrough = this.isPassThrough;
                if (passThrough)
                {
                    CheckReadOnly((uint)TraceFlags.Cache, "CACHE QUERY");
                }
            }

            bool invalid = query == null;
            if (invalid)
            {
                ErrorCode code = ErrorCode.QueryError;
                string format = "Invalid query [{0}].";
                object[] args = new object[1];
                args[0] = "<NULL>";
                throw SqlExceptionFactory.CreateExceptionForInstance(code, format, args);
            }

            // Only Select operations must have a root; other operations pass this check even when
            // they have no root.
            invalid = query.GetOperation() == ChangeOperation.Select && query.GetRoot() == null;
            if (invalid)
            {
                ErrorCode code = ErrorCode.QueryError;
                string format = "Invalid query [{0}].";
                object[] args = new object[1];
                args[0] = query.GetText();
                throw SqlExceptionFactory.CreateExceptionForInstance(code, format, args);
            }
        }

        /// <summary>
        /// Does not call the base implementation, so this path does no parameter binding or query
        /// rewriting from QueryExecutor2. It only refreshes the provider info and makes sure some
        /// source exists.
        /// </summary>
        public override void PrepareExecution()
        {
            this.providerInfo = dataSource.CreateDefaultProvider();
            {
                bool hasSource = statementFactory != null || cacheSource != null;
                if (hasSource)
                {
                    return;
                }
            }

            {
                // The created source has Close called on it straight away, and GetSource later
                // returns this same instance.
                cacheSource = dataSource.CreateCacheDatabase(true);
                cacheSource.Close();
            }
        }

        /// <summary>
        /// Chooses the path by the statement node type: a SelectNode goes through formula
        /// evaluation, and anything else runs directly against the source.
        /// </summary>
        public override IItemCollection CreatePlan()
        {
            IItemCollection plan;
            {
                bool isSelect = query.GetStatement() is SelectNode;
                if (isSelect)
                {
                    plan = this.ExecuteWithFormulas();
                }
                else
                {
                    plan = this.ExecuteDirect();
                }
            }

            return plan;
        }

        /// <summary>
        /// Applies the base licensing and wrapping first. The view cache is then initialized with
        /// the resolved object name, the query and the wrapped plan, not the raw one.
        /// </summary>
        protected internal override IItemCollection WrapPlan(IItemCollection plan)
        {
            plan = base.WrapPlan(plan);
            ResultState state = dataSource.GetViewCache();
            state.Initialize(this.GetObjectNameValue(), query, plan);
            IItemCollection result = plan;
            return result;
        }

        /// <summary>
        /// Sends the original query with the configured timeout. The statement is stored in
        /// preparedStatement so that the base ReleaseNode later releases it.
        /// </summary>
        private IItemCollection ExecuteDirect()
        {
            IQuerySource source = this.GetSource();
            ConnectionSource request = new ConnectionSource(query, timeout, (string)null, (string)null);
            preparedStatement = source.GetItem(request);
            IQuerySource executor = this.GetSource();
            IItemCollection result = executor.GetItemOptions(preparedStatement, boundParameters, executionFlags);
            return result;
        }

        /// <summary>
        /// Pipeline order: load the table schemas, rewrite against them, apply the FormulaAlias
        /// rule, and expand formula columns. The expanded query is then cloned and its column names
        /// and schema adjusted before the cache runs it. The rows are rebuilt through the evaluator
        /// and mapper.
        /// </summary>
        private IItemCollection ExecuteWithFormulas()
        {
            this.GetSchemaCache();
            {
                // Fails when no referenced table produced any columns, because the rewriter needs
                // the column map.
                bool missing = tableSchemas == null || tableSchemas.Count() == 0;
                if (missing)
                {
                    ErrorCode code = ErrorCode.QueryError;
                    string format = "Unable to get schema.";
                    object[] args = new object[0];
                    throw SqlExceptionFactory.CreateExceptionForInstance(code, format, args);
                }
            }

            this.rewrittenQuery = CacheQueryRewriter.Rewrite(query, tableSchemas, (QueryExecutor2)null);
            ICommandText command = this.rewrittenQuery;
            Connection connection = dataSource;
            string[] rules = new string[]{"FormulaAlias"} ;
            // The rule is applied to the rewritten command in place, so the expansion that follows
            // already sees the formula aliases.
            ICommandText.Apply(command, connection, ArrayFactory.Create(rules));
            // Returns a clone with the new column list, while rewrittenQuery keeps the original
            // formula columns that the evaluator and mapper still need.
            ICommandText expanded = CachedQueryExecutor.ExpandFormulaFunctions(this.rewrittenQuery);
            // Cloned again so that shortening column names and applying the schema cannot alter
            // the expanded query that the mapper reads.
            ICommandText cacheQuery = (ICommandText)expanded.Clone();
            cacheQuery = CachedQueryExecutor.ApplyColumnNameLimits(cacheQuery, this.providerInfo.MaxColumnNameLength, this.providerInfo.KeepLongNames);
            cacheQuery = CachedQueryExecutor.ApplyDefaultSchema(cacheQuery, dataSource.GetCacheSchema());
            // Uses a timeout value of 1 here rather than the timeout field used by ExecuteDirect.
            preparedStatement = this.GetSource().GetItem(new ConnectionSource(cacheQuery, (int)1, (string)null, (string)null));
            IItemCollection rows = this.GetSource().GetItemOptions(preparedStatement, boundParameters, executionFlags);
            ColumnInfo2[] columns = null;
            {
                bool loadColumns = loadColumnMetadata;
                if (loadColumns)
                {
                    // Any failure while reading the metadata is ignored, which leaves columns
                    // null, and the mapper then receives null metadata.
                    try
                    {
                        DataRow3 row = new DataRow3((IConnectionHost)dataSource, this.rewrittenQuery.GetRoot());
                        columns = (ColumnInfo2[])row.GetColumnList().ToArray(typeof(ColumnInfo2));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            FormulaEvaluator evaluator = new FormulaEvaluator();
            // The mapper receives the rewritten columns, the expanded columns actually fetched,
            // the optional metadata and every fetched row, so it can relate each formula column to
            // the positions of its arguments.
            FormulaColumnMapper mapper = new FormulaColumnMapper(this.rewrittenQuery.GetRoot().GetColumns(), expanded.GetRoot().GetColumns(), columns, rows.GetAllItems());
            ResultSetBuilder builder = new ResultSetBuilder(dataSource, rows);
            IItemCollection result = builder.ApplyFilterWithReader(evaluator, mapper, this.rewrittenQuery.GetRoot(), true).GetResult();
            return result;
        }

        /// <summary>
        /// Returns null when neither a statement factory nor a cache source has been set.
        /// </summary>
        private IQuerySource GetSource()
        {
            IQuerySource source = (statementFactory == null) ? cacheSource : statementFactory;
            return source;
        }

        /// <summary>
        /// Walks the select list in order. Example: columns [JSON_SUM(a, b), c] become [a, b, c],
        /// provided a and b are Expression2 nodes. Arguments that are not Expression2, such as
        /// literals, are dropped, as is the function column itself. Non-aliased columns and aliased
        /// columns with other function names are kept unchanged.
        /// </summary>
        private static ICommandText ExpandFormulaFunctions(ICommandText command)
        {
            ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
            bool keepColumn;
            ListEnumerator<Expression2> enumerator = command.GetRoot().GetColumns().Iterate();
            try
            {
                while (enumerator.MoveNext())
                {
                    Expression2 column = enumerator.Current;
                    bool isFunction = (object)column is AliasedColumn;
                    if (isFunction)
                    {
                        AliasedColumn function = (AliasedColumn)(object)column;
                        string functionName = ((Expression2)function).GetName();
                        ExpressionList<Expression> arguments = function.GetArguments();
                        keepColumn = true;
                        {
                            for (int index = 0; index < CachedQueryExecutor.FormulaFunctionNames.Length; index++)
                            {
                                bool isFormula = StringUtil2.EqualsIgnoreCase(CachedQueryExecutor.FormulaFunctionNames[index], functionName);
                                if (isFormula)
                                {
                                    ListEnumerator<Expression> argumentEnumerator = arguments.Iterate();
                                    try
                                    {
                                        while (argumentEnumerator.MoveNext())
                                        {
                                            Expression argument = argumentEnumerator.Current;
                                            bool isColumn = (object)argument is Expression2;
                                            if (isColumn)
                                            {
                                                columns.Add((Expression2)(object)argument);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        {
                                            bool hasArgumentEnumerator = argumentEnumerator != null;
                                            if (hasArgumentEnumerator)
                                            {
                                                ((IDisposable)argumentEnumerator).Dispose();
                                            }
                                        }
                                    }

                                    keepColumn = false;
                                }
                            }
                        }

                        {
                            bool keep = keepColumn;
                            if (keep)
                            {
                                columns.Add(column);
                            }
                        }
                    }
                    else
                    {
                        columns.Add(column);
                    }
                }
            }
            finally
            {
                {
                    bool hasEnumerator = enumerator != null;
                    if (hasEnumerator)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            // The new column list is set on a clone, and the clone is what the method returns.
            ICommandText copy = (ICommandText)command.Clone();
            copy.GetRoot().SetColumns(columns);
            ICommandText result = copy;
            return result;
        }

        /// <summary>
        /// Clones and resolves names only when a positive maximum length is given or long names are
        /// not kept. Example: a maxLength of 0 with keepLongNames true returns the same instance
        /// untouched.
        /// </summary>
        private static ICommandText ApplyColumnNameLimits(ICommandText command, int maxLength, bool keepLongNames)
        {
            bool needsResolution = maxLength > 0 || !keepLongNames;
            {
                bool apply = needsResolution;
                if (apply)
                {
                    command = (ICommandText)command.Clone();
                    ColumnNameResolver resolver = new ColumnNameResolver();
                    resolver.SetMaxLength(maxLength);
                    resolver.SetShortenNames(!keepLongNames);
                    resolver.VisitStatement(command);
                }
            }

            ICommandText result = command;
            return result;
        }

        /// <summary>
        /// A null or empty schema returns the command unchanged. Otherwise a clone is rewritten
        /// with option flags 7, a null default schema and the cache schema as the default alias.
        /// </summary>
        private static ICommandText ApplyDefaultSchema(ICommandText command, string schema)
        {
            bool noSchema = StringUtil2.IsNullOrEmpty(schema);
            {
                bool apply = !noSchema;
                if (apply)
                {
                    command = (ICommandText)command.Clone();
                    QueryRewriter2 rewriter = new QueryRewriter2();
                    rewriter.SetOptionFlags((int)7);
                    rewriter.SetDefaultSchema((string)null);
                    rewriter.SetDefaultAlias(schema);
                    rewriter.VisitStatement(command);
                }
            }

            ICommandText result = command;
            return result;
        }
    }
}
