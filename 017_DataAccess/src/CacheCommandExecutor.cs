/*
 * Runs one parsed query against a provider, a local cache database, a temp database or an
 * in-memory store, choosing the target from the query's parts and from Context's settings.
 * ExecuteCommand is the entry point. It passes most queries to ExecuteQuery, which installs
 * per-query state on Context and calls Execute, where the first matching branch picks the target.
 * Parameters stored through SetParametersConvertingDates sit in one list that later steps read,
 * clear, refill or extend, so call order matters. RowsAffected is a one-slot array that the
 * branches write and ExecuteQuery reads back, and cache transactions opened here are kept in a
 * static map shared by every instance.
 */
using System;
using System.Linq;
using System.Data;

namespace DataAccess
{
    /// <summary>
    /// Each ExecuteQuery call overwrites CurrentQuery, useAlternateConnection and RowsAffected[0],
    /// so those values describe only the latest query run on this instance.
    /// </summary>
    internal class CacheCommandExecutor
    {
        /// <summary>
        /// Set by ExecuteQuery before Execute runs. ExecuteInMemoryDatabase replaces it with a copy
        /// re-parsed from the query's Iv() text.
        /// </summary>
        public ParsedQuery CurrentQuery;
        /// <summary>
        /// Starts as an empty list. SetParametersConvertingDates may replace it with the caller's
        /// list or with null. ExecuteSyncBlocks clears and refills it, and ParameterizeLiterals can
        /// append to it through Execute's values argument, because both refer to this same list.
        /// </summary>
        private ItemList<ParameterValue> parameters = new ItemList<ParameterValue>();
        public CommandBuilder Executor;
        /// <summary>
        /// Must be set before ExecuteCommand is called, since nearly every step reads it.
        /// </summary>
        public ProviderConnection Context = null;
        /// <summary>
        /// Any value other than 1 sends Execute into its batch branch. It also stops ExecuteQuery
        /// from swapping the result for a row count.
        /// </summary>
        public int BatchSize = 1;
        /// <summary>
        /// Passed to Execute as its behavior argument, so its bits are tested against
        /// CommandBehavior.SchemaOnly and converted by CommandFactory.j. It also goes to
        /// CacheQueryState and Context.ES.
        /// </summary>
        public int SessionId;
        /// <summary>
        /// A one-element array, so Execute and its helpers can write the count in place.
        /// ExecuteQuery resets slot 0 to -1 before each run and reads it afterwards.
        /// </summary>
        public int[] RowsAffected = { -1 };
        /// <summary>
        /// True when Context.arl was non-null at the start of the latest ExecuteQuery. Execute then
        /// routes row-returning and other statements through arl.
        /// </summary>
        private bool useAlternateConnection = false;
        /// <summary>
        /// Static, so every executor sees the same open transactions. Keys are upper-cased ids, so
        /// "tx1" and "TX1" name one entry. Adds and removes happen under a lock on the map.
        /// </summary>
        private static KeyedMap<string, CacheConnection> OpenTransactions = new KeyedMap<string, CacheConnection>();

        public CacheCommandExecutor ()
        {
        }

