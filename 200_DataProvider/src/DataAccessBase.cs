/*
 * Implements an ADO.NET data access layer. It opens a provider connection, runs parsed or
 * pass-through statements, reads schema metadata, batches parameterized inserts through a
 * DbDataAdapter, and builds temp-table merge SQL for change-sync targets. Most public methods
 * check GetParent first and, when a parent exists, forward the call, so connection, transaction,
 * batch and capability state live only on the root instance. Initialize, called directly or
 * through EnsureConnection, must run before any work that reads nameOptions, dataTypes, rowLoader
 * or connectionFactory. Statements go from CreateTableHandle to CreateTable, which resolves the
 * SQL, converts and binds parameters, and wraps the command in a result set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;

namespace DataProvider {
    /// <summary>
    /// Holds the behaviour that does not depend on the provider. Subclasses implement
    /// GetProviderName, GetDefaultSetting, CreateIdentifier, CreateRowLoader and IsDateTimeType,
    /// and may override the virtual readers, converters and hooks. An instance can be chained under
    /// another through SetParent. The child then only forwards calls, and the root, which has no
    /// parent, keeps the live DbConnection, transaction, batch manager and cached capabilities.
    /// </summary>
    internal abstract class DataAccessBase : IPlanner, ITransactionalDatabase, IStatementBuilder, BatchState {
        /// <summary>
        /// Built lazily by CreateCapabilities on the root and then reused. A child never fills its
        /// own copy because it forwards to the parent.
        /// </summary>
        protected internal ExportSettings capabilities = null;
        /// <summary>
        /// Read from the storegmtdatetime option at the end of Initialize. ConvertValue uses it to
        /// decide whether DateTimeParser values, other than time and date, are shifted to UTC
        /// before binding.
        /// </summary>
        protected internal bool storeGmtDateTime;
        protected internal IDatabase database = null;
        /// <summary>
        /// Close commits an open transaction when this is true and rolls it back otherwise.
        /// SetAutoCommit writes it, and IsRoot also sets it to true.
        /// </summary>
        protected internal bool autoCommit = false;
        protected internal bool reservedFlag = false;
        /// <summary>
        /// Parsed from the storevalueascaesensitive option in Initialize, defaulting to true when
        /// the option is absent or cannot be parsed.
        /// </summary>
        protected internal bool storeValueAsCaseSensitive;
        /// <summary>
        /// Collects the error text that OnRowUpdated appends while a batch runs. ExecuteBatch
        /// throws its content, GetBatchError and GetLastError read it, and ClearBatch empties it.
        /// It stays null until the first failing row.
        /// </summary>
        private SqlBuilder updateErrors;
        /// <summary>
        /// Bit flags meant to be combined with bitwise OR. ConvertParameterValue passes
        /// ConvertFlagReplaceInvalidDates to ConvertValue when the replaceinvaliddateswithnull
        /// option is true.
        /// </summary>
        public static readonly int ConvertFlagReplaceInvalidDates = 1;
        public static readonly int ConvertFlagSecond = 2;
        public static readonly int ConvertFlagThird = 4;
        /// <summary>
        /// Levels passed to Trace, Log and Write. A higher number marks more detailed output, and
        /// LogLevelVerbose is used for per-call tracing.
        /// </summary>
        public static readonly int LogLevelInfo = 1;
        public static readonly int LogLevelDetail = 2;
        public static readonly int LogLevelVerbose = 5;
        /// <summary>
        /// Bits of the value held in metadataFlags. GetSysColumns loads primary key names only when
        /// MetadataPrimaryKeys is set.
        /// </summary>
        public static readonly int MetadataNone = 0;
        public static readonly int MetadataPrimaryKeys = 1;
        public static readonly int MetadataSecond = 2;
        public static readonly int MetadataThird = 4;
        public static readonly int ModeFirst = 1;
        public static readonly int ModeSecond = 2;
        /// <summary>
        /// Lower-case names of the sys_tablecolumns columns that ReadSysColumnInfo reads itself.
        /// GetSysColumns treats any result column not listed here as an extra and copies it into
        /// the column's extras as a name/value pair.
        /// </summary>
        public static string[] SysColumnNames = new string[]{"catalogname", "schemaname", "tablename", "columnname", "datatype", "length", "datatype", "IsPseudoColumn".ToLower(), "ordinal", "numericprecision", "numericscale", "isgeneratedcolumn", "ishidden", "isnullable", "isreadonly", "iskey", "isautoincrement", "description"};
        protected internal static readonly string UpperCaseMethod = "ToUpper";
        protected internal static readonly string LowerCaseMethod = "ToLower";
        public static int StatusFirst = 1;
        public static int StatusSecond = 2;
        public static int StatusThird = 3;
        /// <summary>
        /// Wraps message in a DetailedException whose source is the provider name followed by
        /// DataAccess; a provider named X gives the source XDataAccess.
        /// </summary>
        protected internal DetailedException CreateError(String message) {
            return (new DetailedException(GetProviderName() + "DataAccess", message));
        }
        /// <summary>
        /// Collects parameter rows for one INSERT text and sends them all in a single
        /// DbDataAdapter.Update call. The first AddBatch fixes the SQL and the parameter names, and
        /// every later row must repeat both or an exception is thrown. Rows are kept in an
        /// in-memory DataTable whose columns are the parameter names, and adapter.InsertCommand
        /// maps each column to its parameter through SourceColumn. ClearBatch drops all of this, so
        /// the next AddBatch starts a new batch.
        /// </summary>
        internal sealed class BatchManager : BatchState {
            private DataAccessBase owner;
            private Logger logger;
            /// <summary>
            /// Per-row results of the last ExecuteBatch: 1 for a row written without error and 0
            /// otherwise. It is null until ExecuteBatch runs and again after ClearBatch.
            /// </summary>
            private int[] updateCounts;
            /// <summary>
            /// Number of rows added since the last ClearBatch, returned by GetBatchSize.
            /// </summary>
            private int count;
            private DataTable table;
            /// <summary>
            /// Text of the first row's statement, compared case-insensitively with the statement of
            /// every later row.
            /// </summary>
            private string queryText;
            private DbDataAdapter adapter;
            public BatchManager(DataAccessBase owner, Logger logger) {
                this.owner = owner;
                this.logger = logger;
            }
            public void AddBatch(EvdeFenStatement statement, ParsedStatement query) {
                // Passes null parameters, so a first call through this overload always reaches
                // Prepare and throws because there is nothing to bind.
                AddBatch(statement, query, null);
            }
            public void AddBatch(EvdeFenStatement statement, ParsedStatement query, TypedValueList parameters) {
                if (logger != null) {
                    logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "Add batch. SQL: {0}", query.GetText());
                }
                // The first row of a batch renders the query through owner.RenderQuery and
                // prepares the table and the adapter. Later rows only check that they belong to
                // the same statement.
                if (table == null) {
                    queryText = query.GetText();
                    String sql = owner.RenderQuery(query.GetNode());
                    this.Prepare(sql, parameters);
                } else {
                    if (StringUtil.EqualsIgnoreCase(queryText, query.GetText()) == false) {
                        if (logger != null) {
                            logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "The query string is different in the batch. Current:{0}, Previous:{1}", query.GetText(), queryText);
                        }
                        throw new System.Exception(StringUtil.Format("The query string is different in the batch. Current:{0}, Previous:{1}", query.GetText(), queryText));
                    }
                }
                // Each value is converted by owner.ConvertParameterValue, using the parameter's
                // size field as the type code, and stored in the column named after the parameter.
                // A name that was not present when the batch was prepared throws before the row is
                // added, so a partly filled row is never kept.
                DataRow row = table.NewRow();
                foreach (TypedValue parameter in parameters) {
                    if (table.Columns.Contains(parameter.GetText()) == false) {
                        if (logger != null) {
                            logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "The parameter name \"{0}\" is different with previous parameters", parameter.GetText());
                        }
                        throw new System.Exception(StringUtil.Format("The parameter name \"{0}\" is different with previous parameters", parameter.GetText()));
                    }
                    row[parameter.GetText()] = owner.ConvertParameterValue(parameter, parameter.GetSize());
                }
                // The row is added with the Added state, which is what makes the adapter run
                // InsertCommand for it during Update.
                table.Rows.Add(row);
                count++;
            }
            /// <summary>
            /// Resets the batch so the next AddBatch prepares a new table and adapter. Exceptions
            /// from disposing the adapter or the table are caught and not rethrown, so the fields
            /// below are always cleared.
            /// </summary>
            public void ClearBatch() {
                Exception error = null;
                if (logger != null) {
                    logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "Clearing the batch.");
                }
                try {
                    if (adapter != null) {
                        // Error text from an earlier execution is emptied here so it is not
                        // reported again for the next batch.
                        if (owner.updateErrors != null && owner.updateErrors.Length() > 0) {
                            owner.updateErrors.SetLength(0);
                        }
                        adapter.Dispose();
                    }
                } catch (Exception ex) {
                    error = ex;
                }
                try {
                    if (table != null) {
                        table.Dispose();
                    }
                } catch (Exception ex) {
                    error = ex;
                }
                table = null;
                adapter = null;
                queryText = null;
                updateCounts = null;
                count = 0;
            }
            /// <summary>
            /// Runs adapter.Update over all added rows and returns one count per row. Because
            /// Prepare sets ContinueUpdateOnError, a failing row does not stop the others: the row
            /// gets HasErrors and OnRowUpdated appends to owner.updateErrors. Collected error text
            /// is thrown first, then any exception from Update itself. The counts are stored before
            /// either throw, so GetUpdateCount still works afterwards.
            /// </summary>
            public int[] ExecuteBatch() {
                if (logger != null) {
                    logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "Starting to executing batch.");
                }
                int affected = 0;
                int[] counts = null;
                Exception error = null;
                // An empty batch, with no AddBatch since the last clear, returns an empty array
                // without touching the adapter.
                if (table == null) {
                    counts = new int[0];
                } else {
                    counts = new int[table.Rows.Count];
                    try {
                        affected = adapter.Update(table);
                    } catch (Exception ex) {
                        error = ex;
                    }
                    // Counts are filled only when Update reports at least one affected row;
                    // otherwise the array keeps its zero defaults. For three rows where the second
                    // failed and Update returned 2, the result is [1, 0, 1]. If Update returned 0,
                    // the result is [0, 0, 0].
                    if (affected > 0) {
                        for (int i = 0; i < table.Rows.Count; i++) {
                            DataRow row = table.Rows[i];
                            if (row.HasErrors) {
                                counts[i] = 0;
                            } else {
                                counts[i] = 1;
                            }
                        }
                    }
                }
                updateCounts = counts;
                if (owner.updateErrors != null && owner.updateErrors.Length() > 0) {
                    if (logger != null) {
                        logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "Executing batch is failed. Error: {0}", owner.updateErrors.ToString());
                    }
                    throw new System.Exception(owner.updateErrors.ToString());
                }
                if (error != null) {
                    if (logger != null) {
                        logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "Executing batch is failed. Error: {0}", StringUtil.GetErrorMessage(error));
                    }
                    throw error;
                }
                if (logger != null) {
                    logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "Executing batch is finished. Effected Rows: {0}", affected);
                }
                int[] result = updateCounts;
                return result;
            }
            /// <summary>
            /// Returns the count that the last ExecuteBatch stored for the row. Returns 0 when no
            /// batch has run or when index is outside the array.
            /// </summary>
            public int GetUpdateCount(int index) {
                int result;
                if (updateCounts == null) {
                    result = 0;
                } else {
                    if (index >= 0 && index < updateCounts.Length) {
                        result = updateCounts[index];
                    } else {
                        result = 0;
                    }
                }
                return result;
            }
            /// <summary>
            /// Prefers the row's own RowError when that row has errors, and otherwise reports all
            /// of the collected updateErrors text. Returns null when neither exists, which means
            /// the row succeeded or the batch has not run.
            /// </summary>
            public System.Exception GetBatchError(int index) {
                Exception result;
                if (table != null && table.Rows[index].HasErrors == true) {
                    result = new System.Exception(table.Rows[index].RowError);
                } else {
                    if (owner.updateErrors != null && owner.updateErrors.Length() > 0) {
                        result = new System.Exception(owner.updateErrors.ToString());
                    } else {
                        result = null;
                    }
                }
                return result;
            }
            public int GetBatchSize() {
                int result = count;
                return result;
            }
            /// <summary>
            /// Builds the DataTable and the adapter for a new batch. Parameters are required
            /// because they define both the command parameters and the table columns; an empty list
            /// throws after the adapter was already created. The insert command joins the owner's
            /// transaction when one is open and uses the owner's command timeout.
            /// </summary>
            private void Prepare(String sql, TypedValueList parameters) {
                table = new DataTable();
                adapter = owner.CreateDataAdapter();
                adapter.ContinueUpdateOnError = true;
                if (parameters == null || parameters.GetCount() == 0) {
                    if (logger != null) {
                        logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(owner.GetConnectionId()).WithMessage("[RealDB Batch Manager]"), "The parameters is null or empty");
                    }
                    throw new System.Exception("The parameters is null or empty");
                }
                NameCaseOptions nameOptions = owner.GetNameOptions();
                adapter.InsertCommand = owner.GetConnection().CreateCommand();
                adapter.InsertCommand.CommandText = sql;
                owner.SetCommandTimeout(adapter.InsertCommand, owner.commandTimeout);
                // UpdatedRowSource None means the adapter copies neither output values nor
                // returned rows back into the DataTable after each insert.
                adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                if (owner.transaction != null) {
                    adapter.InsertCommand.Transaction = owner.transaction;
                }
                // With the Quiet capability, parameter names are used exactly as given. Otherwise
                // each name is prefixed with @ and quoted through QuoteName with the owner's name
                // options.
                bool plainNames = owner.CreateCapabilities().Quiet;
                foreach (TypedValue parameter in parameters) {
                    String name = parameter.GetText();
                    DbParameter dbParameter = adapter.InsertCommand.CreateParameter();
                    dbParameter.ParameterName = plainNames ? name : new ValueExpression("@" + name).QuoteName(nameOptions);
                    // SourceColumn ties the parameter to the DataTable column of the same name,
                    // which is how Update fills the parameter values from each row.
                    dbParameter.SourceColumn = name;
                    adapter.InsertCommand.Parameters.Add(dbParameter);
                    table.Columns.Add(new DataColumn(name, typeof (object)));
                }
            }
            /// <summary>
            /// Accepts and ignores every option.
            /// </summary>
            public void SetBatchOption(string name, string value) {
            }
        }
        public abstract string GetProviderName();
        protected internal abstract string GetDefaultSetting(ConnectionProperties<string, string> settings);
        protected internal abstract ConnectionFactory CreateIdentifier(string providerName, string connectionString, ConnectionProperties<string, string> settings);
        protected internal abstract SchemaMappingRewriter CreateRowLoader();
        protected internal abstract bool IsDateTimeType(string typeName);
        /// <summary>
        /// Converts typed values before binding. A TimeOfDay becomes a TimeSpan that keeps its days
        /// and milliseconds. For type code 17 (time in GetTypeName), a DateTimeParser becomes its
        /// UTC time of day as a TimeSpan without milliseconds. Other DateTimeParser values go
        /// through ToClrDateTime; code 5 (date) is never shifted, and the rest are shifted to UTC
        /// only when storeGmtDateTime is on. Every other value, including null, is returned
        /// unchanged.
        /// </summary>
        public virtual Object ConvertValue(Object value, int typeCode, int flags) {
            if (value is TimeOfDay) {
                TimeOfDay time = (TimeOfDay)value;
                Object result = new TimeSpan(time.GetDays(), time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
                return result;
            } else {
                if (typeCode == 17 && value is DateTimeParser) {
                    DateTimeParser universal = ((DateTimeParser)value).ToUniversalTime();
                    return new TimeSpan(universal.GetHour(), universal.GetMinute(), universal.GetSecond());
                } else {
                    if (value is DateTimeParser) {
                        if (typeCode == 17 || typeCode == 5) {
                            return this.ToClrDateTime(((DateTimeParser)value), false);
                        } else {
                            return this.ToClrDateTime(((DateTimeParser)value), storeGmtDateTime);
                        }
                    } else {
                        return value;
                    }
                }
            }
        }
        /// <summary>
        /// Children forward to the root. The root builds its settings on the first call and keeps
        /// them, so every caller sees the same object. The default Excludes list holds the DDL,
        /// DML, bulk, ORDERBY and LIMIT keywords that SupportsDdl, SupportsDml and Synchronize look
        /// up.
        /// </summary>
        public virtual ExportSettings CreateCapabilities() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.CreateCapabilities();
            } else {
                if (capabilities == null) {
                    capabilities = new ExportSettings();
                    capabilities.Excludes = new String[]{"CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT"};
                }
                return capabilities;
            }
        }
        protected internal DataAccessBase(IDatabase database) {
            this.database = database;
        }
        /// <summary>
        /// Walks to the root and returns the root's database; a child's own database field is not
        /// consulted.
        /// </summary>
        public IDatabase GetDatabase() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetDatabase();
            } else {
                return database;
            }
        }
        /// <summary>
        /// The batch state is created lazily on the root, with the database event log as its
        /// logger, so AddBatch through any child lands in the same BatchManager.
        /// </summary>
        private BatchState GetBatch() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetBatch();
            } else {
                if (batch == null) {
                    batch = new DataAccessBase.BatchManager(this, database.GetEventLog());
                }
                return batch;
            }
        }
        /// <summary>
        /// Set by Initialize. Close, and the failure path of Initialize, close the DbConnection
        /// only when this is true, so a connection supplied from outside is left open.
        /// </summary>
        protected internal bool ownsConnection;
        /// <summary>
        /// Whether Initialize opens the connection it creates. It is true when there is no
        /// connection source; otherwise it comes from the wrapper's Pooled flag.
        /// </summary>
        protected internal bool openOnInitialize;
        /// <summary>
        /// Target table of the last successful data-changing statement run while IsRoot was true.
        /// CreateTable uses it to answer identity queries through GetLastResultSet.
        /// </summary>
        private QualifiedName lastModifiedTable;
        protected internal SchemaMappingRewriter rowLoader = null;
        protected internal ServerVersion serverVersion;
        protected internal TypeMappingList dataTypes;
        protected internal bool useUnicodeString = true;
        protected internal int metadataFlags = 0;
        /// <summary>
        /// Maximum identifier length used by QualifyName. The default -1 turns shortening off.
        /// </summary>
        protected internal int maxNameLength = -1;
        /// <summary>
        /// Default command timeout in seconds. Initialize replaces it with the commandtimeout
        /// option, falling back to 30.
        /// </summary>
        protected internal int commandTimeout = 30;
        protected internal bool supportNativeDataType = false;
        private IPlanner planner;
        private BatchState batch;
        private IConnectionSource connectionSource;
        /// <summary>
        /// Cast to IsolationLevel by BeginTransaction. It stays -1 until SetTimeout changes it.
        /// </summary>
        private int isolationLevel = -1;
        /// <summary>
        /// Parsed from the connection string during Initialize and then cached.
        /// GetConnectionProperties returns an empty jar while it is null.
        /// </summary>
        private CookieJar connectionProperties = null;
        protected internal string label = null;
        /// <summary>
        /// When this is not null, nearly every public member forwards to this instance instead of
        /// using local state.
        /// </summary>
        private DataAccessBase parent;
        private object customizedLog;
        private object tokenStoreFactory;
        /// <summary>
        /// Result of AttachEvent for the adapter's RowUpdated event, kept so that
        /// ReleaseDataAdapter can detach the same delegate.
        /// </summary>
        private DataAccessBase.EventBinding rowUpdatedBinding;
        /// <summary>
        /// Running total of RecordsAffected reported to OnRowUpdated. CreateDataAdapter resets it
        /// to zero for each new adapter.
        /// </summary>
        private int affectedRowCount = 0;
        private DbTransaction transaction = null;
        protected internal NameCaseOptions nameOptions = null;
        protected internal ConnectionFactory connectionFactory = null;
        protected internal string driverPath = null;
        public DbConnection Connection = null;
        /// <summary>
        /// Returns the collected batch error text, or null when no row update has failed yet.
        /// </summary>
        public String GetLastError() {
            if (updateErrors == null) {
                return null;
            } else {
                return updateErrors.ToString();
            }
        }
        /// <summary>
        /// Hook for subclasses to remap the DbType before binding; the base returns its argument
        /// unchanged.
        /// </summary>
        protected internal virtual System.Data.DbType NormalizeDbType(System.Data.DbType type) {
            return type;
        }
        /// <summary>
        /// This reader and the next two read fixed column names from metadata rows. Subclasses
        /// override them when a provider names its catalog, schema or routine catalog columns
        /// differently.
        /// </summary>
        protected internal virtual String GetDatabaseName(ResultSetReader reader) {
            return reader.GetString("TABLE_CATALOG");
        }
        protected internal virtual String ReadSchemaName(ResultSetReader reader) {
            return reader.GetString("TABLE_SCHEMA");
        }
        protected internal virtual String GetCatalogName(ResultSetReader reader) {
            return reader.GetString("specific_catalog");
        }
        /// <summary>
        /// Maps a database type name to an internal type code. bigint, smallint, tinyint and
        /// number/numeric are matched here with SameText, and every other name goes to
        /// DataTypeNames.GetTypeCode. For example NUMERIC gives 7, which GetTypeName shows as
        /// decimal.
        /// </summary>
        protected internal virtual int GetDbTypeCode(String typeName) {
            if (StringUtil.SameText(typeName, "bigint")) {
                return 12;
            } else {
                if (StringUtil.SameText(typeName, "smallint")) {
                    return 10;
                } else {
                    if (StringUtil.SameText(typeName, "tinyint")) {
                        return 14;
                    } else {
                        if (StringUtil.SameText(typeName, "number") || StringUtil.SameText(typeName, "numeric")) {
                            return 7;
                        } else {
                            return DataTypeNames.GetTypeCode(typeName);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps the CLR field type of a schema-table row to an internal type code. An unsigned CLR
        /// type gets the code of the signed type of the same width (UInt32 gives 11, integer). Byte
        /// and SByte both give 14, DateTime and DateTimeOffset both give 6, and any type not listed
        /// falls back to 13, the object code.
        /// </summary>
        protected internal virtual int GetSqlDbType(System.Type type) {
            if (type == typeof(String)) {
                return 16;
            } else if (type == typeof(TimeSpan)) {
                return 17;
            } else if (type == typeof(System.SByte)) {
                return 14;
            } else if (type == typeof(System.UInt16)) {
                return 10;
            } else if (type == typeof(System.UInt32)) {
                return 11;
            } else if (type == typeof(System.UInt64)) {
                return 12;
            } else if (type == typeof(System.Boolean)) {
                return 3;
            } else if (type == typeof(System.Byte)) {
                return 14;
            } else if (type == typeof(System.Int16)) {
                return 10;
            } else if (type == typeof(System.Int32)) {
                return 11;
            } else if (type == typeof(System.Int64)) {
                return 12;
            } else if (type == typeof(System.Single)) {
                return 15;
            } else if (type == typeof(System.Double)) {
                return 8;
            } else if (type == typeof(System.Decimal)) {
                return 7;
            } else if (type == typeof(System.DateTime)) {
                return 6;
            } else if (type == typeof(System.DateTimeOffset)) {
                return 6;
            } else if (type == typeof(System.Guid)) {
                return 9;
            } else if (type == typeof(System.DBNull)) {
                return 13;
            } else if (type == typeof(System.Byte[])) {
                return 1;
            } else if (type == typeof(System.Object)) {
                return 13;
            } else {
                return 13;
            }
        }
        public DbTransaction GetTransaction() {
            DbTransaction result = transaction;
            return result;
        }
        /// <summary>
        /// Used as the isSearchable extra for every column read by ReadColumnInfo and
        /// ReadSysColumnInfo. The base gives "true" whatever the arguments.
        /// </summary>
        protected internal virtual String GetDefaultLiteral(int typeCode, String typeName) {
            String result = "true";
            return result;
        }
        /// <summary>
        /// Format patterns returned for callers that render temporal values. Subclasses override
        /// them per provider.
        /// </summary>
        protected internal virtual String GetTimestampFormat() {
            String result = "yyyy-MM-dd HH:mm:ss.SSS";
            return result;
        }
        protected internal virtual String GetDateTimeFormat() {
            String result = "MM/dd/yyyy HH:mm:ss";
            return result;
        }
        protected internal virtual String GetDateFormat() {
            String result = "yyyy-MM-dd";
            return result;
        }
        protected internal virtual String GetTimeFormat() {
            String result = "HH:mm:ss";
            return result;
        }
        /// <summary>
        /// The one place where command timeouts are applied, so a subclass can change how a
        /// provider takes the value.
        /// </summary>
        public virtual void SetCommandTimeout(DbCommand command, int timeout) {
            command.CommandTimeout = timeout;
        }
        /// <summary>
        /// Turns a parameter mode string from procedure metadata into a numeric mode: IN gives 1,
        /// OUT gives 4, INOUT or IN/OUT gives 2, and anything else gives 0.
        /// ResolveProcedureParameters later turns these modes into BindParameter directions through
        /// ToParameterDirection, so OUT ends as direction 1 and is bound as Output.
        /// </summary>
        protected internal virtual int IsRedshift(String mode) {
            if (StringUtil.SameText("IN", mode)) {
                return 1;
            } else {
                if (StringUtil.SameText("OUT", mode)) {
                    return 4;
                } else {
                    if (StringUtil.SameText("INOUT", mode) || StringUtil.SameText("IN/OUT", mode)) {
                        return 2;
                    } else {
                        return 0;
                    }
                }
            }
        }
        /// <summary>
        /// Hook to rewrite the procedure call text after its parameters are resolved; the base
        /// leaves the text unchanged.
        /// </summary>
        protected internal virtual String NormalizeName(String sql, TypedValueList parameters) {
            String result = sql;
            return result;
        }
        /// <summary>
        /// Returns a schema entry only when no catalog filter was given or the row's catalog
        /// matches it case-insensitively. ReadSchemas skips the null results.
        /// </summary>
        protected internal virtual FieldGroup ReadSchemaInfo(ResultSetReader reader, String catalog) {
            String catalogName = GetDatabaseName(reader);
            String schemaName = ReadSchemaName(reader);
            if ((catalog == null) || StringUtil.EqualsIgnoreCase(catalog, catalogName)) {
                return (new FieldGroup(catalogName, schemaName, null));
            }
            return null;
        }
        /// <summary>
        /// The entry is typed TABLE or VIEW from the isTable flag rather than from the row. Its
        /// catalog and schema are read from the row through the two overridable readers.
        /// </summary>
        protected internal virtual ColumnKey ReadTableInfo(ResultSetReader reader, String catalog, String schema, bool isTable) {
            String catalogName = GetDatabaseName(reader);
            String schemaName = ReadSchemaName(reader);
            ColumnKey result = new ColumnKey(catalogName, schemaName, reader.GetString("table_name"), ((isTable == true) ? ("TABLE") : ("VIEW")), null, null, false, null);
            return result;
        }
        protected internal virtual String GetColumnName(ResultSetReader reader, String catalog, String schema, String table) {
            String result = reader.GetString("column_name");
            return result;
        }
        /// <summary>
        /// Builds column metadata from an information-schema style row. Catalog, schema and table
        /// fall back to the arguments when the row lacks them. The size is the first of
        /// datetime_precision, numeric_precision and character_maximum_length that is present, else
        /// 2000, and a boolean column (code 3) is forced to size 1. Extras are stored as
        /// alternating key and value strings. The key flag is true when primaryKeys contains the
        /// column name.
        /// </summary>
        protected internal virtual ConnectionSettings5 ReadColumnInfo(ResultSetReader reader, RecordList2<string> primaryKeys, String catalog, String schema, String table) {
            String catalogName = reader.GetStringOr("table_catalog", catalog);
            String schemaName = reader.GetStringOr("table_schema", schema);
            String tableName = reader.GetStringOr("table_name", table);
            String columnName = reader.GetString("column_name");
            int typeCode = GetDbTypeCode(reader.GetString("data_type"));
            bool isIdentity = reader.GetIntOr("is_identity", 0) > 0;
            int size = reader.GetIntOr("datetime_precision", reader.GetIntOr("numeric_precision", reader.GetIntOr("character_maximum_length", 2000)));
            String searchable = this.GetDefaultLiteral(-99, reader.GetString("data_type"));
            RecordList2<String> extras = new RecordList2<String>();
            extras.Add("SystemDataType");
            if (typeCode == 3) {
                size = 1;
            }
            extras.Add(GetTypeName(typeCode));
            extras.Add("RealDbExtendDataType");
            extras.Add("" + GetExtendedTypeCode(GetTypeName(typeCode), typeCode));
            extras.Add("isSearchable");
            extras.Add(searchable);
            ConnectionSettings5 result = new ConnectionSettings5(reader.GetInt("ordinal_position"), catalogName, schemaName, tableName, columnName, typeCode, 0, size, ReaderDefaults.GetPrecision(typeCode, size), reader.GetInt("numeric_scale"), false, true, false, StringUtil.ToBool(reader.GetString("is_nullable"), false), reader.GetBool("ISREADONLY"), primaryKeys.Contains(columnName), isIdentity, null, null, extras);
            return result;
        }
        /// <summary>
        /// ROUTINE_NAME and SPECIFIC_NAME each serve as the fallback for the other when one is
        /// empty, so the entry carries both names whenever the row has at least one.
        /// </summary>
        protected internal virtual SchemaEntry ReadProcedureInfo(ResultSetReader reader, String catalog, String schema) {
            String routineName = reader.GetString("ROUTINE_NAME");
            String specificName = reader.GetString("SPECIFIC_NAME");
            if (StringUtil.IsNullOrEmpty(routineName)) {
                routineName = specificName;
            }
            if (StringUtil.IsNullOrEmpty(specificName)) {
                specificName = routineName;
            }
            SchemaEntry result = new SchemaEntry(catalog, reader.GetStringOr("specific_schema", schema), routineName, specificName, reader.GetString("routine_type"), false, null, null);
            return result;
        }
        protected internal virtual ColumnInfo2 ReadProcedureParameter(ResultSetReader reader, String catalog, String schema, String procedure) {
            String routineName = reader.GetString("ROUTINE_NAME");
            String specificName = reader.GetString("SPECIFIC_NAME");
            if (StringUtil.IsNullOrEmpty(routineName)) {
                routineName = specificName;
            }
            if (StringUtil.IsNullOrEmpty(specificName)) {
                specificName = routineName;
            }
            String schemaName = reader.GetStringOr("specific_schema", schema);
            String parameterName = reader.GetString("parameter_name");
            int typeCode = GetDbTypeCode(reader.GetString("data_type"));
            int size = reader.GetIntOr("datetime_precision", reader.GetIntOr("numeric_precision", reader.GetIntOr("character_maximum_length", 2000)));
            if (typeCode == 3) {
                size = 1;
            }
            int direction = IsRedshift(reader.GetString("parameter_mode"));
            int ordinal = reader.GetInt("ordinal_position");
            ColumnInfo2 result = new ColumnInfo2(ordinal, StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", catalog, schemaName, routineName, parameterName), catalog, schemaName, routineName, specificName, parameterName, direction, typeCode, size, ReaderDefaults.GetPrecision(typeCode, size), reader.GetInt("numeric_scale"), false, false, GetTypeName(typeCode), null, null);
            return result;
        }
        /// <summary>
        /// Returns SQL that reads the newest identity value. The base returns null, which makes
        /// GetLastResultSet stop and return null.
        /// </summary>
        protected internal virtual String BuildMaxValueQuery(String column, String catalog, String schema, String table) {
            String result = null;
            return result;
        }
        /// <summary>
        /// Binds one positional query parameter. The parameter's size field is treated as its type:
        /// it is cast to DbType for binding and also handed to ConvertParameterValue as the
        /// internal type code. The scale field is passed on as the direction. An unnamed parameter
        /// is named p plus its one-based position, so the first becomes p1.
        /// </summary>
        protected internal void AddQueryParameter(DbCommand command, TypedValue parameter, int index) {
            this.Trace(StringUtil.Format("Invoking addQueryParam. Name:{0}, Value:{1}", parameter.GetText(), parameter.ToText()), LogLevelVerbose);
            int dbType = (int)(NormalizeDbType((System.Data.DbType)parameter.GetSize()));
            Object value = this.ConvertParameterValue(parameter, parameter.GetSize());
            String name = parameter.GetText();
            if (StringUtil.IsNullOrEmpty(name)) {
                name = "p" + index;
            }
            this.BindParameter(command, index, name, dbType, value, parameter.GetScale());
        }
        /// <summary>
        /// Binds one procedure parameter. The name comes from the parameter, then from the metadata
        /// entry's GetDataTypeName, then p plus the position, and an unnamed parameter is given the
        /// chosen name. After binding, the size of the last parameter in the collection is set from
        /// the metadata's GetScale, or to int.MaxValue without metadata. This relies on
        /// BindParameter appending exactly one parameter at the end.
        /// </summary>
        protected internal virtual void AddProcedureParameter(DbCommand command, TypedValue parameter, ColumnInfo2 info, int index) {
            this.Trace(StringUtil.Format("Invoking addSPParam. Name:{0}, Value:{1}", parameter.GetText(), parameter.ToText()), LogLevelVerbose);
            String name = parameter.GetText();
            if (StringUtil.IsNullOrEmpty(name) && info != null) {
                name = info.GetDataTypeName();
            }
            if (StringUtil.IsNullOrEmpty(name)) {
                name = "p" + index;
            }
            if (StringUtil.IsNullOrEmpty(parameter.GetText())) {
                parameter.SetText(name);
            }
            int dbType = (int) (NormalizeDbType((System.Data.DbType)parameter.GetSize()));
            Object value = this.ConvertParameterValue(parameter, dbType);
            this.BindParameter(command, index, name, dbType, value, parameter.GetScale());
            if (info != null) {
                command.Parameters[command.Parameters.Count-1].Size = info.GetScale();
            } else {
                command.Parameters[command.Parameters.Count-1].Size = int.MaxValue;
            }
        }
        /// <summary>
        /// Makes this instance forward its calls to parentAccess.
        /// </summary>
        protected internal virtual void SetParent(DataAccessBase parentAccess) {
            parent = parentAccess;
        }
        protected internal virtual DataAccessBase GetParent() {
            DataAccessBase result = parent;
            return result;
        }
        /// <summary>
        /// Root entry point that creates and opens the connection; children forward to the root. On
        /// failure it logs, closes and clears a connection it owns, ignoring errors from the close,
        /// and then rethrows the exception.
        /// </summary>
        public virtual void Initialize() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Initialize();
                return;
            } else {
                try {
                    this.Initialize(true);
                } catch (Exception ex) {
                    this.Log(LogLevelInfo, "Opening connection is failed. Error:", StringUtil.GetErrorMessage(ex));
                    if (this.ownsConnection) {
                        if (Connection != null) {
                            try {
                                Connection.Close();
                            } catch (Exception) {
                            } finally {
                                Connection = null;
                            }
                        }
                    }
                    throw;
                }
            }
        }
        /// <summary>
        /// Builds the connection and the cached settings, and throws if Connection is already set.
        /// The steps run in order: a connection source may supply a connection; a ConnectionContext
        /// database is replaced; timeout, provider name and connection string are read; the factory
        /// is created; the connection is created, and opened only when openConnection and
        /// openOnInitialize are both true. The connection properties, row loader, name options,
        /// data types and option flags that follow depend on these earlier steps.
        /// </summary>
        protected internal virtual void Initialize(bool openConnection) {
            if (Connection != null) {
                throw new Exception("The connection is opened.");
            }
            // The wrapper starts from the current Connection, which is still null here. The source
            // may set a connection and report whether this class owns it and whether it is pooled.
            if (connectionSource != null) {
                ConnectionWrapper wrapper = new ConnectionWrapper(Connection);
                connectionSource.Prepare(wrapper);
                Connection = wrapper.Connection;
                ownsConnection = wrapper.OwnsConnection;
                this.openOnInitialize = wrapper.Pooled;
            } else {
                ownsConnection = true;
                this.openOnInitialize = true;
            }
            if (database == null) {
                throw this.CreateError("IDataConnection must be set.");
            }
            // A context database is replaced by the options provider that CreateCacheDatabase
            // builds, so the GetConnectionOption calls below read remapped keys such as
            // connectionstring and commandtimeout.
            if ((object)database is ConnectionContext) {
                database = this.CreateCacheDatabase((ConnectionContext)(object)database);
            }
            commandTimeout = StringUtil.ToInt(database.GetConnectionOption("commandtimeout"), 30);
            String providerName = database.GetConnectionOption("providername");
            if (StringUtil.IsNullOrEmpty(providerName)) {
                providerName = database.GetConnectionOption("cacheprovider");
            }
            String connectionString = database.GetConnectionOption("connectionstring");
            if (StringUtil.IsNullOrEmpty(connectionString)) {
                connectionString = database.GetConnectionOption("cacheconnection");
            }
            connectionFactory = this.CreateIdentifier(providerName, connectionString, null);
            if (!StringUtil.IsNullOrEmpty(driverPath)) {
                connectionFactory.SetDriverPath(driverPath);
            }
            // Driver options are read from a global registry, not from this connection's options,
            // and split on semicolons before they reach the factory.
            String driverOptions = OperationRegistry.FormatOptions.GetString(ConnectionOption.DriverOptions);
            if (driverOptions.Length > 0) {
                String[] options = StringUtil.Split(driverOptions, true, ';');
                connectionFactory.SetDriverOptions(options);
            }
            if (Connection == null) {
                Connection = connectionFactory.CreateConnection(connectionString);
                Log(LogLevelInfo, "The connection is open.", new object[0]);
                OnConnectionCreated(Connection);
                if (openConnection && openOnInitialize) {
                    // With the Quiet capability, the customized log and the token store factory
                    // are set as connection properties before Open, so they are in place while the
                    // connection opens.
                    if (CreateCapabilities().Quiet) {
                        if (null != customizedLog) {
                            ConnectionFactory.SetProperty(Connection, "CustomizedLog", customizedLog);
                        }
                        if (null != tokenStoreFactory) {
                            ConnectionFactory.SetProperty(Connection, "TokenStoreFactory", tokenStoreFactory);
                        }
                    }
                    // An open failure is rethrown as a DetailedException that keeps the exception
                    // as its inner exception. A connection that is not in the Closed state is not
                    // opened again.
                    if (Connection.State == ConnectionState.Closed) {
                        try {
                            Connection.Open();
                        } catch (Exception ex) {
                            throw new DetailedException("EnsureConnection", StringUtil.Format("Connection open failed: {0}", ex.Message), ex);
                        }
                    }
                    this.LogDriverInfo();
                }
            } else {
                // A connection from the source is reused without being opened. When no connection
                // string was configured, the connection's own string is used so the properties
                // below can still be parsed.
                if (StringUtil.IsNullOrEmpty(connectionString)) {
                    connectionString = Connection.ConnectionString;
                }
                Log(LogLevelInfo, "The connection is reused.", new object[0]);
            }
            if (connectionProperties == null) {
                if (StringUtil.IsNullOrEmpty(connectionString)) {
                    connectionProperties = new CookieJar();
                } else {
                    connectionProperties = this.ParseConnectionString(connectionString);
                }
            }
            // Native data type support is on when the connection string sets
            // supportnativedatatype, or when its "other" property holds a nested connection string
            // that sets it.
            supportNativeDataType = StringUtil.ToBool((String)connectionProperties.Get("supportnativedatatype"), false);
            if (!supportNativeDataType) {
                supportNativeDataType = this.SupportsNativeDataType(StringUtil.DefaultIfEmpty((String)connectionProperties.Get("other"), (string)null));
            }
            rowLoader = CreateRowLoader();
            // nameOptions is built only after connectionFactory exists, because GetNameOptions
            // asks the factory for its base options. QuoteName, QuoteColumn, RenderQuery and
            // NormalizeIdentifierCase read this field.
            nameOptions = GetNameOptions();
            // The base list from GetDataTypes is passed through NormalizeDataTypes, which fills a
            // missing Description or Caption of the decimal entry from its Tag and Source.
            dataTypes = GetDataTypes();
            dataTypes = this.NormalizeDataTypes(dataTypes);
            storeGmtDateTime = StringUtil.ToBool(this.QuoteIdentifier("storegmtdatetime"), false);
            storeValueAsCaseSensitive = StringUtil.ToBool(this.QuoteIdentifier("storevalueascaesensitive"), true);
            useUnicodeString = StringUtil.ToBool(this.QuoteIdentifier("useunicodestring"), true);
        }
        /// <summary>
        /// Parses otherProperties as a connection string and reads supportnativedatatype from it.
        /// Null or empty input gives false.
        /// </summary>
        public bool SupportsNativeDataType(String otherProperties) {
            if (!StringUtil.IsNullOrEmpty(otherProperties)) {
                CookieJar properties = this.ParseConnectionString(otherProperties);
                bool result = StringUtil.ToBool((String)properties.Get("supportnativedatatype"), false);
                return result;
            } else {
                return false;
            }
        }
        /// <summary>
        /// Shuts down on the root. An open transaction is committed when autoCommit is true and
        /// rolled back otherwise, then the batch is cleared, then an owned connection that is not
        /// already closed is closed and disposed. Each step catches its own failure so the later
        /// steps still run. Connection is always set to null, and the last caught exception is
        /// rethrown after the disconnect is logged.
        /// </summary>
        public virtual void Close() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Close();
            } else {
                Exception error = null;
                if (transaction != null) {
                    try {
                        if (autoCommit) {
                            try {
                                transaction.Commit();
                            } catch (Exception ex) {
                                this.Trace("Failed to commit transaction. Error: " + StringUtil.GetErrorMessage(ex), LogLevelDetail);
                                error = ex;
                            }
                        } else {
                            try {
                                transaction.Rollback();
                            } catch (Exception ex) {
                                this.Trace("Unable to rollback transaction. Error: " + StringUtil.GetErrorMessage(ex), LogLevelDetail);
                                error = ex;
                            }
                        }
                    } finally {
                        transaction = null;
                    }
                }
                if (batch != null) {
                    try {
                        batch.ClearBatch();
                    } catch (Exception ex) {
                        this.Trace("Failed to clear batch. Error: " + StringUtil.GetErrorMessage(ex), LogLevelDetail);
                        error = ex;
                    }
                }
                try {
                    if (ownsConnection && Connection != null) {
                        if (Connection.State != ConnectionState.Closed) {
                            Connection.Close();
                            Connection.Dispose();
                        }
                    }
                } catch (Exception ex) {
                        error = ex;
                } finally {
                        Connection = null;
                }
                Log(LogLevelInfo, "The connection is disconnected.", new object[0]);
                if (error != null) {
                    throw error;
                }
            }
        }
        /// <summary>
        /// Makes sure the connection exists. When the connection type has a public TestConnection
        /// method, it is invoked by reflection. Any failure, with a TargetInvocationException
        /// unwrapped to its inner exception, is rethrown from the finally block as a ParseException
        /// prefixed with Test Connection.
        /// </summary>
        public void Open() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Open();
            } else {
                Exception error = null;
                try {
                    this.EnsureConnection();
                    this.Trace("Invoking testConnection", LogLevelVerbose);
                    MethodInfo testMethod = Connection.GetType().GetMethod("TestConnection");
                    if (testMethod != null) {
                        testMethod.Invoke(Connection, new Object[0]);
                    }
                    this.Trace("Success testConnection. ", LogLevelVerbose);
                } catch (Exception ex) {
                    if (ex is TargetInvocationException) {
                        error = ex.InnerException;
                    } else {
                        error = ex;
                    }
                } finally {
                    if (error != null) {
                        this.Trace("Error testConnection. ERROR:" + StringUtil.GetErrorMessage(error), LogLevelVerbose);
                        throw new ParseException("Test Connection: " + StringUtil.GetErrorMessage(error));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the schema half of the pair from GetReservedWords and caches the pair on the
        /// first call. Without the Quiet capability the pair is empty, so the result is null.
        /// </summary>
        public string GetDefaultSchema() {
            if (catalogAndSchema == null) {
                catalogAndSchema = this.GetReservedWords();
            }
            return catalogAndSchema[1];
        }
        private String[] catalogAndSchema = null;
        /// <summary>
        /// Returns a two-element array of catalog and schema, read from the server with the Quiet
        /// capability and two nulls otherwise.
        /// </summary>
        protected internal virtual String[] GetReservedWords() {
            if (this.CreateCapabilities().Quiet) {
                String[] result = this.ReadCatalogAndSchema();
                return result;
            } else {
                String[] empty = new String[2];
                return empty;
            }
        }
        /// <summary>
        /// Runs two queries. sys_options tells which connection property names hold the catalog and
        /// the schema; the defaults are catalog and schema. sys_connection_properties is then
        /// scanned for those names, and empty values become null. For example, if sys_options maps
        /// SchemaProperty to Owner, the schema comes from the Owner row. A query failure is traced
        /// and rethrown; a failure while closing the reader or the command is only traced.
        /// </summary>
        protected internal virtual String[] ReadCatalogAndSchema() {
            DbConnection connection = this.GetConnection();
            String catalogProperty = "catalog";
            String schemaProperty = "schema";
            String sql = "select * from sys_options";
            DbCommand command = null;
            DbDataReader reader = null;
            try {
                command = connection.CreateCommand();
                command.CommandText = sql;
                reader = command.ExecuteReader();
                while (reader.Read()) {
                    if (StringUtil.EqualsIgnoreCase(reader["Name"].ToString(), "CatalogProperty")) {
                        catalogProperty = StringUtil.DefaultIfEmpty(reader["Value"].ToString(), catalogProperty);
                    }
                    if (StringUtil.EqualsIgnoreCase(reader["Name"].ToString(), "SchemaProperty")) {
                        schemaProperty = StringUtil.DefaultIfEmpty(reader["Value"].ToString(), schemaProperty);
                    }
                }
            } catch (Exception ex) {
                this.Trace("Failed to get the sys_options info, error message: " + StringUtil.GetErrorMessage(ex), 3);
                throw;
            } finally {
                try {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (command != null) {
                        command.Dispose();
                    }
                } catch (Exception ex) {
                    this.Trace("Failed to close the result set after getting the sys_options info, error message: " + StringUtil.GetErrorMessage(ex), 3);
                }
            }
            sql = "select * from sys_connection_properties";
            try {
                command = connection.CreateCommand();
                command.CommandText = sql;
                reader = command.ExecuteReader();
                String catalog = null;
                String schema = null;
                while (reader.Read()) {
                    if (StringUtil.EqualsIgnoreCase(reader["Name"].ToString(), catalogProperty)) {
                        catalog = StringUtil.DefaultIfEmpty(reader["Value"].ToString(), (string)null);
                    } else {
                        if (StringUtil.EqualsIgnoreCase(reader["Name"].ToString(), schemaProperty)) {
                            schema = StringUtil.DefaultIfEmpty(reader["Value"].ToString(), (string)null);
                        }
                    }
                }
                String[] result = new String[2];
                result[0] = catalog;
                result[1] = schema;
                return result;
            } catch (Exception ex) {
                this.Trace("Failed to get the sys_connection_properties info, error message: " + StringUtil.GetErrorMessage(ex), 3);
                throw;
            } finally {
                try {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (command != null) {
                        command.Dispose();
                    }
                } catch (Exception ex) {
                    this.Trace("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil.GetErrorMessage(ex), 3);
                }
            }
        }
        /// <summary>
        /// The base root returns null; subclasses can override this and turn a reader into entries
        /// with ReadCatalogs.
        /// </summary>
        public virtual ProviderEntry[] GetDatabases() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetDatabases();
            }
            return null;
        }
        public virtual FieldGroup[] GetSchemas(string catalog) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetSchemas(catalog);
            }
            return null;
        }
        /// <summary>
        /// Lists tables and views through GetTableInfoList. A null types array means both kinds,
        /// and entries other than TABLE and VIEW are ignored. When table is given, only the first
        /// entry with that name, compared case-insensitively, is returned as a one-element array,
        /// or an empty array if none matches. Otherwise tables come before views.
        /// </summary>
        public virtual ColumnKey[] GetTables(string catalog, string schema, string table, string[] types) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetTables(catalog, schema, table, types);
            }
            this.EnsureConnection();
            this.Trace(StringUtil.Format("Invoking getTables({0}, {1})", catalog, schema), LogLevelVerbose);
            ColumnKey[] tables = new ColumnKey[0];
            ColumnKey[] views = new ColumnKey[0];
            if (types == null) {
                types = new string[]{"TABLE", "VIEW"};
            }
            for (int i = 0; i < types.Length; i++) {
                if (StringUtil.EqualsIgnoreCase("TABLE", types[i])) {
                    tables = this.GetTableInfoList(catalog, schema, table, true);
                }
                if (StringUtil.EqualsIgnoreCase("VIEW", types[i])) {
                    views = this.GetTableInfoList(catalog, schema, table, false);
                }
            }
            ColumnKey[] all = Concat(tables, views);
            if (!StringUtil.IsNullOrEmpty(table)) {
                foreach (ColumnKey item in all) {
                    if (StringUtil.EqualsIgnoreCase(item.GetTable(), table)) {
                        return new ColumnKey[]{item};
                    }
                }
                return new ColumnKey[0];
            }
            return all;
        }
        /// <summary>
        /// Loads the primary key names first; the base gives an empty list. It then reads the
        /// provider's Columns schema collection, restricted to catalog, schema and table, through
        /// ReadColumns.
        /// </summary>
        public virtual ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetColumns(catalog, schema, table, column);
            }
            this.EnsureConnection();
            this.Trace(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), LogLevelDetail);
            RecordList2<string> primaryKeys = this.GetPrimaryKeyNames(catalog, schema, table);
            ResultSetReader reader = new ResultSetReader(Connection.GetSchema("Columns", new string[]{catalog, schema, table}));
            return ReadColumns(reader, primaryKeys, catalog, schema, table);
        }
        public virtual ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetIndexes(catalog, schema, table);
            }
            return new ConnectionDescriptor[0];
        }
        public virtual ColumnDescriptor3[] GetProcedures(string catalog, string schema, string table, int kind) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetProcedures(catalog, schema, table, kind);
            }
            return new ColumnDescriptor3[0];
        }
        /// <summary>
        /// Finds the Indexes schema collection and the number of identifier parts its restrictions
        /// take, then builds the restrictions from the right. Three or more parts use catalog,
        /// schema and table; two use schema and table; one uses table only. If the provider lists
        /// no Indexes collection, parts stays -1 and the method returns null rather than an empty
        /// array.
        /// </summary>
        public virtual ParameterDescriptor[] GetKeys(string catalog, string schema, string table) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetKeys(catalog, schema, table);
            }
            this.EnsureConnection();
            this.Trace(StringUtil.Format("Invoking getIndexes({0}, {1}, {2})", catalog, schema, table), LogLevelVerbose);
            ResultSetReader reader = null;
            DataTable collections = Connection.GetSchema(DbMetaDataCollectionNames.MetaDataCollections);
            int parts = -1;
            for (int i = 0; i < collections.Rows.Count; i++) {
                if ("Indexes".Equals((string)collections.Rows[i]["CollectionName"], StringComparison.InvariantCultureIgnoreCase)) {
                    parts = (int)collections.Rows[i]["NumberOfIdentifierParts"];
                }
            }
            if (parts > 0) {
                string[] restrictions = null;
                if (parts >= 3) {
                    restrictions = new string[]{catalog, schema, table};
                } else if (parts == 2) {
                    restrictions = new string[]{schema, table};
                } else if (parts == 1) {
                    restrictions = new string[]{table};
                }
                reader = new ResultSetReader(Connection.GetSchema("INDEXES", restrictions));
            }
            if (reader == null) {
                this.Trace("Success getIndexes. Count: <Empty>.", LogLevelVerbose);
                return null;
            }
            return ReadIndexes(reader, catalog, schema);
        }
        /// <summary>
        /// Reads the provider's Procedures collection restricted to catalog and schema.
        /// GetProcedures then applies the name filter.
        /// </summary>
        public virtual SchemaEntry[] GetSequences(string catalog, string schema, string name) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetSequences(catalog, schema, name);
            }
            this.EnsureConnection();
            this.Trace(StringUtil.Format("Invoking getProcedures({0}, {1}, {2})", catalog, schema, name), LogLevelVerbose);
            ResultSetReader reader = new ResultSetReader(Connection.GetSchema("Procedures", new string[]{catalog, schema}));
            return GetProcedures(reader, catalog, schema, name);
        }
        /// <summary>
        /// Reads the provider's ProcedureParameters collection for catalog, schema and procedure
        /// name. ResolveProcedureParameters and GetProcedureParameterInfo call this to fetch
        /// parameter metadata.
        /// </summary>
        public virtual ColumnInfo2[] GetConstraints(string catalog, string schema, string name) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetConstraints(catalog, schema, name);
            }
            this.EnsureConnection();
            this.Trace(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, name), LogLevelVerbose);
            ResultSetReader reader = new ResultSetReader(Connection.GetSchema("ProcedureParameters", new string[]{catalog, schema, name}));
            return ReadProcedureParameters(reader, catalog, schema, name);
        }
        /// <summary>
        /// The base only checks the connection and returns an empty array.
        /// </summary>
        public virtual SchemaEntry[] GetTriggers(string catalog, string schema, string name) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetTriggers(catalog, schema, name);
            }
            this.EnsureConnection();
            this.Trace(StringUtil.Format("Invoking getFunctions({0}, {1}, {2})", catalog, schema, name), LogLevelVerbose);
            return new SchemaEntry[0];
        }
        public virtual ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string name) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetUniqueKeys(catalog, schema, name);
            }
            this.EnsureConnection();
            this.Trace(StringUtil.Format("Invoking getFunctionParameters({0}, {1}, {2})", catalog, schema, name), LogLevelVerbose);
            return new ColumnInfo2[0];
        }
        /// <summary>
        /// Runs one statement and returns its result. The SQL is the statement's raw text when
        /// tracing or the empty-named option is on (pass-through); otherwise it comes from
        /// ResolveSqlText, and index 4 marks a stored procedure call. Selects on a system table go
        /// to ExecuteMetadataQuery and identity selects go to GetLastResultSet before any command
        /// is built. Procedure calls, data-changing kinds and everything else each return a
        /// different result-set type.
        /// </summary>
        public virtual ResultSet CreateTable(EvdeFenStatement statement, TypedValueList parameters, int behavior) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.CreateTable(statement, parameters, behavior);
            }
            NamedItem item = statement.GetOptions();
            QualifiedName targetTable = null;
            if (item.GetTarget() != null && item.GetTarget().GetNode() != null) {
                targetTable = item.GetTarget().GetNode().GetTargetTable();
            }
            // Passing the target table lets EnsureConnection skip its closed-connection check for
            // the listed sys_ tables.
            this.EnsureConnection(targetTable);
            string sql = null;
            if (statement.IsTracing() || StringUtil.ToBool(database.GetConnectionOption(""), false)) {
                if (StringUtil.IsNullOrEmpty(item.GetTarget().GetText())) {
                    throw ResourceMessages.CreateException(GetProviderName(), "The query string is empty.", new object[0]);
                }
                sql = item.GetTarget().GetText();
                this.Trace("Invoking PassThrough query. SQL: " + sql, LogLevelVerbose);
            } else {
                sql = ResolveSqlText(item);
                if (item.GetIndex() == 4) {
                    // Unless validatestoredprocedureparameters is false, the caller's parameters
                    // are replaced by a list built from procedure metadata, in metadata order and
                    // with the metadata's types and directions.
                    if (StringUtil.ToBool(this.QuoteIdentifier("validatestoredprocedureparameters"), true)) {
                        parameters = ResolveProcedureParameters(sql, parameters);
                    }
                    sql = this.NormalizeName(sql, parameters);
                }
            }
            if (item.GetTarget() != null && item.GetTarget().AsSelect() != null) {
                SelectStatement select = item.GetTarget().AsSelect();
                string tableName = ((ColumnSchemaRow)select).GetFirstTableName();
                if (this.IsSystemTable(tableName)) {
                    return ExecuteMetadataQuery(item.GetTarget(), parameters, behavior);
                }
                if (select.IsIdentityQuery()) {
                    return this.GetLastResultSet(lastModifiedTable);
                }
            }
            DbCommand command = Connection.CreateCommand();
            command.CommandText = sql;
            if (item.GetIndex() == 4) {
                command.CommandType = CommandType.StoredProcedure;
            }
            if (transaction != null) {
                command.Transaction = transaction;
            }
            // A positive statement timeout takes precedence over the connection-level
            // commandTimeout.
            if (statement.GetQueryTimeout() > 0) {
                this.SetCommandTimeout(command, statement.GetQueryTimeout());
            } else {
                this.SetCommandTimeout(command, commandTimeout);
            }
            // Besides index 4, a statement whose target reports IsFatal is also run as a procedure
            // call when the Recursive capability is off.
            bool isProcedureCall = item.GetIndex() == 4 || (item.GetTarget().IsFatal() && !CreateCapabilities().Recursive);
            if (parameters != null && parameters.GetCount() > 0) {
                // Providers whose command type has a public BindByName property get it set to
                // true, so parameters bind by name rather than by position; other providers are
                // left alone.
                PropertyInfo bindByName = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
                if (bindByName != null) {
                    bindByName.SetValue(command, true, new object[0]);
                }
                if (isProcedureCall) {
                    ColumnInfo2[] infos = GetProcedureParameterInfo(item, parameters);
                    for (int i = 0; i < parameters.GetCount(); i++) {
                        TypedValue parameter = parameters.GetAt(i);
                        // A parameter whose scale field is 3, the return-value direction in
                        // BindParameter, is bound without metadata, so AddProcedureParameter gives
                        // it size int.MaxValue.
                        if (parameter.GetScale() == 3) {
                            AddProcedureParameter(command, parameter, null, i + 1);
                        } else {
                            AddProcedureParameter(command, parameter, infos[i], i + 1);
                        }
                    }
                } else {
                    for (int i = 0; i < parameters.GetCount(); i++) {
                        AddQueryParameter(command, parameters.GetAt(i), i + 1);
                    }
                }
            }
            // The multiple result set receives the command with its parameters still attached, so
            // output values can be read after execution; this method does not dispose the command.
            if (isProcedureCall) {
                return new DbMultipleResultSet(command, parameters, this);
            }
            CommandKind kind = item.GetTarget().GetKind();
            // These kinds change data or schema and return no rows, so they run through
            // ExecuteNonQuery. SELECT and any other kind fall through to ExecuteReader.
            bool isUpdate = kind == CommandKind.Update || kind == CommandKind.Upsert || kind == CommandKind.Delete || kind == CommandKind.Insert || kind == CommandKind.Merge || kind == CommandKind.Replace || kind == CommandKind.Truncate || kind == CommandKind.Alter || kind == CommandKind.Create || kind == CommandKind.Drop;
            if (isUpdate) {
                int affected = 0;
                try {
                    affected = command.ExecuteNonQuery();
                } catch (Exception ex) {
                    this.Trace(StringUtil.Format("Failed to execute {0}, {1}.", sql, StringUtil.GetErrorMessage(ex)), LogLevelInfo);
                    throw;
                } finally {
                    if (command != null) {
                        try {
                            command.Dispose();
                        } catch (Exception ex) {
                            this.Trace(StringUtil.Format("Failed to close statement {0}, {1}.", sql, StringUtil.GetErrorMessage(ex)), LogLevelInfo);
                        }
                        command = null;
                    }
                }
                // The table is remembered only when IsRoot returns true, that is when no
                // transaction is open on the root, so a later identity select can find it.
                if (item.GetTarget().GetNode() != null && IsRoot()) {
                    lastModifiedTable = statement.GetOptions().GetTarget().GetNode().GetTargetTable();
                }
                this.Trace(StringUtil.Format("Succeed to execute {0}, RowsAffected: {1}.", sql, affected.ToString()), LogLevelVerbose);
                return new ResultSetWrapper(affected, null);
            }
            try {
                // The integer behavior is cast straight to CommandBehavior, so callers pass its
                // flag values; 0 is CommandBehavior.Default.
                DbDataReader reader = command.ExecuteReader((CommandBehavior)behavior);
                // A null reader gives a result with count -1 and the command is disposed.
                // Otherwise the returned DbQueryResultSet takes over both the command and the
                // reader.
                if (reader == null) {
                    try {
                        return new ResultSetWrapper(-1, null);
                    } finally {
                        if (command != null) {
                            try {
                                command.Dispose();
                            } catch (Exception ex) {
                                this.Trace(StringUtil.Format("Failed to close statement {0}, {1}.", sql, StringUtil.GetErrorMessage(ex)), LogLevelInfo);
                            }
                            command = null;
                        }
                    }
                }
                this.Trace(StringUtil.Format("Succeed to execute {0}.", sql), LogLevelVerbose);
                return new DbQueryResultSet(command, reader, item.GetTarget().GetNode(), -1, this);
            } catch (Exception ex) {
                this.Trace(StringUtil.Format("Failed to execute {0}, {1}.", sql, StringUtil.GetErrorMessage(ex)), LogLevelInfo);
                if (command != null) {
                    try {
                        command.Dispose();
                    } catch (Exception) {
                        this.Trace(StringUtil.Format("Failed to execute {0}, {1}.", sql, StringUtil.GetErrorMessage(ex)), LogLevelInfo);
                    }
                    command = null;
                }
                throw;
            }
        }
        /// <summary>
        /// Creates the statement object for item on the root. Execute and GetLastResultSet go
        /// through it before calling CreateTable.
        /// </summary>
        public EvdeFenStatement CreateTableHandle(NamedItem item) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.CreateTableHandle(item);
            }
            return new CancelableQuery(database, item);
        }
        /// <summary>
        /// The base root has no scope to offer and returns null.
        /// </summary>
        public virtual DescriptorSet BeginScope(EvdeFenStatement statement) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.BeginScope(statement);
            }
            return null;
        }
        public virtual string GetDataAccessName() {
            string result = "RealDbDataAccess";
            return result;
        }
        /// <summary>
        /// This hook and the next forward to a parent and do nothing on a base root.
        /// </summary>
        public virtual void RestoreIndexesAfterWrite(QualifiedName table, QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.RestoreIndexesAfterWrite(table, options);
            }
        }
        public virtual void DisableIndexesBeforeWrite(QualifiedName table, QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.DisableIndexesBeforeWrite(table, options);
            }
        }
        public virtual IErrorReporter GetInternalColumnNames() {
            IErrorReporter result = null;
            return result;
        }
        /// <summary>
        /// Prepares options for a table write and hands them to the TableWriter planner, which is
        /// created on first use. Strict depends on whether Excludes contains bulkdelete (with style
        /// flag 4) or bulkinsert. For options that are not Cached, temp-table insert (mode 4) is
        /// tried first; if rejected, Cached is forced and the reason logged, and Cached options use
        /// action 0. Only when mode 4 was not taken is the requested action, read from
        /// options.Position beforehand, validated and its error thrown.
        /// </summary>
        public virtual ResultBuffer Synchronize(ResultSet source, QualifiedName table, QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.Synchronize(source, table, options);
            }
            if (planner == null) {
                planner = CreateLogger();
            }
            // Work is done on a clone so the caller's options keep their own Strict and Cached
            // values.
            QueryOptions copy = options.Clone();
            ExportSettings settings = CreateCapabilities();
            if (copy.HasStyleFlag(4)) {
                copy.Strict = settings.Excludes == null || StringUtil.IndexOf(settings.Excludes, "bulkdelete") > -1;
            } else {
                copy.Strict = settings.Excludes == null || StringUtil.IndexOf(settings.Excludes, "bulkinsert") > -1;
            }
            bool incremental = false;
            ((TableWriter)planner).SetAction(options.Position);
            int action = ((TableWriter)planner).GetAction();
            if (!copy.Cached) {
                Exception modeError = CheckTransferMode(4, copy);
                if (modeError == null) {
                    ((TableWriter)planner).SetAction(4);
                    incremental = true;
                } else {
                    copy.Cached = true;
                    this.Write(LogLevelDetail, LogEntry.SqlCacheLog.WithPrefix(GetConnectionId()), "Forced to apply the 'INCREMENTAL MODE' option. {0}", StringUtil.GetErrorMessage(modeError));
                }
            } else {
                ((TableWriter)planner).SetAction(0);
            }
            if (!incremental) {
                Exception actionError = CheckTransferMode(action, copy);
                if (actionError != null) {
                    throw actionError;
                }
            }
            return planner.Synchronize(source, table, copy);
        }
        /// <summary>
        /// On the root this first sets autoCommit to true, so the result equals whether no
        /// transaction is open. A later Close then commits any open transaction unless
        /// SetAutoCommit changes the flag again.
        /// </summary>
        public virtual bool IsRoot() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.IsRoot();
            }
            autoCommit = true;
            return autoCommit && transaction == null;
        }
        /// <summary>
        /// EnsureConnection runs first, so with no connection yet one is created through
        /// Initialize(false) before the flag is stored.
        /// </summary>
        public virtual void SetAutoCommit(bool value) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.SetAutoCommit(value);
            } else {
                EnsureConnection();
                autoCommit = value;
            }
        }
        /// <summary>
        /// Starts a transaction on the root connection with isolationLevel cast to IsolationLevel.
        /// While it is set, CreateTable, ExecuteSimpleQuery and batch preparation attach their
        /// commands to it.
        /// </summary>
        public virtual void BeginTransaction() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.BeginTransaction();
            } else {
                EnsureConnection();
                this.Trace("Invoking beginTransaction. SQL: ", LogLevelVerbose);
                transaction = Connection.BeginTransaction((IsolationLevel)isolationLevel);
            }
        }
        /// <summary>
        /// Commits and clears the transaction if one is open; without one it only checks the
        /// connection.
        /// </summary>
        public virtual void Commit() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Commit();
            } else {
                EnsureConnection();
                this.Trace("Invoking commitTransaction. ", LogLevelVerbose);
                if (transaction != null) {
                    transaction.Commit();
                    transaction = null;
                }
            }
        }
        public void Rollback() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Rollback();
            } else {
                EnsureConnection();
                this.Trace("Invoking rollbackTransaction. ", LogLevelVerbose);
                if (transaction != null) {
                    transaction.Rollback();
                    transaction = null;
                }
            }
        }
        /// <summary>
        /// Returns the isolation level of the open transaction as an integer, or the stored
        /// isolationLevel (-1 initially) when none is open.
        /// </summary>
        public int GetTransactionDepth() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetTransactionDepth();
            }
            EnsureConnection();
            return transaction != null ? (int)transaction.IsolationLevel : isolationLevel;
        }
        /// <summary>
        /// Stores level as the isolation level for the next BeginTransaction; a transaction that is
        /// already open is not changed.
        /// </summary>
        public void SetTimeout(int level) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.SetTimeout(level);
            } else {
                EnsureConnection();
                isolationLevel = level;
            }
        }
        /// <summary>
        /// Forwards to a parent and does nothing on a base root.
        /// </summary>
        public void Reset3() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Reset3();
            }
        }
        /// <summary>
        /// On the root, cancels the statement when it is a CancelableQuery, the type
        /// CreateTableHandle returns; any other statement type is ignored.
        /// </summary>
        public virtual void Attach(EvdeFenStatement statement) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Attach(statement);
            } else {
                CancelableQuery query = (object)statement as CancelableQuery;
                if (query != null) {
                    query.CancelQuery();
                }
            }
        }
        public IStatementBuilder GetInner() {
            IStatementBuilder result = null;
            return result;
        }
        public CookieJar GetConnectionProperties() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetConnectionProperties();
            }
            if (connectionProperties == null) {
                return new CookieJar();
            }
            return connectionProperties;
        }
        /// <summary>
        /// Parses Connection.ServerVersion into major and minor numbers and caches the result on
        /// the first call. For example, 15.2.1 gives major 15 and minor 2, a single part gives
        /// minor 0, and no parts gives 0.0. Throws when there is no connection.
        /// </summary>
        public virtual ServerVersion GetServerVersion() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetServerVersion();
            }
            if (Connection == null) {
                throw new DetailedException("RealDBException", "The connection is not open.");
            }
            if (serverVersion == null) {
                string version = Connection.ServerVersion;
                string[] parts = StringUtil.SplitTokens(version, true, ".");
                if (parts == null || parts.Length == 0) {
                    serverVersion = new ServerVersion(0, 0);
                } else if (parts.Length == 1) {
                    serverVersion = new ServerVersion(StringUtil.ParseInt(parts[0]), 0);
                } else {
                    serverVersion = new ServerVersion(StringUtil.ParseInt(parts[0]), StringUtil.ParseInt(parts[1]));
                }
            }
            return serverVersion;
        }
        /// <summary>
        /// The userconnectionid option, or an empty string, is used as the prefix of every log
        /// entry.
        /// </summary>
        public string GetConnectionId() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetConnectionId();
            }
            string id = this.QuoteIdentifier("userconnectionid");
            return id == null ? "" : id;
        }
        public int GetMetadataFlags() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetMetadataFlags();
            }
            return metadataFlags;
        }
        public void SetMetadataFlags(int flags) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.SetMetadataFlags(flags);
            } else {
                metadataFlags = flags;
            }
        }
        /// <summary>
        /// Stored on this instance without forwarding. Initialize passes it to the connection only
        /// when the Quiet capability is set.
        /// </summary>
        public void SetCustomizedLog(object log) {
            customizedLog = log;
        }
        /// <summary>
        /// Unlike SetCustomizedLog, this forwards to the parent, so the factory reaches the root's
        /// Initialize.
        /// </summary>
        public virtual void SetTokenStoreFactory(object factory) {
            DataAccessBase parentAccess = this.GetParent();
            if (null != parentAccess) {
                parentAccess.SetTokenStoreFactory(factory);
            } else {
                tokenStoreFactory = factory;
            }
        }
        public virtual void SetDriverPath(string path) {
            driverPath = path;
        }
        public virtual void SetConnectionSource(IConnectionSource source) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.SetConnectionSource(source);
            } else {
                connectionSource = source;
            }
        }
        /// <summary>
        /// A base root returns null, meaning no bulk writer is available.
        /// </summary>
        public virtual ArrayBulkWriter CreateBulkCopy(QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.CreateBulkCopy(options);
            }
            return null;
        }
        public virtual ChangeSyncStrategy CreateChangeSync(bool first, bool second, bool third) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.CreateChangeSync(first, second, third);
            }
            return null;
        }
        /// <summary>
        /// Overload without a table, so the closed-connection check always applies.
        /// </summary>
        public virtual void EnsureConnection() {
            this.EnsureConnection((QualifiedName)null);
        }
        /// <summary>
        /// Makes sure the root has a usable connection. Without a database it throws. Without a
        /// connection it runs Initialize(false), which creates the connection but does not open it.
        /// With a connection, a closed one throws unless the target table is one of the listed sys_
        /// tables, for which the check is skipped.
        /// </summary>
        public void EnsureConnection(QualifiedName table) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.EnsureConnection(table);
                return;
            }
            if (database == null) {
                throw ResourceMessages.CreateException(GetProviderName(), "The '{0}' connection is not opened", new object[]{GetProviderName()});
            }
            if (Connection == null) {
                Initialize(false);
            } else {
                bool isSystemTable = table != null && (StringUtil.EqualsIgnoreCase(table.GetName(), "sys_connection_props") || StringUtil.EqualsIgnoreCase(table.GetName(), "sys_connection_hierarchy") || StringUtil.EqualsIgnoreCase(table.GetName(), "sys_connection_properties") || StringUtil.EqualsIgnoreCase(table.GetName(), "sys_sqlinfo") || StringUtil.EqualsIgnoreCase(table.GetName(), "sys_information") || StringUtil.EqualsIgnoreCase(table.GetName(), "sys_options"));
                if (isSystemTable) {
                    return;
                }
                if (Connection.State == ConnectionState.Closed) {
                    throw ResourceMessages.CreateException(GetProviderName(), "The '{0}' connection is not opened", new object[]{GetProviderName() + "(internal)"});
                }
            }
        }
        /// <summary>
        /// The batch methods below all delegate to the BatchManager held by the root.
        /// </summary>
        public void AddBatch(EvdeFenStatement statement, ParsedStatement query) {
            GetBatch().AddBatch(statement, query);
        }
        public void AddBatch(EvdeFenStatement statement, ParsedStatement query, TypedValueList parameters) {
            GetBatch().AddBatch(statement, query, parameters);
        }
        public void ClearBatch() {
            GetBatch().ClearBatch();
        }
        public int[] ExecuteBatch() {
            return GetBatch().ExecuteBatch();
        }
        public int GetUpdateCount(int index) {
            return GetBatch().GetUpdateCount(index);
        }
        public System.Exception GetBatchError(int index) {
            return GetBatch().GetBatchError(index);
        }
        public int GetBatchSize() {
            return GetBatch().GetBatchSize();
        }
        /// <summary>
        /// Accepts and ignores every option.
        /// </summary>
        public void SetBatchOption(string name, string value) {
        }
        public DbConnection GetConnection() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetConnection();
            }
            return Connection;
        }
        public ConnectionFactory GetConnectionFactory() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetConnectionFactory();
            }
            return connectionFactory;
        }
        /// <summary>
        /// Returns true when the root has no Excludes list. Otherwise each set bit maps to a
        /// keyword (1 CREATE, 2 ALTER, 4 DROP) and counts as supported only when that keyword is
        /// found in Excludes. Bits are cleared one at a time and the loop stops at the first
        /// unsupported one, so flags 5 need both CREATE and DROP. Any bit above 4 makes the result
        /// false, and flags 0 returns true.
        /// </summary>
        public bool SupportsDdl(int flags) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.SupportsDdl(flags);
            }
            ExportSettings settings = CreateCapabilities();
            if (settings.Excludes == null) {
                return true;
            }
            bool supported = true;
            while (supported && flags > 0) {
                if ((flags & 1) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "CREATE") > -1;
                    flags &= -2;
                } else if ((flags & 2) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "ALTER") > -1;
                    flags &= -3;
                } else if ((flags & 4) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "DROP") > -1;
                    flags &= -5;
                } else {
                    supported = false;
                }
            }
            return supported;
        }
        /// <summary>
        /// Uses the same bit loop as SupportsDdl with the keywords INSERT (1), UPDATE (2), DELETE
        /// (4), BULKUPSERT (8) and MERGE (16); any bit above 16 makes the result false.
        /// </summary>
        public bool SupportsDml(int flags) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.SupportsDml(flags);
            }
            ExportSettings settings = CreateCapabilities();
            if (settings.Excludes == null) {
                return true;
            }
            bool supported = true;
            while (supported && flags > 0) {
                if ((flags & 1) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "INSERT") > -1;
                    flags &= -2;
                } else if ((flags & 2) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "UPDATE") > -1;
                    flags &= -3;
                } else if ((flags & 4) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "DELETE") > -1;
                    flags &= -5;
                } else if ((flags & 8) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "BULKUPSERT") > -1;
                    flags &= -9;
                } else if ((flags & 16) > 0) {
                    supported = StringUtil.IndexOf(settings.Excludes, "MERGE") > -1;
                    flags &= -17;
                } else {
                    supported = false;
                }
            }
            return supported;
        }
        /// <summary>
        /// When a positive maxNameLength is set and exceeded, shortens the table name through
        /// ShortenName and rebuilds the name with all its other parts. The alias is kept only when
        /// HasDistinctAlias is true and is set to null otherwise. Without a limit, the same object
        /// is returned.
        /// </summary>
        public virtual QualifiedName QualifyName(QualifiedName table, bool shorten) {
            string name = table.GetName();
            if (maxNameLength > 0 && name.Length > maxNameLength) {
                name = ShortenName(name, maxNameLength);
                if (table.HasDistinctAlias()) {
                    return QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).WithAlias(table.GetAlias()).WithCondition(table.GetCondition()).WithParent(table.GetParent()).WithSource(table.GetSource()).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
                }
                return QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).WithAlias((string)null).WithCondition(table.GetCondition()).WithParent(table.GetParent()).WithSource(table.GetSource()).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
            }
            return table;
        }
        /// <summary>
        /// The three merge hooks work only through a parent or a subclass override; a base root
        /// throws NativeExecuteException.
        /// </summary>
        public virtual void MergeTempTable(QualifiedName source, QualifiedName target, QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.MergeTempTable(source, target, options);
            } else {
                throw new NativeExecuteException(ResourceMessages.Format("The merge operation is not supported in {0} data base.", new object[]{GetProviderName()}));
            }
        }
        public virtual void MergeIntoTable(QualifiedName source, QualifiedName target, ConnectionSettings5[] sourceColumns, ConnectionSettings5[] targetColumns, QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.MergeIntoTable(source, target, sourceColumns, targetColumns, options);
            } else {
                throw new NativeExecuteException(ResourceMessages.Format("The merge operation is not supported in {0} data base.", new object[]{GetProviderName()}));
            }
        }
        public virtual void ResetReplicationState(QualifiedName source, QualifiedName target, QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.ResetReplicationState(source, target, options);
            } else {
                throw new NativeExecuteException(ResourceMessages.Format("The merge operation is not supported in {0} data base.", new object[]{GetProviderName()}));
            }
        }
        /// <summary>
        /// Builds DROP TABLE with an optional IF EXISTS, parses it with the factory's dialect and
        /// runs it through Execute. Failures are wrapped in a DetailedException tagged CDC
        /// Destination.
        /// </summary>
        public virtual void DropTableIfExists(QualifiedName table, bool ifExists) {
            string sql = "DROP TABLE " + (ifExists ? "IF EXISTS " : "") + QuoteName(table);
            TableRequest request = new TableRequest(new TokenStream(sql), connectionFactory.GetDialect());
            NamedItem item = new NamedItem(new ParsedStatement((ColumnSchemaRow)request), 1);
            try {
                Execute(item, (TypedValueList)null, 0);
            } catch (Exception ex) {
                throw new DetailedException("[CDC Destination]", "Failed to drop table '" + QuoteName(table) + "', error: " + StringUtil.GetErrorMessage(ex), ex);
            }
        }
        public virtual string GetDefaultClause(bool temporary) {
            string result = "TEMPORARY";
            return result;
        }
        /// <summary>
        /// Runs CREATE [modifier] TABLE name AS (select) as a native statement. With temporary
        /// true, the modifier comes from GetDefaultClause, which is TEMPORARY in the base.
        /// </summary>
        public virtual void CreateTempTable(QualifiedName table, string selectSql, string keyColumns, bool temporary) {
            string tableName = QuoteName(table);
            string modifier = temporary ? GetDefaultClause(true) : "";
            string sql = string.Concat(new string[]{"CREATE ", modifier, " TABLE ", tableName, " AS (", selectSql, ")"});
            try {
                Execute(new NamedItem(new ParsedStatement(sql, (ColumnSchemaRow)null, CommandKind.Native), 1), (TypedValueList)null, 0);
            } catch (Exception ex) {
                throw new DetailedException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil.GetErrorMessage(ex), ex);
            }
        }
        /// <summary>
        /// Builds an UPDATE ... FROM join that sets flagColumn to the converted true value on every
        /// target row that matches the source on all key columns. For quoted table T, flag del,
        /// source S and keys id and ts, the text is UPDATE T SET del = &lt;true&gt; FROM (S) DR
        /// WHERE T.id = DR.id AND T.ts = DR.ts.
        /// </summary>
        public virtual string BuildUpdateJoinSql(QualifiedName table, string flagColumn, string sourceSql, RecordList2<string> keyColumns) {
            string tableName = QuoteName(table);
            SqlBuilder sql = new SqlBuilder().Append("UPDATE ").Append(tableName).Append(" SET ").Append(flagColumn).Append(" = ").Append(this.ConvertValue((object)true, 3, 0)).Append(" FROM (").Append(sourceSql).Append(") DR WHERE ");
            for (int i = 0; i < keyColumns.Length(); i++) {
                string key = keyColumns.GetAt(i);
                if (i > 0) {
                    sql.Append(" AND ");
                }
                sql.Append(tableName).Append(".").Append(key).Append(" = DR.").Append(key);
            }
            return sql.ToString();
        }
        /// <summary>
        /// Hook for providers that stage rows in an indexed temp table. A null result makes
        /// MergeDeleteRows and MergeDeleteFlagged use the select text inline.
        /// </summary>
        public virtual QualifiedName CreateTempTableWithIndex(QualifiedName table, string selectSql, RecordList2<string> keyColumns) {
            QualifiedName result = null;
            return result;
        }
        /// <summary>
        /// Derives a name suffix from catalog_schema_table so temp tables for different targets get
        /// different names; a negative hash is negated.
        /// </summary>
        public string GetTableHash(string catalog, string schema, string table) {
            int hash = string.Concat(new string[]{catalog, "_", schema, "_", table}).GetHashCode();
            return (hash > 0 ? hash : -hash).ToString();
        }
        /// <summary>
        /// Key columns come from options.Columns when Width is 1. Otherwise they are the target's
        /// columns whose AllowBatch() is true, the flag the column trace logs as IsKey. Each name
        /// is quoted, and names are joined with a comma and a space.
        /// </summary>
        private SqlBuilder BuildKeyColumnList(QualifiedName target, QueryOptions options) {
            SqlBuilder keys = new SqlBuilder();
            if (options.Width == 1 && options.Columns != null) {
                foreach (string column in options.Columns) {
                    if (keys.Length() > 0) {
                        keys.Append(", ");
                    }
                    keys.Append(this.QuoteColumn(column));
                }
            } else {
                ConnectionSettings5[] columns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
                foreach (ConnectionSettings5 column in columns) {
                    if (column.AllowBatch()) {
                        if (keys.Length() > 0) {
                            keys.Append(", ");
                        }
                        keys.Append(this.QuoteColumn(column.GetPassword()));
                    }
                }
            }
            return keys;
        }
        /// <summary>
        /// For each key group, keeps the row with the highest version value and merges those rows
        /// into target. The inner select takes MAX(version) grouped by the keys and is joined back
        /// to the source on version to fetch whole rows; the version column itself is left out of
        /// the copied list. Rows pass through a temp table named t_temp_all_rows_ plus the table
        /// hash. It is dropped before creation and again in finally, where drop errors are ignored.
        /// </summary>
        public virtual void MergeAllRows(QualifiedName source, ConnectionSettings5[] columns, string versionColumn, QualifiedName target, QueryOptions options) {
            SqlBuilder keys = BuildKeyColumnList(target, options);
            string sourceName = QuoteName(source);
            string version = this.QuoteColumn(versionColumn);
            SqlBuilder latest = new SqlBuilder().Append("SELECT MAX(").Append(version).Append(") ").Append(version).Append(" FROM ").Append(sourceName).Append(" GROUP BY ").Append(keys.ToString());
            SqlBuilder select = new SqlBuilder();
            select.Append("SELECT ");
            for (int i = 0; i < columns.Length; i++) {
                if (!columns[i].GetPassword().Equals(versionColumn)) {
                    if (i > 0) {
                        select.Append(", ");
                    }
                    select.Append("B.").Append(this.QuoteColumn(columns[i].GetPassword()));
                }
            }
            select.Append(" FROM (").Append(latest).Append(") A INNER JOIN ").Append(sourceName).Append(" B ON A.").Append(version).Append(" = B.").Append(version);
            string tempName = "t_temp_all_rows_" + this.GetTableHash(target.GetCatalog(), target.GetSchema(), target.GetName());
            QualifiedName tempTable = QualifiedName.BeginWithParts(target.GetCatalog(), target.GetSchema(), tempName).Build();
            DropTableIfExists(tempTable, true);
            CreateTempTable(tempTable, select.ToString(), keys.ToString(), options.Persist);
            try {
                MergeTempTable(tempTable, target, options);
            } catch (Exception ex) {
                throw new DetailedException("[CDC Destination]", "Failed to merge table rows, error: " + StringUtil.GetErrorMessage(ex), ex);
            } finally {
                try {
                    DropTableIfExists(tempTable, true);
                } catch (Exception) {
                }
            }
        }
        /// <summary>
        /// Follows the same steps as MergeAllRows, except that the latest-version subquery only
        /// looks at source rows whose _cdatasync_deleted flag equals the converted false value. The
        /// temp table name also goes through QualifyName so it respects maxNameLength.
        /// </summary>
        public virtual void MergeInsertUpdateRows(QualifiedName source, ConnectionSettings5[] columns, string versionColumn, QualifiedName target, QueryOptions options) {
            SqlBuilder keys = BuildKeyColumnList(target, options);
            string sourceName = QuoteName(source);
            string version = this.QuoteColumn(versionColumn);
            SqlBuilder latest = new SqlBuilder().Append("SELECT MAX(").Append(version).Append(") ").Append(version).Append(" FROM ").Append(sourceName).Append(" S WHERE S.").Append(this.QuoteColumn("_cdatasync_deleted")).Append(" = ").Append(this.ConvertValue((object)false, 3, 0).ToString()).Append(" GROUP BY ").Append(keys.ToString());
            SqlBuilder select = new SqlBuilder();
            select.Append("SELECT ");
            for (int i = 0; i < columns.Length; i++) {
                if (!columns[i].GetPassword().Equals(versionColumn)) {
                    if (i > 0) {
                        select.Append(", ");
                    }
                    select.Append("B.").Append(this.QuoteColumn(columns[i].GetPassword()));
                }
            }
            select.Append(" FROM (").Append(latest).Append(") A INNER JOIN ").Append(sourceName).Append(" B ON A.").Append(version).Append(" = B.").Append(version);
            string tempName = "t_temp_insert_update_" + this.GetTableHash(target.GetCatalog(), target.GetSchema(), target.GetName());
            QualifiedName tempTable = QualifiedName.BeginWithParts(target.GetCatalog(), target.GetSchema(), tempName).Build();
            tempTable = QualifyName(tempTable, true);
            DropTableIfExists(tempTable, true);
            CreateTempTable(tempTable, select.ToString(), keys.ToString(), options.Persist);
            try {
                MergeTempTable(tempTable, target, options);
            } catch (Exception ex) {
                throw new DetailedException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil.GetErrorMessage(ex), ex);
            } finally {
                try {
                    DropTableIfExists(tempTable, true);
                } catch (Exception) {
                }
            }
        }
        /// <summary>
        /// Marks target rows as deleted rather than removing them. It picks the latest version per
        /// key among the source rows, keeps those flagged deleted, and runs BuildUpdateJoinSql to
        /// set _cdatasync_deleted to true on the matching target rows. Key names are collected
        /// already quoted, so the join compares quoted columns on both sides. When
        /// CreateTempTableWithIndex returns null, the select is used inline as the join source.
        /// </summary>
        public virtual void MergeDeleteRows(QualifiedName source, ConnectionSettings5[] columns, string versionColumn, QualifiedName target, QueryOptions options) {
            SqlBuilder keys = new SqlBuilder();
            RecordList2<string> keyNames = new RecordList2<string>();
            if (options.Width == 1 && options.Columns != null) {
                foreach (string column in options.Columns) {
                    if (keys.Length() > 0) {
                        keys.Append(", ");
                    }
                    keys.Append(this.QuoteColumn(column));
                    keyNames.Add(this.QuoteColumn(column));
                }
            } else {
                ConnectionSettings5[] targetColumns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
                foreach (ConnectionSettings5 column in targetColumns) {
                    if (column.AllowBatch()) {
                        if (keys.Length() > 0) {
                            keys.Append(", ");
                        }
                        keys.Append(this.QuoteColumn(column.GetPassword()));
                        keyNames.Add(this.QuoteColumn(column.GetPassword()));
                    }
                }
            }
            string sourceName = QuoteName(source);
            string version = this.QuoteColumn(versionColumn);
            SqlBuilder latest = new SqlBuilder().Append("SELECT MAX(").Append(version).Append(") ").Append(version).Append(" FROM ").Append(sourceName).Append(" GROUP BY ").Append(keys.ToString());
            SqlBuilder select = new SqlBuilder();
            select.Append("SELECT ");
            for (int i = 0; i < columns.Length; i++) {
                if (i > 0) {
                    select.Append(", ");
                }
                select.Append("B.").Append(this.QuoteColumn(columns[i].GetPassword()));
            }
            string deletedColumn = this.QuoteColumn("_cdatasync_deleted");
            select.Append(" FROM (").Append(latest).Append(") A INNER JOIN ").Append(sourceName).Append(" B ON A.").Append(version).Append(" = B.").Append(version).Append(" AND B.").Append(deletedColumn).Append(" = ").Append(this.ConvertValue((object)true, 3, 0).ToString());
            QualifiedName tempTable = CreateTempTableWithIndex(target, select.ToString(), keyNames);
            if (tempTable != null) {
                tempTable = QualifyName(tempTable, true);
            }
            string deletedSource = tempTable != null ? QuoteName(tempTable) : select.ToString();
            string sql = BuildUpdateJoinSql(target, deletedColumn, deletedSource, keyNames);
            try {
                Execute(new NamedItem(new ParsedStatement(sql, (ColumnSchemaRow)null, CommandKind.Native), 1), (TypedValueList)null, 0);
            } catch (Exception ex) {
                throw new DetailedException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil.GetErrorMessage(ex), ex);
            } finally {
                try {
                    if (tempTable != null) {
                        DropTableIfExists(tempTable, true);
                    }
                } catch (Exception) {
                }
            }
        }
        /// <summary>
        /// Builds SELECT * FROM source WHERE _cdatasync_deleted = false through the dialect's
        /// syntax tree and formatter instead of string concatenation, then stages and merges as
        /// MergeInsertUpdateRows does. There is no latest-version filter, so every row not flagged
        /// deleted is merged.
        /// </summary>
        public virtual void MergeInsertUpdateFlagged(QualifiedName source, QualifiedName target, QueryOptions options) {
            DerivedTable query = new DerivedTable(connectionFactory.GetDialect());
            ItemList2<SqlNode> selected = new ItemList2<SqlNode>();
            selected.Add(new WildcardSource());
            query.SetColumns(selected);
            query.SetFrom(source);
            query.SetWhere(new ComparePredicate(new ColumnExpression("_cdatasync_deleted"), ComparisonKind.Equal, new ValueExpression(LiteralKind.Boolean, StringUtil.ToText(this.ConvertValue((object)false, 3, 0)))));
            IdentifierFormatter formatter = IdentifierFormatter.Create(connectionFactory.GetDialect());
            formatter.Format(query);
            string selectSql = formatter.GetText();
            SqlBuilder keys = BuildKeyColumnList(target, options);
            string tempName = "t_temp_insert_update_" + this.GetTableHash(target.GetCatalog(), target.GetSchema(), target.GetName());
            QualifiedName tempTable = QualifiedName.BeginWithParts(target.GetCatalog(), target.GetSchema(), tempName).Build();
            tempTable = QualifyName(tempTable, true);
            DropTableIfExists(tempTable, true);
            CreateTempTable(tempTable, selectSql, keys.ToString(), options.Persist);
            try {
                MergeTempTable(tempTable, target, options);
            } catch (Exception ex) {
                throw new DetailedException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil.GetErrorMessage(ex), ex);
            } finally {
                try {
                    DropTableIfExists(tempTable, true);
                } catch (Exception) {
                }
            }
        }
        /// <summary>
        /// Selects the key columns of source rows flagged deleted, through the syntax tree, and
        /// marks the matching target rows deleted through BuildUpdateJoinSql. Keys are chosen as in
        /// BuildKeyColumnList, and the target's columns are read even when options.Columns supplies
        /// the keys.
        /// </summary>
        public virtual void MergeDeleteFlagged(QualifiedName source, QualifiedName target, QueryOptions options) {
            ConnectionSettings5[] targetColumns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
            ItemList2<SqlNode> selected = new ItemList2<SqlNode>();
            RecordList2<string> keyNames = new RecordList2<string>();
            if (options.Width == 1 && options.Columns != null) {
                foreach (string column in options.Columns) {
                    selected.Add(new ColumnExpression(column));
                    keyNames.Add(this.QuoteColumn(column));
                }
            } else {
                foreach (ConnectionSettings5 column in targetColumns) {
                    if (column.AllowBatch()) {
                        selected.Add(new ColumnExpression(column.GetPassword()));
                        keyNames.Add(this.QuoteColumn(column.GetPassword()));
                    }
                }
            }
            DerivedTable query = new DerivedTable(connectionFactory.GetDialect());
            query.SetColumns(selected);
            query.SetFrom(source);
            query.SetWhere(new ComparePredicate(new ColumnExpression("_cdatasync_deleted"), ComparisonKind.Equal, new ValueExpression(LiteralKind.Boolean, StringUtil.ToText(this.ConvertValue((object)true, 3, 0)))));
            IdentifierFormatter formatter = IdentifierFormatter.Create(connectionFactory.GetDialect());
            formatter.Format(query);
            string selectSql = formatter.GetText();
            QualifiedName tempTable = CreateTempTableWithIndex(target, selectSql, keyNames);
            if (tempTable != null) {
                tempTable = QualifyName(tempTable, true);
            }
            string deletedSource = tempTable != null ? QuoteName(tempTable) : selectSql;
            string sql = BuildUpdateJoinSql(target, "_cdatasync_deleted", deletedSource, keyNames);
            try {
                Execute(new NamedItem(new ParsedStatement(sql, (ColumnSchemaRow)null, CommandKind.Native), 1), (TypedValueList)null, 0);
            } catch (Exception ex) {
                throw new DetailedException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil.GetErrorMessage(ex), ex);
            } finally {
                try {
                    if (tempTable != null) {
                        DropTableIfExists(tempTable, true);
                    }
                } catch (Exception) {
                }
            }
        }
        /// <summary>
        /// A base root throws; only a parent or a subclass override can create the staging table.
        /// </summary>
        public virtual QualifiedName CreateTempTable(QualifiedName source, QualifiedName target, bool temporary, QueryOptions options) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.CreateTempTable(source, target, temporary, options);
            }
            throw new NativeExecuteException(ResourceMessages.Format("The create temp table operation is not supported in {0} data base.", new object[]{GetProviderName()}));
        }
        /// <summary>
        /// A base root throws; rows is assigned only through a parent.
        /// </summary>
        public virtual DbCommand CreateUpsertCommand(QualifiedName table, ConnectionSettings5[] columns, int[] mapping, out DataTable rows) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.CreateUpsertCommand(table, columns, mapping, out rows);
            }
            throw new NativeExecuteException(ResourceMessages.Format("'{0}' operation is not supported in '{1}' database.", new object[]{"Prepare Upsert Statement", GetProviderName()}));
        }
        public virtual void AddRow(DataTable rows, object[] values) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.AddRow(rows, values);
            } else {
                throw new NativeExecuteException(ResourceMessages.Format("'{0}' operation is not supported in '{1}' database.", new object[]{"Set Upsert Statement Parameters", GetProviderName()}));
            }
        }
        /// <summary>
        /// Renders a syntax node as provider SQL. The row loader visits the statement first. The
        /// node is then formatted with a copy of nameOptions that forces quoting of identifiers and
        /// table names, and the text is parsed again and rendered by the connection factory.
        /// Working on a copy keeps the forced quoting out of the shared nameOptions.
        /// </summary>
        public virtual string RenderQuery(ColumnSchemaRow node) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.RenderQuery(node);
            }
            ParsedStatement statement = new ParsedStatement(node);
            if (rowLoader != null) {
                rowLoader.VisitNode(statement);
            }
            IdentifierFormatter formatter = IdentifierFormatter.CreateDefault();
            NameCaseOptions options = nameOptions.Clone();
            options.SetQuoteIdentifiers(true);
            options.SetQuoteTableNames(true);
            formatter.SetNameCase(options);
            formatter.Format(statement.GetNode());
            string sql = formatter.GetText();
            return connectionFactory.Render(ParsedStatement.ParseSingleWithEnvironment(sql, formatter.GetEnvironment()));
        }
        public virtual void CheckReplication(QualifiedName table) {
        }
        /// <summary>
        /// Trace and Log prefix the message with RealDB and the provider name and send it to Write
        /// on the root.
        /// </summary>
        public void Trace(string message, int level) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Trace(message, level);
            } else {
                this.Write(level, LogEntry.CoreLog.WithPrefix(GetConnectionId()), "[RealDB:" + GetProviderName() + "]" + message, new object[0]);
            }
        }
        public void Log(int level, string message, params object[] args) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Log(level, message, args);
            } else {
                this.Write(level, LogEntry.CoreLog.WithPrefix(GetConnectionId()), "[RealDB:" + GetProviderName() + "]" + message, args);
            }
        }
        /// <summary>
        /// Forwards to the root, which writes to the database event log only when both the database
        /// and its log exist; otherwise the entry is dropped.
        /// </summary>
        public void Write(int level, IStringBuilderChain entry, string message, params object[] args) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.Write(level, entry, message, args);
            } else {
                if (database != null && database.GetEventLog() != null) {
                    database.GetEventLog().Log(level, entry, message, args);
                }
            }
        }
        public virtual void LockTables(RecordList2<QualifiedName> tables, int mode) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.LockTables(tables, mode);
            } else {
                throw new NativeExecuteException("Locking tables is not supported.");
            }
        }
        /// <summary>
        /// A base root throws.
        /// </summary>
        public virtual void CommitTransaction() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                parentAccess.CommitTransaction();
            } else {
                throw new NativeExecuteException("Unlocking tables is not supported.");
            }
        }
        /// <summary>
        /// The base returns an empty list, so GetColumns marks no column as a key unless a subclass
        /// overrides this.
        /// </summary>
        internal virtual RecordList2<string> GetPrimaryKeyNames(string catalog, string schema, string table) {
            RecordList2<string> result = new RecordList2<string>();
            return result;
        }
        /// <summary>
        /// Runs sql with the given parameters and returns a reader wrapper, which the caller must
        /// close. The SQL is parsed only to find its target table for EnsureConnection and is sent
        /// unchanged. Parameters are bound as CreateTable binds query parameters, and BindByName is
        /// set when the provider has it.
        /// </summary>
        public ResultSetReader ExecuteSimpleQuery(string sql, TypedValueList parameters) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.ExecuteSimpleQuery(sql, parameters);
            }
            ParsedStatement statement = ParsedStatement.ParseSingle(sql);
            QualifiedName table = null;
            if (statement.GetNode() != null) {
                table = statement.GetNode().GetTargetTable();
            }
            this.EnsureConnection(table);
            DbCommand command = Connection.CreateCommand();
            command.CommandText = sql;
            if (transaction != null) {
                command.Transaction = transaction;
            }
            PropertyInfo bindByName = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
            if (bindByName != null) {
                bindByName.SetValue(command, true, new object[0]);
            }
            this.SetCommandTimeout(command, commandTimeout);
            if (parameters != null && parameters.GetCount() > 0) {
                for (int i = 0; i < parameters.GetCount(); i++) {
                    AddQueryParameter(command, parameters.GetAt(i), i + 1);
                }
            }
            this.Trace("Invoking executeSimpleQuery. SQL: " + sql, LogLevelVerbose);
            DbDataReader reader = command.ExecuteReader();
            return new ResultSetReader(reader);
        }
        /// <summary>
        /// The fourth restriction selects BASE TABLE or VIEW from the Tables schema collection.
        /// </summary>
        protected internal virtual ColumnKey[] GetTableInfoList(string catalog, string schema, string table, bool isTable) {
            ResultSetReader reader = new ResultSetReader(Connection.GetSchema("Tables", new string[]{catalog, schema, table, isTable ? "BASE TABLE" : "VIEW"}));
            return ReadTables(reader, catalog, schema, isTable);
        }
        /// <summary>
        /// Copies first and then second into a new array; neither input may be null.
        /// </summary>
        protected internal ColumnKey[] Concat(ColumnKey[] first, ColumnKey[] second) {
            ColumnKey[] result = new ColumnKey[first.Length + second.Length];
            for (int i = 0; i < first.Length; i++) {
                result[i] = first[i];
            }
            for (int i = 0; i < second.Length; i++) {
                result[first.Length + i] = second[i];
            }
            return result;
        }
        /// <summary>
        /// Time values (type code 17) are read as text, have their UTC offset normalized and are
        /// parsed as TimeOfDay. Every other code returns the provider's value as it is.
        /// </summary>
        protected internal virtual object ReadValue(IDataReader reader, int index, int typeCode) {
            object value;
            if (typeCode == 17) {
                string text = reader.GetString(index);
                text = SchemaUtilities.NormalizeUtcOffset(text);
                value = TimeOfDay.Parse(text);
            } else {
                value = reader.GetValue(index);
            }
            return value;
        }
        /// <summary>
        /// Starts from the factory's default options and applies the storeslowercaseidentifiers and
        /// storesuppercaseidentifiers options, both false when missing.
        /// </summary>
        public virtual NameCaseOptions GetNameOptions() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetNameOptions();
            }
            NameCaseOptions options = connectionFactory.CreateNameOptions();
            options.SetStoresLowerCase(StringUtil.ToBool(this.QuoteIdentifier("storeslowercaseidentifiers"), false));
            options.SetStoresUpperCase(StringUtil.ToBool(this.QuoteIdentifier("storesuppercaseidentifiers"), false));
            return options;
        }
        /// <summary>
        /// Cuts value to maxLength characters and sets truncated[0] when it is longer. A shorter
        /// value comes back unchanged and the flag is not touched. The caller supplies the
        /// one-element array.
        /// </summary>
        public virtual string TruncateUtf8(string value, int maxLength, bool[] truncated) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.TruncateUtf8(value, maxLength, truncated);
            }
            if (value.Length > maxLength) {
                truncated[0] = true;
                return StringSlicer.Substring(value, 0, maxLength);
            }
            return value;
        }
        /// <summary>
        /// Builds result column descriptions from the reader's schema table, one per field in field
        /// order. The table name comes from the parsed query when its column count equals the field
        /// count, and otherwise from BaseTableName or TableName. The type code comes from the CLR
        /// DataType through GetSqlDbType, refined by DataTypeName for date-time columns, or from
        /// DataTypeName alone when DataType is DBNull. Optional schema columns use defaults when
        /// absent, and nullability defaults to the opposite of isKey.
        /// </summary>
        protected internal virtual RecordList2<ExtendedSettings> ReadColumnSchema(IDataReader reader, ColumnSchemaRow query) {
            RecordList2<ExtendedSettings> result = new RecordList2<ExtendedSettings>();
            DataTable schema = reader.GetSchemaTable();
            if (schema == null) {
                return result;
            }
            int fieldCount = reader.FieldCount;
            bool hasTypeName = schema.Columns.Contains("DataTypeName");
            for (int i = 0; i < fieldCount; i++) {
                int ordinal = i;
                DataRow row = schema.Rows[ordinal];
                string catalog = null;
                try {
                    // The catalog and table-name lookups are wrapped in try blocks because a
                    // schema table may lack those columns, and indexing a missing DataRow column
                    // throws.
                    catalog = row["BaseCatalogName"] as string;
                } catch (Exception) {
                }
                string schemaName = row["BaseSchemaName"] as string;
                string tableName = null;
                string tableAlias = null;
                if (query != null && query.GetColumns() != null && query.GetColumns().GetCount() == fieldCount) {
                    QualifiedName table = GetColumnTable(query, i);
                    if (table != null) {
                        tableName = table.GetName();
                        tableAlias = table.GetAlias();
                    }
                }
                if (tableName == null) {
                    try {
                        tableName = row["BaseTableName"] as string;
                    } catch {
                        try {
                            tableName = row["TableName"] as string;
                        } catch {
                        }
                    }
                    tableAlias = tableName;
                }
                string columnName = row["ColumnName"] as string;
                bool isKey = schema.Columns.IndexOf("IsKey") > -1 ? ToBool(row["IsKey"], false) : false;
                int typeCode = 16;
                if (System.DBNull.Value.Equals(row["DataType"])) {
                    if (hasTypeName && !System.DBNull.Value.Equals(row["DataTypeName"])) {
                        typeCode = GetDbTypeCode((string)row["DataTypeName"]);
                    } else {
                        typeCode = 16;
                    }
                } else {
                    Type type = (Type)row["DataType"];
                    typeCode = GetSqlDbType(type);
                    if (typeCode == 6 && hasTypeName && !System.DBNull.Value.Equals(row["DataTypeName"])) {
                        typeCode = GetDbTypeCode((string)row["DataTypeName"]);
                    }
                }
                string typeName = DataTypeNames.GetTypeName(typeCode);
                // GUID columns (code 9) are always labelled UUID.
                if (typeCode == 9) {
                    typeName = "UUID";
                }
                RecordList2<string> extras = new RecordList2<string>();
                extras.Add("SystemDataType");
                extras.Add(typeName);
                // Date-time columns that the subclass accepts through IsDateTimeType get
                // IsLocalDateTime set to true in their extras.
                if (typeCode == 6 && IsDateTimeType(typeName)) {
                    extras.Add("IsLocalDateTime");
                    extras.Add("true");
                }
                extras.Add("RealDbExtendDataType");
                extras.Add(this.GetExtendedTypeCode(typeName, typeCode).ToString());
                result.Add(new ExtendedSettings(schema.Columns.IndexOf("Ordinal") > -1 ? ToInt(row["Ordinal"], ordinal) : ordinal, catalog, schemaName, tableName, tableAlias, columnName, columnName, typeCode, 0, schema.Columns.IndexOf("ColumnSize") > -1 ? ToInt(row["ColumnSize"], 0) : 0, schema.Columns.IndexOf("NumericPrecision") > -1 ? ToInt(row["NumericPrecision"], 0) : 0, schema.Columns.IndexOf("NumericScale") > -1 ? ToInt(row["NumericScale"], 0) : 0, false, false, false, schema.Columns.IndexOf("IsNullable") > -1 ? ToBool(row["IsNullable"], !isKey) : !isKey, schema.Columns.IndexOf("IsReadOnly") > -1 ? ToBool(row["IsReadOnly"], false) : false, isKey, schema.Columns.IndexOf("IsAutoIncrement") > -1 ? ToBool(row["IsAutoIncrement"], false) : false, null, null, extras));
            }
            return result;
        }
        /// <summary>
        /// Hook applied to every parameter name in BindParameter; the base keeps the name as it is.
        /// </summary>
        protected internal virtual string QualifyName(string name) {
            string result = name;
            return result;
        }
        /// <summary>
        /// Reads a binary column in 4096-byte chunks, moving the field offset forward by each
        /// returned count until GetBytes returns 0. A 10,000-byte value takes reads of 4096, 4096
        /// and 1808 bytes, then one read that returns 0. Returns null for DBNull.
        /// </summary>
        protected internal byte[] ReadBytes(IDataReader reader, int index) {
            if (reader.IsDBNull(index)) {
                return null;
            }
            MemoryStream stream = new MemoryStream();
            byte[] buffer = new byte[4096];
            long offset = 0L;
            long read = reader.GetBytes(index, offset, buffer, 0, 4096);
            while (read > 0L) {
                stream.Write(buffer, 0, (int)read);
                offset += read;
                read = reader.GetBytes(index, offset, buffer, 0, 4096);
            }
            return stream.ToArray();
        }
        /// <summary>
        /// Carries RowUpdatedHandlerAttribute so CreateDataAdapter can find it by reflection and
        /// subscribe it to the adapter's RowUpdated event. It adds each reported affected count to
        /// affectedRowCount and appends one message per failed update to updateErrors, which
        /// ExecuteBatch then throws.
        /// </summary>
        [RowUpdatedHandler]
        protected internal void OnRowUpdated(object sender, RowUpdatedEventArgs args) {
            affectedRowCount += args.RecordsAffected;
            if (args.Errors != null) {
                if (updateErrors == null) {
                    updateErrors = new SqlBuilder();
                }
                updateErrors.Append(StringUtil.Format("Updating Row is failed. ERROR: {0}, AffectedCount: {1}", args.Errors.Message, affectedRowCount.ToString()));
            }
        }
        /// <summary>
        /// Produces the SQL to send. Text without a parsed node is split into all of its
        /// statements. For procedure calls (index 4), each statement is parsed as a three-part name
        /// and rendered through QuoteName. Otherwise, statements that parsed without error and have
        /// a node are rendered through RenderQuery, and the rest keep their own text. The pieces
        /// are joined with semicolons.
        /// </summary>
        protected internal string ResolveSqlText(NamedItem item) {
            SqlBuilder result = new SqlBuilder();
            ParsedStatement target = item.GetTarget();
            ParsedStatement[] statements;
            if (target.GetNode() != null) {
                statements = new ParsedStatement[]{target};
            } else {
                statements = ParsedStatement.ParseAll(target.GetText());
            }
            this.Trace("Invoking resolveSQLText. SQL: " + target.GetText(), LogLevelVerbose);
            for (int i = 0; i < statements.Length; i++) {
                string sql = null;
                if (item.GetIndex() == 4) {
                    sql = statements[i].GetText();
                    QualifiedName name = NameRules.ParseTableName(new TokenStream(sql));
                    sql = QuoteName(QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).Build());
                } else {
                    if (statements[i].GetError() == null) {
                        if (statements[i].GetNode() != null) {
                            sql = RenderQuery(statements[i].GetNode());
                        } else {
                            sql = statements[i].GetText();
                        }
                    } else {
                        sql = statements[i].GetText();
                    }
                }
                if (i != 0) {
                    result.Append(";");
                }
                result.Append(sql);
            }
            this.Trace("Success build query string. SQL:" + result.ToString(), LogLevelVerbose);
            return result.ToString();
        }
        /// <summary>
        /// Trims the identifier and turns it to upper or lower case according to nameOptions;
        /// without a case rule it is returned untrimmed. Null and empty values pass through.
        /// </summary>
        public string NormalizeIdentifierCase(string identifier) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.NormalizeIdentifierCase(identifier);
            }
            if (!StringUtil.IsNullOrEmpty(identifier)) {
                if (nameOptions.IsUpperCase()) {
                    identifier = identifier.Trim().ToUpper();
                } else if (nameOptions.IsLowerCase()) {
                    identifier = identifier.Trim().ToLower();
                }
            }
            return identifier;
        }
        /// <summary>
        /// Returns the database connection option called name, or null when no database is set;
        /// most of the option flags in this class are read through it.
        /// </summary>
        protected internal string QuoteIdentifier(string name) {
            if (database != null) {
                return database.GetConnectionOption(name);
            }
            return null;
        }
        /// <summary>
        /// Collects distinct, non-empty catalog names from the reader in first-seen order, and
        /// always closes the reader while ignoring close errors. A null reader gives an empty
        /// result.
        /// </summary>
        protected internal ProviderEntry[] ReadCatalogs(ResultSetReader reader) {
            RecordList2<string> catalogs = new RecordList2<string>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        string catalog = GetDatabaseName(reader);
                        if (!StringUtil.IsNullOrEmpty(catalog) && !catalogs.Contains(catalog)) {
                            this.Trace(StringUtil.Format("CatalogInfo Catalog:{0}", catalog), LogLevelVerbose);
                            catalogs.Add(catalog);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getCatalogs. CatalogCount:" + catalogs.Length(), LogLevelVerbose);
            return ProviderEntry.FromNames(catalogs.ToTypedArray(typeof(string)));
        }
        /// <summary>
        /// Keeps the first entry for each catalog-and-schema pair, compared case-insensitively;
        /// duplicates are only traced. The check scans the whole list for every row.
        /// </summary>
        protected internal FieldGroup[] ReadSchemas(ResultSetReader reader, string catalog) {
            RecordList2<FieldGroup> schemas = new RecordList2<FieldGroup>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        FieldGroup schema = ReadSchemaInfo(reader, catalog);
                        if (schema != null) {
                            bool exists = false;
                            for (int i = 0; i < schemas.Length(); i++) {
                                FieldGroup existing = schemas.GetAt(i);
                                if (StringUtil.EqualsIgnoreCase(schema.GetName(), existing.GetName()) && StringUtil.EqualsIgnoreCase(schema.GetAlias(), existing.GetAlias())) {
                                    this.Trace(StringUtil.Format("SchemaInfo Catalog:{0}, Schema:{1}", schema.GetName(), schema.GetAlias()), LogLevelVerbose);
                                    exists = true;
                                }
                            }
                            if (!exists) {
                                schemas.Add(schema);
                            }
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getSchemas. SchemaCount:" + schemas.Length(), LogLevelVerbose);
            return schemas.ToTypedArray(typeof(FieldGroup));
        }
        /// <summary>
        /// Reads the catalog and schema of each row and passes them to ReadTableInfo. Null entries
        /// are skipped, and the reader is always closed.
        /// </summary>
        protected internal ColumnKey[] ReadTables(ResultSetReader reader, string catalog, string schema, bool isTable) {
            this.Trace(StringUtil.Format("Invoking getTables({0}, {1}, {2})", catalog, schema, isTable.ToString()), LogLevelVerbose);
            RecordList2<ColumnKey> tables = new RecordList2<ColumnKey>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        string catalogName = GetDatabaseName(reader);
                        string schemaName = ReadSchemaName(reader);
                        ColumnKey table = this.ReadTableInfo(reader, catalogName, schemaName, isTable);
                        if (table != null) {
                            this.Trace(StringUtil.Format("TableInfo Catalog:{0}, Schema:{1}, Name:{2}", table.GetCatalog(), table.GetSchema(), table.GetTable()), LogLevelVerbose);
                            tables.Add(table);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getTables. tableCount:" + tables.Length(), LogLevelVerbose);
            return tables.ToTypedArray(typeof(ColumnKey));
        }
        /// <summary>
        /// Each row goes to ReadColumnInfo with the row's own catalog and schema but the caller's
        /// table name; a subclass may return null to skip a row.
        /// </summary>
        protected internal ConnectionSettings5[] ReadColumns(ResultSetReader reader, RecordList2<string> primaryKeys, string catalog, string schema, string table) {
            RecordList2<ConnectionSettings5> columns = new RecordList2<ConnectionSettings5>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        string catalogName = GetDatabaseName(reader);
                        string schemaName = ReadSchemaName(reader);
                        ConnectionSettings5 column = this.ReadColumnInfo(reader, primaryKeys, catalogName, schemaName, table);
                        if (column != null) {
                            this.Trace(StringUtil.Format("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", column.GetHost(), column.GetDatabase(), column.GetPassword(), column.GetDataTypeName(), column.GetPort().ToString(), column.GetRetryCount().ToString(), column.GetRetryDelay().ToString(), column.GetPoolSize().ToString(), column.AllowBatch().ToString()), LogLevelDetail);
                            columns.Add(column);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getColumns. columnCount:" + columns.Length(), LogLevelVerbose);
            return columns.ToTypedArray(typeof(ConnectionSettings5));
        }
        /// <summary>
        /// The catalog argument is replaced on each row by GetCatalogName. With a non-empty name,
        /// only entries whose GetSchemaName matches it case-insensitively are kept.
        /// </summary>
        protected internal virtual SchemaEntry[] GetProcedures(ResultSetReader reader, string catalog, string schema, string name) {
            RecordList2<SchemaEntry> procedures = new RecordList2<SchemaEntry>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        catalog = GetCatalogName(reader);
                        SchemaEntry procedure = ReadProcedureInfo(reader, catalog, schema);
                        if (procedure != null && (StringUtil.IsNullOrEmpty(name) || StringUtil.EqualsIgnoreCase(procedure.GetSchemaName(), name))) {
                            this.Trace(StringUtil.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", procedure.GetKeyName(), procedure.GetTableName(), procedure.GetSchemaName()), LogLevelVerbose);
                            procedures.Add(procedure);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getProcedures. Count:" + procedures.Length(), LogLevelVerbose);
            return procedures.ToTypedArray(typeof(SchemaEntry));
        }
        /// <summary>
        /// As in GetProcedures, the catalog is read from each row; every entry that is not null is
        /// kept.
        /// </summary>
        protected internal ColumnInfo2[] ReadProcedureParameters(ResultSetReader reader, string catalog, string schema, string procedure) {
            RecordList2<ColumnInfo2> parameters = new RecordList2<ColumnInfo2>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        catalog = GetCatalogName(reader);
                        ColumnInfo2 parameter = this.ReadProcedureParameter(reader, catalog, schema, procedure);
                        if (parameter != null) {
                            this.Trace(StringUtil.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", parameter.GetCatalogName(), parameter.GetDataTypeName(), parameter.GetCollation(), parameter.GetPrecision().ToString()), LogLevelVerbose);
                            parameters.Add(parameter);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getProcedureParameters. Count:" + parameters.Length(), LogLevelVerbose);
            return parameters.ToTypedArray(typeof(ColumnInfo2));
        }
        protected internal ConnectionDescriptor[] ReadPrimaryKeys(ResultSetReader reader, string catalog, string schema) {
            RecordList2<ConnectionDescriptor> keys = new RecordList2<ConnectionDescriptor>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        ConnectionDescriptor key = CreatePrimaryKeyInfo(reader, catalog, schema);
                        if (key != null) {
                            this.Trace(StringUtil.Format("PrimaryKeyInfo Catalog:{0}, Schema:{1}, TableName:{2}, ColumnName: {3}, PKName: {4}, KeySeq: {5}. ", key.GetTitle(), key.GetDescription(), key.GetHint(), key.GetReference(), key.GetName(), key.GetTypeCode().ToString()), LogLevelVerbose);
                            keys.Add(key);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getPrimaryKeysFromResultSet. Count:" + keys.Length(), LogLevelVerbose);
            return keys.ToTypedArray(typeof(ConnectionDescriptor));
        }
        protected internal ColumnDescriptor3[] ReadForeignKeys(ResultSetReader reader, string catalog, string schema) {
            RecordList2<ColumnDescriptor3> keys = new RecordList2<ColumnDescriptor3>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        ColumnDescriptor3 key = this.ReadForeignKeyInfo(reader, catalog, schema);
                        if (key != null) {
                            this.Trace(StringUtil.Format("ForeignKeyInfo KeySeq: {0}, PKCatalog: {1}, PKSchema: {2}, PKTable: {3}, PKColumn: {4}, FKCatalog: {5}, FKSchema: {6}, FKTable: {7}, FKColumn: {8}, PKName: {9}, FKName: {10}", key.GetTypeCode().ToString(), key.GetColumnName(), key.GetTableName(), key.GetSchemaName(), key.GetDataType(), key.GetDefaultValue(), key.GetComment(), key.GetSchemaName(), key.GetPrecision(), key.GetScale(), key.GetRemarks()), LogLevelVerbose);
                            keys.Add(key);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getPrimaryKeysFromResultSet. Count:" + keys.Length(), LogLevelVerbose);
            return keys.ToTypedArray(typeof(ColumnDescriptor3));
        }
        /// <summary>
        /// Each row becomes an index entry built from fixed column names.
        /// </summary>
        protected internal ParameterDescriptor[] ReadIndexes(ResultSetReader reader, string catalog, string schema) {
            RecordList2<ParameterDescriptor> indexes = new RecordList2<ParameterDescriptor>();
            while (reader.Read()) {
                ParameterDescriptor index = new ParameterDescriptor(reader.GetString("table_catalog"), reader.GetString("table_schema"), reader.GetString("table_name"), reader.GetString("index_name"), reader.GetString("column_name"), true, true, 3, "A", 0, null);
                indexes.Add(index);
            }
            this.Trace("Success getIndexes. Count:" + indexes.Length(), LogLevelVerbose);
            return indexes.ToTypedArray(typeof(ParameterDescriptor));
        }
        /// <summary>
        /// Reads primary key rows by the column names KEY_SEQ, PK_NAME, TABLE_CAT, TABLE_SCHEM,
        /// TABLE_NAME and COLUMN_NAME; subclasses override this for other layouts.
        /// </summary>
        protected internal virtual ConnectionDescriptor CreatePrimaryKeyInfo(ResultSetReader reader, string catalog, string schema) {
            ConnectionDescriptor result = new ConnectionDescriptor(reader.GetShort("KEY_SEQ"), reader.GetString("PK_NAME"), reader.GetString("TABLE_CAT"), reader.GetString("TABLE_SCHEM"), reader.GetString("TABLE_NAME"), reader.GetString("COLUMN_NAME"), null);
            return result;
        }
        protected internal virtual ColumnDescriptor3 ReadForeignKeyInfo(ResultSetReader reader, string catalog, string schema) {
            ColumnDescriptor3 result = new ColumnDescriptor3(reader.GetShort("KEY_SEQ"), reader.GetString("PKTABLE_CAT"), reader.GetString("PKTABLE_SCHEM"), reader.GetString("PKTABLE_NAME"), reader.GetString("PKCOLUMN_NAME"), reader.GetString("FKTABLE_CAT"), reader.GetString("FKTABLE_SCHEM"), reader.GetString("FKTABLE_NAME"), reader.GetString("FKCOLUMN_NAME"), reader.GetString("PK_NAME"), reader.GetString("FK_NAME"), reader.GetInt("DEFERRABILITY"), null);
            return result;
        }
        /// <summary>
        /// Returns the non-empty column names that GetColumnName reads, in reader order.
        /// </summary>
        protected internal RecordList2<string> ReadPrimaryKeyNames(ResultSetReader reader, string catalog, string schema, string table) {
            RecordList2<string> names = new RecordList2<string>();
            if (reader != null) {
                try {
                    while (reader.Read()) {
                        string name = GetColumnName(reader, catalog, schema, table);
                        if (!StringUtil.IsNullOrEmpty(name)) {
                            this.Trace("PrimaryKey: " + name, LogLevelVerbose);
                            names.Add(name);
                        }
                    }
                } finally {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
            this.Trace("Success getPrimaryKeys. Count:" + names.Length(), LogLevelVerbose);
            return names;
        }
        /// <summary>
        /// Uses the same mapping as IsRedshift: IN gives 1, OUT gives 4, INOUT or IN/OUT gives 2,
        /// and anything else gives 0.
        /// </summary>
        protected internal int GetParameterDirection(string mode) {
            if (StringUtil.SameText("IN", mode)) {
                return 1;
            } else if (StringUtil.SameText("OUT", mode)) {
                return 4;
            } else if (StringUtil.SameText("INOUT", mode) || StringUtil.SameText("IN/OUT", mode)) {
                return 2;
            }
            return 0;
        }
        /// <summary>
        /// True only when the factory can build upsert SQL, reports a minimum server version, and
        /// the connected server is at least that version, comparing the major number and then the
        /// minor number. For example, server 12.3 passes against minimum 12.1 and 11.9 fails. Any
        /// exception while parsing, such as a version with only one part, gives false.
        /// </summary>
        protected internal bool IsServerVersionSupported() {
            string mergeSql = connectionFactory.BuildUpsertSql("dummy", "dummy", new RecordList2<string>(), new int[0]);
            if (StringUtil.IsNullOrEmpty(mergeSql)) {
                return false;
            }
            try {
                string minimumVersion = connectionFactory.GetMinimumServerVersion();
                if (minimumVersion == null) {
                    return false;
                }
                string version = Connection.ServerVersion;
                string[] current = StringUtil.SplitTokens(version, true, ".");
                string[] minimum = StringUtil.SplitTokens(minimumVersion, true, ".");
                int currentMajor = StringUtil.ParseInt(current[0]);
                int minimumMajor = StringUtil.ParseInt(minimum[0]);
                if (currentMajor > minimumMajor) {
                    return true;
                }
                if (currentMajor == minimumMajor) {
                    return StringUtil.ParseInt(current[1]) >= StringUtil.ParseInt(minimum[1]);
                }
                return false;
            } catch (Exception) {
                return false;
            }
        }
        /// <summary>
        /// Formats a table name with the default formatter and the current nameOptions, which
        /// Initialize must have set.
        /// </summary>
        public virtual string QuoteName(QualifiedName table) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.QuoteName(table);
            }
            IdentifierFormatter formatter = IdentifierFormatter.CreateDefault();
            formatter.SetNameCase(nameOptions);
            return formatter.FormatTableName(table);
        }
        /// <summary>
        /// Escapes and then quotes a column name with nameOptions; the merge SQL builders use it.
        /// </summary>
        public string QuoteColumn(string name) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.QuoteColumn(name);
            }
            return nameOptions.Quote(SqlQuoter.Escape(name, nameOptions));
        }
        /// <summary>
        /// Creates the TableWriter used by Synchronize. It logs at the level given by the Verbosity
        /// option when that parses, and at LogLevelInfo otherwise.
        /// </summary>
        protected internal virtual IPlanner CreateLogger() {
            string verbosity = database.GetConnectionOption("Verbosity");
            int level = LogLevelInfo;
            if (!StringUtil.IsNullOrEmpty(verbosity)) {
                try {
                    level = StringUtil.ToInt(verbosity, level);
                } catch (DetailedException) {
                }
            }
            return new TableWriter(this, database.GetEventLog(), level);
        }
        /// <summary>
        /// In the base, only sys_datatypes is routed to ExecuteMetadataQuery.
        /// </summary>
        protected internal virtual bool IsSystemTable(string tableName) {
            bool result = StringUtil.EqualsIgnoreCase(tableName, "sys_datatypes");
            return result;
        }
        /// <summary>
        /// Accepts only SELECT * FROM sys_datatypes, with a single wildcard column and no source or
        /// condition; anything else throws. The answer is built from dataTypes without contacting
        /// the server.
        /// </summary>
        protected internal virtual ResultSet ExecuteMetadataQuery(ParsedStatement statement, TypedValueList parameters, int behavior) {
            SelectStatement select = statement.AsSelect();
            if (select == null) {
                throw ResourceMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]{statement.GetText()});
            }
            QualifiedName table = select.GetTargetTable();
            if (table.HasSource() || table.GetCondition() != null) {
                throw ResourceMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]{statement.GetText()});
            }
            ItemList2<SqlNode> columns = select.GetColumns();
            if (columns.GetCount() != 1) {
                throw ResourceMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]{statement.GetText()});
            }
            SqlNode column = columns.GetAt(0);
            if (!((object)column is WildcardSource)) {
                throw ResourceMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]{statement.GetText()});
            }
            if (StringUtil.EqualsIgnoreCase(table.GetName(), "sys_datatypes")) {
                return this.CreateDataTypesResult(dataTypes);
            }
            throw ResourceMessages.CreateException(GetProviderName(), "The '{0}' system table does not support.", new object[]{table.GetName()});
        }
        /// <summary>
        /// Default type catalogue. In each entry, DefaultSize holds the internal type code, Scale
        /// the largest size or precision, Alias the DDL template with {0} and {1} placeholders, and
        /// DefaultValue the names of the arguments those placeholders take. Tag and Source hold the
        /// maximum and default scale for DECIMAL. MapDataType matches entries by code, and
        /// GetTypeArguments reads AllowNull and Searchable as switches.
        /// </summary>
        protected internal virtual TypeMappingList GetDataTypes() {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.GetDataTypes();
            }
            TypeMappingList types = new TypeMappingList();
            types.Add(new ColumnSpec { ColumnName = "VARCHAR", DefaultSize = 16, Scale = 4000, Alias = "VARCHAR", DefaultValue = null, TypeName = "VARCHAR", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "CHAR", DefaultSize = 23, Scale = 4000, Alias = "CHAR", DefaultValue = null, TypeName = "CHAR", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "BIT", DefaultSize = 3, Scale = 1, Alias = "BIT", DefaultValue = null, TypeName = "BIT", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "BINARY", DefaultSize = 1, Scale = int.MaxValue, Alias = "BINARY({0})", DefaultValue = "length", TypeName = "BINARY", AllowNull = false, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "BIGINT", DefaultSize = 12, Scale = 19, Alias = "BIGINT", DefaultValue = null, TypeName = "BIGINT", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "VARBINARY", DefaultSize = 1, Scale = int.MaxValue, Alias = "VARBINARY({0})", DefaultValue = "length", TypeName = "VARBINARY", AllowNull = false, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "INTEGER", DefaultSize = 11, Scale = 10, Alias = "INTEGER", DefaultValue = null, TypeName = "INTEGER", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "SMALLINT", DefaultSize = 10, Scale = 5, Alias = "SMALLINT", DefaultValue = null, TypeName = "SMALLINT", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "FLOAT", DefaultSize = 15, Scale = 24, Alias = "FLOAT", DefaultValue = null, TypeName = "FLOAT", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "DOUBLE", DefaultSize = 8, Scale = 53, Alias = "DOUBLE", DefaultValue = null, TypeName = "DOUBLE", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "DECIMAL", DefaultSize = 7, Scale = 38, Alias = "DECIMAL({0},{1})", DefaultValue = "precision, scale", TypeName = "DECIMAL", AllowNull = true, Searchable = false, Tag = "38", Source = "0" });
            types.Add(new ColumnSpec { ColumnName = "DATE", DefaultSize = 5, Scale = 3, Alias = "DATE", DefaultValue = null, TypeName = "DATE", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "TIME", DefaultSize = 17, Scale = 5, Alias = "TIME", DefaultValue = null, TypeName = "TIME", AllowNull = true, Searchable = true, Tag = null, Source = null });
            types.Add(new ColumnSpec { ColumnName = "TIMESTAMP", DefaultSize = 6, Scale = 8, Alias = "TIMESTAMP", DefaultValue = null, TypeName = "TIMESTAMP", AllowNull = true, Searchable = true, Tag = null, Source = null });
            return types;
        }
        /// <summary>
        /// Creates and appends one parameter. Directions are 0 for input, 1 output, 2 input-output
        /// and 3 return value. A value is set only for directions 0 and 2, with null turned into
        /// DBNull. Any other direction value leaves the provider's default direction and sets no
        /// value.
        /// </summary>
        protected internal virtual void BindParameter(DbCommand command, int index, string name, int dbType, object value, int direction) {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = QualifyName(name);
            parameter.DbType = (DbType)dbType;
            command.Parameters.Add(parameter);
            if (direction == 0 || direction == 2) {
                if (value == null) {
                    parameter.Value = System.DBNull.Value;
                } else {
                    parameter.Value = value;
                }
            }
            if (direction == 1 || direction == 2 || direction == 3) {
                if (direction == 3) {
                    parameter.Direction = ParameterDirection.ReturnValue;
                } else {
                    parameter.Direction = direction == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output;
                }
            }
        }
        /// <summary>
        /// Hook that runs right after the connection is created and before it is opened.
        /// </summary>
        protected internal virtual void OnConnectionCreated(DbConnection connection) {
        }
        protected internal virtual bool IsTinyIntType(string typeName) {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Hook for reading an output parameter; the base returns its Value.
        /// </summary>
        protected internal virtual object GetParameterValue(DbParameter parameter) {
            object result = parameter.Value;
            return result;
        }
        /// <summary>
        /// Creates a data adapter from the DbProviderFactory registered under the factory's
        /// invariant name, or returns null when there is no connection factory. It scans this
        /// class's non-public instance methods for RowUpdatedHandlerAttribute and attaches the last
        /// match to RowUpdated. An attach failure is logged and ignored, so the adapter still works
        /// but row errors are not collected. affectedRowCount is reset for the new adapter.
        /// </summary>
        protected internal virtual DbDataAdapter CreateDataAdapter() {
            if (connectionFactory == null) {
                return null;
            }
            string driver = connectionFactory.GetProviderInvariantName();
            DbProviderFactory factory = DbProviderFactories.GetFactory(driver);
            if (factory == null) {
                this.Trace(StringUtil.Format("Getting the DbProviderFactory is failed. Driver:{0}", driver), LogLevelInfo);
                throw this.CreateError(StringUtil.Format("Getting the DbProviderFactory is failed. Driver:{0}", driver));
            }
            DbDataAdapter adapter = factory.CreateDataAdapter();
            try {
                MethodInfo handler = null;
                MethodInfo[] methods = typeof(DataAccessBase).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (MethodInfo method in methods) {
                    object[] attributes = method.GetCustomAttributes(typeof(DataAccessBase.RowUpdatedHandlerAttribute), true);
                    if (attributes != null && attributes.Length > 0) {
                        handler = method;
                    }
                }
                if (handler != null) {
                    rowUpdatedBinding = AttachEvent(adapter, "RowUpdated", this, handler);
                }
            } catch (Exception ex) {
                Log(LogLevelVerbose, "Adding Event has failed. ERROR: {0}", ex.Message);
            }
            affectedRowCount = 0;
            return adapter;
        }
        /// <summary>
        /// Detaches the RowUpdated handler bound by CreateDataAdapter, logging any detach failure,
        /// and then disposes the adapter.
        /// </summary>
        protected internal virtual void ReleaseDataAdapter(DbDataAdapter adapter) {
            try {
                DetachEvent(adapter, rowUpdatedBinding);
            } catch (Exception ex) {
                Log(LogLevelVerbose, "Removing Event has failed. ERROR: {0}", ex.Message);
            }
            adapter.Dispose();
        }
        /// <summary>
        /// Picks the dataTypes entry for a DDL column. Candidates are entries whose Aliases contain
        /// typeName, else entries whose DefaultSize equals the type code adjusted for unsigned,
        /// else, for numeric codes, entries matching SchemaUtilities.MapTypeCode. The required size
        /// is precision, scale or length by kind, with -1 meaning unlimited. A later candidate
        /// replaces the best one when it can hold the size and either the best cannot or it is
        /// smaller. For size 10 and Scales 5, 19 and 38, the result is 19.
        /// </summary>
        public virtual ColumnSpec MapDataType(string typeName, int length, int precision, int scale, bool unsigned) {
            DataAccessBase parentAccess = this.GetParent();
            if (parentAccess != null) {
                return parentAccess.MapDataType(typeName, length, precision, scale, unsigned);
            }
            TypeMappingList candidates = new TypeMappingList();
            int typeCode = GetTypeCodeByName(typeName);
            typeCode = AdjustUnsigned(typeCode, unsigned);
            for (int i = 0; i < dataTypes.Size(); i++) {
                ColumnSpec spec = (ColumnSpec)dataTypes.GetAt(i);
                if (spec.Aliases != null) {
                    foreach (string alias in spec.Aliases) {
                        if (StringUtil.EqualsIgnoreCase(alias, typeName)) {
                            candidates.Add(spec);
                            break;
                        }
                    }
                }
            }
            if (candidates.Size() == 0) {
                for (int i = 0; i < dataTypes.Size(); i++) {
                    ColumnSpec spec = (ColumnSpec)dataTypes.GetAt(i);
                    if (spec.DefaultSize == typeCode) {
                        candidates.Add(spec);
                    }
                }
            }
            if (candidates.Size() == 0 && IsNumericType(typeCode)) {
                typeCode = SchemaUtilities.MapTypeCode(typeCode);
                for (int i = 0; i < dataTypes.Size(); i++) {
                    ColumnSpec spec = (ColumnSpec)dataTypes.GetAt(i);
                    if (spec.DefaultSize == typeCode) {
                        candidates.Add(spec);
                    }
                }
            }
            if (candidates == null || candidates.Size() == 0) {
                throw ResourceMessages.CreateException("RealDbDataAccess", "The data type {0} is not supported in DDL statement.", new object[]{typeName});
            }
            int required;
            if (IsNumericType(typeCode)) {
                required = precision;
            } else if (IsTemporalType(typeCode)) {
                required = scale;
            } else {
                required = length;
            }
            if (required == -1) {
                required = int.MaxValue;
            }
            ColumnSpec best = null;
            for (int i = 0; i < candidates.Size(); i++) {
                if (best == null) {
                    best = (ColumnSpec)candidates.GetAt(i);
                } else {
                    ColumnSpec candidate = (ColumnSpec)candidates.GetAt(i);
                    if (required <= candidate.Scale) {
                        if (required > best.Scale || candidate.Scale < best.Scale) {
                            best = candidate;
                        }
                    }
                }
            }
            return best;
        }
        /// <summary>
        /// Converts a parameter value to the CLR type its type code expects. ConvertValue runs
        /// first, with the replace-invalid-dates flag when that option is on. Binary and blob codes
        /// require a byte array and throw otherwise. Numeric codes keep a value already of the
        /// right type, else parse parameter.ToText(), with empty text becoming null; string codes
        /// always use ToText(). Unknown codes throw. A null parameter or value returns null before
        /// any conversion.
        /// </summary>
        protected internal object ConvertParameterValue(TypedValue parameter, int typeCode) {
            if (parameter == null || parameter.GetValue() == null) {
                return null;
            }
            object value = parameter.GetValue();
            int flags = 0;
            if (StringUtil.ToBool(this.QuoteIdentifier("replaceinvaliddateswithnull"), false)) {
                flags = ConvertFlagReplaceInvalidDates;
            }
            value = this.ConvertValue(value, typeCode, flags);
            string text;
            switch (typeCode) {
            case 1:
                if (!(value is byte[])) {
                    throw this.CreateError("The value of parameter '" + parameter.GetText() + "' is not a valid binary data.");
                }
                break;
            case 13:
                if (!(value is byte[])) {
                    throw this.CreateError("The value of parameter '" + parameter.GetText() + "' is not a valid blob data.");
                }
                break;
            case 3:
                if (!(value is bool)) {
                    value = StringUtil.ToBool(parameter.ToText(), false);
                }
                break;
            case 5:
                if (value is DateValue) {
                    value = ((DateValue)value).ToDateTime();
                }
                break;
            case 6:
                // A long bound to a datetime column is taken as ticks and returned at once; other
                // values fall through unchanged.
                if (value is long) {
                    return new DateTime((long)value);
                }
                break;
            case 7:
                if (!(value is decimal)) {
                    text = parameter.ToText();
                    if (StringUtil.IsNullOrEmpty(text)) {
                        value = null;
                    } else {
                        value = StringUtil.ToDecimal(text, new decimal(0));
                    }
                }
                break;
            case 8:
                if (!(value is double)) {
                    text = parameter.ToText();
                    if (StringUtil.IsNullOrEmpty(text)) {
                        value = null;
                    } else {
                        value = StringUtil.ToDouble(text, 0d);
                    }
                }
                break;
            case 15:
                if (!(value is float)) {
                    text = parameter.ToText();
                    if (StringUtil.IsNullOrEmpty(text)) {
                        value = null;
                    } else {
                        value = StringUtil.ToFloat(text, 0f);
                    }
                }
                break;
            // Tinyint (14) shares the short conversion with smallint (10).
            case 10:
            case 14:
                if (!(value is short)) {
                    text = parameter.ToText();
                    if (StringUtil.IsNullOrEmpty(text)) {
                        value = null;
                    } else {
                        value = StringUtil.ToShort(text, (short)0);
                    }
                }
                break;
            case 11:
                // A boolean bound to an integer column becomes 1 or 0.
                if (value is bool) {
                    value = (bool)value ? 1 : 0;
                } else if (!(value is int)) {
                    text = parameter.ToText();
                    if (StringUtil.IsNullOrEmpty(text)) {
                        value = null;
                    } else {
                        value = StringUtil.ToInt(text, 0);
                    }
                }
                break;
            case 12:
                if (!(value is int || value is long)) {
                    text = parameter.ToText();
                    if (StringUtil.IsNullOrEmpty(text)) {
                        value = null;
                    } else {
                        // Unlike the other numeric cases, long.Parse has no default value and
                        // throws on text that is not an integer.
                        value = long.Parse(text);
                    }
                }
                break;
            case 17:
                break;
            case 16:
            case 23:
                value = parameter.ToText();
                break;
            case 9:
                break;
            default:
                throw this.CreateError("Does not support data type: " + parameter.GetSize() + ".");
            }
            return value;
        }
        /// <summary>
        /// Answers an identity query for table. Without a table it returns an empty result.
        /// Otherwise it looks for the first column whose LogQueries() is true, asks
        /// BuildMaxValueQuery for SQL and runs it through CreateTable. Any failure is logged at
        /// level 4 and, like a missing column or a missing query, ends in null.
        /// </summary>
        protected internal ResultSet GetLastResultSet(QualifiedName table) {
            if (table == null) {
                return new RecordReader(new ConnectionSettings5[0], ((IDatabaseEx)(object)database).GetCounters());
            }
            try {
                ConnectionSettings5[] columns = this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                string identityColumn = null;
                for (int i = 0; columns != null && i < columns.Length; i++) {
                    if (columns[i].LogQueries()) {
                        identityColumn = columns[i].GetPassword();
                        break;
                    }
                }
                if (!StringUtil.IsNullOrEmpty(identityColumn)) {
                    string sql = this.BuildMaxValueQuery(identityColumn, table.GetCatalog(), table.GetSchema(), table.GetName());
                    this.Trace("getIdentityValueSql: " + sql, LogLevelVerbose);
                    if (!StringUtil.IsNullOrEmpty(sql)) {
                        EvdeFenStatement statement = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql), 1));
                        return this.CreateTable(statement, null, 0);
                    }
                }
            } catch (Exception ex) {
                this.Write(4, LogEntry.SqlCacheLog.WithPrefix(GetConnectionId()).WithMessage("[Execute GetLastResultSet]"), "Getting \"{0}\" LastResultSet failed. Error:{1}", table.GetQualifiedName(), StringUtil.GetErrorMessage(ex));
            }
            return null;
        }
        /// <summary>
        /// These overloads fill in commandTimeout and the empty-named pass-through option.
        /// </summary>
        public void Execute(NamedItem item, TypedValueList parameters, int behavior) {
            Execute(item, parameters, behavior, commandTimeout);
        }
        public void Execute(NamedItem item, TypedValueList parameters, int behavior, int timeout) {
            Execute(item, parameters, behavior, timeout, StringUtil.ToBool(database.GetConnectionOption(""), false));
        }
        /// <summary>
        /// Runs item only for its side effects: the statement gets the timeout and the pass-through
        /// flag, and the result is discarded. The result is always closed and then the statement
        /// reset, in that order, even on failure.
        /// </summary>
        public void Execute(NamedItem item, TypedValueList parameters, int behavior, int timeout, bool passThrough) {
            EvdeFenStatement statement = null;
            ResultSet result = null;
            try {
                statement = CreateTableHandle(item);
                statement.SetQueryTimeout(timeout);
                statement.SetTracing(passThrough);
                result = this.CreateTable(statement, parameters, behavior);
            } finally {
                if (result != null) {
                    result.Close();
                }
                if (statement != null) {
                    statement.OnReset();
                }
            }
        }
        /// <summary>
        /// Hook for providers whose connection strings need different parsing.
        /// </summary>
        protected internal virtual CookieJar ParseConnectionString(string connectionString) {
            CookieJar result = ConnectionHelper.ParseConnectionString(connectionString);
            return result;
        }
        /// <summary>
        /// Rebuilds the parameter list from procedure metadata. When the first entry's
        /// GetColumnName differs from its GetDataTypeName, entries are grouped by GetColumnName;
        /// with more than one group, the first group whose size equals the caller's parameter count
        /// is used, or an exception is thrown. Each entry yields a parameter named by
        /// GetDataTypeName, with scale set to its direction and size to GetPrecision. Inputs take
        /// their value by name, or by position when every caller parameter is unnamed.
        /// </summary>
        private TypedValueList ResolveProcedureParameters(string sql, TypedValueList parameters) {
            QualifiedName name = NameRules.ParseTableName(new TokenStream(sql));
            ColumnInfo2[] infos = GetConstraints(name.GetCatalog(), name.GetSchema(), name.GetName());
            if (infos.Length > 0 && !StringUtil.EqualsIgnoreCase(infos[0].GetColumnName(), infos[0].GetDataTypeName())) {
                CookieJar groups = new CookieJar();
                for (int i = 0; i < infos.Length; i++) {
                    ColumnInfo2 info = infos[i];
                    RecordList2<ColumnInfo2> group = null;
                    if (groups.ContainsKey(info.GetColumnName())) {
                        group = (RecordList2<ColumnInfo2>)groups.Get(info.GetColumnName());
                    } else {
                        group = new RecordList2<ColumnInfo2>();
                        groups.Put(info.GetColumnName(), group);
                    }
                    group.Add(info);
                }
                if (groups.Count() > 1) {
                    bool found = false;
                    ConnectionStringEnumerator keys = groups.GetKeyEnumerator();
                    while (keys.MoveNext()) {
                        string key = (string)keys.GetKey();
                        RecordList2<ColumnInfo2> group = (RecordList2<ColumnInfo2>)groups.Get(key);
                        if (group.Length() == parameters.GetCount()) {
                            infos = group.ToTypedArray(typeof(ColumnInfo2));
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        throw new DetailedException("RealDbDataAccess", "All columns can not be found in source.");
                    }
                }
            }
            bool allUnnamed = true;
            if (parameters != null) {
                foreach (TypedValue parameter in parameters) {
                    if (!StringUtil.IsNullOrEmpty(parameter.GetText())) {
                        allUnnamed = false;
                        break;
                    }
                }
            }
            // A first entry with mode 5 is the return value, so positional input values are
            // shifted back by one. For metadata [return, a, b] and unnamed values [x, y], entry a
            // takes x, entry b takes y, and the return entry gets null.
            bool hasReturnValue = false;
            if (infos.Length > 0) {
                hasReturnValue = infos[0].GetLength() == 5;
            }
            TypedValueList result = new TypedValueList();
            for (int i = 0; i < infos.Length; i++) {
                ColumnInfo2 info = infos[i];
                object value = null;
                if (info.GetLength() == 2 || info.GetLength() == 1) {
                    TypedValue source;
                    if (allUnnamed) {
                        int index = i;
                        if (hasReturnValue) {
                            index = i - 1;
                        }
                        int count = parameters == null ? 0 : parameters.GetCount();
                        source = index >= 0 && index < count ? parameters.GetAt(index) : null;
                    } else {
                        source = FindParameter(parameters, info.GetDataTypeName());
                    }
                    value = source == null ? null : source.GetValue();
                }
                TypedValue resolved = new TypedValue(info.GetDataTypeName(), value);
                resolved.SetScale(ToParameterDirection(info.GetLength()));
                resolved.SetSize(info.GetPrecision());
                result.Add(resolved);
            }
            if (!hasReturnValue) {
                TypedValue returnValue = (parameters == null) ? null : FindParameter(parameters, "RETURN_VALUE");
                if (returnValue != null && (returnValue.GetScale() == 3 || returnValue.GetScale() == 1)) {
                    result.Add(returnValue);
                }
            }
            return result;
        }
        private TypedValue FindParameter(TypedValueList parameters, string name) {
            for (int i = 0; i < parameters.GetCount(); i++) {
                TypedValue parameter = parameters.GetAt(i);
                string parameterName = parameter.GetText();
                if (StringUtil.EqualsIgnoreCase(parameterName, name)) {
                    return parameter;
                }
                if (!StringUtil.IsNullOrEmpty(parameterName) && parameterName.StartsWith("@")) {
                    parameterName = StringUtil.TrimStart(parameterName, '@');
                    if (StringUtil.EqualsIgnoreCase(parameterName, name)) {
                        return parameter;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Logs the driver's product name and version from the DataSourceInformation collection. It
        /// does nothing without an event log, and any failure is logged rather than thrown.
        /// </summary>
        protected internal void LogDriverInfo() {
            if (database == null || database.GetEventLog() == null) {
                return;
            }
            try {
                DataTable information = Connection.GetSchema("DataSourceInformation");
                Log(LogLevelVerbose, "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", information.Rows[0]["DataSourceProductName"], information.Rows[0]["DataSourceProductVersion"]);
            } catch (Exception ex) {
                this.Write(LogLevelVerbose, LogEntry.SqlCacheLog.WithPrefix(GetConnectionId()), "Failed to retrieve the driver's DataSourceInformation: " + StringUtil.GetErrorMessage(ex), new object[0]);
            }
        }
        /// <summary>
        /// Turns each type entry into a row of ten values, passed with
        /// SchemaTableBuilder.ColumnDefinitions as the column layout, to answer SELECT * FROM
        /// sys_datatypes.
        /// </summary>
        private ResultSet CreateDataTypesResult(TypeMappingList types) {
            TypeMappingList rows = new TypeMappingList();
            for (int i = 0; i < types.Size(); i++) {
                ColumnSpec spec = (ColumnSpec)types.GetAt(i);
                TypeMappingList row = new TypeMappingList();
                row.Add(spec.ColumnName);
                row.Add(spec.DefaultSize);
                row.Add(spec.Scale);
                row.Add(spec.Alias);
                row.Add(spec.DefaultValue);
                row.Add(spec.TypeName);
                row.Add(spec.AllowNull);
                row.Add(spec.Searchable);
                row.Add(spec.Tag);
                row.Add(spec.Source);
                rows.Add(row);
            }
            return SchemaTableBuilder.BuildSchemaTable(SchemaTableBuilder.ColumnDefinitions, rows, ((IDatabaseEx)(object)database).GetCounters());
        }
        /// <summary>
        /// Reads one column from a sys_tablecolumns row. The type code comes from DataType, or -99
        /// when it is missing, and the length defaults to 2000. Extras hold the SystemDataType,
        /// isSearchable, RealDbExtendDataType and IsPseudoColumn pairs, IsLocalDateTime for local
        /// date-times, and one pair per extra column name. A column counts as a key when the row
        /// says so or when primaryKeys contains it.
        /// </summary>
        protected internal virtual ConnectionSettings5 ReadSysColumnInfo(ResultSetReader reader, string catalog, string schema, string table, RecordList2<string> primaryKeys, RecordList2<string> extraColumns) {
            string catalogName = reader.GetStringOr("CatalogName", catalog);
            string schemaName = reader.GetStringOr("SchemaName", schema);
            string tableName = reader.GetStringOr("TableName", table);
            string columnName = reader.GetString("ColumnName");
            int typeCode = reader.GetIntOr("DataType", -99);
            int length = reader.GetIntOr("Length", 2000);
            string searchable = this.GetDefaultLiteral(reader.GetIntOr("DataType", -99), "");
            RecordList2<string> extras = new RecordList2<string>();
            extras.Add("SystemDataType");
            extras.Add(reader.GetString("DataTypeName"));
            extras.Add("isSearchable");
            extras.Add(searchable);
            extras.Add("RealDbExtendDataType");
            extras.Add(this.GetExtendedTypeCode(reader.GetString("DataTypeName"), typeCode).ToString());
            extras.Add("IsPseudoColumn");
            extras.Add(reader.GetString("IsPseudoColumn"));
            if (typeCode == 6 && IsDateTimeType(reader.GetString("DataTypeName"))) {
                extras.Add("IsLocalDateTime");
                extras.Add("true");
            }
            if (extraColumns != null && extraColumns.Length() > 0) {
                for (int i = 0; i < extraColumns.Length(); i++) {
                    extras.Add(extraColumns.GetAt(i));
                    extras.Add(reader.GetString(extraColumns.GetAt(i)));
                }
            }
            return new ConnectionSettings5(reader.GetInt("Ordinal"), catalogName, schemaName, tableName, columnName, typeCode, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.ToBool(reader.GetString("IsNullable"), true), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey") || primaryKeys != null && primaryKeys.Contains(columnName), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), (string)null, (IList<string>)extras);
        }
        protected internal ConnectionSettings5[] GetSysColumns(string catalog, string schema, string table) {
            RecordList2<ConnectionSettings5> columns = new RecordList2<ConnectionSettings5>();
            try {
                SqlBuilder sql = new SqlBuilder();
                TypedValueList parameters = new TypedValueList();
                if (catalog != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    }
                    sql.Append(" CatalogName = @catalog");
                    parameters.Add(new TypedValue("catalog", (object)catalog));
                }
                if (schema != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    } else {
                        sql.Append(" AND ");
                    }
                    sql.Append(" SchemaName = @schema");
                    parameters.Add(new TypedValue("schema", (object)schema));
                }
                if (table != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    } else {
                        sql.Append(" AND ");
                    }
                    sql.Append(" TableName = @table");
                    parameters.Add(new TypedValue("table", (object)table));
                }
                sql.Insert(0, "SELECT *, IsPseudoColumn FROM sys_tablecolumns");
                ResultSetReader reader = null;
                try {
                    reader = ExecuteSimpleQuery(sql.ToString(), parameters);
                    RecordList2<string> primaryKeys = null;
                    if ((GetMetadataFlags() & MetadataPrimaryKeys) > 0) {
                        if (!StringUtil.IsNullOrEmpty(table)) {
                            primaryKeys = this.GetPrimaryKeyNames(catalog, schema, table);
                        }
                    }
                    RecordList2<string> extraColumns = new RecordList2<string>();
                    // Result columns not found in SysColumnNames are collected in lower case, so
                    // ReadSysColumnInfo copies them into each column's extras.
                    RecordList2<string> names = reader.GetColumnNames();
                    for (int i = 0; i < names.Length(); i++) {
                        bool known = false;
                        string name = StringUtil.ToLowerName(names.GetAt(i));
                        for (int j = 0; j < SysColumnNames.Length; j++) {
                            if (StringUtil.EqualsIgnoreCase(SysColumnNames[j], name)) {
                                known = true;
                                break;
                            }
                        }
                        if (!known) {
                            extraColumns.Add(name);
                        }
                    }
                    while (reader.Read()) {
                        ConnectionSettings5 column = this.ReadSysColumnInfo(reader, catalog, schema, table, primaryKeys, extraColumns);
                        if (column != null) {
                            this.Trace(StringUtil.Format("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", column.GetHost(), column.GetDatabase(), column.GetPassword(), column.GetDataTypeName(), column.GetPort().ToString(), column.GetRetryCount().ToString(), column.GetRetryDelay().ToString(), column.GetPoolSize().ToString(), column.AllowBatch().ToString()), LogLevelDetail);
                            columns.Add(column);
                        }
                    }
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                throw new DetailedException("RealDbDataAccess", ExceptionFormatter.Format(ex));
            }
            this.Trace("Success getEvdeFenColumnInfos. Count:" + columns.Length(), LogLevelVerbose);
            return columns.ToTypedArray(typeof(ConnectionSettings5));
        }
        /// <summary>
        /// The column aliases TABLE_SCHEMA and TABLE_CATALOG let ReadSchemas read the rows through
        /// ReadSchemaName and GetDatabaseName. ReadSchemas closes the reader.
        /// </summary>
        protected internal FieldGroup[] GetSysSchemas(string catalog) {
            try {
                SqlBuilder sql = new SqlBuilder();
                TypedValueList parameters = new TypedValueList();
                if (catalog != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    }
                    sql.Append(" CatalogName = @catalog");
                    parameters.Add(new TypedValue("catalog", (object)catalog));
                }
                sql.Insert(0, "SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas ");
                return ReadSchemas(ExecuteSimpleQuery(sql.ToString(), parameters), catalog);
            } catch (Exception ex) {
                throw new DetailedException("RealDbDataAccess", ExceptionFormatter.Format(ex));
            }
        }
        /// <summary>
        /// Filters sys_primarykeys the same way GetSysColumns filters columns, and turns each row
        /// into a key entry.
        /// </summary>
        protected internal ConnectionDescriptor[] GetSysPrimaryKeys(string catalog, string schema, string table) {
            RecordList2<ConnectionDescriptor> keys = new RecordList2<ConnectionDescriptor>();
            try {
                SqlBuilder sql = new SqlBuilder();
                TypedValueList parameters = new TypedValueList();
                if (catalog != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    }
                    sql.Append(" CatalogName = @catalog");
                    parameters.Add(new TypedValue("catalog", (object)catalog));
                }
                if (schema != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    } else {
                        sql.Append(" AND ");
                    }
                    sql.Append(" SchemaName = @schema");
                    parameters.Add(new TypedValue("schema", (object)schema));
                }
                if (table != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    } else {
                        sql.Append(" AND ");
                    }
                    sql.Append(" TableName = @table");
                    parameters.Add(new TypedValue("table", (object)table));
                }
                sql.Insert(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, KeySeq, KeyName FROM sys_primarykeys");
                ResultSetReader reader = null;
                try {
                    reader = ExecuteSimpleQuery(sql.ToString(), parameters);
                    while (reader.Read()) {
                        ConnectionDescriptor key = new ConnectionDescriptor(reader.GetShort("KeySeq"), reader.GetString("KeyName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), null);
                        keys.Add(key);
                    }
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                throw new DetailedException("RealDbDataAccess", ExceptionFormatter.Format(ex));
            }
            this.Trace("Success getEvdeFenPrimaryKeyInfos. Count:" + keys.Length(), LogLevelVerbose);
            return keys.ToTypedArray(typeof(ConnectionDescriptor));
        }
        /// <summary>
        /// kind 1 filters on the table's own columns and FOREIGNKEY_TYPE_IMPORT, listing the keys
        /// this table imports. Any other kind filters on the Referenced columns and
        /// FOREIGNKEY_TYPE_EXPORT, listing the keys that point at the table. The type filter is
        /// always appended, so a WHERE clause exists even without other filters.
        /// </summary>
        protected internal ColumnDescriptor3[] GetSysForeignKeys(string catalog, string schema, string table, int kind) {
            RecordList2<ColumnDescriptor3> keys = new RecordList2<ColumnDescriptor3>();
            try {
                SqlBuilder sql = new SqlBuilder();
                TypedValueList parameters = new TypedValueList();
                string catalogColumn = kind == 1 ? " CatalogName = @catalog" : " ReferencedCatalogName = @catalog";
                string schemaColumn = kind == 1 ? " SchemaName = @schema" : " ReferencedSchemaName = @schema";
                string tableColumn = kind == 1 ? " TableName = @table" : " ReferencedTableName = @table";
                if (catalog != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    }
                    sql.Append(catalogColumn);
                    parameters.Add(new TypedValue("catalog", (object)catalog));
                }
                if (schema != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    } else {
                        sql.Append(" AND ");
                    }
                    sql.Append(schemaColumn);
                    parameters.Add(new TypedValue("schema", (object)schema));
                }
                if (table != null) {
                    if (sql.Length() == 0) {
                        sql.Append(" WHERE ");
                    } else {
                        sql.Append(" AND ");
                    }
                    sql.Append(tableColumn);
                    parameters.Add(new TypedValue("table", (object)table));
                }
                if (sql.Length() == 0) {
                    sql.Append(" WHERE ");
                } else {
                    sql.Append(" AND ");
                }
                sql.Append(" ForeignKeyType = '").Append(kind == 1 ? "FOREIGNKEY_TYPE_IMPORT" : "FOREIGNKEY_TYPE_EXPORT").Append("'");
                sql.Insert(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, PrimaryKeyName, ForeignKeyName, ReferencedCatalogName, ReferencedSchemaName, ReferencedTableName, ReferencedColumnName, KeySeq, ForeignKeyType FROM sys_foreignkeys");
                ResultSetReader reader = null;
                try {
                    reader = ExecuteSimpleQuery(sql.ToString(), parameters);
                    while (reader.Read()) {
                        ColumnDescriptor3 key = new ColumnDescriptor3(reader.GetShort("KeySeq"), reader.GetString("ReferencedCatalogName"), reader.GetString("ReferencedSchemaName"), reader.GetString("ReferencedTableName"), reader.GetString("ReferencedColumnName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), reader.GetString("PrimaryKeyName"), reader.GetString("ForeignKeyName"), 7, null);
                        keys.Add(key);
                    }
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                throw new DetailedException("RealDbDataAccess", ExceptionFormatter.Format(ex));
            }
            this.Trace("Success getEvdeFenForeignKeyInfos. Count:" + keys.Length(), LogLevelVerbose);
            return keys.ToTypedArray(typeof(ColumnDescriptor3));
        }
        protected internal ConnectionDescriptor[] GetSqlitePrimaryKeys(string table) {
            RecordList2<ConnectionDescriptor> keys = new RecordList2<ConnectionDescriptor>();
            try {
                SqlBuilder sql = new SqlBuilder();
                sql.Append("pragma table_info('");
                sql.Append(this.EscapeQuotes(table));
                sql.Append("')");
                ResultSetReader reader = null;
                try {
                    reader = ExecuteSimpleQuery(sql.ToString(), new TypedValueList());
                    while (reader.Read()) {
                        short sequence = reader.GetShort("pk");
                        if (sequence > 0) {
                            ConnectionDescriptor key = new ConnectionDescriptor(sequence, null, GetDatabaseName(reader), ReadSchemaName(reader), table, reader.GetString("name"), null);
                            keys.Add(key);
                        }
                    }
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                throw new DetailedException("RealDbDataAccess", ExceptionFormatter.Format(ex));
            }
            this.Trace("Success getSqlitePrimaryKeyInfos. Count:" + keys.Length(), LogLevelVerbose);
            return keys.ToTypedArray(typeof(ConnectionDescriptor));
        }
        /// <summary>
        /// kind 1 returns the keys declared on table. Any other kind lists every table and view and
        /// keeps, from each, the keys that reference table, so its cost grows with the number of
        /// tables.
        /// </summary>
        protected internal ColumnDescriptor3[] GetSqliteForeignKeys(string table, int kind) {
            RecordList2<ColumnDescriptor3> keys = null;
            if (kind == 1) {
                keys = GetSqliteCrossReference((string)null, table);
            } else {
                keys = new RecordList2<ColumnDescriptor3>();
                ColumnKey[] tables = this.GetTables((string)null, (string)null, (string)null, new string[]{"TABLE", "VIEW"});
                if (tables != null) {
                    foreach (ColumnKey item in tables) {
                        keys.AddAll(GetSqliteCrossReference(table, item.GetTable()));
                    }
                }
            }
            this.Trace("Success getSqliteForeignKeyInfos. Count:" + keys.Length(), LogLevelVerbose);
            return keys.ToTypedArray(typeof(ColumnDescriptor3));
        }
        /// <summary>
        /// Hook for providers with extended type codes; the base keeps typeCode.
        /// </summary>
        protected internal virtual int GetExtendedTypeCode(string typeName, int typeCode) {
            int result = typeCode;
            return result;
        }
        private RecordList2<ColumnDescriptor3> GetSqliteCrossReference(string referencedTable, string table) {
            RecordList2<ColumnDescriptor3> keys = new RecordList2<ColumnDescriptor3>();
            try {
                SqlBuilder sql = new SqlBuilder();
                sql.Append("pragma foreign_key_list('");
                sql.Append(this.EscapeQuotes(table));
                sql.Append("')");
                ResultSetReader reader = null;
                try {
                    reader = ExecuteSimpleQuery(sql.ToString(), new TypedValueList());
                    while (reader.Read()) {
                        string target = reader.GetString("table");
                        if (referencedTable == null || StringUtil.EqualsIgnoreCase(target, referencedTable)) {
                            ColumnDescriptor3 key = new ColumnDescriptor3((short)(reader.GetShort("seq") + 1), GetDatabaseName(reader), ReadSchemaName(reader), reader.GetString("table"), reader.GetString("to"), GetDatabaseName(reader), ReadSchemaName(reader), table, reader.GetString("from"), null, null, 5, null);
                            keys.Add(key);
                        }
                    }
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                if (!StringUtil.ContainsText(StringUtil.GetErrorMessage(ex), "query does not return results", true)) {
                    throw new DetailedException("RealDbDataAccess", ExceptionFormatter.Format(ex));
                }
            }
            this.Trace("Success getCrossReference. Count:" + keys.Length(), LogLevelVerbose);
            return keys;
        }
        /// <summary>
        /// Returns [type name, first argument, second argument] for DDL, with empty strings for
        /// missing arguments. Numeric specs clamp precision and scale to Scale and Tag, unless
        /// Searchable forces the maxima. Temporal specs clamp both to Scale. Other specs use max or
        /// Scale when AllowNull is true, and otherwise the requested length when it lies between 1
        /// and Scale.
        /// </summary>
        public static string[] GetTypeArguments(ColumnSpec spec, int length, int precision, int scale) {
            string[] arguments = null;
            bool numeric = IsNumericType(spec.DefaultSize);
            bool temporal = IsTemporalType(spec.DefaultSize);
            if (numeric) {
                bool hasPrecision = false;
                bool hasScale = false;
                if (!StringUtil.IsNullOrEmpty(spec.DefaultValue) && spec.DefaultValue.Contains("precision")) {
                    hasPrecision = true;
                    if (spec.DefaultValue.Contains("scale")) {
                        hasScale = true;
                    }
                }
                int maxPrecision = spec.Scale;
                int maxScale = StringUtil.ToInt(spec.Tag, -1);
                if (spec.Searchable) {
                    precision = maxPrecision;
                    scale = maxScale;
                } else {
                    if (precision < 1) {
                        precision = maxPrecision;
                    } else if (precision > maxPrecision) {
                        precision = maxPrecision;
                        // When precision exceeds the maximum, scale is reset to a third of it. For
                        // DECIMAL (maximum 38, Tag 38), precision 50 with scale 10 becomes 38 and
                        // 12, while precision 0 becomes 38 and scale stays 10.
                        scale = precision / 3;
                    }
                    if (scale < 0) {
                        scale = 0;
                    }
                    if (scale > maxScale) {
                        scale = maxScale;
                    }
                    if (scale > precision) {
                        scale = precision;
                    }
                }
                if (hasPrecision && hasScale) {
                    arguments = new string[]{precision.ToString(), scale.ToString()};
                } else if (hasPrecision) {
                    arguments = new string[]{precision.ToString()};
                }
            } else if (temporal) {
                bool hasPrecision = false;
                bool hasScale = false;
                if (!StringUtil.IsNullOrEmpty(spec.DefaultValue)) {
                    if (spec.DefaultValue.Contains("precision")) {
                        hasPrecision = true;
                    } else if (spec.DefaultValue.Contains("scale")) {
                        hasScale = true;
                    }
                }
                int maxPrecision = spec.Scale;
                if (spec.Searchable) {
                    precision = maxPrecision;
                    scale = maxPrecision;
                } else {
                    if (precision < 0 || precision > maxPrecision) {
                        precision = maxPrecision;
                    }
                    if (scale < 0 || scale > maxPrecision) {
                        scale = maxPrecision;
                    }
                }
                if (hasScale || hasPrecision) {
                    arguments = new string[]{precision.ToString(), scale.ToString()};
                }
            } else {
                bool hasLength = false;
                bool hasMaxLength = false;
                if (!StringUtil.IsNullOrEmpty(spec.DefaultValue)) {
                    if (spec.DefaultValue.Contains("max length")) {
                        hasMaxLength = true;
                    } else if (spec.DefaultValue.Contains("length")) {
                        hasLength = true;
                    }
                }
                if (spec.AllowNull) {
                    if (hasMaxLength) {
                        arguments = new string[]{"max"};
                    } else if (hasLength) {
                        arguments = new string[]{spec.Scale.ToString()};
                    }
                } else {
                    if (hasLength) {
                        // For VARBINARY (Scale int.MaxValue, DefaultValue length), length 100
                        // gives 100, while length 0 gives int.MaxValue as text.
                        if (length < 1 || length > spec.Scale) {
                            arguments = new string[]{spec.Scale.ToString()};
                        } else {
                            arguments = new string[]{length.ToString()};
                        }
                    }
                }
            }
            if (arguments == null || arguments.Length == 0) {
                return new string[]{spec.ColumnName, "", ""};
            } else if (arguments.Length == 1) {
                return new string[]{spec.ColumnName, arguments[0], ""};
            }
            return new string[]{spec.ColumnName, arguments[0], arguments[1]};
        }
        /// <summary>
        /// Maps a type name, ignoring case, to the code that GetSqlTypeName maps back; unknown
        /// names give 16, VARCHAR. BINARY and VARBINARY both give 1, so that round trip ends at
        /// BINARY.
        /// </summary>
        protected internal static int GetTypeCodeByName(string typeName) {
            if (StringUtil.EqualsIgnoreCase(typeName, "BINARY")) {
                return 1;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "VARBINARY")) {
                return 1;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "BIT")) {
                return 3;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "DATE")) {
                return 5;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "TIMESTAMP")) {
                return 6;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "TIME")) {
                return 17;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "DECIMAL")) {
                return 7;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "DOUBLE")) {
                return 8;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "TINYINT")) {
                return 14;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "SMALLINT")) {
                return 10;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "INTEGER")) {
                return 11;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "BIGINT")) {
                return 12;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "FLOAT")) {
                return 15;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "UUID")) {
                return 9;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "VARCHAR")) {
                return 16;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "JSON")) {
                return 65538;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "XML")) {
                return 65537;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "VARIANT")) {
                return 65536;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "UNSIGNED TINYINT")) {
                return 1014;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "UNSIGNED SMALLINT")) {
                return 1010;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "UNSIGNED INTEGER")) {
                return 1011;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "UNSIGNED BIGINT")) {
                return 1012;
            } else if (StringUtil.EqualsIgnoreCase(typeName, "CHAR")) {
                return 23;
            }
            return 16;
        }
        /// <summary>
        /// Moves integer codes between signed and unsigned forms: 11 with unsigned true gives 1011,
        /// and 1011 with false gives 11. Other codes are returned unchanged.
        /// </summary>
        public static int AdjustUnsigned(int typeCode, bool unsigned) {
            switch (typeCode) {
            case 14:
            case 1014:
                return unsigned ? 1014 : 14;
            case 10:
            case 1010:
                return unsigned ? 1010 : 10;
            case 11:
            case 1011:
                return unsigned ? 1011 : 11;
            case 12:
            case 1012:
                return unsigned ? 1012 : 12;
            default:
                return typeCode;
            }
        }
        public static bool IsUnsignedType(int typeCode) {
            return typeCode == 1014 || typeCode == 1010 || typeCode == 1011 || typeCode == 1012;
        }
        /// <summary>
        /// Builds one entry per target column. The entry is the target's own index when a source
        /// column with the same name exists, found by FindColumnIndex with options.Verbose. It is
        /// -1 when the column is missing, or when deleting and the column is the one named by
        /// options.Suffix. Throws when every entry is -1.
        /// </summary>
        public virtual int[] GetColumnIndexMap(ConnectionSettings5[] sourceColumns, ConnectionSettings5[] targetColumns, QueryOptions options) {
            int[] mapping = new int[targetColumns.Length];
            bool deleting = options.HasStyleFlag(4);
            for (int i = 0; i < targetColumns.Length; i++) {
                ConnectionSettings5 column = targetColumns[i];
                int index = SchemaUtilities.FindColumnIndex(sourceColumns, column.GetPassword(), options.Verbose);
                if (index != -1) {
                    bool include = true;
                    if (deleting && options.Suffix != null && StringUtil.EqualsIgnoreCase(options.Suffix, column.GetPassword())) {
                        include = false;
                    }
                    if (include) {
                        mapping[i] = i;
                    } else {
                        mapping[i] = -1;
                    }
                } else {
                    mapping[i] = -1;
                }
            }
            for (int i = 0; i < mapping.Length; i++) {
                if (mapping[i] != -1) {
                    return mapping;
                }
            }
            throw new DetailedException("createUpdateMapping", "All columns can not be found in source.");
        }
        /// <summary>
        /// These converters return the default for null or DBNull and otherwise use System.Convert,
        /// which throws on values it cannot convert.
        /// </summary>
        public static int ToInt(object value, int defaultValue) {
            return value != null && value != (object)System.DBNull.Value ? System.Convert.ToInt32(value) : defaultValue;
        }
        public static short ToShort(object value, short defaultValue) {
            return value != null && value != (object)System.DBNull.Value ? System.Convert.ToInt16(value) : defaultValue;
        }
        public static bool ToBool(object value, bool defaultValue) {
            return value != null && value != (object)System.DBNull.Value ? System.Convert.ToBoolean(value) : defaultValue;
        }
        public static string ToStringValue(object value, string defaultValue) {
            return value != null && value != (object)System.DBNull.Value ? System.Convert.ToString(value) : defaultValue;
        }
        /// <summary>
        /// Lower-case labels used in column extras. Unknown codes give an empty string, and both
        /// string codes, 16 and 23, give string.
        /// </summary>
        public static string GetTypeName(int typeCode) {
            switch (typeCode) {
            case 1:
                return "binary";
            case 3:
                return "boolean";
            case 5:
                return "date";
            case 6:
                return "datetime";
            case 7:
                return "decimal";
            case 8:
                return "double";
            case 14:
                return "tinyint";
            case 10:
                return "smallint";
            case 11:
                return "integer";
            case 12:
                return "bigint";
            case 15:
                return "float";
            case 16:
                return "string";
            case 23:
                return "string";
            case 17:
                return "time";
            case 13:
                return "object";
            case 9:
                return "UUID";
            default:
                return "";
            }
        }
        /// <summary>
        /// DDL-style names for the type codes, including the unsigned, JSON, XML and VARIANT codes;
        /// unknown codes fall back to VARCHAR.
        /// </summary>
        public static string GetSqlTypeName(int typeCode) {
            switch (typeCode) {
            case 1:
                return "BINARY";
            case 3:
                return "BIT";
            case 5:
                return "DATE";
            case 6:
                return "TIMESTAMP";
            case 17:
                return "TIME";
            case 7:
                return "DECIMAL";
            case 8:
                return "DOUBLE";
            case 14:
                return "TINYINT";
            case 10:
                return "SMALLINT";
            case 11:
                return "INTEGER";
            case 12:
                return "BIGINT";
            case 15:
                return "FLOAT";
            case 16:
                return "VARCHAR";
            case 23:
                return "CHAR";
            case 9:
                return "UUID";
            case 1014:
                return "UNSIGNED TINYINT";
            case 1010:
                return "UNSIGNED SMALLINT";
            case 1011:
                return "UNSIGNED INTEGER";
            case 1012:
                return "UNSIGNED BIGINT";
            case 65538:
                return "JSON";
            case 65537:
                return "XML";
            case 65536:
                return "VARIANT";
            default:
                return "VARCHAR";
            }
        }
        /// <summary>
        /// A value of kind 2 becomes a TimeSpan of its ticks. Any other becomes a DateTime,
        /// converted to universal time first when toUniversal is true.
        /// </summary>
        protected internal object ToClrDateTime(DateTimeParser value, bool toUniversal) {
            if (value.GetKind() == 2) {
                return new TimeSpan(value.GetTicks());
            }
            if (toUniversal) {
                return value.ToUniversalTime().ToDateTime();
            }
            return value.ToDateTime();
        }
        protected internal static TimeSpan ToTimeSpan(DateTimeParser value) {
            return new TimeSpan(0, value.GetHour(), value.GetMinute(), value.GetSecond(), value.GetMillisecond());
        }
        /// <summary>
        /// With asUtc, a DateTime is re-tagged as Utc with its ticks kept, so the clock value is
        /// not shifted; other values pass through.
        /// </summary>
        protected internal object ReadDateTime(IDataReader reader, int index, bool asUtc) {
            if (asUtc) {
                object value = reader.GetValue(index);
                if (value is DateTime) {
                    return new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
                }
                return value;
            }
            return reader.GetValue(index);
        }
        /// <summary>
        /// Finds the table that the query's column at index refers to, through the column's table
        /// name; an index past the end of the column list gives null.
        /// </summary>
        protected internal static QualifiedName GetColumnTable(ColumnSchemaRow query, int index) {
            if (query != null) {
                if (index < query.GetColumns().GetCount()) {
                    SqlNode column = query.GetColumns().GetAt(index);
                    return query.FindTable(column.GetTable() == null ? null : column.GetTable().GetName());
                }
            }
            return null;
        }
        /// <summary>
        /// Returns an exception describing the first missing capability for the requested transfer,
        /// or null when the transfer is allowed; exceptions are returned, not thrown. With style
        /// flag 2: mode 2 needs BULKUPSERT, 3 INSERT, 4 CREATE, ALTER, DROP and INSERT, and 1 or
        /// any other mode CREATE, DROP and MERGE. Style flag 4 needs DELETE. A non-zero Level adds
        /// backup checks: ALTER and DROP for style 1 with write flag 1, and CREATE, DROP and INSERT
        /// for style 2 with read flag 1.
        /// </summary>
        protected internal System.Exception CheckTransferMode(int mode, QueryOptions options) {
            if (options.HasStyleFlag(2)) {
                switch (mode) {
                case 2:
                    if (!SupportsDml(8)) {
                        return new System.Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
                    }
                    break;
                case 3:
                    if (!SupportsDml(1)) {
                        return new System.Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
                    }
                    break;
                case 4:
                    if (!(SupportsDdl(7) && SupportsDml(1))) {
                        return new System.Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
                    }
                    break;
                case 1:
                default:
                    if (!(SupportsDdl(5) && SupportsDml(16))) {
                        return new System.Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
                    }
                    break;
                }
            }
            if (options.HasStyleFlag(4)) {
                if (!SupportsDml(4)) {
                    return new System.Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
                }
            }
            if (options.Level != 0) {
                if (options.HasStyleFlag(1) && options.HasWriteFlag(1)) {
                    if (!SupportsDdl(6)) {
                        return new System.Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
                    }
                }
                if (options.HasStyleFlag(2) && options.HasReadFlag(1)) {
                    if (!(SupportsDdl(5) && SupportsDml(1))) {
                        return new System.Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// it's becomes it''s.
        /// </summary>
        protected internal string EscapeQuotes(string value) {
            int length = value.Length;
            SqlBuilder result = new SqlBuilder(length);
            for (int i = 0; i < length; i++) {
                char c = value[i];
                if (c == '\'') {
                    result.Append('\'');
                }
                result.Append(c);
            }
            return result.ToString();
        }
        /// <summary>
        /// Turns a metadata mode into a BindParameter direction: 1 becomes 0 (input), 2 stays 2
        /// (input-output), 4 becomes 1 (output), 5 becomes 3 (return value), and anything else
        /// becomes 0.
        /// </summary>
        private static int ToParameterDirection(int mode) {
            if (mode == 1) {
                return 0;
            } else if (mode == 2) {
                return 2;
            } else if (mode == 4) {
                return 1;
            } else if (mode == 5) {
                return 3;
            }
            return 0;
        }
        /// <summary>
        /// Numeric covers the signed and unsigned integer codes plus float, double and decimal.
        /// </summary>
        protected internal static bool IsNumericType(int typeCode) {
            return typeCode == 11 || typeCode == 12 || typeCode == 10 || typeCode == 15 || typeCode == 8 || typeCode == 7 || typeCode == 14 || typeCode == 1014 || typeCode == 1010 || typeCode == 1011 || typeCode == 1012;
        }
        public static bool IsTemporalType(int typeCode) {
            return typeCode == 17 || typeCode == 5 || typeCode == 6;
        }
        /// <summary>
        /// Returns metadata lined up with the parameters for binding a procedure call. With no
        /// parameters it returns null. With validation turned off, or no name to look up, it
        /// returns an array of nulls as long as the parameter list, so each parameter binds without
        /// metadata. The name comes from the call text for index 4, or from the target table of a
        /// DROP or ALTER statement.
        /// </summary>
        private ColumnInfo2[] GetProcedureParameterInfo(NamedItem item, TypedValueList parameters) {
            if (parameters == null || parameters.GetCount() == 0) {
                return null;
            }
            if (!StringUtil.ToBool(this.QuoteIdentifier("validatestoredprocedureparameters"), true)) {
                return new ColumnInfo2[parameters.GetCount()];
            }
            string catalog = null;
            string schema = null;
            string name = null;
            ParsedStatement target = item.GetTarget();
            if (item.GetIndex() == 4) {
                QualifiedName procedure = NameRules.ParseTableName(new TokenStream(target.GetText()));
                catalog = procedure.GetCatalog();
                schema = procedure.GetSchema();
                name = procedure.GetName();
            } else if (item.GetTarget().AsDrop() != null) {
                QualifiedName table = target.AsDrop().GetTargetTable();
                catalog = table.GetCatalog();
                schema = table.GetSchema();
                name = table.GetName();
            } else if (target.AsAlter() != null) {
                QualifiedName table = target.AsAlter().GetTargetTable();
                catalog = table.GetCatalog();
                schema = table.GetSchema();
                name = table.GetName();
            }
            if (name != null) {
                return GetConstraints(catalog, schema, name);
            }
            return new ColumnInfo2[parameters.GetCount()];
        }
        /// <summary>
        /// Fills the decimal entry's Description and Caption from Tag and Source unless both are
        /// already set. Entries are changed in place and collected into a new list.
        /// </summary>
        private TypeMappingList NormalizeDataTypes(TypeMappingList types) {
            TypeMappingList result = new TypeMappingList();
            for (int i = 0; i < types.Size(); i++) {
                ColumnSpec spec = (ColumnSpec)types.GetAt(i);
                if (spec.DefaultSize == 7) {
                    if (!(spec.Description != null && spec.Caption != null)) {
                        spec.Description = spec.Tag;
                        spec.Caption = spec.Source;
                    }
                }
                result.Add(spec);
            }
            return result;
        }
        /// <summary>
        /// Builds an option source for a cache connection. Every option the context lists is copied
        /// under a normalized key and used to produce the connection string through
        /// GetDefaultSetting. A few context options are stored under the names this class reads,
        /// such as convertdatetimetogmt as storegmtdatetime and cachecommandtimeout as
        /// commandtimeout. The current database is passed to OptionsProvider as well.
        /// </summary>
        private IDatabase CreateCacheDatabase(ConnectionContext context) {
            ConnectionProperties<string, string> settings = new ConnectionProperties<string, string>();
            RecordList2<string> names = context.GetWarningMessages();
            ItemEnumerator<string> enumerator = names.CreateEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    string name = enumerator.Current;
                    string value = context.GetConnectionOption(name);
                    settings.Set(StringUtil.NormalizeKey(name), value);
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            string connectionString = GetDefaultSetting(settings);
            CookieJar options = new CookieJar();
            SetOption(options, "storegmtdatetime", context.GetConnectionOption("convertdatetimetogmt"));
            SetOption(options, "datetimestringformat", context.GetConnectionOption("DateTimeStringFormat"));
            SetOption(options, "booleanasbit", context.GetConnectionOption("BooleanAsBit"));
            SetOption(options, "querypassthrough", context.GetConnectionOption(""));
            SetOption(options, "ignoretypeerrors", context.GetConnectionOption("ignoretypeerrors"));
            SetOption(options, "connectionstring", connectionString);
            SetOption(options, "commandtimeout", context.GetConnectionOption("cachecommandtimeout"));
            return new OptionsProvider(options, database);
        }
        /// <summary>
        /// Keys are lower-cased, and a null value removes the key instead of storing null.
        /// </summary>
        private static void SetOption(CookieJar options, string name, string value) {
            string key = name.ToLower();
            if (value == null) {
                if (options.ContainsKey(key)) {
                    options.Remove(key);
                }
            } else {
                options.Put(key, value);
            }
        }
        /// <summary>
        /// Cuts a name that is too long and appends an underscore and four hex digits taken from
        /// its hash, keeping the total at maxLength. For a 40-character name and a limit of 30, the
        /// suffix has 5 characters, so the first 25 characters are kept.
        /// </summary>
        protected internal static string ShortenName(string name, int maxLength) {
            string result = name;
            if (maxLength > 0 && result.Length > maxLength) {
                string suffix = "_" + ((uint)result.GetHashCode() % 65535u).ToString("X4");
                result = StringSlicer.Substring(result, 0, maxLength - suffix.Length);
                result += suffix;
            }
            return result;
        }
        /// <summary>
        /// Static counterpart of QualifyName that takes the limit as an argument; the alias rules
        /// are the same.
        /// </summary>
        public static QualifiedName ShortenTableName(QualifiedName table, int maxLength) {
            string name = table.GetName();
            if (name.Length > maxLength) {
                name = ShortenName(name, maxLength);
                if (table.HasDistinctAlias()) {
                    return QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).WithAlias(table.GetAlias()).WithCondition(table.GetCondition()).WithParent(table.GetParent()).WithSource(table.GetSource()).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
                }
                return QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).WithAlias((string)null).WithCondition(table.GetCondition()).WithParent(table.GetParent()).WithSource(table.GetSource()).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
            }
            return table;
        }
        /// <summary>
        /// Subscribes handlerMethod on handlerTarget to the named event of target. The delegate is
        /// created through the runtime methods CreateDelegateNoSecurityCheck and
        /// StoreDynamicMethod, looked up by name with non-public binding flags. If the event or
        /// either method is not found, nothing is attached and null is returned. The returned
        /// binding keeps the event and the delegate for DetachEvent.
        /// </summary>
        private DataAccessBase.EventBinding AttachEvent(object target, string eventName, object handlerTarget, MethodInfo handlerMethod) {
            DataAccessBase.EventBinding binding = new DataAccessBase.EventBinding();
            binding.Event = target.GetType().GetEvent(eventName);
            if (binding.Event == null) {
                return null;
            }
            Type handlerType = binding.Event.EventHandlerType;
            if (handlerMethod == null) {
                return null;
            }
            MethodInfo createMethod = typeof(Delegate).GetMethod("CreateDelegateNoSecurityCheck", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, CallingConventions.Any, new Type[]{typeof(Type), typeof(object), typeof(RuntimeMethodHandle)}, null);
            if (createMethod == null) {
                return null;
            }
            binding.Handler = (MulticastDelegate)createMethod.Invoke(null, new object[]{handlerType, handlerTarget, handlerMethod.MethodHandle});
            MethodInfo storeMethod = typeof(MulticastDelegate).GetMethod("StoreDynamicMethod", BindingFlags.Instance | BindingFlags.NonPublic);
            if (storeMethod == null) {
                return null;
            }
            storeMethod.Invoke(binding.Handler, new object[]{handlerMethod});
            binding.Event.AddEventHandler(target, binding.Handler);
            return binding;
        }
        /// <summary>
        /// A null binding, left by a failed attach, is ignored.
        /// </summary>
        private void DetachEvent(object target, DataAccessBase.EventBinding binding) {
            if (binding != null) {
                binding.Event.RemoveEventHandler(target, binding.Handler);
            }
        }
        /// <summary>
        /// Holds the event and the delegate that AttachEvent subscribed.
        /// </summary>
        public sealed class EventBinding {
            public EventInfo Event;
            public MulticastDelegate Handler;
            public EventBinding() {
            }
        }
        /// <summary>
        /// Marks the method that CreateDataAdapter binds to RowUpdated.
        /// </summary>
        public sealed class RowUpdatedHandlerAttribute : Attribute {
            public RowUpdatedHandlerAttribute() {
            }
        }
        /// <summary>
        /// Plain holder for a column's catalog, schema, table, column and key name.
        /// </summary>
        public sealed class ForeignKeyColumn {
            public string Catalog;
            public string Schema;
            public string Table;
            public string Column;
            public string KeyName;
            public ForeignKeyColumn(string catalog, string schema, string table, string column, string keyName) {
                Catalog = catalog;
                Schema = schema;
                Table = table;
                Column = column;
                KeyName = keyName;
            }
        }
    }
}
