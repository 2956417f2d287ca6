/*
 * Builds the result set for a query statement along one of several routes: schema-only metadata
 * answers, table-valued function calls, a rebuild over an existing schema, an AutoCache path, or
 * the subclass's CreateCachedPlan. InitializeParameters settles CacheMode before BuildResult reads
 * it, so the session's autocache property matters only while nothing else has set the mode. The
 * AutoCache path replicates each referenced table through ReplicateTable, runs an alias-renamed
 * clone of the query against the cache, and maps the cached columns back to the original select
 * list. SchemaMatchVisitor keeps that path away from queries touching the user-views schema.
 */
using System;

namespace DataProvider {

/// <summary>
/// Subclasses supply CreateCachedPlan, the fallback BuildResult uses when no other route applies.
/// </summary>
internal abstract class CachedStatementBase : DataStatement {
    protected internal abstract ResultSet CreateCachedPlan();

    /// <summary>
    /// Stores the value directly as CacheMode, so a nonzero value set here before
    /// InitializeParameters keeps the autocache property from being consulted.
    /// </summary>
    public void SetFetchSize(int mode) {
        CacheMode = mode;
    }

    protected internal override void OnBeforeExecute() {
        // The checks run only when the bit with value 2 is set in GetDefaultTimeout(); for example
        // 3 triggers them and 4 does not.
        bool skip = (GetDefaultTimeout() & 2) <= 0;
        if (!skip) {
            // A missing database raises error 240 before openness is tested, so IsOpen is never
            // called on null.
            skip = !(Database == null);
            if (!skip) {
                throw ErrorFactory.Create(240);
            }
            // Error 201 is raised when the database exists but IsOpen reports false.
            skip = Database.IsOpen();
            if (!skip) {
                throw ErrorFactory.Create(201);
            }
        }
    }

    protected internal override void ValidatePassThrough() {
        base.ValidatePassThrough();
        // Catalog schema verification is skipped while the database is deferred.
        bool skip = Database.IsDeferred();
        if (!skip) {
            VerifyCatalogSchema();
        }
        skip = !this.AllowPassThrough;
        if (!skip) {
            // SELECT INTO is refused only when pass-through is allowed, the query kind is
            // SelectInto and the database lacks the SelectIntoFlag capability.
            skip = Query.GetKind() != CommandKind.SelectInto || Database.Supports(ScriptingOptions.SelectIntoFlag);
            if (!skip) {
                throw this.CreateReadOnlyError("SelectIntoStatement", "SELECTINTO");
            }
        }
    }

    protected internal override void InitializeParameters() {
        // CacheMode 0 means not yet chosen: it becomes 2 when the query is not a subquery and the
        // session's autocache property is true, otherwise 1; BuildResult caches only in mode 2.
        bool skip = !(CacheMode == 0);
        if (!skip) {
            skip = Query.AsSubquery() != null || !Session.GetBooleanProperty("autocache", false);
            if (!skip) {
                CacheMode = 2;
            }
            else {
                CacheMode = 1;
            }
        }
        // The select list is expanded before base parameter setup, and that setup is skipped for
        // native queries.
        skip = Query.AsSelect() == null || Query.AsSelect().GetSelectList() == null;
        if (!skip) {
            new SelectListExpander().VisitNode(Query);
        }
        skip = Features.IsNativeQuery();
        if (!skip) {
            base.InitializeParameters();
        }
    }

