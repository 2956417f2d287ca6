/*
 * Provides the shared base for metadata providers. Concrete subclasses supply the connection,
 * transaction and catalog operations, and this class holds the state they share: the connection
 * properties read from the host, an optional parent provider, and lazily built caches for the
 * query factory, ignored types, security context and schema file lock. Request resolution,
 * response lookup and release are offered to the parent first. For reads, CreateRowSet classifies
 * the statement, CreateReader picks a page source from a configured factory type or the read
 * policy flags, and CreateCursor turns that source into a cursor with a resolver and paging.
 * BuildParameters turns stored-procedure arguments into encoded parameters, and
 * ValidateDataModification checks a statement against a bitmask of allowed operations.
 */
using System;
using System.Linq;

namespace QueryRewriting {
    internal abstract class MetadataProviderBase : IDataSource, IHashSink {
        /// <summary>
        /// Built on the first GetSecurityProvider call and reused after that.
        /// </summary>
        private SecurityContext securityContext;
        /// <summary>
        /// May be null; when set, ResolveRequest, FindResponse and ReleaseRequest ask it before
        /// doing anything locally.
        /// </summary>
        protected internal IDataSource ParentProvider;
        protected internal ConfigSource Host;
        /// <summary>
        /// Starts as host.GetSelf() and is replaced by SetConnectionProperties; nearly every
        /// setting below is read from it.
        /// </summary>
        protected internal DataConnection ConnectionProperties;
        /// <summary>
        /// Comes from the host's defaultlongvarcharcolumnsize setting, and is int.MaxValue when
        /// that setting is not given.
        /// </summary>
        protected internal int DefaultLongVarCharColumnSize;
        /// <summary>
        /// Null until GetIgnoredTypes first parses the ignoretypes property; it stays cached even
        /// if ConnectionProperties is replaced later.
        /// </summary>
        private ValueList<string> ignoredTypes = null;
        internal SchemaFileLock SchemaFileLock;
        /// <summary>
        /// Created on the first GetQueryFactory call and reused by every query method in this
        /// class.
        /// </summary>
        private QueryFactory queryFactory = null;

        /// <summary>
        /// Connection lifecycle, transaction control and catalog lookups are left to each concrete
        /// provider; no method in this class calls these.
        /// </summary>
        public abstract bool IsOpen();
        public abstract void SetAutoCommit(bool autoCommit);
        public abstract void Open();
        public abstract void Initialize();
        public abstract void Release();
        public abstract int GetTransactionIsolation();
        public abstract void SetTransactionIsolation(int level);
        public abstract void Close();
        public abstract NamedValues[] GetCatalogs();
        public abstract SchemaInfo[] GetTables(string catalog);
        public abstract TableInfo[] GetProcedures(string catalog, string schema, string name, string[] types);
        public abstract ColumnDescriptor[] GetColumns(string catalog, string schema, string table, string column);
        public abstract FieldDescriptor[] GetPrimaryKeys(string catalog, string schema, string table);
        public abstract ServerDetails[] GetIndexInfo(string catalog, string schema, string table, int options);
        public abstract ConnectionSettings[] GetForeignKeys(string catalog, string schema, string table);
        public abstract ProcedureInfo[] GetProcedureColumns(string catalog, string schema, string name);
        public abstract ParameterInfo2[] GetTablePrivileges(string catalog, string schema, string table);
        public abstract ProcedureInfo[] GetSchemas(string catalog, string schema, string name);
        public abstract ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string name);
        public abstract DataReaderWrapper GetRowSet(ISqlContext context, CommandParameters parameters, int flags);
        public abstract void BeginTransaction();
        public abstract void CommitTransaction();
        public abstract void RollbackTransaction();

        /// <summary>
        /// Host must be non-null, because it is dereferenced right away to read the connection
        /// properties and the column size setting.
        /// </summary>
        protected internal MetadataProviderBase(ConfigSource host, IDataSource parentProvider) {
            this.Host = host;
            ConnectionProperties = host.GetSelf();
            DefaultLongVarCharColumnSize = host.GetIntSetting("defaultlongvarcharcolumnsize", int.MaxValue);
            ParentProvider = parentProvider;
        }

        /// <summary>
        /// The cast throws if the reader is not a DataConnection. Caches already built from the
        /// earlier properties (ignored types, security context) are kept.
        /// </summary>
        public virtual void SetConnectionProperties(ConfigReader reader){
            ConnectionProperties = (DataConnection)reader;
        }

        public IDataSource GetParentProvider() {
            IDataSource parent = ParentProvider;
            return parent;
        }

        /// <summary>
        /// The parent gets the first chance. If there is no parent, or it returns null, a
        /// BoundRequest over this provider's ConnectionProperties is created, so callers always get
        /// a context.
        /// </summary>
        public virtual ISqlContext ResolveRequest(IOptions options) {
            ISqlContext context = null;
            if (ParentProvider != null){
                context = ParentProvider.ResolveRequest(options);
            }
            if (context == null){
                context = new BoundRequest(ConnectionProperties, options);
            }
            return context;
        }

        /// <summary>
        /// There is no local lookup: with no parent the result is null.
        /// </summary>
        public virtual ResultSet FindResponse(ISqlContext context) {
            ResultSet response;
            if (ParentProvider != null){
                response = ParentProvider.FindResponse(context);
            } else{
                response = null;
            }
            return response;
        }

        /// <summary>
        /// Acts only on a PagedCursor whose source is non-null. It stores source.Qp() under
        /// NextPageToken in a fresh row from StatementFactory.t() and sets that row on the
        /// CursorBase returned by pagedCursor.N(). Every other cursor is ignored.
        /// </summary>
        public virtual void ApplyNextPageToken(object cursor) {
            if (cursor is PagedCursor){
                PagedCursor pagedCursor = (PagedCursor)cursor;
                IPageSource source = pagedCursor.GetSource();
                if (source != null){
                    IStringList row = global::StatementFactory.t();
                    row.QU("NextPageToken", source.Qp());
                    ((CursorBase)pagedCursor.N()).SetRowData(row);
                }
            }
        }