        /// <summary>
        /// Stores values, null included, after rewriting DateTime values as text for parameters
        /// whose are field starts with "date". A UTC value is moved to local time first. The text
        /// comes from DateTime.ToString, so it follows the current culture's default format. Items
        /// are changed in place, so the caller's ParameterValue objects hold the text afterwards.
        /// </summary>
        public void SetParametersConvertingDates (ItemList<ParameterValue> values)
        {
            if (values != null) {
                foreach (ParameterValue parameter in values) {
                    if (parameter.are.StartsWith("date") && parameter.t is DateTime) {
                        try {
                            DateTime date = (DateTime)parameter.t;
                            string text = "";
                            if (date.Kind == DateTimeKind.Utc) {
                                text = date.ToLocalTime().ToString();
                            } else {
                                text = date.ToString();
                            }
                            parameter.t = text;
                        } catch (Exception) {
                            // Any failure here becomes a ConversionException whose message names
                            // the parameter's b value.
                            throw new ConversionException("Error", "Failed parsing date value for parameter " + parameter.b);
                        }
                    }

                }
            }
            this.parameters = values;
        }
        public ItemList<ParameterValue> GetParameters ()
        {
            return this.parameters;
        }
        /// <summary>
        /// A query whose N() is non-null is rejected by throwing that exception, unless Si() or
        /// Gk() is true or the parse mode is Lenient. The first non-null part among Ia(), c() and
        /// Ir() then picks the handler, and the rest go to ExecuteQuery. A c() query gets an empty
        /// RowCountResult and runs nothing.
        /// </summary>
        public ResultSet ExecuteCommand (ParsedQuery query)
        {
            if (this.Context.Si() == false && this.Context.Gk() == false) {
                if (query.N() != null && query.I() != ParsedQuery.ParseMode.Lenient) {
                    throw query.N();
                }
            }
            ResultSet result;
            if (query.Ia() != null) {
                result = this.ExecuteSyncBlocks(query.Ia());
            } else {
                if (query.c() != null) {
                    result = new RowCountResult();
                } else {
                    if (query.Ir() != null) {
                        TableReplicator replicator = new TableReplicator(this.Context, query);
                        result = replicator.Replicate();
                    } else {
                        result = this.ExecuteQuery(query);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Prepares Context for one query, runs it through Execute, and post-processes the result.
        /// The result becomes a plain row count when the query returns no rows in single, non-batch
        /// mode.
        /// </summary>
        private ResultSet ExecuteQuery (ParsedQuery query)
        {
            this.Context.HD("Executing query: [" + query.r() + "].", 2);
            // Parameters are echoed only when Sk() is at least 2. For example, an unnamed value 5
            // and a parameter "@id" holding null give "0 = 5, @id = null", because unnamed entries
            // use their list index.
            if (this.parameters != null && this.parameters.q() > 0 && this.Context.Sk() >= 2) {
                ColumnListBuilder builder = new ColumnListBuilder();
                for (int index = 0; index < this.parameters.q(); index++) {
                    ParameterValue parameter = this.parameters.b(index);
                    if (index != 0) {
                        builder.CJ(", ");
                    }
                    builder.CJ(parameter.b == null ? index.ToString() : parameter.b);
                    builder.CJ(" = ");
                    builder.CJ((parameter.t == null ? (object) "null" : (object) parameter.t));
                }
                this.Context.HD("Parameters: [" + builder.ToString() + "].", 2);
            }
            // Computed before Context.pp may hand back a different query, so it reflects the query
            // as received.
            bool isCacheStatement = query.Z() != null && (query.Z().X is SqlParser || query.Z().X is ProcedureQuery);
            query = this.Context.pp(query);
            ResultSet result = null;
            try {
                this.ValidateQuery(query);
                // Read once per query, so a later change to arl affects only the next
                // ExecuteQuery.
                this.useAlternateConnection = this.Context.arl != null;
                this.CurrentQuery = query;
                this.Executor.K(this.CurrentQuery);
                this.RowsAffected[0] = -1;
                // All three states are rebuilt from the current query and parameters for every
                // query. StoreQueryRows and ExecuteTransactionCommand swap asb temporarily and
                // restore the saved one.
                this.Context.asb = new CacheQueryState(this.SessionId, this.CurrentQuery, this.parameters, this.Context);
                this.Context.asc = new CacheDetailState(this.CurrentQuery, this.parameters);
                this.Context.asd = new CacheIndexState(this.CurrentQuery, this.parameters);
                // ps is skipped when the target table name holds "#TEMP" past its first character,
                // case-insensitively, or when neither Executor.r() nor Executor.A() is true. For
                // example, "Orders#Temp", the name ExecuteSyncBlocks gives its bulk tables, has
                // the marker at index 6 and is skipped.
                if (!(query.axj != null && query.axj.awt.ToUpper().IndexOf("#TEMP") > 0 || !this.Executor.r() && !this.Executor.A())) {
                    this.Context.ps(this.CurrentQuery);
                }
                result = this.Execute(this.SessionId, this.RowsAffected);
                // The result is replaced only when ReturnsRows is false, BatchSize is 1, IN() is
                // null, Si() is false and arl is null. Bv() is called on the old result before the
                // RowCountResult carrying RowsAffected[0] takes its place.
                if (!(ReturnsRows(this.CurrentQuery, this.Context) || this.BatchSize != 1 || this.CurrentQuery.IN() != null || this.Context.Si() || this.Context.arl != null)) {
                    result.Bv();
                    result = new RowCountResult(this.RowsAffected[0]);
                }
                this.Context.pd(result);
            } catch (Exception ex) {
                this.Context.HD("Error: " + StringHelper2.Iv(ex), 0);
                throw ex;
            }
            // Cache statements get a count message from RowsAffected. Otherwise, when IsOffline is
            // true, the session id and result.BX() go to Context.ES.
            if (isCacheStatement) {
                this.Context.HD("Cache: " + this.RowsAffected[0] + " rows inserted or updated.", 1);
            } else if (this.IsOffline()) {
                this.Context.ES(this.SessionId, result.BX());
            }
            return result;
        }
        /// <summary>
        /// Runs every block that SyncBlockParser finds, one statement at a time, through
        /// ExecuteQuery. A failing block does not stop the rest: its message is kept, and all
        /// messages are thrown together at the end. When nothing fails, the summed count comes back
        /// in a RowCountResult.
        /// </summary>
        private ResultSet ExecuteSyncBlocks (SyncCommand command)
        {
            SyncBlockParser parser = new SyncBlockParser(command.A());
            ColumnListBuilder errors = new ColumnListBuilder();
            int syncNumber = 1;
            SyncBlock[] blocks = parser.q();
            // More than one block is allowed only when Context.Sp() is true, and the check runs
            // before any block executes.
            if (blocks.Length > 1 && this.Context.Sp() == false) {
                throw LocalizedExceptions.b("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.");
            }
            int total = 0;
            foreach (SyncBlock block in blocks) {
                string tempTable = "";
                try {
                    // A block with more than one operation is bulk. It needs the IsBulkModeSupport
                    // option and a true I() before any statement runs.
                    if (block.L() > 1 && OperationRegistry.DefaultOptions.N("IsBulkModeSupport") == false) {
                        throw LocalizedExceptions.b("ExecutionException", "Bulk operations are not supported.");
                    }
                    if (block.L() > 1 && block.I() == false) {
                        throw LocalizedExceptions.b("ExecutionException", "Mixing bulk operation types is not supported.");
                    }
                    bool isBulk = block.L() > 1;
                    for (int index = 0; index < block.L(); index++) {
                        string sql = block.V(index).f(isBulk);
                        KeyedMap<string, string> values = block.V(index).w;
                        if (isBulk == true) {
                            // Every bulk operation writes the same name, so tempTable ends as the
                            // table of the last operation plus "#Temp". The finally below drops
                            // that table.
                            tempTable = block.V(index).L + "#Temp";
                        }
                        KeyEnumerator keys = values.p();
                        // The shared parameters list is cleared and refilled from each operation's
                        // w map, because ExecuteQuery takes its parameters from that field.
                        this.parameters.Clear();
                        while (keys.vO()) {
                            string key = (string)keys.vn();
                            this.parameters.Add(new ParameterValue(key, values.p(key)));
                        }
                        ResultSet result = this.ExecuteQuery(ParsedQuery.f(sql));
                        if (isBulk == false && result.BF() > 0) {
                            total += result.BF();
                        }
                    }
                    // After the bulk operations, the statement from the first operation's N()
                    // runs, and only its count enters the total.
                    if (block.L() > 1) {
                        string sql = block.V(0).N();
                        ResultSet result = this.ExecuteQuery(ParsedQuery.f(sql));
                        if (result.BF() > 0) {
                            total += result.BF();
                        }
                    }
                } catch (Exception ex) {
                    // Messages are joined by new lines and numbered by block. For example, a
                    // failure in the third block adds "Sync[3]: " followed by the error text.
                    if (errors.m() > 0) {
                        errors.CJ(Environment.NewLine);
                    }
                    errors.CJ("Sync[" + syncNumber + "]: " + StringHelper2.Iv(ex));
                } finally {
                    try {
                        // The drop runs after success and after failure alike, and a failing drop
                        // is ignored, so it never replaces the block's own error.
                        if (StringHelper2.wU(tempTable) == false) {
                            this.ExecuteQuery(ParsedQuery.f("DROP TABLE " + tempTable));
                        }
                    } catch (Exception) {
                    }
                }
                syncNumber++;
            }
            if (errors.m() > 0) {
                throw LocalizedExceptions.b("ExecutionException", "Updategrams error: {0}", errors.ToString());
            }
            // The total holds each single-operation block's count and, for a bulk block, only the
            // count of its apply step.
            var output = new RowCountResult(total);
            return output;
        }
        /// <summary>
        /// Throws error 402 for a query with JoinRef entries when the IsJoinSupport option is off.
        /// When y(), g(), q() or U() is non-null, it also refuses tables whose schema marks them as
        /// get-only.
        /// </summary>
        private void ValidateQuery (ParsedQuery query)
        {
            if (query.f() != null && query.f().aww.q() > 0 && OperationRegistry.DefaultOptions.N("IsJoinSupport") == false) {
                throw ErrorTranslator.L(402);
            }
            if (query.y() != null || query.g() != null || query.q() != null || query.U() != null) {
                string methods = "";
                try {
                    string table = query.axj.awt;
                    // The schema is looked up as the target table name plus ".rsd". For table
                    // "Accounts" that is "Accounts.rsd", checked under Context.r() or through
                    // SN().PB.
                    string schemaFile = table + ".rsd";
                    string schemaPath = StringHelper2.b(this.Context.r(), schemaFile);
                    if (StringHelper2.q(schemaPath) || this.Context.SN().PB(schemaFile)) {
                        ColumnDefinition info = this.Context.A(schemaFile, true).b(0);
                        methods = info.CB("info:methods");
                    }
                } catch (Exception) {
                }
                // Only an "info:methods" value equal to "get", ignoring case, is refused. A list
                // such as "get,post" passes.
                if (methods != null && methods.Length > 0 && "get".Equals(methods.ToLower())) {
                    throw LocalizedExceptions.b("ExecutionException", "Views cannot be updated.");
                }
            }
        }
        /// <summary>
        /// When L is true, the static ProviderConnection.ary is cleared and Context gets a new
        /// CacheIndexRegistry. Otherwise a positive b is passed to CacheInvalidator.W, and zero or
        /// negative values do nothing.
        /// </summary>
        private void FlushCache (CacheFlushRequest request)
        {
            if (request.L == true) {
                ProviderConnection.ary.Clear();
                this.Context.arz = new CacheIndexRegistry();
            } else if (request.b > 0) {
                CacheInvalidator.W(request.b);
            }
        }
        /// <summary>
        /// Picks the target for CurrentQuery, and the first matching branch wins, so reordering the
        /// checks changes where queries run. affected is RowsAffected from ExecuteQuery. It starts
        /// at 0 here, and branches that count write into slot 0.
        /// </summary>
        private ResultSet Execute (int behavior, int[] affected)
        {
            affected[0] = 0;
            ItemList<ParameterValue> values = this.parameters;
            // Single, non-batch mode tests special query parts first, then offline or alternate
            // routing, then cache and temp tables, then cache requests. Anything left goes to the
            // provider.
            if (this.BatchSize == 1 && this.CurrentQuery.IN() == null) {
                if (this.CurrentQuery.IP() != null) {
                    return this.ExecuteMetadataQuery();
                } else if (this.CurrentQuery.Ic() != null) {
                    return this.ExecuteCacheReader(behavior, values, affected);
                } else if (this.CurrentQuery.Id() != null) {
                    if (this.IsOffline()) {
                        return new RowCountResult();
                    } else {
                        return this.RefreshCache();
                    }
                } else if (this.CurrentQuery.IW() != null) {
                    this.FlushCache(this.CurrentQuery.IW());
                    affected[0] = 0;
                    return new RowCountResult();
                } else if (IsSystemQuery(this.Context, this.CurrentQuery)) {
                    return this.ExecuteSystemTableQuery();
                } else if (this.IsOffline() || this.useAlternateConnection) {
                    CacheConnection connection = this.Context.ari;
                    if (this.useAlternateConnection) {
                        connection = this.Context.arl;
                    }
                    connection.e();
                    string sql = this.CurrentQuery.r();
                    ParsedQuery parsed = null;
                    // When GV() is true, the text is re-parsed and rewritten by the connection's
                    // W. If either step throws, the original text is used and parsed stays null.
                    if (this.Context.GV()) {
                        try {
                            parsed = ParsedQuery.x(sql, true);
                            sql = connection.W(parsed);
                        } catch (Exception) {
                        }
                    }
                    // The original text, not the rewritten one, decides between a reader and a
                    // count. A reader adds KeyInfo to the converted behavior.
                    if (ParsedQuery.q(this.CurrentQuery.r())) {
                        CommandBehavior commandBehavior = CommandFactory.j(behavior) | CommandBehavior.KeyInfo;
                        IDataReader reader = connection.I(sql, commandBehavior, values);
                        // Only arl with a successful re-parse gets the extra object from arl.K in
                        // the ReaderResult.
                        if (this.useAlternateConnection && parsed != null) {
                            return new ReaderResult(connection, reader, this.Context.arl.K(parsed, reader, values));
                        } else {
                            return new ReaderResult(connection, reader);
                        }
                    } else {
                        affected[0] = connection.r(sql, values);
                        return new RowCountResult(affected[0]);
                    }
                } else if (this.IsCacheTable(this.CurrentQuery)) {
                    return this.ExecuteOnCache(this.CurrentQuery, behavior, values, affected);
                } else if (this.IsTempTable(this.CurrentQuery)) {
                    return this.ExecuteOnTempDatabase(this.CurrentQuery, behavior, values, affected);
                } else if (this.CurrentQuery.Z() != null) {
                    return this.ExecuteCacheRequest(this.CurrentQuery, values, affected);
                } else {
                    ResultSet result = null;
                    CacheLookup lookup = this.Context.C;
                    bool lookupAttempted = false;
                    // The lookup is tried only when C exists, Si() is false, the SchemaOnly bit is
                    // clear, and the query has an f() part with no JoinRef entries.
                    if (lookup != null && !this.Context.Si() && (behavior & (int)CommandBehavior.SchemaOnly) == 0 && (this.CurrentQuery.f() != null && this.CurrentQuery.f().aww.q() <= 0)) {
                        try {
                            result = lookup.I(this);
                        } catch (Exception ex) {
                            // A failing lookup is reported to Context.HD and treated as a miss, so
                            // the provider still answers.
                            this.Context.HD("Cache failed: " + StringHelper2.Iv(ex), 0);
                            result = null;
                        }
                        lookupAttempted = true;
                    }
                    if (result == null) {
                        CacheQueryState state = this.Context.asb;
                        // On a miss after a lookup attempt, h() is called on the current asb
                        // before the provider runs.
                        if (lookupAttempted == true && state != null) {
                            state.h();
                        }
                        result = this.ExecuteWithProvider(behavior, values, affected);
                    }
                    // AutoCache wraps the result first and AutoIndex wraps that, so both see the
                    // rows. The AutoIndex value is compared to "true" ignoring case.
                    if (this.IsAutoCacheEnabled() == true) {
                        result = this.AttachAutoCache(this.Context.ari, result);
                    }
                    if (this.Context.b("AutoIndex") != null && this.Context.b("AutoIndex").ToLower().Equals("true")) {
                        result = this.AttachAutoIndex(result);
                    }
                    return result;
                }
            } else {
                // In batch mode, or when IN() is set, rows come from arl when it exists. Otherwise
                // an offline Context raises error 450 and an online one uses the provider.
                bool hasAlternateConnection = this.Context.arl != null;
                if (hasAlternateConnection == true) {
                    CommandBehavior commandBehavior = CommandFactory.j(behavior) | CommandBehavior.KeyInfo;
                    IDataReader reader = this.Context.arl.V(this.CurrentQuery.r(), commandBehavior, values);
                    return new ReaderResult((CacheConnection)this.Context.arl, reader);
                } else {
                    if (this.IsOffline()) {
                        throw ErrorTranslator.L(450);
                    }
                    return this.ExecuteWithProvider(behavior, values, affected);
                }
            }
        }
        /// <summary>
        /// The provider's Executor.m answers unless RequiresInMemoryProcessing asks for the local
        /// SQLite path.
        /// </summary>
        private ResultSet ExecuteWithProvider (int behavior, ItemList<ParameterValue> values, int[] affected)
        {
            if (this.RequiresInMemoryProcessing() == false) {
                return this.Executor.m(behavior, values, affected);
            } else {
                return this.ExecuteInMemoryDatabase(behavior, values, affected);
            }
        }
        /// <summary>
        /// Copies every table the SELECT needs into a SQLite database, then runs the query there
        /// and returns the rows as a CachedResult together with the schemas collected on the way.
        /// </summary>
        private ResultSet ExecuteInMemoryDatabase (int behavior, ItemList<ParameterValue> values, int[] affected)
        {
            CacheConnection connection = null;
            CachedResult result;
            try {
                SqlParser select = this.CurrentQuery.f();
                KeyedMap<string, ItemList<ColumnDefinition>> schemas = new KeyedMap<string, ItemList<ColumnDefinition>>();
                string location = this.Context.XS();
                // An empty or missing XS() location means the database lives in memory only, as
                // ":memory:".
                if (location == null || location.Length <= 0) {
                    location = ":memory:";
                }
                connection = new CacheConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
                connection.ayq = this.Context;
                connection.e();
                // Tables must be copied before the query is re-parsed, because copying renames the
                // table references to their cache names.
                this.CopyTablesToDatabase(connection, select, schemas);
                string sql = null;
                try {
                    // If re-parsing or name resolution throws, the raw Iv() text is run as it
                    // stands.
                    this.CurrentQuery = ParsedQuery.f(this.CurrentQuery.Iv());
                    sql = QueryNameResolver.axu.f(this.CurrentQuery, true);
                } catch (Exception) {
                    sql = this.CurrentQuery.Iv();
                }
                ItemList<ColumnDefinition> rows = new ItemList<ColumnDefinition>();
                // A behavior of 2, the value of CommandBehavior.SchemaOnly, reads no rows and
                // leaves the row list empty.
                if (behavior != 2) {
                    IDataReader reader = connection.I(sql, CommandFactory.j(behavior), values);
                    rows = CacheTableHelper.A(reader, this.Context);
                }
                result = new CachedResult(rows, schemas, this.CurrentQuery.f(), this.Context, true);
            } finally {
                // h() runs in finally, so the connection gets it whether the copy or the query
                // failed or not.
                if (connection != null) {
                    connection.h();
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true only when Xl() is on and the query has an f() part. The query then needs
        /// local processing in either of two cases. The first is when CanProcessQuery is off and
        /// the query has awu, C or JoinRef entries. The second is when it has awv entries, or an
        /// aggregate column whose function name is not in OperationRegistry.ExtraArguments.
        /// </summary>
        private bool RequiresInMemoryProcessing ()
        {
            bool required = false;
            if (this.Context.Xl() == false) {
                return false;
            } else if (this.CurrentQuery.f() == null) {
                return false;
            } else {
                bool canProcess = OperationRegistry.DefaultOptions.W("CanProcessQuery", true);
                SqlParser select = this.CurrentQuery.f();
                if (!(canProcess || (select.awu == null && select.C.q() <= 0 && select.aww.q() <= 0))) {
                    return true;
                } else {
                    // A null ExtraArguments counts as empty, so every aggregate then forces local
                    // processing.
                    string[] names = OperationRegistry.ExtraArguments;
                    if (names == null) {
                        names = new string[0];
                    }
                    required = this.CurrentQuery.f().awv.q() > 0;
                    if (!required) {
                        ItemEnumerator<ResultColumn> columns = this.CurrentQuery.f().P.d();
                        try {
                            while (columns.MoveNext()) {
                                ResultColumn column = columns.Current;
                                // For example, with "count" listed, a COUNT column matches
                                // ignoring case and does not force local processing, while SUM
                                // still does.
                                if (this.IsAggregate(column) && !this.MatchesAnyName(column, names)) {
                                    required = true;
                                    break;
                                }
                            }
                        } finally {
                            if (columns != null) {
                                ((IDisposable)columns).Dispose();
                            }
                        }
                    }
                    return required;
                }
            }
        }
        /// <summary>
        /// Compares names with ToUpper on both sides. An empty names array returns false.
        /// </summary>
        private bool MatchesAnyName (ResultColumn column, string[] names)
        {
            foreach (string name in names) {
                if (column.J.ToUpper().Equals(name.ToUpper())) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only AggregateColumn items named SUM, AVG, MIN, MAX, COUNT or TOTAL, in any case, count
        /// as aggregates.
        /// </summary>
        private bool IsAggregate (ResultColumn column)
        {
            if (column is AggregateColumn) {
                string function = ((AggregateColumn)column).J.ToUpper();
                return function.Equals("SUM") || function.Equals("AVG") || function.Equals("MIN") || function.Equals("MAX") || function.Equals("COUNT") || function.Equals("TOTAL");
            } else {
                return false;
            }
        }
        /// <summary>
        /// Loads the main table and each joined table into the given connection with "CACHE ...
        /// WITH TRUNCATE SELECT *" statements. It then points the query's table references at the
        /// cache names, and records each source schema under the lowercased cache name.
        /// </summary>
        private void CopyTablesToDatabase (CacheConnection connection, TableRef table, KeyedMap<string, ItemList<ColumnDefinition>> schemas)
        {
            ColumnListBuilder sql = new ColumnListBuilder();
            ProviderConnection context = this.Context;
            try {
                ItemList<ParameterValue> joinParameters = new ItemList<ParameterValue>();
                string cacheTable = this.GetCacheTableName(table.awt);
                schemas.I(cacheTable.ToLower(), context.pT(table.awt));
                sql.CJ("CACHE [").CJ(cacheTable).CJ("] WITH TRUNCATE SELECT * FROM [").CJ(table.awt).CJ("] ");
                // The WHERE clause is pushed into the copy only when there are no joins. With
                // joins, the full table is copied and the filter stays in the query.
                if (table.aww.q() <= 0 && table.awu != null) {
                    sql.CJ(" WHERE ");
                    table.awu.QC(sql, QueryNameResolver.axu.I());
                }
                // The main copy uses the stored parameters, since its WHERE clause may refer to
                // them. Joined tables use an empty list, because their copy has no filter.
                this.ExecuteTransactionCommand(connection, ParsedQuery.f(sql.ToString()), this.parameters, new int[1], false);
                // Renaming happens right after each copy succeeds, so a failure partway leaves
                // earlier references renamed.
                table.awt = cacheTable;
                if (table.aww.q() > 0) {
                    ItemEnumerator<JoinRef> joins = table.aww.d();
                    try {
                        while (joins.MoveNext()) {
                            JoinRef join = joins.Current;
                            cacheTable = this.GetCacheTableName(join.M);
                            schemas.I(cacheTable.ToLower(), context.pT(join.M));
                            sql.p(0);
                            sql.CJ("CACHE [").CJ(cacheTable).CJ("] WITH TRUNCATE SELECT * FROM [").CJ(join.M).CJ("]");
                            this.ExecuteTransactionCommand(connection, ParsedQuery.f(sql.ToString()), joinParameters, new int[1], false);
                            join.M = cacheTable;
                        }
                    } finally {
                        if (joins != null) {
                            ((IDisposable)joins).Dispose();
                        }
                    }
                }
            } catch (Exception ex) {
                throw LocalizedExceptions.b("ExecutionException", "Unable to load the requested data. Detail: {0}", StringHelper2.Iv(ex));
            }
        }
        /// <summary>
        /// When IndexLocation is set and the query has an f() part, wraps the result in a
        /// CallbackQueryResult. The wrapper passes each row to index.x and the final success flag
        /// to index.q. Without the setting, or without a SELECT, the result is returned unchanged.
        /// </summary>
        private ResultSet AttachAutoIndex (ResultSet result)
        {
            IndexStore index = null;
            if (StringHelper2.wU(this.Context.b("IndexLocation")) == false) {
                index = new IndexStore(this.Context.b("IndexLocation"), this.Context.b("Location"));
            }
            SqlParser select = this.CurrentQuery.f();
            if (!(index == null | select == null)) {
                bool cacheable = false;
                string tableName = CacheTableHelper.h(select.awt);
                CacheRowSink sink = new CacheRowSink(this.CurrentQuery, this.Context);
                cacheable = CacheTableHelper.s(sink);
                bool cachePartial = BoolConverter.U(this.Context.b("cachepartial"));
                // Indexing goes ahead only when CacheTableHelper.s accepts the sink or
                // cachepartial is true. Otherwise the result passes through unchanged.
                if (cacheable || cachePartial) {
                    index.K(tableName, sink);
                    try {
                        result = new CallbackQueryResult(result, (CacheRow row) => {
                            index.x(row, this.Context);
                        }, (bool success) => {
                            index.q(success);
                        });
                    } catch (Exception) {
                        index.q(false);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Wraps the result so each row goes to connection.g while the caller reads it, and the
        /// final outcome goes to both HR and T. The table's setup calls, HB, the optional A and d,
        /// run before wrapping.
        /// </summary>
        internal ResultSet AttachAutoCache (CacheConnection connection, ResultSet result)
        {
            SqlParser select = this.CurrentQuery.f();
            if (connection != null && select != null) {
                bool cacheable = false;
                string tableName = CacheTableHelper.h(select.awt);
                CacheRowSink sink = new CacheRowSink(this.CurrentQuery, this.Context);
                cacheable = CacheTableHelper.s(sink);
                bool cachePartial = BoolConverter.U(this.Context.b("cachepartial"));
                // All four options come from the connection's A() policy, unlike
                // ExecuteTransactionCommand, where request flags can also switch them on.
                bool truncate = connection.A().p();
                bool dropExisting = connection.A().m();
                bool autoCommit = connection.A().L();
                bool alterSchema = connection.A().b();
                if (cacheable || cachePartial) {
                    this.Context.HB(tableName, sink, truncate);
                    if (dropExisting) {
                        connection.A(tableName);
                    }
                    connection.d(tableName, sink, alterSchema, autoCommit, this.Context);
                    try {
                        // If building the wrapper throws, HR and T receive false and the unwrapped
                        // result is returned.
                        result = new CallbackQueryResult(result, connection.g, (bool success) => {
                            this.Context.HR(tableName, success);
                            connection.T(success);
                        });
                    } catch (Exception) {
                        this.Context.HR(tableName, false);
                        connection.T(false);
                    }
                } else {
                    // A projection without cachepartial fails with error 500 instead of caching
                    // part of the columns.
                    throw ErrorTranslator.V(500, LocalizedExceptions.T("The AutoCache property can only be used for queries that cache all columns (not a projection). To cache partially, set CachePartial=True in addition to AutoCache."));
                }
            }
            return result;
        }
        private bool IsAutoCacheEnabled ()
        {
            // Execute, RefreshCache and ExecuteCacheReader all base their choices on this GZ()
            // value.
            bool enabled = this.Context.GZ();
            return enabled;
        }
        /// <summary>
        /// Needs a configured ari connection, and anything other than a CacheRequest yields an
        /// empty count. A null X is accepted only when m() or e() is true. A null X or a SqlParser
        /// goes to ExecuteTransactionCommand, and a ProcedureQuery goes to StoreQueryRows, both
        /// with notify set.
        /// </summary>
        private ResultSet ExecuteCacheRequest (ParsedQuery query, ItemList<ParameterValue> values, int[] affected)
        {
            CacheConnection connection = this.Context.ari;
            if (connection == null) {
                throw LocalizedExceptions.b("ExecutionException", "Cannot execute command: Cache has not been configured.");
            }
            if ((query.axj is CacheRequest) == false) {
                return new RowCountResult();
            }
            CacheRequest request = (CacheRequest)query.axj;
            if (request.X == null) {
                if (!request.m() && !request.e()) {
                    throw LocalizedExceptions.b("ExecutionException", "Invalid query [{0}].", query.r());
                }
            }
            if (request.X == null || request.X is SqlParser) {
                return this.ExecuteTransactionCommand(connection, query, values, affected, true);
            } else if (request.X is ProcedureQuery) {
                return this.StoreQueryRows(connection, query, values, affected, true);
            } else {
                throw LocalizedExceptions.b("ExecutionException", "Unsupported cache query: {0}", request.X.q());
            }
        }
        /// <summary>
        /// Runs the request's X through the provider and writes each returned row into the cache
        /// table named by awt. The count of rows for which connection.r() is positive is reported
        /// through affected[0], while the returned RowCountResult itself is empty.
        /// </summary>
        public ResultSet StoreQueryRows (CacheConnection connection, ParsedQuery query, ItemList<ParameterValue> values, int[] affected, bool notify)
        {
            affected[0] = 0;
            CacheRequest request = (CacheRequest)query.axj;
            ParsedQuery sourceQuery = ParsedQuery.r(request.X);
            string tableName = request.awt;
            this.Executor.K(sourceQuery);
            // The caller's asb is saved and restored in finally, so the temporary state for the
            // source query never outlives this call.
            CacheQueryState previousState = this.Context.asb;
            int behavior = 0;
            this.Context.asb = new CacheQueryState(behavior, sourceQuery, values, this.Context);
            ResultSet rows = null;
            try {
                rows = this.Executor.m(behavior, values, affected);
                // When connection.f reports no such table, this returns early with nothing
                // written, but the finally still restores asb and disposes the rows.
                if (!connection.f(tableName)) {
                    return new RowCountResult();
                }
                CacheRowSink sink = new CacheRowSink(sourceQuery, this.Context);
                // A request flag or the connection's policy can each switch on schema changes and
                // auto-commit.
                bool alterSchema = request.M || connection.A().b();
                bool autoCommit = request.h || connection.A().L();
                connection.d(tableName, sink, alterSchema, autoCommit, notify ? this.Context : null);
                if (notify) {
                    this.Context.HB(tableName, sink, false);
                }
                int count = 0;
                while (rows.BP()) {
                    connection.V((CacheRow)rows);
                    if (connection.r() > 0) {
                        count++;
                    }
                }
                connection.T(true);
                if (notify) {
                    this.Context.HR(tableName, true);
                }
                affected[0] = count;
            } catch (Exception ex) {
                connection.T(false);
                if (notify) {
                    this.Context.HR(tableName, false);
                }
                throw ex;
            } finally {
                this.Context.asb = previousState;
                if (rows != null) {
                    rows.Bv();
                }
            }
            return new RowCountResult();
        }
        /// <summary>
        /// Handles transaction control by id and otherwise fills a cache table from X's rows.
        /// Requests with an id run on the connection registered in OpenTransactions, not on the one
        /// passed in. Counts go to affected[0], and the returned RowCountResult is empty.
        /// </summary>
        public ResultSet ExecuteTransactionCommand (CacheConnection connection, ParsedQuery query, ItemList<ParameterValue> values, int[] affected, bool notify)
        {
            affected[0] = 0;
            CacheRequest request = (CacheRequest)query.axj;
            // Requests with c, t or r set must carry a non-empty id in G.
            if ((request.c || request.t || request.r) && (request.G == null || request.G.Length <= 0)) {
                throw LocalizedExceptions.b("ExecutionException", "Transaction Id was missing.");
            }
            if (request.G != null && request.G.Length > 0) {
                // With c set, a fresh connection from Context.XM() is registered under the
                // upper-cased id. The duplicate check and the add share one lock, so two requests
                // with the same id cannot both register.
                if (request.c) {
                    CacheConnection transaction;
                    lock (OpenTransactions) {
                        if (OpenTransactions.ContainsKey(request.G.ToUpper())) {
                            throw LocalizedExceptions.b("ExecutionException", "Transaction [{0}] is already open.", request.G);
                        }
                        transaction = this.Context.XM();
                        OpenTransactions.I(request.G.ToUpper(), transaction);
                    }
                    transaction.p = true;
                    transaction.e();
                    transaction.V().s(false);
                    return new RowCountResult();
                }
                // Any other request with an id needs an already registered entry. An unknown id
                // throws before any statement runs.
                connection = OpenTransactions.p(request.G.ToUpper());
                if (connection == null) {
                    throw LocalizedExceptions.b("ExecutionException", "The transaction [{0}] does not exist.", request.G);
                }
                // With t or r set, V().y() or V().N() runs, then h(), and the id is removed, so it
                // can be opened again.
                if (request.t) {
                    connection.V().y();
                    connection.h();
                    lock (OpenTransactions) {
                        OpenTransactions.N(request.G.ToUpper());
                    }
                    return new RowCountResult();
                }
                if (request.r) {
                    connection.V().N();
                    connection.h();
                    lock (OpenTransactions) {
                        OpenTransactions.N(request.G.ToUpper());
                    }
                    return new RowCountResult();
                }
            }
            // A non-empty H is passed with the current name to connection.y, and awt then takes H,
            // so the rest of this method works on the new name.
            if (request.H != null && request.H.Length > 0) {
                connection.y(request.awt, request.H);
                request.awt = request.H;
            }
            if (request.X == null) {
                return new RowCountResult();
            } else {
                ParsedQuery sourceQuery = ParsedQuery.K(request.X, this.Context.p());
                string tableName = request.awt;
                this.Executor.K(sourceQuery);
                CacheQueryState previousState = this.Context.asb;
                int behavior = 0;
                // With l set, behavior becomes 2, CommandBehavior.SchemaOnly, so the provider is
                // asked for schema only.
                if (request.l == true) {
                    behavior = 2;
                }
                this.Context.asb = new CacheQueryState(behavior, sourceQuery, values, this.Context);
                ResultSet rows = this.Executor.m(behavior, values, affected);
                CacheRowSink sink = new CacheRowSink(sourceQuery, this.Context);
                CachePolicy policy = connection.A();
                // Each option is on when either the request flag or the connection's policy sets
                // it.
                bool truncate = request.i || policy.p();
                bool dropExisting = request.f || policy.m();
                bool autoCommit = request.h || policy.L();
                bool alterSchema = request.M || policy.b();
                bool continueOnError = request.k || policy.r();
                bool failed = false;
                int count = 0;
                try {
                    if (notify) {
                        this.Context.HB(tableName, sink, truncate);
                    }
                    if (dropExisting) {
                        connection.A(tableName);
                    }
                    connection.d(tableName, sink, alterSchema, autoCommit, notify ? this.Context : null);
                    // With truncate, U() runs once before any row, and rows are written through b
                    // instead of g.
                    if (truncate) {
                        connection.U();
                    }
                    ColumnListBuilder errors = new ColumnListBuilder();
                    while (rows.BP()) {
                        try {
                            if (truncate) {
                                connection.b((CacheRow)rows);
                            } else {
                                connection.g((CacheRow)rows);
                            }
                        } catch (Exception rowError) {
                            // With continueOnError, row failures are collected with 1-based
                            // numbers, for example "Failed to cache row [3]" for the third row,
                            // and thrown together after the loop. count grows for failed rows too.
                            if (continueOnError) {
                                errors.CJ("Failed to cache row [").CJ((object)(count + 1)).CJ("] ").CJ(StringHelper2.Iv(rowError)).CJ(Environment.NewLine);
                            } else {
                                throw rowError;
                            }
                        }
                        count++;
                    }
                    if (errors.m() > 0) {
                        throw new Exception(errors.ToString());
                    }
                    failed = false;
                    affected[0] = count;
                } catch (Exception ex) {
                    Exception error = ex;
                    // With h set and at least one row processed, the message gains " Cache update
                    // affected: N." so the caller learns how many rows were handled before the
                    // failure.
                    if (count > 0 && request.h) {
                        error = new Exception(StringHelper2.Iv(ex)+" Cache update affected: "+count+".");
                    }
                    this.Context.HD("Cache failed: "+StringHelper2.Iv(error),0);
                    failed = true;
                    throw error;
                } finally {
                    // HR and T both receive the actual outcome.
                    if (notify) {
                        this.Context.HR(tableName, !failed);
                    }
                    connection.T(!failed);
                    this.Context.asb = previousState;
                    rows.Bv();
                }
                return new RowCountResult();
            }
        }
        /// <summary>
        /// False when the query has no axj target. Otherwise CacheTableHelper.q decides from the
        /// target name.
        /// </summary>
        private bool IsCacheTable (ParsedQuery query)
        {
            if (query.axj == null) {
                return false;
            } else {
                string tableName = query.axj.awt;
                return CacheTableHelper.q(tableName);
            }
        }
        /// <summary>
        /// Same shape as IsCacheTable, but CacheTableHelper.x decides.
        /// </summary>
        private bool IsTempTable (ParsedQuery query)
        {
            if (query.axj == null) {
                return false;
            } else {
                string tableName = query.axj.awt;
                return CacheTableHelper.x(tableName);
            }
        }
        /// <summary>
        /// Requires ari and runs with isTempDatabase false, so the missing-table handling in
        /// ExecuteOnConnection is skipped.
        /// </summary>
        private ResultSet ExecuteOnCache (ParsedQuery query, int behavior, ItemList<ParameterValue> values, int[] affected)
        {
            var connection = this.Context.ari;
            if (connection==null) {
                throw LocalizedExceptions.b("ExecutionException", "Cannot execute command: Cache has not been configured.");
            }
            var result = ExecuteOnConnection(connection, query, behavior, values, affected, false);
            return result;
        }
        /// <summary>
        /// The MemoryTempDB option, off by default, picks Context.u instead of a connection.
        /// Without it, ark is used, or Context.Gr() when ark is null.
        /// </summary>
        private ResultSet ExecuteOnTempDatabase (ParsedQuery query, int behavior, ItemList<ParameterValue> values, int[] affected)
        {
            bool useMemoryStore = OperationRegistry.DefaultOptions.W("MemoryTempDB", false);
            if (useMemoryStore == false) {
                CacheConnection connection = this.Context.ark;
                if (connection == null) {
                    connection = this.Context.Gr();
                }
                ResultSet result = this.ExecuteOnConnection(connection, query, behavior, values, affected, true);
                return result;
            } else {
                MemoryCacheStore store = this.Context.u;
                ResultSet result = this.ExecuteOnMemoryStore(store, query, behavior, values, affected);
                return result;
            }
        }
        /// <summary>
        /// Renames the target to its cache name in the query object itself, then lets store.h run
        /// the query. Only a RowCountResult reports a count.
        /// </summary>
        private ResultSet ExecuteOnMemoryStore (MemoryCacheStore store, ParsedQuery query, int behavior, ItemList<ParameterValue> values, int[] affected)
        {
            affected[0] = 0;
            string tableName = this.GetCacheTableName(query.axj.awt);
            query.axj.awt = tableName;
            ResultSet result = store.h(query, values);
            if (result is RowCountResult) {
                affected[0] = result.BF();
            }
            return result;
        }
        /// <summary>
        /// Renames the target, turns literal values into parameters, and translates the re-parsed
        /// text with the connection's W before running it. For a temp database, a missing table is
        /// first created, either from the source schema or from the statement's own columns.
        /// </summary>
        public ResultSet ExecuteOnConnection (CacheConnection connection, ParsedQuery query, int behavior, ItemList<ParameterValue> values, int[] affected, bool isTempDatabase)
        {
            affected[0] = 0;
            string tableName = GetCacheTableName(query.axj.awt);
            query.axj.awt = tableName;
            // This can add entries to values, so the statement and its parameter list must be used
            // together from here on.
            ParameterizeLiterals(query, values);
            string sql = connection.W(ParsedQuery.f(query.Iv()));
            connection.e();
            bool flexibleSchema;
            try {
                if (isTempDatabase == true) {
                    // A missing LastResultInfo table is an error unless m() is set, and it is
                    // never created here.
                    if (StringHelper.g(tableName, "LastResultInfo") == true && connection.f(tableName) == false) {
                        if (query.m() == null) {
                            throw LocalizedExceptions.b("ExecutionException", "There are no results to retrieve from the last results table.");
                        }
                    } else if (connection.f(tableName) == false && query.d() == null && query.m() == null) {
                        flexibleSchema = OperationRegistry.DefaultOptions.N("flexibleschema");
                        if (flexibleSchema == false) {
                            // With flexibleschema off, the table takes its schema from the source
                            // through "CACHE SCHEMA ONLY SELECT * FROM [table]". Failures are
                            // reported to Context.HD and rethrown as one ExecutionException.
                            string schemaSql = "CACHE SCHEMA ONLY SELECT * FROM [" + tableName + "]";
                            try {
                                this.ExecuteTransactionCommand(connection, ParsedQuery.f(schemaSql), new ItemList<ParameterValue>(), new int[1], false);
                            } catch (Exception schemaError) {
                                this.Context.HD("Executed query: " + schemaSql + ". ", 0);
                                this.Context.HD("Temp database failed: " + StringHelper2.Iv(schemaError) + ".", 0);
                                throw LocalizedExceptions.b("ExecutionException", "Unable to create the table in the temp database. Detail: {0}", StringHelper2.Iv(schemaError));
                            }
                        } else if (query.y() != null) {
                            ColumnListBuilder create = new ColumnListBuilder();
                            global::CommandFactory factory = connection.V();
                            create.CJ("CREATE TABLE ").CJ(factory.h(tableName)).CJ(" (");
                            bool first = true;
                            // With flexibleschema on, columns come from y().P. Number columns
                            // become double and all others text, so a numeric a and a string b
                            // give a table of a double and b text, each name passed through
                            // factory.h.
                            foreach (ResultColumn column in query.y().P) {
                                if (!first) {
                                    create.CJ(", ");
                                }
                                string columnName = column.J;
                                string columnType = column.S.W == ColumnDataType.Number ? "double" : "text";
                                create.CJ(factory.h(columnName)).CJ(" " + columnType);
                                first = false;
                            }
                            create.CJ(")");
                            connection.r(create.ToString(), new ItemList<ParameterValue>());
                        }
                    }
                }
                // A reader is returned open with the connection. Other statements write the count
                // to affected[0] but return an empty RowCountResult.
                if (ReturnsRows(query, this.Context)) {
                    CommandBehavior commandBehavior = CommandFactory.j(behavior) | CommandBehavior.KeyInfo;
                    IDataReader reader = connection.I(sql, commandBehavior, values);
                    return new ReaderResult(connection, reader);
                } else {
                    affected[0] = connection.r(sql, values);
                    connection.o();
                    return new RowCountResult();
                }
            } catch (Exception ex) {
                Exception error = ex;
                this.Context.HD("Executed query: " + sql + ". ", 0);
                string prefix = isTempDatabase == true ? "Temp database failed: " : "Cache failed: ";
                this.Context.HD(prefix + StringHelper2.Iv(error) + ".", 0);
                connection.o();
                throw ErrorTranslator.p(error);
            }
        }
        /// <summary>
        /// Counts up from number until prefix plus number is unused. For example, with "param0"
        /// taken and number 0, the result is "param1".
        /// </summary>
        private string GetUniqueName (string prefix, ItemList<string> usedNames, int number)
        {
            while (usedNames.Contains(prefix + number)) {
                number++;
            }
            return prefix + number;
        }
        /// <summary>
        /// Replaces literal column values in the first non-null part among y(), q() and g() with
        /// new named parameters added to values. Dates are reformatted by the table's declared
        /// column types along the way.
        /// </summary>
        private void ParameterizeLiterals (ParsedQuery query, ItemList<ParameterValue> values)
        {
            TableRef table = null;
            if (query.y() != null) {
                table = query.y();
            } else if (query.q() != null) {
                table = query.q();
            } else if (query.g() != null) {
                table = query.g();
            }
            // Existing parameter names are collected first, so new names never clash with them.
            ItemList<string> usedNames = new ItemList<string>();
            if (table != null) {
                var index=0;
                for (;index<values.q();index++) {
                    usedNames.Add(values.b(index).b);
                }

                // Literals are rewritten only when P holds more entries than d() does.
                if (table.P.q() > table.d().q()) {
                    ItemList<ColumnDefinition> columns = this.Context.pT(table.awt);
                    for (int position = 0; position < table.P.q(); position++) {
                        if (!table.P.b(position).S.V()) {
                            string dataType = "string";
                            string columnName = table.P.b(position).J;
                            // The DataType comes from the first schema column whose ColumnName
                            // matches through StringHelper.g. It stays "string" when nothing
                            // matches or the declared type fails the wU check.
                            foreach (ColumnDefinition column in columns) {
                                if (StringHelper.g(columnName, column.CB("ColumnName"))) {
                                    if (StringHelper2.wU(column.CB("DataType")) == false) {
                                        dataType = column.CB("DataType");
                                    }
                                    break;
                                }
                            }
                            object value = table.P.b(position).S.p;
                            // Null literals stay in the statement as they are and get no
                            // parameter.
                            if (table.P.b(position).S.W == ColumnDataType.Null) {
                                continue;
                            }
                            // For date or datetime columns, the value is rebuilt with
                            // DateValue.h(...).kI(), and the parameter is tagged "datetime" below.
                            if (StringHelper2.wU(table.P.b(position).S.p) == false && (dataType.Equals("datetime") || dataType.Equals("date"))) {
                                value = DateValue.h(table.P.b(position).S.p).kI();
                            }
                            // The search starts at the column's position, so the third column
                            // first tries "param2".
                            string parameterName = this.GetUniqueName("param", usedNames, position);
                            ParameterValue parameter = new ParameterValue(parameterName, value);
                            if (StringHelper2.wU(table.P.b(position).S.p) == false && (dataType.Equals("datetime") || dataType.Equals("date"))) {
                                parameter.are = "datetime";
                            }
                            values.Add(parameter);
                            usedNames.Add(parameterName);
                            // The literal now reads as "@name", which ties the statement to the
                            // parameter just added.
                            table.P.b(position).S.p = "@" + parameterName;
                            table.P.b(position).S.W = ColumnDataType.Parameter;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills the cache table named by Id().b through "CACHE WITH TRUNCATE" on the AutoCache
        /// connection, or on a new connection built from SX() and SQ(). The connection is stored in
        /// Context.arj, where ExecuteCacheReader finds it later.
        /// </summary>
        private ResultSet RefreshCache ()
        {
            CacheConnection connection = null;
            if (this.IsAutoCacheEnabled() == true) {
                connection = this.Context.ari;
            } else {
                connection = new CacheConnection(this.Context.SX(), this.Context.SQ());
            }
            connection.ayq = this.Context;
            // An Sk() value above 10 sets ayp to false on the connection.
            if (this.Context.Sk() > 10) {
                connection.ayp = false;
            }
            this.Context.arj = connection;
            ParsedQuery query = ParsedQuery.f("CACHE WITH TRUNCATE " + this.CurrentQuery.Id().b);
            int[] counts = new int[1];
            int[] affected = counts;
            // Null parameters become an empty list, and notify is false, so no HB or HR calls
            // happen.
            return this.ExecuteTransactionCommand(connection, query, (this.parameters != null ? this.parameters : new ItemList<ParameterValue>()), affected, false);
        }
        /// <summary>
        /// Reads from arj when online with AutoCache off, otherwise from ari. On failure o() runs
        /// before the error is translated.
        /// </summary>
        private ResultSet ExecuteCacheReader (int behavior, ItemList<ParameterValue> values, int[] affected)
        {
            CacheConnection connection = null;
            if (this.IsOffline() == false && this.IsAutoCacheEnabled() == false) {
                connection = this.Context.arj;
            } else {
                connection = this.Context.ari;
            }
            try {
                connection.e();
                string tableName = this.CurrentQuery.Ic().awt;
                // Uses the stored parameters, not the values argument, and the SQL text held in
                // Ic().r.
                IDataReader reader = connection.I(this.CurrentQuery.Ic().r, CommandBehavior.KeyInfo, this.parameters);
                ItemList<ColumnDefinition> columns = new ItemList<ColumnDefinition>();
                try {
                    columns = this.Context.T(tableName);
                } catch (Exception) {
                }
                return new ReaderResult(connection, reader);
            } catch (Exception ex) {
                connection.o();
                throw ErrorTranslator.p(ex);
            }
        }
        private bool IsOffline ()
        {
            return this.Context.Si();
        }
        /// <summary>
        /// Calls Go() and GE() on Context, then reads the IP() text from Context.G. Without a G
        /// connection it returns an empty count.
        /// </summary>
        private ResultSet ExecuteMetadataQuery ()
        {
            this.Context.Go();
            CacheConnection connection = this.Context.G;
            try {
                if (connection != null) {
                    connection.e();
                }
                this.Context.GE();
                if (connection != null) {
                    IDataReader reader = connection.I(this.CurrentQuery.IP().q, CommandBehavior.Default, this.parameters);
                    ReaderResult result = new ReaderResult(connection, reader);
                    result.d(false);
                    return result;
                }
            } catch (Exception ex) {
                string[] tables = { "asys_tables", "asys_tablecolumns", "asys_procedures", "asys_procedureparameters", "asys_constraints", "asys_constraintcolumns" };
                for (int index = 0; index < tables.Length; index++) {
                    try {
                        connection.A(tables[index]);
                    } catch (Exception) {
                    }
                }
                if (connection != null) {
                    connection.o();
                }
                throw ErrorTranslator.p(ex);
            }
            return new RowCountResult();
        }
        /// <summary>
        /// A true Gk() makes every query count as row-returning. Otherwise a query returns rows
        /// when it has f(), II(), IP() or Ic().
        /// </summary>
        private bool ReturnsRows (ParsedQuery query, ProviderConnection context)
        {
            if (context.Gk() == true) {
                return true;
            } else {
                return (query.f() != null || query.II() != null || query.IP() != null || query.Ic() != null);
            }
        }
        private string GetCacheTableName (string tableName)
        {
            string cacheTable = CacheTableHelper.h(tableName);
            return cacheTable;
        }
        private ResultSet ExecuteSystemTableQuery ()
        {
            ResultSet result = this.Context.Ec(this.CurrentQuery, this.parameters);
            return result;
        }
        /// <summary>
        /// Names are lowercased first. "SYS_TABLES" matches through the "sys_" prefix, and "DUAL"
        /// matches only when the IncludeDualTable setting is on. Queries without f() never match.
        /// </summary>
        public static bool IsSystemQuery (ProviderConnection context, ParsedQuery query)
        {
            if (context.I("IncludeDualTable", false) && query.f() != null && query.f().awt.ToLower().Equals("dual")) {
                return true;
            } else if (query.f() != null) {
                string tableName = query.f().awt.ToLower();
                return tableName.StartsWith("sys_");
            } else {
                return false;
            }
        }
    }
}
