/*
 * Provides the shared base for query sources that turn parsed SQL commands into script requests
 * and wrap what those scripts return as result sets. Derived providers supply connection,
 * transaction and catalog operations through the abstract members. This base handles delegation to
 * an optional inner provider, binding procedure parameters into RequestOptions, choosing a
 * statement reader from connection options, and shaping statement output into segmented,
 * materialized or delegated result sets. A query typically flows through CreateCommandReader,
 * which rewrites the source, obtains a statement through CreateQuery and hands it to
 * CreateRecordSource. The script repository, ignored-type list, schema registry and schema file
 * lock are each created on first use and then kept for the provider's life. ObjectDescriptor is a
 * plain holder of a column's name, kind, target and tags.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>
    /// Abstract members cover connection lifecycle, transactions and catalog metadata for concrete
    /// providers; the shared members below build on Connection, Properties and the optional
    /// InnerProvider.
    /// </summary>
    internal abstract class ProviderBase2 : IQuerySource, IMessageSink
    {
        /// <summary>
        /// Cached by GetFlavor on its first call; the flavor chosen then stays fixed for this
        /// provider.
        /// </summary>
        private SapSchemaRegistry registry;
        /// <summary>
        /// Optional chained source; GetItem, GetItemInfo and SetItem consult it first and fall back
        /// to local behaviour when it is null.
        /// </summary>
        protected internal IQuerySource InnerProvider;
        protected internal ConnectionBase Properties;
        protected internal Connection Connection;
        /// <summary>
        /// Read once in the constructor from the "defaultlongvarcharcolumnsize" setting, defaulting
        /// to Int32.MaxValue when unset.
        /// </summary>
        protected internal int DefaultLongVarCharColumnSize;
        /// <summary>
        /// Filled on the first call to GetSchemaFile with either a connection-specific lock or the
        /// shared static DefaultSchemaFile.
        /// </summary>
        internal FileLock SchemaFileLock;

        public abstract bool IsOpen();
        public abstract void SetReadOnly(bool readOnly);
        public abstract void Rollback();
        public abstract void Lock();
        public abstract void Unlock();
        public abstract int GetVersion();
        public abstract void SetLevel(int level);
        public abstract void Commit();
        public abstract CatalogInfo[] GetSchemas();
        public abstract SessionInfo[] GetTables(string catalog);
        public abstract TableInfo[] GetViews(string catalog, string schema, string table, string[] types);
        public abstract ColumnInfo2[] GetProcedures(string catalog, string schema, string procedure, string column);
        public abstract ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string table);
        public abstract ConnectionOptions2[] GetRestrictions(string catalog, string schema, string table, int kind);
        public abstract ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string table);
        public abstract ProcedureInfo[] GetIndexes(string catalog, string schema, string table);
        public abstract ProcedureParameterInfo[] GetColumns(string catalog, string schema, string table);
        public abstract ProcedureInfo[] GetKeys(string catalog, string schema, string table);
        public abstract ProcedureParameterInfo[] GetParameters(string catalog, string schema, string procedure);
        public abstract IItemCollection GetItemOptions(CacheRequest request, BindParameterList parameters, int level);
        public abstract void Open();
        public abstract void Close();
        public abstract void Begin();

        /// <summary>
        /// Lower-cased type names from the "ignoretypes" setting, built on the first
        /// FilterIgnoredTypes call; an empty list means nothing is filtered.
        /// </summary>
        private ResultList<string> ignoredTypes = null;
        /// <summary>
        /// Created lazily by GetBuilder and reused for every script execution on this provider.
        /// </summary>
        private ScriptRepository scriptRepository = null;

        /// <summary>
        /// Connection is taken from properties.GetSelf() here and can be replaced later through
        /// SetCurrentState; the long-varchar size is read only here, so later changes to that
        /// setting are not seen.
        /// </summary>
        protected internal ProviderBase2(ConnectionBase properties, IQuerySource innerProvider)
        {
            Properties = properties;
            Connection = properties.GetSelf();
            DefaultLongVarCharColumnSize = properties.GetSettingInt("defaultlongvarcharcolumnsize", Int32.MaxValue);
            InnerProvider = innerProvider;
        }
        
        /// <summary>
        /// The incoming host is cast directly to Connection, so a host of any other type raises
        /// InvalidCastException.
        /// </summary>
        public virtual void SetCurrentState(IConnectionHost state)
        {
            Connection = (Connection)state;
        }

        public IQuerySource Clone()
        {
            var result = InnerProvider;
            return result;
        }

        /// <summary>
        /// The inner provider gets the first chance; only when it is absent or returns null is a
        /// ConnectedCacheRequest built over the current Connection, so this method does not hand
        /// back null.
        /// </summary>
        public virtual CacheRequest GetItem(ConnectionSource source)
        {
            CacheRequest result = null;
            if (InnerProvider != null)
            {
                result = InnerProvider.GetItem(source);
            }

            if (result == null)
            {
                result = new ConnectedCacheRequest(Connection, source);
            }

            return result;
        }

        /// <summary>
        /// Without an inner provider no metadata is available and null is returned.
        /// </summary>
        public virtual ResultMetadata GetItemInfo(CacheRequest request)
        {
            ResultMetadata result;
            if (InnerProvider != null)
            {
                result = InnerProvider.GetItemInfo(request);
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Only PagedResultSet messages with a row source are handled; anything else is ignored.
        /// The row source's SQL text is stored under "NextPageToken" in a new row that becomes the
        /// result set's current record, which requires the wrapped result set to derive from
        /// ResultSetBase.
        /// </summary>
        public virtual void Receive(object message)
        {
            if (!(message is PagedResultSet))
            {
                return;
            }

            PagedResultSet pagedResultSet = (PagedResultSet)message;
            IStatement statement = pagedResultSet.GetRowSource();
            if (statement == null)
            {
                return;
            }

            ResultRow row = RowFactory.CreateRow();
            row.Set("NextPageToken", statement.GetSql());
            ((ResultSetBase)pagedResultSet.GetResultSet()).SetCurrentRecord(row);
        }

        public void Post(TextValue value)
        {
        }

        public ResultList<ResultRow> LoadInfoRecords(string name, bool isDefinition)
        {
            RequestOptions options = new RequestOptions();
            options.Set("@info", "1");
            string path = BuildPath(name, isDefinition);
            ScriptRequest request = ScriptRequest.Create(path, options);
            ScriptRepository repository = GetBuilder();
            RequestResult requestResult = new RequestResult();
            ObjectInfo file = repository.ResolveFile(request.GetText());
            if (file != null)
            {
                var context = repository.Execute(request, requestResult);
                // ApplyFile runs after Execute because it works on the context that Execute
                // returned.
                repository.ApplyFile(context, file);
            }

            ResultList<ResultRow> result = requestResult.GetRows();
            return result;
        }

        public IConnectionHost GetCurrentState()
        {
            var result = Connection;
            return result;
        }

        public void SetItem(CacheRequest request)
        {
            // With no inner provider the request is dropped.
            InnerProvider?.SetItem(request);
        }

        /// <summary>
        /// Resolved once and cached in SchemaFileLock for later calls.
        /// </summary>
        protected internal FileLock GetSchemaFile()
        {
            FileLock result;
            if (SchemaFileLock == null)
            {
                // When the static default lock has a location, this provider gets its own lock
                // named by the "FileLockLocation" setting followed by "GenerateSchemaFiles", so
                // "locks/" gives "locks/GenerateSchemaFiles"; otherwise the static instance is
                // shared.
                if (DefaultSchemaFile.GetLocation() != null)
                {
                    SchemaFileLock = new FileLock(1, Connection.GetSettingString("FileLockLocation") + "GenerateSchemaFiles");
                }
                else
                {
                    SchemaFileLock = DefaultSchemaFile;
                }
            }

            result = SchemaFileLock;
            return result;
        }

        /// <summary>
        /// Names containing a dot are taken as already carrying an extension and are only joined to
        /// the schema name; others get ".rsd" when isDefinition is true, else ".rsb". Example:
        /// schema "s", name "Orders", isDefinition true gives "s/Orders.rsd"; name "Orders.txt"
        /// gives "s/Orders.txt".
        /// </summary>
        protected internal string BuildPath(string name, bool isDefinition)
        {
            string result;
            if (name.IndexOf('.') >= 0)
            {
                result = CombinePath(Connection.GetSchemaName(), name);
            }
            else
            {
                result = CombinePath(Connection.GetSchemaName(), name) + ((isDefinition) ? ".rsd" : ".rsb");
            }

            return result;
        }

        /// <summary>
        /// Delegates the lookup to the shared script repository, passing kind through unchanged.
        /// </summary>
        protected internal ObjectInfo FindRecords(string path, int kind)
        {
            ObjectInfo result = GetBuilder().ResolvePath(path, kind);
            return result;
        }

        /// <summary>
        /// For kind 4 the name comes, in this order, from a CALL clause, an EXEC clause, or an
        /// "SpName" property whose name has at least three parts; other kinds use the command's
        /// table name. Each unmatched case returns an empty string rather than null.
        /// </summary>
        protected internal static string GetProcedureName(ConnectionSource source, int kind)
        {
            ICommandText command = source.GetCommand();
            string result;
            if (kind == 4)
            {
                if (command.GetCall() != null)
                {
                    result = command.GetCall().GetName();
                }
                else if (command.GetExec() != null)
                {
                    result = command.GetExec().GetName();
                }
                else if (source.GetProperties() != null && source.GetProperties().ContainsKey("SpName"))
                {
                    // The property value is cast to SelectQuery, so a value of another type throws
                    // here.
                    SelectQuery procedure = (SelectQuery)source.GetProperties().Get("SpName");
                    if (procedure.GetNameParts().Length >= 3)
                    {
                        result = procedure.GetName();
                    }
                    else
                    {
                        result = "";
                    }
                }
                else
                {
                    result = "";
                }
            }
            else if (command.GetTable() != null)
            {
                result = command.GetTable().GetName();
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Returns the type unchanged, or null when the type is listed in the "ignoretypes" setting
        /// or the list contains "*". Matching ignores case because both the setting and the type
        /// are lower-cased. Example: setting "View,Synonym" yields "view" and "synonym", so "VIEW"
        /// returns null and "TABLE" returns "TABLE".
        /// </summary>
        protected internal string FilterIgnoredTypes(string type)
        {
            var result = type;
            // The list is built only once, so later changes to the setting are not picked up.
            if (this.ignoredTypes == null)
            {
                this.ignoredTypes = new ResultList<string>();
                string setting = Connection.GetSettingString("ignoretypes");
                if (setting != null && !setting.Equals(""))
                {
                    setting = setting.ToLower();
                    try
                    {
                        string[] types = StringUtil2.Split(setting, ',');
                        for (int index = 0; index < types.Length; ++index)
                        {
                            this.ignoredTypes.Add(types[index]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while splitting becomes a general SQL error that quotes the
                        // lower-cased setting value.
                        throw SqlExceptionFactory.WrapException(ErrorCode.General, ex,
                            "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", setting);
                    }
                }
            }

            if (this.ignoredTypes.Size() > 0)
            {
                if (this.ignoredTypes.Contains("*") || this.ignoredTypes.Contains(type.ToLower()))
                {
                    result = null;
                }
            }

            return result;
        }
        
        /// <summary>
        /// The first call fixes the flavor: "SAPERP" when UseBuiltInFlavor is set, otherwise the
        /// connection's default schema, falling back to "SAPERP" when that is null or empty.
        /// </summary>
        protected internal SapSchemaRegistry GetFlavor()
        {
            if (registry == null)
            {
                string flavor;
                if (Connection.GetBoolOption(OptionKey.UseBuiltInFlavor))
                {
                    flavor = "SAPERP";
                }
                else
                {
                    flavor = Connection.GetDefaultSchema();
                    if (StringUtil2.IsNullOrEmpty(flavor))
                    {
                        flavor = "SAPERP";
                    }
                }

                registry = SapSchemaRegistry.ForSystem(flavor);
            }

            return registry;
        }

        /// <summary>
        /// Only procedure requests (kind 4, or a command marked as a procedure) produce entries;
        /// for anything else the returned options stay empty. The procedure comes from the CALL or
        /// EXEC table or from parsing the command text, and its parameter metadata is fetched from
        /// the connection when the caller supplies none.
        /// </summary>
        protected internal RequestOptions BuildParameters(ConnectionSource source, BindParameterList bindParameters, ParameterList parameters)
        {
            ICommandText command = source.GetCommand();
            RequestOptions result = new RequestOptions();
            if (source.GetKind() == 4 || command.IsProcedure())
            {
                SelectQuery procedure = null;
                // With a CALL or EXEC clause present, the command's table already names the
                // procedure.
                if (command.GetCall() != null || command.GetExec() != null)
                {
                    procedure = command.GetTable().ToQuery();
                }
                else
                {
                    SelectQuery parsed = null;
                    string text = command.GetText();
                    try
                    {
                        // If parsing throws, procedure is built from the raw text and the
                        // parsed-name branch below is skipped; if parsing succeeds, procedure is
                        // still null and is built from the parsed catalog, schema and name.
                        parsed = ColumnBinding.ParseProcedureName(new TokenCursor(text));
                    }
                    catch (Exception)
                    {
                        procedure = SelectQuery.StartBuilder(text).Build();
                    }

                    if (procedure == null)
                    {
                        procedure = SelectQuery.StartQualified(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName()).Build();
                    }
                }

                // Metadata is looked up by catalog, schema and name only when no list was passed
                // in; a failure is logged at level 0 and rethrown wrapped with the original
                // message.
                if (parameters == null)
                {
                    try
                    {
                        ProcedureParameterInfo[] parameterInfos = Connection.GetUniqueKeys(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
                        parameters = new ParameterList(parameterInfos);
                    }
                    catch (Exception ex)
                    {
                        Connection.GetClientIdentity().Log(0, LogCategory.InfoGeneral, ex);
                        throw SqlExceptionFactory.WrapException(ErrorCode.General, ex, "Getting ProcedureParameters failed. Error:{0}", StringUtil2.GetMessage(ex));
                    }
                }

                // Both converters are obtained once per call and passed to every AddParameter call
                // below.
                ValueConverter2 outputConverter = Connection.CreateBulkCommand();
                ValueConverter2 inputConverter = Connection.CreateCommand();
                // Values come from the columns of a Call operation, the arguments of an Execute
                // operation, or, when the command has no table, the bind parameters; a table with
                // any other operation is rejected with the command text in the message.
                if (source.GetCommand().GetTable() != null)
                {
                    if (source.GetCommand().GetOperation() == ChangeOperation.Call)
                    {
                        var columns = source.GetCommand().GetTable().GetColumns();
                        for (int index = 0; index < columns.Size(); ++index)
                        {
                            Expression2 column = columns.Get(index);
                            // Each column's expression is cast to VariableExpression, so a
                            // non-variable column expression throws here.
                            object value = ((VariableExpression)column.GetExpression()).GetValue();
                            string name = column.GetName();
                            ProcedureParameterInfo parameter;
                            // Named columns are matched by name after a leading '@' is stripped,
                            // so "@id" matches parameter "id"; unnamed columns are matched by
                            // position.
                            if (name != null)
                            {
                                name = StringUtil2.StripPrefix(name, '@');
                                parameter = FindParameter(parameters, name);
                            }
                            else
                            {
                                parameter = parameters.ParameterAt(index);
                            }

                            AddParameter(result, name, value, parameter, outputConverter, inputConverter);
                        }
                    }
                    else if (source.GetCommand().GetOperation() == ChangeOperation.Execute)
                    {
                        var arguments = source.GetCommand().GetTable().GetArguments();
                        for (int index = 0; index < arguments.Size(); ++index)
                        {
                            VariableExpression argument = arguments.Get(index);
                            object value = argument.GetValue();
                            ProcedureParameterInfo parameter;
                            // Named arguments use their stored value; unnamed ones are evaluated
                            // through their scope with a null argument and bound to the parameter
                            // at the same position.
                            if (argument.HasName())
                            {
                                string name = argument.GetName();
                                if (name != null)
                                {
                                    name = StringUtil2.StripPrefix(name, '@');
                                }

                                parameter = FindParameter(parameters, name);
                            }
                            else
                            {
                                value = argument.GetScope().Evaluate(null);
                                parameter = parameters.ParameterAt(index);
                            }

                            // An argument without matching metadata is an error; the message
                            // carries the name for named arguments, or the zero-based index
                            // otherwise.
                            if (parameter == null)
                            {
                                if (argument.HasName())
                                {
                                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The parameter '{0}' does not exist.", argument.GetName());
                                }
                                else
                                {
                                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The parameter '{0}' does not exist.", index);
                                }
                            }

                            AddPositionalParameter(result, value, parameter, outputConverter, inputConverter);
                        }
                    }
                    else
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Retrieving SP args is failed. Query: " + source.GetCommand().GetText());
                    }
                }
                else if (bindParameters != null)
                {
                    using (ListEnumerator<BindParameter> enumerator = bindParameters.GetItems())
                    {
                        while (enumerator.MoveNext())
                        {
                            BindParameter bindParameter = enumerator.Current;
                            string name = bindParameter.GetName();
                            // A name such as "ids#2" is looked up as "ids" but stored under the
                            // full "ids#2", the same key#n form AddParameter writes for array
                            // values. A '#' at position 0 is not a separator, so "#x" is looked up
                            // whole.
                            int separator = name.IndexOf("#");
                            ProcedureParameterInfo parameter;
                            if (separator > 0)
                            {
                                parameter = FindParameter(parameters, bindParameter.GetName().Substring(0, separator));
                            }
                            else
                            {
                                parameter = FindParameter(parameters, bindParameter.GetName());
                            }

                            object value = bindParameter.GetValue();
                            AddParameter(result, name, value, parameter, outputConverter, inputConverter);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each recognised token sets one bit: get 1, post 2, merge 4, delete 8, getdeleted 16;
        /// comparison ignores case and unknown tokens are skipped. Example: tokens get, DELETE and
        /// patch give 1 | 8 = 9. A null token array gives 0.
        /// </summary>
        protected internal int ParseHttpVerbs(string verbs)
        {
            string[] tokens = StringUtil2.Tokenize(verbs, true, ",", true);
            int result = 0;
            if (tokens != null)
            {
                foreach (string token in tokens)
                {
                    if (StringUtil2.EqualsIgnoreCase(token, "get"))
                    {
                        result |= 1;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(token, "post"))
                    {
                        result |= 2;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(token, "merge"))
                    {
                        result |= 4;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(token, "delete"))
                    {
                        result |= 8;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(token, "getdeleted"))
                    {
                        result |= 16;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// allowed is a bit set in which 2 permits INSERT, 4 UPDATE and 8 DELETE. The value 1
        /// rejects any insert, upsert, update or delete as a view update, and 0 skips the
        /// per-operation checks. Example: allowed 6 lets INSERT and UPDATE through but rejects
        /// DELETE.
        /// </summary>
        protected internal void CheckUpdatability(ICommandText command, int allowed)
        {
            // The optional formatter supplies extra text appended to every error raised here; it
            // receives the connection, the command and its operation.
            IFormatter3 formatter = (IFormatter3)Connection.GetRawOption(OptionKey.ErrorMessageFormatter);
            string detail = formatter == null ? null : formatter.Format(Connection, command, command.GetOperation());
            if (command.GetInsert() != null || command.GetUpsert() != null || command.GetUpdate() != null || command.GetDelete() != null)
            {
                if (allowed == 1)
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, AppendDetail("Views cannot be updated.", detail));
                }
            }

            // After the view check, 0 means no per-operation restriction.
            if (allowed == 0)
            {
                return;
            }

            // At most one of insert, update or delete is checked; an upsert reaches the end
            // without a bit check.
            if (command.GetInsert() != null)
            {
                if (((allowed & 2) == 0))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, AppendDetail("Unable to perform '{0}' operation on '{1}' table.", detail), "INSERT", command.GetTable().GetName());
                }
            }
            else if (command.GetUpdate() != null)
            {
                if (((allowed & 4) == 0))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, AppendDetail("Unable to perform '{0}' operation on '{1}' table.", detail), "UPDATE", command.GetTable().GetName());
                }
            }
            else if (command.GetDelete() != null)
            {
                if (((allowed & 8) == 0))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, AppendDetail("Unable to perform '{0}' operation on '{1}' table.", detail), "DELETE", command.GetTable().GetName());
                }
            }

            // Whenever the formatter returned a detail, the command is rejected here even if the
            // bit checks passed, with the message naming the operation and table.
            if (detail != null)
            {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, AppendDetail("Unable to perform '{0}' operation on '{1}' table.", detail), ColumnMapRewriter.GetOperationName(command.GetOperation()), command.GetTable().GetName());
            }
        }

        /// <summary>
        /// Joins with one space unless detail already starts with a space; a null or empty detail
        /// leaves the message unchanged. Example: "Views cannot be updated." and "see log" give
        /// "Views cannot be updated. see log".
        /// </summary>
        private string AppendDetail(string message, string detail)
        {
            string result;
            if (!StringUtil2.IsNullOrEmpty(detail))
            {
                if (detail.StartsWith(" "))
                {
                    result = message + detail;
                }
                else
                {
                    result = message + " " + detail;
                }
            }
            else
            {
                result = message;
            }

            return result;
        }

        /// <summary>
        /// For non-procedure commands the operation becomes updateKind: Update or UpdateSelect 2,
        /// Insert or InsertSelect 1, Delete 3, Upsert 4, otherwise 0. The source is then rewritten
        /// against the API call columns, one statement is built, partitioned or not, and
        /// CreateRecordSource turns it into the result.
        /// </summary>
        protected virtual IItemCollection CreateCommandReader(CacheRequest request, ConnectionSource source, BindParameterList bindParameters, int flags, string path, RequestOptions options)
        {
            int updateKind = 0;
            int kind = source.GetKind();
            ICommandText command = source.GetCommand();
            if (kind != 4 && !command.IsProcedure())
            {
                if (command.GetOperation() == ChangeOperation.Update || command.GetOperation() == ChangeOperation.UpdateSelect)
                {
                    updateKind = 2;
                }
                else if (command.GetOperation() == ChangeOperation.Insert || command.GetOperation() == ChangeOperation.InsertSelect)
                {
                    updateKind = 1;
                }
                else if (command.GetOperation() == ChangeOperation.Delete)
                {
                    updateKind = 3;
                }
                else if (command.GetOperation() == ChangeOperation.Upsert)
                {
                    updateKind = 4;
                }
            }

            IStatement statement = null;
            try
            {
                ColumnList2 apiColumns = Connection.GetApiCallColumns();
                // The rewritten source drives statement creation, while CreateRecordSource below
                // still receives the original source.
                ConnectionSource rewritten = ColumnMapRewriter.Rewrite(source, apiColumns);
                var partitionerType = (Type)Connection.GetOption(OptionKey.PartitionerType);
                // A configured partitioner type is instantiated anew on every call through its
                // parameterless constructor.
                IPartitioner partitioner = (partitionerType == null) ? null : (IPartitioner)Activator.CreateInstance(partitionerType);
                if (partitioner != null)
                {
                    ConnectionSource[] partitions = partitioner.Partition(Connection, rewritten);
                    // A null or empty partition array falls back to a single statement over the
                    // rewritten source.
                    if (partitions != null && partitions.Length > 0)
                    {
                        statement = new PartitionedStatement(this, request, partitions, bindParameters, flags, updateKind, path, options);
                    }
                    else
                    {
                        statement = CreateQuery(request, rewritten, bindParameters, flags, updateKind, path, options);
                    }
                }
                else
                {
                    statement = CreateQuery(request, rewritten, bindParameters, flags, updateKind, path, options);
                }

                return CreateRecordSource(source, flags, statement);
            }
            catch (Exception)
            {
                // A statement that was already created has Execute called on it before the
                // exception is rethrown unchanged.
                if (statement != null)
                {
                    statement.Execute();
                }

                throw;
            }
        }

        /// <summary>
        /// Segment-capable sources return a ResultSegmentCursor unless the statement is buffered;
        /// cached tables return an empty result whose rows go to the view cache; commands with
        /// neither SELECT nor DELETE BY store their parameter rows in the view cache and return an
        /// empty result. All others get a materialized or delegated result set whose value reader
        /// is built from the returned rows or from table metadata.
        /// </summary>
        protected internal IItemCollection CreateRecordSource(ConnectionSource source, int flags, IStatement statement)
        {
            ICommandText command = source.GetCommand();
            var isBuffered = false;
            if (ColumnMapRewriter.UsesSegments(source, Connection))
            {
                var cursor = new ResultSegmentCursor(Connection, statement, source);
                cursor.Initialize();
                // A buffered statement still needs the full result set built below; isBuffered
                // later narrows the result rows to schema rows.
                if (statement is BufferedStatement)
                {
                    isBuffered = true;
                }
                else
                {
                    return cursor;
                }
            }

            // A kind-4 target whose procedure name has fewer than three parts, or a command
            // without a table, becomes a placeholder query named "DUMMY".
            var target = ResolveTargetQuery(command, source.GetKind());
            var rowCount = -1;
            if (target == null)
            {
                target = SelectQuery.StartBuilder("DUMMY").Build();
            }

            ResultList<ResultRow> parameterRows = null;
            ResultList<ResultRow> resultRows;
            IRecordSource recordSource = null;
            // Prepared statements yield a record source only when they report rows; their
            // parameter rows are read only if nothing was prepared, no error occurred and the
            // statement is buffered. Other statements always supply parameter rows.
            if (statement is IPreparedStatement)
            {
                if (statement.HasRows())
                {
                    recordSource = ((IPreparedStatement)statement).Prepare();
                }

                if (recordSource == null && statement.GetError() == null && statement is BufferedStatement)
                {
                    parameterRows = statement.GetParameters();
                }
            }
            else
            {
                parameterRows = statement.GetParameters();
            }

            var error = statement.GetError();
            // On error the parameter rows are replaced with an empty list, and a data-changing
            // command on a table reports 0 affected rows instead of -1.
            if (error != null)
            {
                parameterRows = new ResultList<ResultRow>();
                if (command.GetTable() != null && (command.GetUpdate() != null || command.GetInsert() != null || command.GetDelete() != null))
                {
                    rowCount = 0;
                }
            }

            var rowCounter = CreateRowCounter();
            // Cached tables skip everything below: Execute is called on the statement and the
            // pre-filled cached result is returned.
            var cached = CreateCachedResult(source, target, rowCounter);
            if (cached != null)
            {
                statement.Execute();
                return cached;
            }

            resultRows = statement.GetResults();
            // For buffered statements the result rows are rebuilt from the parameter rows, keeping
            // only those with a non-empty "@isschema" value.
            if (isBuffered)
            {
                ResultList<ResultRow> rows = statement.GetParameters();
                resultRows = new ResultList<ResultRow>();
                for (int index = 0; index < rows.Size(); ++index)
                {
                    if (!StringUtil2.IsNullOrEmpty(rows.Get(index).GetString("@isschema")))
                    {
                        resultRows.Add(rows.Get(index));
                    }
                }
            }

            // With parameter rows present the counter decides the row count; otherwise it stays
            // -1, or 0 after an error on a data-changing command.
            if (parameterRows != null && parameterRows.Size() > 0)
            {
                rowCount = rowCounter.CountRowsWhere(Connection, source, parameterRows);
            }

            PropertyDictionary<string, ColumnList2> resultSets = null;
            IValueReader valueReader;
            var expandAll = Connection.GetBoolOptionOr(OptionKey.ExpandAllColumns, false);
            ColumnSetNode columns = null;
            // When the statement returned result rows, the column schema is built from those rows
            // and read through a ColumnRouter; otherwise it comes from the SELECT list or the
            // DELETE BY keys and is read through a MappedValueReader.
            if (resultRows != null && resultRows.Size() > 0)
            {
                ColumnInfo2[] columnInfos = ColumnResolver2.BuildColumns(Connection, target.GetName(), resultRows);
                columns = ColumnResolver2.BuildSchema(columnInfos, target, false, command.GetTable());
                valueReader = new ColumnRouter(columns.GetColumns(), columnInfos);
            }
            else
            {
                if (command.GetSelect() != null)
                {
                    resultSets = Connection.GetResultSets(command.GetTable());
                    // Columns are expanded against the table's result sets and the connection's
                    // pseudo columns only when the SELECT reports that it requires expansion;
                    // otherwise its own column list is used.
                    if (command.GetSelect().RequiresExpansion())
                    {
                        columns = StarExpander.Expand(command, resultSets, null, Connection.GetPseudoColumns()).GetSelect();
                    }
                    else
                    {
                        columns = command.GetSelect();
                    }
                }
                else if (command.GetDeleteBy() != null)
                {
                    // DELETE BY always expands all columns. Key names come from the "DELETEBY"
                    // value of the first parameter row and are bracket-quoted with any ']'
                    // doubled. Example: "id,a]b" on table Orders gives the query "SELECT [id],
                    // [a]]b] FROM [Orders]".
                    expandAll = true;
                    resultSets = Connection.GetResultSets(command.GetTable());
                    TextBuilder keyColumns = new TextBuilder();
                    if (parameterRows.Size() > 0)
                    {
                        string deleteBy = parameterRows.Get(0).GetString("DELETEBY");
                        if (!StringUtil2.IsNullOrEmpty(deleteBy))
                        {
                            string[] keys = StringUtil2.SplitTrimmed(deleteBy, true, ',');
                            foreach (string key in keys)
                            {
                                if (keyColumns.Length() > 0)
                                {
                                    keyColumns.Append(", ");
                                }

                                keyColumns.Append("[").Append(key.Replace("]", "]]")).Append("]");
                            }
                        }
                    }

                    string tableName = target.GetName();
                    if (keyColumns.Length() > 0)
                    {
                        columns = ICommandText.Parse("SELECT " + keyColumns.ToString() + " FROM [" + tableName.Replace("]", "]]") + "]").GetSelect();
                    }
                    else
                    {
                        // Without key names the columns come from the table's result set metadata,
                        // looked up by the lower-cased table name.
                        columns = ColumnResolver2.BuildTable(resultSets.Get(tableName.ToLower()), tableName, true, command.GetTable()).GetSelect();
                    }
                }
                else
                {
                    // The parameter rows are stored in the view cache, keyed by target and query
                    // text, before they are cleared; the returned result carries only the row
                    // count and an empty column list.
                    this.StoreResults(target, parameterRows, rowCount, source.GetText());
                    columns = null;
                    parameterRows = null;
                    statement.Execute();
                    ResultSetBase emptyResult = new MaterializedResultSet(Connection, columns, parameterRows);
                    emptyResult.SetRowOffset(rowCount);
                    emptyResult.BindColumns(new ExpressionList<Expression2>());
                    return emptyResult;
                }

                valueReader = new MappedValueReader(Connection, columns, resultSets, expandAll);
            }

            ResultSetBase resultSet;
            // A prepared record source streams rows through a DelegatedResultSet; otherwise the
            // collected parameter rows are materialized, with labels off and schema prefix on
            // unless options say otherwise, and column prefixes used only for a qualified table.
            if (recordSource != null)
            {
                resultSet = new DelegatedResultSet(Connection, columns, recordSource);
            }
            else
            {
                resultSet = new MaterializedResultSet(Connection, columns, parameterRows);
                bool useLabels = Connection.GetBoolOptionOr(OptionKey.UseLabels, false);
                bool useSchemaPrefix = Connection.GetBoolOptionOr(OptionKey.UseSchemaPrefix, true);
                ((MaterializedResultSet)resultSet).SetUseLabels(useLabels);
                ((MaterializedResultSet)resultSet).SetUseSchemaPrefix(useSchemaPrefix);
                ((MaterializedResultSet)resultSet).SetUseColumnPrefix(command.GetTable() != null && command.GetTable().IsQualified());
            }

            resultSet.SetValueReader(valueReader);
            resultSet.SetRowOffset(rowCount);
            resultSet.SetIgnoreTypeErrors(Connection.GetSettingString("ignoretypeerrors"));
            resultSet.Setup(resultSets);
            int pageCount = -1;
            // A page count is read from PageFetchCount, defaulting to 5, only when
            // CacheFlagTests.HasBitSixteen accepts the flags; otherwise it stays -1.
            if (CacheFlagTests.HasBitSixteen(flags))
            {
                pageCount = Connection.GetIntOptionOr(OptionKey.PageFetchCount, 5);
            }

            var result = new ResultSetBuilder(Connection, resultSet).ApplyPaging(statement, pageCount).GetResult();
            // This provider is added to the built result; it is an IMessageSink whose Receive
            // handles PagedResultSet messages.
            result.AddItem(this);
            return result;
        }

        /// <summary>
        /// Applies only to sources whose table ColumnMapRewriter reports as cached: rows are read
        /// from the dialect's results table into the view cache, and the returned result set has no
        /// columns or rows, only the counted row offset. Returns null otherwise so
        /// CreateRecordSource continues normally.
        /// </summary>
        private MaterializedResultSet CreateCachedResult(ConnectionSource source, SelectQuery target, IRowCounter rowCounter)
        {
            MaterializedResultSet result;
            if (source != null && source.GetCommand() != null && ColumnMapRewriter.IsCachedTable(source.GetCommand().GetTable()))
            {
                result = new MaterializedResultSet(Connection, null, null);
                int rowCount = rowCounter.CountRows(Connection, source);
                ((ResultSetBase)result).SetRowOffset(rowCount);
                DialectReader dialect = Connection.GetTransport().GetDialect();
                ResultTable table = dialect.OpenTable(BulkRowsManager.ResultsTableName, false);
                this.StoreResults(target, table.GetRows(), rowCount, source.GetText());
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Kind 4 yields the parsed procedure name when it has at least three parts, a command with
        /// a table yields that table's query, and every other case falls back to "DUMMY".
        /// </summary>
        private SelectQuery ResolveTargetQuery(ICommandText command, int kind)
        {
            SelectQuery result;
            if (kind == 4)
            {
                TokenCursor cursor = new TokenCursor(command.GetText());
                SelectQuery procedure = ColumnBinding.ParseProcedureName(cursor);
                if (procedure.GetNameParts().Length >= 3)
                {
                    string name = procedure.GetName();
                    result = SelectQuery.StartBuilder(name).Build();
                }
                else
                {
                    result = SelectQuery.StartBuilder("DUMMY").Build();
                }
            }
            else if (command.GetTable() != null)
            {
                result = command.GetTable().ToQuery();
            }
            else
            {
                result = SelectQuery.StartBuilder("DUMMY").Build();
            }

            return result;
        }

        /// <summary>
        /// Writes into the connection's view cache, keyed by target query and query text, together
        /// with the row count.
        /// </summary>
        private void StoreResults(SelectQuery target, ResultList<ResultRow> rows, int rowCount, string queryText)
        {
            ResultState state = Connection.GetViewCache();
            state.SetResults(target, queryText, rows, rowCount);
        }

        /// <summary>
        /// Runs the script for the request, wraps the context through the overridable
        /// CreateResultHandle and reads every row at once; mode and action are passed into the
        /// ScriptRequest unchanged.
        /// </summary>
        protected internal ResultList<ResultRow> QueryRecords(CacheRequest request, ConnectionSource source, BindParameterList bindParameters, int flags, object path, RequestOptions options, int mode, ActionKind action)
        {
            RequestResult requestResult = new RequestResult();
            ScriptRequest scriptRequest = new ScriptRequest(request, source, bindParameters, flags, path, mode, action, options);
            RequestContext context = GetBuilder().Execute(scriptRequest, requestResult);
            OperationBase operation = this.CreateResultHandle(context, path, options);
            RequestExecutor executor = new RequestExecutor(Connection, operation);
            executor.SetFetchTransferArgs(true);
            ResultList<ResultRow> result = operation.ReadAll();
            return result;
        }

        /// <summary>
        /// Only null is replaced by the connection's default catalog; an empty string is returned
        /// as given.
        /// </summary>
        protected internal string ResolveDefault(string catalog)
        {
            string result;
            if (catalog == null)
            {
                catalog = Connection.GetDefaultCatalog();
            }

            result = catalog;
            return result;
        }

        /// <summary>
        /// Same rule for the schema: only null becomes the connection's default schema.
        /// </summary>
        protected internal string ResolveFlavorOrDefault(string schema)
        {
            string result;
            if (schema == null)
            {
                schema = Connection.GetDefaultSchema();
            }

            result = schema;
            return result;
        }

        /// <summary>
        /// Drops one trailing "/" and then a trailing "db.rsc" from location before joining; a name
        /// starting with "/" is appended directly, otherwise a "/" is inserted unless location is
        /// empty. Example: "rsd/" and "Orders.rsd" give "rsd/Orders.rsd"; "" and "Orders.rsd" give
        /// "Orders.rsd".
        /// </summary>
        protected internal static string CombinePath(string location, string name)
        {
            string result;
            if (location.EndsWith("/"))
            {
                location = location.Substring(0, location.Length - "/".Length);
            }

            if (location.EndsWith("db.rsc"))
            {
                location = location.Substring(0, location.Length - "db.rsc".Length);
            }

            if (name.StartsWith("/"))
            {
                result = location + name;
            }
            else if (!StringUtil2.IsNullOrEmpty(location))
            {
                result = location + "/" + name;
            }
            else
            {
                result = name;
            }

            return result;
        }
        
        /// <summary>
        /// pairs is a flat list alternating key and value. A null or empty key or value is ignored;
        /// an existing key, matched ignoring case, has its value replaced, otherwise the pair is
        /// appended. Example: ["a","1"] with "A" and "2" becomes ["a","2"].
        /// </summary>
        protected internal static void AddOrUpdatePair(ResultList<string> pairs, string key, string value)
        {
            if (StringUtil2.IsNullOrEmpty(key) || StringUtil2.IsNullOrEmpty(value))
            {
                return;
            }

            if (pairs == null)
            {
                pairs = new ResultList<string>();
            }

            int index = IndexOfKey(pairs, key);
            if (index > -1)
            {
                pairs.Set(index + 1, value);
            }
            else
            {
                pairs.Add(key);
                pairs.Add(value);
            }
        }

        /// <summary>
        /// Only even positions are compared, so a value equal to key is not mistaken for a key.
        /// Returns the key's index, whose value sits at index + 1, or -1 when absent.
        /// </summary>
        protected internal static int IndexOfKey(ResultList<string> pairs, string key)
        {
            int count = pairs.Size();
            for (int index = 0; index < count; index += 2)
            {
                string current = pairs.Get(index);
                if (key.Equals(current, System.StringComparison.OrdinalIgnoreCase))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Overridable hook used by QueryRecords; the base wraps the context in a SimpleIterator
        /// over the shared repository.
        /// </summary>
        public virtual OperationBase CreateResultHandle(RequestContext context, object path, RequestOptions options)
        {
            OperationBase operation = new SimpleIterator(this.GetBuilder(), context, path, options);
            return operation;
        }

        /// <summary>
        /// The StreamResults option, false by default, selects a ResultStreamOperation; otherwise a
        /// ThrottledIterator is built that also receives the source.
        /// </summary>
        internal virtual OperationBase CreateCommandHandle(RequestContext context, object path, ConnectionSource source, RequestOptions options, IEventSink2 sink)
        {
            OperationBase operation;
            if (Connection.GetBoolOptionOr(OptionKey.StreamResults, false))
            {
                operation = new ResultStreamOperation(this.GetBuilder(), context, path, options, sink);
            }
            else
            {
                operation = new ThrottledIterator(this.GetBuilder(), context, path, options, source, sink);
            }

            return operation;
        }

        /// <summary>
        /// With the ParallelPaging flag the script runs without a RequestResult and a
        /// ParallelPagingReader is returned; any other flags get a SequentialPagingReader over a
        /// context run with a fresh RequestResult.
        /// </summary>
        internal IStatement CreateExecutor(int flags, ScriptRequest request)
        {
            if ((flags & ReaderCapabilities.ParallelPaging) > 0)
            {
                RequestContext parallelContext = GetBuilder().Execute(request, null);
                return new ParallelPagingReader(this, Connection, parallelContext, request.GetOptions(), request.GetSource(), request.GetFileRef(), request.GetText(), request.GetBehavior());
            }

            RequestResult requestResult = new RequestResult();
            RequestContext context = GetBuilder().Execute(request, requestResult);
            return new SequentialPagingReader(this, Connection, context, request.GetOptions(), request.GetSource(), request.GetFileRef(), request.GetText(), request.GetBehavior());
        }

        /// <summary>
        /// A configured statement factory takes precedence; otherwise the reader capability flags
        /// are tested in the order Buffered, Combined, Procedure, and anything left goes to
        /// CreateExecutor, which picks parallel or sequential paging.
        /// </summary>
        public IStatement CreateQuery(CacheRequest request, ConnectionSource source, BindParameterList bindParameters, int flags, int updateKind, string path, RequestOptions options)
        {
            ScriptRequest scriptRequest = new ScriptRequest(request, source, bindParameters, flags, path, updateKind, ActionKind.Query, options);
            try
            {
                var factoryType = (Type)Connection.GetRawOption(OptionKey.StatementFactoryType);
                var factory = (factoryType == null) ? null : ((IStatementFactory)Activator.CreateInstance(factoryType));
                if (factory != null)
                {
                    var factoryContext = GetBuilder().Execute(scriptRequest, new RequestResult());
                    return factory.Create(this, Connection, factoryContext, scriptRequest.GetOptions(), scriptRequest.GetSource(), scriptRequest.GetFileRef(), scriptRequest.GetText(), scriptRequest.GetBehavior());
                }
            }
            catch (Exception ex)
            {
                // Failures in the factory path are dropped unless ExceptionConverter classifies
                // them as driver failures, which are converted and thrown; dropped errors fall
                // through to the capability-based choice below.
                if (ExceptionConverter.IsDriverFailure(ex))
                {
                    throw ExceptionConverter.ConvertToBase(ex);
                }
            }

            var capabilities = (ReaderCapabilities)Connection.GetObjectOptionOr(OptionKey.ReaderCapabilities, ReaderCapabilities.Default);
            var readerFlags = capabilities.GetFlags(Connection, request);
            if ((readerFlags & ReaderCapabilities.Buffered) > 0)
            {
                var requestResult = new RequestResult();
                var context = GetBuilder().Execute(scriptRequest, requestResult);
                return new BufferedStatement(this, Connection, context, scriptRequest.GetOptions(), scriptRequest.GetSource(), scriptRequest.GetFileRef(), scriptRequest.GetText(), scriptRequest.GetBehavior());
            }

            if ((readerFlags & ReaderCapabilities.Combined) > 0)
            {
                // The combined statement runs the script twice: once for the sequential reader
                // built through CreateExecutor and once, without a RequestResult, for the parallel
                // reader.
                var sequential = (ResultSetProvider)CreateExecutor(ReaderCapabilities.SequentialPaging, scriptRequest);
                var context = GetBuilder().Execute(scriptRequest, null);
                ResultSetProvider parallel = new ParallelPagingReader(this, Connection, context, scriptRequest.GetOptions(), scriptRequest.GetSource(), scriptRequest.GetFileRef(), scriptRequest.GetText(), scriptRequest.GetBehavior());
                return new CombinedStatement(Connection, sequential, parallel);
            }

            if ((readerFlags & ReaderCapabilities.Procedure) > 0)
            {
                var requestResult = new RequestResult();
                var context = GetBuilder().Execute(scriptRequest, requestResult);
                // Even with the Procedure flag, segment-capable sources get a
                // SequentialPagingReader, which CreateRecordSource then wraps in a segment cursor.
                if (ColumnMapRewriter.UsesSegments(source, Connection))
                {
                    return new SequentialPagingReader(this, Connection, context, scriptRequest.GetOptions(), scriptRequest.GetSource(), scriptRequest.GetFileRef(), scriptRequest.GetText(), scriptRequest.GetBehavior());
                }

                return new ProcedureReader(this, Connection, context, scriptRequest.GetOptions(), scriptRequest.GetSource(), scriptRequest.GetFileRef(), scriptRequest.GetText(), scriptRequest.GetBehavior());
            }

            return CreateExecutor(readerFlags, scriptRequest);
        }
        
        /// <summary>
        /// A configured row counter type is instantiated on each call; a missing type or any
        /// failure while creating it yields a DefaultRowCounter.
        /// </summary>
        private IRowCounter CreateRowCounter()
        {
            try
            {
                var counterType = (Type)Connection.GetRawOption(OptionKey.RowCounterType);
                if (counterType != null)
                {
                    return (IRowCounter)Activator.CreateInstance(counterType);
                }
            }
            catch (Exception)
            {
            }

            return new DefaultRowCounter();
        }

        /// <summary>
        /// Created on first use with Properties and this provider, then shared by every script
        /// execution.
        /// </summary>
        public ScriptRepository GetBuilder()
        {
            if (scriptRepository == null)
            {
                scriptRepository = new ScriptRepository(Properties, this);
            }

            return scriptRepository;
        }

        private void AddPositionalParameter(RequestOptions options, object value, ProcedureParameterInfo parameter, ValueConverter2 outputConverter, ValueConverter2 inputConverter)
        {
            AddParameter(options, null, value, parameter, outputConverter, inputConverter);
        }

        /// <summary>
        /// Null values add nothing. Without parameter metadata the data type defaults to 16 and
        /// scale to 0, and the key is the given name or, when that is null, the parameter's name.
        /// Strings with data type 7, 8, 15 or 6 are parsed by the input converter and re-rendered
        /// by the output converter, keeping the raw string when parsing yields null.
        /// </summary>
        private void AddParameter(RequestOptions options, string name, object value, ProcedureParameterInfo parameter, ValueConverter2 outputConverter, ValueConverter2 inputConverter)
        {
            if (value == null)
            {
                return;
            }

            string text = null;
            int dataType = 16;
            string key = name;
            int scale = 0;
            if (parameter != null)
            {
                dataType = parameter.GetDataType();
                scale = parameter.GetScale();
                if (name == null)
                {
                    key = parameter.GetName();
                }
            }

            if (value is string)
            {
                if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType)
                {
                    var parsed = inputConverter.Format((string)value, dataType, scale);
                    if (parsed != null)
                    {
                        text = outputConverter.ToText(parsed);
                    }
                    else
                    {
                        text = (string)value;
                    }
                }
                else
                {
                    text = (string)value;
                }

                options.Set(key, text);
            }
            else if (value is ResultRow)
            {
                // Array values expand into one option per element with a 1-based suffix: key "ids"
                // with three elements sets "ids#1", "ids#2" and "ids#3".
                var row = (ResultRow)value;
                int count = row.GetCount("array_value");
                for (int index = 0; index < count; ++index)
                {
                    options.Set(key + "#" + (index + 1), row.GetItem("array_value", index));
                }
            }
            else if (value is StreamAdapter)
            {
                // Stream values are stored as the object itself rather than converted to text.
                options.Set(key, value);
            }
            else
            {
                text = outputConverter.ToText(value);
                options.Set(key, text);
            }
        }

        /// <summary>
        /// Returns null when no parameter has the name; the list is cast to NamedItemList to fetch
        /// the entry by index.
        /// </summary>
        private ProcedureParameterInfo FindParameter(ParameterList parameters, string name)
        {
            int index = parameters.FindParameterIndexByName(name);
            ProcedureParameterInfo parameter = index > -1 ? ((NamedItemList<ProcedureParameterInfo>)parameters).GetItemAt(index) : null;
            return parameter;
        }

        /// <summary>
        /// Shared lock that GetSchemaFile hands out when its location is null; when it has a
        /// location, each provider creates its own lock instead.
        /// </summary>
        public static FileLock DefaultSchemaFile = new FileLock(1, "GenerateSchemaFiles");
    }

    /// <summary>
    /// Plain mutable holder implementing IColumnDefinition: each getter returns and each setter
    /// replaces one public field, with Name defaulting to an empty string, Kind to Unknown and the
    /// other fields to null.
    /// </summary>
    internal class ObjectDescriptor : IColumnDefinition
    {
        public string Name = "";
        public ParameterBinder.ValueKind Kind = ParameterBinder.ValueKind.Unknown;
        public ColumnInfo2 Target = null;
        public ResultList<string> Tags = null;

        public string GetName()
        {
            var result = Name;
            return result;
        }

        public ParameterBinder.ValueKind GetDataType()
        {
            var result = Kind;
            return result;
        }

        public ColumnInfo2 GetDefault()
        {
            var result = Target;
            return result;
        }

        public ResultList<string> GetNames()
        {
            var result = Tags;
            return result;
        }

        public void SetName(string value)
        {
            Name = value;
        }

        public void SetDataType(ParameterBinder.ValueKind value)
        {
            Kind = value;
        }

        public void SetDefault(ColumnInfo2 value)
        {
            Target = value;
        }

        public void SetNames(ResultList<string> value)
        {
            Tags = value;
        }
    }
}