    protected internal override ResultSet BuildResult() {
        // In schema-only mode, table-function sources may get a stored-procedure answer and other
        // queries may be answered by resolving columns without execution; when neither returns,
        // control continues to the normal routes below.
        bool schemaOnly = SchemaFlags.IsSchemaOnly(ExecutionMode2);
        bool skip;
        if (schemaOnly) {
            skip = !IsTableFunctionSource(Query.AsSelect());
            if (!skip) {
                // Only a source named ExecSp, compared ignoring case, is executed here; a null
                // procedure result falls through.
                skip = Query.AsSelect() == null || Query.AsSelect().GetFromTable() == null || !StringUtil.EqualsIgnoreCase("ExecSp", Query.AsSelect().GetFromTable().GetName());
                if (!skip) {
                    ResultSet procedureResult = ExecuteStoredProcedure();
                    skip = procedureResult == null;
                    if (!skip) {
                        return procedureResult;
                    }
                }
            } else {
                // Local schema answering runs only while the ValidateSchemaOnlyQueries flag is
                // off.
                skip = Session.GetFlag(ConnectionOption.ValidateSchemaOnlyQueries, false);
                if (!skip) {
                    // A select whose source name matches this value must consist of constant items
                    // only; it gets an empty, not-ready wrapper result instead of column
                    // resolution.
                    skip = Query.AsSelect() == null || !((ColumnSchemaRow)Query.AsSelect()).GetSourceName().Equals(StringUtil.Decode(0, 0x47db60fe272b9b, 0xfb2436a0ff7c7));
                    if (!skip) {
                        ItemList2<SqlNode> items = Query.AsSelect().GetSelectList();
                        foreach (SqlNode item in items) {
                            skip = SqlTypeMapper.IsConstantTree(item);
                            if (!skip) {
                                throw ErrorFactory5.CreateError("Core", ErrorFactory5.FormatMessage("The table name is not specified.", new object[0]), new object[0]);
                            }
                        }
                        // The wrapper's columns come from an empty column list, and its row binder
                        // is a context with TypeDetectionScheme set to Disable.
                        ResultSet emptyResult = new QueryBuilder(Session, null).WithColumns(new ConnectionSettings5[0], new ResultList<TypeMappingList>()).Build();
                        DefaultEngineContext context = new DefaultEngineContext(Session, null, new ConnectionSettings5[0]);
                        context.SetValue(ConnectionOption.TypeDetectionScheme, "Disable");
                        WrapperResultSet wrapper = new WrapperResultSet(Session, Query.GetNode(), emptyResult);
                        wrapper.SetColumnNamer(new ColumnBuilder(emptyResult.GetColumns()));
                        wrapper.SetRowBinder(context);
                        wrapper.SetReady(false);
                        wrapper.Initialize();
                        return wrapper;
                    }
                    ParsedStatement resolvedQuery = Query;
                    // Matching follows the CaseSensitiveColumns flag, strict mode is on for
                    // DISTINCT queries and the database column filter applies; the first select
                    // item that leaves an error on the resolver stops resolution with that error.
                    ColumnResolver3 resolver = new ColumnResolver3(Session.GetFlag(ConnectionOption.CaseSensitiveColumns, false));
                    resolver.SetStrictMode(resolvedQuery.GetNode().IsDistinct());
                    resolver.SetColumnFilter(Database.GetColumnFilter());
                    ItemList2<SqlNode> selectList = resolvedQuery.GetNode().GetSelectList();
                    ColumnAnalyzer analyzer = this.GetWriter(Session, resolvedQuery.GetNode());
                    for (int i = 0; i < selectList.GetCount(); i++) {
                        analyzer.AnalyzeColumn(selectList.GetAt(i), resolver);
                        skip = resolver.GetError() == null;
                        if (!skip) {
                            throw resolver.GetError();
                        }
                    }
                    // With SchemaInfo known, for example set by ExecuteStoredProcedure, the result
                    // is built for the query against it; otherwise a plain column list is built on
                    // the database.
                    skip = SchemaInfo == null;
                    if (!skip) {
                        return new QueryBuilder(Session, null).ForQuery(Query, resolver.GetColumns(), null, SchemaInfo);
                    }
                    return new QueryBuilder(Database, null).WithColumns(resolver.GetColumns().ToArray(), new ResultList<TypeMappingList>()).Build();
                }
            }
        }
        ResultSet result;
        // A non-native query whose top-level FROM table carries options runs as a table-valued
        // function, and the created handle is kept in PreparedCommand.
        skip = Features.IsNativeQuery() || !IsTableFunctionCall(Query);
        if (!skip) {
            IStatementBuilder builder = new ProcedureCommand(Database, Session.GetProcedureOptions());
            base.PreparedCommand = builder.CreateTableHandle(new NamedItem(Query, this.GetOptions(), null, null));
            result = builder.CreateTable(base.PreparedCommand, Parameters2, ExecutionMode());
        }
        else {
            // When the statement is ready, the permission-adjusted query is rebuilt over the
            // existing Columns rather than executed.
            skip = !IsReady;
            if (!skip) {
                ParsedStatement cachedQuery = this.GetParameters();
                SchemaResultSet schema = new SchemaResultSet(Session, cachedQuery.GetNode(), new RecordList2<AttributeCollection2>());
                schema.Initialize(Columns);
                result = new QueryBuilder(Session, schema).FromSchema(new FormulaBuilder(), cachedQuery.GetNode(), true).Build();
            }
            else {
                // The views schema defaults to UserViews when the database property is null or
                // empty.
                string viewsSchema = Database.GetProperty("UserViewsSchemaName");
                skip = !StringUtil.IsNullOrEmpty(viewsSchema);
                if (!skip) {
                    viewsSchema = "UserViews";
                }
                CachedStatementBase.SchemaMatchVisitor viewFinder = new CachedStatementBase.SchemaMatchVisitor(viewsSchema);
                viewFinder.VisitNode(Query);
                // AutoCache applies only outside schema-only mode, in CacheMode 2, and when no
                // table reference lies in the views schema; every other case goes to
                // CreateCachedPlan.
                skip = schemaOnly || viewFinder.HasSchemaMatch() || !(CacheMode == 2);
                if (!skip) {
                    // Every referenced table is replicated first; any failure, even after some
                    // tables were already replicated, is rethrown as one AutoCache error carrying
                    // the original message.
                    ItemList2<QualifiedName> tables = SqlTypeMapper.CollectAllColumns(Query.GetNode());
                    try {
                        for (int i = 0; i < tables.GetCount(); i++) {
                            ReplicateTable(tables.GetAt(i));
                        }
                    }
                    catch (Exception ex) {
                        throw ErrorFactory5.CreateError("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}",
                        ex, new object[] { StringUtil.GetMessage(ex) });
                    }
                    CacheQueryStatement cacheStatement = new CacheQueryStatement();
                    // Renaming works on a clone so Query keeps its original column names for
                    // mapping the results back.
                    ParsedStatement cacheQuery = (ParsedStatement)Query.Clone2();
                    ReplicationOptions options = ReplicationOptions.CreateFromSection(Session.GetConnectionString(), null, null);
                    int tableCount = tables.GetCount();
                    ConnectionProperties<string, string> aliases = new ConnectionProperties<string, string>();
                    ConnectionProperties<string, ConnectionSettings5> columnsByAlias = new ConnectionProperties<string, ConnectionSettings5>();
                    ColumnAliasCollector aliasCollector = new ColumnAliasCollector();
                    // Each column gets a unique alias bounded by ColumnNameMaxSize and the negated
                    // ColumnNameIncludeVowels option, and BuildUniqueName sees the aliases
                    // recorded so far; the key joins qualified name and column, so qualified name
                    // Q and column C give Q[C] before normalization.
                    for (int i = 0; i < tableCount; i++) {
                        QualifiedName table = tables.GetAt(i);
                        ColumnInfoCollection tableColumns = ConnectionHelper.CreateTableReader((IDatabase)Session, table.GetCatalog(), table.GetSchema(), table.GetName());
                        int columnCount = tableColumns.GetCount();
                        for (int j = 0; j < columnCount; j++) {
                            ConnectionSettings5 column = tableColumns.GetColumn(j);
                            string alias = QualifiedNameBuilder.BuildUniqueName(aliases, table, column.GetPassword(), options.ColumnNameMaxSize, !options.ColumnNameIncludeVowels);
                            string key = StringUtil.NormalizeKey(table.GetQualifiedName() + "[" + column.GetPassword() + "]");
                            aliases.Put(key, alias);
                            columnsByAlias.Put(alias, column);
                            // Each column is registered twice, once plain and once with its alias,
                            // before the collector visits the clone.
                            aliasCollector.AddColumn(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetPassword());
                            aliasCollector.AddColumn(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetPassword(), alias);
                        }
                    }
                    aliasCollector.VisitNode(cacheQuery);
                    CacheQueryAdapter adapter = new CacheQueryAdapter();
                    adapter.SetMode(1);
                    adapter.VisitNode(cacheQuery);
                    // The cache statement is attached to the same database, uses the session's
                    // statement builder and runs with this statement's parameters.
                    cacheStatement.Attach(Database);
                    cacheStatement.SetQuery(cacheQuery);
                    cacheStatement.SetOptions(1);
                    cacheStatement.RefreshSchema();
                    cacheStatement.SetCommandFactory(Session.GetStatementBuilder(false));
                    ResultSet cachedResult = cacheStatement.Execute(Parameters2);
                    ConnectionSettings5[] cachedColumns = cachedResult.GetColumns();
                    ConnectionSettings5[] mappedColumns = new ConnectionSettings5[cachedColumns.Length];
                    // Labels come from the permission-rewritten select list when rewriting is
                    // required; item i is paired with cached column i, so the list needs at least
                    // as many items as the cache returned columns.
                    ParsedStatement rewrittenQuery = Query;
                    skip = Query.AsSelect() == null || !Query.AsSelect().RequiresRewrite();
                    if (!skip) {
                        rewrittenQuery = QueryRewriter.ApplyPermissions(Query, this);
                    }
                    ItemList2<SqlNode> resultItems = rewrittenQuery.GetNode().GetSelectList();
                    for (int i = 0; i < cachedColumns.Length; i++) {
                        SqlNode item = resultItems.GetAt(i);
                        ConnectionSettings5 cachedColumn = cachedColumns[i];
                        ConnectionSettings5 sourceColumn;
                        string label, tableName;
                        // Cached column names are the aliases: an unknown name keeps the cached
                        // column's own metadata with no table, while a known one takes the source
                        // column, its GetUsername value, and the item's source-table alias as
                        // table name when the item has one.
                        sourceColumn = columnsByAlias.Get(cachedColumn.GetPassword());
                        skip = !(sourceColumn == null);
                        if (!skip) {
                            label = (item.HasAlias()) ? item.GetAlias() : item.GetText();
                            mappedColumns[i] = ExtendedSettings.FromSettings(i, null, null, item.GetText(), label, cachedColumn);
                        }
                        else {
                            label = (item.HasAlias()) ? item.GetAlias() : item.GetText();
                            tableName = (item.GetSourceTable() == null) ? sourceColumn.GetUsername() : item.GetSourceTable().GetAlias();
                            mappedColumns[i] = ExtendedSettings.FromSettings(i, sourceColumn.GetUsername(), tableName, item.GetText(), label, sourceColumn);
                        }
                    }
                    FixedColumnsResultSet fixedResult = new FixedColumnsResultSet(Session, cachedResult, mappedColumns);
                    result = fixedResult;
                }
                else {
                    result = CreateCachedPlan();
                }
            }
        }
        return result;
    }