        /// <summary>
        /// Warnings are discarded.
        /// </summary>
        public void OnWarning(TextHolder warning) {
        }

        public ValueList<IStringList> ReadResourceRecords(string name, bool isDefinition) {
            ColumnEncodings arguments = new ColumnEncodings();
            arguments.u("@info", "1");
            string path = BuildResourcePath(name, isDefinition);
            QueryArgs queryArgs = QueryArgs.Y(path, arguments);
            QueryFactory factory = GetQueryFactory();
            ResponseCollection responses = new ResponseCollection();
            // When factory.E returns null for the path, no query runs and the result is drained
            // from an untouched ResponseCollection.
            ConfigEntry entry = factory.E((string)queryArgs.j());
            if (entry != null){
                // The responses collection is handed to factory.r and drained afterwards, so
                // records reach the caller only through it.
                IFileSystemView view = factory.r(queryArgs, responses);
                factory.C(view, entry);
            }
            ValueList<IStringList> records = responses.DrainItems();
            return records;
        }

        public ConfigReader GetConnectionProperties() {
            ConfigReader reader = ConnectionProperties;
            return reader;
        }

        /// <summary>
        /// Without a parent nothing is released here, including BoundRequest contexts that
        /// ResolveRequest created locally.
        /// </summary>
        public void ReleaseRequest(ISqlContext context) {
            if (ParentProvider != null){
                ParentProvider.ReleaseRequest(context);
            }
        }

        /// <summary>
        /// Lazily picks a lock. When DefaultSchemaFileLock.Y() is non-null, a new lock is named
        /// from the FileLockLocation property with GenerateSchemaFiles appended directly, with no
        /// separator: "C:/locks/" gives "C:/locks/GenerateSchemaFiles". Otherwise the shared static
        /// lock is used. The choice is cached.
        /// </summary>
        protected internal SchemaFileLock GetSchemaFileLock() {
            SchemaFileLock fileLock;
            if (SchemaFileLock == null){
                if (DefaultSchemaFileLock.Y() != null){
                    SchemaFileLock = new SchemaFileLock(1, ConnectionProperties.GetLocalProperty("FileLockLocation") + "GenerateSchemaFiles");
                } else{
                    SchemaFileLock = DefaultSchemaFileLock;
                }
            }
            fileLock = SchemaFileLock;
            return fileLock;
        }

        /// <summary>
        /// A name that already contains a dot keeps its own extension; otherwise .rsd is added for
        /// definitions and .rsb for the rest. For example, base "schemas/" with "Orders" and
        /// isDefinition true gives "schemas/Orders.rsd", and "Orders.rsb" stays
        /// "schemas/Orders.rsb".
        /// </summary>
        protected internal string BuildResourcePath(string name, bool isDefinition) {
            string path;
            if (name.IndexOf('.') >= 0){
                path = JoinResourcePath(ConnectionProperties.GetSchemaForWrite(), name);
            } else{
                path = JoinResourcePath(ConnectionProperties.GetSchemaForWrite(), name) + (isDefinition ? ".rsd" : ".rsb");
            }
            return path;
        }

        /// <summary>
        /// Thin pass-through to the cached query factory's u method.
        /// </summary>
        protected internal ConfigEntry ExecuteQuery(string name, int options) {
            ConfigEntry entry = GetQueryFactory().u(name, options);
            return entry;
        }

        /// <summary>
        /// For kind 4 the name comes from query.Wd(), then query.Wn(), then an SpName entry in
        /// options.j() whose G() has length 3 or more. For other kinds it comes from query.j().
        /// When no source applies, the result is the empty string rather than null.
        /// </summary>
        protected internal static string GetProcedureName(IOptions options, int kind) {
            QueryDefinition query = options.k();
            string name;
            if (kind == 4){
                if (query.Wd() != null){
                    name = query.Wd().B();
                } else if (query.Wn() != null){
                    name = query.Wn().r();
                } else if (options.j() != null && options.j().ContainsKey("SpName")){
                    // The cast throws if the SpName entry is not a MappingSpec.
                    MappingSpec spec = (MappingSpec)options.j().t("SpName");
                    if (spec.G().Length >= 3){
                        name = spec.M();
                    } else{
                        name = "";
                    }
                } else{
                    name = "";
                }
            } else if (query.j() != null){
                name = query.j().r();
            } else{
                name = "";
            }
            return name;
        }

        /// <summary>
        /// Parses on first use and caches the result for every later ApplyIgnoreFilter call.
        /// </summary>
        protected internal ValueList<string> GetIgnoredTypes() {
            ValueList<string> types;
            if (ignoredTypes == null){
                ignoredTypes = ParseIgnoredTypes(ConnectionProperties);
            }
            types = ignoredTypes;
            return types;
        }

        /// <summary>
        /// When StringUtil.uu is true for the ignoretypes value, the result is an empty list.
        /// Otherwise the whole value is lowercased before splitting, which pairs with the ToLower
        /// applied to the type in MatchIgnoreFilter. Any exception while splitting or converting is
        /// rethrown as GeneralError quoting the lowercased value.
        /// </summary>
        private static ValueList<string> ParseIgnoredTypes(DataConnection connection) {
            string value = connection.GetLocalProperty("ignoretypes");
            ValueList<string> types;
            if (StringUtil.uu(value)){
                types = new ValueList<string>();
            } else{
                string lowered = value.ToLower();
                try{
                    string[] parts = StringUtil.Fa(lowered, ',');
                    types = StringUtil.hW(parts);
                } catch (Exception ex){
                    throw CacheErrorFactory.t(ErrorCode.GeneralError, ex,
                                "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].",
                                lowered);
                }
            }
            return types;
        }

        protected internal string ApplyIgnoreFilter(string type) {
            string result = MatchIgnoreFilter(type, this.GetIgnoredTypes());
            return result;
        }

