/*
 * Holds a row-number decorator for result sets and a family of statement classes for cache,
 * memory, updategram, credential and ignored commands, each overriding BuildResult to return a
 * ResultSet. Several share one guard in ValidatePassThrough: pass-through is rejected unless the
 * database carries the matching flag. Commands with nothing to return build an empty result
 * through QueryBuilder with zero records affected, while the updategram statement runs each change
 * statement and reports the summed count. Statements that run other SQL create a child
 * DataStatement through StatementFactory and close its result when done.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Appends one column holding a row counter after the inner result's columns; all other calls
    /// pass through to the inner result.
    /// </summary>
    internal sealed class RowNumberReader : ResultSet
    {
        private ResultSet inner;
        private ConnectionSettings5[] columns;
        private string columnName;
        /// <summary>
        /// Zero before the first Advance, so the first row reads as 1.
        /// </summary>
        private int rowNumber = 0;

        public RowNumberReader(ResultSet inner, string columnName)
        {
            this.inner = inner;
            this.columnName = columnName;
        }

        public bool IsAtEnd()
        {
            return inner.IsAtEnd();
        }

        public bool Advance()
        {
            // The counter is incremented even when inner.Advance returns false, so after the end
            // it is one past the last row.
            rowNumber++;
            return inner.Advance();
        }

        public bool IsNullAt(int index)
        {
            // The appended column is never null; the call to GetColumns builds the column list on
            // demand if needed.
            return index == GetColumns().Length - 1 ? false : inner.IsNullAt(index);
        }

        public void Close()
        {
            inner.Close();
        }

        public ConnectionSettings5[] GetColumns()
        {
            if (columns == null)
            {
                ConnectionSettings5[] source = inner.GetColumns();
                ConnectionSettings5[] result = new ExtendedSettings[source.Length + 1];
                // Needs at least one inner column, because source[0] seeds the maximum id and
                // supplies host, database and username for the new column.
                int maxOrdinal = source[0].GetId();
                for (int i = 0; i < source.Length; i++)
                {
                    result[i] = source[i];
                    maxOrdinal = source[i].GetId() > maxOrdinal ? source[i].GetId() : maxOrdinal;
                }
                // The new column's id is one above the largest inner id, so ids 1, 4 and 2 give 5;
                // its name and label both come from columnName.
                result[source.Length] = new ExtendedSettings(maxOrdinal + 1, source[0].GetHost(), source[0].GetDatabase(), source[0].GetUsername(),
                    source[0].GetUsername(), columnName, columnName, 11, 0, 10, 0, 0, false, false, false, false, true, true, true,
                    "", null, null);
                columns = result;
            }
            return columns;
        }

        public object GetValueAt(int index)
        {
            // Relies on columns having been built by an earlier GetColumns call; the last index
            // returns the counter.
            if (index == columns.Length - 1)
            {
                return rowNumber;
            }
            return inner.GetValueAt(index);
        }

        public object GetRawValue(int index, int type)
        {
            if (index == columns.Length - 1)
            {
                return rowNumber;
            }
            return inner.GetRawValue(index, type);
        }

        public int ColumnCount()
        {
            // One more than the inner count, to include the appended column.
            return inner.ColumnCount() + 1;
        }

        public int RecordsAffected()
        {
            return inner.RecordsAffected();
        }

        public void BindParameters(IConnectionHandler handler)
        {
            inner.BindParameters(handler);
        }
    }

    internal sealed class LoadMemoryStatement : DataStatement
    {
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // Pass-through is rejected unless the database has ScriptingOptions.CacheFlag, and the
            // error names the statement and its keyword.
            if (AllowPassThrough && !Database.HasFlag(ScriptingOptions.CacheFlag))
            {
                throw CreateReadOnlyError("LoadMemoryQueryStatement", "LOADMEMORY");
            }
        }

        protected internal override ResultSet BuildResult()
        {
            ResultSet result;
            // With caching enabled, nothing is loaded and an empty result with no columns and no
            // rows is returned.
            if (Database.IsCachingEnabled())
            {
                result = new QueryBuilder(Database, null).WithRows(new ConnectionSettings5[0], new ResultList<TypeMappingList>()).Build();
            }
            else
            {
                LoadMemoryNode node = Query.AsParameter();
                // Otherwise the node's query text is parsed, and its table name and source become
                // a QueryStatement that a non-pass-through CacheStatement runs.
                ColumnSchemaRow source = ParsedStatement.ParseSingle(node.GetQueryText()).GetNode();
                QueryStatement statement = new QueryStatement((SqlDialect)null);
                string tableName = source.GetTableName();
                // The target is the alias that QualifiedName.Begin derives from the table name.
                statement.SetTable(QualifiedName.Begin(tableName).GetAlias());
                statement.SetSource(source);
                CacheStatement loader = new CacheStatement(false);
                // The loader needs its data access, database, query and options set, and its
                // schema refreshed, before Execute runs it with this statement's parameters.
                loader.SetDataAccess(Database.GetCommandHandle(false));
                loader.Attach(Database);
                loader.SetQuery(new ParsedStatement(statement));
                loader.SetOptions(1);
                loader.RefreshSchema();
                result = loader.Execute(Parameters2);
            }
            return result;
        }

        public LoadMemoryStatement()
        {
        }
    }

    internal sealed class MemoryQueryStatement : DataStatement
    {
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            if (AllowPassThrough && !Database.HasFlag(ScriptingOptions.CacheFlag))
            {
                throw CreateReadOnlyError("MemoryQueryStatement", "MEMORYQUERY");
            }
        }

        protected internal override ResultSet BuildResult()
        {
            // Sends the literal query text straight to the command handle as a table query and
            // keeps the prepared handle in PreparedCommand.
            IStatementBuilder builder = Database.GetCommandHandle(false);
            PreparedCommand = builder.CreateTableHandle(new NamedItem(new ParsedStatement(Query.AsLiteral().GetQueryText(), (ColumnSchemaRow)null, CommandKind.Query), 1));
            ResultSet result = builder.CreateTable(PreparedCommand, Parameters2, 0);
            return result;
        }

        public MemoryQueryStatement()
        {
        }
    }

    internal class CacheTableStatement : DataStatement
    {
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            if (AllowPassThrough && !Database.HasFlag(ScriptingOptions.CacheFlag))
            {
                throw CreateReadOnlyError("CacheTableStatement", "CACHE");
            }
        }

        protected internal override void InitializeParameters()
        {
            // Parameters are created if absent, so the binder always has a list to fill.
            if (Parameters2 == null)
            {
                Parameters2 = new TypedValueList();
            }
            ParameterBinder binder = new ParameterBinder(Database, Parameters2);
            // When the binder reports changes to the query, the node is formatted with the Sqlite
            // formatter and parsed again, so later steps see the rewritten text.
            if (binder.VisitNode(Query))
            {
                IdentifierFormatter formatter = IdentifierFormatter.ForDialect("Sqlite");
                Query = ParsedStatement.ParseSingle(formatter.Format(Query.GetNode()));
            }
            // SchemaInfo is set before the base initialisation runs.
            SchemaInfo = CreateSchema();
            base.InitializeParameters();
        }

        protected internal override ResultSet BuildResult()
        {
            IStatementBuilder builder = Database.GetCommandHandle(false);
            ResultSet result;
            // A query with a WHERE part first makes sure the cache table's schema is in place.
            if (Query.AsWhere() != null)
            {
                EnsureCacheSchema(builder, SchemaInfo);
            }
            try
            {
                PreparedCommand = builder.CreateTableHandle(new NamedItem(Query, Options, (string)null, (string)null));
                result = builder.CreateTable(PreparedCommand, Parameters2, ExecutionMode2);
            }
            catch (Exception ex)
            {
                // On failure, both the query text and the message are logged, then the wrapped
                // exception is rethrown so the caller still sees the error.
                Database.WriteLog(0, LogEntry.ExecOriginLog, "Executed query: {0}. ", new object[] { Query.GetText() });
                Database.WriteLog(0, LogEntry.SqlCacheLog, "Cache failed: {0}.", new object[] { StringUtil.GetMessage(ex) });
                throw ErrorFactory.Wrap(ex);
            }
            return result;
        }

        private void EnsureCacheSchema(IStatementBuilder builder, QualifiedName table)
        {
            // Only an existing table gets the schema-only cache statement.
            if (ReplicationTableHelper.TableExists(builder, table))
            {
                string tableName = table.GetName();
                // The name is bracket-quoted with each "]" doubled, so a]b becomes [a]]b].
                string sql = "CACHE SCHEMA ONLY SELECT * FROM [" + (tableName == null ? null : tableName.Replace("]", "]]")) + "]";
                ResultSet result = null;
                DataStatement statement = new StatementFactory().CreateStatement(Database, 1, sql);
                try
                {
                    result = statement.Execute(null);
                    result.Close();
                }
                finally
                {
                    // The finally block closes the result and releases the child statement even
                    // when Execute throws.
                    if (result != null)
                    {
                        result.Close();
                    }
                    if (statement != null)
                    {
                        statement.Release();
                    }
                }
            }
        }

        public CacheTableStatement()
        {
        }
    }

    internal sealed class CheckCacheStatement : DataStatement
    {
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // Unlike the cache statements, this guard checks ScriptingOptions.ReplicateFlag.
            if (AllowPassThrough && !Database.HasFlag(ScriptingOptions.ReplicateFlag))
            {
                throw CreateReadOnlyError("CheckCacheStatement", "CACHECACHE");
            }
        }

        protected internal override ResultSet BuildResult()
        {
            CacheChecker checker = new CacheChecker(Database);
            // The check itself is delegated to CacheChecker, using the command factory and the
            // query's alias node.
            ResultSet result = checker.Check(GetCommandFactory(), Query.AsAlias());
            return result;
        }

        public CheckCacheStatement()
        {
        }
    }

    internal sealed class UpdategramStatement : DataStatement
    {
        /// <summary>
        /// TrackStatement does nothing and WrapResult returns its argument, so the result is handed
        /// back without base tracking or wrapping.
        /// </summary>
        protected internal override void TrackStatement()
        {
        }

        protected internal override ResultSet WrapResult(ResultSet result)
        {
            return result;
        }

        protected internal override ResultSet BuildResult()
        {
            BatchState batch = null;
            NamedSelect call = Query.AsCall();
            // The change script is read, using the call's table name, into sync blocks.
            ChangeScriptReader reader = new ChangeScriptReader(call.GetTableName());
            SqlBuilder errors = new SqlBuilder();
            int syncNumber = 1;
            SyncBlock[] blocks = reader.Read();
            // More than one block is an error when multiple syncs are disabled; a single block
            // always runs.
            if (blocks.Length > 1 && !IsMultipleSyncsEnabled())
            {
                throw ErrorFactory5.Create("ExecutionException",
                    "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
            }
            int affected = 0;
            // Converts each parameter's text value according to the type code looked up from its
            // type name.
            ValueConverter3 converter = Database.GetStatistics();
            foreach (SyncBlock block in blocks)
            {
                try
                {
                    // A block with one item runs as its own statement; a block with more items is
                    // added to a batch.
                    if (block.GetCount() == 1)
                    {
                        CommandBuilder builder = block.GetItem(0);
                        IdentifierFormatter formatter = IdentifierFormatter.FromSession(GetDatabase().GetSession());
                        string sql = builder.BuildWith(formatter);
                        RecordList2<ParamPair> pairs = builder.parameters;
                        // Parameters2 is cleared and refilled for every statement, so values never
                        // carry over from an earlier one.
                        Parameters2.Clear();
                        ItemEnumerator<ParamPair> enumerator = pairs.CreateEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                ParamPair pair = enumerator.Current;
                                int typeCode = DataTypeNames.GetTypeCode(pair.typeName);
                                object value = converter.ReadObject(pair.value, typeCode, 0);
                                Parameters2.Add(new TypedValue(pair.column, value));
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        ResultSet result = null;
                        try
                        {
                            result = ExecuteStatement(sql, Parameters2);
                            // Only positive counts are added, so a statement reporting a negative
                            // count does not lower the total.
                            if (result.RecordsAffected() > 0)
                            {
                                affected += result.RecordsAffected();
                            }
                        }
                        finally
                        {
                            if (result != null)
                            {
                                result.Close();
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < block.GetCount(); i++)
                        {
                            string sql = block.GetItem(i).Build();
                            ParsedStatement statement = ParsedStatement.ParseSingle(sql);
                            if (batch == null)
                            {
                                // The batch handler is made from the first batched statement's
                                // node and then kept for every later block.
                                batch = Database.CreateCommandHandler(statement.GetNode());
                            }
                            RecordList2<ParamPair> pairs = block.GetItem(i).parameters;
                            Parameters2.Clear();
                            ItemEnumerator<ParamPair> enumerator = pairs.CreateEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    ParamPair pair = enumerator.Current;
                                    int typeCode = DataTypeNames.GetTypeCode(pair.typeName);
                                    object value = converter.ReadObject(pair.value, typeCode, 0);
                                    Parameters2.Add(new TypedValue(pair.column, value));
                                }
                            }
                            finally
                            {
                                if (enumerator != null)
                                {
                                    ((IDisposable)enumerator).Dispose();
                                }
                            }
                            batch.AddBatch(null, statement, Parameters2);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing block does not stop the loop. Its message is recorded as "Sync[n]:
                    // message", with n the 1-based block number, and entries are separated by new
                    // lines.
                    if (errors.GetLength() > 0)
                    {
                        errors.Append(Environment.NewLine);
                    }
                    errors.Append("Sync[" + syncNumber + "]: " + StringUtil.GetMessage(ex));
                }
                if (batch != null)
                {
                    // Runs after every block once a batch exists. Each count is added only when
                    // GetError reports no error for its index; for example, counts 1 and 2 with an
                    // error at index 1 add 1 and record one message.
                    int[] counts = batch.ExecuteBatch();
                    if (counts != null)
                    {
                        for (int i = 0; i < counts.Length; i++)
                        {
                            Exception error = batch.GetError(i);
                            if (error == null)
                            {
                                affected += counts[i];
                            }
                            else
                            {
                                if (errors.GetLength() > 0)
                                {
                                    errors.Append(Environment.NewLine);
                                }
                                errors.Append("Sync[" + syncNumber + "]: " + StringUtil.GetMessage(error));
                            }
                        }
                    }
                }
                syncNumber++;
            }
            // All collected errors are thrown together after every block has been tried; otherwise
            // the result carries the summed count.
            if (errors.GetLength() > 0)
            {
                throw ErrorFactory5.Create("ExecutionException", "Updategrams error: {0}", new object[] { errors.ToString() });
            }
            return new QueryBuilder(Database, null).SetRecordsAffected(affected).Build();
        }

        private ResultSet ExecuteStatement(string sql, TypedValueList parameters)
        {
            DataStatement statement = new StatementFactory().CreateStatement(Database, 1, sql);
            ResultSet result = statement.Execute(parameters);
            return result;
        }

        private bool IsMultipleSyncsEnabled()
        {
            // A missing or empty option enables multiple syncs; any other value goes through
            // ToBool with false as its default.
            string value = Database.GetConnectionOption("enablemultiplesyncs");
            bool enabled = true;
            if (value != null && value.Length > 0)
            {
                enabled = StringUtil.ToBool(value, false);
            }
            return enabled;
        }

        public UpdategramStatement()
        {
        }
    }

    internal sealed class CacheSelectStatement : DataStatement
    {
        protected internal override void TrackStatement()
        {
        }

        protected internal override ResultSet WrapResult(ResultSet result)
        {
            return result;
        }

        protected internal override ResultSet BuildResult()
        {
            // Prepares a command for the whole query and its options, keeps it in PreparedCommand,
            // and runs it through the command factory with the current parameters and execution
            // mode.
            IStatementBuilder builder = GetCommandFactory();
            NamedItem item = new NamedItem(Query, Options, (string)null, (string)null);
            PreparedCommand = CreateCommand(builder, item);
            ResultSet result = GetCommandFactory().CreateTable(PreparedCommand, Parameters2, ExecutionMode2);
            return result;
        }

        public CacheSelectStatement()
        {
        }
    }

    internal sealed class CacheSelectAltStatement : DataStatement
    {
        protected internal override void TrackStatement()
        {
        }

        protected internal override ResultSet WrapResult(ResultSet result)
        {
            return result;
        }

        protected internal override ResultSet BuildResult()
        {
            // Follows the same steps as CacheSelectStatement.BuildResult.
            IStatementBuilder builder = GetCommandFactory();
            NamedItem item = new NamedItem(Query, Options, (string)null, (string)null);
            PreparedCommand = CreateCommand(builder, item);
            ResultSet result = GetCommandFactory().CreateTable(PreparedCommand, Parameters2, ExecutionMode2);
            return result;
        }

        public CacheSelectAltStatement()
        {
        }
    }

    internal sealed class ClearCacheStatement : DataStatement
    {
        protected internal override void TrackStatement()
        {
        }

        protected internal override ResultSet WrapResult(ResultSet result)
        {
            return result;
        }

        protected internal override ResultSet BuildResult()
        {
            ClearCacheNode node = Query.AsUpdate();
            string target = node.GetTarget();
            // An empty target clears nothing; either way, the result reports zero records.
            if (!StringUtil.IsNullOrEmpty(target))
            {
                ProgressTracker2.Clear(target, false);
            }
            return new QueryBuilder(Database, null).SetRecordsAffected(0).Build();
        }

        public ClearCacheStatement()
        {
        }
    }

    internal sealed class ResetCredentialsStatement : DataStatement
    {
        protected internal override ResultSet BuildResult()
        {
            ResetNode node = Query.AsCreate();
            // The session is cast to ConnectionContext without a check, so it must be one.
            IRecordTracker tracker = ((ConnectionContext)Session).BuildCompositeHandler();
            if (tracker != null)
            {
                // When a tracker exists, a start node signals OnStarted on it and an end node
                // signals OnCompleted.
                if (node.IsStart())
                {
                    tracker.OnStarted();
                }
                else if (node.IsEnd())
                {
                    tracker.OnCompleted();
                }
            }
            if (StringUtil.EqualsIgnoreCase(node.GetTarget(), "CREDENTIALS"))
            {
                // Walks the chain of builders through GetInner, so every OAuthTokenManager in the
                // chain has its token store synced.
                for (IStatementBuilder builder = GetCommandFactory(); builder != null; builder = builder.GetInner())
                {
                    if (builder is OAuthTokenManager)
                    {
                        try
                        {
                            ((OAuthTokenManager)builder).SyncTokenStore();
                            if (tracker is MetadataCache)
                            {
                                // A MetadataCache tracker gets an extra OnCompleted after each
                                // successful sync.
                                tracker.OnCompleted();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed sync is logged and not rethrown, so the statement still
                            // returns zero records.
                            Database.WriteLog(2, LogEntry.ExecOriginLog,
                                LocalizedMessages2.Format("Parameter: {0}", new object[] { "ResetOAuth failed. Error:" + StringUtil.GetMessage(ex) }),
                                new object[0]);
                        }
                    }
                }
            }
            return new QueryBuilder(Database, null).SetRecordsAffected(0).Build();
        }

        public ResetCredentialsStatement()
        {
        }
    }

    internal sealed class IgnoredQueryStatement : DataStatement
    {
        protected internal override ResultSet BuildResult()
        {
            IStatementBuilder builder = GetCommandFactory();
            // Only a builder that is an IDictionaryStore acts on the query, by switching its route
            // to the database named in the use statement.
            if (builder is IDictionaryStore)
            {
                try
                {
                    UseStatement use = Query.AsExpressionList();
                    if (use != null)
                    {
                        ((IDictionaryStore)builder).SwitchRoute(use.GetDatabase());
                    }
                }
                catch (NativeExecuteException ex)
                {
                    // A NativeExecuteException is logged with the query text and its message
                    // instead of being thrown.
                    Session.WriteLog(0, LogEntry.SqlMessageLog, "Query Ignored: \"{0}\". {1}",
                        new object[] { Query.GetText(), ExceptionFormatter.GetMessage(ex) });
                }
            }
            else
            {
                // Any other builder just logs the query as ignored.
                Session.WriteLog(0, LogEntry.SqlMessageLog, "Query Ignored: \"{0}\". ", new object[] { Query.GetText() });
            }
            return new QueryBuilder(Database, null).SetRecordsAffected(0).Build();
        }

        public IgnoredQueryStatement()
        {
        }
    }
}
