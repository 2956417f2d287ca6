/*
 * Executes queries against named resources and turns the returned rows into readers. Handlers form
 * a chain: each constructor registers the new handler as its parent's successor, SetConnection
 * passes the store up to every parent, and FindStatement walks down the successors to the first
 * QueryStatement. ExecuteStatement maps the query operator to a request method, runs the resource
 * through ExecuteRows and ExecuteWithRetries, and keeps a paging continuation from the last row's
 * "rows@next" value. It then hands the rows to CreateStatement, which chooses how columns are
 * described and builds the reader. Settings read from the connection are parsed once and cached in
 * fields.
 */
using System;
using System.Threading;
using System.Data;

namespace QueryEngine
{
    abstract class QueryHandlerBase : IExecutionContext, INode, IConnectionProvider
    {
        /// <summary>
        /// Cached result of GetCollation, filled on the first call and kept for the handler's
        /// lifetime.
        /// </summary>
        private RsdSchemaCatalog schemaCatalog = null;
        /// <summary>
        /// Paging state for the current result. CreateContinuation sets or clears it, and
        /// ClearContinuation clears it. CreateStatement also clears it when bit 2 of the behavior
        /// is set, and otherwise attaches it to the buffered result.
        /// </summary>
        private QueryContext continuation = null;
        /// <summary>
        /// -1 means the "maxprecision" setting has not been read yet; 0 after reading means no
        /// precision override is applied.
        /// </summary>
        private int maxPrecision = -1;
        /// <summary>
        /// Lowercased entries of the "ignoretypes" setting. It stays null until ResolveIgnoredType
        /// first runs.
        /// </summary>
        private ResultList<string> ignoredTypes = null;

        /// <summary>
        /// Upstream handler in the chain. SetConnection and the base CreateReader forward to it,
        /// and null marks the root.
        /// </summary>
        protected internal IExecutionContext ParentHandler = null;
        /// <summary>
        /// Downstream node, set by a successor's constructor through SetSuccessor; FindStatement
        /// follows these links.
        /// </summary>
        protected internal INode ChainedContext = null;
        protected internal ConnectionBase Connection = null;
        /// <summary>
        /// Created on the first request by InitializeSession and reused afterwards. The request
        /// methods call session.a() whenever they reuse it.
        /// </summary>
        private RequestSession session = null;

        /// <summary>
        /// Registering with the parent links the chain from parent to child, so the parent can
        /// later reach the statement built on top of it through FindStatement.
        /// </summary>
        protected internal QueryHandlerBase(IExecutionContext parent)
        {
            ParentHandler = parent;
            if (ParentHandler != null)
            {
                ParentHandler.SetSuccessor((INode)this);
            }
        }

        public void SetSuccessor(INode node)
        {
            ChainedContext = node;
        }

        public INode GetSuccessor()
        {
            INode node = ChainedContext;
            return node;
        }

        /// <summary>
        /// The store is cast to ConnectionBase, so a store of another type throws
        /// InvalidCastException. The same store is then set on every parent up to the root.
        /// </summary>
        public virtual void SetConnection(ITableStore store)
        {
            Connection = (ConnectionBase)store;
            if (ParentHandler != null)
            {
                ParentHandler.SetConnection(store);
            }
        }

        /// <summary>
        /// Builds a new ConnectionInfo on each call, so SetConnection must have run first.
        /// CreateStatement reads the schema mode from this state.
        /// </summary>
        public ConnectionInfo GetState()
        {
            ConnectionInfo info = Connection.CreateConnectionInfo();
            return info;
        }

        public IExecutionContext Clone()
        {
            IExecutionContext parent = ParentHandler;
            return parent;
        }

        /// <summary>
        /// The base version forwards to the parent and returns null at the root; subclasses may
        /// override it.
        /// </summary>
        public virtual IRowSet CreateReader(ExpressionContext expression)
        {
            IRowSet reader;
            if (ParentHandler != null)
            {
                reader = ParentHandler.CreateReader(expression);
            }
            else
            {
                reader = null;
            }
            return reader;
        }

        public ResultList<IRequestParameters> FetchRows(string name, bool isScript)
        {
            ColumnOptions options = new ColumnOptions();
            options.r("@info", "1");
            string path = this.BuildResourcePath(name, isScript);
            ResultList<IRequestParameters> rows = ExecuteCommand(path, options, 1, LoadOptions.TABLE_INFO);
            return rows;
        }

        /// <summary>
        /// Same request as FetchRows, but the command text is passed unchanged as the resource.
        /// </summary>
        public ResultList<IRequestParameters> FetchRawRows(string command)
        {
            ColumnOptions options = new ColumnOptions();
            options.r("@info", "1");
            ResultList<IRequestParameters> rows = ExecuteCommand(command, options, 1, LoadOptions.TABLE_INFO);
            return rows;
        }

        public abstract bool IsReady();

        public abstract void SetReady(bool ready);

        public abstract void Begin();

        public abstract void Commit();

        public abstract void Rollback();

        public abstract int GetRowCount();

        public abstract void SetRowCount(int count);

        public abstract string[] GetColumnNames();

        public abstract AttributeSet[] GetFields(string table);

        public abstract SchemaObject[] GetTables(string catalog, string schema);

        public abstract SchemaObject[] GetViews(string catalog, string schema);

        public abstract ColumnInfo[] GetRows(string catalog, string schema, string table);

        public abstract TableReference[] GetProcedures(string catalog, string schema);

        public abstract ColumnSpec[] GetParameters(string catalog, string schema, string procedure);

        public abstract IRowSet CreateWriter(ExpressionContext expression, ResultList<QueryParameter> parameters, int behavior);

        public abstract void Open();

        public abstract void Close();

        public abstract void Dispose2();

        /// <summary>
        /// Each call creates a new command builder from the connection and asks it for the session;
        /// GetConnection below works the same way.
        /// </summary>
        public IRowSource GetSession(ExpressionContext expression)
        {
            IConnectionProvider provider = Connection.CreateCommandBuilder();
            IRowSource source = provider.GetSession(expression);
            return source;
        }