        /// <summary>
        /// Returns null to mean the type is dropped, and the type unchanged otherwise. With a list
        /// of ["date"], "DATE" gives null and "int" gives "int"; with ["*"], every type gives null.
        /// When ignored.D() is true, the type always passes through. Only the type is lowercased,
        /// so list entries must already be lowercase.
        /// </summary>
        protected internal static string MatchIgnoreFilter(string type, ValueList<string> ignored) {
            string result;
            if (!ignored.D() && (ignored.Contains("*") || ignored.Contains(type.ToLower()))){
                result = null;
            } else{
                result = type;
            }
            return result;
        }

        /// <summary>
        /// The schema is "ActiveDirectory" when UseFixedSchemaName is set, or when StringUtil.uu is
        /// true for the configured schema name. The SecurityContext built from it is cached, so
        /// later property changes do not affect it.
        /// </summary>
        protected internal SecurityContext GetSecurityProvider() {
            if (securityContext == null){
                string schema;
                if (ConnectionProperties.GetBoolPropertyDefault(ConnectionFlag.UseFixedSchemaName)){
                    schema = "ActiveDirectory";
                } else{
                    schema = ConnectionProperties.GetSchemaName();
                    if (StringUtil.uu(schema)){
                        schema = "ActiveDirectory";
                    }
                }
                securityContext = SecurityContext.L(schema);
            }
            SecurityContext context = securityContext;
            return context;
        }