    public override void ApplyFields(ParsedStatement statement) {
        base.ApplyFields(statement);
    }

    /// <summary>
    /// Formats a ReplicateStatement for one table into text, parses that back into a
    /// ReplicateCommand on this database and executes it with an empty value list.
    /// </summary>
    private void ReplicateTable(QualifiedName table) {
        IdentifierFormatter formatter = IdentifierFormatter.Create();
        ReplicateStatement statement = new ReplicateStatement(null);
        statement.SetTable(table);
        formatter.Format(statement);
        ReplicateCommand command = new ReplicateCommand(false);
        command.Attach(Database);
        command.SetQuery(ParsedStatement.ParseSingle(formatter.GetText()));
        command.SetOptions(1);
        command.RefreshSchema();
        ConnectionDescriptor[] existing = Database.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName());
        bool skip = existing.Length != 0 || command.options == null;
        if (!skip) {
            command.options.DropExisting = true;
        }
        // Cache tolerance comes from the session's CacheTolerance property, 600 when absent.
        command.cacheTolerance = Session.GetIntProperty("CacheTolerance", 600);
        // Cache provider and cache connection are filled from the session's engine context only
        // when the options leave them null or empty.
        skip = command.options == null || !StringUtil.IsNullOrEmpty(command.options.CacheProvider);
        if (!skip) {
            command.options.CacheProvider = Session.GetEngineContext().GetConnection();
        }
        skip = command.options == null || !StringUtil.IsNullOrEmpty(command.options.CacheConnection);
        if (!skip) {
            command.options.CacheConnection = Session.GetEngineContext().GetReader();
        }
        command.Execute(new TypedValueList());
    }