        public ITableStore GetConnection()
        {
            IConnectionProvider provider = Connection.CreateCommandBuilder();
            ITableStore store = provider.GetConnection();
            return store;
        }

        /// <summary>
        /// A name that already contains a dot is combined with the data path as is. Otherwise an
        /// extension is added after combining: "orders" with isScript true becomes the data path
        /// joined with "orders.rsd", and with false, "orders.rsb".
        /// </summary>
        protected internal string BuildResourcePath(string name, bool isScript)
        {
            string path;
            bool noExtension = name.IndexOf('.') < 0;
            if (!noExtension)
            {
                path = CombinePath(Connection.GetDataPath(), name);
            }
            else
            {
                path = CombinePath(Connection.GetDataPath(), name) + (isScript ? ".rsd" : ".rsb");
            }
            return path;
        }

        protected internal void ClearContinuation()
        {
            continuation = null;
        }

        /// <summary>
        /// The entity name is chosen by precedence. For kind 4 it is TO()'s j(), then Tp()'s I(),
        /// then query.C(). For any other kind it is T()'s I(), or "" when T() is null.
        /// </summary>
        protected internal static string ResolveEntityName(CacheQuery query, int kind)
        {
            string name;
            bool check = !(kind == 4);
            if (!check)
            {
                check = query.TO() != null;
                if (!check)
                {
                    check = query.Tp() != null;
                    if (!check)
                    {
                        name = query.C();
                    }
                    else
                    {
                        name = query.Tp().I();
                    }
                }
                else
                {
                    name = query.TO().j();
                }
            }
            else
            {
                check = query.T() != null;
                if (!check)
                {
                    name = "";
                }
                else
                {
                    name = query.T().I();
                }
            }
            return name;
        }