        /// <summary>
        /// Works only for procedure calls, meaning options.D() is 4 or query.A() is true; anything
        /// else returns an empty ColumnEncodings. It resolves the target procedure, loads its
        /// parameter metadata unless the caller passed procedureParameters, and then encodes values
        /// from one of three sources: named references, positional arguments, or the
        /// CommandParameters when query.j() is null.
        /// </summary>
        protected internal ColumnEncodings BuildParameters(IOptions options, CommandParameters parameters, ParameterList procedureParameters) {
            QueryDefinition query = options.k();
            ColumnEncodings result = new ColumnEncodings();
            if (options.D() == 4 || query.A()){
                MappingSpec target = null;
                // With Wd or Wn present, the target comes from query.j(). Otherwise the command
                // text is parsed, and if parsing throws, the whole text is wrapped through
                // MappingSpec.P as the target.
                if (query.Wd() != null || query.Wn() != null){
                    target = query.j().Rn();
                } else{
                    MappingSpec parsed = null;
                    string text = query.F();
                    try{
                        parsed = QueryParser.F(new CommandTextSource(text));
                    } catch (Exception){
                        target = MappingSpec.P(text).v();
                    }
                    // Reached only after a successful parse, and builds the target from the parsed
                    // j, L and M parts.
                    if (target == null){
                        target = MappingSpec.j(parsed.j(), parsed.L(), parsed.M()).v();
                    }
                }

                // Passing procedureParameters skips this metadata lookup.
                if(procedureParameters == null){
                    try{
                        ParameterInfo2[] infos = ConnectionProperties.KU(target.j(), target.L(), target.M());
                        procedureParameters = new ParameterList(infos);
                    } catch (Exception ex){
                        // The original exception is logged before being wrapped as GeneralError
                        // with the text from StringUtil.hR.
                        ConnectionProperties.UO().VK(0, LogCategory.Info, ex);
                        throw CacheErrorFactory.t(ErrorCode.GeneralError, ex, "Getting ProcedureParameters failed. Error:{0}", StringUtil.hR(ex));
                    }
                }

                // Both tools go to AddParameter, where the parser converts strings for certain
                // data types and the formatter turns the parsed value back into text.
                ValueParser2 formatter = ConnectionProperties.GetImportTool();
                ValueParser2 parser = ConnectionProperties.GetExportTool();
                if (options.k().j() != null){
                    // Named call: each reference name is run through StringUtil.EF with '@' and
                    // looked up by name, and unnamed references fall back to position i. An
                    // unknown name leaves info null and is still encoded, using AddParameter's
                    // defaults, with no error.
                    if (options.k().Y() == OperationType.ExecuteNamed){
                        ColumnCollection<NamedReference> references = options.k().j().Rg();
                        for (int i = 0; i < references.j();i++){
                            NamedReference reference = references.N(i);
                            object value = ((RowMatch)reference.GetReferencedNode()).F();
                            string name = reference.GetName();
                            ParameterInfo2 info;
                            if (name != null){
                                name = StringUtil.EF(name, '@');
                                info = FindParameter(procedureParameters, name);
                            }
                            else{
                                info = procedureParameters.j(i);
                            }
                            AddParameter(result, name, value, info, formatter, parser);
                        }
                    } else if (options.k().Y() == OperationType.ExecutePositional){
                        ColumnCollection<RowMatch> arguments = options.k().j().G();
                        for (int i = 0; i < arguments.j(); i++){
                            RowMatch argument = arguments.N(i);
                            object value = argument.F();
                            ParameterInfo2 info;
                            if (argument.C()){
                                string name = argument.q();
                                if(name != null){
                                    name = StringUtil.EF(name, '@');
                                }
                                info = FindParameter(procedureParameters, name);
                            } else{
                                value = argument.RR().W(null);
                                info = procedureParameters.j(i);
                            }
                            if (info == null){
                                if (argument.C()){
                                    throw CacheErrorFactory.W(ErrorCode.GeneralError, "The parameter '{0}' does not exist.", argument.q());
                                }
                                throw CacheErrorFactory.W(ErrorCode.GeneralError, "The parameter '{0}' does not exist.", i);
                            }
                            // The name is null here, so the key written is the metadata's own
                            // parameter name.
                            AddPositionalParameter(result, value, info, formatter, parser);
                        }
                    } 
                    else{
                        // Any other statement type that carries j() is rejected rather than
                        // encoded without arguments.
                        throw CacheErrorFactory.W(ErrorCode.GeneralError, "Retrieving SP args is failed. Query: " + options.k().F());
                    }
                } else if (parameters != null){
                    ListEnumerator<DbParameter2> enumerator = parameters.N();
                    try{
                        while (enumerator.MoveNext()){
                            DbParameter2 parameter = enumerator.Current;
                            string name = parameter.N();
                            // A "#" after the first character marks an array element: "Ids#2"
                            // looks up metadata for "Ids" but is stored under "Ids#2". This
                            // mirrors the suffixes that AddParameter writes; "#Ids" has index 0
                            // and is looked up whole.
                            int hashIndex = name.IndexOf("#");
                            ParameterInfo2 info;
                            if (hashIndex > 0){
                                info = FindParameter(procedureParameters, parameter.N().Substring(0, hashIndex));
                            }
                            else{
                                info = FindParameter(procedureParameters, parameter.N());
                            }
                            object value = parameter.L();
                            AddParameter(result, name, value, info, formatter, parser);
                        }
                    } finally{
                        // Disposed in finally, so the enumerator is released even when a lookup or
                        // encoding throws.
                        if (enumerator != null){
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps method names to bits: get 1, post 2, merge 4, delete 8, getdeleted 16. Unmatched
        /// names add nothing, and null parts give 0. For example, pieces "get" and "delete" give
        /// 1|8 = 9.
        /// </summary>
        protected internal int ParseHttpMethods(string methods) {
            string[] parts = StringUtil.W(methods, true, ",", true);
            int flags = 0;
            if (parts != null){
                string[] items = parts;
                for (int i = 0; i < items.Length; i++){
                    string method = items[i];
                    if (StringUtil.nk(method, "get")){
                        flags |= 1;
                    } else if (StringUtil.nk(method, "post")){
                        flags |= 2;
                    } else if (StringUtil.nk(method, "merge")){
                        flags |= 4;
                    } else if (StringUtil.nk(method, "delete")){
                        flags |= 8;
                    } else if (StringUtil.nk(method, "getdeleted")){
                        flags |= 16;
                    }
                }
            }
            int result = flags;
            return result;
        }

        /// <summary>
        /// allowedOperations 0 skips every check. A value of exactly 1 rejects any statement with
        /// dA, du, dB or dY set as a view update. Otherwise dA needs bit 2 and is reported as
        /// INSERT, dB needs bit 4 (UPDATE), and dY needs bit 8 (DELETE). These are the same bit
        /// values ParseHttpMethods gives post, merge and delete. For example, allowed 3 and an
        /// UPDATE fail, because 3 &amp; 4 is 0.
        /// </summary>
        protected internal void ValidateDataModification(QueryDefinition query, int allowedOperations) {
            ISqlBuilder builder = (ISqlBuilder)ConnectionProperties.GetRawProperty(ConnectionFlag.SqlBuilder);
            string message = builder == null ? null : builder.j(ConnectionProperties, query, query.Y());
            if (query.dA() != null || query.du() != null || query.dB() != null || query.dY() != null){
                if (allowedOperations == 1){
                    throw CacheErrorFactory.W(ErrorCode.GeneralError, AppendMessage("Views cannot be updated.", message));
                }
            }
            if (allowedOperations != 0){
                if (query.dA() != null){
                    if ((allowedOperations & 2) == 0){
                        throw CacheErrorFactory.W(ErrorCode.GeneralError, AppendMessage("Unable to perform '{0}' operation on '{1}' table.", message), "INSERT",
                            query.j().r());
                    }
                }
                else if (query.dB() != null){
                    if ((allowedOperations & 4) == 0){
                        throw CacheErrorFactory.W(ErrorCode.GeneralError, AppendMessage("Unable to perform '{0}' operation on '{1}' table.", message), "UPDATE",
                            query.j().r());
                    }
                }
                else if (query.dY() != null){
                    if ((allowedOperations & 8) == 0){
                        throw CacheErrorFactory.W(ErrorCode.GeneralError, AppendMessage("Unable to perform '{0}' operation on '{1}' table.", message), "DELETE",
                            query.j().r());
                    }
                }

                if (message != null){
                    throw CacheErrorFactory.W(ErrorCode.GeneralError, AppendMessage("Unable to perform '{0}' operation on '{1}' table.", message), DataTypeConverter.NB(query.Y()),
                        query.j().r());
                }
            }
        }

        /// <summary>
        /// Joins with a single space unless the suffix already starts with one. "Views cannot be
        /// updated." plus "Read only" gives "Views cannot be updated. Read only". When
        /// StringUtil.uu is true for the suffix, the message is returned alone.
        /// </summary>
        private string AppendMessage(string message, string suffix) {
            string result;
            if (StringUtil.uu(suffix)){
                result = message;
            } else if (suffix.StartsWith(" ")){
                result = message + suffix;
            } else{
                result = message + " " + suffix;
            }
            return result;
        }

        /// <summary>
        /// Procedure calls keep operation 0. Other statements get an operation code: insert forms
        /// 1, update forms 2, delete 3, upsert 4, and anything else 0.
        /// </summary>
        protected virtual DataReaderWrapper CreateRowSet(ISqlContext context, IOptions options, CommandParameters parameters, int flags, string target, ColumnEncodings arguments) {
            int operation = 0;
            if (options.D() != 4 && !options.k().A()){
                QueryDefinition query = options.k();
                if (query.Y() == OperationType.Update || query.Y() == OperationType.UpdateSelect){
                    operation = 2;
                } else if (query.Y() == OperationType.Insert || query.Y() == OperationType.InsertSelect){
                    operation = 1;
                } else if (query.Y() == OperationType.Delete){
                    operation = 3;
                } else if (query.Y() == OperationType.Upsert){
                    operation = 4;
                }

                // A read with the second flag bit set may reuse a reader prebuilt by a
                // SelectCommand2 made from the context's query. If that command is some other
                // type, or yields null, the normal read path runs.
                if (operation == 0 && FlagTests.HasFlagTwo(flags)){
                    QueryDefinition contextQuery = context.pw().k();
                    QueryCommandBase command = new StatementFactory().CreateFromParsed(ConnectionProperties, contextQuery);
                    // Exact type equality, so subclasses of SelectCommand2 are not used here.
                    if (command.GetType() == typeof(SelectCommand2)){
                        DataReaderWrapper prebuilt = ((SelectCommand2)command).r();
                        if (prebuilt != null){
                            return prebuilt;
                        }
                    }
                }
            }

            IPageSource source = null;
            try{
                ColumnMapping columns = ConnectionProperties.GetApiCallColumns();
                // Only the reader sees options rebound to the API call columns; CreateCursor
                // receives the caller's original options.
                IOptions boundOptions = DataTypeConverter.k(options, columns);
                source = CreateReader(context, boundOptions, parameters, flags, operation, target, arguments);
                DataReaderWrapper result = CreateCursor(options, flags, source);
                return result;
            } catch (Exception){
                // source is still null if CreateReader itself threw; otherwise the partly built
                // source is closed before the exception is rethrown unchanged.
                source?.QO();
                throw;
            }
        }

        /// <summary>
        /// Turns a page source into the result the caller reads. It first handles schema-only
        /// requests. It then collects rows, or an object source, and the error state, and tries the
        /// bulk path. Next it picks a plan and resolver from schema rows, the query's own plan, or
        /// key columns. Finally it wraps either a streaming or in-memory cursor with paging. When
        /// none of those plan sources exists, it returns an empty cursor carrying only the affected
        /// row count.
        /// </summary>
        protected internal DataReaderWrapper CreateCursor(IOptions options, int flags, IPageSource source) {
            QueryDefinition query = options.k();
            bool filterSchemaRows = false;
            // For a schema request the SchemaCursor is returned at once, except over a
            // PageQueryReader. In that case, schema rows are filtered from the data rows further
            // down.
            if (DataTypeConverter.z(options, ConnectionProperties)){
                SchemaCursor schemaCursor = new SchemaCursor(ConnectionProperties, source, options);
                schemaCursor.Initialize();
                if (source is PageQueryReader){
                    filterSchemaRows = true;
                } else{
                    return schemaCursor;
                }
            }
            MappingSpec table = ResolveTable(query, options.D());
            // -1 means no count is known. It becomes 0 when the source reports an error on a
            // modifying statement, or the bulk handler's count when rows exist.
            int affectedRows = -1;
            if (table == null){
                table = MappingSpec.P("DUMMY").v();
            }
            ValueList<IStringList> rows = null;
            IObjectSource objectSource = null;
            // A ReaderBase whose QU() is true yields an object source to stream from. Rows are
            // collected only when there is neither an object source nor an error.
            if (source is ReaderBase){
                if (source.QU()){
                    objectSource = ((ReaderBase)source).QI();
                }

                if (objectSource == null && source.Ql() == null){
                    rows = source.Qn();
                }
            } else{
                rows = source.Qn();
            }
            Exception error = source.Ql();
            if (error != null){
                // On error the rows are replaced with an empty list, so the bulk handler's count
                // below is skipped and affectedRows stays 0 or -1.
                rows = new ValueList<IStringList>();
                if (query.j() != null && (query.dB() != null || query.dA() != null || query.dY() != null)){
                    affectedRows = 0;
                }
            }

            Bw bulkHandler = CreateBulkHandler();
            InMemoryCursor bulkCursor = TryCreateBulkCursor(options, table, bulkHandler);
            // A bulk statement ends here: the source is closed and the bulk cursor replaces all
            // later steps.
            if (bulkCursor != null){
                source.QO();
                return bulkCursor;
            }

            ValueList<IStringList> schemaRows = source.Qg();
            if (filterSchemaRows){
                ValueList<IStringList> allRows = source.Qn();
                schemaRows = new ValueList<IStringList>();
                // Keeps only rows whose @isschema value is not one StringUtil.uu accepts.
                for (int i = 0; i < allRows.lK(); i++){
                    if (!StringUtil.uu(allRows.RX(i).Hg("@isschema"))){
                        schemaRows.Add(allRows.RX(i));
                    }
                }
            }

            if (rows != null && rows.lK() > 0){
                affectedRows = bulkHandler.Kg(ConnectionProperties, options, rows);
            }


            ResolverBase resolver;
            LookupTable<string, ColumnMapping> columnMappings = null;
            SourceItem plan;
            bool strictResolution = ConnectionProperties.GetBoolProperty(ConnectionFlag.StrictColumnMapping, false);
            // Schema rows take precedence: columns are derived from them and resolved by index.
            // Otherwise the query's own plan is used, rewritten through PlanRewriter when
            // query.B().B() is true.
            if (schemaRows != null && schemaRows.lK() > 0){
                string tableName = table.M();
                ColumnDescriptor[] columns = Qje.N(ConnectionProperties, tableName, schemaRows);
                plan = Qje.r(columns, table, false, query.j());
                resolver = new IndexedResultResolver(plan.Rg(), columns);
            } else if (query.B() != null){
                columnMappings = ConnectionProperties.lO(query.j());
                if (query.B().B()){
                    plan = PlanRewriter
                        .u(query, columnMappings, null, ConnectionProperties.GetPseudoColumns())
                        .B();
                } else{
                    plan = query.B();
                }
                resolver = new ResultResolver(ConnectionProperties, plan, columnMappings, strictResolution);
            } else if (query.dx() != null){
                columnMappings = ConnectionProperties.lO(query.j());
                strictResolution = true;
                TextBuilder keyColumns = new TextBuilder();
                if (rows != null && rows.lK() > 0){
                    string deleteBy = rows.RX(0).Hg("DELETEBY");
                    if (!StringUtil.uu(deleteBy)){
                        string[] keys = StringUtil.aB(deleteBy, true, ',');
                        for (int i = 0; i < keys.Length;i++){
                            string key = keys[i];
                            if (keyColumns.Y() > 0){
                                keyColumns.ZT(", ");
                            }
                            keyColumns.ZT("[").ZT(key).ZT("]");
                        }
                    }
                }

                string tableName = table.M();
                if (keyColumns.Y() > 0){
                    plan = QueryDefinition.i("SELECT " + keyColumns.ToString() + " FROM [" + tableName + "]").B();
                } else{
                    // Without key columns, the plan comes from the column mapping registered under
                    // the lowercased table name.
                    plan = Qje.u(columnMappings.t(tableName.ToLower()), tableName, true, query.j()).B();
                }
                resolver = new ResultResolver(ConnectionProperties, plan, columnMappings, strictResolution);
            } else{
                // No plan source applies, so results are published, the source is closed, and an
                // empty cursor carries affectedRows as its fetch size.
                PublishResults(table, rows, affectedRows, options.L());
                source.QO();
                InMemoryCursor emptyCursor = new InMemoryCursor(ConnectionProperties, null, null);
                emptyCursor.SetFetchSize(affectedRows);
                emptyCursor.BindColumns(new ColumnCollection<NamedReference>());
                return emptyCursor;
            }



            CursorBase cursor;
            // An object source is streamed through RowSourceCursor. Collected rows go to an
            // InMemoryCursor. Its naming options default to unqualified names and owner names
            // kept, and it prefixes columns with the table only when query.j() exists and Rl() is
            // true.
            if (objectSource != null){
                cursor = new RowSourceCursor(ConnectionProperties, plan, objectSource);
            } else{
                cursor = new InMemoryCursor(ConnectionProperties, plan, rows);
                bool qualifyNames = ConnectionProperties.GetBoolProperty(ConnectionFlag.QualifyColumnNames, false);
                bool useOwnerName = ConnectionProperties.GetBoolProperty(ConnectionFlag.UseOwnerName, true);
                ((InMemoryCursor)cursor).SetQualifyNames(qualifyNames);
                ((InMemoryCursor)cursor).SetUseOwnerName(useOwnerName);
                ((InMemoryCursor)cursor).SetPrefixWithTable(query.j() != null && query.j().Rl());
            }

            // The resolver, fetch size and ignoretypeerrors setting are applied before Prepare,
            // which receives the column mappings. These are null in the schema-rows branch.
            cursor.SetContext(resolver);
            cursor.SetFetchSize(affectedRows);
            cursor.o(ConnectionProperties.GetLocalProperty("ignoretypeerrors"));
            cursor.Prepare(columnMappings);
            // -1 leaves paging unlimited. With the sixteen flag set, the PrefetchPageCount
            // property applies, defaulting to 5.
            int rowLimit = -1;
            if (FlagTests.HasFlagSixteen(flags)){
                rowLimit = ConnectionProperties.GetIntProperty(ConnectionFlag.PrefetchPageCount, 5);
            }

            DataReaderWrapper result = new ResultSetBuilder(ConnectionProperties, cursor).WithPaging(source, rowLimit).GetCurrent();
            result.lg(this);
            return result;
        }

        /// <summary>
        /// Applies only when DataTypeConverter.Na accepts the query's j(). The affected count comes
        /// from the handler's dS, and the published rows are read back from the bulk store's result
        /// table. Closing the source is left to the caller.
        /// </summary>
        private InMemoryCursor TryCreateBulkCursor(IOptions options, MappingSpec table, Bw bulkHandler) {
            if (options != null && options.k() != null && DataTypeConverter.Na(options.k().j())){
                InMemoryCursor cursor = new InMemoryCursor(ConnectionProperties, null, null);
                int affectedRows = bulkHandler.dS(ConnectionProperties, options);
                cursor.SetFetchSize(affectedRows);
                BulkStore store = ConnectionProperties.GetCacheConfig().F();
                ReaderSource reader = store.i(BulkRowsTable.ResultTableName, false);
                PublishResults(table, reader.k(), affectedRows, options.L());
                return cursor;
            }

            return null;
        }

        /// <summary>
        /// For kind 4, parse failures are swallowed and end at the DUMMY table; a parsed name is
        /// used only when G() has length 3 or more. For other kinds, query.j().Rn() is returned as
        /// is, and CreateCursor substitutes DUMMY if it is null.
        /// </summary>
        private MappingSpec ResolveTable(QueryDefinition query, int kind) {
            if (kind == 4){
                MappingSpec parsed = null;
                try{
                    parsed = QueryParser.F(new CommandTextSource(query.F()));
                } catch (Exception){
                }
                if (parsed != null && parsed.G().Length >= 3){
                    string name = parsed.M();
                    MappingSpec table = MappingSpec.P(name).v();
                    return table;
                }
            } else if (query.j() != null){
                MappingSpec table = query.j().Rn();
                return table;
            }

            return MappingSpec.P("DUMMY").v();
        }

        /// <summary>
        /// Hands the table, rows, count and the options' L() label to the descriptor cache's P
        /// method.
        /// </summary>
        private void PublishResults(MappingSpec table, ValueList<IStringList> rows, int affectedRows, string label) {
            ISqlDialect dialect = ConnectionProperties.GetDescriptorCache();
            dialect.P(table, label, rows, affectedRows);
        }

        /// <summary>
        /// The provider comes from the overridable CreateQuery. The retry policy's ExecuteOrThrow
        /// runs before the provider's own ExecuteForResultWithRetry, and the records come from the
        /// provider rather than from the responses collection.
        /// </summary>
        protected internal ValueList<IStringList> ReadRecords(ISqlContext context, IOptions options, CommandParameters parameters, int flags, object target, ColumnEncodings arguments, int operation, ExecutionFlags executionFlags) {
            ResponseCollection responses = new ResponseCollection();
            IFileSystemView view = GetQueryFactory().r(new QueryArgs(context, options, parameters, flags, target, operation, executionFlags, arguments), responses);
            IRowProvider provider = CreateQuery(view, target, arguments);
            RetryPolicy retryPolicy = new RetryPolicy(ConnectionProperties, provider);
            retryPolicy.ExecuteOrThrow(true);
            ValueList<IStringList> records = provider.ExecuteForResultWithRetry();
            return records;
        }

        protected internal IOperationHandler ReadRecordsWithSink(ISqlContext context, IOptions options, CommandParameters parameters, int flags, object target, ColumnEncodings arguments, int operation, ExecutionFlags executionFlags, QDn handler) {
            QueryArgs queryArgs = new QueryArgs(context, options, parameters, flags, target, operation, executionFlags, arguments);
            // The handler must receive this provider and the arguments before the retry policy
            // wraps it; the result is whatever handler.N() returns afterwards.
            handler.r(this, queryArgs);
            RetryPolicy retryPolicy = new RetryPolicy(ConnectionProperties, handler);
            retryPolicy.ExecuteOrThrow(true);
            handler.ExecuteForResultWithRetry();
            IOperationHandler result = handler.N();
            return result;
        }

        protected internal string ResolveCatalogName(string catalog) {
            string result = ResolveCatalogNameFrom(ConnectionProperties, catalog);
            return result;
        }

        /// <summary>
        /// Only null falls back to the connection's catalog name; an empty string is returned
        /// unchanged.
        /// </summary>
        protected internal static string ResolveCatalogNameFrom(DataConnection connection, string catalog) {
            string result;
            if (catalog != null){
                result = catalog;
            } else{
                result = connection.GetCatalogName();
            }
            return result;
        }

        protected internal string ResolveDatabaseName(string database) {
            string result = ResolveDatabaseNameFrom(ConnectionProperties, database);
            return result;
        }

        /// <summary>
        /// Only null falls back to the connection's schema name; an empty string is returned
        /// unchanged.
        /// </summary>
        protected internal static string ResolveDatabaseNameFrom(DataConnection connection, string database) {
            string result;
            if (database != null){
                result = database;
            } else{
                result = connection.GetSchemaName();
            }
            return result;
        }

        /// <summary>
        /// Strips one trailing slash, then a trailing db.rsc, and joins with a single "/" unless
        /// the name already starts with one. "base/" with "x" gives "base/x", and "base" with "/x"
        /// gives "base/x". When StringUtil.uu is true for the trimmed base, the name is returned
        /// alone.
        /// </summary>
        protected internal static string JoinResourcePath(string basePath, string name) {
            if (basePath.EndsWith("/")){
                basePath = basePath.Substring(0, basePath.Length - 1);
            }

            if (basePath.EndsWith("db.rsc")){
                basePath = basePath.Substring(0, basePath.Length - "db.rsc".Length);
            }

            string path;
            if (name.StartsWith("/")){
                path = basePath + name;
            } else{
                if (!StringUtil.uu(basePath)){
                    path = basePath + "/" + name;
                } else{
                    path = name;
                }
            }

            return path;
        }

        /// <summary>
        /// The list holds alternating keys and values. A matching key, compared ignoring case, has
        /// its value replaced in place: ["Mode","a"] with key "mode" and value "b" becomes
        /// ["Mode","b"]. An unknown key appends both entries, and when StringUtil.uu is true for
        /// the key or the value, nothing changes.
        /// </summary>
        protected internal static void SetPairValue(ValueList<string> pairs, string key, string value) {
            if (StringUtil.uu(key) || StringUtil.uu(value)){
                return;
            }

            if (pairs == null){
                pairs = new ValueList<string>();
            }

            int index = IndexOfPair(pairs, key);
            if (index > -1){
                pairs.N(index + 1, value);
            } else{
                pairs.Add(key);
                pairs.Add(value);
            }
        }

        /// <summary>
        /// Steps by two so that only key slots are compared; a value equal to the key is never
        /// matched. Returns the key's index, or -1 when no key matches.
        /// </summary>
        protected internal static int IndexOfPair(ValueList<string> pairs, string key) {
            int count = pairs.lK();
            for (int i = 0; i < count;i += 2){
                string current = pairs.RX(i);
                if (key.Equals(current, StringComparison.OrdinalIgnoreCase)){
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Virtual so that subclasses can change how ReadRecords executes a view.
        /// </summary>
        public virtual IRowProvider CreateQuery(IFileSystemView view, object target, ColumnEncodings arguments) {
            IRowProvider provider = new SyncOperation(GetQueryFactory(), view, target, arguments);
            return provider;
        }

        public virtual IRowProvider CreateQueryWithSink(IFileSystemView view, object target, ColumnEncodings arguments, IOperationHandler handler) {
            IRowProvider provider = new PrebuiltSyncOperation(GetQueryFactory(), view, target, arguments, handler);
            return provider;
        }

        /// <summary>
        /// UseDirectQuery defaults to false, which selects ReaderIterator; setting it selects QDU
        /// instead.
        /// </summary>
        internal virtual IRowProvider CreateStreamingQuery(IFileSystemView view, object target, IOptions options, ColumnEncodings arguments, IPageSlot slot) {
            if (ConnectionProperties.GetBoolProperty(ConnectionFlag.UseDirectQuery, false)){
                return new QDU(GetQueryFactory(), view, target, arguments, slot);
            }
            return new ReaderIterator(GetQueryFactory(), view, target, arguments, options, slot);
        }

        /// <summary>
        /// With the Ordered bit, a ParallelPageReader is built over a view created without a
        /// response collection. Otherwise a SequentialPageReader is built over a view tied to a
        /// fresh ResponseCollection.
        /// </summary>
        internal IPageSource CreateResultSetForFlags(int flags, QueryArgs queryArgs) {
            if ((flags & ReadFlagsPolicy.Ordered) > 0){
                IFileSystemView view = GetQueryFactory().r(queryArgs, null);
                return new ParallelPageReader(this, ConnectionProperties, view, queryArgs.t(), queryArgs.x(), queryArgs.v(), queryArgs.j(), queryArgs.N());
            }

            ResponseCollection responses = new ResponseCollection();
            IFileSystemView sequentialView = GetQueryFactory().r(queryArgs, responses);
            return new SequentialPageReader(this, ConnectionProperties, sequentialView, queryArgs.t(), queryArgs.x(), queryArgs.v(), queryArgs.j(), queryArgs.N());
        }

        /// <summary>
        /// Precedence: a configured PageSourceFactoryType wins, then the read policy bits in the
        /// order Backward, Prefetch, Final, and finally CreateResultSetForFlags. When several bits
        /// are set, the first match decides.
        /// </summary>
        public IPageSource CreateReader(ISqlContext context, IOptions options, CommandParameters parameters, int flags, int operation, string target, ColumnEncodings arguments) {
            QueryArgs queryArgs = new QueryArgs(context, options, parameters, flags, target, operation, ExecutionFlags.Read, arguments);
            try{
                System.Type factoryType = (System.Type)ConnectionProperties.GetRawProperty(ConnectionFlag.PageSourceFactoryType);
                QYe factory = factoryType == null ? null : (QYe)Activator.CreateInstance(factoryType);
                if (factory != null){
                    IFileSystemView view = GetQueryFactory().r(queryArgs, new ResponseCollection());
                    return factory.c(this, ConnectionProperties, view, queryArgs.t(), queryArgs.x(), queryArgs.v(), queryArgs.j(), queryArgs.N());
                }
            } catch (Exception ex){
                if (ExceptionFactory.h(ex)){
                    throw ExceptionFactory.u(ex);
                }
            }

            // The policy defaults to ReadFlagsPolicy.NoneInstance and resolves its flags per
            // context.
            int readFlags = ((ReadFlagsPolicy)ConnectionProperties.t(ConnectionFlag.ReadPolicy, ReadFlagsPolicy.NoneInstance)).ResolveFlags(ConnectionProperties, context);
            if ((readFlags & ReadFlagsPolicy.Backward) > 0){
                ResponseCollection responses = new ResponseCollection();
                IFileSystemView view = GetQueryFactory().r(queryArgs, responses);
                return new PageQueryReader(this, ConnectionProperties, view, queryArgs.t(), queryArgs.x(), queryArgs.v(), queryArgs.j(), queryArgs.N());
            }
            if ((readFlags & ReadFlagsPolicy.Prefetch) > 0){
                // The first source is built with ReadFlagsPolicy.None, while a separate
                // ParallelPageReader gets its own view; PagedResultReader wraps the two.
                PageProviderBase first = (PageProviderBase)CreateResultSetForFlags(ReadFlagsPolicy.None, queryArgs);
                IFileSystemView view = GetQueryFactory().r(queryArgs, null);
                PageProviderBase parallel = new ParallelPageReader(this, ConnectionProperties, view, queryArgs.t(), queryArgs.x(), queryArgs.v(), queryArgs.j(), queryArgs.N());
                return new PagedResultReader(ConnectionProperties, first, parallel);
            }
            if ((readFlags & ReadFlagsPolicy.Final) > 0){
                ResponseCollection responses = new ResponseCollection();
                IFileSystemView view = GetQueryFactory().r(queryArgs, responses);
                return new StreamingPageSource(this, ConnectionProperties, view, queryArgs.t(), queryArgs.x(), queryArgs.v(), queryArgs.j(), queryArgs.N());
            }
            return CreateResultSetForFlags(readFlags, queryArgs);
        }

        /// <summary>
        /// Creates a new handler of the configured type on every call. Any failure, from a bad type
        /// or cast to a missing constructor, silently falls back to Be.
        /// </summary>
        private Bw CreateBulkHandler() {
            try{
                System.Type handlerType = (System.Type)ConnectionProperties.GetRawProperty(ConnectionFlag.BulkHandlerType);
                if (handlerType != null){
                    Bw handler = (Bw)Activator.CreateInstance(handlerType);
                    return handler;
                }
            } catch (Exception){
                //do nothing
            }
            Bw defaultHandler = new Be();
            return defaultHandler;
        }

        public QueryFactory GetQueryFactory() {
            if (queryFactory == null){
                queryFactory = new QueryFactory(this.Host, this);
            }
            return queryFactory;
        }

        /// <summary>
        /// Passing a null name makes AddParameter key the value by the metadata's parameter name.
        /// </summary>
        private void AddPositionalParameter(ColumnEncodings arguments, object value, ParameterInfo2 info, ValueParser2 formatter, ValueParser2 parser) {
            AddParameter(arguments, null, value, info, formatter, parser);
        }

        /// <summary>
        /// A null value adds nothing. Without metadata, dataType is 16, scale is 0 and the given
        /// name is used. Strings are parsed and re-formatted only for data types 6, 7, 8 and 15,
        /// keeping the original text when parsing returns null and letting parse errors propagate.
        /// Lists expand into numbered keys: "Ids" with three array_value items gives Ids#1, Ids#2,
        /// Ids#3. StreamWrapper values are stored as objects, and any other value is formatted to
        /// text.
        /// </summary>
        private void AddParameter(ColumnEncodings arguments, string name, object value, ParameterInfo2 info, ValueParser2 formatter, ValueParser2 parser) {
            string text;
            if (value != null){
                text = null;
                int dataType = 16;
                string parameterName = name;
                int scale = 0;
                if (info != null){
                    dataType = info.o();
                    scale = info.N();
                    if (name == null){
                        parameterName = info.j();
                    }
                }

                if (value is string){
                    if (7 != dataType && 8 != dataType && 15 != dataType && 6 != dataType){
                        text = (string)value;
                    } else{
                        try{
                            object parsed = parser.ParseValue((string)value, dataType, scale);
                            if (parsed != null){
                                text = formatter.FormatDateValue(parsed);
                            } else{
                                text = (string)value;
                            }
                        } catch (Exception){
                            throw;
                        }
                    }

                    arguments.u(parameterName, text);
                    return;
                }

                if (value is IStringList){
                    IStringList list = (IStringList)value;
                    int count = list.Hy("array_value");
                    for (int i = 0; i < count; i++){
                        arguments.u(parameterName + "#" + (i + 1), list.QO("array_value", i));
                    }
                    return;
                }

                if (value is StreamWrapper){
                    arguments.u(parameterName, value);
                    return;
                }

                text = formatter.FormatDateValue(value);
                arguments.u(parameterName, text);
            }
        }

        /// <summary>
        /// Any index above -1 is read through IndexedProcedureArguments; otherwise the result is
        /// null.
        /// </summary>
        private ParameterInfo2 FindParameter(ParameterList parameters, string name) {
            int index = parameters.B(name);
            ParameterInfo2 info = index > -1 ? ((IndexedProcedureArguments<ParameterInfo2>)parameters).o(index) : null;
            return info;
        }

        /// <summary>
        /// Static and shared by every provider; GetSchemaFileLock may hand out this instance
        /// instead of creating a location-specific one.
        /// </summary>
        public static SchemaFileLock DefaultSchemaFileLock = new SchemaFileLock(1, "GenerateSchemaFiles");
    }
}