    /// <summary>
    /// Same result as ResolveCachedQuery with a null name.
    /// </summary>
    protected internal ParsedStatement GetParameters() {
        ParsedStatement statement = this.ResolveCachedQuery(null);
        return statement;
    }

    /// <summary>
    /// Calls GetColumnMap, then returns Query unchanged or a permission-rewritten statement when
    /// the select requires rewriting; Query itself is not replaced.
    /// </summary>
    protected internal ParsedStatement ResolveCachedQuery(string name) {
        GetColumnMap();
        ParsedStatement statement = Query;
        ParsedStatement result;
        bool skip = Query.AsSelect() == null || !Query.AsSelect().RequiresRewrite();
        if (!skip) {
            statement = QueryRewriter.ApplyPermissions(Query, this);
        }
        result = statement;
        return result;
    }

    /// <summary>
    /// For an ExecSp source, the first argument resolves SchemaInfo, and an ExecSp call without
    /// arguments throws; the schema-only execution then runs with whatever SchemaInfo holds, which
    /// for other sources is its earlier value.
    /// </summary>
    private ResultSet ExecuteStoredProcedure() {
        bool skip = Query.AsSelect() == null;
        if (!skip) {
            SelectStatement select = Query.AsSelect();
            QualifiedName source = select.GetFromTable();
            skip = source == null || !source.HasOptions();
            if (!skip) {
                skip = !StringUtil.EqualsIgnoreCase("ExecSp", source.GetName());
                if (!skip) {
                    ItemList2<Expression> arguments = source.GetOptions().GetArguments();
                    skip = arguments == null || !(arguments.GetCount() > 0);
                    if (!skip) {
                        SchemaInfo = TableValuedFunctionExecutor.ResolveProcedure(arguments.GetAt(0));
                    }
                    else {
                        throw ErrorFactory5.CreateError("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
                    }
                }
            }
        }
        ResultSet result = TableValuedFunctionExecutor.ExecuteSchemaOnly(Database, Query, SchemaInfo);
        return result;
    }

    /// <summary>
    /// Follows nested sources down to the innermost FROM table and reports whether that table
    /// carries options; a null select or a missing FROM table gives false.
    /// </summary>
    private static bool IsTableFunctionSource(SelectStatement select) {
        bool skip = select == null;
        if (!skip) {
            QualifiedName source = select.GetFromTable();
            skip = source == null;
            if (!skip) {
                skip = !source.HasSource();
                if (!skip) {
                    return IsTableFunctionSource(source.GetSource());
                }
                skip = !source.HasOptions();
                if (!skip) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike IsTableFunctionSource, looks only at the top-level FROM table and does not follow
    /// nested sources.
    /// </summary>
    private static bool IsTableFunctionCall(ParsedStatement statement) {
        bool skip = statement.AsSelect() == null;
        if (!skip) {
            SelectStatement select = statement.AsSelect();
            QualifiedName source = select.GetFromTable();
            skip = source == null || !source.HasOptions();
            if (!skip) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stays 0 until InitializeParameters or SetFetchSize sets it; BuildResult enters AutoCache
    /// only on 2.
    /// </summary>
    protected internal int CacheMode = 0;

    protected CachedStatementBase() {
    }

    /// <summary>
    /// Records whether any table reference in the walked tree has the given schema, compared
    /// ignoring case.
    /// </summary>
    internal sealed class SchemaMatchVisitor : QueryRewriterBase {
        private bool matched;

        private string schemaName;

        public SchemaMatchVisitor(string schemaName) {
            this.schemaName = schemaName;
            matched = false;
        }

        public bool HasSchemaMatch() {
            bool result = matched;
            return result;
        }

        // If we find a view, then we will not cache any intermediate results.
        protected override QualifiedName RewriteTableExpression(QualifiedName table) {
            QualifiedName result;
            // The flag only ever turns on, and the base rewrite runs for every table either way,
            // so the whole tree is still visited after a match.
            bool skip = !StringUtil.EqualsIgnoreCase(table.GetSchema(), schemaName);
            if (!skip) {
                matched = true;
            }
            result = base.RewriteTableExpression(table);
            return result;
        }
    }
}

}