        /// <summary>
        /// Adjusts a column size for its type. A missing, zero or negative size becomes the
        /// connection's default column size when StringUtil2.n(type, "string") holds. A size that
        /// int.Parse rejects is returned unchanged, because that exception is swallowed. After
        /// that, a positive "maxprecision" setting overrides the size of decimal, double and float
        /// columns: size "38" with maxprecision "18" and type "Double" returns "18".
        /// </summary>
        protected internal string ApplyMaxPrecision(string size, string type)
        {
            string result = size;
            int parsedSize;
            bool check;
            try
            {
                parsedSize = 0;
                check = size != null && size.Length > 0;
                if (check)
                {
                    parsedSize = int.Parse(result);
                }
                check = parsedSize <= 0 && StringUtil2.n(type, "string");
                if (check)
                {
                    result = "" + Connection.GetDefaultColumnSize();
                }
            }
            catch (Exception)
            {
            }
            // The setting is read only once. maxPrecision is set to 0 before parsing, so an absent
            // or empty setting is cached as "no override".
            check = maxPrecision == -1;
            if (check)
            {
                string setting = Connection.GetStringSetting("maxprecision");
                maxPrecision = 0;
                check = setting != null && !setting.Equals("");
                if (check)
                {
                    try
                    {
                        maxPrecision = ValueParser.ParseInt(setting);
                    }
                    catch (Exception)
                    {
                        string code = "InvalidConnectionProperty";
                        string message = "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.";
                        object[] args = new object[1];
                        args[0] = (object)setting;
                        // A setting that ValueParser.ParseInt rejects surfaces as
                        // InvalidConnectionProperty, with the provided value in the message.
                        throw ErrorFactory.w(code, message, args);
                    }
                }
            }
            check = maxPrecision > 0;
            if (check)
            {
                type = type.ToLower();
                check = type.Equals("decimal") || type.Equals("double") || type.Equals("float");
                if (check)
                {
                    result = "" + maxPrecision;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns "string" when the type is listed in "ignoretypes", when the list contains "*",
        /// or when the type is null; other types are returned unchanged. Both sides are lowercased,
        /// so if MetadataHelper.HG yields "int" and "date" from the setting "Int,DATE", the types
        /// "INT" and "Date" are both ignored.
        /// </summary>
        protected internal string ResolveIgnoredType(string type)
        {
            string result = type;
            bool check = ignoredTypes == null;
            if (check)
            {
                // The list is created before the setting is read, so an absent setting is also
                // parsed only once.
                ignoredTypes = new ResultList<string>();
                string setting = Connection.GetStringSetting("ignoretypes");
                check = setting != null && !setting.Equals("");
                if (check)
                {
                    setting = setting.ToLower();
                    try
                    {
                        string[] types = MetadataHelper.HG(setting, ',');
                        for (int i = 0; i < types.Length; i++)
                        {
                            ignoredTypes.Add(types[i]);
                        }
                    }
                    catch (Exception)
                    {
                        string code = "InvalidConnectionProperty";
                        string message = "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].";
                        object[] args = new object[1];
                        args[0] = (object)setting;
                        throw ErrorFactory.w(code, message, args);
                    }
                }
            }
            check = ignoredTypes.h() > 0;
            if (check)
            {
                check = ignoredTypes.Contains("*") || (type != null && ignoredTypes.Contains(type.ToLower()));
                if (check)
                {
                    result = "string";
                }
            }
            // The final null check means a null type still comes back as "string", so callers
            // never receive null.
            check = result == null;
            if (check)
            {
                result = "string";
            }
            return result;
        }

        /// <summary>
        /// Resolves the RsdSchemaCatalog that supplies scripts not found on disk, once per handler.
        /// The fixed name "Bing" is used when the UseDefaultSchema setting's E() check holds, or
        /// when MetadataHelper.Hs holds for the connection's resolved schema. Otherwise that schema
        /// name is used.
        /// </summary>
        protected internal RsdSchemaCatalog GetCollation()
        {
            string catalogName;
            bool check = schemaCatalog == null;
            if (check)
            {
                check = ConnectorRegistry.Settings.E(SettingKey.UseDefaultSchema);
                if (check)
                {
                    catalogName = "Bing";
                }
                else
                {
                    catalogName = Connection.ResolveSchema();
                    check = MetadataHelper.Hs(catalogName);
                    if (check)
                    {
                        catalogName = "Bing";
                    }
                }
                schemaCatalog = RsdSchemaCatalog.ForName(catalogName);
            }
            RsdSchemaCatalog result = schemaCatalog;
            return result;
        }

        /// <summary>
        /// Runs a query and returns its reader. The operator picks the method code that
        /// PrepareRequest turns into a header: update gives 2 (MERGE), insert or upsert 1 (POST),
        /// delete 3 (DELETE), restore 4 (GETDELETED), and anything else 0 (GET). Kind 4 or a true
        /// query.f() forces 0 whatever the operator.
        /// </summary>
        protected internal IRowSet ExecuteStatement(ExpressionContext expression, ResultList<QueryParameter> parameters, int behavior, string resource, ColumnOptions options)
        {
            int method = 0;
            int kind = expression.GetIndex();
            CacheQuery query = expression.GetContext();
            bool check = kind == 4 || query.f();
            if (!check)
            {
                check = query.y() == QueryOperator.update;
                if (check)
                {
                    method = 2;
                }
                else
                {
                    check = query.y() == QueryOperator.insert || query.y() == QueryOperator.upsert;
                    if (check)
                    {
                        method = 1;
                    }
                    else
                    {
                        check = query.y() == QueryOperator.delete;
                        if (check)
                        {
                            method = 3;
                        }
                        else
                        {
                            check = query.y() == QueryOperator.restore;
                            if (check)
                            {
                                method = 4;
                            }
                        }
                    }
                }
            }
            QueryStatement statement = FindStatement();
            // Taken before the request. It is passed on only when a continuation exists or no
            // statement was found; otherwise the statement's own startTicks is used instead.
            long startTicks = Clock.l();
            ResultList<IRequestParameters> rows = ExecuteRows(expression, parameters, behavior, resource, options, method, LoadOptions.TABLE, true);
            // Only methods 0 and 4 can page; for them, the last row's "rows@next" value decides
            // whether a continuation is kept.
            check = (rows.h() > 0 && (method == 0 || method == 4));
            if (check)
            {
                IRequestParameters lastRow = rows.Ru(rows.h() - 1);
                this.CreateContinuation(lastRow, options, resource, expression, parameters, Clock.l());
            }
            // With bit 8 of the behavior set, only the first of several rows is kept: three
            // returned rows become one. The continuation built above stays as it is.
            check = (ModeBits.IsBit8Set(behavior) && rows.h() > 1);
            if (check)
            {
                ResultList<IRequestParameters> firstRow = new ResultList<IRequestParameters>();
                firstRow.Add(rows.Ru(0));
                rows = firstRow;
            }
            CachedReaderBase reader = CreateStatement(statement, query, kind, behavior, rows);
            check = (continuation == null);
            if (check)
            {
                check = statement != null;
                if (check)
                {
                    startTicks = statement.startTicks;
                }
                IntParser.r(Connection, query, 0, (long)reader.GetCursorType(), startTicks);
            }
            else
            {
                IntParser.r(Connection, continuation.k(), (long)reader.GetCursorType(), startTicks);
            }
            IRowSet result = reader;
            return result;
        }

        /// <summary>
        /// Returns the argument unless it is null, in which case the connection's ResolveCatalog
        /// result is used.
        /// </summary>
        protected internal string ResolveDefaultSchema(string catalog)
        {
            bool check = catalog == null;
            if (check)
            {
                catalog = Connection.ResolveCatalog();
            }
            return catalog;
        }

        /// <summary>
        /// Returns the argument unless it is null, in which case the connection's ResolveSchema
        /// result is used.
        /// </summary>
        protected internal string ResolveDefaultCatalog(string schema)
        {
            bool check = schema == null;
            if (check)
            {
                schema = Connection.ResolveSchema();
            }
            return schema;
        }

        /// <summary>
        /// A continuation is kept only for a new, non-empty "rows@next" token. The token is written
        /// back into options under the same key and captured in a new QueryContext, together with
        /// the query, parameters, resource and start time. A missing or empty token, or one equal
        /// to the current continuation's k(), clears the continuation, so a repeated token does not
        /// create another one. The result may be null.
        /// </summary>
        protected internal QueryContext CreateContinuation(IRequestParameters row, ColumnOptions options, string resource, ExpressionContext expression, ResultList<QueryParameter> parameters, long startTicks)
        {
            string nextToken = row.GetText("rows@next");
            bool check = nextToken == null || nextToken.Equals("") || (continuation != null && nextToken.Equals(continuation.k()));
            if (!check)
            {
                options.r("rows@next", nextToken);
                continuation = new QueryContext(this, expression.GetContext(), parameters, resource, options, nextToken, startTicks);
            }
            else
            {
                continuation = null;
            }
            QueryContext result = continuation;
            return result;
        }

        /// <summary>
        /// Builds column definitions in two passes. First, each entry of the connection's procedure
        /// parameter list whose GetFlags is 4 becomes a column with its own catalog, schema, table,
        /// position and ordinal. Then every field of every row becomes a string column of size
        /// 2000, using the given catalog and schema or the connection's when they are null. Each
        /// name is added once, as checked by ContainsName.
        /// </summary>
        private DescriptorCollection BuildColumnsFromRows(string catalog, string schema, string table, ResultList<IRequestParameters> rows)
        {
            ColumnCollection known = Connection.GetProcedureParameterList(catalog, schema, table);
            ResultList<ColumnInfo> columns = new ResultList<ColumnInfo>();
            string catalogName;
            string schemaName;
            int ordinal;
            ResultList<string> names = new ResultList<string>();
            bool check = known.M() > 0;
            if (check)
            {
                for (int i = 0; i < known.M(); i++)
                {
                    bool isTable = known.GetFlags(i) == 4;
                    if (isTable)
                    {
                        catalogName = known.GetTable(i);
                        schemaName = known.GetPath(i);
                        string tableName = known.GetOwner(i);
                        string columnName = known.GetName(i);
                        int position = known.GetPosition(i);
                        ordinal = known.GetCount(i);
                        string typeName = SchemaHelper.GetTypeName(known.GetLength(i));
                        columns.Add(SchemaHelper.CreateFormulaColumnDef(catalogName, schemaName, tableName, columnName, "" + position, ordinal, typeName, false, true, null, "", "", "", false, null, false));
                        names.Add(columnName);
                    }
                }
            }
            catalogName = catalog;
            check = catalogName == null;
            if (check)
            {
                catalogName = Connection.ResolveCatalog();
            }
            schemaName = schema;
            check = schemaName == null;
            if (check)
            {
                schemaName = Connection.ResolveSchema();
            }
            // Ordinals for row-derived columns count from 0, in the order their names are first
            // added.
            ordinal = 0;
            Cursor<IRequestParameters> cursor = rows.B();
            try
            {
                while (cursor.MoveNext())
                {
                    IRequestParameters row = cursor.Current;
                    string[] fieldNames = row.GetNames();
                    for (int f = 0; f < fieldNames.Length; f++)
                    {
                        string field = fieldNames[f];
                        // A field with several values is expanded: for "tag" with count 3, the
                        // columns are "tag#" and "tag#" followed by MetadataHelper.HU of 1, 2 and
                        // 3. A count of 0 adds nothing. On a read-only connection the count is
                        // capped at 1, so no "#" columns appear.
                        int count = row.GetCount(field);
                        check = Connection.IsReadOnly();
                        if (check)
                        {
                            count = count > 0 ? 1 : 0;
                        }
                        check = count > 1;
                        if (check)
                        {
                            string countColumn = field + "#";
                            check = ContainsName(names, countColumn);
                            if (!check)
                            {
                                columns.Add(SchemaHelper.CreateFormulaColumnDef(catalogName, schemaName, table, countColumn, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                names.Add(countColumn);
                            }
                        }
                        for (int n = 0; n < count; n++)
                        {
                            string columnName;
                            check = count > 1;
                            if (check)
                            {
                                columnName = field + "#" + MetadataHelper.HU(n + 1);
                            }
                            else
                            {
                                columnName = field;
                            }
                            check = ContainsName(names, columnName);
                            if (!check)
                            {
                                columns.Add(SchemaHelper.CreateFormulaColumnDef(catalogName, schemaName, table, columnName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                names.Add(columnName);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    ((IDisposable)cursor).Dispose();
                }
            }
            DescriptorCollection result = new DescriptorCollection((ColumnInfo[])columns.M(typeof(ColumnInfo)));
            return result;
        }

        /// <summary>
        /// Chooses how the result's columns are described and builds the reader. The table comes
        /// from query.T(), from query.C() for kind 4, or otherwise from the name "DUMMY". A
        /// BufferedResultSet is built for a query with B(), Tf() or Tq(), for one whose columns
        /// must come from the rows, or for a full-schema request. Anything else goes to the
        /// non-query branch, which passes an affected-row count.
        /// </summary>
        protected internal CachedReaderBase CreateStatement(QueryStatement statement, CacheQuery query, int kind, int behavior, ResultList<IRequestParameters> rows)
        {
            TableReference2 table = null;
            bool check = query.T() != null;
            if (check)
            {
                table = query.T().Qb();
            }
            else
            {
                check = kind == 4;
                if (check)
                {
                    table = new TableReference2(query.C());
                }
            }
            check = table == null;
            if (check)
            {
                table = new TableReference2("DUMMY");
            }
            // fullSchema needs kind 1 and a true MetadataHelper.B result for the connection
            // setting read here. buildFromRows covers queries that have Tp() or TO(), or that lack
            // T(), unless fullSchema is set.
            bool fullSchema = kind == 1 && MetadataHelper.B(Connection.GetStringSetting(""), false);
            bool buildFromRows = !fullSchema && (query.Tp() != null || query.TO() != null || query.T() == null);
            check = query.B() != null || query.Tf() != null || query.Tq() != null || buildFromRows || fullSchema;
            if (check)
            {
                IVisitor visitor = null;
                // The connection state's v() value is kept as the schema mode when
                // MetadataHelper.Hs holds for it and fullSchema is off. Otherwise, rows marked
                // "@isschema" keep that value, or switch it to "FullSchema" when fullSchema is
                // set. Unmarked rows set the mode to null.
                string schemaMode = GetState().v();
                check = MetadataHelper.Hs(schemaMode) && !fullSchema;
                if (!check)
                {
                    check = IsSchemaResult(rows);
                    if (check)
                    {
                        check = fullSchema;
                        if (check)
                        {
                            schemaMode = "FullSchema";
                        }
                    }
                    else
                    {
                        schemaMode = null;
                    }
                }
                CacheQuery target;
                // When Hs holds for the mode, the columns come from the rows, from the
                // connection's table map, or from the query itself, and a SchemaColumnBuilder
                // applies them. Otherwise the mode must be "FullSchema" or "ColumnsOnly", and any
                // other value throws "Keyword not supported".
                check = MetadataHelper.Hs(schemaMode);
                if (check)
                {
                    TypedHashtable<string, DescriptorCollection> columnMap;
                    check = buildFromRows;
                    if (check)
                    {
                        DescriptorCollection columns = BuildColumnsFromRows(table.GetCatalog(), table.GetSchema(), table.GetTableName(), rows);
                        // Rows that yield no columns at all end the call early with RowCursor(0).
                        check = columns.M() == 0;
                        if (check)
                        {
                            return new RowCursor(0);
                        }
                        columnMap = new TypedHashtable<string, DescriptorCollection>();
                        columnMap.Set(table.GetTableName().ToLower(), columns);
                        target = SchemaColumnBuilder.BuildSelectQuery(columns, table.GetTableName(), false);
                    }
                    else
                    {
                        columnMap = Connection.BuildColumnMap(query.T());
                        check = query.B() != null && query.B().j();
                        if (check)
                        {
                            target = SelectExpander.ExpandStatement(query, columnMap, null);
                        }
                        else
                        {
                            // For a query with Tf(), key names taken through MetadataHelper.v from
                            // the first row's "DELETEBY" text are bracketed into a SELECT on the
                            // bracketed table name. With no keys, the table's mapped columns are
                            // selected through BuildSelectWithAliases.
                            check = query.Tf() != null;
                            if (check)
                            {
                                SqlBuilder keyList = new SqlBuilder();
                                check = rows.h() > 0;
                                if (check)
                                {
                                    string deleteBy = rows.Ru(0).GetText("DELETEBY");
                                    check = MetadataHelper.Hs(deleteBy);
                                    if (!check)
                                    {
                                        string[] keys = MetadataHelper.v(deleteBy, true, ',');
                                        for (int i = 0; i < keys.Length; i++)
                                        {
                                            string key = keys[i];
                                            check = keyList.B() > 0;
                                            if (check)
                                            {
                                                keyList.eW(", ");
                                            }
                                            keyList.eW("[").eW(key).eW("]");
                                        }
                                    }
                                }
                                string tableName = table.GetTableName();
                                check = keyList.B() > 0;
                                if (check)
                                {
                                    target = CacheQuery.h("SELECT " + keyList.ToString() + " FROM [" + tableName + "]");
                                }
                                else
                                {
                                    target = SchemaColumnBuilder.BuildSelectWithAliases(columnMap.Get(tableName.ToLower()), tableName, true, query.T());
                                }
                            }
                            else
                            {
                                target = query;
                            }
                        }
                    }
                    TableResolver resolver = new TableResolver(Connection);
                    resolver.BuildFromQuery(query, null);
                    visitor = new SchemaColumnBuilder(Connection, resolver, table.GetCatalog(), table.GetSchema(), table.GetTableName(), columnMap);
                }
                else
                {
                    check = StringUtil2.n(schemaMode, "FullSchema");
                    if (check)
                    {
                        // In both schema modes, CacheSchemaBase takes over the rows and replaces
                        // them with its GetExtraColumns result. "FullSchema" also builds the
                        // select from the schema it holds, while "ColumnsOnly" keeps the original
                        // query.
                        visitor = new CacheSchemaBase(Connection, table.GetTableName(), rows);
                        rows = ((CacheSchemaBase)visitor).GetExtraColumns();
                        target = SchemaColumnBuilder.BuildSelectWithAliases(((CacheSchemaBase)visitor).GetSchema(), table.GetTableName(), false, query.T());
                    }
                    else
                    {
                        check = StringUtil2.n(schemaMode, "ColumnsOnly");
                        if (check)
                        {
                            visitor = new CacheSchemaBase(Connection, table.GetTableName(), rows);
                            rows = ((CacheSchemaBase)visitor).GetExtraColumns();
                            target = query;
                        }
                        else
                        {
                            string code = "";
                            string message = "Keyword not supported: '{0}'";
                            object[] args = new object[1];
                            args[0] = (object)schemaMode;
                            throw new MetadataException(code, ErrorFactory.G(message, args));
                        }
                    }
                }
                check = target.B() != null;
                if (check)
                {
                    target.B().Qb(visitor);
                }
                // With bit 2 of the behavior set, the result keeps its column description but gets
                // no rows and no continuation.
                check = ModeBits.IsBit2Set(behavior);
                if (check)
                {
                    rows = new ResultList<IRequestParameters>();
                    continuation = null;
                }
                // EmptyAsNull defaults to false and ConvertValues to true. -1 takes the place that
                // the non-query branch fills with its affected-row count.
                bool emptyAsNull = ConnectorRegistry.Settings.q(SettingKey.EmptyAsNull, false);
                bool convertValues = ConnectorRegistry.Settings.q(SettingKey.ConvertValues, true);
                BufferedResultSet result = new BufferedResultSet(rows, target.T(), Connection, statement, -1, ModeBits.IsBit16Set(behavior), emptyAsNull, convertValues);
                check = continuation != null;
                if (check)
                {
                    result.SetDescriptor(continuation);
                }
                return result;
            }
            else
            {
                // Non-query branch: affectedRows stays 1 unless the first row carries
                // "@isnonquery", in which case its "affectedrows" text goes through
                // MetadataHelper.s with 1 as the fallback. Returned rows still get a select built
                // from the first row's columns. With no rows, only RowCursor(1) is returned.
                int affectedRows = 1;
                check = rows.h() > 0;
                if (check)
                {
                    check = rows.Ru(0).GetText("@isnonquery") != null;
                    if (check)
                    {
                        affectedRows = MetadataHelper.s(rows.Ru(0).GetText("affectedrows"), 1);
                    }
                    CacheQuery target = SchemaColumnBuilder.BuildSelectFromColumns(rows.Ru(0), table.GetTableName());
                    TypedHashtable<string, DescriptorCollection> columnMap = Connection.BuildTableMap(table, null, null);
                    SchemaColumnBuilder builder = new SchemaColumnBuilder(Connection, null, table.GetCatalog(), table.GetSchema(), table.GetTableName(), columnMap);
                    target.T().Qb(builder);
                    return new BufferedResultSet(rows, target.T(), Connection, statement, affectedRows, ModeBits.IsBit16Set(behavior), false, true);
                }
                else
                {
                    return new RowCursor(affectedRows);
                }
            }
        }

        /// <summary>
        /// Joins a base path and a name. One trailing "/" is cut from the base, then a trailing
        /// "db.rsc". A name starting with "/" is appended directly. Otherwise "/" is inserted
        /// between them, unless MetadataHelper.Hs holds for the base, in which case the name alone
        /// is returned. For example, "/data/" and "orders.rsd" give "/data/orders.rsd" when Hs does
        /// not hold for "/data".
        /// </summary>
        protected internal static string CombinePath(string basePath, string name)
        {
            string path;
            bool check = !basePath.EndsWith("/");
            if (!check)
            {
                basePath = StringUtil2.q(basePath, 0, basePath.Length - 1);
            }
            check = !basePath.EndsWith("db.rsc");
            if (!check)
            {
                basePath = StringUtil2.q(basePath, 0, basePath.Length - "db.rsc".Length);
            }
            check = !name.StartsWith("/");
            if (!check)
            {
                path = basePath + name;
            }
            else
            {
                check = MetadataHelper.Hs(basePath);
                if (!check)
                {
                    path = basePath + "/" + name;
                }
                else
                {
                    path = name;
                }
            }
            return path;
        }

        /// <summary>
        /// Returns a scale only for decimal, double and float columns that have both a size and a
        /// scale; otherwise it returns null. A scale above the size is cut to size minus one: size
        /// "10" with scale "12" gives "9", while "10" with "4" returns "4". Values that
        /// ValueParser.ParseInt rejects throw InvalidConnectionProperty.
        /// </summary>
        protected internal static string ResolveScale(string size, string scale, string type)
        {
            bool check = scale != null && !scale.Equals("") && size != null && !size.Equals("");
            if (!check)
            {
                return null;
            }
            type = type.ToLower();
            check = type.Equals("decimal") || type.Equals("double") || type.Equals("float");
            if (check)
            {
                try
                {
                    int scaleValue = ValueParser.ParseInt(scale);
                    int sizeValue = ValueParser.ParseInt(size);
                    check = scaleValue <= sizeValue;
                    if (!check)
                    {
                        return "" + (sizeValue - 1);
                    }
                    else
                    {
                        return scale != null ? scale : "";
                    }
                }
                catch (Exception)
                {
                    throw ErrorFactory.w("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
                }
            }
            else
            {
                return null;
            }
        }

        private static ITypeResolver CreateTypeResolver()
        {
            ITypeResolver resolver = TypeLookup.GetInstance();
            return resolver;
        }

        /// <summary>
        /// When useRegistry is set and ConnectorRegistry.ConnectionTypes has an entry for the
        /// resource name, that entry is resolved through CachedObjectResolver.M into an
        /// IValueReader, which is executed instead of the name. Otherwise the name itself is
        /// executed.
        /// </summary>
        virtual protected ResultList<IRequestParameters> ExecuteRows(ExpressionContext expression, ResultList<QueryParameter> parameters, int behavior, string resource, ColumnOptions options, int method, LoadOptions loadOptions, bool useRegistry)
        {
            IValueReader reader = null;
            bool registered = useRegistry && ConnectorRegistry.ConnectionTypes != null && ConnectorRegistry.ConnectionTypes.ContainsKey(resource);
            if (registered)
            {
                reader = (IValueReader)CachedObjectResolver.M(ConnectorRegistry.ConnectionTypes.G(resource));
            }
            ResultList<IRequestParameters> rows;
            bool noReader = reader == null;
            if (noReader)
            {
                rows = ExecuteWithRetries(expression, parameters, behavior, resource, options, method, loadOptions);
            }
            else
            {
                rows = ExecuteWithRetries(expression, parameters, behavior, reader, options, method, loadOptions);
            }
            ResultList<IRequestParameters> result = rows;
            return result;
        }

        /// <summary>
        /// Runs a resource with no expression, parameters or behavior flags, so ConfigureSession
        /// stores null query and parameters and behavior 0.
        /// </summary>
        protected internal ResultList<IRequestParameters> ExecuteCommand(string resource, ColumnOptions options, int method, LoadOptions loadOptions)
        {
            ResultList<IRequestParameters> rows = ExecuteWithRetries(null, null, 0, resource, options, method, loadOptions);
            return rows;
        }

        /// <summary>
        /// Runs one request and returns the rows gathered in the EntryCollection that
        /// PrepareRequest registers with the session. Up to four attempts are made, and only
        /// TransientException causes a retry. When all four attempts fail, the last such error is
        /// rethrown. Any other exception propagates at once.
        /// </summary>
        protected internal ResultList<IRequestParameters> ExecuteWithRetries(ExpressionContext expression, ResultList<QueryParameter> parameters, int behavior, object resource, ColumnOptions options, int method, LoadOptions loadOptions)
        {
            CacheQuery query = expression == null ? null : expression.GetContext();
            if (options == null)
            {
                options = new ColumnOptions();
            }
            if (session == null)
            {
                InitializeSession();
            }
            else
            {
                session.a();
            }
            EntryCollection entries = new EntryCollection();
            TransientException lastError = null;
            // delay doubles only after a failure on a retry, so the waits before attempts two,
            // three and four are 2000, 4000 and 8000 ms.
            int delay = 2000;
            for (int attempt = 0; attempt < 4; attempt++)
            {
                try
                {
                    bool retrying = attempt > 0;
                    if (retrying)
                    {
                        System.Threading.Thread.Sleep(delay);
                        session.a();
                        Connection.WriteTrace(MessageResources.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, MetadataHelper.QN(lastError) }), 4);
                    }
                    // The session is reconfigured and the options rewritten before every attempt,
                    // so each retry sends the same query, parameters and method.
                    PrepareRequest(expression, parameters, query, behavior, options, method, entries);
                    bool isReader = resource is IValueReader;
                    if (isReader)
                    {
                        session.h((IValueReader)resource);
                    }
                    else
                    {
                        string resourceName = (string)resource;
                        // The resource is executed directly for LoadOptions.SQL, or when
                        // MetadataHelper.s holds for the name. Otherwise the file name is resolved
                        // against the data path: an existing file is executed, and a missing one
                        // is looked up as a script through GetCollation().
                        bool runDirectly = loadOptions == LoadOptions.SQL || MetadataHelper.s(resourceName);
                        if (runDirectly)
                        {
                            ExecuteFile(resourceName);
                        }
                        else
                        {
                            string dataPath = Connection.ResolveFilePath(Connection.GetDataPath(), false);
                            string fileName = MetadataHelper.C(session.C(), resourceName);
                            string objectName = MetadataHelper.I(session.C(), resourceName);
                            string filePath = MetadataHelper.y(dataPath, fileName);
                            bool fileExists = MetadataHelper.s(filePath);
                            if (fileExists)
                            {
                                ExecuteFile(filePath);
                            }
                            else
                            {
                                string script = GetCollation().GetFile(fileName);
                                bool missing = MetadataHelper.Hs(script);
                                // An unknown object is not an error here. Its name, prefixed with
                                // the schema setting when one is set, is written to the trace at
                                // level 2, and an empty list is returned without retrying.
                                if (missing)
                                {
                                    string displayName = objectName;
                                    string schemaSetting = Connection.GetSchemaSetting();
                                    isReader = schemaSetting != null && schemaSetting.Length > 0;
                                    if (isReader)
                                    {
                                        displayName = schemaSetting + "." + displayName;
                                    }
                                    Connection.WriteTrace(MessageResources.Format("Invalid object name '{0}'.", new object[] { displayName }), 2);
                                    return new ResultList<IRequestParameters>();
                                }
                                this.ParseResource(script, fileName, dataPath);
                            }
                        }
                    }
                    lastError = null;
                }
                catch (TransientException error)
                {
                    lastError = error;
                    bool increase = attempt > 0;
                    if (increase)
                    {
                        delay *= 2;
                    }
                    continue;
                }
                break;
            }
            bool failed = lastError != null;
            if (failed)
            {
                throw lastError;
            }
            ResultList<IRequestParameters> rows = entries.GetItems();
            return rows;
        }

        private void PrepareRequest(ExpressionContext expression, ResultList<QueryParameter> parameters, CacheQuery query, int behavior, ColumnOptions options, int method, EntryCollection entries)
        {
            this.ConfigureSession(Connection, query, parameters, behavior);
            bool hasEntries = entries != null;
            if (hasEntries)
            {
                session.U(entries);
            }
            int httpMethod = method;
            switch (httpMethod)
            {
                case 0:
                    options.r("@x-http-method", "GET");
                    break;
                case 1:
                    options.r("@x-http-method", "POST");
                    break;
                case 2:
                    options.r("@x-http-method", "MERGE");
                    break;
                case 3:
                    options.r("@x-http-method", "DELETE");
                    break;
                case 4:
                    options.r("@x-http-method", "GETDELETED");
                    break;
            }
            session.w(options);
        }

        /// <summary>
        /// Streaming counterpart of ExecuteRows, with the same registry lookup; it returns a
        /// RowPager instead of buffered rows.
        /// </summary>
        virtual protected RowPager ExecuteReader(ExpressionContext expression, ResultList<QueryParameter> parameters, int behavior, string resource, ColumnOptions options, int method, LoadOptions loadOptions, bool useRegistry)
        {
            IValueReader reader = null;
            bool registered = useRegistry && ConnectorRegistry.ConnectionTypes != null && ConnectorRegistry.ConnectionTypes.ContainsKey(resource);
            if (registered)
            {
                reader = (IValueReader)CachedObjectResolver.M(ConnectorRegistry.ConnectionTypes.G(resource));
            }
            RowPager pager;
            bool noReader = reader == null;
            if (noReader)
            {
                pager = ExecuteRetryingReader(expression, parameters, behavior, resource, options, method, loadOptions);
            }
            else
            {
                pager = ExecuteRetryingReader(expression, parameters, behavior, reader, options, method, loadOptions);
            }
            RowPager result = pager;
            return result;
        }

        /// <summary>
        /// Streaming counterpart of ExecuteWithRetries, with the same four attempts, delays and
        /// unknown-object handling. Each attempt builds a CommandHandle that gets the pager's error
        /// handler instead of filling an entry collection. The successful command is attached to
        /// the pager before it is returned. The pager's row offset is set from Clock.l() before the
        /// first attempt.
        /// </summary>
        internal virtual RowPager ExecuteRetryingReader(ExpressionContext expression, ResultList<QueryParameter> parameters, int behavior, object resource, ColumnOptions options, int method, LoadOptions loadOptions)
        {
            CacheQuery query = expression == null ? null : expression.GetContext();
            if (options == null)
            {
                options = new ColumnOptions();
            }
            if (session == null)
            {
                InitializeSession();
            }
            else
            {
                session.a();
            }
            RowPager pager = new RowPager(this, expression, parameters, resource, options, method);
            pager.SetRowOffset(Clock.l());
            CommandHandle command = null;
            TransientException lastError = null;
            int delay = 2000;
            for (int attempt = 0; attempt < 4; attempt++)
            {
                try
                {
                    bool retrying = attempt > 0;
                    if (retrying)
                    {
                        System.Threading.Thread.Sleep(delay);
                        Connection.WriteTrace(MessageResources.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, MetadataHelper.QN(lastError) }), 4);
                        session.a();
                    }
                    // Null entries: on this path rows are not gathered into a collection.
                    PrepareRequest(expression, parameters, query, behavior, options, method, null);
                    bool isReader = resource is IValueReader;
                    if (isReader)
                    {
                        command = CreateCommand((IValueReader)resource, options, pager.GetHandler());
                    }
                    else
                    {
                        string resourceName = (string)resource;
                        bool runDirectly = loadOptions == LoadOptions.SQL || MetadataHelper.s(resourceName);
                        if (runDirectly)
                        {
                            command = CreateCommand(resourceName, options, pager.GetHandler());
                        }
                        else
                        {
                            string dataPath = Connection.ResolveFilePath(Connection.GetDataPath(), false);
                            string fileName = MetadataHelper.C(session.C(), resourceName);
                            string objectName = MetadataHelper.I(session.C(), resourceName);
                            string filePath = MetadataHelper.y(dataPath, fileName);
                            bool fileExists = MetadataHelper.s(filePath);
                            if (fileExists)
                            {
                                command = CreateCommand(filePath, options, pager.GetHandler());
                            }
                            else
                            {
                                string script = GetCollation().GetFile(fileName);
                                bool missing = MetadataHelper.Hs(script);
                                if (missing)
                                {
                                    string displayName = objectName;
                                    string schemaSetting = Connection.GetSchemaSetting();
                                    isReader = schemaSetting != null && schemaSetting.Length > 0;
                                    if (isReader)
                                    {
                                        displayName = schemaSetting + "." + displayName;
                                    }
                                    Connection.WriteTrace(MessageResources.Format("Invalid object name '{0}'.", new object[] { displayName }), 2);
                                    // An unknown object yields a RowPager over an empty row list
                                    // instead of a command.
                                    return new RowPager(new ResultList<IRequestParameters>());
                                }
                                command = this.CreateRsdCommand(script, fileName, dataPath, options, pager.GetHandler());
                            }
                        }
                    }
                    lastError = null;
                }
                catch (TransientException error)
                {
                    lastError = error;
                    bool increase = attempt > 0;
                    if (increase)
                    {
                        delay *= 2;
                    }
                    continue;
                }
                break;
            }
            bool failed = lastError != null;
            if (failed)
            {
                throw lastError;
            }
            command.G(1);
            command.T(-1);
            pager.SetCursor(command);
            return pager;
        }

        /// <summary>
        /// Picks the folder passed to the new RequestSession. That is the connection location
        /// itself when it has "*.dll" files; otherwise its "bin" subfolder, subject to
        /// MetadataHelper.Z and the same "*.dll" check. Any exception during the search is
        /// swallowed and leaves the path null, so the session is still created.
        /// </summary>
        private void InitializeSession()
        {
            string binPath = null;
            try
            {
                string location = MetadataHelper.HX(Connection.GetLocation());
                bool empty = MetadataHelper.Hs(location);
                if (!empty)
                {
                    string binFolder;
                    binFolder = MetadataHelper.y(location, "bin");
                    empty = MetadataHelper.l(location, "*.dll").Length == 0;
                    if (!empty)
                    {
                        binPath = location;
                    }
                    else
                    {
                        empty = !MetadataHelper.Z(binFolder) || MetadataHelper.l(binFolder, "*.dll").Length == 0;
                        if (!empty)
                        {
                            binPath = binFolder;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            session = new RequestSession(null, binPath, CreateTypeResolver());
        }

        /// <summary>
        /// Runs before every attempt. It stores the query, parameters, behavior, connection and,
        /// when FindStatement finds one, the statement as session settings. It also registers a
        /// ConnectionProperties and a QueryItem codec built from the same values.
        /// </summary>
        private void ConfigureSession(ConnectionBase connection, CacheQuery query, ResultList<QueryParameter> parameters, int behavior)
        {
            ((DatabaseSession)session.C()).a().cce.N = true;
            ((DatabaseSession)session.C()).a().cce.d = true;
            session.C().SetSetting("query", query);
            session.C().SetSetting("parameters", parameters);
            session.C().SetSetting("behavior", behavior);
            session.C().SetSetting("connection", connection);
            session.l(new IStringCodec[] { new ConnectionProperties(connection), new QueryItem(query, parameters, behavior) });
            INode statement = FindStatement();
            bool found = statement != null;
            if (found)
            {
                session.C().SetSetting("statement", statement);
            }
        }

        /// <summary>
        /// Hands the path or resource name to the session's DatabaseSession through GetEntry.
        /// </summary>
        private void ExecuteFile(string path)
        {
            IHostContext context = session.C();
            ((DatabaseSession)context).GetEntry(path);
        }

        /// <summary>
        /// Parses a script from GetCollation with an RsdParser, after setting the page's location
        /// from the connection, and then passes the session's page to parser.Xg.
        /// </summary>
        private void ParseResource(string script, string fileName, string dataPath)
        {
            IHostContext context = session.C();
            PageContext page = ((DatabaseSession)context).a();
            RsdParser parser = new RsdParser(null);
            page.Fn().e = true;
            page.Fn().j = Connection.GetLocation();
            parser.G(dataPath, fileName, script, null, null);
            parser.Xg(page);
        }

        internal static ReaderWriterGate GenerateSchemaFilesFlag = new ReaderWriterGate(1, "GenerateSchemaFiles");

        private CommandHandle CreateCommand(object resource, ColumnOptions options, IErrorHandler handler)
        {
            DatabaseSession context = (DatabaseSession)session.C();
            CommandHandle command = CommandHandle.b(context, resource, null, options, handler, true);
            return command;
        }

        /// <summary>
        /// Prepares the parser the same way as ParseResource, but hands the parser to
        /// CommandHandle.b instead of calling Xg, so the returned command wraps the parsed script.
        /// </summary>
        private CommandHandle CreateRsdCommand(string script, string fileName, string dataPath, ColumnOptions options, IErrorHandler handler)
        {
            DatabaseSession context = (DatabaseSession)session.C();
            PageContext page = context.a();
            RsdParser parser = new RsdParser(null);
            page.Fn().e = true;
            page.Fn().j = Connection.GetLocation();
            parser.G(dataPath, fileName, script, null, null);
            CommandHandle command = CommandHandle.b(context, parser, null, options, handler, true);
            return command;
        }

        /// <summary>
        /// Linear scan in which names match when MetadataHelper.HX(current, name) holds, so
        /// duplicates are judged by that comparison rather than by plain string equality.
        /// </summary>
        private bool ContainsName(ResultList<string> names, string name)
        {
            Cursor<string> cursor = names.B();
            try
            {
                while (cursor.MoveNext())
                {
                    string current = cursor.Current;
                    bool match = MetadataHelper.HX(current, name);
                    if (match)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    ((IDisposable)cursor).Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the successor links starting after this handler and returns the first
        /// QueryStatement, or null when the chain ends without one. The handler itself is never
        /// returned.
        /// </summary>
        private QueryStatement FindStatement()
        {
            INode node = (INode)this;
            while (node.GetSuccessor() != null)
            {
                node = (INode)node.GetSuccessor();
                bool isStatement = node is QueryStatement;
                if (isStatement)
                {
                    return (QueryStatement)node;
                }
            }
            return null;
        }

        private bool IsSchemaResult(ResultList<IRequestParameters> rows)
        {
            bool check = rows != null;
            if (check)
            {
                check = rows.h() > 0;
                if (check)
                {
                    IRequestParameters firstRow = rows.Ru(0);
                    try
                    {
                        check = firstRow.GetText("@isschema") != null;
                        if (check)
                        {
                            return true;
                        }
                    }
                    catch (MetadataException)
                    {
                    }
                }
            }
            return false;
        }
    }
}
